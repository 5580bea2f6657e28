// Stand-in for the game's push server (the PHP pages PushNotificationManager posts to: one adds a
// device to the server's database, one asks it to send a push notification). A plain stand-in: a
// small HTTP listener on 127.0.0.1, on a free port, that keeps and logs every form posted to it and
// answers 200 "OK". Point PushNotificationManager's m_databaseRegisterURL and m_pushNotifRequestURL
// at RegisterURL and SendURL (or at any path under BaseURL). It sends no push notification.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public sealed class PushServer : IDisposable
{
	/// One form as it was posted.
	public sealed class PostedForm
	{
		/// The path posted to, e.g. "/leVampPush/android/leVampDatabaseAddAndroid.php".
		public string path { get; internal set; }
		public IDictionary<string, string> fields { get; internal set; }

		public override string ToString()
		{
			List<string> lstFields = new List<string>();
			foreach (KeyValuePair<string, string> pair in fields)
			{
				lstFields.Add(pair.Key + "=" + pair.Value);
			}
			return path + " {" + string.Join(", ", lstFields) + "}";
		}
	}

	public const string c_strRegisterPath = "/leVampPush/android/leVampDatabaseAddAndroid.php";
	public const string c_strSendPath = "/leVampPush/android/leVampPushAndroid.php";

	private readonly object m_Lock = new object();
	private readonly List<PostedForm> m_lstForms = new List<PostedForm>();
	private HttpListener m_Listener;
	private Task m_ListenTask;

	/// e.g. "http://127.0.0.1:49731"; null while stopped.
	public string BaseURL { get; private set; }

	/// The address for PushNotificationManager.m_databaseRegisterURL.
	public string RegisterURL { get { return BaseURL + c_strRegisterPath; } }

	/// The address for PushNotificationManager.m_pushNotifRequestURL.
	public string SendURL { get { return BaseURL + c_strSendPath; } }

	/// The forms posted so far, in order (a copy).
	public IList<PostedForm> PostedForms
	{
		get { lock (m_Lock) { return new ReadOnlyCollection<PostedForm>(new List<PostedForm>(m_lstForms)); } }
	}

	/// Starts listening on a free port of 127.0.0.1.
	public void Start()
	{
		if (m_Listener != null)
		{
			return;
		}
		Exception lastError = null;
		for (int nTry = 0; nTry < 10; ++nTry)
		{
			int nPort = nFreePort();
			HttpListener listener = new HttpListener();
			string strBase = "http://127.0.0.1:" + nPort;
			listener.Prefixes.Add(strBase + "/");
			try
			{
				listener.Start();
			}
			catch (HttpListenerException e)
			{
				// Taken between the probe and the start: try another port.
				lastError = e;
				listener.Close();
				continue;
			}
			m_Listener = listener;
			BaseURL = strBase;
			m_ListenTask = Task.Run(() => vListen(listener));
			Debug.Log("PushServer (stand-in): listening on " + BaseURL);
			return;
		}
		throw new InvalidOperationException("PushServer: no free port on 127.0.0.1 could be listened on.", lastError);
	}

	public void Stop()
	{
		HttpListener listener = m_Listener;
		if (listener == null)
		{
			return;
		}
		m_Listener = null;
		try
		{
			listener.Stop();
			listener.Close();
		}
		catch (ObjectDisposedException)
		{
		}
		try
		{
			m_ListenTask?.Wait(2000);
		}
		catch (AggregateException)
		{
		}
		Debug.Log("PushServer (stand-in): stopped (" + BaseURL + ").");
		BaseURL = null;
	}

	public void Dispose()
	{
		Stop();
	}

	/// Waits, in real time, until at least nCount forms have been posted; says whether they were.
	public bool WaitForForms(int nCount, int nTimeoutMs)
	{
		DateTime end = DateTime.UtcNow.AddMilliseconds(nTimeoutMs);
		lock (m_Lock)
		{
			while (m_lstForms.Count < nCount)
			{
				int nLeft = (int)(end - DateTime.UtcNow).TotalMilliseconds;
				if (nLeft <= 0)
				{
					return false;
				}
				Monitor.Wait(m_Lock, nLeft);
			}
			return true;
		}
	}

	private static int nFreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return nPort;
	}

	private void vListen(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				// Stopped.
				return;
			}
			try
			{
				vAnswer(context);
			}
			catch (Exception e)
			{
				Debug.Log("PushServer (stand-in): could not answer: " + e.Message);
			}
		}
	}

	private void vAnswer(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string strBody;
		using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
		{
			strBody = reader.ReadToEnd();
		}
		if (request.HttpMethod == "POST")
		{
			PostedForm form = new PostedForm
			{
				path = request.Url.AbsolutePath,
				fields = new ReadOnlyDictionary<string, string>(dictParseForm(strBody)),
			};
			lock (m_Lock)
			{
				m_lstForms.Add(form);
				Monitor.PulseAll(m_Lock);
			}
			Debug.Log("PushServer (stand-in): form posted to " + form);
		}
		else
		{
			Debug.Log("PushServer (stand-in): " + request.HttpMethod + " " + request.Url.AbsolutePath);
		}
		byte[] aAnswer = Encoding.UTF8.GetBytes("OK");
		context.Response.StatusCode = 200;
		context.Response.ContentType = "text/plain; charset=utf-8";
		context.Response.ContentLength64 = aAnswer.Length;
		context.Response.OutputStream.Write(aAnswer, 0, aAnswer.Length);
		context.Response.OutputStream.Close();
	}

	/// Reads an application/x-www-form-urlencoded body.
	private static Dictionary<string, string> dictParseForm(string strBody)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string strPair in strBody.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int nEquals = strPair.IndexOf('=');
			string strKey = nEquals >= 0 ? strPair.Substring(0, nEquals) : strPair;
			string strValue = nEquals >= 0 ? strPair.Substring(nEquals + 1) : string.Empty;
			dict[strDecode(strKey)] = strDecode(strValue);
		}
		return dict;
	}

	private static string strDecode(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}
}
