// Stand-in for NGUI's UIInput: a text field keeping what was typed.
using UnityEngine;

[SceneHeld]
public class UIInput : MonoBehaviour
{
	public string value = "";
}
