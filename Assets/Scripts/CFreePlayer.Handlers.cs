/*
 * Runs the free-play hero's combat and UI events: skill use, melee hits, sound cues, the auto-play
 * toggle, character switching, warp triggers, revive, stun and fever. SkillAttackHandler branches
 * on the selected skill's type. Area and target skills hand off to the StartSkillAttack coroutine,
 * which damages monsters in timed waves. Buffs are cleared later by RemoveBuff, and heals apply at
 * once. When a skill finishes or a monster death leaves nothing to fight, control passes to the
 * GoNext coroutine if AutoPlay is on, otherwise to IsFinish. The methods share the current hero
 * data in m_hero, the target fields m_trgtMon, m_trgtSkMon and m_trgtSkMon2, state flags such as
 * m_bStop, m_bFever and m_bNoDmg, and the shared CGameProxy.Instance.
 */
using UnityEngine;
using System.Collections;

public partial class CFreePlayer : CCharacter
{
    /// <summary>
    /// Spends the selected skill: resets its cool time, marks it used, greys out its button, then
    /// branches on SkillType. Types A, T, S and D spawn effects and start StartSkillAttack. B
    /// applies a timed buff and H heals. Any other type gets only the cooldown and button work.
    /// </summary>
    public override void SkillAttackHandler()
    {
        Debug.Log("SkillAttackHandler :: Start : " + Time.time);

        // -1 means nothing is selected, so this returns before any cooldown or button is touched.
        // Indexes below -1 also do nothing, because the next check needs a value above -1, but
        // they are not logged.
        if (m_hero.SelectedSkillIndex == -1)
        {
            Debug.Log("SkillAttackHandler :: no skill Selected");
            return;
        }


        if (m_hero.SelectedSkillIndex > -1)
        {
            m_hero.ResetSkillCoolTime(m_hero.SelectedSkillIndex);
            m_hero.UseSkill(m_hero.SelectedSkillIndex); // 기술을 사용했으니 대기...


            // The one-button UI effect is parented under m_uiOnButton, scaled by 620 into UI
            // units, and removed after 2 seconds.
            DisplayOneButton();
            Transform trnfOneEff = Instantiate(m_trnfOnePrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
            trnfOneEff.parent = m_uiOnButton.transform;
            trnfOneEff.localScale = new Vector3(620f, 620f, 1f);
            trnfOneEff.localPosition = new Vector3(-1.771f, 20.3f, 0f);
            Destroy(trnfOneEff.gameObject, 2f);


            Debug.Log(m_hero.SelectedSkillIndex);
            // Disables the skill button and fills its BackgroundOff sprite to 1 so the whole
            // button shows as used. Revive is the place that sets these back to enabled and 0.
            UIButton uiButton = m_charSkillList[m_hero.SelectedSkillIndex].gameObject.GetComponent<UIButton>();
            uiButton.isEnabled = false;
            UISprite uiSpriteDisabled = m_charSkillList[m_hero.SelectedSkillIndex].Find("BackgroundOff").GetComponent<UISprite>();
            uiSpriteDisabled.fillAmount = 1f;

            //스킬 이펙트 나오고...(이건 스킬 쓸때 이펙트)
            Vector3 v3SkillPos;

            // 스킬발동******************************************************************************************************
            if (m_hero.SkillType == "A" ||
                m_hero.SkillType == "T" ||
                m_hero.SkillType == "S" ||
                m_hero.SkillType == "D")
            {
                // Both points start at the hero. When SkillEffect2Object is "P", only the effect
                // spawn point v3SkillPos moves. For any other value, only the shot point v3Shot
                // moves toward the skill target. Position 0 uses root transforms and position 1
                // uses the "pos_middle" anchors. Any other position leaves both points on the
                // hero.
                Vector3 v3Shot = transform.position;
                v3SkillPos = transform.position;
                switch (m_hero.SkillEffect2Position)
                {
                    case 0:
                        if (m_hero.SkillEffect2Object == "P")
                        {
                            v3SkillPos = transform.position;
                            Debug.Log("111111111111111111111111111111");
                        }
                        else
                        {
                            // If there is no skill target, the shot point falls back to the hero's
                            // own position.
                            if (m_trgtSkMon == null)
                                v3Shot = transform.position;
                            else
                                v3Shot = m_trgtSkMon.transform.position;
                        }
                        break;
                    case 1:
                        if (m_hero.SkillEffect2Object == "P")
                        {
                            v3SkillPos = m_trnfChar.transform.Find("pos_middle").position;
                            Debug.Log("2222222222222222222222222222222");
                        }
                        else
                        {
                            if (m_trgtSkMon == null)
                                v3Shot = m_trnfChar.transform.Find("pos_middle").position;
                            else
                            {
                                // The monster's middle anchor is found under its trnfChar model
                                // transform, not under the monster's root.
                                CFreeMonster trgtMon2 = m_trgtSkMon.GetComponent<CFreeMonster>();
                                v3Shot = trgtMon2.trnfChar.Find("pos_middle").position;
                            }
                        }
                        break;
                }

                // "P" places the second effect on the hero's chosen anchor and "M" places it on
                // the shot point. Either effect is removed after 3 seconds.
                if (m_hero.SkillEffect2 != null)
                {
                    Transform trnfSkill = null;
                    if (m_hero.SkillEffect2Object == "P") // 캐릭터에 생성
                        trnfSkill = Instantiate(m_hero.SkillEffect2, v3SkillPos, this.transform.rotation) as Transform;
                    else if (m_hero.SkillEffect2Object == "M") // 몬스터에 생성
                        trnfSkill = Instantiate(m_hero.SkillEffect2, v3Shot, this.transform.rotation) as Transform;

                    Destroy(trnfSkill.gameObject, 3f);
                }

                if (m_hero.SkillProjectileEffect != null)
                {
                    // The projectile starts at the hero's "pos_bullet" anchor, is pushed with a
                    // force of 50 along the hero's forward direction, and is destroyed after 1
                    // second whether or not it hits anything.
                    Transform trnfProj = Instantiate(m_hero.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, this.transform.rotation) as Transform;
                    trnfProj.rigidbody.AddForce(this.transform.forward * 50f);
                    Destroy(trnfProj.gameObject, 1f);
                }



                // Snapshots the skill target so the coroutine keeps aiming at this monster even if
                // m_trgtSkMon changes during the skill delay. The coroutine checks the snapshot
                // for null on every wave, because the monster can be destroyed in the meantime.
                m_trgtSkMon2 = m_trgtSkMon;

                // The coroutine is started by name, so it can only be stopped by that same name.
                // v3Shot is passed in as the area centre.
                StartCoroutine("StartSkillAttack", v3Shot);
            }
            else if (m_hero.SkillType == "B") // 버프 해준다...
            {
                Debug.Log("SkillAttackHandler :: Buff Start");
                Transform trnfSkill = null;
                // Stat chooses which buff field receives IncRatio; assignment replaces any earlier
                // value instead of adding to it. The "D" effect is attached to "pos_middle", while
                // the other buffs attach to m_trnfChar. Every effect lives for EffectTime seconds.
                switch (m_hero.Stat)
                {
                    case "D":
                        m_hero.BuffDefence = m_hero.IncRatio;
                        trnfSkill = Instantiate(m_hero.SkillEffect2, m_trnfChar.transform.Find("pos_middle").position, this.transform.rotation) as Transform;
                        trnfSkill.parent = m_trnfChar.transform.Find("pos_middle");
                        Destroy(trnfSkill.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Def Up![-]");
                        break;

                    case "A":
                        m_hero.BuffAttack = m_hero.IncRatio;
                        trnfSkill = Instantiate(m_hero.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
                        trnfSkill.parent = m_trnfChar;
                        Destroy(trnfSkill.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Pow Up![-]");
                        break;

                    case "S":
                        m_hero.BuffAttackSpeed = m_hero.IncRatio;
                        trnfSkill = Instantiate(m_hero.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
                        trnfSkill.parent = m_trnfChar;
                        Destroy(trnfSkill.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Atk Spd Up![-]");
                        break;

                    case "C":
                        m_hero.BuffCritical = m_hero.IncRatio;
                        trnfSkill = Instantiate(m_hero.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
                        trnfSkill.parent = m_trnfChar;
                        Destroy(trnfSkill.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Crit Up![-]");
                        break;
                }


                // A timer is scheduled only when a case matched. An unknown Stat therefore leaves
                // no buff and no RemoveBuff call.
                if (trnfSkill != null)
                {
                    StartCoroutine(RemoveBuff(m_hero.Stat, m_hero.EffectTime));
                }
            }
            else if (m_hero.SkillType == "H") // HP 회복
            {
                // Healing happens only while the hero still has health above zero.
                if (m_hero.CurrentHealthPoint > 0f )
                {
                    Transform trnfSkill = Instantiate(m_hero.SkillEffect, this.transform.position, this.transform.rotation) as Transform;
                    trnfSkill.parent = m_trnfChar;

                    // The heal is HealthPoint multiplied by Character.skillAttack. For example,
                    // 1000 and 0.2 add 200 HP and show a floating 200. The shown number is
                    // truncated to an int.
                    float fHp = (m_hero.HealthPoint * m_hero.Character.skillAttack);

                    m_hero.AddHealthPoint(m_hero.HealthPoint * m_hero.Character.skillAttack);
                    HealEffect((int)fHp);
                    Destroy(trnfSkill.gameObject, m_hero.EffectTime);

                    UISlider uiHpBar = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    uiHpBar.value = m_hero.CurrentHealthRatio;

                    // Once the health ratio is back at 0.3 or above, the danger overlay and the
                    // change-character prompt are hidden.
                    if (m_hero.CurrentHealthRatio >= 0.3f)
                    {
                        m_trnfDanger.gameObject.SetActive(false);

                        m_trnfChg.gameObject.SetActive(false);
                        DisplayChangeOneButton(false);
                    }


                    TextEffect("[00EA37]HP Recovery![-]");
                }
            }
        }

        Debug.Log("SkillAttackHandler :: End : " + Time.time);
    }

    /// <summary>
    /// Reads the skill at the current SelectedSkillIndex, waits SkillDelay, then runs SkillCount
    /// damage waves spaced SkillDuration apart. Each wave searches for "Monster"-tagged objects
    /// again, so monsters spawned or destroyed between waves are handled. A SkillCount of 0 deals
    /// no damage but still moves on to GoNext or IsFinish.
    /// </summary>
    IEnumerator StartSkillAttack(Vector3 v3)
    {
        CSkillVO skillVO = m_hero.SkillList[m_hero.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);

        for (int i = 0; i < skillVO.SkillCount; i++)
        {
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
            foreach (GameObject mon in gmObjsMons)
            {
                float fDist = 0f;
                // For "M" the centre is the remembered target, or the hero if that target is gone;
                // this overwrites the v3 argument. For "P" the centre is always the hero. For any
                // other value fDist stays 0, which passes the range check for every monster.
                if (skillVO.skillDamageObject == "M")
                {
                    if (m_trgtSkMon2 == null)	// 타겟몬스터를 중간에 찾지 못했어요....
                        v3 = transform.position;
                    else
                        v3 = m_trgtSkMon2.transform.position;

                    fDist = Vector3.Distance(v3, mon.transform.position);
                }
                else if (skillVO.skillDamageObject == "P")
                {
                    fDist = Vector3.Distance(transform.position, mon.transform.position);
                }

                CFreeMonster monster = mon.GetComponent<CFreeMonster>();
                // A monster is hit within skillDamageRange plus its own ReviseRange plus 0.5. For
                // example, a range of 3 and a ReviseRange of 1 hit monsters up to 4.5 units away.
                if (fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f)	// 몹 범위 보정
                {
                    bool bTarget = false;
                    // bTarget marks the snapshotted target, so DamagedRange can tell the main
                    // target apart from monsters caught in the area.
                    if (m_trgtSkMon2 != null && m_trgtSkMon2 == mon)
                    {
                        bTarget = true;
                    }
                    mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                }
            }
            yield return new WaitForSeconds(skillVO.SkillDuration);
        }

        // This runs after the last wave, so the hero moves on only once the whole skill has
        // finished.
        if (AutoPlay)
        {
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }
    }

    /// <summary>
    /// Zeroes the buff field named by sDv after nTm whole seconds. An unknown code only logs.
    /// </summary>
    IEnumerator RemoveBuff(string sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);

        Debug.Log("RemoveBuff :: ");
        switch (sDv)
        {
            case "D":
                m_hero.BuffDefence = 0f;
                break;

            case "A":
                m_hero.BuffAttack = 0f;
                break;

            case "S":
                m_hero.BuffAttackSpeed = 0f;
                break;

            case "C":
                m_hero.BuffCritical = 0f;
                break;
        }
    }


    /// <summary>
    /// Plays a sound by code. Codes 0 to 4 use the current hero's own clips, as the comment inside
    /// lists. Codes 50 to 64 and 99 use shared clips. Attack and skill cues are set to 0.7 volume,
    /// and every call ends by setting the volume back to 1.
    /// </summary>
    public override void PlaySoundHandler(int nSnd)
    {

        switch (nSnd)
        {
            // 0 : 진행 1 : 공격 2:피격 3:스킬사용 4:죽음음성
            case 0:
                audio.PlayOneShot(m_hero.RunSoundEffect);
                break;

            case 1:
                audio.volume = 0.7f;
                // The attack sound plays only while the target still exists and is tagged Monster.
                if (m_trgtMon != null && m_trgtMon.tag == "Monster")
                {
                    audio.PlayOneShot(m_hero.AttackSoundEffect);
                }
                break;

            case 2:
                audio.PlayOneShot(m_hero.AttackedSoundEffect);
                break;

            case 3:
                audio.volume = 0.7f;
                if (m_hero.SelectedSkillIndex > -1)
                {
                    audio.PlayOneShot(m_hero.SkillSoundEffect);
                }
                break;

            case 4:
                audio.PlayOneShot(m_hero.DeathVoice);
                break;

            // The lose and win cues first stop the GameController's background music, then load
            // their clip by name from the m_bundleSnds bundle.
            case 50:
                GameObject.Find("GameController").audio.Stop();
                audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
                break;

            case 51:
                GameObject.Find("GameController").audio.Stop();
                // A missing audio source, bundle or clip is logged and the cue is skipped; nothing
                // is thrown.
                if (audio == null)
                {
                    Debug.Log("audioaudioaudio is null");
                }
                else if (m_bundleSnds == null)
                {
                    Debug.Log("m_bundleSndsm_bundleSnds is null");
                }
                else
                {
                    AudioClip ac1 = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
                    if (ac1 == null)
                    {
                        Debug.Log("auauauau is null");
                    }
                    else
                        audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
                }
                break;

            case 52:
                audio.PlayOneShot(m_auLvlUp);
                break;

            case 53:
                audio.PlayOneShot(m_auHrry);
                break;

            case 54:
                audio.PlayOneShot(m_auHpDn);
                break;

            case 55:
                audio.PlayOneShot(m_auGetGold);
                break;

            case 56:
                audio.PlayOneShot(m_auPrtOpen);
                break;

            case 57:
                audio.PlayOneShot(m_auWarn);
                break;

            case 58:
                audio.PlayOneShot(m_auActive);
                break;

            case 59:
                audio.PlayOneShot(m_auReviv);
                break;

            case 60:
                audio.PlayOneShot(m_auCrt);
                break;

            case 61:
                audio.PlayOneShot(m_auCharChg);
                break;

            case 62:
                audio.PlayOneShot(m_auSmmn);
                break;

            case 63:
                audio.PlayOneShot(m_auDrpJwl);
                break;

            case 64:
                audio.PlayOneShot(m_auDrpKey);
                break;

            case 99:
                audio.PlayOneShot(m_auMon);
                break;
        }

        audio.volume = 1f;
    }

    /// <summary>
    /// Resolves one melee hit. If the target is gone or no longer tagged Monster, the attack state
    /// is cleared. If the target is within AttackRange plus its ReviseRange plus 1, the hit lands.
    /// Otherwise the target is passed back to AttackMonster with the attack range.
    /// </summary>
    public override void AttackHandler()
    {
        // 객체가 제거될수도 있어서....
        if (m_trgtMon != null && m_trgtMon.tag == "Monster")
        {
            CFreeMonster trgtMon = m_trgtMon.GetComponent<CFreeMonster>();
            if (Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_hero.AttackRange + trgtMon.ReviseRange + 1f)
            {
                bool bCrt = false;
                // Random.Range on floats returns 1 to 100. A CriticalRatio of 0.25 gives a
                // threshold of 25, so a roll-based critical happens about 24 times in 99.
                if (Random.Range(1f, 100f) <= ((m_hero.CriticalRatio) * 100f))
                {
                    bCrt = true;
                }
                else
                {
                    bCrt = false;
                    // When the roll fails, a full critical gauge, with CriticalCountRatio exactly
                    // 1, still forces a critical. The counter is reset to 0, the gauge fill is
                    // updated, the ready glow is hidden and a burst effect is spawned. With a
                    // gauge that is not full, the ready glow is only hidden.
                    if (CGameProxy.Instance.CriticalCountRatio == 1f)
                    {
                        bCrt = true;
                        CGameProxy.Instance.CriticalCount = 0;
                        m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

                        m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);

                        Transform trnfCrt = Instantiate(m_trnfCrtPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
                        trnfCrt.parent = m_uiSprtCrt.transform.parent;
                        trnfCrt.localScale = new Vector3(620f, 620f, 1f);
                        Destroy(trnfCrt.gameObject, 2f);
                    }
                    else
                    {
                        m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
                    }
                }

                Transform trnfMatag;

                float fMat = 1f;
                // Gives a 10% bonus when the monster's attribute equals the hero's attribute plus
                // 2, modulo 5. For example, a hero of type 4 gets the bonus against type 1, and a
                // hero of type 0 against type 2.
                if (((m_hero.AttributeType + 2) % 5) == trgtMon.Monster.AttributeType)	//  수-상성-화-상성-목-상성-토-상성-금
                {
                    fMat = 1.10f;
                }

                Transform trnfHitPos = trgtMon.trnfChar.Find("pos_damage");

                // A critical doubles the damage before the attribute multiplier. For example,
                // AttackPoint 100 with the bonus sends 100 × 2 × 1.1 = 220.
                if (bCrt)
                {
                    m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * 2f * fMat, true));
                    trnfMatag = Instantiate(m_hero.CriticalEffect, trnfHitPos.position, trnfHitPos.rotation) as Transform;
                    Destroy(trnfMatag.gameObject, 1f);
                    PlaySoundHandler(60);

                    // The main camera is told to shake through SendMessage with "OnShakeCamera".
                    Camera.main.SendMessage("OnShakeCamera");

                    if (m_trgtMon != null)
                    {
                        // The critical text rises from 0.4 to 4 units above the monster's
                        // "pos_top" anchor and is removed after 1 second.
                        Transform trnfCrtTxt = Instantiate(m_trnfCrtTxtPrf, trgtMon.trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
                        trnfCrtTxt.localEulerAngles = new Vector3(49.96f, 0f, 0f);
                        TweenPosition tp = trnfCrtTxt.GetComponent<TweenPosition>();
                        tp.from = trgtMon.trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
                        tp.to = trgtMon.trnfChar.Find("pos_top").position + Vector3.up * 4f;
                        Destroy(trnfCrtTxt.gameObject, 1f);
                    }
                }
                else
                {
                    // A normal hit sends AttackPoint × fMat. The hit effect appears only if the
                    // hero has an AttackedEffect.
                    m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * fMat, true));

                    if (m_hero.AttackedEffect != null)
                    {
                        trnfMatag = Instantiate(m_hero.AttackedEffect, trnfHitPos.position, trnfHitPos.rotation) as Transform;
                        Destroy(trnfMatag.gameObject, 1f);
                    }
                }
            }
            else
            {
                AttackMonster("A", m_trgtMon, m_hero.AttackRange);
            }
        }
        else
        {
            // With no valid target, the attack flag and its animator parameter are cleared so the
            // attack animation stops.
            IsAttack = false;
            m_animator.SetBool("IsAttack", IsAttack);
        }
    }




    /// <summary>
    /// Handles the auto-play toggle and reads the new value from UIToggle.current. It is ignored
    /// while m_bStop is set, for example during a stun. Switching it on starts GoNext only when
    /// there is no normal or skill target, and disables the attack button if it is enabled.
    /// Switching it off only clears AutoPlay.
    /// </summary>
    public void SetAutoHandler()
    {
        Debug.Log("11111111111111111111111111111111 : " + m_bStop);
        if (m_bStop)
        {
            return;
        }

        if (AutoPlay == false && UIToggle.current.value == true)
        {
            if (m_trgtMon == null && m_trgtSkMon == null)
            {
                Debug.Log("SetAutoHandler :: GoNext");
                StartCoroutine("GoNext");
            }
            if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
            {
                SetAttackButton(false);
            }
            AutoPlay = true;

        }
        else if (UIToggle.current.value == false)
        {
            AutoPlay = false;
        }
    }

    public void ChangeCharacterHandler()
    {
        // The pressed button is taken from UIButton.current, so this works only as an NGUI click
        // callback.
        UIButton uiButton = UIButton.current.GetComponent<UIButton>();

        if (uiButton.isEnabled)
        {
            // The hero number follows the ':' in the button's name; for example, "x:12" selects
            // hero 12. A name without ':' or without a number after it throws. An unknown number
            // passes -1 on to ChangeCharacter.
            int nCurrIndex = GetCharacterIndexByHeroNo(int.Parse(uiButton.transform.name.Split(':')[1]));
            ChangeCharacter(nCurrIndex);
        }
    }

    /// <summary>
    /// Linear search that skips empty slots and returns the first index whose HeroNo matches, or -1
    /// if none does.
    /// </summary>
    public int GetCharacterIndexByHeroNo(int nHeroNo)
    {
        for (int i = 0; i < m_arrHero.Length; i++)
        {
            if (m_arrHero[i] != null && m_arrHero[i].HeroNo == nHeroNo)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Finds the party slot holding the current hero by reference equality, or returns -1.
    /// </summary>
    int GetCurrentCharacterIndex()
    {
        for (int i = 0; i < m_arrHero.Length; i++)
        {
            if (m_arrHero[i] != null && m_arrHero[i] == m_hero)
            {
                return i;
            }
        }
        return -1;
    }




    /// <summary>
    /// On touching a "Warp"-tagged collider, stores the current hero's slot and the slots of the
    /// portraits at list positions 1 and 2 in CGameProxy, then advances the stage index. A warp
    /// named NextWarpName goes forward with "N"; any other warp goes back with "P". The stage index
    /// is incremented in both directions.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.collider.tag == "Warp")
        {
            CGameProxy.Instance.CurrentHeroIndex = GetCurrentCharacterIndex();
            CGameProxy.Instance.SecondHeroIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[1].name.Split(':')[1]));
            CGameProxy.Instance.ThirdHeroIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[2].name.Split(':')[1]));

            CGameProxy.Instance.CurrentStageIndex++;

            if (CGameProxy.Instance.SceneVO.NextWarpName == other.collider.name)
            {
                Debug.Log("Go Next Next Next Next Next : " + CGameProxy.Instance.SceneVO.NextWarpName + ":" + other.collider.name);
                m_stgCtrl.GoNext("N");
            }
            else
            {
                Debug.Log("Go Prev Prev Prev Prev Prev : " + CGameProxy.Instance.SceneVO.NextWarpName + ":" + other.collider.name);
                m_stgCtrl.GoNext("P");
            }
        }
    }







    /// <summary>
    /// Shows the warning text, plays cue 57 after a 0.1 second delay through PlayAudioClip, and
    /// ends any running fever.
    /// </summary>
    public void DisplayWarning(string sNm)
    {
        m_trnfUIRoot.Find("GameTextPanel/Warning/Label").GetComponent<UILabel>().text = sNm;
        m_trnfUIRoot.Find("GameTextPanel/Warning").gameObject.SetActive(true);
        StartCoroutine(PlayAudioClip(57, 0.1f));

        RemoveFever();
    }

    /// <summary>
    /// Only the first call while the panel is hidden shows it and plays cue 53; later calls do
    /// nothing until the panel is hidden again.
    /// </summary>
    public void DisplayHurryup()
    {
        Transform trnfHurryup = m_trnfUIRoot.Find("GameTextPanel/Hurryup");
        if (trnfHurryup.gameObject.activeSelf == false)
        {
            trnfHurryup.gameObject.SetActive(true);
            trnfHurryup.Find("Sprite").gameObject.SetActive(true);
            trnfHurryup.Find("Label").gameObject.SetActive(false);
            PlaySoundHandler(53);
        }
    }

    public void DisplayHurryup2()
    {
    }

    public void SetDirection(bool bEx)
    {


        Debug.Log("================SetDirectionSetDirectionSetDirection : " + transform.childCount);
        // 이미 뭔가가 붙여있는 상태이멘...
        if (transform.childCount == 2)
            return;

        // The hero turns to face the nearest monster, if one exists. From the second stage on, a
        // mercenary is summoned when one is selected, mercenaries are enabled, and bEx is true.
        m_bSetDir = true;

        GameObject trgtMon = GetMinDistMonster();
        if (trgtMon != null)
        {
            this.transform.LookAt(trgtMon.transform.position);
        }

        if (CGameProxy.Instance.CurrentStageIndex > 0)
        {
            if (CGameProxy.Instance.SelectedMercenaryIndex > -1 && CGameProxy.Instance.IsUseMercenary == true && bEx)
            {
                Summon();
            }
        }
    }

    /// <summary>
    /// Moves the game on when no monsters remain or the current target is gone, but only while the
    /// hero is alive. With auto-play it goes to GoNext; otherwise it stops attacking and goes to
    /// IsFinish.
    /// </summary>
    public void NotifyDead()
    {
        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        if (gmObjsMons.Length == 0 || m_trgtMon == null)
        {
            if (m_bDead == false)
            {
                if (AutoPlay)
                {
                    StartCoroutine("GoNext");
                }
                else
                {
                    IsAttack = false;
                    m_animator.SetBool("IsAttack", IsAttack);

                    StartCoroutine("IsFinish");
                }
            }
        }
    }

    /// <summary>
    /// Brings the hero back after death. It clears the movement and combat flags, resets the camera
    /// zoom, resumes play and zeroes both live and temporary gold and jewels. It then grants 3
    /// seconds of invulnerability, tells every monster RevivePlayer, clears the targets, resets the
    /// hero and the HP bar, unlocks all skill and character buttons, restarts the flow and, if BGM
    /// is "Y", restarts the music.
    /// </summary>
    public void Revive()
    {
        m_bDead = false;
        m_bMove = false;
        IsAttack = false;
        m_bDamage = false;

        m_animator.SetBool("IsDead", m_bDead);
        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDamage", m_bDamage);


        m_fMinFOV = 40f;
        m_fInRatio = 0.1f;
        m_bZoomIn = false;
        m_bZoomOut = false;
        Camera.main.fieldOfView = m_fMaxFOV;
        Camera.main.GetComponent<CameraSmooth>().Org = false;


        CGameProxy.Instance.ContinuePlay();

        CGameProxy.Instance.Gold = CGameProxy.Instance.TempGold = 0;
        CGameProxy.Instance.Jewel = CGameProxy.Instance.TempJewel = 0;
        m_uiLblDropGold.text = "0";
        m_uiLblDropJewel.text = "0";
        m_lblTimer.text = CGameProxy.Instance.PlayRemainTime;


        m_trnfDanger.gameObject.SetActive(false);

        m_trnfChg.gameObject.SetActive(false);
        DisplayChangeOneButton(false);

        m_bNoDmg = true;
        StartCoroutine(StopNoDamage());

        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        foreach (GameObject mon in gmObjsMons)
        {
            mon.SendMessage("RevivePlayer");
        }

        m_trgtMon = null;
        m_trgtSkMon = null;

        Transform trnfReviv = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), this.transform.position, this.transform.rotation) as Transform;
        Destroy(trnfReviv.gameObject, 1f);

