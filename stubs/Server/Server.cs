// Stand-in for the game's servers, on loopback: the LiteLobby application of a Photon server (TCP, the wire format of
// stubs/Photon), and the word-list and scoreboard web services (HTTP).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using ExitGames.Client.Photon;

public static class Program {
	// Server [photon port] [web port] [folder for the scores]
	public static void Main(string[] args) {
		int photon = LobbyServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5055);
		int web = args.Length > 1 ? int.Parse(args[1]) : 8080;
		WebServer.Start(web, args.Length > 2 ? args[2] : AppContext.BaseDirectory);
		Console.WriteLine("LiteLobby on 127.0.0.1:" + photon + ", web on http://127.0.0.1:" + web + "/");
		Thread.Sleep(Timeout.Infinite);
	}
}

public static class LobbyServer {
	class Peer {
		public Stream stream;
		public string lobby;
		public Room room;
		public int actor;
	}

	class Room {
		public string name, lobby;
		public List<Peer> peers = new List<Peer>();
		public int next = 1;
	}

	static readonly object gate = new object();
	static readonly List<Peer> peers = new List<Peer>();
	static readonly List<Room> rooms = new List<Room>();
	static readonly Stopwatch clock = Stopwatch.StartNew();

	// Port 0 takes a free one; returns the port.
	public static int Start(int port) {
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() => {
			while (true) {
				TcpClient c = listener.AcceptTcpClient();
				new Thread(() => Serve(c)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	static void Serve(TcpClient c) {
		Peer p = new Peer { stream = c.GetStream() };
		lock (gate) peers.Add(p);
		Send(p, Wire.Time, 0, new Dictionary<byte, object> { { 0, (int)clock.ElapsedMilliseconds } });
		try {
			BinaryReader r = new BinaryReader(p.stream);
			while (true) {
				byte kind, code;
				Dictionary<byte, object> parameters = Wire.Read(r, out kind, out code);
				lock (gate) Handle(p, code, parameters);
			}
		} catch (Exception) {
		}
		lock (gate) {
			Leave(p);
			peers.Remove(p);
		}
		c.Close();
	}

	static void Handle(Peer p, byte op, Dictionary<byte, object> parameters) {
		switch (op) {
		case 255:
			if (!parameters.ContainsKey(242)) {
				p.lobby = (string)parameters[255];
				Send(p, Wire.Response, 255, new Dictionary<byte, object>());
				Send(p, Wire.Event, 252, new Dictionary<byte, object> { { 245, Counts(p.lobby) } });
			} else {
				string lobby = (string)parameters[242], name = (string)parameters[255];
				Room room = rooms.Find(r => r.lobby == lobby && r.name == name);
				if (room == null) rooms.Add(room = new Room { name = name, lobby = lobby });
				Leave(p);
				p.lobby = null;
				p.room = room;
				p.actor = room.next++;
				room.peers.Add(p);
				Send(p, Wire.Response, 255, new Dictionary<byte, object> { { 254, p.actor } });
				ToLobby(lobby);
			}
			break;
		case 253:
			if (p.room == null) break;
			foreach (Peer other in p.room.peers)
				if (other != p) Send(other, Wire.Event, (byte)parameters[244], new Dictionary<byte, object> { { 254, p.actor }, { 245, parameters[245] } });
			break;
		case 254:
			Send(p, Wire.Response, 254, new Dictionary<byte, object>());
			Leave(p);
			break;
		}
	}

	static void Leave(Peer p) {
		Room room = p.room;
		if (room == null) return;
		room.peers.Remove(p);
		p.room = null;
		foreach (Peer other in room.peers) Send(other, Wire.Event, 254, new Dictionary<byte, object> { { 254, p.actor } });
		ToLobby(room.lobby);
	}

	static void ToLobby(string lobby) {
		foreach (Peer other in peers)
			if (other.lobby == lobby) Send(other, Wire.Event, 251, new Dictionary<byte, object> { { 245, Counts(lobby) } });
	}

	static Hashtable Counts(string lobby) {
		Hashtable counts = new Hashtable();
		foreach (Room r in rooms) if (r.lobby == lobby) counts[r.name] = r.peers.Count;
		return counts;
	}

	static void Send(Peer p, byte kind, byte code, Dictionary<byte, object> parameters) {
		byte[] b = Wire.Pack(kind, code, parameters);
		try {
			lock (p) p.stream.Write(b);
		} catch (Exception) {
		}
	}
}

// The word list answers with the words of words.txt, ';'-separated; the scoreboard keeps each posted score in scores.txt
// in the folder it is given; the heroes page lists a game's scores, best first.
public static class WebServer {
	public static void Start(int port, string folder) {
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() => {
			while (true) {
				HttpListenerContext c = listener.GetContext();
				try {
					Answer(c, folder);
				} catch (Exception e) {
					Console.WriteLine(e);
				}
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
	}

	static void Answer(HttpListenerContext c, string folder) {
		string path = c.Request.Url.AbsolutePath, scores = Path.Combine(folder, "scores.txt"), body;
		var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
		if (path.EndsWith("/profanity.php")) {
			string[] words = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "words.txt"));
			body = string.Join(";", words.Where(w => w.Trim() != string.Empty).Select(w => w.Trim()));
		} else if (path.EndsWith("/scoreboard.php")) {
			int score;
			int.TryParse(form["score"], out score);
			lock (typeof(WebServer)) File.AppendAllText(scores, form["game"] + "\t" + form["nickname"] + "\t" + score + "\n");
			body = "ok";
		} else if (path.EndsWith("/gameheroes.php")) {
			string game = c.Request.QueryString["game"];
			string[] lines = File.Exists(scores) ? File.ReadAllLines(scores) : new string[0];
			var best = lines.Select(l => l.Split('\t')).Where(f => f.Length == 3 && f[0] == game).OrderByDescending(f => int.Parse(f[2]));
			body = "<html><body><h1>Heroes of " + WebUtility.HtmlEncode(game) + "</h1><ol>\n"
				+ string.Concat(best.Select(f => "<li>" + WebUtility.HtmlEncode(f[1]) + " " + f[2] + "</li>\n")) + "</ol></body></html>";
		} else {
			c.Response.StatusCode = 404;
			body = "not found";
		}
		byte[] b = System.Text.Encoding.UTF8.GetBytes(body);
		c.Response.OutputStream.Write(b);
	}
}
