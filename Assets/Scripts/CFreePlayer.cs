/*
 * Drives the player character in free play, from touch input to nav-mesh movement, targeting,
 * animator state, camera zoom and end of the timed round. Update turns a single touch into a
 * ground move or a monster target (m_trgtMon for attacks, m_trgtSkMon for skills) and then, based
 * on agent velocity and the distance to that target, switches the IsMove, IsAttack and skill
 * animator parameters. Timing, reward totals and mercenary data live on the shared
 * CGameProxy.Instance. StartPlayGameHandler must run before input is accepted, because
 * StartPlayGame is what clears m_bStop. Auto play is handled by coroutines started by name, mainly
 * GoNext and PlayAutoSkill. FixedUpdate fades the scenery between the player and the camera and
 * restores it once it no longer blocks the view.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player 클래스
/// </summary>
/// <remarks>플레이어에 관련된 컨트롤을 제어</remarks>
public partial class CFreePlayer : CCharacter
{
    /// <summary>
    /// 용병 소환
    /// </summary>
    public void Summon()
    {
        // No summon is made once the player is stopped, finished or dead, but the health check
        // below is skipped as well.
        if (m_bStop || m_bFinish || m_bDead)
            return;

        // 소환하려는 용병의 체력이 0보다 크면
        if (CGameProxy.Instance.SummonHeroVO.CurrentHealthPoint > 0)
        {
            // 소환물이 존재하지 않으면
            if (m_smmn == null)
            {
                // 소환물을 생성
                Transform trnfSmmn = Instantiate(Resources.Load("Summon", typeof(Transform)), new Vector3(transform.position.x + 1, 2.8f, transform.position.z - 1), Quaternion.identity) as Transform;

                // The Resources prefab "Summon" is placed one unit right of the player and one
                // unit back, at a fixed height of 2.8, and must carry a CSummon component for the
                // following lines to work.
                m_smmn = trnfSmmn.GetComponent<CSummon>();
                m_smmn.name = "Summon";

                // The shared SummonHeroVO is reset and then handed to the summon, so the summon
                // and CGameProxy refer to the same hero data object.
                CGameProxy.Instance.SummonHeroVO.Init();
                m_smmn.Hero = CGameProxy.Instance.SummonHeroVO;

                // UseMercenaryList and UseMercenaryHeroList are colon-separated strings built in
                // step, and only the first entry has no leading separator; summoning account 12
                // and then account 34 gives "12:34".
                if (CGameProxy.Instance.UseMercenaryList == string.Empty)
                {
                    // MercenaryList[0] is read here, so the list needs at least one entry whenever
                    // a summon is created.
                    CGameProxy.Instance.UseMercenaryList = CGameProxy.Instance.MercenaryList[0].AccountNo.ToString();
                    CGameProxy.Instance.UseMercenaryHeroList = CGameProxy.Instance.MercenaryList[0].HeroNo.ToString();
                }
                else
                {
                    CGameProxy.Instance.UseMercenaryList += ":" + CGameProxy.Instance.MercenaryList[0].AccountNo.ToString();
                    CGameProxy.Instance.UseMercenaryHeroList += ":" + CGameProxy.Instance.MercenaryList[0].HeroNo.ToString();
                }

                // The used mercenary is removed from the front so that the next summon takes the
                // following entry.
                CGameProxy.Instance.MercenaryList.RemoveAt(0);

                // The smoke effect comes from the m_bundleEffs asset bundle, is placed at the
                // summon's pose and is destroyed after one second.
                Transform trnfSmokeEff = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)) as Transform, trnfSmmn.position, trnfSmmn.rotation) as Transform;
                Destroy(trnfSmokeEff.gameObject, 1f);

                // 용병 소환 음악 실행
                PlaySoundHandler(62);

                // Physics.IgnoreLayerCollision applies to the whole project, so every object on
                // the Default layer stops colliding with every object on the Summon layer from
                // this point on.
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Summon"), true);
            }
        }
        else
        {
            // If the summon hero's health is not positive, the reference is only dropped here, and
            // the summon object itself is not destroyed.
            m_smmn = null;
        }

        // This runs whether or not a summon was created above, and it marks the mercenary as used
        // only once.
        if (!CGameProxy.Instance.IsUseMercenary)
        {
            CGameProxy.Instance.IsUseMercenary = true;

            Transform trnfSummonButton = m_trnfUIRoot.Find("Panel/SummonButton");
            trnfSummonButton.GetComponent<UIButton>().enabled = false;
            // The NGUI button component is disabled and also drawn in its Disabled state at once,
            // so it neither reacts nor looks active.
            trnfSummonButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        }
    }

    /// <summary>
    /// 자동 플레이 체크 함수 (코루틴)
    /// </summary>
    /// <returns>타이머</returns>
    private IEnumerator StartPlayGame()
    {
        // A short wait lets the scene finish starting before the "BattleStart" banner is shown.
        yield return new WaitForSeconds(0.1f);

        m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
        // The two-second pause keeps the banner on screen while input is still blocked by m_bStop.
        yield return new WaitForSeconds(2);

        m_uiToggle.enabled = true;
        // Clearing m_bStop opens the input and movement block in Update and lets PlayAutoSkill
        // act.
        m_bStop = false;
        CGameProxy.Instance.IsStart = true;

        // Only auto play starts GoNext here; in manual play the player has to tap a target.
        if (AutoPlay)
            StartCoroutine("GoNext");
    }

    /// <summary>
    /// 자동 플레이 체크 함수 (코루틴)
    /// </summary>
    /// <returns>타이머</returns>
    private IEnumerator StartGame()
    {
        // Unlike StartPlayGame, this sets IsStart and starts GoNext after one second without
        // checking AutoPlay and without clearing m_bStop.
        yield return new WaitForSeconds(1);

        CGameProxy.Instance.IsStart = true;
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// 튜토리얼 자동 플레이 설정 함수
    /// </summary>
    public void StartTutorialPlay()
    {
        // The start banner's label is reused with tutorial text and a larger font; it only shows
        // the banner, and input stays locked until StartPlayGameHandler runs.
        UILabel battleStart = m_trnfUIRoot.Find("GameTextPanel/BattleStart/Label").GetComponent<UILabel>();

        battleStart.fontSize = 50;
        battleStart.text = "Defeat all monsters.";

        m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
    }

    /// <summary>
    /// 튜토리얼 플레이 핸들러 (프리플레이 시작)
    /// </summary>
    public void StartPlayGameHandler()
    {
        // The coroutine is started by its name, so it can also be stopped by that name.
        StartCoroutine("StartPlayGame");
    }

    /// <summary>
    /// Player 소멸자 (플레이어 소멸, 주요 변수 초기화)
    /// </summary>
    void OnDestroy()
    {
        // The shared poison, bleed and fire counters are reset only while the proxy still exists,
        // so the next player starts without them.
        if (CGameProxy.Instance != null)
        {
            CGameProxy.Instance.PoisonCount = 0;
            CGameProxy.Instance.PoisonDamage = 0;
            CGameProxy.Instance.BloodCount = 0;
            CGameProxy.Instance.BloodDamage = 0;
            CGameProxy.Instance.FireCount = 0;
            CGameProxy.Instance.FireDamage = 0;
        }

        // Both lists are set to null after clearing, and Unity calls no further FixedUpdate on a
        // destroyed object, so FixedUpdate will not touch them again.
        m_gmObjHit.Clear();
        m_gmObjHit = null;

        m_gmObjHitSd.Clear();
        m_gmObjHitSd = null;

        Debug.Log("Player Destroy");
    }

    /// <summary>
    /// 자동 스킬 사용 스테이트 체크 함수 (코루틴)
    /// </summary>
    /// <returns>타이머</returns>
    private IEnumerator PlayAutoSkill()
    {
        // The loop runs until the coroutine is stopped or the object is destroyed, and it checks
        // once after each random wait.
        while (true)
        {
            // Each wait lasts between 0.5 and 1.0 seconds, so the auto-skill checks do not fall on
            // a fixed rhythm.
            float fRnd = Random.Range(0.5f, 1.0f);
            yield return new WaitForSeconds(fRnd);

            if (AutoPlay && !m_bFever && !m_bStop && !m_bDead && !m_bFinish && !m_bStop)
            {
                // On the first pass after m_bStart is set, one random skill index is tried; the
                // integer Random.Range excludes its upper bound, so with 3 skills it picks 0, 1 or
                // 2. On later passes every skill index is tried in order.
                if (m_bStart)
                {
                    int nRnd = Random.Range(0, m_hero.SkillList.Count);
                    m_bStart = false;

                    UseAutoSkill(nRnd);
                }
                else
                {
                    for (int i = 0; i < m_hero.SkillList.Count; i++)
                    {
                        UseAutoSkill(i);
                    }
                }
            } 
        }
    }

    /// <summary>
    /// 플레이어 매 프레임 체크 함수
    /// </summary>
    void Update()
    {
#region CHAR_CONTROL
        // The position is read once per frame, and all distance checks below use this cached
        // value.
        Vector3 v3PlayerPos = transform.position;

        // 카메라 줌 쓰러시 [S]
        if (Input.touchCount > 1 || (m_bTouchZoom && m_nTFingerCnt > Input.touchCount))
        {
            // Two or more fingers, or lifting fingers during a zoom, keep zoom mode on and record
            // the current finger count; after two fingers, lifting one leaves zoom mode on with a
            // count of 1.
            m_nTFingerCnt = Input.touchCount;

            m_bTouchZoom = true;
        }
        // When the last finger leaves after a zoom gesture, zoom mode ends and the camera is told
        // to zoom back out.
        if (m_bTouchZoom && Input.touchCount == 0)
        {
            m_bTouchZoom = false;

            m_bZoomOut = true;
        }
        // 카메라 줌 쓰러시 [E]

        // 캐릭터 이동, 스킬 사용 관련 타겟 설정 [S]
        if (!m_bDead && !m_bFinish && !m_bStop)
        {
            bool bIsButton = false;
            RaycastHit hit;

            // 캐릭터 이동 (Input.GetMouseButton(m_nMouseTyp) -> Input.mousePosition : IOS 더블 터치 이슈 및 마우스로 이동하는 기능을 제거하기 위함)
            if (Input.touchCount == 1 && !m_bTouchZoom && UICamera.hoveredObject == null)
            {
                // UI Camera를 기준으로는 버튼이 아니지만 카메라 시야 각도의 영향을 받을 수도 있으므로 한번 더 확인
                // 게임 시작 전에 Panel의 Collider 및 버튼의 Collider 체크를 하기때문에 구에 카메라가 차이가 많지 않으면 큰 문제가 되지 않을것 같기는 함
                Ray camRayUI = camUI.ScreenPointToRay(Input.mousePosition);

                // The UI camera ray is checked first; if it hits a collider tagged "Button", the
                // world ray below is skipped so the tap does not also move the player.
                if (Physics.Raycast(camRayUI, out hit, 100))
                {
                    if (hit.collider.tag == "Button")
                    {
                        bIsButton = true;
                    }
                }

                // The world ray from the main camera reaches 100 units, so taps on anything
                // farther away are ignored.
                Ray camRay = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (!bIsButton && Physics.Raycast(camRay, out hit, 100))
                {
                    // The target keeps the player's own height, so only the tapped x and z are
                    // used.
                    m_v3TargetPoint = new Vector3(hit.point.x, v3PlayerPos.y, hit.point.z);

                    if (hit.collider.tag == "Floor" ||
                        hit.collider.tag == "Warp" ||
                        hit.collider.tag == "Trap" ||
                        hit.collider.tag == "Trans")
                    {
                        if (hit.collider.tag == "Trans")
                        {
                            // A "Trans" surface is looked through: every hit along the ray is
                            // checked for a monster (a collider whose parent is tagged "Monster")
                            // or for the floor behind it.
                            RaycastHit[] hits = Physics.RaycastAll(camRay, 100);

                            foreach (RaycastHit hitTarget in hits)
                            {
                                if (hitTarget.collider.transform.parent != null &&
                                    hitTarget.collider.transform.parent.tag == "Monster")
                                {
                                    // Only a monster that is not already the attack target starts
                                    // a new attack.
                                    if (m_trgtMon != hitTarget.collider.transform.parent.gameObject)
                                    {
                                        if (!AutoPlay)
                                            SetAttackButton(false);

                                        AttackMonster("A", hitTarget.collider.transform.parent.gameObject, m_hero.AttackRange);
                                        // Returning here ends the whole Update for this frame, so
                                        // the reward transfer, zoom, timer and animator-speed
                                        // steps below are skipped for this frame.
                                        return;
                                    }
                                }
                                else if (hitTarget.collider.tag == "Floor")
                                {
                                    m_v3TargetPoint = new Vector3(hitTarget.point.x, v3PlayerPos.y, hitTarget.point.z);

                                    if(!AutoPlay)
                                    {
                                        SetAttackButton(true);
                                    }
                                }    
                            }    
                        }
                        else
                        {
                            if(!AutoPlay)
                            {
                                SetAttackButton(true);
                            }
                        }
                        
                        // A ground tap cancels both targets and the selected skill, and sets
                        // SkillIdx to -1 in the animator so no skill animation is chosen.
                        m_trgtMon = null;
                        m_trgtSkMon = null;

                        IsAttack = false;
                        m_bDamage = false;
                        m_hero.SelectedSkillIndex = -1;

                        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                        m_bSkill = false; 

                        Debug.Log("++++++++++++++++>>>>>>> " + m_hero.SelectedSkillIndex);

                        // 타겟이 설정이 되면 현재는 어떤 경로라도 감지하여 이동하는 구조(m_navMeshAgent.destination가 최종 목표지점을 가리킴)
                        if (m_trnfAtkEff != null)
                        {
                            Destroy(m_trnfAtkEff.gameObject);
                        }

                        if (m_trnfMonSel != null)
                        {
                            Destroy(m_trnfMonSel.gameObject);
                        }

                        // The path is computed before moving; only a complete path changes the
                        // destination, while a partial or invalid one removes the marker and
                        // leaves the agent's earlier destination as it was.
                        NavMeshPath navPath = new NavMeshPath();

                        m_navMeshAgent.CalculatePath(m_v3TargetPoint, navPath);
                        if (navPath.status == NavMeshPathStatus.PathComplete)
                        {
                            m_navMeshAgent.SetDestination(m_v3TargetPoint);
                            // A ground move stops 0.5 units from the tapped point.
                            m_navMeshAgent.stoppingDistance = 0.5f;

                            if (m_smmn != null)
                            {
                                // The summon follows the player's destination; ground moves pass
                                // true here, while monster chases below pass false.
                                m_smmn.Run(m_navMeshAgent.destination, true);
                            }

                            if (m_trnfTargetPointer == null)
                            {
                                // One target-pointer marker is created and then only moved, until
                                // a stop or a failed path destroys it.
                                m_trnfTargetPointer = Instantiate(m_trnfTargetPointerPrf, m_v3TargetPoint, Quaternion.identity) as Transform;
                            }
                            else
                            {
                                m_trnfTargetPointer.position = m_v3TargetPoint;
                            }
                        }
                        else if (navPath.status == NavMeshPathStatus.PathInvalid)
                        {
                            Debug.Log("NavMeshPathStatus.PathInvalid : " + Time.time);

                            if (m_trnfTargetPointer != null)
                            {
                                Destroy(m_trnfTargetPointer.gameObject);
                            }
                        }
                        else if (navPath.status == NavMeshPathStatus.PathPartial)
                        {
                            Debug.Log("NavMeshPathStatus.PathPartial : " + Time.time);

                            if (m_trnfTargetPointer != null)
                            {
                                Destroy(m_trnfTargetPointer.gameObject);
                            }
                        }

                        Debug.Log("Step0 : " + m_v3TargetPoint);
                    }
                    else if ((hit.collider.transform.parent != null &&
                            hit.collider.transform.parent.tag == "Monster") &&
                            m_trgtMon != hit.collider.transform.parent.gameObject)
                    {
                        // Tapping a monster directly (a collider whose parent is tagged "Monster")
                        // sets it as the attack target, and the summon is sent to the destination
                        // that AttackMonster picked.
                        AttackMonster("A", hit.collider.transform.parent.gameObject, m_hero.AttackRange);

                        if (m_smmn != null)
                        {
                            m_smmn.Run(m_navMeshAgent.destination, false);
                        }
                        
                    }
                }
            }

            // 타겟이 설정되면 타겟의 위치로 이동
            if (m_navMeshAgent.velocity.magnitude > 0.1f)
            {
                // 이동 상태 스테이트로 이동
                if (!IsMove)
                {                    
                    // These flags are reset only on the first moving frame; the same writes repeat
                    // below on every moving frame.
                    IsAttack = false;
                    m_bDamage = false;
                    IsMove = true;
                    m_animator.SetBool("IsMove", IsMove);
                    m_animator.SetBool("IsDamage", m_bDamage);
                }

                if (m_trnfRunEff == null)
                {
                    // The run effect appears one unit in front of the player, and LateUpdate keeps
                    // it at the player's x and z.
                    m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3PlayerPos + transform.forward, Quaternion.identity) as Transform;
                }

                // 타겟으로부터 스킬 사용 거리판단 확인
                if ((m_trgtSkMon != null && m_trgtSkMon.tag == "Monster"))
                {
                    // While moving toward a skill target, the destination is moved to the
                    // monster's current position until the player is within SkillRange plus the
                    // monster's ReviseRange; with SkillRange 3 and ReviseRange 1, the chase stops
                    // at 4 units.
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        CFreeMonster monster = m_trgtSkMon.GetComponent<CFreeMonster>();

                        // Both this and the stoppingDistance below use the same combined range, so
                        // the agent stops where the skill check is met.
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3PlayerPos) > m_hero.SkillRange + monster.ReviseRange)
                        {
                            m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                            m_navMeshAgent.stoppingDistance = m_hero.SkillRange + monster.ReviseRange;

                            if (m_smmn != null)
                            {
                                m_smmn.Run(m_navMeshAgent.destination, false);
                            }
                        }  
                        else
                        {
                            m_navMeshAgent.Stop(true);
                        }
                    }
                }
                // 타겟으로부터 공격 거리판단 확인
                else if ((m_trgtMon != null && m_trgtMon.tag == "Monster"))
                {
                    // An attack target is chased the same way, using AttackRange plus ReviseRange.
                    CFreeMonster monster = m_trgtMon.GetComponent<CFreeMonster>();

                    if (Vector3.Distance(m_trgtMon.transform.position, v3PlayerPos) > m_hero.AttackRange + monster.ReviseRange)
                    {
                        m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                        m_navMeshAgent.stoppingDistance = m_hero.AttackRange + monster.ReviseRange;

                        if (m_smmn != null)
                        {
                            m_smmn.Run(m_navMeshAgent.destination, false);
                        }                           
                    }
                    else
                    {
                        m_navMeshAgent.Stop(true);
                    }
                }

                // While the agent is still moving, attack and damage stay off, even when the
                // target is already in range.
                IsAttack = false;
                m_bDamage = false;
                IsMove = true;
                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsAttack", IsAttack);
                m_animator.SetBool("IsDamage", m_bDamage);
            }
            else
            {
                if (IsMove)
                {
                    // On the first still frame after moving, the run effect and the target pointer
                    // are removed.
                    if (m_trnfRunEff != null)
                    {
                        Destroy(m_trnfRunEff.gameObject);  
                    }
                    if (m_trnfTargetPointer != null)
                    {
                        Destroy(m_trnfTargetPointer.gameObject);
                    }
                }

                // 타겟으로부터 스킬 사용 거리판단 확인
                if ((m_trgtSkMon != null && m_trgtSkMon.tag == "Monster"))
                {
                    // The skill fires once the player is within SkillRange plus ReviseRange plus
                    // 0.5; with 3 and 1 that means within 4.5 units.
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        CFreeMonster monster = m_trgtSkMon.GetComponent<CFreeMonster>();
                        
                        // 스킬 사용 거리 만족 시 공격 사용
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3PlayerPos) <= m_hero.SkillRange + monster.ReviseRange + 0.5f && m_hero.SelectedSkillIndex > -1)
                        {
                            // targetobject를 바라본다.
                            transform.LookAt(m_trgtSkMon.transform.position);

                            m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                            m_bSkill = true;

                            // The camera zooms in only for monsters whose type is not "X" and for
                            // heroes with an AttackRange below 5.
                            if (monster.type != "X" && m_hero.AttackRange < 5)
                            {
                                m_bZoomIn = true;
                                m_bZoomOut = false;
                            }
                        }
                    }
                }
                // 타겟으로부터 공격 거리판단 확인 
                else if ((m_trgtMon != null && m_trgtMon.tag == "Monster"))
                {
                    CFreeMonster monster = m_trgtMon.GetComponent<CFreeMonster>();
                    
                    // 공격 사용 거리 만족 시 공격 사용
                    if (Vector3.Distance(m_trgtMon.transform.position, v3PlayerPos) <= m_hero.AttackRange + monster.ReviseRange + 0.5f && !IsAttack)
                    {
                        // targetobject를 바라본다.
                        transform.LookAt(m_trgtMon.transform.position);
                        
                        IsMove = false;
                        IsAttack = true;
                        m_animator.SetBool("IsAttack", IsAttack);
                        m_animator.SetBool("IsMove", IsMove);

                        if (monster.type != "X" && m_hero.AttackRange < 5)
                        {
                            m_bZoomIn = true;
                            m_bZoomOut = false;
                        }
                    }
                }
                // 몬스터 타겟인 상태로 스킬 버튼을 눌르지 않은 상태의 경우
                else
                {
                    // If a skill is selected but no skill target exists, the skill animation
                    // starts once; m_bSkill blocks it from restarting every frame.
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        if (!m_bSkill)
                        {
                            Debug.Log("StartStartStartStartStartXXXXXXXXXXXXXXXXXXXXXXX : " + Time.time + ":" + m_hero.SelectedSkillIndex + ":" + m_bMove + ":" + m_bAttack);

                            IsMove = false;
                            m_animator.SetBool("IsMove", IsMove);

                            m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                            m_bSkill = true;
                        }

                    }
                    else
                    {
                        // 캐릭터가 이동 상태이면 다음 몹이 있는지 체크
                        if (AutoPlay)
                        {
                            // IsMove is set to false right below, so the first branch starts
                            // GoNext only on the frame the player stops moving.
                            if (IsMove)
                            {
                                Debug.Log("Update :: GoNext");
                                StartCoroutine("GoNext");
                            }
                            else
                            {
                                // A selection marker left with no target means the target was
                                // lost, so the marker is removed and auto play looks for the next
                                // monster.
                                if (m_trnfMonSel != null)
                                {
                                    Destroy(m_trnfMonSel.gameObject);

                                    Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
                                    StartCoroutine("GoNext");
                                }
                            }
                        }

                        // 캐릭터를 정지 상태로 만든다.
                        IsMove = false;

                        m_animator.SetBool("IsMove", IsMove);
                    }  
                }
            }
        }

        if (!m_bDead && !m_bFinish)
        {
            // Once PlayTime passes TimeAttack, the round ends: debuffs, fever, warning panels and
            // movement are cleared, and m_bFinish keeps both this block and the input block above
            // from running again.
            if (CGameProxy.Instance.PlayTime > CGameProxy.Instance.TimeAttack)
            {
                m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;

                RemoveDebuff();

                RemoveFever();

                m_trnfDanger.gameObject.SetActive(false);

                m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
                
                m_trnfFever.gameObject.SetActive(false);

                m_navMeshAgent.Stop(true);

                m_bFinish = true;

                IsMove = false;
                IsAttack = false;

                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsAttack", IsAttack);
                m_animator.SetBool("IsFinish", m_bFinish);

                m_trgtMon = null;
                m_trgtSkMon = null;

                if (m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }

                CGameProxy.Instance.IsStart = false;
                
                // The finishing message is started by name with the argument 2.
                StartCoroutine("DisplayMessage", 2);
            }
            else if ((int)(CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime) == (int)15)
            {
                // The casts cut off the fraction, so this is called on every frame while 15 to
                // just under 16 seconds remain; for example, 180 - 164.3 = 15.7 becomes 15.
                DisplayHurryup();
            }
        }

        // The selection marker follows the current target at one unit above it, and a skill target
        // is faced only within its plain range, with no 0.5 margin here.
        if ((m_trgtSkMon != null && m_trgtSkMon.tag == "Monster"))
        {
            if (m_trnfMonSel != null)
            {
                m_trnfMonSel.transform.position = new Vector3(m_trgtSkMon.transform.position.x, m_trgtSkMon.transform.position.y + 1, m_trgtSkMon.transform.position.z);
            }

            if (m_hero.SelectedSkillIndex > -1)
            {
                CFreeMonster monster = m_trgtSkMon.GetComponent<CFreeMonster>();

                // 스킬의 사거리 범위 안에 들어오면 감지
                if (Vector3.Distance(m_trgtSkMon.transform.position, v3PlayerPos) <= m_hero.SkillRange + monster.ReviseRange)
                {
                    // targetobject를 바라본다.
                    transform.LookAt(m_trgtSkMon.transform.position);
                }
            }
        }
        else if ((m_trgtMon != null && m_trgtMon.tag == "Monster"))
        {
            if (m_trnfMonSel != null)
            {
                m_trnfMonSel.transform.position = new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1, m_trgtMon.transform.position.z);
            }
        }
#endregion
        // These per-frame button, item and summon checks run even after the game has finished.
        CheckSkillButton();
        CheckChangeCharacterButtons();
        CheckActiveItem();
        CheckSummonTime();

        // Pending gold moves into TempGold at 10 per frame while more than 10 remain, then 1 per
        // frame; 25 arrives as 10, 10, 1, 1, 1, 1, 1 over seven frames.
        if (m_nGold > 0)
        {
            if (m_nGold > 10)
            {
                m_nGold -= 10;
                CGameProxy.Instance.TempGold += 10;
            }
            else
            {
                m_nGold -= 1;
                CGameProxy.Instance.TempGold += 1;
            }
            
            // The format "###,##0" adds thousands separators and shows "0" for zero.
            m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("###,##0");
        }

        // Jewels move to TempJewel at the same 10-then-1 rate per frame.
        if (m_nJewel > 0)
        {
            if (m_nJewel > 10)
            {
                m_nJewel -= 10;
                CGameProxy.Instance.TempJewel += 10;
            }
            else
            {
                m_nJewel -= 1;
                CGameProxy.Instance.TempJewel += 1;
            }
            
            m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("###,##0");
        }

        // Gold keys, silver keys and bronze keys below each drain into their own CGameProxy total
        // in the same way.
        if (m_nGdKey > 0)
        {
            if (m_nGdKey > 10)
            {
                m_nGdKey -= 10;
                CGameProxy.Instance.TempGdKey += 10;
            }
            else
            {
                m_nGdKey -= 1;
                CGameProxy.Instance.TempGdKey += 1;
            }

            m_uiLblDropGdKey.text = CGameProxy.Instance.TempGdKey.ToString("###,##0");
        }

        if (m_nSvKey > 0)
        {
            if (m_nSvKey > 10)
            {
                m_nSvKey -= 10;
                CGameProxy.Instance.TempSvKey += 10;
            }
            else
            {
                m_nSvKey -= 1;
                CGameProxy.Instance.TempSvKey += 1;
            }

            m_uiLblDropSvKey.text = CGameProxy.Instance.TempSvKey.ToString("###,##0");
        }

        if (m_nBrKey > 0)
        {
            if (m_nBrKey > 10)
            {
                m_nBrKey -= 10;
                CGameProxy.Instance.TempBrKey += 10;
            }
            else
            {
                m_nBrKey -= 1;
                CGameProxy.Instance.TempBrKey += 1;
            }
            
            m_uiLblDropBrKey.text = CGameProxy.Instance.TempBrKey.ToString("###,##0");
        }

        // Zooming in lowers the field of view by m_fInRatio on each frame, so its speed depends on
        // frame rate; from 60 with a minimum of 40 and a step of 3, it goes 57 down to 42, and
        // then 39 is clamped to 40, which ends the zoom.
        if (m_bZoomIn)
        {
            if (Camera.main.fieldOfView > m_fMinFOV)
            {
                Camera.main.fieldOfView -= m_fInRatio;

                if (Camera.main.fieldOfView < m_fMinFOV)
                {
                    Camera.main.fieldOfView = m_fMinFOV;

                    m_bZoomIn = false;
                }
            }
            else
            {
                m_bZoomIn = false;
            }
        }

        // Zooming out mirrors this, raising the field of view by m_fOutRaio up to m_fMaxFOV.
        if (m_bZoomOut)
        {
            if (Camera.main.fieldOfView < m_fMaxFOV)
            {
                Camera.main.fieldOfView += m_fOutRaio;

                if (Camera.main.fieldOfView > m_fMaxFOV)
                {
                    Camera.main.fieldOfView = m_fMaxFOV;

                    m_bZoomOut = false;
                }
            }
            else
            {
                m_bZoomOut = false;
            }
        }

        // Below 15 seconds left, the timer text is wrapped in NGUI color tags that make it red.
        if (CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime < 15)
        {
            m_lblTimer.text = "[FF0000]" + CGameProxy.Instance.PlayRemainTime + "[-]";
        }
        else
        {
            m_lblTimer.text = CGameProxy.Instance.PlayRemainTime;
        }

        // The timer label's parent holds the progress slider, which is set from TimeProgress.
        m_lblTimer.transform.parent.GetComponent<UISlider>().value = CGameProxy.Instance.TimeProgress;

        // Animator speed follows the current state: the attack state plays at 1 plus the
        // attack-speed buff (0.2 gives 1.2), the move state also sets the agent speed to
        // MoveSpeed, and every other state plays at 1.
        AnimatorStateInfo animationState = m_animator.GetCurrentAnimatorStateInfo(0);

       if (animationState.nameHash == m_nAtkState)
       {
           m_animator.speed = 1 + m_hero.TotalBuffAttackSpeed;
       }
       else if (animationState.nameHash == m_nMvState)
       {
           m_navMeshAgent.speed = m_hero.MoveSpeed;
           m_animator.speed = 1 + m_hero.TotalBuffMoveSpeed;
       }
       else
       {
           m_animator.speed = 1;
       }
    }

    /// <summary>
    /// 플레이어 Late Update 함수
    /// </summary>
    void LateUpdate()
    {
        // LateUpdate runs after movement, so the HP bar, run effect and text follow the player's
        // final x and z for the frame while keeping their own height.
        Vector3 v3PlayerPos = transform.position;

        if (m_trnfHpBar != null)
        {
            m_trnfHpBar.transform.position = new Vector3(v3PlayerPos.x, m_trnfHpBar.position.y, v3PlayerPos.z);
        }

        if (m_trnfRunEff != null)
        {
            m_trnfRunEff.transform.position = new Vector3(v3PlayerPos.x, m_trnfRunEff.position.y, v3PlayerPos.z);
        }

        if (m_trnfTxt != null)
        {
            // The text is placed one unit above the character's "pos_top" child.
            m_trnfTxt.position = new Vector3(v3PlayerPos.x, m_trnfChar.Find("pos_top").position.y + 1, v3PlayerPos.z);
        }
    }

    /// <summary>
    /// 플레이어 Fixed Update
    /// </summary>
    /// <remarks>몬스터에게 가려지는 기능 제거</remarks>
    void FixedUpdate()
    {
        Vector3 v3PlayerPos = transform.position;
#region CAMERA_OBJECT_HITTER
        // 앞에 있는 물체 투명화 시작 [S]
        Ray ray = new Ray(v3PlayerPos + transform.forward, (Camera.main.transform.position - v3PlayerPos));
        RaycastHit[] hits;

        // DrawRay is visible only in the editor's Scene view.
        Debug.DrawRay(ray.origin, ray.direction * Vector3.Distance(v3PlayerPos, Camera.main.transform.position), Color.red);

        hits = Physics.RaycastAll(ray, 100);

        {
            for (int i = 0; i < hits.Length; i++)
            {
                // Objects tagged "Character" are never faded.
                if (hits[i].collider.tag != "Character")
                {
                    // 이전에 충돌된 오브젝트인지를 체크하여 관련 내용이 리스트에 없으면 투명 처리
                    bool bHited = false;

                    // A collider already in m_gmObjHit is skipped, so each blocking object is
                    // faded only once.
                    for (int j = 0; j < m_gmObjHit.Count; j++)
                    {
                        if (hits[i].collider.gameObject == m_gmObjHit[j])
                        {
                            bHited = true;
                            break;
                        }
                    }

                    if (!bHited)
                    {
                        // Only objects with a MeshRenderer are faded; the original shader is
                        // stored in m_gmObjHitSd at the same index as the object in m_gmObjHit, so
                        // the two lists must stay in step.
                        string szChgSdName = "Transparent/Diffuse";

                        MeshRenderer mr = hits[i].collider.gameObject.GetComponent<MeshRenderer>();
                        if (mr != null)
                        {
                            // In Unity, Renderer.material returns this renderer's own material
                            // instance, so only this object's look changes.
                            m_gmObjHitSd.Add(mr.material.shader);
                            mr.material.shader = Shader.Find(szChgSdName);
                            // Render queue 2500 is set on the first material, and the _Color alpha
                            // is set to 0.3 when the shader has that property.
                            mr.materials[0].renderQueue = 2500;

                            // 투명 처리
                            if (mr.material.HasProperty("_Color"))
                            {
                                Color col = mr.material.GetColor("_Color");
                                mr.material.SetColor("_Color", new Color(col.r, col.g, col.b, 0.3f));
                            }

                            m_gmObjHit.Add((GameObject)hits[i].collider.gameObject);

                            Debug.Log("ADD hit.collider.gameObject : " + hits[i].collider.gameObject);
                        }
                    }
                }
            }
        }

        // The count is taken once, and each pass checks only the front entry; if it is still hit,
        // nothing changes on that pass, so with list [A, B] and only A hit, B stays faded this
        // frame.
        int nHitCnt = m_gmObjHit.Count;
        for (int i = 0; i < nHitCnt; i++)
        {
            // 현재 캐릭터랑 카메라 사이의 물체가 아니게 되면 
            bool bEquilib = false;

            for (int j = 0; j < hits.Length; j++)
            {
                if (m_gmObjHit[0] == hits[j].collider.gameObject)
                {
                    bEquilib = true;
                    break;
                }
            }

            if (!bEquilib)
            {
                // 이전 쉐이더로 되돌린다.
                Debug.Log("Recovery Shader : " + m_gmObjHitSd[0].name);

                MeshRenderer mr = m_gmObjHit[0].GetComponent<MeshRenderer>();

                mr.material.shader = m_gmObjHitSd[0];

                // The shader is always restored, but alpha is set back to 1 only when the stored
                // shader is "Transparent/Cutout/Diffuse".
                if (m_gmObjHitSd[0].name == "Transparent/Cutout/Diffuse")
                {
                    if (mr.material.HasProperty("_Color"))
                    {
                        Color col = mr.material.GetColor("_Color");
                        mr.material.SetColor("_Color", new Color(col.r, col.g, col.b, 1));
                    }
                }

                // The front entries of both lists are removed together so the shader list stays
                // matched to the object list.
                m_gmObjHit.RemoveAt(0);
                m_gmObjHitSd.RemoveAt(0);
            }
        }
#endregion
    }

    /// <summary>
    /// 몬스터를 공격하는 코드
    /// </summary>
    /// <param name="sTyp">스킬, 공격 설정 String</param>
    /// <param name="gmObj">타겟 설정 GameObject</param>
    /// <param name="fRng">타겟의 사거리 Float</param>
    private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
    {
        Debug.Log("AttackMonster");

        // "A" sets the normal attack target through the TargetMonster property; any other type
        // sets the skill target and passes it to the summon too.
        if (sTyp == "A")
        {
            TargetMonster = gmObj;
        }
        else
        {
            m_trgtSkMon = gmObj; // 스킬로 공격받을 몬스터
            
            if (m_smmn != null)
            {
                m_smmn.TargetMonster = m_trgtSkMon;
            }
        }

        //몬스터 이펙트 제어
        if (m_trnfMonSel == null)
        {
            // One selection marker is created and then reused, placed one unit above the chosen
            // monster.
            m_trnfMonSel = Instantiate(m_trnfMonSelPrf, new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1, gmObj.transform.position.z), Quaternion.identity) as Transform;
        }
        else
        {
            m_trnfMonSel.position = new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1, gmObj.transform.position.z);
        }

        CFreeMonster monster = gmObj.GetComponent<CFreeMonster>();

        // 공격 타겟에게 이동하여 공격
        if (Vector3.Distance(gmObj.transform.position, transform.position) > fRng + monster.ReviseRange)
        {
            IsMove = true;
            
            Debug.Log("AttackMonster :: Run go monster " + Time.time);

            m_animator.SetBool("IsMove", IsMove);
            m_navMeshAgent.SetDestination(gmObj.transform.position);
            m_navMeshAgent.stoppingDistance = fRng;

            if (m_smmn != null)
            {
                m_smmn.Run(m_navMeshAgent.destination, false);
            }
        }
        // 공격
        else
        {            
            // Already in range: the agent stops, the player faces the monster, and m_bMove is
            // cleared for the animator, not the IsMove property.
            m_navMeshAgent.Stop(true);

            Debug.Log("AttackMonster :: Stop to attack " + Time.time);

            transform.LookAt(gmObj.transform.position);
            m_bMove = false;
            m_animator.SetBool("IsMove", m_bMove);
        }
    }

    /// <summary>
    /// 타겟 제거 함수
    /// </summary>
    public void StopAttack()
    {
        // Both targets and their markers are cleared at once, whichever kind of attack was
        // running.
        m_trgtMon = null;
        m_trgtSkMon = null;

        if (m_trnfMonSel != null)
        {
            Destroy(m_trnfMonSel.gameObject);
        }

        if (m_trnfAtkEff != null)
        {
            Destroy(m_trnfAtkEff.gameObject);
        }

        if (!m_bFinish && !m_bDead)
        {
            // Auto play with no selected skill moves on to the next monster; otherwise attack is
            // turned off and the IsFinish coroutine is started by name.
            if (m_hero.SelectedSkillIndex == -1 && AutoPlay)
            {            
                Debug.Log("StopAttack :: GoNext");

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
