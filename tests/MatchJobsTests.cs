/*
 * Plays 8-ball matches by sending text commands to the game. Start boots the game, fixes the
 * random seed and names the player Alice. Each test then clicks menus, lets simulated time pass
 * and shoots through the same touch, slider and release commands a player's input goes through.
 * The helpers read the current cue controller, server controller and rules manager from the game's
 * statics on every access, so they give whichever match is running and are only meaningful once
 * one exists. Where play would be slow to arrange, tests place balls or set the turn directly.
 * They then check the turn, the ball in hand, foul texts, coins and stats.
 */
using System.Linq;
using GameStart;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8 to 14 of shared/jobs.md and the match's 8-ball rules, through the start's scenes.</summary>
public class MatchJobsTests : GameTest
{
	/// <summary>
	/// These are properties, not stored fields, so every access reads the game's current static.
	/// Rules converts to false while no rules manager exists, which is what the WaitFor conditions
	/// test before reading playing.
	/// </summary>
	static CueController Cue { get { return InGameScreen.cueController; } }
	static ServerController Server { get { return ServerController.serverController; } }
	static FOGGameManager Rules { get { return MultiplayerManager.instance.gameManager; } }

	static void Start()
	{
		Commands.Boot();
		// Seeding after Boot makes the game's random choices repeat from run to run. The 6 seconds
		// of simulated time let start-up run before the name is typed and Done is clicked.
		Random.InitState(5);
		Commands.Run("wait 6");
		Commands.Run("type NameField Alice");
		Commands.Run("click Done");
	}

	static void WaitFor(System.Func<bool> done, int seconds = 60)
	{
		// Polls in quarter-second steps of simulated time, so the default 60 seconds allows up to
		// 240 waits. The loop stops as soon as done holds. done is checked once more afterwards,
		// so both a timeout and a condition that turned false again fail the test.
		for (int i = 0; i < seconds * 4 && !done(); i++)
			Commands.Run("wait 0.25");
		Assert.True(done());
	}

	static void StartComputerMatch()
	{
		Start();
		Commands.Run("click Quick Match");
		// No remote player arrives here, so Quick Match ends in a game against the computer, as
		// the first test shows.
		WaitFor(() => Rules && Rules.playing);
	}

	static BallController Ball(int id)
	{
		// Looks the ball up by id among the cue controller's balls on every call; First throws if
		// no ball has that id.
		return Cue.ballControllers.First(ball => ball.id == id);
	}

	static void Out(params int[] ids)
	{
		// Takes balls off the table by hand, setting the out flag and deactivating the object.
		// Nothing here calls the rules, so tests follow it with OnBallsStopped or a shot.
		foreach (int id in ids)
		{
			Ball(id).ballIsOut = true;
			Ball(id).gameObject.SetActive(false);
		}
	}

	static string Screen(Vector3 world)
	{
		// Projects through the cue controller's current camera and keeps only x and y, the two
		// numbers the touch and move commands take; the depth is dropped.
		Vector3 point = Cue.currentCamera.WorldToScreenPoint(world);
		return point.x + " " + point.y;
	}

	// The player's shot: aim by touching the table at the target, pull the force slider, let go.
	static string Shoot(Vector3 target, float power)
	{
		// Touch, a short wait and lift aim the cue at the touched point; the force slider is then
		// pressed, set to power and released to shoot.
		Commands.Run("touch " + Screen(target));
		Commands.Run("wait 0.1");
		Commands.Run("lift");
		Commands.Run("press Force");
		Commands.Run("slide Force " + power);
		string log = Commands.Run("release Force");
		// Half a second passes first so that the balls are under way before allIsSleeping is
		// polled; otherwise the loop could see the table still at rest and return before the shot
		// is played.
		log += Commands.Run("wait 0.5");
		// Waits at most 80 more quarter seconds (20 s). Unlike WaitFor it asserts nothing, so a
		// shot still rolling just returns. The log gathers every command's output, which callers
		// search for popups and spin.
		for (int i = 0; i < 80 && !Cue.allIsSleeping; i++)
			log += Commands.Run("wait 0.25");
		return log;
	}

