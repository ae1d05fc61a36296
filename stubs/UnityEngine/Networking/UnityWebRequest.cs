// Stand-in for UnityEngine.Networking's UnityWebRequest (no network here): GET https://HOST/PATH answers from the folder PLAYER_WEB (FOLDER/HOST/PATH, else 404), without PLAYER_WEB a network error; the answer comes the next frame.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		internal int sentFrame;
		UnityWebRequestAsyncOperation _operation;

		public UnityWebRequest(string url) { this.url = url; }

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
		}

		public string url { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (!(_operation is null)) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
			_operation = new UnityWebRequestAsyncOperation { webRequest = this };
			sentFrame = Time.frameCount;
			Engine.requests.Add(this);
			return _operation;
		}

		internal void Answer()
		{
			var web = Environment.GetEnvironmentVariable("PLAYER_WEB");
			if (string.IsNullOrEmpty(web))
				fail("Cannot resolve destination host");
			else if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				fail("Cannot connect to destination host");
			else
			{
				var site = Path.GetFullPath(Path.Combine(web, uri.Host));
				var file = Path.GetFullPath(Path.Combine(site, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
				// A file outside the host's folder, reached through "..", gets a 404 like a file
				// that does not exist.
				if (file.StartsWith(site + Path.DirectorySeparatorChar) && File.Exists(file))
				{
					responseCode = 200;
					downloadHandler?.receive(File.ReadAllBytes(file));
				}
				else
				{
					responseCode = 404;
					isHttpError = true;
					error = "HTTP/1.1 404 Not Found";
					downloadHandler?.receive(new byte[0]);
				}
			}
			isDone = true;
			_operation.Complete();
		}

		void fail(string message)
		{
			isNetworkError = true;
			error = message;
			responseCode = 0;
		}

		public void Abort()
		{
			if (!Engine.requests.Remove(this)) return;
			fail("Request aborted");
			isDone = true;
			_operation.Complete();
		}

		public void Dispose()
		{
			Abort();
			downloadHandler?.Dispose();
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class DownloadHandler : IDisposable
	{
		byte[] _data;

		internal void receive(byte[] data) { _data = data; }

		public byte[] data { get { return _data; } }

		// UTF-8, without a byte order mark
		public string text
		{
			get
			{
				if (_data is null) return null;
				int skip = _data.Length >= 3 && _data[0] == 0xEF && _data[1] == 0xBB && _data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_data, skip, _data.Length - skip);
			}
		}

		/// <summary>
		/// Frees nothing here, unlike Unity, whose Dispose releases the handler's native buffer.
		/// </summary>
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
