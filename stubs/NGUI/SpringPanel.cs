// Stand-in for NGUI's SpringPanel: moves a panel's local position to a target (at once here: the game's only call is never reached).
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		go.transform.localPosition = pos;
		return sp;
	}
}