	// Ball id a short way from the top right corner pocket, the cue ball behind it on the same line.
	static Vector3 LineUp(int id, float cueBallDistance = 0.5f)
	{
		// Sorting on -x - z picks the pocket with the largest x + z: of pockets at (1, 0, 2) and
		// (-1, 0, 2), the first scores -3 and comes first.
		Vector3 pocket = Cue.pockets.OrderBy(p => -p.x - p.z).First();
		// The unit line runs from the origin towards the pocket, with height dropped. The ball
		// goes 0.2 before the pocket and the cue ball cueBallDistance before it on that same line.
		// With the default of 0.5, the cue ball's centre sits 0.3 behind the ball's.
		Vector3 line = new Vector3(pocket.x, 0, pocket.z).normalized;
		Ball(id).transform.position = pocket - line * 0.2f;
		Cue.ballController.transform.position = pocket - line * cueBallDistance;
		// Returns the ball's new spot, so a shot aimed at it drives the ball straight on towards
		// the pocket.
		return pocket - line * 0.2f;
	}

	[Fact]
	public void QuickMatchFallsBackToTheComputerAndChargesTheFee()
	{
		Start();
		int coins = PlayerStats.coins;
		DailyBonus bonus = Object.FindObjectOfType<DailyBonus>();
		Commands.Run("click Quick Match");
		// Found only after the click, once the lobby exists.
		NewLobby lobby = Object.FindObjectOfType<NewLobby>();
		// The server answers a short time later: no random room, then the room made.
		Assert.False(PhotonNetwork.inRoom);
		Commands.Run("wait 0.3");
		// 0.3 s of simulated time is enough for both server answers to arrive.
		Assert.True(PhotonNetwork.inRoom && MultiplayerManager.instance.roomOwner);
		WaitFor(() => Rules && Rules.playing);
		Assert.True(MultiplayerManager.instance.playWithAI);
		Assert.Contains(Server.otherName, BannedWords.PoolNames);
		Assert.True(lobby.stepToggles.All(toggle => toggle.isOn));
		// The daily bonus, paid while in the lobby, is kept.
		Assert.Equal(coins + int.Parse(bonus.amount.text) - MultiplayerManager.instance.defeatPrize / 2, PlayerStats.coins);
		Assert.DoesNotContain("WaitingForGame", Commands.Run("show"));
		Assert.True(Server.isMyQueue && MultiplayerManager.instance.canControlCue);
	}

	[Fact]
	public void OfflineQuickMatchIsPlayedInALocalRoom()
	{
		Commands.Boot();
		// Made unreachable after Boot but before the start-up wait, so Quick Match goes offline.
		// No name is typed in this test.
		Application.internetReachability = NetworkReachability.NotReachable;
		Commands.Run("wait 6");
		Commands.Run("click Quick Match");
		WaitFor(() => Rules && Rules.playing);
		Assert.True(PhotonNetwork.offlineMode && MultiplayerManager.instance.playWithAI && Server.isMyQueue);
		// A soft shot 0.3 along -z from the cue ball, which the assertions expect to touch no
		// ball: a foul that passes the turn.
		Shoot(Cue.ballController.transform.position + new Vector3(0, 0, -0.3f), 0.3f);
		Assert.Equal("hit no ball", Rules.gameInfoErrorText);
		Assert.False(Server.isMyQueue);
		// Back in the menu, the next offline match gets a local room of its own: the player breaks.
		Commands.Run("click Menu");
		Commands.Run("wait 1");
		Commands.Run("click Exit");
		Commands.Run("wait 3");
		Commands.Run("click Quick Match");
		WaitFor(() => Rules && Rules.playing);
		Assert.True(Server.isMyQueue);
	}

