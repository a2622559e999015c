/*
 * On entry by a Player-tagged root, shows the tutorial step when Tutorial is "N", then destroys
 * itself, firing once.
 */
using UnityEngine;

public class CPortalTrapController : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.transform.root.tag == "Player")
		{
			if (CGameProxy.Instance.Tutorial == "N")
			{
				CUIController uiCtr = GameObject.Find("UI Root").GetComponent<CUIController>();
				uiCtr.DisplayTutorialStep();
			}
			
			Destroy(gameObject);
		}
	}
}
