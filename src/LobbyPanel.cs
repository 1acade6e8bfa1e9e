/*
 * Drives the matchmaking lobby. On enable it joins a random Photon room and counts down. When the
 * opponent's data arrives, or a timeout, lost connectivity or disabled networking brings in an AI
 * opponent, it fills the versus screen. Update polls flags on the shared MultiplayerManager every
 * frame, so most state changes come from this panel and that manager writing the same fields. When
 * both sides accept, StartGame hands over to the in-game menu and the server, and the panel
 * deactivates itself. If the opponent disconnects, those flags are reset and the main menu scene
 * reloads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class LobbyPanel : MonoBehaviour
{
    public const float PLAYER_LEFT_TIMEOUT = 3.0f;

    /// <summary>
    /// The extra second offsets the truncation in WaitingForPlayers: (int)(61 - elapsed) first
    /// reaches 0 once elapsed passes 60 seconds.
    /// </summary>
    public float WAIT_FOR_PLAYER_TIMEOUT = 60f + 1f; //seconds
    /// <summary>
    /// The float Random.Range includes both ends, so with HIGH + 1 the AI delay lies between 11 and
    /// 24 seconds.
    /// </summary>
    public float WAIT_FOR_AI_PLAYER_TIMEOUT_LOW = 10f + 1f;
    public float WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH = 22f + 1f;
   
    public MainMenuInterfaceManager menuManager;

    public GameObject versusRoom;
    public GameObject waitingRoom;
    
    public Image loadingRing;
    public RectTransform redBox;
    public RectTransform blueBox;

    public UnityEngine.UI.Text redName;
    public UnityEngine.UI.Text blueName;
    
    public UnityEngine.UI.Text redStats;
    public UnityEngine.UI.Text blueStats;

    public UnityEngine.UI.Text prizeText;
    
    public UnityEngine.UI.Button acceptButton;

    public UnityEngine.UI.Text challengeAcceptedText;

    public Vector2 redBoxTarget;
    public Vector2 blueBoxTarget;

    private bool opponentLeft = false;
    private float opponentLeftTimer = 0;

    public bool insideRoom = false;

    private MultiplayerManager multiplayerManager;

    private float waitingTimer = 0;
    protected float timeoutForAI;
	
    public GameObject Timer;
    public Animator OnLobbyOut;

    void Start()
    {
    }

    /// <summary>
    /// Each activation starts a fresh attempt with a new wait clock and a new AI delay. It needs a
    /// scene object named MultiplayerManager that carries that component.
    /// </summary>
    void OnEnable()
    {
		Debug.Log ("IT STARTS");
        menuManager.menuMode = MenuMode.WaitingLobby;
        waitingTimer = Time.time;

        multiplayerManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManager>();

        multiplayerManager.JoinRandomRoom();
		
        versusRoom.SetActive(false);
        acceptButton.gameObject.SetActive(true);
        
        		timeoutForAI     = Random.Range(this.WAIT_FOR_AI_PLAYER_TIMEOUT_LOW, this.WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH + 1);

        if (this.Timer)
        {
			Timer.SetActive(false);
		}
    }

    void Update()
    {

        if (multiplayerManager.inGame)
            return;

        // Once the opponent's data has arrived, InsideRoom runs again every frame. It sets
        // menuMode to Lobby, which lets VersusScreen run at the end of this same frame.
        if (!multiplayerManager.opponentPlayerDataReceived)
        {
            WaitingForPlayers();
        }
        else if (multiplayerManager.opponentPlayerDataReceived)
        {
            insideRoom = true;
            InsideRoom();
        }
        
        if (opponentLeft)
        {
            opponentLeftTimer += Time.deltaTime;

            // After the delay the waiting state is restored as in OnEnable, with both accept flags
            // cleared. This step needs an MGAdButton in the scene whose object has a FOGAnimation.
            if (opponentLeftTimer >= PLAYER_LEFT_TIMEOUT)
            {
                opponentLeft = false;
                multiplayerManager.opponentPlayerDataReceived = false;
                
				waitingRoom.SetActive(true);
				acceptButton.gameObject.SetActive(true);
                versusRoom.SetActive(false);
                
                insideRoom = false;
                waitingTimer = Time.time;

                challengeAcceptedText.text = "Waiting for other player\nto accept...";

				GameObject.FindObjectOfType<MGAdButton> ().gameObject.GetComponent<FOGAnimation> ().Trigger ();
				multiplayerManager.clientAccepted = false;
                multiplayerManager.opponentAccepted = false;
				timeoutForAI     = Random.Range(this.WAIT_FOR_AI_PLAYER_TIMEOUT_LOW, this.WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH + 1);
	
			}
        }

        if (menuManager.menuMode == MenuMode.Lobby)
        {
            VersusScreen();
        }
    }

    /// <summary>
    /// Each box moves 5% of its remaining gap per frame, so the slide eases out at a pace that
    /// depends on frame rate: a gap of 100 becomes 95, then 90.25.
    /// </summary>
    void VersusScreen()
    {
        redBox.anchoredPosition = Vector2.Lerp(redBox.anchoredPosition, redBoxTarget, 0.05f);
        blueBox.anchoredPosition = Vector2.Lerp(blueBox.anchoredPosition, blueBoxTarget, 0.05f);


        if (multiplayerManager.opponentAccepted)
        {
            challengeAcceptedText.text = "Opponent has accepted";
        }

        if (multiplayerManager.clientAccepted && multiplayerManager.opponentAccepted && !multiplayerManager.inGame)
        {

			challengeAcceptedText.text = "Game starts in";
			if (this.Timer) {
                this.Timer.SetActive (true);
			} else {
				StartGame ();
			}
			
		}
    }


	/// <summary>
	/// The menu switches to in-game before the server starts. WaitAndDisable then deactivates the
	/// panel one second later, which stops its polling.
	/// </summary>
	public void StartGame() {
		
        OnLobbyOut.enabled = true;

        MultiplayerManager.gameInfo();

        
        menuManager.SwitchToInGame();

        ServerController.serverController.StartGame();

        StartCoroutine("WaitAndDisable");
	}

    /// <summary>
    /// This is the Photon callback for a player leaving. AutoLobby is set before
    /// BackToMenuAndReload is called, so that method skips the interstitial.
    /// </summary>
    void OnPhotonPlayerDisconnected()
    {
        opponentLeft = true;
        Debug.Log("Opponent Has Disconnected");
        
        challengeAcceptedText.text = "Opponent has left the room.";

        multiplayerManager.opponentAccepted = false;
       
        multiplayerManager.opponentData.Clear();
        multiplayerManager.opponentPlayerDataReceived = false;

        multiplayerManager.opponentAvatar = null;
        
        multiplayerManager.AutoLobby = true;
        BackToMenuAndReload();
        acceptButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// VersusScreen starts the game once opponentAccepted is also true.
    /// </summary>
    public void AcceptFight()
    {
        multiplayerManager.AcceptChallenge();
        challengeAcceptedText.text = "You have accepted";
        multiplayerManager.clientAccepted = true;
        acceptButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both times count whole seconds from waitingTimer. With timeoutForAI at 15, after 14.5
    /// seconds timeLeftAI is (int)0.5 = 0 and an AI opponent is created, while the player countdown
    /// still shows 46.
    /// </summary>
    void WaitingForPlayers()
    {
        int timeLeftPlayer = (int)(this.WAIT_FOR_PLAYER_TIMEOUT - Time.time + waitingTimer);
        int timeLeftAI     = (int)(this.timeoutForAI           - Time.time + waitingTimer);

        if ((timeLeftAI <= 0) || (timeLeftPlayer <= 0) || (Application.internetReachability == NetworkReachability.NotReachable) || !multiplayerManager.useNetwork)
        {
            //AI GENERATION
            multiplayerManager.AIOpponent();

            insideRoom = true;
            InsideRoom();
        }
        else
        {
            GameObject.Find("Timer").GetComponent<Text>().text = timeLeftPlayer.ToString();
        }

    }


    //when you are both in the room and about to start a 1v1
    void InsideRoom()
    {
        // The room owner always takes blue and the joiner takes red, and isRed records the local
        // side. opponentData must hold PLAYER_NAME as a string, and it must also hold LEVEL.
        waitingRoom.SetActive(false);
        versusRoom.SetActive(true);

        if (multiplayerManager.roomOwner == true)
        {
            multiplayerManager.isRed = false;
            blueName.text = PlayerStats.playerName;
            redName.text = (string)multiplayerManager.opponentData["PLAYER_NAME"];

            redStats.text = multiplayerManager.opponentData["LEVEL"].ToString();
            blueStats.text = PlayerStats.level.ToString();


            // An existing UpdateAvatar is reused, since this method runs every frame. Each box
            // needs a child named Penguin that has an Image.
            UpdateAvatar play1Avatar = blueBox.GetComponent<UpdateAvatar>();
            if (!play1Avatar)
            {
                play1Avatar = blueBox.gameObject.AddComponent<UpdateAvatar>();
            }
            play1Avatar.local = true;
            play1Avatar.avatar = play1Avatar.transform.Find("Penguin").GetComponent<Image>();

            UpdateAvatar play2Avatar = redBox.GetComponent<UpdateAvatar>();
            if (!play2Avatar)
            {
                play2Avatar = redBox.gameObject.AddComponent<UpdateAvatar>();
            }
            play2Avatar.local = false;
            play2Avatar.avatar = play2Avatar.transform.Find("Penguin").GetComponent<Image>();
        }
        else
        {
            multiplayerManager.isRed = true;
            redName.text = PlayerStats.playerName;
            blueName.text = (string)multiplayerManager.opponentData["PLAYER_NAME"];

            blueStats.text = multiplayerManager.opponentData["LEVEL"].ToString();
            redStats.text = PlayerStats.level.ToString();

            UpdateAvatar play1Avatar = redBox.GetComponent<UpdateAvatar>();
            if (!play1Avatar)
            {
                play1Avatar = redBox.gameObject.AddComponent<UpdateAvatar>();
            }
            play1Avatar.local = true;
            play1Avatar.avatar = play1Avatar.transform.Find("Penguin").GetComponent<Image>();

            UpdateAvatar play2Avatar = blueBox.GetComponent<UpdateAvatar>();
            if (!play2Avatar)
            {
                play2Avatar = blueBox.gameObject.AddComponent<UpdateAvatar>();
            }
            play2Avatar.local = false;
            play2Avatar.avatar = play2Avatar.transform.Find("Penguin").GetComponent<Image>();
        }

        prizeText.text = multiplayerManager.defeatPrize.ToString();

        menuManager.menuMode = MenuMode.Lobby;
    }

    public void BackToMenu() {
        insideRoom = false;
		gameObject.GetComponent<FOGAnimation> ().Close ();
		PhotonNetwork.LeaveRoom();
	}


	public void BackToMenuAndReload() {
		if(!MultiplayerManager.instance.AutoLobby) {	// if we're not back in the menu because someone left, show the advert
			Global.ShowInterstitial ();
		}
		StartCoroutine ("WaitAndReload");
	}

	/// <summary>
	/// The one-second wait lets the outro animator play before the connection drops and the main
	/// menu scene loads.
	/// </summary>
	IEnumerator WaitAndReload() {
		OnLobbyOut.enabled = true;
		yield return new WaitForSeconds (1);

        PhotonNetwork.Disconnect ();
        

        Application.LoadLevel (MultiplayerManager.MAIN_MENU);
	}


    IEnumerator WaitAndDisable()
    {
        OnLobbyOut.enabled = true;
        yield return new WaitForSeconds(1);

        gameObject.SetActive(false);
    }
}