	[Fact]
	public void NewOpponentChargesTheFeeToo()
	{
		StartComputerMatch();
		// Coins after the first match's fee; Exit To Lobby must charge it once more.
		int coins = PlayerStats.coins;
		Commands.Run("click Menu");
		Commands.Run("wait 1");
		Commands.Run("click Exit To Lobby");
		Commands.Run("wait 3");
		WaitFor(() => Rules && Rules.playing);
		Assert.Equal(coins - MultiplayerManager.instance.defeatPrize / 2, PlayerStats.coins);
		// With fewer coins than the fee, New opponent is refused as Quick Match is: no match, no charge.
		PlayerStats.coins = MultiplayerManager.instance.defeatPrize / 2 - 1;
		Commands.Run("click Menu");
		Commands.Run("wait 1");
		// Ten seconds give the refusal time to return to the menu; the output of both commands is
		// searched for the message.
		string log = Commands.Run("click Exit To Lobby") + Commands.Run("wait 10");
		Assert.Contains("Can't Charge!", log);
		Assert.Contains("Quick Match", Commands.Run("show"));
		// Uses Unity's object-to-bool conversion: no rules manager remains.
		Assert.False(Rules);
		Assert.Equal(MultiplayerManager.instance.defeatPrize / 2 - 1, PlayerStats.coins);
	}

	// Bob joins the room, his stats arrive, the lobby starts the match and his side is ready.
	static void StartOnlineMatch(bool bobReady = true)
	{
		Start();
		Commands.Run("click Quick Match");
		// A second of waiting leaves the room made before Bob arrives.
		Commands.Run("wait 1");
		Photon.RemotePlayer.Arrive("Bob");
		// Bob's stats are copied from the last stats RPC sent to him, which holds Alice's own.
		// They are renamed and given level 3, then sent back as his.
		ExitGames.Client.Photon.Hashtable stats = (ExitGames.Client.Photon.Hashtable)Photon.RemotePlayer.Outbox.Last(rpc => rpc.Key == "PlayerStatsReceived").Value[0];
		Assert.Equal("Alice", stats["PLAYER_NAME"]);
		stats["PLAYER_NAME"] = "Bob";
		stats["LEVEL"] = 3;
		Photon.RemotePlayer.SendRPC("PlayerStatsReceived", stats);
		Assert.Contains("Level: 3", MultiplayerManager.instance.longOpponentStats);
		Assert.NotNull(MultiplayerManager.instance.opponentAvatar);
		// At most 10 seconds. The rules manager then exists, but play waits for player 2's ready
		// flag.
		WaitFor(() => Rules != null, 10);
		Assert.False(Rules.playing);
		if (!bobReady)
			return;
		ExitGames.Client.Photon.Hashtable ready = new ExitGames.Client.Photon.Hashtable();
		// Player 2's ready flag arrives as a room custom property, as it would from his side.
		ready[FOGGame.PROPERTIES_PLAYER2_READY] = true;
		PhotonNetwork.room.SetCustomProperties(ready);
		Commands.Run("wait 0.5");
		Assert.True(Rules.playing && Server.isMyQueue);
		Assert.Equal("Bob", Server.otherName);
	}

	[Fact]
	public void OnlineOpponentStartsTheMatchAndItsChatAndShotsArrive()
	{
		StartOnlineMatch();

		// A shot that hits no ball goes to Bob, who gets the ball in hand.
		Shoot(Cue.ballController.transform.position + new Vector3(0, 0, 0.3f), 0.3f);
		Assert.Contains(Photon.RemotePlayer.Outbox, rpc => rpc.Key == "OpponentShot");
		Assert.Contains(Photon.RemotePlayer.Outbox, rpc => rpc.Key == "MakeRemoteGlow");
		Assert.False(Server.isMyQueue);

		Photon.RemotePlayer.SendRPC("ReceiveChatMessage", "Nice try");
		Assert.Contains("OpponentBubble: Nice try", Commands.Run("show"));

		Vector3 from = Cue.ballController.transform.position;
		// Bob's shot arrives as an RPC carrying the cue ball's spot, the vector to ball 1, 0.8 and
		// a zero Vector2. It is played on this side at once, so the balls are already moving on
		// the next line.
		Photon.RemotePlayer.SendRPC("OpponentShot", from, Ball(1).transform.position - from, 0.8f, Vector2.zero);
		Assert.False(Cue.allIsSleeping);
		WaitFor(() => Cue.allIsSleeping, 20);
		Assert.NotEqual(from, Cue.ballController.transform.position);
		Assert.True(Server.isMyQueue);
	}

