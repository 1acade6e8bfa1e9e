/*
 * Sets up and runs the billiards scene's per-frame presentation, and holds the static XP and level
 * formulas. Awake registers the single instance in me and spawns the room, table and cue prefabs.
 * It then looks up the hand, wrong-ball and cue objects by name and skins the cue and table,
 * either from both players' equipped items or at random. Update swaps the cue skin by turn, keeps
 * the glow and pointer images tracking the ball in screen space, and shows either the UI cue or
 * the 3D cue depending on the camera. Once both ready room properties are true, Update tells the
 * server controller to start.
 */
using System;
using System.Collections;
using UnityEngine;
using ExitGames.Client.Photon;

public class FOGGame : MonoBehaviour {
    public GameObject Glow;
    public UnityEngine.UI.Image Hand;
    public UnityEngine.UI.Image WrongBall;
    public ModelToUI UICue;
    public Renderer RealCue;

    public CameraProjectionChange camera;
    /// <summary>
    /// Set by the first Awake; later instances remove themselves. Update reaches the hand and
    /// wrong-ball images through it.
    /// </summary>
    public static FOGGame me;

    //Runtime glow
    [NonSerialized]
    public GameObject glowInstance;
    /// <summary>
    /// Transform that the glow copies its position and rotation from in Update; the glow is not
    /// parented to it.
    /// </summary>
    protected Transform glowInstanceTransform;

    //Temporary
    public int RPCsThisGame;
    /// <summary>
    /// True once the match has started, or set in Awake for practice and tutorial; while false,
    /// Update polls the room's ready flags.
    /// </summary>
    protected bool gameStarted;

    /// <summary>
    /// Room custom property keys. Update starts the match only when both ready keys exist and hold
    /// true.
    /// </summary>
    public const string PROPERTIES_PLAYER1_READY = "Player 1 Ready";
    public const string PROPERTIES_PLAYER2_READY = "Player 2 Ready";
    public const string PROPERTIES_PLAYER1_LEVELUP = "Player 1 Level Up";
    public const string PROPERTIES_PLAYER2_LEVELUP = "Player 2 Level Up";
    public const string PROPERTIES_TABLE_COLOUR  = "Table Colour";

    //Has to be here for now D:
    public const int MATCH_FEE = 25;
    public const int BASE_XP = 20;
    public const int MATCHES_FOR_FIRST_LEVEL_UP = 5;

    /// <summary>
    /// Bloody hardcoded linear progression, because Maths.
    /// </summary>
    public static int XPToLevel(int XP) {
        // Subtracts each level's cost from level 1 upward until the XP is used up. A threshold
        // must be exceeded to pass it, so 100 XP stays at level 1, 101 gives level 2, and 250 (100
        // + 150) still gives level 2.
        int level = 1;
        do {
            XP -= NonCumulativeLevelToXP(level++);
        } while (XP > 0);
        return Mathf.Max(level - 1, 1);
    }

    /// <summary>
    /// How much XP is the next level, if you were at the given level and had completely filled the bar?
    /// </summary>
    public static int NonCumulativeLevelToXP(int level) {
        //(also) bloody hardcoded linear progression, because I don't have the analytical maths to compute a quadratic series
        if (level < 1) return 0;
        // Cost grows by 50 per level: level 1 costs 100, level 2 costs 150 and level 3 costs 200.
        return (int)(100f * (1f + 0.5f * (level - 1)));
    }
    /// <summary>
    /// What proportion of my XP bar is filled at the given level? (goes 0~1)
    /// </summary>
    public static float XPForLevel(int XP) {
        // For 175 XP, the level is 2 and its cost is 150.
        int level = XPToLevel(XP);
        int requiredXP = NonCumulativeLevelToXP(level);

        //Combination of the inverse of above function, but for all levels lower than this one
        do {
            // Removes the cost of every lower level, down to level 0, which costs 0. This leaves
            // the XP earned inside the current level: 175 - 100 = 75, so the result is 1 - (150 -
            // 75) / 150 = 0.5.
            XP -= NonCumulativeLevelToXP(--level);
        } while (level > 0);
        // At an exact threshold the bar reads full, because XPToLevel keeps the lower level there:
        // 250 XP gives 1.
        return Mathf.Clamp(1f - (requiredXP - XP) / (float)requiredXP, 0f, 1f);
    }

