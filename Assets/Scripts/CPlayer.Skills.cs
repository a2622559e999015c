/*
 * Runs the player's side of combat: swapping the active hero, firing skills, reacting to animation
 * events and driving the single "one button" on the HUD. ChangeCharacter rebuilds the skill
 * buttons and fills m_hero.SkillSeqList with the indices of skills that are ready to use.
 * DisplayOneButton and OneButtonClickHandler use the first entry of that list. UseSkillHandler
 * (skill buttons) and UseAutoSkill (one button) both lock a skill by setting
 * m_hero.SelectedSkillIndex, and AnimationEndHandler releases the lock by resetting it to -1 when
 * the "skill" animation ends. The GoNext and IsFinish coroutines are started by name after most
 * actions, chosen by AutoPlay.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CPlayer : CCharacter 
{
    /// <summary>
    /// Replaces the active hero with m_arrHero[nIdx]. It swaps the portrait slots, rebuilds the
    /// skill buttons and their ready queue, and replaces the character model with the new hero's
    /// prefab. It then copies the current movement and combat flags onto the new Animator.
    /// </summary>
    private void ChangeCharacter(int nIdx)
    {        
        if (m_bDead) return;
        if (m_bFinish) return;

        // A switch is refused while the camera Focus flag is set; ResetCameraHandler clears that
        // flag when the camera tween ends.
        if (Camera.main.GetComponent<CameraSmooth>().Focus)
        {
            return;
        }
        
        int oldIdx = GetCurrentCharacterIndex();
        Debug.Log("ChangeCharacter :" + nIdx + ":old:" + oldIdx);

        // Picking the hero that is already active does nothing, so the cleanup below only runs on
        // a real change.
        if (nIdx == oldIdx)
        {
            return;
        }

        m_bDanger = false;

        //Debuff Remove
        ResetBuff(m_hero);
        RemoveDebuff();
        RemoveFever();
        
        m_hero.ResetActive();
        
        //Change Image Button
        m_bNoDmg = false;

        // Slot 0 of m_charImgList is the main portrait, and slots 1 and 2 are named
        // "CharN:HeroNo". The slot that held the incoming hero receives the outgoing one. For
        // example, with slots "Char2:12" and "Char3:15", switching to hero 15 fails the check
        // against slot 1 (12 differs from 15), so n becomes 2 and slot 2 is renamed "Char3:" plus
        // the old hero's number.
        int n = 1;
        UIButton imgBtn = m_charImgList[1].GetComponent<UIButton>();
        // Only slot 1 is tested; any hero number that does not match it is taken to be in slot 2.
        if (m_charImgList[1].name.Split(':')[1] != m_arrHero[nIdx].HeroNo.ToString())
        {
            imgBtn = m_charImgList[2].GetComponent<UIButton>();
            n = 2;
        }

        ChangeUIImageButtonSprites(imgBtn
        , m_arrHero[oldIdx].ImageName
        , m_arrHero[oldIdx].ImageName
        , m_arrHero[oldIdx].ImageName
        , m_arrHero[oldIdx].ImageName
        , m_arrHero[oldIdx].ImageName);

        m_charImgList[n].name = "Char" + (n + 1) + ":" + m_arrHero[oldIdx].HeroNo;

        m_charImgList[n].Find("LvlUp").gameObject.SetActive(false);
        // The swapped-out slot's counters in CGameProxy are zeroed and its button is disabled, so
        // that portrait starts from zero rather than reusing old values.
        CGameProxy.coolTimes[n] = 0;
        CGameProxy.healthCoolTimes[n] = 0;
        imgBtn.isEnabled = false;

        //Change Character
        m_hero = m_arrHero[nIdx];
        // Setting -1 clears any skill lock, so the new hero starts with no skill selected.
        m_hero.SelectedSkillIndex = -1;
        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);

        //Change Skill Button
        m_charSkillList.Clear();
        // SkillSeqList is rebuilt from scratch below; it holds the indices of skills that can be
        // used now, in button order.
        m_hero.SkillSeqList.Clear();
        // There are exactly three skill button slots. Slots past the hero's SkillList count are
        // hidden and their click handler is removed.
        for (int i = 0; i < 3; i++)
        {
            Transform trnfSkillButton = m_trnfUIRoot.Find("Panel/SkillButton" + (i+1));
            UIButton uiButton = trnfSkillButton.GetComponent<UIButton>();
            if (i < m_hero.SkillList.Count)
            {
                m_charSkillList.Add(trnfSkillButton);

                trnfSkillButton.gameObject.SetActive(true);
                EventDelegate.Add(uiButton.onClick, UseSkillHandler);

                //Cool Time Check
                if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
                {
                    uiButton.isEnabled = false;
                }
                else if (m_hero.SkillList[i].skillType == "H")
                {
                    // A skill of type "H" is only queued if its gain (HealthPoint times
                    // skillAttackPoint) fits under the maximum. For example, with HealthPoint 1000
                    // and skillAttackPoint 0.3 the gain is 300: at 700 HP the total is 1000 and
                    // the skill is queued, while at 750 HP the total is 1050 and it is not.
                    float fHp = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
                    if (m_hero.CurrentHealthPoint + fHp <= m_hero.HealthPoint)
                    {
                        m_hero.SkillSeqList.Add(i);
                    }
                }
                else
                {
                    m_hero.SkillSeqList.Add(i);
                }
            }
            else
            {
                trnfSkillButton.gameObject.SetActive(false);
                EventDelegate.Remove(uiButton.onClick, UseSkillHandler);
            }
        }

        // Button i shows the image of skill i, because the buttons were added in index order.
        for (int i = 0; i < m_charSkillList.Count; i++)
        {
            UIButton btn = m_charSkillList[i].gameObject.GetComponent<UIButton>();

            ChangeUIImageButtonSprites(btn
                , m_hero.GetSkillImageByIndex(i)
                , m_hero.GetSkillImageByIndex(i)
                , m_hero.GetSkillImageByIndex(i)
                , m_hero.GetSkillImageByIndex(i)
                , m_hero.GetSkillImageByIndex(i));
        }

        //Change Active Button
        Transform trnfActItemBtn = m_trnfUIRoot.Find("Panel/ActiveItem");
        // The active item sprite name is "act" plus the item code padded to two digits, for
        // example code 7 gives "act07".
        ChangeActiveItemSprites(trnfActItemBtn.GetComponent<UIButton>()
            , "act" + m_hero.ActiveItemCode.ToString("0#")
            , "act" + m_hero.ActiveItemCode.ToString("0#")
            , "act" + m_hero.ActiveItemCode.ToString("0#")
            , "act" + m_hero.ActiveItemCode.ToString("0#")
            , "act" + m_hero.ActiveItemCode.ToString("0#"));
        
        //HP Bar
        UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uiSlider.value = m_hero.CurrentHealthRatio;

        // The old model is destroyed before the new one is spawned; m_trnfChar, m_animator and
        // m_trnfCharEff are then all pointed at the new instance.
        Destroy(m_trnfChar.gameObject);

        Transform trnfChgEff = Instantiate(m_trnfChgEffPrf, transform.position, transform.rotation) as Transform;
        trnfChgEff.parent = transform;
        Destroy(trnfChgEff.gameObject, 1.2f);

        PlaySoundHandler(61);
        

        // The new model is parented to the player so it moves with it. CAnimationEvent is added at
        // run time because the prefab is instantiated fresh on every switch.
        m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, transform.rotation) as Transform;
        m_trnfChar.parent = transform;

        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
        
        m_animator = m_trnfChar.GetComponent<Animator>();
        
        m_trnfCharEff = m_trnfChar;
        
        // The HP bar is placed 0.5 units above the new model's "pos_top" child. Every hero prefab
        // needs that child, or Find returns null here.
        m_trnfHpBar.position = new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z);

        BoxCollider bc = m_trnfChar.GetComponent<BoxCollider>();
        // The collider is forced to a height of 3 centred at 1.5, so it spans local y 0 to 3
        // whatever the prefab's own size.
        bc.size = new Vector3(bc.size.x, 3.0f, bc.size.z);
        bc.center = new Vector3(bc.center.x, 1.5f, bc.center.z);
        


        //Change Main Character Button
        UISprite spr = m_charImgList[0].Find("Background").GetComponent<UISprite>();
        // The atlas is loaded from "UICharacter" plus the first three characters of ImageName, so
        // ImageName must be at least three characters long or Substring throws.
        spr.atlas = Resources.Load("UICharacter" + m_arrHero[nIdx].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        spr.spriteName = m_arrHero[nIdx].ImageName;
        m_charImgList[0].name = "Char1:" + m_arrHero[nIdx].HeroNo;

        m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
        m_charImgList[n].Find("LvlUp").gameObject.SetActive(false);

        // The new Animator starts from its default parameters, so the current flags are pushed
        // onto it to keep the animation in step with the game state.
        m_animator.SetBool("IsMove", IsMove);
        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDead", m_bDead);
        m_animator.SetBool("IsDamage", m_bDamage);
        m_animator.SetBool("IsFinish", m_bFinish);

        Debug.Log("ChangeCharacter :: " + m_bReady + ":" + IsMove + ":" + IsAttack + ":" + m_bDead + ":" + m_bDamage + ":" + m_bFinish);
        
        //Reset DANGER action
        if (m_trnfDanger.gameObject.activeSelf)
        {
            m_trnfDanger.gameObject.SetActive(false);
            m_bDanger = false;
        }
        //Reset CHANGE action
        if (m_trnfChg.gameObject.activeSelf)
        {
            m_trnfChg.gameObject.SetActive(false);
            DisplayChangeOneButton(false);
        }
        //Reset FEVER action
        if (m_trnfFever.gameObject.activeSelf)
        {
            m_trnfFever.gameObject.SetActive(false);
        }

        SetAttackButton(true);

        // The coroutines are started by string name, which lets other code stop them by the same
        // name.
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
    /// When the stage controller has no ToWarp name, the lookup falls back to a child named
    /// "NoWarp" under the "Stage" object. If that warp object is active, it is hidden, the agent is
    /// halted and GoNext restarts. A missing or inactive warp leaves the player untouched.
    /// </summary>
    public void NotifyGeneratedMonster()
    {
        string strWarp = m_stgCtrl.ToWarp;
        if (strWarp == string.Empty)
        {
            strWarp = "NoWarp";
        }

        Transform trnfWarp = GameObject.Find("Stage").transform.Find(strWarp);
        if (trnfWarp != null && trnfWarp.gameObject.activeSelf)
        {
            trnfWarp.gameObject.SetActive(false);
            m_navMeshAgent.Stop(true);
            IsMove = false;
            Debug.Log("NotifyGeneratedMonster :: GoNext");
            StartCoroutine("GoNext");
        }
    }

    /// <summary>
    /// Uses skill nIdx from the one button. The flow mirrors UseSkillHandler, but this version
    /// takes the index directly, checks the heal limit again and never touches the attack button.
    /// </summary>
    private void UseAutoSkill(int nIdx)
    {
        // While m_bStop is set, the call only clears the movement, attack and damage flags on the
        // animator and does not fire a skill.
        if (m_bStop) 
        {
            m_bMove = false;
            IsAttack = false;
            m_bDamage = false;
            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
            return;
        }

        UIButton uiButton = m_charSkillList[nIdx].GetComponent<UIButton>();
        if (!uiButton.isEnabled) return;

        Debug.Log("UseAutoSkill :: " + m_charSkillList[nIdx].name + "  selectedIndex : " + m_hero.SelectedSkillIndex + " : " + Time.time);
        // A value other than -1 means another skill is still running; the lock is released in
        // AnimationEndHandler when the "skill" animation ends.
        if (m_hero.SelectedSkillIndex != -1)
        {
            Debug.Log("UseAutoSkill :: Cannot use skill!!!! : " + Time.time);
            return;
        }

        m_animator.SetInteger("SkillIdx", -1);

        // The heal limit is checked again because health may have changed since SkillSeqList was
        // built in ChangeCharacter.
        if (m_hero.SkillList[nIdx].skillType == "H")
        {
            float fHp = m_hero.HealthPoint * m_hero.SkillList[nIdx].skillAttackPoint;
            if (m_hero.CurrentHealthPoint + fHp > m_hero.HealthPoint)
            {
                return;
            }
        }


        // The index is set before the cool time test, and every branch that does not fire the
        // skill resets it to -1 so the lock is not left held.
        m_hero.SelectedSkillIndex = nIdx;
        //Cool Time
        if (m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime)
        {
            // Type "B" only goes ahead when Stat is "D", "A", "S" or "C". It then clears both
            // targets and halts the agent; any other Stat releases the lock.
            if (m_hero.SkillType == "B")
            {
                bool bBuff = false;
                switch (m_hero.Stat)
                {
                case "D":
                case "A":
                case "S":
                case "C":
                    bBuff = true;
                    break;
                }

                if (bBuff)
                {
                    m_trgtMon = null;
                    m_trgtSkMon = null;

                    m_navMeshAgent.Stop(true);
                    Debug.Log("UseAutoSkill :: buff : " + m_hero.SelectedSkillIndex);
                }
                else
                {
                    m_hero.SelectedSkillIndex = -1;
                }
            }
            //Heal
            else if (m_hero.SkillType == "H")
            {
                m_trgtMon = null;
                m_trgtSkMon = null;

                m_navMeshAgent.Stop(true);
            }
            //Attack
            else if (m_hero.SkillType == "A"
                || m_hero.SkillType == "T"
                || m_hero.SkillType == "S"
                || m_hero.SkillType == "D")
            {

                if (m_trnfTargetPointer != null) Destroy(m_trnfTargetPointer.gameObject);

                GameObject minDistMon = null;
                // The current target is kept while it still has the "Monster" tag; otherwise the
                // nearest monster from GetMinDistMonster is used.
                if (m_trgtMon == null || m_trgtMon.tag != "Monster")
                {
                    minDistMon = GetMinDistMonster();
                }
                else
                {
                    minDistMon = m_trgtMon;
                }
                
                if (minDistMon != null)
                {
                    IsAttack = false;


                    Debug.Log("UseAutoSkill :: Set Skill Index -> " + m_hero.SelectedSkillIndex + " : " + Time.time);

                    // The "S" mode tells AttackMonster to use the skill, at the hero's SkillRange.
                    AttackMonster("S", minDistMon, m_hero.SkillRange);
                }
                else 
                {
                    // With no monster to hit, the lock is released, and GoNext is started only
                    // when AutoPlay is off.
                    m_hero.SelectedSkillIndex = -1;
                    if (!AutoPlay)
                    {
                        StartCoroutine("GoNext");
                    }
                }
            }

            Debug.Log ("UseAutoSkill :: " + m_trgtSkMon + " : " + Time.time);
        }
        else
        {
            m_hero.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// Click handler for the three skill buttons. The skill index comes from the clicked button's
    /// name, for example "SkillButton2" gives index 1. It is ignored while m_bStop or m_bFever is
    /// set, or while another skill holds the lock.
    /// </summary>
    public void UseSkillHandler()
    {
        if (m_bStop) return;
        if (m_bFever) return;
        
        if (!UIButton.current.isEnabled) return;

        Debug.Log("UseSkillHandler :: " + UIButton.current.name + "  selectedIndex : " + m_hero.SelectedSkillIndex + " : " + Time.time);
        Debug.Log(UIButton.current.GetComponent<UIButton>().isEnabled + " : " + Time.time);
        if (m_hero.SelectedSkillIndex != -1)
        {
            Debug.Log("UseSkillHandler :: Cannot use skill!!!! : " + Time.time);
            return;
        }

        // int.Parse throws if a button that is not named "SkillButtonN" is ever wired to this
        // handler.
        m_hero.SelectedSkillIndex = int.Parse(UIButton.current.name.Replace("SkillButton", string.Empty)) - 1;

        //Cool Time
        if (m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime)
        {
            if (m_hero.SkillType == "B")
            {
                bool bBuff = false;
                switch (m_hero.Stat)
                {
                    case "D":
                    case "A":
                    case "S":
                    case "C" :
                        bBuff = true;
                        break;
                }

                if (bBuff)
                {
                    m_trgtMon = null;
                    m_trgtSkMon = null;

                    m_navMeshAgent.Stop(true);
                    Debug.Log("UseSkillHandler :: buff : " + m_hero.SelectedSkillIndex);
                }
                else
                {
                    m_hero.SelectedSkillIndex = -1;
                }

                // Outside AutoPlay the attack button is disabled after a "B" skill, even when the
                // Stat check released the lock.
                if (!AutoPlay)
                {
                    SetAttackButton(false);
                }
            }
            //Heal
            else if (m_hero.SkillType == "H")
            {
                m_trgtMon = null;
                m_trgtSkMon = null;

                m_navMeshAgent.Stop(true);
                
                if (!AutoPlay)
                {
                    SetAttackButton(false);
                }
            }
            //Attack
            else if (m_hero.SkillType == "A" 
                || m_hero.SkillType == "T" 
                || m_hero.SkillType == "S" 
                || m_hero.SkillType == "D")
            {
                if (m_trnfTargetPointer != null) Destroy(m_trnfTargetPointer.gameObject);

                GameObject minDistMon = null;
                if (m_trgtMon == null || m_trgtMon.tag != "Monster")
                {
                    minDistMon = GetMinDistMonster();
                }
                else
                {
                    minDistMon = m_trgtMon;
                }
                Debug.Log ("@@@@@@@@@@@@@@@@@@@@@@@@@@@@ : " + minDistMon);
                if (minDistMon != null)
                {
                    IsAttack = false;


                    Debug.Log ("UseSkillHandler :: Set Skill Index -> " + m_hero.SelectedSkillIndex + " : " + Time.time);
                    
                    AttackMonster("S", minDistMon, m_hero.SkillRange);
                    // The attack button is only disabled when a target was found and AttackMonster
                    // was called.
                    if (!AutoPlay)
                    {
                        SetAttackButton(false);
                    }
                }
                else
                {
                    m_hero.SelectedSkillIndex = -1;
                }
            }

            Debug.Log ("UseSkillHandler :: " + m_trgtSkMon + " : " + Time.time);
        }
        else
        {
            m_hero.SelectedSkillIndex = -1;
        }
    }
    
    /// <summary>
    /// Tweens the camera over one second to its initial offset placed above the player's current x
    /// and z. The previous finish delegate is removed before the new one is stored in m_evtDlgt, so
    /// only one ResetCameraHandler runs per tween.
    /// </summary>
    private void SetCameraHandler()
    {
        CameraSmooth camSmt = Camera.main.GetComponent<CameraSmooth>();
        TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
        tp.RemoveOnFinished(m_evtDlgt);
        m_evtDlgt = new EventDelegate(ResetCameraHandler);
        tp.AddOnFinished(m_evtDlgt);
        tp.duration = 1.0f;
        tp.from = Camera.main.transform.position;
        tp.to = camSmt.iniPos + new Vector3(transform.position.x, 0, transform.position.z);
        tp.ResetToBeginning();
        tp.enabled = true;
    }

    /// <summary>
    /// Runs when the camera tween ends. It unregisters itself and clears Focus, which lets
    /// ChangeCharacter run again.
    /// </summary>
    private void ResetCameraHandler()
    {
        TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
        tp.RemoveOnFinished(m_evtDlgt);
        Camera.main.GetComponent<CameraSmooth>().Focus = false;
    }

    /// <summary>
    /// Effect 1 is raised by the attack animation and effect 2 by the skill animation. Both are
    /// ignored once the player is dead or the object is no longer tagged "Player".
    /// </summary>
    public override void AnimationEffectHandler(int nEff)
    {
        Transform trnfEff = null;
        switch (nEff)
        {
        case 1: //Attack
            if (m_bDead) return;
            if (tag != "Player") return;

            // The attack effect only spawns when the player is almost still (agent speed under
            // 0.1) or is in the attack state, and play has not finished.
            if (m_navMeshAgent.velocity.magnitude < 0.1f || IsAttack)
            {
                if (!m_bFinish)
                {
                    if (m_trgtMon != null) transform.LookAt(m_trgtMon.transform.position);
                    
                    Debug.Log(m_hero.AttackEffect.name);
                    m_trnfAtkEff = Instantiate(m_hero.AttackEffect, transform.position, transform.rotation) as Transform;

                    // The effect prefab must have at least one child, or GetChild(0) throws. The
                    // child's NcAttachPrefab speed is matched to the hero's AttackSpeed.
                    Transform trnfAtkPref = m_trnfAtkEff.GetChild(0);
                    if (trnfAtkPref != null)
                    {
                        NcAttachPrefab ncAtchPrf = trnfAtkPref.GetComponent<NcAttachPrefab>();
                        if (ncAtchPrf != null)
                        {
                            ncAtchPrf.m_fPrefabSpeed = m_hero.AttackSpeed;
                        }
                    }

                    // The effect is parented to the character model and destroyed after 2 seconds.
                    m_trnfAtkEff.parent = m_trnfCharEff;
                    Destroy(m_trnfAtkEff.gameObject, 2.0f);

                    if (m_trgtMon != null)
                    {
                        if (m_hero.Projectile != null)
                        {

                            // The projectile starts at the model's "pos_bullet" child, is marked
                            // with Shooter "P" and is pushed along the player's forward axis with
                            // a force of 100.
                            Transform trnfBullet = Instantiate(m_hero.Projectile, 
                                                               m_trnfChar.transform.Find("pos_bullet").position, 
                                                               transform.rotation) as Transform;

                            CProjectile projectile = trnfBullet.GetComponent<CProjectile>();
                            projectile.Shooter = "P";
                            trnfBullet.rigidbody.AddForce(transform.forward * 100.0f);                        
                        }
                    }
                    else
                    {
                        // If there is no target when the swing lands, the effect is removed and
                        // control moves on: GoNext under AutoPlay, otherwise the attack flag is
                        // cleared and IsFinish starts.
                        if (m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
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

            }
            break;

        case 2 : //Skill
            if (m_bDead) return;
            if (tag != "Player") return;
            // The skill effect only plays while a skill is locked in; it replaces any attack
            // effect still showing and lasts 3 seconds.
            if (m_hero.SelectedSkillIndex > -1)
            {
                if (m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
                if (m_hero.SkillEffect != null)
                {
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
    /// Called when an animation ends. "dmg" clears the damage state, and "skill" releases the skill
    /// lock and either continues against the same target or stops attacking.
    /// </summary>
    public override void AnimationEndHandler(string sAni)
    {
        Debug.Log("AnimationEndHandler :: Start : " + Time.time);
        switch (sAni)
        {
        case "atk":
            break;

        case "dmg":
            m_bDamage = false;
            m_animator.SetBool("IsDamage", m_bDamage);
            break;

        case "skill":
            // Under AutoPlay the player is set to move again straight after the skill ends.
            if (AutoPlay)
            {
                IsMove = true;
                m_animator.SetBool("IsMove", IsMove);
                Debug.Log("AnimationEndHandler :: m_bMove = true; : " + Time.time);
            }
            m_hero.SelectedSkillIndex = -1;
            m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
            m_bSkill = false;

            Debug.Log("AnimationEndHandler :: AnimationEndHandler : " + Time.time + ":" + m_animator.GetBool("IsMove") + ":" + m_animator.GetBool("IsAttack"));
            
            // The fight continues only while the skill target still has the "Monster" tag;
            // otherwise the target is dropped and StopAttack is called.
            if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
            {
                Debug.Log ("AnimationEndHandler :: Skill Target Monster is alive. : " + Time.time);
                if (AutoPlay)
                {
                    Debug.Log ("AnimationEndHandler :: GoNext");
                    StartCoroutine("GoNext");
                }
                else
                {
                    StartCoroutine("IsFinish");
                }
            }
            else 
            {
                m_trgtSkMon = null;
                StopAttack();
            }
            break;
        }
    }
    
    /// <summary>
    /// Every press while the game is running adds one to CGameProxy's CriticalCount and refreshes
    /// the critical gauge. The button's current sprite then decides the action: "001_attack_dim"
    /// does nothing, "001_change" switches characters, and any other sprite fires the first queued
    /// skill or, if the queue is empty, a plain attack.
    /// </summary>
    public void OneButtonClickHandler()
    {
        Debug.Log("OneButtonClickHandler : " + Time.time);
        if (!m_bFinish)
        {
            if (!m_bDead)
            {
                //Critical Skill
                CGameProxy.Instance.CriticalCount += 1 ;
                m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

                // The ready effect only shows when the fill is exactly 1; any lower ratio hides
                // it.
                if (m_uiSprtCrt.fillAmount == 1)
                {
                    if (!m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.activeSelf)
                    {
                        m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(true);
                    }
                }
                else
                {
                    m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
                }

                UIButton uiButton = null;
                // The button is read from the UIEventTrigger that fired, so this handler relies on
                // being called from a trigger event.
                if (UIEventTrigger.current != null) uiButton = UIEventTrigger.current.GetComponent<UIButton>();
                if (uiButton.normalSprite == "001_attack_dim") 
                {
                    return;
                }
                if (uiButton.normalSprite == "001_change")
                {
                    ChangeCharactersButton();
                }
                else
                {
                    if (m_hero.SkillSeqList.Count == 0)
                    {
                        // A plain attack only happens outside AutoPlay and only while the attack
                        // button is enabled.
                        if (!AutoPlay && m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
                        {
                            Debug.Log("AttackAttackAttack : " + Time.time);
                            Attack();
                        }
                    }
                    else
                    {
                        UseAutoSkill(m_hero.SkillSeqList[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Showing puts the "001_change" sprite on all four button states. Hiding only acts if the
    /// change sprite is still shown: it clears normalSprite first, because DisplayOneButton returns
    /// early while normalSprite is "001_change".
    /// </summary>
    private void DisplayChangeOneButton(bool bShow)
    {
        if (!m_bFinish)
        {
            if (!m_bDead)
            {

                if (bShow == true)
                {
                    m_uiOnButton.normalSprite = "001_change";
                    m_uiOnButton.pressedSprite = "001_change";
                    m_uiOnButton.hoverSprite = "001_change";
                    m_uiOnButton.disabledSprite = "001_change";
                }
                else
                {
                    if (m_uiOnButton.normalSprite == "001_change")
                    {
                        m_uiOnButton.normalSprite = string.Empty;
                        DisplayOneButton();
                    }
                }
            }
        }
    }
    

    /// <summary>
    /// Redraws the one button when the game is still running and the change sprite is not showing.
    /// With an empty SkillSeqList it shows the dim attack sprite under AutoPlay or when the attack
    /// button is disabled, and the lit attack sprite otherwise. With queued skills it shows the
    /// image of SkillSeqList[0], which is the skill OneButtonClickHandler would fire.
    /// </summary>
    private void DisplayOneButton()
    {
        if (!m_bFinish)
        {
            if (!m_bDead)
            {

                if (m_uiOnButton.normalSprite == "001_change") return;

                if (m_hero.SkillSeqList.Count == 0)
                {
                    if (AutoPlay)
                    {
                        m_uiOnButton.normalSprite = "001_attack_dim";
                        m_uiOnButton.pressedSprite = "001_attack_dim";
                        m_uiOnButton.hoverSprite = "001_attack_dim";
                        m_uiOnButton.disabledSprite = "001_attack_dim";

                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
                        m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
                    }
                    else if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
                    {
                        m_uiOnButton.normalSprite = "001_attack";
                        m_uiOnButton.pressedSprite = "001_attack";
                        m_uiOnButton.hoverSprite = "001_attack";
                        m_uiOnButton.disabledSprite = "001_attack";

                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack";
                        m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
                    }
                    else
                    {
                        m_uiOnButton.normalSprite = "001_attack_dim";
                        m_uiOnButton.pressedSprite = "001_attack_dim";
                        m_uiOnButton.hoverSprite = "001_attack_dim";
                        m_uiOnButton.disabledSprite = "001_attack_dim";

                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
                        m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_uiOnButton.normalSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                    m_uiOnButton.pressedSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                    m_uiOnButton.hoverSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                    m_uiOnButton.disabledSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;

                    m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                    // Only the skill case enables the button here; the attack cases leave
                    // isEnabled as it was and only turn the light effect on or off.
                    m_uiOnButton.isEnabled = true;
                    m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
                }
            }
        }
    }
}
