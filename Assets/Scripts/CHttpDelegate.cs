/*
 * Builds XML command requests for a game server, sends them over HTTP with Unity's WWW and reports
 * each reply through a success or an error callback. Each command method other than Initiate and
 * InitGame formats a one-line `<request cmd=... acnt=... />` string and passes it to SendRequest.
 * SendRequest encrypts the body with the body cipher, puts the account number, encrypted with the
 * header cipher, into a custom authorization header and starts SendRequestHandler as a coroutine.
 * Initiate and InitGame go through InitRequest instead, which sends its body unencrypted. Every
 * sent command is also appended to a pending list that the handler trims from the front on
 * success, so after an error ReSendRequest can replay the oldest pending command or ClearCommand
 * can drop them all. Awake must run before any send, because it creates both ciphers.
 */
using System.Collections;
using System.Collections.Generic;
using Telmelin;
using UnityEngine;

/// <summary>
/// Scene component reached through Instance; it survives scene loads and owns both ciphers and the
/// pending-command list.
/// </summary>
public class CHttpDelegate : MonoBehaviour {
	/// <summary>
	/// Receives the response body, already decrypted by the body cipher when the request was sent
	/// with decryption on.
	/// </summary>
	public delegate void HttpSucessDelegate (string sRslt);
	/// <summary>
	/// Receives the WWW error text when a request fails; the failed command is left in the pending
	/// list.
	/// </summary>
	public delegate void HttpErrorDelegate (string sRslt);
	
	//-------------------------------------------------
	// static object
	//-------------------------------------------------	
	private static CHttpDelegate instance = null;
	
