using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace SolnoNex
{
    public class Game
    {
        #region Singletion
        private static volatile Game mInstance;
        private static object mSyncRoot = new object();

        public static Game Instance
        {
            get
            {
                if (mInstance == null)
                {
                    lock (mSyncRoot)
                    {
                        if (mInstance == null)
                            mInstance = new Game();
                    }
                }

                return mInstance;
            }
        }
        #endregion

        private string mGDKApiUrl = "https://api.sdk.gameportal.example/GDKApi.ashx";
        private string mSDKApiUrl = "https://api.sdk.gameportal.example/SDKApi.ashx";

        /// <summary>
        /// 서버 요청 파라미터
        /// </summary>
        private static Dictionary<string, string> mDicParam = new Dictionary<string, string>();

        bool mIsEditor = true;

        string mGcd;

        AndroidJavaObject mAndroidObj;

        bool isInitializecheck;

        /// <summary>
        /// Android OS에 메시지 전송
        /// </summary>
        /// <param name="sCmd">명령 문자</param>
        private void SendMsg(string sCmd)
        {
            if (!mIsEditor)
            {
                if (mDicParam.ContainsKey("muid"))
                {
                    mDicParam.Remove("muid");
                }
                if (mDicParam.ContainsKey("key"))
                {
                    mDicParam.Remove("key");
                }
                mAndroidObj.Call("SendMsg", sCmd, ComUtil.GetParamJSONString(mDicParam));
                
                ClearExtra();
            }
            else
            {
                string objName = "";
                string methodName = "";
                if (mDicParam.ContainsKey("obj")) //메소드 결과 반환 처리를 위해서 유니티 GameObject 이름, 메서드 이름을 추출한다.
                {
                    objName = mDicParam["obj"];
                    methodName = mDicParam["method"];
                    mDicParam.Remove("obj");
                    mDicParam.Remove("method");
                }

                string result = "";
                switch (sCmd)
                {
                    case "GetGameCashItemList":
                    case "GetGameInfo":
                        {
                            bool isPreinput = addMuid();

                            setServerParams(sCmd);
                            result = GetApiResult(mGDKApiUrl);

                            if (isPreinput)
                            {
                                mDicParam.Remove("muid");
                                mDicParam.Remove("key");
                            }
                        }
                        break;
                    case "GetGameEnvironment":
                        {
                            bool isPreinput = addMuid();
                            if (!mDicParam.ContainsKey("gcd"))
                            {
                                mDicParam.Add("gcd", mGcd);
                            }
                            if (!mDicParam.ContainsKey("code"))
                            {
                                mDicParam.Add("code", "1.3.1");
                            }
                            // 서버에서 식별자, 클라이언트 버전 nullcheck
                            Params("platform", "android");

                            setServerParams(sCmd);
                            result = GetApiResult("https://api.gameportal.example/GDKApi.ashx");

                            if (isPreinput)
                            {
                                mDicParam.Remove("muid");
                                mDicParam.Remove("key");
                            }  
                        }
                        break;
                    case "AddUserFriend":
                        {
                            setServerParams(sCmd);
                            result = GetApiResult(mSDKApiUrl);
                        }
                        break;
                    case "Initialize":
                        ComUtil.Log("(EditorMode)Initialize : 에디터 모드입니다.");
                        break;
                    case "InitializeCheck":
                        ComUtil.Log("(EditorMode)InitializeCheck : 에디터 모드입니다.");
                        break;
                    case "Login":
                        ComUtil.Log("(EditorMode)Login : 에디터 모드입니다. muid와 key를 직접 등록하세요.");
                        break;
                    case "Logout":
                        {
                            result = "";
                            // 로그아웃시 키값 삭제
                            mDicParam.Remove("muid");
                            mDicParam.Remove("key");
                            ComUtil.Log("(EditorMode)Logout : 에디터 모드입니다. 로그아웃 되었습니다.");
                        }
                        break;
                    case "ShowTelmelin":
                        ComUtil.Log("(EditorMode)ShowTelmelin : 에디터 모드입니다. 포털을 표시할 수 없습니다.");
                        break;
                    case "ShowGameBanner":
                        ComUtil.Log("(EditorMode)ShowGameBanner : 에디터 모드입니다. 게임배너를 표시할 수 없습니다.");
                        break;
                    case "ShowInviteEvent":
                        ComUtil.Log("(EditorMode)ShowInviteEvent : 에디터 모드입니다. 친구초대를 표시할 수 없습니다.");
                        break;
                    case "ShowWebView":
                        ComUtil.Log("(EditorMode)ShowWebView : 에디터 모드입니다. 웹뷰를 표시할 수 없습니다.");
                        break;
                    case "Purchase":
                        ComUtil.Log("(EditorMode)Purchase : 에디터 모드입니다.");
                        break;
                    case "ShowReview":
                        ComUtil.Log("(EditorMode)ShowReview : 에디터 모드입니다.");
                        break;
                    case "SetReceiveNoti":
                        return;
                    case "CheckGameStatus":
                        result = "{\"result\":\"1\",\"message\":\"success\",\"data\":\"0\"}";
                        break;
                    case "SetGameEnvironment":
                        result = "{\"result\":\"1\",\"message\":\"success\",\"data\":\"\"}";
                        break;
                    case "InitSDK":
                        {
                            if (mDicParam.ContainsKey("gcd"))
                            {
                                // 오브젝트로 전달받은 Gcd 파라미터 저장(에디터에선 초기화 체크가 서버로부터 이루어지지 않으므로 여기서 처리)
                                mGcd = mDicParam["gcd"].ToString();
                            }
                            ComUtil.Log("(EditorMode)InitSDK : 초기화 완료");
                        }
                        return;
                    case "SetNetworkListener":
                        ComUtil.Log("(EditorMode)SetNetworkListener : 에디터 모드입니다. 등록할 수 없습니다.");
                        break;
                    default:
                        {
                            setServerParams(sCmd);
                            result = GetApiResult(mGDKApiUrl);
                        }
                        break;
                }

                ComUtil.Log("Send Complete! ObjName:" + objName + ", MethodName:" + methodName);
                GameObject.Find(objName).SendMessage(methodName, result);
            }
        }

        /// <summary>
        /// 서버 요청 파미터 세팅
        /// </summary>
        /// <param name="sCmd">명령 문자</param>
        private void setServerParams(string sCmd)
        {
            Params("cmd", sCmd);

            long timestamp = DateTime.Now.Ticks;
            Params("timestamp", "" + timestamp);

            string checksum = ComUtil.GetSecret(mDicParam);
            Params("checksum", checksum);
        }


        /// <summary>
        /// muid, key 가 null 인 경우 동일한 값을 입력(cmd=Login, cmd=SendGameConLog, cmd=AddUserFriend 는 제외 - 이들은 muid, key가 서버요청 결과로 채워짐)
        /// </summary>
        /// <returns></returns>
        private bool addMuid()
        {
            bool isAdd = false;
            // muid 가 null 인 경우 임의값을 추가
            if (!mDicParam.ContainsKey("muid"))
            {
                isAdd = true;
                mDicParam.Add("muid", "YOUR_TEST_MUID");
            }
            // key 가 null 인 경우 임의값을 추가
            if (!mDicParam.ContainsKey("key"))
            {
                mDicParam.Add("key", "YOUR_TEST_KEY");
            }
            return isAdd;
        }

        /// <summary>
        /// 서버 결과 문자열 조회
        /// </summary>
        /// <param name="sUrl">주소</param>
        /// <returns></returns>
        private string GetApiResult(string sUrl)
        {
            // cmd 가 null 인 경우
            if (!mDicParam.ContainsKey("cmd") || mDicParam["cmd"] == "")
            {
                return Define.RTN_PARAMETER_ERROR_STR;
            }
            // gcd 가 null 인 경우
            if (!mDicParam.ContainsKey("gcd") || mDicParam["gcd"] == "")
            {
                return Define.RTN_PARAMETER_ERROR_STR;
            }
            // muid 가 null 인 경우
            if (!mDicParam.ContainsKey("muid") || mDicParam["muid"] == "")
            {
                return Define.RTN_PARAMETER_ERROR_STR;
            }
            // key 가 null 인 경우
            if (!mDicParam.ContainsKey("key") || mDicParam["key"] == "")
            {
                return Define.RTN_PARAMETER_ERROR_STR;
            }


            long timestamp = DateTime.Now.Ticks;
            Params("timestamp", "" + timestamp);

            string checksum = ComUtil.GetSecret(mDicParam);
            Params("checksum", checksum);

            string parame = ComUtil.GetParamString(mDicParam);
            string result = ComUtil.GetHtmlResult(sUrl, parame);

            ComUtil.Log(string.Format("result:{0}", result));

            ClearExtra();

            return result;
        }

        /// <summary>
        /// 서버 파라미터 정보 모두 초기화
        /// </summary>
        private void Clear()
        {
            mDicParam.Clear();
        }

        /// <summary>
        /// 서버 결과 파라미터 정보 모두 초기화(단, gcd, muid, key 값은 보존)
        /// </summary>
        private void ClearExtra()
        {
            string strTGcd = "";
            string strTMuid = "";
            string strTKey = "";
            if (mDicParam.ContainsKey("gcd") && mDicParam["gcd"] != "")
            {
                strTGcd = mDicParam["gcd"];
            }
            if (mDicParam.ContainsKey("muid") && mDicParam["muid"] != "")
            {
                strTMuid = mDicParam["muid"];
            }
            if (mDicParam.ContainsKey("key") && mDicParam["key"] != "")
            {
                strTKey = mDicParam["key"];
            }
            mDicParam.Clear();
            Params("gcd", strTGcd);
            Params("muid", strTMuid);
            Params("key", strTKey);
        }

        /// <summary>
        /// 안드로이드 Java 객체(UnityPlayer 로부터 획득한 currentActivity) 생성
        /// </summary>
        private void initAndroid()
        {
            if (!mIsEditor)
            {
                if (mAndroidObj == null)
                {
                    AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    mAndroidObj = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
        }

        /// <summary>
        /// 명령 전송 전 서버 요청 파라미터 설정
        /// </summary>
        /// <param name="sKey">key 값</param>
        /// <param name="sValue">Value 값</param>
        public void Params(string sKey, string sValue)
        {
            if (mDicParam.ContainsKey(sKey))
            {
                mDicParam[sKey] = sValue;
            }
            else
            {
                mDicParam.Add(sKey, sValue);
            }
        }

        /// <summary>
        /// SDK 초기 설정 및 모드 설정[실행 환경에 따라 커맨드 처리방식이 다름]
        /// </summary>
        /// <param name="editormode">에디터모드여부(true : 에디터모드, false : 일반모드)</param>
        public void InitSDK(bool editormode)
        {
            mIsEditor = editormode;
            initAndroid();

            SendMsg("InitSDK");
        }

        /// <summary>
        /// 게임 환경 정보 초기화[StatusCode 모드 변경시, 1,4 Environment 는 초기화되지 않음(서버 설정에 의함)]
        /// </summary>
        public void GetGameEnvironment()
        {
            SendMsg("GetGameEnvironment");
        }

        /// <summary>
        /// 동적으로 서버형태 변경(InitSDK 호출 이전에 수행되어야 함)
        /// </summary>
        public void SetGameEnvironment()
        {
            if (mDicParam.ContainsKey("type"))
            {
                switch (mDicParam["type"].ToString())
                {
                    case "LIVE": // 배포모드
                        mGDKApiUrl = "https://api.gameportal.example/GDKApi.ashx";
                        mSDKApiUrl = "https://api.gameportal.example/SDKApi.ashx";
                        break;
                    case "DEV": // 개발모드
                    case "STG": // 스테이지 모드
                    default: // 그 외의 환경변수(Type)인 경우 STG 모드로 셋팅
                        mGDKApiUrl = "https://api.sdk.gameportal.example/GDKApi.ashx";
                        mSDKApiUrl = "https://api.sdk.gameportal.example/SDKApi.ashx";
                        break;
                }
            }

            SendMsg("SetGameEnvironment");
        }

        /// <summary>
        /// 게임정보 획득
        /// </summary>
        public void GetGameInfo()
        {
            SendMsg("GetGameInfo");
        }

        /// <summary>
        /// 초기화 체크[실행 환경에 따라 커맨드 처리방식이 다름. 한번이라도 호출을 성공한경우 그 이후 호출시에는 실행환경에 관계없이 무조건 수행됨(에디터 모드, 일반모드 분기 이전에 호출됨)]
        /// </summary>
        /// <param name="editormode">에디터모드여부(true : 에디터모드, false : 일반모드)</param>
        public void InitializeCheck(bool editormode)
        {
            mIsEditor = editormode;

            if (isInitializecheck)
            {
                GameObject.Find(mDicParam["obj"]).SendMessage(mDicParam["method"], "");
                return;
            }

            initAndroid();

            isInitializecheck = true;   

            SendMsg("InitializeCheck");
        }

        /// <summary>
        /// 초기화 (InitializeCheck 이후 호출, 실행 환경에 따라 커맨드 처리방식이 다름)
        /// </summary>
        /// <param name="editormode">에디터모드여부(true : 에디터모드, false : 일반모드)</param>
        public void Initialize(bool editormode)
        {
            mIsEditor = editormode;
            initAndroid();
            
            SendMsg("Initialize");
        }

        /// <summary>
        /// 로그인[muid, key 를 다시 셋팅해야함]
        /// </summary>
        public void Login()
        {
            SendMsg("Login");
        }

        /// <summary>
        /// 로그아웃
        /// </summary>
        public void Logout()
        {
            SendMsg("Logout");
        }

        /// <summary>
        /// 포털 화면 표시
        /// </summary>
        public void ShowTelmelin()
        {
            SendMsg("ShowTelmelin");
        }

        /// <summary>
        /// 게임 로그인 정보 전송
        /// </summary>
        public void GameLogin()
        {
            SendMsg("GameLogin");
        }

        /// <summary>
        /// 게임배너 화면 표시
        /// </summary>
        public void ShowGameBanner()
        {
            SendMsg("ShowGameBanner");
        }

        /// <summary>
        /// 이벤트 화면 표시
        /// </summary>
        public void ShowInviteEvent()
        {
            SendMsg("ShowInviteEvent");
        }

        /// <summary>
        /// 특정 Url 로 연결
        /// </summary>
        /// <param name="sUrl">이동할 Url</param>
        public void ShowWebView(string sUrl)
        {
            Params("data", sUrl);
            SendMsg("ShowWebView");
        }

        /// <summary>
        /// 종료 팝업 표시
        /// </summary>
        public void ShowExitDialog()
        {
            SendMsg("ShowExitDialog");
        }

        /// <summary>
        /// 리뷰 화면 표시
        /// </summary>
        public void ShowReview()
        {
            SendMsg("ShowReview");
        }

        /// <summary>
        /// 게임유저 정보 조회
        /// </summary>
        public void GetGameUserInfo()
        {
            SendMsg("GetGameUserInfo");
        }

        /// <summary>
        /// 앱 개수만큼 기록 전송된 게임컨텐츠기록 획득
        /// </summary>
        public void GetGameContentResultList()
        {
            if (!mDicParam.ContainsKey("count")) Params("count", "");
            if (!mDicParam.ContainsKey("type")) Params("type", "");
            SendMsg("GetGameContentResultList");
        }
        
        /// <summary>
        /// 게임컨텐츠기록 기록
        /// </summary>
        public void AddGameContentResult()
        {
            SendMsg("AddGameContentResult");
        }

        /// <summary>
        /// 게임친구목록 획득
        /// </summary>
        public void GetGameUserFriend()
        {
            SendMsg("GetGameUserFriend");
        }
        
        /// <summary>
        /// 카카오톡 초대
        /// </summary>
        public void InviteFriend()
        {
            SendMsg("InviteFriend");
        }
        
        /// <summary>
        /// 게임유저 추가정보
        /// </summary>
        public void AddUserFriend()
        {
            SendMsg("AddUserFriend");
        }
        
        /// <summary>
        /// 게임유저포인트 획득
        /// </summary>
        public void GetGamePlayPoint()
        {
            SendMsg("GetGamePlayPoint");
        }
        
        /// <summary>
        /// 게임유저포인트 업데이트
        /// </summary>
        public void UpdGamePlayPoint()
        {
            SendMsg("UpdGamePlayPoint");
        }
        
        /// <summary>
        /// 게임유저 최고포인트 업데이트
        /// </summary>
        public void UpdGameUserPlaypointMax()
        {
            SendMsg("UpdGameUserPlaypointMax");
        }
        
        /// <summary>
        /// 게임메세지 획득
        /// </summary>
        public void GetGameMessage()
        {
            SendMsg("GetGameMessage");
        }
        
        /// <summary>
        /// 게임메세지 개수 획득
        /// </summary>
        public void GetGameMessageCount()
        {
            SendMsg("GetGameMessageCount");
        }
        
        /// <summary>
        /// 게임메세지 포인트 보내기
        /// </summary>
        public void SendPlaypoint()
        {
            SendMsg("SendPlaypoint");
        }
        
        /// <summary>
        /// 게임메세지 포인트 요청보기
        /// </summary>
        public void SendPlaypointRequest()
        {
            SendMsg("SendPlaypointRequest");
        }        
        
        /// <summary>
        /// 게임메세지 포인트 받기
        /// </summary>
        public void ReceiveGameMessage()
        {
            SendMsg("ReceiveGameMessage");
        }
        
        /// <summary>
        /// 마지막 게임메세지 포인트를 보낸 시간 획득
        /// </summary>
        public void GetSendPlayPointCount()
        {
            SendMsg("GetSendPlayPointCount");
        }
        
        /// <summary>
        /// 게임포인트 구매
        /// </summary>
        public void BuyGamePlayPoint()
        {
            SendMsg("BuyGamePlayPoint");
        }
        
        /// <summary>
        /// 게임 캐시아이템 목록 획득
        /// </summary>
        public void GetGameCashItemList()
        {
            SendMsg("GetGameCashItemList");
        }
        
        /// <summary>
        /// 게임유저 캐시 업데이트
        /// </summary>
        public void UpdGameUserCash()
        {
            SendMsg("UpdGameUserCash");
        }

        /// <summary>
        /// 게임 초대이벤트 정보 조회
        /// </summary>
        public void GetInviteEventInfo()
        {
            SendMsg("GetInviteEventInfo");
        }
        
        /// <summary>
        /// 게임 초대이벤트 완료
        /// </summary>
        public void GetInviteEvent()
        {
            SendMsg("GetInviteEvent");
        }
        
        /// <summary>
        /// 게임 상품 구매
        /// </summary>
        public void Purchase()
        {
            SendMsg("Purchase");
        }
        
        /// <summary>
        /// 게임 출석 이벤트
        /// </summary>
        public void AttendEvent()
        {
            SendMsg("AttendEvent");
        }
        
        /// <summary>
        /// 게임유저 노티수신여부 업데이트
        /// </summary>
        public void UpdGameUserNotiRcvYn()
        {
            SendMsg("UpdGameUserNotiRcvYn");
        }

        /// <summary>
        /// 앱 재시작
        /// </summary>
        public void RestartApp()
        {
            SendMsg("RestartApp");
        }
        
        /// <summary>
        /// 게임 사용자 노티피케이션
        /// </summary>
        public void SendGameUserNoti()
        {
            SendMsg("SendGameUserNoti");
        }

        /// <summary>
        /// GCM 노티피케이션 수신에 대한 사용자 설정 구현(일시정지 복귀시 호출)
        /// </summary>
        /// <param name="bRecieve">수신여부(true:수신함, false:수신하지 않음)</param>
        public void SetReceiveNoti(bool bRecieve)
        {
            if (bRecieve) 
            {
                Params("data", "Y");
            }
            else
            {
                Params("data", "N");
            }
            SendMsg("SetReceiveNoti");
        }

        /// <summary>
        /// 노티피케이션 수신여부 구함(현재 설정값 반환)
        /// </summary>
        /// <returns>설정수신여부(true:수신함, false:수신하지 않음)</returns>
        public bool GetReceiveNoti()
        {
            if (!mIsEditor)
            {
                return mAndroidObj.Call<bool>("SendMsgBool", "GetReceiveNoti", ComUtil.GetParamJSONString(mDicParam));
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 게임 상태조회(어드민 툴에서 클라이언트 점검여부 확인)
        /// </summary>
        public void CheckGameStatus()
        {
            SendMsg("CheckGameStatus");
        }

        /// <summary>
        /// 네트워크 리스너 등록(네트워크 상태 변경시 유니티 SendMessage 호출됨)
        /// </summary>
        public void SetNetworkListener()
        {
            SendMsg("SetNetworkListener");
        }

        /// <summary>
        /// 포털에서 게임 닉네임 변경 후 UpdGameUserNickName에서 SDK 내에 유지중인 캐싱 세션을 초기화
        /// </summary>
        public void UpdGameUserNickName()
        {
            SendMsg("UpdGameUserNickName");
        }
        
        /// <summary>
        /// sCmd 값에 따라 실행 SendMsg() 진입점
        /// </summary>
        /// <param name="methodname">sCmd 값</param>
        public void Invoke(string methodname)
        {
            SendMsg(methodname);
        }

    }
}
