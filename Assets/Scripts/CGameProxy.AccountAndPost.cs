/*
 * Runs the client side of the account, mail, achievement, character and fever/defense-area server
 * calls. Each public method sends a request through CHttpDelegate.Instance, passing a success
 * callback and OnError. Each private On... callback splits the reply on ServerConst.UNIT and reads
 * the fields in a fixed order with a running index ii; a first field of "0" means success. On
 * success the callbacks refresh state shared by this partial class, such as m_acntVO, m_heroList,
 * m_invenList, m_postList and m_charList, and then hand results to a ...Finish method. Most
 * requests read m_acntVO.AccountNo, so they need the Initiate, OnInitiate, InitGame and OnInitGame
 * handshake to have set m_acntVO first.
 */
using UnityEngine;
using System.Collections.Generic;

using SolnoNex;
using System.Security.Cryptography;
using System.Text;
using System;

using LitJson;

public partial class CGameProxy : MonoBehaviour 
{
	/// <summary>
	/// Reads a reply laid out as status, item code, account record and hero record. The item code
	/// is only logged. The account is refreshed, and so is the hero whose number is the first field
	/// of the hero record. UpdateResource and ActiveItemFinish then run in that order.
	/// </summary>
	private void OnSetActiveItem( string sRslt )
	{
        string[]                arrData;
		int						ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
		Debug.Log("OnSetActiveItem :: " + arrData[0]);
        if( arrData[ii++] == "0" )
        {
            int                 itmcd		= int.Parse( arrData[ii++] );
            string[]            arrAcnt		= arrData[ii++].Split( ServerConst.FIELD );
            string[]            arrHro		= arrData[ii++].Split( ServerConst.FIELD );
			CHeroVO				hro;

			UpdateAccountVO( arrAcnt );

			hro		= GetHeroByHeroNo( int.Parse( arrHro[0] ) );
			UpdateHeroVO( hro, arrHro );

			Debug.Log("OnSetActiveItem : " + hro.ActiveItemCode + ":" + itmcd );

			UpdateResource();
			ActiveItemFinish();
        }
        else
        {
            Debug.Log("OnSetActiveItem :: Error :: " + arrData[0] + ":" + arrData[1] );

        }

		
	}

    /// <summary>
    /// Sends the account, hero and item code; the reply goes to OnUseActiveItem.
    /// </summary>
    public void UseActiveItem( int nHeroNo, int nItemCd )
	{
        CHttpDelegate.Instance.UseActiveItem( OnUseActiveItem, OnError, m_acntVO.AccountNo, nHeroNo, nItemCd );
	}

    /// <summary>
    /// The reply holds status, item code and account record. The account is refreshed before
    /// UseActiveItemFinish runs, so that handler and the gold log see the updated balance.
    /// </summary>
    private void OnUseActiveItem( string sRslt )
	{
        string[]                arrData;
		int						ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
        Debug.Log("OnUseActiveItem :: " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
            int                 itmcd		= int.Parse( arrData[ii++] );
            string[]            arrAcnt		= arrData[ii++].Split( ServerConst.FIELD );

            UpdateAccountVO( arrAcnt );

	        Debug.Log("OnUseActiveItem : " + itmcd + " : " + m_acntVO.Gold );
            UseActiveItemFinish( itmcd );

        }
        else
        {
            Debug.Log("OnUseActiveItem :: Error :: " + arrData[0] + ":" + arrData[1] );

        }
	}

	public void GetRulerInfo()
	{
		CHttpDelegate.Instance.GetRulerInfo( OnGetRulerInfo, OnError, m_acntVO.AccountNo );
	}

	/// <summary>
	/// Success replies carry the area code and then the dungeon code for the ruler.
	/// </summary>
	private void OnGetRulerInfo( string sRslt )
	{
		string[]            arrData;
		int					ii = 0;

		arrData = sRslt.Split( ServerConst.UNIT );

		Debug.Log("OnGetRulerInfo :: " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			// The current codes must be copied into the old fields before they are overwritten, so
			// that GetRulerInfoFinish receives both the previous pair and the new pair.
			nOldMyAreaCd = nCurMyAreaCd;
			nOldMyDgnCd = nCurMyDgnCd;

			nCurMyAreaCd = int.Parse( arrData[ii++] );
			nCurMyDgnCd = int.Parse( arrData[ii++] );

			Debug.Log("OnGetRulerInfo :: " + nOldMyAreaCd + ":" + nOldMyDgnCd + ":" + nCurMyAreaCd + ":" + nCurMyDgnCd );

			GetRulerInfoFinish( nOldMyAreaCd, nOldMyDgnCd, nCurMyAreaCd, nCurMyDgnCd );
		}
		else
		{
			Debug.Log("OnGetRulerInfo :: Error :: " + arrData[0] + ":" + arrData[1] );
		}
	}

    /// <summary>
    /// Skipped when the loaded scene name starts with "a0" or equals "visit". Substring(0, 2) needs
    /// scene names of at least two characters, or it throws.
    /// </summary>
    public void GetNewPost()
    {
		if( Application.loadedLevelName.Substring(0, 2) != "a0" && Application.loadedLevelName != "visit" )
		{
	        CHttpDelegate.Instance.GetNewPost( OnGetNewPost, OnError, m_acntVO.AccountNo );
		}
    }

