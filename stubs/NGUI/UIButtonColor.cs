// Stand-in for NGUI's UIButtonColor: a button's state (normal, hover, pressed, disabled) and its normal colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	private State m_state = State.Normal;
	private Color? m_clrDefault;

	public State state
	{
		get { return m_state; }
		set { SetState(value, false); }
	}

	/// <summary>The widget's colour in the normal state (its own colour until one is given).</summary>
	public Color defaultColor
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return m_clrDefault ?? (widget != null ? widget.color : Color.white);
		}
		set
		{
			m_clrDefault = value;
			if (m_state == State.Normal) OnStateChanged();
		}
	}

	public virtual void SetState(State state, bool instant)
	{
		m_state = state;
		OnStateChanged();
	}

	/// <summary>Shows the state on the button's own widget.</summary>
	protected virtual void OnStateChanged()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null && m_state == State.Normal && m_clrDefault.HasValue) widget.color = m_clrDefault.Value;
	}
}
