// Stand-in for NGUI's UIEventTrigger: runs its lists when the object is tapped, pressed or released.
using System.Collections.Generic;
using UnityEngine;

[SceneHeld]
public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose list is running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnClick()
	{
		Run(onClick);
	}

	void OnPress(bool pressed)
	{
		Run(pressed ? onPress : onRelease);
	}

	private void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try {
			EventDelegate.Execute(list);
		}
		finally {
			current = null;
		}
	}
}
