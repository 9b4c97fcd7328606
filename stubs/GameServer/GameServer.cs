// Stand-in for the game's login server and game server (not rebuilt): a plain stand-in that lets the
// client's code run, on 127.0.0.1 only. The login server speaks TLS with a certificate for the name the
// client asks ("LoginServer") made at start, one request a connection; the game server speaks plain
// TCP on a connection kept open. Both frame every message with its length as 2 big-endian bytes and
// UTF-8 JSON (the game server's binary replies aside). The state is in memory (World), and every
// answer is computed from the requests it got. Program starts it; tests and the host may start it in
// process on free ports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
	public class GameServer
	{
		readonly World world = new World();
		readonly LoginService login;
		readonly GameService game;
		readonly List<TcpClient> clients = new List<TcpClient>();
		/// <summary>Each registered player's connection, and the lock of its writes.</summary>
		readonly Dictionary<Player, (NetworkStream stream, SemaphoreSlim writing)> connections = new Dictionary<Player, (NetworkStream, SemaphoreSlim)>();
		readonly CancellationTokenSource stopping = new CancellationTokenSource();
		X509Certificate2 certificate;
		TcpListener loginListener;
		TcpListener gameListener;

		/// <summary>The state, which the job tests read their expectations from.</summary>
		public World World
		{
			get { return world; }
		}

		/// <summary>The version the game server gives as its own and the oldest client it takes, major, minor and
		/// build; by default the shipped client's (src/version.txt).</summary>
		public int[] MinClientVersion = { 1, 0, 0 };

		public int LoginPort { get; private set; }
		/// <summary>The port the login server gives the client for the game server.</summary>
		public int GamePort { get; private set; }

		public GameServer()
		{
			login = new LoginService(this, world);
			game = new GameService(this, world);
		}

		/// <summary>Listens on 127.0.0.1; a port of 0 takes a free one, which LoginPort and GamePort then tell.</summary>
		public void Start(int loginPort, int gamePort)
		{
			certificate = MakeCertificate();
			loginListener = new TcpListener(IPAddress.Loopback, loginPort);
			gameListener = new TcpListener(IPAddress.Loopback, gamePort);
			loginListener.Start();
			gameListener.Start();
			LoginPort = ((IPEndPoint)loginListener.LocalEndpoint).Port;
			GamePort = ((IPEndPoint)gameListener.LocalEndpoint).Port;
			_ = Accept(loginListener, ServeLogin);
			_ = Accept(gameListener, ServeGame);
			_ = Tick();
		}

		public void Stop()
		{
			stopping.Cancel();
			loginListener.Stop();
			gameListener.Stop();
			lock (clients)
			{
				foreach (TcpClient client in clients)
				{
					client.Close();
				}
				clients.Clear();
			}
		}

		/// <summary>One short line for each request served.</summary>
		public void Log(string line)
		{
			Console.WriteLine(line);
		}

		/// <summary>A self-signed certificate; on Linux SslStream takes its key only from a certificate loaded from PFX.</summary>
		static X509Certificate2 MakeCertificate()
		{
			using (RSA key = RSA.Create(2048))
			{
				CertificateRequest request = new CertificateRequest("CN=LoginServer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				{
					return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
				}
			}
		}

		async Task Accept(TcpListener listener, Func<TcpClient, Task> serve)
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
					// Stopped.
					return;
				}
				lock (clients)
				{
					clients.Add(client);
				}
				_ = Task.Run(async () =>
				{
					try
					{
						await serve(client);
					}
					catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is System.Security.Authentication.AuthenticationException)
					{
						// The client went away.
					}
					catch (Exception e)
					{
						Log("error: " + e);
					}
					finally
					{
						lock (clients)
						{
							clients.Remove(client);
						}
						client.Close();
					}
				});
			}
		}

		/// <summary>One request and its reply, then the client closes, as ServerConnector does it.</summary>
		async Task ServeLogin(TcpClient client)
		{
			using (SslStream ssl = new SslStream(client.GetStream(), false))
			{
				await ssl.AuthenticateAsServerAsync(certificate);
				byte[] request = await ReadFrame(ssl);
				if (request == null)
				{
					return;
				}
				byte[] reply;
				using (JsonDocument document = JsonDocument.Parse(request))
				{
					lock (world)
					{
						reply = JsonSerializer.SerializeToUtf8Bytes(login.Handle(document.RootElement));
					}
				}
				await ssl.WriteAsync(Frame(reply));
				await ssl.FlushAsync();
			}
		}

		/// <summary>Requests one after another, each answered in turn, until the client closes; the player's connection takes the frames pushed to it.</summary>
		async Task ServeGame(TcpClient client)
		{
			client.NoDelay = true;
			NetworkStream stream = client.GetStream();
			SemaphoreSlim writing = new SemaphoreSlim(1, 1);
			Player registered = null;
			try
			{
				byte[] request;
				while ((request = await ReadFrame(stream)) != null)
				{
					byte[] reply;
					lock (world)
					{
						reply = game.Handle(request, ref registered);
						if (registered != null)
						{
							connections[registered] = (stream, writing);
						}
					}
					await Write(stream, writing, reply);
					await Push();
				}
			}
			finally
			{
				if (registered != null)
				{
					lock (world)
					{
						world.online--;
						if (connections.TryGetValue(registered, out var connection) && connection.stream == stream)
						{
							connections.Remove(registered);
						}
					}
				}
			}
		}

		/// <summary>Twice a second, what the time brings (the armies' arrivals), and the frames it pushes.</summary>
		async Task Tick()
		{
			while (!stopping.IsCancellationRequested)
			{
				try
				{
					await Task.Delay(500, stopping.Token);
				}
				catch (TaskCanceledException)
				{
					return;
				}
				lock (world)
				{
					game.Settle();
				}
				await Push();
			}
		}

		/// <summary>Writes the frames queued for each connected player, unasked, as the client takes them at any time.</summary>
		async Task Push()
		{
			List<(NetworkStream stream, SemaphoreSlim writing, byte[] frame)> frames = new List<(NetworkStream, SemaphoreSlim, byte[])>();
			lock (world)
			{
				foreach (KeyValuePair<Player, (NetworkStream stream, SemaphoreSlim writing)> connection in connections)
				{
					connection.Key.pushes.ForEach(push => frames.Add((connection.Value.stream, connection.Value.writing, push.frame)));
					connection.Key.pushes.Clear();
				}
			}
			foreach (var (stream, writing, frame) in frames)
			{
				try
				{
					await Write(stream, writing, frame);
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException)
				{
					// That player went away.
				}
			}
		}

		static async Task Write(NetworkStream stream, SemaphoreSlim writing, byte[] payload)
		{
			await writing.WaitAsync();
			try
			{
				await stream.WriteAsync(Frame(payload));
			}
			finally
			{
				writing.Release();
			}
		}

		static async Task<byte[]> ReadFrame(Stream stream)
		{
			byte[] length = new byte[2];
			try
			{
				await stream.ReadExactlyAsync(length);
				byte[] payload = new byte[(length[0] << 8) | length[1]];
				await stream.ReadExactlyAsync(payload);
				return payload;
			}
			catch (EndOfStreamException)
			{
				return null;
			}
		}

		static byte[] Frame(byte[] payload)
		{
			byte[] frame = new byte[payload.Length + 2];
			frame[0] = (byte)(payload.Length >> 8);
			frame[1] = (byte)payload.Length;
			Array.Copy(payload, 0, frame, 2, payload.Length);
			return frame;
		}
	}
}
