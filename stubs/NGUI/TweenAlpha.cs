// Stand-in for NGUI's TweenAlpha: fades the object's widget or panel from `from` to `to`.
using UnityEngine;

[SceneHeld]
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = from + (to - from) * factor;
	}
}
