// Stands in for Photon PUN's PhotonNetwork: an in-process server where no other player ever comes by itself.
// It answers room operations a short simulated time later, as a server does; offline mode plays in a local room at once, as in PUN.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PeerState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined, Disconnected }

public enum CloudRegionCode { none }

// As in PUN, the handler object dispatches the server's answers in its Update; answers in flight are lost with it.
public class PhotonHandler : MonoBehaviour
{
	public static CloudRegionCode BestRegionCodeInPreferences;
	internal static PhotonHandler instance;
	internal readonly Queue<KeyValuePair<double, System.Action>> answers = new Queue<KeyValuePair<double, System.Action>>();

	void Update()
	{
		while (answers.Count > 0 && answers.Peek().Key <= Time.unscaledNow + 1e-9)
			answers.Dequeue().Value();
	}
}

public class NetworkingPeer
{
	public string ServerAddress = "in-process";
}

public static class PhotonNetwork
{
	// A server's answer takes this long, in unscaled seconds.
	const double Latency = 0.1;
	static bool offline;
	public static bool automaticallySyncScene;
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(1, string.Empty);
	public static PeerState connectionStateDetailed { get; private set; }
	public static Room room { get; private set; }

	// As in PUN: going offline is being connected at once, with no lobby; going back is being disconnected.
	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline)
				return;
			offline = value;
			room = null;
			connectionStateDetailed = value ? PeerState.ConnectedToMaster : PeerState.Disconnected;
			if (value)
				Send("OnConnectedToMaster");
		}
	}

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; }
	}

	public static bool connected
	{
		get { return connectionStateDetailed != PeerState.PeerCreated && connectionStateDetailed != PeerState.Disconnected; }
	}

	// Connecting takes no time here.
	public static bool connecting
	{
		get { return false; }
	}

	public static bool connectedAndReady
	{
		get { return connected; }
	}

	public static bool insideLobby
	{
		get { return connectionStateDetailed == PeerState.JoinedLobby; }
	}

	public static bool inRoom
	{
		get { return room != null; }
	}

	// Only the local player makes rooms, so it is their master.
	public static PhotonPlayer masterClient
	{
		get { return room != null ? player : null; }
	}

	public static bool isMasterClient
	{
		get { return room != null; }
	}

	public static int countOfPlayers
	{
		get { return room != null ? room.playerCount : connected ? 1 : 0; }
	}

	public static void ConnectUsingSettings(string gameVersion)
	{
		if (connected)
			return;
		connectionStateDetailed = PeerState.ConnectedToMaster;
		Send("OnConnectedToMaster");
		connectionStateDetailed = PeerState.JoinedLobby;
		Send("OnJoinedLobby");
	}

	public static RoomInfo[] GetRoomList()
	{
		return new RoomInfo[0];
	}

	// Offline, as in PUN, a random room is a new local one, once the last one was left.
	public static void JoinRandomRoom()
	{
		if (offlineMode && room != null)
			Debug.LogError("JoinRandomRoom failed: offline, a room must be left before another is entered");
		else if (offlineMode)
			CreateRoom("offline room", new RoomOptions(), TypedLobby.Default);
		else
			Answer(() => Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
	}

	public static void CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		Answer(() =>
		{
			room = new Room(string.IsNullOrEmpty(roomName) ? System.Guid.NewGuid().ToString() : roomName, options.maxPlayers);
			room.players.Add(player);
			connectionStateDetailed = PeerState.Joined;
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
	}

	// Leaving a room goes back to the lobby, or offline to no room.
	public static void LeaveRoom()
	{
		if (room == null)
			return;
		Answer(() =>
		{
			room = null;
			connectionStateDetailed = offlineMode ? PeerState.ConnectedToMaster : PeerState.JoinedLobby;
			Send("OnLeftRoom");
			if (!offlineMode)
				Send("OnJoinedLobby");
		});
	}

	// Disconnecting drops the answers still on their way, and ends offline mode.
	public static void Disconnect()
	{
		if (!connected)
			return;
		if (PhotonHandler.instance)
			PhotonHandler.instance.answers.Clear();
		offlineMode = false;
		room = null;
		connectionStateDetailed = PeerState.Disconnected;
		Send("OnDisconnectedFromPhoton");
	}

	// Nothing a remote player sends is buffered here.
	public static void RemoveRPCs(PhotonPlayer target)
	{
	}

	// A remote player owns no networked objects here.
	public static void DestroyPlayerObjects(PhotonPlayer target)
	{
	}

	internal static void Reset()
	{
		player = new PhotonPlayer(1, string.Empty);
		offline = false;
		connectionStateDetailed = PeerState.PeerCreated;
		room = null;
	}

	// Offline mode answers within the call; a server a short simulated time later, in the handler's Update.
	static void Answer(System.Action answer)
	{
		if (offlineMode)
		{
			answer();
			return;
		}
		if (!PhotonHandler.instance)
		{
			GameObject handler = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(handler);
			PhotonHandler.instance = handler.AddComponent<PhotonHandler>();
		}
		PhotonHandler.instance.answers.Enqueue(new KeyValuePair<double, System.Action>(Time.unscaledNow + Latency, answer));
	}

	// As in PUN: every active MonoBehaviour with a method of that name gets it, with the argument if it takes one.
	// An object already being destroyed this frame is gone by the time a server's answer arrives.
	internal static void Send(string callback, object argument = null)
	{
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (Engine.toDestroy.Exists(p => p.Key == behaviour.gameObject))
				continue;
			MethodInfo method = behaviour.GetType().GetMethod(callback, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				Invoke(behaviour, method, method.GetParameters().Length > 0 ? new object[] { argument } : null);
		}
	}

	// A callback's exception is logged (Host.exceptions) and the others still run, as in Unity.
	internal static void Invoke(MonoBehaviour target, MethodInfo method, object[] arguments)
	{
		try
		{
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}
}
