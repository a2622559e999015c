using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using SolnoNex;

public partial class CGameProxy : MonoBehaviour
{
    #region Event
    // ok----------------------------------------->
    private void OnExchangeHeroes(string sRslt)
    {
        // A success reply has the status, then a slot count, then that many slot records. Any
        // other status leaves the team untouched.
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnExchangeHeroes :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            int nCount = int.Parse(sRslts[i++]);
            // ClearTeam runs before the loop, so any slot missing from the reply ends up empty
            // rather than keeping its old hero.
            ClearTeam();
            for (int j = 0; j < nCount; j++)
            {
                // Each slot record holds the team index, slot index and hero number at positions
                // 0, 1 and 2.
                string[] sInfo = sRslts[i++].Split('\u0002');
                int nHeroNo = int.Parse(sInfo[2]);
                // A hero number of 0 or less leaves that slot empty after ClearTeam. Otherwise the
                // slot gets whatever GetHeroByHeroNo returns for that number, and Init is run on
                // it.
                if (nHeroNo > 0)
                {
                    m_teamList[int.Parse(sInfo[0])][int.Parse(sInfo[1])] = GetHeroByHeroNo(nHeroNo);
                    m_teamList[int.Parse(sInfo[0])][int.Parse(sInfo[1])].Init();
                }
            }
            // ExchangeHeroesFinish runs only after every slot record has been applied.
            ExchangeHeroesFinish();
        }
        else
        {
            // On failure the status and the second field are only logged, and no local state
            // changes.
            Debug.Log("OnExchangeHeroes :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void UpdActiveTeam(int nActTeam)
    {
        // The active team is set locally before the request is sent, so it already holds the new
        // value while the request is pending. OnUpdActiveTeam then applies the account record the
        // server returns.
        m_acntVO.ActiveTeam = nActTeam;
        CHttpDelegate.Instance.UpdActiveTeam(OnUpdActiveTeam, OnError, m_acntVO.AccountNo, nActTeam);
    }
    private void OnUpdActiveTeam(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnUpdActiveTeam :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
        }
        else
        {
            Debug.Log("OnExchangeHeroes :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void EnchantHero(int nHeroNo, string sMat)
    {
        Debug.Log("EnchantHero : " + nHeroNo + "----->" + sMat);
        CHttpDelegate.Instance.EnchantHero(OnEnchantHero, OnError, m_acntVO.AccountNo, nHeroNo, sMat);
    }
    private void OnEnchantHero(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnEnchantHero :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the status, the enchant result, the hero number, the ':'-joined
            // material list, the account record and the hero's new record, in that order.
            int nRslt = int.Parse(sRslts[i++]);     // 0: success, 1: failure
            int nHeroNo = int.Parse(sRslts[i++]);
            // The enchanted hero is looked up before the materials are deleted, and then handed to
            // UpdateHeroVO with its new record.
            CHeroVO vo = GetHeroByHeroNo(nHeroNo);
            // Material hero numbers arrive as one ':'-joined field; for example "12:15" deletes
            // heroes 12 and 15. They are deleted whatever nRslt says, because nRslt is only passed
            // on to EnchantHeroFinish.
            string[] sMat = sRslts[i++].Split(':');
            for (int j = 0; j < sMat.Length; j++)
            {
                DeleteHero(int.Parse(sMat[j]));
            }
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            string[] sHero = sRslts[i++].Split('\u0002');
            UpdateHeroVO(vo, sHero);
            EnchantHeroFinish(nRslt, nHeroNo);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnEnchantHero :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void SummonHero(int nGdsNo)
    {
        // Goods with Payment "D" go through the diamond transaction, and their heroes arrive in
        // OnUpdUseDiaTran instead of OnSummonHero. Any other payment calls the summon request
        // directly.
        CGoodsVO gvo = GetGoods(nGdsNo);
        if (gvo.Payment == "D")
        {
            CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, nGdsNo);
        }
        else
        {
            CHttpDelegate.Instance.SummonHero(OnSummonHero, OnError, m_acntVO.AccountNo, nGdsNo);
        }
    }
    private void OnSummonHero(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnSummonHero :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the status, the account record, a row count, and then that many
            // hero or skill rows.
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            CHeroVO vo = null;
            List<CHeroVO> heroList = new List<CHeroVO>();
            // The count is of rows, not heroes. A row with more than 40 fields starts a new hero,
            // and a shorter row is a skill added to the hero from the preceding row, so the first
            // row must be a hero row.
            int nNewHeroCnt = int.Parse(sRslts[i++]);
            for (int j = 0; j < nNewHeroCnt; j++)  // ok ------------------->
            {
                string[] sHero = sRslts[i++].Split('\u0002');
                if (sHero.Length > 40)
                {
                    vo = MakeHeroVO(sHero);
                    vo.IsNew = true;
                    CheckNewCharacter(vo.Character.CharacterNo);
                    m_heroList.Add(vo);
                    heroList.Add(vo);
                    // When field 39 of a hero row is above 0, the 25 fields from 39 through 63 are
                    // copied out and parsed as the hero's first skill. In that case a hero row
                    // needs at least 64 fields.
                    int _type = int.Parse(sHero[39]);
                    if (_type > 0)
                    {
                        string[] _skillHero = new string[25];
                        Array.Copy(sHero, 39, _skillHero, 0, 25);
                        vo.SkillList.Add(MakeSkillVO(_skillHero));
                    }
                    // Init runs after the inline skill is added; any short skill rows that follow
                    // are appended to SkillList after Init.
                    vo.Init();
                }
                else
                {
                    vo.SkillList.Add(MakeSkillVO(sHero));
                }
            }
            // Only the heroes built from this reply go to SummonHeroFinish. They were also
            // appended to m_heroList and flagged IsNew.
            SummonHeroFinish(heroList);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnEnchantHero :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void ComposeHero(int nHeroNo1, int nHeroNo2)
    {
        Debug.Log("ComposeHero : " + nHeroNo1 + ":" + nHeroNo2);
        // The reply goes to OnComposeHero, which deletes both material heroes itself.
        CHttpDelegate.Instance.ComposeHero(OnComposeHero, OnError, m_acntVO.AccountNo, nHeroNo1, nHeroNo2);
    }
    
    private void OnComposeHero(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnComposeHero :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the two material hero numbers, the account record, a row count
            // and rows in the same hero/skill format as OnSummonHero.
            int nMat1 = int.Parse(sRslts[i++]);
            int nMat2 = int.Parse(sRslts[i++]);
            DeleteHero(nMat1);
            DeleteHero(nMat2);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            // vo ends as the last hero row parsed, and that is what ComposeHeroFinish receives.
            // With a row count of 0 it is still null.
            CHeroVO vo = null;
            int nC = int.Parse(sRslts[i++]);
            for (int j = 0; j < nC; j++)
            {
                string[] sHero = sRslts[i++].Split('\u0002');
                if (sHero.Length > 40)
                {
                    vo = MakeHeroVO(sHero);
                    vo.IsNew = true;
                    CheckNewCharacter(vo.Character.CharacterNo);
                    m_heroList.Add(vo);
                    int _type = int.Parse(sHero[39]);
                    if (_type > 0)
                    {
                        string[] _skillHero = new string[25];
                        Array.Copy(sHero, 39, _skillHero, 0, 25);
                        vo.SkillList.Add(MakeSkillVO(_skillHero));
                    }
                }
                else
                {
                    vo.SkillList.Add(MakeSkillVO(sHero));
                }
            }
            ComposeHeroFinish(vo);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnComposeHero :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void SellHero(int nHeroNo)
    {
        Debug.Log("SellHero : " + nHeroNo);
        CHttpDelegate.Instance.SellHero(OnSellHero, OnError, m_acntVO.AccountNo, nHeroNo);
    }
    private void OnSellHero(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnSellHero :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the sold hero number, the gold received and the account record.
            // The hero is removed locally before the account is updated.
            int nHeroNo = int.Parse(sRslts[i++]);
            DeleteHero(nHeroNo);
            int nGold = int.Parse(sRslts[i++]);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            // nGold is the amount the sale gave; the balance itself comes from the account record
            // applied above.
            SellHeroFinish(nGold);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnSellHero :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------


    // ok----------------------------------------->
    public void MakeStone(int nItemCd)
    {
        // The reply goes to OnMakeStone, which rebuilds the whole inventory from the server list.
        CHttpDelegate.Instance.MakeStone(OnMakeStone, OnError, m_acntVO.AccountNo, nItemCd);
    }
    private void OnMakeStone(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnMakeStone :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // Fields after the status are a text result passed through unchanged, the numeric
            // result, the made item code, and then the full inventory as a count and item records.
            string sRslt2 = sRslts[i++];    // SUC
            int nRslt = int.Parse(sRslts[i++]);     // 0: success, 1: failure
            int nMakeItemCd = int.Parse(sRslts[i++]);
            // The inventory is replaced rather than patched, so any item not listed in the reply
            // is dropped from m_invenList.
            m_invenList.Clear();
            int nCount = int.Parse(sRslts[i++]);
            for (int j = 0; j < nCount; j++)
            {
                string[] sData = sRslts[i++].Split('\u0002');
                m_invenList.Add(MakeItemVO(sData));
            }
            // MakeStoneFinish receives both result fields and the made item code.
            MakeStoneFinish(sRslt2, nRslt, nMakeItemCd);
        }
        else
        {
            Debug.Log("OnMakeStone :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------


    // ok----------------------------------------->
    public void BuyMagic(int nGdsNo)
    {
        // Same payment split as SummonHero. Diamond-paid magic goods end in division 5 of
        // OnUpdUseDiaTran.
        CGoodsVO gvo = GetGoods(nGdsNo);
        if (gvo.Payment == "D")
        {
            CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, nGdsNo);
        }
        else
        {
            CHttpDelegate.Instance.BuyMagic(OnBuyMagic, OnError, m_acntVO.AccountNo, nGdsNo);
        }
    }
    private void OnBuyMagic(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnBuyMagic :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the goods code, the account record, and the full inventory as a
            // count and records that replace m_invenList.
            int nCode = int.Parse(sRslts[i++]);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            int nInvenCnt = int.Parse(sRslts[i++]);
            m_invenList.Clear();
            for (int j = 0; j < nInvenCnt; j++)
            {
                string[] sInven = sRslts[i++].Split('\u0002');
                m_invenList.Add(MakeItemVO(sInven));
            }
            // Resources are refreshed before BuyMagicFinish here, so the finish handler sees the
            // new totals.
            UpdateResource();
            BuyMagicFinish(nCode);
        }
        else
        {
            Debug.Log("OnBuyMagic :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------


    // ok----------------------------------------->
    public void BuyGold(int nGdsNo)
    {
        // Same payment split. Diamond-paid gold ends in division 2 of OnUpdUseDiaTran.
        CGoodsVO gvo = GetGoods(nGdsNo);
        if (gvo.Payment == "D")
        {
            CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, nGdsNo);
        }
        else
        {
            CHttpDelegate.Instance.BuyGold(OnBuyGold, OnError, m_acntVO.AccountNo, nGdsNo);
        }
    }
    private void OnBuyGold(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnBuyGold :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // The code field is passed to BuyGoldFinish; the new gold balance comes only from the
            // account record.
            int nCode = int.Parse(sRslts[i++]);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            UpdateResource();
            BuyGoldFinish(nCode);
        }
        else
        {
            Debug.Log("OnBuyGold :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }

    /// <summary>
    /// This is the first step of every diamond purchase. The server has opened a transaction, and
    /// this method asks m_mobblo to charge for it.
    /// </summary>
    private void OnAddUseDiaTran(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnAddShopTrans :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply carries the goods number and a transaction number. The transaction
            // number is sent to m_mobblo as "no".
            int nGdsNo = int.Parse(sRslts[i++]);
            long lnTransNo = long.Parse(sRslts[i++]);
            CGoodsVO gvo = GetGoods(nGdsNo);
            // DivNo selects both the amount charged and the handler that gets m_mobblo's answer,
            // named by the "obj" and "method" params. A DivNo with no case here falls through the
            // switch, and no charge is requested.
            switch (gvo.DivNo)
            {
                case 1: // 영웅 소환용
                case 2: // 골드
                case 5: // 마법석
                case 101:
                case 102:
                    // Diamond 실제 구매 요청 진행
                    m_mobblo.Params("obj", "GameController");
                    m_mobblo.Params("method", "UpdGameUserCashHandler");
                    // For these divisions the goods Price is sent as the cash amount.
                    m_mobblo.Params("cash", gvo.Price.ToString());
                    m_mobblo.Params("no", lnTransNo.ToString());
                    m_mobblo.UpdGameUserCash();
                    break;
                case 3: // 날개
                    m_mobblo.Params("obj", "GameController");
                    m_mobblo.Params("method", "BuyGamePlayPointHandler");
                    // Case 3 sends the goods number as "code" instead of a cash amount, and its
                    // answer goes to BuyGamePlayPointHandler.
                    m_mobblo.Params("code", nGdsNo.ToString());
                    m_mobblo.Params("no", lnTransNo.ToString());
                    m_mobblo.BuyGamePlayPoint();
                    break;
                case 4: // 기타
                    // Price is truncated to int. For goods 31 it is then multiplied by a factor
                    // that depends on the current maximum wing count.
                    int nPrice = (int)gvo.Price;
                    if (gvo.GoodsNo == 31)
                    {
                        // 최대 날개 확장
                        int nWingMin = 5;
                        int nWingMax = 7;
                        // The expression reduces to m_nMaxWing - nWingMin + 1. With m_nMaxWing 6
                        // it is 7 - (5 + 7 - 6) + 1 = 2, so the price is doubled; with 5 it is 1,
                        // so the price is unchanged.
                        int nMultiCntDia = nWingMax - (nWingMin + nWingMax - m_nMaxWing) + 1;
                        nPrice *= nMultiCntDia;
                    }
                    // Diamond 실제 구매 요청 진행
                    m_mobblo.Params("obj", "GameController");
                    m_mobblo.Params("method", "UpdGameUserCashHandler");
                    m_mobblo.Params("cash", nPrice.ToString());
                    m_mobblo.Params("no", lnTransNo.ToString());
                    m_mobblo.UpdGameUserCash();
                    break;
                case 103:   // 신기전 업글
                    // The active item is found from the goods number modulo 10300; for example,
                    // goods 10305 looks up item 5. Its Dia value is charged instead of the goods
                    // Price.
                    CActiveItemVO vo = GetActiveItem(nGdsNo % 10300);
                    // Diamond 실제 구매 요청 진행
                    m_mobblo.Params("obj", "GameController");
                    m_mobblo.Params("method", "UpdGameUserCashHandler");
                    m_mobblo.Params("cash", vo.Dia.ToString());
                    m_mobblo.Params("no", lnTransNo.ToString());
                    m_mobblo.UpdGameUserCash();
                    break;
            }
        }
        else
        {
            Debug.Log("OnAddShopTrans :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }

    // ok -------------------------------------->
    public void BuyGamePlayPointHandler(string sRslt)
    {
        // m_json is a shared field that is overwritten on each answer. result, message,
        // purchase_no, trans_no and cash must all be present, with trans_no parsable as long and
        // cash as int, or this throws before the server is told.
        m_json = JsonMapper.ToObject<JsonData>(sRslt);
        string sRet = m_json["result"].ToString();
        string sMessage = m_json["message"].ToString();
        string sPurNo = m_json["data"]["purchase_no"].ToString();
        long lnTransNo = long.Parse(m_json["data"]["trans_no"].ToString());
        int nCash = int.Parse(m_json["data"]["cash"].ToString());
        // The returned cash becomes the account's Diamond balance at once. The result and message
        // go on unchanged to UpdUseDiaTran, whose reply is handled by OnUpdUseDiaTran.
        m_acntVO.Diamond = nCash;
        Debug.Log("BuyGamePlayPointHandler : " + sRet + " : " + sPurNo + " : " + lnTransNo + " : " + sRet + " : " + sMessage + " : " + nCash);
        CHttpDelegate.Instance.UpdUseDiaTran(OnUpdUseDiaTran, OnError, m_acntVO.AccountNo, lnTransNo, sRet, sMessage, sPurNo);
    }

    /// <summary>
    /// This does the same work as BuyGamePlayPointHandler and differs only in its log text. Which
    /// of the two runs depends on the method name OnAddUseDiaTran passed to m_mobblo.
    /// </summary>
    public void UpdGameUserCashHandler(string sRslt)
    {
        m_json = JsonMapper.ToObject<JsonData>(sRslt);
        string sRet = m_json["result"].ToString();
        string sMessage = m_json["message"].ToString();
        string sPurNo = m_json["data"]["purchase_no"].ToString();
        long lnTransNo = long.Parse(m_json["data"]["trans_no"].ToString());
        int nCash = int.Parse(m_json["data"]["cash"].ToString());
        m_acntVO.Diamond = nCash;
        Debug.Log("UpdGameUserCashHandler : " + sRet + " : " + sPurNo + " : " + lnTransNo + " : " + sRet + " : " + sMessage + " : " + nCash);
        CHttpDelegate.Instance.UpdUseDiaTran(OnUpdUseDiaTran, OnError, m_acntVO.AccountNo, lnTransNo, sRet, sMessage, sPurNo);
    }

    private void OnUpdUseDiaTran(string sRslt)
    {
        // This is the last step of a diamond purchase. The fields are the status, a flag, the
        // goods number, a granted count, the account record, and then data that depends on the
        // division.
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnUpdUseDiaTran :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            int nCode = 0;
            string sFlag = sRslts[i++];
            int nGdsNo = int.Parse(sRslts[i++]);
            int nResCnt = int.Parse(sRslts[i++]);
            CGoodsVO gvo = GetGoods(nGdsNo);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            // The goods are applied only when the flag is "1". Any other flag still updates the
            // account record, but skips the switch and UpdateResource.
            if (sFlag == "1")
            {
                switch (gvo.DivNo)
                {
                    case 1: // 영웅 소환용
                        CHeroVO vo = null;
                        List<CHeroVO> heroList = new List<CHeroVO>();
                        // In this case nCode is the row count, and the rows use the same
                        // hero/skill format and rules as OnSummonHero.
                        nCode = int.Parse(sRslts[i++]);
                        for (int j = 0; j < nCode; j++)
                        {
                            string[] sHero = sRslts[i++].Split('\u0002');
                            if (sHero.Length > 40)
                            {
                                vo = MakeHeroVO(sHero);
                                vo.IsNew = true;
                                CheckNewCharacter(vo.Character.CharacterNo);
                                m_heroList.Add(vo);
                                heroList.Add(vo);
                                int _type = int.Parse(sHero[39]);
                                if (_type > 0)
                                {
                                    string[] _skillHero = new string[25];
                                    Array.Copy(sHero, 39, _skillHero, 0, 25);
                                    vo.SkillList.Add(MakeSkillVO(_skillHero));
                                }
                                vo.Init();
                            }
                            else
                            {
                                vo.SkillList.Add(MakeSkillVO(sHero));
                            }
                        }
                        SummonHeroFinish(heroList);
                        break;
                    case 2: // 골드
                        // nResCnt is the amount granted. For gold the balance comes from the
                        // account record, while wings are also added to the local m_nWing.
                        BuyGoldFinish(nResCnt);
                        break;
                    case 3: // 날개
                        m_nWing += nResCnt;
                        BuyWingFinish(nResCnt);
                        break;
                    case 4: // 기타(효율 증대: 경험치, 최대 플레이 플러스 1)
                        // Goods 31 raises m_nMaxWing by one, asks m_mobblo to raise the maximum,
                        // and then fetches play points, with the answer going to
                        // ReceiveWingHandler2. Goods 32 changes nothing locally. Every other goods
                        // in this division sets the experience multiplier to 1.3 and replaces
                        // m_useList from the reply.
                        if (nGdsNo == 31 || nGdsNo == 32)
                        {
                            if (nGdsNo == 31)
                            {
                                // +1
                                m_nMaxWing += 1;
                                m_mobblo.Params("obj", "GameController");
                                m_mobblo.Params("method", "UpdGameUserPlaypointMaxHandler");
                                m_mobblo.Params("point", "1");
                                m_mobblo.UpdGameUserPlaypointMax();
                                // ----------------------------
                                m_mobblo.Params("obj", "GameController");
                                m_mobblo.Params("method", "ReceiveWingHandler2");
                                m_mobblo.GetGamePlayPoint();
                            }
                        }
                        else
                        {
                            m_fIncExpr = 1.3f;
                            nCode = int.Parse(sRslts[i++]);
                            m_useList.Clear();
                            for (int j = 0; j < nCode; j++)
                            {
                                string[] sUse = sRslts[i++].Split('\u0002');
                                m_useList.Add(MakeUseGoodsVO(sUse));
                            }
                        }
                        // BuyExtendFinish runs for every goods in division 4, including 32.
                        BuyExtendFinish(nGdsNo);
                        break;
                    case 5: // 마법석
                        // Division 5 replaces the whole inventory from the reply's count and item
                        // records, the same way OnBuyMagic does.
                        nCode = int.Parse(sRslts[i++]);
                        m_invenList.Clear();
                        for (int j = 0; j < nCode; j++)
                        {
                            string[] sInven = sRslts[i++].Split('\u0002');
                            m_invenList.Add(MakeItemVO(sInven));
                        }
                        BuyMagicFinish(nResCnt);
                        break;
                    case 101:
                        // Division 101 is split on the goods number: 10101 calls
                        // ContinuePlayFinish, 10102 starts PvP, and any other number does nothing.
                        if (nGdsNo == 10101)
                        {
                            ContinuePlayFinish();
                        }
                        else if (nGdsNo == 10102)
                        {
                            string sItemEquipCd = string.Empty;
                            // The item codes of every m_pvpList entry marked IsUse are joined with
                            // ':', so codes 3 and 8 give "3:8". When none is in use the string
                            // stays empty.
                            for (int j = 0; j < m_pvpList.Count; j++)
                            {
                                if (m_pvpList[j].IsUse)
                                {
                                    if (sItemEquipCd == string.Empty)
                                    {
                                        sItemEquipCd = m_pvpList[j].ItemCode.ToString();
                                    }
                                    else
                                    {
                                        sItemEquipCd = sItemEquipCd + ":" + m_pvpList[j].ItemCode;
                                    }
                                }
                            }
                            CHttpDelegate.Instance.StartPvp(OnStartPvp, OnError, m_acntVO.AccountNo, m_nCurPvpArea + 1, sItemEquipCd, 1);
                        }
                        break;
                    case 102:   // 신기전 아이템 장착
                        // This uses m_nHeroNo and m_nItemCd, which SetActiveItem stored before the
                        // transaction began. They must keep those values until this reply arrives.
                        CHttpDelegate.Instance.SetActiveItem(OnSetActiveItem, OnError, m_acntVO.AccountNo, m_nHeroNo, m_nItemCd);
                        break;
                    case 103:   // 신기전
                        // Division 103 replaces the whole active-item list from the reply before
                        // UpgradeActiveSkillFinish runs.
                        nCode = int.Parse(sRslts[i++]);
                        m_actList.Clear();
                        for (int j = 0; j < nCode; j++)
                        {
                            string[] sActive = sRslts[i++].Split('\u0002');
                            m_actList.Add(MakeActiveItemVO(sActive));
                        }
                        UpgradeActiveSkillFinish();
                        break;
                }
                // Every applied division except 101 refreshes resources once here, after its own
                // Finish call.
                if (gvo.DivNo != 101)   // 다시 하기 일 경우가 아니라면
                {
                    UpdateResource();
                }
            }
            else
            {
            }
        }
        else
        {
            Debug.Log("OnUpdUseDiaTran :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void BuyWing(int nGdsNo)
    {
        // Same payment split. Diamond-paid wings end in division 3 of OnUpdUseDiaTran, which adds
        // to m_nWing.
        CGoodsVO gvo = GetGoods(nGdsNo);
        if (gvo.Payment == "D")
        {
            CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, nGdsNo);
        }
        else
        {
            CHttpDelegate.Instance.BuyWing(OnBuyWing, OnError, m_acntVO.AccountNo, nGdsNo);
        }
    }
    private void OnBuyWing(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnBuyWing :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // nCode is the number of wings granted. It goes to BuyWingFinish and then to m_mobblo
            // as the "point" increase, with the answer sent to ReceiveWingHandler2.
            int nCode = int.Parse(sRslts[i++]);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            BuyWingFinish(nCode);
            // IncPp
            m_mobblo.Params("obj", "GameController");
            m_mobblo.Params("method", "ReceiveWingHandler2");
            m_mobblo.Params("point", nCode.ToString());
            m_mobblo.UpdGamePlayPoint();
        }
        else
        {
            Debug.Log("OnBuyWing :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void BuyExpr(int nGdsNo)
    {
        // Same payment split. Diamond-paid experience goods end in division 4 of OnUpdUseDiaTran.
        CGoodsVO gvo = GetGoods(nGdsNo);
        if (gvo.Payment == "D")
        {
            CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, nGdsNo);
        }
        else
        {
            CHttpDelegate.Instance.BuyExpr(OnBuyExpr, OnError, m_acntVO.AccountNo, nGdsNo);
        }
    }
    private void OnBuyExpr(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnBuyExpr :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // nCode holds the goods number. Goods 33 through 37 set the experience multiplier to
            // 1.3, and any other number leaves it as it was.
            int nCode = int.Parse(sRslts[i++]);
            // Unlimited
            if (nCode == 33 || nCode == 34 || nCode == 35 || nCode == 36 || nCode == 37)
            {
                m_fIncExpr = 1.3f;
            }
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            int nUseCnt = int.Parse(sRslts[i++]);
            // m_useList is replaced from the count and records that follow the account record.
            m_useList.Clear();
            for (int j = 0; j < nUseCnt; j++)
            {
                string[] sUse = sRslts[i++].Split('\u0002');
                m_useList.Add(MakeUseGoodsVO(sUse));
            }
            BuyExtendFinish(nCode);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnBuyExpr :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    /// <summary>
    /// Its name is passed as the "method" param in OnUpdUseDiaTran and OnBuyExtend, alongside
    /// UpdGameUserPlaypointMax.
    /// </summary>
    private void UpdGameUserPlaypointMaxHandler(string sRslt)
    {
        // 11010 Reserved     -> 처리 불필요
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void BuyExtend(int nGdsNo)
    {
        CGoodsVO gvo = GetGoods(nGdsNo);
        if (gvo.Payment == "D")
        {
            // Unlike the other Buy methods, the diamond path here also sends m_nMaxWing, using its
            // value at the time of the request.
            CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, nGdsNo, m_nMaxWing);
        }
        else
        {
            CHttpDelegate.Instance.BuyExtend(OnBuyExtend, OnError, m_acntVO.AccountNo, nGdsNo);
        }
    }
    private void OnBuyExtend(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnBuyExtend :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // nCode is the goods number. The account record follows it.
            int nCode = int.Parse(sRslts[i++]);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            // Goods 31 is handled as in OnUpdUseDiaTran: the maximum wing count goes up by one,
            // then m_mobblo raises the maximum and fetches play points again.
            if (nCode == 31)
            {
                // +1
                m_nMaxWing += 1;
                m_mobblo.Params("obj", "GameController");
                m_mobblo.Params("method", "UpdGameUserPlaypointMaxHandler");
                m_mobblo.Params("point", "1");
                m_mobblo.UpdGameUserPlaypointMax();
                // ----------------------------
                m_mobblo.Params("obj", "GameController");
                m_mobblo.Params("method", "ReceiveWingHandler2");
                m_mobblo.GetGamePlayPoint();
            }
            BuyExtendFinish(nCode);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnBuyExtend :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void EquipJewel(int nHeroNo, int nItemCd)
    {
        // The reply goes to OnEquipJewel, which takes one jewel from the local count.
        CHttpDelegate.Instance.EquipJewel(OnEquipJewel, OnError, m_acntVO.AccountNo, nHeroNo, nItemCd);
    }
    private void OnEquipJewel(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnEquipJewel :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the jewel code and then the hero's full record, whose first
            // field is the hero number.
            int nJewelCd = int.Parse(sRslts[i++]);
            CItemVO ivo = GetItemVO(nJewelCd);
            // One jewel is taken off the local item count. The hero is then refreshed from the
            // server record rather than changed locally.
            ivo.AddCount(-1);
            string[] sHero = sRslts[i++].Split('\u0002');
            int nHeroNo = int.Parse(sHero[0]);
            CHeroVO hvo = GetHeroByHeroNo(nHeroNo);
            UpdateHeroVO(hvo, sHero);
            EquipJewelFinish();
        }
        else
        {
            Debug.Log("OnEquipJewel :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void SellJewel(int nItemCd)
    {
        CHttpDelegate.Instance.SellJewel(OnSellJewel, OnError, m_acntVO.AccountNo, nItemCd);
    }
    private void OnSellJewel(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnSellJewel :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // A success reply has the item code, the gold received and the account record. The
            // local count drops by one before ItemName is read for SellJewelFinish.
            int nItemCode = int.Parse(sRslts[i++]);
            CItemVO ivo = GetItemVO(nItemCode);
            ivo.AddCount(-1);
            int nGold = int.Parse(sRslts[i++]);
            string[] sAcntData = sRslts[i++].Split('\u0002');
            UpdateAccountVO(sAcntData);
            SellJewelFinish(ivo.ItemName, nGold);
            UpdateResource();
        }
        else
        {
            Debug.Log("OnSellJewel :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void GetRulerOfDungeon(int nAreaCd, int nDgnCd)
    {
        // The reply goes to OnGetRulerOfDungeon, which rebuilds the mercenary list.
        CHttpDelegate.Instance.GetRulerOfDungeon(OnGetRulerOfDungeon, OnError, m_acntVO.AccountNo, nAreaCd, nDgnCd);
    }

    private void OnGetRulerOfDungeon(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnGetRulerOfDungeon :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // Fields after the status are the result, the gold, one monster record, a mercenary
            // row count, and the rows.
            int nRslt = int.Parse(sRslts[i++]); // 0: win, 1: lose(승률 50%)
            int nGold = int.Parse(sRslts[i++]);
            string[] sMonster = sRslts[i++].Split('\u0002');
            int nC = int.Parse(sRslts[i++]);
            // The mercenary list is rebuilt from scratch, and the selection is reset to -1 so no
            // old index points into the new list.
            m_mercList.Clear();
            m_nSelectedMercenaryIndex = -1;
            CHeroVO vo = null;
            for (int j = 0; j < nC; j++)  // ok ------------------->
            {
                string[] sHero = sRslts[i++].Split('\u0002');
                if (sHero.Length > 40)
                {
                    vo = MakeHeroVO(sHero);
                    m_mercList.Add(vo);
                    // Mercenary hero rows carry an account number at field 64, so they need at
                    // least 65 fields. Short rows add skills to the preceding hero, as in
                    // OnSummonHero.
                    vo.AccountNo = long.Parse(sHero[64]);
                    int _type = int.Parse(sHero[39]);
                    if (_type > 0)
                    {
                        string[] _skillHero = new string[25];
                        Array.Copy(sHero, 39, _skillHero, 0, 25);
                        vo.SkillList.Add(MakeSkillVO(_skillHero));
                    }
                }
                else
                {
                    vo.SkillList.Add(MakeSkillVO(sHero));
                }
            }

            // 전투력 순으로 소트
            m_mercList.Sort((CHeroVO x, CHeroVO y) => { return -1 * x.CampareExperience.CompareTo(y.CampareExperience); }); // 내림차순
            // After the descending sort on CampareExperience, index 0 holds the highest value.
            // Monster fields 0 to 4 are read as long, string, float, string and int.
            RulerOfDungeonFinish(long.Parse(sMonster[0]), sMonster[1], float.Parse(sMonster[2]), sMonster[3], int.Parse(sMonster[4]));
            Debug.Log("Mercenary count : " + m_mercList.Count);
        }
        else
        {
            Debug.Log("OnGetRulerOfDungeon :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void GetMessageList()
    {
        // The reply goes to OnGetMessageList, which replaces the message list and starts
        // ProcessMessage.
        CHttpDelegate.Instance.GetMessageList(OnGetMessageList, OnError, m_acntVO.AccountNo);
    }

    private void OnGetMessageList(string sRslt)
    {
        string[] sRslts = sRslt.Split('\u0001');
        int i = 0;
        Debug.Log("OnGetMessageList :: " + sRslts[0]);
        if (sRslts[i++] == "0")
        {
            // The server time is parsed with a fixed format and recorded together with the local
            // tick count and a zeroed m_fCurTime, so all three are taken at the same moment.
            m_dtCur = DateTime.ParseExact(sRslts[i++], "yyyy-MM-dd HH:mm:ss", null);
            m_fCurTime = 0;
            m_lnStTicks = DateTime.Now.Ticks;
            int nCount = int.Parse(sRslts[i++]);
            Debug.Log("OnGetMessageList :: Count " + nCount);
            // The message list is cleared and refilled from the count and records in the reply.
            m_msgList.Clear();
            for (int j = 0; j < nCount; j++)
            {
                string[] sInfo = sRslts[i++].Split('\u0002');
                m_msgList.Add(MakeMessageVO(sInfo));
            }
            // The index is reset before the ProcessMessage coroutine is started by name, so the
            // coroutine begins at the first message of the new list.
            m_nMsgIdx = 0;
            StartCoroutine("ProcessMessage");
        }
        else
        {
            Debug.Log("OnGetMessageList :: Error :: " + sRslts[0] + ":" + sRslts[1]);
        }
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------

    // ok----------------------------------------->
    public void SetActiveItem(int nHeroNo, int nItemCd, int nEnchMax)
    {
        // The hero and item numbers are kept in fields because the equip request is sent only
        // later, from OnUpdUseDiaTran, after the diamond charge succeeds.
        m_nHeroNo = nHeroNo;
        m_nItemCd = nItemCd;
        // The goods number is 10200 plus nEnchMax, so an nEnchMax of 3 gives goods 10203. The
        // equip request is sent only if that goods has DivNo 102 and the final flag is "1".
        CHttpDelegate.Instance.AddUseDiaTran(OnAddUseDiaTran, OnError, m_acntVO.AccountNo, 10200 + nEnchMax);
    }
    // <-----------------------------------------
    //-------------------------------------------------------------------
    #endregion
}
