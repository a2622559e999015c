/*
 * A trigger-driven projectile: it reads a one-letter shooter code to learn who fired it and reads
 * tags to learn what it hit, then sends damage messages, spawns hit effects and destroys itself.
 * The spawner sets the write-only properties (Shooter, Monster or FreeMonster, Summon,
 * ShootGameObject, PVP) before any collision. Start loads the critical-hit text prefab from an
 * asset bundle held by CGameProxy. OnTriggerEnter has four branches: a parent tagged "Monster", a
 * "Character" under a "Player" root, a "Character" under a "Summon" root, and anything else.
 */
using UnityEngine;

public class CProjectile : MonoBehaviour
{
    /// <summary>
    /// Shooter code, compared against "P", "V", "S" and "M" in OnTriggerEnter. Any other value,
    /// including this empty default, deals no damage and reaches one of the destroy calls.
    /// </summary>
    private string m_sShoot = string.Empty;

    private CPlayer m_player;
    private CSummon m_summon;
    /// <summary>
    /// Critical text prefab loaded in Start. Each critical hit from codes "P" and "S" clones it.
    /// </summary>
    private Transform m_trnfCrEffPrf;

    private CMonster m_monster;
    private CFreeMonster m_freeMonster;

    /// <summary>
    /// Only the values 1 and 2 are tested. A "V" hit that deals damage resets this to 0.
    /// </summary>
    private int m_nPvp;
    private CFreePlayer m_freePlayer;

    /// <summary>
    /// Sent as the payload of "Damaged" on "V" hits, in place of a Damage object.
    /// </summary>
    private GameObject m_gmObj;
    
    /// <summary>
    /// The properties only have setters, so the projectile never reports these values back. They
    /// must be assigned before the trigger can fire for the matching branch to work.
    /// </summary>
    public string Shooter
    {
        set
        {
            m_sShoot = value;
        }
    }

    public CMonster Monster
    {
        set
        {
            m_monster = value;
        }
    }

    public CFreeMonster FreeMonster
    {
        set
        {
            m_freeMonster = value;
        }
    }


    public CSummon Summon
    {
        set
        {
            m_summon = value;
        }
    }

    public GameObject ShootGameObject
    {
        set
        {
            m_gmObj = value;
        }
    }

    public int PVP
    {
        set
        {
            m_nPvp = value;
        }
    }

    /// <summary>
    /// Loads the prefab by name once per projectile instance, so later hits only clone it.
    /// </summary>
    void Start() {
        AssetBundle ab = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");

        m_trnfCrEffPrf = ab.Load("TxtCritical", typeof(Transform)) as Transform;
    }

