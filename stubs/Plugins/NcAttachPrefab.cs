// Stands in for the effect plugin's (FXMaker) NcAttachPrefab component: the game only sets its prefab speed.
using UnityEngine;

/// <summary>an effect's prefab-attaching component; the game sets m_fPrefabSpeed to the hero's attack speed (nothing is drawn)</summary>
public class NcAttachPrefab : MonoBehaviour
{
	public float m_fPrefabSpeed = 1f;
}
