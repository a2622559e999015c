// Stand-in for NGUI's TweenOrthoSize: changes the camera's orthographic size from `from` to `to`.
using UnityEngine;

[SceneHeld]
public class TweenOrthoSize : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		camera.orthographicSize = from + (to - from) * factor;
	}
}
