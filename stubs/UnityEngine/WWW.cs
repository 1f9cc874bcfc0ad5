// Stand-in for UnityEngine.WWW, WWWForm and Caching (Unity engine): http(s) through HttpClient on a background task,
// file:// urls and plain paths read from disk; a coroutine yielding a WWW resumes once it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, "application/x-www-form-urlencoded") { }

		WWW(string url, byte[] post, string contentType)
		{
			if (!url.StartsWith("http://") && !url.StartsWith("https://"))
			{
				string path = url.StartsWith("file://") ? url.Substring(7) : url;
				while (path.StartsWith("//")) path = path.Substring(1);
				try { _bytes = File.ReadAllBytes(path); }
				catch (Exception e) { _error = e.Message; }
				_done = true;
				return;
			}
			Task.Run(async () =>
			{
				try
				{
					var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (post != null) { req.Content = new ByteArrayContent(post); req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType); }
					using (var res = await client.SendAsync(req))
					{
						_bytes = await res.Content.ReadAsByteArrayAsync();
						if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e) { _error = e.Message; }
				_done = true;
			});
		}

		public bool isDone { get { return _done; } }
		public override bool keepWaiting { get { return !_done; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		public Texture2D texture
		{
			get { var t = new Texture2D(0, 0); t.LoadImage(bytes); return t; }
		}

		/// <summary>
		/// Does nothing here; Unity's Dispose also aborts a download that is still running, while
		/// here the request runs on to the end.
		/// </summary>
		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder _body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (_body.Length > 0) _body.Append('&');
			_body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(_body.ToString()); } }
	}

	public static class Caching
	{
		// Nothing is cached here, so there is nothing to clean.
		public static bool CleanCache() { return true; }
	}
}
