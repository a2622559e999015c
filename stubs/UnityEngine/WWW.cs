// Stand-in for UnityEngine.WWW: a request sent to the game server stand-in at the setting GAME_SERVER (default
// http://127.0.0.1:5080), keeping the path of the URL asked for (a POST when it has a body); it completes at once.
// file:// URLs read the local file, other requests without a body are a GET; LoadFromCacheOrDownload gives a bundle whose
// assets come from the host's table.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		static HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		byte[] m_arrBytes = new byte[0];
		string m_sError;
		string m_sUrl;
		AssetBundle m_ab;

		/// <summary>A file:// URL: the local file's bytes; any other: a GET.</summary>
		public WWW(string url)
		{
			m_sUrl = url;
			if (!url.StartsWith("file://")) {
				Send(new HttpRequestMessage(HttpMethod.Get, ServerUrl(url)));
				return;
			}
			string sPath = url.Substring(7);
			if (File.Exists(sPath)) m_arrBytes = File.ReadAllBytes(sPath);
			else m_sError = "Couldn't open file " + sPath;
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, ServerUrl(url));
			req.Content = new ByteArrayContent(postData);
			foreach (DictionaryEntry kv in headers) {
				string sKey = kv.Key.ToString(), sVal = kv.Value.ToString();
				if (sKey.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Content.Headers.TryAddWithoutValidation(sKey, sVal);
				else req.Headers.TryAddWithoutValidation(sKey, sVal);
			}
			Send(req);
		}

		void Send(HttpRequestMessage req)
		{
			try {
				using (HttpResponseMessage res = s_http.Send(req)) {
					m_arrBytes = res.Content.ReadAsByteArrayAsync().Result;
					if (!res.IsSuccessStatusCode) m_sError = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) {
				m_sError = (e.InnerException ?? e).Message;
			}
		}

		/// <summary>The setting GAME_SERVER with the URL's path and query.</summary>
		internal static string ServerUrl(string url)
		{
			string sBase = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(sBase)) sBase = "http://127.0.0.1:5080";
			return sBase.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		/// <summary>A finished download of the bundle at the url; its name is the URL's file name.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			Caching.s_set.Add(url + "#" + version);
			return new WWW(new AssetBundle(url.Substring(url.LastIndexOf('/') + 1)));
		}

		WWW(AssetBundle ab) { m_ab = ab; }

		public float progress { get { return 1f; } }
		public string error { get { return m_sError; } }
		public string text { get { return Encoding.UTF8.GetString(m_arrBytes); } }
		public byte[] bytes { get { return m_arrBytes; } }
		public AssetBundle assetBundle { get { return m_ab; } }

		/// <summary>A blank placeholder named as the file (nothing is drawn).</summary>
		public Texture texture { get { return new Texture { m_sName = m_sUrl.Substring(m_sUrl.LastIndexOf('/') + 1) }; } }
	}
}
