// Stand-in for NGUI's UIButtonColor: a button's state (normal, disabled) and its normal colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Disabled,
	}

	private State m_state = State.Normal;

	/// <summary>The colour of the normal state: kept, nothing is drawn.</summary>
	public Color defaultColor;

	public State state
	{
		get { return m_state; }
	}

	public void SetState(State state, bool instant)
	{
		m_state = state;
		OnStateChanged();
	}

	/// <summary>Shows the state on the button (UIButton: by its sprite name).</summary>
	protected virtual void OnStateChanged()
	{
	}
}
