// Stand-in for NGUI's UISlider (a progress bar): keeps its value (0..1) and alpha; nothing is drawn.
using UnityEngine;

[SceneHeld]
public class UISlider : MonoBehaviour
{
	private float m_fValue = 1f;

	public float alpha = 1f;

	public float value
	{
		get { return m_fValue; }
		set { m_fValue = Mathf.Clamp01(value); }
	}
}
