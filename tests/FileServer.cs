using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

// A static file server over a folder on this machine, standing for the picture server and the feed
// (the player's --hosts option sends cdn.example here).
public sealed class FileServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	public readonly string Folder = Player.NewDataFolder();
	public readonly int Port;

	public FileServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public string HostsOption => "--hosts cdn.example=127.0.0.1:" + Port;

	public void Put(string path, byte[] bytes)
	{
		string file = Path.Combine(Folder, path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, bytes);
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			string file = Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
			if (File.Exists(file))
			{
				byte[] bytes = File.ReadAllBytes(file);
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else
			{
				context.Response.StatusCode = 404;
			}
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Stop();
		listener.Close();
	}
}
