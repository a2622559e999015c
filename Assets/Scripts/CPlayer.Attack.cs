/*
 * Drives the player character during play: touch input, pathing, targeting, starting attacks and
 * skills, the time limit, camera zoom, fading geometry that blocks the camera, and reward
 * counters. Update reads taps and turns them into nav-mesh destinations or monster targets through
 * AttackMonster. It then decides each frame whether the character is chasing, attacking, using a
 * skill or idle, and in auto play it hands control back to the GoNext coroutine. FixedUpdate keeps
 * two parallel lists of faded objects and their saved shaders, and OnDestroy empties them. Gold
 * and jewel rewards are queued in m_nGold and m_nJewel and counted into the shared CGameProxy
 * totals a little each frame.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public partial class CPlayer : CCharacter
{
	/// <summary>
	/// Starts a round: clears the stop flag, marks the shared proxy as started, starts the GoNext
	/// coroutine only in auto play, and enables the toggle.
	/// </summary>
	public void StartPlayGameHandler() {
        m_bStop = false;

		CGameProxy.Instance.IsStart = true;

		if (AutoPlay) {
    		StartCoroutine ("GoNext");
        }

        m_uiToggle.enabled = true;
	}

	/// <summary>
	/// Resets the proxy's poison, blood and fire counters so the next player does not inherit them,
	/// then empties and drops the faded-object lists that FixedUpdate uses.
	/// </summary>
	void OnDestroy() {
		CGameProxy.Instance.PoisonCount = 0;
		CGameProxy.Instance.PoisonDamage = 0;

		CGameProxy.Instance.BloodCount = 0;
		CGameProxy.Instance.BloodDamage = 0;

		CGameProxy.Instance.FireCount = 0;
		CGameProxy.Instance.FireDamage = 0;

		m_gmObjHit.Clear();
		m_gmObjHit = null;

		m_gmObjHitSd.Clear();
		m_gmObjHitSd = null;

		Debug.Log("Player Destroy");
	}

    /// <summary>
    /// Endless coroutine that fires skills in auto play every 0.5 to 1 second. It does nothing
    /// while fever, stop, death or finish is set. While m_bStart is set, one random skill is used
    /// and the flag is cleared. After that, each pass tries every skill index in order.
    /// </summary>
    IEnumerator PlayAutoSkill() {
        while (true) {
			//-------------------------------------------------------------
			// auto play start

			float fRnd = Random.Range(0.5f, 1.0f);
			yield return new WaitForSeconds(fRnd);

            if (AutoPlay) {
    			if (!m_bFever && !m_bStop && !m_bDead && !m_bFinish && !m_bStop) {
    				if (!m_bStart) {
    					for (int i=0; i<m_hero.SkillList.Count; i++) {
    						UseAutoSkill(i);
    					}
    				} else {
    					// Random.Range with ints excludes the upper bound, so with three skills
    					// nRnd is 0, 1 or 2.
    					int nRnd = Random.Range(0, m_hero.SkillList.Count);
    					m_bStart = false;
    					UseAutoSkill(nRnd);
    				}
    			}
            }
			// auto play end
			//-------------------------------------------------------------
		}
	}

    void Update()
    {
        Vector3 v3CharPos = transform.position;

		// Zoom Out
		if (Input.touchCount > 1 || (m_bTouchZoom && m_nTFingerCnt > Input.touchCount)) {
			m_nTFingerCnt = Input.touchCount;
			m_bTouchZoom = true;
		}

		// Lifting the last finger after a pinch ends pinch mode and starts a zoom back out to
		// m_fMaxFOV.
		if (m_bTouchZoom && Input.touchCount == 0) {
			m_bTouchZoom = false;
			m_bZoomOut = true;
		}

        if (!m_bDead && !m_bFinish && !m_bStop) {
    		// A single tap counts only when the UI camera reports no hovered object and, just
    		// below, when the UI ray does not hit a collider tagged "Button".
    		if (Input.touchCount == 1 && !m_bTouchZoom && UICamera.hoveredObject == null) {
    			bool bBtn = false;	
    			
    			Ray rayUI = camUI.ScreenPointToRay(Input.mousePosition);
    			RaycastHit hitUI;

    			if (Physics.Raycast (rayUI, out hitUI, 100.0f)) {
    				if (hitUI.collider.tag == "Button") {
    					bBtn = true;
                    }
                }

    			Ray rayMain = Camera.main.ScreenPointToRay(Input.mousePosition);
    			RaycastHit hitMain;

    			if (!bBtn && Physics.Raycast (rayMain, out hitMain, 100.0f)) {
                    // The target keeps the character's own height, so only the hit's x and z are
                    // used.
                    m_v3TargetPoint = new Vector3(hitMain.point.x, v3CharPos.y, hitMain.point.z);
                    if (hitMain.collider.tag == "Floor" || hitMain.collider.tag == "Warp" || hitMain.collider.tag == "Trap" ||
                        hitMain.collider.tag == "Trans") {

                        // A "Trans" collider does not stop the search. Every hit along the ray is
                        // checked in array order. A monster other than the current target is
                        // attacked at once, and Update returns for this frame. A floor hit moves
                        // the walk target to that floor point.
                        if (hitMain.collider.tag == "Trans") {
                            RaycastHit[] hits;
                            hits = Physics.RaycastAll(rayMain, 100.0f);
                            foreach (RaycastHit rayhit in hits) {
                                if (rayhit.collider.transform.root.tag == "Monster") {
                                    if (m_trgtMon != rayhit.collider.transform.root.gameObject) {
				                        if (!AutoPlay) {
            					            SetAttackButton(false);
                                        }
                                        AttackMonster("A", rayhit.collider.transform.root.gameObject, m_hero.AttackRange);
                                        return;
                                    }
                                } else if (rayhit.collider.tag == "Floor") {
                                    m_v3TargetPoint = new Vector3(rayhit.point.x, v3CharPos.y, rayhit.point.z);
                                    if (!AutoPlay) {
                                        SetAttackButton(true);
                                    }
                                }
                            }
                        } else {
				            if (!AutoPlay) {
    				            SetAttackButton(true);
                            }
                        }

                        // Choosing a ground point cancels any target, skill selection and attack,
                        // and removes the attack effect and selection marker before pathing.
                        m_trgtMon = null;
                        m_trgtSkMon = null;

                        IsAttack = false;
			            m_bDamage = false;

						m_hero.SelectedSkillIndex = -1;
						m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
						m_bSkill = false;
				
    					if (m_trnfAtkEff != null) {
    						Destroy(m_trnfAtkEff.gameObject);
    					}
            
    					if (m_trnfMonSel != null) {
    						Destroy(m_trnfMonSel.gameObject);
    					}

                        // The path is checked first. Only a complete path becomes the agent's
                        // destination. On an invalid or partial path the agent is not given this
                        // point, and the pointer is removed.
                        NavMeshPath navPath = new NavMeshPath();
                        m_navMeshAgent.CalculatePath(m_v3TargetPoint, navPath);

                        if (navPath.status == NavMeshPathStatus.PathComplete) {
                            m_navMeshAgent.SetDestination(m_v3TargetPoint);
                            // A 0.5 stopping distance lets the agent settle near the tapped point
                            // instead of circling it.
                            m_navMeshAgent.stoppingDistance = 0.5f;
                            if (m_smmn != null) {
                                m_smmn.Run(m_navMeshAgent.destination, true);
                            }

                            if (m_trnfTargetPointer == null) {
                                m_trnfTargetPointer = (Transform)Instantiate(m_trnfTargetPointerPrf, m_v3TargetPoint, Quaternion.identity);
                            } else {
                                m_trnfTargetPointer.position = m_v3TargetPoint;
                            }
                        } else if (navPath.status == NavMeshPathStatus.PathInvalid) {
                            Debug.Log("NavMeshPathStatus.PathInvalid : " + Time.time);
                            if (m_trnfTargetPointer != null) {
                                Destroy (m_trnfTargetPointer.gameObject);
                            }
                        } else if (navPath.status == NavMeshPathStatus.PathPartial) {
                            Debug.Log("NavMeshPathStatus.PathPartial : " + Time.time);
                            if (m_trnfTargetPointer != null) {
                                Destroy (m_trnfTargetPointer.gameObject);
                            }
                        }
                    } else if (hitMain.collider.transform.root.tag == "Monster") {
                        // Tapping the monster already targeted does nothing. A new monster goes
                        // through AttackMonster with the normal attack range.
                        if (m_trgtMon != hitMain.collider.transform.root.gameObject) {
            			    AttackMonster("A", hitMain.collider.transform.root.gameObject, m_hero.AttackRange);
                            if (m_smmn != null) {
                                m_smmn.Run(m_navMeshAgent.destination, false);
                            }
                        }
                    }
    			}
            }

    		// Any agent speed above 0.1 counts as moving. The moving flags and animator are set
    		// once on entering the state, and the run effect is created once and later follows in
    		// LateUpdate.
    		if (m_navMeshAgent.velocity.magnitude > 0.1f) {
    			if (!IsMove) {
                    IsAttack = false;
			        m_bDamage = false;

    				IsMove = true;
    				m_animator.SetBool("IsMove", IsMove);
    				m_animator.SetBool("IsDamage", m_bDamage);
    			}
    			
    			if (m_trnfRunEff == null) {
    				m_trnfRunEff = (Transform)Instantiate(m_trnfRunEffPrf, v3CharPos + transform.forward, Quaternion.identity);
    			}

    			// A skill target takes priority over a normal target. While the character is out
    			// of range, the destination is reset to the monster's current position each frame
    			// so a moving monster is followed.
    			if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {               
                    if (m_hero.SelectedSkillIndex > -1) {				
                        CMonster monProp = m_trgtSkMon.GetComponent<CMonster>();
                        // The reach is the hero range plus the monster's ReviseRange. With
                        // SkillRange 3 and ReviseRange 1, the chase stops at 4 units.
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3CharPos) > m_hero.SkillRange + monProp.ReviseRange) {
    						m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
    						m_navMeshAgent.stoppingDistance = m_hero.SkillRange + monProp.ReviseRange;
                            
                            if (m_smmn != null) {
                                m_smmn.Run(m_navMeshAgent.destination, false);
                            }
                        } else {
                            m_navMeshAgent.Stop(true);
                        }
                    }
    			} else if (m_trgtMon != null && m_trgtMon.tag == "Monster") {
                    CMonster monProp = m_trgtMon.GetComponent<CMonster>();
    				if (Vector3.Distance(m_trgtMon.transform.position, v3CharPos) > m_hero.AttackRange + monProp.ReviseRange) {
                        m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
    					m_navMeshAgent.stoppingDistance = m_hero.AttackRange + monProp.ReviseRange;
    						
                        if (m_smmn != null) {
                            m_smmn.Run(m_navMeshAgent.destination, false);
                        }
    				} else {
                        m_navMeshAgent.Stop(true);
                    }
                }

                // However the chase went, a moving character is forced out of attack and damage
                // animation every frame.
                IsAttack = false;
			    m_bDamage = false;

                IsMove = true;
				m_animator.SetBool("IsMove", IsMove);
				m_animator.SetBool("IsAttack", IsAttack);
				m_animator.SetBool("IsDamage", m_bDamage);
    		} else {
    			// On the first frame without speed after moving, the run effect and the
    			// destination pointer are removed.
    			if (IsMove) {
    				if (m_trnfRunEff != null) {
    					Destroy(m_trnfRunEff.gameObject);
    				}

    				if (m_trnfTargetPointer != null) {
    					Destroy (m_trnfTargetPointer.gameObject);
    				}
    			}

                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
                    if (m_hero.SelectedSkillIndex > -1) {
                        CMonster monProp = m_trgtSkMon.GetComponent<CMonster>();
                        // A 0.5 margin beyond the stopping distance lets the skill start even if
                        // the agent halts slightly outside range. With SkillRange 3 and
                        // ReviseRange 1, it starts within 4.5.
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3CharPos) <= m_hero.SkillRange + monProp.ReviseRange + 0.5f &&
							m_hero.SelectedSkillIndex > -1) {
    						transform.LookAt(m_trgtSkMon.transform.position);
                            m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                            m_bSkill = true;

                            // Only monsters whose type is not "X" zoom the camera. A hero whose
                            // AttackRange is under 5 narrows the view through m_bZoomIn.
                            if (monProp.type != "X") {
                                if (m_hero.AttackRange < 5.0f) {
                                    m_bZoomIn = true;
                                    m_bZoomOut = false;
                                }
                            }
                        }
                    }
                } else if (m_trgtMon != null && m_trgtMon.tag == "Monster") {
                    CMonster monProp = m_trgtMon.GetComponent<CMonster>();
					// With AttackRange 2 and ReviseRange 1, the chase stops at 3 and the attack
					// starts within 3.5. The !IsAttack check starts the attack animation only
					// once.
					if (Vector3.Distance(m_trgtMon.transform.position, v3CharPos) <= m_hero.AttackRange + monProp.ReviseRange + 0.5f &&
                        !IsAttack) {
						transform.LookAt(m_trgtMon.transform.position);
                        IsMove = false;
    					IsAttack = true;
    					m_animator.SetBool("IsAttack", IsAttack);
    					m_animator.SetBool("IsMove", IsMove);

                        // Heroes with AttackRange under 5 zoom in by lowering the FOV.
                        // Longer-range heroes zoom through m_bZoomIn2, which raises the FOV toward
                        // m_fRmtFOV.
                        if (monProp.type != "X") {
                            if (m_hero.AttackRange < 5.0f) {
                                m_bZoomIn = true;
                                m_bZoomOut = false;
                            } else {
                                m_bZoomIn2 = true;
                                m_bZoomOut = false;
                            }
                        }
                    }
    			} else {
                    // A skill selected with no monster target is triggered here. m_bSkill keeps it
                    // from being set again on later idle frames.
                    if (m_hero.SelectedSkillIndex > -1) {
                        if (!m_bSkill) {
        					Debug.Log("StartStartStartStartStartXXXXXXXXXXXXXXXXXXXXXXX : " + Time.time + ":" + m_hero.SelectedSkillIndex + ":" + m_bMove + ":" + m_bAttack);
    						IsMove = false;
				            m_animator.SetBool("IsMove", IsMove);

    						m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
    						m_bSkill = true;
						}
                    } else {
						// In auto play, arriving somewhere (IsMove still true) or being left with
						// a selection marker after losing the target hands control back to GoNext.
						if (AutoPlay) {
							if (IsMove) {
								Debug.Log("Update :: GoNext");
								StartCoroutine ("GoNext");
							} else if (m_trnfMonSel != null) {
								Destroy( m_trnfMonSel.gameObject );
								Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
								StartCoroutine ("GoNext");
							}
						}

    					IsMove = false;
    					m_animator.SetBool("IsMove", IsMove);
                    }
                }
   			}
    	}

        // hurry up display and player destroy
        if (!m_bDead && !m_bFinish) {
            // Past the time limit, the hero's health is cut to force death and all status effects
            // and warnings are cleared. The !m_bDead guard above keeps this from running again,
            // and DisplayMessage gets 1.
            if (CGameProxy.Instance.PlayTime > CGameProxy.Instance.TimeAttack) {
                m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;

                m_hero.AddHealthPoint(-100000000.0f);
                RemoveDebuff();
                RemoveFever();

                m_trnfDanger.gameObject.SetActive(false);
                m_bDanger = false;

                m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);

                m_trnfFever.gameObject.SetActive(false);
                PlaySoundHandler(4);

                m_navMeshAgent.Stop(true);

                m_bDead = true;
                m_animator.SetBool("IsDead", m_bDead);

                if (m_trnfTargetPointer != null) {
                    Destroy(m_trnfTargetPointer.gameObject);
                }

                CGameProxy.Instance.IsStart = false;
                StartCoroutine ("DisplayMessage", 1);
            } else if ((int)(CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime) == 10) {
                DisplayHurryup();
            } else if (CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime < 10){
                if (!m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.activeSelf) {
                    m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(true);
                }

                m_trnfUIRoot.Find("GameTextPanel/Hurryup/Sprite").gameObject.SetActive(false);
                m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").gameObject.SetActive(true);
                m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;
            }
        }

       
        // The selection marker floats 1 unit above whichever target is set, with the skill target
        // first. In skill range the character keeps facing the skill target.
        if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {if (m_trnfMonSel != null) {
				m_trnfMonSel.position = new Vector3(m_trgtSkMon.transform.position.x, m_trgtSkMon.transform.position.y + 1.0f, m_trgtSkMon.transform.position.z);
            }

            if (m_hero.SelectedSkillIndex > -1) {
				CMonster monProp = m_trgtSkMon.GetComponent<CMonster>();
				if (Vector3.Distance(m_trgtSkMon.transform.position, v3CharPos) <= m_hero.SkillRange + monProp.ReviseRange) {
					transform.LookAt(m_trgtSkMon.transform.position);
				}
			}
		} else if (m_trgtMon != null && m_trgtMon.tag == "Monster") {
			if (m_trnfMonSel != null) {
                m_trnfMonSel.position = new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1.0f, m_trgtMon.transform.position.z);
            }
        }

        CheckSkillButton();
		CheckChangeCharacterButtons ();
		CheckActiveItem();
		CheckSummonTime();

        // Queued gold is moved into TempGold 10 per frame while more than 10 remain, then 1 per
        // frame. A queue of 25 drains as 15, 5, 4, 3, 2, 1, 0 over seven frames. The format adds
        // thousand separators and shows at least one digit.
        if (m_nGold > 0) {
            if (m_nGold > 10) {
                m_nGold -= 10;
                CGameProxy.Instance.TempGold += 10;
            } else {
                m_nGold--;
                CGameProxy.Instance.TempGold++;
            }

            m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("###,##0");
        }

        // Jewels drain into TempJewel the same way as gold.
        if (m_nJewel > 0) {
            if (m_nJewel > 10) {
                m_nJewel -= 10;
                CGameProxy.Instance.TempJewel += 10;
            } else {
                m_nJewel--;
                CGameProxy.Instance.TempJewel++;
            }

            m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("###,##0");
        }

		// Zooming in lowers the FOV by m_fInRatio per frame and stops at m_fMinFOV.
		if (m_bZoomIn) {
			if (Camera.main.fieldOfView > m_fMinFOV) {
				Camera.main.fieldOfView -= m_fInRatio;
				if (Camera.main.fieldOfView < m_fMinFOV) {
					Camera.main.fieldOfView = m_fMinFOV;
					m_bZoomIn = false;
				}
			} else {
				m_bZoomIn = false;
			}
		}

		// Zooming out raises the FOV by m_fOutRaio up to m_fMaxFOV. If the FOV is already above
		// the maximum, for example after the m_bZoomIn2 zoom, it is lowered 0.05 per frame down to
		// the maximum.
		if (m_bZoomOut) {
			if (Camera.main.fieldOfView < m_fMaxFOV) {
				Camera.main.fieldOfView += m_fOutRaio;
				if (Camera.main.fieldOfView > m_fMaxFOV) {
					Camera.main.fieldOfView = m_fMaxFOV;
					m_bZoomOut = false;
				}
			} else if (Camera.main.fieldOfView > m_fMaxFOV) {
				Camera.main.fieldOfView -= 0.05f;
				if (Camera.main.fieldOfView < m_fMaxFOV) {
					Camera.main.fieldOfView = m_fMaxFOV;
					m_bZoomOut = false;
				}
			} 
		}

        // This zoom raises the FOV by m_fInRatio per frame up to m_fRmtFOV, widening the view for
        // longer-range heroes.
        if (m_bZoomIn2) {
            if (Camera.main.fieldOfView < m_fRmtFOV) {
                Camera.main.fieldOfView += m_fInRatio;
                if (Camera.main.fieldOfView > m_fRmtFOV) {
                    Camera.main.fieldOfView = m_fRmtFOV;
                    m_bZoomIn2 = false;
                }
            } else {
                m_bZoomIn2 = false;
            }
        }

		m_lblTimer.text = CGameProxy.Instance.PlayTimeString;

        // The attack state plays at 1 plus the attack-speed buff, so a 0.3 buff gives speed 1.3.
        // The move state also copies the hero's move speed to the agent each frame. Any other
        // state plays at normal speed.
        AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.nameHash == m_nAtkState) {
            m_animator.speed = 1.0f + m_hero.TotalBuffAttackSpeed;
        } else if (stateInfo.nameHash == m_nMvState) {
            m_navMeshAgent.speed = m_hero.MoveSpeed;
            m_animator.speed = 1.0f + m_hero.TotalBuffMoveSpeed;
        } else {
            m_animator.speed = 1.0f;
        }
    }

    /// <summary>
    /// Runs after Update, once the character has moved this frame. The HP bar and run effect follow
    /// on x and z but keep their own height. The text sits 1 unit above the character's "pos_top"
    /// child.
    /// </summary>
    void LateUpdate() {
        Vector3 v3CharPos = transform.position;

        // display character top position
        if (m_trnfHpBar != null) {
            m_trnfHpBar.transform.position = new Vector3(v3CharPos.x, m_trnfHpBar.position.y, v3CharPos.z);
        }

        if (m_trnfRunEff != null) {
			m_trnfRunEff.transform.position = new Vector3(v3CharPos.x, m_trnfRunEff.position.y, v3CharPos.z);
        }

		// display character top position
		if (m_trnfTxt != null) {
			m_trnfTxt.position = new Vector3(v3CharPos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3CharPos.z);
        }
    }

    /// <summary>
    /// Fades whatever lies between the character and the main camera. The ray starts one unit in
    /// front of the character and always reaches 100 units, however far away the camera is.
    /// </summary>
    void FixedUpdate() {
        Vector3 v3CharPos = transform.position;

        Ray ray = new Ray(v3CharPos + transform.forward, Camera.main.transform.position - v3CharPos);
        RaycastHit[] hits;
        hits = Physics.RaycastAll(ray, 100.0f);

        Debug.DrawRay(ray.origin, ray.direction * Vector3.Distance(v3CharPos, Camera.main.transform.position), Color.red);
        
        for (int i=0; i<hits.Length; i++) {
            // Colliders tagged "Character" are never faded. An object already in m_gmObjHit is
            // skipped so its saved shader is not overwritten with the transparent one.
            if (hits[i].collider.tag != "Character") {
                bool bChk = false;
                for (int j=0; j<m_gmObjHit.Count; j++) {
                    if (hits[i].collider.gameObject == m_gmObjHit[j]) {
                        bChk = true;
                    }
                }

                if (!bChk) {
                    string rtShaderName = "Transparent/Diffuse";

                    MeshRenderer mr = hits[i].collider.gameObject.GetComponent<MeshRenderer>();

                    // Only objects with a MeshRenderer are faded. The original shader is added to
                    // m_gmObjHitSd just before the object goes into m_gmObjHit, so index i of both
                    // lists always refers to the same object.
                    if (mr != null) {
                        m_gmObjHitSd.Add(mr.material.shader);		
						mr.material.shader = Shader.Find(rtShaderName);

                        // The object gets render queue 2500 and, where the material has _Color,
                        // alpha 0.3.
                        mr.materials[0].renderQueue = 2500;

                        if (mr.material.HasProperty("_Color")) {
                            Color c = mr.material.GetColor("_Color");
                            mr.material.SetColor("_Color", new Color(c.r, c.g, c.b, 0.3f));
                        }

                        m_gmObjHit.Add (hits[i].collider.gameObject);
                    }
                }
            }
        }

        // Runs backwards so RemoveAt on both parallel lists does not shift the entries still to be
        // checked. Each object no longer on the ray gets its saved shader back.
        for (int i=m_gmObjHit.Count-1; i>=0; i--) {
            bool bChk = false;
            for (int j=0; j<hits.Length; j++) {
                if (m_gmObjHit[i] == hits[j].collider.gameObject) {
                    bChk = true;
                    break;
                }
            }

            if (!bChk) {
                MeshRenderer mr = m_gmObjHit[i].GetComponent<MeshRenderer>();
                mr.material.shader = m_gmObjHitSd[i];

                // Full alpha is restored only when the saved shader is Transparent/Cutout/Diffuse.
                // Other materials keep the 0.3 alpha set above.
                if (m_gmObjHitSd[i].name == "Transparent/Cutout/Diffuse" && mr.material.HasProperty("_Color")) {
                    Color c = mr.material.GetColor("_Color");
                    mr.material.SetColor("_Color", new Color(c.r, c.g, c.b, 1.0f));
                }

                m_gmObjHit.RemoveAt(i);
                m_gmObjHitSd.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// Shared by taps, Attack and the "Trans" search. sTyp "A" sets the normal target through
    /// TargetMonster. Any other value sets the skill target and passes it to the summon. Either way
    /// the selection marker is placed or created 1 unit above the monster.
    /// </summary>
    void AttackMonster(string sTyp, GameObject gmObj, float fRng) {
        Debug.Log("AttackMonster");

        Vector3 v3CharPos = transform.position;

        if (sTyp == "A") {
            TargetMonster = gmObj;
        } else {
            m_trgtSkMon = gmObj;

            if (m_smmn != null) {
                m_smmn.TargetMonster = m_trgtSkMon;
            }
        }

        if (m_trnfMonSel == null) {
            m_trnfMonSel = (Transform)Instantiate(m_trnfMonSelPrf, new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1.0f, gmObj.transform.position.z), Quaternion.identity);
        } else {
            m_trnfMonSel.position = new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1.0f, gmObj.transform.position.z);
        }

        CMonster monProp = gmObj.GetComponent<CMonster>();

        // Out of reach (fRng plus ReviseRange), the hero runs toward the monster, but the stopping
        // distance is fRng alone, so it gets closer than the reach. In reach, the agent stops and
        // the hero turns to face the monster. Update then starts the actual attack once the speed
        // drops.
        if (Vector3.Distance (gmObj.transform.position, v3CharPos) > fRng + monProp.ReviseRange) {
            IsMove = true;
            Debug.Log("AttackMonster :: Run go monster " + Time.time);
            m_animator.SetBool("IsMove", IsMove);
            m_navMeshAgent.SetDestination(gmObj.transform.position);
            m_navMeshAgent.stoppingDistance = fRng;
            
            if (m_smmn != null) {
                m_smmn.Run(m_navMeshAgent.destination, false);
            }
        } else {
            m_navMeshAgent.Stop(true);
            Debug.Log("AttackMonster :: Stop to attack " + Time.time);
            transform.LookAt(gmObj.transform.position);
            m_bMove = false;
            m_animator.SetBool("IsMove", m_bMove);
        }
    }

    /// <summary>
    /// Clears both targets and their markers. If the hero is still alive and not finished, auto
    /// play with no skill selected goes back to GoNext. Otherwise the attack animation ends and
    /// IsFinish starts.
    /// </summary>
    public void StopAttack() {
        m_trgtMon = null;
		m_trgtSkMon = null;

		if (m_trnfMonSel != null) {
			Destroy( m_trnfMonSel.gameObject );
		}

		if (m_trnfAtkEff != null) {
			Destroy(m_trnfAtkEff.gameObject);
		}

		if (!m_bFinish && !m_bDead) {
			Debug.Log("StopAttackStopAttackStopAttackStopAttack");
			if (m_hero.SelectedSkillIndex == -1 && AutoPlay) {
				Debug.Log("StopAttack :: GoNext");
		    	StartCoroutine ("GoNext");
            } else {
				IsAttack = false;
		    	m_animator.SetBool("IsAttack", IsAttack);
    			StartCoroutine ("IsFinish");
			}
		}
	}

    /// <summary>
    /// Attack button handler, ignored while stopped. The nearest monster is attacked. With no
    /// monster left, the hero walks to the stage warp named by m_stgCtrl.ToWarp, or to "NoWarp"
    /// when that is empty, and the camera zooms out.
    /// </summary>
    public void Attack() {
        if (m_bStop) {
            return;
        }
        SetAttackButton(false);
        GameObject goMonTrg = GetMinDistMonster();

        if (goMonTrg != null) {
            AttackMonster("A", goMonTrg, m_hero.AttackRange);
        } else {
			string target = m_stgCtrl.ToWarp;
			if (target == string.Empty) {
				target = "NoWarp";
			}

			// Expects a "Stage" object with a child of the chosen name.
			Transform trnfWarp = GameObject.Find("Stage").transform.Find(target);

			if (m_trnfTargetPointer != null) {
				Destroy (m_trnfTargetPointer.gameObject);
			}

			m_navMeshAgent.SetDestination(new Vector3(trnfWarp.position.x, transform.position.y, trnfWarp.position.z));
			m_navMeshAgent.stoppingDistance = 0.5f;
            if (m_smmn != null) {
                m_smmn.Run(m_navMeshAgent.destination, true);
            }

			m_bZoomIn = false;
			m_bZoomOut = true;
        }
    }

    /// <summary>
    /// sParams is split on ':' and the second field is parsed as gold, so "x:50" queues 50. A
    /// missing field or a non-integer throws. The gold is only queued for the counter drain in
    /// Update, and the gold sprite's scale tween restarts.
    /// </summary>
    public void DiaplayReceiveItemEffect(string sParams) {
        string [] tArr = sParams.Split(':');

        int nGold = int.Parse(tArr[1]);

        m_nGold += nGold;

        Debug.Log("DiaplayReceiveItemEffect : " + nGold);
        TweenScale trnfSpriteGold = m_uiLblDropGold.transform.parent.Find("Sprite").GetComponent<TweenScale>();
        trnfSpriteGold.ResetToBeginning();
        trnfSpriteGold.enabled = true;
    }
	/// <summary>
	/// Gold is scaled by the hero's "gold" equipment bonus and added to the proxy total at once.
	/// 100 gold with a 0.2 bonus gives 120.
	/// </summary>
	public void ReceiveRewards(int nGold, int nExpr) {
		int totalGold = nGold;
		if (m_hero.EquipmentHp != null) totalGold = (int)(nGold * (1.0f + m_hero.EquipmentHp.GetValue("gold")));

		CGameProxy.Instance.Gold += totalGold;

		Debug.Log("ReceiveRewards : " + totalGold + ":" + CGameProxy.Instance.Gold);

		// Expr
		for (int i=0; i<3; i++) {
			int rwdExpr = (int)(nExpr * CGameProxy.Instance.IncExpr);
			if (CGameProxy.Instance.TeamList[i].HeroNo == m_hero.HeroNo) {
				if (CGameProxy.Instance.TeamList[i].EquipmentDp != null) rwdExpr = (int)(nExpr * (CGameProxy.Instance.IncExpr + CGameProxy.Instance.TeamList[i].EquipmentDp.GetValue("expr")));
				CGameProxy.Instance.TeamList[i].Experience += (int)Mathf.Ceil(rwdExpr * 1.1f);
			} else {
				if (CGameProxy.Instance.TeamList[i].EquipmentDp != null) rwdExpr = (int)(nExpr * (CGameProxy.Instance.IncExpr + CGameProxy.Instance.TeamList[i].EquipmentDp.GetValue("expr")));
				CGameProxy.Instance.TeamList[i].Experience += rwdExpr;
			}

			int curlvl = CGameProxy.Instance.TeamList[i].CurrentLevel;
			int lvllvl = CGameProxy.Instance.TeamList[i].Level + CGameProxy.Instance.TeamList[i].LevelDiff;

			// A level-up happens when CurrentLevel passes Level plus LevelDiff. LevelUp is called
			// at most once per member per reward, and a coroutine shows it. ind is only written to
			// the log.
			if (curlvl > lvllvl) {
				int ind = GetCharacterIndexByHeroNo(CGameProxy.Instance.TeamList[i].HeroNo);

				Debug.Log("LevelUp:" + CGameProxy.Instance.TeamList[i].HeroNo + ":" + i + ":" + ind);
				CGameProxy.Instance.TeamList[i].LevelUp();
				StartCoroutine (DisplayLevelUp(CGameProxy.Instance.TeamList[i]));
			}
		}

		// A reward with no experience counts as a gold pickup. The gold is also queued for the
		// on-screen counter, the sprite pulses and "Gold!" appears in NGUI color markup.
		if (nExpr == 0) {
			Debug.Log("XX************************************" + Time.time + ":" + totalGold);
			m_nGold += totalGold;

			TweenScale trnfSpriteGold = m_uiLblDropGold.transform.parent.Find("Sprite").GetComponent<TweenScale>();
			trnfSpriteGold.ResetToBeginning();
			trnfSpriteGold.enabled = true;
			TextEffect("[FFA200]Gold![-]");
		}
	}

	/// <summary>
	/// Jewels are scaled by the "jwl" equipment bonus. They go to the proxy total at once and into
	/// the queue that Update drains into TempJewel, and then the sprite pulses and the text shows.
	/// </summary>
	public void ReceiveRewardsJewel(int nCnt) {
		int totalCnt = nCnt;
		if (m_hero.EquipmentHp != null) totalCnt = (int)(nCnt * (1.0f + m_hero.EquipmentHp.GetValue("jwl")));

		m_nJewel += totalCnt;
		CGameProxy.Instance.Jewel += totalCnt;

		TweenScale trnfSpriteJewel = m_uiLblDropJewel.transform.parent.Find("Sprite").GetComponent<TweenScale>();
		trnfSpriteJewel.ResetToBeginning();
		trnfSpriteJewel.enabled = true;
		TextEffect("[FFA200]Crystal![-]");
	}
}