	[Fact]
	public void ShotsPotKeepOrPassTheTurnAndTheComputerPlays()
	{
		StartComputerMatch();
		// Ball 3 is a solid. Potting it first gives the player group 1 and keeps the turn.
		Vector3 target = LineUp(3);
		Shoot(target, 0.5f);
		Assert.True(Ball(3).ballIsOut);
		Assert.Equal(1, Rules.myGroup);
		Assert.True(Server.isMyQueue);

		// Spin set on the spin control goes into the shot; a soft touch on a solid pots nothing: the
		// computer's turn.
		Transform spin = GameObject.Find("Spin").transform;
		Commands.Run("press Spin");
		// Dragged 30 pixels right of the spin control's centre. The shot's log must then report
		// spin starting 0.5, and the pivot is back at zero after the shot.
		Commands.Run("drag Spin " + (spin.position.x + 30) + " " + spin.position.y);
		Commands.Run("release Spin");
		Assert.NotEqual(Vector3.zero, GameObject.Find("SpinPivot").transform.localPosition);
		Vector3 cueBall = Cue.ballController.transform.position;
		Assert.Contains("spin (0.5", Shoot(Ball(1).transform.position, 0.2f));
		Assert.Equal(Vector3.zero, GameObject.Find("SpinPivot").transform.localPosition);
		Assert.NotEqual(cueBall, Cue.ballController.transform.position);
		Assert.False(Server.isMyQueue);
		Assert.False(MultiplayerManager.instance.canControlCue);
		// Once the turn has passed, the computer must shoot within 5 seconds, which shows as the
		// cue ball moving again.
		cueBall = Cue.ballController.transform.position;
		WaitFor(() => !Cue.allIsSleeping, 5);
		Assert.NotEqual(cueBall, Cue.ballController.transform.position);
	}

	[Fact]
	public void PottingTheCueBallPassesTheTurnWithTheBallInHand()
	{
		StartComputerMatch();
		Vector3 pocket = Cue.pockets.OrderBy(p => -p.x - p.z).First();
		// Same pocket as LineUp, but the cue ball itself sits 0.2 before it and is shot straight
		// in.
		Cue.ballController.transform.position = pocket - new Vector3(pocket.x, 0, pocket.z).normalized * 0.2f;
		string log = Shoot(pocket, 0.4f);
		Assert.Contains("Popup: Alice potted the cue ball", log);
		Assert.False(Server.isMyQueue);
		Assert.True(Cue.ballInHand);
		Assert.False(Cue.ballController.ballIsOut);
		Assert.True(Cue.ballController.gameObject.activeSelf);
		// The potted cue ball comes back to its start spot, active and not out.
		Assert.Equal(Cue.ballController.initialPosition, Cue.ballController.transform.position);
		// The computer places the ball clear of the others and shoots.
		for (int i = 0; i < 300 && Cue.ballInHand; i++)
			Commands.Run("wait 0.01");
		Assert.False(Cue.ballInHand);
		// Clear means no other ball's centre is nearer than two radii, so none overlap. With a
		// radius of 0.03, no centre may be within 0.06.
		Assert.All(Cue.ballControllers, ball => Assert.True(ball == Cue.ballController || Vector3.Distance(ball.transform.position, Cue.ballController.transform.position) >= 2f * Cue.ballRadius));
	}

