// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts, with coroutines (by IEnumerator or by method name).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bOnEnabled;
		internal bool m_bStarted;
		internal List<Coroutine> m_lstCo = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }

		/// <summary>Starts the iterator method named (public or not), handing it the argument (converted to its parameter's type).</summary>
		public Coroutine StartCoroutine(string methodName, object value) { return PlayerLoop.StartCoroutine(this, methodName, value, true); }

		public Coroutine StartCoroutine(string methodName) { return PlayerLoop.StartCoroutine(this, methodName, null, false); }

		/// <summary>Stops every coroutine of this script started by that method name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_lstCo) if (co.m_sName == methodName) co.m_bDone = true;
			m_lstCo.RemoveAll(co => co.m_bDone);
		}

		/// <summary>Stops the coroutine that runs that iterator.</summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_lstCo) if (co.m_e == routine) co.m_bDone = true;
			m_lstCo.RemoveAll(co => co.m_bDone);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_lstCo) co.m_bDone = true;
			m_lstCo.Clear();
		}
	}

	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_e;
		internal MonoBehaviour m_mb;
		internal string m_sName;
		internal bool m_bDone;
		internal object m_oWait;
		internal float m_fUntil;
		internal int m_nFrame;
	}

	/// <summary>Yielded by a coroutine: resumes it after that many seconds of game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	/// <summary>A level being loaded in the background (Application.LoadLevelAsync); yielding it waits till it is done.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_bDone;

		public bool isDone { get { return m_bDone; } }
	}
}
