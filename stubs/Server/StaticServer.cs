// Stand-in for the game's patch CDN, version-check (GM) server and download host: serves the files of a
// folder over HTTP on 127.0.0.1 (GET and HEAD, Range requests unless IgnoreRange is set, as by a host
// without range support; the query string is ignored, so /gm/index.php?p=front&... answers with the file
// <root>/gm/index.php). POST bodies (the error report) are kept in `posts` and answered 200.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
	public class StaticServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string root;
		int requestCount;

		public readonly List<string> posts = new List<string>();
		public string Url { get; }
		public int RequestCount => Volatile.Read(ref requestCount);
		public int DelayMs { get; set; }
		public bool IgnoreRange { get; set; }

		public StaticServer(string rootFolder)
		{
			root = Path.GetFullPath(rootFolder);
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			Task.Run(AcceptLoop);
		}

		async Task AcceptLoop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		async Task Handle(HttpListenerContext context)
		{
			Interlocked.Increment(ref requestCount);
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				if (DelayMs > 0) await Task.Delay(DelayMs);
				string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
				if (request.HttpMethod == "POST")
				{
					string body = await new StreamReader(request.InputStream).ReadToEndAsync();
					lock (posts) posts.Add(body);
				}
				else if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
					response.StatusCode = 405;
				else if (!path.StartsWith(root, StringComparison.Ordinal) || !File.Exists(path))
					response.StatusCode = 404;
				else
				{
					byte[] bytes = await File.ReadAllBytesAsync(path);
					long start = 0, end = bytes.Length - 1;
					string range = request.Headers["Range"];
					if (range != null && range.StartsWith("bytes=") && !IgnoreRange)
					{
						string[] parts = range.Substring(6).Split('-');
						start = long.Parse(parts[0]);
						if (parts.Length > 1 && parts[1].Length > 0) end = Math.Min(end, long.Parse(parts[1]));
						if (start >= bytes.Length || start > end)
						{
							response.StatusCode = 416;
							response.Headers["Content-Range"] = "bytes */" + bytes.Length;
							return;
						}
						response.StatusCode = 206;
						response.Headers["Content-Range"] = "bytes " + start + "-" + end + "/" + bytes.Length;
					}
					response.ContentType = "application/octet-stream";
					response.Headers["Accept-Ranges"] = "bytes";
					response.ContentLength64 = end - start + 1;
					if (request.HttpMethod == "GET")
						await response.OutputStream.WriteAsync(bytes, (int)start, (int)(end - start + 1));
				}
			}
			catch (Exception)
			{
				try { response.StatusCode = 500; } catch (Exception) { }
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		public void Dispose()
		{
			try { listener.Close(); } catch (Exception) { }
		}
	}
}
