/*
 * Runs the player's round flow, cooldown bookkeeping and hit handling during a stage. IsFinish and
 * GoNext run as coroutines: they pick the next target from "Monster"-tagged objects, and when none
 * remain they open a warp, start the boss round through ReadyBossRound, or call GetGoal once the
 * boss is dead. GetGoal sets m_bFinish and starts PlayerCeremony, which runs DisplayMessage;
 * FinishResultMessage then starts SaveGameStart, which subscribes SaveGameFinishedHandler and sets
 * IsWin from m_nDv. The Check methods advance cool times by Time.deltaTime and redraw button
 * covers. Fields such as m_bStop, m_bFinish, m_trgtSkMon and the zoom flags, and CGameProxy's
 * static arrays, carry state between these steps.
 */
using UnityEngine;
using System.Collections;

public partial class CPlayer : CCharacter {
	
	/// <summary>
	/// Scans only the first three portraits, whose names hold a hero number after a colon. For
	/// example, a portrait named "x:12" matches hero 12 and returns its slot. Returns -1 when none
	/// of the three match. A name without a colon or without a number after it throws.
	/// </summary>
	private int GetCharImgIndex(int nHeroNo) {
		for(int ii=0; ii<3; ii++)
		{
			if(int.Parse(m_charImgList[ii].name.Split(':')[1]) == nHeroNo)
			{
				return ii;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Waits half a second, then shows the level-up on the hero's portrait. It refreshes that
	/// portrait's health bar and turns on its LvlUp marker. It then clears the danger state, hides
	/// the change indicator and button, and plays sound 52.
	/// </summary>
	private IEnumerator DisplayLevelUp(CHeroVO heroVO) {
		
		int nImgIdx = GetCharImgIndex(heroVO.HeroNo);
		Debug.Log("DisplayLevelUp : "+nImgIdx);
		yield return new WaitForSeconds(0.5f);
		UISlider uiSlider = m_charImgList[nImgIdx].Find("Progress Bar").GetComponent<UISlider>();
		uiSlider.value = heroVO.CurrentHealthRatio;
		
		m_charImgList[nImgIdx].Find("LvlUp").gameObject.SetActive(true);
		// Only slot 0 also updates the main HP bar and the "Lv" level label.
		if(nImgIdx == 0)
		{
			UISlider uiSliderHp=null;
			if(m_trnfHpBar != null)
			{
				uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				uiSliderHp.value = heroVO.CurrentHealthRatio;
			}
			
			m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv"+heroVO.CurrentLevel;
		}
		
		m_trnfDanger.gameObject.SetActive(false);
		m_bDanger = false;
		
		m_trnfChg.gameObject.SetActive(false);
		DisplayChangeOneButton(false);
		
		PlaySoundHandler(52);
	}
	
	/// <summary>
	/// Plays sound nSnd after fSec seconds so a caller can schedule a cue without waiting itself.
	/// </summary>
	private IEnumerator PlayAudioClip(int nSnd, float fSec) {
		yield return new WaitForSeconds(fSec);
		PlaySoundHandler(nSnd);
	}
	
	/// <summary>
	/// Decides what happens 0.05 s after an action ends. When m_bStop is set, it only clears the
	/// move, attack and damage flags and pushes them to the animator. Otherwise it acts only when
	/// no skill is selected (index -1): it zooms out, re-enables the attack button if a target
	/// exists, or runs the warp, boss and goal checks.
	/// </summary>
	private IEnumerator IsFinish() {
		yield return new WaitForSeconds(0.05f);
		if(m_bStop) {
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		} else if(m_hero.SelectedSkillIndex == -1) {
			m_bZoomIn = false;
			m_bZoomOut = true;
			
			GameObject gmObj = null;
			// The monster last hit by a skill takes priority and is used once, since the field is
			// cleared; otherwise the nearest valid monster is used.
			if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
				Debug.Log("IsFinish :: Skill Damaged Monster");
			}
			else
			{
				gmObj = GetMinDistMonster();
			}
			
			if(gmObj == null || gmObj.tag != "Monster") {
				int nCnt = GetMonsterCount();
				// GetMinDistMonster skips type "D" monsters, so gmObj can be null while the count
				// is above zero; in that case nothing happens on this pass.
				if(nCnt == 0) {
					string sWarpNm = m_stgCtrl.ToWarp;
					// An empty ToWarp falls back to a child named "NoWarp" under "Stage". If that
					// child is missing too, the boss and goal branch runs instead.
					if(sWarpNm == string.Empty)
					{
						sWarpNm = "NoWarp";
					}
					
					Transform trnfWarp = GameObject.Find("Stage").transform.Find(sWarpNm);
					if(trnfWarp != null) {
						// Sound 56 plays only on the pass that first activates the warp, because
						// later passes find it already active.
						if(!trnfWarp.gameObject.activeSelf)
						{
							StartCoroutine( PlayAudioClip(56, 0.0f) );
						}
						trnfWarp.gameObject.SetActive(true);
						if(!m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
						{
							SetAttackButton(true);
						}
					} else if(!m_bFinish) {
						// In the boss round, the goal waits until the boss is dead. Before it, the
						// boss round starts only when no "Trap"-tagged object remains.
						if(m_stgCtrl.IsBoss) {
							if(m_stgCtrl.IsBossDead) {
								GetGoal();
								Debug.Log("IsFinish :: FinishFinishFinishFinishFinishFinishFinishFinish");
								
								if(m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
								{
									SetAttackButton(false);
								}
							}
						} else {
							GameObject gmObjTrap = GameObject.FindWithTag("Trap");
							if(gmObjTrap == null) {
								StartCoroutine("ReadyBossRound");
							}
						}
					}
				}
			} else {
				if(!m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
				{
					SetAttackButton(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs its body only while IsBoss is false and sets IsBoss first, so later IsFinish and GoNext
	/// passes take the boss branch instead of starting this again. Setting m_bStop and stopping the
	/// agent freeze the player, and IsFinish and GoNext then only reset animation flags. After 0.5
	/// s the stage controller shows the boss.
	/// </summary>
	private IEnumerator ReadyBossRound() {
		Debug.Log("ReadyBossRound");
		if(!m_stgCtrl.IsBoss) {
			m_bStop = true;
			m_navMeshAgent.Stop(true);
			m_stgCtrl.IsBoss = true;
			
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
			
			yield return new WaitForSeconds(0.5f);
			
			m_stgCtrl.DisplayBossMonster();
		}
	}
	
	/// <summary>
	/// Ends the round. It plays the finish animation, shows the gold with thousands separators
	/// (12345 becomes "12,345"), clears IsStart and starts the ceremony.
	/// </summary>
	private void GetGoal() {
		m_bFinish = true;
		m_animator.SetBool("IsFinish", m_bFinish);
		
		m_uiLblDropGold.text = CGameProxy.Instance.Gold.ToString("#,##0");
		CGameProxy.Instance.IsStart = false;
		
		StartCoroutine("PlayerCeremony");
	}
	
	/// <summary>
	/// Does the same checks as IsFinish after 0.01 s, but acts on them. It attacks the chosen
	/// monster or walks to the warp, and does either only while m_trnfTargetPointer is null.
	/// </summary>
	private IEnumerator GoNext() {
		yield return new WaitForSeconds(0.01f);
		if(m_bStop) {
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		} else if(m_hero.SelectedSkillIndex == -1) {
			GameObject gmObj = null;
			if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
				Debug.Log("GoNext :: Skill Damaged Monster");
			}
			else
			{
				gmObj = GetMinDistMonster();
			}
			
			if(gmObj != null) {
				if(m_trnfTargetPointer == null)
				{
					AttackMonster("A", gmObj, m_hero.AttackRange);
					Debug.Log("GoNext :: AttackMonster");
					// A target more than 10 units away makes the camera zoom out.
					if(Vector3.Distance(gmObj.transform.position, transform.position) > 10.0f) {
						m_bZoomIn = false;
						m_bZoomOut = true;
					}
				}
			} else {
				int nCnt = GetMonsterCount();
				if(nCnt == 0) {
					
					string sWarpNm = m_stgCtrl.ToWarp;
					if(sWarpNm == string.Empty)
					{
						sWarpNm = "NoWarp";
					}
					
					Transform trnfWarp = GameObject.Find("Stage").transform.Find(sWarpNm);
					if(trnfWarp != null) {
						if(!trnfWarp.gameObject.activeSelf)
						{
							StartCoroutine( PlayAudioClip(56, 0.0f) );
						}
						trnfWarp.gameObject.SetActive(true);
						
						if(m_trnfTargetPointer == null)
						{
							// The destination keeps the player's own height, so only the warp's
							// horizontal position matters. The summon, if present, runs to the
							// same point.
							m_navMeshAgent.SetDestination( new Vector3(trnfWarp.position.x, transform.position.y, trnfWarp.position.z) );
							m_navMeshAgent.stoppingDistance = 0.5f;
							
							if(m_smmn != null) {
								m_smmn.Run(m_navMeshAgent.destination, true);
							}
							
							m_bZoomIn = false;
							m_bZoomOut = true;
						}
						
					} else if(!m_bFinish) {
						if(m_stgCtrl.IsBoss) {
							if(m_stgCtrl.IsBossDead) {
								
								GetGoal();
		
								Debug.Log("GoNext :: FinishFinishFinishFinishFinishFinishFinishFinish");
							}
						} else {
							GameObject gmObjTrap = GameObject.FindWithTag("Trap");
							if(gmObjTrap == null) {
								Debug.Log("ReadyBossRoundReadyBossRoundReadyBossRoundReadyBossRound");
								StartCoroutine("ReadyBossRound");
							} else Debug.Log("777777777777777777 : "+gmObjTrap.name);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Once SummonTime reaches N_SMN_TIME, replaces the "Summon" object with a one-second smoke
	/// effect, clears m_smmn and disables the summon button. Before that, the cover fills as
	/// SummonTime / N_SMN_TIME and the label shows whole seconds left; with a limit of 30 and 12.7
	/// elapsed, it reads 18.
	/// </summary>
	private void CheckSummonTime() {
		if(m_smmn != null) {
			if(CGameProxy.Instance.SummonTime >= N_SMN_TIME) {
				GameObject gmObjSmmn = GameObject.Find("Summon");
				if(gmObjSmmn != null) {
					
					Transform trnfEff = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), gmObjSmmn.transform.position, gmObjSmmn.transform.rotation) as Transform;
					Destroy(trnfEff.gameObject, 1f);

					gmObjSmmn.GetComponent<CSummon>().FinishTimeout();
					Destroy(GameObject.Find("Summon").gameObject);
					m_smmn = null;

					Transform trnfSmmnButton = m_trnfUIRoot.Find("Panel/SummonButton");
					trnfSmmnButton.GetComponent<UIButton>().enabled = false;
					trnfSmmnButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
					trnfSmmnButton.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = 0f;
					trnfSmmnButton.Find("Label").GetComponent<UILabel>().text = string.Empty;
				}
			} else {
				Transform trnfSmmnButton = m_trnfUIRoot.Find("Panel/SummonButton");
				trnfSmmnButton.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = CGameProxy.Instance.SummonTime / N_SMN_TIME;
				trnfSmmnButton.Find("Label").GetComponent<UILabel>().text = (N_SMN_TIME - (int)CGameProxy.Instance.SummonTime).ToString();
			}
		}
	}
	
	/// <summary>
	/// Advances every hero's active-item cool time, but the button reflects only m_hero. While the
	/// button is disabled, it re-enables once the cool time reaches the cooldown. Otherwise the
	/// label shows the remaining seconds and the cover shrinks: with a cooldown of 10 and 3.4
	/// elapsed, the label reads 7 and the fill is 0.66.
	/// </summary>
	private void CheckActiveItem() {
		for(int ii=0; ii<m_arrHero.Length; ii++)
		{
			m_arrHero[ii].AddActiveItemCoolTime(Time.deltaTime);
		}
		
		Transform trnfActiveItemBtn = m_trnfUIRoot.Find("Panel/ActiveItem");
		UIButton uiBtn = trnfActiveItemBtn.GetComponent<UIButton>();
		if(uiBtn.isEnabled == false) {
			UISprite uiSprt = trnfActiveItemBtn.Find("BackgroundOff").GetComponent<UISprite>();
			UILabel uiLbl = trnfActiveItemBtn.Find("Label").GetComponent<UILabel>();
			if(m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime) {
				uiBtn.isEnabled = true;
				uiLbl.text = string.Empty;
				uiSprt.fillAmount = 0f;
			} else {
				uiLbl.text = (m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime)).ToString();
				uiSprt.fillAmount = 1f - m_hero.ActiveItemCoolTime/m_hero.ActiveItemCooldownTime;
			}
		}
	}
	
	/// <summary>
	/// Advances skill cool times for all heroes, then updates each skill button for the current
	/// hero only. Slot ii of m_charSkillList is read as SkillList[ii], so the hero needs at least
	/// as many skills as there are buttons.
	/// </summary>
	private void CheckSkillButton() {
		for(int ii=0; ii<m_arrHero.Length; ii++)
		{
			m_arrHero[ii].AddSkillCoolTime(Time.deltaTime);
		}
		
		int nCrtHeroIdx = GetCurrentCharacterIndex();
		
		for(int ii=0; ii<m_charSkillList.Count; ii++) {
			UIButton btnSkill = m_charSkillList[ii].gameObject.GetComponent<UIButton>();
			UISprite sprCover = m_charSkillList[ii].Find("BackgroundOff").GetComponent<UISprite>();
			UILabel lblCover = m_charSkillList[ii].Find("Label").GetComponent<UILabel>();
			
			if(btnSkill.isEnabled == false) {
				if(m_arrHero[nCrtHeroIdx].GetSkillCoolTimeByIndex(ii) >= m_arrHero[nCrtHeroIdx].GetSkillCoolDownTimeByIndex(ii)) {
					
					// A heal skill ("H") recharges only if the full heal fits under max HP. With
					// max 1000 and a skillAttackPoint of 0.3, the heal is 300, so it recharges
					// only at 700 HP or less. The button is re-enabled either way.
					if(m_arrHero[nCrtHeroIdx].SkillList[ii].skillType == "H") {
						float fHealPoint = m_arrHero[nCrtHeroIdx].HealthPoint * m_arrHero[nCrtHeroIdx].SkillList[ii].skillAttackPoint;
						if(m_arrHero[nCrtHeroIdx].CurrentHealthPoint + fHealPoint <= m_arrHero[nCrtHeroIdx].HealthPoint) {
							m_arrHero[nCrtHeroIdx].RechargeSkill(ii);
							DisplayOneButton();
						}
					} else {
						m_arrHero[nCrtHeroIdx].RechargeSkill(ii);
						DisplayOneButton();
					}
					
					btnSkill.isEnabled = true;
					lblCover.text = string.Empty;
					sprCover.fillAmount = 0f;
				} else {
					lblCover.text = (m_arrHero[nCrtHeroIdx].GetSkillCoolDownTimeByIndex(ii) - Mathf.Floor(m_arrHero[nCrtHeroIdx].GetSkillCoolTimeByIndex(ii))).ToString();
					sprCover.fillAmount = 1f - m_arrHero[nCrtHeroIdx].GetSkillCoolTimeByIndex(ii) / m_arrHero[nCrtHeroIdx].GetSkillCoolDownTimeByIndex(ii);
				}
			} else if(m_arrHero[nCrtHeroIdx].GetSkillCoolTimeByIndex(ii) >= m_arrHero[nCrtHeroIdx].GetSkillCoolDownTimeByIndex(ii)) {
				if(m_arrHero[nCrtHeroIdx].SkillList[ii].skillType == "H") {
					float fHealPoint = m_arrHero[nCrtHeroIdx].HealthPoint * m_arrHero[nCrtHeroIdx].SkillList[ii].skillAttackPoint;
					if(m_arrHero[nCrtHeroIdx].CurrentHealthPoint + fHealPoint <= m_arrHero[nCrtHeroIdx].HealthPoint) {
						m_arrHero[nCrtHeroIdx].RechargeSkill(ii);
						DisplayOneButton();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each slot's change and heal timers live in CGameProxy's static arrays. m_charImgList must
	/// have at least as many entries as coolTimes. A disabled swap button re-enables after 30 s,
	/// and with AutoPlay on, the hero switches out when below 30% health and GetNextCharacter finds
	/// a candidate.
	/// </summary>
	private void CheckChangeCharacterButtons() {
		for(int ii=0; ii<CGameProxy.coolTimes.Length; ii++) {
			CGameProxy.coolTimes[ii] += Time.deltaTime;
			CGameProxy.healthCoolTimes[ii] += Time.deltaTime;
			UIButton btnChange = m_charImgList[ii].GetComponent<UIButton>();
			UILabel lblCover = m_charImgList[ii].Find("Label").GetComponent<UILabel>();
			UISprite sprCover = m_charImgList[ii].Find("Cover").GetComponent<UISprite>();
			
			int nChrIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[ii].name.Split(':')[1]));
			
			if(btnChange.isEnabled == false) {
				if(CGameProxy.coolTimes[ii] >= 30) {
					btnChange.isEnabled = true;
					lblCover.text = string.Empty;
					sprCover.fillAmount = 0f;
					
					if(AutoPlay) {
						if(m_hero.CurrentHealthRatio < 0.3f) {
							int nNxtChrIdx = GetNextCharacter();
							if(nNxtChrIdx > -1) {
								ChangeCharacter(nNxtChrIdx);
							}
						}
					}
				}
				
				// For the first 30 s after a swap, the benched hero regains 1% of max HP per
				// second. A hero with a max of 500 gains 5 HP per second, spread across frames,
				// while the label counts down.
				if(CGameProxy.healthCoolTimes[ii] < 30) {
					lblCover.text = (30 - Mathf.Floor(CGameProxy.healthCoolTimes[ii])).ToString();
					m_arrHero[nChrIdx].AddHealthPoint(m_arrHero[nChrIdx].HealthPoint * (Time.deltaTime / 100));
					sprCover.fillAmount = 1f - CGameProxy.healthCoolTimes[ii] / 30;
				}
			}
			UISlider uiSld = m_charImgList[ii].Find("Progress Bar").GetComponent<UISlider>();
			uiSld.value = m_arrHero[nChrIdx].CurrentHealthRatio;
			// A health bar at exactly 0 is hidden rather than shown empty.
			if(uiSld.value == 0) {
				uiSld.alpha = 0;
			} else {
				uiSld.alpha = 1;
			}
		}
	}
	
	/// <summary>
	/// Does a linear scan for the nearest monster and skips type "D". Because the comparison is
	/// "&lt;=", a tie goes to the later object in the array. Returns null when no candidate exists.
	/// </summary>
	private GameObject GetMinDistMonster() {
		GameObject[] arrGmObj = GameObject.FindGameObjectsWithTag("Monster");
		GameObject gmObjNear = null;
		float fNear = 10000000f;
		
		for(int ii=0; ii<arrGmObj.Length; ii++) {
			GameObject temp = arrGmObj[ii];
			if(temp.tag == "Monster") {
				if(temp.GetComponent<CMonster>().Monster.Type == "D")
					continue;
				
				float dist = Vector3.Distance(transform.position, temp.transform.position);
				if(dist <= fNear) {
					gmObjNear = temp;
					fNear = dist;
				}
			}
		}
		
		return gmObjNear;
	}

	/// <summary>
	/// Counts every "Monster"-tagged object, including type "D" ones that GetMinDistMonster
	/// ignores.
	/// </summary>
	private int GetMonsterCount() {
		GameObject[] arrGmObj = GameObject.FindGameObjectsWithTag("Monster");
		return arrGmObj.Length;
	}
	
	/// <summary>
	/// Searches depth-first: it checks the node itself, then each child subtree in order, and
	/// returns the first transform named sNm or null.
	/// </summary>
	private Transform GetTransformByName(Transform trans, string sNm) {
		Transform trnfTmp = null;
		if(trans.name == sNm)
		{
			return trans;
		}
		foreach(Transform trnfRes in trans)
		{
			trnfTmp = GetTransformByName(trnfRes, sNm);
			if(trnfTmp != null)
			{
				return trnfTmp;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// After one second, the player turns to face the camera on the horizontal plane. The summon,
	/// if any, finishes, and DisplayMessage runs with 2, the win path.
	/// </summary>
	private IEnumerator PlayerCeremony() {
		yield return new WaitForSeconds(1f);
		
		transform.Rotate( new Vector3(0,180,0) );
		transform.LookAt( new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z) );
		
		Debug.Log("PlayerCeremonyPlayerCeremonyPlayerCeremony");
		
		if(m_smmn != null) {
			m_smmn.Finish();
		}
		
		StartCoroutine("DisplayMessage", 2);
	}
	
	/// <summary>
	/// Writes the text onto the prefab's own label before cloning, so the clone carries it. The
	/// clone rises from 0.5 to 4.5 units above pos_top and is destroyed after 1.6 s.
	/// </summary>
	private void DamageEffect(float fDmg) {
		
		m_trnfDmgPrf.Find("Label").GetComponent<UILabel>().text = fDmg.ToString();
		Transform trnfEffect = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		trnfEffect.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y+0.5f, m_trnfChar.position.z);
		
		TweenPosition tw = trnfEffect.GetComponent<TweenPosition>();
		tw.from = m_trnfChar.Find("pos_top").position + Vector3.up*0.5f;
		tw.to = m_trnfChar.Find("pos_top").position + Vector3.up*4.5f;
		
		Destroy(trnfEffect.gameObject, 1.6f);
	}
	
	private void HealEffect(float fHeal) {
		
		m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();
		Transform trnfEffect = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		trnfEffect.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y+0.5f, m_trnfChar.position.z);
		
		TweenPosition tw = trnfEffect.GetComponent<TweenPosition>();
		tw.from = m_trnfChar.Find("pos_top").position + Vector3.up*0.5f;
		tw.to = m_trnfChar.Find("pos_top").position + Vector3.up*4.5f;
		
		Destroy(trnfEffect.gameObject, 1.6f);
	}
	
	/// <summary>
	/// Keeps only one floating text at a time by destroying the previous one. Each lasts 3 seconds.
	/// </summary>
	private void TextEffect(string sTxt) {
		
		if(m_trnfTxt!= null)
		{
			Destroy(m_trnfTxt.gameObject);
		}
		
		UILabel uiLbl = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		uiLbl.text = sTxt;
		
		uiLbl.effectStyle = UILabel.Effect.Outline;
		uiLbl.effectColor = new Color(255, 255, 255);
		uiLbl.effectDistance = new Vector2(2, 2);
		
		m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y+1f, m_trnfChar.position.z);
		
		Destroy(m_trnfTxt.gameObject, 3);
	}
	
	/// <summary>
	/// Zooms in with a minimum FOV of 20 and hides the ready effects. It then shows the result when
	/// Tutorial is "Y" and otherwise hands off to the UI controller. m_nDv stores nDv for
	/// SaveGameStart.
	/// </summary>
	private IEnumerator DisplayMessage(int nDv) {
		
		Camera mainCmr = Camera.main;
		mainCmr.GetComponent<CameraSmooth>().Org = true;
		m_fMinFOV = 20f;
		m_fInRatio = 0.2f;
		m_bZoomIn = true;
		m_bZoomOut = false;
		
		m_nDv = nDv;
		m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
		m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
		
		if(nDv == 1) {
			yield return new WaitForSeconds(1.3f);
			
			if(CGameProxy.Instance.Tutorial == "Y")
			{
				CMonster[] arrMon = GameObject.FindObjectsOfType<CMonster>();
			
				UILabel uiLbl = m_trnfUIRoot.Find("GameTextPanel/Result/Label").GetComponent<UILabel>();
				
				// On the nDv 1 path, success needs the only CMonster left to be a type "B" with no
				// health left. That case sets m_nDv to 2 so the save reports a win.
				if(arrMon.Length == 1 && arrMon[0].Monster.Type == "B")
				{
					if(arrMon[0].Monster.CurrentHealthPoint <= 0)
					{
						Debug.Log("DisplayMessageDisplayMessage Win222222222");
						uiLbl.text = "Success!";
						uiLbl.effectColor = new Color(0, 0, 0);
						uiLbl.color = new Color(1f, 0.7058824f, 0.07450981f);
						PlaySoundHandler(51);
						m_nDv = 2;
					}
					else
					{
						Debug.Log("DisplayMessageDisplayMessage2 Lose");
						uiLbl.text = "Failed";
						uiLbl.effectColor = new Color(0.12941177f, 0.13333334f, 0.13333334f);
						uiLbl.color = new Color(0.84313726f, 0.83137256f, 0.83137256f);
						PlaySoundHandler(50);
					}
				}
				else
				{
					Debug.Log("DisplayMessageDisplayMessage1 Lose");
					uiLbl.text = "Failed";
					uiLbl.effectColor = new Color(0.12941177f, 0.13333334f, 0.13333334f);
					uiLbl.color = new Color(0.84313726f, 0.83137256f, 0.83137256f);
					PlaySoundHandler(50);
				}
				
				m_trnfUIRoot.Find("GameTextPanel/Result").gameObject.SetActive(true);
			}
			else
			{
				CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
				uiCtrl.DisplayTutorialDeath();
			}
		} 
		else {
			if(CGameProxy.Instance.Tutorial == "Y")
			{
				yield return new WaitForSeconds(1f);
				Debug.Log("DisplayMessageDisplayMessage Win");
				
				UILabel uiLbl = m_trnfUIRoot.Find("GameTextPanel/Result/Label").GetComponent<UILabel>();
				uiLbl.text = "Success!";
				uiLbl.effectColor = new Color(0, 0, 0);
				uiLbl.color = new Color(1f, 0.7058824f, 0.07450981f);
				
				m_trnfUIRoot.Find("GameTextPanel/Result").gameObject.SetActive(true);
				PlaySoundHandler(51);
			}
			else
			{
				CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
				uiCtrl.UpdTutorial();
			}
		}
	}
	
	public void FinishResultMessage() {
		StartCoroutine("SaveGameStart");
	}
	
	/// <summary>
	/// Attaches the handler before writing IsWin, so it is in place for any SaveGameFinished raised
	/// from then on. An m_nDv of 1 means a loss, and any other value means a win.
	/// </summary>
	private IEnumerator SaveGameStart() {
		yield return new WaitForSeconds(0.01f);
		
		CGameProxy.Instance.SaveGameFinished += SaveGameFinishedHandler;
		if(m_nDv == 1) {
			CGameProxy.Instance.IsWin = false;
		} else {
			CGameProxy.Instance.IsWin = true;
		}
	}
	
	/// <summary>
	/// Unsubscribes first, so each subscription handles one result. sResult is split on backticks
	/// and must have at least five fields; a fifth field of "Y" opens the reward popup, otherwise
	/// the play result is shown. Both paths first reset the result panel's tweens.
	/// </summary>
	public void SaveGameFinishedHandler(string sResult, int nAreaNum) {
		CGameProxy.Instance.SaveGameFinished -= SaveGameFinishedHandler;
		string[] arrResult = sResult.Split('`');
		
		Debug.Log("SaveGameFinishedHandler Result :: "+sResult);
		
		m_lblGold.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
		if(arrResult[4] == "Y") {
			TweenPosition[] arrTw = m_trnfUIRoot.Find("GameTextPanel/Result").GetComponents<TweenPosition>();
			for(int ii=0; ii<arrTw.Length; ii++)
			{
				arrTw[ii].gameObject.SetActive(false);
				arrTw[ii].ResetToBeginning();
				arrTw[ii].enabled = true;
			}
			uiCtrl.OpenRewardPopup(arrResult, nAreaNum);
		} else {
			TweenPosition[] arrTw = m_trnfUIRoot.Find("GameTextPanel/Result").GetComponents<TweenPosition>();
			for(int ii=0; ii<arrTw.Length; ii++)
			{
				arrTw[ii].gameObject.SetActive(false);
				arrTw[ii].ResetToBeginning();
				arrTw[ii].enabled = true;
			}
			uiCtrl.DisplayPlayResult(arrResult, nAreaNum);
		}
	}
	
	/// <summary>
	/// Ignores hits while m_bNoDmg is set or when the source is not tagged "Monster". A critical
	/// roll doubles the attack: with CriticalRatio 0.15, a roll from 1 to 100 crits at 15 or less.
	/// </summary>
	private void Damaged(GameObject gmObjMon) {
		if(m_bNoDmg) return;
		
		if(gmObjMon.tag == "Monster") {
			CMonster mon = gmObjMon.GetComponent<CMonster>();
			float fAtkPoint = mon.Ap;
			
			if(UnityEngine.Random.Range(1f, 100f) <= (mon.Monster.CriticalRatio*100)) {
				fAtkPoint = fAtkPoint*2;
				Debug.Log("Critical!!!!!!!!!!!!!!!!!!!!!");
				
				Transform trnfCrt = Instantiate(m_hero.CriticalEffect, transform.position, transform.rotation) as Transform;
				Destroy(trnfCrt.gameObject, 1.0f);
				
				PlaySoundHandler(60);
				Camera.main.SendMessage("OnShakeCamera");
				
				
				Transform trnfEffect = Instantiate(m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
				
				TweenPosition tw = trnfEffect.GetComponent<TweenPosition>();
				tw.from = m_trnfChar.Find("pos_top").position + Vector3.up*0.4f;
				tw.to = m_trnfChar.Find("pos_top").position + Vector3.up*4.0f;
				Destroy(trnfEffect.gameObject, 1.0f);
			}
			
			// The attack is scaled by k / (k + DefencePoint), where k is 8 × MaxEnchant ×
			// EnchantLevel, and rounded up.
			int nDmg = (int)Mathf.Ceil(fAtkPoint * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel / (8 * m_hero.MaxEnchant * m_hero.EnchantLevel + m_hero.DefencePoint)));
			// Attribute advantage: a monster attribute of 4 gives (4 + 2) % 5 = 1, so it matches a
			// hero of attribute 1 and 80 damage becomes 88.
			if(((mon.Monster.AttributeType+2)%5) == m_hero.AttributeType) {
				nDmg = (int)(nDmg*1.1f);
			}
			if(mon.Monster.AttackedSoundEffect != null) {
				if(mon.Monster.Type == "B") {
					audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
				} else {
					PlaySoundHandler(99);
				}
				
			}
			
			m_hero.AddHealthPoint(-nDmg);
			
			// Outside the tutorial, health never stays below 20% of max after a hit. With max
			// 1000, a hit down to 150 is topped back up to 200.
			if(CGameProxy.Instance.Tutorial == "N")
			{
				float fOnePer = m_hero.HealthPoint * 0.2f;
				if(m_hero.CurrentHealthPoint < fOnePer)
				{
					m_hero.AddHealthPoint(fOnePer - (m_hero.CurrentHealthPoint));
				}
			}
			
			DamageEffect(nDmg);
			
			DamageProcess();
		}	
	}
	
	/// <summary>
	/// Applies the same damage formula and 20% floor as Damaged, with no tag check, critical roll
	/// or attribute bonus.
	/// </summary>
	private void Damaged2(CMonster mon) {
		if(m_bNoDmg) return;
		
		float fAtkPoint = mon.Ap;
		int nDmg = (int)Mathf.Ceil( fAtkPoint * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel / (8 * m_hero.MaxEnchant * m_hero.EnchantLevel + m_hero.DefencePoint)) );
		
		m_hero.AddHealthPoint(-nDmg);
		
		if(CGameProxy.Instance.Tutorial == "N")
		{
			float fOnePer = m_hero.HealthPoint * 0.2f;
			if(m_hero.CurrentHealthPoint < fOnePer)
			{
				m_hero.AddHealthPoint(fOnePer - (m_hero.CurrentHealthPoint));
			}
		}
		
		DamageEffect(nDmg);
		
		if(mon.Monster.AttackedSoundEffect != null) {
			if(mon.Monster.Type == "B") {
				audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
			} else {
				PlaySoundHandler(99);
			}
		}
		
		DamageProcess();
	}
	
}
