/*
 * Applies monster skill hits to the player character and runs the timed side effects those hits
 * leave behind. SkillDamaged computes the damage from the monster's attack, the skill's attack
 * point and the hero's defence, subtracts it, and then calls DamageProcess, which either handles
 * death or updates the HP bar and the low-health swap prompt. If the player survives, the skill
 * type picks one of three effect kinds: a timed stat debuff, a damage-over-time counter kept on
 * CGameProxy, or a stop effect (stun, ice, fear, shock) tracked by a per-kind counter. Every
 * effect coroutine is started by string name, so RemoveDebuff can cancel all of them by name on
 * death. Helpers for swapping button sprites and for picking the next character in auto play sit
 * alongside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 618

public partial class CFreePlayer : CCharacter
{
    #region 부가효과
    /// <summary>
    /// One instance runs per stun hit, and m_nStunCnt counts the overlapping instances. With two
    /// stuns of 3 and 5 seconds, the count is 2; after 3 seconds it drops to 1 and the visual
    /// stays; after 5 seconds it reaches 0 and the visual is destroyed.
    /// </summary>
    private IEnumerator ProcessStun(int nSec)
    {
        // Movement and toggle input stay off for the whole wait; SkillDamaged has already set
        // m_bStop before starting this coroutine.
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        m_uiToggle.enabled = false;

        yield return new WaitForSeconds(nSec);

        --m_nStunCnt;
        if (m_nStunCnt <= 0)
        {
            if (m_trnfStun != null)
            {
                Destroy(m_trnfStun.gameObject);
                m_trnfStun = null;
            }

            // Even when this kind's count reaches zero, m_bStop and input stay locked unless
            // GetStunCount() returns 0.
            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_uiToggle.enabled = true;
            }
        }

        // This runs at the end of every instance, including one that leaves the count above zero.
        // Auto play restarts GoNext, and manual play restarts IsFinish.
        if (AutoPlay)
            StartCoroutine("GoNext");
        else
            StartCoroutine("IsFinish");
    }

    /// <summary>
    /// Follows the same counting pattern as ProcessStun, using m_nIceCnt and the m_trnfIce visual.
    /// </summary>
    private IEnumerator ProcessIce(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        m_uiToggle.enabled = false;

        yield return new WaitForSeconds(nSec);

        --m_nIceCnt;
        if (m_nIceCnt <= 0)
        {
            if (m_trnfIce != null)
            {
                Destroy(m_trnfIce.gameObject);
                m_trnfIce = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_uiToggle.enabled = true;
            }
        }

        if (AutoPlay)
            StartCoroutine("GoNext");
        else
            StartCoroutine("IsFinish");
    }

    /// <summary>
    /// Follows the same counting pattern as ProcessStun, using m_nPanicCnt and the m_trnfPanic
    /// visual.
    /// </summary>
    private IEnumerator ProcessPanic(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        m_uiToggle.enabled = false;

        yield return new WaitForSeconds(nSec);

        --m_nPanicCnt;
        if (m_nPanicCnt <= 0)
        {
            if (m_trnfPanic != null)
            {
                Destroy(m_trnfPanic.gameObject);
                m_trnfPanic = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_uiToggle.enabled = true;
            }
        }

        if (AutoPlay)
            StartCoroutine("GoNext");
        else
            StartCoroutine("IsFinish");
    }

    /// <summary>
    /// Follows the same pattern as ProcessStun, except that the shock visual is removed with
    /// DestroyImmediate, so it is gone within this frame instead of at the end of the frame.
    /// </summary>
    private IEnumerator ProcessEShock(int nSec)
    {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        m_uiToggle.enabled = false;

        yield return new WaitForSeconds(nSec);

        --m_nEShkCnt;
        if (m_nEShkCnt <= 0)
        {
            if (m_trnfElcStk != null)
            {
                DestroyImmediate(m_trnfElcStk.gameObject);
                m_trnfElcStk = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_uiToggle.enabled = true;
            }
        }

        if (AutoPlay)
            StartCoroutine("GoNext");
        else
            StartCoroutine("IsFinish");
    }

    /// <summary>
    /// Runs right after HP has been changed. Once m_bDead or m_bFinish is set it does nothing, so
    /// hits that arrive after death never replay the death sequence.
    /// </summary>
    private void DamageProcess()
    {
        UISlider uiSlider = null;

        if (m_trnfHpBar != null)
        {
            // The slider is looked up only when an HP bar exists. Both later writes to it repeat
            // the same null check.
            uiSlider = (m_trnfHpBar.Find("Progress Bar")).GetComponent<UISlider>();
        }
        if (!m_bDead && !m_bFinish)
        {
            if (m_hero.CurrentHealthPoint <= 0)
            {
                // Effects are cleared first, so the stop coroutines cannot later restart GoNext or
                // IsFinish, and the damage-over-time counters stop ticking on a dead player.
                RemoveDebuff();
                RemoveFever();
                StopCoroutine("StartSkillAttack");

                m_trnfDanger.gameObject.SetActive(false);
                m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
                m_trnfFever.gameObject.SetActive(false);

                if (m_trnfHpBar != null)
                {
                    uiSlider.value = 0f;
                    uiSlider.alpha = 0f;
                }

                m_navMeshAgent.Stop(true);

                PlaySoundHandler((int)ResourcesManager.SOUND_INDEX.UI_004);

                // SkillDamaged reads m_bDead right after this call and skips all effect handling
                // once it is true.
                m_bDead = true;
                m_animator.SetBool("IsDead", m_bDead);

                if (m_smmn != null)
                {
                    m_smmn.StopAndFinish();
                }

                if (m_trnfTargetPointer != null)
                    Destroy(m_trnfTargetPointer.gameObject);

                CGameProxy.Instance.IsStart = false;
                StartCoroutine("DisplayMessage", (int)CGameProxy.MESSAGE_KIND.DEATH);

            }
            else
            {
                // The damage animation is only considered in manual play when the player is not
                // attacking. m_bDamage is set true only while standing still with no selected
                // skill (index -1), but its current value is pushed to the animator either way.
                if (!AutoPlay && !IsAttack)
                {
                    if (!IsMove && m_hero.SelectedSkillIndex == -1)
                    {
                        m_bDamage = true;
                    }
                    m_animator.SetBool("IsDamage", m_bDamage);
                }
                
                if (m_trnfHpBar != null)
                    uiSlider.value = (float)m_hero.CurrentHealthRatio;

                // In auto play, falling below 30% HP swaps characters immediately. For a ratio of
                // 0.25, GetNextCharacter is called, and a result such as 2 leads to
                // ChangeCharacter(2). A result of -1 keeps the current hero.
                if (AutoPlay)
                {
                    if (m_hero.CurrentHealthRatio < 0.3f)
                    {
                        int nNextIndex = GetNextCharacter();
                        if (nNextIndex > -1)
                        {
                            ChangeCharacter(nNextIndex);
                        }
                    }
                }
                else
                {
                    // The activeSelf check makes the warning and sound UI_054 fire only once, when
                    // HP first crosses below 30%, not on every later hit. The swap button appears
                    // only if an eligible character exists.
                    if (m_hero.CurrentHealthRatio < 0.3f && !m_trnfDanger.gameObject.activeSelf)
                    {
                        m_trnfDanger.gameObject.SetActive(true);

                        if (GetNextCharacter() > -1)
                        {
                            m_trnfChg.gameObject.SetActive(true);
                            DisplayChangeOneButton(true);
                        }

                        PlaySoundHandler((int)ResourcesManager.SOUND_INDEX.UI_054);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits for the duration that SkillDamaged stored just before starting it, then clears the
    /// attack debuff. Because SkillDamaged stops this coroutine before restarting it, a repeat hit
    /// restarts the timer from the new duration.
    /// </summary>
    private IEnumerator StartDebuffAttack()
    {
        yield return new WaitForSeconds(m_nDebufAtkTm);
        m_hero.DebuffAttack = 0f;
    }

    /// <summary>
    /// Same timer pattern as StartDebuffAttack, applied to the defence debuff with m_nDebufDefTm.
    /// </summary>
    private IEnumerator StartDebuffDefense()
    {
        yield return new WaitForSeconds(m_nDebufDefTm);
        m_hero.DebuffDefense = 0f;
    }

    /// <summary>
    /// Same timer pattern as StartDebuffAttack, applied to the attack-speed debuff with
    /// m_nDebufAtkSpdTm.
    /// </summary>
    private IEnumerator StartDebuffAttackSpeed()
    {
        yield return new WaitForSeconds(m_nDebufAtkSpdTm);
        m_hero.DebuffAttackSpeed = 0f;
    }

    /// <summary>
    /// Ignores every hit while m_bNoDmg is set, and only handles sources tagged "Monster". Both
    /// effect prefabs spawn at the character's pos_damage child.
    /// </summary>
    public void SkillDamaged(SkillAttackObject sklAtkObj)
    {
        if (m_bNoDmg)
        {
            return;
        }
        if (sklAtkObj.gmObject.tag == "Monster")
        {
            CFreeMonster monster = sklAtkObj.gmObject.GetComponent<CFreeMonster>();
            Transform trnfPos = m_trnfChar.Find("pos_damage");

            int nDestroyTime = 2;
            if (sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
            {
                Transform trnfAttackEffect = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfPos.position, trnfPos.rotation) as Transform;
                Destroy(trnfAttackEffect.gameObject, 3);
            }

            if (sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
            {
                Transform trnfAttackEffect = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfPos.position, trnfPos.rotation) as Transform;
                Destroy(trnfAttackEffect.gameObject, nDestroyTime);
            }

            audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);

            // The damage is the monster's total attack times the skill's attack point, scaled by
            // 8·MaxEnchant·EnchantLevel divided by that same term plus DefencePoint. A larger
            // defence relative to the enchant term gives a smaller share. Mathf.Ceil rounds the
            // result up.
            int nDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel / (8 * m_hero.MaxEnchant * m_hero.EnchantLevel + m_hero.DefencePoint)));
            
            // Gives a 10% bonus when the monster's attribute plus 2, taken mod 5, equals the
            // hero's attribute. For a monster attribute of 4, (4+2)%5 = 1, so a hero with
            // attribute 1 takes 110 instead of 100. The int cast truncates.
            if ((monster.Monster.AttributeType + 2) % 5 == m_hero.AttributeType)
            {
                nDamage = (int)(nDamage * 1.1f);
            }

            // The order matters: HP drops first, the number is shown, and then DamageProcess may
            // kill the player. The early return keeps debuffs from being placed on a dead
            // character.
            m_hero.AddHealthPoint((-1) * nDamage);
            DamageEffect(nDamage);
            DamageProcess();
            if (m_bDead)
            {
                return;
            }

            // For each stat debuff, the running timer is stopped before the new ratio is set, so
            // the latest hit's ratio and duration win. Each hit spawns a fresh visual with its own
            // Destroy timer, but only the newest one is kept in the field for RemoveDebuff.
            if (sklAtkObj.skillVO.skillType == "D")
            {
                if (sklAtkObj.skillVO.stat == "A")
                {
                    StopCoroutine("StartDebuffAttack");
                    m_hero.DebuffAttack = sklAtkObj.skillVO.incRatio;
                    m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtk.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
                    TextEffect("[FF3C00]Pow Down![-]");
                    m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttack");
                }
                else if (sklAtkObj.skillVO.stat == "D")
                {
                    StopCoroutine("StartDebuffDefense");
                    m_hero.DebuffDefense = sklAtkObj.skillVO.incRatio;
                    m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufDef.parent = m_trnfChar;
                    Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
                    TextEffect("[FF3C00]Def Down![-]");
                    m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffDefense");
                }
                else if (sklAtkObj.skillVO.stat == "S")
                {
                    StopCoroutine("StartDebuffAttackSpeed");
                    m_hero.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
                    m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtkSpd.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
                    TextEffect("[FF3C00]Atk Spd Down![-]");
                    m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttackSpeed");
                }
            }
            else if (sklAtkObj.skillVO.skillType == "T")
            {
                // The tick count is effectTime / 0.5, and the per-tick damage is ceil(attack ×
                // incRatio / ticks). For attack 100, incRatio 0.6 and effectTime 3, that gives 6
                // ticks of 10. The old count is read first, so ProcessPoison starts only when none
                // is running; a running one is refreshed with the new values instead of being
                // duplicated.
                if (sklAtkObj.skillVO.stat == "P")     // 독
                {
                    int n = CGameProxy.Instance.PoisonCount;
                    CGameProxy.Instance.PoisonCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
                    CGameProxy.Instance.PoisonDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.PoisonCount);
                    if (n == 0)
                    {
                        StartCoroutine("ProcessPoison");
                    }
                    Debug.Log("ProcessPoison : " + Time.time);
                    // The visual is created once and reused by later poison hits. It is not
                    // destroyed here.
                    if (m_trnfPosn == null)
                    {
                        m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPosn.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]Poison![-]");
                }
                else if (sklAtkObj.skillVO.stat == "B")   // 출혈
                {
                    // This follows the same refresh-or-start pattern as poison, with the
                    // BloodCount and BloodDamage counters and ProcessBlood.
                    int n = CGameProxy.Instance.BloodCount;
                    CGameProxy.Instance.BloodCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
                    CGameProxy.Instance.BloodDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.BloodCount);
                    if (n == 0)
                    {
                        StartCoroutine("ProcessBlood");
                    }
                    Debug.Log("ProcessBlood : " + Time.time);
                    if (m_trnfBld == null)
                    {
                        m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfBld.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]Bleed![-]");
                }
                else if (sklAtkObj.skillVO.stat == "F")   // 화염
                {
                    // This follows the same refresh-or-start pattern as poison, with the FireCount
                    // and FireDamage counters and ProcessFire.
                    int n = CGameProxy.Instance.FireCount;
                    CGameProxy.Instance.FireCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
                    CGameProxy.Instance.FireDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.FireCount);
                    if (n == 0)
                    {
                        StartCoroutine("ProcessFire");
                    }
                    Debug.Log("ProcessFire : " + Time.time);
                    if (m_trnfFire == null)
                    {
                        m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfFire.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]Burn![-]");
                }
            }
            else if (sklAtkObj.skillVO.skillType == "S")
            {
                // m_bStop is set for every stop-type hit. Each kind keeps a single visual but
                // starts one coroutine per hit. Its counter is raised right after StartCoroutine,
                // which is safe because the coroutine's decrement only happens after its wait.
                m_bStop = true;
                Transform trnfBasePosn = m_trnfChar.Find("pos_top");
                if (sklAtkObj.skillVO.stat == "S")        // 기절
                {
                    if (m_trnfStun == null)
                    {
                        // The stun visual is placed 0.5 units above the pos_top child.
                        m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfBasePosn.position.x, trnfBasePosn.position.y + 0.5f, trnfBasePosn.position.z), transform.rotation) as Transform;
                        m_trnfStun.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
                    ++m_nStunCnt;
                    TextEffect("[FF3C00]Stunned![-]");
                }
                else if (sklAtkObj.skillVO.stat == "I")   // 빙결
                {
                    if (m_trnfIce == null)
                    {
                        m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfIce.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
                    ++m_nIceCnt;
                    TextEffect("[FF3C00]Frozen![-]");
                }
                else if (sklAtkObj.skillVO.stat == "P")   // 공포
                {
                    if (m_trnfPanic == null)
                    {
                        m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPanic.parent = m_trnfChar;
                    }

                    StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
                    ++m_nPanicCnt;
                    TextEffect("[FF3C00]Fear![-]");
                }
                else if (sklAtkObj.skillVO.stat == "L")   // 감전
                {
                    if (m_trnfElcStk == null)
                    {
                        // The shock visual is both placed at and parented to the pos_middle child,
                        // not the character root.
                        m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                    }
                    StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
                    ++m_nEShkCnt;
                    TextEffect("[FF3C00]Shock![-]");
                }

                // After any stop effect, navigation halts and the move, attack and damage flags
                // are cleared and pushed to the animator, so no earlier animation state persists
                // through the stop.
                m_navMeshAgent.Stop(true);

                m_bMove = false;
                IsAttack = false;
                m_bDamage = false;

                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsAttack", IsAttack);
                m_animator.SetBool("IsDamage", m_bDamage);
            }
        }
    }
    #endregion

    #region UIButton Sprite
    /// <summary>
    /// Sets all four button state sprites and shows the normal one on the Background child. The
    /// BackgroundOff sibling's fillAmount is then reset to 0 when that sibling exists.
    /// </summary>
    private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
    {
        uiImgBtn.normalSprite = sNormal;
        uiImgBtn.hoverSprite = sHover;
        uiImgBtn.pressedSprite = sPressed;
        uiImgBtn.disabledSprite = sDisabled;
        UISprite uiSprBackground = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
        uiSprBackground.spriteName = sNormal;

        Transform trnfBackgroundOff = uiImgBtn.transform.parent.Find("BackgroundOff");
        if (trnfBackgroundOff != null)
        {
            UISprite uiSpriteOff = trnfBackgroundOff.GetComponent<UISprite>();
            uiSpriteOff.fillAmount = 0f;
        }
    }

    /// <summary>
    /// The atlas name comes from the first three characters of sNormal. Buttons with a BackgroundBg
    /// child load "UICharacter"+prefix and keep their state sprites; other buttons load
    /// "UISkill"+prefix and get new state sprites. Substring throws if sNormal is shorter than
    /// three characters.
    /// </summary>
    private void ChangeUIImageButtonSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
    {
        UISprite uiSprBackground = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
        if (uiImgBtn.transform.Find("BackgroundBg") != null)
        {
            uiSprBackground.atlas = (Resources.Load("UICharacter" + sNormal.Substring(0, 3), typeof(UIAtlas))) as UIAtlas;
        }
        else
        {
            uiImgBtn.normalSprite = sNormal;
            uiImgBtn.hoverSprite = sHover;
            uiImgBtn.pressedSprite = sPressed;
            uiImgBtn.disabledSprite = sDisabled;
            uiSprBackground.atlas = (Resources.Load("UISkill" + sNormal.Substring(0, 3), typeof(UIAtlas))) as UIAtlas;
        }
        uiSprBackground.spriteName = sNormal;

        // The Cover sibling's fillAmount is reset to 0 when that sibling exists.
        Transform trnfCover = uiImgBtn.transform.parent.Find("Cover");
        if (trnfCover != null)
        {
            UISprite uiSpriteOff = trnfCover.GetComponent<UISprite>();
            uiSpriteOff.fillAmount = 0f;
        }
    }
    #endregion

    #region auto play method
    /// <summary>
    /// Checks only list slots 1 and 2, in that order. Each slot name's text after ':' is parsed as
    /// a hero number, so a name like "x:105" yields 105. A slot qualifies when its hero has at
    /// least 30% HP and coolTimes for that slot is at least 30. The method returns an index into
    /// m_arrHero, or -1 if neither slot qualifies.
    /// </summary>
    private int GetNextCharacter()
    {
        int nIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[1].name.Split(':')[1]));
        if (m_arrHero[nIdx].CurrentHealthRatio >= 0.3f && CGameProxy.coolTimes[1] >= 30f)
            return nIdx;

        nIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[2].name.Split(':')[1]));
        if (m_arrHero[nIdx].CurrentHealthRatio >= 0.3f && CGameProxy.coolTimes[2] >= 30f)
            return nIdx;

        return -1;
    }
    #endregion

    #region Debuff, Buff 초기화
    /// <summary>
    /// Zeroes the damage-over-time counters on CGameProxy and stops every effect coroutine by name.
    /// Stopping the stop-type coroutines before their wait ends also keeps them from restarting
    /// GoNext or IsFinish. Counters and timers are then reset, input is restored, every effect
    /// visual is destroyed, and the hero's debuff ratios are cleared.
    /// </summary>
    private void RemoveDebuff()
    {
        CGameProxy.Instance.PoisonCount = 0;
        CGameProxy.Instance.PoisonDamage = 0;
        CGameProxy.Instance.BloodCount = 0;
        CGameProxy.Instance.BloodDamage = 0;
        CGameProxy.Instance.FireCount = 0;
        CGameProxy.Instance.FireDamage = 0;

        StopCoroutine("ProcessBlood");
        StopCoroutine("ProcessPoison");
        StopCoroutine("ProcessFire");
        StopCoroutine("ProcessStun");
        StopCoroutine("ProcessIce");
        StopCoroutine("ProcessPanic");
        StopCoroutine("ProcessEShock");
        StopCoroutine("StartDebuffAttack");
        StopCoroutine("StartDebuffDefense");
        StopCoroutine("StartDebuffAttackSpeed");

        m_nStunCnt = 0;
        m_nIceCnt = 0;
        m_nPanicCnt = 0;
        m_nEShkCnt = 0;
        m_nDebufAtkTm = 0;
        m_nDebufDefTm = 0;
        m_nDebufAtkSpdTm = 0;

        m_uiToggle.enabled = true;
        m_bStop = false;
        if (m_trnfPosn != null)
        {
            Destroy(m_trnfPosn.gameObject);
        }
        if (m_trnfBld != null)
        {
            Destroy(m_trnfBld.gameObject);
        }
        if (m_trnfFire != null)
        {
            Destroy(m_trnfFire.gameObject);
        }
        if (m_trnfStun != null)
        {
            Destroy(m_trnfStun.gameObject);
        }
        if (m_trnfIce != null)
        {
            Destroy(m_trnfIce.gameObject);
        }
        if (m_trnfPanic != null)
        {
            Destroy(m_trnfPanic.gameObject);
        }
        if (m_trnfElcStk != null)
        {
            Destroy(m_trnfElcStk.gameObject);
        }
        if (m_trnfDebufAtk != null)
        {
            Destroy(m_trnfDebufAtk.gameObject);
        }
        if (m_trnfDebufDef != null)
        {
            Destroy(m_trnfDebufDef.gameObject);
        }
        if (m_trnfDebufAtkSpd != null)
        {
            Destroy(m_trnfDebufAtkSpd.gameObject);
        }

        m_hero.DebuffAttack = 0;
        m_hero.DebuffDefense = 0;
        m_hero.DebuffAttackSpeed = 0;
    }

    /// <summary>
    /// 캐릭터 변경시 버프효과도 초기화
    /// </summary>
    /// <param name="heroVO"></param>
    private void ResetBuff(CHeroVO heroVO)
    {
        heroVO.BuffDefence = 0;
        heroVO.BuffAttack = 0;
        heroVO.BuffMoveSpeed = 0;
        heroVO.BuffCritical = 0;
    }
    #endregion
}
