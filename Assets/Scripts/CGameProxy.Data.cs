public partial class CGameProxy : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Copies one parsed row into an existing hero object instead of building a new one. Columns 0
    /// and 2–12 must parse as Int32 and column 1 passes as text, so a row needs at least 13
    /// columns. Int32.Parse throws FormatException on non-numeric text and OverflowException
    /// outside the Int32 range, and nothing here catches either.
    /// </summary>
    private void UpdateHeroVO(CHeroVO heroVO, string[] sArrCols)
    {
        heroVO.Update(System.Int32.Parse(sArrCols[0]), sArrCols[1], System.Int32.Parse(sArrCols[2]), System.Int32.Parse(sArrCols[3])
                , System.Int32.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]), System.Int32.Parse(sArrCols[6])
            , System.Int32.Parse(sArrCols[7]), System.Int32.Parse(sArrCols[8])
            , System.Int32.Parse(sArrCols[9]), System.Int32.Parse(sArrCols[10]), System.Int32.Parse(sArrCols[11]), System.Int32.Parse(sArrCols[12]));
    }
    
    /// <summary>
    /// Builds a skill from a 25-column row (indexes 0–24). Columns 2–5, 16, 22 and 24 are parsed as
    /// floats, columns 0, 15, 20 and 23 as ints, and the rest pass as text. Single.Parse follows
    /// the current culture, so a decimal separator in the data is read as intended only where the
    /// culture uses that same separator.
    /// </summary>
    private CSkillVO MakeSkillVO(string[] sArrCols)
    {
        return new CSkillVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], System.Single.Parse(sArrCols[2]), System.Single.Parse(sArrCols[3]), System.Single.Parse(sArrCols[4]),
                                System.Single.Parse(sArrCols[5]), sArrCols[6], sArrCols[7], sArrCols[8], sArrCols[9], sArrCols[10], sArrCols[11], sArrCols[12], sArrCols[13],
                                sArrCols[14], System.Int32.Parse(sArrCols[15]), System.Single.Parse(sArrCols[16]), sArrCols[17], sArrCols[18], sArrCols[19], System.Int32.Parse(sArrCols[20]),
                                sArrCols[21],System.Single.Parse(sArrCols[22]), System.Int32.Parse (sArrCols[23]), System.Single.Parse (sArrCols[24]));
    }
    
    /// <summary>
    /// Reads the same 25 columns in the same order as MakeSkillVO and differs only by the trailing
    /// false passed to the CSkillVO constructor, so a change to the skill row layout has to be made
    /// in both methods.
    /// </summary>
    private CSkillVO MakeSkillVO2(string[] sArrCols)
    {
        return new CSkillVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], System.Single.Parse(sArrCols[2]), System.Single.Parse(sArrCols[3]), System.Single.Parse(sArrCols[4]), 
                                System.Single.Parse(sArrCols[5]), sArrCols[6], sArrCols[7], sArrCols[8], sArrCols[9], sArrCols[10], sArrCols[11], sArrCols[12], sArrCols[13], 
                                sArrCols[14], System.Int32.Parse(sArrCols[15]), System.Single.Parse(sArrCols[16]), sArrCols[17], sArrCols[18], sArrCols[19], System.Int32.Parse(sArrCols[20]), 
                                sArrCols[21], System.Single.Parse(sArrCols[22]), System.Int32.Parse(sArrCols[23]), System.Single.Parse(sArrCols[24]), false);
    }
    
    /// <summary>
    /// Builds the account from a 31-column row (0–30). Column 0 is parsed as Int64, columns 26–28
    /// as floats, and the text columns 1, 10, 13–16, 18, 21, 24, 29 and 30 pass through unparsed.
    /// </summary>
    private CAccountVO MakeAccountVO(string[] sArrCols)
    {
        return new CAccountVO(System.Int64.Parse(sArrCols[0]), sArrCols[1], System.Int32.Parse(sArrCols[2]), System.Int32.Parse(sArrCols[3]), 
                                System.Int32.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]), System.Int32.Parse(sArrCols[6]), 
                                System.Int32.Parse(sArrCols[7]), System.Int32.Parse(sArrCols[8]), System.Int32.Parse(sArrCols[9]),
                                sArrCols[10], System.Int32.Parse(sArrCols[11]), System.Int32.Parse(sArrCols[12]), 
                                sArrCols[13], sArrCols[14], sArrCols[15], sArrCols[16], System.Int32.Parse(sArrCols[17]),  
                                sArrCols[18], System.Int32.Parse(sArrCols[19]), System.Int32.Parse(sArrCols[20]) ,
                                sArrCols[21], System.Int32.Parse(sArrCols[22]), System.Int32.Parse(sArrCols[23]),
                                sArrCols[24], System.Int32.Parse(sArrCols[25]), System.Single.Parse(sArrCols[26]), System.Single.Parse(sArrCols[27]),
                                System.Single.Parse(sArrCols[28]), sArrCols[29], sArrCols[30]
                             );
    }
    
    /// <summary>
    /// Refreshes m_acntVO in place from the same 31-column layout that MakeAccountVO reads. Columns
    /// 12, 13, 16 and 18 are not passed, so after column 11 the arguments shift: the thirteenth
    /// argument here is column 14. A change to the row layout has to be matched in both methods.
    /// </summary>
    private void UpdateAccountVO(string[] sArrCols)
    {
        m_acntVO.Update(System.Int64.Parse(sArrCols[0]), sArrCols[1], System.Int32.Parse(sArrCols[2]), System.Int32.Parse(sArrCols[3]), 
                                System.Int32.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]), System.Int32.Parse(sArrCols[6]), 
                                System.Int32.Parse(sArrCols[7]), System.Int32.Parse(sArrCols[8]), System.Int32.Parse(sArrCols[9]),
                                sArrCols[10], System.Int32.Parse(sArrCols[11]), 
                                sArrCols[14], sArrCols[15], System.Int32.Parse(sArrCols[17]),  
                                System.Int32.Parse(sArrCols[19]), System.Int32.Parse(sArrCols[20]) ,
                                sArrCols[21], System.Int32.Parse(sArrCols[22]), System.Int32.Parse(sArrCols[23]),
                                sArrCols[24], System.Int32.Parse(sArrCols[25]), System.Single.Parse(sArrCols[26]), System.Single.Parse(sArrCols[27]),
                                System.Single.Parse(sArrCols[28]), sArrCols[29], sArrCols[30]
                             );
    }
    
    /// <summary>
    /// The log number comes from the caller rather than from the row, so the row itself only has to
    /// carry four int columns.
    /// </summary>
    private CRewardVO MakeRewardVO(long lnLogNo, string[] sArrCols)
    {
        return new CRewardVO (lnLogNo, System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), 
            System.Int32.Parse (sArrCols [2]), System.Int32.Parse (sArrCols [3]));
    }
    
    /// <summary>
    /// Five columns: four ints followed by one text column at index 4.
    /// </summary>
    private CDropItemVO MakeDropItemVO(string[] sArrCols)
    {
        return new CDropItemVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                                    System.Int32.Parse(sArrCols[3]), sArrCols[4]);
    }
    
    private CEnchLevelVO MakeEnchLevelVO(string[] sArrCols)
    {
        return new CEnchLevelVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                                    System.Int32.Parse(sArrCols[3]));
    }
    
    private CLevelVO MakeLevelVO(string[] sArrCols)
    {
        return new CLevelVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]));
    }
    
    private CItemVO MakeItemVO(string[] sArrCols)
    {
        return new CItemVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], System.Int32.Parse(sArrCols[2]));
    }
    
    private CGoodsVO MakeGoodsVO(string[] sArrCols)
    {
        // Eight columns, with a float at index 4 and text at indexes 2, 3 and 6.
        return new CGoodsVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), sArrCols[2], sArrCols[3],
                System.Single.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]), sArrCols[6], System.Int32.Parse(sArrCols[7]));
    }
    
    private CMessageVO MakeMessageVO(string[] sArrCols)
    {
        return new CMessageVO(System.Int64.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), sArrCols[2], sArrCols[3]);
    }
    
    private CGameItemVO MakeGameItemVO(string[] sArrCols)
    {
        // Unlike most rows here, column 0 is text and is passed as the first argument. The method
        // reads columns 0–10, and MakeActiveItemVO reuses it for the first eleven columns of its
        // own rows.
        return new CGameItemVO(sArrCols[0], System.Int32.Parse(sArrCols[1]), sArrCols[2], sArrCols[3], System.Single.Parse(sArrCols[4]),
                System.Int32.Parse(sArrCols[5]), System.Int32.Parse(sArrCols[6]), System.Int32.Parse(sArrCols[7]), sArrCols[8], sArrCols[9],
                                    System.Int32.Parse (sArrCols [10]));
    }
    
    private CActiveItemVO MakeActiveItemVO(string[] sArrCols)
    {
        // Columns 0–10 go through MakeGameItemVO and columns 11 and 12 are read here. An
        // active-item row therefore needs 13 columns, and both parsers must agree on the layout of
        // the first eleven.
        return new CActiveItemVO(System.Int32.Parse(sArrCols[11]), System.Single.Parse(sArrCols[12]), MakeGameItemVO(sArrCols));
    }
    
    private CPostItemVO MakePostItemVO(string[] sArrCols)
    {
        return new CPostItemVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], System.Int32.Parse(sArrCols[2]),
                                System.Int32.Parse(sArrCols[3]), sArrCols[4], sArrCols[5], System.Int32.Parse(sArrCols[6]),
                                sArrCols[7], sArrCols[8]);
    }
    
    private CFeverAreaVO MakeFeverAreaVO(string[] sArrCols)
    {
        // Columns are not passed in row order. Columns 1–3 come first, columns 4–6 form the
        // position vector, column 0 is the fifth argument and column 7 the last. For columns [5,
        // 2, "name", 9, 1.5, 0, -3, 4], the vector is (1.5, 0, -3), the fifth argument is 5 and
        // the last is 4.
        return new CFeverAreaVO(System.Int32.Parse(sArrCols[1]), sArrCols[2], System.Int32.Parse(sArrCols[3]), 
                                new UnityEngine.Vector3 (System.Single.Parse(sArrCols[4]), System.Single.Parse(sArrCols[5]), 
                                System.Single.Parse(sArrCols[6])), System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[7]));
    }
    
    private CAchieveVO MakeAchieveVO(string[] sArrCols)
    {
        return new CAchieveVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                                sArrCols[3], sArrCols[4], System.Int32.Parse(sArrCols[5]), System.Int32.Parse(sArrCols[6]),
                                sArrCols[7], System.Int32.Parse(sArrCols[8]), System.Int32.Parse(sArrCols[9]), System.Int32.Parse(sArrCols[10]));
    }
                                
    private CDefenseAreaVO MakeDefenseAreaVO(string[] sArrCols)
    {
        // Column 2 is passed second and column 1 seventh, so the constructor's argument order does
        // not follow the row's column order; indexes 0–7 are all read.
        return new CDefenseAreaVO(System.Int32.Parse(sArrCols[0]), sArrCols[2], System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]),
                                    System.Int32.Parse(sArrCols[5]), System.Int32.Parse(sArrCols[6]), System.Int32.Parse(sArrCols[1]),
                                    System.Int32.Parse(sArrCols[7]));
    }
    
    private CLimitClearVO MakeLimitClearVO(string[] sArrCols)
    {
        return new CLimitClearVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], sArrCols[2], sArrCols[3], sArrCols[4]);
    }

    private CUseGoodsVO MakeUseGoodsVO(string[] sArrCols)
    {
        return new CUseGoodsVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], System.Int32.Parse(sArrCols[2]), sArrCols[3]);
    }
    
    private CEquipmentVO MakeEquipmentVO(string[] sArrCols)
    {
        // Nine columns: ints at 0–4 and 7, a float at 5, and text at 6 and 8.
        return new CEquipmentVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                                System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]), System.Single.Parse(sArrCols[5]),
                                sArrCols[6], System.Int32.Parse(sArrCols[7]), sArrCols[8]);
    }

    private CFriendVO MakeFriendVO(string[] sArrCols)
    {
        // Rows with fewer than 7 columns use the short constructor over columns 0–5. Any longer
        // row takes the long form, which reads up to column 9 and so needs at least 10 columns.
        // Column 5 is parsed as Int32 in the short form but as Int64 in the long one.
        if (sArrCols.Length < 7)
        {
            return new CFriendVO (System.Int64.Parse (sArrCols [0]), sArrCols [1], sArrCols [2],
                sArrCols [3], System.Int32.Parse (sArrCols [4]), 
                System.Int32.Parse (sArrCols [5]));
        }
        else
        {
            return new CFriendVO (System.Int64.Parse (sArrCols [0]), sArrCols [1], sArrCols [2],
                sArrCols [3], System.Int32.Parse (sArrCols [4]),
                System.Int64.Parse (sArrCols [5]), sArrCols [6], sArrCols [7],
                                    System.Int32.Parse (sArrCols [8]), sArrCols[9]);
        }
    }

    private CPvpAccountVO MakePvpAccountVO(string[] sArrCols)
    {
        // Reads 15 columns (0–14). Column 12 is the only Int64, and columns 8, 10 and 11 stay
        // text.
        return new CPvpAccountVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                                System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]),
                                System.Int32.Parse(sArrCols[6]), System.Int32.Parse(sArrCols[7]), sArrCols[8], System.Int32.Parse(sArrCols[9]),
                                                                 sArrCols[10],
                                                                     sArrCols[11], System.Int64.Parse(sArrCols[12]), System.Int32.Parse(sArrCols[13]),
                                                                 System.Int32.Parse(sArrCols[14]));

    }
    
    private CPvpRankVO MakePvpRankVO(string[] sArrCols)
    {
        // Nine columns. Column 2 is parsed as Int64, and columns 5 and 6 stay text.
        return new CPvpRankVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int64.Parse(sArrCols[2]),
                               System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]), sArrCols[5],
                                sArrCols[6], System.Int32.Parse(sArrCols[7]), System.Int32.Parse(sArrCols[8]));
    }

    private CAccountLevelVO MakeAccountLevelVO(string[] sArrCols)
    {
        // All nine columns are parsed as Int32, so any text or empty field in this row throws.
        return new CAccountLevelVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                                   System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]),
                                   System.Int32.Parse(sArrCols[6]), System.Int32.Parse(sArrCols[7]), System.Int32.Parse(sArrCols[8]));
    }

    private CSceneVO MakeSceneVO(string[] sArrCols)
    {
        // Fourteen columns. Floats sit at 6–8 and 10–12, ints at 0 and 13, and the rest are text.
        return new CSceneVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], sArrCols[2], sArrCols[3], sArrCols[4], sArrCols[5],
            System.Single.Parse(sArrCols[6]), System.Single.Parse(sArrCols[7]), System.Single.Parse(sArrCols[8]), sArrCols[9],
            System.Single.Parse(sArrCols[10]), System.Single.Parse(sArrCols[11]), System.Single.Parse(sArrCols[12]),
            System.Int32.Parse(sArrCols[13]));
    }

    private CSectorVO MakeSectorVO(string[] sArrCols)
    {
        // Nine columns, with floats at 2–5 and ints everywhere else.
        return new CSectorVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), System.Single.Parse(sArrCols[2]),
                              System.Single.Parse(sArrCols[3]), System.Single.Parse(sArrCols[4]), System.Single.Parse(sArrCols[5]),               
                              System.Int32.Parse(sArrCols[6]), System.Int32.Parse(sArrCols[7]), System.Int32.Parse(sArrCols[8]));
    }

    private CSceneItemDropVO MakeSceneItemDropVO(string[] sArrCols)
    {
        // Column 0 is text, followed by four int columns.
        return new CSceneItemDropVO(sArrCols[0], System.Int32.Parse(sArrCols[1]), System.Int32.Parse(sArrCols[2]),
                             System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]));
    }

    private CAttendRewardVO MakeAttendRewardVO(string[] sArrCols)
    {
        return new CAttendRewardVO(System.Int32.Parse(sArrCols[0]), System.Int32.Parse(sArrCols[1]), 
                                   System.Int32.Parse(sArrCols[2]), sArrCols[3], sArrCols[4]);
    }

    private CAchieveDyVO MakeAchieveDyVO(string[] sArrCols)
    {
        return new CAchieveDyVO(System.Int32.Parse(sArrCols[0]), sArrCols[1], sArrCols[2],
                            System.Int32.Parse(sArrCols[3]), System.Int32.Parse(sArrCols[4]), System.Int32.Parse(sArrCols[5]),
                                System.Int32.Parse(sArrCols[6]), sArrCols[7]);
    }

    //-----------------------------------------------------------------------
    /** 
    * 팀에 배치된 캐릭터들을 해제한다. 
    */
    //------------------------------------------------------------------- 
    private void ClearTeam()
    {
        // m_teamList is a jagged array. Each inner slot is set to null while the arrays keep their
        // length, so later code that indexes a team by slot still finds the slot, only empty.
        for (int i = 0; i < m_teamList.Length; ++i)
        {
            for (int j = 0; j < m_teamList[i].Length; ++j)
            {
                m_teamList[i][j] = null;
            }
        }
    }

    public CAreaVO GetArea (int nAreaCd)
    {
        // Linear search that returns the first area whose AreaCode matches, or null when none
        // does. GetDungeon and the dungeon-stepping methods below build on it.
        for (int i = 0; i < m_areaList.Count; ++i)
        {
            if (m_areaList[i].AreaCode == nAreaCd)
            {
                return m_areaList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetArea but returns the list position, or -1 when the code is absent.
    /// PlayPrevDungeon, PlayNextDungeon and SetAttackDungeon subtract or add one to this position
    /// to reach the neighbouring area.
    /// </summary>
    private int GetAreaIndex(int nAreaCd)
    {
        for (int i = 0; i < m_areaList.Count; ++i)
        {
            if (m_areaList[i].AreaCode == nAreaCd)
            {
                return i;
            }
        }

        return -1;
    }

    private CDungeonVO GetDungeon (int nAreaCd, int nDgnCd)
    {
        // The area found here is dereferenced directly, so nAreaCd must exist in m_areaList. An
        // unknown code ends in a NullReferenceException rather than a null result.
        CAreaVO areaVO = GetArea(nAreaCd);
        return areaVO.GetDungeon(nDgnCd);
    }

    /// <summary>
    /// Resolves the dungeon named by m_nAreaCd and m_nDgnCd, the codes that SetAttackDungeon
    /// assigns.
    /// </summary>
    public CDungeonVO GetCurrentDungeon()
    {
        return GetDungeon(m_nAreaCd, m_nDgnCd);
    }

    private CStageVO GetStage (int nAreaCd, int nDgnCd, int nStgCd)
    {
        // Chains through GetDungeon, so both the area code and the dungeon code must resolve
        // before the stage lookup runs.
        CDungeonVO dgnVO = GetDungeon(nAreaCd, nDgnCd);
        return dgnVO.GetStage(nStgCd);
    }

    public CMonsterVO GetMonster(int nMonCd)
    {
        for (int i = 0; i < m_monList.Count; ++i)
        {
            if (m_monList[i].MonsterCode == nMonCd)
            {
                return m_monList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-match search as the public overload, but over a list the caller supplies instead
    /// of m_monList.
    /// </summary>
    private CMonsterVO GetMonster(System.Collections.Generic.List<CMonsterVO> monList, int nMonCd)
    {
        for (int i = 0; i < monList.Count; ++i)
        {
            if (monList[i].MonsterCode == nMonCd)
            {
                return monList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches m_monList, not a character list. It matches on each monster's CharacterNo and
    /// returns that monster's CharacterVO, or null when no monster carries the number.
    /// </summary>
    public CCharacterVO GetCharacter(int nCharNo)
    {
        for (int i = 0; i < m_monList.Count; ++i)
        {
            if (m_monList[i].CharacterNo == nCharNo)
            {
                return m_monList[i].CharacterVO;
            }
        }

        return null;
    }

    //------------------------------------------------
    // 선택된 던전을 구한다.
    //------------------------------------------------
    public CDungeonVO GetSelectedDungeon()
    {
        // When Tutorial is "Y", the dungeon picked by m_nAreaCd and m_nDgnCd is returned. For any
        // other value, the first dungeon of m_areaTutorailVO is returned instead.
        if (m_acntVO.Tutorial == "Y")
            return GetDungeon(m_nAreaCd, m_nDgnCd);
        else
            return m_areaTutorailVO.DungeonList[0];

    }

    //------------------------------------------------
    // heroNo로 Hero을 찾아서 반환한다.
    //------------------------------------------------
    public CHeroVO GetHeroByHeroNo(int nHeroNo)
    {
        for (int i = 0; i < m_heroList.Count; ++i)
        {
            if (m_heroList[i].HeroNo == nHeroNo)
            {
                return m_heroList[i];
            }
        }

        return null;
    }

    //------------------------------------------------
    // hero No로 hero list index 조회
    //------------------------------------------------
    public int GetHeroIndex(int nHeroNo)
    {
        // Returns the position in m_heroList of the first hero with this number, or -1 when there
        // is none.
        for (int i = 0; i < m_heroList.Count; ++i)
        {
            if (m_heroList[i].HeroNo == nHeroNo)
            {
                return i;
            }
        }

        return -1;
    }

    public void DeleteHero(int nHeroNo)
    {
        // Only the first hero with this HeroNo is removed, because the loop breaks right after
        // RemoveAt. Breaking also means the element that shifts into index i is never examined.
        for (int i = 0; i < m_heroList.Count; ++i)
        {
            if (m_heroList[i].HeroNo == nHeroNo)
            {
                m_heroList.RemoveAt(i);
                break;
            }
        }

        // The hero is then cleared from every slot of every team and, in the next loop, of every
        // deck, so no team or deck keeps a reference to it. Slots become null rather than being
        // compacted, so the other heroes keep their positions.
        for (int i = 0; i < m_teamList.Length; ++i)
        {
            for (int j = 0; j < m_teamList[i].Length; ++j)
            {
                if (m_teamList[i][j] != null && m_teamList[i][j].HeroNo == nHeroNo)
                {
                    m_teamList[i][j] = null;
                }
            }
        }

        for (int i = 0; i < m_deckList.Length; ++i)
        {
            for (int j = 0; j < m_deckList[i].Length; ++j)
            {
                if (m_deckList[i][j] != null && m_deckList[i][j].HeroNo == nHeroNo)
                {
                    m_deckList[i][j] = null;
                }
            }
        }
    }

    //------------------------------------------------
    // 해당 짆지헤서 사용하는 hero 정보를 가져온다.
    //------------------------------------------------
    public CHeroVO GetHeroByUseIndex (int nIdx)
    {
        // Reads a slot of the team chosen by m_acntVO.ActiveTeam. nIdx must be within that team's
        // array length or the indexer throws, and an empty slot yields null.
        if (m_teamList[m_acntVO.ActiveTeam][nIdx] == null)
        {
            return null;
        }

        return m_teamList[m_acntVO.ActiveTeam][nIdx];
    }

    //------------------------------------------------
	// url을 통해 AssetBundle을 반환한다.
	//------------------------------------------------
	public UnityEngine.AssetBundle GetAssetBundle(string sNm)
	{
		// Scans m_verList for the first entry that contains sNm anywhere (IndexOf over the whole
		// entry), so a short name can match a longer entry. Once one entry matches, no later entry
		// is checked.
		for (int i = 0; i < m_verList.Count; ++i)
		{
			if (m_verList[i].IndexOf (sNm) > -1)
			{
                string[] sArr = m_verList[i].Split('\u0002');
				string strUrl = "http://asset.dl.example/live/allstars/100/" + sArr[0] + sArr[1];
                AssetBundleRef abRef;

                // A bundle is returned only when that key is registered. A name that matches
                // m_verList but has no registered bundle yields null without looking further.
                if (m_dictAssetBundleRefs.TryGetValue(strUrl, out abRef))
				{
					return abRef.assetBundle;
				}

				return null;
			}
		}

		return null;
	}

    public void Unload (string url, int version, bool allObjects)
    {
        // The key is the url followed by the version's decimal text; for example, url "bundle"
        // with version 3 gives "bundle3". Only entries stored under exactly that string are found,
        // and unknown keys are ignored.
        string sKeyNm = url + version.ToString();
        AssetBundleRef abRef;

        if (m_dictAssetBundleRefs.TryGetValue(sKeyNm, out abRef))
        {
            // AssetBundle.Unload runs first, with allObjects choosing whether objects already
            // loaded from the bundle are destroyed as well. The reference is then dropped and the
            // entry removed, so later lookups miss.
            abRef.assetBundle.Unload(allObjects);
            abRef.assetBundle = null;
            m_dictAssetBundleRefs.Remove(sKeyNm);
        }
    }

    public void ResetHeroes()
    {
        // Slots 0–2 of the active team are reset, so that team must hold non-null heroes in all
        // three slots.
        m_teamList[m_acntVO.ActiveTeam][0].Reset();
        m_teamList[m_acntVO.ActiveTeam][1].Reset();
        m_teamList[m_acntVO.ActiveTeam][2].Reset();

        // Both cooldown arrays restart each of the three positions at COOL_TIME_CHG_CHAR.
        coolTimes[0] = COOL_TIME_CHG_CHAR;
        coolTimes[1] = COOL_TIME_CHG_CHAR;
        coolTimes[2] = COOL_TIME_CHG_CHAR;
        healthCoolTimes[0] = COOL_TIME_CHG_CHAR;
        healthCoolTimes[1] = COOL_TIME_CHG_CHAR;
        healthCoolTimes[2] = COOL_TIME_CHG_CHAR;

        // Restores the initial order: current hero at slot 0, second at slot 1, third at slot 2.
        m_nCurHeroIdx = 0;
        m_n2ndHeroIdx = 1;
        m_n3rdHeroIdx = 2;

        // Per-run counters, timers and the start and win flags return to zero or false. Both sets
        // of currency tallies and the Temp properties are cleared too.
        m_nMonCnt = 0;
        m_nStgIdx = 0;
        m_fPlayTime = 0;
        m_fAccPlayTime = 0.0f;
        m_bStart = false;
        m_bWin = false;
        m_nGold = 0;
        m_nJewel = 0;
        m_nGdKey = 0;
        m_nSvKey = 0;
        m_nBrKey = 0;

        m_nGold2 = 0;
        m_nJewel2 = 0;
        m_nGdKey2 = 0;
        m_nSvKey2 = 0;
        m_nBrKey2 = 0;

        m_sUseMers = string.Empty;
        m_sMerHeroes = string.Empty;

        m_nTmAtk = 0;
        TempGold = 0;
        TempJewel = 0;
        TempGdKey = 0;
        TempSvKey = 0;
        TempBrKey = 0;

        m_nInitGold = 0;

        // The drop list is emptied. SetRewardsItem with bRand true reads m_dropItemList[0], so an
        // item must be added after this reset before that call.
        m_dropItemList.Clear();
    }

    public void ContinuePlay()
    {
        // GetDungeon runs first, so the current codes must resolve even in the tutorial case. When
        // Instance.Tutorial is "N", the tutorial area's first dungeon replaces the result, and
        // only its TimeAttack is used.
        CDungeonVO dungeonVO = GetDungeon(m_nAreaCd, m_nDgnCd);
        if (Instance.Tutorial == "N")
        {
            dungeonVO = m_areaTutorailVO.DungeonList[0];
        }

        // The time limit is reloaded from the dungeon, not added to whatever was left over.
        m_nTmAtk = dungeonVO.TimeAttack;        
        // The play time of the segment just finished is folded into the running total before it is
        // zeroed. For example, 30 accumulated and 12 current give 42 and 0.
        m_fAccPlayTime += m_fPlayTime;
        m_fPlayTime = 0;
        m_bStart = true;
    }

    public void Replay()
    {
        // The dungeon's own state is reset and its time limit reloaded before the same dungeon's
        // stage list is requested again.
        m_fSec = 0;
        CDungeonVO dungeonVO = GetDungeon(m_nAreaCd, m_nDgnCd);
        dungeonVO.Reset();

        m_nTmAtk = dungeonVO.TimeAttack;

        GetDungeonStageList(m_nAreaCd, m_nDgnCd, false);
    }

    public void PlayPrevDungeon()
    {
        // The first dungeon of the first area has nothing before it, so that dungeon is replayed
        // instead.
        if (m_areaList[0].AreaCode == m_nAreaCd && m_areaList[0].DungeonList[0].DungeonCode == m_nDgnCd)
        {
            Replay();
            return;
        }

        CAreaVO areaVO = GetArea(m_nAreaCd);
        CDungeonVO dungeonVO = GetDungeon(m_nAreaCd, m_nDgnCd);
        // If the current dungeon opens its area, the step crosses into the previous area's last
        // dungeon; for example, the area at index 2 becomes the area at index 1. Otherwise the
        // step goes to the previous dungeon in the same area.
        if (dungeonVO.DungeonCode == areaVO.DungeonList[0].DungeonCode)
        {
            int nIdx = GetAreaIndex(m_nAreaCd);
            areaVO = m_areaList[nIdx - 1];
            dungeonVO = areaVO.DungeonList[areaVO.DungeonList.Count - 1];
        }
        else
        {
            int nIdx = areaVO.GetDungeonIndex(m_nDgnCd);
            dungeonVO = areaVO.DungeonList[nIdx - 1];
        }
        // Only the stage list for the chosen codes is requested; m_nAreaCd and m_nDgnCd are not
        // assigned here.
        GetDungeonStageList(areaVO.AreaCode, dungeonVO.DungeonCode, false);
    }

    public bool IsEndDungeon()
    {
        // The final dungeon is the last dungeon of the last area in m_areaList, so the order of
        // these lists defines progression.
        if (m_areaList[m_areaList.Count - 1].AreaCode == m_nAreaCd 
            && m_areaList[m_areaList.Count - 1].DungeonList[m_areaList[m_areaList.Count - 1].DungeonList.Count - 1].DungeonCode == m_nDgnCd)
        {
            return true;
        }
      
        return false;
    }

    public void PlayNextDungeon()
    {
        // At the final dungeon there is no next one, so the current dungeon is replayed, mirroring
        // PlayPrevDungeon.
        if (m_areaList[m_areaList.Count - 1].AreaCode == m_nAreaCd
            && m_areaList[m_areaList.Count - 1].DungeonList[m_areaList[m_areaList.Count - 1].DungeonList.Count - 1].DungeonCode == m_nDgnCd)
        {
            Replay();
            return;
        }

        CAreaVO areaVO = GetArea(m_nAreaCd);
        CDungeonVO dungeonVO = GetDungeon(m_nAreaCd, m_nDgnCd);
        // If the current dungeon closes its area, the step goes to the next area's first dungeon.
        // Otherwise it goes to the next dungeon in the same area; for example, with dungeon codes
        // [10, 11, 12], dungeon 11 leads to 12.
        if (dungeonVO.DungeonCode == areaVO.DungeonList[areaVO.DungeonList.Count - 1].DungeonCode)
        {
            int nIdx = GetAreaIndex(m_nAreaCd);
            areaVO = m_areaList[nIdx + 1];
            dungeonVO = areaVO.DungeonList[0];
        }
        else
        {
            int nIdx = areaVO.GetDungeonIndex(m_nDgnCd);
            dungeonVO = areaVO.DungeonList[nIdx + 1];
        }
        GetDungeonStageList(areaVO.AreaCode, dungeonVO.DungeonCode, false);
    }

    public void SetAttackDungeon()
    {
        UnityEngine.Debug.Log("SetAttackDungeonSetAttackDungeonSetAttackDungeonSetAttackDungeon");
        // Zero in both cleared codes means nothing has been cleared yet. The target becomes area
        // code 1, dungeon code 1, chosen by code rather than by list position.
        if (m_acntVO.ClearAreaCode == 0 && m_acntVO.ClearDungeonCode == 0)
        {
            m_nAreaCd = 1;
            m_nDgnCd = 1;
            return;
        }

        // Once the final dungeon has been cleared, the target stays on it because nothing follows.
        if (m_areaList[m_areaList.Count - 1].AreaCode == m_acntVO.ClearAreaCode &&
            m_areaList[m_areaList.Count - 1].DungeonList[m_areaList[m_areaList.Count - 1].DungeonList.Count - 1].DungeonCode == m_acntVO.ClearDungeonCode)
        {
            m_nAreaCd = m_acntVO.ClearAreaCode;
            m_nDgnCd = m_acntVO.ClearDungeonCode;

            UnityEngine.Debug.Log("SetAttackDungeon Final : " + m_nAreaCd + ":" + m_nDgnCd);
            return;
        }

        // Otherwise the target is the dungeon after the last cleared one, using the same stepping
        // as PlayNextDungeon. The cleared codes must exist in m_areaList.
        CAreaVO areaVO = GetArea(m_acntVO.ClearAreaCode);
        CDungeonVO dungeonVO = GetDungeon(m_acntVO.ClearAreaCode, m_acntVO.ClearDungeonCode);

        if (dungeonVO.DungeonCode == areaVO.DungeonList[areaVO.DungeonList.Count - 1].DungeonCode)
        {
            int nIdx = GetAreaIndex(m_acntVO.ClearAreaCode);
            areaVO = m_areaList[nIdx + 1];
            dungeonVO = areaVO.DungeonList[0];
        }
        else
        {
            int nIdx = areaVO.GetDungeonIndex(m_acntVO.ClearDungeonCode);
            dungeonVO = areaVO.DungeonList[nIdx + 1];
        }        

        // Unlike the Play methods, this only stores the codes and loads nothing.
        m_nAreaCd = areaVO.AreaCode;
        m_nDgnCd = dungeonVO.DungeonCode;
    }

    public void FinishRotationHandler()
    {
        UnityEngine.Debug.Log(UITweener.current);

        // UITweener.current is the tweener whose finish event is firing; its rotation snaps back
        // to zero on all three axes.
        UITweener.current.transform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
    }

    public void DisplayPanel (bool bShow)
    {
        // Finds the object tagged "UI Root", then its child PanelBg. If either is missing, the
        // lookup returns null and SetActive throws.
        UnityEngine.GameObject.FindWithTag("UI Root").transform.Find("PanelBg").gameObject.SetActive(bShow);
    }

    public CHeroVO[] GetTeamList (int nTeamNo)
    {
        // Returns the team's array itself, so changes the caller makes to its slots change
        // m_teamList.
        return m_teamList[nTeamNo];
    }

    public void SetRewardsItem (bool bRand)
    {
        CDungeonVO dungeonVO = GetCurrentDungeon();

        CDropItemVO dropItemVO = null;

        if (bRand)
        {
            // The random path saves the first entry of m_dropItemList into m_drpAnthItem before
            // the list is cleared, so the list must not be empty here.
            m_drpAnthItem = m_dropItemList [0];

            dropItemVO = dungeonVO.SelectRandomItem();
        }
        else
        {
            dropItemVO = dungeonVO.SelectSetItem(); 
        }

        // Afterwards the list holds exactly one entry, the selected item, even when the selection
        // returned null.
        m_dropItemList.Clear();
        m_dropItemList.Add(dropItemVO);
    }

    public CDropItemVO GetShowRewardsItem()
    {
        CDungeonVO dungeonVO = GetCurrentDungeon();

        // m_drpAnthItem is overwritten on each call, so it keeps the most recently shown item.
        m_drpAnthItem = dungeonVO.SelectShowItem();

        return m_drpAnthItem;
    }

    public CGoodsVO GetGoods (int nGdsNo)
    {
        for (int i = 0; i < m_gdsList.Count; ++i)
        {
            CGoodsVO gdsVO = m_gdsList[i];

            if (gdsVO.GoodsNo == nGdsNo)
            {
                return gdsVO;
            }
        }

        return null;
    }

    public CItemVO GetItemVO (int nItemCd)
    {
        // Inventory lookup by item code: first match in m_invenList, or null.
        for (int i = 0; i < m_invenList.Count; ++i)
        {
            CItemVO itemVO  = m_invenList[i];

            if (itemVO.ItemCode == nItemCd)
            {
                return itemVO;
            }
        }
        
        return null;
    }

    public CActiveItemVO GetActiveItem(int ItemCd)
    {
        for (int i = 0; i < m_actList.Count; ++i)
        {
            CActiveItemVO actVO = m_actList[i];

            if (actVO.ItemCode == ItemCd)
            {
                return actVO;
            }
        }

        return null;
    }

    public CGameItemVO GetPassiveItem (int ItemCd)
    {
        // m_pssList, m_fvrPssList and m_defPssList are separate lists, and each of these getters
        // searches only its own list.
        for (int i = 0; i < m_pssList.Count; ++i)
        {
            CGameItemVO pssVO = m_pssList[i];

            if (pssVO.ItemCode == ItemCd)
            {
                return pssVO;
            }
        }

        return null;
    }

    public CGameItemVO GetFeverPassiveItem(int ItemCd)
    {
        for (int i = 0; i < m_fvrPssList.Count; ++i)
        {
            CGameItemVO pssVO = m_fvrPssList[i];

            if (pssVO.ItemCode == ItemCd)
            {
                return pssVO;
            }
        }

        return null;
    }

    public CGameItemVO GetDefensePassiveItem(int ItemCd)
    {
        for (int i = 0; i < m_defPssList.Count; ++i)
        {
            CGameItemVO pssVO = m_defPssList[i];

            if (pssVO.ItemCode == ItemCd)
            {
                return pssVO;
            }
        }

        return null;
    }

    public void GoShopWing(string sScene)
    {       
        // The shop index and PreviousSceneName are set before the load starts, so they are in
        // place when LoadLevelAsync runs. Starting a coroutine by name needs a LoadLevelAsync
        // method on this MonoBehaviour that accepts the scene name. The four GoShop methods differ
        // only in the index they store.
        m_nShopIdx = 3;
        PreviousSceneName = sScene;
        StartCoroutine("LoadLevelAsync", "shop");
    }

    public void GoShopGold(string sScene)
    {
        m_nShopIdx = 2;
        PreviousSceneName = sScene;
        StartCoroutine("LoadLevelAsync", "shop");
    }

    public void GoShopDiamond(string sScene)
    {
        m_nShopIdx = 9;
        PreviousSceneName = sScene;
        StartCoroutine("LoadLevelAsync", "shop");
    }

    public void GoShopExtend(string sScene)
    {
        m_nShopIdx = 4;
        PreviousSceneName = sScene;
        StartCoroutine("LoadLevelAsync", "shop");
    }

    public void SetLoadingSprite (UISprite uiSprt)
    {
        // When Tutorial is not "Y", both values stay 0, and the atlas Loading000 with the sprite
        // tip_000 is used.
        int nRelm = 0;
        int nCard = 0;

        if (m_acntVO.Tutorial == "Y")
        {            
            // Random.Range with int arguments excludes the upper bound, so Range(1, 4) yields 1–3
            // and Range(0, 1) always yields 0. Higher levels widen the choice: levels 3–5 draw
            // from two realm values, levels 6–11 from three, and level 12 and above from five.
            if (m_acntVO.Level < 3)
            {
                nCard = UnityEngine.Random.Range(1, 4);
            }
            else if (m_acntVO.Level < 5)
            {
                nRelm = UnityEngine.Random.Range(0, 2);
                if (nRelm == 0)
                {
                    nCard = UnityEngine.Random.Range(1, 6);
                }
                else
                {
                    nCard = UnityEngine.Random.Range(0, 1);
                }
            }
            else if (m_acntVO.Level < 6)
            {
                nRelm = UnityEngine.Random.Range(0, 2);
                if (nRelm == 0)
                {
                    nCard = UnityEngine.Random.Range(1, 6);
                }
                else
                {
                    nCard = UnityEngine.Random.Range(0, 5);
                }
            }
            else if (m_acntVO.Level < 10)
            {
                nRelm = UnityEngine.Random.Range(0, 3);
                if (nRelm == 0)
                {
                    nCard = UnityEngine.Random.Range(1, 6);
                }
                else if (nRelm == 1)
                {
                    nCard = UnityEngine.Random.Range(0, 6);
                }
                else
                {
                    nCard = UnityEngine.Random.Range(0, 3);
                }
            }
            else if (m_acntVO.Level < 12)
            {
                nRelm = UnityEngine.Random.Range(0, 3);
                if (nRelm == 0)
                {
                    nCard = UnityEngine.Random.Range(1, 6);
                }
                else if (nRelm == 1)
                {
                    nCard = UnityEngine.Random.Range(0, 6);
                }
                else
                {
                    nCard = UnityEngine.Random.Range(0, 5);
                }
            }
            else
            {
                nRelm = UnityEngine.Random.Range(0, 5);
                if (nRelm == 0)
                {
                    nCard = UnityEngine.Random.Range(1, 6);
                }
                else
                {
                    nCard = UnityEngine.Random.Range(0, 6);
                }
            }

            if (nRelm == 0 && nCard == 0)
            {
                nRelm =0;
                nCard = 1;
            }
            
        }

        // ToString("00#") pads to three digits, and the realm is multiplied by ten so each realm
        // owns a block of ten tip numbers. For example, realm 2 and card 3 give the atlas
        // "Loading002" and the sprite "tip_023".
        uiSprt.atlas = m_bndlLoading.Load("Loading" + nRelm.ToString("00#"), typeof(UIAtlas)) as UIAtlas;
        uiSprt.spriteName = "tip_" + ((nRelm * 10) + nCard).ToString("00#");       
    }

    public int GetMaxLevel()
    {
        // This and the two methods below pass straight through to m_lvlMngr, which does the level
        // and ratio calculation from accumulated experience.
        return m_lvlMngr.GetMaxLevel();
    }

    public int GetLevel(int nAccExpr)
    {
        return m_lvlMngr.GetLevel(nAccExpr);
    }

    public float GetLevelRatio(int nAccExpr)
    {
        return m_lvlMngr.GetExprRatio(nAccExpr);
    }

    public CFeverAreaVO GetFeverArea (int nFvrCd)
    {
        // Searches the fever list of every area in turn and returns the first FeverCode match
        // across all areas, or null.
        for (int i = 0; i < m_areaList.Count; ++i)
        {
            CAreaVO areaVO = m_areaList[i];
            for (int j = 0; j < areaVO.FeverAreaList.Count; ++j)
            {
                CFeverAreaVO fvrAreaVO = areaVO.FeverAreaList[j];

                if (fvrAreaVO.FeverCode == nFvrCd)
                {
                    return fvrAreaVO;
                }
            }
        }

        return null;
    }

    public CDefenseAreaVO GetDefenseArea(int nDefCd)
    {

        // Same cross-area search as GetFeverArea, but over each area's DefenseAreaList, matching
        // DefenseCode.
        for (int i = 0; i < m_areaList.Count; ++i)
        {
            CAreaVO areaVO = m_areaList[i];
            for (int j = 0; j < areaVO.DefenseAreaList.Count; ++j)
            {
                CDefenseAreaVO defAreaVO = areaVO.DefenseAreaList[j];

                if (defAreaVO.DefenseCode == nDefCd)
                {
                    return defAreaVO;
                }
            }
        }        

        return null;
    }

    public CLimitClearVO GetLimitClear (int nLmtNo)
    {
        for (int i = 0; i < m_lmtClrList.Count; ++i)
        {
            CLimitClearVO lmtVO = m_lmtClrList[i];

            if (lmtVO.LimitNo == nLmtNo)
            {
                return lmtVO;
            }
        }

        return null;
    }

    private void CheckNewCharacter(int CharcNo)
    {
        // Marks the first character with this number as owned; an unknown number leaves m_charList
        // unchanged.
        for (int i = 0; i < m_charList.Count; ++i)
        {
            if (m_charList[i].CharacterNo == CharcNo)
            {
                m_charList[i].IsOwn = true;
                return;
            }
        }
    }

    private void Check30Character(int CharcNo, int nLvl)
    {
        for (int i = 0; i < m_charList.Count; ++i)
        {
            // Writes nLvl into Hero of the first matching character; with no match nothing
            // changes.
            if (m_charList[i].CharacterNo == CharcNo)
            {
                m_charList[i].Hero = nLvl;

                return;
            }
        }
    }

    public void Alert(string sMsg)
    {
        // PanelAlert is activated before its label is filled. A missing panel makes Find return
        // null, so the next line throws.
        UnityEngine.Transform alert = UnityEngine.GameObject.FindWithTag("UI Root").transform.Find("PanelAlert");
        alert.gameObject.SetActive(true);

        // The label is found by its child path Bg/Sprite/Label under the panel.
        UILabel label = alert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        label.text = sMsg;
    }

    public void AddTimeAttack(int nSec)
    {
        // Adds to the current time limit. Negative values shorten it, and no bound is applied.
        m_nTmAtk += nSec;
    }

    public delegate void ActiveItemFinishDelegate();

    public delegate void AddFriendFinishDelegate(int nRet, int nRel, string sIn, string sOut);

    /// <summary>
    /// Holds one bundle's entry in m_dictAssetBundleRefs. GetAssetBundle reads assetBundle, and
    /// Unload clears it before removing the entry.
    /// </summary>
    private class AssetBundleRef
    {
        public UnityEngine.AssetBundle assetBundle;
        public int version;
        public string url;
        public bool bDownd;

        /// <summary>
        /// Only url and version are set; assetBundle starts null and bDownd starts false until
        /// assigned elsewhere.
        /// </summary>
        public AssetBundleRef(string strUrlIn, int intVersionIn)
        {
            url = strUrlIn;
            version = intVersionIn;
        }
    }
}
