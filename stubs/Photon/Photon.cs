// Replacement for the Photon client library: the types that the game calls and a LiteLobbyPeer that talks to the
// LiteLobby server stand-in (stubs/Server) over TCP, with values that keep their types on the wire.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ExitGames.Client.Photon {
	public interface IPhotonPeerListener {
		void DebugReturn(DebugLevel level, string message);
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
		void OnEvent(EventData photonEvent);
	}

	public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }

	public enum StatusCode { Connect, Disconnect, Exception, ExceptionOnConnect, SecurityExceptionOnConnect, TimeoutDisconnect, DisconnectByServer, DisconnectByServerLogic, DisconnectByServerUserLimit }

	public class Hashtable : System.Collections.Hashtable { }

	public class EventData {
		public byte Code;
		public Dictionary<byte, object> Parameters;
		public object this[byte key] { get { object v; return Parameters.TryGetValue(key, out v) ? v : null; } }
	}

	public class OperationResponse {
		public byte OperationCode;
		public Dictionary<byte, object> Parameters;
		public object this[byte key] { get { object v; return Parameters.TryGetValue(key, out v) ? v : null; } }
	}

	// The wire format shared with the server stand-in: a message is its kind (request, response, event or time), its code,
	// and its parameters, each value written with its type.
	public static class Wire {
		public const byte Request = 0, Response = 1, Event = 2, Time = 3;

		public static byte[] Pack(byte kind, byte code, Dictionary<byte, object> parameters) {
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write(kind);
			w.Write(code);
			w.Write((byte)parameters.Count);
			foreach (KeyValuePair<byte, object> p in parameters) {
				w.Write(p.Key);
				Write(w, p.Value);
			}
			return m.ToArray();
		}

		public static Dictionary<byte, object> Read(BinaryReader r, out byte kind, out byte code) {
			kind = r.ReadByte();
			code = r.ReadByte();
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			for (int n = r.ReadByte(); n > 0; n--) {
				byte key = r.ReadByte();
				parameters[key] = ReadValue(r);
			}
			return parameters;
		}

		/// <summary>
		/// Only int, string, byte, dictionaries and null have a form here, and any other value
		/// throws. The real Photon protocol also carries types such as floats, booleans and arrays.
		/// </summary>
		static void Write(BinaryWriter w, object v) {
			if (v is int) { w.Write('i'); w.Write((int)v); }
			else if (v is string) { w.Write('s'); w.Write((string)v); }
			else if (v is byte) { w.Write('b'); w.Write((byte)v); }
			else if (v is IDictionary) {
				IDictionary d = (IDictionary)v;
				w.Write('h');
				w.Write(d.Count);
				foreach (DictionaryEntry e in d) {
					Write(w, e.Key);
					Write(w, e.Value);
				}
			} else if (v == null) w.Write('n');
			else throw new ArgumentException("no wire form for " + v.GetType());
		}

		static object ReadValue(BinaryReader r) {
			switch (r.ReadChar()) {
			case 'i': return r.ReadInt32();
			case 's': return r.ReadString();
			case 'b': return r.ReadByte();
			case 'h':
				Hashtable h = new Hashtable();
				for (int n = r.ReadInt32(); n > 0; n--) {
					object key = ReadValue(r);
					h[key] = ReadValue(r);
				}
				return h;
			default: return null;
			}
		}
	}

	public class LiteLobbyPeer {
		readonly IPhotonPeerListener listener;
		readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
		readonly List<byte[]> outgoing = new List<byte[]>();
		readonly Stopwatch clock = new Stopwatch();
		TcpClient client;
		int serverTime;

		public LiteLobbyPeer(IPhotonPeerListener listener) { this.listener = listener; }

		// The server's clock, taken on connecting and advanced by the local clock since.
		public int ServerTimeInMilliSeconds { get { return serverTime + (int)clock.ElapsedMilliseconds; } }

		// PHOTON_SERVER, when set, takes the place of the address given.
		public void Connect(string address, string application) {
			string setting = Environment.GetEnvironmentVariable("PHOTON_SERVER");
			if (!string.IsNullOrEmpty(setting)) address = setting;
			TcpClient c = new TcpClient();
			client = c;
			lock (outgoing) outgoing.Clear();
			Task.Run(() => Receive(c, address));
		}

		void Receive(TcpClient c, string address) {
			try {
				int colon = address.LastIndexOf(':');
				c.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
			} catch (Exception) {
				if (client == c) {
					client = null;
					incoming.Enqueue(() => listener.OnStatusChanged(StatusCode.ExceptionOnConnect));
				}
				return;
			}
			try {
				BinaryReader r = new BinaryReader(c.GetStream());
				while (true) {
					byte kind, code;
					Dictionary<byte, object> p = Wire.Read(r, out kind, out code);
					if (kind == Wire.Time) {
						serverTime = (int)p[0];
						clock.Restart();
						incoming.Enqueue(() => listener.OnStatusChanged(StatusCode.Connect));
					} else if (kind == Wire.Response) {
						incoming.Enqueue(() => listener.OnOperationResponse(new OperationResponse { OperationCode = code, Parameters = p }));
					} else {
						incoming.Enqueue(() => listener.OnEvent(new EventData { Code = code, Parameters = p }));
					}
				}
			} catch (Exception) {
				if (client == c) {
					client = null;
					incoming.Enqueue(() => listener.OnStatusChanged(StatusCode.Disconnect));
				}
			}
		}

		void Op(byte code, Dictionary<byte, object> parameters) {
			lock (outgoing) outgoing.Add(Wire.Pack(Wire.Request, code, parameters));
		}

		public void OpJoin(string lobbyName) { Op(255, new Dictionary<byte, object> { { 255, lobbyName } }); }
		/// <summary>
		/// actorProperties and broadcastActorProperties are ignored; the real peer sends them with
		/// the join request.
		/// </summary>
		public void OpJoinFromLobby(string roomName, string lobbyName, System.Collections.Hashtable actorProperties, bool broadcastActorProperties) {
			Op(255, new Dictionary<byte, object> { { 255, roomName }, { 242, lobbyName } });
		}
		/// <summary>
		/// sendReliable is ignored and every event goes through the one TCP stream. The real peer
		/// sends unreliable events without resending them.
		/// </summary>
		public void OpRaiseEvent(byte eventCode, System.Collections.Hashtable evData, bool sendReliable) {
			Op(253, new Dictionary<byte, object> { { 244, eventCode }, { 245, evData } });
		}
		public void OpLeave() { Op(254, new Dictionary<byte, object>()); }

		public void SendOutgoingCommands() {
			TcpClient c = client;
			lock (outgoing) {
				try {
					if (c != null && c.Connected) foreach (byte[] b in outgoing) c.GetStream().Write(b);
				} catch (Exception) { }
				if (c == null || c.Connected) outgoing.Clear();
			}
		}

		// Runs one waiting callback on the caller's thread; true while more wait.
		public bool DispatchIncomingCommands() {
			Action a;
			if (!incoming.TryDequeue(out a)) return false;
			a();
			return !incoming.IsEmpty;
		}

		public void Service() {
			SendOutgoingCommands();
			while (DispatchIncomingCommands()) { }
		}

		public void Disconnect() {
			if (client == null) return;
			SendOutgoingCommands();
			StopThread();
			incoming.Enqueue(() => listener.OnStatusChanged(StatusCode.Disconnect));
		}

		public void StopThread() {
			TcpClient c = client;
			client = null;
			if (c != null) c.Close();
		}
	}
}