	/// <summary>
	/// Looks the component up among loaded objects on first use and caches it. It returns null if
	/// no such object exists yet and never creates one, so a scene must contain the component.
	/// </summary>
	public static CHttpDelegate Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(CHttpDelegate)) as CHttpDelegate;
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Private so other code cannot construct the component with new; Unity creates it when the
	/// scene object loads.
	/// </summary>
	private CHttpDelegate ()
	{
	}
	
	/// <summary>
	/// Header-cipher key material made of four 32-character blocks, 128 characters in all; Awake
	/// reads only the first and third blocks.
	/// </summary>
	private	const string HEADER_KEY_MATERIAL =
		"00000000000000000000000000000000" +
		"00000000000000000000000000000000" +
		"00000000000000000000000000000000" +
		"00000000000000000000000000000000";
	private	const string HEADER_KEY_SALT = "CIPHER_SALT_PLACEHOLDER";
	
	/// <summary>
	/// Body cipher, built with its default constructor. It encrypts every SendRequest body,
	/// decrypts every reply flagged for decryption and is exposed through Aes.
	/// </summary>
	private	AESCipher m_aes = null;
	/// <summary>
	/// Header cipher, used only to encrypt the authorization header value.
	/// </summary>
	private	AESCipher m_aesHd = null;
	
	/// <summary>
	/// Everything ReSendRequest needs to rebuild one request: plain XML or init body, both
	/// callbacks, the decrypt flag, init headers and the account number.
	/// </summary>
	private struct StructCommand {
		public string xml;
		public HttpSucessDelegate responder;
		public HttpErrorDelegate error;
		public bool bDecrypt;
		/// <summary>
		/// Set only for init requests, whose headers carry per-call content and are replayed
		/// exactly as stored.
		/// </summary>
		public Hashtable	hash;
		/// <summary>
		/// Zero marks an init request, and ReSendRequest branches on it.
		/// </summary>
		public long	lnAcntNo;
	}
	/// <summary>
	/// Pending commands in send order. Entries are added when sent and index 0 is removed on each
	/// successful reply; an error leaves the list untouched.
	/// </summary>
	private List<StructCommand>	m_cmdList = new List<StructCommand>();
	//----------------------------------
	private	string	sHKey = null;

	/// <summary>
	/// Plain holder for a key string that other code sets and reads; nothing in this class reads
	/// it.
	/// </summary>
	public	string HashKey {
		get {
			return	sHKey;
		}
		set {
			sHKey = value;
		}
	}

	public	AESCipher Aes {
		get {
			return	m_aes;
		}
	}

	/// <summary>
	/// Clears both ciphers and drops the references when the object is destroyed, so any send after
	/// that point would meet a null cipher.
	/// </summary>
	void	OnDestroy() {
		if (m_aes != null) {
			m_aes.Clear();
			m_aes = null;
		}
		if (m_aesHd != null) {
			m_aesHd.Clear();
			m_aesHd = null;
		}
	}
	
	/// <summary>
	/// Creates the body cipher, then builds the header cipher from characters 0–31 and 64–95 of the
	/// key material plus the salt. Every send depends on these two objects.
	/// </summary>
	void	Awake() {
		m_aes = new AESCipher();
		m_aesHd = new AESCipher(HEADER_KEY_MATERIAL
								.Substring(0, 32),
								HEADER_KEY_MATERIAL
								.Substring(64, 32),
								HEADER_KEY_SALT);
		
		// Keeps the object, its ciphers and its pending list alive across scene loads, including
		// the Intro load that ReSendRequest triggers when nothing is pending.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// First handshake. It sends the fixed greeting text as an unencrypted body and expects a
	/// plain-text reply; the header holds a fixed marker encrypted with the header cipher.
	/// </summary>
	public	void	Initiate(HttpSucessDelegate responder, 
							HttpErrorDelegate error) {
		WWWForm hForm = new WWWForm ();

		// Only the header table of a fresh form is used here, as an empty dictionary that WWW
		// accepts.
		var	headers = hForm.headers;
		headers["Authoriation-Flyff"] = m_aesHd.Encrypt("__BLANK__");

		InitRequest(responder, error, 
					"Nice to meet  you!!!",
					headers);
	}

	/// <summary>
	/// Second handshake. It sends sKey as the raw, unencrypted body and expects an encrypted reply
	/// that the body cipher decodes.
	/// </summary>
	public	void	InitGame(HttpSucessDelegate responder, 
							HttpErrorDelegate error
							, string sKey
							, string sUsrId
							, string sNick
							, string sPrfImg) {
		WWWForm hForm = new WWWForm ();
		
		var headers = hForm.headers;
		// The header packs a marker with the user id, nickname and profile image, joined by
		// backticks before encryption; for example, id u1, nick Bo and image p.png give
		// "__KEYCHAGNE__`u1`Bo`p.png".
		headers["Authoriation-Flyff"] = m_aesHd.Encrypt("__KEYCHAGNE__`" + sUsrId + "`" + sNick + "`" + sPrfImg);

		// InitRequest tells this call apart from Initiate only by its body text, so sKey must
		// differ from the greeting string to get a decrypted reply.
		InitRequest (responder, error, sKey, headers);
	}
	
	public	void	GetAreaList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo) 
	{
		// Account 1001 gives `<request cmd="GetAreaList" acnt="1001" />`. Each command method
		// builds a string of this shape and adds its own attributes after acnt.
		string sXml = string.Format (
			"<request cmd=\"GetAreaList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		// The account number is passed separately so SendRequest can encrypt it into the header
		// and store it for resends.
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDungeonList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nAreaCd) 
	{
		// Account 1001 and area 3 give acnt="1001" acd="3".
		string sXml = string.Format (
			"<request cmd=\"GetDungeonList\" acnt=\"{0}\" acd=\"{1}\" />"
			, lnAcntNo, nAreaCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDungeonAllList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo) 
	{
		string sXml = string.Format (
			"<request cmd=\"GetDungeonAllList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDungeonStageList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nAreaCd,
								int nDgnCd,
								string sPassItem) 
	{
		// The pass-item string is inserted verbatim into picds. GetDungeonStageList2 uses the same
		// layout under its own command name.
		string sXml = string.Format (
			"<request cmd=\"GetDungeonStageList\" acnt=\"{0}\" acd=\"{1}\"  dcd=\"{2}\" picds=\"{3}\" />"
			, lnAcntNo, nAreaCd, nDgnCd, sPassItem
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDungeonStageList2(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nAreaCd,
								int nDgnCd,
								string sPassItem) 
	{
		string sXml = string.Format (
			"<request cmd=\"GetDungeonStageList2\" acnt=\"{0}\" acd=\"{1}\"  dcd=\"{2}\" picds=\"{3}\" />"
			, lnAcntNo, nAreaCd, nDgnCd, sPassItem
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetHeroList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo) 
	{		
		// Like the other list queries, the only parameter is acnt; which hero data is returned
		// depends on the server reading that account.
		string sXml = string.Format (
			"<request cmd=\"GetHeroList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SaveGameResult(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nAreaCd,
									int nDgnCd,
									float fPlayTm,
									int nGold,
									string sSucYn,
									string sHero,
									string sExpr,
									int nJewel,
									int nDeadCnt,
									long lnFrndNo,
									int nFrndHeroNo,
									string sPssItems)
	{
		// Thirteen placeholders, {0} to {12}, take the arguments in order: account, area, dungeon,
		// play time, gold, success flag, heroes, experience, jewel count as itm, death count,
		// friend number, friend hero number and passed items.
		string sXml = string.Format (
			"<request cmd=\"SaveGameResult\" acnt=\"{0}\" acd=\"{1}\" dcd=\"{2}\" ptm=\"{3}\" gd=\"{4}\" yn=\"{5}\" hros=\"{6}\" expr=\"{7}\" itm=\"{8}\" dcnt=\"{9}\" fno=\"{10}\" fhno=\"{11}\" pss=\"{12}\" />"
			, lnAcntNo, nAreaCd, nDgnCd, fPlayTm, nGold, sSucYn, sHero, sExpr, nJewel, nDeadCnt, lnFrndNo, nFrndHeroNo, sPssItems);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SaveSelectedReward(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								long lnLogNo,
								int nSeqNo,
								int nItemCd,
								int nCnt)
	{
		// lno, sno, icd and cnt carry the log number, sequence number, item code and count that
		// identify one reward.
		string sXml = string.Format (
			"<request cmd=\"SaveSelectedReward\" acnt=\"{0}\" lno=\"{1}\" sno=\"{2}\" icd=\"{3}\" cnt=\"{4}\" />"
			, lnAcntNo, lnLogNo, nSeqNo, nItemCd, nCnt
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}

	public	void	ExchangeHeroes(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nHeroNo1,
									int nRegNo)
	{
		// Account 1001, hero 4 and registration 9 give hno1="4" rno="9".
		string sXml = string.Format (
			"<request cmd=\"ExchangeHeroes\" acnt=\"{0}\" hno1=\"{1}\" rno=\"{2}\" />"
			, lnAcntNo, nHeroNo1, nRegNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	UpdActiveTeam(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nActTeam)
	{
		// The team number goes in tno; for example, team 2 gives tno="2".
		string sXml = string.Format (
			"<request cmd=\"UpdActiveTeam\" acnt=\"{0}\" tno=\"{1}\" />"
			, lnAcntNo, nActTeam
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	EnchantHero(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nHeroNo,
									string sMat)
	{
		// sMat goes in verbatim as mat, so any list format the server expects must already be
		// encoded in it.
		string sXml = string.Format (
			"<request cmd=\"EnchantHero\" acnt=\"{0}\" hno=\"{1}\" mat=\"{2}\" />"
			, lnAcntNo, nHeroNo, sMat
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SummonHero(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nGdsNo)
	{
		string sXml = string.Format (
			"<request cmd=\"SummonHero\" acnt=\"{0}\" gds=\"{1}\" />"
			, lnAcntNo, nGdsNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ComposeHero(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nHeroNo1,
									int nHeroNo2)
	{
		// Both hero numbers are sent, as hno1 and hno2; their order follows the arguments.
		string sXml = string.Format (
			"<request cmd=\"ComposeHero\" acnt=\"{0}\" hno1=\"{1}\" hno2=\"{2}\" />"
			, lnAcntNo, nHeroNo1, nHeroNo2
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SellHero(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nHeroNo)
	{
		string sXml = string.Format (
			"<request cmd=\"SellHero\" acnt=\"{0}\" hno=\"{1}\" />"
			, lnAcntNo, nHeroNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	MakeStone(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nItemCd)
	{
		string sXml = string.Format (
			"<request cmd=\"MakeStone\" acnt=\"{0}\" icd=\"{1}\" />"
			, lnAcntNo, nItemCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	/// <summary>
	/// The Buy commands here share one shape and differ only in the cmd name; nGdsNo fills gds, so
	/// goods 12 gives gds="12".
	/// </summary>
	public	void	BuyGold(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nGdsNo)
	{
		string sXml = string.Format (
			"<request cmd=\"BuyGold\" acnt=\"{0}\" gds=\"{1}\" />"
			, lnAcntNo, nGdsNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	BuyMagic(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nGdsNo)
	{
		string sXml = string.Format (
			"<request cmd=\"BuyMagic\" acnt=\"{0}\" gds=\"{1}\" />"
			, lnAcntNo, nGdsNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	BuyWing(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nGdsNo)
	{
		string sXml = string.Format (
			"<request cmd=\"BuyWing\" acnt=\"{0}\" gds=\"{1}\" />"
			, lnAcntNo, nGdsNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	BuyExtend(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nGdsNo)
	{
		string sXml = string.Format (
			"<request cmd=\"BuyExtend\" acnt=\"{0}\" gds=\"{1}\" />"
			, lnAcntNo, nGdsNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	BuyExpr(HttpSucessDelegate responder, 
									HttpErrorDelegate error,
									long lnAcntNo,
									int nGdsNo)
	{
		string sXml = string.Format (
			"<request cmd=\"BuyExpr\" acnt=\"{0}\" gds=\"{1}\" />"
			, lnAcntNo, nGdsNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	EquipJewel(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nHeroNo,
								int nItemCd)
	{
		// Account 1001, hero 7 and item 50 give hno="7" icd="50".
		string sXml = string.Format (
			"<request cmd=\"EquipJewel\" acnt=\"{0}\" hno=\"{1}\" icd=\"{2}\" />"
			, lnAcntNo, nHeroNo, nItemCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SellJewel(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nItemCd)
	{
		string sXml = string.Format (
			"<request cmd=\"SellJewel\" acnt=\"{0}\" icd=\"{1}\" />"
			, lnAcntNo, nItemCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetRulerOfDungeon(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nAreaCd,
								int nDgnCd)
	{
		// The area and dungeon codes go in acd and dcd, the same attribute names the dungeon list
		// queries use.
		string sXml = string.Format (
			"<request cmd=\"GetRulerOfDungeon\" acnt=\"{0}\" acd=\"{1}\" dcd=\"{2}\" />"
			, lnAcntNo, nAreaCd, nDgnCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetMessageList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"GetMessageList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SetActiveItem(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nHeroNo,
								int nItemCd)
	{
		// SetActiveItem and UseActiveItem below send identical attributes, hno and icd, and differ
		// only in cmd.
		string sXml = string.Format (
			"<request cmd=\"SetActiveItem\" acnt=\"{0}\" hno=\"{1}\" icd=\"{2}\" />"
			, lnAcntNo, nHeroNo, nItemCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	UseActiveItem(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nHeroNo,
								int nItemCd)
	{
		string sXml = string.Format (
			"<request cmd=\"UseActiveItem\" acnt=\"{0}\" hno=\"{1}\" icd=\"{2}\" />"
			, lnAcntNo, nHeroNo, nItemCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetRulerInfo(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"GetRulerInfo\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetNewPost(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"GetNewPost\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetPostBoxList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"GetPostBoxList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ReceiveItems(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								string sRegNos,
								string sKey)
	{
		// sRegNos and sKey go in verbatim as itms and ky.
		string sXml = string.Format (
			"<request cmd=\"ReceiveItems\" acnt=\"{0}\" itms=\"{1}\" ky=\"{2}\" />"
			, lnAcntNo, sRegNos, sKey
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetCharacterList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"GetCharacterList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetCharacterSkillList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nCharcNo)
	{
		// The character number goes in cno; account 1001 and character 3 give cno="3".
		string sXml = string.Format (
			"<request cmd=\"GetCharacterSkillList\" acnt=\"{0}\" cno=\"{1}\" />"
			, lnAcntNo, nCharcNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ContinuePlay(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"ContinuePlay\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ChangeNickname(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, string sNicknm)
	{
		// The new nickname is placed raw inside the nm quotes.
		string sXml = string.Format (
			"<request cmd=\"ChangeNickname\" acnt=\"{0}\" nm=\"{1}\" />"
			, lnAcntNo, sNicknm
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetFeverAreaInfo(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nFvrCd, string sPassItems)
	{
		// The fever code and pass items fill fcd and pitm.
		string sXml = string.Format (
			"<request cmd=\"GetFeverAreaInfo\" acnt=\"{0}\" fcd=\"{1}\" pitm=\"{2}\" />"
			, lnAcntNo, nFvrCd, sPassItems
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SaveFeverArea(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, 
								int nFvrCd,
								float fTime,
								string sItems)
	{
		// fTime is written with string.Format's default float formatting into tm.
		string sXml = string.Format (
			"<request cmd=\"SaveFeverArea\" acnt=\"{0}\" fcd=\"{1}\" tm=\"{2}\" itm=\"{3}\" />"
			, lnAcntNo, nFvrCd, fTime, sItems
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetFeverFirstRanker(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nFvrCd)
	{
		string sXml = string.Format (
			"<request cmd=\"GetFeverFirstRanker\" acnt=\"{0}\" fcd=\"{1}\" />"
			, lnAcntNo, nFvrCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetSPointTodayCount(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nDv)
	{
		string sXml = string.Format (
			"<request cmd=\"GetSPointTodayCount\" acnt=\"{0}\" dv=\"{1}\" />"
			, lnAcntNo, nDv
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	AddSPoint(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, 
								string sRUsrId, int nDv)
	{
		// The receiving user id is sent as a string in ruid, next to the numeric dv.
		string sXml = string.Format (
			"<request cmd=\"AddSPoint\" acnt=\"{0}\" ruid=\"{1}\" dv=\"{2}\" />"
			, lnAcntNo, sRUsrId, nDv
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetAccountAchieveList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
			"<request cmd=\"GetAccountAchieveList\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ReceiveAchieveRewards(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo,
								int nAchvNo,
								string sKey)
	{
		// The achievement number and key fill ano and ky.
		string sXml = string.Format (
			"<request cmd=\"ReceiveAchieveRewards\" acnt=\"{0}\" ano=\"{1}\" ky=\"{2}\" />"
			, lnAcntNo, nAchvNo, sKey
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetAccountAchieveRewardsCount(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo )
	{
		string sXml = string.Format (
			"<request cmd=\"GetAccountAchieveRewardsCount\" acnt=\"{0}\" />"
			, lnAcntNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDefenseAreaInfo(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nDefCd, string sPassItems)
	{
		// The defense code fills dcd here, the attribute the dungeon commands use for their
		// dungeon code.
		string sXml = string.Format (
			"<request cmd=\"GetDefenseAreaInfo\" acnt=\"{0}\" dcd=\"{1}\" pitm=\"{2}\" />"
			, lnAcntNo, nDefCd, sPassItems
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDefenseFirstRanker(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nDefCd)
	{
		string sXml = string.Format (
			"<request cmd=\"GetDefenseFirstRanker\" acnt=\"{0}\" dcd=\"{1}\" />"
			, lnAcntNo, nDefCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SaveDefenseArea(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, 
								int nFvrCd,
								float fTime,
								string sItems,
								string sSucYn)
	{
		// nFvrCd fills the dcd slot of the defense command, and sSucYn fills suc.
		string sXml = string.Format (
			"<request cmd=\"SaveDefenseArea\" acnt=\"{0}\" dcd=\"{1}\" tm=\"{2}\" itm=\"{3}\" suc=\"{4}\" />"
			, lnAcntNo, nFvrCd, fTime, sItems, sSucYn
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetRankingList(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, int nDv, int nCd)
	{
		// dv and cd together pick the ranking; for example, 2 and 5 give dv="2" cd="5".
		string sXml = string.Format (
			"<request cmd=\"GetRankingList\" acnt=\"{0}\" dv=\"{1}\" cd=\"{2}\" />"
			, lnAcntNo, nDv, nCd
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ChangeBGM(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, string sYn)
	{
		// sYn is sent as is in yn; ChangeSND below uses the same layout.
		string sXml = string.Format (
			"<request cmd=\"ChangeBGM\" acnt=\"{0}\" yn=\"{1}\" />"
			, lnAcntNo, sYn
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ChangeSND(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo, string sYn)
	{
		string sXml = string.Format (
			"<request cmd=\"ChangeSND\" acnt=\"{0}\" yn=\"{1}\" />"
			, lnAcntNo, sYn
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}

	
	public	void	UpdTutorial(HttpSucessDelegate responder, 
								HttpErrorDelegate error,
								long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"UpdTutorial\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}

	
	public	void	ReceiveRewardsItem(HttpSucessDelegate responder, 
					HttpErrorDelegate error,
					long lnAcntNo, int nItemCd, int nItemCnt, int nDia)
	{
		// Item code, count and diamond amount fill icd, cnt and dia.
		string sXml = string.Format (
				"<request cmd=\"ReceiveRewardsItem\" acnt=\"{0}\" icd=\"{1}\" cnt=\"{2}\" dia=\"{3}\" />"
				, lnAcntNo, nItemCd, nItemCnt, nDia
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}

	
	public	void	Ping(HttpSucessDelegate responder, 
					HttpErrorDelegate error,
					long lnAcntNo)
	{
		// Carries only the account, but its reply is handled like any other command's and so also
		// removes the oldest pending entry.
		string sXml = string.Format (
				"<request cmd=\"Ping\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetUseGoodsList(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"GetUseGoodsList\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetFriendInfoByUserId(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, string sVstUsrId)
	{
		// The visited user id is sent as a string in fuid, unlike the numeric friend numbers in
		// fno.
		string sXml = string.Format (
				"<request cmd=\"GetFriendInfoByUserId\" acnt=\"{0}\" fuid=\"{1}\" />"
				, lnAcntNo, sVstUsrId
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetRandomFriendInfo(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"GetRandomFriendInfo\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SelectEquipment(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nHeroNo, string sPrtct)
	{
		string sXml = string.Format (
				"<request cmd=\"SelectEquipment\" acnt=\"{0}\" hno=\"{1}\" prtct=\"{2}\" />"
				, lnAcntNo, nHeroNo, sPrtct
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	AddFriend(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, long lnFrndNo)
	{
		// The friend number is a long in fno; AddFriend and DelFriend differ only in cmd.
		string sXml = string.Format (
				"<request cmd=\"AddFriend\" acnt=\"{0}\" fno=\"{1}\" />"
				, lnAcntNo, lnFrndNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	DelFriend(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, long lnFrndNo)
	{
		string sXml = string.Format (
				"<request cmd=\"DelFriend\" acnt=\"{0}\" fno=\"{1}\" />"
				, lnAcntNo, lnFrndNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetGameFriendsList(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"GetGameFriendsList\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetGameFriendsListBySummon(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"GetGameFriendsListBySummon\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetGameFriendsListByNickname(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, string sNicknm)
	{
		// The search nickname goes in nick, while ChangeNickname uses nm.
		string sXml = string.Format (
				"<request cmd=\"GetGameFriendsListByNickname\" acnt=\"{0}\" nick=\"{1}\" />"
				, lnAcntNo, sNicknm
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}

	
	public	void	GetPvpInfo(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd)
	{
		string sXml = string.Format (
				"<request cmd=\"GetPvpInfo\" acnt=\"{0}\" acd=\"{1}\" />"
				, lnAcntNo, nAreaCd
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetPvpRewardsList(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd)
	{
		string sXml = string.Format (
				"<request cmd=\"GetPvpRewardsList\" acnt=\"{0}\" acd=\"{1}\" />"
				, lnAcntNo, nAreaCd
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetPvpRankingList(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd)
	{
		string sXml = string.Format (
				"<request cmd=\"GetPvpRankingList\" acnt=\"{0}\" acd=\"{1}\" />"
				, lnAcntNo, nAreaCd
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	
	public	void	RemovePvpDeck(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd, int nIdx)
	{
		// The deck slot index fills idx; ChangePvpDeck adds the hero number as hno.
		string sXml = string.Format (
				"<request cmd=\"RemovePvpDeck\" acnt=\"{0}\" acd=\"{1}\" idx=\"{2}\" />"
				, lnAcntNo, nAreaCd, nIdx
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	ChangePvpDeck(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd, int nIdx, int nHeroNo)
	{
		string sXml = string.Format (
				"<request cmd=\"ChangePvpDeck\" acnt=\"{0}\" acd=\"{1}\" idx=\"{2}\" hno=\"{3}\" />"
				, lnAcntNo, nAreaCd, nIdx, nHeroNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	StartPvp(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd, string sItem, int nUseDia)
	{
		// The item string and the diamond count fill itms and dia.
		string sXml = string.Format (
				"<request cmd=\"StartPvp\" acnt=\"{0}\" acd=\"{1}\" itms=\"{2}\" dia=\"{3}\" />"
				, lnAcntNo, nAreaCd, sItem, nUseDia
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SavePvpResult(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo,
							int nAreaCd,
							string sWinYn,
							long	lnEnmyNo,
							string sEnmyHeroes,
							string sMyHeroes,
							string sReslts,
							string sPssItems)
	{
		// Eight placeholders, {0} to {7}: account, area, win flag, enemy number, enemy heroes, own
		// heroes, results and passed items.
		string sXml = string.Format (
				"<request cmd=\"SavePvpResult\" acnt=\"{0}\" acd=\"{1}\" wyn=\"{2}\" eno=\"{3}\" ehs=\"{4}\" mhs=\"{5}\" rslt=\"{6}\" pss=\"{7}\" />"
				, lnAcntNo, nAreaCd, sWinYn, lnEnmyNo, sEnmyHeroes, sMyHeroes, sReslts, sPssItems
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SupportHero(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, long lnFrndNo)
	{
		string sXml = string.Format (
				"<request cmd=\"SupportHero\" acnt=\"{0}\" fno=\"{1}\" />"
				, lnAcntNo, lnFrndNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SummonFriendHero(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, long lnFrndNo, int nTeamIdx)
	{
		// The team index goes in tidx next to the friend number in fno.
		string sXml = string.Format (
				"<request cmd=\"SummonFriendHero\" acnt=\"{0}\" fno=\"{1}\" tidx=\"{2}\" />"
				, lnAcntNo, lnFrndNo, nTeamIdx
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetSceneInfo(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nScnNo, string sItems)
	{
		// The scene number fills sno, the attribute name SaveSelectedReward uses for its sequence
		// number.
		string sXml = string.Format (
				"<request cmd=\"GetSceneInfo\" acnt=\"{0}\" sno=\"{1}\" itms=\"{2}\" />"
				, lnAcntNo, nScnNo, sItems
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetFreeBattleInfo(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nScnNo, int nAreaCd)
	{
		string sXml = string.Format (
				"<request cmd=\"GetFreeBattleInfo\" acnt=\"{0}\" sno=\"{1}\" acd=\"{2}\" />"
				, lnAcntNo, nScnNo, nAreaCd
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	SaveFreePlay(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nScnNo,
							int nGold, int nJewel,
							int nGdKey, int nSvKey, int nBrKey,
							string sItems, string sUseMercs, string sMerHeroes,
							float fPlayTm, int nMonCnt)
	{
		// Twelve placeholders, {0} to {11}. The jewel count goes in mg, the three key counts in
		// gk, sk and bk, and the play time float in pt.
		string sXml = string.Format (
			"<request cmd=\"SaveFreePlay\" acnt=\"{0}\" sno=\"{1}\" gd=\"{2}\" mg=\"{3}\" gk=\"{4}\" sk=\"{5}\" bk=\"{6}\" itms=\"{7}\" merc=\"{8}\" mhno=\"{9}\" pt=\"{10}\" mcnt=\"{11}\" />"
			, lnAcntNo, nScnNo,
			nGold, nJewel,
			nGdKey, nSvKey, nBrKey,
			sItems, sUseMercs, sMerHeroes,
			fPlayTm, nMonCnt
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	
	public	void	SelectKeyReward(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nItemCd)
	{
		string sXml = string.Format (
				"<request cmd=\"SelectKeyReward\" acnt=\"{0}\" icd=\"{1}\" />"
				, lnAcntNo, nItemCd
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	
	public	void	UpgradeActiveSkill(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nItemCd)
	{
		string sXml = string.Format (
				"<request cmd=\"UpgradeActiveSkill\" acnt=\"{0}\" icd=\"{1}\" />"
				, lnAcntNo, nItemCd
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetDungeonTutorial(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"GetDungeonTutorial\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	UpdMission(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nIdx)
	{
		// UpdMission and UpdGuide below both send one index in idx and differ only in cmd.
		string sXml = string.Format (
				"<request cmd=\"UpdMission\" acnt=\"{0}\" idx=\"{1}\" />"
				, lnAcntNo, nIdx
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	UpdGuide(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nIdx)
	{
		string sXml = string.Format (
				"<request cmd=\"UpdGuide\" acnt=\"{0}\" idx=\"{1}\" />"
				, lnAcntNo, nIdx
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	GetAchieveDailyList(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo)
	{
		string sXml = string.Format (
				"<request cmd=\"GetAchieveDailyList\" acnt=\"{0}\" />"
				, lnAcntNo
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	
	public	void	ReceiveAchieveDailyReward(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAchvNo, string sKey)
	{
		// Daily rewards use achvno for the achievement number, while ReceiveAchieveRewards uses
		// ano.
		string sXml = string.Format (
				"<request cmd=\"ReceiveAchieveDailyReward\" acnt=\"{0}\" achvno=\"{1}\" ky=\"{2}\" />"
				, lnAcntNo, nAchvNo, sKey
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	
	public	void	EnterFreeBattle(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nAreaCd, int nDiff)
	{
		// The difficulty fills dff; area 2 at difficulty 1 gives acd="2" dff="1".
		string sXml = string.Format (
				"<request cmd=\"EnterFreeBattle\" acnt=\"{0}\" acd=\"{1}\" dff=\"{2}\" />"
				, lnAcntNo, nAreaCd, nDiff
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	AddUseDiaTran(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nGdsNo)
	{
		// Passing string.Empty keeps the attribute present but blank, mxw="", so both overloads
		// send the same attribute set.
		string sXml = string.Format (
				"<request cmd=\"AddUseDiaTran\" acnt=\"{0}\" gds=\"{1}\" mxw=\"{2}\" />"
				, lnAcntNo, nGdsNo, string.Empty
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	AddUseDiaTran(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nGdsNo, int nMaxWing)
	{
		// The overload with a wing limit writes the number instead; 5 gives mxw="5".
		string sXml = string.Format (
				"<request cmd=\"AddUseDiaTran\" acnt=\"{0}\" gds=\"{1}\" mxw=\"{2}\" />"
				, lnAcntNo, nGdsNo, nMaxWing
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	AddBuyDiaTran(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, int nGdsNo, string sPrcStr)
	{
		// The price string is sent verbatim in prcstr.
		string sXml = string.Format (
				"<request cmd=\"AddBuyDiaTran\" acnt=\"{0}\" gds=\"{1}\" prcstr=\"{2}\" />"
				, lnAcntNo, nGdsNo, sPrcStr
				);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	public	void	UpdUseDiaTran(HttpSucessDelegate responder, 
							HttpErrorDelegate error,
							long lnAcntNo, long lnTranNo,
							string sRslt, string sMsg,
							string sPurchNo)
	{
		// The transaction number, result, message and purchase number fill trn, rslt, msg and pno.
		string sXml = string.Format (
			"<request cmd=\"UpdUseDiaTran\" acnt=\"{0}\" trn=\"{1}\" rslt=\"{2}\" msg=\"{3}\" pno=\"{4}\" />"
			, lnAcntNo, lnTranNo, sRslt, sMsg, sPurchNo
			);
		SendRequest (responder, error, sXml, lnAcntNo);
	}
	
	//-------------------------------------------------
	//	Private Functions
	//-------------------------------------------------
	private void InitRequest(HttpSucessDelegate responder, HttpErrorDelegate error
							, string sXml, Hashtable headers)
	{
		// The body is just the UTF-8 bytes of the given text; unlike SendRequest, nothing is
		// encrypted with the body cipher.
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();

		var www = new WWW ("http://game-api.example/Command.aspx", 
            encoding.GetBytes(sXml), headers);
        
		bool bDecrypt = false;
		
		// The greeting text is the only body whose reply is read as plain text. Any other init
		// body, such as the InitGame key, expects an encrypted reply.
		if (sXml == "Nice to meet  you!!!") {
			Debug.Log("InitRequest :: Initiate");
			StartCoroutine (SendRequestHandler (www, responder, error, bDecrypt));
		}
		else {
			bDecrypt = true;
			Debug.Log("InitRequest :: InitGame");
			StartCoroutine (SendRequestHandler (www, responder, error, bDecrypt));
		}
		

		
		// Queued with the headers it was sent with and account 0, so ReSendRequest can replay it
		// byte for byte.
		StructCommand st;
		st.xml = sXml;
		st.responder = responder;
		st.error = error;
		st.bDecrypt = bDecrypt;
		st.hash = headers;
		st.lnAcntNo = 0;
		
		m_cmdList.Add(st);
	}

	private void SendRequest(HttpSucessDelegate responder, HttpErrorDelegate error, string sXml, long lnAcntNo)
	{
		WWWForm hForm = new WWWForm ();
		var	headers = hForm.headers;
		// The header value is the account number's decimal string, encrypted; account 1001
		// encrypts "1001".
		headers ["Authoriation-Flyff"] = m_aesHd.Encrypt(lnAcntNo.ToString());

		bool bDecrypt = true;
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();

		// The XML is encrypted first, and the cipher's string output is then converted to UTF-8
		// bytes for the body.
		var www = new WWW ("http://game-api.example/Command.aspx", 
            encoding.GetBytes(m_aes.Encrypt (sXml)), headers);


		// The coroutine runs only up to its first yield here, so the entry below is queued before
		// any reply can be handled.
		StartCoroutine (SendRequestHandler (www, responder, error, bDecrypt));
		
		StructCommand st;
		st.xml = sXml;
		st.responder = responder;
		st.error = error;
		st.bDecrypt = bDecrypt;
		// Headers are not stored for normal commands, because ReSendRequest rebuilds them from
		// lnAcntNo.
		st.hash = null;
		st.lnAcntNo = lnAcntNo;

		m_cmdList.Add(st);
	}

	/// <summary>
	/// Replays the oldest pending command without queuing it again; its entry stays at index 0
	/// until a successful reply removes it. With nothing pending, it loads the Intro scene instead.
	/// </summary>
	public	void	ReSendRequest()
	{
		if (m_cmdList.Count > 0) {

			var	st = m_cmdList[0];
			// Account 0 marks an init request, which is replayed with its raw body and stored
			// headers. A normal command queued with account 0 would also take this branch.
			if (st.lnAcntNo == 0) {
				System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();
				
				var www = new WWW ("http://game-api.example/Command.aspx", 
		            encoding.GetBytes(st.xml), st.hash);
		        
				// Both branches start the same handler with the stored decrypt flag; only the log
				// text differs.
				if (st.xml == "Nice to meet  you!!!") {
					Debug.Log("InitRequest :: Initiate");
					StartCoroutine (SendRequestHandler (www, st.responder, st.error, st.bDecrypt));
				}
				else {
					Debug.Log("InitRequest :: InitGame");
					StartCoroutine (SendRequestHandler (www, st.responder, st.error, st.bDecrypt));
				}
				
			}
			else {
				WWWForm hForm = new WWWForm ();
				var	headers = hForm.headers;
				// The header and the encrypted body are rebuilt the same way SendRequest builds
				// them, using the ciphers as they are now.
				headers ["Authoriation-Flyff"] = m_aesHd.Encrypt(st.lnAcntNo.ToString());
				
				System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();
		
				var www = new WWW ("http://game-api.example/Command.aspx", 
		            encoding.GetBytes(m_aes.Encrypt (st.xml)), headers);
		
		
				StartCoroutine (SendRequestHandler (www, st.responder, st.error, st.bDecrypt));
			}
			
			// Init requests are logged by label only, so their body and header content does not
			// reach the log.
			Debug.Log("ReSendRequest : " + (st.lnAcntNo == 0 ? "InitRequest" : st.xml));
		}
		else {
			Application.LoadLevel("Intro");
		}
		
	}
	
	/// <summary>
	/// Waits for the download, then routes the result. On success it passes the text, decrypted by
	/// the body cipher when bDecrypt is set, to the responder and drops the oldest pending command.
	/// On failure it passes the error text and leaves the list alone.
	/// </summary>
	private IEnumerator SendRequestHandler(WWW www, HttpSucessDelegate responder, HttpErrorDelegate error, bool bDecrypt)
	{
		yield	return	www;
		
		if (www.error == null) {
			if (bDecrypt) {
				responder.Invoke(m_aes.Decrypt(www.text));
			}
			else {
				responder.Invoke(www.text);
			}
			
			// Index 0 is removed after the responder returns; the guard avoids an exception when
			// ClearCommand emptied the list while the request was in flight.
			if (m_cmdList.Count > 0) {
				m_cmdList.RemoveAt(0);
			}
		}
		else {
			// Nothing is removed here, so the failed command remains first in line for
			// ReSendRequest.
			error.Invoke(www.error);
		}
	}

	/// <summary>
	/// Drops every pending command, so the next ReSendRequest loads the Intro scene instead of
	/// replaying anything.
	/// </summary>
	public	void	ClearCommand()
	{
		m_cmdList.Clear();
	}
}
