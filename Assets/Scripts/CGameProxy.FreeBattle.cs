/*
 * Sends the free battle, scene, reward, mission, achievement and diamond purchase requests and
 * rebuilds local state from the server replies. Each public method passes CHttpDelegate.Instance a
 * success handler plus the shared OnError handler. Each handler splits the reply into lines on
 * \x01 and columns on \x02, treats a first line of "0" as success, and then reads the remaining
 * lines in a fixed order using a running index. Parsed rows become value objects through the Make
 * helpers and replace shared lists such as m_invenList, m_mercList and m_achvDyList, after which
 * the matching Finish method runs. Failed replies only log their code and message, while transport
 * errors raise a reconnect alert.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// using http, database interlock class
/// </summary>
public partial class CGameProxy : MonoBehaviour
{
		/// <summary>
		/// Reads a summon reply laid out as status, the player's account row, the friend's account
		/// row, a mercenary serial number, a count N, N raw lines and two raw strings; everything
		/// except the player's row is handed to SummonFriendHeroFinish unchanged.
		/// </summary>
		private void OnSummonFriendHero (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnSummonFriendHero : " + sArrLns [0]);
				// nIndex++ both tests the status line and steps past it, so each later read takes
				// the next line in reply order; reading a field out of order would shift every
				// field after it.
				if (sArrLns [nIndex++] == "0") {
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);

						sArrCols = sArrLns [nIndex++].Split ('\x02');
						CAccountVO friendVO = MakeAccountVO (sArrCols);
						int nMercSn = int.Parse (sArrLns [nIndex++]);

						// The count fixes how many of the following lines go into the array; with
						// a count of 2 the next two lines are copied, and the two trailing strings
						// are read after them.
						int nCors = int.Parse (sArrLns [nIndex++]);
						string[] sArrCors = new string[nCors];
						for (int i = 0; i < nCors; i++)
								sArrCors [i] = sArrLns [nIndex++];
			
						string sUseMers = sArrLns [nIndex++];
						string sMerHeroes = sArrLns [nIndex++];

						SummonFriendHeroFinish (friendVO, nMercSn, sUseMers, sMerHeroes, sArrCors);

				} else {
						Debug.Log ("OnSummonFriendHero :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// Builds the colon-joined list of selected free pass codes, but only for stage index 0,
		/// and then requests the scene for the current account and m_sceneVO.SceneNo.
		/// </summary>
		public void GetSceneInfo()
		{
				string sUseFreePass = string.Empty;

				if (m_nStgIdx == 0) {
						m_bUseMercenary = false;

						//check use AOS payment
						int nTot = 0;
						// Totals the prices of passes marked IsUse; with gold 80 and selected
						// passes priced 50 and 40, the total of 90 is too much, so every pass is
						// unmarked and none is sent.
						for (int i = 0; i < m_freePssList.Count; i++) {
								if (m_freePssList [i].IsUse)
										nTot += m_freePssList [i].Price;
						}

						if (m_acntVO.Gold < nTot) {
								for (int i = 0; i < m_freePssList.Count; i++) {
										m_freePssList [i].IsUse = false;
								}
						} else {
								// When gold covers the total, the selected item codes are joined
								// with ':', so codes 101 and 205 give "101:205" and a single code
								// gives no separator.
								for (int i = 0; i < m_freePssList.Count; i++) {
										if (m_freePssList [i].IsUse) {
												if (sUseFreePass == string.Empty)
														sUseFreePass = m_freePssList [i].ItemCode.ToString ();
												else
														sUseFreePass += ":" + m_freePssList [i].ItemCode.ToString ();
										}
								}
						}
				}

				CHttpDelegate.Instance.GetSceneInfo (new CHttpDelegate.HttpSucessDelegate (OnGetSceneInfo), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                    m_acntVO.AccountNo, m_sceneVO.SceneNo, sUseFreePass);
		}

		/// <summary>
		/// Rebuilds m_sceneVO from a reply ordered as status, a flag, the account row, the scene
		/// row, a sector count with its rows, a monster count with its rows, and an item drop count
		/// with its rows.
		/// </summary>
		private void OnGetSceneInfo (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnGetSceneInfo : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						int nFlag = int.Parse (sArrLns [nIndex++]);

						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);

						sArrCols = sArrLns [nIndex++].Split ('\x02');
						// Replacing m_sceneVO starts from a fresh scene object, so the sectors,
						// monsters and drops below are added to that new object only.
						m_sceneVO = MakeSceneVO (sArrCols);
						m_nTmAtk = m_sceneVO.TimeAttack;

						// Sectors are added in reply order, because monster rows refer to them by
						// a 1-based position in this list.
						int nCnt = int.Parse (sArrLns [nIndex++]);
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_sceneVO.SectorList.Add (MakeSectorVO (sArrCols));
						}

						nCnt = int.Parse (sArrLns [nIndex++]);
						CMonsterVO monster = null;
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								// A row longer than 39 columns starts a new monster, and a shorter
								// row is an extra skill for the monster most recently started, so
								// each monster's row must come before its skill rows.
								if (sArrCols.Length > 39) {
										// Column 62 holds a 1-based sector number, so a value of 1
										// places the monster in SectorList[0].
										int nSector = int.Parse (sArrCols [62]);
										monster = MakeMonsterVO2 (sArrCols);
										m_sceneVO.SectorList [nSector - 1].MonsterList.Add (monster);

										// A positive value in column 36 means the row carries the
										// monster's first skill inline; columns 36 through 60 are
										// copied out as a 25-column skill row.
										if (int.Parse (sArrCols [36]) > 0) {	//if skillId is null pass
												string[] sarrCol = new string[25];
												System.Array.Copy (sArrCols, 36, sarrCol, 0, 25);
												monster.SkillList.Add (MakeSkillVO2 (sarrCol));
										}

										// Column 61 sits just past the copied skill columns and
										// sets the monster's SelectIndex.
										monster.SelectIndex = int.Parse (sArrCols [61]);
								} else {
										monster.SkillList.Add (MakeSkillVO2 (sArrCols));
								}
						}

						// When no monsters are listed, the reply still holds one extra line after
						// the count; that line is skipped so the item drop count is read from the
						// right place.
						if (nCnt == 0) {
								nIndex++;
						}

						nCnt = int.Parse (sArrLns [nIndex++]);
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_sceneVO.ItemDropList.Add (MakeSceneItemDropVO (sArrCols));
						}

						GetSceneInfoFinish ();

				} else {
						Debug.Log ("OnGetSceneInfo :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// With bRetry true this only clears heroes through ResetHeroes; otherwise it does nothing.
		/// </summary>
		public void ContiueFreeBattle (bool bRetry)
		{
				if (bRetry)
						ResetHeroes ();
		}

		/// <summary>
		/// Parses a reply of status, scene row, inventory count and rows, and mercenary count and
		/// rows, then loads the level that matches Instance.SceneNo.
		/// </summary>
		private void OnContiueFreeBattle (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnContiueFreeBattle : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						m_sceneVO = MakeSceneVO (sArrCols);

						// Inventory is cleared first so it matches the reply exactly rather than
						// merging with earlier items.
						m_invenList.Clear ();
						int nCnt = int.Parse (sArrLns [nIndex++]);
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_invenList.Add (MakeItemVO (sArrCols));
						}

						// An empty inventory still leaves one spare line, which is skipped before
						// the mercenary count is read.
						if (nCnt == 0) {
								nIndex++;
						}

						nCnt = int.Parse (sArrLns [nIndex++]);
						m_mercList.Clear ();

						CHeroVO hero = null;
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								// A row longer than 40 columns starts a new mercenary; column 64
								// holds its account number, and columns 39 to 63 hold an inline
								// first skill when column 39 is positive. Shorter rows add skills
								// to the previous mercenary.
								if (sArrCols.Length > 40) {
										hero = MakeHeroVO (sArrCols);
										m_mercList.Add (hero);
										hero.AccountNo = long.Parse (sArrCols [64]);

										if (int.Parse (sArrCols [39]) > 0) {	//if skillId is null pass
												string[] sarrCol = new string[25];
												System.Array.Copy (sArrCols, 39, sarrCol, 0, 25);
												hero.SkillList.Add (MakeSkillVO (sarrCol));
										}
								} else {
										hero.SkillList.Add (MakeSkillVO (sArrCols));
								}
						}

						// Sorting negates CompareTo, so mercenaries end up in descending
						// CampareExperience order; an empty list sets the selection index to -1 so
						// that no stale index remains.
						if (m_mercList.Count > 1) {
								m_mercList.Sort (delegate(CHeroVO x, CHeroVO y) {
										return -1 * x.CampareExperience.CompareTo (y.CampareExperience);
								});
						} else if (m_mercList.Count == 0) {
								m_nSelectedMercenaryIndex = -1;
						}

						// Scene numbers are grouped in threes: SceneNo 7 gives (7-1)/3+1 = 3 and
						// 7%3 = 1, producing "a03_s01", while SceneNo 6 gives "a02_s03" because a
						// remainder of 0 maps to 3. The "0#" format pads each number to two
						// digits.
						ExeLoadLevelAsync ("a" + ((Instance.SceneNo - 1) / 3 + 1).ToString ("0#") + "_s" + (Instance.SceneNo % 3 == 0 ? 3 : Instance.SceneNo % 3).ToString ("0#"));
				} else {
						Debug.Log ("OnContiueFreeBattle :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <param name="nAreaCd">Area code.</param>
		public void GetFreeBattleInfo (int nAreaCd)
		{
				//only free battle mercenary
				ResetHeroes ();
				
				// The scene number sent here is taken from m_acntVO, not from m_sceneVO, and goes
				// with the requested area code.
				CHttpDelegate.Instance.GetFreeBattleInfo (new CHttpDelegate.HttpSucessDelegate (OnGetFreeBattleInfo), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                         m_acntVO.AccountNo, m_acntVO.SceneNo, nAreaCd);
				Debug.Log ("GetFreeBattleInfo : " + nAreaCd);
		}
	
		/// <summary>
		/// Uses the same layout and parsing rules as OnContiueFreeBattle, except that an area-open
		/// value follows the status line and is passed to GetFreeBattleInfoFinish instead of a
		/// level being loaded.
		/// </summary>
		private void OnGetFreeBattleInfo (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnGetFreeBattleInfo : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						int nAreaOpen = int.Parse (sArrLns [nIndex++]);	//Area Open Check
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						m_sceneVO = MakeSceneVO (sArrCols);
				
						int nCnt = int.Parse (sArrLns [nIndex++]);
						m_invenList.Clear ();
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_invenList.Add (MakeItemVO (sArrCols));
						}
				
						// An empty inventory leaves one spare line, which is skipped here as well.
						if (nCnt == 0) {
								nIndex++;
						}
				
						nCnt = int.Parse (sArrLns [nIndex++]);
						m_mercList.Clear ();
				
						CHeroVO hero = null;
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								// Rows longer than 40 columns start a mercenary as in
								// OnContiueFreeBattle; column 64 gives its account number and
								// columns 39 to 63 give an optional inline skill.
								if (sArrCols.Length > 40) {
										hero = MakeHeroVO (sArrCols);
										m_mercList.Add (hero);
										hero.AccountNo = long.Parse (sArrCols [64]);
										
										if (int.Parse (sArrCols [39]) > 0) {	//if skillId is null pass
												string[] sarrCol = new string[25];
												System.Array.Copy (sArrCols, 39, sarrCol, 0, 25);
												hero.SkillList.Add (MakeSkillVO (sarrCol));
										}
								} else {
										hero.SkillList.Add (MakeSkillVO (sArrCols));
								}
						}
			
						if (m_mercList.Count > 1) {
								m_mercList.Sort (delegate(CHeroVO x, CHeroVO y) {
										return -1 * x.CampareExperience.CompareTo (y.CampareExperience);
								});
						} else if (m_mercList.Count == 0) {
								m_nSelectedMercenaryIndex = -1;
						}
						Debug.Log ("Mercenary count : " + m_mercList.Count);
				
						GetFreeBattleInfoFinish (nAreaOpen);
				} else {
						Debug.Log ("OnGetFreeBattleInfo :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// Joins the selected free pass codes with ':' as GetSceneInfo does, but without the gold
		/// check, and then reports the run results to the server: the m_nGold2 to m_nBrKey2
		/// counters, the mercenary strings, play time and monster count.
		/// </summary>
		public void SaveFreePlay ()
		{
				string sUseFreePass = string.Empty;
				for (int i = 0; i < m_freePssList.Count; i++) {
						if (m_freePssList [i].IsUse) {
								if (sUseFreePass == string.Empty)
										sUseFreePass = m_freePssList [i].ItemCode.ToString ();
								else
										sUseFreePass += ":" + m_freePssList [i].ItemCode.ToString ();
						}
				}

				Debug.Log ("SaveFreePlay : " + m_nMonCnt);
				CHttpDelegate.Instance.SaveFreePlay (new CHttpDelegate.HttpSucessDelegate (OnSaveFreePlay), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                     m_acntVO.AccountNo, m_sceneVO.SceneNo, m_nGold2, m_nJewel2, m_nGdKey2, m_nSvKey2, m_nBrKey2, sUseFreePass, 
				                                     m_sUseMers, m_sMerHeroes, m_fPlayTime, m_nMonCnt);
		}

		/// <summary>
		/// Reply order is status, account row, then inventory count and rows; the inventory is
		/// rebuilt before SaveFreePlayFinish runs.
		/// </summary>
		private void OnSaveFreePlay (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnSaveFreePlay : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						string[] sArrCols = null;
						sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);
				
						m_invenList.Clear ();
						int nCnt = int.Parse (sArrLns [nIndex++]);
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_invenList.Add (MakeItemVO (sArrCols));
						} 

						SaveFreePlayFinish ();
				} else {
						Debug.Log ("OnSaveFreePlay :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <param name="nItemCd">Item code.</param>
		public void SelectKeyReward (int nItemCd)
		{
				CHttpDelegate.Instance.SelectKeyReward (new CHttpDelegate.HttpSucessDelegate (OnSelectKeyReward), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                       m_acntVO.AccountNo, nItemCd);
		}

		/// <summary>
		/// Reply order is status, item code, character number, area code, account row and
		/// inventory; hero rows follow only when the item code equals the character number.
		/// </summary>
		private void OnSelectKeyReward (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnSelectKeyReward : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						int nItemCd = int.Parse (sArrLns [nIndex++]);
						int nCharNo = int.Parse (sArrLns [nIndex++]);
						int nAreaCd = int.Parse (sArrLns [nIndex++]);
				
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);
			
						m_invenList.Clear ();
						int nCnt = int.Parse (sArrLns [nIndex++]);
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_invenList.Add (MakeItemVO (sArrCols));
						}
				
						CHeroVO hero = null;
						//check no is same
						if (nItemCd == nCharNo) {
								nCnt = int.Parse (sArrLns [nIndex++]);
								for (int i = 0; i < nCnt; i++) {
										sArrCols = sArrLns [nIndex++].Split ('\x02');
					
										// Each new hero is flagged IsNew, passed by character
										// number to CheckNewCharacter, added to m_heroList and
										// initialised; if several heroes are listed, only the last
										// one built is passed on.
										if (sArrCols.Length > 40) {
												hero = MakeHeroVO (sArrCols);
												hero.IsNew = true;
												CheckNewCharacter (hero.Character.CharacterNo);
												m_heroList.Add (hero);
						
												if (int.Parse (sArrCols [39]) > 0) {	//if skillId is null pass
														string[] sarrCol = new string[25];
														System.Array.Copy (sArrCols, 39, sarrCol, 0, 25);
														hero.SkillList.Add (MakeSkillVO (sarrCol));
												}

												hero.Init ();
										} else {
												hero.SkillList.Add (MakeSkillVO (sArrCols));
										}
								}
						}
			
						SelectKeyRewardFinish (nCharNo, nAreaCd, hero);
				} else {
						Debug.Log ("OnSelectKeyReward :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <param name="nItemCd">Item code.</param>
		public void UpgradeActiveSkill (int nItemCd, bool bUseDia)
		{
				// With bUseDia the upgrade goes through a diamond-use transaction whose code is
				// 10300 plus nItemCd (nItemCd 5 sends 10305), and its reply goes to
				// OnAddUseDiaTran; otherwise the plain upgrade request is sent.
				if (bUseDia) {
						Debug.Log ("UpgradeActiveSkill : " + nItemCd + ":" + bUseDia);
						CHttpDelegate.Instance.AddUseDiaTran (new CHttpDelegate.HttpSucessDelegate (OnAddUseDiaTran), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                             m_acntVO.AccountNo, 10300 + nItemCd);
				} else {
						CHttpDelegate.Instance.UpgradeActiveSkill (new CHttpDelegate.HttpSucessDelegate (OnUpgradeActiveSkill), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                          m_acntVO.AccountNo, nItemCd);
				}
		}
	
		/// <summary>
		/// Reply order is status, a map value, account row, then the full active item list, which
		/// replaces m_actList; UpdateResource runs before the finish callback.
		/// </summary>
		private void OnUpgradeActiveSkill (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnUpgradeActiveSkill : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						int nMap = int.Parse (sArrLns [nIndex++]);
			
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);
			
						//change local data
						int nCnt = int.Parse (sArrLns [nIndex++]);
						m_actList.Clear ();
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_actList.Add (MakeActiveItemVO (sArrCols));
						}
				
						UpdateResource ();
						UpgradeActiveSkillFinish ();
				} else {
						Debug.Log ("OnUpgradeActiveSkill :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// Sends the mission index; the reply only refreshes the account row before
		/// UpdMissionFinish runs.
		/// </summary>
		public void UpdMission (int nIdx)
		{
				CHttpDelegate.Instance.UpdMission (new CHttpDelegate.HttpSucessDelegate (OnUpdMission), new CHttpDelegate.HttpErrorDelegate (OnError), m_acntVO.AccountNo, nIdx);
		}
	
		private void OnUpdMission (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnUpdMission : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);
				
						UpdMissionFinish ();
				} else {
						Debug.Log ("OnUpdMission :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// Sends the guide index; the reply only refreshes the account row before UpdGuideFinish
		/// runs.
		/// </summary>
		public void UpdGuide (int nIdx)
		{
				CHttpDelegate.Instance.UpdGuide (new CHttpDelegate.HttpSucessDelegate (OnUpdGuide), new CHttpDelegate.HttpErrorDelegate (OnError), m_acntVO.AccountNo, nIdx);
		}
	
		private void OnUpdGuide (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnUpdGuide : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);
				
						UpdGuideFinish ();
				} else {
						Debug.Log ("OnUpdGuide :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		public void GetAchieveDailyList ()
		{
				CHttpDelegate.Instance.GetAchieveDailyList (new CHttpDelegate.HttpSucessDelegate (OnGetAchieveDailyList), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                       m_acntVO.AccountNo);
		}
	
		/// <summary>
		/// The reply's flag goes to GetAchieveDailyListFinish after m_achvDyList has been replaced
		/// with the listed rows.
		/// </summary>
		private void OnGetAchieveDailyList (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnGetAchieveDailyList : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						int nFlag = int.Parse (sArrLns [nIndex++]);
						int nCnt = int.Parse (sArrLns [nIndex++]);
				
						m_achvDyList.Clear ();
						for (int i = 0; i < nCnt; i++) {
								string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_achvDyList.Add (MakeAchieveDyVO (sArrCols));
						}
						
						GetAchieveDailyListFinish (nFlag);
				} else {
						Debug.Log ("OnGetAchieveDailyList :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <param name="nAchvNo">Achv no.</param>
		public void ReceiveAchieveDailyReward (int nAchvNo)
		{
				// Sends m_sKey along with the account and achievement number.
				CHttpDelegate.Instance.ReceiveAchieveDailyReward (new CHttpDelegate.HttpSucessDelegate (OnReceiveAchieveDailyReward), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                             m_acntVO.AccountNo, nAchvNo, m_sKey);
		}

		/// <summary>
		/// Reply order is status, flag, achievement number, added points, account row, diamond
		/// count, inventory, and the daily achievement list.
		/// </summary>
		private void OnReceiveAchieveDailyReward (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnReceiveAchieveDailyReward : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {
						int nFlag = int.Parse (sArrLns [nIndex++]);
						int nAchvNo = int.Parse (sArrLns [nIndex++]);
						int nAddPoint = int.Parse (sArrLns [nIndex++]);
				
						string[] sArrCols = sArrLns [nIndex++].Split ('\x02');
						UpdateAccountVO (sArrCols);
			
						// A positive diamond count overrides the value UpdateAccountVO just set; a
						// value of zero or less leaves it unchanged.
						int nDia = int.Parse (sArrLns [nIndex++]);
						if (nDia > 0)
								m_acntVO.Diamond = nDia;

						//change local data
						int nCnt = int.Parse (sArrLns [nIndex++]);
						m_invenList.Clear ();
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_invenList.Add (MakeItemVO (sArrCols));
						}
			
						// An empty inventory leaves one spare line, which is skipped before the
						// achievement count is read.
						if (nCnt == 0)
								nIndex++;

						nCnt = int.Parse (sArrLns [nIndex++]);
						m_achvDyList.Clear ();
						for (int i = 0; i < nCnt; i++) {
								sArrCols = sArrLns [nIndex++].Split ('\x02');
								m_achvDyList.Add (MakeAchieveDyVO (sArrCols));
						}
						
						// Only when the flag is 1 and the achievement number is 20002 are the
						// added points forwarded through UpdGamePlayPoint, with parameters that
						// name a GameController object and a handler method.
						if (nFlag == 1 && nAchvNo == 20002) {
								//wing update gamePlayPoint
								m_mobblo.Params ("obj", "GameController");
								m_mobblo.Params ("method", "ReceiveWingHandler2");
								m_mobblo.Params ("point", nAddPoint.ToString ());
								m_mobblo.UpdGamePlayPoint ();
						}
						
						UpdateResource ();
						ReceiveAchieveDailyRewardFinish (nFlag);
				} else {
						// On failure the finish callback still runs and receives the status line
						// parsed as a number, so a non-numeric status throws here before anything
						// is logged.
						ReceiveAchieveDailyRewardFinish (int.Parse (sArrLns [0]));
						Debug.Log ("OnReceiveAchieveDailyReward :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		public void EnterFreeBattle (int nAreaCd, int nDiff)
		{
				//only free battle mercenary
				ResetHeroes ();
				
				CHttpDelegate.Instance.EnterFreeBattle (new CHttpDelegate.HttpSucessDelegate (OnEnterFreeBattle), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                       m_acntVO.AccountNo, nAreaCd, nDiff);
		}

		/// <summary>
		/// Reads the area code and difficulty back from the reply rather than from the request.
		/// </summary>
		private void OnEnterFreeBattle (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnEnterFreeBattle : " + sArrLns [0]);
				if (sArrLns [nIndex++] == "0") {

						int nAreaCd = int.Parse (sArrLns [nIndex++]);
						int nDiff = int.Parse (sArrLns [nIndex++]);
						// Removes one from the local count of item 10200 plus the area code before
						// loading; area 3, for example, decrements item 10203.
						CItemVO item = GetItemVO (10200 + nAreaCd);
						item.AddCount (-1);

						StartCoroutine (StartLoadFreeBattle (nAreaCd, nDiff));
				} else {
						Debug.Log ("OnEnterFreeBattle :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// After a 1.5 second wait, loads the level named from the area and difficulty, each padded
		/// to two digits; area 4 with difficulty 2 loads "a04_s02".
		/// </summary>
		IEnumerator StartLoadFreeBattle (int nAreaCd, int nDiff)
		{
				yield return new WaitForSeconds (1.5f);
				Application.LoadLevelAsync ("a" + nAreaCd.ToString ("0#") + "_s" + nDiff.ToString ("0#"));
		}

		public void BuyDiamond (int nGdsNo)
		{
				// Sends the goods number and the price string from GetGoods to open a purchase
				// transaction, whose reply goes to OnBuyDiamond.
				CGoodsVO gvo = GetGoods (nGdsNo);
				CHttpDelegate.Instance.AddBuyDiaTran (new CHttpDelegate.HttpSucessDelegate (OnBuyDiamond), new CHttpDelegate.HttpErrorDelegate (OnError), 
					                                     m_acntVO.AccountNo, nGdsNo, gvo.PriceString);
		}

		private void OnBuyDiamond (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnBuyDiamond :: " + sArrLns [nIndex]);
				if (sArrLns [nIndex++] == "0") {
						int nGdsNo = int.Parse (sArrLns [nIndex++]);
						// The transaction number is kept in m_TrnNo so that UpdUserDiaTran can
						// later report the store result against it.
						m_TrnNo = long.Parse (sArrLns [nIndex++]);
				
						CGoodsVO gvo = GetGoods (nGdsNo);
						Debug.Log ("Result : " + nGdsNo + ", " + m_TrnNo + ", " + gvo.Count);

						string productId = string.Empty;
						// Maps each of the five diamond goods numbers to a store product id; any
						// other number logs a failure and returns without starting a purchase.
						switch (nGdsNo) {
						case (int)EGoodsNo.BuyDiamond30:
								productId = "com.mobblo.allstars.cash.30";
								break;
						case (int)EGoodsNo.BuyDiamond55:
								productId = "com.mobblo.allstars.cash.55";
								break;
						case (int)EGoodsNo.BuyDiamond115:
								productId = "com.mobblo.allstars.cash.115";
								break;
						case (int)EGoodsNo.BuyDiamond240:
								productId = "com.mobblo.allstars.cash.240";
								break;
						case (int)EGoodsNo.BuyDiamond650:
								productId = "com.mobblo.allstars.cash.650";
								break;
						default : //fail
								Debug.Log ("Buy Fail : ProductId is null");
								return;
						}

						StoreKit storeKit = StoreKit.GetInstance ();
						// If CheckPendingPurchase finds an unfinished purchase, that purchase is
						// posted in place of buying productId.
						string pendingPurchase = StoreKit.CheckPendingPurchase ();
						if (pendingPurchase != null) {
								Debug.Log ("in PendingPurchase");
								StoreKit.PostPurchase (pendingPurchase);
						} else {
								storeKit.Buy (productId);
						}
				} else {
						Debug.Log ("OnAddShopTrans :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// Reports the store outcome against the m_TrnNo saved by the latest OnBuyDiamond, so it
		/// must follow that reply.
		/// </summary>
		public void UpdUserDiaTran (string sResult, string sMsg, string sPurchNo)
		{
				CHttpDelegate.Instance.UpdUseDiaTran (new CHttpDelegate.HttpSucessDelegate (OnUpdBuyDiaTran), new CHttpDelegate.HttpErrorDelegate (OnError), 
				                                     m_acntVO.AccountNo, m_TrnNo, sResult, sMsg, sPurchNo);
		}

		/// <summary>
		/// Diamonds are added locally only when the result line is "1": 500 held plus 55 bought
		/// gives 555. Any other result ends without updating resources or calling the finish
		/// method.
		/// </summary>
		private void OnUpdBuyDiaTran (string sRslt)
		{
				string[] sArrLns = sRslt.Split ('\x01');
				int nIndex = 0;
				Debug.Log ("OnUpdBuyDiaTran :: " + sArrLns [nIndex]);
				if (sArrLns [nIndex++] == "0") {
						string sResult = sArrLns [nIndex++];
						int nGdsNo = int.Parse (sArrLns [nIndex++]);
						int nDiaCnt = int.Parse (sArrLns [nIndex++]);
				
						if (sResult == "1") {
								//update for result
								m_acntVO.Diamond = m_acntVO.Diamond + nDiaCnt;
								UpdateResource ();
								BuyDiamondFinish (nDiaCnt);
						}

				} else {
						Debug.Log ("OnUpdBuyDiaTran :: Error :: " + sArrLns [0] + ":" + sArrLns [1]);
				}
		}

		/// <summary>
		/// Turns the alert panel into a reconnect prompt by hiding Button230 and showing the Yes
		/// and No buttons. In the Intro scene, No quits and Yes resends; in other scenes, No
		/// restarts into Intro and Yes resends. The panel two levels above the Sprite is activated
		/// last.
		/// </summary>
		private void OnError (string sErr)
		{
				Debug.Log ("OnError :: " + sErr + " : " + Time.time);

				Transform tHudAlert = GameObject.FindWithTag ("UI Root").transform.Find ("PanelAlert/Bg/Sprite");
		
				UILabel lbl = tHudAlert.Find ("Label").GetComponent<UILabel> ();
		
				lbl.text = "Connection Lost. Reconnect?";
		
				tHudAlert.Find ("Button230").gameObject.SetActive (false);
				if (Application.loadedLevelName == "Intro") {
						tHudAlert.Find ("ButtonNo").gameObject.SetActive (true);
						UIButton btn = tHudAlert.Find ("ButtonNo").GetComponent<UIButton> ();
						EventDelegate.Add (btn.onClick, QuitApplication);
			
						tHudAlert.Find ("ButtonYes").gameObject.SetActive (true);
						btn = tHudAlert.Find ("ButtonYes").GetComponent<UIButton> ();
						EventDelegate.Add (btn.onClick, ReSendRequest);
			
				} else {
						tHudAlert.Find ("ButtonNo").gameObject.SetActive (true);
						UIButton btn = tHudAlert.Find ("ButtonNo").GetComponent<UIButton> ();
						EventDelegate.Add (btn.onClick, instance.ReStart);
			
						tHudAlert.Find ("ButtonYes").gameObject.SetActive (true);
						btn = tHudAlert.Find ("ButtonYes").GetComponent<UIButton> ();
						EventDelegate.Add (btn.onClick, instance.ReSendRequest);
				}

				tHudAlert.parent.parent.gameObject.SetActive (true);
		}

		public void QuitApplication ()
		{
				Application.Quit ();
		}
	
		/// <summary>
		/// Undoes the alert's button layout, clears queued HTTP commands, destroys any
		/// GameController object, then reloads the Intro scene.
		/// </summary>
		public void ReStart ()
		{
				Transform tHudAlert = GameObject.FindWithTag ("UI Root").transform.Find ("PanelAlert/Bg/Sprite");
				tHudAlert.parent.parent.gameObject.SetActive (false);
		
				tHudAlert.Find ("Button230").gameObject.SetActive (true);
				tHudAlert.Find ("ButtonNo").gameObject.SetActive (false);
				tHudAlert.Find ("ButtonYes").gameObject.SetActive (false);
		
				CHttpDelegate.Instance.ClearCommand ();
		
				GameObject goCntrl = GameObject.Find ("GameController");
				if (goCntrl != null)
						Destroy (goCntrl);
		
				Application.LoadLevel ("Intro");
		}

		/// <summary>
		/// Performs the same reset as ReStart without touching the alert panel.
		/// </summary>
		public void ReStartAfterLogout ()
		{						
				CHttpDelegate.Instance.ClearCommand ();

				GameObject goCntrl = GameObject.Find ("GameController");
				if (goCntrl != null)
						Destroy (goCntrl);

				Application.LoadLevel ("Intro");
		}

		/// <summary>
		/// Hides the alert, restores its default buttons, and asks CHttpDelegate to resend the last
		/// request.
		/// </summary>
		public void ReSendRequest ()
		{
				Transform tHudAlert = GameObject.FindWithTag ("UI Root").transform.Find ("PanelAlert/Bg/Sprite");
				tHudAlert.parent.parent.gameObject.SetActive (false);
		
				tHudAlert.Find ("Button230").gameObject.SetActive (true);
				tHudAlert.Find ("ButtonNo").gameObject.SetActive (false);
				tHudAlert.Find ("ButtonYes").gameObject.SetActive (false);
		
				CHttpDelegate.Instance.ReSendRequest ();
		}

		/// <summary>
		/// Each Make helper reads columns by fixed position; int.Parse and float.Parse throw if a
		/// column is missing or malformed.
		/// </summary>
		private CAreaVO MakeAreaVO (string[] sArrCols)
		{
				return new CAreaVO (int.Parse (sArrCols [0]), 
			                    sArrCols [1]);
		}

		private CDungeonVO MakeDungeonVO (string[] sArrCols)
		{
				return new CDungeonVO (int.Parse (sArrCols [0]), 
			                       sArrCols [1], 
			                       int.Parse (sArrCols [2]), 
			                       float.Parse (sArrCols [3]), 
			                       sArrCols [4], 
			                       float.Parse (sArrCols [5]), 
			                       sArrCols [6], 
			                       int.Parse (sArrCols [7]));
		}
	
		private CStageVO MakeStageVO (string[] sArrCols)
		{
				return new CStageVO (int.Parse (sArrCols [0]), 
			                     int.Parse (sArrCols [1]), 
			                     sArrCols [2], 
			                     sArrCols [3], 
			                     sArrCols [4], 
			                     new Vector3 (
					float.Parse (sArrCols [5]), 
					float.Parse (sArrCols [6]), 
					float.Parse (sArrCols [7])));
		}

		/// <summary>
		/// Needs at least 26 columns, since column 25 is parsed as an integer after the block of
		/// string columns from 16 to 24.
		/// </summary>
		private CCharacterVO MakeCharacterVO (string[] sArrCols)
		{
				return new CCharacterVO (int.Parse (sArrCols [0]), 
			                         sArrCols [1], 
			                         sArrCols [2], 
			                         sArrCols [3], 
			                         sArrCols [4], 
			                         int.Parse (sArrCols [5]), 
			                         int.Parse (sArrCols [6]), 
			                         float.Parse (sArrCols [7]), 
			                         int.Parse (sArrCols [8]), 
			                         float.Parse (sArrCols [9]),
			                         float.Parse (sArrCols [10]), 
			                         float.Parse (sArrCols [11]), 
			                         float.Parse (sArrCols [12]), 
			                         float.Parse (sArrCols [13]), 
			                         float.Parse (sArrCols [14]), 
			                         float.Parse (sArrCols [15]), 
			                         sArrCols [16], 
			                         sArrCols [17], 
			                         sArrCols [18], 
			                         sArrCols [19], 
			                         sArrCols [20], 
			                         sArrCols [21], 
			                         sArrCols [22], 
			                         sArrCols [23], 
			                         sArrCols [24], 
			                         int.Parse (sArrCols [25]));
		}

		/// <summary>
		/// Reads the same columns as MakeCharacterVO but skips the string columns 16 to 24, passing
		/// column 25 right after column 15.
		/// </summary>
		private CCharacterVO MakeCharacterVO2 (string[] sArrCols)
		{
				return new CCharacterVO (int.Parse (sArrCols [0]), 
			                         sArrCols [1], 
			                         sArrCols [2], 
			                         sArrCols [3], 
			                         sArrCols [4], 
			                         int.Parse (sArrCols [5]), 
			                         int.Parse (sArrCols [6]), 
			                         float.Parse (sArrCols [7]), 
			                         int.Parse (sArrCols [8]), 
			                         float.Parse (sArrCols [9]),
			                         float.Parse (sArrCols [10]), 
			                         float.Parse (sArrCols [11]), 
			                         float.Parse (sArrCols [12]), 
			                         float.Parse (sArrCols [13]), 
			                         float.Parse (sArrCols [14]), 
			                         float.Parse (sArrCols [15]), 
			                         int.Parse (sArrCols [25]));
		}

		/// <summary>
		/// The first 10 columns are the monster's own fields and the rest are parsed as a character
		/// row, so character column k sits at row column k+10 and the row needs at least 36
		/// columns.
		/// </summary>
		private CMonsterVO MakeMonsterVO (string[] sArrCols)
		{
				string[] sArrCols2 = new string[sArrCols.Length - 10];
				Array.Copy (sArrCols, 10, sArrCols2, 0, sArrCols.Length - 10);

				return new CMonsterVO (int.Parse (sArrCols [0]), 
			                       int.Parse (sArrCols [1]), 
			                       int.Parse (sArrCols [2]), 
			                       sArrCols [3], 
			                       float.Parse (sArrCols [4]), 
			                       int.Parse (sArrCols [5]), 
			                       int.Parse (sArrCols [6]), 
			                       float.Parse (sArrCols [7]),
			                       float.Parse (sArrCols [8]), 
			                       float.Parse (sArrCols [9]),
			                       MakeCharacterVO (sArrCols2));
		}

		/// <summary>
		/// Matches MakeMonsterVO column for column but passes false as an extra final constructor
		/// argument.
		/// </summary>
		private CMonsterVO MakeMonsterVO2 (string[] sArrCols)
		{
				string[] sArrCols2 = new string[sArrCols.Length - 10];
				Array.Copy (sArrCols, 10, sArrCols2, 0, sArrCols.Length - 10);

				return new CMonsterVO (int.Parse (sArrCols [0]), 
			                       int.Parse (sArrCols [1]), 
			                       int.Parse (sArrCols [2]), 
			                       sArrCols [3], 
			                       float.Parse (sArrCols [4]), 
			                       int.Parse (sArrCols [5]), 
			                       int.Parse (sArrCols [6]), 
			                       float.Parse (sArrCols [7]),
			                       float.Parse (sArrCols [8]), 
			                       float.Parse (sArrCols [9]),
			                       MakeCharacterVO (sArrCols2), false);
		}

		/// <summary>
		/// Reads an integer from column 0 followed by three vectors taken from columns 1–3, 4–6 and
		/// 7–9.
		/// </summary>
		private CTrapVO MakeTrapVO (string[] sArrCols)
		{
				return new CTrapVO (int.Parse (sArrCols [0]), 
			                    new Vector3 (
					float.Parse (sArrCols [1]), 
					float.Parse (sArrCols [2]), 
					float.Parse (sArrCols [3])),
			                    new Vector3 (
					float.Parse (sArrCols [4]), 
					float.Parse (sArrCols [5]), 
					float.Parse (sArrCols [6])),
			                    new Vector3 (
					float.Parse (sArrCols [7]), 
					float.Parse (sArrCols [8]), 
					float.Parse (sArrCols [9])));
		}

		/// <summary>
		/// The first 13 columns are hero fields and the rest form the character row, so character
		/// column 25 lies at row column 38.
		/// </summary>
		private CHeroVO MakeHeroVO (string[] sArrCols)
		{
				string[] sArrCols2 = new string[sArrCols.Length - 13];
				Array.Copy (sArrCols, 13, sArrCols2, 0, sArrCols.Length - 13);

				return new CHeroVO (int.Parse (sArrCols [0]), 
			                    sArrCols [1], 
			                    int.Parse (sArrCols [2]), 
			                    int.Parse (sArrCols [3]), 
			                    int.Parse (sArrCols [4]), 
			                    int.Parse (sArrCols [5]),
			                    int.Parse (sArrCols [6]),
			                    int.Parse (sArrCols [7]),
			                    int.Parse (sArrCols [8]),
			                    int.Parse (sArrCols [9]),
			                    int.Parse (sArrCols [10]),
			                    int.Parse (sArrCols [11]),
			                    int.Parse (sArrCols [12]),
			                    MakeCharacterVO (sArrCols2));
		}
}
