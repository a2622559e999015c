/*
 * Handles the player's active item. A button press passes the death, finish, stop and cooldown
 * checks, restarts the cooldown, and then applies the item. In the tutorial it waits for
 * CGameProxy's UseActiveItemFinish event before applying it; otherwise it applies it at once.
 * UseActiveItemFinishHandler switches on the item's Effect code and applies one of these: a heal,
 * a timed stat buff, skill or tag cooldown resets, debuff removal or invincibility. The timed
 * cases start ResetActiveItem, which undoes them. m_trnfActEff is shared by the handler and
 * ResetActiveItem, so a newer effect replaces the object that a pending reset will destroy.
 * MinusGold counts the gold label down in steps before it commits the deduction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Player가 주사용하는 클래스
/// </summary>
public partial class CFreePlayer : CCharacter
{
    private void UseActiveItem()
    {
        if (m_bDead || m_bFinish) return;

        // UIButton.current is the button whose event is being handled, so this method must be
        // called from a button callback; a disabled button ignores the press.
        if (!UIButton.current.isEnabled) return;

        if (m_bStop) return;

        // Setting the selected skill to -1 and passing it to the animator cancels any queued skill
        // animation before the item fires.
        m_hero.SelectedSkillIndex = -1;
        m_animator.SetInteger ("SkillIdx", m_hero.SelectedSkillIndex);

        m_bSkill = false;

        // The item fires only when the elapsed cool time has reached the cooldown time; otherwise
        // the press does nothing beyond the skill cancel above.
        if (m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime)
        {
            Debug.Log("Use Active Item");
            CActiveItemVO actItemVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);
            // Disabling the button and zeroing the timer together stop a second press from reusing
            // the item until the cooldown refills.
            UIButton.current.isEnabled = false;
            m_hero.ActiveItemCoolTime = 0;

            // The cast effect is spawned at the player and removed after 2 seconds, apart from the
            // per-item effect made in the handler.
            Transform trnfAnph = Instantiate(m_trnfActPrf, transform.position, transform.rotation) as Transform;
            Destroy(trnfAnph.gameObject, 2.0f);

            // With Tutorial set to "Y", the handler is subscribed before the proxy request, so the
            // finish event can reach it; the handler removes itself on entry. Otherwise it runs
            // directly, with the item price as its argument.
            if (CGameProxy.Instance.Tutorial == "Y")
            {
                CGameProxy.Instance.UseActiveItemFinish += UseActiveItemFinishHandler;
                CGameProxy.Instance.UseActiveItem(m_hero.HeroNo, m_hero.ActiveItemCode);
            }
            else UseActiveItemFinishHandler(actItemVO.Price);

            string strTxt = string.Empty;
            // Each item code maps to a floating text; a code outside 1 to 9 leaves strTxt empty.
            switch (m_hero.ActiveItemCode)
            {
                case 1: strTxt = "[00EA37]HP Recovery![-]"; break;
                case 2: strTxt = "[00EA37]Pow Up![-]"; break;
                case 3: strTxt = "[00EA37]Def Up![-]"; break;
                case 4: strTxt = "[00EA37]Atk Spd Up![-]"; break;
                case 5: strTxt = "[00EA37]Crit Up![-]"; break;
                case 6: strTxt = "[00EA37]Reset Skill CD![-]"; break;
                case 7: strTxt = "[00EA37]Reset Tag CD![-]"; break;
                case 8: strTxt = "[00EA37]Remove Debuffs![-]"; break;
                case 9: strTxt = "[00EA37]Invincible![-]"; break;
            }

            TextEffect(strTxt);
        }
    }

    private void UseActiveItemFinishHandler(int nGold)
    {
        // Removing a handler that was never added is a no-op, so this line is harmless on the
        // direct, non-tutorial call path.
        CGameProxy.Instance.UseActiveItemFinish -= UseActiveItemFinishHandler;

        CActiveItemVO actItemVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);

        // Clearing both targets and stopping the nav agent halts any chase or attack in progress
        // while the item applies.
        m_trgtMon = null;
        m_trgtSkMon = null;
        m_navMeshAgent.Stop(true);

        PlaySoundHandler(58);

        switch (actItemVO.Effect)
        {
            case "H":
                // The heal applies only while the hero is alive; a dead hero gets neither the heal
                // nor the effect.
                if (m_hero.CurrentHealthPoint > 0)
                {
                    m_trnfActEff = Instantiate(actItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                    m_trnfActEff.parent = m_trnfChar.Find("pos_middle");

                    // The heal is a fraction of the hero's HealthPoint. For example, 1000 HP with
                    // Value 0.2 restores 200, and HealEffect shows 200.
                    float fHp = m_hero.HealthPoint * actItemVO.Value;
                    m_hero.AddHealthPoint(fHp);
                    Destroy(m_trnfActEff.gameObject, 3.0f);

                    HealEffect((int)fHp);

                    UISlider slHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    slHp.value = m_hero.CurrentHealthRatio;

                    // Once health is back at 30% or more, the low-health warning and the
                    // change-character prompts are hidden.
                    if (m_hero.CurrentHealthRatio >= 0.3f)
                    {
                        m_trnfDanger.gameObject.SetActive(false);
                        m_trnfChg.gameObject.SetActive(false);
                        DisplayChangeOneButton(false);
                    }
                }
                break;

            case "A":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;

                // Timed buffs store Value on the hero and rely on ResetActiveItem, after SkillTime
                // seconds, to call ResetActive.
                m_hero.ActiveAttack = actItemVO.Value;
                StartCoroutine("ResetActiveItem", actItemVO.SkillTime);
                break;

            case "D":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");

                m_hero.ActiveDefence = actItemVO.Value;
                StartCoroutine("ResetActiveItem", actItemVO.SkillTime);
                break;

            case "P":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;

                m_hero.ActiveAttackSpeed = actItemVO.Value;
                StartCoroutine("ResetActiveItem", actItemVO.SkillTime);
                break;

            case "C":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;

                m_hero.ActiveCritical = actItemVO.Value;
                StartCoroutine("ResetActiveItem", actItemVO.SkillTime);
                break;

            case "I":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                Destroy(m_trnfActEff.gameObject, 3.0f);

                // A very large cooldown advance completes every skill cooldown; the loop below
                // then re-enables disabled skill buttons and clears their countdown label and
                // fill.
                m_hero.AddSkillCoolTime(1000000);

                for (int i = 0; i < m_charSkillList.Count; i++)
                {
                    UIButton uiSkill = m_charSkillList[i].gameObject.GetComponent<UIButton>();
                    if (!uiSkill.isEnabled)
                    {
                        UISprite spSkillBg = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
                        UILabel lblSkill = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

                        uiSkill.isEnabled = true;
                        lblSkill.text = string.Empty;
                        spSkillBg.fillAmount = 0.0f;
                    }
                }

                break;

            case "N":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                Destroy(m_trnfActEff.gameObject, 3.0f);

                // Index 0 is skipped, so only the other slots get 30 added to their coolTimes
                // value and their buttons re-enabled. m_charImgList needs at least as many entries
                // as coolTimes.
                for (int i = 1; i < CGameProxy.coolTimes.Length; i++)
                {
                    CGameProxy.coolTimes[i] += 30.0f;

                    UIButton uiChar = m_charImgList[i].GetComponent<UIButton>();
                    UILabel lblSec = m_charImgList[i].Find("Label").GetComponent<UILabel>();
                    UISprite uiBack = m_charImgList[i].Find("BackgroundOff").GetComponent<UISprite>();

                    if (!uiChar.isEnabled)
                    {
                        uiChar.isEnabled = true;
                        lblSec.text = string.Empty;
                        uiBack.fillAmount = 0;
                    }
                }

                break;

            case "U":
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                Destroy(m_trnfActEff.gameObject, 3.0f);

                RemoveDebuff();
                break;

            case "M":
                // Invincibility is the m_bNoDmg flag; ResetActiveItem clears it after SkillTime.
                m_bNoDmg = true;
                m_trnfActEff = Instantiate(actItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;

                StartCoroutine("ResetActiveItem", actItemVO.SkillTime);
                break;
        }

        // After the item applies, auto play resumes through GoNext; manual play checks for stage
        // completion through IsFinish.
        if (AutoPlay) StartCoroutine("GoNext");
        else StartCoroutine("IsFinish");
    }

    IEnumerator MinusGold(int nGold)
    {
        // The current amount is read back from the label by stripping thousands separators, so the
        // label must hold a plain formatted integer.
        int nCur = int.Parse(m_lblGold.text.Replace(",", string.Empty));
        // Integer division sets the step size. If nGold is 1000 and N_SMN_TIME were 20, each of
        // the 20 ticks would subtract 50, one every 0.05 seconds.
        int nDv = nGold / N_SMN_TIME;
        for (int i = 0; i < N_SMN_TIME; i++)
        {
            yield return new WaitForSeconds(0.05f);

            // When nGold is smaller than N_SMN_TIME, the step is 0, so the loop ends after the
            // first wait.
            if (nDv == 0) break;

            nCur -= nDv;
            m_lblGold.text = nCur.ToString("#,##0");
        }

        // The final write from InitGold overrides the stepped label, which also covers any
        // remainder lost to the integer division.
        CGameProxy.Instance.InitGold -= nGold;
        m_lblGold.text = CGameProxy.Instance.InitGold.ToString("#,##0");
    }

    IEnumerator ResetActiveItem(float fSec)
    {
        yield return new WaitForSeconds(fSec);

        // ResetActive and the m_bNoDmg reset run for every timed item, so expiry clears all active
        // buffs and invincibility, not only the ones this item set.
        m_hero.ResetActive();

        m_bNoDmg = false;

        // The null check allows for an effect that is already gone; only the object currently in
        // m_trnfActEff is destroyed.
        if (m_trnfActEff != null) Destroy(m_trnfActEff.gameObject);
    }
    public void PlayEffectSound(AudioClip au)
    {
        audio.PlayOneShot(au);
    }
    private void SetAttackButton(bool bEnabled)
    {
        // In auto play, the attack button is always disabled, whatever bEnabled says.
        if(AutoPlay) m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = false;
        else m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = bEnabled;

        DisplayOneButton();
    }

    public int ChangeCharactersButton()
    {
        // GetNextCharacter returns -1 when there is no character to switch to; the switch happens
        // only for an index of 0 or more, and the index is returned either way.
        int nIdx = GetNextCharacter();
        if(nIdx > -1) ChangeCharacter(nIdx);

        return nIdx;
    }
}
