// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture, DownloadHandler(Texture)) for
// file:// addresses only: the file is read from disk; a missing file sets error (and isNetworkError/isHttpError).
using System;
using System.IO;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string text { get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); } }
		public bool isDone { get; internal set; }
		internal virtual void Receive(byte[] bytes, string url) { m_Data = bytes; isDone = true; }
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		public Texture2D texture { get; private set; }
		internal override void Receive(byte[] bytes, string url)
		{
			base.Receive(bytes, url);
			texture = new Texture2D(0, 0);
			texture.name = Path.GetFileNameWithoutExtension(url);
			if (!texture.LoadImage(bytes)) texture.Resize(1, 1);
		}
		public static Texture2D GetContent(UnityWebRequest www)
		{
			var h = www.downloadHandler as DownloadHandlerTexture;
			if (h == null || !www.isDone || www.error != null) throw new InvalidOperationException("Cannot get content from an unsuccessful or unfinished texture request.");
			return h.texture;
		}
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public sealed class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public DownloadHandler downloadHandler { get; set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public long responseCode { get; private set; }

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() }; }

		// Only file:// is served; the request completes at once (a coroutine yielding on it goes on).
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
			string path = null;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				path = Uri.UnescapeDataString(url.Substring("file://".Length));
			if (path == null || !File.Exists(path))
			{
				error = "Cannot connect to destination host";
				isNetworkError = true;
			}
			else
			{
				downloadHandler.Receive(File.ReadAllBytes(path), path);
				responseCode = 200;
			}
			isDone = true;
			op.Finish();
			return op;
		}
		public void Dispose() { }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() }; }
		/// <summary>
		/// nonReadable is ignored here, so the texture is the same either way; in Unity true makes
		/// the texture's pixels unreadable from script.
		/// </summary>
		public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
	}
}
