// Stand-in for NGUI's TweenPosition: moves the object's local (or world) position from `from` to `to`.
using UnityEngine;

[SceneHeld]
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	protected override void OnUpdate(float factor)
	{
		Vector3 v = from + (to - from) * factor;
		if (worldSpace) transform.position = v;
		else transform.localPosition = v;
	}
}
