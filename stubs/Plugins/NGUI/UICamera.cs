// Stand-in for NGUI's UICamera (event delivery to widgets).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;

	// A tap on a widget: the widget is the hovered object while the message is delivered.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return;
		}
		GameObject before = hoveredObject;
		hoveredObject = go;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		hoveredObject = before;
	}
}
