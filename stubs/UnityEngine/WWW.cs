// Stand-in for UnityEngine.WWW: a request sent to the game server stand-in at the setting GAME_SERVER (default
// http://127.0.0.1:5080), keeping the path of the URL asked for (POST with a body, else GET); it completes at once.
// file:// URLs read the local file; LoadFromCacheOrDownload gives a bundle whose assets come from the host's table.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		byte[] m_arrBytes = new byte[0];
		string m_sError;
		AssetBundle m_ab;
		Texture2D m_tex;

		public string url;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			if (url.StartsWith("file://")) {
				string sPath = url.Substring(7);
				if (File.Exists(sPath)) m_arrBytes = File.ReadAllBytes(sPath);
				else m_sError = "Couldn't open file " + sPath;
				return;
			}
			HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, ServerUrl(url));
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry kv in headers) {
					string sKey = kv.Key.ToString(), sVal = kv.Value.ToString();
					if (sKey.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
						if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(sKey, sVal);
					}
					else req.Headers.TryAddWithoutValidation(sKey, sVal);
				}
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
			return new WWW(new AssetBundle(url.Substring(url.LastIndexOf('/') + 1)), url);
		}

		WWW(AssetBundle ab, string url)
		{
			m_ab = ab;
			this.url = url;
		}

		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return m_sError; } }
		public byte[] bytes { get { return m_arrBytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_arrBytes); } }
		public AssetBundle assetBundle { get { return m_ab; } }

		public Texture2D texture
		{
			get
			{
				if (m_tex == null) {
					m_tex = new Texture2D(2, 2) { m_sName = url.Substring(url.LastIndexOf('/') + 1) };
					m_tex.LoadImage(m_arrBytes);
				}
				return m_tex;
			}
		}

		public void Dispose() { }
	}
}
