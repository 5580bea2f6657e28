// Stand-in for Unity's WWW: real HTTP through System.Net.Http. new WWW(url) GETs, new WWW(url, form)
// POSTs the form as application/x-www-form-urlencoded. The request runs on a background task from
// the constructor on; isDone turns true when it has finished, then error is null on success (a 2xx
// answer) or says what went wrong (the status, e.g. "404 Not Found", or the failure), and text is
// the body received. WWW is a CustomYieldInstruction, so `yield return www` in a coroutine waits
// until the request is done. It finishes in real time, not in frames.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient();

		private readonly object m_Lock = new object();
		private bool m_bDone;
		private string m_strError;
		private byte[] m_aBytes = new byte[0];

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpContent content = form != null ? new FormUrlEncodedContent(form.m_lstFields) : null;
			Task.Run(() => vRequest(url, content));
		}

		public string url { get; private set; }

		public bool isDone { get { lock (m_Lock) { return m_bDone; } } }

		/// Null while the request runs and after it succeeded.
		public string error { get { lock (m_Lock) { return m_strError; } } }

		/// The body received, as UTF-8 text; empty until done.
		public string text
		{
			get
			{
				byte[] aBytes = bytes;
				return Encoding.UTF8.GetString(aBytes, 0, aBytes.Length);
			}
		}

		public byte[] bytes { get { lock (m_Lock) { return m_aBytes; } } }

		public override bool keepWaiting { get { return !isDone; } }

		public void Dispose()
		{
		}

		private async Task vRequest(string strURL, HttpContent content)
		{
			byte[] aBytes = new byte[0];
			string strError = null;
			try
			{
				using (HttpResponseMessage response = content != null ? await s_Client.PostAsync(strURL, content).ConfigureAwait(false) : await s_Client.GetAsync(strURL).ConfigureAwait(false))
				{
					aBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						strError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null)
				{
					inner = inner.InnerException;
				}
				strError = e.Message == inner.Message ? e.Message : e.Message + " (" + inner.Message + ")";
			}
			finally
			{
				if (content != null)
				{
					content.Dispose();
				}
			}
			lock (m_Lock)
			{
				m_aBytes = aBytes;
				m_strError = strError;
				m_bDone = true;
			}
		}
	}
}
