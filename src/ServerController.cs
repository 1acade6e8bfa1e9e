using UnityEngine;

/// <summary>
/// The match's players and turn; sits on "MultiplayerManager".
/// </summary>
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
	public bool isMyQueue {
		get { return _isMyQueue; }
		set { _isMyQueue = value; }
	}

	public void StartGame() {
	}

	void ReadyToPlayClient() {
	}

	public void WantToPlayAgain(int player) {
	}
}