	[Fact]
	public void ABallOffTheTableIsAFoul()
	{
		StartComputerMatch();
		// A shot at ball 1 without the press Force step. The 0.1 s wait lets it start before ball
		// 15 is moved.
		Commands.Run("touch " + Screen(Ball(1).transform.position));
		Commands.Run("lift");
		Commands.Run("slide Force 0.3");
		Commands.Run("release Force");
		Commands.Run("wait 0.1");
		// Ball 15 is put at z = 3 while the balls roll. When they stop, it must be back on its
		// start spot, with the foul called.
		Ball(15).transform.position = new Vector3(0, 0.03f, 3);
		WaitFor(() => Cue.allIsSleeping, 20);
		Assert.Equal(Ball(15).initialPosition, Ball(15).transform.position);
		Assert.False(Server.isMyQueue);
		Assert.True(Cue.ballInHand);
		Assert.Contains("PopupText: Alice caused a ball to fly off the table", Commands.Run("show"));

		// The computer's shot is played on this side, so its ball off the table is a foul too.
		WaitFor(() => !Cue.allIsSleeping, 10);
		// Moved only once the computer's shot is under way, so that the foul falls on the
		// computer's turn.
		Ball(15).transform.position = new Vector3(0, 0.03f, 3);
		WaitFor(() => Cue.allIsSleeping && Server.isMyQueue, 20);
		Assert.True(Cue.ballInHand);
		Assert.Equal("caused a ball to fly off the table", Rules.gameInfoErrorText);
	}

	[Fact]
	public void HittingNoBallIsAFoulAndTheBallInHandMovesByDragging()
	{
		// Each foul plays the Foul clip on exactly one source.
		System.Action foulSounds = () => Assert.Single(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip == MainMenuInterfaceManager.SoundEffect(MainMenuInterfaceManager.SFX.Foul));
		StartComputerMatch();
		Shoot(Cue.ballController.transform.position + new Vector3(0, 0, -0.3f), 0.3f);
		Assert.Equal("hit no ball", Rules.gameInfoErrorText);
		foulSounds();
		Assert.False(Server.isMyQueue);
		// After the computer's turn, a second foul while the first one's popup is still open sounds too.
		WaitFor(() => Server.isMyQueue && Cue.allIsSleeping, 20);
		Assert.True(Object.FindObjectOfType<FOGPopup>().popup.activeSelf);
		Vector3 cueBall = Cue.ballController.transform.position;
		// The nearest ball still in play to the cue ball.
		Vector3 nearest = Cue.ballControllers.Where(ball => ball != Cue.ballController && !ball.ballIsOut).OrderBy(ball => Vector3.Distance(ball.transform.position, cueBall)).First().transform.position;
		// Aims at the nearest ball's mirror image through the cue ball, straight away from it. A
		// cue ball at (0, 0, 0) and the nearest ball at (0.1, 0, 0) give the target (-0.1, 0, 0).
		Shoot(2 * cueBall - nearest, 0.1f);
		Assert.Equal("hit no ball", Rules.gameInfoErrorText);
		foulSounds();
		// The computer's own foul gives the player the ball in hand.
		Server.isMyQueue = true;
		Cue.ballInHand = true;
		Commands.Run("wait 1");
		Vector3 start = Cue.ballController.transform.position;
		Commands.Run("touch " + Screen(start));
		Commands.Run("wait 0.1");
		// Dragged 0.2 along x and 0.1 along z; the ball must end within 0.01 of that spot.
		Commands.Run("move " + Screen(start + new Vector3(0.2f, 0, 0.1f)));
		Commands.Run("wait 0.1");
		Commands.Run("lift");
		Assert.True(Vector3.Distance(start + new Vector3(0.2f, 0, 0.1f), Cue.ballController.transform.position) < 0.01f);
	}

	[Fact]
	public void TheOpponentLeavingWinsTheMatchAndGoesBackToTheMenu()
	{
		StartOnlineMatch();
		Photon.RemotePlayer.Leave();
		// Bob's leaving at once marks him disconnected and hands the turn to the player.
		Assert.True(Rules.playerDisconnected && Server.isMyQueue);
		WaitFor(() => Object.FindObjectOfType<GameOverScreen>() != null, 5);
		Assert.Equal(1, PlayerStats.numberOfWins);
		Assert.Contains("Opponent has left the room.", Commands.Run("show"));
		int ads = 0;
		// OnAdExit is replaced to count ads: exactly one must show on the way back to the menu
		// within the 6 seconds.
		Global.myInstance.OnAdExit = delegate { ads++; };
		Commands.Run("wait 6");
		Assert.Contains("Quick Match", Commands.Run("show"));
		Assert.Equal(1, ads);
	}

