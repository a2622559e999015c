/*
 * Handles the player's hero swapping, skill use from the skill buttons or from a queued sequence,
 * the camera tween and its reset, animation event callbacks, and the single "one button" that
 * shows either attack, the next skill or a change prompt. ChangeCharacter rebuilds
 * m_hero.SkillSeqList, and OneButtonClickHandler and DisplayOneButton both read index 0 of that
 * list. UseAutoSkill and UseSkillHandler set m_hero.SelectedSkillIndex, which blocks any further
 * skill until the "skill" case of AnimationEndHandler sets it back to -1. These methods share
 * m_hero, m_animator, the m_trgtMon and m_trgtSkMon targets and the AutoPlay flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class CFreePlayer : CCharacter {
	/// <summary>
	/// Swaps the active hero to m_arrHero[nIdx]. Nothing happens when dead, finished, while the
	/// camera is focusing, or when nIdx is already the current hero.
	/// </summary>
	void ChangeCharacter(int nIdx) {
		if(!m_bDead && !m_bFinish) {
			if(Camera.main.GetComponent<CameraSmooth>().Focus) return;
			int selectedIndex = GetCurrentCharacterIndex();

			Debug.Log("ChangeCharacter :" + nIdx + ":old:" + selectedIndex);
			if(nIdx == selectedIndex) return;

			// Buffs, debuffs, fever and the active item are cleared while m_hero still points at
			// the outgoing hero.
			ResetBuff(m_hero);
			RemoveDebuff();
			RemoveFever();
			m_hero.ResetActive();
			m_bNoDmg = false;

			// Slots 1 and 2 of m_charImgList hold the benched heroes, named "CharN:HeroNo". The
			// slot that does not match is skipped, so the incoming hero's slot takes the outgoing
			// hero. Example: slot 1 "Char2:15", slot 2 "Char3:22", incoming HeroNo 22, so 15 != 22
			// and slot 2 (imgUIIdx 2) is chosen.
			int imgUIIdx = 1;
			UIButton prevCharUIButton = m_charImgList[1].GetComponent<UIButton>();
			if(m_charImgList[1].name.Split(':')[1] != m_arrHero[nIdx].HeroNo.ToString()) {
				prevCharUIButton = m_charImgList[2].GetComponent<UIButton>();
				imgUIIdx = 2;
			}
			ChangeUIImageButtonSprites(prevCharUIButton, m_arrHero[selectedIndex].ImageName, m_arrHero[selectedIndex].ImageName, m_arrHero[selectedIndex].ImageName, m_arrHero[selectedIndex].ImageName, m_arrHero[selectedIndex].ImageName);
			// The slot is renamed so that later comparisons find the outgoing hero's number there.
			m_charImgList[imgUIIdx].name = "Char" + (imgUIIdx + 1) + ":" + m_arrHero[selectedIndex].HeroNo;
			m_charImgList[imgUIIdx].Find("LvlUp").gameObject.SetActive(false);
			// Both cool time entries for this slot are zeroed and its button is disabled.
			CGameProxy.coolTimes[imgUIIdx] = 0.0f;
			CGameProxy.healthCoolTimes[imgUIIdx] = 0.0f;
			prevCharUIButton.isEnabled = false;
			
			m_hero = m_arrHero[nIdx];
			// -1 means no skill is in progress. Pushing it to the animator keeps the old skill
			// index from carrying over.
			m_hero.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
			m_charSkillList.Clear();
			m_hero.SkillSeqList.Clear();
			
			// There are three skill button slots. Buttons past SkillList.Count are hidden and
			// their handler is removed. Skills that are off cooldown are queued in SkillSeqList. A
			// heal ("H") is queued only if it would not overflow max HP. Example: HealthPoint 1000
			// and skillAttackPoint 0.2 give a heal of 200, so it is queued only when current HP is
			// 800 or less.
			for(int ctr = 0 ; ctr < 3; ctr++) {
				Transform skillBtnTrnf = m_trnfUIRoot.Find("Panel/SkillButton" + (ctr + 1));
				UIButton skillBtn = skillBtnTrnf.GetComponent<UIButton>();
				
				if(ctr < m_hero.SkillList.Count) {
					m_charSkillList.Add(skillBtnTrnf);
					
					skillBtnTrnf.gameObject.SetActive(true);

					//Reset event delegate
					EventDelegate.Add(skillBtn.onClick, new EventDelegate.Callback(UseSkillHandler));
					if(m_hero.GetSkillCoolTimeByIndex(ctr) < m_hero.GetSkillCoolDownTimeByIndex(ctr)) {
						skillBtn.isEnabled = false;
					} else {
						//check health buff
						if(m_hero.SkillList[ctr].skillType == "H") {
							float healthValue = m_hero.HealthPoint * m_hero.SkillList[ctr].skillAttackPoint;

							if(m_hero.CurrentHealthPoint + healthValue <= m_hero.HealthPoint) {
								m_hero.SkillSeqList.Add(ctr);
							}
						} else {
							m_hero.SkillSeqList.Add(ctr);
						}
					}
				} else {
					skillBtnTrnf.gameObject.SetActive(false);
					EventDelegate.Remove(skillBtn.onClick, new EventDelegate.Callback(UseSkillHandler));
				}
			}
			// Visible buttons get sprites by the same index as SkillList, so button N shows skill
			// N-1.
			for(int ctr=0;ctr<m_charSkillList.Count;ctr++){
				UIButton skillUIButton = m_charSkillList[ctr].gameObject.GetComponent<UIButton>();
				ChangeUIImageButtonSprites(skillUIButton, m_hero.GetSkillImageByIndex(ctr), m_hero.GetSkillImageByIndex(ctr), m_hero.GetSkillImageByIndex(ctr), m_hero.GetSkillImageByIndex(ctr), m_hero.GetSkillImageByIndex(ctr));
			}
			Transform activeBtnTrnf = m_trnfUIRoot.Find("Panel/ActiveItem");
			// The sprite name is "act" plus the code padded to two digits. Example: code 7 gives
			// "act07" and code 12 gives "act12".
			ChangeActiveItemSprites(activeBtnTrnf.GetComponent<UIButton>(), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"));
			
			//hp bar
			UISlider uiSldrHp = (m_trnfHpBar.Find("Progress Bar")).GetComponent<UISlider>() as UISlider;
			uiSldrHp.value = m_hero.CurrentHealthRatio;

			// The old model is destroyed and the new hero's prefab is spawned as a child.
			// m_animator is then re-fetched, so every animator call after this line drives the new
			// model. The swap effect is destroyed after 1.2 seconds.
			Destroy(m_trnfChar.gameObject);
			
			Transform trnfChgEff = Instantiate(m_trnfChgEffPrf, transform.position, transform.rotation) as Transform;
			trnfChgEff.parent = transform;
			Destroy(trnfChgEff.gameObject, 1.2f);
			
			PlaySoundHandler(61);
			m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, transform.rotation) as Transform;
			m_trnfChar.parent = transform;
			m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
			m_animator = m_trnfChar.GetComponent<Animator>();
			m_trnfCharEff = m_trnfChar;
			
			//hpBar pos setting
			m_trnfHpBar.position = new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z);

			//scale 1.5 collider size = (1.3, 2.0, 1.2) --> center y = 1.0
			//scale 2.0 collider size = (1.3, 2.4, 1.2) --> center y = 1.2
			//scale 3.0 collider size = (1.3, 3.0, 1.2) --> center y = 1.5
			BoxCollider charBoxCollider = m_trnfChar.GetComponent<BoxCollider>() as BoxCollider;
			// The collider is forced to the scale 3.0 row of the table above (height 3.0, center
			// 1.5), whatever the model's scale.
			charBoxCollider.size = new Vector3(charBoxCollider.size.x, 3.0f, charBoxCollider.size.z);
			charBoxCollider.center = new Vector3(charBoxCollider.center.x, 1.5f, charBoxCollider.center.z);
			
			// Slot 0 shows the current hero. The atlas name is "UICharacter" plus the first three
			// characters of ImageName, so ImageName must have at least three characters.
			UISprite uiSprtCharImg = (m_charImgList[0].Find("Background")).GetComponent<UISprite>();
			uiSprtCharImg.atlas = Resources.Load("UICharacter" + m_arrHero[nIdx].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			uiSprtCharImg.spriteName = m_arrHero[nIdx].ImageName;
			m_charImgList[0].name = "Char1:" + m_arrHero[nIdx].HeroNo;
			(m_charImgList[0].Find("Lvl")).GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
			m_charImgList[imgUIIdx].Find("LvlUp").gameObject.SetActive(false);
			// The freshly spawned Animator starts from its defaults, so the current state flags
			// are re-applied.
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDead", m_bDead);
			m_animator.SetBool("IsDamage", m_bDamage);
			m_animator.SetBool("IsFinish", m_bFinish);
			Debug.Log("ChangeCharacter :: " + m_bReady + ":" + IsMove + ":" + IsAttack + ":" + m_bDead + ":" + m_bDamage + ":" + m_bFinish);

			// The danger, change and fever indicators are hidden. Hiding the change indicator also
			// restores the one button through DisplayChangeOneButton(false).
			if(m_trnfDanger.gameObject.activeSelf)
				m_trnfDanger.gameObject.SetActive(false);
			if(m_trnfChg.gameObject.activeSelf) {
				m_trnfChg.gameObject.SetActive(false);
				DisplayChangeOneButton(false);
			}
			if(m_trnfFever.gameObject.activeSelf)
				m_trnfFever.gameObject.SetActive(false);

			SetAttackButton(true);

			// Restarts the control loop: GoNext under AutoPlay, IsFinish otherwise.
			if(AutoPlay) StartCoroutine("GoNext");
			else StartCoroutine("IsFinish");
		}
	}
	
	/// <summary>
	/// Fires the skill at index nIdx, the first entry of SkillSeqList when called from
	/// OneButtonClickHandler. While stopped, it only clears motion, attack and damage flags on the
	/// animator.
	/// </summary>
	void UseAutoSkill(int nIdx) {
		//check stop
		if(m_bStop) {
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
			return;
		}
		// A disabled button means that skill is not usable yet.
		if(!m_charSkillList[nIdx].GetComponent<UIButton>().isEnabled) return;
		
		Debug.Log("UseAutoSkill :: " + m_charSkillList[nIdx].name + "  selectedIndex : " + m_hero.SelectedSkillIndex + " : " + Time.time);

		// Another skill is still running until AnimationEndHandler resets the index.
		if(m_hero.SelectedSkillIndex != -1) {
			Debug.Log("UseAutoSkill :: Cannot use skill!!!! : " + Time.time);
			return;
		}
		m_animator.SetInteger("SkillIdx", -1);
		// Heal overflow is checked again, since HP may have changed after the sequence was built.
		if(m_hero.SkillList[nIdx].skillType == "H") {
			float healthValue = m_hero.HealthPoint * m_hero.SkillList[nIdx].skillAttackPoint;

			if(m_hero.CurrentHealthPoint + healthValue > m_hero.HealthPoint) return;
		}
		// This is set before the cool time and type checks below, and each branch that fails puts
		// it back to -1.
		m_hero.SelectedSkillIndex = nIdx;
		Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^######");

		if(m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime) {
			// A buff ("B") is accepted only when Stat is D, A, S or C; any other stat cancels it.
			// An accepted buff or heal clears both targets and stops the nav agent.
			if(m_hero.SkillType == "B") {
				bool bValid = false;
				switch(m_hero.Stat) {
				case "D":
				case "A":
				case "S":
				case "C":
					bValid = true;
					break;
				}
				if(bValid) {
					//target
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop(true);

					Debug.Log("UseAutoSkill :: buff : " + m_hero.SelectedSkillIndex);
				} else {
					m_hero.SelectedSkillIndex = -1;
				}
			} else if(m_hero.SkillType == "H") {
				//target
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);
			} else if(m_hero.SkillType == "A" || m_hero.SkillType == "T" || m_hero.SkillType == "S" || m_hero.SkillType == "D") {
				if(m_trnfTargetPointer != null) Destroy(m_trnfTargetPointer.gameObject);

				GameObject goTarget = null;
				
				if(m_trgtMon == null || m_trgtMon.tag != "Monster") goTarget = GetMinDistMonster();
				else goTarget = m_trgtMon;

				if(goTarget != null) {
					//prevent to execute Attack Animation
					IsAttack = false;

					Debug.Log("UseAutoSkill :: Set Skill Index -> " + m_hero.SelectedSkillIndex + " : " + Time.time);
					AttackMonster("S", goTarget, m_hero.SkillRange);
				} else {
					//cooltime reset
					m_hero.SelectedSkillIndex = -1;
					// With no target, the skill is cancelled. In manual mode GoNext is started
					// here.
					if(!AutoPlay) StartCoroutine("GoNext");
				}
			}
			
			Debug.Log("UseAutoSkill :: " + m_trgtSkMon + " : " + Time.time);
		} else {
			//cooltime cancel
			m_hero.SelectedSkillIndex = -1;
		}
	}
	
	/// <summary>
	/// This is the onClick handler wired to SkillButton1 to SkillButton3 in ChangeCharacter, and it
	/// follows the same branches as UseAutoSkill. It does nothing while stopped or in fever, and it
	/// does not re-check heal overflow. In manual mode a skill that starts also disables the attack
	/// button.
	/// </summary>
	public void UseSkillHandler() {
		if(m_bStop) return;
		//fever
		if(m_bFever) return;
		if(!UIButton.current.isEnabled) return;

		Debug.Log("UseSkillHandler :: " + UIButton.current.name + "  selectedIndex : " + m_hero.SelectedSkillIndex + " : " + Time.time);
		Debug.Log(UIButton.current.GetComponent<UIButton>().isEnabled + " : " + Time.time);
		if(m_hero.SelectedSkillIndex != -1) {
			Debug.Log("UseSkillHandler :: Cannot use skill!!!! : " + Time.time);
			return;
		}
		// The index comes from the button name. Example: "SkillButton2" becomes "2", and 2 - 1
		// gives 1.
		m_hero.SelectedSkillIndex = int.Parse(UIButton.current.name.Replace("SkillButton", string.Empty)) - 1;

		if(m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime) {
			if(m_hero.SkillType == "B") {
				bool bValid = false;
				switch(m_hero.Stat) {
				case "D":
				case "A":
				case "S":
				case "C":
					bValid = true;
					break;
				}
				if(bValid) {
					//target
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop(true);

					Debug.Log("UseSkillHandler :: buff : " + m_hero.SelectedSkillIndex);
				} else {
					m_hero.SelectedSkillIndex = -1;
				}
				if(!AutoPlay) SetAttackButton(false);
			} else if(m_hero.SkillType == "H") {
				//target
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);

				if(!AutoPlay) SetAttackButton(false);
			} else if(m_hero.SkillType == "A" || m_hero.SkillType == "T" || m_hero.SkillType == "S" || m_hero.SkillType == "D") {
				if(m_trnfTargetPointer != null) Destroy(m_trnfTargetPointer.gameObject);

				GameObject goTarget = null;
				
				if(m_trgtMon == null || m_trgtMon.tag != "Monster") goTarget = GetMinDistMonster();
				else goTarget = m_trgtMon;

				Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@ : " + goTarget);
				if(goTarget != null) {
					//prevent to execute Attack Animation
					IsAttack = false;

					Debug.Log("UseSkillHandler :: Set Skill Index -> " + m_hero.SelectedSkillIndex + " : " + Time.time);
					AttackMonster("S", goTarget, m_hero.SkillRange);
					
					if(!AutoPlay) SetAttackButton(false);
				} else {
					//cooltime reset
					m_hero.SelectedSkillIndex = -1;
				}
			}
			
			Debug.Log("UseSkillHandler :: " + m_trgtSkMon + " : " + Time.time);
		} else {
			//cooltime cancel
			m_hero.SelectedSkillIndex = -1;
		}
	}

	/// <summary>
	/// Tweens the main camera over 1 second from where it is to iniPos shifted by the player's x
	/// and z. The old finish delegate is removed first, so ResetCameraHandler stays registered
	/// once.
	/// </summary>
	void SetCameraHandler() {
		CameraSmooth camSmooth = Camera.main.GetComponent<CameraSmooth>();
		TweenPosition tweenPosTC = Camera.main.transform.GetComponent<TweenPosition>() as TweenPosition;

		tweenPosTC.RemoveOnFinished(m_evtDlgt);
		m_evtDlgt = new EventDelegate(ResetCameraHandler);
		tweenPosTC.AddOnFinished(m_evtDlgt);

		tweenPosTC.duration = 1.0f;
		tweenPosTC.from = Camera.main.transform.position;
		tweenPosTC.to = camSmooth.iniPos + new Vector3(transform.position.x, 0.0f, transform.position.z);
		
		tweenPosTC.ResetToBeginning();
		tweenPosTC.enabled = true;
	}
	
	/// <summary>
	/// Unregisters itself and clears Focus, which lets ChangeCharacter run again.
	/// </summary>
	void ResetCameraHandler() {
		TweenPosition tweenPosTC = Camera.main.transform.GetComponent<TweenPosition>() as TweenPosition;
		tweenPosTC.RemoveOnFinished(m_evtDlgt);
		Camera.main.GetComponent<CameraSmooth>().Focus = false;
	}

	/// <summary>
	/// Called from animation events. Case 1 is the basic attack frame and case 2 is the skill
	/// effect frame. Both are ignored when dead or not tagged "Player".
	/// </summary>
	public override void AnimationEffectHandler(int nEff) {
		Transform trnfEff = null;

		switch(nEff) {
		case 1:
			if(m_bDead || this.transform.tag != "Player") return;
			//prevent Attack when Character is moving
			if(m_navMeshAgent.velocity.magnitude < 0.1f || IsAttack) {
				if(!m_bFinish) {
					if(m_trgtMon != null)
						this.transform.LookAt(m_trgtMon.transform.position);
					
					Debug.Log(m_hero.AttackEffect.name);
					m_trnfAtkEff = Instantiate(m_hero.AttackEffect, transform.position, transform.rotation) as Transform;
					// GetChild(0) is read without a child count check. Its NcAttachPrefab, if
					// present, gets the hero's AttackSpeed.
					Transform child = m_trnfAtkEff.GetChild(0);

					if(child != null) {
						NcAttachPrefab eff_script = child.GetComponent<NcAttachPrefab>() as NcAttachPrefab;
						if(eff_script != null) {
							eff_script.m_fPrefabSpeed = m_hero.AttackSpeed;
						}
					}
					
					m_trnfAtkEff.parent = m_trnfCharEff;
					Destroy(m_trnfAtkEff.gameObject, 2.0f);
						
					// With a target, a projectile is spawned at "pos_bullet", marked as shot by
					// "P" and pushed forward with force 100. Without a target, the effect is
					// removed and the control loop restarts.
					if(m_trgtMon != null) {
						if(m_hero.Projectile != null) {
							Transform effProjectile = Instantiate(m_hero.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
							CProjectile projLogic = effProjectile.GetComponent<CProjectile>() as CProjectile;
							projLogic.Shooter = "P";
							effProjectile.rigidbody.AddForce(transform.forward * 100.0f);
						}
					} else {
						if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					
						if(!m_bDead) {
							if(AutoPlay) StartCoroutine("GoNext");
							else {
								IsAttack = false;
								m_animator.SetBool("IsAttack", IsAttack);
								StartCoroutine("IsFinish");
							}
						}
					}
				}
			}
			break;
		case 2:
			if(m_bDead || this.transform.tag != "Player") return;
			// Only while a skill is selected: the lingering attack effect is removed and the skill
			// effect is shown for 3 seconds.
			if(m_hero.SelectedSkillIndex > -1) {
				//main attack
				if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					
				//skill effect
				if(m_hero.SkillEffect != null) {
					trnfEff = Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfEff.parent = m_trnfCharEff;
					Destroy(trnfEff.gameObject, 3.0f);
				}
			}
			Debug.Log("AttackEffectHandler :: Skill Effect End : " + Time.time);
			break;
		}
	}

	/// <summary>
	/// "dmg" ends the damage state. "skill" releases the skill lock through SelectedSkillIndex -1
	/// and m_bSkill false, and under AutoPlay it resumes movement.
	/// </summary>
	public override void AnimationEndHandler(string sAni) {
		Debug.Log("AnimationEndHandler :: Start : " + Time.time);
		switch(sAni)
		{
		case "dmg":
			m_bDamage = false;
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
		case "skill":
			if(AutoPlay) {
				IsMove = true;
				m_animator.SetBool("IsMove", IsMove);
				Debug.Log("AnimationEndHandler :: m_bMove = true; : " + Time.time);
			}
			
			m_hero.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
			m_bSkill = false;
			Debug.Log("AnimationEndHandler :: AnimationEndHandler : " + Time.time + ":" + m_animator.GetBool("IsMove") + ":" + m_animator.GetBool("IsAttack"));
			
			//hit target
			if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
				Debug.Log("AnimationEndHandler :: Skill Target Monster is alive. : " + Time.time);
				
				if(AutoPlay) {
					Debug.Log("AnimationEndHandler :: GoNext");
					StartCoroutine("GoNext");
				} else {
					StartCoroutine("IsFinish");
				}
			} else {
				m_trgtSkMon = null;
				StopAttack();
			}
			break;
		}
	}

	public void OneButtonClickHandler() {
		Debug.Log("OneButtonClickHandler : " + Time.time);
		
		if(m_bFinish || m_bDead) return;

		//critical
		CGameProxy.Instance.CriticalCount++;
		m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;
		if(m_uiSprtCrt.fillAmount == 1.0f) {
			if(!m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.activeSelf)
				m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(true);
		} else {
			m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
		}
		// The press is dispatched by the sprite the button shows. "001_attack_dim" does nothing
		// and "001_change" swaps heroes. Otherwise the first queued skill fires, or in manual mode
		// a plain attack runs when no skill is queued and the attack button is enabled.
		UIButton btnRef = UIEventTrigger.current.GetComponent<UIButton>();
		if(btnRef.normalSprite == "001_attack_dim")
			return;
		if(btnRef.normalSprite == "001_change") {
			ChangeCharactersButton();
			return;
		}

		if(m_hero.SkillSeqList.Count == 0) {
			if(!AutoPlay && m_trnfAtkBtn.GetComponent<UIButton>().isEnabled) {
				Debug.Log("AttackAttackAttack : " + Time.time);
				Attack();
			}
		} else {
			UseAutoSkill(m_hero.SkillSeqList[0]);
		}
	}
	
	/// <summary>
	/// Showing sets all four sprites to "001_change". Hiding acts only when the change look is
	/// showing; it blanks normalSprite so that DisplayOneButton, which skips while the change look
	/// is up, can repaint.
	/// </summary>
	void DisplayChangeOneButton(bool bShow) {
		if(!m_bFinish && !m_bDead) {
			if(bShow) {
				m_uiOnButton.normalSprite = "001_change";
				m_uiOnButton.pressedSprite = "001_change";
				m_uiOnButton.hoverSprite = "001_change";
				m_uiOnButton.disabledSprite = "001_change";
			} else {
				if(m_uiOnButton.normalSprite == "001_change") {
					m_uiOnButton.normalSprite = string.Empty;
					DisplayOneButton();
				}
			}
		}
	}
	
	/// <summary>
	/// Picks one of three looks. Dim is used under AutoPlay or with the attack button disabled when
	/// no skill is queued. Attack is used when the attack button is enabled and nothing is queued.
	/// The first queued skill's image, with its light effect on, is used whenever the queue is not
	/// empty.
	/// </summary>
	void DisplayOneButton() {
		if(!m_bFinish && !m_bDead && m_uiOnButton.normalSprite != "001_change") {
			if(m_hero.SkillSeqList.Count == 0) {
				if(AutoPlay) {
					m_uiOnButton.normalSprite = "001_attack_dim";
					m_uiOnButton.pressedSprite = "001_attack_dim";
					m_uiOnButton.hoverSprite = "001_attack_dim";
					m_uiOnButton.disabledSprite = "001_attack_dim";
					m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
					m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
				} else if(m_trnfAtkBtn.GetComponent<UIButton>().isEnabled) {
					m_uiOnButton.normalSprite = "001_attack";
					m_uiOnButton.pressedSprite = "001_attack";
					m_uiOnButton.hoverSprite = "001_attack";
					m_uiOnButton.disabledSprite = "001_attack";
					m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack";
					m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
				} else {
					m_uiOnButton.normalSprite = "001_attack_dim";
					m_uiOnButton.pressedSprite = "001_attack_dim";
					m_uiOnButton.hoverSprite = "001_attack_dim";
					m_uiOnButton.disabledSprite = "001_attack_dim";
					m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
					m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
				}
			} else {
				m_uiOnButton.normalSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.pressedSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.hoverSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.disabledSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.isEnabled = true;
				m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
			}
		}
	}
}
