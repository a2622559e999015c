/*
 * Handles damage taken by the player's current hero. SkillDamaged works out a monster skill hit,
 * takes it off the hero's health, then applies one status effect chosen by the skill's type and
 * stat codes. Damage-over-time effects keep their remaining ticks and per-tick damage in shared
 * CGameProxy.Instance fields, and coroutines drain them every 0.5 seconds. Movement-stopping
 * effects each run a timed coroutine and keep a per-kind counter, so overlapping hits hold the
 * effect until the last one expires. Each damage path ends in DamageProcess, which updates the HP
 * bar, handles death, or raises the low-health warning or an automatic swap; RemoveDebuff tears
 * everything down by coroutine name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class CPlayer : CCharacter
{
	/// <summary>
	/// Runs one poison tick every 0.5 seconds until the shared PoisonCount reaches zero, then
	/// destroys the poison effect and clears PoisonDamage. Because the count is read on each loop,
	/// a new poison hit can reset it mid-run and the same coroutine keeps going. For example, a
	/// count of 6 gives six ticks over 3 seconds, and the effect is removed on the seventh check.
	/// </summary>
	IEnumerator ProcessPoison()
	{
		while(true)
		{
			if (CGameProxy.Instance.PoisonCount == 0)
			{
				DestroyImmediate(m_trnfPosn.gameObject);
				CGameProxy.Instance.PoisonDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			// This is a post-decrement, so count holds the value before the decrement. Damage
			// applies only while that value was positive; a count reset to zero by RemoveDebuff
			// during the wait applies no damage.
			int count = CGameProxy.Instance.PoisonCount--;
			if (count > 0)
			{
				m_hero.AddHealthPoint(-1 * CGameProxy.Instance.PoisonDamage);
				DamageEffect(CGameProxy.Instance.PoisonDamage);
				
				// DamageProcess runs after each tick, so a damage-over-time tick can kill the hero
				// or trigger the low-health warning just like a direct hit.
				DamageProcess();
			}
		}
	}
	
	/// <summary>
	/// This is the bleed counterpart of ProcessPoison, with the same tick timing and drain logic
	/// but using BloodCount, BloodDamage and the bleed effect transform.
	/// </summary>
	IEnumerator ProcessBlood()
	{
		while(true)
		{
			if (CGameProxy.Instance.BloodCount == 0)
			{
				DestroyImmediate(m_trnfBld.gameObject);
				Debug.Log ("####################################" + Time.time + ":" + CGameProxy.Instance.BloodCount);
				CGameProxy.Instance.BloodDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			int count = CGameProxy.Instance.BloodCount--;
			if (count > 0)
			{
				m_hero.AddHealthPoint(-1 * CGameProxy.Instance.BloodDamage);
				DamageEffect(CGameProxy.Instance.BloodDamage);
				Debug.Log ("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX" + Time.time + ":" + CGameProxy.Instance.BloodCount);
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// This is the burn counterpart of ProcessPoison, with the same tick timing and drain logic but
	/// using FireCount, FireDamage and the burn effect transform.
	/// </summary>
	IEnumerator ProcessFire()
	{
		while(true)
		{
			if (CGameProxy.Instance.FireCount == 0)
			{
				DestroyImmediate(m_trnfFire.gameObject);
				Debug.Log ("####################################" + Time.time + ":" + CGameProxy.Instance.FireCount);
				CGameProxy.Instance.FireDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			int count = CGameProxy.Instance.FireCount--;
			if (count > 0)
			{
				m_hero.AddHealthPoint(-1 * CGameProxy.Instance.FireDamage);
				DamageEffect(CGameProxy.Instance.FireDamage);
				Debug.Log ("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX" + Time.time + ":" + CGameProxy.Instance.FireCount);
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// Counts how many movement-stopping effect objects (stun, ice, panic, shock) are still
	/// attached. The Process coroutines null their transform after destroying it, so this count
	/// falls to zero only when every kind has ended.
	/// </summary>
	private int GetStunCount()
	{
		int count = 0;
		if (m_trnfStun != null) { count++; }
		if (m_trnfIce != null) { count++; }
		if (m_trnfPanic != null) { count++; }
		if (m_trnfElcStk != null) { count++; }
		return count;
	}


	/// <summary>
	/// Stops movement and disables m_uiToggle for nSec seconds. Each stun hit starts its own copy
	/// and adds one to m_nStunCnt. Only the copy that brings the counter to zero removes the stun
	/// effect. For example, 2-second stuns at t=0 and t=1 give a counter of 2; at t=2 it drops to 1
	/// and the effect stays, and at t=3 it drops to 0 and the effect is destroyed.
	/// </summary>
	IEnumerator ProcessStun(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);

		m_uiToggle.enabled = false;

		yield return new WaitForSeconds(nSec);

		m_nStunCnt--;
		if (m_nStunCnt <= 0)
		{
			if (m_trnfStun != null)
			{
				Destroy(m_trnfStun.gameObject);
				m_trnfStun = null;
			}

			// Control comes back only when no other stopping effect is still active, so ending a
			// stun while frozen does not free the hero early.
			if (GetStunCount() == 0)
			{
				m_bStop = false;
				m_uiToggle.enabled = true;
			}
		}
		
		// This runs when every copy ends, not only the last one. GoNext or IsFinish is started by
		// name each time.
		if(AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}
	
	/// <summary>
	/// This is the freeze version of ProcessStun, using m_nIceCnt and m_trnfIce with the same
	/// counting and release rules.
	/// </summary>
	IEnumerator ProcessIce(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);

		m_uiToggle.enabled = false;

		yield return new WaitForSeconds(nSec);

		m_nIceCnt--;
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
		
		if(AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}

	/// <summary>
	/// This is the fear version of ProcessStun, using m_nPanicCnt and m_trnfPanic with the same
	/// counting and release rules.
	/// </summary>
	IEnumerator ProcessPanic(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);

		m_uiToggle.enabled = false;

		yield return new WaitForSeconds(nSec);

		m_nPanicCnt--;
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
		
		if(AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}

	/// <summary>
	/// This is the shock version of ProcessStun, using m_nEShkCnt and m_trnfElcStk. The effect
	/// object here is removed with DestroyImmediate rather than Destroy.
	/// </summary>
	IEnumerator ProcessEShock(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		m_uiToggle.enabled = false;
		
		yield return new WaitForSeconds(nSec);
		
		m_nEShkCnt--;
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
		
		if(AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
		
	}

	/// <summary>
	/// Reacts to health that has already been changed. It does nothing once m_bDead is set, so the
	/// death sequence below runs at most once per life.
	/// </summary>
	private void DamageProcess()
	{
		UISlider uiHpBar = null;
		
		if(m_trnfHpBar != null)
		{
			// uiHpBar stays null when there is no HP bar transform, which is why every later use
			// is guarded by the same null check.
			uiHpBar = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		
		if(!m_bDead)
		{
			// **** キャラが死んだら
			if(m_hero.CurrentHealthPoint <= 0)
			{
				// **** バフ解除
				RemoveDebuff();
				RemoveFever();
				
				// Stopping the skill-attack coroutine by name works only because it was started by
				// name elsewhere.
				StopCoroutine("StartSkillAttack");
				
				// Clearing m_bDanger also ends the StartDanger flashing loop at its next pass.
				m_trnfDanger.gameObject.SetActive(false);
				m_bDanger = false;
				
				m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
				
				m_trnfFever.gameObject.SetActive(false);
				
				if (m_trnfHpBar != null)
				{
					uiHpBar.value = 0.0f;
					uiHpBar.alpha = 0.0f;
				}
				
				m_navMeshAgent.Stop(true);

				PlaySoundHandler(4);

				m_bDead = true;
				m_animator.SetBool("IsDead", m_bDead);

				if (m_smmn != null)
				{
					m_smmn.StopAndFinish();
				}

				if (m_trnfTargetPointer != null)
				{
					Destroy(m_trnfTargetPointer.gameObject);
				}
				
				// Clearing IsStart on the shared proxy marks the run as no longer in progress
				// before the game-over message is shown.
				CGameProxy.Instance.IsStart = false;
				
				StartCoroutine("DisplayMessage", MessageKind.OverAndBack);
			}
			else
			{
				// The damage animation is skipped in auto play and while attacking. m_bDamage
				// becomes true only when the hero is standing still with no skill selected, but
				// the animator is always given its current value.
				if (!AutoPlay && !IsAttack)
				{
					if (!IsMove && m_hero.SelectedSkillIndex == -1)
					{
						m_bDamage = true;
					}
					m_animator.SetBool("IsDamage", m_bDamage);
				}

				if(m_trnfHpBar != null)
				{
					uiHpBar.value = m_hero.CurrentHealthRatio;
				}
				
				if(AutoPlay)
				{
					// In auto play, dropping below 30% health swaps to the next eligible hero at
					// once, if GetNextCharacter finds one.
					if (m_hero.CurrentHealthRatio < 0.3f) {
						int nextIndex = GetNextCharacter ();
						if (nextIndex > -1)
							ChangeCharacter (nextIndex);
					}
				}
				else
				{
					// **** 体力３割未満で、警告
					if(m_hero.CurrentHealthRatio < 0.3f && !m_trnfDanger.gameObject.activeSelf)
					{
						// The activeSelf check makes the warning, flashing, swap button and sound
						// fire once per drop below 30%, not on every hit.
						m_trnfDanger.gameObject.SetActive(true);
						
						if(!m_bDanger)
						{
							StartCoroutine("StartDanger");
						}
						
						if (GetNextCharacter () > -1) {
							m_trnfChg.gameObject.SetActive (true);
							DisplayChangeOneButton(true);
						}

						PlaySoundHandler (54);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Flashes the hero red while m_bDanger stays true. Each cycle swaps every skinned mesh to a
	/// self-illuminated shader tinted red for 0.3 seconds, restores the saved shaders, then waits
	/// 0.3 seconds before the next cycle; that wait is skipped on the first cycle. The renderers
	/// are fetched again each cycle, and the old shaders are saved per renderer so each one gets
	/// its own shader back.
	/// </summary>
	private IEnumerator StartDanger()
	{
		m_bDanger = true;

		int nCnt = 0;
		while(true)
		{
			if(m_bDanger)
			{
				if (nCnt++ > 0)
				{
					yield return new WaitForSeconds(0.3f);
				}
				
				string sShaderName = "Self-Illumin/Diffuse";
				
				SkinnedMeshRenderer[] renderers = m_trnfChar.GetComponentsInChildren<SkinnedMeshRenderer>();
				Shader[] shaderArrOld = new Shader[renderers.Length];
				for(int i = 0; i < renderers.Length; i++)
				{
					shaderArrOld[i] = renderers[i].material.shader;
					renderers[i].material.shader = Shader.Find(sShaderName);
					
					if (renderers[i].material.HasProperty("_Color"))
					{
						renderers[i].material.SetColor("_Color", new Color(1.0f, 0.0f, 0.0f, 1.0f));
					}
				}
				
				yield return new WaitForSeconds(0.3f);
				
				for(int i = 0; i < renderers.Length; i++)
				{
					// A renderer can be destroyed during the 0.3-second wait, for example on a
					// character change, so it is checked before its shader is restored.
					if (renderers[i] != null)
					{
						renderers[i].material.shader = shaderArrOld[i];
						
						if (renderers[i].material.HasProperty("_Color"))
						{
							renderers[i].material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
						}
					}
				}
			}
			else
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Clears the attack debuff after m_nDebufAtkTm seconds. SkillDamaged stops any running copy
	/// before starting a new one, so a fresh hit restarts the full duration rather than being cut
	/// short by an older timer.
	/// </summary>
	private IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds(m_nDebufAtkTm);
		m_hero.DebuffAttack = 0;
	}
	
	/// <summary>
	/// Clears the defense debuff after m_nDebufDefTm seconds, and is restarted the same way as
	/// StartDebuffAttack.
	/// </summary>
	private IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds(m_nDebufDefTm);
		m_hero.DebuffDefense = 0;
	}

	/// <summary>
	/// Clears the attack-speed debuff after m_nDebufAtkSpdTm seconds, and is restarted the same way
	/// as StartDebuffAttack.
	/// </summary>
	private IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		m_hero.DebuffAttackSpeed = 0;
	}

	/// <summary>
	/// Handles a skill hit. It applies only to attackers tagged "Monster" and does nothing while
	/// m_bNoDmg is set. The hit first deals damage, then passes through DamageProcess; only if the
	/// hero is still alive is the status effect chosen by skillType ("D" stat debuff, "T" damage
	/// over time, "S" movement stop) and stat applied.
	/// </summary>
	public void SkillDamaged(SkillAttackObject sklAtkObj)
	{
		if (m_bNoDmg)
			return;
		
		if(sklAtkObj.gmObject.tag == "Monster")
		{
			CMonster monster = sklAtkObj.gmObject.GetComponent<CMonster>();
			
			Transform trnfBase = m_trnfChar.Find("pos_damage");
			
			int sec = 2;
			Transform trnfIns = null;
			if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
			{
				trnfIns = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfBase.position, trnfBase.rotation) as Transform;
				Destroy(trnfIns.gameObject, 3.0f);
			}
			
			if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
			{
				trnfIns = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfBase.position, trnfBase.rotation) as Transform;
				Destroy(trnfIns.gameObject, (float)sec);
			}

			audio.PlayOneShot (sklAtkObj.skillVO.skillAttackedSoundEffect);

			// Damage is the monster's total attack times the skill's attack factor, scaled by
			// 8·MaxEnchant·EnchantLevel divided by that same amount plus DefencePoint, so more
			// defence lowers the share, and the result is rounded up.
			int nDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint
			                              * sklAtkObj.skillVO.skillAttackPoint
			                              * (8 * m_hero.MaxEnchant * m_hero.EnchantLevel / (8 * m_hero.MaxEnchant * m_hero.EnchantLevel + m_hero.DefencePoint)));

			if (nDamage == 0)
				nDamage = 1;
			
			// This is an attribute advantage: a monster whose attribute plus 2, modulo 5, equals
			// the hero's attribute deals 10% more. For example, monster attribute 4 gives (4+2)%5
			// = 1, so against hero attribute 1 a 50-point hit becomes 55. The result is truncated.
			if ((monster.Monster.AttributeType + 2) % 5 == m_hero.AttributeType)
				nDamage = (int) (nDamage * 1.1f);
			
			m_hero.AddHealthPoint(-nDamage);
			
			// When Tutorial is "N", health is raised back to 20% of HealthPoint if the hit drops
			// it below that, so the hero cannot be taken under that floor here.
			if (CGameProxy.Instance.Tutorial == "N")
			{
				float fMinHealth = m_hero.HealthPoint * 0.2f;
				if (m_hero.CurrentHealthPoint < fMinHealth)
				{
					m_hero.AddHealthPoint(fMinHealth - m_hero.CurrentHealthPoint);
				}
			}
			
			DamageEffect(nDamage);
			
			DamageProcess();
			if(m_bDead)
				return;
			
			
			
			if(sklAtkObj.skillVO.skillType == "D")
			{
				if(sklAtkObj.skillVO.stat == "A")
				{
					// Stopping the running timer first lets the new incRatio and effectTime
					// replace the old ones cleanly.
					StopCoroutine("StartDebuffAttack");
					
					m_hero.DebuffAttack = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, (float)sklAtkObj.skillVO.effectTime);

					TextEffect("[FF3C00]Pow Down![-]");

					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				}
				else if(sklAtkObj.skillVO.stat == "D")
				{
					StopCoroutine("StartDebuffDefense");
					
					m_hero.DebuffDefense = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, (float)sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]Def Down![-]");

					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				}
				else if(sklAtkObj.skillVO.stat == "S")
				{
					StopCoroutine("StartDebuffAttackSpeed");
					
					m_hero.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, (float)sklAtkObj.skillVO.effectTime);

					TextEffect("[FF3C00]Atk Spd Down![-]");
					
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}
			else if(sklAtkObj.skillVO.skillType == "T")
			{
				if(sklAtkObj.skillVO.stat == "P")
				{
					int nOldPC = CGameProxy.Instance.PoisonCount;
					// The tick count is effectTime divided by the 0.5-second tick, and the total
					// of attack × incRatio is split across those ticks, rounded up per tick. For
					// example, an effectTime of 3 gives 6 ticks. A new hit overwrites both values,
					// which refreshes the duration and damage of a poison already running.
					CGameProxy.Instance.PoisonCount = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					CGameProxy.Instance.PoisonDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint
					                                                   * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.PoisonCount);

					// A new coroutine starts only if none was draining the count, since a running
					// ProcessPoison already picks up the new values.
					if (nOldPC == 0) {
						StartCoroutine ("ProcessPoison");
					}
					Debug.Log("ProcessPoison : " + Time.time);
					
					// The effect object is reused while poison is active; ProcessPoison destroys
					// it when the count runs out.
					if(m_trnfPosn == null)
					{
						m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}

					TextEffect("[FF3C00]Poison![-]");
				}
				else if(sklAtkObj.skillVO.stat == "B")
				{
					// This applies the same tick split and refresh rules as poison, but for bleed.
					int nOldBC = CGameProxy.Instance.BloodCount;
					CGameProxy.Instance.BloodCount = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					CGameProxy.Instance.BloodDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint
					                                                  * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.BloodCount);

					if (nOldBC == 0) {
						StartCoroutine ("ProcessBlood");
					}
					Debug.Log("ProcessBlood : " + Time.time);
					
					if(m_trnfBld == null)
					{
						m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}

					TextEffect("[FF3C00]Bleed![-]");
				}
				else if(sklAtkObj.skillVO.stat == "F")
				{
					// This applies the same tick split and refresh rules as poison, but for burn.
					int nOldFC = CGameProxy.Instance.FireCount;
					CGameProxy.Instance.FireCount = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					CGameProxy.Instance.FireDamage = (int)Mathf.Ceil(monster.Monster.AttackTotalPoint
					                                                 * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.FireCount);

					if (nOldFC == 0) {
						StartCoroutine ("ProcessFire");
					}
					Debug.Log("ProcessFire : " + Time.time);
					
					if(m_trnfFire == null)
					{
						m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}

					TextEffect("[FF3C00]Burn![-]");
				}
			}
			else if (sklAtkObj.skillVO.skillType == "S")
			{				
				// m_bStop is set for every "S" skill before the stat is checked, and only the
				// Process coroutines or RemoveDebuff clear it.
				m_bStop = true;
				Transform sTop = m_trnfChar.Find ("pos_top");
				
				if(sklAtkObj.skillVO.stat == "S")
				{
					if (m_trnfStun == null)
					{
						m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(sTop.position.x, sTop.position.y + 0.5f, sTop.position.z), this.transform.rotation) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}

					// The coroutine is started before the counter is raised. This is harmless
					// because the decrement happens only after the wait.
					StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
					m_nStunCnt++;

					TextEffect("[FF3C00]Stunned![-]");
				}
				else if(sklAtkObj.skillVO.stat == "I")
				{
					if (m_trnfIce == null)
					{
						m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}

					StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
					m_nIceCnt++;
					
					TextEffect("[FF3C00]Frozen![-]");
				}
				else if(sklAtkObj.skillVO.stat == "P")
				{
					if (m_trnfPanic == null)
					{
						m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}

					StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
					m_nPanicCnt++;
					
					TextEffect("[FF3C00]Fear![-]");
				}
				else if(sklAtkObj.skillVO.stat == "L")
				{
					if (m_trnfElcStk == null){
						m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find ("pos_middle").position, this.transform.rotation) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find ("pos_middle");
					}
					
					StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
					m_nEShkCnt++;

					TextEffect("[FF3C00]Shock![-]");
				}

				// Any move, attack or damage animation is cancelled so the hero stands still for
				// the length of the effect.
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
	
	/// <summary>
	/// Points all four button-state sprites and the "Background" child at sNormal and friends. It
	/// also empties the fill of a sibling "BackgroundOff" sprite when one exists.
	/// </summary>
	private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		uiImgBtn.normalSprite = sNormal;
		uiImgBtn.hoverSprite = sHover;
		uiImgBtn.pressedSprite = sPressed;
		uiImgBtn.disabledSprite = sDisabled;

		UISprite uiSprite = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		uiSprite.spriteName = sNormal;
		
		Transform trnfBG = uiImgBtn.transform.parent.Find("BackgroundOff");
		
		if(trnfBG != null)
		{
			UISprite uiSpriteBG = trnfBG.GetComponent<UISprite>();
			uiSpriteBG.fillAmount = 0.0f;
		}
	}

	/// <summary>
	/// With a "BackgroundBg" child, only the atlas is switched, to "UICharacter" plus the first
	/// three characters of sNormal. Without one, the state sprites are set and the "UISkill" atlas
	/// is used. sNormal must be at least three characters long for Substring to succeed. A sibling
	/// "Cover" sprite, if present, gets its fill cleared.
	/// </summary>
	private void ChangeUIImageButtonSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		UISprite uiSpriteFG = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		if (uiImgBtn.transform.Find ("BackgroundBg") != null) {
			uiSpriteFG.atlas = Resources.Load ("UICharacter" + sNormal.Substring (0, 3), typeof(UIAtlas)) as UIAtlas;
		} else {
			uiImgBtn.normalSprite = sNormal;
			uiImgBtn.hoverSprite = sHover;
			uiImgBtn.pressedSprite = sPressed;
			uiImgBtn.disabledSprite = sDisabled;
			
			uiSpriteFG.atlas = Resources.Load ("UISkill" + sNormal.Substring (0, 3), typeof(UIAtlas)) as UIAtlas;
		}

		uiSpriteFG.spriteName = sNormal;
		
		Transform trnfCover = uiImgBtn.transform.parent.Find("Cover");
		
		if(trnfCover != null)
		{
			UISprite uiSpriteCover = trnfCover.GetComponent<UISprite>();
			uiSpriteCover.fillAmount = 0.0f;
		}
	}

	/// <summary>
	/// Finds a hero to swap to by checking list slots 1 and 2 in that order. Each slot's image name
	/// holds a hero number after a colon, so a name such as "x:12" yields 12. A slot qualifies when
	/// that hero has at least 30% health and its coolTimes entry has reached 30. The method returns
	/// -1 when neither slot qualifies.
	/// </summary>
	private int GetNextCharacter()
	{
		int nNextIndex = GetCharacterIndexByHeroNo (
			System.Int32.Parse (m_charImgList [1].name.Split (":" [0]) [1]));

		if (m_arrHero [nNextIndex].CurrentHealthRatio >= 0.3f && CGameProxy.coolTimes[1] >= 30f)
			return nNextIndex;

		nNextIndex = GetCharacterIndexByHeroNo (
			System.Int32.Parse (m_charImgList [2].name.Split (":" [0]) [1]));
		
		if (m_arrHero [nNextIndex].CurrentHealthRatio >= 0.3f && CGameProxy.coolTimes[2] >= 30f)
			return nNextIndex;

		return -1;
	}
	
	// **** バフ解除
	private void RemoveDebuff()
	{
		// The shared counts are zeroed so a later hit sees zero and starts fresh coroutines.
		// Because the loops are stopped here by name and never reach their own cleanup, this
		// method destroys their effect objects itself.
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
		
		// Control is restored unconditionally, even mid-stun, since every stopping coroutine has
		// just been stopped.
		m_uiToggle.enabled = true;
		m_bStop = false;
		
		if(m_trnfPosn != null)
		{
			Destroy(m_trnfPosn.gameObject);
		}
		
		if(m_trnfBld != null)
		{
			Destroy(m_trnfBld.gameObject);
		}
		
		if(m_trnfFire != null)
		{
			Destroy(m_trnfFire.gameObject);
		}
		
		if(m_trnfStun != null)
		{
			Destroy(m_trnfStun.gameObject);
		}
		
		if(m_trnfIce != null)
		{
			Destroy(m_trnfIce.gameObject);
		}
		
		if(m_trnfPanic != null)
		{
			Destroy(m_trnfPanic.gameObject);
		}
		
		if(m_trnfElcStk != null)
		{
			Destroy(m_trnfElcStk.gameObject);
		}

		if(m_trnfDebufAtk != null)
		{
			Destroy(m_trnfDebufAtk.gameObject);
		}
		
		if(m_trnfDebufDef != null)
		{
			Destroy(m_trnfDebufDef.gameObject);
		}
		
		if(m_trnfDebufAtkSpd != null)
		{
			Destroy(m_trnfDebufAtkSpd.gameObject);
		}

		m_hero.DebuffAttack = 0;
		m_hero.DebuffDefense = 0;
		m_hero.DebuffAttackSpeed = 0;
	}
	
	/// <summary>
	/// Zeroes the four buff values on the given hero data, not necessarily the current hero.
	/// </summary>
	private void ResetBuff(CHeroVO heroVO)
	{
		heroVO.BuffDefence = 0;
		heroVO.BuffAttack = 0;
		heroVO.BuffMoveSpeed = 0;
		heroVO.BuffCritical = 0;
	}
	
}
