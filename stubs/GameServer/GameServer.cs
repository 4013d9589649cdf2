// Stand-in for the game's web server: on 127.0.0.1 it answers every GET, whatever its address,
// with the one file that it is given (the blocked-sites list, BlockedSites.json beside this file).
// The host points HTTP at it as a proxy, so the server address in the game's code is never called.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly byte[] body;

	public GameServer(string filePath)
	{
		body = File.ReadAllBytes(filePath);
		listener.Start();
		Task.Run(Serve);
	}

	public string Address { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; } }

	async Task Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Answer(client));
		}
	}

	void Answer(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			var request = new StringBuilder();
			var buffer = new byte[4096];
			int read;
			while (!request.ToString().Contains("\r\n\r\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
				request.Append(Encoding.ASCII.GetString(buffer, 0, read));
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: "
				+ body.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(body, 0, body.Length);
		}
	}

	public void Dispose() { listener.Stop(); }
}
