/*
 * Shows and hides the tutorial's NGUI panels and sends player responses back to the stage
 * controller. Display methods called by the stage steps reveal a message box, banner, button
 * highlight, hero icons or portal. The matching response methods hide their element and call
 * ProcessTutorial. Start caches the stage controller and both panels, so it must run before any
 * other method.
 */
using UnityEngine;
using System.Collections;

public class CTutoUIController : MonoBehaviour {

	void Start () {
		
		m_stgCtrl = GameObject.Find("Stage").GetComponent<CTutoStageController>();
		
		m_trnfPnlTuto = transform.Find ("PanelTutorial");

		m_trnfPnl = transform.Find ("Panel");
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// The continue button stays hidden for two seconds. At step 13 time is frozen, so that
	/// scaled-time wait would never end, and the button is shown at once.
	/// </summary>
	public void DisplayMessage(string sStr)
	{
		m_trnfPnlTuto.Find("Text/Label").GetComponent<UILabel>().text = sStr;
		
		m_trnfPnlTuto.Find ("Text/Button").gameObject.SetActive(false);
		
		m_trnfPnlTuto.gameObject.SetActive(true);
		
		if (m_stgCtrl.Step == 13) {
			m_trnfPnlTuto.Find("Text/Button").gameObject.SetActive(true);
		}
		else {
			StartCoroutine("StartShowButton");
		}
	}

	IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds(2f);
		
		m_trnfPnlTuto.Find("Text/Button").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Clears and hides the message box before advancing, so the next DisplayMessage starts from an
	/// empty panel.
	/// </summary>
	public void GoNextStep()
	{
		m_trnfPnlTuto.Find("Text/Label").GetComponent<UILabel>().text = string.Empty;
		
		m_trnfPnlTuto.gameObject.SetActive(false);
	
		m_stgCtrl.ProcessTutorial();
	}

	/// <summary>
	/// The banner tweens between x 5000 and x 0 at height 600. Forward plays toward x 0, and
	/// reverse plays back toward x 5000.
	/// </summary>
	public void DisplayTopMessage(string sStr, bool bForward)
	{
		m_trnfPnl.Find("TopText/Label").GetComponent<UILabel>().text = sStr;
		
		TweenPosition twnPos = m_trnfPnl.Find ("TopText").GetComponent<TweenPosition>();
		twnPos.from = new Vector3(5000, 600, 0);
		twnPos.to = new Vector3(0, 600, 0);
		if (bForward) {
			twnPos.PlayForward();
		}
		else {
			twnPos.PlayReverse();
		}
		
		twnPos.enabled = true;
	}
	
	public void FinishMission()
	{
		DisplayTopMessage(string.Empty, false);
		
		Transform trnfCmpl = m_trnfPnl.Find ("Complete");
		// Zero scale and reset tweens make the banner grow and fade in again on every finished
		// mission.
		trnfCmpl.localScale = new Vector3(0, 0, 1);
		TweenScale twnScl = trnfCmpl.GetComponent<TweenScale>();
		twnScl.ResetToBeginning();
		twnScl.enabled = true;
		
		TweenAlpha twnAlpha = trnfCmpl.GetComponent<TweenAlpha>();
		twnAlpha.ResetToBeginning();
		twnAlpha.enabled = true;
		
		m_trnfPnl.Find ("Complete").gameObject.SetActive(true);
	}
	
	public void DisplayAttack() {
		m_trnfPnl.Find ("Attack/Sprite").gameObject.SetActive(true);
	}
	
	public void Attack() {
		m_trnfPnl.Find ("Attack/Sprite").gameObject.SetActive(false);
		
		m_stgCtrl.ProcessTutorial();
	}
	
	public void DisplayUseSkill() {
		m_trnfPnl.Find ("SkillButton1/Sprite").gameObject.SetActive(true);
	}
	
	public void UseSkill() {
		m_trnfPnl.Find ("SkillButton1/Sprite").gameObject.SetActive(false);
		
		m_stgCtrl.ProcessTutorial();
	}
	
	public void DisplayOnButton(bool bShow)
	{
		m_trnfPnlTuto.Find ("One").gameObject.SetActive(bShow);
	}
	
	public void DisplayHeroes() {
		m_trnfPnl.Find ("Char1:1").gameObject.SetActive(true);
		m_trnfPnl.Find ("Char2:2").gameObject.SetActive(true);
		// Only the second hero gets a highlight sprite, which ChangeCharcter hides before
		// advancing.
		m_trnfPnl.Find ("Char2:2").Find("Sprite").gameObject.SetActive(true);
		m_trnfPnl.Find ("Char3:3").gameObject.SetActive(true);
	}
	
	public void ChangeCharcter() {
		m_trnfPnl.Find ("Char2:2").Find("Sprite").gameObject.SetActive(false);
		
		m_stgCtrl.ProcessTutorial();
	}
	
	public void DisplayPortal() {
		Transform trnfStage = GameObject.Find("Stage").transform;
		trnfStage.Find("warpzone_03").gameObject.SetActive(true);
		trnfStage.Find("Arrow2").gameObject.SetActive(true);
	}
	
	CTutoStageController m_stgCtrl;
	
	Transform m_trnfPnlTuto;
	
	Transform m_trnfPnl;
}
