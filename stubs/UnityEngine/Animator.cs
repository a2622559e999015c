// Stand-in for UnityEngine.Animator: keeps its parameters. A parameter set to a value that starts a state (the host's
// Engine.ClipFor says which, and what the clip fires) plays that clip: it sends the clip's events to its object at their
// times, by default at its end (OnAttack, OnAnimationEnd("atk") …), looping while the value holds if the clip loops (staying at its end if it holds).
// When a clip ends or its value is left, the latest other parameter still starting an unfinished clip plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		Dictionary<string, float> m_dictParam = new Dictionary<string, float>();
		List<string> m_lstOrder = new List<string>();
		HashSet<string> m_setDone = new HashSet<string>();
		Engine.Clip m_clip;
		string m_sParam;
		float m_fVal;
		float m_fTime;
		int m_nNext;

		public float speed = 1f;

		public static int StringToHash(string name)
		{
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
		public void SetInteger(string name, int value) { Set(name, value); }
		public bool GetBool(string name) { return Get(name) != 0f; }

		float Get(string name) { return m_dictParam.TryGetValue(name, out float f) ? f : 0f; }

		void Set(string name, float value)
		{
			if (m_dictParam.TryGetValue(name, out float fOld) && fOld == value) return;
			m_dictParam[name] = value;
			m_lstOrder.Remove(name);
			m_lstOrder.Add(name);
			m_setDone.Remove(name);
			Engine.Clip clip = Engine.ClipFor != null ? Engine.ClipFor(this, name, (int)value) : null;
			if (clip != null) Play(clip, name, value);
		}

		void Play(Engine.Clip clip, string name, float value)
		{
			m_clip = clip;
			m_sParam = name;
			m_fVal = value;
			m_fTime = 0f;
			m_nNext = 0;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = StringToHash(m_clip != null ? m_clip.sState : "Base Layer.Idle") };
		}

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			if (m_clip != null && Get(m_sParam) != m_fVal) m_clip = null;
			if (m_clip == null && Engine.ClipFor != null)
				for (int i = m_lstOrder.Count - 1; i >= 0 && m_clip == null; i--) {
					string s = m_lstOrder[i];
					if (m_setDone.Contains(s)) continue;
					Engine.Clip clip = Engine.ClipFor(this, s, (int)Get(s));
					if (clip != null) Play(clip, s, Get(s));
				}
			if (m_clip == null) return;
			m_fTime += Time.deltaTime * speed;
			Engine.Clip clipNow = m_clip;
			int nFrom = m_nNext, nTo = nFrom;
			while (nTo < clipNow.lstEvent.Count && nTo < clipNow.lstAt.Count && clipNow.lstAt[nTo] <= m_fTime) nTo++;
			m_nNext = nTo;
			if (m_fTime >= clipNow.fLength) {
				nTo = clipNow.lstEvent.Count;
				m_nNext = clipNow.bHold ? nTo : 0;
				if (clipNow.bLoop) m_fTime = 0f;
				else if (!clipNow.bHold) {
					m_clip = null;
					m_setDone.Add(m_sParam);
				}
			}
			for (int i = nFrom; i < nTo; i++) {
				KeyValuePair<string, object> ev = clipNow.lstEvent[i];
				if (!Alive(this) || !gameObject.activeInHierarchy) return;
				if (ev.Value == null) gameObject.SendMessage(ev.Key, SendMessageOptions.DontRequireReceiver);
				else gameObject.SendMessage(ev.Key, ev.Value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}
}
