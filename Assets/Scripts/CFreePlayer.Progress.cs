/*
 * Runs the player's in-stage loop: auto-targeting the nearest monster, crediting drops, ticking
 * skill, item, summon and hero-swap cooldowns into their NGUI buttons, applying monster and
 * damage-over-time hits, and ending the stage through the save callback. Targeting flows from
 * GetMinDistMonster into AttackMonster, and IsFinish and GoNext pick the next target after each
 * attack, preferring a monster hit by an active skill. Currency and keys are added both to the
 * stage counters shown on screen and to the CGameProxy singleton, which also holds the cooldown
 * arrays, summon time and status-effect counts. The end sequence is ordered: DisplayMessage stores
 * m_nDv, FinishResultMessage starts SaveGameStart, which reads it, and SaveGameFinishedHandler
 * opens the result UI once and then unsubscribes.
 */
using UnityEngine;
using System.Collections;
using SolnoNex;

public partial class CFreePlayer : CCharacter
{
	/**
	 * Player가 Auto Attack하는 Method
	 * */
	public void Attack(){
		if (m_bStop) {
			return;
		}
		
		// The button is turned off before a target is looked for, so it stays off when no monster
		// is found.
		SetAttackButton(false);
		
		GameObject gmObj = GetMinDistMonster();
		if(gmObj != null) {
			AttackMonster ("A", gmObj, m_hero.AttackRange);
		}
	}
	
	/**
	 * Stage진행중 얻었던 Item 보상 화면에 Display하는 Method
	 * */
	public void DiaplayReceiveItemEffect (string sParams) {
		TweenScale ts = null;
		// sParams is "Type:Count"; for example "GoldKey:2" adds 2 to m_nGdKey and replays the pop
		// tween on the gold key sprite. Only these stage counters change here, not the CGameProxy
		// totals.
		string[] sParam = sParams.Split(':');
		int nCnt = int.Parse(sParam[1]);
		
		switch (sParam[0]) {
			case "SmallGold": 
				m_nGold += nCnt;
				ts = m_uiLblDropGold.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				break;
			case "MagicFrag":
				m_nJewel += nCnt;
				ts = m_uiLblDropJewel.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				break;
			case "GoldKey":
				m_nGdKey += nCnt;
				ts = m_uiLblDropGdKey.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				break;
			case "SilverKey":
				m_nSvKey += nCnt;
				ts = m_uiLblDropSvKey.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				break;
			case "BronzeKey":
				m_nBrKey += nCnt;
				ts = m_uiLblDropBrKey.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				break;
		}
		Debug.Log ("DiaplayReceiveItemEffect : " + sParams);
		// Rewinding before enabling makes the tween replay from its start even if it is still
		// running from an earlier drop.
		ts.ResetToBeginning();
		ts.enabled = true;
	}
	
	/**
	 * Monster에게서 Item을 획득했을 경우
	 * */
	public void ReceiveRewards (int nItemCd, int nCnt, string sMonType) {
		TweenScale ts = null;
		string sTxt = string.Empty;
		
		switch (nItemCd) {
			case 0 :
				
				int nCnt2 = nCnt;
				if (m_hero.EquipmentHp != null)
				{
					// The equipment bonus is a fraction added to 1 and the result is truncated:
					// 100 gold with a "gold" value of 0.25 gives 125.
					nCnt2 = (int)(nCnt * (1f + m_hero.EquipmentHp.GetValue("gold")) );
				}
				
				// Only type "X" drops count toward the on-screen stage total and the sprite pop;
				// every type adds to the CGameProxy total and its Term counter.
				if (sMonType == "X") {
					m_nGold += nCnt2;
				}
				CGameProxy.Instance.Gold += nCnt2;
				CGameProxy.Instance.TermGold += nCnt2;
				ts = m_uiLblDropGold.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				// The [FFA200]...[-] wrapper is NGUI colour markup that tints just the enclosed
				// text.
				sTxt = "[FFA200]Gold![-]";
				break;
			case 10000 :
				
				int nCnt3 = nCnt;
				if (m_hero.EquipmentHp != null)
				{
					nCnt3 = (int)(nCnt * (1f + m_hero.EquipmentHp.GetValue("jwl")) );
				}
				if (sMonType == "X") {
					m_nJewel += nCnt3;
				}
				CGameProxy.Instance.Jewel += nCnt3;
				CGameProxy.Instance.TermJewel += nCnt3;
				ts = m_uiLblDropJewel.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				sTxt = "[FFA200]Crystal![-]";
				break;
				
			//GOLD KEY
			case 10101 :
				CGameProxy.Instance.GoldKey += nCnt;
				CGameProxy.Instance.TermGoldKey += nCnt;
				ts = m_uiLblDropGdKey.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				sTxt = "[FFA200]Gold Key![-]";
				break;
	
			//SILVER KEY	
			case 10102 :
				CGameProxy.Instance.SilverKey += nCnt;
				CGameProxy.Instance.TermSilverKey += nCnt;
				ts = m_uiLblDropSvKey.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				sTxt = "[FFA200]Silver Key![-]";
				break;
			
			//BRONZE KEY	
			case 10103:
				CGameProxy.Instance.BronzeKey += nCnt;
				CGameProxy.Instance.TermBronzeKey += nCnt;
				ts = m_uiLblDropBrKey.transform.parent.Find ("Sprite").GetComponent<TweenScale>();
				sTxt = "[FFA200]Bronze Key![-]";
				break;
		}
		if (sMonType == "X") {
			ts.ResetToBeginning();
			ts.enabled = true;
		}
		TextEffect(sTxt);
	}
	
