// Stand-in for NGUI's UICamera: the UI touch state the scripts read, and the delivery of UI events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The UI object under the touch, set by the host while it delivers a UI event; null otherwise.</summary>
	public static GameObject hoveredObject;

	/// <summary>Sends a UI event (OnClick …, no argument is delivered here) to the object's scripts, with hoveredObject set to it meanwhile.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		GameObject goPrev = hoveredObject;
		hoveredObject = go;
		go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		hoveredObject = goPrev;
	}
}