        m_hero.Reset();
        UISlider uiHpBar = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uiHpBar.value = m_hero.CurrentHealthRatio;
        uiHpBar.alpha = 1f;

        // A very large value is added to the skill cool time. Any skill button still disabled is
        // then re-enabled, its label is cleared and its fill is set to 0.
        m_hero.AddSkillCoolTime(1000000f);
        for (int i = 0; i < m_charSkillList.Count; i++)
        {
            UIButton uiButton = m_charSkillList[i].gameObject.GetComponent<UIButton>();
            if (uiButton.isEnabled == false)
            {
                UISprite uiSpriteDisabled = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
                UILabel uiLabel = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

                uiButton.isEnabled = true;
                uiLabel.text = string.Empty;
                uiSpriteDisabled.fillAmount = 0f;
            }
        }


        // The loop starts at index 1, so slot 0 is skipped. Each other character slot gets 30
        // added to its cool time entry and its portrait button re-enabled. It reads m_charImgList
        // at the same indexes, so that list must be at least as long as coolTimes.
        for (int i = 1; i < CGameProxy.coolTimes.Length; i++)
        {
            CGameProxy.coolTimes[i] += 30f;
            UIButton uiButton = m_charImgList[i].GetComponent<UIButton>();
            UILabel uiLabel = m_charImgList[i].Find("Label").GetComponent<UILabel>();
            UISprite uiSpriteCover = m_charImgList[i].Find("Cover").GetComponent<UISprite>();

            if (uiButton.isEnabled == false)
            {
                uiButton.isEnabled = true;
                uiLabel.text = string.Empty;
                uiSpriteCover.fillAmount = 0f;
            }
        }