	/**
	 * 화면 왼쪽 Hero 이미지 Index 반환
	 * */
	private int GetCharImgIndex (int nHeroNo) {
		for (int i = 0; i < 3; i++) {
			// Image names carry the hero number after a colon; the part after the first ':' is
			// parsed and matched. Only the first three images are searched, and -1 means no match.
			if (int.Parse(m_charImgList[i].name.Split(':')[1]) == nHeroNo) {
				return i;
			}
		}
		return -1;
	}
	
	/**
	 * Level Up
	 * */
	private IEnumerator DisplayLevelUp (CHeroVO heroVO) { 
		// The index is used directly below, so the hero must own one of the three images.
		int nImgIdx = GetCharImgIndex(heroVO.HeroNo);
		Debug.Log ("DisplayLevelUp : " + nImgIdx);
		yield return new WaitForSeconds(0.5f);
		
		UISlider uiSlider = m_charImgList[nImgIdx].Find ("Progress Bar").GetComponent<UISlider>();
		uiSlider.value = heroVO.CurrentHealthRatio;
		
		m_charImgList[nImgIdx].Find ("LvlUp").gameObject.SetActive (true);
		
		// 현재 캐릭터가 레벨업 했으면 수치값도 반영한다.
		if (heroVO.HeroNo == m_hero.HeroNo) {
			UISlider uiSliderHp = null;
			if (m_trnfHpBar != null) {
				// The main HP bar is refreshed as well only when the hero that levelled up is the
				// one being played.
				uiSliderHp = m_trnfHpBar.Find ("Progress Bar").GetComponent<UISlider>();
				uiSliderHp.value = heroVO.CurrentHealthRatio;
			}
		}
		
		m_trnfDanger.gameObject.SetActive (false);
		m_trnfChg.gameObject.SetActive (false);
		DisplayChangeOneButton (false);
		
		// Level UP Sound Effect
		PlaySoundHandler(52);
	}
	
	/**
	 * Boss몬 등장시 사운드 이펙트
	 * */
	private IEnumerator PlayAudioClip (int nSnd, float fSec) {
		// Delays a sound by fSec seconds without blocking the caller.
		yield return new WaitForSeconds(fSec);
		PlaySoundHandler(nSnd);
	}
	
