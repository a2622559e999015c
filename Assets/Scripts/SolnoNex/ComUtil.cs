using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace SolnoNex
{
    /// <summary>
    /// Telmelin API 내부 처리
    /// </summary>
    internal class ComUtil
    {
        /// <summary>
        /// 로그 함수
        /// </summary>
        /// <param name="msg">추가할 메시지</param>
        public static void Log(string msg)
        {
            Debug.Log(string.Format("[Telmelin]{0}",msg));
        }

        /// <summary>
        /// 서버 요청 파라미터 JSON 문자열
        /// </summary>
        /// <param name="dicParam">서버 요청 파라미터</param>
        /// <returns>서버 요청 파라미터 JSON 문자열</returns>
        public static string GetParamJSONString(Dictionary<string, string> dicParam)
        {
            JsonData jData = JsonMapper.ToJson(dicParam);
            return jData.ToString();
        }

        /// <summary>
        /// 서버 요청 파라미터 문자열
        /// </summary>
        /// <param name="dicParam">서버 요청 파라미터</param>
        /// <returns>서버 요청 파라미터 문자열</returns>
        public static string GetParamString(Dictionary<string, string> dicParam)
        {
            StringBuilder param = new StringBuilder();

            foreach (KeyValuePair<string, string> item in dicParam)
            {
                if (param.Length > 0)
                {
                    param.Append("&");
                }
                param.Append(item.Key + "=" + item.Value);
            }

            return param.ToString();
        }

        /// <summary>
        /// 서버 動 Secret 구함(cmd,gcd,muid,key,timestamp)
        /// </summary>
        /// <param name="dicParam">서버 요청 파라미터</param>
        /// <returns>Secret</returns>
        public static string GetSecret(Dictionary<string, string> dicParam)
        {
            StringBuilder strSrc = new StringBuilder();
            strSrc.Append(dicParam["cmd"]);
            strSrc.Append(",");
            strSrc.Append(dicParam["gcd"]);
            strSrc.Append(",");
            strSrc.Append(dicParam["muid"]);
            strSrc.Append(",");
            strSrc.Append(dicParam["key"]);
            strSrc.Append(",");
            strSrc.Append(dicParam["timestamp"]);

            return MD5Hash(strSrc.ToString());  
        }

        /// <summary>
        /// MD5 해쉬 변경
        /// </summary>
        /// <param name="str">변경하고자 하는 단어</param>
        /// <returns>변경된 단어</returns>
        private static string MD5Hash(string str)
        {
            StringBuilder sBuilder = new StringBuilder();

            var bytes = Encoding.UTF8.GetBytes(str);
            var hashBytes = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(bytes);
            for (int i = 1; i < hashBytes.Length; i++)
                sBuilder.Append(hashBytes[i].ToString("X2"));

            return sBuilder.ToString();
        }

        /// <summary>
        /// URL 문자열 구함(params 가 null 인 경우 GET 방식, null 이 아닌 경우 POST 방식)
        /// </summary>
        /// <param name="sUrl">URL 주소</param>
        /// <param name="sPara">URL 파라미터</param>
        /// <returns>서버에서 조회된 문자열</returns>
        public static string GetHtmlResult(string sUrl, string sPara)
        {
            System.Net.WebRequest wr = null;
            Stream stmWriteReq = null;
            Stream stmReadReq = null;
            StreamReader stmReader = null;
            System.Text.Encoding encReq = null;

            byte[] byteReq = null;

            string method = "";

            string strRst = "";

            try
            {
                if (sPara == null)
                {
                    method = "GET";
                }
                else
                {
                    method = "POST";
                }

                wr = System.Net.WebRequest.Create(sUrl);

                wr.Method = method;

                encReq = System.Text.Encoding.GetEncoding("utf-8");

                if (method == "POST")
                {
                    wr.ContentType = "application/x-www-form-urlencoded";

                    byteReq = encReq.GetBytes(sPara);
                    wr.ContentLength = byteReq.Length;

                    stmWriteReq = wr.GetRequestStream();
                    stmWriteReq.Write(byteReq, 0, byteReq.Length);
                    stmWriteReq.Close();
                    stmWriteReq = null;
                }

                stmReadReq = wr.GetResponse().GetResponseStream();
                stmReader = new StreamReader(stmReadReq, encReq);
                strRst = stmReader.ReadToEnd();
                stmReader.Close();
                stmReader = null;
            }
            catch (Exception exc)
            {
                strRst = string.Format(Define.RTN_EXCEPTION_STR, exc.Message);
            }
            finally
            {
                if (stmWriteReq != null) stmWriteReq.Close();
                if (stmReader != null) stmReader.Close();
            }
            return strRst;
        }
    }
}