	[Fact]
	public void TheOpponentLeavingBeforePlayStartsWinsTheMatch()
	{
		// Bob never sends ready, so the match is still waiting when he leaves; that too counts as
		// a win.
		StartOnlineMatch(false);
		Assert.Contains("WaitingForGame", Commands.Run("show"));
		Photon.RemotePlayer.Leave();
		WaitFor(() => Object.FindObjectOfType<GameOverScreen>() != null, 5);
		Assert.Equal(1, PlayerStats.numberOfWins);
	}

	[Fact]
	public void TheFirstPotGivesTheGroupsAndOnlyOwnBallsKeepTheTurn()
	{
		StartComputerMatch();
		// The computer pots a stripe first: the player gets the solids, the computer goes on.
		Server.isMyQueue = false;
		Rules.OnShot();
		Cue.ballController.firstHit = Ball(10);
		Out(10);
		Rules.OnBallsStopped();
		Assert.Equal(1, Rules.myGroup);
		Assert.False(Server.isMyQueue);
		// A stripe potted after a legal hit on a solid passes the player's turn, with no ball in hand.
		Server.isMyQueue = true;
		Rules.OnShot();
		Cue.ballController.firstHit = Ball(1);
		Out(9);
		Rules.OnBallsStopped();
		Assert.False(Server.isMyQueue);
		Assert.False(Cue.ballInHand);
	}

	[Fact]
	public void HittingTheOtherGroupFirstIsAFoul()
	{
		StartComputerMatch();
		// Group 1, the solids, is set before any pot. Ball 9 is a stripe, so hitting it first is a
		// foul even though it drops.
		Rules.myGroup = 1;
		Vector3 target = LineUp(9);
		Shoot(target, 0.5f);
		Assert.True(Ball(9).ballIsOut);
		Assert.Equal("hit the wrong ball first", Rules.gameInfoErrorText);
		Assert.False(Server.isMyQueue);
		Assert.True(Cue.ballInHand);
	}

	[Fact]
	public void ACueBallRestingAgainstABallHitsItWhenDrivenIntoIt()
	{
		StartComputerMatch();
		// Driven into ball 1 at the front of the rack, which it rests against, the cue ball hits it.
		Vector3 target = Ball(1).transform.position;
		// 1.9 radii apart is closer than the 2 radii at which spheres touch, so the two overlap
		// slightly. With a radius of 0.03, the centres are 0.057 apart against 0.06.
		Cue.ballController.transform.position = target - Vector3.right * 1.9f * Cue.ballRadius;
		Commands.Run("wait 0.1");
		Assert.DoesNotContain("Foul", Shoot(target, 0.7f));
		WaitFor(() => Server.isMyQueue && Cue.allIsSleeping, 20);
		// Shot away from the ball it rests against, the cue ball hits no ball.
		target = LineUp(5, 0.2f + 1.9f * Cue.ballRadius);
		Commands.Run("wait 0.1");
		Shoot(2 * Cue.ballController.transform.position - target, 0.05f);
		Assert.Equal("hit no ball", Rules.gameInfoErrorText);
		Assert.False(Server.isMyQueue);
	}

