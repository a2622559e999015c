/*
 * Runs the player's combat and game-flow reactions: casting the selected skill, landing basic hits
 * with critical rolls, playing sounds by numeric id, toggling auto-play, switching heroes, warping
 * stages, reviving, stunning and fever. Damaging skills snapshot the skill target into
 * m_trgtSkMon2 and hand off to the StartSkillAttack coroutine, which waits, applies damage in
 * waves and then resumes play through GoNext or IsFinish. Buffs write IncRatio into one of
 * m_hero's buff fields and RemoveBuff zeroes it after EffectTime seconds. Shared state includes
 * m_hero, the targets m_trgtMon and m_trgtSkMon, AutoPlay and m_bStop, which AttackStun sets and
 * SetAutoHandler obeys. Fever is started and cancelled by coroutine name so RemoveFever can stop
 * FinishFever early.
 */
using System.Collections;
using UnityEngine;

public partial class CPlayer : CCharacter
{
    /// <summary>
    /// Casts m_hero's selected skill. It resets the cooldown, uses the skill, greys out that skill
    /// button and then branches on SkillType: A, T, S and D damage through StartSkillAttack, B
    /// applies a timed buff, and H heals. Any other type gets only the cooldown and button updates.
    /// </summary>
    public override void SkillAttackHandler()
    {
        Debug.Log("SkillAttackHandler :: Start : " + Time.time);

        // Only -1 is logged as "no skill". An index below -1 passes neither test and does nothing
        // but log.
        if (m_hero.SelectedSkillIndex == -1)
        {
            Debug.Log("SkillAttackHandler :: no skill Selected");
            return;
        }

        if (m_hero.SelectedSkillIndex > -1)
        {
            m_hero.ResetSkillCoolTime(m_hero.SelectedSkillIndex);
            m_hero.UseSkill(m_hero.SelectedSkillIndex);

            // The one-shot effect is parented to the button so its scale and position below are
            // local to that button, and it is destroyed after 2 seconds.
            DisplayOneButton();

            // 스킬 발동시 원킬 이펙트를 뿌려 준다.
            Transform trnfOneClone = Instantiate(m_trnfOnePrf, new Vector3(0, 0, 0),
                Quaternion.identity) as Transform;

            trnfOneClone.parent = m_uiOnButton.transform;
            trnfOneClone.localScale = new Vector3(620, 620, 1);
            trnfOneClone.localPosition = new Vector3(-1.771f, 20.3f, 0);
            Destroy(trnfOneClone.gameObject, 2);

            Debug.Log(m_hero.SelectedSkillIndex);

            // m_charSkillList is indexed with the hero's skill index, so the button list must
            // follow the same order as the hero's skills.
            UIButton uiBtn = m_charSkillList[m_hero.SelectedSkillIndex].gameObject.GetComponent<UIButton>();
            uiBtn.isEnabled = false;

            UISprite uiSkillCover = m_charSkillList[m_hero.SelectedSkillIndex].Find("BackgroundOff").GetComponent<UISprite>();

            // A fill of 1 fully covers the button. Revive sets it back to 0 and re-enables the
            // button.
            uiSkillCover.fillAmount = 1;

            if (m_hero.SkillType == "A" || m_hero.SkillType == "T" || m_hero.SkillType == "S" || m_hero.SkillType == "D")
            {
                // v3Dm is the monster-side point used for "M" effects and passed to
                // StartSkillAttack. v3 is the player-side point used for "P" effects. Both start
                // at the player's root position, which is kept when SkillEffect2Position is
                // neither 0 nor 1.
                Vector3 v3Dm = transform.position;
                Vector3 v3 = transform.position;

                // Position 0 uses root transforms and position 1 uses the "pos_middle" anchor of
                // the player or of the target monster.
                switch (m_hero.SkillEffect2Position)
                {
                    case 0:
                        if (m_hero.SkillEffect2Object == "P")
                        {
                            v3 = transform.position;

                            Debug.Log("111111111111111111111111111111");

                        }
                        else
                        {
                            // With no skill target selected, the monster-side point falls back to
                            // the player's own position.
                            if (m_trgtSkMon == null)
                            {
                                v3Dm = transform.position;
                            }
                            else
                            {
                                v3Dm = m_trgtSkMon.transform.position;
                            }
                            Debug.Log("3333333333333333333333333 : " + Time.time);
                        }
                        break;

                    case 1:
                        if (m_hero.SkillEffect2Object == "P")
                        {
                            v3 = m_trnfChar.transform.Find("pos_middle").position;

                            Debug.Log("2222222222222222222222222222222");
                        }
                        else if (m_trgtSkMon == null)
                        {
                            v3Dm = m_trnfChar.transform.Find("pos_middle").position;
                        }
                        else
                        {
                            // The target must carry a CMonster component because its trnfChar
                            // supplies the "pos_middle" anchor.
                            CMonster monTemp = m_trgtSkMon.GetComponent<CMonster>();

                            v3Dm = monTemp.trnfChar.Find("pos_middle").position;
                        }

                        break;
                }
                // The effect spawns at v3 or v3Dm according to SkillEffect2Object and is removed
                // after 3 seconds.
                if (m_hero.SkillEffect2 != null)
                {
                    Transform trnfEffect = null;
                    if (m_hero.SkillEffect2Object == "P")
                    {
                        trnfEffect = Instantiate(m_hero.SkillEffect2, v3,
                                                                       transform.rotation) as Transform;
                    }
                    else if (m_hero.SkillEffect2Object == "M")
                    {
                        trnfEffect = Instantiate(m_hero.SkillEffect2, v3Dm,
                                                                                          transform.rotation) as Transform;
                    }
                    Destroy(trnfEffect.gameObject, 3.0f);
                }

                // The projectile leaves from the "pos_bullet" anchor and is pushed along the
                // player's facing with a force of 50. Its prefab needs a rigidbody. It lives for 1
                // second.
                if (m_hero.SkillProjectileEffect != null)
                {
                    Transform trnfEffect1 = Instantiate(m_hero.SkillProjectileEffect,
                                                        m_trnfChar.Find("pos_bullet").position,
                                                        transform.rotation) as Transform;

                    trnfEffect1.rigidbody.AddForce(transform.forward * 50f);
                    Destroy(trnfEffect1.gameObject, 1.0f);

                }

                // The coroutine reads this copy rather than m_trgtSkMon, which AttackStun and
                // Revive clear while the skill may still be running.
                m_trgtSkMon2 = m_trgtSkMon;
                // The string form of StartCoroutine passes v3Dm as the single argument.
                StartCoroutine("StartSkillAttack", v3Dm);

            }
            else if (m_hero.SkillType == "B") // 버프
            {
                Transform trnfEffect = null;
                Debug.Log("SkillAttackHandler :: Buff Start");

                // Stat picks which buff field receives IncRatio. For example, with Stat "A" and
                // IncRatio 0.2, BuffAttack holds 0.2 until RemoveBuff resets it. Only the defence
                // effect is attached to "pos_middle". The others attach to m_trnfChar at the root
                // position.
                switch (m_hero.Stat)
                {
                    case "D":		//	방어력 상승
                        m_hero.BuffDefence = m_hero.IncRatio;

                        trnfEffect = Instantiate(m_hero.SkillEffect2, m_trnfChar.Find("pos_middle").position,
                                                                    transform.rotation) as Transform;
                        trnfEffect.parent = m_trnfChar.Find("pos_middle");

                        Destroy(trnfEffect.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Def Up![-]");
                        break;

                    case "A":		//	공격력 상승
                        m_hero.BuffAttack = m_hero.IncRatio;

                        trnfEffect = Instantiate(m_hero.SkillEffect2, transform.position,
                                                                    transform.rotation) as Transform;
                        trnfEffect.parent = m_trnfChar;

                        Destroy(trnfEffect.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Pow Up![-]");
                        break;

                    case "S":		//	공격속도 상승
                        m_hero.BuffAttackSpeed = m_hero.IncRatio;

                        trnfEffect = Instantiate(m_hero.SkillEffect2, transform.position,
                                                                    transform.rotation) as Transform;
                        trnfEffect.parent = m_trnfChar;

                        Destroy(trnfEffect.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Atk Spd Up![-]");
                        break;

                    case "C":		//	치명타 상승
                        m_hero.BuffCritical = m_hero.IncRatio;

                        trnfEffect = Instantiate(m_hero.SkillEffect2, transform.position,
                                                                    transform.rotation) as Transform;

                        trnfEffect.parent = m_trnfChar;

                        Destroy(trnfEffect.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Crit Up![-]");
                        break;
                }
                // trnfEffect stays null when Stat matches none of the four cases, so no removal is
                // scheduled for an unknown stat.
                if (trnfEffect != null)
                {
                    // Each cast schedules its own removal, and the buff value is replaced rather
                    // than added. If the same buff is cast twice, whichever removal fires first
                    // zeroes the field.
                    StartCoroutine(RemoveBuff(m_hero.Stat, m_hero.EffectTime));
                }
            }
            else if (m_hero.SkillType == "H")
            {
                // Healing is skipped when the hero has no health left.
                if (m_hero.CurrentHealthPoint > 0)
                {
                    Transform trnfEffect = Instantiate(m_hero.SkillEffect, transform.position,
                                                                   transform.rotation) as Transform;
                    trnfEffect.parent = m_trnfChar;

                    // The heal is HealthPoint (the maximum) times skillAttack. For example, 1000 ×
                    // 0.25 adds 250. The number shown is cast to int, so 250.9 displays as 250.
                    float fPoint = m_hero.HealthPoint * m_hero.Character.skillAttack;

                    m_hero.AddHealthPoint(m_hero.HealthPoint * m_hero.Character.skillAttack);
                    HealEffect((int) fPoint);
                    Destroy(trnfEffect.gameObject, m_hero.EffectTime);

                    UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    uiSldHp.value = m_hero.CurrentHealthRatio;

                    // At 30% health or more, the danger overlay and the change button are hidden.
                    // Below that, they are left as they are.
                    if (m_hero.CurrentHealthRatio >= 0.3f)
                    {
                        m_trnfDanger.gameObject.SetActive(false);
                        m_bDanger = false;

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
    /// Waits SkillDelay seconds, then runs SkillCount damage waves SkillDuration seconds apart.
    /// Each wave hits every "Monster"-tagged object within range, and afterwards play continues
    /// through GoNext under auto-play or IsFinish otherwise.
    /// </summary>
    private IEnumerator StartSkillAttack(Vector3 v3)
    {
        // The skill is looked up again from SelectedSkillIndex when the coroutine starts, not
        // taken from the caller.
        CSkillVO skillVO = m_hero.SkillList[m_hero.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);

        for (int i = 0; i < skillVO.SkillCount; i++)
        {
            // Monsters are re-queried every wave, so ones destroyed by an earlier wave drop out
            // and newly spawned ones are included.
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");

            foreach (GameObject mon in gmObjsMons)
            {
                float fDist = 0;

                // For "M" skills the centre is recomputed for each monster from m_trgtSkMon2, so
                // it follows a moving target. It falls back to the player when the target is null
                // or has been destroyed, because Unity's == treats destroyed objects as null.
                if (skillVO.skillDamageObject == "M")
                {
                    if (m_trgtSkMon2 == null)
                    {
                        v3 = transform.position;

                        Debug.Log("transform.positiontransform.positiontransform.position");
                    }
                    else
                    {
                        v3 = m_trgtSkMon2.transform.position;

                        Debug.Log("m_trgtSkMon.transform.positionm_trgtSkMon.transform.position");
                    }

                    // For a damage object other than "M" or "P", fDist stays 0 and so passes the
                    // range test whenever the threshold is not negative.
                    fDist = Vector3.Distance(v3, mon.transform.position);
                }
                else if (skillVO.skillDamageObject == "P")
                {
                    fDist = Vector3.Distance(transform.position, mon.transform.position);
                }

                CMonster monster = mon.GetComponent<CMonster>();

                // A hit lands within skillDamageRange plus the monster's ReviseRange plus 0.5. For
                // example, a range of 3 and ReviseRange of 1 hit monsters within 4.5 units.
                if (fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f)
                {
                    bool bTarget = false;

                    // bTarget tells the receiving monster whether it is the target that was picked
                    // at cast time.
                    if (m_trgtSkMon2 != null && m_trgtSkMon2 == mon)
                    {
                        bTarget = true;
                    }

                    // SendMessage calls DamagedRange on the monster's components with a
                    // SkillDamage built from 0, the skill, the target flag and true.
                    mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                }
            }
            yield return new WaitForSeconds(skillVO.SkillDuration);
        }

        // Only after every wave has finished does play resume.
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
    /// Waits nTm seconds, then zeroes the buff field named by the same single-letter code that
    /// SkillAttackHandler switched on. An unknown code changes nothing.
    /// </summary>
    private IEnumerator RemoveBuff(string sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);

        Debug.Log("RemoveBuff :: ");

        switch (sDv)
        {
            case "D": m_hero.BuffDefence = 0; break;
            case "A": m_hero.BuffAttack = 0; break;
            case "S": m_hero.BuffAttackSpeed = 0; break;
            case "C": m_hero.BuffCritical = 0; break;
        }
    }

    /// <summary>
    /// Plays a clip by id. Ids 0 to 4 use m_hero's clips, while 50 to 62 and 99 are game events
    /// using preloaded or bundle clips. Any other id plays nothing. Volume is set back to 1 at the
    /// end of every call.
    /// </summary>
    public override void PlaySoundHandler(int nSnd)
    {
        switch (nSnd)
        {
            case 0: // 이동 효과음
                audio.PlayOneShot(m_hero.RunSoundEffect);
                break;
            case 1: // 평타 효과음
                audio.volume = 0.7f;
                // The basic-attack sound plays only while the current target is a "Monster".
                if (m_trgtMon != null)
                {
                    if (m_trgtMon.tag == "Monster")
                        audio.PlayOneShot(m_hero.AttackSoundEffect);
                }
                break;
            case 2: // 타격 효과음
                audio.PlayOneShot(m_hero.AttackedSoundEffect);
                break;
            case 3: // 스킬 효과음
                audio.volume = 0.7f;
                if (m_hero.SelectedSkillIndex > -1)
                {
                    audio.PlayOneShot(m_hero.SkillSoundEffect);
                }
                break;
            case 4: // 사망 음성
                audio.PlayOneShot(m_hero.DeathVoice);
                break;
            case 50: // 패배 효과음
                // The GameController music stops before the defeat clip, which is loaded by name
                // from the m_bundleSnds asset bundle. Revive restarts it when BGM is "Y".
                GameObject.Find("GameController").audio.Stop();

                audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
                break;
            case 51: // 승리 효과음
                GameObject.Find("GameController").audio.Stop();

                if (audio == null)
                {
                    Debug.Log("audioaudioaudio is null");
                }
                else
                {
                    if (m_bundleSnds == null)
                    {
                        Debug.Log("m_bundleSndsm_bundleSnds is null");
                    }
                    else
                    {
                        // The win clip is loaded and null-checked, and the play call loads it from
                        // the bundle again by the same name.
                        AudioClip aac = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;

                        if (aac == null)
                        {
                            Debug.Log("auauauau is null");
                        }
                        else
                        {
                            audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
                        }
                    }
                }
                break;
            case 52: // 레벨 업 완료 효과음
                audio.PlayOneShot(m_auLvlUp);
                break;
            case 53: // 던전 Hurryup 효과음
                audio.PlayOneShot(m_auHrry);
                break;
            case 54: // 생명력 감소 경고 효과음
                audio.PlayOneShot(m_auHpDn);
                break;
            case 55: // 골드, 보석 획득 효과음
                audio.PlayOneShot(m_auGetGold);
                break;
            case 56: // 상자 열림 효과음
                audio.PlayOneShot(m_auPrtOpen);
                break;
            case 57: // Warning 효과음
                audio.PlayOneShot(m_auWarn);
                break;
            case 58: // Active 효과음
                audio.PlayOneShot(m_auActive);
                break;
            case 59: // Revive 효과음
                audio.PlayOneShot(m_auReviv);
                break;
            case 60: // 크리티컬 효과음
                audio.PlayOneShot(m_auCrt);
                break;
            case 61: // 캐릭터 변경 효과음
                audio.PlayOneShot(m_auCharChg);
                break;
            case 62: // 용병 인원 증가 효과음
                audio.PlayOneShot(m_auSmmn);
                break;
            case 99: // 몬스터 공격 효과음
                audio.PlayOneShot(m_auMon);
                break;
        }
        audio.volume = 1;
    }

    /// <summary>
    /// Resolves one basic hit on m_trgtMon. Inside AttackRange plus the monster's ReviseRange plus
    /// 1.0, it rolls a critical and applies damage. Outside that distance, it hands the target to
    /// AttackMonster to approach. With no monster target, it ends the attack animation.
    /// </summary>
    public override void AttackHandler()
    {
        if (m_trgtMon != null && m_trgtMon.tag == "Monster")
        {
            CMonster monCmp = m_trgtMon.GetComponent<CMonster>();

            if (Vector3.Distance(transform.position, m_trgtMon.transform.position)
                <= m_hero.AttackRange + monCmp.ReviseRange + 1.0f)
            {
                bool bPcCrt = false;

                // Random.Range on floats returns a value from 1 to 100. With CriticalRatio 0.25,
                // rolls up to 25 are critical, which is about 24 of the 99-wide range.
                if (Random.Range(1.0f, 100) <= m_hero.CriticalRatio * 100)
                {
                    bPcCrt = true;
                }
                else
                {
                    bPcCrt = false;

                    // A failed roll still becomes a critical when the critical gauge ratio is
                    // exactly 1. The count is then reset to 0, the gauge refreshed, its ready
                    // effect hidden and a burst effect shown.
                    if (CGameProxy.Instance.CriticalCountRatio == 1)
                    {
                        bPcCrt = true;

                        CGameProxy.Instance.CriticalCount = 0;

                        m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

                        m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);

                        Transform trnfCrtClone = Instantiate(m_trnfCrtPrf, new Vector3(0, 0, 0),
                                                Quaternion.identity) as Transform;

                        trnfCrtClone.parent = m_uiSprtCrt.transform.parent;
                        trnfCrtClone.localScale = new Vector3(620, 620, 1);
                        Destroy(trnfCrtClone.gameObject, 2);
                    }
                    else
                    {
                        m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
                    }
                }

                float fRate = 1.0f;
                // Attribute advantage gives 10% extra damage when the monster's attribute equals
                // the hero's plus 2 modulo 5. For example, a hero with attribute 4 gets 1.1
                // against attribute 1.
                if ((m_hero.AttributeType + 2) % 5 == monCmp.Monster.AttributeType)
                {
                    fRate = 1.1f;
                }

                Transform trnfMonPos = monCmp.trnfChar.Find("pos_damage");

                if (bPcCrt)
                {
                    // Critical damage is doubled before the attribute rate. For example,
                    // AttackPoint 100 with advantage sends 100 × 2 × 1.1 = 220.
                    m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * 2 * fRate, true));

                    Transform trnfEffect1 = Instantiate(m_hero.CriticalEffect, trnfMonPos.position,
                                                               trnfMonPos.rotation) as Transform;
                    Destroy(trnfEffect1.gameObject, 1);

                    PlaySoundHandler(60);

                    Camera.main.SendMessage("OnShakeCamera");

                    if (m_trgtMon != null)
                    {
                        // The floating critical text tweens from 0.4 to 4 units above the
                        // monster's "pos_top" anchor and is destroyed after 1 second.
                        Transform trnfCrt1 = Instantiate(m_trnfCrtTxtPrf, monCmp.trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;

                        TweenPosition tpPos = trnfCrt1.GetComponent<TweenPosition>();
                        tpPos.from = monCmp.trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
                        tpPos.to = monCmp.trnfChar.Find("pos_top").position + Vector3.up * 4;

                        Destroy(trnfCrt1.gameObject, 1);
                    }
                }
                else
                {
                    m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * fRate, true));

                    if (m_hero.AttackedEffect != null)
                    {
                        Transform trnfEffect = Instantiate(m_hero.AttackedEffect, trnfMonPos.position,
                                                               trnfMonPos.rotation) as Transform;
                        Destroy(trnfEffect.gameObject, 1);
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
            IsAttack = false;
            m_animator.SetBool("IsAttack", IsAttack);
        }
    }

    /// <summary>
    /// Callback for the auto-play toggle. It reads UIToggle.current, so it must run from that
    /// toggle's event. It is ignored while m_bStop is set by a stun.
    /// </summary>
    public void SetAutoHandler()
    {
        if (m_bStop)
        {
            Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAA2222222222222222222222");
            return;
        }

        // Switching on starts GoNext only when there is neither a basic target nor a skill target,
        // and it disables the manual attack button. Switching on when auto-play is already active
        // changes only the minimap.
        if (!AutoPlay && UIToggle.current.value)
        {
            if (m_trgtMon == null && m_trgtSkMon == null)
            {
                Debug.Log("SetAutoHandler :: GoNext");
                StartCoroutine("GoNext");
            }

            if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
                SetAttackButton(false);

            AutoPlay = true;
        }
        else if (!UIToggle.current.value)
        {
            AutoPlay = false;
        }

        // The minimap camera is enabled only while auto-play is off.
        GameObject.FindWithTag("Minimap").camera.enabled = !AutoPlay;
    }

    public void ChangeCharacterHandler()
    {
        // Button names carry the hero number after a colon. For example, "Char:12" is parsed to
        // 12, and int.Parse throws on a name without an integer there.
        UIButton uiBtn = UIButton.current.GetComponent<UIButton>();

        if (uiBtn.isEnabled)
        {
            int nIndex = GetCharacterIndexByHeroNo(int.Parse(uiBtn.transform.name.Split(':')[1]));

            ChangeCharacter(nIndex);
        }
    }

    /// <summary>
    /// Linear search that skips empty slots, returns the first slot holding the hero number, and
    /// returns -1 when none matches.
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
    /// Finds m_hero by reference among the slots and returns -1 when it is not there.
    /// </summary>
    private int GetCurrentCharacterIndex()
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
    /// Touching a "Warp" collider records the current, second and third hero slots, advances the
    /// stage index and loads the next stage. The indices are stored on the CGameProxy singleton
    /// before LoadLevel replaces the scene.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.collider.tag == "Warp")
        {
            CGameProxy.Instance.CurrentHeroIndex = GetCurrentCharacterIndex();
            // The second and third portraits in m_charImgList use the same "name:heroNo" naming as
            // the change buttons.
            CGameProxy.Instance.SecondHeroIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[1].name.Split(':')[1]));
            CGameProxy.Instance.ThirdHeroIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[2].name.Split(':')[1]));

            CGameProxy.Instance.CurrentStageIndex++;

            Application.LoadLevel(CGameProxy.Instance.NextStage);
        }
    }

    /// <summary>
    /// Shows the warning text, plays sound 57 after a 0.1 second delay through PlayAudioClip and
    /// cancels any running fever.
    /// </summary>
    public void DisplayWarning(string sNm)
    {
        UILabel uiLblWarn = (UILabel)m_trnfUIRoot.Find("GameTextPanel/Warning/Label").GetComponent<UILabel>();

        uiLblWarn.text = sNm;
        m_trnfUIRoot.Find("GameTextPanel/Warning").gameObject.SetActive(true);

        StartCoroutine(PlayAudioClip(57, 0.1f));
        RemoveFever();
    }

    public void DisplayHurryup()
    {
        Transform trnfHurryup = m_trnfUIRoot.Find("GameTextPanel/Hurryup");

        // The hurry-up banner and its sound are shown only when the banner is not already active,
        // so repeated calls do not replay the sound.
        if (!trnfHurryup.gameObject.activeSelf)
        {
            trnfHurryup.gameObject.SetActive(true);
            trnfHurryup.Find("Sprite").gameObject.SetActive(true);
            trnfHurryup.Find("Label").gameObject.SetActive(false);

            PlaySoundHandler(53);
        }
    }

    public void SetDirection(bool bEx)
    {
        Debug.Log("================SetDirectionSetDirectionSetDirection : " + transform.childCount);
        // Nothing happens when the player has exactly two children.
        if (transform.childCount == 2) return;

        m_bSetDir = true;

        // The player turns to face the nearest monster when one exists.
        GameObject gmTarget = GetMinDistMonster();

        if (gmTarget != null)
        {
            transform.LookAt(gmTarget.transform.position);
        }

        if (CGameProxy.Instance.CurrentStageIndex > 0)
        {
            Debug.Log("<<<<<<<<<<<<<<<1111111111>>>>>>>>>>>>>>>>>>"
                + CGameProxy.Instance.CurrentStageIndex + ":"
                + CGameProxy.Instance.SelectedMercenaryIndex + ":"
                + CGameProxy.Instance.IsUseMercenary + ":" + bEx);

            // From the second stage onward, a mercenary is summoned only when one is selected,
            // mercenary use is on, and the caller passes true.
            if (CGameProxy.Instance.SelectedMercenaryIndex > -1 && CGameProxy.Instance.IsUseMercenary && bEx)
            {
                Summon();
            }
        }
    }

    /// <summary>
    /// Called when a monster dies. When no monsters remain, or the current target is gone, a living
    /// player moves on through GoNext under auto-play, or else stops attacking and runs IsFinish.
    /// </summary>
    public void NotifyDead()
    {
        GameObject[] gmObjs = GameObject.FindGameObjectsWithTag("Monster");

        if (gmObjs.Length == 0 || m_trgtMon == null)
        {
            if (!m_bDead)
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
    /// Restores the player after death. It clears movement and combat flags and camera zoom, zeroes
    /// the gold and jewel counters, grants 3 seconds of m_bNoDmg, tells every monster through
    /// RevivePlayer, clears both targets, refills health, re-enables skill and change buttons, and
    /// then resumes play.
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

        m_fMinFOV = 40;
        m_fInRatio = 0.1f;

        m_bZoomIn = false;
        m_bZoomOut = false;
        Camera.main.fieldOfView = m_fMaxFOV;
        Camera.main.GetComponent<CameraSmooth>().Org = false;

        CGameProxy.Instance.ContinuePlay();

        CGameProxy.Instance.Gold = CGameProxy.Instance.TempGold = 0;
        CGameProxy.Instance.Jewel = CGameProxy.Instance.TempJewel = 0;
        // Gold Display
        m_uiLblDropGold.text = "0";
        m_uiLblDropJewel.text = "0";
        // Time Display
        m_lblTimer.text = CGameProxy.Instance.PlayTimeString;

        m_trnfDanger.gameObject.SetActive(false);
        m_bDanger = false;

        m_trnfChg.gameObject.SetActive(false);
        DisplayChangeOneButton(false);
        m_bNoDmg = true;

        StartCoroutine(StopNoDamage());

        GameObject[] gmObjs = GameObject.FindGameObjectsWithTag("Monster");
        foreach (GameObject obj in gmObjs)
        {
            // SendMessage calls RevivePlayer on each monster's components.
            obj.SendMessage("RevivePlayer");
        }

        m_trgtMon = null;
        m_trgtSkMon = null;

        Transform trnfSmoke = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), transform.position, transform.rotation) as Transform;
        Destroy(trnfSmoke.gameObject, 1.0f);

        m_hero.Reset();
        UISlider uiSldHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uiSldHp.value = m_hero.CurrentHealthRatio;
        uiSldHp.alpha = 1;

        m_hero.AddSkillCoolTime(1000000);

        // Every skill button left disabled by a cast is re-enabled, with its countdown label and
        // cover cleared.
        for (int i = 0; i < m_charSkillList.Count; i++)
        {
            UIButton unitBtn = m_charSkillList[i].gameObject.GetComponent<UIButton>();

            if (!unitBtn.isEnabled)
            {
                UISprite uiUnitSkillCover = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
                UILabel uiLblUnitSkillTime = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

                unitBtn.isEnabled = true;
                uiLblUnitSkillTime.text = string.Empty;
                uiUnitSkillCover.fillAmount = 0;
            }
        }

        // The loop starts at 1, so coolTimes slot 0 is left alone. Each other slot gets 30 added,
        // and m_charImgList needs at least as many entries as coolTimes.
        for (int i = 1; i < CGameProxy.coolTimes.Length; i++)
        {
            CGameProxy.coolTimes[i] += 30;
            UIButton unitBtn = m_charImgList[i].GetComponent<UIButton>();

            UILabel uiLblUnitSkillTime = m_charImgList[i].Find("Label").GetComponent<UILabel>();
            UISprite uiUnitSkillCover = m_charImgList[i].Find("Cover").GetComponent<UISprite>();

            if (!unitBtn.isEnabled)
            {
                unitBtn.isEnabled = true;
                uiLblUnitSkillTime.text = string.Empty;
                uiUnitSkillCover.fillAmount = 0;
            }
        }

        Transform trnfBringUp = Instantiate(m_bundleEffs.Load("rpmfx_bringup_cilinder", typeof(Transform)), transform.position, transform.rotation) as Transform;
        trnfBringUp.parent = m_trnfChar;
        Destroy(trnfBringUp.gameObject, 3);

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

        // Background music resumes only when the BGM setting is "Y".
        if (CGameProxy.Instance.BGM == "Y")
            GameObject.Find("GameController").audio.Play();
    }

    /// <summary>
    /// Ends the post-revive invulnerability 3 seconds after Revive starts it.
    /// </summary>
    private IEnumerator StopNoDamage()
    {
        yield return new WaitForSeconds(3.0f);

        m_bNoDmg = false;
    }

    /// <summary>
    /// Stuns the player. m_bStop blocks the auto-play toggle, the stun effect above "pos_top" is
    /// created only if none exists yet, navigation halts, both targets and the selection marker are
    /// cleared, and ProcessStun is started by name with 5.
    /// </summary>
    public void AttackStun()
    {
        m_bStop = true;
        Transform trnfTop = m_trnfChar.Find("pos_top");

        if (m_trnfStun == null)
        {
            m_trnfStun = Instantiate(m_trnfDebffEff, new Vector3(trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z),
                                               transform.rotation) as Transform;

            m_trnfStun.parent = m_trnfChar;
        }

        m_navMeshAgent.Stop(true);

        m_trgtMon = null;
        m_trgtSkMon = null;

        if (m_trnfMonSel != null) Destroy(m_trnfMonSel.gameObject);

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
    /// Starts fever for 5 seconds, ended by FinishFever. It is started by name because
    /// StopCoroutine with a string only stops coroutines that were started with that string, which
    /// RemoveFever relies on.
    /// </summary>
    public void Fever()
    {
        m_bFever = true;

        Transform trnfMiddle = m_trnfChar.Find("pos_middle");

        m_trnfFvrEff = Instantiate(m_trnfFvrEffPrf, new Vector3(trnfMiddle.position.x, trnfMiddle.position.y, trnfMiddle.position.z),
                                               transform.rotation) as Transform;
        m_trnfFvrEff.parent = trnfMiddle;
        // The effect is scaled to 11 on the ground plane and 1 in height, local to "pos_middle".
        m_trnfFvrEff.localScale = new Vector3(11, 1, 11);
        IsAttack = false;
        m_bDamage = false;

        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDamage", m_bDamage);

        m_trnfFever.gameObject.SetActive(true);

        StartCoroutine("FinishFever");

        TextEffect("[FFA200]Fever![-]");
    }

    /// <summary>
    /// After 5 seconds, clears the fever flag, hides the fever UI and destroys the effect created
    /// by Fever.
    /// </summary>
    private IEnumerator FinishFever()
    {
        yield return new WaitForSeconds(5.0f);
        m_bFever = false;
        m_trnfFever.gameObject.SetActive(false);
        Destroy(m_trnfFvrEff.gameObject);
    }

    /// <summary>
    /// Ends fever early. The null check lets it run when no fever is active, as DisplayWarning
    /// calls it unconditionally.
    /// </summary>
    public void RemoveFever()
    {
        StopCoroutine("FinishFever");
        m_bFever = false;
        if (m_trnfFvrEff != null)
            Destroy(m_trnfFvrEff.gameObject);

        m_trnfFever.gameObject.SetActive(false);
    }
}
