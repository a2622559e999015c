// Stand-in for NGUI's UITweener: moves a value from its start to its end over `duration` while enabled, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose onFinished list is running.</summary>
	public static UITweener current;

	[System.NonSerialized] private float m_fFactor;
	[System.NonSerialized] private float m_fDir = 1f;
	[System.NonSerialized] private float m_fReal;

	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	/// <summary>Legacy receiver, told nothing unless a method name goes with it (none does here).</summary>
	public GameObject eventReceiver;

	/// <summary>Puts the value where its run begins (the start, or the end when playing in reverse).</summary>
	public void ResetToBeginning()
	{
		m_fFactor = m_fDir < 0f ? 1f : 0f;
		OnUpdate(m_fFactor);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		m_fDir = forward ? 1f : -1f;
		enabled = true;
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, new EventDelegate(del));
	}

	public void AddOnFinished(EventDelegate del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		onFinished.Remove(del);
	}

	void OnEnable()
	{
		m_fReal = Time.realtimeSinceStartup;
	}

	/// <summary>Advances by real time (a paused game, timeScale 0, still plays its UI tweens).</summary>
	void Update()
	{
		float fDelta = Time.realtimeSinceStartup - m_fReal;
		m_fReal = Time.realtimeSinceStartup;
		m_fFactor = duration > 0f ? Mathf.Clamp01(m_fFactor + m_fDir * fDelta / duration) : (m_fDir > 0f ? 1f : 0f);
		OnUpdate(m_fFactor);
		if (m_fFactor != (m_fDir > 0f ? 1f : 0f)) return;
		enabled = false;
		UITweener prev = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
		}
		finally {
			current = prev;
		}
	}

	/// <summary>Applies the value at factor 0 (start) .. 1 (end).</summary>
	protected abstract void OnUpdate(float factor);
}
