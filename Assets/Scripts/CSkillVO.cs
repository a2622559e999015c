/*
 * Holds the fixed data of one skill (damage, ranges, cooldown, timing, type codes) and turns its
 * stored effect and sound names into prefab Transforms and AudioClips from two asset bundles
 * fetched through CGameProxy. Loading happens either in a constructor or later in Init, and the
 * m_bInit flag keeps it from running twice on the same instance. The only value meant to change
 * during play is the running cool time: it starts at the full cooldown, callers can set it, and
 * Reset restores it. Clone builds a fresh instance from the stored names, so the copy loads its
 * own references and starts at full cool time.
 */
using UnityEngine;

public class CSkillVO {
	/// <summary>
	/// Stored and passed on by Clone, but no property exposes it.
	/// </summary>
	private int m_nSklCd;
	private string m_sSklNm;
	private float m_fSklAtkPt;
	private float m_fSklRng;
	private float m_fSklDmgRng;
	private float m_fClDnTm;
	private string m_sSklImg;
	
	/// <summary>
	/// Running cool time, kept apart from the fixed cooldown m_fClDnTm; both constructors start it
	/// at the cooldown and Reset puts it back there, while the skillCoolTime setter lets callers
	/// change it in between.
	/// </summary>
	private float m_fClTm;
	
	/// <summary>
	/// These references stay null until loading runs, and stay null for good for any name equal to
	/// string.Empty.
	/// </summary>
	private Transform m_trnfSklEffPrb;
	private Transform m_trnfSklAtkdEffPrb;
	private Transform m_trnfSklGrlAtkedEffPrb;
	private Transform m_trnfSklPrjtlEffPrb;
	private AudioClip m_acSklSndEff;
	private AudioClip m_acSklAtkdSndEff;
	private string m_sDes;
	private string m_sSklTyp;
	private int m_nEffTm;
	private float m_fIncRatio;
	private string m_sStat;
	
	private Transform m_trnfSklEff2Prb;
	private string m_sSklEff2Obj;
	private int m_nSklEff2Pos;
	
	private string m_sDmgObj;
	
	/// <summary>
	/// Picked from the pair of skill type and stat codes rather than from a passed-in name; pairs
	/// not listed in the loading code leave it null.
	/// </summary>
	private Transform m_trnfDebffEff;

	private float m_fSklDelay;
	/// <summary>
	/// Also the divisor in skillAttackPoint.
	/// </summary>
	private int m_nSklCnt;

	/// <summary>
	/// True once the asset loading has run; Init checks it so the references are not loaded a
	/// second time.
	/// </summary>
	private bool m_bInit;
	
	private float m_fSklDur;
	
	/// <summary>
	/// The names are kept next to the loaded references so Init can load them later and Clone can
	/// rebuild an instance from them.
	/// </summary>
	private string m_sSklEff;
	private string m_sSklAtkdEff;
	private string m_sSklGrlAtkedEff;
	private string m_sSklPrjtlEff;
	private string m_sSklSndEff;
	private string m_sSklAtkdSndEff;
	private string m_sSklEff2;

