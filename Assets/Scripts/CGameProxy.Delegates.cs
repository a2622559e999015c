/*
 * Declares delegate types nested in CGameProxy, each fixing the parameter list and void return
 * that a callback must match. Outside the class they are named as CGameProxy.FinishDelegate and so
 * on. The types hold no state and impose no call order. A variable of any of these types can hold
 * several methods combined with +=, which then run in the order they were added.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public partial class CGameProxy : MonoBehaviour
{
    #region delegate
    /// <summary>
    /// A method matches only if it returns void and takes exactly one int. Delegates elsewhere with
    /// the same signature are still distinct types, so an instance of one cannot be assigned to
    /// another without wrapping it.
    /// </summary>
    public delegate void FinishDelegate(int nDv);
    public delegate void ComposeHeroFinishDelegate(CHeroVO heroVO);
    /// <summary>
    /// Parameterless callbacks like this one pass no values to the handler.
    /// </summary>
    public delegate void EquipJewelFinishDelegate();
    public delegate void SelectEquipmentFinishDelegate();
    public delegate void SellHeroFinishDelegate(int nGold);
    public delegate void SelectKeyRewardFinishDelegate(int nSelItemCd, int nCnt, CHeroVO heroVO);
    public delegate void EnchantHeroFinishDelegate(int nRslt, int nHeroNo);
    public delegate void SellJewelFinishDelegate(string sItemNm, int nGold);
    public delegate void TutorialFinishDelegate();
    public delegate void MakeStoneFinishDelegate(string sRslt, int nItemCd, int nRsltItemCd);
    /// <summary>
    /// Four of the five parameters are int, so a caller that swaps two of them still compiles and
    /// passes the wrong values silently.
    /// </summary>
    public delegate void AddSPointFinishDelegate(int nDv, int nReslt, int nCnt, string sIds, int nTot);
    public delegate void BuyGoldFinishDelegate(int nGold);
    public delegate void BuyDiamondFinishDelegate(int nDia);
    public delegate void BuyMagicFinishDelegate(int nMagic);
    public delegate void BuyWingFinishDelegate(int nWing);
    public delegate void BuyExtendFinishDelegate(int nGdsNo);

    public delegate void UpdGuideFinishDelegate();
    public delegate void UpdMissionFinishDelegate();

    /// <summary>
    /// The total count and the list are separate arguments, so the type does not require nTotCnt to
    /// equal heroList.Count.
    /// </summary>
    public delegate void GetPostBoxListFinishDelegate(int nTotCnt, string sRet, List<CHeroVO> heroList);
    public delegate void UpdatePostBoxDelegate(bool bNew);

    public delegate void GetSceneInfoFinishDelegate();

    public delegate void SPointFinishDelegate(int nDv, int nCnt, string sIds, int nTot);

    public delegate void GetAchieveDailyListFinishDelegate(int nCnt);
    public delegate void ReceiveAchieveDailyRewardFinishDelegate(int nRetVal);

    public delegate void GetAccountAchieveListFinishDelegate(List<CAchieveVO> list, int nCnt);
    public delegate void GetAccountAchieveRewardsCountFinishDelegate(int nCnt);
    public delegate void ReceiveAccountAchieveRewardsFinishDelegate(List<CAchieveVO> list);

    public delegate void ChangeNicknameFinishDelegate(int nRet);
    public delegate void ContinuePlayFinishDelegate();
    public delegate void SaveGameFinishDelegate(string sResult, int nAreaNum);
    public delegate void ExchangeHeroesFinishDelegate();

    public delegate void GetCharacterListFinishDelegate();
    public delegate void GetCharacterSkillListFinishDelegate(CCharacterVO charVO);

    public delegate void GetRulerInfoFinishDelegate(int nOldAreaCd, int nOldDgnCd, int nAreaCd, int nDgnCd);

    public delegate void EnterFreeBattleFinishDelegate(int nDiff);
    public delegate void GetFreeBattleInfoFinishDelegate(int nDifly);

    public delegate void GetFriendsListFinishDelegate(List<CFriendVO> list);
    public delegate void GetFriendsListByNicknameFinishDelegate(List<CFriendVO> list);
    public delegate void DelFriendFinishDelegate(int nRet, int nRel);
    /// <summary>
    /// teamList is a jagged array, so each inner CHeroVO array can have its own length, and an
    /// inner slot stays null until it is assigned.
    /// </summary>
    public delegate void FriendInfoFinishDelegate(CAccountVO acntVO, CHeroVO[][] teamList, int nFrndRel, string sIn, string sOut, string[] sArrFOF);
    public delegate void SummonFriendHeroFinishDelegate(CAccountVO acntVO, int nRel, string sIn, string sOut, string[] sArr);
    public delegate void SupportHeroFinishDelegate(CAccountVO acntVO, string sIn, string sOut, string[] sArr);

    public delegate void GetPvpInfoFinishDelegate();
    public delegate void GetPvpHeroListFinishDelegate(List<CHeroVO> list);
    public delegate void GetPvpRankingListFinishDelegate(List<CPvpRankVO> list);
    /// <summary>
    /// Each list entry is a string array whose length the type does not fix.
    /// </summary>
    public delegate void GetPvpRewardsListFinishDelegate(List<string[]> list);
    public delegate void ChangePvpDeckFinishDelegate(int nDeckIdx);
    public delegate void RemovePvpDeckFinishDelegate(int nDeckIdx);
    /// <summary>
    /// The hero array and the flag are independent arguments, so a handler receives both on every
    /// invocation.
    /// </summary>
    public delegate void StartPvpFinishDelegate(CHeroVO[] arrHeroVO, bool bIdle);
    public delegate void SavePvpResultFinishDelegate(int nAcqScr, int nAcqSPt);
    #endregion


    /// <summary>
    /// These declarations sit outside the delegate region, so collapsing that region leaves them
    /// visible. They are still nested in CGameProxy in the same way.
    /// </summary>
    public delegate void UseActiveItemFinishDelegate(int nGold);

    public delegate void UpgradeActiveSkillFinishDelegate();

    public delegate void UpdateMessageDelegate(string sCnts);

    public delegate void SummonHeroFinishDelegate(List<CHeroVO> heroList);

    public delegate void GetRankingListFinishDelegate(int nDv, int nCd, float fMyTm, List<string> list);

    public delegate void GetFeverFirstRankerFinishDelegate(List<string> list);

    /// <summary>
    /// The first parameter is long. A handler declared with an int there will not match, because
    /// delegate parameter types must be identical for value types.
    /// </summary>
    public delegate void RulerOfDungeonFinishDelegate( long lnRulerNo, 
                                                       string sNicname, 
                                                       float fTm, 
                                                       string sImg, 
                                                       int nExpr);

    public delegate void GetDefenseTop3RankerFinishDelegate(List<string> list);

    /// <summary>
    /// A handler receives the rank, a string array and a separate string flag in this order.
    /// </summary>
    public delegate void SaveDefenseAreaFinishDelegate(int nRank, 
                                                        string[] sArr, 
                                                        string sSucYn); 

    public delegate void SaveFeverAreaFinishDelegate(int nRank, string[] sArr);

    public delegate void SaveFreePlayFinishDelegate();

    public delegate void UpdateResourceDelegate();

    public delegate void UseGoodsUpdateDelegate();

    public delegate void DungeonFinishDelegate(CAreaVO areaVO);

    public delegate void DungeonAllFinishDelegate(List<CAreaVO> areaList);
}
