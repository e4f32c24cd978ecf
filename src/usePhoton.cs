/*
 * Keeps one long-lived Photon LiteLobby peer for the game and routes all network traffic through
 * it. Start and ResetStuff create the peer and a fixed list of room names; ConnectToServer
 * connects, and OnStatusChanged joins the lobby once the connection is up. Update pumps the peer,
 * which is what fires OnStatusChanged, OnOperationResponse and OnEvent on the main thread. Static
 * Submit and Send methods raise game events carrying hashtables, and OnEvent sends each received
 * event by code to the baddy, goody, door and projectile scripts, keyed by the sender's actor
 * number. Lobby room-count events fill the arrays read by ShowRooms and JoinRoom, and the
 * STATE_CURRENT string links the steps.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Hashtable = System.Collections.Hashtable;


public class usePhoton : MonoBehaviour, IPhotonPeerListener
{
	
	public const string pServer = "203.0.113.10:5055";
	public const string LobbyForGame = "russiasarmy_lobby";
	private const int pMaxPlayers = 15;
	private const int pMaxRooms = 10;
		
	/// <summary>
	/// Codes 251 to 255 are compared against incoming codes: the room-list pair in OnEvent,
	/// JOINROOM in OnOperationResponse, and LEAVEROOM in both as an event and an operation
	/// response.
	/// </summary>
	private const byte RLUPDATE = 251;
	private const byte RLSTART = 252;
	private const byte PLAYPROPSCHANGED = 253;
	private const byte LEAVEROOM = 254;
	private const byte JOINROOM = 255;
	
	/// <summary>
	/// Game event codes raised by the Submit and Send methods and matched in OnEvent; sender and
	/// receiver must use the same values.
	/// </summary>
	private const byte SHOTS = 93;
	private const byte RG6 = 94;
	private const byte RPG = 95;
	private const byte TALK = 100;
	private const byte DEAD = 101;
	private const byte GUNCHANGE = 102;
	private const byte WHERE = 103;
	private const byte FUCKOFF = 104;
	private const byte ABOUTME = 105;
	private const byte DOOR = 106;
	
	public enum ServerStates : byte
    {
        Offline = 0,
        OutsideOfRooms,
        JoiningLobbyRoom,
        InLobbyRoom,
        JoiningChatRoom,
        InChatRoom
    }	
		
	// useful ref
	public static usePhoton gThis;
	
	/// <summary>
	/// String state set by the connect, join, leave and disconnect steps; OnOperationResponse reads
	/// "joininglobby" to tell a lobby join from a room join, and Update moves "joined" on to
	/// "recieving".
	/// </summary>
	private static string STATE_CURRENT;
	
	public static string gRoomName;
	private static string pName = string.Empty;
	
	/// <summary>
	/// Shared by every static method, which dereferences it directly, so Start must have run before
	/// any of them is called.
	/// </summary>
	private static LiteLobbyPeer Peer;
	/// <summary>
	/// Parallel arrays built together by fillRooms: index i in both describes the same room.
	/// </summary>
	private static string[] pRoomIDs;
	private static int[] pRoomCounts;
	private static float lastSend;
	private static bool reliable = true;
	private static bool sendInstantly;
	
	/// <summary>
	/// Server time seen at the previous GetServerTime call, or at ResetStuff, used to compute the
	/// elapsed delta.
	/// </summary>
	private static long pOldServerTime;
	/// <summary>
	/// Names are the prefix plus a 1-based index, so prefix "abc" with length 3 gives "abc1",
	/// "abc2", "abc3", all with count 0; any earlier counts are replaced.
	/// </summary>
	private void fillRooms(string nName, int nLength)
	{
		pRoomIDs = new string[nLength];
		pRoomCounts = new int[nLength];
		for (int i = 0; i < pRoomIDs.Length; i++)
		{
			pRoomIDs[i] = string.Empty + nName + (i+1);
			pRoomCounts[i] = 0;
		}
	}
	
	/// <summary>
	/// DontDestroyOnLoad keeps this object, and so the peer callbacks, alive across the LoadLevel
	/// calls in ResetStuff and in the room join.
	/// </summary>
	void Start()
	{
		
		Peer = null;
		gThis = this;
		Application.runInBackground = true;
		
		DontDestroyOnLoad(this);
		
		ResetStuff();
	}
	
	/// <summary>
	/// Runs from Start and again on a Disconnect status, so every reconnect gets a new peer, zeroed
	/// room counts and the menu scene.
	/// </summary>
	public void ResetStuff()
	{
		Peer = new LiteLobbyPeer(gThis);
		pOldServerTime = Peer.ServerTimeInMilliSeconds;
		fillRooms("russiasarmy", pMaxRooms);
		STATE_CURRENT = "noname";
		Application.LoadLevel("menu");
	}
	
	/// <summary>
	/// The name is kept for the room join, where it is handed to the spawned player; the connection
	/// finishes later, when OnStatusChanged sees Connect.
	/// </summary>
	public static void ConnectToServer(string nName)
	{
		
		pName = nName;
		Peer.Connect(pServer, "LiteLobby");
		STATE_CURRENT = "connecting";
	}
	
	void Update()
	{
		
		float f = Time.time;
		
		switch(STATE_CURRENT)
		{
		case "joininglobby":	
			break;
		case "joined":			
			STATE_CURRENT = "recieving";
			break;
		case "can't connect":
			break;
		default:
			break;
		}
		
		//send outgoing updates when forced, but at least ten times per second
        if (Peer != null)
        {
            // Pumps when forced or when more than 0.1 s has passed: with lastSend 2.0, a frame at
            // 2.05 does nothing and a frame at 2.11 sends. The dispatch loop drains every queued
            // incoming message, so all callbacks run here.
            if (sendInstantly | f - lastSend > 0.1f)
            {
                sendInstantly = false;
                lastSend = f;
                Peer.SendOutgoingCommands();
                while (Peer.DispatchIncomingCommands()) { };
            }
        }
	}

	/// <summary>
	/// Each Submit method writes under fixed keys ("door", "talk", "killerid") that OnEvent reads
	/// back on the receiving clients.
	/// </summary>
	public static void SubmitDoor(string nName)
	{
		Hashtable newData = new Hashtable();
		
		newData.Add("door", nName);
		Peer.OpRaiseEvent(DOOR, newData, reliable);
	}
	public static void SubmitTalk(string nmessage)
	{
		Hashtable newData = new Hashtable();
		newData.Add("talk", nmessage);
		Peer.OpRaiseEvent(TALK, newData, reliable);
	}
	
	public static void SubmitDead(int nid)
	{
		Hashtable newData = new Hashtable();
		
		newData.Add("killerid", nid);
		Peer.OpRaiseEvent(DEAD, newData, reliable);
	}
	
	/// <summary>
	/// Position and rotation travel as en-US strings under px..pz and rx..rz, which OnEvent parses
	/// back with StringToVector3.
	/// </summary>
	public static void SubmitRG6(Vector3 nPos, Vector3 nRot)
	{
		Hashtable newData = new Hashtable();
		
		newData = VecToHash(newData, nPos, "p");
		newData = VecToHash(newData, nRot, "r");
		
		Peer.OpRaiseEvent(RG6, newData, reliable);
	}
	
	public static void SubmitRPG(Vector3 nPos, Vector3 nRot)
	{
		Hashtable newData = new Hashtable();
		
		newData = VecToHash(newData, nPos, "p");
		newData = VecToHash(newData, nRot, "r");
		
		Peer.OpRaiseEvent(RPG, newData, reliable);
	}
	
	/// <summary>
	/// These pass the caller's hashtable unchanged; OnEvent expects "shots" plus per-target damage
	/// for SHOTS, "name" and "gun" for ABOUTME, and "cheatid" for FUCKOFF.
	/// </summary>
	public static void SubmitWhere(Hashtable nData)
	{
		Peer.OpRaiseEvent(WHERE, nData, reliable);
	}
	public static void SubmitShots(Hashtable ndata)
	{
		Peer.OpRaiseEvent(SHOTS, ndata, reliable);
	}
    public static void SendPlayerInfo(Hashtable nData)
    {
        Peer.OpRaiseEvent(ABOUTME, nData, reliable);
    }
	
	public static void SendBigFuckOff(Hashtable nData)
	{
		Peer.OpRaiseEvent(FUCKOFF, nData, reliable);
	}
	
	/// <summary>
	/// Parameter 254 holds the sender's actor number and 245 the custom content; when either is
	/// missing, id stays 0 and content stays empty.
	/// </summary>
	public virtual void OnEvent(EventData photonEvent)
	{
		int id = 0;
		baddyScript b = null;
		Hashtable content = new Hashtable();
			
		if(photonEvent.Parameters.ContainsKey(254))
		{
			id = (int) photonEvent[254];
			b = baddyScript.FindBaddy(id);
		}
		if(photonEvent.Parameters.ContainsKey(245))
		{
			content = (Hashtable) photonEvent[245];
		}
		
		switch(photonEvent.Code)
		{
		case RLSTART:
			RoomsToLists(content);
			break;
		case RLUPDATE:
			RoomsToLists(content);
			break;
		case DOOR:
			doorScript.OpenDoor("" + content["door"]);
			break;
		case TALK:
			goodyScript.Feedback("" + content["talk"]);
			break;
		// A WHERE event from a sender with no baddy yet creates one, with the sender's id added to
		// its data; later WHERE events update it.
		case WHERE:
			if(b != null)
			{
				b.NewStuff(content);
			}
			else
			{
				content.Add("id", id);
				baddyScript.NewBaddy(content);
			}
			break;
        case ABOUTME:
            if (b != null)
            {
				// The entry message shows only while the baddy's name is still empty, so it
				// appears once per player.
				if(b.pName == string.Empty) goodyScript.Feedback(content["name"] + " has entered");
                b.pName = "" + content["name"];
                b.WhichGun((int)content["gun"]);
            }
            break;
		case SHOTS:
			if(b != null)
			{
				// Content maps target ID strings to damage, e.g. {"shots":3,"7":20} adds 3 to the
				// shooter's pShots and calls Hurt(20, shooter) on whichever player has pID 7,
				// local or remote.
				int thisShots = (int) content["shots"];
				b.pShots += thisShots;
				b.pWaitGun = 0;
				
				if(content["" + goodyScript.gGoody.pID] != null)
				{
					goodyScript.gGoody.Hurt((int) content["" + goodyScript.gGoody.pID], id);
				}
				for(int j = 0 ; j < baddyScript.gBaddies.Length ; j ++)
				{	
					baddyScript tBaddy = baddyScript.gBaddies[j];
					string tID = "" + tBaddy.pID;
					if(content[tID] != null)
					{
						tBaddy.Hurt((int) content[tID], id);
					}
				}
			}
			break;
		case RG6:
			if(b != null)
			{
				Vector3 tPos = StringToVector3("" + content["px"], "" + content["py"], "" + content["pz"]);
				Vector3 tRot = StringToVector3("" + content["rx"], "" + content["ry"], "" + content["rz"]);
				
				RG6Script.newRG6(tPos, tRot, id);
			}
			break;
		case RPG:
			if(b != null)
			{
				Vector3 tPos = StringToVector3("" + content["px"], "" + content["py"], "" + content["pz"]);
				Vector3 tRot = StringToVector3("" + content["rx"], "" + content["ry"], "" + content["rz"]);
				
				RPGScript.newRPG(tPos, tRot, id);
			}
			break;
		case DEAD:
			if(b != null)
			{
				// The killer is looked up among remote baddies first, then matched against the
				// local player; if neither matches, the default string is used.
				string killerName = "melvatro";
				int kid = (int) content["killerid"];
				baddyScript bad = baddyScript.FindBaddy(kid);
				if(bad != null)
				{
					killerName = bad.pName;
				}
				else if(kid == goodyScript.gGoody.pID)
				{
					killerName = goodyScript.gGoody.pName;
				}
				
				goodyScript.Feedback(b.pName + " is redder than ever, thanks to " + killerName);
				b.Die();
				
			}
			break;
		case FUCKOFF:
			// Every client receives this, but only the one whose local player ID equals cheatid
			// reacts.
			int cheatid = (int) content["cheatid"];
			if(cheatid == goodyScript.gGoody.pID) goodyScript.gGoody.FuckOffCheat();
			break;
		// A leave event from a known sender removes that sender's baddy.
		case LEAVEROOM:
			if(b != null)
			{
				b.Die();
			}
			break;
		default:
		break;
		}

	}
	
	/// <summary>
	/// The JOINROOM response comes back for both the lobby join and the room join, and
	/// STATE_CURRENT tells them apart. A room join loads the barracks scene, spawns the player
	/// prefab at (1000,100,1000) and gives it the actor number from parameter 254 and the stored
	/// name.
	/// </summary>
	public virtual void OnOperationResponse(OperationResponse operationResponse)
	{
		switch(operationResponse.OperationCode)
		{
		case JOINROOM:			
			if(STATE_CURRENT == "joininglobby")
			{
				titleMenuScript.SetMenuState("Lobby");
			}
			else
			{
				Application.LoadLevel("barracks");
				GameObject goodyPre = Resources.Load("Prefabs/goodyprefab") as GameObject;
				GameObject goodyGob = Instantiate(goodyPre, new Vector3(1000, 100, 1000), Quaternion.identity) as GameObject;
				goodyScript good = goodyGob.GetComponent("goodyScript") as goodyScript;
				good.HeaveHo((int) operationResponse[254], pName);
				STATE_CURRENT = "joined";
			}
			
			break;
		case LEAVEROOM:
			DisconnectFromServer();
			break;
		default:
		break;
		}
	}
	
	/// <summary>
	/// Connect joins the lobby and Disconnect resets everything back to the splash menu; every
	/// other status is only logged.
	/// </summary>
	public virtual void OnStatusChanged(StatusCode statusCode)
	{
		switch (statusCode)
		{
		case StatusCode.Connect:
			Debug.Log("connected successfully to " + pServer);
			
			Peer.OpJoin(LobbyForGame);
			
			titleMenuScript.SetMenuState("Pre-lobby");
			STATE_CURRENT = "joininglobby";
			break;
		case StatusCode.Disconnect:
			Debug.Log("connection closed");
			STATE_CURRENT = "disconnected";
			ResetStuff();
			titleMenuScript.SetMenuState("Splash");
			break;
		case StatusCode.DisconnectByServer:
			Debug.Log("Timeout Disconnect by server.\nThe server did not get responses in time.");
			break;
		case StatusCode.Exception:
			Debug.Log("Communication terminated by Exception.\nProbably the server shutdown locally.\nOr the network connection terminated.");
			break;
		case StatusCode.SecurityExceptionOnConnect:
			Debug.Log("Security Exception on connect.\nMost likely, the policy request failed.\nIs Photon and the Policy App running?");
			break;
		case StatusCode.DisconnectByServerLogic:
			Debug.Log("Disconnect by server.\nThe servers logic (application) disconnected this client for some reason.");
			break;
		case StatusCode.TimeoutDisconnect:
			Debug.Log("Disconnect due to timeout.\nProbably the server shutdown locally.\nOr the network connection terminated.");
			break;
		case StatusCode.DisconnectByServerUserLimit:
			Debug.Log("Server reached it's user limit.\nThe server is currently not accepting connections.\nThe license does not allow it.");
			break;
		case StatusCode.ExceptionOnConnect:
			Debug.Log("Connection failed.\nIs the server online? Firewall open?");
			break;
		default:
			Debug.Log("StatusCode not handled: " + statusCode);
			break;
		}
	}
	
	public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
    }
	

	/// <summary>
	/// Logs each key and value with its runtime type, separated by "*".
	/// </summary>
	public static void HashtableToConsole(Hashtable neutronEvent)
	{
		if(neutronEvent == null) return;
		
		string s = string.Empty;
		foreach (object thekey in neutronEvent.Keys)
		{
			s+= "(" + thekey.GetType() + ")" + thekey + "=(" + neutronEvent[thekey].GetType() + ")" + neutronEvent[thekey] + "*";
		}
		Debug.Log("thehash=" +s);
	}

	/// <summary>
	/// Keys are room names and values are player counts; names not in pRoomIDs are ignored, and
	/// rooms absent from the event keep their old count. Convert.ToInt32 accepts any numeric type
	/// the value arrives as.
	/// </summary>
	public void RoomsToLists(Hashtable neutronEvent)
	{
		foreach(object thekey in neutronEvent.Keys)
		{
			string s = string.Empty + thekey;
			int ct = System.Convert.ToInt32(neutronEvent[thekey]);
			for(int i = 0 ; i < pRoomIDs.Length ; i ++)
			{
				if(pRoomIDs[i] == s)
				{
					pRoomCounts[i] = ct;
				}
			}
		}
	}
	
	/// <summary>
	/// A count of 4 shows "name...4/15"; 15 or more shows "name...FULL". The limit applies only to
	/// this display.
	/// </summary>
	public static string[] ShowRooms()
	{
		string[] rs = new string[pRoomIDs.Length];
		for(int i = 0 ; i < pRoomIDs.Length ; i ++)
		{
			string rlist;
			if(pRoomCounts[i] < pMaxPlayers)
			{
				rlist = (pRoomIDs[i] + "..." + pRoomCounts[i] + "/" + pMaxPlayers);
			}
			else 
			{
				rlist = (pRoomIDs[i] + "...FULL");
			}
			rs[i] = rlist;
		}
		return rs;
	}
	
	/// <summary>
	/// nRoomNum is a 0-based index into pRoomIDs. Setting "joining" makes the JOINROOM response
	/// count as a room join.
	/// </summary>
	public static void JoinRoom(int nRoomNum)
	{ 
		gRoomName = pRoomIDs[nRoomNum];
	
		Peer.OpJoinFromLobby(gRoomName, LobbyForGame, null, false);
		
		STATE_CURRENT = "joining";
	}
	
	/// <summary>
	/// Dictionary-like input prints as "{k=v, k2=v2}", anything else as "[a, b]", and null as
	/// "null". A collection counts as dictionary-like by its type or when its first element is a
	/// DictionaryEntry; an ArrayList of entries keeps the key=value text but gets square brackets.
	/// For a NameValueCollection only the first value of each key is printed.
	/// </summary>
	public static string CollectionToString(ICollection c)
	{
        StringBuilder s = new StringBuilder();
        if (c != null)
        {
            ArrayList vals = new ArrayList(c);
            bool isDictionary = c is System.Collections.Hashtable || c is IDictionary || c is System.Collections.Specialized.NameValueCollection || (vals.Count > 0 && vals[0] is DictionaryEntry);
            for (int i = 0; i < vals.Count; i++)
            {
                if (vals[i] == null)
                {
                    s.Append("null");
                }
                else
                {
                    if (!isDictionary)
                    {
                        s.Append(vals[i]);
                    }
                    else
                    {
                        isDictionary = true;
                        if (c is System.Collections.Specialized.NameValueCollection)
                        {
                            s.Append(((System.Collections.Specialized.NameValueCollection)c).GetKey(i));
                        }
                        else
                        {
                            s.Append(((DictionaryEntry)vals[i]).Key);
                        }
                        s.Append("=");
                        if (c is System.Collections.Specialized.NameValueCollection)
                        {
                            s.Append(((System.Collections.Specialized.NameValueCollection)c).GetValues(i)[0]);
                        }
                        else
                        {
                            s.Append(((DictionaryEntry)vals[i]).Value);
                        }
                    }
                }

                if (i < vals.Count - 1)
                {
                    s.Append(", ");
                }
            }

            if (isDictionary && c is ArrayList)
            {
                isDictionary = false;
            }

            if (isDictionary)
            {
                s.Insert(0, "{");
                s.Append("}");
            }
            else
            {
                s.Insert(0, "[");
                s.Append("]");
            }
        }
        else
        {
            s.Insert(0, "null");
        }

        return s.ToString();
    }
	
	/// <summary>
	/// The server's LEAVEROOM response then reaches OnOperationResponse, which disconnects.
	/// </summary>
	public static void LeaveRoom()
	{
		if(Peer != null)
		{
			Peer.OpLeave();
			STATE_CURRENT = "leaving";
			Debug.Log("leaving");
		}
	}
	
	/// <summary>
	/// Service is called after Disconnect so the disconnect is sent out before the peer's thread is
	/// stopped.
	/// </summary>
	public static void DisconnectFromServer()
	{
		
		if(Peer != null)
		{
			Peer.Disconnect();
			Peer.Service();
			Peer.StopThread();
		}
		STATE_CURRENT = "disconnecting";
	}
	
	public static void CustomLeave()
	{
	}
	
	/// <summary>
	/// Leaves and disconnects straight away without waiting for the leave response.
	/// </summary>
	void OnApplicationQuit()
	{
		ForceQuit();
	}
	
	void ForceQuit()
	{
		LeaveRoom();
		DisconnectFromServer();
	}
	
	/// <summary>
	/// en-US parsing matches what VecToHash writes, so "1.5" reads as 1.5 whatever the device
	/// locale. float.Parse throws on an empty or non-numeric string.
	/// </summary>
	public static Vector3 StringToVector3(string nX, string nY, string nZ)
	{
		CultureInfo ci = new CultureInfo("en-US");
		
		Vector3 newVec = new Vector3(0, 0, 0);
		
		newVec.x = float.Parse(nX, ci);
		
		newVec.y = float.Parse(nY, ci);
		
		newVec.z = float.Parse(nZ, ci);
		
		return newVec;
	}
	
	public static float StringToFloat(string nNum)
	{
		CultureInfo ci = new CultureInfo("en-US");
		
		return float.Parse(nNum, ci);
	}
	
	/// <summary>
	/// Adds prefix+x/y/z: prefix "p" with (1.5, 0, -2) gives px "1.5", py "0", pz "-2". It changes
	/// the given table and returns it, and Hashtable.Add throws if one of those keys is already
	/// there.
	/// </summary>
	public static Hashtable VecToHash(Hashtable nData, Vector3 nVec, string nString)
	{
		CultureInfo ci = new CultureInfo("en-US");
		
		nData.Add(nString + "x", nVec.x.ToString(ci));
		
		nData.Add(nString + "y", nVec.y.ToString(ci));
		
		nData.Add(nString + "z", nVec.z.ToString(ci));
		
		return nData;
	}
	
	/// <summary>
	/// Returns the milliseconds since the previous call and stores the new reading: old 10000 and
	/// now 10250 gives 250. If the clock reads lower than last time, 5000 is returned instead.
	/// </summary>
	public static long GetServerTime()
	{
		long serverTime = Peer.ServerTimeInMilliSeconds;
		long td = serverTime - pOldServerTime;
		if(td < 0) td = 5000;
		pOldServerTime = serverTime;
		return td;
	}
}
