// Stand-in for NGUI's UIAtlas (only referenced as a field type).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