    public bool IsNewPost
    {
        get { return m_bNewPost; }
        set { m_bNewPost = value; }
    }


    private void OnGetNewPost( string sRslt )
    {
		// The same scene check is repeated, so a reply that arrives after moving to one of those
		// scenes is dropped.
		if( Application.loadedLevelName.Substring(0, 2) != "a0" && Application.loadedLevelName != "visit" )
		{
		    string[]            arrData;
		    int					ii = 0;
	
		    arrData = sRslt.Split( ServerConst.UNIT );


		    Debug.Log("OnGetNewPost :: " + arrData[0] );


		    if( arrData[ii++] == "0" )
		    {
			    int             nSeq	= int.Parse( arrData[ii++] );
        	
			    // The server's latest post sequence is compared with the one stored on the
			    // account. For example, nSeq 12 against PostNo 10 marks new mail; 10 against 10
			    // clears the flag.
			    if( nSeq > m_acntVO.PostNo )
			    {
	                UpdatePostBox( true );

				    m_bNewPost = true;

			    }
			    else
			    {
	                UpdatePostBox( false );

				    m_bNewPost = false;

			    }
		    }
		    else
		    {
			    Debug.Log("OnGetRulerInfo :: Error :: " + arrData[0] + ":" + arrData[1] );
		    }
		}
    }

	public void GetPostBoxList()
	{
        CHttpDelegate.Instance.GetPostBoxList( OnGetPostBoxList, OnError, m_acntVO.AccountNo );
	}

    /// <summary>
    /// The reply holds status, sequence, count, that many post records and then the server time.
    /// Trace: status, seq and count leave ii at 3. With two posts the records are at 3 and 4 and
    /// the time is at 5. With zero posts one empty slot is skipped and the time is at 4.
    /// </summary>
    private void OnGetPostBoxList( string sRslt )
    {
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnGetPostBoxList :: " + arrData[0] );

        if( arrData[ii++] == "0" )
        {
            int             nSeq	= int.Parse( arrData[ii++] );
			int				nCnt	= int.Parse( arrData[ii++] );
        	string[]		arrPst;

			m_postList.Clear();

			for( int jj=0; jj<nCnt; jj++ )
			{
				arrPst	= arrData[ii++].Split( ServerConst.FIELD );

				m_postList.Add( MakePostItemVO( arrPst ) );
			}

			if( nCnt == 0 )
			{
				ii++;
			}

			// ParseExact with a null provider uses the current culture and throws FormatException
			// if the text does not match this exact pattern.
			m_dtCur = System.DateTime.ParseExact( arrData[ii++], "yyyy-MM-dd HH:mm:ss", null );

			// The server time is stored together with a zeroed m_fCurTime and the local tick count
			// taken right now, which pairs the server clock with a local reference point.
			m_fCurTime		= 0;
	        m_lnStTicks = System.DateTime.Now.Ticks;

            // No received-items string or hero list comes with a plain list refresh, unlike the
            // call in OnReceiveItems.
            GetPostBoxListFinish( nSeq, string.Empty, null );
        }
        else
        {
            Debug.Log("OnGetPostBoxList :: Error :: " + arrData[0] + ":" + arrData[1] );
        }
    }

    public void ReceiveItems( string sItems )
    {
        // m_sKey travels with the request alongside the chosen item list.
        CHttpDelegate.Instance.ReceiveItems( OnReceiveItems, OnError, m_acntVO.AccountNo, sItems, m_sKey );
    }

    /// <summary>
    /// Reads one long reply in fixed order: account, diamond total, a hero/skill section,
    /// inventory, sequence and post list, server time, and finally the string of items received.
    /// The count-based sections skip one empty slot when their count is zero, just like
    /// OnGetPostBoxList.
    /// </summary>
    private void OnReceiveItems( string sRslt )
    {
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );


        Debug.Log("OnReceiveItems :: " + arrData[0] );


