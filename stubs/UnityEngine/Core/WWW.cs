// Stand-in for UnityEngine.WWW (Unity 4 API): real HTTP GET/POST on a background task; EngineHost.HostMap redirects hosts; yield it to wait until isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false });
		static readonly object s_flightLock = new object();
		static int s_inFlight;

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_isDone;
		string m_error;
		byte[] m_bytes = new byte[0];
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
		string m_text;

		public WWW(string url) : this(url, null, null, false) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, true) { }

		public WWW(string url, byte[] postData) : this(url, postData, null, true) { }

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, headers, true) { }

		WWW(string url, byte[] postData, Hashtable headers, bool post)
		{
			m_url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, MapHost(url));
			}
			catch (Exception e)
			{
				Fail("Malformed URL: " + e.Message);
				return;
			}
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString();
					string value = h.Value == null ? "" : h.Value.ToString();
					if (string.Equals(key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
					else request.Headers.TryAddWithoutValidation(key, value);
				}
			if (post)
			{
				request.Content = new ByteArrayContent(postData ?? new byte[0]);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			lock (s_flightLock) s_inFlight++;
			Task.Run(() => Run(request));
		}

		// Called by the frame loop: while requests are in flight a frame lasts up to its real length, waking early when one ends.
		internal static void WaitForNetwork(float seconds)
		{
			lock (s_flightLock)
				if (s_inFlight > 0) Monitor.Wait(s_flightLock, TimeSpan.FromSeconds(seconds));
		}

		// Rewrites "host:port" or "host" through EngineHost.HostMap.
		static Uri MapHost(string url)
		{
			Uri uri = new Uri(url);
			string target;
			Dictionary<string, string> map = EngineHost.HostMap;
			if (!map.TryGetValue(uri.Host + ":" + uri.Port, out target) && !map.TryGetValue(uri.Host, out target))
				return uri;
			UriBuilder b = new UriBuilder(uri);
			int colon = target.LastIndexOf(':');
			if (colon > 0)
			{
				b.Host = target.Substring(0, colon);
				b.Port = int.Parse(target.Substring(colon + 1));
			}
			else b.Host = target;
			return b.Uri;
		}

		async Task Run(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_bytes = body;
					m_responseHeaders = headers;
					if (!response.IsSuccessStatusCode)
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				m_error = "Request aborted";
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				m_error = inner.Message;
			}
			m_isDone = true;
			lock (s_flightLock)
			{
				s_inFlight--;
				Monitor.PulseAll(s_flightLock);
			}
		}

		void Fail(string error)
		{
			m_error = error;
			m_isDone = true;
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_isDone; } }
		/// <summary>
		/// Unity reports the fraction received so far, but here it stays 0 until the request ends
		/// and then jumps to 1, with nothing in between.
		/// </summary>
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_isDone ? m_responseHeaders : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				if (!m_isDone) return "";
				if (m_text == null)
				{
					byte[] b = m_bytes;
					int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
					m_text = Encoding.UTF8.GetString(b, skip, b.Length - skip);
				}
				return m_text;
			}
		}

		public void Dispose()
		{
			if (!m_isDone) m_cancel.Cancel();
		}

		// Unity's escaping: letters, digits and "-_." stay, space becomes '+', the rest %xx (lower-case hex) of the UTF-8 bytes.
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s)
		{
			if (s == null) return null;
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length + 0 && i + 2 <= s.Length - 1 && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else bytes.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}
}
