/*
 * Runs the main menu: it slides the menu, waiting lobby and game-over screens in and out, and owns
 * a pool of AudioSources for sound effects. The public Switch methods set switchMode and menuMode,
 * and Update then runs the matching easing step every frame until the screen settles. Returning to
 * the main menu ends by reloading its scene. The static firstRun flag outlives that reload, so the
 * logo intro and daily-bonus check in OnLogoOut run until one pass completes, and later loads skip
 * straight to the start animations.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using MG.Enums;
using MG.Events;
using MG.Utils;

using System.Collections.Generic;



#pragma warning disable 0219

/// <summary>
/// Records what the interface is showing. LobbyPanel reads and writes it too, and SwitchToMainMenu
/// uses it to choose which screen to slide back.
/// </summary>
public enum MenuMode
{
    Menu,
    WaitingLobby,
    Lobby,
    InGameMenu,
    GameOverMenu
}

/// <summary>
/// Selects the transition that Update performs each frame; NULL makes Update do nothing.
/// </summary>
public enum SwitchMode
{
    SwitchToMenu,
    SwitchToWaitingLobby,
    SwitchToInGame,
    SwitchToGameOver,
    NULL

}


public class MainMenuInterfaceManager : MonoBehaviour
{
    /// <summary>
    /// Because it is static, it keeps its value across scene loads; it is cleared at the end of
    /// OnLogoOut.
    /// </summary>
    public static bool firstRun = true;
    public DailyBonus  dailyBonus;
    public MenuMode    menuMode;
    public SwitchMode  switchMode;

    public RectTransform mainMenu;
    public RectTransform waitingLobby;

    public RectTransform gameOverMenu;

    public RectTransform inGameMenu;

    /// <summary>
    /// Holds the screen that is shown or being slid out; SwitchToMainMenu and the easing routines
    /// read it.
    /// </summary>
    RectTransform currentScreen;
    Vector2 initMainMenuPos, 
        initLobbyPos, 
        initGameOverMenu,
        initInGameMenu;

    public Vector2 mainMenuTargetPosition;
    public Vector2 subMenuTargetPosition;
    /// <summary>
    /// The position the current screen slides back to while returning to the main menu.
    /// </summary>
    Vector2 currentOrigin;

    [Header("Sound Effects")]
    public AudioClip Click;
    public AudioClip Clock;
    public AudioClip Match;
    public AudioClip Win;
    public AudioClip LevelUp;
    public AudioClip NoCoins;
    public AudioClip Chat;
    public AudioClip Foul;
    public AudioClip Coins;
    public AudioClip AmbienceLobby;
    public AudioClip AmbienceGame;
    public AudioClip WheelOfFortune;
    public AudioClip RandomGameSound1;
    public AudioClip RandomGameSound2;


    /// <summary>
    /// The pool of sources on this object. PlaySound grows it when every source is busy, and no
    /// source is ever removed.
    /// </summary>
    protected List<AudioSource> AudioPlayer = new List<AudioSource> ();

	// Use this for initialization
	void Awake () {

        // Initial positions are recorded before any transition moves the screens, because
        // SwitchToMainMenu slides the screens back to them.
        initMainMenuPos   = mainMenu.anchoredPosition;
        initLobbyPos      = waitingLobby.anchoredPosition;
        initGameOverMenu  = gameOverMenu.anchoredPosition;

        currentScreen = mainMenu;

        AudioPlayer.Add(gameObject.AddComponent<AudioSource> ());
        AudioPlayer[0].playOnAwake = false;

        foreach (var anim in AnimationsOnStart)
            anim.enabled = false;

        // On later loads the logo is skipped. The start animations are enabled here and TopBar is
        // told the intro is done, which OnFOGAnimationClose does on the first run.
        if(!firstRun)
        {
            Logo.gameObject.active = false;

            foreach (var anim in AnimationsOnStart)
                anim.enabled = true;

            FindObjectOfType<TopBar>().OnAnimationFinish();
        }
	}

    void Start()
    {
        Initialise();
       

    }

    void Initialise()
    {
        waitingLobby.gameObject.SetActive(false);
        gameOverMenu.gameObject.SetActive(false);


        Button[] buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            button.interactable = true;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Runs one easing step per frame for the pending transition. For SwitchToInGame, the main
        // menu heads to mainMenuTargetPosition and any other screen heads to
        // subMenuTargetPosition.
        switch (switchMode)
        {
            case SwitchMode.SwitchToWaitingLobby:
                SwitchToNewScreenUpdate(waitingLobby);

                break;
            case SwitchMode.SwitchToMenu :
                SwitchToMainMenuUpdate();
                break;

            case SwitchMode.SwitchToGameOver :
                    SwitchToNewScreenUpdate(gameOverMenu);
                break;

            case SwitchMode.SwitchToInGame :
                    EaseScreenOutUpdate(currentScreen , currentScreen == mainMenu ? false : true);
                break;
        }
    }
    
    void DisableMainMenu()
    {
        Button[] buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            button.interactable = false;
        }
    }

    /// <summary>
    /// The call is ignored while already switching to the lobby, so a second call does not
    /// re-enable the lobby or start the clock loop again.
    /// </summary>
    public void SwitchToWaitingLobby()
    {
        if (switchMode == SwitchMode.SwitchToWaitingLobby)
            return;

        DisableMainMenu();
        waitingLobby.gameObject.SetActive(true);
        switchMode = SwitchMode.SwitchToWaitingLobby;

        PlayLoop(SFX.Clock);
    }

    public void SwitchToOptions()
    {

    }

    public void SwitchToPractice()
    {
        SwitchToInGame();
         
        MultiplayerManager.instance.Practice();
    }

    public void SwitchToTutorial()
    {
        SwitchToInGame();
        
        MultiplayerManager.instance.LearnToPlay();
    }

    public void SwitchToGameOver()
    {
        
        Debug.Log("Switch To Game Over");
        DisableMainMenu();
        switchMode = SwitchMode.SwitchToGameOver;
        menuMode = MenuMode.GameOverMenu;
        gameOverMenu.gameObject.SetActive(true);
    }

    public void SwitchToInGame()
    {
        DisableMainMenu();
        switchMode = SwitchMode.SwitchToInGame;
        menuMode = MenuMode.InGameMenu;
        inGameMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// The new screen moves 10% of its remaining distance to the centre each frame, so from 100
    /// units away it needs about 73 frames to come within 0.05. It then snaps to zero, the main
    /// menu is hidden and currentScreen is updated.
    /// </summary>
    void SwitchToNewScreenUpdate(RectTransform screen)
    {
        if (Vector2.Distance(screen.anchoredPosition, mainMenuTargetPosition) > 0.05f)
        {
            mainMenu.anchoredPosition = Vector2.Lerp(mainMenu.anchoredPosition, mainMenuTargetPosition, 0.1f);
        }

        if (Vector2.Distance(screen.anchoredPosition, Vector2.zero) > 0.05f)
        {
            screen.anchoredPosition = Vector2.Lerp(screen.anchoredPosition, Vector2.zero, 0.1f);
        }
        else
        {
            mainMenu.gameObject.SetActive(false);
            screen.anchoredPosition = Vector2.zero;

            currentScreen = screen;
        }
    }

    /// <summary>
    /// Uses the same easing as SwitchToNewScreenUpdate, but between two sub screens, with the
    /// outgoing one heading to subMenuTargetPosition; currentScreen is not updated.
    /// </summary>
    void SwitchToNewScreenUpdate2(RectTransform screenFrom, RectTransform screenTo )
    {
        if (Vector2.Distance(screenTo.anchoredPosition, subMenuTargetPosition) > 0.05f)
        {
            screenFrom.anchoredPosition = Vector2.Lerp(screenFrom.anchoredPosition, subMenuTargetPosition, 0.1f);
        }

        if (Vector2.Distance(screenTo.anchoredPosition, Vector2.zero) > 0.05f)
        {
            screenTo.anchoredPosition = Vector2.Lerp(screenTo.anchoredPosition, Vector2.zero, 0.1f);
        }
        else
        {
            screenFrom.gameObject.SetActive(false);
            screenTo.anchoredPosition = Vector2.zero;
        }
    }


    /// <summary>
    /// Hides the screen once it is within 0.05 of its off-screen target.
    /// </summary>
    void EaseScreenOutUpdate(RectTransform screen , bool Horizontal = true)
    {
        if (Vector2.Distance(screen.anchoredPosition, Horizontal? subMenuTargetPosition : mainMenuTargetPosition) > 0.05f)
        {
            screen.anchoredPosition = Vector2.Lerp(screen.anchoredPosition, Horizontal ? subMenuTargetPosition : mainMenuTargetPosition, 0.1f);
        }

        else
        {
            screen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the screen to slide back, and its origin, from the current mode. Only from the lobby
    /// or game over does it set SwitchToMenu; otherwise it just reactivates the main menu and
    /// disconnects.
    /// </summary>
    public void SwitchToMainMenu()
    {
        mainMenu.gameObject.SetActive(true);
       
        PhotonNetwork.Disconnect();
        
        if(menuMode == MenuMode.Lobby || (switchMode == SwitchMode.SwitchToWaitingLobby))
        {
            currentScreen = waitingLobby;
            currentOrigin = initLobbyPos;
            switchMode = SwitchMode.SwitchToMenu;

            PhotonNetwork.Disconnect();
            Global.ShowInterstitial();
        }

        if (menuMode == MenuMode.GameOverMenu)
        {
            currentScreen  = gameOverMenu;
            currentOrigin =  initGameOverMenu;
            switchMode = SwitchMode.SwitchToMenu;
            Global.ShowInterstitial();
        }
    }

    /// <summary>
    /// The main menu eases back at 30% per frame. When it arrives, the current screen is hidden and
    /// the main menu scene reloads, which ends the transition.
    /// </summary>
    void SwitchToMainMenuUpdate()
    {
        if (Vector2.Distance(mainMenu.anchoredPosition, initMainMenuPos) > 0.05f)
        {
            mainMenu.anchoredPosition = Vector2.Lerp(mainMenu.anchoredPosition, initMainMenuPos, 0.3f);
        }
        else
        {
            currentScreen.gameObject.SetActive(false);
            mainMenu.anchoredPosition = initMainMenuPos;
            Application.LoadLevel(MultiplayerManager.MAIN_MENU);
        }

        if (Vector2.Distance(currentScreen.anchoredPosition, currentOrigin) > 0.05f)
        {
            currentScreen.anchoredPosition = Vector2.Lerp(currentScreen.anchoredPosition, currentOrigin, 0.1f);
        }
    }


    public void MoreGames()
    {
        Global.moreGames();
    }

    public void MoreApps()
    {
        Global.moreApps();
    }

    public void Practice()
    {
        MultiplayerManager.instance.Practice();
    }

    public void Tutorial()
    {
        MultiplayerManager.instance.LearnToPlay();
    }

    /// <summary>
    /// The string overloads parse the SFX name with Enum.Parse, which is case-sensitive and throws
    /// for a name that is not a member: "Clock" works but "clock" does not.
    /// </summary>
    public void PlayLoop(string effect)
    {
        SFX mySFX = (SFX) System.Enum.Parse(typeof(SFX), effect);
        PlayLoop(mySFX);

    }

    /// <summary>
    /// Starts the clip unless it is already playing, then marks the source playing it as looping.
    /// If the clip is unassigned, nothing plays and no loop is set.
    /// </summary>
    public void PlayLoop(SFX sound)
    {
        PlaySoundXOR(sound);
        foreach (AudioSource player in AudioPlayer)
        {
            if (player.isPlaying && player.clip == SoundEffect(sound))
            {
                player.loop = true;
                return;
            }

        }
    }

    public void PlaySoundXOR(string effect)
    {
        
        SFX mySFX = (SFX) System.Enum.Parse(typeof(SFX), effect);
        PlaySoundXOR(mySFX);

    }

    //this is the Play sound or don't play sound XOR :\
    public void PlaySoundXOR(SFX sound)
    {
        // Sounds are compared by clip, so two SFX values mapped to the same clip count as the same
        // sound.
        foreach (AudioSource player in AudioPlayer)
        {
            if (player.isPlaying && player.clip == SoundEffect(sound))
            {
                return;
            }

        }
        this.PlaySound(sound);
    }

    public void PlaySound(string effect)
    {
        SFX mySFX = (SFX) System.Enum.Parse(typeof(SFX), effect);
        this.PlaySound(mySFX);
    }

    /// <summary>
    /// Uses the first idle source, or appends one when all are busy: with two playing sources, i
    /// ends at 2 and a third source is added at index 2. An unassigned clip is still stored on the
    /// source but is not played.
    /// </summary>
    public void PlaySound(SFX sound)
    {
        int i = 0;

        for (i = 0; i < AudioPlayer.Count; i++)
        {
            if (!AudioPlayer[i].isPlaying)
                break;

        }
        if (i >= AudioPlayer.Count)
        {
            AudioPlayer.Add(gameObject.AddComponent<AudioSource>());
            AudioPlayer[i].playOnAwake = false;
        }


        AudioPlayer[i].clip = SoundEffect(sound);
        if (!AudioPlayer[i].clip)
            return;

        AudioPlayer[i].Play();
    }

    /// <summary>
    /// Because it is static, it looks up a manager in the scene on each call. It returns null when
    /// there is no manager or when the value has no case here.
    /// </summary>
    public static AudioClip SoundEffect(SFX sound)
    {

        MainMenuInterfaceManager manager = FindObjectOfType<MainMenuInterfaceManager>();
        if (!manager)
            return null;

        switch (sound)
        {
            case SFX.Click:
                {
                    return manager.Click;
                }
            case SFX.Clock:
                {
                    return manager.Clock;
                }
            case SFX.LevelUp:
                {
                    return manager.LevelUp;
                }
            case SFX.Match:
                {
                    return manager.Match;
                }
            case SFX.NoCoins:
                {
                    return manager.NoCoins;
                }
            case SFX.Win:
                {
                    return manager.Win;
                }
            case SFX.Chat:
                {
                    return manager.Chat;
                }
            case SFX.Foul:
                {
                    return manager.Foul;
                }

            case SFX.Coins:
                {
                    return manager.Coins;
                }
            case SFX.AmbienceLobby:
                {
                    return manager.AmbienceLobby;
                }
            case SFX.AmbienceGame:
                {
                    return manager.AmbienceGame;
                }
            case SFX.RandomGameSound1:
                {
                    return manager.RandomGameSound1;
                }
            case SFX.RandomGameSound2:
                {
                    return manager.RandomGameSound2;
                }
            case SFX.WheelOfFortune:
                {
                    return manager.WheelOfFortune;
                }
        }
        return null;

    }

    public void StopSound(string effect)
    {

        SFX mySFX = (SFX) System.Enum.Parse(typeof(SFX), effect);
        StopSound(mySFX);
    }

    /// <summary>
    /// Stops every source playing the clip, not just the first. It also clears loop, since
    /// PlaySound reuses idle sources without resetting it.
    /// </summary>
    public void StopSound(SFX sound)
    {
        foreach (AudioSource player in AudioPlayer)
        {
            if (player.isPlaying && player.clip == SoundEffect(sound))
            {
                player.Stop();
                player.loop = false;
            }

        }
    }

    public void OnFOGAnimationClose()
    {
        PlaySound(SFX.Win);
        FindObjectOfType<TopBar> ().OnAnimationFinish ();
        StartCoroutine ("OnLogoOut");
    }

	public IEnumerator OnLogoOut() {
		while (!Global.myInstance) {
			yield return null;
		}
        
		// Convert.ToDateTime parses lastLogin with the current culture and throws if it cannot. A
		// gap of at least one whole day shows the bonus: a last login yesterday gives Days 1, and
		// one today gives 0.
		string lastLogin = PlayerStats.lastLogin;
		Debug.Log("Today is " + System.DateTime.Today.ToShortDateString() + ". Last seen on " + lastLogin + ". " + System.DateTime.Today.Subtract(System.Convert.ToDateTime(lastLogin)).Days + " days ago");
        
		if ((System.DateTime.Today.Subtract (System.Convert.ToDateTime (lastLogin)).Days > 0)) {
			Analytics.gua.sendEventHit((Global.myInstance.Game != string.Empty ? "(" + Global.myInstance.Game + ") " : string.Empty) + "Player", "DailyBonus", "Last registered " + System.DateTime.Today.Subtract(System.Convert.ToDateTime(lastLogin)).Days + " days ago", Global.level < 1 ? Application.loadedLevel + Global.level : Global.level);
			dailyBonus.gameObject.SetActive (true);
		}

		// Stored in the same short-date form that Convert.ToDateTime reads back on the next start.
		PlayerStats.lastLogin = System.DateTime.Today.ToShortDateString();

		PlayerPrefs.Save ();
		string myName = PlayerStats.playerName;
		Debug.Log ("I am " + myName);
		PlayerStats.playerName = myName;

		foreach(var anim in AnimationsOnStart) {
			anim.enabled = true;
		}

		Debug.Log("Authenticating");
		// Only players with hasGoogle above 0 are signed in, after waiting until the Play Games
		// platform and its local user exist. firstRun stays true while this wait lasts.
		if (PlayerStats.hasGoogle > 0) {
			while (!Global.myInstance || PlayGamesPlatform.Instance == null || PlayGamesPlatform.Instance.localUser == null) {
				yield return null;
			}
			Debug.Log("MainMenuInterfaceManager is satisfied that Google Play exists");
			Global.myInstance.Authenticate ();
		}
		firstRun = false;
	}

    #region InterfaceElements
    [Header("")]
    public FOGAnimation[] AnimationsOnStart;

    public FOGAnimation Logo;

    /// <summary>
    /// Values 0 to 13 map to the clip fields through SoundEffect, and the string sound methods take
    /// these member names.
    /// </summary>
    public enum SFX : int
    {
        Click = 0,
        Clock = 1,
        Match = 2,
        Win = 3,
        LevelUp = 4,
        NoCoins = 5,
        Chat = 6,
        Foul = 7,
        Coins = 8,
        AmbienceLobby = 9,
        AmbienceGame = 10,
        WheelOfFortune = 11,
        RandomGameSound1 = 12,
        RandomGameSound2 = 13
    }



    #endregion
}
