// Stand-in for NGUI's UIToggle (only referenced as a field type).
using UnityEngine;

public class UIToggle : MonoBehaviour
{
}