	[Fact]
	public void TheEightBallPottedEarlyLosesTheMatch()
	{
		StartComputerMatch();
		int losses = PlayerStats.numberOfLosses;
		int coins = PlayerStats.coins;
		// The 8 potted while the player still has balls of a group on the table: a loss is counted
		// and the coins are unchanged.
		Shoot(LineUp(8), 0.5f);
		Assert.True(Ball(8).ballIsOut);
		Assert.False(Server.isMyQueue);
		WaitFor(() => Object.FindObjectOfType<GameOverScreen>() != null, 5);
		Assert.Equal(losses + 1, PlayerStats.numberOfLosses);
		Assert.Equal(coins, PlayerStats.coins);
		Assert.Contains("BlueLost: Lost", Commands.Run("show"));
		Commands.Run("click Back To Menu");
		Commands.Run("wait 3");
		Assert.Contains("Quick Match", Commands.Run("show"));
	}

	[Fact]
	public void TheEightBallAfterTheGroupWinsPaysAndARematchStarts()
	{
		Start();
		// Starting from 95 xp, the win must bring 115 and level 2.
		PlayerStats.xp = 95;
		Commands.Run("click Quick Match");
		WaitFor(() => Rules && Rules.playing);
		int coins = PlayerStats.coins;
		Rules.myGroup = 1;
		// Every solid is taken off by hand, so the 8 is the player's legal ball.
		Out(1, 2, 3, 4, 5, 6, 7);
		Shoot(LineUp(8), 0.5f);
		Assert.True(Server.isMyQueue);
		WaitFor(() => Object.FindObjectOfType<GameOverScreen>() != null, 5);
		Assert.Equal(coins + Server.prize, PlayerStats.coins);
		Assert.Equal(1, PlayerStats.numberOfWins);
		Assert.Equal(1, PlayerStats.currentStreak);
		Assert.Equal(115, PlayerStats.xp);
		Assert.Equal(2, PlayerStats.level);
		Assert.True(GameOverScreen.levelUp);
		Assert.Contains("BlueWon: Winner!", Commands.Run("show"));

		Commands.Run("click Play Again");
		Commands.Run("wait 2");
		Assert.Null(Object.FindObjectOfType<GameOverScreen>());
		Assert.True(MultiplayerManager.instance.inGame && Rules.playing);
		// Round two: the computer breaks.
		Assert.False(Server.isMyQueue);
	}

	[Fact]
	public void ATurnPassedAsTheRematchStartsHolds()
	{
		StartComputerMatch();
		Shoot(LineUp(8), 0.5f);
		WaitFor(() => Object.FindObjectOfType<GameOverScreen>() != null, 5);
		// As in round three the player breaks; his foul at once passes the turn.
		MultiplayerManager.instance.round++;
		Commands.Run("click Play Again");
		// The rematch must be playing within 1 second, that is within four waits.
		WaitFor(() => Rules && Rules.playing, 1);
		// A soft shot that hits nothing, taken while the game-over screen is still there; the turn
		// it passes must hold as the rematch starts.
		Shoot(Cue.ballController.transform.position + new Vector3(0, 0, -0.3f), 0.05f);
		Assert.NotNull(Object.FindObjectOfType<GameOverScreen>());
		Assert.False(Server.isMyQueue);
		// The computer, now holding the turn, shoots within 5 seconds.
		WaitFor(() => !Cue.allIsSleeping, 5);
	}

	[Fact]
	public void InGameMenuSwitchesTheCameraPausesAndExitCountsALoss()
	{
		StartComputerMatch();
		CameraProjectionChange view = Object.FindObjectOfType<CameraProjectionChange>();
		InGameScreen screen = Object.FindObjectOfType<InGameScreen>();
		Commands.Run("click Camera");
		// The switch runs over a second. Afterwards the 2D camera is in perspective at the 3D
		// camera's place, and the 3D camera controls show.
		Assert.True(view.isChanging());
		Commands.Run("wait 1");
		Assert.False(view._2D.orthographic);
		Assert.True(screen._3DCameraControl.activeSelf);
		Assert.Equal(view._3D.transform.position, view._2D.transform.position);
		Commands.Run("click Camera");
		Commands.Run("wait 1");
		Assert.True(view._2D.orthographic);

		// P pauses with a timeScale of 0 and a second P restores 1. The short waits let each key
		// press be read.
		Commands.Run("key P");
		Commands.Run("wait 0.1");
		Assert.Equal(0, Time.timeScale);
		Commands.Run("key P");
		Commands.Run("wait 0.1");
		Assert.Equal(1, Time.timeScale);

		Commands.Run("key Escape");
		Commands.Run("wait 1");
		Assert.Equal(InGameScreen.InGameMenuMode.ExitPromptOn, screen.mode);
		Assert.False(MultiplayerManager.instance.canControlCue);
		Commands.Run("click Back");
		Commands.Run("wait 1");
		Assert.Equal(InGameScreen.InGameMenuMode.Game, screen.mode);
		Assert.True(MultiplayerManager.instance.canControlCue);

		Commands.Run("click Menu");
		Commands.Run("wait 1");
		Commands.Run("click Exit");
		Commands.Run("wait 3");
		// Exiting mid-match counts as a loss; xp is then expected to be 6.
		Assert.Equal(1, PlayerStats.numberOfLosses);
		Assert.Equal(6, PlayerStats.xp);
		Assert.Contains("Quick Match", Commands.Run("show"));
	}

