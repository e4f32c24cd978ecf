/*
 * Runs the game in-process against a lobby server and a web server that start once per test run.
 * Each Play points the game at them through environment variables, sends the console into Out,
 * resets Host, builds the world, loads "start" and runs three frames. Tests then act through
 * Click, Press and Host.Typed, and each frame also services every Other's peer. Dispose quits the
 * game, disconnects the Others and restores the console. Test parallelism is turned off because
 * Host, Console and the environment variables are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the player starts it, with the server stand-ins in this process, and frames run by the test.
public class Play : IDisposable {
	/// <summary>
	/// Static fields initialize in order before the static constructor body runs, so WebPort
	/// already holds a port when WebServer.Start uses it.
	/// </summary>
	public static readonly int PhotonPort = LobbyServer.Start(0), WebPort = FreePort();
	public static readonly string Scores = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// The real console is captured once so Dispose can put it back after each test.
	/// </summary>
	static readonly TextWriter console = Console.Out;
	public StringWriter Out = new StringWriter();
	public List<Other> Others = new List<Other>();

	static Play() { WebServer.Start(WebPort, Scores); }

	public static int FreePort() {
		// Binding port 0 on loopback lets the OS choose a free port, which is read and then
		// released.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public Play(bool android = false, string data = null) {
		Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + PhotonPort);
		Environment.SetEnvironmentVariable("WEB_SERVER", "http://127.0.0.1:" + WebPort);
		// With no folder given, each Play gets a new empty one, so saved settings never leak
		// between tests unless a folder is passed on purpose.
		Environment.SetEnvironmentVariable("PLAYER_DATA", data ?? Directory.CreateTempSubdirectory().FullName);
		Console.SetOut(Out);
		Host.Reset();
		Host.Platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		Screen.width = 800;
		Screen.height = 600;
		World.Build();
		Host.LoadLevel("start");
		Frames(3);
	}

	// Frames of a thirtieth of a second, in real time, as the server's clock is checked against the game's.
	public void Frames(int n) {
		// Each step advances Host by 1/30 s, delivers traffic to each Other and sleeps 33 ms so
		// game time roughly keeps pace with the servers' clocks.
		for (int i = 0; i < n; i++) {
			Host.Frame(1 / 30f);
			foreach (Other o in Others) o.Peer.Service();
			Thread.Sleep(33);
		}
	}

	public void Until(Func<bool> done, string what) {
		// Gives up after 300 frames, about ten seconds, and adds the captured output to the
		// failure message.
		for (int i = 0; i < 300 && !done(); i++) Frames(1);
		Assert.True(done(), what + "\n" + Out);
	}

	// Holds a key for some frames, then lets it go.
	public void Press(string key, int frames) {
		Host.Keys.Add(key);
		Frames(frames);
		Host.Keys.Remove(key);
	}

	public void Click(string text) {
		// Three frames run after the click is set, so the screen it leads to is drawn before the
		// test checks.
		Host.Click = text;
		Frames(3);
	}

	/// <summary>
	/// Substring match on each drawn entry, so "Options" matches any entry containing it.
	/// </summary>
	public bool Shows(string text) { return Host.Drawn.Any(d => d.Contains(text)); }

	public void LogIn(string name) {
		Click("Play");
		Host.Typed = name;
		Click("Log in");
		Until(() => Shows("russiasarmy1..."), "the lobby");
	}

	public goodyScript Join(string name = "bob") {
		LogIn(name);
		// Splitting on quotes and taking index 1 pulls out the button text, e.g. Button
		// "russiasarmy1...0/15" gives russiasarmy1...0/15.
		Click(Host.Drawn.First(d => d.Contains("russiasarmy1...")).Split('"')[1]);
		Until(() => goodyScript.gGoody != null && GameObject.Find("DoorA") != null, "the barracks");
		Frames(2);
		return goodyScript.gGoody;
	}

	public Other Other(bool join = true) {
		Other o = new Other();
		Others.Add(o);
		// The peer must be connected before it can join the lobby, and Actor is set only by the
		// room join response.
		Until(() => o.Connected, "the other's connection");
		o.Peer.OpJoin(usePhoton.LobbyForGame);
		if (join) {
			o.Peer.OpJoinFromLobby("russiasarmy1", usePhoton.LobbyForGame, null, false);
			Until(() => o.Actor > 0, "the other's room");
		}
		return o;
	}

	public baddyScript Baddy(Other o, Vector3 at) {
		o.Send(105, "name", "ivan", "gun", 0);
		o.Where(at);
		Until(() => baddyScript.FindBaddy(o.Actor) != null, "the other's soldier");
		// The name is sent a second time once the soldier exists, and the next wait checks that it
		// was applied.
		o.Send(105, "name", "ivan", "gun", 0);
		Until(() => baddyScript.FindBaddy(o.Actor).pName == "ivan", "the other's name");
		return baddyScript.FindBaddy(o.Actor);
	}

	public static object Field(object o, string name) {
		Type t = o as Type ?? o.GetType();
		// GetField returns null for an unknown name, so a mistyped field throws here.
		return t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o is Type ? null : o);
	}

	public static void SetField(object o, string name, object value) {
		Type t = o as Type ?? o.GetType();
		t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o is Type ? null : o, value);
	}

	public static T[] All<T>() where T : Component {
		// Passing true includes inactive objects.
		return Host.Roots.SelectMany(g => g.GetComponentsInChildren(typeof(T), true)).Cast<T>().ToArray();
	}

	public void Dispose() {
		Host.Quit();
		foreach (Other o in Others) o.Peer.Disconnect();
		Console.SetOut(console);
	}
}

// Another player, on a LiteLobbyPeer of the test's own.
public class Other : IPhotonPeerListener {
	public LiteLobbyPeer Peer;
	public bool Connected;
	public int Actor;
	public List<EventData> Events = new List<EventData>();

	public Other() {
		Peer = new LiteLobbyPeer(this);
		Peer.Connect("127.0.0.1:" + Play.PhotonPort, "LiteLobby");
	}

	public void Send(byte code, params object[] pairs) {
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		// Arguments alternate key and value, e.g. ("name", "ivan", "gun", 0) gives two entries.
		for (int i = 0; i < pairs.Length; i += 2) h[pairs[i]] = pairs[i + 1];
		Peer.OpRaiseEvent(code, h, true);
		// Flushes at once instead of waiting for the next Service in Frames.
		Peer.SendOutgoingCommands();
	}

	public void Where(Vector3 p) {
		Send(103, "px", "" + p.x, "py", "" + p.y, "pz", "" + p.z, "rx", "0", "ry", "0", "rz", "0", "name", "ivan");
	}

	public System.Collections.Hashtable Got(byte code) {
		EventData e = Events.LastOrDefault(x => x.Code == code);
		// Returns parameter 245 of the newest event with that code, or null if none has arrived.
		return e == null ? null : (System.Collections.Hashtable)e[245];
	}

	public void DebugReturn(DebugLevel level, string message) { }
	/// <summary>
	/// A response to operation 255 that carries key 254 sets Actor, which Other and Baddy wait on.
	/// </summary>
	public void OnOperationResponse(OperationResponse r) { if (r.OperationCode == 255 && r[254] != null) Actor = (int)r[254]; }
	/// <summary>
	/// Any status other than Connect clears the flag.
	/// </summary>
	public void OnStatusChanged(StatusCode s) { Connected = s == StatusCode.Connect; }
	public void OnEvent(EventData e) { Events.Add(e); }
}
