/*
 * Runs the hero's active item. UseActiveItem is a button callback: it checks state and cooldown,
 * restarts the cooldown and spawns a cast prefab. When Tutorial is "Y" it asks CGameProxy to use
 * the item and waits for UseActiveItemFinish; otherwise it calls UseActiveItemFinishHandler
 * directly. That handler applies the effect picked by the item's Effect letter. Timed effects stay
 * until the ResetActiveItem coroutine ends them after SkillTime. m_trnfActEff is shared: it holds
 * the latest spawned effect, which ResetActiveItem destroys.
 */
using UnityEngine;
using LitJson;
using SolnoNex;
using System.Collections;
using System.Collections.Generic;

public partial class CPlayer : CCharacter
{
	private void UseActiveItem()
	{
		if (m_bDead || m_bFinish)
			return ;
			
		// UIButton.current is the NGUI button firing the current event, so this must only run as a
		// button callback.
		if (!UIButton.current.isEnabled)
			return ;
		
		// Progress is stoped.
		if (m_bStop)
			return ;
			
		// Unselect skill
		m_hero.SelectedSkillIndex = -1;
		// The animator parameter gets the same -1, so any selected skill animation is dropped
		// along with the selection.
		m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
		m_bSkill = false;
		
		// The item is ready once accumulated cool time reaches the cooldown. For example, with a
		// 60 cooldown, cool time 60 passes, and resetting it to 0 below restarts the wait.
		if (m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime)
		{
			Debug.Log("Use Active Item");
			CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);
			// Disables the clicked button so the item cannot be pressed again from it.
			UIButton.current.isEnabled = false;
			
			m_hero.ActiveItemCoolTime = 0;
			
			Transform trnfActPrf = Instantiate(m_trnfActPrf, transform.position, transform.rotation) as Transform;
			Destroy (trnfActPrf.gameObject, 2f);
			
			// The handler is subscribed before the request so the reply is not missed; the handler
			// unsubscribes itself first thing.
			if (CGameProxy.Instance.Tutorial == "Y")
			{
				CGameProxy.Instance.UseActiveItemFinish += UseActiveItemFinishHandler;
				CGameProxy.Instance.UseActiveItem(m_hero.HeroNo, m_hero.ActiveItemCode);
			}
			else
			{
				UseActiveItemFinishHandler(activeItemVO.Price);
			}
			
			// The floating text is chosen by item code; any code outside 1–9 sends an empty string
			// to TextEffect.
			string sItem = string.Empty;
			switch(m_hero.ActiveItemCode)
			{
			case 1:		sItem = "[00EA37]HP Recovery![-]";		break;
			case 2:		sItem = "[00EA37]Pow Up![-]";			break;
			case 3:		sItem = "[00EA37]Def Up![-]";			break;
			case 4:		sItem = "[00EA37]Atk Spd Up![-]";		break;
			case 5:		sItem = "[00EA37]Crit Up![-]";			break;
			case 6:		sItem = "[00EA37]Reset Skill CD![-]";	break;
			case 7:		sItem = "[00EA37]Reset Tag CD![-]";		break;
			case 8:		sItem = "[00EA37]Remove Debuffs![-]";	break;
			case 9:		sItem = "[00EA37]Invincible![-]";		break;
			}
			TextEffect(sItem);
		}
	}
	
	/// <summary>
	/// Applies the item's effect, then restarts play through GoNext or IsFinish. It is reached
	/// either from the proxy event or directly from UseActiveItem.
	/// </summary>
	private void UseActiveItemFinishHandler(int nGold)
	{
		CGameProxy.Instance.UseActiveItemFinish -= UseActiveItemFinishHandler;
			
		CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);
		// Targets are cleared and the nav agent stopped so the hero halts while the effect plays.
		m_trgtMon = null;	// Clear Monster
		m_trgtSkMon = null;	// Clear Monster
		m_navMeshAgent.Stop(true);
		
		PlaySoundHandler(58);
		
		switch(activeItemVO.Effect)
		{
		case "H":
			// Only a living hero is healed.
			if (m_hero.CurrentHealthPoint > 0.0f)
			{
				// Calculate healing
				m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
				m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
				
				// The heal is a fraction of HealthPoint: 1000 HP with Value 0.3 restores 300.
				float fHealth = m_hero.HealthPoint * activeItemVO.Value;
				
				m_hero.AddHealthPoint(fHealth);
				
				Destroy (m_trnfActEff.gameObject, 3f);
				
				// Display Text Effect
				HealEffect((int)(fHealth));
				
				// Update HP Bar
				UISlider sldr = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				sldr.value = m_hero.CurrentHealthRatio;
				
				// Invisible Danger
				if (m_hero.CurrentHealthRatio >= 0.3f)
				{
					m_trnfDanger.gameObject.SetActive(false);
					m_bDanger = false;
					m_trnfChg.gameObject.SetActive(false);
					DisplayChangeOneButton(false);
				}
			}
			break;
			
		case "A":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			// Timed buff: the value stays until ResetActiveItem runs after SkillTime and calls
			// ResetActive. The coroutine is started by name, as are the other timed effects.
			m_hero.ActiveAttack = activeItemVO.Value;
			StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
			break;
		
		case "D":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
			
			m_hero.ActiveDefence = activeItemVO.Value;
			StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
			break;
			
		case "P":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			m_hero.ActiveAttackSpeed = activeItemVO.Value;
			StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
			break;
			
		case "C":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			m_hero.ActiveCritical = activeItemVO.Value;
			StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
			break;

		case "I":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
			Destroy(m_trnfActEff.gameObject, 3f);
			
			// Adds a huge amount of skill cool time so every skill counts as ready. The loop then
			// re-enables disabled skill buttons and clears their countdown label and fill.
			m_hero.AddSkillCoolTime(1000000f);
			
			for(int i=0;i<m_charSkillList.Count;i++)
			{
				UIButton btnSkill = m_charSkillList[i].gameObject.GetComponent<UIButton>();
				
				if (!btnSkill.isEnabled)
				{
					UISprite imgCltim = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
					UILabel lblClTim = m_charSkillList[i].Find("Label").GetComponent<UILabel>();
					
					btnSkill.isEnabled = true;
					lblClTim.text = string.Empty;
					imgCltim.fillAmount = 0f;
				}
			}
			break;
			
		case "N":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
			Destroy(m_trnfActEff.gameObject, 3f);
			
			// Starts at 1, so coolTimes[0] is untouched. Each other slot gains 30 and its matching
			// m_charImgList button is re-enabled. m_charImgList therefore needs at least
			// coolTimes.Length entries.
			for (int i=1;i<CGameProxy.coolTimes.Length;i++)
			{
				CGameProxy.coolTimes[i] += 30.0f;
				
				UIButton btnImg = m_charImgList[i].GetComponent<UIButton>();
				UILabel lblClTim = m_charImgList[i].Find("Label").GetComponent<UILabel>();
				UISprite imgCltim = m_charImgList[i].Find("Cover").GetComponent<UISprite>();
				if (!btnImg.isEnabled)
				{
					btnImg.isEnabled = true;
					lblClTim.text = string.Empty;
					imgCltim.fillAmount = 0f;
				}
			}
			break;
		
		case "U":
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
			Destroy(m_trnfActEff.gameObject, 3f);
			
			RemoveDebuff ();
			break;
			
		case "M":
			// Damage is blocked until ResetActiveItem clears m_bNoDmg after SkillTime.
			m_bNoDmg = true;
			
			m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
			break;
		}
		
		if (AutoPlay)
			StartCoroutine("GoNext");
		else
			StartCoroutine("IsFinish");
	}
	
	/// <summary>
	/// Counts the gold label down from its displayed value in N_SMN_TIME steps, 0.05 s apart. For
	/// example, nGold 1000 with 10 steps takes 100 per step. When nGold is smaller than the step
	/// count, nDv is 0 and the loop stops after one wait. The final line sets the label to
	/// CurrentGold, which also covers the remainder lost in the integer division.
	/// </summary>
	private IEnumerator MinusGold(int nGold)
	{
		int nCur = int.Parse(m_lblGold.text.Replace(",", string.Empty));
		int nDv = nGold / N_SMN_TIME;
		for(int i=0;i<N_SMN_TIME;i++)
		{
			yield return new WaitForSeconds(0.05f);
			
			if (nDv == 0)
				break;
			
			nCur -= nDv;
			m_lblGold.text = nCur.ToString("#,##0");
		}
		m_lblGold.text = CGameProxy.Instance.CurrentGold.ToString("#,##0");
	}
	
	/// <summary>
	/// Ends any timed item after fSec. It clears m_bNoDmg and destroys whichever effect
	/// m_trnfActEff holds at that moment.
	/// </summary>
	private IEnumerator ResetActiveItem(float fSec)
	{
		yield return new WaitForSeconds(fSec);
		
		m_hero.ResetActive();
		m_bNoDmg = false;
		
		if (m_trnfActEff != null)
			Destroy(m_trnfActEff.gameObject);
	}
	
	public void PlayEffectSound(AudioClip au)
	{
		audio.PlayOneShot(au);
	}
	
	private void SetAttackButton(bool bEnabled)
	{
		// Under AutoPlay the attack button stays disabled whatever bEnabled says.
		if (AutoPlay)
			m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = false;
		else
			m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = bEnabled;
		
		DisplayOneButton();
	}
	
	/// <summary>
	/// Returns the next character index, or -1 when there is none; the character is switched only
	/// for an index of 0 or more.
	/// </summary>
	public int ChangeCharactersButton()
	{
		int nCtrNext = GetNextCharacter();
		if (nCtrNext > -1)
		{
			ChangeCharacter(nCtrNext);
		}
		return nCtrNext;
	}
}
