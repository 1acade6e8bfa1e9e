using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Applies the 8-ball rules when the balls stop after a shot. Groups: 1 solids (1-7), 2 stripes (9-15).
/// </summary>
public class FOGGameManager : MonoBehaviour {
	public bool needToChangeQueue;
	public bool needToForceChangeQueue;
	public bool setMoveInTable;
	public string gameInfoErrorText;
	public bool mainBallIsOut;
	public bool playerDisconnected;

	[System.NonSerialized] public bool playing;
	// The local player's group; the opponent has the other one.
	[System.NonSerialized] public int myGroup;

	List<BallController> inPlay = new List<BallController>();
	List<int> potted = new List<int>();

	public static int Group(int id) {
		return id < 8 ? 1 : 2;
	}

	public int ShooterGroup() {
		if (myGroup == 0 || ServerController.serverController.isMyQueue)
			return myGroup;
		return 3 - myGroup;
	}

	// Every ball of the group was out before this shot.
	public bool Cleared(int group) {
		foreach (BallController ball in InGameScreen.cueController.ballControllers)
		{
			if (ball.id != 0 && ball.id != 8 && Group(ball.id) == group && (!ball.ballIsOut || potted.Contains(ball.id)))
				return false;
		}
		return true;
	}

	// The ball the shooter of that group must hit first.
	public bool IsTarget(BallController ball, int group) {
		if (ball.id == 0)
			return false;
		if (group == 0)
			return ball.id != 8;
		if (Cleared(group))
			return ball.id == 8;
		return ball.id != 8 && Group(ball.id) == group;
	}

	public void OnShot() {
		needToChangeQueue = false;
		needToForceChangeQueue = false;
		setMoveInTable = false;
		gameInfoErrorText = string.Empty;
		mainBallIsOut = false;
		inPlay.Clear();
		foreach (BallController ball in InGameScreen.cueController.ballControllers)
		{
			if (!ball.ballIsOut)
				inPlay.Add(ball);
		}
	}

	public void OnBallsStopped() {
		CueController cue = InGameScreen.cueController;
		ServerController server = ServerController.serverController;
		foreach (BallController ball in inPlay)
		{
			if (ball.ballIsOut)
				potted.Add(ball.id);
		}
		Debug.Log("Potted: " + string.Join(", ", potted));

		if (!server)
		{
			if (cue.ballController.ballIsOut)
				BallInHand(cue, true);
			potted.Clear();
			if (!cue.isTutorial)
				FOGGame.me.PracticeCheck();
			return;
		}

		int group = ShooterGroup();
		BallController first = cue.ballController.firstHit;
		if (needToForceChangeQueue)
			Foul(gameInfoErrorText);
		else if (cue.ballController.ballIsOut)
			Foul("potted the cue ball");
		else if (!first)
			Foul("hit no ball");
		else if (!IsTarget(first, group))
			Foul("hit the wrong ball first");

		if (potted.Contains(8))
		{
			bool shooterWins = group != 0 && Cleared(group) && !setMoveInTable;
			GameOver(shooterWins == server.isMyQueue);
			return;
		}

		if (!setMoveInTable)
		{
			bool keepTurn = false;
			foreach (int id in potted)
			{
				if (group == 0 && id != 0)
				{
					group = Group(id);
					myGroup = server.isMyQueue ? group : 3 - group;
					Debug.Log((server.isMyQueue ? server.myName : server.otherName) + " plays " + (group == 1 ? "solids" : "stripes"));
				}
				keepTurn |= id != 0 && Group(id) == group;
			}
			needToChangeQueue = !keepTurn;
		}
		potted.Clear();

		if (setMoveInTable)
		{
			Global.Popup((server.isMyQueue ? server.myName : server.otherName) + " " + gameInfoErrorText, MainMenuInterfaceManager.SoundEffect(MainMenuInterfaceManager.SFX.Foul));
			// A popup already open sounds again: its source replays the clip just set.
			FindObjectOfType<FOGPopup>().audio.Play();
		}
		if (needToChangeQueue)
			server.isMyQueue = !server.isMyQueue;
		if (setMoveInTable)
		{
			BallInHand(cue, server.isMyQueue);
			if (!server.isMyQueue)
				MultiplayerManager.instance.SendRPCToNetworkPlayer("MakeRemoteGlow", server.otherNetworkPlayer);
		}
		MultiplayerManager.instance.canRotateCue = server.isMyQueue;
		MultiplayerManager.instance.canControlCue = server.isMyQueue;
	}

	void Foul(string reason) {
		Debug.Log("Foul: " + reason);
		needToChangeQueue = true;
		needToForceChangeQueue = true;
		setMoveInTable = true;
		gameInfoErrorText = reason;
	}

	// The cue ball goes back on the table, to be placed by the player whose turn it is.
	void BallInHand(CueController cue, bool mine) {
		if (cue.ballController.ballIsOut)
			cue.ReturnBall(cue.ballController);
		cue.ballInHand = true;
		if (mine)
		{
			FOGGame.me.ShowHand(cue.ballController.transform);
			FOGGame.me.MakeGlow(cue.ballController.transform);
		}
	}

	void GameOver(bool iWin) {
		Debug.Log("Game over, " + (iWin ? "won" : "lost"));
		playing = false;
		ServerController.serverController.isMyQueue = iWin;
		MultiplayerManager.instance.canRotateCue = false;
		MultiplayerManager.instance.canControlCue = false;
		FindObjectOfType<InGameScreen>().OnGameOver();
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		// A leave before play counts as one during play; after game over the result stands.
		if (FindObjectOfType<InGameScreen>().mode == InGameScreen.InGameMenuMode.GameOver)
			return;
		playerDisconnected = true;
		GameOver(true);
	}
}
