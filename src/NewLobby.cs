/*
 * Runs the waiting lobby shown before a match. On enable it joins a random room, picks a random
 * wait before falling back to a computer opponent, and starts step one. Update keeps looking for
 * an opponent until either timer runs out or the game is offline, then calls Step2 and asks for an
 * AI opponent. Each step coroutine ticks its toggle, animates dots on its label and, from step two
 * on, starts the next step after a fixed delay. The last step marks both sides accepted, closes
 * the lobby and starts the game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NewLobby : MonoBehaviour {

	public const float PLAYER_LEFT_TIMEOUT = 3;

	public MainMenuInterfaceManager menuManager;

	public Text[] stepTexts;
	public Toggle[] stepToggles;

	public Text timer;
	private float waitingTimer = 0;
	protected float timeoutForAI;
	
	private bool opponentLeft = false;
	private float opponentLeftTimer = 0;

	public enum LobbyState
	{
		_1LookingForOpponent,
		_2FoundOpponent,
		_3PreparingTable,
		_4TableReady
	}
	public LobbyState myState = LobbyState._1LookingForOpponent;

	public Text playersOnline;

	public float WAIT_FOR_PLAYER_TIMEOUT = 61;
	public float WAIT_FOR_AI_PLAYER_TIMEOUT_LOW = 11;
	public float WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH = 23;

	void OnEnable()
	{
		Debug.Log ("IT STARTS");
		menuManager.menuMode = MenuMode.WaitingLobby;
		waitingTimer = Time.time;
		MultiplayerManager.instance.JoinRandomRoom ();
		// The float overload of Random.Range includes its maximum, so with the default limits the
		// wait falls anywhere from 11 to 24 seconds.
		timeoutForAI = UnityEngine.Random.Range (WAIT_FOR_AI_PLAYER_TIMEOUT_LOW, WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH + 1);
		timer.text = string.Empty;
		Step1();
	}

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		// Once the table is ready nothing else in Update runs, including the player count.
		if (myState == LobbyState._4TableReady)
			return;

		if ((LobbyState.Equals (myState, LobbyState._1LookingForOpponent)))
		{
			// Seconds left of the opponent search, counted from the time OnEnable stored.
			int waitingCounter = (int) (WAIT_FOR_PLAYER_TIMEOUT - Time.time + waitingTimer);
			// The int cast truncates toward zero, so with timeoutForAI 15.4 the fallback fires at
			// 14.5 s elapsed, when 0.9 s is left and the cast gives 0.
			if ((int)(timeoutForAI - Time.time + waitingTimer) <= 0 || waitingCounter <= 0 || Application.internetReachability == NetworkReachability.NotReachable || !MultiplayerManager.instance.useNetwork)
			{
				myState = LobbyState._2FoundOpponent;
				// The state is set before Step2 so this branch runs only once; Step2 then chains
				// the rest of the steps on its own.
				Step2 ();
				MultiplayerManager.instance.AIOpponent();
			}
		}

		if (MultiplayerManager.instance.useNetwork)
		{
			playersOnline.color = Color.white;
			playersOnline.text = "Players Online: " + (PhotonNetwork.countOfPlayers + (3 * BannedWords.PoolNames.Length));
		}
		else
		{
			playersOnline.color = Color.red;
			playersOnline.text = "Not Connected";
		}
	}

	/// <summary>
	/// Indexes stepTexts with each toggle's index, so stepTexts needs at least as many entries as
	/// stepToggles, each with an Outline. Ticked steps are drawn fully opaque with an outline and
	/// unticked ones at half alpha.
	/// </summary>
	public void CheckToggles()
	{
		for (int i=0; i<stepToggles.Length; i++)
		{
			Color textColor = stepTexts[i].color;
			Outline outline = stepTexts[i].GetComponent<Outline>();
			if (stepToggles[i].isOn)
			{
				textColor.a = 1;
				outline.enabled = true;

				foreach (Graphic g in stepToggles[i].GetComponentsInChildren<Graphic>())
				{
					Color c = g.color;
					c.a = 1;
					g.color = c;
				}
			}
			else
			{
				textColor.a = 0.5f;
				outline.enabled = false;
				foreach (Graphic g in stepToggles[i].GetComponentsInChildren<Graphic>())
				{
					Color c = g.color;
					c.a = 0.5f;
					g.color = c;
				}
			}
			stepTexts[i].color = textColor;
		}
	}

	private void Step1()
	{
		StartCoroutine ("Step1Coroutine");
	}

	public void Step2()
	{
		StopCoroutine ("Step1Coroutine");
		// Splitting on '.' drops the animated dots, so the finished step is left showing exactly
		// three.
		stepTexts [0].text = stepTexts [0].text.Split ('.') [0] + "...";
		StartCoroutine ("Step2Coroutine");
	}

	public void Step3()
	{
		StartCoroutine ("Step3Coroutine");
		MultiplayerManager.gameInfo ();
	}

	public void Step4()
	{
		StopCoroutine ("Step3Coroutine");
		stepTexts [2].text = stepTexts [2].text.Split ('.') [0] + "...";
		StartCoroutine ("Step4Coroutine");
	}

	IEnumerator Step1Coroutine()
	{
		try
		{
			stepToggles[0].isOn = true;
		}
		catch
		{}
		CheckToggles ();
		float start = Time.time;
		// Loops until Step2 stops it, since this step has no time limit.
		while (true)
		{
			string label = stepTexts[0].text.Split('.')[0];
			// Dots follow the fraction of the current second divided by 0.3: at 2.7 s elapsed the
			// fraction is 0.7, giving 2 dots; a fraction of 0.9 or more gives 3.
			int numberOfDots = (int)(((Time.time - start) - (int)(Time.time - start)) / 0.3f);
			for (int i=0; i<numberOfDots; i++)
			{
				label += ".";
			}
			stepTexts[0].text = label;
			yield return null;
		}
	}
	
	IEnumerator Step2Coroutine()
	{
		myState = LobbyState._2FoundOpponent;
		try
		{
			stepToggles[1].isOn = true;
		}
		catch
		{}
		CheckToggles ();
		float start = Time.time;
		while (Time.time-start < 1)
		{
			string label = stepTexts[1].text.Split('.')[0];
			int numberOfDots = (int)(((Time.time - start) - (int)(Time.time - start)) / 0.3f);
			for (int i=0; i<numberOfDots; i++)
			{
				label += ".";
			}
			stepTexts[1].text = label;
			yield return null;
		}
		// Step two lasts one second, step three two seconds and step four one second before the
		// game starts.
		Step3();
	}

	IEnumerator Step3Coroutine()
	{
		myState = LobbyState._3PreparingTable;
		try
		{
			stepToggles[2].isOn = true;
		}
		catch 
		{}
		CheckToggles ();
		float start = Time.time;
		while (Time.time-start < 2)
		{
			string label = stepTexts[2].text.Split('.')[0];
			int numberOfDots = (int)(((Time.time - start) - (int)(Time.time - start)) / 0.3f);
			for (int i=0; i<numberOfDots; i++)
			{
				label += ".";
			}
			stepTexts[2].text = label;
			yield return null;
		}
		Step4();
	}

	IEnumerator Step4Coroutine()
	{
		try
		{
			stepToggles[3].isOn = true;
		}
		catch 
		{}
		CheckToggles ();
		// Both acceptance flags are set here, so by this point no further confirmation from either
		// side is awaited.
		MultiplayerManager.instance.opponentAccepted = true;
		MultiplayerManager.instance.clientAccepted = true;
		float start = Time.time;
		while (Time.time-start < 1)
		{
			string label = stepTexts[3].text.Split('.')[0];
			int numberOfDots = (int)(((Time.time - start) - (int)(Time.time - start)) / 0.3f);
			for (int i=0; i<numberOfDots; i++)
			{
				label += ".";
			}
			stepTexts[3].text = label;
			yield return null;
		}
		try
		{
			gameObject.GetComponent<FOGAnimation>().Close();
		}
		catch {}
		try 
		{
			FindObjectOfType<MGAdButton>().gameObject.GetComponent<FOGAnimation>().Close();
		}
		catch
		{}
		// The UI switches to in-game before the server controller starts the game.
		menuManager.SwitchToInGame();
		ServerController.serverController.StartGame();
	}

	/// <summary>
	/// Plays the lobby's closing animation, leaves the Photon room and then disconnects and reloads
	/// the main menu after a second.
	/// </summary>
	public void BackToMenu()
	{
		gameObject.GetComponent<FOGAnimation>().Trigger();
		PhotonNetwork.LeaveRoom ();
		BackToMenuAndReload();
	}

	public void BackToMenuAndReload()
	{
		// An interstitial is shown only when the lobby was entered by hand, not through
		// auto-lobby.
		if(!MultiplayerManager.instance.AutoLobby)
		{
			Global.ShowInterstitial();
		}
		StartCoroutine ("WaitAndReload");
	}

	IEnumerator WaitAndReload()
	{
		// delay for a bit until we are no longer in a room and then reconnect
		yield return new WaitForSeconds(1);
		PhotonNetwork.Disconnect ();
		Application.LoadLevel (MultiplayerManager.MAIN_MENU);
	}

	IEnumerator WaitAndDisable()
	{
		// give a bit of time so that toggle can animate
		yield return new WaitForSeconds (1);
		gameObject.SetActive (false);
	}
}