    /// <summary>
    /// Routes the hit by the collider's parent or root tag and by the shooter code. Damage is
    /// delivered through SendMessage, so the receiver must define a "Damaged" or "Damaged2" method.
    /// </summary>
    void OnTriggerEnter( Collider other )
    {
        
        //1) 몬스터한테 날라가
        if (other.transform.parent != null && other.transform.parent.tag == "Monster")
        {
            // Looks up the object tagged "Player" on every hit. It tries CPlayer first and falls
            // back to CFreePlayer when that component is absent.
            if (m_sShoot == "P" && this.transform.tag == "Projectile")
            {
                m_player = GameObject.FindWithTag("Player").GetComponent<CPlayer>();
                if (m_player != null)
                {
                    // Makes the monster just hit the current target, which the critical-text check
                    // below also reads.
                    if (m_player.TargetMonster != other.transform.parent.gameObject)
                    {
                        m_player.TargetMonster = other.transform.parent.gameObject;
                    }

                    bool bTemp = false;
                    // The roll is a float in [1,100]. A CriticalRatio of 0.25 gives a threshold of
                    // 25, so about 24 of every 99 rolls are critical. A ratio of 0 never wins the
                    // roll and a ratio of 1 always wins.
                    if (Random.Range(1f, 100f) <= m_player.Hero.CriticalRatio*100f)
                    {
                        bTemp = true;
                    }
                    else
                    {
                        bTemp = false;
                        // When the roll fails, a full shared gauge (ratio exactly 1) forces a
                        // critical. The count is reset to 0 and the UI gauge sprite is refilled
                        // from the ratio read after that reset.
                        if (CGameProxy.Instance.CriticalCountRatio == 1f)
                        {
                            bTemp = true;
                            CGameProxy.Instance.CriticalCount = 0;

                            UISprite progressBars = GameObject.Find("UI Root").transform.Find("Panel/GageCrt/Gage").GetComponent<UISprite>();
                            progressBars.fillAmount = CGameProxy.Instance.CriticalCountRatio;
                        }
                    }

                    Transform trnfAttacked = null;
                    // Marker child of the hit collider's object. Both effect spawns below use its
                    // position.
                    Transform trnfDamagePos = other.gameObject.transform.Find("pos_damage");

                    //치명타
                    if (bTemp)
                    {
                        // A critical doubles Ap: an Ap of 30 sends Damage(60, true) to the root of
                        // the hit object.
                        other.transform.root.SendMessage("Damaged", new Damage((m_player.Ap * 2f), true));

                        trnfAttacked = Instantiate(m_player.Hero.CriticalEffect,
                            trnfDamagePos.position, trnfDamagePos.rotation) as Transform;

                        //카메라 흔들기
                        Camera.main.SendMessage("OnShakeCamera");
                        // The floating text spawns at pos_top, and its TweenPosition moves it from
                        // 0.4 to 4 units above that point. It is destroyed after one second.
                        if (m_player.TargetMonster != null)
                        {
                            Transform trnf = (Transform)Instantiate(m_trnfCrEffPrf, other.gameObject.transform.Find("pos_top")
                                .position, Quaternion.identity);
                            TweenPosition tp = trnf.GetComponent<TweenPosition>();
                            tp.from = other.gameObject.transform.Find("pos_top")
                                .position + Vector3.up * 0.4f;
                            tp.to = other.gameObject.transform.Find("pos_top")
                                .position + Vector3.up * 4f;
                            Destroy(trnf.gameObject, 1f);
                        }
                    }
                    else
                    {
                        // A normal hit sends the plain Ap value. Its effect takes the projectile's
                        // rotation rather than the rotation of pos_damage.
                        other.transform.root.SendMessage("Damaged", new Damage(m_player.Ap, true));
              
                        trnfAttacked = Instantiate(m_player.Hero.AttackedEffect, trnfDamagePos.position, this.transform.rotation) as Transform;
                    }

                    // Whichever effect was spawned is removed after two seconds.
                    Destroy(trnfAttacked.gameObject, 2f);
                }
                else
                {
                    // This fallback follows the CPlayer path, with two differences: "Damaged" goes
                    // to the collider's immediate parent instead of its root, and nothing happens
                    // if CFreePlayer is also missing.
                    m_freePlayer = GameObject.FindWithTag("Player").GetComponent<CFreePlayer>();

                    if (m_freePlayer != null)
                    {
                        if (m_freePlayer.TargetMonster != other.transform.parent.gameObject)
                        {
                            m_freePlayer.TargetMonster = other.transform.parent.gameObject;
                        }

                        bool bTemp = false;
                        if (Random.Range(1f, 100f) <= m_freePlayer.Hero.CriticalRatio * 100f)
                        {
                            bTemp = true;
                        }
                        else
                        {
                            bTemp = false;
                            if (CGameProxy.Instance.CriticalCountRatio == 1f)
                            {
                                bTemp = true;
                                CGameProxy.Instance.CriticalCount = 0;

                                UISprite progressBars = GameObject.Find("UI Root").transform.Find("Panel/GageCrt/Gage").GetComponent<UISprite>();
                                progressBars.fillAmount = CGameProxy.Instance.CriticalCountRatio;
                            }
                        }

                        Transform trnfAttacked = null;
                        Transform trnfDamagePos = other.gameObject.transform.Find("pos_damage");

                        if (bTemp)
                        {
                            other.transform.parent.SendMessage("Damaged",
                                new Damage((m_freePlayer.Ap * 2f), true));
                            trnfAttacked = Instantiate(m_freePlayer.Hero.CriticalEffect,
                                trnfDamagePos.position,
                                trnfDamagePos.rotation) as
                                Transform;

                            //카메라 흔들기
                            Camera.main.SendMessage("OnShakeCamera");
                            if (m_freePlayer.TargetMonster != null)
                            {
                                Transform trnf = (Transform)Instantiate(m_trnfCrEffPrf,
                                    other.gameObject.transform.Find("pos_top")
                                        .position, Quaternion.identity);
                                TweenPosition tp = trnf.GetComponent<TweenPosition>();
                                tp.from = other.gameObject.transform.Find("pos_top")
                                    .position + Vector3.up*0.4f;
                                tp.to = other.gameObject.transform.Find("pos_top")
                                    .position + Vector3.up*4f;
                                Destroy(trnf.gameObject, 1f);
                            }
                        }
                        else
                        {
                            other.transform.parent.SendMessage("Damaged",
                                new Damage((m_freePlayer.Ap), true));

                            trnfAttacked = Instantiate(m_freePlayer.Hero.AttackedEffect,
                                trnfDamagePos.position,
                                this.transform.rotation) as Transform;
                        }

                        Destroy(trnfAttacked.gameObject, 2f);
                    }

                    

                }
                
            }
            else if (m_sShoot == "V" && this.transform.tag == "Projectile")
            {
                // In this branch, code "V" only deals damage when PVP is 1. It sends m_gmObj,
                // clears the mode and destroys the projectile right away.
                if (m_nPvp == 1)
                {
                    Debug.Log("Proj Attack Player : " + Time.time);
                    other.gameObject.transform.root.gameObject.SendMessage("Damaged", m_gmObj);
                    m_nPvp = 0;
                    GameObject.Destroy(gameObject);
                }
            }
            else if (m_sShoot == "S" && this.transform.tag == "Projectile")
            {
                // Code "S" uses the reference set through Summon. Unlike "P", it has no
                // gauge-forced critical, it targets the root of the hit object, and it sends
                // Hero.AttackPoint with the Damage flag set to false.
                if( m_summon != null)
                {
                    Debug.Log("m_summonm_summonm_summonm_summon");
                    if (m_summon.TargetMonster != other.gameObject.transform.root.gameObject)
                    {
                        m_summon.TargetMonster = other.gameObject.transform.root.gameObject;
                    }

                    bool bTemp = false;
                    if (Random.Range(1f, 100f) <= m_summon.Hero.CriticalRatio * 100f)
                    {
                        bTemp = true;
                    }
                    else
                    {
                        bTemp = false;
                    }


                    Transform trnfAttacked = null;
                    Transform trnfDamagePos = other.gameObject.transform.Find("pos_damage");
                    
                    if (bTemp)
                    {
                        // A critical doubles AttackPoint: 15 becomes Damage(30, false), sent to
                        // the collider's parent.
                        other.transform.parent.SendMessage("Damaged", new Damage((m_summon.Hero.AttackPoint * 2f), false));
                        trnfAttacked = Instantiate(m_summon.Hero.CriticalEffect,
                            trnfDamagePos.position,
                            trnfDamagePos.rotation) as
                            Transform;

                        //카메라 흔들기
                        Camera.main.SendMessage("OnShakeCamera");
                        if (m_summon.TargetMonster != null)
                        {
                            Transform trnf = (Transform)Instantiate(m_trnfCrEffPrf, other.gameObject.transform.Find("pos_top")
                                .position, Quaternion.identity);
                            TweenPosition tp = trnf.GetComponent<TweenPosition>();
                            tp.from = other.gameObject.transform.Find("pos_top")
                                .position + Vector3.up * 0.4f;
                            tp.to = other.gameObject.transform.Find("pos_top")
                                .position + Vector3.up * 4f;
                            Destroy(trnf.gameObject, 1f);
                        }
                    }
                    else
                    {
                        other.transform.parent.SendMessage("Damaged", new Damage(m_summon.Hero.AttackPoint, false));
                        trnfAttacked = Instantiate(m_summon.Hero.AttackedEffect, trnfDamagePos.position, this.transform.rotation) as Transform;
                    }
                    
                    
                    // As with the player path, the spawned hit effect lives for two seconds.
                    Destroy(trnfAttacked.gameObject, 2f);
                }
                
            }



            // After a monster hit, the projectile survives only for code "M", or for code "V" with
            // PVP 2. Every other code, including "P" and "S", is destroyed here.
            if (m_sShoot == "M")
            {
            }
            else if (m_sShoot == "V" && m_nPvp == 2)
            {
            }
            else
            {
                Destroy(gameObject);
            }
        }
        //2) 플레이어 몬스터한테 맞아
        else if (other.transform.root.tag == "Player" && other.tag == "Character")
        {
            // Code "M" hitting a player character sends "Damaged2" with whichever monster
            // reference was set, checking CMonster first. If neither is set, nothing is sent and
            // no effect spawns. pos_damage here only positions the effect.
            if (m_sShoot == "M" && this.transform.tag == "Projectile")
            {
                Transform trnfAttacked = other.gameObject.transform.Find("pos_damage");

                if (m_monster != null)
                {
                    other.gameObject.transform.root.gameObject.SendMessage("Damaged2", m_monster);

                    Transform trnf = Instantiate(m_monster.Monster.AttackedEffect, trnfAttacked.position, this.transform.rotation) as Transform;
                    Destroy(trnf.gameObject, 2f);
                }
                else if (m_freeMonster != null)
                {
                    other.gameObject.transform.root.gameObject.SendMessage("Damaged2", m_freeMonster);

                    Transform trnf = Instantiate(m_freeMonster.Monster.AttackedEffect, trnfAttacked.position,
                        this.transform.rotation) as Transform;
                    Destroy(trnf.gameObject, 2f);
                }
            }
            else if (m_sShoot == "V" && this.transform.tag == "Projectile" && m_nPvp == 2)
            {
                Debug.Log("Proj Attack Enemy : " + Time.time);
                other.gameObject.transform.root.gameObject.SendMessage("Damaged", m_gmObj);
                m_nPvp = 0;

                Destroy(gameObject);
            }


            // Codes "S" and "P" pass through player characters untouched. "M" is destroyed. "V"
            // with PVP 1 also survives, while "V" with PVP 2 was already reset to 0 above, so it
            // falls into this destroy.
            if (m_sShoot != "S" && m_sShoot != "P")
            {
                if (m_sShoot != "V" || m_nPvp != 1)
                {
                    Destroy(gameObject);
                }
            }
        }
        //3) 소환수 몬스터한테 맞아
        else if (other.transform.root.tag == "Summon" && other.tag == "Character")
        {
            // On a summon character only code "M" deals damage. It uses the same monster-reference
            // order as the player branch and then destroys itself immediately.
            if (m_sShoot == "M" && this.transform.tag == "Projectile")
            {
                Transform trnfAttacked = other.gameObject.transform.Find("pos_damage");

                if (m_monster != null)
                {
                    other.gameObject.transform.root.gameObject.SendMessage("Damaged2", m_monster);

                    Transform trnf = Instantiate(m_monster.Monster.AttackedEffect, trnfAttacked.position, this.transform.rotation) as Transform;
                    Destroy(trnf.gameObject, 2f);
                }
                else if (m_freeMonster != null)
                {
                    other.gameObject.transform.root.gameObject.SendMessage("Damaged2", m_freeMonster);

                    Transform trnf = Instantiate(m_freeMonster.Monster.AttackedEffect, trnfAttacked.position,
                        this.transform.rotation) as Transform;
                    Destroy(trnf.gameObject, 2f);
                }
                Destroy(gameObject);
            }
            

            // Every other code except "S" and "P", including "V" at any PVP value, is also removed
            // on touching a summon.
            if (m_sShoot != "S" && m_sShoot != "P")
            {
                Destroy(gameObject);
            }
        }
        else
        {
            // A hit on anything outside these cases removes the projectile after a one-second
            // delay rather than at once.
            Destroy(gameObject, 1f);
        }
        
        
    }
}
