// Stand-in for the Unity engine: WWW (file:// read at once; http(s):// fetched in the background with HttpClient and waited for when polled, hosts in EngineHost.HostMap sent to their mapped ip:port over http; a post is logged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly string requestUrl;
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool done;
		private Task download;
		private volatile float received;
		private byte[] data = new byte[0];
		private string failure;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers = null)
		{
			requestUrl = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile(url.Substring("file://".Length));
			}
			else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				if (postData != null)
				{
					Debug.Log("WWW post: " + url + " (" + postData.Length + " bytes)");
				}
				download = Task.Run(() => Download(postData, headers));
			}
			else
			{
				Finish(null, "Unsupported URL: " + url);
			}
		}

		// No bundle cache is kept: this is a plain download.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public string url
		{
			get { return requestUrl; }
		}

		// A download is waited for when first polled, so it takes the same simulated time on any machine.
		public bool isDone
		{
			get
			{
				download?.Wait(TimeSpan.FromSeconds(30));
				return done;
			}
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public float progress
		{
			get { return done ? 1f : received; }
		}

		// Null until done and when all went well; otherwise the reason ("404 Not Found", a connection failure...).
		public string error
		{
			get { return done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return done ? data : new byte[0]; }
		}

		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}

		// A new texture decoded from the bytes each time; null while loading or when they are no PNG/JPEG.
		public Texture2D texture
		{
			get
			{
				Texture2D result = new Texture2D(2, 2);
				return bytes.Length > 0 && result.LoadImage(bytes) ? result : null;
			}
		}

		public Texture2D textureNonReadable
		{
			get { return texture; }
		}

		public AssetBundle assetBundle
		{
			get { return null; }
		}

		public void Dispose()
		{
			cancel.Cancel();
		}

		private void Finish(byte[] content, string errorText)
		{
			data = content ?? new byte[0];
			failure = errorText;
			done = true;
		}

		private void ReadFile(string path)
		{
			// "file:///abs" and "file:////abs" both name /abs.
			while (path.StartsWith("//"))
			{
				path = path.Substring(1);
			}
			if (!File.Exists(path))
			{
				path = Uri.UnescapeDataString(path);
			}
			try
			{
				Finish(File.ReadAllBytes(path), null);
			}
			catch (Exception)
			{
				Finish(null, "Couldn't open file " + path);
			}
		}

		private async Task Download(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(requestUrl);
				string target = null;
				Dictionary<string, string> hostMap = EngineHost.HostMap;
				if (hostMap != null && !hostMap.TryGetValue(uri.Authority, out target))
				{
					hostMap.TryGetValue(uri.Host, out target);
				}
				Uri sendTo = target == null ? uri : new Uri("http://" + target + uri.PathAndQuery);
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, sendTo))
				{
					if (target != null)
					{
						request.Headers.Host = uri.Authority;
					}
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
							{
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
					{
						long? length = response.Content.Headers.ContentLength;
						MemoryStream body = new MemoryStream();
						using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
						{
							byte[] buffer = new byte[81920];
							int count;
							while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
							{
								body.Write(buffer, 0, count);
								if (length > 0)
								{
									received = Math.Min(0.99f, (float)body.Length / length.Value);
								}
							}
						}
						Finish(body.ToArray(), response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
					}
				}
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
			}
		}
	}
}
