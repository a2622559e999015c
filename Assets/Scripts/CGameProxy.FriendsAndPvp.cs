using UnityEngine;
using System.Collections.Generic;

public partial class CGameProxy : MonoBehaviour 
{
	/* Defense */
	private void OnGetDefenseAreaInfo(string sRslt)
	{
		// Every read below advances i, so each count field must be consumed exactly, or every
		// later field is read from the wrong position.
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetDefenseAreaInfo : " + res[0]);
		if (res[i++] == "0")
		{
			string[] t		= res[i++].Split('\u0002');
			UpdateAccountVO(t);
			m_nDefCd		= int.Parse(res[i++]);
			// The area's monster lists are cleared first, so the reply replaces the stored
			// monsters instead of appending to them.
			CDefenseAreaVO def = GetDefenseArea(m_nDefCd);
			def.GeneralMonsterList.Clear();
			def.BossMonsterList.Clear();
			int MonC		= int.Parse(res[i++]);
			CMonsterVO mon  = null;
			for (int j = 0; j < MonC; j++)
			{
				string[] m  = res[i++].Split('\u0002');
				// Records with more than 39 fields are monster rows. Shorter records are extra
				// skill rows for the monster read just before them, so a skill row must follow its
				// monster row.
				if (m.Length > 39)
				{
					mon				= MakeMonsterVO(m);
					if (mon.Type == "G")
					{
						def.GeneralMonsterList.Add(mon);
					}
					else
					{
						def.BossMonsterList.Add(mon);
					}

					// A monster row carries its first skill inline from field 36. When field 36 is
					// above 0, the 25 fields 36..60 are copied out, so such a row must hold at
					// least 61 fields.
					if (int.Parse(m[36]) > 0)
					{
						string[] skl	= new string[25];
						System.Array.Copy(m, 36, skl, 0, 25);
						mon.SkillList.Add(MakeSkillVO(skl));
					}
				}
				else
				{
					mon.SkillList.Add(MakeSkillVO(m));
				}
			}

			// The scene is loaded only after the area's monsters are in place.
			StartCoroutine("LoadLevelAsync", def.SceneName);
		}
		else
		{
			Debug.Log("OnGetDefenseAreaInfo :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void GetDefenseFirstRanker(int nDefCd)
	{
		CHttpDelegate.Instance.GetDefenseFirstRanker(new CHttpDelegate.HttpSucessDelegate(OnGetDefenseFirstRanker), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nDefCd);
	}

	private void OnGetDefenseFirstRanker(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetFeverAreaInfo : " + res[0]);
		if (res[i++] == "0")
		{
			List<string> rnkList	= new List<string>();
			int RnkC		= int.Parse(res[i++]);
			for (int j = 0; j < RnkC; j++)
			{
				rnkList.Add(res[i++]);
			}

			GetDefenseTop3RankerFinish(rnkList);
		}
		else
		{
			Debug.Log("OnGetFeverAreaInfo :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void SaveDefenseArea(int nFvrCd, float fTime, string sSucYn)
	{
		string sItem = string.Empty;
		// Drop entries are joined with ':', so [3, 7, 9] becomes "3:7:9", and an empty list sends
		// an empty string.
		for (int i = 0; i < m_defDropList.Count; i++)
		{
			if (sItem == string.Empty)	{ sItem = m_defDropList[i].ToString(); }
			else	{ sItem += ":" + m_defDropList[i].ToString(); }
		}

		Debug.Log("SaveDefenseArea : " + fTime + "://///items -> " + sItem + "      :" + nFvrCd + ":" + sSucYn);
		CHttpDelegate.Instance.SaveDefenseArea(new CHttpDelegate.HttpSucessDelegate(OnSaveDefenseArea), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nFvrCd, fTime, sItem, sSucYn);
	}

	private void OnSaveDefenseArea(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnSaveDefenseArea : " + res[0]);
		if (res[i++] == "0")
		{
			// The success reply holds, in order: reward flag, area code, item count, item records,
			// cost count and cost values.
			string sRwdsYn	= res[i++];
			int nDefCd		= int.Parse(res[i++]);
			int ItemC		= int.Parse(res[i++]);
			// The inventory is replaced as a whole by the item records in this reply.
			m_invenList.Clear();
			for (int j = 0; j < ItemC; j++)
			{
				string[] t = res[i++].Split('\u0002');
				m_invenList.Add(MakeItemVO(t));
			}
			// When the item count is 0, one field still sits where the items would be, so i skips
			// it to reach the cost count.
			if (ItemC == 0)	{ i++; }

			// The cost count must be at most 3. A count of 2 fills costs[0] and costs[1] and
			// leaves costs[2] empty.
			string[] costs	= new string[]{ string.Empty, string.Empty, string.Empty };
			ItemC			= int.Parse(res[i++]);
			for (int j = 0; j < ItemC; j++)
			{
				costs[j]	= res[i++];
			}

			SaveDefenseAreaFinish(nDefCd, costs, sRwdsYn);
		}
		else
		{
			Alert("OnSaveDefenseArea :: Error :: " + res[0] + ":" + res[1]);
			Debug.Log("OnSaveDefenseArea :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	/* Ranking */
	public void GetRankingList(int nDv, int nCd)
	{
		CHttpDelegate.Instance.GetRankingList(new CHttpDelegate.HttpSucessDelegate(OnGetRankingList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nDv, nCd);
	}

	private void OnGetRankingList(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetRankingList : " + res[0]);
		if (res[i++] == "0")
		{
			// The player's own rank, integer value and float value come before the ranker count
			// and the raw ranker strings.
			int rnk			= int.Parse(res[i++]);
			int nVl			= int.Parse(res[i++]);
			float fVl		= float.Parse(res[i++]);
			List<string> rnkList	= new List<string>();
			int RnkC		= int.Parse(res[i++]);
			for (int j = 0; j < RnkC; j++)
			{
				rnkList.Add(res[i++]);
			}

			Debug.Log(rnk + ":" + nVl + ":" + fVl + ":" + rnkList.Count);
			GetRankingListFinish(rnk, nVl, fVl, rnkList);
		}
		else
		{
			Debug.Log("OnGetRankingList :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	/* Option */
	public void ChangeBGM(string sBgmYn)
	{
		// The local setting changes before the request is sent, and OnChangeBGM does nothing on
		// success and only logs on error, so the local value is not reverted.
		m_acntVO.BGM			= sBgmYn;
		CHttpDelegate.Instance.ChangeBGM(new CHttpDelegate.HttpSucessDelegate(OnChangeBGM), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, sBgmYn);
	}

	private void OnChangeBGM(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnChangeBGM : " + res[0]);
		if (res[i++] == "0")
		{	}
		else
		{
			Debug.Log("OnChangeBGM :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void ChangeSND(string sSndYn)
	{
		// As with ChangeBGM, the local sound flag is set before the request, and the reply handler
		// does not change it.
		m_acntVO.SOUND			= sSndYn;
		CHttpDelegate.Instance.ChangeSND(new CHttpDelegate.HttpSucessDelegate(OnChangeSND), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, sSndYn);
	}

	private void OnChangeSND(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnChangeSND : " + res[0]);
		if (res[i++] == "0")
		{	}
		else
		{
			Debug.Log("OnChangeSND :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void UpdTutorial()
	{
		CHttpDelegate.Instance.UpdTutorial(new CHttpDelegate.HttpSucessDelegate(OnUpdTutorial), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	private void OnUpdTutorial(string sRslt)
	{
		string[] res				= sRslt.Split('\u0001');
		int i						= 0;
		Debug.Log("OnUpdTutorial : " + res[0]);
		if (res[i++] == "0")
		{
			// On success the tutorial flag becomes "Y" and auto mode turns off. GameController's
			// audio stops and its clip is swapped for one from the bundle, but the clip is not
			// played here.
			m_acntVO.Tutorial		= "Y";
			m_bAuto					= false;
			GameObject.Find("GameController").audio.Stop();
			GameObject.Find("GameController").audio.clip = GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
			TutorialFinish();
		}
		else
		{
			Debug.Log("OnUpdTutorial :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	/* Others */
	public void ReceiveAnotherRewardsItem()
	{
		// Uses m_drpAnthItem and passes 10 as the last argument, where ReceiveRewardsItem passes
		// 0. Both share OnReceiveRewardsItem.
		CHttpDelegate.Instance.ReceiveRewardsItem(new CHttpDelegate.HttpSucessDelegate(OnReceiveRewardsItem), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, m_drpAnthItem.ItemCode, m_drpAnthItem.ItemCount, 10);
	}

	public bool IsOver
	{
		get { return m_bEnOv; }
		set { m_bEnOv = value; }
	}

	public void ReceiveRewardsItem()
	{
		// Only the first drop item is checked. For codes 10201..10205, owning 10 or more already
		// sets m_bEnOv, so code 10203 with Count 12 gives true. A count of 9, or no owned item,
		// leaves it unchanged, and nothing here resets it to false.
		if (m_dropItemList[0].ItemCode >= 10201 && m_dropItemList[0].ItemCode <= 10205)
		{
			int nItemC		= 0;
			CItemVO item	= GetItemVO(m_dropItemList[0].ItemCode);
			if (item != null)
			{
				nItemC		= item.Count;
			}

			if (nItemC >= 10)
			{
				m_bEnOv		= true;
			}
		}
		CHttpDelegate.Instance.ReceiveRewardsItem(new CHttpDelegate.HttpSucessDelegate(OnReceiveRewardsItem), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, m_dropItemList[0].ItemCode, m_dropItemList[0].ItemCount, 0);
	}

	private void OnReceiveRewardsItem(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnReceiveRewardsItem : " + res[0]);
		if (res[i++] == "0")
		{
			// The account record comes first, then the hero records.
			string[] t = res[i++].Split('\u0002');
			UpdateAccountVO(t);
			CHeroVO cHero = null;
			int HerC = int.Parse(res[i++]);
			for (int j = 0; j < HerC; j++)
			{
				string[] h = res[i++].Split('\u0002');
				// Rows with more than 40 fields are heroes, which are marked IsNew, passed to
				// CheckNewCharacter and added to m_heroList. Shorter rows are skill rows for the
				// last hero read.
				if (h.Length > 40)
				{
					cHero = MakeHeroVO(h);
					cHero.IsNew = true;
					CheckNewCharacter(cHero.Character.CharacterNo);
					m_heroList.Add(cHero);
					// A hero row holds its first skill inline at fields 39..63 when field 39 is
					// above 0.
					if (int.Parse(h[39]) > 0)
					{
						string[] skl = new string[25];
						System.Array.Copy(h, 39, skl, 0, 25);
						cHero.SkillList.Add(MakeSkillVO(skl));
					}
				}
				else
				{
					cHero.SkillList.Add(MakeSkillVO(h));
				}
			}
			// Same placeholder rule as in OnSaveDefenseArea: a zero hero count still leaves one
			// field to skip.
			if (HerC == 0) { i++; }

			/* Inventory */
			m_invenList.Clear();
			int InvenC = int.Parse(res[i++]);
			for (int j = 0; j < InvenC; j++)
			{
				string[] it = res[i++].Split('\u0002');
				m_invenList.Add(MakeItemVO(it));
			}
		}
		else
		{
			Debug.Log("OnReceiveRewardsItem :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void SelectEquipment(int nHeroNo, string sPrtct)
	{
		Debug.Log("SelectEquipment : " + nHeroNo + ":" + sPrtct);
		CHttpDelegate.Instance.SelectEquipment(new CHttpDelegate.HttpSucessDelegate(OnSelectEquipment), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nHeroNo, sPrtct);
	}

	private void OnSelectEquipment(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnSelectEquipment : " + res[0]);
		if (res[i++] == "0")
		{
			// The hero is looked up by the number in the reply, then the account record is
			// applied, then the equipment records are applied to that hero.
			int nHeroNo		= int.Parse(res[i++]);
			CHeroVO cHero	= GetHeroByHeroNo(nHeroNo);
			string[] t		= res[i++].Split('\u0002');
			UpdateAccountVO(t);

			int ItmC = int.Parse(res[i++]);
			for (int j = 0; j < ItmC; j++)
			{
				string[] it = res[i++].Split('\u0002');
				CEquipmentVO eq = MakeEquipmentVO(it);
				// Category 1 goes to EquipmentAp, 2 to EquipmentDp, and 3 to EquipmentHp, which
				// also calls ResetHealth. Any other category is parsed and dropped.
				switch (eq.CategoryCode)
				{
				case 1:
					cHero.EquipmentAp	= eq;
					break;
				case 2:
					cHero.EquipmentDp	= eq;
					break;
				case 3:
					cHero.EquipmentHp	= eq;
					cHero.ResetHealth();
					break;
				}
			}
			if (ItmC == 0) { i++; }

			/* Inventory */
			m_invenList.Clear();
			int InvenC = int.Parse(res[i++]);
			for (int j = 0; j < InvenC; j++)
			{
				string[] it = res[i++].Split('\u0002');
				m_invenList.Add(MakeItemVO(it));
			}
			// UpdateResource is skipped when the loaded scene's name starts with "a0".
			// Substring(0, 2) needs a scene name of at least two characters.
			if (Application.loadedLevelName.Substring(0, 2) != "a0")
			{
				UpdateResource();
			}

			SelectEquipmentFinish();
		}
		else
		{
			Debug.Log("OnSelectEquipment :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	/* Friend */
	public void AddFriend(long lnFrndNo)
	{
		CHttpDelegate.Instance.AddFriend (new CHttpDelegate.HttpSucessDelegate(OnAddFriend), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, lnFrndNo);
	}
	
	private void OnAddFriend(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnAddFriend : " + res[0]);
		if (res [i++] == "0")
		{
			// The reply lists nAfCd before nBfCd, while AddFriendFinish takes nBfCd first.
			int nAfCd	= int.Parse(res[i++]);
			int nBfCd	= int.Parse(res[i++]);
			string sNknm= res[i++];
			string sLV	= res[i++];
			AddFriendFinish(nBfCd, nAfCd, sNknm, sLV);
		}
		else
		{
			Debug.Log("OnAddFriend :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void DelFriend(long lnFrndNo)
	{
		CHttpDelegate.Instance.DelFriend(new CHttpDelegate.HttpSucessDelegate(OnDelFriend), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, lnFrndNo);
	}
	
	private void OnDelFriend(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnDelFriend : " + res[0]);
		if (res [i++] == "0")
		{
			// The same reply order as OnAddFriend, with the same swap when calling
			// DelFriendFinish.
			int nAfCd	= int.Parse(res[i++]);
			int nBfCd	= int.Parse(res[i++]);
			DelFriendFinish(nBfCd, nAfCd);
		}
		else
		{
			Debug.Log("OnDelFriend :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void GetGameFriendList()
	{
		CHttpDelegate.Instance.GetGameFriendsList(new CHttpDelegate.HttpSucessDelegate(OnGetGameFriendsList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	private void OnGetGameFriendsList(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetGameFriendsList : " + res[0]);
		if (res [i++] == "0")
		{
			// The server time must match "yyyy-MM-dd HH:mm:ss" exactly. m_fCurTime is zeroed and
			// m_lnStTicks records the local ticks, restarting the clock baseline from this reply.
			m_dtCur		= System.DateTime.ParseExact(res[i++], "yyyy-MM-dd HH:mm:ss", null);
			m_fCurTime	= 0f;
			m_lnStTicks	= System.DateTime.Now.Ticks;
			int cnt		= int.Parse(res[i++]);
			List<CFriendVO> fndLst = new List<CFriendVO>();
			for (int j = 0; j < cnt; j++)
			{
				string[] fnd	= res[i++].Split('\u0002');
				fndLst.Add(MakeFriendVO(fnd));
			}

			GetFriendsListFinish(fndLst);
		}
		else
		{
			Debug.Log("OnGetGameFriendsList :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void GetGameFriendsListBySummon()
	{
		// Reuses the nickname callback, so the summon list is also delivered through
		// GetFriendsListByNicknameFinish.
		CHttpDelegate.Instance.GetGameFriendsListBySummon(new CHttpDelegate.HttpSucessDelegate(OnGetGameFriendsListByNickname), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	public void GetGameFriendsListByNickname(string sNicknm)
	{
		CHttpDelegate.Instance.GetGameFriendsListByNickname(new CHttpDelegate.HttpSucessDelegate(OnGetGameFriendsListByNickname), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, sNicknm);
	}

	private void OnGetGameFriendsListByNickname(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetGameFriendsListByNickname : " + res[0]);
		if (res [i++] == "0")
		{
			int cnt		= int.Parse(res[i++]);
			List<CFriendVO> fndLst = new List<CFriendVO>();
			for (int j = 0; j < cnt; j++)
			{
				string[] fnd	= res[i++].Split('\u0002');
				fndLst.Add(MakeFriendVO(fnd));
			}

			GetFriendsListByNicknameFinish(fndLst);
		}
		else
		{
			Debug.Log("OnGetGameFriendsListByNickname :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	/* Pvp */
	public void GetPvpInfo(int nAreaCd)
	{
		// The server uses 1-based area codes and m_nCurPvpArea is a 0-based index, so area 3
		// becomes index 2.
		m_nCurPvpArea = nAreaCd - 1;
		CHttpDelegate.Instance.GetPvpInfo(new CHttpDelegate.HttpSucessDelegate(OnGetPvpInfo), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd);
	}
	
	private void OnGetPvpInfo(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetPvpInfo : " + res[0]);
		if (res [i++] == "0")
		{
			int nAreaCd		= int.Parse(res[i++]);
			// The reply's own area code, not m_nCurPvpArea, chooses which area receives the PvP
			// account data.
			CAreaVO area	= GetArea(nAreaCd);
			m_dtCur			= System.DateTime.ParseExact(res[i++], "yyyy-MM-dd HH:mm:ss", null);
			m_fCurTime		= 0f;
			m_lnStTicks		= System.DateTime.Now.Ticks;
			// AcntCnt is the total account count used to turn the ranking into a percentage.
			int AcntCnt		= int.Parse(res[i++]);
			string[] pvp	= res[i++].Split('\u0002');
			area.PvpAccountVO	= MakePvpAccountVO(pvp);
			/* Revise Per */
			if (area.PvpAccountVO.Ranking > 0 && AcntCnt > 0)
			{
				// For example, Ranking 25 of 500 accounts gives 25 * 100 / 500 = 5.0. This is
				// skipped when either value is 0, which also avoids dividing by zero.
				area.PvpAccountVO.Per	= area.PvpAccountVO.Ranking * 100f / AcntCnt;
			}

			// Filled deck slots are replaced with fresh clones of the matching m_heroList hero,
			// and empty slots stay null.
			for (int j = 0; j < 3; j++)
			{
				if (PvpDeck[j] != null)
				{
					PvpDeck[j]	= GetHeroByHeroNo(PvpDeck[j].HeroNo).Clone();
				}
			}

			GetPvpInfoFinish();
		}
		else
		{
			Debug.Log("OnGetPvpInfo :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public List<CHeroVO> GetPvpHeroListByAreaCd(int nAreaCd)
	{
		List<CHeroVO> pvpHeroLst = new List<CHeroVO>();
		// Heroes qualify when MaxEnchant is at most the area code + 2, so area 1 allows up to 3.
		int nCanMaxEnc = nAreaCd + 2;
		for (int i = 0; i < m_heroList.Count; i++)
		{
			if (m_heroList[i].MaxEnchant <= nCanMaxEnc)
			{
				pvpHeroLst.Add(m_heroList[i]);
			}
		}

		return pvpHeroLst;
	}
	
	public void GetPvpHeroList(int nAreaCd)
	{
		// The same filter as GetPvpHeroListByAreaCd, delivered through GetPvpHeroListFinish
		// instead of returned.
		List<CHeroVO> pvpHeroLst = new List<CHeroVO>();
		int nCanMaxEnc = nAreaCd + 2;
		for (int i = 0; i < m_heroList.Count; i++)
		{
			if (m_heroList[i].MaxEnchant <= nCanMaxEnc)
			{
				pvpHeroLst.Add(m_heroList[i]);
			}
		}

		GetPvpHeroListFinish(pvpHeroLst);
	}
	
	public void GetPvpRankingList(int nAreaCd)
	{
		m_nCurPvpArea = nAreaCd - 1;
		CHttpDelegate.Instance.GetPvpRankingList(new CHttpDelegate.HttpSucessDelegate(OnGetPvpRankingList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd);
	}
	
	private void OnGetPvpRankingList(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetPvpRankingList : " + res[0]);
		List<CPvpRankVO> rnks = new List<CPvpRankVO>();
		if (res [i++] == "0")
		{
			int cnt	= int.Parse(res[i++]);
			for (int j = 0; j < cnt; j++)
			{
				string[] rnk	= res[i++].Split('\u0002');
				rnks.Add(MakePvpRankVO(rnk));
			}

			GetPvpRankingListFinish(rnks);
		}
		else
		{
			Debug.Log("OnGetPvpRankingList :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void GetPvpRewardsList(int nAreaCd)
	{
		m_nCurPvpArea = nAreaCd - 1;
		CHttpDelegate.Instance.GetPvpRewardsList(new CHttpDelegate.HttpSucessDelegate(OnGetPvpRewardsList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd);
	}
	
	private void OnGetPvpRewardsList(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnGetPvpRewardsList : " + res[0]);
		List<string[]> rnks	= new List<string[]>();
		if (res [i++] == "0")
		{
			int cnt	= int.Parse(res[i++]);
			for (int j = 0; j < cnt; j++)
			{
				string[] rnk	= res[i++].Split('\u0002');
				rnks.Add(rnk);
			}

			GetPvpRewardsListFinish(rnks);
		}
		else
		{
			Debug.Log("OnGetPvpRewardsList :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void RemovePvpDeck(int nAreaCd, int nHeroNo)
	{
		m_nCurPvpArea = nAreaCd - 1;
		int idx		= -1;
		// Finds the first slot of the current area's deck holding this hero. If the hero is in no
		// slot, no request is sent.
		for (int i = 0; i < m_deckList[m_nCurPvpArea].Length; i++)
		{
			if (m_deckList[m_nCurPvpArea][i] != null && m_deckList[m_nCurPvpArea][i].HeroNo == nHeroNo)
			{
				idx	= i;
				break;
			}
		}

		if (idx == -1)	{ return; }

		CHttpDelegate.Instance.RemovePvpDeck(new CHttpDelegate.HttpSucessDelegate(OnRemovePvpDeck), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd, idx);
	}
	
	private void OnRemovePvpDeck(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnRemovePvpDeck : " + res[0]);
		if (res [i++] == "0")
		{
			int idx 	= int.Parse(res[i++]);
			// The slot is cleared in the deck at m_nCurPvpArea as it stands when the reply
			// arrives.
			m_deckList[m_nCurPvpArea][idx]	= null;
			RemovePvpDeckFinish(idx);
		}
		else
		{
			Debug.Log("OnRemovePvpDeck :: Error :: " + res[0] + ":" + res[1]);
		}
	}
	
	public void ChangePvpDeck(int nAreaCd, int nIdx, int nHeroNo)
	{
		m_nCurPvpArea = nAreaCd - 1;
		CHttpDelegate.Instance.ChangePvpDeck(new CHttpDelegate.HttpSucessDelegate(OnChangePvpDeck), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd, nIdx, nHeroNo);
	}
	
	private void OnChangePvpDeck(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnChangePvpDeck : " + res[0]);
		if (res [i++] == "0")
		{
			int idx 		= int.Parse(res[i++]);
			int nHeroNo		= int.Parse(res[i++]);
			// Stores the result of Clone() rather than the m_heroList entry itself, in the slot
			// index the server returned.
			m_deckList[m_nCurPvpArea][idx]	= GetHeroByHeroNo(nHeroNo).Clone();
			ChangePvpDeckFinish(idx);
		}
		else
		{
			Debug.Log("OnChangePvpDeck :: Error :: " + res[0] + ":" + res[1]);
		}
	}
	
	public CAreaVO CurrentPvpArea
	{
		get
		{
			// Indexes m_areaList with m_nCurPvpArea, which the PvP request methods set.
			return m_areaList[m_nCurPvpArea];
		}
	}

	public void StartPvp(int nUseDia)
	{
		string sItem = string.Empty;
		// Item codes of the entries marked IsUse are joined with ':', for example "5:8". With none
		// marked, the string is empty.
		for (int i = 0; i < m_pvpList.Count; i++)
		{
			if (m_pvpList[i].IsUse)
			{
				if (sItem == string.Empty)	{ sItem = m_pvpList[i].ItemCode.ToString(); }
				else						{ sItem += ":" + m_pvpList[i].ItemCode.ToString(); }
			}
		}

		// With nUseDia 1, a diamond-use transaction is sent to OnAddUseDiaTran instead of
		// StartPvp. Any other value sends StartPvp with the area, the items and the flag.
		if (nUseDia == 1)
		{
			CHttpDelegate.Instance.AddUseDiaTran(new CHttpDelegate.HttpSucessDelegate(OnAddUseDiaTran), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, 10102);
		}
		else
		{
			CHttpDelegate.Instance.StartPvp(new CHttpDelegate.HttpSucessDelegate(OnStartPvp), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, m_nCurPvpArea + 1, sItem, nUseDia);
		}
	}
	
	private void OnStartPvp(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnStartPvp : " + res[0]);
		if (res[i++] == "0")
		{
			// This resets the clock baseline from the server time, as in OnGetGameFriendsList.
			m_dtCur				= System.DateTime.ParseExact(res[i++], "yyyy-MM-dd HH:mm:ss", null);
			m_fCurTime			= 0f;
			m_lnStTicks			= System.DateTime.Now.Ticks;
			/* AreaCd */
			int nAreaCd			= int.Parse(res[i++]);
			CAreaVO area		= GetArea(nAreaCd);
			/* Item */
			long nItemC			= long.Parse(res[i++]);
			CHeroVO[] defHeros	= new CHeroVO[3];
			// When this field is 0, StartPvpFinish gets no enemy heroes and no further fields are
			// read.
			if (nItemC == 0L)
			{
				StartPvpFinish(null, false);
			}
			else
			{
				/* AccoutVO */
				string[] acnt		= res[i++].Split('\u0002');
				UpdateAccountVO(acnt);
				/* MyHeroes Info */
				string[] mypvp		= res[i++].Split('\u0002');
				// The player's and the enemy's PvP account records are stored on the area named in
				// the reply.
				area.PvpAccountVO	= MakePvpAccountVO(mypvp);
				string[] emypvp		= res[i++].Split('\u0002');
				area.PvpEnemyAccountVO	= MakePvpAccountVO(emypvp);
				/* EnemyHeroes Info */
				int HerC			= int.Parse(res[i++]);
				int MngNo			= -1;
				int ChaNo			= -1;
				for (int j = 0; j < HerC; j++)
				{
					string[] ehro	= res[i++].Split('\u0002');
					string[] skl	= new string[25];
					System.Array.Copy(ehro, 41, skl, 0, 25);
					// Fields 39 and 40 identify an enemy hero, and field 40 is its slot in
					// defHeros, so it must be 0..2. A new pair starts a new hero, and following
					// rows with the same pair add only their skill.
					if (MngNo != int.Parse(ehro[39]) || ChaNo != int.Parse(ehro[40]))
					{
						MngNo		= int.Parse(ehro[39]);
						ChaNo		= int.Parse(ehro[40]);
						defHeros[ChaNo]	= MakeHeroVO(ehro);
					}
					// Each row's skill comes from fields 41..65. Init runs again after every skill
					// is added.
					defHeros[ChaNo].SkillList.Add(MakeSkillVO(skl));
					defHeros[ChaNo].Init();
				}

				StartPvpFinish(defHeros, false);
			}
		}
		else if (res[0] == "1000")
		{
			StartPvpFinish(null, true);
		}
		else
		{
			Debug.Log("OnStartPvp :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void SavePvpResult(string sRslt, string sEnmyHeroes, string sMyHeroes)
	{
		// The result is colon-separated integers, summed to decide the win. "1:-1:1" totals 1 and
		// gives "Y", while "0:0:0" gives "N".
		string[] resRslt	= sRslt.Split(':');
		int nTotalScore		= 0;
		for (int i = 0; i < resRslt.Length; i++)
		{
			nTotalScore		+= int.Parse(resRslt[i]);
		}
		string sItem		= string.Empty;
		for (int i = 0; i < m_pvpList.Count; i++)
		{
			if (m_pvpList[i].IsUse)
			{
				if (sItem == string.Empty)	{ sItem = m_pvpList[i].ItemCode.ToString(); }
				else						{ sItem += ":" + m_pvpList[i].ItemCode.ToString(); }
			}
		}
		string sWin			= "N";
		if (nTotalScore > 0)												{ sWin = "Y"; }
		// The enemy account number comes from CurrentPvpArea, so it relies on the enemy account
		// stored by OnStartPvp for that area.
		CHttpDelegate.Instance.SavePvpResult(new CHttpDelegate.HttpSucessDelegate(OnSavePvpResult), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, m_nCurPvpArea + 1, sWin, CurrentPvpArea.PvpEnemyAccountVO.AccountNo, sEnmyHeroes, sMyHeroes, sRslt, sItem);
	}
	
	private void OnSavePvpResult(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnSavePvpResult : " + res[0]);
		if (res[i++] == "0")
		{
			// The total score and a second score come before the player's PvP record and the
			// account record.
			int nTotalScore		= int.Parse(res[i++]);
			int nRvRwsScore		= int.Parse(res[i++]);
			Debug.Log("OnSavePvpResult : " + nTotalScore + ":" + nRvRwsScore);
			string[] mypvp		= res[i++].Split('\u0002');
			CurrentPvpArea.PvpAccountVO	= MakePvpAccountVO(mypvp);
			string[] acnt		= res[i++].Split('\u0002');
			UpdateAccountVO(acnt);
			SavePvpResultFinish(nTotalScore, nRvRwsScore);
		}
		else
		{
			Debug.Log("OnSavePvpResult :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void SupportHero(long lnFrndNo)
	{
		CHttpDelegate.Instance.SupportHero(new CHttpDelegate.HttpSucessDelegate(OnSupportHero), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, lnFrndNo);
	}
	
	private void OnSupportHero(string sRslt)
	{
		string[] res = sRslt.Split('\u0001');
		int i = 0;
		Debug.Log("OnSupportHero : " + res[0]);
		if (res [i++] == "0")
		{
			string[] acnt		= res[i++].Split('\u0002');
			UpdateAccountVO(acnt);
			string[] fac		= res[i++].Split('\u0002');
			CAccountVO fndAcnt	= MakeAccountVO(fac);
			int ItmC			= int.Parse(res[i++]);
			// The item array is sized from the count field. The two fields after the items are
			// passed on as strings.
			string[] Items	= new string[ItmC];
			for (int j = 0; j < ItmC; j++)
			{
				Items[j]	= res[i++];
			}
			string sLastUc		= res[i++];
			string sSd			= res[i++];
			SupportHeroFinish(fndAcnt, sLastUc, sSd, Items);
		}
		else
		{
			Debug.Log("OnSupportHero :: Error :: " + res[0] + ":" + res[1]);
		}
	}

	public void SummonFriendHero(long lnFrndNo, int nTeamIdx)
	{
		// Sends the friend number and team index. The reply goes to OnSummonFriendHero.
		CHttpDelegate.Instance.SummonFriendHero(new CHttpDelegate.HttpSucessDelegate(OnSummonFriendHero), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, lnFrndNo, nTeamIdx);
	}
}
