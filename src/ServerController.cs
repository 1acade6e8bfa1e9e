/*
 * Holds one match's player data and whose turn it is, for other scripts to reach through the
 * static serverController. StartGame marks this side ready in the room properties, and
 * ReadyToPlayClient opens play, giving cue control only to the side whose turn it is.
 */
using UnityEngine;

/// <summary>
/// The match's players and turn; sits on "MultiplayerManager".
/// </summary>
[RequireComponent(typeof(ServerMessenger))]
public class ServerController : MonoBehaviour {
	public static ServerController serverController;
	public static LogicAI logicAI;

	public ServerMessenger serverMessenger;

	public string myName;
	public string otherName;
	public int coins;
	public int otherCoins;
	public int prize;
	public int myLevel;
	public int othersLevel;
	public int otherNetworkPlayer;

	public bool _isMyQueue;
	/// <summary>
	/// FOGGameManager flips this after a shot where the turn is not kept, and LogicAI shoots only
	/// while it is false.
	/// </summary>
	public bool isMyQueue {
		get { return _isMyQueue; }
		set { _isMyQueue = value; }
	}

	void Awake() {
		serverMessenger = GetComponent<ServerMessenger>();
	}

	public void StartGame() {
		// The game over screen asks every frame until it closes.
		if (MultiplayerManager.instance.inGame)
			return;
		myLevel = PlayerStats.level;
		MultiplayerManager.instance.Game();

		// This side is ready; FOGGame starts play once both are.
		ExitGames.Client.Photon.Hashtable ready = new ExitGames.Client.Photon.Hashtable();
		// The room owner sets the first player's flag and the other side sets the second, so each
		// side writes only its own key.
		ready[MultiplayerManager.instance.roomOwner ? FOGGame.PROPERTIES_PLAYER1_READY : FOGGame.PROPERTIES_PLAYER2_READY] = true;
		MultiplayerManager.UpdateRoom(true, ready);
	}

	void ReadyToPlayClient() {
		Debug.Log("Ready to play, my turn: " + isMyQueue);
		FindObjectOfType<InGameScreen>().StopWaiting();
		MultiplayerManager.instance.gameManager.playing = true;
		MultiplayerManager.instance.canRotateCue = isMyQueue;
		MultiplayerManager.instance.canControlCue = isMyQueue;
	}

	public void WantToPlayAgain(int player) {
		MultiplayerManager.instance.SendRPCToNetworkPlayer("SpectatorAccepted", player);
	}
}
