using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

// A static file server over a folder on this machine, standing for the picture server and the feed
// (the player's --hosts option sends cdn.example here).
public sealed class FileServer : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	public readonly string Folder = Player.NewDataFolder();
	public readonly int Port;

	public FileServer()
	{
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task.Run(Serve);
	}

	public string HostsOption => "--hosts cdn.example=127.0.0.1:" + Port;

	public void Put(string path, byte[] bytes)
	{
		string file = Path.Combine(Folder, path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, bytes);
	}

	// The picture server's folder as OnlineOptions.assetbundleurl names it.
	public const string ASSETS = "app/assets/jigsawpuzzleepic/";

	// A puzzle picture of one colour and its preview, as the picture server holds them.
	public void PutPuzzle(string pack, string id, int size = 600)
	{
		Put(ASSETS + "puzzles/" + pack + "/" + id + ".jpg", Picture(size, new UnityEngine.Color32(200, 120, 40, 255)));
		Put(ASSETS + "puzzles/" + pack + "/" + id + "-preview.jpg", Picture(120, new UnityEngine.Color32(200, 120, 40, 255)));
	}

	public static byte[] Picture(int size, UnityEngine.Color32 colour)
	{
		UnityEngine.Texture2D texture = new UnityEngine.Texture2D(size, size);
		UnityEngine.Color32[] pixels = new UnityEngine.Color32[size * size];
		System.Array.Fill(pixels, colour);
		texture.SetPixels32(pixels);
		return texture.EncodeToJPG();
	}

	// One request a connection: the path of a GET or POST, answered with the file or 404.
	async Task Serve()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await listener.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return;
			}
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream);
				string[] request = (await reader.ReadLineAsync() ?? "").Split(' ');
				while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
				{
				}
				string file = request.Length < 2 ? "" : Path.Combine(Folder, Uri.UnescapeDataString(request[1].Split('?')[0].TrimStart('/')));
				byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
				string head = (File.Exists(file) ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes(head));
				await stream.WriteAsync(body);
			}
		}
	}

	public void Dispose()
	{
		listener.Stop();
	}
}