    //Non-summative version of above two functions
    //Level 1 is a lie
    public static int NonCumulativeXPToLevel(int XP) {
        // Any amount under 100 XP counts as level 1.
        if (XP < 100) {
            return 1;
        }
        // Uses integer division: 150 XP gives 1 + 200/100 = 3, and 175 XP also gives 3 because
        // 250/100 truncates to 2.
        return 1 + (2 * XP - 100) / 100;
    }
    public static float NonCumulativeXPForLevel(int XP) {
        float total = 0;
        if (XP < 100) total = XP/100f;
        else total = 1f + (2*XP - 100) / 100f;

        // Keeps only the fractional part: 175 XP gives 3.5, so the bar is half full, while exactly
        // 100 XP gives 2.0 and an empty bar.
        return total - (int)total;
    }
    
    //Formula to transform XP Number into integer XP value
    public static int XPAward(int myLevel, int hisLevel) {
        int difference = myLevel - hisLevel;
        int XPGain = 0;

        if (difference >= 0) {
            // Beating an equal or lower level divides the award. An equal level gives 20, one
            // level below gives 20 / 1.5 = 13 after truncation, and two levels below gives 10.
            XPGain = (int) (BASE_XP * (1f / (1f + Mathf.Abs(difference) / 2f)));
        }
        else {
            // Beating a higher level multiplies the award: one level above gives 30 and two levels
            // above give 40.
            XPGain = (int)(BASE_XP * (1f + Mathf.Abs(difference) / 2f));
        }

        Debug.Log(XPGain + " XP gained!");
        return XPGain;
    }

    public void SkinTable(string felt, string trim) {
        // Without a table in the scene, nothing is skinned.
        var table = GameObject.FindObjectOfType<FOGTable>();
        if (table) {
            // Material names get the table's lowercased ID as a suffix, so felt "green" on a table
            // with ID "Big" loads "green.big". An empty ID loads the bare name.
            var maybeFeltMaterial = Resources.Load<Material>(felt + (table.tableID != string.Empty ? "." + table.tableID.ToLower() : string.Empty));
            var maybeTrimMaterial = Resources.Load<Material>(trim + (table.tableID != string.Empty ? "." + table.tableID.ToLower() : string.Empty));
            table.Skin(maybeFeltMaterial, maybeTrimMaterial);
        }
    }

    /// <summary>
    /// Overload that directly uses my own cue, and always sets it to me
    /// </summary>
    public void SkinCue(string cueM) {
        // The result only lasts while ServerController.serverController is null; otherwise Update
        // reapplies the turn-based cue from Cues every frame.
        RealCue.material = Resources.Load<Material>(cueM);
        (UICue.GetComponent<UnityEngine.UI.Image>()).sprite = FOGBiller.GetItem(cueM).itemImage;
    }
    public Color Player1Colour = Color.blue;
    public Color Player2Colour = Color.red;

    //Refactor test
    protected Material[] Cues = new Material[2];
    /// <summary>
    /// UIcues mirrors Cues: index 0 is my equipped cue and index 1 is the opponent's. Index 1 is
    /// filled only in networked matches.
    /// </summary>
    protected Sprite[] UIcues = new Sprite[2];