        if( arrData[ii++] == "0" )
        {
			string[]			arrAcnt = arrData[ii++].Split( ServerConst.FIELD );
			int					nDa		= int.Parse( arrData[ii++] );
			string[]			arrHro;
			int					cnt;
			CHeroVO				hro = null;
			List<CHeroVO>		newHeroList = new List<CHeroVO>();

			UpdateAccountVO( arrAcnt );

			// 다이아몬드 충전 받기
			if( nDa > 0 )
			{
				m_acntVO.Diamond	= nDa;
			}

			cnt	= int.Parse( arrData[ii++] );
			for( int kk=0; kk<cnt; kk++ )
			{
				arrHro	= arrData[ii++].Split( ServerConst.FIELD );

				// A record with more than 40 fields builds a new hero. A shorter record is an
				// extra skill appended to the hero built last, so the server must send each hero
				// before its extra skills.
				if( arrHro.Length > 40 )
				{
					hro = MakeHeroVO( arrHro );
					hro.IsNew = true;

					CheckNewCharacter( hro.Character.CharacterNo );

					m_heroList.Add( hro );

					newHeroList.Add ( hro );

					// A positive field 39 means the hero's first skill is inlined in fields 39
					// through 63. Array.Copy therefore needs at least 64 fields here, or it throws
					// ArgumentException.
					if( int.Parse( arrHro[39] ) > 0 )
					{
						string[] arrNew = new string[25];
						Array.Copy( arrHro, 39, arrNew, 0, 25 );

						hro.SkillList.Add( MakeSkillVO( arrNew ) ) ;
					}

					// Init runs only after the inlined skill has been attached. Extra skills from
					// later short records are added after Init.
					hro.Init();
					
				}
				else
				{
					hro.SkillList.Add( MakeSkillVO( arrHro ) ) ;

				}
				
			}

			if( cnt == 0 )
			{
				ii++;
			}

			
			// The inventory is replaced wholesale by the server's list, not merged.
			m_invenList.Clear();

			cnt	= int.Parse( arrData[ii++] );
			for( int kk=0; kk<cnt; kk++ )
			{
				string[]			arrInv = arrData[ii++].Split( ServerConst.FIELD );

				m_invenList.Add( MakeItemVO( arrInv ) );

			}

			if( cnt == 0 )
			{
				ii++;
			}

			int nSeq	= int.Parse( arrData[ii++] );
			int nCnt	= int.Parse( arrData[ii++] );

			m_postList.Clear();

			for( int jj=0; jj<nCnt; jj++ )
			{
				string[]		arrPst	= arrData[ii++].Split( ServerConst.FIELD );

				m_postList.Add( MakePostItemVO( arrPst ) );
			}

			if( nCnt == 0 )
			{
				ii++;
			}

			m_dtCur = System.DateTime.ParseExact( arrData[ii++], "yyyy-MM-dd HH:mm:ss", null );
			m_fCurTime		= 0;
	        m_lnStTicks = System.DateTime.Now.Ticks;

			// The received items are entries separated by '`', each written as code:count. For
			// example, "20002:3`40010:1" reports 3 through UpdGamePlayPoint, and the second entry
			// sets charFlg because 40010 > 40000 and 1 < 50000. An empty string splits into one
			// empty entry, which int.Parse rejects with FormatException.
			string				sPstRv = arrData[ii++];

			Debug.Log("RECEIVE ITEM : " + sPstRv );

			// 내부 아이템 처리
			string[]		arrPost = sPstRv.Split( '`' );
			string[]		arrItem;
			bool			charFlg = false;
			int				itemcd;
			int				itemcnt;

			for( int postidx=0; postidx<arrPost.Length; postidx++ )
			{
				arrItem = arrPost[postidx].Split( ':' );

				itemcd	= int.Parse( arrItem[0] );
				itemcnt	= int.Parse( arrItem[1] );

				if( itemcd == 20002 && itemcnt > 0) // 날개
				{
					// The obj and method parameters name a GameController handler, and the point
					// parameter carries the count as a string; all three are set before
					// UpdGamePlayPoint is invoked.
					m_mobblo.Params("obj",   "GameController");
					m_mobblo.Params("method",  "ReceiveWingHandler2");
					m_mobblo.Params("point", itemcnt + "");

					m_mobblo.UpdGamePlayPoint();

				}
				else if( itemcd > 40000 && itemcnt < 50000 )
				{
					charFlg = true;
				}

			}

			// The list of newly added heroes is handed on only when a code above 40000 appeared;
			// otherwise null is passed.
			if( charFlg )
			{
				GetPostBoxListFinish( nSeq, sPstRv, newHeroList );

			}
			else
			{
				GetPostBoxListFinish( nSeq, sPstRv, null );

			}

			UpdateResource ();           
        }
        else
        {
            Debug.Log("OnReceiveItems :: Error :: " + arrData[0] + ":" + arrData[1] );
        }
    }


	public void Ping()
	{
		// Sends only the account number; the reply goes to OnPing.
		CHttpDelegate.Instance.Ping( OnPing, OnError, m_acntVO.AccountNo );
	}

	private void OnPing( string sRslt )
	{
		string[]			arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
 
		Debug.Log("OnPing :: " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
			int				cnt = int.Parse( arrData[ii++] );
			string[]		arrCl;

			m_charList.Clear();

			for( int kk=0; kk<cnt; kk++ )
			{
				arrCl	= arrData[ii++].Split( ServerConst.FIELD );
			}

			GetCharacterListFinish();

		}
	}


	public void GetCharacterList()
	{
		// Replies to this request rebuild m_charList in OnGetCharacterList.
		CHttpDelegate.Instance.GetCharacterList( OnGetCharacterList, OnError, m_acntVO.AccountNo );
	}

	/// <summary>
	/// Each character record is built by MakeCharacterVO2. Field 26 gives ownership (any nonzero
	/// value means owned) and field 27 is stored as Hero. The list is cleared first, so it always
	/// mirrors the latest reply.
	/// </summary>
	private void OnGetCharacterList( string sRslt )
	{
		string[]			arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
 
		Debug.Log("OnGetCharacterList :: " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
			int				cnt = int.Parse( arrData[ii++] );
			string[]		arrCl;

			m_charList.Clear();

			CCharacterVO	crctr = null;

			for( int kk=0; kk<cnt; kk++ )
			{
				arrCl	= arrData[ii++].Split( ServerConst.FIELD );

				crctr	= MakeCharacterVO2( arrCl );
				crctr.IsOwn = int.Parse( arrCl[26] ) == 0 ? false : true;
				crctr.Hero = int.Parse( arrCl[27] );

				m_charList.Add( crctr );
			}

			GetCharacterListFinish();

		}
        else
        {
            Debug.Log("OnGetCharacterList :: Error :: " + arrData[0] + ":" + arrData[1] );
        }
	}

	public void GetCharacterSkillList( int nCharcNo )
	{
		CHttpDelegate.Instance.GetCharacterSkillList( OnGetCharacterSkillList, OnError, m_acntVO.AccountNo, nCharcNo );
	}

	/// <summary>
	/// The character must already be in m_charList, loaded by GetCharacterList. If it is missing
	/// the method returns without calling GetCharacterSkillListFinish, so callers waiting on that
	/// callback get nothing.
	/// </summary>
	private void OnGetCharacterSkillList( string sRslt )
	{
		string[]			arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
 
		Debug.Log("OnGetCharacterSkillList :: " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
			int				chno		= int.Parse( arrData[ii++] );
			CCharacterVO	crctr = null;

			for( int kk=0; kk<m_charList.Count; kk++ )
			{
				if( m_charList[kk].CharacterNo == chno )
				{
					crctr = m_charList[kk];
					break;
				}
			}

			if( crctr == null )
			{
				return;
			}

			int				cnt = int.Parse( arrData[ii++] );

			string[]		arrSklLst;

			// The character's skill list is replaced, not appended to, on every reply.
			crctr.SkillList.Clear();

			for( int kk=0; kk<cnt; kk++ )
			{
				arrSklLst	= arrData[ii++].Split( ServerConst.FIELD );

				crctr.SkillList.Add( MakeSkillVO( arrSklLst ) );
			}

			GetCharacterSkillListFinish( crctr );

		}
        else
        {
            Debug.Log("OnGetCharacterSkillList :: Error :: " + arrData[0] + ":" + arrData[1] );
        }
	}

	public void ContinuePlayDia()
	{
		// Sends the account number and the code 10101 through AddUseDiaTran, with OnAddUseDiaTran
		// as the callback.
		CHttpDelegate.Instance.AddUseDiaTran( OnAddUseDiaTran, OnError, m_acntVO.AccountNo, 10101 );
	}

	/// <summary>
	/// The reply holds status and account record; the account is refreshed before
	/// ContinuePlayFinish runs.
	/// </summary>
	private void OnContinuePlayDia( string sRslt )
	{
		string[]		arrData;
		int				ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
 
		Debug.Log("OnContinuePlayDia :: " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
			string[]	arrAcnt	= arrData[ii++].Split( ServerConst.FIELD );

			UpdateAccountVO( arrAcnt );

			ContinuePlayFinish();

		}
        else
        {
            Debug.Log("OnContinuePlayDia :: Error :: " + arrData[0] + ":" + arrData[1] );
        }
	}
	
    public void ChangeNickname( string sNicknm )
    {
        CHttpDelegate.Instance.ChangeNickname( OnChangeNickname, OnError, m_acntVO.AccountNo, sNicknm );
    }

    /// <summary>
    /// ChangeNicknameFinish receives the numeric status in both branches, 0 on success and the
    /// server's code otherwise. Only success refreshes the account. A non-numeric status makes
    /// int.Parse throw.
    /// </summary>
    private void OnChangeNickname( string sRslt )
    {
		string[]		arrData;
		int				ii = 0;

		arrData = sRslt.Split( ServerConst.UNIT );
 
		Debug.Log("OnChangeNickname :: " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
			string[]	arrAcnt	= arrData[ii++].Split( ServerConst.FIELD );

			UpdateAccountVO( arrAcnt );

			ChangeNicknameFinish( int.Parse( arrData[0] ) );

		}
        else
        {
			ChangeNicknameFinish( int.Parse( arrData[0] ) );

            Debug.Log("OnChangeNickname :: Error :: " + arrData[0] + ":" + arrData[1] );
        }
    }


    public void Initiate()
    {
        m_lbl.text	= "Requesting the game data...";

        CHttpDelegate.Instance.Initiate( OnInitiate, OnError );

    }

    /// <summary>
    /// Builds an RSA public key from the base64 reply: the first 256 hex characters (128 bytes) are
    /// the modulus and the rest are the exponent. It then encrypts Key, HashKey and IV,
    /// concatenated, with that key and passes the result to InitGame. Any exception stops the chain
    /// and shows up to 20 characters of its message on m_lbl.
    /// </summary>
    private void OnInitiate( string sRslt )
    {
        try
        {
            Debug.Log("OnInitiate :: ");

            byte[]		arrByte1 = Convert.FromBase64String( sRslt );
               	
		    // RSA 키 파라미터 생성
		    RSAParameters	rsaParams = new RSAParameters();		
    		rsaParams.Modulus	= CHttpDelegate.Instance.Aes.hex2Byte( CHttpDelegate.Instance.Aes.byte2Hex(arrByte1).Substring(0, 256) );
		    rsaParams.Exponent	= CHttpDelegate.Instance.Aes.hex2Byte( CHttpDelegate.Instance.Aes.byte2Hex(arrByte1).Substring(256) );
    		
		    // RSA 키 생성
		    RSACryptoServiceProvider	rsaAlg = new RSACryptoServiceProvider();
		    rsaAlg.ImportParameters(rsaParams);

		    string	    strEvn;

		    // Random.Range with ints excludes the upper bound, so the start is 0 to 10. m_sUsrId
		    // must have at least 18 characters, or Substring throws into the catch.
		    CHttpDelegate.Instance.Aes.HashKey  = m_sUsrId.Substring( UnityEngine.Random.Range(0, 11), 8 );

		    strEvn	    = (CHttpDelegate.Instance.Aes.Key + CHttpDelegate.Instance.Aes.HashKey + CHttpDelegate.Instance.Aes.IV);

		    byte[]	    arrByte2 = Encoding.UTF8.GetBytes( strEvn );

		    // RSA 암호화
		    var         encRSA = Convert.ToBase64String(rsaAlg.Encrypt( arrByte2, false ) );

		    // Turning off persistence before Clear keeps the imported key from being saved in the
		    // provider's key container.
		    rsaAlg.PersistKeyInCsp	= false;
		    rsaAlg.Clear();

            InitGame( encRSA );
        }
        catch( System.Exception e )
        {
			m_lbl.text	= e.Message.Substring(0, Math.Min(20, e.Message.Length));
        }

    }

	public void InitGame( string sKeyInfo )
	{
        m_lbl.text	= "Requesting the game account data...";

        CHttpDelegate.Instance.InitGame( OnInitGame, OnError, sKeyInfo, m_sUsrId, m_sNick, m_sPrfImg );
	}

    /// <summary>
    /// On success this builds a fresh m_acntVO. It then reads, in order, a version list, the
    /// inventory and the shop goods, and ends by starting the CheckVersion coroutine. m_json must
    /// already hold a "data" array whose first element has cash, bonus_cash, profile_image and
    /// game_nickname.
    /// </summary>
    private void OnInitGame( string sRslt )
    {
        string[]            		arrData;
		int							ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );
 
		Debug.Log("OnInitGame : " + arrData[0] );
        if( arrData[ii++] == "0" )
        {
            string[]            	arrAcnt = arrData[ii++].Split( ServerConst.FIELD );

			m_acntVO				= MakeAccountVO( arrAcnt );
			// The diamond total is taken from the JSON rather than the server record: for example,
			// cash 100 plus bonus_cash 20 gives 120.
			m_acntVO.Diamond		= int.Parse(m_json["data"][0]["cash"].ToString()) + int.Parse(m_json["data"][0]["bonus_cash"].ToString());
			m_acntVO.ProfileImage	= m_json["data"][0]["profile_image"].ToString();

			// The literal text "null" is treated the same as an empty image path, so no download
			// starts.
			if(m_acntVO.ProfileImage != string.Empty && m_acntVO.ProfileImage != "null")
			{
				StartCoroutine("DownloadProfileImage");
			}

			Debug.Log("OnInitGame :: " + m_acntVO.AccountNo + ":::" + m_acntVO.UserId );

			// 버전

			int				nCnt		= int.Parse( arrData[ii++] );

			m_verList.Clear();

			for( int kk=0; kk<nCnt; kk++ )
			{
				string	arrVer = arrData[ii++];

				m_verList.Add( arrVer );
            }

			// 아이템
			m_invenList.Clear();

			nCnt	= int.Parse( arrData[ii++] );
			for( int kk=0; kk<nCnt; kk++ )
			{
				string[]		arrInv = arrData[ii++].Split( ServerConst.FIELD );

				m_invenList.Add( MakeItemVO( arrInv ) );

			}

			if( nCnt == 0 )
			{
				ii++;
			}

			// 상점 아이템
			m_gdsList.Clear();

			nCnt	= int.Parse( arrData[ii++] );
			for( int kk=0; kk<nCnt; kk++ )
			{
				string[]		arrGds = arrData[ii++].Split( ServerConst.FIELD );

				m_gdsList.Add( MakeGoodsVO( arrGds ) );

			}


			// The scene needs an object tagged "UI Root" with a child named PanelBg, or this chain
			// throws.
			GameObject.FindWithTag( "UI Root" ).transform.Find( "PanelBg" ).gameObject.SetActive( false );


			// The nickname is pushed through m_mobblo only when it differs from the JSON's
			// game_nickname. The result comes back to UpdGameUserNickNameHandler.
			if( m_json["data"][0]["game_nickname"].ToString() != m_acntVO.Nickname )
			{
				m_mobblo.Params("obj",   "GameController");
				m_mobblo.Params("method",  "UpdGameUserNickNameHandler");
				m_mobblo.Params("data", m_acntVO.Nickname );

				m_mobblo.UpdGameUserNickName();

			}
			
            StartCoroutine( "CheckVersion" );

		}
        else if( int.Parse(arrData[0]) == -1 )
        {
			// -1이면 닉네임이 중복된것.
			DisplayErrorMessage( "Please pick something more fancy." );
        }
        else
        {
            Debug.Log("OnInitGame :: Error :: " + arrData[0] + ":" + arrData[1] );

        }
    }

	/// <summary>
	/// Target of the nickname update named in OnInitGame; the reply is ignored.
	/// </summary>
	public void UpdGameUserNickNameHandler(string sRslt)
	{

	}

    /// <summary>
    /// Joins the item codes of used fever items with ':'. For example, used codes 5 and 9 give
    /// "5:9", and none gives an empty string. Heroes and the drop list are reset before the
    /// request, so the run starts from a clean state.
    /// </summary>
    public void GetFeverAreaInfo( int nFvrCd )
    {
		string		sPsit = string.Empty;

		for( int ii=0; ii<m_fvrPssList.Count; ii++ )
		{
			if( m_fvrPssList[ii].IsUse )
			{
				if( sPsit == string.Empty )
				{
					sPsit = m_fvrPssList[ii].ItemCode.ToString();
				}
				else
				{
					sPsit += ":" + m_fvrPssList[ii].ItemCode.ToString();
				}
			}
		}

		// 히어로 초기화

		ResetHeroes();

		// 드랍 리셋
		m_fvrDropList.Clear ();

        Debug.Log("GetFeverAreaInfo : " + nFvrCd + ":" + sPsit );

        CHttpDelegate.Instance.GetFeverAreaInfo( OnGetFeverAreaInfo, OnError, m_acntVO.AccountNo, nFvrCd, sPsit );
    }

	public CFeverAreaVO			FeverArea
	{
		// Looks up the area by m_nFvrCd, which OnGetFeverAreaInfo sets from the server reply.
		get { return GetFeverArea( m_nFvrCd ); }
	}

    /// <summary>
    /// Reads the account, the fever code, monster definitions, monster placements and traps, then
    /// loads the area's scene. Definitions follow the hero scheme: more than 39 fields makes a
    /// monster, and shorter records are extra skills of the monster built last.
    /// </summary>
    private void OnGetFeverAreaInfo( string sRslt )
    {
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnGetFeverAreaInfo : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			string[]				arrAcnt = arrData[ii++].Split( ServerConst.FIELD );

			UpdateAccountVO( arrAcnt );

			m_nFvrCd			= int.Parse( arrData[ii++] );

			CFeverAreaVO			fvrarea = GetFeverArea( m_nFvrCd );

			#region 몬스터 로딩
			List<CMonsterVO>		mstrList = new List<CMonsterVO>();

			int cnt				= int.Parse( arrData[ii++] );

			CMonsterVO				mstr = null;

			for( int kk=0; kk<cnt; kk++ )
			{
				string[]			arrMstr = arrData[ii++].Split( ServerConst.FIELD );

				if( arrMstr.Length > 39 )
				{
					mstr = MakeMonsterVO( arrMstr );

					mstrList.Add( mstr );

					// A positive field 36 means the first skill is inlined in fields 36 through
					// 60, so such a record needs at least 61 fields for Array.Copy.
					if( int.Parse( arrMstr[36] ) > 0 )
					{
						string[] arrNew = new string[25];
						Array.Copy( arrMstr, 36, arrNew, 0, 25 );

						mstr.SkillList.Add( MakeSkillVO( arrNew ) ) ;
					}
				}
				else
				{
					mstr.SkillList.Add( MakeSkillVO( arrMstr ) ) ;

				}
			}

			#endregion
			
			#region 몬스터 설치
			// Each placement gives a monster code in field 0, a position in fields 2–4 and a
			// rotation in fields 5–7. This section skips one empty slot when its count is zero;
			// the definition section does not.
			cnt				= int.Parse( arrData[ii++] );

			fvrarea.MonsterList.Clear();

			for( int kk=0; kk<cnt; kk++ )
			{
				string[]			arrIns = arrData[ii++].Split( ServerConst.FIELD );

				// Each placement gets the object returned by Clone, and the position and rotation
				// are then set on that object.
				CMonsterVO			clone = GetMonster( mstrList, int.Parse( arrIns[0] ) ).Clone();

				fvrarea.MonsterList.Add( clone );

				clone.Position	= new Vector3( float.Parse( arrIns[2] ), float.Parse( arrIns[3] ), float.Parse( arrIns[4] ) );
				clone.Rotation	= new Vector3( float.Parse( arrIns[5] ), float.Parse( arrIns[6] ), float.Parse( arrIns[7] ) );
			}

			if( cnt == 0 )
			{
				ii++;
			}
			#endregion

			#region 함정 설치
			cnt				= int.Parse( arrData[ii++] );

			fvrarea.TrapList.Clear();

			for( int kk=0; kk<cnt; kk++ )
			{
				string[]			arrTrap = arrData[ii++].Split( ServerConst.FIELD );

				fvrarea.TrapList.Add( MakeTrapVO( arrTrap ) );
			}
			#endregion

			// The scene loads only after the monster and trap lists are filled, so the new scene
			// can read them through FeverArea.
			StartCoroutine( "LoadLevelAsync", fvrarea.SceneName );
		}
		else
		{
			Debug.Log("OnGetFeverAreaInfo :: Error :: " + arrData[0] + ":" + arrData[1] );

		}
    }

    /// <summary>
    /// Joins the drop list with ':' in list order, for example drops 3, 7 and 7 give "3:7:7", and
    /// sends it with the area code and the play time.
    /// </summary>
    public void SaveFeverArea( int nFvrCd, float fTime )
    {
		string				sitems = string.Empty;


		for( int kk=0; kk<m_fvrDropList.Count; kk++ )
		{
			if( sitems == string.Empty )
			{
				sitems += m_fvrDropList[kk].ToString();
			}
			else
			{
				sitems += ":" + m_fvrDropList[kk].ToString();

			}
		}

        Debug.Log("SaveFeverArea : " + fTime + "://///items -> " + sitems );

        CHttpDelegate.Instance.SaveFeverArea( OnSaveFeverArea, OnError, m_acntVO.AccountNo, nFvrCd, fTime, sitems );
    }

	/// <summary>
	/// Reads a result code, the full inventory (skipping one slot when it is empty), then up to
	/// three new item codes. More than three would overrun sNewItemCd, and unused slots stay as
	/// empty strings.
	/// </summary>
	private void OnSaveFeverArea( string sRslt )
	{
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnGetFeverAreaInfo : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			int				rslt	= int.Parse( arrData[ii++] );

			// 아이템 보상받기
			int				cnt		= int.Parse( arrData[ii++] );
			string[]		arrItem;

			m_invenList.Clear();

			for( int kk=0; kk<cnt; kk++ )
			{
				arrItem	= arrData[ii++].Split( ServerConst.FIELD );

				m_invenList.Add( MakeItemVO( arrItem ) );
			}

			if( cnt == 0 )
			{
				ii++;
			}

			string[]			sNewItemCd = new string[3] { string.Empty, string.Empty, string.Empty };

			cnt	= int.Parse( arrData[ii++] );

			for( int kk=0; kk<cnt; kk++ )
			{
				sNewItemCd[kk]	= arrData[ii++];
			}
				
			//처리
			SaveFeverAreaFinish( rslt, sNewItemCd );
		}
		else
		{
			Debug.Log("OnGetFeverAreaInfo :: Error :: " + arrData[0] + ":" + arrData[1] );

		}
	}

    public void GetFeverFirstRanker( int nFvrCd )
    {
        CHttpDelegate.Instance.GetFeverFirstRanker( OnGetFeverFirstRanker, OnError, m_acntVO.AccountNo, nFvrCd );
    }

	/// <summary>
	/// The ranker entries are passed on as raw strings, not split into fields.
	/// </summary>
	private void OnGetFeverFirstRanker( string sRslt )
	{
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnGetFeverFirstRanker : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			int				cnt	= int.Parse( arrData[ii++] );
			List<string>	lstFvrRnk = new List<string>();

			for( int kk=0; kk<cnt; kk++ )
			{
				lstFvrRnk.Add( arrData[ii++] );
			}

			GetFeverFirstRankerFinish( lstFvrRnk );
		}
		else
		{
			Debug.Log("OnGetFeverFirstRanker :: Error :: " + arrData[0] + ":" + arrData[1] );
		}
	}

    public void GetSPointTodayCount( int nDv )
    {
        CHttpDelegate.Instance.GetSPointTodayCount( OnGetSPointTodayCount, OnError, m_acntVO.AccountNo, nDv );
    }

	/// <summary>
	/// The reply carries the type value, the count, a type string and an amount, all passed
	/// straight to SPointFinish.
	/// </summary>
	private void OnGetSPointTodayCount( string sRslt )
	{
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnGetSPointTodayCount : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			int				nDv		= int.Parse( arrData[ii++] );
			int				nCnt	= int.Parse( arrData[ii++] );
			string			sType	= arrData[ii++];
			int				nAmt	= int.Parse( arrData[ii++] );

			SPointFinish( nDv, nCnt, sType, nAmt );

       }
		else
		{
			Debug.Log("OnGetSPointTodayCount :: Error :: " + arrData[0] + ":" + arrData[1] );
		}
    }

	/// <summary>
	/// Target of the invite request named in AddSPoint; the reply is ignored.
	/// </summary>
	private void InviteFriendHandler( string sRslt )
	{
		
	}

    /// <summary>
    /// When nDv is 2, a friend invite naming sRUsrId is also sent through m_mobblo. It goes out
    /// before, and independently of, the server call below, which is made for every nDv.
    /// </summary>
    public void AddSPoint( string sRUsrId, int nDv )
    {

		if(nDv == 2)
		{
			m_mobblo.Params("obj",  "GameController");
			m_mobblo.Params("method",  "InviteFriendHandler");
			m_mobblo.Params("type", "mobblo");
			m_mobblo.Params("id", sRUsrId);
			
			m_mobblo.InviteFriend();		
		}

		CHttpDelegate.Instance.AddSPoint( OnAddSPoint, OnError, m_acntVO.AccountNo, sRUsrId, nDv );
    }

	/// <summary>
	/// On success the second argument to AddSPointFinish is 0 and the account is refreshed first.
	/// On failure the status code goes in that slot and field 1 is read as the type value, so
	/// failure replies need a numeric second field.
	/// </summary>
	private void OnAddSPoint( string sRslt )
	{
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnAddSPoint : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			int				nDv		= int.Parse( arrData[ii++] );
			int				nCnt	= int.Parse( arrData[ii++] );
			string			sType	= arrData[ii++];
			int				nAmt	= int.Parse( arrData[ii++] );

			string[]		arrAcnt	= arrData[ii++].Split( ServerConst.FIELD );

			UpdateAccountVO( arrAcnt );

			AddSPointFinish( nDv, 0, nCnt, sType, nAmt );

			UpdateResource();
		}
		else
		{
			AddSPointFinish( int.Parse( arrData[1] ), int.Parse( arrData[0] ), 0, string.Empty, 0 );
		}
	}

    public void GetAccountAchieveList()
    {
        CHttpDelegate.Instance.GetAccountAchieveList( OnGetAccountAchieveList, OnError, m_acntVO.AccountNo );
    }

	/// <summary>
	/// The reply holds the achievement point value and then the achievement records; both are
	/// passed to the finish method together.
	/// </summary>
	private void OnGetAccountAchieveList( string sRslt )
	{
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnGetAccountAchieveList : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			int				nPnt	= int.Parse( arrData[ii++] );
			int				nCnt	= int.Parse( arrData[ii++] );

			List<CAchieveVO>	achvLst = new List<CAchieveVO>();

			for( int kk=0; kk<nCnt; kk++ )
			{
				string[]		arrAchv	= arrData[ii++].Split( ServerConst.FIELD );

				achvLst.Add( MakeAchieveVO( arrAchv ) );
			}

			GetAccountAchieveListFinish( achvLst, nPnt );
		}
		else
		{
			Debug.Log("OnGetAccountAchieveList :: Error :: " + arrData[0] + ":" + arrData[1] );
		}
	}

    public void ReceiveAchieveRewards( int nAchvNo )
    {
        CHttpDelegate.Instance.ReceiveAchieveRewards( OnReceiveAchieveRewards, OnError, m_acntVO.AccountNo, nAchvNo, m_sKey );
    }

	/// <summary>
	/// The reply holds the account, a diamond total and the updated achievement list. As in
	/// OnReceiveItems, only a positive diamond value overwrites the balance.
	/// </summary>
	private void OnReceiveAchieveRewards( string sRslt )
	{
        string[]            arrData;
		int					ii = 0;

        arrData = sRslt.Split( ServerConst.UNIT );

        Debug.Log("OnReceiveAchieveRewards : " + arrData[0] );

		if( arrData[ii++] == "0" )
		{
			string[]			arrAcnt = arrData[ii++].Split( ServerConst.FIELD );

			UpdateAccountVO( arrAcnt );

			int nDa		= int.Parse( arrData[ii++] );

			// 다이아몬드 충전 받기
			if( nDa > 0 )
			{
				m_acntVO.Diamond	= nDa;
			}
			
			int				nCnt	= int.Parse( arrData[ii++] );

			List<CAchieveVO>	achvLst = new List<CAchieveVO>();

			for( int kk=0; kk<nCnt; kk++ )
			{
				string[]		arrAchv	= arrData[ii++].Split( ServerConst.FIELD );

				achvLst.Add( MakeAchieveVO( arrAchv ) );
			}

			ReceiveAccountAchieveRewardsFinish( achvLst );

			UpdateResource();
		}
		else
		{
			Debug.Log("OnReceiveAchieveRewards :: Error :: " + arrData[0] + ":" + arrData[1] );
		}
	}

    public void GetAccountAchieveRewardsCount()
    {
		//USER전용 프로필 페이지로 들어갔을 때 업적 보상 갯수를 조회하면 로딩이 완료되지 않으면서 진행되지 않는 문제 해결
		if( Application.loadedLevelName == "main" && m_nScn == 0 )
		{
	        CHttpDelegate.Instance.GetAccountAchieveRewardsCount( OnGetAccountAchieveRewardsCount, OnError, m_acntVO.AccountNo );
		}
    }

	private void OnGetAccountAchieveRewardsCount( string sRslt )
	{

		//USER전용 프로필 페이지로 들어갔을 때 업적 보상 갯수를 조회하면 로딩이 완료되지 않으면서 진행되지 않는 문제 해결
		if( Application.loadedLevelName == "main" && m_nScn == 0 )
		{
	        string[]            arrData;
			int					ii = 0;

	        arrData = sRslt.Split( ServerConst.UNIT );

	        Debug.Log("OnReceiveAchieveRewards : " + arrData[0] );

			if( arrData[ii++] == "0" )
			{
				int				nAchCnt	= int.Parse( arrData[ii++] );

				GetAccountAchieveRewardsCountFinish( nAchCnt );
			}
			else
			{
				Debug.Log("OnReceiveAchieveRewards :: Error :: " + arrData[0] + ":" + arrData[1] );
			}
		}
	}

    /// <summary>
    /// Mirrors GetFeverAreaInfo for defense areas: it joins the used item codes with ':', resets
    /// m_nCrtCnt, the heroes and the defense drop list, and sends the request.
    /// </summary>
    public void GetDefenseAreaInfo( int nDefCd )
    {
		string		sPsit = string.Empty;

		for( int ii=0; ii<m_defPssList.Count; ii++ )
		{
			if( m_defPssList[ii].IsUse )
			{	
				if( sPsit == string.Empty )
				{
					sPsit = m_defPssList[ii].ItemCode.ToString();
				}
				else
				{
					sPsit += ":" + m_defPssList[ii].ItemCode.ToString();
				}
			}
		}

		m_nCrtCnt	= 0;

		// 히어로 초기화

		ResetHeroes();

		m_defDropList.Clear ();

        Debug.Log("GetDefenseAreaInfo : " + nDefCd + ":" + sPsit );

        CHttpDelegate.Instance.GetDefenseAreaInfo( OnGetDefenseAreaInfo, OnError, m_acntVO.AccountNo, nDefCd, sPsit );
    }

	/// <summary>
	/// Looks up the area by the m_nDefCd field.
	/// </summary>
	public CDefenseAreaVO			DefenseArea
	{
		get { return GetDefenseArea( m_nDefCd ); }
	}
}
