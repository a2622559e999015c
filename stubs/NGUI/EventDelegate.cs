// Stand-in for NGUI's EventDelegate: a callback, or a target script plus a method name, kept in the widgets' event lists.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private Callback m_callback;
	private object m_target;
	private string m_sMethod;

	/// <summary>A callback (a method group or a lambda).</summary>
	public EventDelegate(Callback call)
	{
		m_callback = call;
		m_target = call.Target;
		m_sMethod = call.Method.Name;
	}

	/// <summary>A target script and the name of its method, reached even when it is not public.</summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_target = target;
		m_sMethod = methodName;
	}

	/// <summary>False once the target object is destroyed.</summary>
	public bool isValid
	{
		get
		{
			if (m_target is Object) return (Object)m_target != null;
			return m_target != null || m_callback != null;
		}
	}

	public void Execute()
	{
		if (!isValid) return;
		if (m_callback == null) {
			MethodInfo mi = m_target.GetType().GetMethod(m_sMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			m_callback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), m_target, mi);
		}
		m_callback();
	}

	public override bool Equals(object obj)
	{
		EventDelegate del = obj as EventDelegate;
		if (del != null) return ReferenceEquals(m_target, del.m_target) && m_sMethod == del.m_sMethod;
		Callback call = obj as Callback;
		return call != null && ReferenceEquals(m_target, call.Target) && m_sMethod == call.Method.Name;
	}

	public override int GetHashCode()
	{
		return m_sMethod == null ? 0 : m_sMethod.GetHashCode();
	}

	/// <summary>Runs every delegate of the list; a handler may change the list while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray()) {
			if (del != null) del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, new EventDelegate(callback));
	}

	/// <summary>Adds the delegate unless the list already holds the same one.</summary>
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
	{
		foreach (EventDelegate old in list) {
			if (del.Equals(old)) return old;
		}
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(del => del != null && del.Equals(callback)) > 0;
	}
}
