// Stands in for Photon PUN's players, rooms and room options.
using System.Collections.Generic;

public class PhotonPlayer
{
	public int ID;
	public string name;

	public PhotonPlayer(int id, string name)
	{
		ID = id;
		this.name = name;
	}
}

public class RoomInfo
{
	public string name;
	public int maxPlayers;
	public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
}

public class Room : RoomInfo
{
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();

	public Room(string name, int maxPlayers)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
	}

	public int playerCount
	{
		get { return players.Count; }
	}

	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		customProperties.Merge(propertiesToSet);
		PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}
}

public class RoomOptions
{
	/// <summary>
	/// A new RoomOptions starts invisible and closed in this stub; in PUN it starts visible and
	/// open.
	/// </summary>
	public bool isVisible;
	public bool isOpen;
	public int maxPlayers;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}
