/*
 * Unity component holding a bonus card's UI references, counters, asset bundles and player object;
 * only the turn flag can be read or set from outside.
 */
using UnityEngine;
using LitJson;

public class CBonusCard : MonoBehaviour
{
    UISprite m_uiSprite;

    int m_nCnt;

    bool m_bTurn;
    bool m_bCount;
    float m_fCount;

    UILabel m_lblCount;
    UILabel m_lblItemNm;

	UIButton m_uiButton;
	
    float m_fSpeed = 3.0f;

	int m_nNextCnt = 5;
	int m_nCdRtCnt = 6;

    int m_nSelIdx;
    int m_nSeqNo;

	AssetBundle m_bundleEffs;
    AssetBundle m_bundleSnds;
    
    GameObject m_gmObjPlayer;

	public bool Turn {
		get{ return m_bTurn; }
		set{ m_bTurn = value; }
	}

}