	[Fact]
	public void PracticeFirstTeachesThenClearsTheTableAndResumeReracks()
	{
		Start();
		Commands.Run("click Practice");
		// The first Practice opens the tutorial. Only after exiting it does Practice start
		// practice mode, which has no server controller.
		Commands.Run("wait 1");
		Assert.True(MultiplayerManager.instance.tutorialMode);
		Commands.Run("click Menu");
		Commands.Run("wait 1");
		Commands.Run("click Exit");
		Commands.Run("wait 6");
		Commands.Run("click Practice");
		Commands.Run("wait 1");
		Assert.True(MultiplayerManager.instance.practiceMode);
		Assert.Null(Server);

		// Every ball but 15 and the cue ball is taken off, so potting 15 clears the table.
		Out(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14);
		Shoot(LineUp(15), 0.5f);
		Assert.Contains("PracticeFinishedText: ", Commands.Run("show"));
		Commands.Run("click Resume");
		Commands.Run("wait 0.5");
		Assert.All(Cue.ballControllers, ball => Assert.True(!ball.ballIsOut && ball.gameObject.activeSelf && ball.transform.position == ball.initialPosition));
		Assert.DoesNotContain("PracticeFinishedText", Commands.Run("show"));
	}

	[Fact]
	public void TutorialStepsFollowTheAimThePowerAndTheShot()
	{
		Start();
		Commands.Run("click Tutorial");
		Commands.Run("wait 0.1");
		Assert.Contains("PopupText: How / to / play", Commands.Run("show"));
		Commands.Run("wait 4");
		LearnToPlay tutorial = Object.FindObjectOfType<LearnToPlay>();
		Assert.Equal(tutorial.steps[0], tutorial.tutorialText.text);
		// Each input moves the tutorial on one step: the aiming touch, the lift, the slide and the
		// release. Once the balls are at rest, the last step shows with the practice-finished
		// text.
		Commands.Run("touch " + Screen(Ball(1).transform.position));
		Commands.Run("wait 0.1");
		Assert.Equal(tutorial.steps[1], tutorial.tutorialText.text);
		Commands.Run("lift");
		Commands.Run("wait 0.1");
		Assert.Equal(tutorial.steps[2], tutorial.tutorialText.text);
		Assert.True(tutorial.control.activeSelf);
		Commands.Run("slide Force 0.8");
		Commands.Run("wait 0.1");
		Assert.Equal(tutorial.steps[3], tutorial.tutorialText.text);
		Commands.Run("release Force");
		Commands.Run("wait 0.1");
		// The text is empty while the shot rolls.
		Assert.Equal(string.Empty, tutorial.tutorialText.text);
		Assert.False(Cue.allIsSleeping);
		WaitFor(() => Cue.allIsSleeping, 20);
		Commands.Run("wait 0.1");
		Assert.Equal(tutorial.steps[4], tutorial.tutorialText.text);
		Assert.Contains("PracticeFinishedText: ", Commands.Run("show"));
	}
}