    /// <summary>
    /// Skins the cue - One or Two Cues toggled by isMyQueue
    /// </summary>
    public void SkinCue() {
        // Uses index 0 when there is no server controller or it is my turn, otherwise the
        // opponent's cue. The sprite uses the same choice.
        RealCue.material = Cues[(ServerController.serverController == null || ServerController.serverController._isMyQueue) ? 0 : 1];
        (UICue.GetComponent<UnityEngine.UI.Image>()).sprite = UIcues[(ServerController.serverController == null || ServerController.serverController._isMyQueue) ? 0 : 1];
    }
    /// <summary>
    /// Pools for random skins when playing without a server controller or in practice or tutorial.
    /// An empty pool falls back to the shop items of that type.
    /// </summary>
    public string[] cueRandomSkins;
    public string[] feltRandomSkins;
    public string[] trimRandomSkins;
    public GameObject RoomPrefab;
    public Transform RoomParent;
    public GameObject TablePrefab;
    public Transform TableParent;

    public GameObject CuePrefab;
    public Transform CueParent;

    void Awake() {
        // Singleton guard: a second FOGGame destroys only this component and skips all setup.
        if (me) {
            Destroy(this);
            return;
        }
        else {
            me = this;
        }

        if (RoomPrefab && RoomParent) {
            var prefabRoomInstance = Instantiate(RoomPrefab);

            FOGRoom roomInstance = prefabRoomInstance.GetComponentInChildren<FOGRoom>();
            prefabRoomInstance.transform.SetParent(RoomParent);
        }

        if (TablePrefab && TableParent) {
            var prefabTableInstance = Instantiate(TablePrefab);

            FOGTable tableInstance = prefabTableInstance.GetComponentInChildren<FOGTable>();

            prefabTableInstance.transform.SetParent(TableParent);

            //We're gonna set the table skin elsewhere, in ALL CONDITIONS
        }

        if (CuePrefab && CueParent) {
            // Named "Cue" so that the GameObject.Find lookup for RealCue below finds it; that
            // lookup must run after this step.
            var cueInstance = Instantiate(CuePrefab);
            var cuePosition = cueInstance.transform.position;
            cueInstance.name = "Cue";
            cueInstance.transform.SetParent(CueParent);
            // Keeps the prefab's spawn position as the offset from CueParent and resets the
            // rotation relative to it.
            cueInstance.transform.localPosition = cuePosition;
            cueInstance.transform.localRotation = Quaternion.Euler(Vector3.zero);

            //We're gonna set the cue skin elsewhere, in ALL CONDITIONS
        }

        // Only logs the room properties; any exception, such as there being no current room, is
        // swallowed.
        try {
            Debug.Log(PhotonNetwork.room.customProperties.ToStringFull());
        }
        catch {
            
        }

        inGameUI = FindObjectOfType<InGameScreen>();

        if (MultiplayerManager.instance.practiceMode || MultiplayerManager.instance.tutorialMode) {
            // Practice and tutorial never wait on the ready handshake in Update.
            gameStarted = true;
        }

        //Hand
        Hand = GameObject.Find("Hand").GetComponent<UnityEngine.UI.Image>();
        // Both pointer images start fully transparent; ShowGraphic makes them visible.
        Hand.color = new Color(1,1,1,0);

        WrongBall = GameObject.Find("Wrong Ball").GetComponent<UnityEngine.UI.Image>();
        WrongBall.color = new Color(1,1,1,0);

        UICue = GameObject.Find("UICue").GetComponent<ModelToUI>();

        RealCue = GameObject.Find("Cue").GetComponent<MeshRenderer>();

        camera = FindObjectOfType<CameraProjectionChange>();

        MultiplayerManager.instance.Pause(false);

        //Refactor
        Cues[0] = Resources.Load<Material>(PlayerStats.equippedCue);
        // Index 0 holds the local player's equipped cue material and its shop image.
        UIcues[0] = FOGBiller.GetItem(PlayerStats.equippedCue).itemImage;

        //Extreme and mental refactor
        if (ServerController.serverController != null && !(MultiplayerManager.instance.practiceMode || MultiplayerManager.instance.tutorialMode)) {
            // The opponent's cue goes to index 1, and Update picks between the two by turn.
            Cues[1] = Resources.Load<Material>((string)MultiplayerManager.instance.opponentData["EQUIP_CUE"]);
            UIcues[1] = FOGBiller.GetItem((string)MultiplayerManager.instance.opponentData["EQUIP_CUE"]).itemImage;

            // Whoever's turn it is when Awake runs decides whose felt and trim the table uses.
            SkinTable(
                ServerController.serverController._isMyQueue ? PlayerStats.equippedFelt : (string)MultiplayerManager.instance.opponentData["EQUIP FELT"], 
                ServerController.serverController._isMyQueue ? PlayerStats.equippedTrim : (string)MultiplayerManager.instance.opponentData["EQUIP FRAME"]
            );
        } else {

            FOGBiller biller = FindObjectOfType<FOGBiller>();
            if (cueRandomSkins.Length > 0) {
                // Random.Range with ints excludes the upper bound, so the index stays inside the
                // array.
                SkinCue(cueRandomSkins[UnityEngine.Random.Range(0, cueRandomSkins.Length)]);
            }
            else {
                var items = biller.GetItemsOfType(ShopTab.ItemType.Cue.ToString().ToLower());
                SkinCue(items[UnityEngine.Random.Range(0, items.Length)].itemID);
            }
            string felt = string.Empty;
            string trim = string.Empty;
            if (feltRandomSkins.Length > 0) {
                felt = feltRandomSkins[UnityEngine.Random.Range(0, feltRandomSkins.Length)];
            }
            else {
                var items = biller.GetItemsOfType(ShopTab.ItemType.TableFelt.ToString().ToLower());
                felt = items[UnityEngine.Random.Range(0, items.Length)].itemID;
            }
            if (trimRandomSkins.Length > 0) {
                trim = trimRandomSkins[UnityEngine.Random.Range(0, trimRandomSkins.Length)];
            }
            else {
                var items = biller.GetItemsOfType(ShopTab.ItemType.TableTrim.ToString().ToLower());
                trim = items[UnityEngine.Random.Range(0, items.Length)].itemID;
            }

            SkinTable(felt, trim);
        }

        //Special AI-specific ready to just play code
        if (MultiplayerManager.instance.playWithAI) {
            // Against the AI, both ready flags are written at once, so Update's ready check passes
            // without another player.
            ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
            roomProperties[PROPERTIES_PLAYER1_READY] = true;
            roomProperties[PROPERTIES_PLAYER2_READY] = true;
            MultiplayerManager.UpdateRoom(true, roomProperties);
        }
    }

