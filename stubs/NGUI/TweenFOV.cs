// Stand-in for NGUI's TweenFOV: changes the camera's field of view from `from` to `to`.
using UnityEngine;

[SceneHeld]
public class TweenFOV : UITweener
{
	public float from = 45f;
	public float to = 45f;

	protected override void OnUpdate(float factor)
	{
		camera.fieldOfView = from + (to - from) * factor;
	}
}
