// Stands in for Photon PUN's PhotonNetwork: an in-process server where no other player ever comes by itself.
using System.Reflection;
using UnityEngine;

public enum PeerState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined, Disconnected }

public enum CloudRegionCode { none }

public static class PhotonHandler
{
	public static CloudRegionCode BestRegionCodeInPreferences;
}

public class NetworkingPeer
{
	public string ServerAddress = "in-process";
}

public static class PhotonNetwork
{
	public static bool automaticallySyncScene;
	public static bool offlineMode;
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(1, string.Empty);
	public static PeerState connectionStateDetailed { get; private set; }
	public static Room room { get; private set; }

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

	public static void JoinRandomRoom()
	{
		Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
	}

	public static void CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		room = new Room(string.IsNullOrEmpty(roomName) ? System.Guid.NewGuid().ToString() : roomName, options.maxPlayers);
		room.players.Add(player);
		connectionStateDetailed = PeerState.Joined;
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	// Leaving a room goes back to the lobby.
	public static void LeaveRoom()
	{
		if (room == null)
			return;
		room = null;
		connectionStateDetailed = PeerState.JoinedLobby;
		Send("OnLeftRoom");
		Send("OnJoinedLobby");
	}

	public static void Disconnect()
	{
		if (!connected)
			return;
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
		connectionStateDetailed = PeerState.PeerCreated;
		room = null;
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