        Transform trnfCircleObj = Instantiate(m_bundleEffs.Load("rpmfx_bringup_cilinder", typeof(Transform)), this.transform.position, this.transform.rotation) as Transform;
        trnfCircleObj.parent = this.m_trnfChar;
        Destroy(trnfCircleObj.gameObject, 3f);


        m_hero.ResetSkillSeqence();

        DisplayOneButton();

        PlaySoundHandler(59);

        if (AutoPlay)
        {
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }

        if (CGameProxy.Instance.BGM == "Y")
        {
            GameObject.Find("GameController").audio.Play();
        }
    }

    /// <summary>
    /// Ends the post-revive invulnerability that m_bNoDmg grants, 3 seconds after it starts.
    /// </summary>
    IEnumerator StopNoDamage()
    {
        yield return new WaitForSeconds(3f);
        m_bNoDmg = false;
    }

    /// <summary>
    /// Stuns the hero. m_bStop blocks the auto-play toggle, and the stun marker is created only
    /// once, 0.5 units above "pos_top", then reused. Navigation stops, both targets and the
    /// selection marker are cleared, the animations reset, and ProcessStun is started by name with
    /// 5.
    /// </summary>
    public void AttackStun()
    {
        m_bStop = true;
        Transform trnfHit = m_trnfChar.Find("pos_top");

        if (m_trnfStun == null)
        {
            m_trnfStun = Instantiate(m_trnfDebffEff, new Vector3(trnfHit.position.x, trnfHit.position.y + 0.5f, trnfHit.position.z), this.transform.rotation) as Transform;
            m_trnfStun.parent = m_trnfChar;
        }

        m_navMeshAgent.Stop(true);
        m_trgtMon = null;
        m_trgtSkMon = null;

        if (m_trnfMonSel != null)
            Destroy(m_trnfMonSel.gameObject);

        m_bMove = false;
        IsAttack = false;
        m_bDamage = false;

        m_animator.SetBool("IsMove", IsMove);
        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDamage", m_bDamage);

        StartCoroutine("ProcessStun", 5);
        TextEffect("[FF3C00]Stunned![-]");
    }

    /// <summary>
    /// Starts fever mode: attaches a flattened effect at "pos_middle", stops attack and damage
    /// animations, shows the fever UI, and schedules FinishFever by name so RemoveFever can cancel
    /// it.
    /// </summary>
    public void Fever()
    {
        m_bFever = true;
        Transform trnfHit = m_trnfChar.Find("pos_middle");
        m_trnfFvrEff = Instantiate(m_trnfFvrEffPrf, new Vector3(trnfHit.position.x, trnfHit.position.y, trnfHit.position.z), this.transform.rotation) as Transform;
        m_trnfFvrEff.parent = trnfHit;
        m_trnfFvrEff.localScale = new Vector3(7f, 1f, 7f);

        IsAttack = false;
        m_bDamage = false;

        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDamage", m_bDamage);

        m_trnfFever.gameObject.SetActive(true);
        StartCoroutine("FinishFever");
        TextEffect("[FFA200]Fever![-]");
    }

    IEnumerator FinishFever()
    {
        // Fever lasts a fixed 5 seconds before its flag, UI and effect are cleared.
        yield return new WaitForSeconds(5f);
        m_bFever = false;
        m_trnfFever.gameObject.SetActive(false);
        Destroy(m_trnfFvrEff.gameObject);
    }

    /// <summary>
    /// Ends fever early. The pending FinishFever is stopped first so it cannot run later on an
    /// effect that is already gone, and the effect is destroyed only if it exists.
    /// </summary>
    public void RemoveFever()
    {
        StopCoroutine("FinishFever");
        m_bFever = false;
        if (m_trnfFvrEff != null)
        {
            Destroy(m_trnfFvrEff.gameObject);
        }
        m_trnfFever.gameObject.SetActive(false);
    }
}