    public void ShowHand(Transform where) {
        Vector3 offset = Vector3.zero;
        try {
            // Shifts the hand one ball radius along x. If reaching the cue controller throws, the
            // offset stays zero.
            offset = new Vector3(InGameScreen.cueController.ballRadius, 0, 0);
        }
        catch {
            
        }
        ShowGraphic(Hand, where, offset);
    }
    public void ShowGraphic(UnityEngine.UI.Image what, Transform where, Vector3 offset = default(Vector3)) {
        if (what) {
            // A null target hides the image by zeroing its alpha; this is how ShowHand(null) hides
            // the hand.
            what.color = where != null ? new Color(1,1,1,1) : new Color(1,1,1,0);
        }
        if (where) {
            try {
                // Converts the world position to screen space for the UI image; if this throws,
                // the image stays where it was.
                what.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(where.position + offset);
            }
            catch {
                
            }
            
        }
    }
    public GameObject MakeGlow(Transform parent, bool remote = false) {
        // Only one glow exists at a time. Later calls return it unchanged and ignore the new
        // parent.
        if (glowInstance) {
            return glowInstance;
        }
        glowInstance = GameObject.Instantiate(Glow);
        // Update copies this transform's position and rotation onto the glow every frame.
        glowInstanceTransform = parent;
        glowInstance.transform.position = parent.position;
        glowInstance.transform.rotation = parent.rotation;
        glowInstance.transform.localScale = Vector3.one;
        return glowInstance;
    }

    void Start() {

    }

    void OnDestroy() {
        if (glowInstance) {
            GameObject.Destroy(glowInstance);
        }

        ShowHand(null); //hide
    }

