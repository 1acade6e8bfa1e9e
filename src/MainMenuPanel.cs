/*
 * Drives the main menu's quick match panel while the client connects to the Photon lobby. OnEnable
 * shows a connecting message and starts a timer coroutine; if the lobby isn't reached within the
 * manager's connectionTimeout, networking is turned off. Update retries the connection while
 * networking is on, animates the dots and locks the quick match button until the lobby is reached
 * or the game is offline, then unlocks it. If the auto-lobby flag was set at Start, Update starts
 * the quick match by itself once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenuPanel : MonoBehaviour {
	
	public Text debugText;
	public Text quickMatchText;
	public Canvas canvas;
	public Scrollbar scrollBar;
	
	private Vector2 panelPosition;
	private float decelerationRate = .9f;
	private bool scrolling = false;
	private float horizontalSpeed = 0;
	private float tempTouchPos = 0;
	private float ticker = 0;
	private bool showFullSpectatorInfo = false;

	private MultiplayerManager multiplayerManager;
	public Button quickMatchButton;

	/* GUI stuff */
	private EntranceFee entranceFee;

	private void Start ()
	{
		panelPosition = GetComponent<RectTransform>().anchoredPosition;

		// If no MultiplayerManager object exists, GetComponent on the null result throws and the
		// catch swallows it, leaving multiplayerManager null and AutoLobby inactive.
		try
		{
			multiplayerManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManager>();
			if(multiplayerManager.AutoLobby)
			{
				AutoLobby.active = true;
			}
		}
		catch
		{}

		entranceFee = GetComponentInChildren<EntranceFee>();
		if (entranceFee) 
		{
			entranceFee.gameObject.SetActive (false);
		}
	}

	public GameObject AutoLobby;
	public GameObject EnterYourName;
	public GameObject ButtonsPanel;
	public Text playersOnline;

	void OnEnable()
	{
		quickMatchText.text = "Connecting to live server\n" + "...";
		panelPosition.x = 0;
		StartCoroutine ("ConnectionTimer");
	}

	protected float timeoutCounterStart;

	/// <summary>
	/// Waits frame by frame until Start has found the manager, then waits connectionTimeout
	/// seconds. Update stops this coroutine once the lobby is reached or the game is offline, so
	/// networking is only turned off when connecting took too long.
	/// </summary>
	IEnumerator ConnectionTimer()
	{
		while (!multiplayerManager)
		{
			yield return null;
		}
		timeoutCounterStart = Time.time;
		while (Time.time - timeoutCounterStart < multiplayerManager.connectionTimeout)
		{
			yield return null;
		}
		multiplayerManager.useNetwork = false;
	}
	
	private void Update ()
	{
		if (!PhotonNetwork.insideLobby && multiplayerManager.useNetwork)
		{
			// something like if not connected:
			if (multiplayerManager.useNetwork && Application.internetReachability != NetworkReachability.NotReachable  && !PhotonNetwork.connecting && !PhotonNetwork.connected && !PhotonNetwork.connectedAndReady)
			{
				// Connect is only started when no connection is underway or established, so it
				// isn't restarted every frame while one is pending.
				multiplayerManager.StartCoroutine("Connect");
			}

			// ticker loops from 0 to 0.8 s: at 0.1 s no dots show, at 0.3 s one, at 0.5 s two, at
			// 0.7 s three, and past 0.8 s it resets.
			ticker += Time.deltaTime;
			if (ticker > 0.6f)
			{
				quickMatchText.text = "Connecting to live server\n" + "...";
			}
			else if (ticker > 0.4f)
			{
				quickMatchText.text = "Connecting to live server\n" + "..";
			}
			else if (ticker > 0.2f)
			{
				quickMatchText.text = "Connecting to live server\n" + ".";
			}
			else if (ticker > 0)
			{
				quickMatchText.text = "Connecting to live server\n" + "";
			}

			if (ticker > 0.8f)
			{
				ticker = 0;
			}
	
			/* GUI stuff */
			if (entranceFee)
			{
				entranceFee.gameObject.SetActive(false);
			}
			quickMatchButton.interactable = false;
		}

		// Runs in the lobby and also offline, so quick match stays available without a network.
		if (PhotonNetwork.insideLobby || Application.internetReachability == NetworkReachability.NotReachable || !multiplayerManager.useNetwork)
		{
			/* GUI stuff */
			if (entranceFee) 
			{
				entranceFee.gameObject.SetActive (true);
			}
			// With an entrance fee panel the button follows canCharge; without one it is always
			// enabled.
			quickMatchButton.interactable = entranceFee ? entranceFee.canCharge : true;
			quickMatchText.text = "Quick Match";
			StopCoroutine ("ConnectionTimer");
			// The flag is cleared before invoking the click, so the automatic quick match fires
			// only once. With coins short it is refused as a tap on the fee is.
			if(AutoLobby.active)
			{
				multiplayerManager.AutoLobby = false;
				AutoLobby.active = false;
				if (quickMatchButton.interactable)
					quickMatchButton.onClick.Invoke();
				else
					entranceFee.OnClick();
			}
		}

		if (PhotonNetwork.insideLobby)
		{
			playersOnline.color = Color.white;
			// The count adds three per name in the pool to the Photon player count: 10 players
			// with 4 names shows 22.
			playersOnline.text = "Players Online: " + (PhotonNetwork.countOfPlayers + (3 * BannedWords.PoolNames.Length));
		}
		else
		{
			playersOnline.color = Color.red;
			playersOnline.text = "Not Connected";
		}
	}
	
	public void JoinMultiplayer ()
	{
		Debug.Log ("Fffffff");
	}
	
	/// <summary>
	/// Appends msg on a new line when append is true, otherwise replaces the debug text.
	/// </summary>
	private void Msg (string msg, bool append = false)
	{
		if (append)
			debugText.text = debugText.text + "\n" + msg;
		if (!append)
			debugText.text = msg;
	}
	void OnConnectionFail ()
	{				
		Debug.Log ("Connection Failed");
	}		
	
	void OnFailedToConnectToPhoton ()
	{
		Debug.Log ("Failed To Connect To Photon");
	}

	public void OnPlay()
	{
		FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Click);
		FindObjectOfType<MainMenuInterfaceManager>().waitingLobby.gameObject.SetActive(true);
		gameObject.GetComponent<FOGAnimation>().Trigger();
	}
}
