// Stand-in for NGUI's UIAnchor: keeps what the object is anchored to; nothing is laid out on a screen.
using UnityEngine;

[SceneHeld]
public class UIAnchor : MonoBehaviour
{
	public GameObject container;
	public Vector2 relativeOffset;
}
