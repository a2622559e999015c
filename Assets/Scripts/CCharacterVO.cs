/*
 * Holds one character's base stats, effect and sound asset names and its skill list, and loads the
 * named assets from asset bundles through CGameProxy. Only Init fills the effect, sound and
 * CharacterPrefab fields, so those getters return null until it runs. Setting selectedSkillIndex
 * chooses a SkillList entry, and the skill* properties then forward to it. Clone makes a copy with
 * cloned skills, and Reset clears the selection and each skill's state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCharacterVO {
    private int m_nNo;
	private string	m_sNm, m_sMdlNm, m_sImgNm, m_sType;
	private int		m_nAttrType, m_nMaxEnch;
	private float	m_fAtkPt;
	private int		m_nAtkCnt;
	private float	m_fAtkSpd, m_fAtkRng, m_fCrtPrb, m_fDefPt, m_fAvdPrb, m_fHthPt, m_fMvSpd;
	/// <summary>
	/// Loaded assets, null until Init fills them from the matching name fields below.
	/// </summary>
	private Transform m_trnfAtkEff, m_trnfPrjtlEff, m_trnfAtkdEff, m_trnfCrtEff;
	private AudioClip m_acRunSndEff, m_acAtkSndEff, m_acAtkdSndEff, m_acDthVoc, m_acTchSndEff;

	/// <summary>
	/// Attack increase as a whole-number percent, which AttackIncRatio divides by 100.
	/// </summary>
	int m_nAtkInc;

	/// <summary>
	/// Asset names read by Init; an empty string means that asset is not loaded.
	/// </summary>
	string	m_sAtkEff, m_sPrjtlEff, m_sAtkdEff, m_sCrtEff,
			m_sRunSndEff, m_sAtkSndEff, m_sAtkdSndEff, m_sDthVoc, m_sTchSndEff;

	/// <summary>
	/// Set to the full healthPoint by both constructors.
	/// </summary>
	float	m_fCurHthPt = 0;
	Transform m_trnfCharPrf = null;
	List<CSkillVO> m_sklList = new List<CSkillVO>();
	/// <summary>
	/// -1 means no skill is selected. The skill* forwarding properties index SkillList with this
	/// value, so reading them at -1 throws ArgumentOutOfRangeException.
	/// </summary>
	int m_nSelSklIdx = -1, m_nHero = 0;
	bool m_bOwn = false;
	/// <summary>
	/// Full constructor, also used by Clone; it stores asset names only, and loading happens later
	/// in Init.
	/// </summary>
	public CCharacterVO(int nNo, string sNm, string sMdlNm, string sImgNm, string sType, int nAttrType, int nMaxEnch,
	                    float fAtkPt, int nAtkCnt, float fAtkSpd, float fAtkRng, float fCrtPrb,
	                    float fDefPt, float fAvdPrb, float fHthPt, float fMvSpd,
	                    string sAtkEff, string sPrjtlEff, string sAtkdEff, string sCrtEff,
	                    string sRunSndEff, string sAtkSndEff, string sAtkdSndEff, string sDthVoc, string sTchSndEff,
                        int nAtkInc) {
        m_nNo = nNo;
		m_sNm = sNm;	m_sMdlNm = sMdlNm;	m_sImgNm = sImgNm;	m_sType = sType;
		m_nAttrType = nAttrType;	m_nMaxEnch = nMaxEnch;
		m_fAtkPt = fAtkPt;	m_nAtkCnt = nAtkCnt;
		m_fAtkSpd = fAtkSpd;	m_fAtkRng = fAtkRng;	m_fCrtPrb = fCrtPrb;
		m_fDefPt = fDefPt;	m_fAvdPrb = fAvdPrb;	m_fHthPt = fHthPt;	m_fMvSpd = fMvSpd;
		m_nAtkInc = nAtkInc;
		m_sAtkEff = sAtkEff;	m_sPrjtlEff = sPrjtlEff;	m_sAtkdEff = sAtkdEff;	m_sCrtEff = sCrtEff;
		m_sRunSndEff = sRunSndEff;	m_sAtkSndEff = sAtkSndEff;	m_sAtkdSndEff = sAtkdSndEff;
		m_sDthVoc = sDthVoc;	m_sTchSndEff = sTchSndEff;
		
		m_fCurHthPt = m_fHthPt;		m_nSelSklIdx = -1;
	}

    /// <summary>
    /// Stats-only constructor: the asset name fields are left null, so this form carries no effect
    /// or sound names.
    /// </summary>
    public CCharacterVO(int nNo, string sNm, string sMdlNm, string sImgNm, string sType, int nAttrType, int nMaxEnch,
                        float fAtkPt, int nAtkCnt, float fAtkSpd, float fAtkRng, float fCrtPrb,
                        float fDefPt, float fAvdPrb, float fHthPt, float fMvSpd,
                        int nAtkInc)
    {
        m_nNo = nNo;
        m_sNm = sNm;
        m_sMdlNm = sMdlNm;
        m_sImgNm = sImgNm;
        m_sType = sType;
        m_nAttrType = nAttrType;
        m_nMaxEnch = nMaxEnch;
        m_fAtkPt = fAtkPt;
        m_nAtkCnt = nAtkCnt;
        m_fAtkSpd = fAtkSpd;
        m_fAtkRng = fAtkRng;
        m_fCrtPrb = fCrtPrb;
        m_fDefPt = fDefPt;
        m_fAvdPrb = fAvdPrb;
        m_fHthPt = fHthPt;
        m_fMvSpd = fMvSpd;
        m_nAtkInc = nAtkInc;

        m_fCurHthPt = m_fHthPt; m_nSelSklIdx = -1;
    }

	public bool IsOwn{ get { return m_bOwn; } set { m_bOwn = value;} }

	/// <summary>
	/// Cached prefab set by Init; null before Init has run.
	/// </summary>
	public Transform CharacterPrefab  { 
		get { 
			return m_trnfCharPrf; 
		}
	}

	/// <summary>
	/// Loads the model from its bundle on every read instead of using the Init cache, building the
	/// bundle name the same way Init does.
	/// </summary>
	public Transform CharacterPrefab2  { 
		get { 
			AssetBundle abTmp = CGameProxy.Instance.GetAssetBundle( "Characters" + m_sMdlNm.Substring(0,3) + ".unity3d");
			return abTmp.Load( m_sMdlNm, typeof(Transform)) as Transform;
		}
	}

	public int Hero{ get { return m_nHero; } set { m_nHero = value; } }

	public int		CharacterNo {	get { return m_nNo;	} }
	public string	characterName {	get { return m_sNm;	} }
	public string	modelName	{	get { return m_sMdlNm;	} }
	public string	imageName	{	get { return m_sImgNm;	} }
	public string	type	{	get { return m_sType;	} }
	public int		attributeType	{	get { return m_nAttrType;	} }
	public int		maxEnchant	{	get { return m_nMaxEnch;	} }
	public float	attackPoint	{	get { return m_fAtkPt;	} }
	public float	attackSpeed	{	get { return m_fAtkSpd;	} }
	public float	criticalRatio	{	get { return m_fCrtPrb;	} }
	public int		attackCount	{	get { return m_nAtkCnt;	} }
	public float	defencePoint	{	get { return m_fDefPt;	} }
	public float	avoidRatio	{	get { return m_fAvdPrb;	} }
	public float	healthPoint	{	get { return m_fHthPt;	} }
	public float	attackRange{	get { return m_fAtkRng;} }
	public float	moveSpeed	{	get { return m_fMvSpd;	} }
	
	public Transform	attackEffect	{	get { return m_trnfAtkEff;	} }
	public Transform	projectile	{	get { return m_trnfPrjtlEff;	} }
	public Transform	attackedEffect	{	get { return m_trnfAtkdEff;	} }
	public Transform	criticalEffect	{	get { return m_trnfCrtEff;	} }
	
	public AudioClip	runSoundEffect	{	get { return m_acRunSndEff;	} }
	public AudioClip	attackSoundEffect	{	get { return m_acAtkSndEff;	} }
	public AudioClip	attackedSoundEffect	{	get { return m_acAtkdSndEff;	} }
	public AudioClip	deathVoice	{	get { return m_acDthVoc;	} }
	public AudioClip	touchSoundEffect	{	get { return m_acTchSndEff;	} }

	/// <summary>
	/// Picks which SkillList entry the properties below forward to; it must be a valid index before
	/// any of them is read.
	/// </summary>
	public int	selectedSkillIndex { get { return m_nSelSklIdx; } set { m_nSelSklIdx = value; } }
	public List<CSkillVO> SkillList	{ get { return m_sklList; } 	}

	public float skillDamageRange	{	get { return m_sklList[m_nSelSklIdx].skillDamageRange;	} }
	public float skillCoolDownTime	{	get { return m_sklList[m_nSelSklIdx].skillCoolDownTime;	} }
	/// <summary>
	/// The setter writes through to the selected CSkillVO, so changes to its cool time stay on that
	/// skill object.
	/// </summary>
	public float skillCoolTime	{	get { return m_sklList[m_nSelSklIdx].skillCoolTime;	} set { m_sklList[m_nSelSklIdx].skillCoolTime = value; } }
	public float SkillDelay{	get { return m_sklList[m_nSelSklIdx].SkillDelay; }}
	public int SkillCount{	get { return m_sklList[m_nSelSklIdx].SkillCount; }}
	public float SkillDuration{get { return m_sklList[m_nSelSklIdx].SkillDuration; }}
	public float skillRange	{	get { return m_sklList[m_nSelSklIdx].skillRange;	} }
	public float skillAttack{get { return m_sklList[m_nSelSklIdx].skillAttackPoint;	} }
	public string skillType	{	get { return m_sklList[m_nSelSklIdx].skillType;		} }
	public Transform DebuffEffect{	get { return m_sklList[m_nSelSklIdx].DebuffEffect;		} }
	public string stat		{	get { return m_sklList[m_nSelSklIdx].stat;			} }
	public int effectTime	{	get { return m_sklList[m_nSelSklIdx].effectTime;	} }
	public float incRatio	{	get { return m_sklList[m_nSelSklIdx].incRatio;		} }
	public string skillDamageObject	{	get { return m_sklList[m_nSelSklIdx].skillDamageObject;	} }
	public Transform skillEffect{	get { return m_sklList[m_nSelSklIdx].skillEffectPrefab;	} }
	public Transform skillAttackedEffect	{	get { return m_sklList[m_nSelSklIdx].skillAttackedEffectPrefab;	} }
	public Transform skillGeneralAttackedEffect	{	get { return m_sklList[m_nSelSklIdx].skillGeneralAttackedEffectPrefab; } }
	public Transform skillProjectileEffect{	get { return m_sklList[m_nSelSklIdx].skillProjectileEffectPrefab;	} }
	public AudioClip skillSoundEffect{	get { return m_sklList[m_nSelSklIdx].skillSoundEffect; } }
	public AudioClip skillAttackedSoundEffect{	get { return m_sklList[m_nSelSklIdx].skillAttackedSoundEffect; } }
	public string skillEffect2Object{	get { return m_sklList[m_nSelSklIdx].skillEffect2Object;	} }
	public int skillEffect2Position{	get { return m_sklList[m_nSelSklIdx].skillEffect2Position;	} }
	public Transform skillEffect2Prefab{	get { return m_sklList[m_nSelSklIdx].skillEffect2Prefab;	} }

	/// <summary>
	/// m_nAtkInc 25 gives 0.25.
	/// </summary>
	public float AttackIncRatio{ get { return m_nAtkInc / 100.0f; } }

	/// <summary>
	/// Copies stats and asset names and clones each skill. It does not copy IsOwn, Hero, the
	/// selected skill index or any loaded asset, so the copy starts with no selection and needs
	/// Init before its prefab or effects are used.
	/// </summary>
	public CCharacterVO Clone(){
		CCharacterVO ccTmp = new CCharacterVO(m_nNo, m_sNm, m_sMdlNm, m_sImgNm, m_sType, m_nAttrType, m_nMaxEnch,
		                                      m_fAtkPt, m_nAtkCnt, m_fAtkSpd, m_fAtkRng, m_fCrtPrb,
		                                      m_fDefPt, m_fAvdPrb, m_fHthPt, m_fMvSpd,
		                                      m_sAtkEff, m_sPrjtlEff, m_sAtkdEff, m_sCrtEff,
		                                      m_sRunSndEff, m_sAtkSndEff, m_sAtkdSndEff, m_sDthVoc, m_sTchSndEff, m_nAtkInc);
		for( int i = 0; i < m_sklList.Count; ++i ){
			ccTmp.SkillList.Add( m_sklList[i].Clone() );
		}
		return ccTmp;
	}

	/// <summary>
	/// Effects and sounds come from fixed bundles and load only when their name is not empty. The
	/// character prefab always loads, from a bundle named after the first three characters of the
	/// model name: model name abcXYZ uses Charactersabc.unity3d. A model name shorter than three
	/// characters makes Substring throw.
	/// </summary>
	public void Init(){
		AssetBundle abTmp =  CGameProxy.Instance.GetAssetBundle( "Effects001.unity3d");
		if( m_sAtkEff != string.Empty )
			m_trnfAtkEff = abTmp.Load( m_sAtkEff, typeof(Transform)) as Transform;
		if( m_sPrjtlEff != string.Empty )
			m_trnfPrjtlEff = abTmp.Load( m_sPrjtlEff, typeof(Transform)) as Transform;
		if( m_sAtkdEff != string.Empty )
			m_trnfAtkdEff = abTmp.Load( m_sAtkdEff, typeof(Transform)) as Transform;
		if( m_sCrtEff != string.Empty )
			m_trnfCrtEff = abTmp.Load( m_sCrtEff, typeof(Transform)) as Transform;

		abTmp =  CGameProxy.Instance.GetAssetBundle( "Sounds001.unity3d");
		if( m_sRunSndEff != string.Empty )
			m_acRunSndEff = abTmp.Load( m_sRunSndEff, typeof(AudioClip)) as AudioClip;
		if( m_sAtkSndEff != string.Empty )
			m_acAtkSndEff = abTmp.Load( m_sAtkSndEff, typeof(AudioClip)) as AudioClip;
		if( m_sAtkdSndEff != string.Empty )
			m_acAtkdSndEff = abTmp.Load( m_sAtkdSndEff, typeof(AudioClip)) as AudioClip;
		if( m_sDthVoc != string.Empty )
			m_acDthVoc = abTmp.Load( m_sDthVoc, typeof(AudioClip)) as AudioClip;
		if( m_sTchSndEff != string.Empty )
			m_acTchSndEff = abTmp.Load( m_sTchSndEff, typeof(AudioClip)) as AudioClip;

		abTmp = CGameProxy.Instance.GetAssetBundle( "Characters" + m_sMdlNm.Substring(0,3) + ".unity3d");
		m_trnfCharPrf = abTmp.Load( m_sMdlNm, typeof(Transform)) as Transform;
	}

	/// <summary>
	/// Returns to the no-selection state and resets every skill, keeping stats and loaded assets.
	/// </summary>
	public void Reset(){
		m_nSelSklIdx = -1;
		for( int i = 0; i < m_sklList.Count; ++i ){
			m_sklList[i].Reset();
		}
	}

	/// <summary>
	/// The ByIndex methods ignore selectedSkillIndex and index SkillList directly, so they work
	/// with no selection but throw on an out-of-range index.
	/// </summary>
	public string GetSkillImageByIndex( int nIdx ){	return m_sklList[nIdx].skillImage;	}
	public void ResetSkillCoolTime( int nIdx ){ m_sklList[nIdx].skillCoolTime = 0; }
	/// <summary>
	/// Adds the same amount to every skill's cool time, whether or not it is selected.
	/// </summary>
	public void AddSkillCoolTime( float fTm){
		for( int i = 0; i < m_sklList.Count; ++i ){
			m_sklList[i].skillCoolTime += fTm;
		}
	}
	public void AddSkillVO( CSkillVO skillVO ){ m_sklList.Add(skillVO);	}
	public float GetSkillCoolTimeByIndex( int nIdx ){	return m_sklList[nIdx].skillCoolTime;	}
	public float GetSkillCoolDownTimeByIndex( int nIdx ){	return m_sklList[nIdx].skillCoolDownTime;	}
	public string GetStatByIndex( int nIdx ){	return m_sklList[nIdx].stat;	}
	public int GetEffectTimeByIndex( int nIdx ){return m_sklList[nIdx].effectTime; }
	/// <summary>
	/// Returns the skill's second effect prefab (skillEffect2Prefab), not skillEffectPrefab.
	/// </summary>
	public Transform GetSkillEffectByIndex( int nIdx ){return m_sklList[nIdx].skillEffect2Prefab; }
	public string GetSkillTypeByIndex( int nIdx ){return m_sklList[nIdx].skillType; }
}
