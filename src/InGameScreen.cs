/*
 * Runs the in-game HUD of a cue game. It slides the profile panel and the controls between two
 * anchored positions, scales an exit prompt in and out, and switches the practice and tutorial
 * overlays. The public handlers set a mode and a start time, and Update uses that mode each frame
 * to pick an animation timed over animationTime. The static cueController is found lazily in
 * Update, then gets camera changes and practice restarts. Exiting counts a loss in online matches,
 * destroys the game objects and loads the main menu once the prompt has shrunk.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameScreen : MonoBehaviour {

    public GameObject cameraButton;
    public static bool is3D;
    public GameObject _3DCameraControl;
    public RectTransform ProfilesAndMessaging;
    /// <summary>
    /// Rest position captured in Awake; the matching *1 field is the other end of the slide, set in
    /// the inspector.
    /// </summary>
    protected Vector2 ProfilesAndMessaging0;
    public Vector2 ProfilesAndMessaging1;

    public RectTransform Controls;
    protected Vector2 Controls0;
    public Vector2 Controls1;

    public RectTransform AreYouSure;
    public RectTransform WaitingForGame;

    public RectTransform NormalOverlay;
    public RectTransform PracticeModeOverlay;
    public RectTransform TutorialModeOverlay;
    public GameObject PracticeFinishPopup;

    protected bool areYouSureScreen = false;

    protected bool exitToMenu = false;

    /// <summary>
    /// Every animation uses t = (Time.time - animationStart) / animationTime, which Lerp clamps to
    /// 0..1. With animationTime 0.5, t is 0.5 at 0.25 s and stays at the end value from 0.5 s on.
    /// </summary>
    protected float animationStart = 0;
    public float animationTime = 0.5f;

    public enum InGameMenuMode
    {
        Game,
        ExitPromptOn,
        ExitPromptOff,
        ExitingToMenu,
        GameOver,
    }


    public InGameMenuMode mode = InGameMenuMode.Game;


    protected MainMenuInterfaceManager menuManager;

    public bool allowsFor3DMode = true;

    /// <summary>
    /// Static, so it is shared by every instance. OnEnable clears it and Update looks it up again.
    /// </summary>
    public static CueController cueController = null;

    public Text prize;

    public GameObject spinControl;

    void Awake()
    {
        // Read before any animation moves these panels, so later slides return to the layout
        // positions.
        ProfilesAndMessaging0 = ProfilesAndMessaging.anchoredPosition;
        Controls0 = Controls.anchoredPosition;
        mode = InGameMenuMode.Game;

        menuManager = FindObjectOfType<MainMenuInterfaceManager>();
    }

    void OnEnable()
    {
        // Cleared so that Update finds the CueController of the current game instead of a stale
        // one.
        cueController = null;

        menuManager.menuMode = MenuMode.InGameMenu;

        is3D = PlayerStats.is3D;

       
        if (_3DCameraControl) _3DCameraControl.GetComponent<FOGCircularSlider>().ClearEvents();

        if (!allowsFor3DMode)
        {
            is3D = false;
            if (cameraButton) cameraButton.SetActive(false);
            if (_3DCameraControl) _3DCameraControl.SetActive(false);
        }

        if(is3D == false)
        {
            if (_3DCameraControl) _3DCameraControl.SetActive(false);
        }

        if (MultiplayerManager.instance.practiceMode)
        {
            NormalOverlay.gameObject.SetActive(false);
            PracticeModeOverlay.gameObject.SetActive(true);
        }
        else
        {
            PracticeModeOverlay.gameObject.SetActive(false);
        }

        if (MultiplayerManager.instance.tutorialMode)
        {
            if(TutorialModeOverlay)TutorialModeOverlay.gameObject.SetActive(true);
            NormalOverlay.gameObject.SetActive(false);
        }
        else
        {
            if(TutorialModeOverlay)TutorialModeOverlay.gameObject.SetActive(false);
        }

        Controls.gameObject.SetActive(true);

        exitToMenu = false;
        animationStart = Time.time;
        AreYouSure.gameObject.SetActive(true);
        // A scale of (0,0,1) flattens X and Y, so the prompt is active but invisible until
        // ExitPromptOn grows it.
        AreYouSure.localScale = Vector3.forward;

        mode = InGameMenuMode.Game;

        prize.text = MultiplayerManager.instance.defeatPrize.ToString();

        PracticeFinishPopup.SetActive(false);
    }



    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!cueController)
        {
            cueController = FindObjectOfType<CueController>();

            if (cueController)
            {
                cueController.inTouchForceSlider = false;
                cueController.cueForceisActive = false;
            }
        }

        switch (mode)
        {
            case InGameMenuMode.Game:

                ProfilesAndMessaging.anchoredPosition = Vector2.Lerp(ProfilesAndMessaging0, ProfilesAndMessaging1, (Time.time - animationStart) / animationTime);
                // The direction depends on the turn. When a server controller exists and
                // _isMyQueue is false, the controls slide from Controls1 to Controls0; otherwise
                // they slide from Controls0 to Controls1.
                Controls.anchoredPosition = Vector2.Lerp(ServerController.serverController&&!ServerController.serverController._isMyQueue? Controls1:Controls0, ServerController.serverController&&!ServerController.serverController._isMyQueue? Controls0: Controls1, (Time.time - animationStart) / animationTime);




                // The camera is set every frame while in Game: 3D while the opponent plays,
                // otherwise as the player chose.
                if (ServerController.serverController)
                {

                    OnAskForCamera(is3D || !ServerController.serverController.isMyQueue);
                }
                else
                {
                    OnAskForCamera(is3D);
                }

                break;
            case InGameMenuMode.ExitPromptOn:

                // Cue input is blocked while the prompt is up. Only the ExitPromptOff branch gives
                // it back.
                MultiplayerManager.instance.canRotateCue = false;
                MultiplayerManager.instance.canControlCue = false;

                ProfilesAndMessaging.anchoredPosition = Vector2.Lerp(ProfilesAndMessaging1, ProfilesAndMessaging0, (Time.time - animationStart) / animationTime);
                Controls.anchoredPosition = Vector2.Lerp(Controls1, Controls0, (Time.time - animationStart) / animationTime);
                AreYouSure.localScale = Vector3.Lerp(Vector3.forward, Vector3.one, (Time.time - animationStart) / animationTime);

                break;

            case InGameMenuMode.ExitPromptOff:

                ProfilesAndMessaging.anchoredPosition = Vector2.Lerp(ProfilesAndMessaging0, ProfilesAndMessaging1, (Time.time - animationStart) / animationTime);
                Controls.anchoredPosition = Vector2.Lerp(Controls0, Controls1, (Time.time - animationStart) / animationTime);
                AreYouSure.localScale = Vector3.Lerp(Vector3.one, Vector3.forward, (Time.time - animationStart) / animationTime);

                // Lerp reaches Vector3.forward exactly at t = 1, so this check passes once
                // animationTime has elapsed.
                if (Vector3.Distance(AreYouSure.localScale, Vector3.forward) <= 0.05f)
                {
                    mode = InGameMenuMode.Game;

                    // Cue control comes back only on the local player's turn or in practice mode.
                    // Otherwise it stays off until other code enables it.
                    if (ServerController.serverController && ServerController.serverController.isMyQueue)
                    {
                        MultiplayerManager.instance.canControlCue = true;
                        MultiplayerManager.instance.canRotateCue = true;
                    }
                    else if (MultiplayerManager.instance.practiceMode)
                    {
                        MultiplayerManager.instance.canRotateCue = true;
                        MultiplayerManager.instance.canControlCue = true;
                    }
                    AreYouSure.localScale = Vector3.forward;
                }
                break;
            case InGameMenuMode.ExitingToMenu:

                // When the prompt is already flat, for example on a disconnect exit, the shrink is
                // skipped. The distance is then 0, so the level loads on the first frame.
                if (AreYouSure.localScale != Vector3.forward)
                {
                    AreYouSure.localScale = Vector3.Lerp(Vector3.one, Vector3.forward, (Time.time - animationStart) / animationTime);
                }
                if (Vector3.Distance(AreYouSure.localScale, Vector3.forward) <= 0.05f)
                {
                    Global.ShowInterstitial();
                    Application.LoadLevel(MultiplayerManager.MAIN_MENU);
                }
                break;
            case InGameMenuMode.GameOver:
                ProfilesAndMessaging.anchoredPosition = Vector2.Lerp(ProfilesAndMessaging1, ProfilesAndMessaging0, (Time.time - animationStart) / animationTime);
                Controls.anchoredPosition = Vector2.Lerp(Controls1, Controls0, (Time.time - animationStart) / animationTime);
                // Lerps from the current scale each frame, so the prompt eases out and reaches
                // flat when t hits 1.
                AreYouSure.localScale = Vector3.Lerp(AreYouSure.localScale, Vector3.forward, (Time.time - animationStart) / animationTime);


                // The profile panel reaches its rest position when t reaches 1, so the game-over
                // screen opens after animationTime.
                if (Vector2.Distance(ProfilesAndMessaging.anchoredPosition, ProfilesAndMessaging0) <= 0.05f)
                {
                    menuManager.inGameMenu.gameObject.SetActive(false);
                    menuManager.SwitchToGameOver();
                }

                break;
        }

        // These overlays are re-applied every frame so they follow mode flags changed elsewhere.
        // If both flags are set, the tutorial block runs last and NormalOverlay stays hidden.
        if (MultiplayerManager.instance.practiceMode)
        {
            PracticeModeOverlay.gameObject.SetActive(true);
            NormalOverlay.gameObject.SetActive(false);
        }
        else
        {
            PracticeModeOverlay.gameObject.SetActive(false);
        }

        if (MultiplayerManager.instance.tutorialMode)
        {
            if(TutorialModeOverlay)TutorialModeOverlay.gameObject.SetActive(true);
            NormalOverlay.gameObject.SetActive(false);
        }
        else
        {
            if(TutorialModeOverlay)TutorialModeOverlay.gameObject.SetActive(false);
        }
    }

    public void OnBackToGame()
    {
        mode = InGameMenuMode.ExitPromptOff;
        animationStart = Time.time;
    }

    public void OnAskForMainMenu()
    {
        mode = InGameMenuMode.ExitPromptOn;
        animationStart = Time.time;
    }

    /// <summary>
    /// Flips the stored choice. While in Game mode, Update re-applies is3D every frame, so the
    /// toggle persists on the player's own turn.
    /// </summary>
    public void OnAskForCamera()
    {
        is3D = !is3D;

        OnAskForCamera(is3D);
    }

    public void OnAskForCamera(bool _3D)
    {

        if (_3D)
        {
            if (_3DCameraControl) _3DCameraControl.SetActive(true);
        }
        else
        {
            if (_3DCameraControl) _3DCameraControl.SetActive(false);
        }
        // Before Update has found a CueController, only the 3D control's visibility changes.
        if (cueController) cueController.SetCamera(_3D);
    }

    public void OnExitToLobby()
    {
        MultiplayerManager.instance.AutoLobby = true;

        OnExitToMainMenu();
    }

    public void OnExitToMainMenu()
    {
        

        // Only online matches, meaning a server controller exists and neither practice nor
        // tutorial is on, record a loss, reset the streak and award XP. So leaving such a match
        // counts as losing.
        if (!MultiplayerManager.instance.practiceMode && !MultiplayerManager.instance.tutorialMode&&ServerController.serverController)
        {
            PlayerStats.numberOfLosses++;
            PlayerStats.currentStreak = 0;

            GameOverScreen.AwardXP();
        }

        mode = InGameMenuMode.ExitingToMenu;
        animationStart = Time.time;

        // The game objects are destroyed at once. The scene change waits for the ExitingToMenu
        // branch in Update.
        Destroy(MultiplayerManager.instance.gameManager);
        Destroy(MultiplayerManager.instance.game);
    }

    public void OnGameOver()
    {
        Debug.Log("OnGameOver");
        mode = InGameMenuMode.GameOver;
        animationStart = Time.time;
    }

    public void StopWaiting()
    {
        WaitingForGame.gameObject.SetActive(false);
    }

    public void OnDisconnectedFromPhoton()
    {
        // Disconnects are ignored in AI, practice and tutorial games. Any other mode exits to the
        // main menu through the same path as a manual exit.
        if (MultiplayerManager.instance.playWithAI)
        {
            return;
        }
        else
        {
            Debug.Log("Connection lost!");

            if (MultiplayerManager.instance.practiceMode||MultiplayerManager.instance.playWithAI||MultiplayerManager.instance.tutorialMode)
            {
                return;
            }
            else OnExitToMainMenu();
        }
    }

    public void OnPracticeFinished()
    {
        // Without a popup assigned, nothing happens and play continues. Otherwise cue input and
        // controls stay off until OnPracticeResume.
        if (PracticeFinishPopup)
        {
            PracticeFinishPopup.SetActive(true);
            MultiplayerManager.instance.canControlCue = false;
            MultiplayerManager.instance.canRotateCue = false;
            Controls.gameObject.SetActive(false);
        }

    }

    public void OnPracticeResume()
    {
        // Moves the game into practice mode: it restores input and controls, restarts the cue,
        // clears tutorial flags, and shows the practice overlay instead of the tutorial one.
        PracticeFinishPopup.SetActive(false);
        MultiplayerManager.instance.canControlCue = true;
        MultiplayerManager.instance.canRotateCue = true;
        Controls.gameObject.SetActive(true);
        cueController.PracticeRestart();
        MultiplayerManager.instance.practiceMode = true;
        MultiplayerManager.instance.tutorialMode = false;
        cueController.isTutorial = false;

        PracticeModeOverlay.gameObject.SetActive(true);
        if(TutorialModeOverlay)TutorialModeOverlay.gameObject.SetActive(false);
    }
}