    void Update() {
        // Clearing the server controller every frame in practice and tutorial stops the turn-based
        // SkinCue from replacing the randomly chosen cue.
        if (MultiplayerManager.instance.practiceMode || MultiplayerManager.instance.tutorialMode) ServerController.serverController = null;

        #region Refactor skin cue
        if (ServerController.serverController) {
            // Reapplies my cue or the opponent's each frame, so the cue follows turn changes.
            SkinCue();
        }
        #endregion refactor skin cue

        if (glowInstance) {
            glowInstance.transform.position = glowInstanceTransform.position;
            glowInstance.transform.rotation = glowInstanceTransform.rotation;
            glowInstance.transform.localScale = Vector3.one;
        }

        // The 2D view counts only once the camera is orthographic and not mid-transition.
        bool cueIn2D = camera._2D.orthographic && !camera.isChanging();

        // In 3D, both pointer images are hidden every frame, overriding ShowGraphic.
        if (Hand && InGameScreen.is3D) {
            Hand.color = new Color(1,1,1,0);
        }
        if (WrongBall && InGameScreen.is3D) {
            WrongBall.color = new Color(1,1,1,0);
        }

        //3D to 2D Pointer Space
        if (Hand) {
            // While visible, the hand tracks the cue ball's right edge each frame, not the
            // transform passed to ShowGraphic.
            if (Hand.color.a > 0) me.Hand.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(InGameScreen.cueController.ballController.transform.position + new Vector3(InGameScreen.cueController.ballRadius, 0, 0));
        }
        if (WrongBall) {
            // While visible, the wrong-ball marker tracks the cue controller's collision sphere.
            if (WrongBall.color.a > 0) me.WrongBall.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(InGameScreen.cueController.collisionSphere.transform.position);
        }

        // Exactly one cue is visible: the UI image in 2D, the 3D renderer otherwise.
        UICue.GetComponent<UnityEngine.UI.Graphic>().color = cueIn2D ? new Color(1,1,1,1) : new Color(1,1,1,0);
        RealCue.enabled = !cueIn2D;

        // Everything below runs only until the match starts.
        if (gameStarted) return;

        // Both keys are checked for presence before their values are cast to bool.
        if (PhotonNetwork.room.customProperties.ContainsKey(PROPERTIES_PLAYER1_READY) &&
            PhotonNetwork.room.customProperties.ContainsKey(PROPERTIES_PLAYER2_READY) &&
            (bool) PhotonNetwork.room.customProperties[PROPERTIES_PLAYER1_READY] &&
            (bool) PhotonNetwork.room.customProperties[PROPERTIES_PLAYER2_READY]) {
            // Sent once, because gameStarted skips this check on later frames.
            ServerController.serverController.SendMessage("ReadyToPlayClient");
            gameStarted = true;
        }
    }

    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) {
        Debug.Log("FOGGame says Room properties changed:\n" + PhotonNetwork.room.customProperties.ToStringFull());
        // Keeps MultiplayerManager's copy of the room properties in step with Photon by merging
        // only the changed keys.
        MultiplayerManager.instance.roomProperties.Merge(propertiesThatChanged);
    }

    public InGameScreen inGameUI;

    public bool PracticeCheck() {
        int ballsOnTable = 0;
        bool practiceFinished = false;

        try {
            var balls = FindObjectsOfType<BallController>();
            foreach(var ball in balls) {
                if (!ball.ballIsOut) ballsOnTable++;
            }

            // Practice is finished when at most one ball is not out.
            if (ballsOnTable <= 1) {
                practiceFinished = true;
            }
            else {
                practiceFinished = false;
            }
        }
        catch {
            Debug.Log("No balls found!");
            // If the search throws, practice is treated as finished.
            practiceFinished = true;
        }

        // The finish screen is shown only when connected and not in offline mode; in other cases
        // the caller just gets the return value.
        if (practiceFinished && PhotonNetwork.connected && !PhotonNetwork.offlineMode) {
            inGameUI.OnPracticeFinished();
        }
        return practiceFinished;
    }
}
