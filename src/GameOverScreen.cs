/*
 * Runs the post-match versus screen for a two-player Photon game. On enable, it ends the round on
 * MultiplayerManager, clears the ready and level-up room flags, fills in names, avatars and
 * levels, destroys the finished game objects, and awards coins and XP locally. Each frame it
 * slides the two player boxes toward their targets and watches for the opponent leaving. If the
 * opponent leaves, it returns to the main menu after a short delay. Once both players accept a
 * rematch, it picks who breaks, switches to the in-game UI, starts the server game and hides
 * itself after an exit animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class GameOverScreen : MonoBehaviour {
    
    public const float WAIT_FOR_PLAYER_TIMEOUT = 61f; 
    /// <summary>
    /// Seconds the screen waits after the opponent is found gone before disconnecting and reloading
    /// the main menu.
    /// </summary>
    public const float PLAYER_LEFT_TIMEOUT = 3f;

    public MainMenuInterfaceManager menuManager;

    public GameObject versusRoom;

    public RectTransform redBox;
    public RectTransform blueBox;
    public Text redName;
    public Text blueName;
    public Text redStats;
    public Text blueStats;
    public OnPlayerGameOverGUI redWin;
    public OnPlayerGameOverGUI blueWin;
    public Button acceptButton;
    public Text challengeAcceptedText;

    /// <summary>
    /// Anchored positions that redBox and blueBox ease toward every frame in VersusScreen.
    /// </summary>
    public Vector2 redBoxTarget;
    public Vector2 blueBoxTarget;

    public Text prizeText;
    public bool opponentLeft = false;
    /// <summary>
    /// Seconds accumulated while opponentLeft is set; Reset puts it back to zero.
    /// </summary>
    float opponentLeftTimer = 0f;
    public bool insideRoom = false;

    MultiplayerManager multiplayerManager;
    float waitingTimer = 0f;

    public GameObject Timer;

    /// <summary>
    /// Starting box positions, captured in Awake and restored in OnDisable so each showing slides
    /// in from the same place.
    /// </summary>
    protected Vector2 blue0;
    protected Vector2 red0;

    /// <summary>
    /// Static so the static AwardXP can set it. It is cleared on each enable and becomes true only
    /// when this match raised the local level.
    /// </summary>
    public static bool levelUp = false;

    public Animator OnGameOverOut;

    void Awake ()
    {
        blue0 = blueBox.anchoredPosition;
        red0 = redBox.anchoredPosition;
    }
    

    // Use this for initialization
    void OnEnable()
    {
        Debug.Log("IT ENDS");
        waitingTimer = Time.time;
        multiplayerManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManager>();
        multiplayerManager.inGame = false;
        // The round count's parity decides who breaks in the rematch (see VersusScreen).
        multiplayerManager.round++;
        
        // Cleared before AwardXP publishes this player's level-up flag, so a flag from the
        // previous round cannot raise a badge.
        multiplayerManager.roomProperties["Player 1 Ready"] = false;
        multiplayerManager.roomProperties["Player 2 Ready"] = false;

        multiplayerManager.roomProperties["Player 1 Level Up"] = false;
        multiplayerManager.roomProperties["Player 2 Level Up"] = false;

        MultiplayerManager.UpdateRoom(false, null);

        versusRoom.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        insideRoom = true;

        prizeText.text = multiplayerManager.defeatPrize.ToString();

        InsideRoom();

        // Reset clears both accept flags and the timers, so the rematch handshake starts fresh
        // each time the screen opens.
        Reset();

        var uiCue = GameObject.Find("UICue").GetComponent<RectTransform>();
        uiCue.rotation = Quaternion.identity;
        // Moves the UI cue one screen width off to the left.
        uiCue.anchoredPosition = new Vector2(-Screen.width, 0f);

        if (multiplayerManager.game)
        {
            Destroy(multiplayerManager.game);
        }

        if (multiplayerManager.gameManager)
        {
            // A disconnect recorded during play is handled as if Photon reported it now; the
            // handler accepts a null player.
            if (multiplayerManager.gameManager.playerDisconnected)
                OnPhotonPlayerDisconnected(null);
            Destroy(multiplayerManager.gameManager);
        }

        if (multiplayerManager.playWithAI)
        {
            multiplayerManager.AIAccept();                    
        }

        levelUp = false;

        // Each box shows the level of the player of that colour: red's box shows the local level
        // when this player is red.
        blueStats.text = multiplayerManager.isRed ? ServerController.serverController.othersLevel.ToString() : ServerController.serverController.myLevel.ToString();
        redStats.text = multiplayerManager.isRed ? ServerController.serverController.myLevel.ToString() : ServerController.serverController.othersLevel.ToString();

        //Award player XP and Coins.
        AwardPrize();
        // Runs after AwardPrize, which copies the server level into PlayerStats.level; AwardXP
        // reads that as the level before XP is added.
        AwardXP();

        if (!multiplayerManager.playWithAI)
        {
            multiplayerManager.opponentPlayerDataReceived = false;
            multiplayerManager.SendPlayerStats();
        }
        
        Global.ShowInterstitial();

        if(Timer)
            Timer.SetActive(true);

    }

    public static void AwardPrize()
    {
        // The player whose turn it was when the game ended counts as the winner. A visible
        // InGameScreen that is not in GameOver mode turns this into a loss.
        bool isWinner = ServerController.serverController.isMyQueue;
        var gameScreen = FindObjectOfType<InGameScreen>();
        if (gameScreen && gameScreen.mode != InGameScreen.InGameMenuMode.GameOver)
        {
            isWinner = false;
        }
        
        // Coins are added only for a win, then PlayerStats is synced from the server controller's
        // totals.
        ServerController.serverController.coins += isWinner ? ServerController.serverController.prize : 0;
        PlayerStats.coins = ServerController.serverController.coins;
        PlayerStats.level = ServerController.serverController.myLevel;
        PlayerStats.numberOfGames++;

        if (isWinner)
        {            
            PlayerStats.numberOfWins++;
            PlayerStats.currentStreak++;            
            FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Win);
        }
        else
        {
            PlayerStats.numberOfLosses++;
            PlayerStats.currentStreak = 0;
        }        
    }   


    public static void AwardXP()
    {
        if (!ServerController.serverController)
            return;

        bool isWinner = ServerController.serverController.isMyQueue;
        var gameScreen = FindObjectOfType<InGameScreen>();
        if (gameScreen && gameScreen.mode != InGameScreen.InGameMenuMode.GameOver)
        {
            isWinner = false;
        }
        
        var prevLevel = PlayerStats.level;
        Debug.Log("XP before: " + PlayerStats.xp + "(Level " + FOGGame.XPToLevel(PlayerStats.xp) + ")");
        // A winner gets the full XPAward and a loser a third of it, truncated to int. For example,
        // an award of 45 gives +45 for a win and +15 for a loss.
        int xp = PlayerStats.xp + (int)((isWinner ? 1f : (1f / 3f)) * FOGGame.XPAward(prevLevel, ServerController.serverController.othersLevel));
        PlayerStats.xp = xp;
        Debug.Log("XP after: " + PlayerStats.xp + "(Level " + FOGGame.XPToLevel(PlayerStats.xp) + ")");
        
        var newLevel = FOGGame.XPToLevel(xp);
        if (newLevel > prevLevel)
        {
            Debug.Log("Level up!");            
            levelUp = true;
            PlayerStats.level = newLevel;            
        }

        ExitGames.Client.Photon.Hashtable levelUpRoomProp = new ExitGames.Client.Photon.Hashtable();
        // Blue publishes "Player 1 Level Up" and red "Player 2 Level Up", matching how
        // OnPhotonCustomRoomPropertiesChanged maps them onto blueWin and redWin. The flag is sent
        // even when false.
        levelUpRoomProp[MultiplayerManager.instance.isRed ? "Player 2 Level Up" : "Player 1 Level Up"] = levelUp;
        MultiplayerManager.UpdateRoom(true, levelUpRoomProp);
    }
    
    private void Reset()
    {
        acceptButton.gameObject.SetActive(true);
        insideRoom = false;
        waitingTimer = Time.time;
        opponentLeftTimer = 0f;
        challengeAcceptedText.text = string.Empty;
        multiplayerManager.clientAccepted = false;
        multiplayerManager.opponentAccepted = false;
    }

    void OnDisable()
    {
        // Put the boxes back so the next OnEnable lerps them in again.
        blueBox.anchoredPosition = blue0;
        redBox.anchoredPosition = red0;
    }


    // Update is called once per frame
    void Update()
    {
        // Fewer than two players in the room counts as the opponent leaving, except against the
        // AI. After Back To Menu has disconnected there is no room.
        if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2 && !multiplayerManager.playWithAI)
        {
            // Nothing in this class clears the flag again.
            opponentLeft = true;
        }

        if (opponentLeft)
        {
            if(Timer)
                Timer.SetActive(false);

            opponentLeftTimer += Time.deltaTime;
            // For example, with a 3-second timeout at 60 fps this fires after about 180 frames.
            // Reset zeroes the timer before the reload starts.
            if (opponentLeftTimer >= PLAYER_LEFT_TIMEOUT)
            {
                Reset();
                BackToMenuAndReload();
            }
        }


        if (multiplayerManager.clientAccepted)
        {
            // VersusScreen runs after this and may replace the text with the opponent's
            // acceptance.
            challengeAcceptedText.text = "You want to play again";
        }

        VersusScreen();

        
    }

    private void VersusScreen()
    {
        // Each frame covers 5% of the remaining distance, so the speed depends on the frame rate.
        // After 60 frames a box is about 95% of the way to its target (0.95^60 ≈ 0.05).
        redBox.anchoredPosition = Vector2.Lerp(redBox.anchoredPosition, redBoxTarget, 0.05f);
        blueBox.anchoredPosition = Vector2.Lerp(blueBox.anchoredPosition, blueBoxTarget, 0.05f);

        if (multiplayerManager.opponentAccepted)
        {
            challengeAcceptedText.text = "Opponent wants to play again";
        }

        if (multiplayerManager.clientAccepted && multiplayerManager.opponentAccepted)
        {
            // Who starts alternates each round. An odd round gives the first shot to red and an
            // even round gives it to blue.
            // Set only before the game starts, so a turn passed while this screen hides holds.
            if (!multiplayerManager.inGame)
                ServerController.serverController._isMyQueue = (multiplayerManager.round % 2u == 0) ? !multiplayerManager.isRed : multiplayerManager.isRed;

            if (menuManager.menuMode == MenuMode.GameOverMenu)
            {
                MultiplayerManager.gameInfo();
            }

            
            // Switch the UI first, then start the one-second exit animation that disables this
            // object, then start the game on the server controller.
            menuManager.SwitchToInGame();
            
            StartCoroutine(WaitAndDisable());
            ServerController.serverController.StartGame();

            if(Timer)
                Timer.SetActive(false);
        }
    }

    /// <summary>
    /// Photon message, also called directly from OnEnable with null. Hiding the accept button
    /// blocks a rematch; Update then times out to the menu.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        opponentLeft = true;
        if (otherPlayer != null)
        {
            Debug.Log("GameOverScreen OnPhoton<" + otherPlayer.name + ">Disconnected");
        }
        challengeAcceptedText.text = "Opponent has left the room.";
        multiplayerManager.opponentAccepted = false;

        if (Timer)
            Timer.SetActive(false);

        acceptButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The room owner is always shown in the blue box and the other player in the red box. Win
    /// flags come from isMyQueue, and an UpdateAvatar is added only if it is missing, so later
    /// rounds reuse it.
    /// </summary>
    private void InsideRoom()
    {
        versusRoom.SetActive(true);

        if (multiplayerManager.roomOwner)
        {
            blueName.text = PlayerStats.playerName;
            redName.text = (string)multiplayerManager.opponentData["PLAYER_NAME"];
            blueWin.OnWin(ServerController.serverController.isMyQueue);
            redWin.OnWin(!ServerController.serverController.isMyQueue);
            var localAvatar = blueWin.GetComponent<UpdateAvatar>();
            if (!localAvatar) localAvatar = blueWin.gameObject.AddComponent<UpdateAvatar>();
            localAvatar.local = true;
            localAvatar.avatar = blueWin.me;
            var opponentAvatar = redWin.GetComponent<UpdateAvatar>();
            if (!opponentAvatar) opponentAvatar = redWin.gameObject.AddComponent<UpdateAvatar>();
            opponentAvatar.local = false;
            opponentAvatar.avatar = redWin.me;
        }
        else
        {            
            redName.text = PlayerStats.playerName;
            blueName.text = (string)multiplayerManager.opponentData["PLAYER_NAME"];
            blueWin.OnWin(!ServerController.serverController.isMyQueue);
            redWin.OnWin(ServerController.serverController.isMyQueue);

            var localAvatar = redWin.GetComponent<UpdateAvatar>();
            if (!localAvatar) localAvatar = redWin.gameObject.AddComponent<UpdateAvatar>();
            localAvatar.local = true;
            localAvatar.avatar = redWin.me;
            var opponentAvatar = blueWin.GetComponent<UpdateAvatar>();
            if (!opponentAvatar) opponentAvatar = blueWin.gameObject.AddComponent<UpdateAvatar>();
            opponentAvatar.local = false;
            opponentAvatar.avatar = blueWin.me;
        }

    }

    public void BackToMenu()
    {
        FindObjectOfType<MainMenuInterfaceManager>().SwitchToMainMenu();
    }

    /// <summary>
    /// Against the AI, the opponent's acceptance is set at once, so VersusScreen completes the
    /// handshake on the next frame. The button is hidden so the request cannot be sent twice.
    /// </summary>
    public void AskToPlayAgain()
    {
        if(multiplayerManager.playWithAI)
        {
            multiplayerManager.opponentAccepted = true;
        }

        MultiplayerManager.instance.clientAccepted = true;
        ServerController.serverController.WantToPlayAgain(ServerController.serverController.otherNetworkPlayer);
        StartCoroutine(WaitWhenOtherWantToPlayAgain());

        acceptButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Polls once per frame until the opponent accepts, waits 1.5 seconds, then calls
    /// MultiplayerManager.Game.
    /// </summary>
    IEnumerator WaitWhenOtherWantToPlayAgain()
    {
        Debug.Log("Ask if other wants to play. Wait for him to accept. WaitWhenOtherWantToPlayAgain from GameOverScreen. " + MultiplayerManager.instance.opponentAccepted + " " + MultiplayerManager.instance.clientAccepted);

        while (!MultiplayerManager.instance.opponentAccepted)
        {
            yield return null;
        }

        Debug.Log("Other Has Accepted");

        yield return new WaitForSeconds(1.5f);

        MultiplayerManager.instance.Game();
    }

    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        Debug.Log("GameOverScreen says Room properties changed:\n" + PhotonNetwork.room.customProperties.ToStringFull());
        // Keeps the local copy of room properties in step before the level-up flags are read.
        MultiplayerManager.instance.roomProperties.Merge(propertiesThatChanged);

        if (propertiesThatChanged.ContainsKey("Player 1 Level Up") && (bool)propertiesThatChanged["Player 1 Level Up"])
        {
            // The argument is true when the local player is blue, that is, when the flag came from
            // this player's own AwardXP.
            blueWin.OnLevelUp(!multiplayerManager.isRed);
        }
        if (propertiesThatChanged.ContainsKey("Player 2 Level Up") && (bool)propertiesThatChanged["Player 2 Level Up"])
        {
            redWin.OnLevelUp(multiplayerManager.isRed);
        }
    }

    /// <summary>
    /// The interstitial is skipped when AutoLobby is set; the reload coroutine is started by name.
    /// </summary>
    public void BackToMenuAndReload()
    {

        if(!MultiplayerManager.instance.AutoLobby)
            Global.ShowInterstitial();

        StartCoroutine("WaitAndReload");
    }

    /// <summary>
    /// Hides the timer, plays the exit animation, waits one second, then disconnects from Photon
    /// and loads the main menu scene.
    /// </summary>
    private IEnumerator WaitAndReload()
    {
        if(Timer)
            Timer.SetActive(false);

        OnGameOverOut.enabled = true;
        yield return new WaitForSeconds(1f);
        PhotonNetwork.Disconnect();
        Application.LoadLevel(MultiplayerManager.MAIN_MENU);
    }

    /// <summary>
    /// The exit animation gets one second before the whole screen object is turned off.
    /// </summary>
    private IEnumerator WaitAndDisable()
    {
        OnGameOverOut.enabled = true;        
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);

    }
}
