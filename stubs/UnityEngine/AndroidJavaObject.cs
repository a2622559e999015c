// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: "currentActivity" of com.unity3d.player.UnityPlayer stands in
// for the Mobblo SDK's Android side. SendMsg(cmd, json) posts the command to the portal stand-in at GAME_SERVER (form fields:
// the JSON's keys and values plus cmd to /GDKApi.ashx) and, as the SDK does,
// answers on a later frame with GameObject.Find(obj).SendMessage(method, reply) when the JSON names obj and method.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>SendMsg (the only method the game calls this way): the command posted, the answer sent back later.</summary>
		public void Call(string methodName, params object[] args)
		{
			Dictionary<string, string> dict = Params((string)args[1]);
			string sReply = Post((string)args[0], dict);
			if (dict.TryGetValue("obj", out string sObj) && dict.TryGetValue("method", out string sMethod))
				Engine.Later(() => {
					GameObject go = GameObject.Find(sObj);
					if (go != null) go.SendMessage(sMethod, sReply);
				});
		}

		/// <summary>SendMsgBool (the only method the game calls this way, T bool): the portal's answer read as a yes/no (its "data" Y or true).</summary>
		public T Call<T>(string methodName, params object[] args)
		{
			string sReply = Post((string)args[0], Params((string)args[1]));
			bool b;
			try {
				string s = JsonDocument.Parse(sReply).RootElement.GetProperty("data").ToString();
				b = s == "Y" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception) {
				b = false;
			}
			return (T)(object)b;
		}

		/// <summary>"currentActivity", the only field the game asks for.</summary>
		public T GetStatic<T>(string fieldName)
		{
			return (T)(object)new AndroidJavaObject();
		}

		static Dictionary<string, string> Params(string sJson)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(sJson)) return dict;
			foreach (JsonProperty p in JsonDocument.Parse(sJson).RootElement.EnumerateObject())
				dict[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ToString();
			return dict;
		}

		/// <summary>Posts the command; a failure answers as the SDK's exception reply (result -99).</summary>
		static string Post(string sCmd, Dictionary<string, string> dict)
		{
			Dictionary<string, string> form = new Dictionary<string, string>(dict);
			form["cmd"] = sCmd;
			string sUrl = WWW.ServerUrl("http://portal/GDKApi.ashx");
			try {
				using (HttpResponseMessage res = s_http.PostAsync(sUrl, new FormUrlEncodedContent(form)).Result)
					return res.Content.ReadAsStringAsync().Result;
			}
			catch (Exception e) {
				return JsonSerializer.Serialize(new { result = "-99", message = (e.InnerException ?? e).Message, data = "" });
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