	/**
	 * 공격 후 공격 애니메이션 실행
	 * */
	private IEnumerator IsFinish() {		
		yield return new WaitForSeconds(0.05f);
		
		// While stopped, all three state flags are cleared and pushed to the animator so the
		// character returns to idle.
		if (m_bStop) {
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			
			m_animator.SetBool ("IsMove", IsMove);
			m_animator.SetBool ("IsAttack", IsAttack);
			m_animator.SetBool ("IsDamage", m_bDamage);
		} else {
			// Retargeting happens only when no skill is selected, so a pending skill keeps its own
			// target.
			if (m_hero.SelectedSkillIndex == -1) {
				m_bZoomIn = false;
				m_bZoomOut = true;

                GameObject gmObj = null;

				// Active Skill을 사용하여 몬스터가 죽었을 경우 가까운 몬스터로 타겟을 재설정하지 않는다.
				if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
					gmObj = m_trgtSkMon;
					m_trgtSkMon = null;
					Debug.Log ("IsFinish :: Skill Damaged Monster");
				} else {
					gmObj = GetMinDistMonster();
				}
				
				// Unlike GoNext this does not attack; it only re-enables the attack button when a
				// live target exists.
				if(gmObj != null && gmObj.tag == "Monster") {
					if(!m_trnfAtkBtn.GetComponent<UIButton>().isEnabled){
						SetAttackButton(true);
					}
				}
			}
		}
	}
	
	/**
	 * 공격 후 또는 몬스터가 죽었을 경우 다음 공격방향을 설정 한다
	 * */
	private IEnumerator GoNext(){
		yield return new WaitForSeconds(0.01f);

		if (m_bStop) {
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;

			m_animator.SetBool ("IsMove", IsMove);
			m_animator.SetBool ("IsAttack", IsAttack);
			m_animator.SetBool ("IsDamage", m_bDamage);
		} else {
			if (m_hero.SelectedSkillIndex == -1) {
				m_hero.SelectedSkillIndex = -1;

                GameObject gmObj = null;

				// Active Skill을 사용하여 몬스터가 죽었을 경우 가까운 몬스터로 타겟을 재설정하지 않는다.
				if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
					gmObj = m_trgtSkMon;
					m_trgtSkMon = null;
					Debug.Log ("GoNext :: Skill Damaged Monster");
				} else {
					gmObj = GetMinDistMonster();
				}
				
				if(gmObj != null){
					// No attack is started while a target pointer exists.
					if(m_trnfTargetPointer == null){
						AttackMonster ("A", gmObj, m_hero.AttackRange);
						Debug.Log ("GoNext :: AttackMonster");
						// A target more than 10 units away triggers a zoom-out so it stays on
						// screen.
						if(Vector3.Distance (gmObj.transform.position, transform.position) > 10f){
							m_bZoomIn = false;
							m_bZoomOut = true;
						}
					}
				} else {
					IsAttack = false;
					m_animator.SetBool ("IsAttack", IsAttack);
					
					// With no monster left, this polls once per second and its only exit is
					// finding one, after which the attack starts.
					while(true) {
						yield return new WaitForSeconds(1f);
						gmObj = GetMinDistMonster();
						if(gmObj != null){
							break;
						}
					}
					
					AttackMonster ("A", gmObj, m_hero.AttackRange);
				}
			}
		}
	}
	
	/**
	 * 소환사의 시간이 전부 흘렀을 경우 체크하는 Method
	 * */
	private void CheckSummonTime(){
		if (m_smmn != null) {
			// 20 seconds is the summon lifetime; the same value scales the fill bar below.
			if (CGameProxy.Instance.SummonTime >= 20f) {
				GameObject gmObj = GameObject.Find ("Summon");
				
				if (gmObj != null) {
					Transform effObj = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), gmObj.transform.position, gmObj.transform.rotation) as Transform;
					Destroy (effObj.gameObject, 1f);
					
					CSummon summon = gmObj.GetComponent<CSummon>();
					// FinishTimeout is called on the summon before its object is destroyed.
					summon.FinishTimeout();
					
					Destroy (GameObject.Find ("Summon").gameObject);
					m_smmn = null;
					
					Transform trnfBtn = m_trnfUIRoot.Find ("Panel/SummonButton");
					// With no mercenaries left the button is cleared and disabled; otherwise it is
					// re-enabled and the summon state reset. SummonTime is reset only in that
					// second branch.
					if (CGameProxy.Instance.MercenaryList.Count == 0) {
						trnfBtn.Find ("BackgroundOff").GetComponent<UISprite>().fillAmount = 0f;
						
						trnfBtn.GetComponent<UIButton>().enabled = false;
						trnfBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
						
						trnfBtn.Find ("Label").GetComponent<UILabel>().text = string.Empty;
					} else {
						trnfBtn.gameObject.SetActive (true);
						
						trnfBtn.Find ("Label").GetComponent<UILabel>().text = string.Empty;
						trnfBtn.Find ("BackgroundOff").GetComponent<UISprite>().fillAmount = 0f;
						
						trnfBtn.GetComponent<UIButton>().enabled = true;
						trnfBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);

                        CGameProxy.Instance.IsUseMercenary = false;
                        CGameProxy.Instance.SummonTime = 0;
					}	
				}
			}
			else {
				Transform trnfBtn = m_trnfUIRoot.Find ("Panel/SummonButton");
				
				// SummonTime 12.6 gives a fill of 0.63 and a label of N_SMN_TIME minus 12.
				trnfBtn.Find ("BackgroundOff").GetComponent<UISprite>().fillAmount = CGameProxy.Instance.SummonTime / 20f;
				trnfBtn.Find ("Label").GetComponent<UILabel>().text = (N_SMN_TIME-(int)CGameProxy.Instance.SummonTime).ToString();
			}
		}
	}
	
	/**
	 * ActiveItem의 CoolTime을 체크하는 Method
	 * */
	private void CheckActiveItem () {
		// Every hero's cooldown advances by Time.deltaTime, not just the active one's, so heroes
		// swapped out keep recovering; this expects one call per frame.
		for (int i = 0; i < m_arrHero.Length; i++) {
			m_arrHero[i].AddActiveItemCoolTime(Time.deltaTime);
		}
		
		Transform trnfBtn = m_trnfUIRoot.Find ("Panel/ActiveItem");
		UIButton btn = trnfBtn.GetComponent<UIButton>();
		
		if (btn.isEnabled == false) {
			UISprite sprtBtn = trnfBtn.Find ("BackgroundOff").GetComponent<UISprite>();
			UILabel lblCoolTime = trnfBtn.Find ("Label").GetComponent<UILabel>();
			
			// Only the current hero's cooldown drives the shared button. With a cooldown of 10 and
			// 3.7 elapsed, the label shows 7 and the fill is 0.63.
			if ( m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime ) {
				btn.isEnabled = true;
				lblCoolTime.text = string.Empty;
				sprtBtn.fillAmount = 0f;
			} else {
				lblCoolTime.text = ( m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime) ).ToString();
				sprtBtn.fillAmount = 1f - (m_hero.ActiveItemCoolTime / m_hero.ActiveItemCooldownTime);
			}
		}
	}
	
	/**
	 * 스킬 버튼의 CoolTime을 체크하는 Method
	 * */
	private void CheckSkillButton () {
		for (int i = 0; i < m_arrHero.Length;  i++) {
			m_arrHero[i].AddSkillCoolTime(Time.deltaTime);
		}
		
		// Skill buttons show the current hero's skills, so button i maps to skill i of
		// m_arrHero[nIdx].
		int nIdx = GetCurrentCharacterIndex();
		
		for (int i = 0; i < m_charSkillList.Count; i++) {
			UIButton btn = m_charSkillList[i].gameObject.GetComponent<UIButton>();
			UISprite sprtBtn = m_charSkillList[i].Find ("BackgroundOff").GetComponent<UISprite>();
			UILabel lblCoolTime = m_charSkillList[i].Find ("Label").GetComponent<UILabel>();
			
			if (btn.isEnabled == false) {
				if (m_arrHero[nIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i)) {
					
					// Heal skills ("H") recharge only if the heal would not go past max HP: with
					// HealthPoint 1000 and skillAttackPoint 0.2 the heal is 200, so current HP
					// must be 800 or less.
					if (m_arrHero[nIdx].SkillList[i].skillType == "H") {
						float fHealPoint = m_arrHero[nIdx].HealthPoint * m_arrHero[nIdx].SkillList[i].skillAttackPoint;
						if ((m_arrHero[nIdx].CurrentHealthPoint + fHealPoint) <= m_arrHero[nIdx].HealthPoint) {
							m_arrHero[nIdx].RechargeSkill (i);
							DisplayOneButton ();
						}	
					} else {
						m_arrHero[nIdx].RechargeSkill (i);
						DisplayOneButton ();
					}
					
					// The button is enabled even when a heal skill was not recharged above.
					btn.isEnabled = true;
					lblCoolTime.text = string.Empty;
					sprtBtn.fillAmount = 0f;
				} else {
					lblCoolTime.text = (m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_arrHero[nIdx].GetSkillCoolTimeByIndex(i))).ToString();
					sprtBtn.fillAmount = 1f - (m_arrHero[nIdx].GetSkillCoolTimeByIndex(i) / m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i));
				}
			} else {
				// An enabled heal skill that finished cooling down but was held back is recharged
				// here once HP has dropped enough.
				if (m_arrHero[nIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i) && m_arrHero[nIdx].SkillList[i].skillType == "H") {
					float fHealPoint = m_arrHero[nIdx].HealthPoint * m_arrHero[nIdx].SkillList[i].skillAttackPoint;
					if ((m_arrHero[nIdx].CurrentHealthPoint + fHealPoint) <= m_arrHero[nIdx].HealthPoint) {
						m_arrHero[nIdx].RechargeSkill (i);
						DisplayOneButton ();
					}
				}
			}
		}
	}
	
	/**
	 * 캐릭터 변경 버튼을 체크하는 Method
	 * */
	private void CheckChangeCharacterButtons () {
		// coolTimes and healthCoolTimes are indexed by image slot i, not by hero; nCharIdx maps
		// the slot to m_arrHero through the hero number in the image name.
		for (int i = 0; i < CGameProxy.coolTimes.Length; i++) {
			CGameProxy.coolTimes[i] += Time.deltaTime;
			CGameProxy.healthCoolTimes[i] += Time.deltaTime;
			
			UIButton btn = m_charImgList[i].GetComponent<UIButton>();
			UILabel lblCoolTime = m_charImgList[i].Find ("Label").GetComponent<UILabel>();
			UISprite sprtBtn = m_charImgList[i].Find ("Cover").GetComponent<UISprite>();
			int nCharIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[i].name.Split(':')[1]));
			
			if (btn.isEnabled == false) {
				// A slot becomes selectable again after 30 seconds.
				if (CGameProxy.coolTimes[i] >= 30f) {
					btn.isEnabled = true;
					lblCoolTime.text = string.Empty;
					sprtBtn.fillAmount = 0f;
					// In auto play, a slot freeing up while the current hero is under 30% HP
					// triggers a swap if GetNextCharacter finds a candidate.
					if (AutoPlay) {
						if (m_hero.CurrentHealthRatio < 0.3f) {
							int nNext = GetNextCharacter();
							if (nNext > -1) {
								ChangeCharacter(nNext);	
							}
						}
					}
				}
				
				if (CGameProxy.healthCoolTimes[i] < 30f) {
					lblCoolTime.text = (30f - Mathf.Floor(CGameProxy.healthCoolTimes[i])).ToString();
					// A resting hero regains HealthPoint * deltaTime / 100 per call, about 1% of
					// max HP per second, for up to 30 seconds.
					m_arrHero[nCharIdx].AddHealthPoint (m_arrHero[nCharIdx].HealthPoint * (Time.deltaTime / 100));
					sprtBtn.fillAmount = 1f - (CGameProxy.healthCoolTimes[i] / 30f);
				}
			}
			
			UISlider uiSlider = m_charImgList[i].Find ("Progress Bar").GetComponent<UISlider>();
			uiSlider.value = m_arrHero[nCharIdx].CurrentHealthRatio;
			
			// An empty bar is hidden with alpha 0.
			if (uiSlider.value == 0f) {
				uiSlider.alpha = 0f;
			} else {
				uiSlider.alpha = 1f;
			}
		}
	}
	
	/**
	 * 플레이어의 위치에서 가장 가까운 몬스터 오브젝트를 반환하는 Method
	 * */
	private GameObject GetMinDistMonster () {
		// FindGameObjectsWithTag scans the scene on each call.
		GameObject[] gmObjsEnemies = GameObject.FindGameObjectsWithTag ("Monster");
		GameObject gmTarget = null;
		
		// The start value acts as "no target yet"; null is returned when no tagged monster exists.
		float fDist = 10000000f;
		foreach(GameObject gmEnemy in gmObjsEnemies) {
			if (gmEnemy.tag == "Monster") {
				float fGetDist = Vector3.Distance(transform.position, gmEnemy.transform.position);
				// Using <= means a later monster at an equal distance replaces an earlier one.
				if (fGetDist <= (fDist )) {
					gmTarget = gmEnemy;
					fDist = fGetDist;
				}
			}
		}
		
		return gmTarget;
	}

    /// <summary>
    /// top부터 bottom까지 childs를 순회하면서 name을 비교 해당 Transform을 반환한다.
    /// </summary>
    private Transform GetTransformByName (Transform trans, string sNm) {
		// Depth-first, pre-order search: the node itself is checked before its children, and the
		// first match found is returned.
		Transform transRtn = null;
		
		if (trans.name == sNm) {
			return trans;
		}
		
		foreach (Transform tr in trans) {
			transRtn = GetTransformByName(tr, sNm);
			
			if (transRtn != null){
				return transRtn;
			}
		}
		
		return null;
	}
	
	/**
	 * 플레이어가 몬스터에게 공격받았을 경우 화면에 데미지를 Display하는 Method
	 * */
	private void DamageEffect (float fDmg) {
		// The label is set on the prefab before cloning so the clone carries the number.
		m_trnfDmgPrf.Find ("Label").GetComponent<UILabel>().text = fDmg.ToString ();
		Transform trnf = Instantiate (m_trnfDmgPrf, m_trnfChar.Find ("pos_top").position, Quaternion.identity) as Transform;
		trnf.localEulerAngles = new Vector3(49.96f, 0f, 0f);
		// The clone starts 0.5 units above pos_top; the tween moves it from 0.5 to 4.5 units
		// above, and it is destroyed after 1.6 seconds.
		trnf.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		
		TweenPosition tws = trnf.GetComponent<TweenPosition>();
		tws.from = m_trnfChar.Find ("pos_top").position + (Vector3.up*0.5f);
		tws.to = m_trnfChar.Find ("pos_top").position + (Vector3.up*4.5f);
		
		Destroy(trnf.gameObject, 1.6f);
	}
	
	/**
	 * 플레이어가 힐을 받았을 경우 화면에 회복량를 Display하는 Method
	 * */
	private void HealEffect (float fHeal) {
		// Same sequence as DamageEffect, using the heal prefab.
		m_trnfHealPrf.Find ("Label").GetComponent<UILabel>().text = fHeal.ToString ();
		Transform trnf = Instantiate (m_trnfHealPrf, m_trnfChar.Find ("pos_top").position, Quaternion.identity) as Transform;
		trnf.localEulerAngles = new Vector3(49.96f, 0f, 0f);
		trnf.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		
		TweenPosition tws = trnf.GetComponent<TweenPosition>();
		tws.from = m_trnfChar.Find ("pos_top").position + (Vector3.up*0.5f);
		tws.to = m_trnfChar.Find ("pos_top").position + (Vector3.up*4.5f);
		
		Destroy(trnf.gameObject, 1.6f);
	}
	
	/**
	 * FreeMonster로 부터 Item을 획득하였을 경우 Text이펙트를 Display하는 Method
	 * */
	private void TextEffect (string sTxt) {
		// Only one item text exists at a time; a new one replaces the previous one even if it has
		// not timed out.
		if (m_trnfTxt != null) {
			Destroy (m_trnfTxt.gameObject);
		}
		
		UILabel lblText = m_trnfTxtPrf.Find ("Label").GetComponent<UILabel>();
		lblText.text = sTxt;
		lblText.effectStyle = UILabel.Effect.Outline;
		lblText.effectColor = new Color(255f, 255f, 255f);
		lblText.effectDistance = new Vector2(2f, 2f);
		// The prefab label is styled first so the clone inherits the text and outline, and the
		// clone is placed 1 unit above pos_top.
		m_trnfTxt = Instantiate (m_trnfTxtPrf, m_trnfChar.Find ("pos_top").position, Quaternion.identity) as Transform;
		m_trnfTxt.localEulerAngles = new Vector3(49.96f, 0f, 0f);
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 1.0f, m_trnfChar.position.z);
		
		Destroy(m_trnfTxt.gameObject, 3f);
	}
	
	/**
	 * Play가 종료되었을 경우의 메세지 및 결과값을 Display하는 Method
	 * */
	private IEnumerator DisplayMessage (int nDv) {
		Camera.main.GetComponent<CameraSmooth>().Org = true;
		
		m_fMinFOV = 20f;
		m_fInRatio = 0.2f;
		
		m_bZoomIn = true;
		m_bZoomOut = false;
		
		// m_nDv is stored for SaveGameStart to read; 1 marks the player's death, any other value a
		// finished stage.
		m_nDv = nDv;
		m_uiSprtCrt.transform.parent.Find ("GameCrt_FX_ready").gameObject.SetActive (false);
		m_uiOnButton.transform.Find ("main_sk_fx_light").gameObject.SetActive(false);
		
		m_trnfUIRoot.Find ("GameTextPanel/Result").gameObject.SetActive (true);
		
		// Play Result Sound
		PlaySoundHandler(51);
	
		// 모든 몬스터의 공격 중지
		GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag ("Monster");
		// StopAttack is sent to each monster so none keeps hitting while the result shows.
		foreach (GameObject mon in gmObjsMons) {
			mon.SendMessage ("StopAttack");
		}
		
		m_uiLblDropGold.text = CGameProxy.Instance.Gold.ToString("#,##0");
		m_uiLblDropJewel.text = CGameProxy.Instance.Jewel.ToString("#,##0");
		
		if (nDv == 1) {
			// The one-second wait lets the result banner and sound play before the stage
			// controller is told.
			yield return new WaitForSeconds(1f);
			m_stgCtrl.PlayerDead();
		} else {
			yield return new WaitForSeconds(1f);
			m_stgCtrl.PlayerFinish();
		}
	}
	
	/**
	 * Player가 Stage를 종료하였을 경우 STAGE 승패여부를 설정한다.
	 * */
	public void FinishResultMessage () {
		StartCoroutine ("SaveGameStart");
	}
	
	/**
	 * Save Game Start...
	 * */
	private IEnumerator SaveGameStart () {
		yield return new WaitForSeconds(0.01f);
		
		// The subscription is made before IsWin is assigned. The handler removes itself, so each
		// subscription yields at most one callback.
		CGameProxy.Instance.SaveGameFinished += SaveGameFinishedHandler;
		
		if (m_nDv == 1) {
			CGameProxy.Instance.IsWin = false;
		} else {
			CGameProxy.Instance.IsWin = true;
		}
	}
	
	/**
	 * Save Game이 완료되었을 경우의 EventHandler Method
	 * */
	public void SaveGameFinishedHandler (string sResult, int nAreaNum) {
		// Unsubscribing first keeps later save events from reopening the result UI.
		CGameProxy.Instance.SaveGameFinished -= SaveGameFinishedHandler;
		
		// The result is backtick-separated and needs at least five fields; field 4 equal to "Y"
		// opens the reward popup, anything else the plain result.
		string[] sArrResult = sResult.Split('`');
		
		Debug.Log ("SaveGameFinishedHandler Result :: " + sResult);
		
		m_lblGold.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		
		CUIController cc = m_trnfUIRoot.GetComponent<CUIController>();
		
		if (sArrResult[4] == "Y") {
			// Both branches rewind and restart the result panel's tweens before handing the fields
			// to CUIController.
			TweenPosition[] tps = m_trnfUIRoot.Find ("GameTextPanel/Result").GetComponents<TweenPosition>();
			for (int i = 0; i < tps.Length; i++) {
				tps[i].gameObject.SetActive(false);
				tps[i].ResetToBeginning();
				tps[i].enabled = true;
			}
			
			cc.OpenRewardPopup(sArrResult, nAreaNum);
		} else {
			TweenPosition[] tps = m_trnfUIRoot.Find ("GameTextPanel/Result").GetComponents<TweenPosition>();
			for (int i = 0; i < tps.Length; i++) {
				tps[i].gameObject.SetActive(false);
				tps[i].ResetToBeginning();
				tps[i].enabled = true;
			}
			
			cc.DisplayPlayResult(sArrResult, nAreaNum);
		}
	}
	
	/**
	 * 몬스터에게 공격받았을 경우
	 * */
	private void Damaged (GameObject gmObjMon) {		
		// While m_bNoDmg is set, monster hits are ignored entirely.
		if (m_bNoDmg)  {
			return;
		}
		
		if (gmObjMon.tag == "Monster") {
			CFreeMonster mon = gmObjMon.GetComponent<CFreeMonster>();
			
			float fDmg = mon.Ap;
			
			// The roll is a float from 1 to 100, so a CriticalRatio of 0.15 succeeds on rolls up
			// to 15. A critical doubles the monster's AP before defense is applied.
			if (Random.Range(1f, 100f) <= mon.Monster.CriticalRatio * 100f) {
				fDmg = fDmg * 2;
				Debug.Log ("Critical!!!!!!!!!!!!!!!!!!!!!");
				Transform trnf = Instantiate (m_hero.CriticalEffect, transform.position, transform.rotation) as Transform;
				Destroy (trnf.gameObject, 1f);
				
				PlaySoundHandler(60);
				
				Camera.main.SendMessage ("OnShakeCamera");
				
				Transform trnfCrtTxt = Instantiate (m_trnfCrtTxtPrf, m_trnfChar.Find ("pos_top").position, Quaternion.identity) as Transform;
				trnfCrtTxt.localEulerAngles = new Vector3(49.96f, 0f, 0f);
				
				TweenPosition tws = trnfCrtTxt.GetComponent<TweenPosition>();
				tws.from = m_trnfChar.Find ("pos_top").position + (Vector3.up*0.4f);
				tws.to = m_trnfChar.Find ("pos_top").position + (Vector3.up*4f);
				
				Destroy(trnfCrtTxt.gameObject, 1f);
			}
			
			// Damage is AP scaled by K / (K + DefencePoint), where K is 8 * MaxEnchant *
			// EnchantLevel, rounded up to an int.
			int nDmg = (int)Mathf.Ceil( fDmg * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel / ( (8 * m_hero.MaxEnchant * m_hero.EnchantLevel) + m_hero.DefencePoint))  );
			
			// Attribute advantage: a monster with attribute 4 gives (4+2)%5 = 1, so a hero with
			// attribute 1 takes 10% more and 40 becomes 44 after truncation.
			if ((mon.Monster.AttributeType+2) % 5 == m_hero.AttributeType) {
				nDmg = (int)((float)nDmg * 1.1f);
			}
			
			//Monster Attack Sound Effect
			if (mon.Monster.AttackedSoundEffect != null) {
				// Boss monsters ("B") play their own clip on this object's AudioSource; others use
				// the shared sound.
				if (mon.Monster.Type == "B") {
					audio.PlayOneShot (mon.Monster.AttackedSoundEffect);
				} else {
					PlaySoundHandler(99);
				}
			}
			
			m_hero.AddHealthPoint (-nDmg);
			DamageEffect (nDmg);
			
			DamageProcess ();
		}
	}

    private void Damaged2(CFreeMonster mon)
    {
        if (m_bNoDmg)
        {
            return;
        }

        // Same reduction as Damaged, but with no critical roll and no attribute bonus.
        int nDmg = (int)Mathf.Ceil(mon.Ap * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel / ((8 * m_hero.MaxEnchant * m_hero.EnchantLevel) + m_hero.DefencePoint)));

        m_hero.AddHealthPoint(-nDmg);
        DamageEffect(nDmg);

        //Monster Attack Sound Effect
        if (mon.Monster.AttackedSoundEffect != null)
        {
            if (mon.Monster.Type == "B")
            {
                audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
            }
            else
            {
                PlaySoundHandler(99);
            }
        }

        DamageProcess();
    }
	
	/**
	 * Damage Process...
	 * */
	private IEnumerator ProcessPoison () {
		// Each tick waits 0.5 s and then decrements the count. A PoisonCount of 3 deals three hits
		// over 1.5 s, then the next pass sees 0, destroys the effect and zeroes the damage.
		while (true) {
			if (CGameProxy.Instance.PoisonCount == 0) {
				DestroyImmediate (m_trnfPosn.gameObject);
				CGameProxy.Instance.PoisonDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			// The post-decrement compares the old value, so damage is applied only while count was
			// above zero.
			if (CGameProxy.Instance.PoisonCount-- > 0) {
				m_hero.AddHealthPoint (-1*CGameProxy.Instance.PoisonDamage);
				DamageEffect (CGameProxy.Instance.PoisonDamage);
				DamageProcess ();
			}
		}
	}
	
	/**
	 * Damage Process...
	 * */
	private IEnumerator ProcessBlood () {
		while (true) {
			// Same tick scheme as ProcessPoison, driven by BloodCount and BloodDamage.
			if (CGameProxy.Instance.BloodCount == 0) {
				DestroyImmediate (m_trnfBld.gameObject);
				Debug.Log ("####################################" + Time.time + ":" + CGameProxy.Instance.BloodCount);
				CGameProxy.Instance.BloodDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			if (CGameProxy.Instance.BloodCount-- > 0) {
				m_hero.AddHealthPoint (-1*CGameProxy.Instance.BloodDamage);
				DamageEffect (CGameProxy.Instance.BloodDamage);
				Debug.Log ("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX" + Time.time + ":" + CGameProxy.Instance.BloodCount);
				
				DamageProcess ();
			}
		}
	}
	
	/**
	 * Damage Process...
	 * */
	private IEnumerator ProcessFire () {
		while (true) {
			// Same tick scheme as ProcessPoison, driven by FireCount and FireDamage.
			if (CGameProxy.Instance.FireCount == 0) {
				DestroyImmediate (m_trnfFire.gameObject);
				Debug.Log ("####################################" + Time.time + ":" + CGameProxy.Instance.FireCount);
				CGameProxy.Instance.FireDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			if (CGameProxy.Instance.FireCount-- > 0) {
				m_hero.AddHealthPoint (-1*CGameProxy.Instance.FireDamage);
				DamageEffect (CGameProxy.Instance.FireDamage);
				Debug.Log ("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX" + Time.time + ":" + CGameProxy.Instance.FireCount);
				DamageProcess ();
			}
		}
	}
	
	/**
	 * 체력바 위의 상태 이펙트의 수를  구하는 Method
	 * */
	private int GetStunCount () {
		// Counts which of the four status effect objects exist, so the result ranges from 0 to 4.
		int nCnt = 0;
		
		if (m_trnfStun != null) {
			nCnt++;
		}
		
		if (m_trnfIce != null) {
			nCnt++;
		}
		
		if (m_trnfPanic != null) {
			nCnt++;
		}
		
		if (m_trnfElcStk != null) {
			nCnt++;
		}
		
		return nCnt;
	}

}
