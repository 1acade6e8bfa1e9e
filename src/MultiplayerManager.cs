/*
 * Runs online and offline matchmaking for a two-player game through Photon (PUN), and keeps one
 * persistent copy of itself for the whole app. Awake fixes physics and layer collisions and adds a
 * PhotonView. Start runs the Connect coroutine. Joining the lobby builds the room options, and a
 * failed random join then creates a room. Players swap stats by RPC, then accept, and Game or
 * LoadGame starts the match. Many public flags and the static ServerController.serverController
 * make up shared state that other components poll. An AI match feeds locally built stats through
 * the same receive path, and ResetAll restores the defaults when the main menu scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerManager : MonoBehaviour {
	public const string HAS_PLAYED_BEFORE = "Has Played Before";
	public const string SERVER_PREFIX = "RP";
	public const string GAME = "Game";
	/// <summary>
	/// Scene index of the main menu; OnLevelWasLoaded resets and reconnects when this scene loads,
	/// and Escape from a submenu loads it.
	/// </summary>
	public const int MAIN_MENU = 1;
	public const string AI_PLAYER = "AI Player";
	public const int DEFAULT_PRIZE = 20;
	
	public float connectionTimeout = 30f;
	/// <summary>
	/// Left empty, Connect fills this from Global's version; any value that does not already start
	/// with SERVER_PREFIX gets the prefix added there.
	/// </summary>
	public string gameVersion = string.Empty;
	
	public float turnTime = 30f;
	
	public GameObject gamePrefab;
	public GameObject game;

	public FOGGameManager gameManager;
	
	public bool useNetwork = true;

	public uint round;

	/// <summary>
	/// Set to 1, 2 or 3 by AIOpponent, because the integer Random.Range excludes its upper bound of
	/// 4.
	/// </summary>
	[System.NonSerialized] public int AISkill = 1;

	private PhotonPlayer otherPlayer;

	[System.NonSerialized] public bool canRotateCue = true;

	[System.NonSerialized] public bool canControlCue = true;

	[System.NonSerialized] public bool playWithAI;
	
	private bool connectFailed;

	[System.NonSerialized] public bool IsFirstTimeStarted;

	public bool isTouchScreen;

	float fps = 25;
	/// <summary>
	/// Physics step that FixedUpdate wants; oldFixedDeltaTime holds the last value written, so
	/// Time.fixedDeltaTime changes only when the wanted step changes. Both start at 0.01, the value
	/// SetPhysics sets.
	/// </summary>
	float fixedDeltaTime = 0.01f;

	float oldFixedDeltaTime = 0.01f;

	public delegate object DeserializeMethod(byte[] serializedCustomObject);
	public delegate byte[] SerializeMethod(object customObject);

    [System.NonSerialized] public bool isPaused;

	public static MultiplayerManager instance
	{
        // Lazy lookup: the first access with no instance registered searches the scene, and marks
        // any instance it finds to persist across scene loads.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MultiplayerManager>();
                if (_instance)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
	}
    private static MultiplayerManager _instance;

	private TypedLobby typedLobby;

	private RoomOptions options;

	public bool inLobby;
	
	public bool inRoom;

	public bool isRed;

	public bool inGame;

	public bool opponentPlayerDataReceived;
	
	public bool roomOwner;
	
	public bool clientAccepted;

	public bool opponentAccepted;

	public bool acceptPressed;
	
	public bool serverLevelLoaded;
	
	public bool spectatorBattleDataReceived;
	
	public string longOpponentStats;
	public string shortOpponentStats;
	public int opponentDifficulty;

	public ExitGames.Client.Photon.Hashtable opponentData;
	public Sprite opponentAvatar;

	public bool turnComplete;
	
	public PlayerTurn playerTurn;
	
	public bool clientPenguinsPlaced;
	
	public bool serverPenguinsPlaced;
	
	public ExitGames.Client.Photon.Hashtable SpectatorPenguinPosData = new ExitGames.Client.Photon.Hashtable();
	
	public List<ExitGames.Client.Photon.Hashtable> tmpSpectatorTimelineData = new List<ExitGames.Client.Photon.Hashtable>();
	public ExitGames.Client.Photon.Hashtable tmpSpectatorTimelineEventData = new ExitGames.Client.Photon.Hashtable();
	
	/// <summary>
	/// Number of transform timeline entries the spectator expects; ReceivedHeader sets it, and
	/// OrganiseBattleData uses it as the size of the ordered array.
	/// </summary>
	public int header;
	
	public List<ExitGames.Client.Photon.Hashtable> spectatorTimelineData = new List<ExitGames.Client.Photon.Hashtable>();
	public ExitGames.Client.Photon.Hashtable spectatorTimelineEventData = new ExitGames.Client.Photon.Hashtable();
	
	public bool spectatorDataReady;

	
	public ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();

	/// <summary>
	/// A pending entrance charge; Game and LoadGame commit it once the match starts and then clear
	/// it so it is charged only once.
	/// </summary>
	[System.NonSerialized] public EntranceFee fee;

	public RectTransform UICue;

	public int defeatPrize = DEFAULT_PRIZE;

	/// <summary>
	/// Exclusive-ish upper bound for the random table colour chosen in OnCreatedRoom.
	/// </summary>
	public uint tableSkins = 3;

	public bool AutoLobby;

    public bool practiceMode;

    public bool tutorialMode;
    
	void Awake()
	{
		// Singleton guard: the first instance registers itself and survives scene loads, and any
		// later copy destroys its own GameObject and returns before the setup below can run twice.
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			if (this != _instance)
			{
				Destroy(this.gameObject);
				return;
			}
		}
		
		PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;
		PhotonView photonView = gameObject.AddComponent<PhotonView>();
		// Fixed view ID so every client routes the RPCs in this class through the same view on
		// this object. Both peers must therefore own this component with the same ID.
		photonView.viewID = 1;
		photonView.synchronization = ViewSynchronization.Unreliable;

		bool allGood = CheckLayers();
		SetPhysics();
		
		isPaused = false;

		// The stored value is 1 after the first launch, so IsFirstTimeStarted is true only on the
		// very first run of the app.
		if (PlayerPrefs.GetInt("IsFirstTimeStarted") != 1)
		{
			PlayerPrefs.SetInt("IsFirstTimeStarted", 1);
			IsFirstTimeStarted = true;
		}
		else
		{
			IsFirstTimeStarted = false;
		}

		if (allGood)
		{
            // Any platform not listed here counts as touch, including the editor, so only desktop
            // and web players get mouse handling; touch devices are also kept from sleeping.
            isTouchScreen = (Application.platform != RuntimePlatform.WindowsWebPlayer
                && Application.platform != RuntimePlatform.OSXWebPlayer
                && Application.platform != RuntimePlatform.WebGLPlayer
                && Application.platform != RuntimePlatform.WindowsPlayer
                && Application.platform != RuntimePlatform.OSXPlayer
                && Application.platform != RuntimePlatform.LinuxPlayer
                );
			if (isTouchScreen)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
		}
		else
		{
			Debug.LogError("Please add the layers \n Ball, Canvas, Wall, MainBall, Graund, GUI \nas shown in the image ");
		}
	}
	
	void OnEnable()
	{
		GetInitialValues();
	}
	
	void GetInitialValues()
	{
		ServerController.serverController = gameObject.GetComponent<ServerController>();
		ServerController.logicAI = gameObject.GetComponent<LogicAI>();
		// The balance is copied only when positive; a zero or negative stored balance leaves
		// ServerController's own coins value as it was.
		ServerController.serverController.myName = PlayerStats.playerName;
		int bal = PlayerStats.coins;
		if (bal > 0)
		{
			ServerController.serverController.coins = bal;
		}
		PhotonNetwork.playerName = PlayerStats.playerName;
	}

	void Start () {
		Debug.Log(Application.internetReachability);
		if (useNetwork && Application.internetReachability != NetworkReachability.NotReachable)
		{
			PhotonNetwork.automaticallySyncScene = true;
			// Connects only from the fresh peer state, so a scene reload while already connected
			// does not start a second connection.
			if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
			{
				StartCoroutine("Connect");
			}
		}
	}

	public void AcceptChallenge() {
		acceptPressed = true;
		if (!playWithAI)
		{
			// Tells the other client that this player accepted; the receiving client sets
			// opponentAccepted. Against the AI, WaitForAIToAccept calls SpectatorAccepted locally
			// instead.
			GetComponent<PhotonView>().RPC("SpectatorAccepted", PhotonTargets.Others);
		}
    }
	
	[PunRPC]
	void PlayerStatsReceived(ExitGames.Client.Photon.Hashtable SpectatorData) {
		Debug.Log("Received opponent stats");
		
		opponentData = SpectatorData;

		caluculateOpponentInfo();
		
		opponentPlayerDataReceived = true;

		MainMenuInterfaceManager mmim = FindObjectOfType<MainMenuInterfaceManager>();

		if (mmim.menuMode == MenuMode.WaitingLobby)
		{
			mmim.PlaySound(MainMenuInterfaceManager.SFX.Match);

			mmim.StopSound(MainMenuInterfaceManager.SFX.Clock);

			// The room creator plays blue and the joiner plays red. The lobby moves on only when
			// the menu is still waiting, so stats that arrive late in another menu mode just
			// update the opponent data.
			isRed = !roomOwner;
			FindObjectOfType<NewLobby>().Step2();
		}
	}
	
	[PunRPC] void SpectatorAccepted() {
		opponentAccepted = true;
	}
	
	public void PlayerLevelLoaded() {
		GetComponent<PhotonView>().RPC("SpectatorLevelLoaded", PhotonTargets.Others);
    }
	
	[PunRPC] void SpectatorLevelLoaded() {
		Debug.Log("Spectator Level Loaded");
		serverLevelLoaded = true;
	}
	
	public void SendPlayerStats() {
		// Keys here must match the ones caluculateOpponentInfo reads. The avatar is copied into a
		// fresh texture before being encoded to PNG and sent with its dimensions, so the receiver
		// can rebuild a sprite.
		ExitGames.Client.Photon.Hashtable SpectatorData = new ExitGames.Client.Photon.Hashtable();
		SpectatorData.Add("PLAYER_NAME", PlayerStats.playerName);
		SpectatorData.Add("GAMES", PlayerStats.numberOfGames);
		SpectatorData.Add("LOSSES", PlayerStats.numberOfLosses);
		SpectatorData.Add("WINS", PlayerStats.numberOfWins);
		SpectatorData.Add("STREAK", PlayerStats.currentStreak);
		SpectatorData.Add("LEVEL", PlayerStats.level);
		SpectatorData.Add("XP", PlayerStats.xp);
		SpectatorData.Add("EQUIP_CUE", PlayerStats.equippedCue);
		SpectatorData.Add("EQUIP FELT", PlayerStats.equippedFelt);
		SpectatorData.Add("EQUIP FRAME", PlayerStats.equippedTrim);
		SpectatorData.Add("Avatar dimensions", new Vector2(ChooseYourAvatar.AVATAR.texture.width, ChooseYourAvatar.AVATAR.texture.height));
		Texture2D avatarCopy = new Texture2D(ChooseYourAvatar.AVATAR.texture.width, ChooseYourAvatar.AVATAR.texture.height);
		avatarCopy.SetPixels(ChooseYourAvatar.AVATAR.texture.GetPixels());
		avatarCopy.Apply();
		SpectatorData.Add("Avatar bytes", avatarCopy.EncodeToPNG());

		GetComponent<PhotonView>().RPC("PlayerStatsReceived", PhotonTargets.Others, SpectatorData);
	}
	
	
	public void LeaveAndJoinRandom() {
		PhotonNetwork.LeaveRoom();
		// Handshake flags are cleared before joining again, so state from the old room cannot
		// trigger the next match.
		opponentPlayerDataReceived = false;
		roomOwner = false;
		opponentAccepted = false;
		JoinRandomRoom();
	}
	
	public void JoinRandomRoom() {
		// Offline, PUN's offline mode makes a local room for the match against the computer.
		PhotonNetwork.offlineMode = !useNetwork || Application.internetReachability == NetworkReachability.NotReachable;
		if (!playWithAI)
		{
			PhotonNetwork.JoinRandomRoom();
		}
	}
   

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("Joining Random Room Failed: " + codeAndMsg[1]);
        // An empty room name lets the server assign one. The options come from OnJoinedLobby, so
        // this path relies on the lobby having been joined first.
        int randomNumber = Random.Range(0, 10000);
        PhotonNetwork.CreateRoom(string.Empty, options, TypedLobby.Default);
    }

    void OnCreatedRoom()
    {
        Debug.Log("I am the room creator of Room: " + PhotonNetwork.room.name);
		inRoom = true;
		// The creator owns the room, so it seeds the shared ready flags and a random table colour.
		// The colour comes from truncating a random float up to tableSkins to an int.
		roomOwner = true;
		roomProperties = new ExitGames.Client.Photon.Hashtable();
		roomProperties["Player 1 Ready"] = false;
		roomProperties["Player 2 Ready"] = false;
		roomProperties["Table Colour"] = (int)Random.Range(0f, (float)tableSkins);
		PhotonNetwork.room.SetCustomProperties(roomProperties);
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Creating room failed\n" + codeAndMsg[1]);
    }

    void OnJoinedRoom()
    {
		Debug.Log("Joined Room");
		inRoom = true;
		
		Debug.Log("Master Client?: " + PhotonNetwork.isMasterClient);
		
		// This also runs for the creator right after OnCreatedRoom, where roomOwner is already
		// true. So only the joiner sends stats here; the creator sends its stats from
		// OnPhotonPlayerConnected when the joiner arrives.
		if (!roomOwner)
		{
			roomOwner = false;
			Debug.Log("I AM NOT THE ROOM CREATOR");
			SendPlayerStats();
		}

		ServerController.serverController.otherNetworkPlayer = 0;
        // The creator takes the first turn; the joiner records the master client as its opponent
        // and waits.
        if (!roomOwner)
        {
            otherPlayer = PhotonNetwork.masterClient;
			ServerController.serverController.otherNetworkPlayer = otherPlayer.ID;
			ServerController.serverController._isMyQueue = false;
        }
        else
        {
			ServerController.serverController._isMyQueue = true;
        }
        ServerController.serverController.myName = PlayerStats.playerName;
		int bal = PlayerStats.coins;
		if (bal > 0)
		{
			ServerController.serverController.coins = bal;
		}
    }
   

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
		
		// Runs on clients already in the room when another player joins. Ownership is recomputed
		// from master status, because the creator may have left and handed it on. Accept state is
		// then cleared for the new pairing.
		roomOwner = PhotonNetwork.isMasterClient;
		Debug.Log("This room is " + (roomOwner ? string.Empty : "NOT ") + "mine");
		acceptPressed = false;
		opponentAccepted = false;

        if (!roomOwner)
        {
            otherPlayer = PhotonNetwork.masterClient;
			ServerController.serverController.otherNetworkPlayer = otherPlayer.ID;
			ServerController.serverController._isMyQueue = false;
        }
        else
        {
			ServerController.serverController._isMyQueue = true;
        }

		SendPlayerStats();
		
		Debug.Log("OnPhotonPlayerConnected " + newPlayer.ID);
		// Whatever the branch above stored, the opponent ID that remains is the newly connected
		// player's.
		otherPlayer = newPlayer;
		ServerController.serverController.otherNetworkPlayer = otherPlayer.ID;
        ServerController.serverController.myName = PlayerStats.playerName;
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("MultiplayerManager OnPhoton<" + otherPlayer.name + ">Disconnected");
		acceptPressed = false;
		opponentAccepted = false;

        // Drops the leaver's buffered RPCs and networked objects so players who join later do not
        // receive them.
        PhotonNetwork.RemoveRPCs(otherPlayer);
        PhotonNetwork.DestroyPlayerObjects(otherPlayer);
    }

    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Joining room failed:\n" + codeAndMsg[1]);
    }
    

    void OnJoinedLobby()
    {
        Debug.Log("Lobby Joined");
		// Practice and tutorial set ServerController.serverController to null on purpose, so it is
		// restored only outside those modes.
		if (!practiceMode && !tutorialMode)
		{
			ServerController.serverController = gameObject.GetComponent<ServerController>();
		}
        Debug.Log("View ID: " + GetComponent<PhotonView>().viewID);

        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            Debug.Log("Room name: " + room);
        }

		// Two-player, open and visible rooms; OnPhotonRandomJoinFailed creates rooms with these
		// options.
		options = new RoomOptions(){isVisible = true, maxPlayers = 2, isOpen = true};

		inLobby = true;
    }

    void caluculateOpponentInfo()
    {
        if (!playWithAI)
        {
            // Difficulty is the absolute gap in wins divided by 50, using integer division: 130
            // wins against 20 gives 110 / 50 = 2, and any gap under 50 gives 0.
            if (PlayerStats.numberOfWins > (int) opponentData["WINS"])
            {
                opponentDifficulty = (PlayerStats.numberOfWins - (int) opponentData["WINS"]) / 50;
            }
            else
            {
                opponentDifficulty = ((int) opponentData["WINS"] - PlayerStats.numberOfWins) / 50;
            }
            shortOpponentStats =
                "Level: " +
                opponentData["LEVEL"] +
                "\nPrize: " +
                defeatPrize;
            
            longOpponentStats =
                "Level: " +
                opponentData["LEVEL"] +
                "\nPrize: " +
                defeatPrize +
                "\nNo. played: " +
                opponentData["GAMES"] +
                "\nNo. wins: " +
                opponentData["WINS"] +
                "\nNo. losses: " +
                opponentData["LOSSES"] +
                "\nCur. streak: " +
                opponentData["STREAK"];
            
            ServerController.serverController.coins = PlayerStats.coins;

            try
            {
                Vector2 avatarDimensions = (Vector2)opponentData["Avatar dimensions"];
                Texture2D avatar = new Texture2D((int)avatarDimensions.x, (int)avatarDimensions.y);
                avatar.LoadImage((byte[])opponentData["Avatar bytes"]);
                opponentAvatar = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), Vector2.one * 0.5f);
            }
            catch
            {
                opponentAvatar = FindObjectOfType<ChooseYourAvatar>().defaultAvatar;
            }
        }
        else
        {
            // The AI branch reads no WINS or GAMES keys, because AIOpponent sends only name,
            // level, equipment and an avatar entry. The shown difficulty is level minus one, so
            // level 3 shows difficulty 2.
            int.TryParse(opponentData["LEVEL"].ToString(), out opponentDifficulty);
            opponentDifficulty--;
            shortOpponentStats =
                "Difficulty: " + opponentDifficulty +
                "\nPrize: " +
                defeatPrize;

            longOpponentStats = shortOpponentStats;

			ChooseYourAvatar cya = FindObjectOfType<ChooseYourAvatar>();
			try
			{
				// The AI's avatar entry is read as an index into the local avatar list, wrapped by
				// its length; any failure leaves the previous avatar.
				opponentAvatar = cya.avatars[(int)opponentData["Avatar bytes"] % cya.avatars.Length];
			}
			catch
			{

			}
        }
        ServerController.serverController.prize = defeatPrize;

            // Both branches need PLAYER_NAME and an int LEVEL in the stats; a missing key or
            // another type here throws out of PlayerStatsReceived.
            ServerController.serverController.otherName = opponentData["PLAYER_NAME"].ToString();
            ServerController.serverController.othersLevel = (int)opponentData["LEVEL"];
    }
    
    public void SendBattleData(ExitGames.Client.Photon.Hashtable playerData)
    {
        GetComponent<PhotonView>().RPC("ReceiveBattleData", PhotonTargets.Others, playerData);
        Debug.Log("Header Sent");
    }
    
	/// <summary>
	/// Sending side of the spectator transfer. The timelines are stored until the receiver asks for
	/// them, and only their count goes out first so the receiver can size its buffers.
	/// </summary>
	public void InitialiseBattleDataTransfer(List<ExitGames.Client.Photon.Hashtable> TransformTimeline, ExitGames.Client.Photon.Hashtable EventTimeline, int tmpHeader)
	{
        tmpSpectatorTimelineData = TransformTimeline;
		Debug.Log("<CLIENT> Event timeline length from just passed on: " + EventTimeline.Count);
		tmpSpectatorTimelineEventData = EventTimeline;
		GetComponent<PhotonView>().RPC("ReceivedHeader", PhotonTargets.Others, tmpHeader);
	}
	
	public void TurnCompleted()
	{
		Debug.Log("Turncomplete called");
		// Targets all clients, including the sender, so both sides see turnComplete become true.
		GetComponent<PhotonView>().RPC("OppenentTurnCompleted", PhotonTargets.All);
	}
	
	[PunRPC]public void OppenentTurnCompleted()
	{
		Debug.Log("OpponentTurnCompleted");
		turnComplete = true;
	}

    [PunRPC]
    public void ReceivedHeader(int tmpHeader)
    {
        Debug.Log("Header Received.  Header Length: " + tmpHeader);
        header = tmpHeader;
        // A new header starts a new transfer: old data is cleared before the receiver asks the
        // sender for the actual entries.
        spectatorTimelineData.Clear();
        spectatorTimelineEventData.Clear();
        GetComponent<PhotonView>().RPC("RequestForBattleData", PhotonTargets.Others);
    }
    
    [PunRPC]
    public void RequestForBattleData()
    {
        Debug.Log("CLIENT: Battle data requested by Spectator");
        // Every transform entry is sent as its own RPC, and the event table is sent last.
        foreach (ExitGames.Client.Photon.Hashtable Data in tmpSpectatorTimelineData)
        {
            GetComponent<PhotonView>().RPC("ReceiveBattleData", PhotonTargets.Others, Data);
        }
		Debug.Log("<CLIENT> Temp Event data length: " + tmpSpectatorTimelineEventData.Count);
		GetComponent<PhotonView>().RPC("ReceiveEventData", PhotonTargets.Others, tmpSpectatorTimelineEventData);
    }
    
    [PunRPC]
    public void ReceiveBattleData(ExitGames.Client.Photon.Hashtable tempTimeline)
    {
        Debug.Log("Receiving Battle Data");
        spectatorTimelineData.Add(tempTimeline);
        Debug.Log("TimelineData count: " + spectatorTimelineData.Count);
		// Both receive handlers run this check, so the reorder runs from whichever of the two
		// arrives and completes the set: header entries plus a non-empty event table.
		if (spectatorTimelineData.Count == header && spectatorTimelineEventData.Count > 0)
		{
			OrganiseBattleData();
		}
    }
    
    [PunRPC]
    public void ReceiveEventData(ExitGames.Client.Photon.Hashtable tempEventTimeline)
    {
        Debug.Log("Received Event Data");
        spectatorTimelineEventData = tempEventTimeline;
        Debug.Log("Event Timeline Data: " + spectatorTimelineEventData);
        Debug.Log("EventData count: " + spectatorTimelineEventData.Count);
        if (spectatorTimelineData.Count == header && spectatorTimelineEventData.Count > 0)
        {
            OrganiseBattleData();
        }
    }
    
    public void OrganiseBattleData()
    {
        Debug.Log("Beginning to organise battle data");
        // Places each entry in the slot named by its ObjectIndex, whatever the arrival order. With
        // header 3 and arrivals at indices 2, 0, 1, the list becomes index 0, 1, 2. A slot with no
        // matching entry stays null, and with duplicate indices the later entry in the list wins.
        ExitGames.Client.Photon.Hashtable[] tempBattleData = new ExitGames.Client.Photon.Hashtable[header];
        for (int i = 0; i < tempBattleData.Length; i++)
        {
            foreach (ExitGames.Client.Photon.Hashtable timelineSection in spectatorTimelineData)
            {
                if (i == (int)timelineSection["ObjectIndex"])
                {
                    tempBattleData[i] = timelineSection;
                }
            }
        }
        
        spectatorTimelineData.Clear();

        for (int i = 0; i < tempBattleData.Length; i++)
        {
            spectatorTimelineData.Add(tempBattleData[i]);
        }
        spectatorDataReady = true;
    }
    
	public void LocalPenguinsPlaced(ExitGames.Client.Photon.Hashtable pengData)
	{
		// Marks the local placement done and sends the positions to the other client, which stores
		// them and sets serverPenguinsPlaced.
		clientPenguinsPlaced = true;
		GetComponent<PhotonView>().RPC("SpectatorPenguinsPlaced", PhotonTargets.Others, pengData);
	}
	
	[PunRPC]
	public void SpectatorPenguinsPlaced(ExitGames.Client.Photon.Hashtable pengData)
	{
		SpectatorPenguinPosData = pengData;
		serverPenguinsPlaced = true;
	}

    public void Pause(bool pause)
    {
        isPaused = pause;
        if (isPaused)
        {
            // Time scale 0 freezes physics and scaled time; Update still runs, so the P key can
            // unpause.
            Time.timeScale = 0;
        }
        else if (!isPaused)
        {
            Time.timeScale = 1;
        }
    }

    void FixedUpdate()
    {
        // fps comes from the last frame time in Update. A frame of 0.1 s gives 10 fps and a 0.02
        // step; 0.016 s gives about 62 fps and a 0.01 step. While paused, deltaTime is 0, the
        // division gives infinity, and the step stays 0.01.
        if (fps < 15)
        {
            fixedDeltaTime = 0.02f;
        }
        else
        {
            fixedDeltaTime = 0.01f;
        }
        
        if (oldFixedDeltaTime != fixedDeltaTime) {
            oldFixedDeltaTime = fixedDeltaTime;
            Time.fixedDeltaTime = fixedDeltaTime;
        }
    }
    
    void Update() {
        fps = 1.0f/Time.deltaTime;
        
        Keyboard();
        
        GetTurn();
    }
    
	bool CheckLayers()
	{
		// NameToLayer returns -1 for an unknown name; requiring values above 0 also rejects a name
		// mapped to the Default layer 0.
		return LayerMask.NameToLayer("Ball") > 0 && LayerMask.NameToLayer("Canvas") > 0 && LayerMask.NameToLayer("Wall") > 0 && LayerMask.NameToLayer("MainBall") > 0 && LayerMask.NameToLayer("Graund") > 0 && LayerMask.NameToLayer("GUI") > 0;
    }
    void SetPhysics()
    {
        Physics.gravity = 9.81f * Vector3.down;
        Physics.bounceThreshold= 1f;
        Physics.sleepThreshold= 0.1f;
        Physics.defaultContactOffset= 0.01f;
        Physics.solverIterationCount = 10;
        Time.fixedDeltaTime = 0.01f;

        // Goes over every ordered pair of the 32 layers. IgnoreLayerCollision applies to both
        // orders, so a pair is written twice, and the rows agree for each pair the listed layers
        // share. Any pair involving one of these six layers and an unlisted layer, such as
        // Default, is ignored.
        for (int i = 0; i < 32; i++)     //set all the layer collision here
        {
            string layer1 = LayerMask.LayerToName(i);
            for (int j = 0; j < 32; j++)
            {
                string layer2 = LayerMask.LayerToName(j);
                if (layer1 == "Ball")       //Ball                     
                {   
                    if (layer2 == "Graund" || layer2 == "MainBall" || layer2 == "Wall" || layer2 == "Ball" )        //Ball: Wall , Ground, MainBall, Ball 
                    {
                        Physics.IgnoreLayerCollision(i, j, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(i, j, true);
                    }
                }
                else if (layer1 == "Canvas")        //Canvas
                {
                    Physics.IgnoreLayerCollision(i, j, true);
                }
                else if (layer1 == "Wall")          //Wall: Ball, MainBall
                {
                    if (layer2 == "MainBall" || layer2 == "Ball")
                    {
                        Physics.IgnoreLayerCollision(i, j, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(i, j, true);
                    }
                }
                else if (layer1 == "MainBall")      //Mainball: Graund,Wall, Ball    
                {
                    if (layer2 == "Graund" || layer2 == "Wall" || layer2 == "Ball")
                    {
                        Physics.IgnoreLayerCollision(i, j, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(i, j, true);
                    }
                }

                if (layer1 == "Graund")         //Ground: MainBall,Ball
                {
                    if (layer2 == "MainBall" || layer2 == "Ball")
                    {
                        Physics.IgnoreLayerCollision(i, j, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(i, j, true);
                    }
                }
                else if (layer1 == "GUI")           //Gui
                {
                    Physics.IgnoreLayerCollision(i, j, true);
                }

            }
        }
    }
    
	public static void Disconnect()
	{
		// Static so menus can call it without a reference; only the game manager component is
		// destroyed here, and the instantiated game object stays until ResetAll or Game.
		PhotonNetwork.LeaveRoom();

		if (instance.gameManager)
			Destroy(instance.gameManager);
	}

	public void SendRPCToNetworkPlayer(string message, int player, params object[] args)
	{
		// Does nothing in AI matches or when offline. Buffered sending keeps the call on the
		// server, so players who join later still receive it.
		if (playWithAI) return;

		if (!gameObject.GetComponent<PhotonView>() || !PhotonNetwork.connected)
		{
			return;
		}
		gameObject.GetComponent<PhotonView>().RPC(message, PhotonTargets.OthersBuffered, args);
	}

	public void OnFailedToConnectToPhoton(object parameters)
	{
		connectFailed = true;
		Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
	}
	
	void OnLeftRoom()
	{
		roomOwner = false;
		inRoom = false;
		// After leaving, this player is treated as holding the turn, and all handshake flags
		// return to their idle values.
		ServerController.serverController.isMyQueue = true;
		acceptPressed = false;
		opponentAccepted = false;
	}
	
	void OnLevelWasLoaded(int level) {
		// Network use is turned back on at every scene load, so leaving the main menu after a
		// failed connect tries again.
		useNetwork = true;
		Debug.Log("Level " + Application.loadedLevelName + " was loaded. My state is " + PhotonNetwork.connectionStateDetailed);
		if (Application.loadedLevel == MAIN_MENU) {
			ResetAll();
			// The menu starts with no room: an offline match's local room is left with offline mode.
			PhotonNetwork.offlineMode = false;
			if (useNetwork && Application.internetReachability != NetworkReachability.NotReachable) {
				// Disconnecting before Connect makes the menu start from a fresh peer, then
				// Connect runs again against the same game version.
				PhotonNetwork.Disconnect();
				StartCoroutine("Connect");
			}
		}
	}
	
	public static void gameInfo() {
		Debug.Log(ServerController.serverController.myName + " VS " + ServerController.serverController.otherName + "\nisMyQueue: " + ServerController.serverController.isMyQueue + " " + ServerController.serverController.coins + " VS " + ServerController.serverController.otherCoins + ", prize: " + ServerController.serverController.prize);
		if (PhotonNetwork.inRoom)
		Debug.Log(PhotonNetwork.room.playerCount + " of " + PhotonNetwork.room.maxPlayers);
	}
 
    public void Keyboard() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Escape toggles the in-game exit prompt. In the menu it quits from the top level;
            // elsewhere it disconnects and reloads the main menu, which resets and reconnects
            // through OnLevelWasLoaded.
            if (inGame) {
                InGameScreen igs = FindObjectOfType<InGameScreen>();
                if (igs.mode == InGameScreen.InGameMenuMode.Game) {
                    igs.OnAskForMainMenu();
                } else if (igs.mode == InGameScreen.InGameMenuMode.ExitPromptOn) {
                    igs.OnBackToGame();
                }
            } else {
                MainMenuInterfaceManager mmim = FindObjectOfType<MainMenuInterfaceManager>();
                if (mmim.menuMode == MenuMode.Menu) {
                    Application.Quit();
                } else {
                    PhotonNetwork.Disconnect();
                    Application.LoadLevel(MAIN_MENU);
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.P)) {        //Pause
            if (!isPaused) {
                Pause(true);
            } else if (isPaused) {
                Pause(false);
            }
        }
    }
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }
	
	public void OnApplicationQuit () {
		PhotonNetwork.Disconnect();
	}

	public bool CheckIfNoob()
	{
		// The first call ever stores the key and starts the tutorial instead, returning true, so
		// Practice goes no further on a first run.
		if (!(PlayerPrefs.HasKey(HAS_PLAYED_BEFORE)))
		{
			PlayerPrefs.SetString(HAS_PLAYED_BEFORE, HAS_PLAYED_BEFORE);
			PlayerPrefs.Save();

			LearnToPlay();

			return true;
		}

		return false;
	}

    public void Practice()
    {
		if(CheckIfNoob())
			return;

		if(inGame) return;

        // With no ServerController, GetTurn follows only isRed, and Game skips finding the cue
        // controller and committing a fee.
        ServerController.serverController = null;
        practiceMode = true;
        Game();
    }

    public void LearnToPlay()
    {
        if(inGame) return;
		
        ServerController.serverController = null;
        tutorialMode = true;
        Game();
    }

    public void AIOpponent()
    {
        ServerController.serverController = gameObject.GetComponent<ServerController>();
        ServerController.serverController.myName = PlayerStats.playerName;
        // The creator moves first here too. playWithAI must be set before PlayerStatsReceived
        // below, so caluculateOpponentInfo takes the AI branch.
        ServerController.serverController.isMyQueue = roomOwner;
        playWithAI = true;
		AISkill = Random.Range(1, 4);
        // AI level is the player's level minus 2 plus skill, clamped to 1 and level + 1: level 5
        // gives 4, 5 or 6; level 1 with skill 1 gives 0, raised to 1.
        Debug.Log("AI Opponent of Skill " + AISkill + " and therefore of Level " + Mathf.Clamp(PlayerStats.level - 2 + AISkill, 1, PlayerStats.level + 1));
        ExitGames.Client.Photon.Hashtable SpectatorData = new ExitGames.Client.Photon.Hashtable();
		int avatarFromPool;
        SpectatorData.Add("PLAYER_NAME", BannedWords.GetPoolName(out avatarFromPool));
		SpectatorData.Add("LEVEL", Mathf.Clamp(PlayerStats.level - 2 + AISkill, 1, PlayerStats.level + 1));

		FOGBiller billing = FindObjectOfType<FOGBiller>();
		FOGBiller.BillingItem[] cues = billing.GetItemsOfType(ShopTab.ItemType.Cue.ToString().ToLower());
		FOGBiller.BillingItem[] felts = billing.GetItemsOfType(ShopTab.ItemType.TableFelt.ToString().ToLower());
		FOGBiller.BillingItem[] trims = billing.GetItemsOfType(ShopTab.ItemType.TableTrim.ToString().ToLower());

		SpectatorData.Add("EQUIP_CUE", cues[Random.Range(0, cues.Length)].itemID);
		SpectatorData.Add("EQUIP FELT", felts[Random.Range(0, felts.Length)].itemID);
		SpectatorData.Add("EQUIP FRAME", trims[Random.Range(0, trims.Length)].itemID);

		SpectatorData.Add("Avatar bytes", BannedWords.PoolAvatars[avatarFromPool]);

        // The fake stats go through the same receive path as a real opponent's, then the AI
        // accepts after a random 2–5 second delay.
        PlayerStatsReceived(SpectatorData);
        AIAccept();
		if (PhotonNetwork.inRoom)
		{
			// A room cap of one player keeps matchmaking from placing anyone else into this room.
			PhotonNetwork.room.maxPlayers = 1;
		}
    }
    
    public void AIAccept()
    {
        StartCoroutine("WaitForAIToAccept");
    }

    IEnumerator WaitForAIToAccept()
    {
		yield return new WaitForSeconds(Random.Range(2f, 5f));
        SpectatorAccepted();
    }

	public void Game()
	{
		MainMenuInterfaceManager mmim = FindObjectOfType<MainMenuInterfaceManager>();
		MenuMode mode = mmim.menuMode;
		// Runs only from the in-game menu mode and when no match is running. Any earlier game
		// object and manager are destroyed first, so only one match exists at a time.
		if (inGame || mode != MenuMode.InGameMenu) return;
		
		if (FOGGame.me)
		{
			FOGGame.me.ShowHand(null);
		}
		if (game != null)
		{
			Destroy(game);
		}
		if (gameManager != null)
		{
			Destroy(gameManager);
		}

		gameManager = gameObject.AddComponent<FOGGameManager>();

		mmim.StopSound(MainMenuInterfaceManager.SFX.Clock);
		game = Instantiate(gamePrefab) as GameObject;

		mmim.PlayLoop(MainMenuInterfaceManager.SFX.AmbienceGame);
		inGame = true;
		
		MainMenuProfile menuProfile = FindObjectOfType<MainMenuProfile>();
		if (menuProfile)
		{
			menuProfile.gameObject.SetActive(!inGame);
		}
		if (ServerController.serverController)
		{
			ServerController.serverController.serverMessenger.FindCueController();
		}		
		Debug.Log("Game Instantiated");

		StartCoroutine(Global.LoadInterstitial(1));

		// Charging also needs a ServerController, so practice and tutorial matches never commit a
		// fee.
		if (fee && ServerController.serverController)
		{
			fee.CommitCharge();
			fee = null;
		}
	}

    public IEnumerator LoadGame()
    {
        MainMenuInterfaceManager mmim = FindObjectOfType<MainMenuInterfaceManager>();
        // Loads the game scene on top of the current one, and waits frame by frame until loading
        // has finished before marking the match as running.
        AsyncOperation loadLevel = Application.LoadLevelAdditiveAsync(GAME);
        
        while (!loadLevel.isDone)
        {
            yield return null;
        }

        mmim.PlayLoop(MainMenuInterfaceManager.SFX.AmbienceGame);
        inGame = true;
        
        MainMenuProfile menuProfile = FindObjectOfType<MainMenuProfile>();
        if (menuProfile)
        {
            menuProfile.gameObject.SetActive(!inGame);
        }
        if (ServerController.serverController)
		{
			ServerController.serverController.serverMessenger.FindCueController();
		}		
        Debug.Log("Game Instantiated");

		StartCoroutine(Global.LoadInterstitial(1));

		if (fee)
		{
			fee.CommitCharge();
			fee = null;
		}
    }

	public void ResetAll()
	{
		playWithAI = false;
		AISkill = 1;
		canRotateCue = true;
		canControlCue = true;

		IsFirstTimeStarted = false;
		
		isPaused = false;

		otherPlayer = null;
		
		connectFailed = false;

		inLobby = false;
		
		inRoom = false;
				
		isRed = false;

		opponentPlayerDataReceived = false;
				
		roomOwner = false;
		
		clientAccepted = false;

		opponentAccepted = false;

		acceptPressed = false;
		
		serverLevelLoaded = false;
		
		spectatorBattleDataReceived = false;
		
		longOpponentStats = string.Empty;
		shortOpponentStats = string.Empty;
		opponentDifficulty = 0;
		if (opponentData != null)
		{
			opponentData.Clear();
		}
		
		turnComplete = false;
		
		playerTurn = PlayerTurn.Blue;

		clientPenguinsPlaced = false;
		
		serverPenguinsPlaced = false;
		
		SpectatorPenguinPosData.Clear();
		
		tmpSpectatorTimelineData.Clear();
		
		tmpSpectatorTimelineEventData.Clear();
		
		header = 0;
		
		spectatorTimelineData.Clear();
		
		spectatorTimelineEventData.Clear();
		
		spectatorDataReady = false;

		inGame = false;
		
		// Clearing the hand and destroying the game and manager ends any running match.
		// ServerController is then fetched again because practice and tutorial set it to null.
		if (FOGGame.me)
		{
			FOGGame.me.ShowHand(null);
		}

		if (game)
		{
			Destroy(game);
		}

		if(gameManager)
			Destroy(gameManager);

		round = 0;
		ServerController.serverController = gameObject.GetComponent<ServerController>();
		InGameScreen.cueController = null;
		practiceMode = false;
		tutorialMode = false;

		opponentAvatar = null;
	}

	void GetTurn()
	{
		if (ServerController.serverController) 
		{
			if (isRed)
			{
				// The colour with the turn comes from ownership of the queue: a red player whose
				// queue it is gives Red, otherwise Blue; a blue player gives the reverse. Without
				// a ServerController, the turn simply follows this player's own colour.
				playerTurn = ServerController.serverController._isMyQueue ? PlayerTurn.Red : PlayerTurn.Blue;
			}
			else
			{
				playerTurn = ServerController.serverController._isMyQueue ? PlayerTurn.Blue : PlayerTurn.Red;
			}
		}
		else
		{
			playerTurn = isRed ? PlayerTurn.Red : PlayerTurn.Blue;
		}
	}

	[PunRPC]
	public void MakeRemoteGlow()
	{
		FOGGame.me.ShowHand(InGameScreen.cueController.ballController.gameObject.transform);
	}

	public static void UpdateRoom(bool force = true, ExitGames.Client.Photon.Hashtable propertiesToSet = null)
	{
		// force defaults to true, so any client may write the properties; with force false only
		// the master client writes. Failures are swallowed, such as being outside a room, where
		// PhotonNetwork.room is null.
		if(!force && !PhotonNetwork.isMasterClient)
		{
			return;
		}
		try
		{
			// With no table given, the instance's roomProperties are pushed, the table that
			// OnCreatedRoom seeds.
			PhotonNetwork.room.SetCustomProperties(propertiesToSet != null ? propertiesToSet : instance.roomProperties);
		}
		catch
		{

		}
	}

	public IEnumerator Connect()
	{
		// Waits each frame until Global exists, because the version string comes from it.
		while(!Global.myInstance)
		{
			yield return null;
		}

		if (gameVersion == string.Empty)
		{
			// Builds the version from the prefix plus Global's version, so "1.2" becomes "RP1.2".
			// Photon matches only clients whose version strings are the same.
			instance.gameVersion = SERVER_PREFIX + Global.myInstance.getGameVersion();
		}
		else if (!gameVersion.StartsWith(SERVER_PREFIX))
		{
			gameVersion = SERVER_PREFIX + gameVersion;
		}

		try
		{
			PhotonNetwork.ConnectUsingSettings(instance.gameVersion);
		}
		catch
		{
			// A throwing connect call switches the game to offline play, and JoinRandomRoom then
			// uses PUN's offline mode.
			this.useNetwork = false;
		}
	}

	public void ToLobbyOnConnect(bool yes)
	{
		this.AutoLobby = yes;
	}
}
