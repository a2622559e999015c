/*
 * Sets up the player character when a stage starts and provides the entry points that begin play.
 * Init reads the current hero and shared run state from the CGameProxy singleton. It spawns that
 * hero's model under this object and wires the NGUI skill, item, auto and character-swap buttons.
 * It also restores cooldowns, buffs and debuffs that are still running, applies passive items to
 * all three heroes in m_arrHero, and moves the player to the stage's start position. Init ends by
 * choosing which coroutine starts play: StartPlayGame on stage index 0, otherwise StartGame in
 * auto mode. Summon and StartTutorialPlay are called from outside and work on the same UI root,
 * hero data and proxy state.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using LitJson;

public partial class CPlayer : CCharacter {
	
    /// <summary>
    /// Order matters here: m_hero must be chosen before its prefab is spawned, and the model must
    /// exist before its "pos_top" and "pos_middle" children are looked up for the HP bar and
    /// effects. The position is set near the end, with movement components briefly switched off.
    /// </summary>
    private void Init(CStageVO stgVO) {
		// The "One" button is cached as a UIButton, but its click handler is attached through the
		// same node's UIEventTrigger rather than UIButton.onClick.
		m_uiOnButton = m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIButton>();
		EventDelegate.Add(m_trnfUIRoot.transform.Find("Panel/SkillFrame/One").GetComponent<UIEventTrigger>().onClick, OneButtonClickHandler);

        // CurrentHeroIndex picks which of the heroes in m_arrHero is played. The hero's Init()
        // runs before its prefab, stats and skill lists are read below.
        m_hero = m_arrHero[CGameProxy.Instance.CurrentHeroIndex];
        m_hero.Init();
        // The model is spawned at the player's position and parented to this object so it moves
        // with it. Effects, the collider and the HP bar below all refer to this instance.
        m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
        m_trnfChar.parent = transform;
		m_trnfChar.Rotate(new Vector3(0f, 0f, 0f));
		Debug.Log("-----------------------" + m_trnfChar.rotation);

        // Adds CAnimationEvent to the model at runtime, on the object that holds the Animator.
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		m_trnfCharEff = m_trnfChar;
        m_animator = m_trnfChar.GetComponent<Animator>();
        // Full state-path hashes are cached so later animator state checks compare ints instead of
        // strings.
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
        m_nMvState = Animator.StringToHash("Base Layer.Run");
        BoxCollider coll = m_trnfChar.GetComponent<BoxCollider>();
        // Height 3 with centre 1.5 makes the box span local y from 0 to 3 (1.5 ± 1.5). The box
        // therefore sits on the model's origin and keeps its x and z size.
        coll.size = new Vector3(coll.size.x, 3.0f, coll.size.z);
        coll.center = new Vector3(coll.center.x, 1.5f, coll.center.z);
        // The bar is placed 0.5 above the world y of the model's "pos_top" child, at the player's
        // x and z. It is not parented to the player.
        m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
        UISlider uisHpBar = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uisHpBar.value = m_hero.CurrentHealthRatio;
		// -1 is a normal attack.
		m_hero.SelectedSkillIndex = -1;

        // Cleared first so the list holds only the buttons set up in this call.
        m_charSkillList.Clear();
        // There are three fixed skill slots, and slot i is shown only if the hero has a skill i.
        // For example, a hero with 2 skills shows SkillButton1 and SkillButton2 and hides
        // SkillButton3. The list then has 2 entries, so list index i matches skill index i in the
        // loop further down.
        for (int i = 0; i < 3; i++) {
            Transform trnfSkillBtn = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));
            if (i < m_hero.SkillList.Count) {
                m_charSkillList.Add(trnfSkillBtn);
                trnfSkillBtn.gameObject.SetActive(true);
            } else {
                trnfSkillBtn.gameObject.SetActive(false);
            }
        }

		Transform trnfActOn = m_trnfUIRoot.Find("Panel/ActiveItem");
		// Format "0#" pads the code to at least two digits, so code 5 gives sprite "act05" and
		// code 12 gives "act12". All five button states get the same sprite.
		ChangeActiveItemSprites(trnfActOn.GetComponent<UIButton>(), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"));
		EventDelegate.Add(trnfActOn.GetComponent<UIButton>().onClick, UseActiveItem);
		
        // CoolTime counts up toward CooldownTime, so a smaller value means the item is still
        // cooling down. For example, with cooldown 30 and cool time 12.4, the label shows 30 -
        // floor(12.4) = "18" and the overlay fill is 1 - 12.4/30 ≈ 0.587. The button stays
        // disabled.
        if (m_hero.ActiveItemCoolTime < m_hero.ActiveItemCooldownTime) {
            UIButton uibSkill = trnfActOn.GetComponent<UIButton>();
            UISprite uisSkillOff = trnfActOn.Find("BackgroundOff").GetComponent<UISprite>();
            UILabel uilSkillTimer = trnfActOn.Find("Label").GetComponent<UILabel>();
            uilSkillTimer.text = (m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime)).ToString();
            uisSkillOff.fillAmount = 1f - (m_hero.ActiveItemCoolTime / m_hero.ActiveItemCooldownTime);
            uibSkill.isEnabled = false;
            CActiveItemVO actVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);
            // The item's effect lasts SkillTime seconds from the start of the cooldown, so it is
            // reapplied only for the time left. With SkillTime 10 and cool time 4, ResetActiveItem
            // is started with 6.
            if(actVO.SkillTime > 0 && m_hero.ActiveItemCoolTime < actVO.SkillTime) {
                string effect = actVO.Effect;
                if (effect != null) {
                    // The lookup table is built once and reused. TryGetValue means an effect code
                    // missing from the table applies nothing and starts no coroutine.
                    if (m_dicEffectCase == null) {
                        m_dicEffectCase = new Dictionary<string, int>(5);
                        m_dicEffectCase.Add("A", 0);
                        m_dicEffectCase.Add("D", 1);
                        m_dicEffectCase.Add("P", 2);
                        m_dicEffectCase.Add("C", 3);
                        m_dicEffectCase.Add("M", 4);
                    }

                    int nCase;
                    if (m_dicEffectCase.TryGetValue(effect, out nCase)) {
                        // A sets ActiveAttack, D sets ActiveDefence, P sets ActiveAttackSpeed and
                        // C sets ActiveCritical, each to the item's Value. M only sets m_bNoDmg.
                        // Every case spawns the item's effect and starts ResetActiveItem by name
                        // with the seconds remaining, so it can also be stopped by that name.
                        switch (nCase) {
                        case 0:
                            m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
						    m_trnfActEff.parent = m_trnfChar; 
                            m_hero.ActiveAttack = actVO.Value;
                            StartCoroutine("ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime);
                            break;
                        case 1:
                            // The defence effect is placed at and parented to the model's
                            // "pos_middle" child. The other cases attach to the model root at the
                            // player's position.
                            m_trnfActEff = Instantiate(actVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                            m_trnfActEff.parent = m_trnfChar.Find("pos_middle"); 
                            m_hero.ActiveDefence = actVO.Value;
                            StartCoroutine("ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime);
                            break;
                        case 2:
                            m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                            m_trnfActEff.parent = m_trnfChar; 
                            m_hero.ActiveAttackSpeed = actVO.Value;
                            StartCoroutine("ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime);
                            break;
                        case 3:
                            m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                            m_trnfActEff.parent = m_trnfChar; 
                            m_hero.ActiveCritical = actVO.Value;
                            StartCoroutine("ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime);
                            break;
                        case 4:
                            m_bNoDmg = true;
                            m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                            m_trnfActEff.parent = m_trnfChar; 
                            StartCoroutine("ResetActiveItem", actVO.SkillTime - m_hero.ActiveItemCoolTime);
                            break;
                        }
                    }
                }
            }
        }

        // SkillSeqList is rebuilt from scratch here. It receives only skills whose cooldown has
        // finished, and heal skills only when their heal would not exceed max HP.
        m_hero.SkillSeqList.Clear();
        for (int i = 0; i < m_charSkillList.Count; i++) {
            UIButton uibSkill = m_charSkillList[i].gameObject.GetComponent<UIButton>();
            ChangeUIImageButtonSprites(uibSkill, m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i));
            UIButton cbBtn = m_charSkillList[i].GetComponent<UIButton>();
            EventDelegate.Add(cbBtn.onClick, UseSkillHandler);
            // Same cooldown display as the active item: remaining whole seconds on the label,
            // remaining fraction on the overlay, button disabled.
            if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i)) {
                UILabel uilSkillTimer = m_charSkillList[i].Find("Label").GetComponent<UILabel>();
                uilSkillTimer.text = (m_hero.GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_hero.GetSkillCoolTimeByIndex(i))).ToString();
                UISprite uisSkillOff = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
                uisSkillOff.fillAmount = 1f - (m_hero.GetSkillCoolTimeByIndex(i) / m_hero.GetSkillCoolDownTimeByIndex(i));
                uibSkill.isEnabled = false;
                // A buff-type skill ("B") still on cooldown may still have its buff running, so
                // its visual and its removal timer are restored for the time left.
                string selType = m_hero.GetSkillTypeByIndex(i);
                if (selType == "B") {
                    Transform trnfBuffEff = null;
                    string selStat = m_hero.GetStatByIndex(i);
                    if (selStat != null) {                                
                        // The table is built once. D maps to BuffDefence, whose effect goes on
                        // "pos_middle"; A maps to BuffAttack, S to BuffAttackSpeed and C to
                        // BuffCritical. An unknown stat code leaves the buff untouched and spawns
                        // nothing.
                        if (m_dicStatCase == null) {
                            m_dicStatCase = new Dictionary<string, int>(4);
                            m_dicStatCase.Add("D", 0);
                            m_dicStatCase.Add("A", 1);
                            m_dicStatCase.Add("S", 2);
                            m_dicStatCase.Add("C", 3);
                        }

                        int nCase;
                        if (m_dicStatCase.TryGetValue(selStat, out nCase)) {
                            switch (nCase) {
                            case 0:
                                // The buff is kept only if its value is positive and the elapsed
                                // cool time is still below the effect time. Otherwise the value is
                                // reset to 0 so an expired buff is not carried over. With effect
                                // time 8 and cool time 5, the effect is destroyed after 3 seconds.
                                if(m_hero.BuffDefence > 0.0) {
                                    if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i)) {
                                        trnfBuffEff = Instantiate(m_hero.GetSkillEffectByIndex(i), m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                                        trnfBuffEff.parent = m_trnfChar.Find("pos_middle");
                                        // The delayed Destroy removes the visual at the moment the
                                        // buff's remaining time runs out.
                                        Destroy(trnfBuffEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
                                        Debug.Log("Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
                                    }
                                    else
                                    {
                                        m_hero.BuffDefence = 0f;
                                    }
                                }
                                else
                                {
                                    m_hero.BuffDefence = 0f;
                                }
                                break;
                            case 1:
                                if(m_hero.BuffAttack > 0.0) {
                                    if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i)) {
                                        trnfBuffEff = Instantiate(m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation) as Transform;
                                        trnfBuffEff.parent = m_trnfChar;
                                        Destroy(trnfBuffEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
                                        Debug.Log("Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
                                    }
                                    else
                                    {
                                        m_hero.BuffAttack = 0f;
                                    }
                                }
                                else
                                {
                                    m_hero.BuffAttack = 0f;
                                }
                                break;
                            case 2:
                                if(m_hero.BuffAttackSpeed > 0.0) {
                                    if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i)) {
                                        trnfBuffEff = Instantiate(m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation) as Transform;
                                        trnfBuffEff.parent = m_trnfChar;
                                        Destroy(trnfBuffEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
                                        Debug.Log("Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
                                    }
                                    else
                                    {
                                        m_hero.BuffAttackSpeed = 0f;
                                    }
                                }
                                else
                                {
                                    m_hero.BuffAttackSpeed = 0f;
                                }
                                break;
                            case 3:
                                if(m_hero.BuffCritical > 0.0) {
                                    if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i)) {
                                        trnfBuffEff = Instantiate(m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation) as Transform;
                                        trnfBuffEff.parent = m_trnfChar;
                                        Destroy(trnfBuffEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
                                        Debug.Log("Remain Time : " + (m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)));
                                    }
                                    else
                                    {
                                        m_hero.BuffCritical = 0f;
                                    }
                                }
                                else
                                {
                                    m_hero.BuffCritical = 0f;
                                }
                                break;
                            }
                        }
                    }
                    // trnfBuffEff is non-null only when an effect was spawned, meaning the buff is
                    // still active. RemoveBuff gets the stat code and the remaining seconds
                    // truncated to an int, so 2.7 becomes 2.
                    if(trnfBuffEff != null) {
                        StartCoroutine(RemoveBuff(m_hero.GetStatByIndex(i), (int)(m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i))));
                    }
                }
            } else {
                // For a ready heal skill ("H"), the heal is max HP times skillAttackPoint. With
                // max 1000 and 0.2, the heal is 200, so the skill is queued only while current HP
                // is at most 800. All other ready skills are always queued.
                if(m_hero.SkillList[i].skillType == "H") {
                    float heal = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
                    if(m_hero.CurrentHealthPoint + heal <= m_hero.HealthPoint) {
                        m_hero.SkillSeqList.Add(i);
                    }
                } else {
                    m_hero.SkillSeqList.Add(i);
                }
            }
        }

		// In both tutorial branches the toggle is left disabled here. It is re-enabled further
		// down only when the stage index is not 0. A Tutorial value of "N" also forces AutoPlay
		// on.
		m_uiToggle = m_trnfUIRoot.Find("Panel/Auto").GetComponent<UIToggle>();
		EventDelegate.Add(m_uiToggle.onChange, SetAutoHandler);

        if (CGameProxy.Instance.Tutorial == "N") {
            AutoPlay = true;
			m_uiToggle.value = AutoPlay;
			m_uiToggle.enabled = false;
        } else {
			m_uiToggle.value = AutoPlay;
			m_uiToggle.enabled = false;
        }

		if(AutoPlay) {
			m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(true);
		}

        // The object tagged "Minimap" must exist. Its camera renders only in manual play.
        GameObject.FindWithTag("Minimap").camera.enabled = !AutoPlay;

        // Main char profile.
		UISprite uisCharBackground = m_charImgList[0].Find("Background").GetComponent<UISprite>();
		// The atlas resource name is "UICharacter" plus the first three characters of ImageName.
		// ImageName must have at least three characters, or Substring throws.
		uisCharBackground.atlas = Resources.Load("UICharacter" + m_hero.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uisCharBackground.spriteName = m_hero.ImageName;
		// The portrait object's name carries the slot and the hero number, as "Char1:", "Char2:"
		// and "Char3:" followed by HeroNo.
		m_charImgList[0].name = ("Char1:" + m_hero.HeroNo);

		m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = ("Lv" + m_hero.CurrentLevel);
        uisHpBar = m_charImgList[0].Find("Progress Bar").GetComponent<UISlider>();
        uisHpBar.value = m_hero.CurrentHealthRatio;

        // 2nd char.
        UIButton uibCharacter2 = m_charImgList[1].GetComponent<UIButton>();
		// The second slot shows the hero at SecondHeroIndex, with the same image for every button
		// state.
		ChangeUIImageButtonSprites(uibCharacter2, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName);

		Debug.Log("Second Image : " + m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName);
		m_charImgList[1].name = ("Char2:" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].HeroNo);

        uisHpBar = m_charImgList[1].Find("Progress Bar").GetComponent<UISlider>();
        uisHpBar.value = m_arrHero[CGameProxy.Instance.SecondHeroIndex].CurrentHealthRatio;

        // The static coolTimes array is indexed by slot, and entry 1 belongs to the second hero.
        // The swap button stays disabled until that value reaches 30.
        if(CGameProxy.coolTimes[1] < 30f) {
            uibCharacter2.isEnabled = false;
        }

        UIButton uibChg = m_charImgList[1].GetComponent<UIButton>();
        // Both swap buttons share ChangeCharacterHandler.
        EventDelegate.Add(uibChg.onClick, ChangeCharacterHandler);
        // 3rd char.
        uibCharacter2 = m_charImgList[2].GetComponent<UIButton>();
		ChangeUIImageButtonSprites(uibCharacter2, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName);

		Debug.Log("Third Image : " + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName);
		m_charImgList[2].name = ("Char3:" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].HeroNo);

        uisHpBar = m_charImgList[2].Find("Progress Bar").GetComponent<UISlider>();
        uisHpBar.value = m_arrHero[CGameProxy.Instance.ThirdHeroIndex].CurrentHealthRatio;

        // Entry 2 of coolTimes gates the third slot the same way.
        if(CGameProxy.coolTimes[2] < 30f) {
            uibCharacter2.isEnabled = false;
        }

        uibChg = m_charImgList[2].GetComponent<UIButton>();
        EventDelegate.Add(uibChg.onClick, ChangeCharacterHandler);
        
        m_navMeshAgent = GetComponent<NavMeshAgent>();
        m_navMeshAgent.radius = 0.2f;
        // The agent's speed comes from the hero's MoveSpeed, and its radius is fixed at 0.2.
        m_navMeshAgent.speed = m_hero.MoveSpeed;

        m_lblGold = m_trnfUIRoot.Find("Panel/Gold/Label").GetComponent<UILabel>();
		// Real gold and area values are shown only when Tutorial is "Y"; otherwise the labels show
		// "0" and "0 - 1". Format "###,##0" turns 1234567 into "1,234,567" and still shows "0" for
		// zero.
		if (CGameProxy.Instance.Tutorial == "Y") {
			m_lblGold.text = (CGameProxy.Instance.CurrentGold).ToString("###,##0");
		} else {
			m_lblGold.text = "0";
		}

		if (CGameProxy.Instance.Tutorial == "Y") {
			m_trnfUIRoot.Find("Panel/Area/Label").GetComponent<UILabel>().text = (CGameProxy.Instance.CurrentAreaCode + " - " + CGameProxy.Instance.CurrentDungeonCode);
		} else {
			m_trnfUIRoot.Find("Panel/Area/Label").GetComponent<UILabel>().text = ("0 - 1");
		}

        m_lblTimer = m_trnfUIRoot.Find("Panel/Timer/Label").GetComponent<UILabel>();
        
        m_trnfDanger = m_trnfUIRoot.Find("Panel/Danger");
        m_trnfChg = m_trnfUIRoot.Find("Panel/Change");
        m_trnfFever = m_trnfUIRoot.Find("Panel/Fever");
		m_trnfAtkBtn = m_trnfUIRoot.Find("Panel/Attack");
		
        // Passes the normal-attack index (-1) chosen above to the Animator.
        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
		
		Debug.Log("CGameProxy.Instance.CurrentStageIndex : " + CGameProxy.Instance.CurrentStageIndex);  
        // Each use-goods entry with a matching "Panel/USE" + GoodsNo node gets the sprite "use"
        // plus that number. Entries without a node are skipped.
        for (int i = 0; i < CGameProxy.Instance.UseGoodsList.Count; i++) { 
            CUseGoodsVO ugVO = CGameProxy.Instance.UseGoodsList[i];
            Transform trnfUseGoods = m_trnfUIRoot.Find("Panel/USE" + ugVO.GoodsNo);
            if (trnfUseGoods != null) {
                trnfUseGoods.GetComponent<UISprite>().spriteName = "use"+ ugVO.GoodsNo;
            }
        }	

        // PassiveItemList needs at least five entries. Slot n shows icon "pi_n" when in use or
        // "pi_n_off" when not. Indices 1, 2 and 3 also set or zero PassiveAttack, PassiveDefence
        // and PassiveMoveSpeed on all three heroes. Index 0 only changes its icon here and starts
        // PlayAutoSkill further down. Index 4 only changes its icon.
        for (int i = 0; i < 5; i++) {
            Transform trnfPassiveItem = m_trnfUIRoot.Find("Panel/PI" + (i + 1));
            if (CGameProxy.Instance.PassiveItemList[i].IsUse) {
				trnfPassiveItem.GetComponent<UISprite>().spriteName = "pi_" + (i + 1);
                switch (i) {
				case 1:
					m_arrHero[0].PassiveAttack = CGameProxy.Instance.PassiveItemList[1].Value;
					m_arrHero[1].PassiveAttack = CGameProxy.Instance.PassiveItemList[1].Value;
					m_arrHero[2].PassiveAttack = CGameProxy.Instance.PassiveItemList[1].Value;
					break;
				case 2:
					m_arrHero[0].PassiveDefence = CGameProxy.Instance.PassiveItemList[2].Value;
					m_arrHero[1].PassiveDefence = CGameProxy.Instance.PassiveItemList[2].Value;
					m_arrHero[2].PassiveDefence = CGameProxy.Instance.PassiveItemList[2].Value;
					break;
				case 3:
					m_arrHero[0].PassiveMoveSpeed = CGameProxy.Instance.PassiveItemList[3].Value;
					m_arrHero[1].PassiveMoveSpeed = CGameProxy.Instance.PassiveItemList[3].Value;
					m_arrHero[2].PassiveMoveSpeed = CGameProxy.Instance.PassiveItemList[3].Value;
                    break;
                }
            } else {
				trnfPassiveItem.GetComponent<UISprite>().spriteName = "pi_" + (i + 1) + "_off";
				switch (i) {
				case 1:
					m_arrHero[0].PassiveAttack = 0f;
					m_arrHero[1].PassiveAttack = 0f;
					m_arrHero[2].PassiveAttack = 0f;
					break;
				case 2:
					m_arrHero[0].PassiveDefence = 0f;
					m_arrHero[1].PassiveDefence = 0f;
					m_arrHero[2].PassiveDefence = 0f;
					break;
				case 3:
					m_arrHero[0].PassiveMoveSpeed = 0f;
					m_arrHero[1].PassiveMoveSpeed = 0f;
					m_arrHero[2].PassiveMoveSpeed = 0f;
					break;
				}
            }
        }

		if(AutoPlay) {
			// The manual attack button is hidden in auto play and shown otherwise.
			SetAttackButton(false);
		} else {
			SetAttackButton(true);
		}

        // Poison and bleed counts carried in the proxy restore their effects, loaded from the
        // effects bundle and attached to the model. Each debuff's processing coroutine is started
        // by name.
        if (CGameProxy.Instance.PoisonCount > 0) {
            m_trnfPosn = Instantiate(m_bundleEffs.Load("rpmfx_debuff_poison", typeof(Transform)), transform.position, transform.rotation) as Transform;
            m_trnfPosn.parent = m_trnfChar;
            StartCoroutine("ProcessPoison");
        }
        if (CGameProxy.Instance.BloodCount > 0) {
            m_trnfBld = Instantiate(m_bundleEffs.Load("rpmfx_debuff_blood", typeof(Transform)), transform.position, transform.rotation) as Transform;
            m_trnfBld.parent = m_trnfChar;
            StartCoroutine("ProcessBlood");
        }
		// Gold and jewel amounts are snapshotted at stage start, and the drop labels show them
		// with format "#,##0", so 2500 becomes "2,500".
		CGameProxy.Instance.TempGold = CGameProxy.Instance.Gold;
		CGameProxy.Instance.TempJewel = CGameProxy.Instance.Jewel;

		Debug.Log("-----------------> " + CGameProxy.Instance.TempGold);

		m_uiLblDropGold = m_trnfUIRoot.Find("Panel/DropGold/Label").GetComponent<UILabel>();
		m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("#,##0");
		m_uiLblDropJewel = m_trnfUIRoot.Find("Panel/DropJewel/Label").GetComponent<UILabel>();
		m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("#,##0");

		CharacterController cc = GetComponent<CharacterController>();
		// The CharacterController and NavMeshAgent are switched off while the transform is moved
		// to the stage start, so neither overrides or snaps the new position. Both are switched
		// back on right after.
		cc.enabled = false;
		m_navMeshAgent.enabled = false;

		transform.position = stgVO.InitPlayerPosition;

		cc.enabled = true;
		m_navMeshAgent.enabled = true;

		Debug.Log("StartStartStartStartStartStartStartStart------------------------");
        // passive skill;
            if(CGameProxy.Instance.PassiveItemList[0].IsUse) {
                StartCoroutine("PlayAutoSkill");
            }
		
		DisplayOneButton();

        // The summon button is usable only when a mercenary is selected (index not -1) and it has
        // not been used yet. Summon sets IsUseMercenary on its first call.
        Transform trnfSumBtn = m_trnfUIRoot.Find("Panel/SummonButton");
        if (CGameProxy.Instance.SelectedMercenaryIndex == -1) {
            trnfSumBtn.GetComponent<UIButton>().enabled = false;
            trnfSumBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        } else {
            if (CGameProxy.Instance.IsUseMercenary) {
                if(CGameProxy.Instance.SummonTime >= 20f) {
                    trnfSumBtn.GetComponent<UIButton>().enabled = false;
                    trnfSumBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
                }
                else {
                    trnfSumBtn.GetComponent<UIButton>().enabled = false;
                    trnfSumBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
                }
            } else {
                trnfSumBtn.GetComponent<UIButton>().enabled = true;
                trnfSumBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
            }
        }
		
        // Stage index 0 starts stopped (m_bStop) and runs the intro or tutorial flow. Other stages
        // enable the auto toggle and start StartGame only in auto play, so manual play starts no
        // movement here.
        if (CGameProxy.Instance.CurrentStageIndex == 0) {
            m_bStop = true;
            StartCoroutine("StartPlayGame");
        } else {
			m_uiToggle.enabled = true;
            if (AutoPlay) {
                StartCoroutine("StartGame");
            }
        }

        // In manual play with HP below 30%, the danger overlay is shown. StartDanger starts only
        // if m_bDanger is not already set. The change prompt appears only when GetNextCharacter
        // returns an index above -1, and sound 54 plays.
        if(!AutoPlay && m_hero.CurrentHealthRatio < 0.3f) {
            m_trnfDanger.gameObject.SetActive(true);
            if(!m_bDanger) {
                StartCoroutine("StartDanger");
            }
            if(GetNextCharacter() > -1) {
                m_trnfChg.gameObject.SetActive(true);
				DisplayChangeOneButton(true);
            }
            PlaySoundHandler(54);
        }
        SetDirection(true);
    }

    /// <summary>
    /// Does nothing while stopped, finished or dead. A summon spawns only when the summon hero has
    /// HP left, none exists yet and SummonTime is at most 20. If the summon hero has no HP, the
    /// reference is cleared. The first call marks the mercenary as used and disables the button,
    /// whether or not a summon spawned.
    /// </summary>
    public void Summon() {
        if (m_bStop || m_bFinish || m_bDead) {
            return;
        }
        if (CGameProxy.Instance.SummonHeroVO.CurrentHealthPoint > 0f) {
            if (m_smmn == null && CGameProxy.Instance.SummonTime <= 20f) {
                // The summon is placed 1 unit along +x and 1 along -z from the player, at a fixed
                // height of 2.8. The hero data is initialised before it is handed to the CSummon
                // component.
                Transform trnfSummon = Instantiate(Resources.Load("Summon", typeof(Transform)), new Vector3(transform.position.x + 1f , 2.8f, transform.position.z - 1f), Quaternion.identity) as Transform;
                m_smmn = trnfSummon.GetComponent<CSummon>();
                m_smmn.name = ("Summon");
                CGameProxy.Instance.SummonHeroVO.Init();
                m_smmn.Hero = CGameProxy.Instance.SummonHeroVO;
                Transform trnfSummonEff = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), trnfSummon.position, trnfSummon.rotation) as Transform;
				// The smoke effect is destroyed after one second.
				Destroy(trnfSummonEff.gameObject, 1.0f);
                PlaySoundHandler(62);

                // Turns off collisions between the Default and Summon layers for the whole physics
                // scene, not just for this summon.
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Summon"), true); 
            }
        } else {
            m_smmn = null;
        }
        if (CGameProxy.Instance.IsUseMercenary == false) {
            CGameProxy.Instance.IsUseMercenary = true;
            Transform trnfSummonBtn = m_trnfUIRoot.Find("Panel/SummonButton");
            UIButton uibChgBtn = trnfSummonBtn.GetComponent<UIButton>();
            uibChgBtn.enabled = false;
        }
    }

    /// <summary>
    /// When Tutorial is "Y", shows the battle-start text after 0.5 seconds. Otherwise it waits 1
    /// second and hands control to the UI controller's tutorial step. It does not clear m_bStop
    /// itself.
    /// </summary>
    IEnumerator StartPlayGame() {
        if(CGameProxy.Instance.Tutorial == "Y") {
            yield return new WaitForSeconds(0.5f);
            m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
        }
        else {
            yield return new WaitForSeconds(1f);
            CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
            uiCtrl.DisplayTutorialStep();
        }
    }

    /// <summary>
    /// After a 1 second delay, marks the game started on stage index 0 and then starts GoNext by
    /// name.
    /// </summary>
    IEnumerator StartGame() {
        yield return new WaitForSeconds(1f);
        if (CGameProxy.Instance.CurrentStageIndex == 0) {
            CGameProxy.Instance.IsStart = true;
        }
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// Reuses the battle-start panel for the tutorial goal text, with the font size raised to 70,
    /// and shows it.
    /// </summary>
    public void StartTutorialPlay() { 
        UILabel uilTutorial = m_trnfUIRoot.Find("GameTextPanel/BattleStart/Label").GetComponent<UILabel>();
        uilTutorial.fontSize = 70;
        uilTutorial.text = "Defeat all monsters.";
        m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
    }
}
