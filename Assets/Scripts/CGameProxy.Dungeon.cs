/*
 * Turns the server's text replies for entering a dungeon, the tutorial dungeon, friend lookup,
 * hero loading and game results into the proxy's shared value objects, then starts the next step,
 * such as loading a scene. Each request method calls CHttpDelegate.Instance with a success
 * callback from this class and OnError. Each callback splits the reply by DAT_ROW_TOKEN and
 * requires row 0 to be "0". It then moves one running row index through counted sections and
 * splits each row by DAT_COL_TOKEN. In most sections a zero count is followed by one placeholder
 * row, which is skipped. Wide rows start a new hero or monster and shorter rows add a skill to the
 * last one started, so row order matters. Fields such as m_monList, m_mercList, m_teamList and
 * m_pssList are rebuilt here and read by later steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 게임의 데이터 중계역할 Controller :: Singleton Component
/// </summary>
public partial class CGameProxy : MonoBehaviour
{
    /// <summary>
    /// Coroutine that requests the tutorial stage list after a short delay; it only runs when
    /// passed to StartCoroutine, and the reply goes to OnGetDungeonStageList2 with an empty
    /// item-use string.
    /// </summary>
    IEnumerator GetDungeonStageList2Start(int nAreaCd, int nDgnCd)
    {
        // Waits 1.5 seconds of scaled game time before sending the request.
        yield return new WaitForSeconds(1.5f);

        CHttpDelegate.Instance.GetDungeonStageList2
        (
            this.OnGetDungeonStageList2,
            this.OnError,
            m_acntVO.AccountNo,
            nAreaCd,
            nDgnCd,
            string.Empty
        );
    }

    /// <summary>
    /// 입문자 지역 Vo 정보.
    /// </summary>
    public CAreaVO TutorialArea
    {
        get { return m_areaTutorailVO; }
    }

    /// <summary>
    /// 입문자 영웅 Vo List 정보.
    /// </summary>
    public List<CHeroVO> TutorialHeroList
    {
        // Returns null once ClearTutorial has run, because that method drops the reference.
        get { return m_TutoHeroList; }
    }

    /// <summary>
    /// 입문자 정보 제거.
    /// </summary>
    public void ClearTutorial()
    {
        m_areaTutorailVO = null;
        // The list is emptied before the field is set to null, so any other holder of the same
        // list object also sees it empty.
        m_TutoHeroList.Clear();
        m_TutoHeroList = null;
    }

    /// <summary>
    /// 입문자 던젼 정보 Parser.
    /// </summary>
    private void OnGetDungeonStageList2(string sRslt)
    {
        // Reply layout: status, hero rows, stages, obstacles, monsters, traps, decision points and
        // drop items, each section starting with its own count row.
        string[] arrRow = sRslt.Split(DAT_ROW_TOKEN);
        int nRowId = 0;
        // The post-increment checks row 0 and leaves the index on row 1; any status other than "0"
        // only logs.
        if (arrRow[nRowId++] == "0")
        {
            Debug.Log("OnGetDungeonStageList2");

            // The tutorial area and its single dungeon are built here from fixed constructor
            // arguments and not from the reply; only the dungeon's contents come from the server.
            m_areaTutorailVO = new CAreaVO(0, "Tutorial");
            CDungeonVO dungeonVO = new CDungeonVO(1, string.Empty, 600, 0f, string.Empty, 0.1f, "0:100:101:102", -1);
            m_areaTutorailVO.DungeonList.Add(dungeonVO);
            // Emptied before stage rows are added, so GetStage below can only find stages from
            // this reply.
            dungeonVO.StageList.Clear();

            // The time-attack value is copied from the freshly built dungeon into the shared
            // m_nTmAtk.
            m_nTmAtk = dungeonVO.TimeAttack;

            // Cleared so that a repeated call does not add a second copy of the tutorial heroes.
            m_TutoHeroList.Clear();

            // This count covers all rows in the section, both hero rows and the skill rows that
            // follow them.
            int nCnt = int.Parse(arrRow[nRowId++]);
            CHeroVO heroVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrCols = arrRow[nRowId++].Split(DAT_COL_TOKEN);

                // A row with more than 40 columns starts a new hero; any shorter row is a skill
                // that belongs to the most recent hero.
                if (sArrCols.Length > 40)
                {
                    heroVO = MakeHeroVO(sArrCols);
                    m_TutoHeroList.Add(heroVO);

                    //스킬이 있을 경우...
                    if (int.Parse(sArrCols[39]) > 0)
                    {
                        // The hero row carries its first skill inline: columns 39 to 63 are copied
                        // as one 25-column skill record, so such a row needs at least 64 columns.
                        // A value above zero in column 39 marks that the skill is present.
                        string[] sArrSkl = new string[25];
                        Array.Copy(sArrCols, 39, sArrSkl, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                    // Init runs once per hero row, after the inline skill and before any trailing
                    // skill rows for that hero are added.
                    heroVO.Init();
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sArrCols));
                }
            }

            //환경행렬 몇번 돌리는지...
            nCnt = int.Parse(arrRow[nRowId++]);
            // The hero section above has no placeholder skip, so this count row follows the last
            // hero or skill row directly.
            Debug.Log("Stage List : " + nCnt);
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrSkl = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                dungeonVO.StageList.Add(MakeStageVO(sArrSkl));
            }
            // For example, a count of 0 moves the index past the count row and one empty row, so
            // the next section's count is read correctly.
            if (nCnt == 0)
                nRowId++;

            //환경의 장애물 정보...
            nCnt = int.Parse(arrRow[nRowId++]);
            Debug.Log("Stage Obstacle : " + nCnt);
            int nStgIdx = -1;
            CStageVO stageVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrObs = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                // A two-column row names the stage index and an obstacle; a one-column row adds
                // another obstacle to the stage named most recently.
                if (sArrObs.Length == 2)
                {
                    nStgIdx = int.Parse(sArrObs[0]);
                    // The stage is looked up by index among the stages just parsed into this
                    // dungeon.
                    stageVO = dungeonVO.GetStage(nStgIdx);
                    stageVO.ObstacleList.Add(sArrObs[1]);
                }
                else
                {
                    stageVO.ObstacleList.Add(sArrObs[0]);
                }
            }
            if (nCnt == 0)
                nRowId++;

            //전체 몬스터리스트 카운트
            nCnt = int.Parse(arrRow[nRowId++]);
            Debug.Log("Monster Count : " + nCnt);

            // 몬스터 정보 저장을 위한 초기화.
            m_monList.Clear();
            // m_monList is the shared monster catalogue that the trap and decision-point sections
            // look up with GetMonster, so it has to be parsed before them.
            CMonsterVO monVO = null;
            //전체 몬스터 리스트 정의
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrRow = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                // Monster rows have more than 39 columns and carry an inline skill at columns 36
                // to 60 (25 columns), so they need at least 61 columns. Shorter rows add a skill
                // to the last monster.
                if (sArrRow.Length > 39)
                {
                    monVO = MakeMonsterVO(sArrRow);
                    m_monList.Add(monVO);

                    //스킬이 있을 경우...
                    if (int.Parse(sArrRow[36]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        Array.Copy(sArrRow, 36, sArrSkl, 0, 25);
                        monVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                }
                else
                {
                    monVO.SkillList.Add(MakeSkillVO(sArrRow));
                }
            }
            if (nCnt == 0)
                nRowId++;

            //트랩 정보 리스트
            nCnt = int.Parse(arrRow[nRowId++]);
            nStgIdx = -1;
            stageVO = null;
            CTrapVO trapVO = null;
            // Each trap row has one of three shapes, told apart by column count: 13 columns start
            // a trap in a new stage, 12 columns start a trap in the current stage, and any other
            // width adds more monsters to the current trap.
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrRow = arrRow[nRowId++].Split(DAT_COL_TOKEN);

                // Column 0 is the stage index, columns 1 to 10 are passed to MakeTrapVO, column 11
                // is the monster code and column 12 is how many to add.
                if (sArrRow.Length == 13) //스테이지 포함
                {
                    nStgIdx = int.Parse(sArrRow[0]);
                    stageVO = dungeonVO.GetStage(nStgIdx);
                    string[] szSrc = new string[10];
                    Array.Copy(sArrRow, 1, szSrc, 0, 10);
                    trapVO = MakeTrapVO(szSrc);

                    stageVO.TrapList.Add(trapVO);

                    // One clone is made and the same instance is added count times. For example, a
                    // count of 3 gives three list entries that all point to one clone.
                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[11])).Clone();

                    for (int z = 0; z < int.Parse(sArrRow[12]); z++)
                    {
                        trapVO.MonsterList.Add(tMonVO);
                    }
                }
                else if (sArrRow.Length == 12) //트랩
                {
                    // All 12 columns are passed to MakeTrapVO; the monster code is at column 10
                    // and the count at 11. The trap goes into the stage set by an earlier
                    // 13-column row.
                    trapVO = MakeTrapVO(sArrRow);
                    stageVO.TrapList.Add(trapVO);

                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[10])).Clone();

                    for (int z = 0; z < int.Parse(sArrRow[11]); z++)
                    {
                        trapVO.MonsterList.Add(tMonVO);
                    }
                }
                else //리스트
                {
                    // Column 0 is the monster code and column 1 the count; these monsters are
                    // added to the trap created most recently.
                    CMonsterVO cntMonVO = GetMonster(int.Parse(sArrRow[0])).Clone();

                    for (int j = 0; j < int.Parse(sArrRow[1]); j++)
                    {
                        trapVO.MonsterList.Add(cntMonVO);
                    }
                }
            }
            if (nCnt == 0)
                nRowId++;

            //몬스터 decision point
            nCnt = int.Parse(arrRow[nRowId++]);
            nStgIdx = -1;
            stageVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrRow = arrRow[nRowId++].Split(DAT_COL_TOKEN);

                // A nine-column row switches stage. Column 1 is the monster code, column 2 is not
                // read, and columns 3 to 5 and 6 to 8 hold position and rotation. Eight-column
                // rows shift every field one place left and use the current stage.
                if (sArrRow.Length == 9) //스테이지 포함
                {
                    nStgIdx = int.Parse(sArrRow[0]);
                    stageVO = dungeonVO.GetStage(nStgIdx);

                    Debug.Log("1 : " + int.Parse(sArrRow[1]));
                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[1])).Clone();
                    tMonVO.Position = new Vector3(float.Parse(sArrRow[3]), float.Parse(sArrRow[4]), float.Parse(sArrRow[5]));
                    tMonVO.Rotation = new Vector3(float.Parse(sArrRow[6]), float.Parse(sArrRow[7]), float.Parse(sArrRow[8]));
                    // Each placed monster gets its own clone, unlike trap monsters, so each one
                    // keeps its own position and rotation.
                    stageVO.MonsterList.Add(tMonVO);
                }
                else
                {
                    Debug.Log("2 : " + int.Parse(sArrRow[0]));
                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[0])).Clone();
                    tMonVO.Position = new Vector3(float.Parse(sArrRow[2]), float.Parse(sArrRow[3]), float.Parse(sArrRow[4]));
                    tMonVO.Rotation = new Vector3(float.Parse(sArrRow[5]), float.Parse(sArrRow[6]), float.Parse(sArrRow[7]));
                    stageVO.MonsterList.Add(tMonVO);
                }
            }
            if (nCnt == 0)
                nRowId++;

            //던젼의 아이템 드랍 정보.
            dungeonVO.DropItemList.Clear();
            nCnt = int.Parse(arrRow[nRowId++]);
            for (int i = 0; i < nCnt; i++)
            {
                // Drop items are the last section read from this reply, so no placeholder skip
                // follows it.
                string[] nArrCols = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                dungeonVO.DropItemList.Add(MakeDropItemVO(nArrCols));
            }

            // Loads the scene of stage 0, so the reply must contain at least one stage row.
            StartCoroutine(this.LoadDungeon(dungeonVO.StageList[0].SceneName));
            Debug.Log("OnGetDungeonStageList2 :: LoadLevel :: " + dungeonVO.StageList[0].SceneName);
        }
        else
        {
            Debug.Log("OnGetDungeonStageList2 :: Error :: " + arrRow[0]);
        }
    }

    /// <summary>
    /// 던젼내 Stage List 를 구하기 위하여 서버랑 통신합니다.
    /// </summary>
    /// <param name="nAreaCd">구역번호</param>
    /// <param name="nDgnCd">던젼 번호</param>
    public void GetDungeonStageList(int nAreaCd, int nDgnCd, bool bDir)
    {
        // With m_nWing at 0 the method returns early: no request is sent, no loading panel is
        // shown and no state is reset.
        if (m_nWing == 0)
            return;

        // Area and dungeon codes are kept in fields because SaveGameResult and OnSaveGameResult
        // read them later.
        m_nAreaCd = nAreaCd;
        m_nDgnCd = nDgnCd;

        m_bUseMercenary = false;

        // When bDir is false and a mercenary was selected, the selection moves to the first
        // mercenary, or to -1 if there are none. When bDir is true, the selection is left as it
        // was.
        if (!bDir && m_nSelectedMercenaryIndex > -1)
        {
            if (m_mercList.Count > 0)
            {
                m_nSelectedMercenaryIndex = 0;
            }
            else
            {
                m_nSelectedMercenaryIndex = -1;
            }
        }

        Debug.Log("GetDungeonStageList : " + m_nSelectedMercenaryIndex + ":" + m_bUseMercenary);

        // Example: area 3 and dungeon 5 give 305. If the account's CurrentAreaNum is 304, the
        // dungeon counts as new; at 305 or more it does not.
        if (nAreaCd * 100 + nDgnCd > m_acntVO.CurrentAreaNum)
        {
            m_bNewDgn = true;
        }
        else
        {
            m_bNewDgn = false;
        }
        Debug.Log("m_bNewDgn : " + m_bNewDgn + ":" + (nAreaCd * 100 + nDgnCd) + ":" + m_acntVO.CurrentAreaNum);

        // Stage index and counter start from zero for the dungeon run that is about to load.
        m_nStgIdx = 0;
        m_nCrtCnt = 0;

        // The loading panel is found by path under the object tagged "UI Root" and shown before
        // the request goes out.
        Transform panLoading = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
        UISprite uiSprite = panLoading.GetComponent<UISprite>();
        SetLoadingSprite(uiSprite);
        panLoading.gameObject.SetActive(true);

        // LoadDungeon waits until m_fSec reaches 3, so resetting it here restarts that wait for
        // this load.
        m_fSec = 0f;

        ResetHeroes();
        m_bUseMercenary = false;
        int nCost = 0;
        // Adds up the prices of the first five passive items marked IsUse; m_pssList must hold at
        // least five entries.
        for (int i = 0; i < 5; i++)
        {
            if (m_pssList[i].IsUse)
            {
                nCost += m_pssList[i].Price;
            }
        }

        string sActUse = string.Empty;
        // If the account's gold cannot cover the total, all five items are deselected and an empty
        // item string is sent.
        if (m_acntVO.Gold < nCost)
        {
            for (int i = 0; i < 5; i++)
            {
                m_pssList[i].IsUse = false;
            }
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                if (m_pssList[i].IsUse)
                {
                    if(sActUse == string.Empty)
                    {
                        // Builds 1-based slot numbers joined with ":". For example, slots 0 and 2
                        // selected give "1:3". SaveGameResult sends item codes instead.
                        sActUse = (i + 1).ToString();
                    }
                    else
                    {
                        sActUse += ":" + (i + 1).ToString();
                    }
                }
            }
        }

        // The reply is handled by OnGetDungeonStageList.
        CHttpDelegate.Instance.GetDungeonStageList
        (
            this.OnGetDungeonStageList,
            this.OnError,
            m_acntVO.AccountNo,
            m_nAreaCd,
            m_nDgnCd,
            sActUse
        );
    }

    /// <summary>
    /// 던젼내 Stage List 정보를 구합니다.
    /// </summary>
    private void OnGetDungeonStageList(string sRslt)
    {
        // Reply layout: status, area code, dungeon code, one account row, then the same sections
        // as the tutorial reply, followed by mercenaries.
        string[] arrRow = sRslt.Split(DAT_ROW_TOKEN);
        int nRowId = 0;

        if (arrRow[nRowId++] == "0")
        {
            int nAreaCd = int.Parse(arrRow[nRowId++]);
            int nDgnCd = int.Parse(arrRow[nRowId++]);

            Debug.Log("OnGetDungeonStageList :: " + nAreaCd + "::" + nDgnCd);

            // Fills the dungeon object found by its area and dungeon codes; its stages are cleared
            // first, so stages from earlier visits are replaced.
            CDungeonVO dungeonVO = GetDungeon(nAreaCd, nDgnCd);
            dungeonVO.StageList.Clear();

            m_nTmAtk = dungeonVO.TimeAttack;

            //Account Upadate...
            string[] sArrActVO = arrRow[nRowId++].Split(DAT_COL_TOKEN);
            // The single account row is applied before any section counts are read.
            UpdateAccountVO(sArrActVO);

            //Stage List...
            int nCnt = int.Parse(arrRow[nRowId++]);
            Debug.Log("Stage List : " + nCnt);
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrSkl = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                dungeonVO.StageList.Add(MakeStageVO(sArrSkl));
            }
            if (nCnt == 0)
                nRowId++;

            //환경의 장애물 정보...
            nCnt = int.Parse(arrRow[nRowId++]);
            Debug.Log("Stage Obstacle : " + nCnt);
            int nStgIdx = -1;
            CStageVO stageVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrObs = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                if (sArrObs.Length == 2)
                {
                    nStgIdx = int.Parse(sArrObs[0]);
                    // Stages are looked up by area, dungeon and index, using the codes taken from
                    // this reply.
                    stageVO = GetStage(nAreaCd, nDgnCd, nStgIdx);
                    stageVO.ObstacleList.Add(sArrObs[1]);
                }
                else
                {
                    stageVO.ObstacleList.Add(sArrObs[0]);
                }
            }
            if (nCnt == 0)
                nRowId++;

            //전체 몬스터리스트 카운트
            nCnt = int.Parse(arrRow[nRowId++]);
            Debug.Log("Monster Count : " + nCnt);

            // 몬스터 정보 저장을 위한 초기화.
            m_monList.Clear();
            CMonsterVO monVO = null;
            //전체 몬스터 리스트 정의
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrRow = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                // Same monster row layout as the tutorial parser: wide rows start a monster with
                // an inline skill at columns 36 to 60, and narrow rows add a skill to the last
                // monster.
                if (sArrRow.Length > 39)
                {
                    monVO = MakeMonsterVO(sArrRow);
                    m_monList.Add(monVO);

                    //스킬이 있을 경우...
                    if (int.Parse(sArrRow[36]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        Array.Copy(sArrRow, 36, sArrSkl, 0, 25);
                        monVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                }
                else
                {
                    monVO.SkillList.Add(MakeSkillVO(sArrRow));
                }
            }
            if (nCnt == 0)
                nRowId++;

            //트랩 정보 리스트
            nCnt = int.Parse(arrRow[nRowId++]);
            nStgIdx = -1;
            stageVO = null;
            CTrapVO trapVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrRow = arrRow[nRowId++].Split(DAT_COL_TOKEN);

                // Same three trap row shapes as the tutorial parser. In each case one clone is
                // added count times as the same instance.
                if (sArrRow.Length == 13) //스테이지 포함
                {
                    nStgIdx = int.Parse(sArrRow[0]);
                    stageVO = GetStage(nAreaCd, nDgnCd, nStgIdx);
                    string[] szSrc = new string[10];
                    Array.Copy(sArrRow, 1, szSrc, 0, 10);
                    trapVO = MakeTrapVO(szSrc);

                    stageVO.TrapList.Add(trapVO);

                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[11])).Clone();

                    for (int z = 0; z < int.Parse(sArrRow[12]); z++)
                    {
                        trapVO.MonsterList.Add(tMonVO);
                    }
                }
                else if (sArrRow.Length == 12) //트랩
                {
                    trapVO = MakeTrapVO(sArrRow);
                    stageVO.TrapList.Add(trapVO);

                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[10])).Clone();

                    for (int z = 0; z < int.Parse(sArrRow[11]); z++)
                    {
                        trapVO.MonsterList.Add(tMonVO);
                    }
                }
                else //리스트
                {
                    CMonsterVO cntMonVO = GetMonster(int.Parse(sArrRow[0])).Clone();

                    for (int j = 0; j < int.Parse(sArrRow[1]); j++)
                    {
                        trapVO.MonsterList.Add(cntMonVO);
                    }
                }
            }
            if (nCnt == 0)
                nRowId++;

            //몬스터 decision point
            nCnt = int.Parse(arrRow[nRowId++]);
            nStgIdx = -1;
            stageVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrRow = arrRow[nRowId++].Split(DAT_COL_TOKEN);

                // Same decision-point layout as the tutorial parser: nine columns switch stage,
                // eight columns use the current stage.
                if (sArrRow.Length == 9) //스테이지 포함
                {
                    nStgIdx = int.Parse(sArrRow[0]);
                    stageVO = GetStage(nAreaCd, nDgnCd, nStgIdx);

                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[1])).Clone();
                    tMonVO.Position = new Vector3(float.Parse(sArrRow[3]), float.Parse(sArrRow[4]), float.Parse(sArrRow[5]));
                    tMonVO.Rotation = new Vector3(float.Parse(sArrRow[6]), float.Parse(sArrRow[7]), float.Parse(sArrRow[8]));
                    stageVO.MonsterList.Add(tMonVO);
                }
                else
                {
                    CMonsterVO tMonVO = GetMonster(int.Parse(sArrRow[0])).Clone();
                    tMonVO.Position = new Vector3(float.Parse(sArrRow[2]), float.Parse(sArrRow[3]), float.Parse(sArrRow[4]));
                    tMonVO.Rotation = new Vector3(float.Parse(sArrRow[5]), float.Parse(sArrRow[6]), float.Parse(sArrRow[7]));
                    stageVO.MonsterList.Add(tMonVO);
                }
            }
            if (nCnt == 0)
                nRowId++;

            //던젼의 아이템 드랍 정보.
            dungeonVO.DropItemList.Clear();
            nCnt = int.Parse(arrRow[nRowId++]);
            for (int i = 0; i < nCnt; i++)
            {
                string[] nArrCols = arrRow[nRowId++].Split(DAT_COL_TOKEN);
                dungeonVO.DropItemList.Add(MakeDropItemVO(nArrCols));
            }
            // Unlike the tutorial reply, more data follows the drop items here, so an empty drop
            // list still skips its placeholder row.
            if (nCnt == 0)
                nRowId++;

            //용병 리스트
            nCnt = int.Parse(arrRow[nRowId++]);
            // Mercenary rows use the hero layout; column 64 holds the owner's account number, so
            // hero rows need at least 65 columns.
            m_mercList.Clear();
            CHeroVO heroVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrCols = arrRow[nRowId++].Split(DAT_COL_TOKEN);

                if (sArrCols.Length > 40)
                {
                    heroVO = MakeHeroVO(sArrCols);
                    m_mercList.Add(heroVO);
                    heroVO.AccountNo = long.Parse(sArrCols[64]);

                    //스킬이 있을 경우...
                    if (int.Parse(sArrCols[39]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        Array.Copy(sArrCols, 39, sArrSkl, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sArrCols));
                }
            }

            // Sorts in descending order by CampareExperience, because the comparison is negated.
            // For example, values 10, 30 and 20 end up as 30, 20, 10. An empty list also clears
            // the mercenary selection.
            if (m_mercList.Count > 1)
            {
                m_mercList.Sort(delegate(CHeroVO x, CHeroVO y)
                {
                    return -1 * x.CampareExperience.CompareTo(y.CampareExperience);
                });
            }
            else if (m_mercList.Count == 0)
            {
                m_nSelectedMercenaryIndex = -1;
            }

            Debug.Log("Mercenary count : " + m_mercList.Count);

            //무료날개 다시 초기화.
            m_mobblo.Params("obj", "GameController");
            // Sends point "-1" with object "GameController" and method "ReceiveWingHandler2";
            // OnSaveGameResult sends "5" through the same calls on a level-up.
            m_mobblo.Params("method", "ReceiveWingHandler2");
            m_mobblo.Params("point", "-1");
            m_mobblo.UpdGamePlayPoint();

            // The dungeon scene is loaded only after the mercenary list and the point update are
            // done.
            StartCoroutine(this.LoadDungeon(dungeonVO.StageList[0].SceneName));
            Debug.Log("OnGetDungeonStageList :: LoadLevel :: " + dungeonVO.StageList[0].SceneName);
        }
        else
        {
            Debug.Log("OnGetDungeonStageList :: Error :: " + arrRow[0]);
        }
    }

    /// <summary>
    /// LoadLevel
    /// </summary>
    private IEnumerator LoadDungeon(string sScene)
    {
        // Checks once per frame until m_fSec reaches 3; GetDungeonStageList sets it to 0 before
        // its request.
        while (m_fSec < 3f)
        {
            yield return null;
        }

        // Drops collected in a previous run are cleared before the next scene is loaded.
        m_dropItemList.Clear();

        // Starts the scene load by method name, passing the scene name as the only argument.
        StartCoroutine("LoadLevelAsync", sScene);
    }

    /// <summary>
    /// _2015-11-26_
    /// 게임플레이를 하지 않은 유저계정을 구합니다.
    /// </summary>
    public void GetRandomFriendInfo()
    {
        // Uses the same callback as GetFriendInfoByUserId, so both replies must share one row
        // layout.
        CHttpDelegate.Instance.GetRandomFriendInfo
        (
            this.OnGetFriendInfoByUserId,
            this.OnError,
            m_acntVO.AccountNo
        );
    }


    /// <summary>
    /// 친구의 상세정보를 구합니다.
    /// </summary>
    public void GetFriendInfoByUserId()
    {
        // Looks up the user whose id is in m_sVstUsrId; that field must be set before this call.
        CHttpDelegate.Instance.GetFriendInfoByUserId
        (
            this.OnGetFriendInfoByUserId,
            this.OnError,
            m_acntVO.AccountNo,
            m_sVstUsrId
        );
    }

    private void OnGetFriendInfoByUserId(string sRslt)
    {
        // Reply layout: status, account row, slot count, hero-and-skill rows, message history and
        // two final rows. A status other than "0" opens the no-account alert.
        string[] sArrRow = sRslt.Split(DAT_ROW_TOKEN);
        int nRowId = 0;

        Debug.Log("OnGetFriendInfoByUserId :: " + sArrRow[0]);
        if (sArrRow[nRowId++] == "0")
        {
            string[] sArrCols = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
            CAccountVO acntVO = MakeAccountVO(sArrCols);

            int nSlotCnt = int.Parse(sArrRow[nRowId++]);

            //배틀팀...
            CHeroVO[][] heroTeamArr = new CHeroVO[6][];
            // Six teams of three slots each; every row's team index must be 0 to 5 and its slot 1
            // less than 3, or the array access throws.
            heroTeamArr[0] = new CHeroVO[3];
            heroTeamArr[1] = new CHeroVO[3];
            heroTeamArr[2] = new CHeroVO[3];
            heroTeamArr[3] = new CHeroVO[3];
            heroTeamArr[4] = new CHeroVO[3];
            heroTeamArr[5] = new CHeroVO[3];

            int nCnt = int.Parse(sArrRow[nRowId++]);
            int nPre0 = -1;
            int nPre1 = -1;
            // Every row holds one hero with one skill: columns 41 to 65 are the skill, column 39
            // the team and column 40 the slot. A new hero is built only when the team/slot pair
            // differs from the row before. For example, rows for (0,0), (0,0), (0,1) give two
            // heroes, the first with two skills.
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrScl = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
                string[] szSrc = new string[25];
                Array.Copy(sArrScl, 41, szSrc, 0, 25);

                if (nPre0 != int.Parse(sArrScl[39]) || nPre1 != int.Parse(sArrScl[40]))
                {
                    nPre0 = int.Parse(sArrScl[39]);
                    nPre1 = int.Parse(sArrScl[40]);
                    heroTeamArr[nPre0][nPre1] = MakeHeroVO(sArrScl);
                }
                heroTeamArr[nPre0][nPre1].SkillList.Add(MakeSkillVO(szSrc));
                // Init runs again after each added skill, so the hero is initialised with all
                // skills read so far.
                heroTeamArr[nPre0][nPre1].Init();
            }
            if (nCnt == 0)
                nRowId++;

            //친구상표 메시지 전송이력...
            nCnt = int.Parse(sArrRow[nRowId++]);
            // Message history rows are kept as raw strings without splitting into columns.
            string[] sArrMsg = new string[nCnt];
            for (int i = 0; i < nCnt; i++)
            {
                sArrMsg[i] = sArrRow[nRowId++];
            }
            if (nCnt == 0)
                nRowId++;

            // The two rows after the message history are passed on as they are.
            string sMssg1Send = sArrRow[nRowId++];
            string sMssg2Send = sArrRow[nRowId++];

            // Passes the parsed account, teams, slot count and messages on for display.
            FriendInfoFinish(acntVO, heroTeamArr, nSlotCnt, sMssg1Send, sMssg2Send, sArrMsg);

            //메모리 가비지 수거...
            Resources.UnloadUnusedAssets();
        }
        else
        {
            Debug.Log("OnGetFriendInfoByUserId :: Error :: " + sArrRow[0]);
            // Any status other than "0" shows the no-account alert instead of friend data.
            this.OpenNoFriend();
        }
    }

    //검색된 계정이 없을 경우...
    public void OpenNoFriend()
    {
        // Finds the alert's label and button by fixed child paths under the UI root.
        Transform panRoot = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        UILabel uiLbl = panRoot.Find("Label").GetComponent<UILabel>();
        uiLbl.text = "The account doesn't exist.";

        UIButton btn1 = panRoot.Find("Button230").GetComponent<UIButton>();
        // The button's click handler is the singleton's GoBack, which reloads the previous scene.
        EventDelegate.Add(btn1.onClick, Instance.GoBack);

        GameObject.FindWithTag("UI Root").transform.Find("PanelAlert").gameObject.SetActive(true);
    }

    public void GoBack()
    {
        // Loads the scene whose name the singleton keeps as PreviousSceneName.
        this.ExeLoadLevelAsync(Instance.PreviousSceneName);
    }

    /// <summary>
    /// Character, Hero, Team, Deck 정보를 구한다.
    /// </summary>
    public void GetHeroList()
    {
        // Sets the loading label before the request; OnGetHeroListHandler later adds a percentage
        // to it.
        m_lbl.text = "Waking up the heroes...";

        CHttpDelegate.Instance.GetHeroList
        (
            this.OnGetHeroList,
            this.OnError,
            m_acntVO.AccountNo
        );
    }

    /// <summary>
    /// 영웅 정보 리스트 구하기.
    /// </summary>
    /// <param name="sRslt"></param>
    private void OnGetHeroList(string sRslt)
    {
        // Reply layout: status, attendance count, attendance rewards, active items, passive items,
        // then the hero data handled by the coroutine.
        string[] sArrRow = sRslt.Split(DAT_ROW_TOKEN);
        int nRowId = 0;

        Debug.Log("OnGetHeroList :: " + sArrRow[0]);
        if (sArrRow[nRowId++] == "0")
        {
            m_nAttdCnt = int.Parse(sArrRow[nRowId++]);
            int nCnt = int.Parse(sArrRow[nRowId++]);
            m_attdRewdList.Clear();
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrCols = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
                m_attdRewdList.Add(MakeAttendRewardVO(sArrCols));
            }
            // Only the attendance-reward section skips a placeholder row when it is empty; the two
            // item sections after it do not.
            if (nCnt == 0)
                nRowId++;

            nCnt = int.Parse(sArrRow[nRowId++]);
            m_actList.Clear();
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrAct = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
                m_actList.Add(MakeActiveItemVO(sArrAct));
            }

            nCnt = int.Parse(sArrRow[nRowId++]);
            // m_pssList is rebuilt here; GetDungeonStageList later reads its first five entries
            // for pricing and selection.
            m_pssList.Clear();
            for (int i = 0; i < nCnt; i++)
            {
                string[] sArrPss = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
                m_pssList.Add(MakeGameItemVO(sArrPss));
            }

            // The rest is parsed in a coroutine that starts at the current row index, so it can
            // yield between heroes to update progress.
            StartCoroutine(OnGetHeroListHandler(sArrRow, nRowId));
        }
        else
        {
            Debug.Log("OnGetHeroList :: Error :: " + sArrRow[0]);
        }
    }

    /// <summary>
    /// Hero List...
    /// </summary>
    private IEnumerator OnGetHeroListHandler(string[] sArrRow, int nIdx)
    {
        //오픈된 영웅 리스트 갯수 구하기.
        int nCnt = int.Parse(sArrRow[nIdx++]);
        // A first pass counts hero rows (more than 40 columns) without moving nIdx, to get the
        // progress total. For example, 4 heroes among 10 rows give 25% after the first hero.
        int nHeroCnt = 0;
        int nTotCnt = 0;
        int nStartIdx = nIdx;
        for (int i = 0; i < nCnt; i++)
        {
            string[] sArrCols = sArrRow[nStartIdx++].Split(DAT_COL_TOKEN);
            if (sArrCols.Length > 40)
                nTotCnt++;
        }
        m_heroList.Clear();
        CHeroVO heroVO = null;
        UISlider uiSlider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();
        uiSlider.transform.gameObject.SetActive(true);

        for (int i = 0; i < nCnt; i++)
        {
            string[] sArrCols = sArrRow[nIdx++].Split(DAT_COL_TOKEN);

            if (sArrCols.Length > 40)
            {
                heroVO = MakeHeroVO(sArrCols);

                // Waits one frame per hero so the slider and label can redraw between heroes.
                yield return null;

                nHeroCnt++;
                int nPer = (int)(nHeroCnt * 100f / nTotCnt);
                uiSlider.value = (float)nHeroCnt / nTotCnt;
                m_lbl.text = string.Format("Waking up the heroes... ({0}%)", nPer);
                m_heroList.Add(heroVO);

                //스킬이 있을 경우...
                if (int.Parse(sArrCols[39]) > 0)
                {
                    string[] sArrSkl = new string[25];
                    Array.Copy(sArrCols, 39, sArrSkl, 0, 25);
                    // Heroes loaded here get their skills from MakeSkillVO2, while the other
                    // parsers in this class use MakeSkillVO.
                    heroVO.SkillList.Add(MakeSkillVO2(sArrSkl));
                }
            }
            else
            {
                heroVO.SkillList.Add(MakeSkillVO2(sArrCols));
            }
        }
        uiSlider.transform.gameObject.SetActive(false);

        //영웅장착시스템 Parsing...
        nCnt = int.Parse(sArrRow[nIdx++]);
        // Team rows hold team index, slot and hero number. A hero number of 0 leaves the slot
        // unchanged, and heroes are found in the m_heroList filled above.
        for (int i = 0; i < nCnt; i++)
        {
            string[] sArrTeam = sArrRow[nIdx++].Split(DAT_COL_TOKEN);
            int nHeroNo = int.Parse(sArrTeam[2]);
            if (nHeroNo > 0)
            {
                m_teamList[int.Parse(sArrTeam[0])][int.Parse(sArrTeam[1])] = GetHeroByHeroNo(nHeroNo);
            }
        }
        if (nCnt == 0)
            nIdx++;

        //영웅장비착용시스템 Parsing...
        nCnt = int.Parse(sArrRow[nIdx++]);
        CHeroVO hVO = null;

        // The hero lookup is reused while consecutive rows name the same hero number and repeated
        // when the number changes.
        for (int i = 0; i < nCnt; i++)
        {
            string[] sArr = sArrRow[nIdx++].Split(DAT_COL_TOKEN);

            if (i == 0)
            {
                hVO = GetHeroByHeroNo(int.Parse(sArr[0]));
            }
            else if (hVO.HeroNo != int.Parse(sArr[0]))
            {
                hVO = GetHeroByHeroNo(int.Parse(sArr[0]));
            }

            CEquipmentVO EqmtVO = MakeEquipmentVO(sArr);

            // Category 1 fills the AP slot, 2 the DP slot and 3 the HP slot, which also resets
            // health. Any other category is parsed and then dropped.
            switch (EqmtVO.CategoryCode)
            {
                case 1:
                    hVO.EquipmentAp = EqmtVO;
                    break;
                case 2:
                    hVO.EquipmentDp = EqmtVO;
                    break;
                case 3:
                    hVO.EquipmentHp = EqmtVO;
                    hVO.ResetHealth();
                    break;
            }
        }
        if (nCnt == 0)
            nIdx++;

        //덱구성시스템 Parsing...
        nCnt = int.Parse(sArrRow[nIdx++]);
        for (int i = 0; i < nCnt; i++)
        {
            string[] sArrDeck = sArrRow[nIdx++].Split(DAT_COL_TOKEN);

            // The deck index in column 0 is 1-based, so it is lowered by one. Deck slots get
            // clones, and unknown hero numbers are skipped. The dungeon list request runs only
            // after all hero data has been parsed.
            CHeroVO deckHeroVO = GetHeroByHeroNo(int.Parse(sArrDeck[2]));
            if (deckHeroVO != null)
            {
                m_deckList[int.Parse(sArrDeck[0]) - 1][int.Parse(sArrDeck[1])] = deckHeroVO.Clone();
            }
        }

        //던젼에 대한 리스트 구해오기.
        GetDungeonAllList();
    }

    /// <summary>
    /// 게임 결과를 서버에 저장합니다.
    /// </summary>
    public void SaveGameResult()
    {
        // Joins the hero numbers and experience of the active team's three slots with ":". For
        // example, heroes 11, 12 and 13 give "11:12:13".
        String sHeroList = String.Empty;
        String sHeroExp = String.Empty;
        String sHeroHp = String.Empty;
        for (int i = 0; i < 3; i++)
        {
            if (i == 0)
            {
                sHeroList = m_teamList[m_acntVO.ActiveTeam][i].HeroNo.ToString();
                sHeroExp = m_teamList[m_acntVO.ActiveTeam][i].Experience.ToString();
            }
            else
            {
                sHeroList += ":" + m_teamList[m_acntVO.ActiveTeam][i].HeroNo.ToString();
                sHeroExp +=  ":" + m_teamList[m_acntVO.ActiveTeam][i].Experience.ToString();
            }
        }

        string sActUse = string.Empty;
        // Unlike GetDungeonStageList, this joins the item codes of every selected passive item,
        // not 1-based slot numbers.
        for (int i = 0; i < m_pssList.Count; i++)
        {
            if (m_pssList[i].IsUse)
            {
                if (sActUse == string.Empty)
                {
                    sActUse = m_pssList[i].ItemCode.ToString();
                }
                else
                {
                    sActUse += ":" + m_pssList[i].ItemCode.ToString();
                }
            }
        }

        Debug.Log("SaveGameResult : " + m_acntVO.AccountNo + ":" + m_nAreaCd + ":" + m_nDgnCd + ":" + (m_fPlayTime + m_fAccPlayTime)+ ":" + m_nGold + ":" + (m_bWin ? "Y" : "N") + ":" + sHeroList + ":" + sHeroExp + ":" + m_nJewel);

		// Both mercenary values stay -1 unless a mercenary was used and the mercenary list is not
		// empty.
		long nSummonAccNo = -1;
		int nSummonHeroNo = -1;
		if (m_bUseMercenary && m_mercList.Count > 0)
		{
			nSummonAccNo = SummonHeroVO.AccountNo;
			nSummonHeroNo = SummonHeroVO.HeroNo;
		}

		Debug.Log ("Summon : " + nSummonAccNo + ":" + nSummonHeroNo);

        // On a loss, gold and jewels are set to zero before sending. The play time sent is
        // m_fPlayTime plus m_fAccPlayTime.
        if (!m_bWin)
        {
            m_nGold = 0;
            m_nJewel = 0;
        }

		CHttpDelegate.Instance.SaveGameResult
        (
            this.OnSaveGameResult,
            this.OnError,
            m_acntVO.AccountNo,
            m_nAreaCd,
            m_nDgnCd,
            m_fPlayTime + m_fAccPlayTime,
            m_nGold,
            m_bWin ? "Y" : "N",
            sHeroList,
            sHeroExp,
            m_nJewel,
            m_nMonCnt,
            nSummonAccNo,
            nSummonHeroNo,
            sActUse
        );
    }

    private void OnSaveGameResult(string sRslt)
    {
        string[] sArrRow = sRslt.Split(DAT_ROW_TOKEN);

        int nRowId = 0;

        Debug.Log("OnSaveGameResult :: " + sArrRow[0]);
        if (sArrRow[nRowId++] == "0")
        {
            // A positive account number removes the first mercenary owned by that account from
            // m_mercList.
            long nHrAcntNo = long.Parse(sArrRow[nRowId++]);
            if (nHrAcntNo > 0)
            {
                for (int i = 0; i < m_mercList.Count; i++)
                {
                    if (m_mercList[i].AccountNo == nHrAcntNo)
                    {
                        m_mercList.RemoveAt(i);
                        break;
                    }
                }
            }

            //임시 스코어 보드 Pasing...
            string sScrbList = sArrRow[nRowId++];
            // This flag is "Y" when the dungeon's minimum time should be updated, and it is
            // checked further below.
            string sRslts = sArrRow[nRowId++];

            //계정정보 Parsing...
            string[] sArrCols = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
            UpdateAccountVO(sArrCols);
            // Free slots are worked out from the hero count before this reply's new heroes are
            // appended below.
            m_nSlotCnt = m_acntVO.MaxSlot - m_heroList.Count;

            int nCnt = int.Parse(sArrRow[nRowId++]);

            //영웅 리스트 Parsing...
            for (int i = 0; i < nCnt; i++)
            {
                sArrCols = sArrRow[nRowId++].Split(DAT_COL_TOKEN);

                // Each updated hero row names its hero number in column 0; that hero is looked up
                // among the loaded heroes.
                CHeroVO hvo = GetHeroByHeroNo(int.Parse(sArrCols[0]));
                UpdateHeroVO(hvo, sArrCols);
            }

            nCnt = int.Parse(sArrRow[nRowId++]);

            CHeroVO heroVO = null;
            for (int i = 0; i < nCnt; i++)
            {
                sArrCols = sArrRow[nRowId++].Split(DAT_COL_TOKEN);

                if (sArrCols.Length > 40)
                {
                    // New heroes are flagged IsNew and their character is checked before they join
                    // m_heroList.
                    heroVO = MakeHeroVO(sArrCols);
                    heroVO.IsNew = true; //New Hero...
                    CheckNewCharacter(heroVO.Character.CharacterNo);
                    m_heroList.Add(heroVO);

                    //스킬이 있을 경우...
                    if (int.Parse(sArrCols[39]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        Array.Copy(sArrCols, 39, sArrSkl, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sArrCols));
                }
            }
            if (nCnt == 0)
                nRowId++;

            // The inventory is rebuilt in full from this reply.
            m_invenList.Clear();
            nCnt = int.Parse(sArrRow[nRowId++]);
            for (int i = 0; i < nCnt; i++)
            {
                sArrCols = sArrRow[nRowId++].Split(DAT_COL_TOKEN);
                m_invenList.Add(MakeItemVO(sArrCols));
            }

            if (sRslts == "Y")
            {
                CDungeonVO dungeonVO = GetDungeon(m_nAreaCd, m_nDgnCd);
                // Uses only m_fPlayTime, truncated to whole seconds, without the accumulated time.
                // For example, 83.9 becomes 83.
                dungeonVO.UpdateMinTime((int)m_fPlayTime);
            }

            int nNewAreaCd = 0;
            // CurrentAreaNum is passed on only when this run was in a new dungeon; otherwise 0 is
            // passed.
            if (IsNewDungeon)
            {
                nNewAreaCd = CurrentAreaNum;
            }
            SaveGameFinished(sScrbList, nNewAreaCd);

            // The scoreboard is split by backtick; fields 9 and 10 are read as flags, so it needs
            // at least 11 fields.
            string[] sArrChk = sScrbList.Split('`');

            if (sArrChk[9] == "Y")
            {
                for (int i = 0; i < 3; i++)
                {
                    CHeroVO hvo = m_teamList[m_acntVO.ActiveTeam][i];
                    // Only active-team heroes at level 30 or above are passed to Check30Character.
                    if (hvo.Level >= 30)
                    {
                        Check30Character(hvo.Character.CharacterNo, hvo.Level);
                    }
                }
            }

            // The field is overwritten only while it is "N", so once it holds another value this
            // reply does not change it.
            if (m_sAchv30Yn == "N")
            {
                m_sAchv30Yn = sArrChk[9];
            }

            // When field 10 is "Y", point "5" is sent through the same calls OnGetDungeonStageList
            // uses, and m_bLvlUp is set.
            if (sArrChk[10] == "Y")
            {
                m_mobblo.Params("obj", "GameController");
                m_mobblo.Params("method", "ReceiveWingHandler2");
                m_mobblo.Params("point", "5");
                m_mobblo.UpdGamePlayPoint();

                m_bLvlUp = true;
            }

            Debug.Log("OnSaveGameResult :: Success!!!!!");
        }
        else
        {
            // The error path reads row 1, so an error reply must contain at least two rows.
            Alert("OnSaveGameResult :: Error :: " + sArrRow[0] + ":" + sArrRow[1]);
            Debug.Log("OnSaveGameResult :: Error :: " + sArrRow[0] + ":" + sArrRow[1]);
        }
    }

    /// <summary>
    /// 영웅교환시스템
    /// </summary>
    /// <param name="nHeroNo1"></param>
    /// <param name="nRegNo"></param>
    public void ExchangeHeroes(int nHeroNo1, int nRegNo)
    {
        // Sends the account number, hero number and nRegNo; the reply goes to OnExchangeHeroes.
        CHttpDelegate.Instance.ExchangeHeroes
            (
                this.OnExchangeHeroes,
                this.OnError,
                m_acntVO.AccountNo,
                nHeroNo1,
                nRegNo
            );
    }
}