	/// <summary>
	/// Always loads assets at once and marks the instance initialised, so both bundles returned by
	/// CGameProxy are dereferenced here and must be available; Clone uses this overload.
	/// </summary>
	public CSkillVO(int nSklCd, string sSklNm, float fSklAtkPt, float fSklRng, float fSklDmgRng, float fClDnTm, string sSklImg, string sSklEff, string sSklAtkdEff, string sSklGrlAtkedEff, string sSklPrjtlEff, string sSklSndEff, string sSklAtkdSndEff, string sDes, string sSklTyp, int nEffTm, float fIncRatio, string sStat, string sSklEff2, string sSklEff2Obj, int nSklEff2Pos, string sDmgObj, float fSklDelay, int nSklCnt, float fSklDur) {
		m_nSklCd = nSklCd;
		m_sSklNm = sSklNm;
		m_fSklAtkPt = fSklAtkPt;
		m_fSklRng = fSklRng;
		m_fSklDmgRng = fSklDmgRng;
		// The cool time starts equal to the cooldown, e.g. a cooldown of 5 gives skillCoolTime 5
		// until a caller changes it.
		m_fClTm = m_fClDnTm = fClDnTm;
		m_sSklImg = sSklImg;
		m_sDes = sDes;
		m_sSklTyp = sSklTyp;
		m_nEffTm = nEffTm;
		m_fIncRatio = fIncRatio;
		m_sStat = sStat;
		m_sSklEff2Obj = sSklEff2Obj;
		m_nSklEff2Pos = nSklEff2Pos;
		m_sDmgObj = sDmgObj;
		m_sSklEff = sSklEff;
		m_sSklAtkdEff = sSklAtkdEff;
		m_sSklGrlAtkedEff = sSklGrlAtkedEff;
		m_sSklPrjtlEff = sSklPrjtlEff;
		m_sSklSndEff = sSklSndEff;
		m_sSklAtkdSndEff = sSklAtkdSndEff;
		m_sSklEff2 = sSklEff2;
		m_fSklDelay = fSklDelay;
		m_nSklCnt = nSklCnt;
		m_fSklDur = fSklDur;
		
		m_bInit = true;
		
		AssetBundle l_abEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		
		// Only a name equal to string.Empty skips its load; any other name is looked up in the
		// effects bundle, and if the result is not a Transform, the as-cast leaves the field null.
		if(sSklEff != string.Empty) {
			m_trnfSklEffPrb = l_abEff.Load(sSklEff, typeof(Transform)) as Transform;
		}
		
		if(sSklAtkdEff != string.Empty) {
			m_trnfSklAtkdEffPrb = l_abEff.Load(sSklAtkdEff, typeof(Transform)) as Transform;
		}

		if(sSklGrlAtkedEff != string.Empty) {
			m_trnfSklGrlAtkedEffPrb = l_abEff.Load(sSklGrlAtkedEff, typeof(Transform)) as Transform;
		}

		if(sSklPrjtlEff != string.Empty) {
			m_trnfSklPrjtlEffPrb = l_abEff.Load(sSklPrjtlEff, typeof(Transform)) as Transform;
		}
		
		if(sSklEff2 != string.Empty) {
			m_trnfSklEff2Prb = l_abEff.Load(sSklEff2, typeof(Transform)) as Transform;
		}
		
		// The debuff prefab depends on both codes, and the same stat letter maps differently per
		// type: stat "P" loads the poison prefab under type "T" but the fear prefab under type
		// "S", and stat "S" loads attack_slow under "D" but stun under "S".
		if(m_sSklTyp == "T") {
			if(m_sStat == "P") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_poison", typeof(Transform)) as Transform;
			} else if(m_sStat == "B") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_blood", typeof(Transform)) as Transform;
			} else if(m_sStat == "F") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_fire", typeof(Transform)) as Transform;
			}			
		} else if(m_sSklTyp == "D") {
			if(m_sStat == "A") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_attack_down", typeof(Transform)) as Transform;
			} else if(m_sStat == "D") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_shield", typeof(Transform)) as Transform;
			} else if(m_sStat == "S") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_attack_slow", typeof(Transform)) as Transform;
			}			
		} else if(m_sSklTyp == "S") {
			if(m_sStat == "S") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
			} else if(m_sStat == "I") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_ice", typeof(Transform)) as Transform;
			} else if(m_sStat == "P") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_fear", typeof(Transform)) as Transform;
			} else if(m_sStat == "L") {
				m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_lightning2", typeof(Transform)) as Transform;
			}			
		}

		// Sounds come from a second bundle and are cast to AudioClip in the same way.
		AssetBundle l_abSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		
		if(sSklSndEff != string.Empty) {
			m_acSklSndEff = l_abSnd.Load(sSklSndEff, typeof(AudioClip)) as AudioClip;
		}

		if(sSklAtkdSndEff != string.Empty) {
			m_acSklAtkdSndEff = l_abSnd.Load(sSklAtkdSndEff, typeof(AudioClip)) as AudioClip;
		}
	}

	/// <summary>
	/// Same as the first overload, except that bInit false skips all asset loading and leaves
	/// m_bInit false, so every reference stays null until Init is called.
	/// </summary>
	public CSkillVO(int nSklCd, string sSklNm, float fSklAtkPt, float fSklRng, float fSklDmgRng, float fClDnTm, string sSklImg, string sSklEff, string sSklAtkdEff, string sSklGrlAtkedEff, string sSklPrjtlEff, string sSklSndEff, string sSklAtkdSndEff, string sDes, string sSklTyp, int nEffTm, float fIncRatio, string sStat, string sSklEff2, string sSklEff2Obj, int nSklEff2Pos, string sDmgObj, float fSklDelay, int nSklCnt, float fSklDur, bool bInit) {
		m_nSklCd = nSklCd;
		m_sSklNm = sSklNm;
		m_fSklAtkPt = fSklAtkPt;
		m_fSklRng = fSklRng;
		m_fSklDmgRng = fSklDmgRng;
		m_fClTm = m_fClDnTm = fClDnTm;
		m_sSklImg = sSklImg;
		m_sDes = sDes;
		m_sSklTyp = sSklTyp;
		m_nEffTm = nEffTm;
		m_fIncRatio = fIncRatio;
		m_sStat = sStat;
		m_sSklEff2Obj = sSklEff2Obj;
		m_nSklEff2Pos = nSklEff2Pos;
		m_sDmgObj = sDmgObj;
		m_sSklEff = sSklEff;
		m_sSklAtkdEff = sSklAtkdEff;
		m_sSklGrlAtkedEff = sSklGrlAtkedEff;
		m_sSklPrjtlEff = sSklPrjtlEff;
		m_sSklSndEff = sSklSndEff;
		m_sSklAtkdSndEff = sSklAtkdSndEff;
		m_sSklEff2 = sSklEff2;
		m_fSklDelay = fSklDelay;
		m_nSklCnt = nSklCnt;
		m_fSklDur = fSklDur;
		
		m_bInit = bInit;	
		
		if(bInit) {
			// Each lookup below uses the same name-to-prefab mapping as the first constructor and
			// Init.
			AssetBundle l_abEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
			
			if(sSklEff != string.Empty) {
				m_trnfSklEffPrb = l_abEff.Load(sSklEff, typeof(Transform)) as Transform;
			}
			
			if(sSklAtkdEff != string.Empty) {
				m_trnfSklAtkdEffPrb = l_abEff.Load(sSklAtkdEff, typeof(Transform)) as Transform;
			}
	
			if(sSklGrlAtkedEff != string.Empty) {
				m_trnfSklGrlAtkedEffPrb = l_abEff.Load(sSklGrlAtkedEff, typeof(Transform)) as Transform;
			}
	
			if(sSklPrjtlEff != string.Empty) {
				m_trnfSklPrjtlEffPrb = l_abEff.Load(sSklPrjtlEff, typeof(Transform)) as Transform;
			}
			
			if(sSklEff2 != string.Empty) {
				m_trnfSklEff2Prb = l_abEff.Load(sSklEff2, typeof(Transform)) as Transform;
			}
			
			if(m_sSklTyp == "T") {
				if(m_sStat == "P") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_poison", typeof(Transform)) as Transform;
				} else if(m_sStat == "B") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_blood", typeof(Transform)) as Transform;
				} else if(m_sStat == "F") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_fire", typeof(Transform)) as Transform;
				}			
			} else if(m_sSklTyp == "D") {
				if(m_sStat == "A") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_attack_down", typeof(Transform)) as Transform;
				} else if(m_sStat == "D") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_shield", typeof(Transform)) as Transform;
				} else if(m_sStat == "S") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_attack_slow", typeof(Transform)) as Transform;
				}			
			} else if(m_sSklTyp == "S") {
				if(m_sStat == "S") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
				} else if(m_sStat == "I") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_ice", typeof(Transform)) as Transform;
				} else if(m_sStat == "P") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_fear", typeof(Transform)) as Transform;
				} else if(m_sStat == "L") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_lightning2", typeof(Transform)) as Transform;
				}			
			}
	
			AssetBundle l_abSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
			
			if(sSklSndEff != string.Empty) {
				m_acSklSndEff = l_abSnd.Load(sSklSndEff, typeof(AudioClip)) as AudioClip;
			}
	
			if(sSklAtkdSndEff != string.Empty) {
				m_acSklAtkdSndEff = l_abSnd.Load(sSklAtkdSndEff, typeof(AudioClip)) as AudioClip;
			}
		}
	}
	
	public bool IsInit {
		get {
			return m_bInit;
		}
	}
	
	public float SkillDelay {
		get {
			return m_fSklDelay;
		}
	}

	public int SkillCount {
		get {
			return m_nSklCnt;
		}
	}
	
	public float SkillDuration {
		get {
			return m_fSklDur;
		}
	}
	
	public string Description {
		get {
			return m_sDes;
		}
	}
	
	public string skillType {
		get {
			return m_sSklTyp;
		}
	}
	
	public string stat {
		get {
			return m_sStat;
		}
	}
	
	public int effectTime {
		get {
			return m_nEffTm;
		}
	}

	public float incRatio {
		get {
			return m_fIncRatio;
		}
	}

	public string skillName {
		get {
			return m_sSklNm;
		}
	}
	
	/// <summary>
	/// Divides the total attack point by the skill count, e.g. 120 with a count of 3 returns 40;
	/// the int count is promoted to float, so a count of 0 yields infinity, or NaN for 0/0, instead
	/// of throwing.
	/// </summary>
	public float skillAttackPoint {
		get {
			return m_fSklAtkPt / m_nSklCnt;
		}
	}
	
	public float skillRange {
		get {
			return m_fSklRng;
		}
	}
	
	public float skillDamageRange {
		get {
			return m_fSklDmgRng;
		}
	}
	
	/// <summary>
	/// Fixed after construction and never written again; Reset copies it back into the running cool
	/// time.
	/// </summary>
	public float skillCoolDownTime {
		get {
			return m_fClDnTm;
		}
	}
	
	public string skillImage {
		get {
			return m_sSklImg;
		}
	}
	
	/// <summary>
	/// Read-write so callers can change the running cool time without touching skillCoolDownTime.
	/// </summary>
	public float skillCoolTime {
		get {
			return m_fClTm;
		}
		set {
			m_fClTm = value;
		}
	}
	
	public string skillDamageObject {
		get {
			return m_sDmgObj;
		}
	}
	
	public string skillEffect2Object {
		get {
			return m_sSklEff2Obj;
		}
	}
	
	public int skillEffect2Position {
		get {
			return m_nSklEff2Pos;
		}
	}
	
	public Transform skillEffect2Prefab {
		get {
			return m_trnfSklEff2Prb;
		}
	}

	public Transform skillEffectPrefab {
		get {
			return m_trnfSklEffPrb;
		}
	}

	public Transform skillAttackedEffectPrefab {
		get {
			return m_trnfSklAtkdEffPrb;
		}
	}

	public Transform skillGeneralAttackedEffectPrefab {
		get {
			return m_trnfSklGrlAtkedEffPrb;
		}
	}

	public Transform skillProjectileEffectPrefab {
		get {
			return m_trnfSklPrjtlEffPrb;
		}
	}

	public AudioClip skillSoundEffect {
		get {
			return m_acSklSndEff;
		}
	}
	
	public AudioClip skillAttackedSoundEffect {
		get {
			return m_acSklAtkdSndEff;
		}
	}
	
	/// <summary>
	/// Null when the type and stat pair is not one of those the loading code checks.
	/// </summary>
	public Transform DebuffEffect {
		get {
			return m_trnfDebffEff;
		}
	}

	/// <summary>
	/// Passes every stored value except the running cool time and the loaded references, so the
	/// copy starts at full cooldown. The loading constructor fetches its references from the
	/// bundles again and marks the copy initialised whatever this instance's m_bInit is.
	/// </summary>
	public CSkillVO Clone() {
		return new CSkillVO(m_nSklCd, m_sSklNm, m_fSklAtkPt, m_fSklRng, m_fSklDmgRng, m_fClDnTm, m_sSklImg, m_sSklEff, m_sSklAtkdEff, m_sSklGrlAtkedEff, m_sSklPrjtlEff, m_sSklSndEff, m_sSklAtkdSndEff, m_sDes, m_sSklTyp, m_nEffTm, m_fIncRatio, m_sStat, m_sSklEff2, m_sSklEff2Obj, m_nSklEff2Pos, m_sDmgObj, m_fSklDelay, m_nSklCnt, m_fSklDur);
	}

	/// <summary>
	/// Deferred form of the constructor loading for instances built with bInit false. It repeats
	/// the same lookups from the stored names and then sets m_bInit, so later calls do nothing.
	/// </summary>
	public void Init() {
		if(!m_bInit) {
			AssetBundle l_abEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
			
			if(m_sSklEff != string.Empty) {
				m_trnfSklEffPrb = l_abEff.Load(m_sSklEff, typeof(Transform)) as Transform;
			}
			
			if(m_sSklAtkdEff != string.Empty) {
				m_trnfSklAtkdEffPrb = l_abEff.Load(m_sSklAtkdEff, typeof(Transform)) as Transform;
			}
	
			if(m_sSklGrlAtkedEff != string.Empty) {
				m_trnfSklGrlAtkedEffPrb = l_abEff.Load(m_sSklGrlAtkedEff, typeof(Transform)) as Transform;
			}
	
			if(m_sSklPrjtlEff != string.Empty) {
				m_trnfSklPrjtlEffPrb = l_abEff.Load(m_sSklPrjtlEff, typeof(Transform)) as Transform;
			}
			
			if(m_sSklEff2 != string.Empty) {
				m_trnfSklEff2Prb = l_abEff.Load(m_sSklEff2, typeof(Transform)) as Transform;
			}
			
			if(m_sSklTyp == "T") {
				if(m_sStat == "P") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_poison", typeof(Transform)) as Transform;
				} else if(m_sStat == "B") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_blood", typeof(Transform)) as Transform;
				} else if(m_sStat == "F") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_fire", typeof(Transform)) as Transform;
				}			
			} else if(m_sSklTyp == "D") {
				if(m_sStat == "A") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_attack_down", typeof(Transform)) as Transform;
				} else if(m_sStat == "D") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_shield", typeof(Transform)) as Transform;
				} else if(m_sStat == "S") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_attack_slow", typeof(Transform)) as Transform;
				}			
			} else if(m_sSklTyp == "S") {
				if(m_sStat == "S") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
				} else if(m_sStat == "I") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_ice", typeof(Transform)) as Transform;
				} else if(m_sStat == "P") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_fear", typeof(Transform)) as Transform;
				} else if(m_sStat == "L") {
					m_trnfDebffEff = l_abEff.Load("rpmfx_debuff_lightning2", typeof(Transform)) as Transform;
				}			
			}
	
			AssetBundle l_abSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
			
			if(m_sSklSndEff != string.Empty) {
				m_acSklSndEff = l_abSnd.Load(m_sSklSndEff, typeof(AudioClip)) as AudioClip;
			}
	
			if(m_sSklAtkdSndEff != string.Empty) {
				m_acSklAtkdSndEff = l_abSnd.Load(m_sSklAtkdSndEff, typeof(AudioClip)) as AudioClip;
			}
			
			// Set only after every load has run, so if a load throws, the flag stays false and a
			// later call starts over from the first lookup.
			m_bInit = true;
		}
	}

	/// <summary>
	/// Restores only the running cool time to the fixed cooldown; loaded references and all other
	/// values are untouched.
	/// </summary>
	public void Reset() {
		m_fClTm = m_fClDnTm;
	}
}
