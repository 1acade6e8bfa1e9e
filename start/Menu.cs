/*
 * Builds the main menu scene entirely in code. It first makes the shared prefabs, then three
 * service objects (Global with the music, MultiplayerManager with its server and AI components,
 * FOGBiller with the product list) and then the canvas content: background particles, cue markers,
 * the MainMenuInterfaceManager and every screen it switches between. Each helper creates its root,
 * adds the controller component, fills its fields and returns the root for Build to store on the
 * manager. The services and canvas are switched on only at the very end, so no component wakes
 * before all its references are set. The numbers passed to the Ui calls are the layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// Scene 1, the main menu: the services (Global, "MultiplayerManager", FOGBiller) and the canvas
	/// with the menu's screens, the shop and the in-game screen.
	/// </summary>
	public static partial class Menu
	{
		/// <summary>
		/// Read from Screen on every use, so all layout is computed from the resolution at the time
		/// Build runs.
		/// </summary>
		static float width { get { return Screen.width; } }
		static float height { get { return Screen.height; } }

		public static void Build()
		{
			// Must come first: Multiplayer() reads Prefabs.Game and the chat list reads
			// Prefabs.Message.
			Prefabs.Make();
			GameObject global = GlobalObject();
			GameObject multiplayer = Multiplayer();
			GameObject biller = Biller();
			Transform canvas = Scenes.Canvas();

			// Created before everything else on the canvas, so it is the first child and draws
			// behind all later siblings.
			MenuParticles particles = Ui.Node("Particles", canvas, 0, 0, width, height).AddComponent<MenuParticles>();
			particles.myBackground = Ui.Picture("Background", particles.transform, 0, 0, width, height).gameObject;
			particles.myParticles = Ui.Node("ParticleSystem", particles.transform, 0, 0, width, height);

			// The game's markers live outside the in-game screen: the game over looks "UICue" up
			// after that screen is closed.
			Ui.Picture("Hand", canvas, 0, 0, 60, 60).color = Color.clear;
			Ui.Picture("Wrong Ball", canvas, 0, 0, 60, 60).color = Color.clear;
			// Starts at x = -width, one full screen to the left, so it is out of view until
			// something moves it.
			Image uiCue = Ui.Picture("UICue", canvas, -width, 0, 700, 20);
			ModelToUI modelToUI = uiCue.gameObject.AddComponent<ModelToUI>();
			// Both position and rotation follow the object named "Cue".
			modelToUI.positionObj = "Cue";
			modelToUI.rotationObj = "Cue";

			MainMenuInterfaceManager menu = Ui.Node("MenuManager", canvas).AddComponent<MainMenuInterfaceManager>();
			// Indexed by (int)sfx, so the enum's values must run 0 to 13 in this order; a
			// fifteenth value would throw IndexOutOfRangeException. For example, the value with
			// index 9 gets a 20-second clip.
			float[] seconds = { 0.2f, 1, 1.5f, 2, 2, 0.5f, 0.5f, 1, 1, 20, 20, 3, 2, 2 };
			foreach (MainMenuInterfaceManager.SFX sfx in Enum.GetValues(typeof(MainMenuInterfaceManager.SFX)))
				Ui.Set(menu, sfx.ToString(), Ui.Clip(sfx.ToString(), seconds[(int)sfx]));
			menu.switchMode = SwitchMode.NULL;
			// One screen up and one screen left: at 1920x1080 these are (0, 1080) and (-1920, 0).
			menu.mainMenuTargetPosition = new Vector2(0, height);
			menu.subMenuTargetPosition = new Vector2(-width, 0);

			// The name panel is built before Profile because Profile's Edit button closes over it.
			GameObject namePanel = NamePanel(canvas);
			GameObject profile = Profile(canvas, namePanel);
			menu.mainMenu = MainMenu(canvas, menu);
			GameObject topBar = Bar(menu.mainMenu);
			menu.waitingLobby = Lobby(canvas, menu);
			menu.gameOverMenu = GameOver(canvas, menu);
			menu.inGameMenu = InGame(canvas);
			GameObject shop = Shop(canvas);
			// The delegate captures the shop built just above, which is why Shop(canvas) has to
			// run before this line.
			Ui.Button("Shop", topBar.transform, "Shop", delegate { shop.SetActive(true); }, -220, 0, 200, 60);
			// The bar's own buttons sit at -440 and 440, so these three fill the row at 220-unit
			// steps.
			Ui.Button("More Games", topBar.transform, "More Games", menu.MoreGames, 0, 0, 200, 60);
			Ui.Button("More Apps", topBar.transform, "More Apps", menu.MoreApps, 220, 0, 200, 60);
			// Moves the panel after every canvas child made so far, so it draws over them; the
			// daily bonus, popups and logo are added later and still draw over it.
			namePanel.transform.SetAsLastSibling();

			GameObject bonus = Ui.Hidden(Ui.Node("DailyBonus", canvas, 0, 0, 600, 400));
			menu.dailyBonus = Bonus(bonus);
			Popup(canvas);

			// Find("Buttons") looks for the direct child that MainMenu creates and pops; if that
			// name changed, Find would return null and GetComponent would throw.
			menu.AnimationsOnStart = new[] { Ui.Pop(profile), menu.mainMenu.Find("Buttons").GetComponent<FOGAnimation>() };
			GameObject logo = Ui.Picture("Logo", canvas, 0, 0, 600, 300).gameObject;
			menu.Logo = Ui.Pop(logo);
			menu.Logo.singleCycleInterval = 1.5f;
			// When the logo's animation closes, the manager's object is the one told.
			menu.Logo.notifyOnClose = menu.gameObject;

			// Components were added while their objects were inactive, so their Awake runs here,
			// after every field is set.
			global.SetActive(true);
			multiplayer.SetActive(true);
			biller.SetActive(true);
			canvas.gameObject.SetActive(true);
			// The name panel opens at the first start (MultiplayerManager notes it); Edit opens it later.
			namePanel.SetActive(PlayerPrefs.GetInt("IsFirstTimeStarted") != 1);
		}

		/// <summary>
		/// Made inactive before any component is added, so Global wakes only when Build activates
		/// it.
		/// </summary>
		static GameObject GlobalObject()
		{
			GameObject go = new GameObject("Global");
			go.SetActive(false);
			Global global = go.AddComponent<Global>();
			// Both music clips are 120 seconds long; the menu clip is also the one the AudioSource
			// starts with.
			global.Menu = Ui.Clip("Menu", 120);
			global.Levels = Ui.Clip("Levels", 120);
			global.defaultAd = new Texture2D(320, 50);
			global.webAds = new Texture2D[0];
			// Placeholder IDs: the services are stand-ins.
			global.MoreGamersID = "pool";
			global.GooglePlayAdmob = "admob-pool";
			global.GooglePlayAnalyticsID = "analytics-pool";
			global.GooglePlayAnalyticsApp = "Pool";
			global.OneSignalAppID = "onesignal-pool";
			global.GoogleProjectID = "pool";
			// No AudioSource is added here, so the one read back must come with the Global
			// component.
			AudioSource music = go.GetComponent<AudioSource>();
			music.clip = global.Menu;
			music.playOnAwake = true;
			return go;
		}

		static GameObject Multiplayer()
		{
			GameObject go = new GameObject("MultiplayerManager");
			go.SetActive(false);
			go.AddComponent<ServerController>();
			go.AddComponent<LogicAI>();
			// Prefabs.Make must already have run, or this reference would be null.
			go.AddComponent<MultiplayerManager>().gamePrefab = Prefabs.Game;
			return go;
		}

		/// <summary>
		/// An empty cash or coins string means the item has no price of that kind.
		/// </summary>
		static FOGBiller.BillingItem Product(string id, string name, string cash, string coins)
		{
			FOGBiller.BillingItem item = new FOGBiller.BillingItem();
			item.itemID = id;
			item.itemNameText = name;
			item.itemPriceCash = cash;
			item.itemPriceCoins = coins;
			item.itemImage = Ui.Blank();
			// The type is picked by substring: "com.fog.coins500" contains "coins" and is
			// consumable, while "com.fog.cue.oak" is non-consumable.
			item.itemType = id.Contains("coins") ? PurchaseType.Consumable : PurchaseType.NonConsumable;
			// The classic items come with the game.
			item.isBought = id.Contains(FOGBiller.FOG_DEFAULT_ITEM_SUBSTRING);
			return item;
		}

		static GameObject Biller()
		{
			GameObject go = new GameObject("FOGBiller");
			go.SetActive(false);
			go.AddComponent<FOGBiller>().products = new[] {
				Product("com.fog.cue.classic", "Classic Cue", "", ""),
				Product("com.fog.cue.oak", "Oak Cue", "$0.99", ""),
				Product("com.fog.cue.carbon", "Carbon Cue", "$1.99", "500"),
				Product("com.fog.cue.gold", "Gold Cue", "$2.99", "1500"),
				Product("com.fog.tablefelt.classic", "Classic Felt", "", ""),
				Product("com.fog.tablefelt.blue", "Blue Felt", "$0.99", ""),
				Product("com.fog.tablefelt.red", "Red Felt", "$0.99", "400"),
				Product("com.fog.tabletrim.classic", "Classic Trim", "", ""),
				Product("com.fog.tabletrim.walnut", "Walnut Trim", "$0.99", ""),
				Product("com.fog.tabletrim.chrome", "Chrome Trim", "$0.99", "400"),
				Product("com.fog.coins500", "500 Coins", "$0.99", ""),
				Product("com.fog.coins1500", "1500 Coins", "$1.99", ""),
				Product("com.fog.coins5000", "5000 Coins", "$4.99", ""),
				Product("com.fog.chatpack.banter", "Banter Chat Pack", "$0.99", ""),
				Product(FOGBiller.NON_CONSUMABLE_NO_ADS, "No Ads", "$1.99", "") };
			return go;
		}

		/// <summary>
		/// Builds a full-screen TopBar layer under the main menu, with a 100-unit bar along its top
		/// edge.
		/// </summary>
		static GameObject Bar(Transform mainMenu)
		{
			// The bar itself waits, inactive, for the logo; it slides in when shown.
			GameObject bar = Ui.Hidden(Ui.Node("Bar", Ui.Node("TopBar", mainMenu, 0, 0, width, height).transform, 0, height / 2 - 50, width, 100));
			// The bar slides from just above the screen to flush with its top: at height 1080,
			// from y = 590 to y = 490.
			bar.transform.parent.gameObject.AddComponent<TopBar>().bar = Ui.Animation(bar, FOGAnimation.AnimationTransform.Translate, new Vector3(0, height / 2 + 50), new Vector3(0, height / 2 - 50), true);
			// Buys the no-ads product, and HideOnPaid is flagged for ads on this same button.
			Ui.Button("No Ads", bar.transform, "No Ads", delegate { FOGBiller.Buy(FOGBiller.NON_CONSUMABLE_NO_ADS); }, 440, 0, 200, 60)
				.gameObject.AddComponent<HideOnPaid>().ads = true;
			Ui.Button("Free Coins", bar.transform, "Free Coins", Global.ShowVideoAd, -440, 0, 200, 60);
			return bar;
		}

		static GameObject Profile(Transform canvas, GameObject namePanel)
		{
			// The 420x160 box's left edge lands at -width/2 + 10 and its top at height/2 - 90,
			// just below the 100-unit top bar.
			GameObject go = Ui.Node("Profile", canvas, -width / 2 + 220, height / 2 - 170, 420, 160);
			MainMenuProfile profile = go.AddComponent<MainMenuProfile>();
			Transform t = go.transform;
			profile.name = Ui.Label("ProfileName", t, string.Empty, 80, 50, 240);
			profile.coins = Ui.Label("ProfileCoins", t, string.Empty, 110, 0, 180);
			profile.level = Ui.Label("ProfileLevel", t, string.Empty, 80, -50, 240);
			profile.xpBar = Ui.Picture("XPBar", t, 80, -75, 240, 8).rectTransform;
			profile.coinsImage = Ui.Picture("CoinsImage", t, 0, 0, 40, 40);
			profile.coinsL = Ui.Blank();
			profile.coinsML = Ui.Blank();
			profile.coinsM = Ui.Blank();
			profile.coinsMH = Ui.Blank();
			profile.coinsH = Ui.Blank();

			// The avatar is its own button: a tap cycles through the four coloured sprites via
			// ChangeAvatar, and the grey one is the default.
			Image avatar = Ui.Picture("Avatar", t, -140, 0, 120, 120);
			ChooseYourAvatar chooser = avatar.gameObject.AddComponent<ChooseYourAvatar>();
			chooser.Avatar = avatar;
			chooser.defaultAvatar = Ui.Filled(Color.gray);
			chooser.avatars = new[] { Ui.Filled(Color.red), Ui.Filled(Color.green), Ui.Filled(Color.blue), Ui.Filled(Color.yellow) };
			chooser.Prompt = Ui.Label("AvatarPrompt", t, "Tap to change", -140, -75, 160);
			avatar.gameObject.AddComponent<Button>().onClick.AddListener(chooser.ChangeAvatar);
			Ui.Button("Edit Name", t, "Edit", delegate { namePanel.SetActive(true); }, 260, 50, 80, 40);
			return go;
		}

		/// <summary>
		/// The panel is hidden at first; Build decides whether it opens at startup.
		/// </summary>
		static GameObject NamePanel(Transform canvas)
		{
			GameObject panel = Ui.Hidden(Ui.Node("NamePanel", canvas, 0, 0, 700, 450));
			Transform t = panel.transform;
			FirstPlayEver first = panel.AddComponent<FirstPlayEver>();
			Ui.Label("NameTitle", t, "Your name", 0, 170);
			// The name label and the input field share one 400x50 rect; tapping the label or
			// finishing an edit both call NameSet.
			first.currentName = Ui.Label("CurrentName", t, string.Empty, 0, 80, 400, 50);
			first.currentName.gameObject.AddComponent<Button>().onClick.AddListener(first.NameSet);
			first.nameField = Ui.Node("NameField", t, 0, 80, 400, 50).AddComponent<InputField>();
			first.nameField.onEndEdit.AddListener(delegate { first.NameSet(); });
			first.Avatar = Ui.Picture("GoogleAvatar", t, -270, 80, 100, 100);
			first.Google = Ui.Button("Google Sign In", t, "Sign in with Google", first.SignIn, 0, -40, 400).gameObject;
			// Done only hides the panel, and Profile's Edit button shows it again.
			first.Close = Ui.Button("Done", t, "Done", delegate { panel.SetActive(false); }, 0, -150).gameObject;
			return panel;
		}

		static RectTransform MainMenu(Transform canvas, MainMenuInterfaceManager menu)
		{
			RectTransform screen = Ui.Node("MainMenu", canvas, 0, 0, width, height).GetComponent<RectTransform>();
			// One layout root per aspect ratio, each as tall as the screen; at height 1080 they
			// are 1440, 1620 and 1920 wide.
			GUIAspect aspect = Ui.Node("GUIAspect", screen, 0, 0, width, height).AddComponent<GUIAspect>();
			aspect._4x3 = Ui.Node("4x3", aspect.transform, 0, 0, height * 4 / 3, height);
			aspect._3x2 = Ui.Node("3x2", aspect.transform, 0, 0, height * 3 / 2, height);
			aspect._16x9 = Ui.Node("16x9", aspect.transform, 0, 0, height * 16 / 9, height);

			GameObject go = Ui.Node("MainMenuPanel", screen, 0, 0, 600, 300);
			Transform t = go.transform;
			MainMenuPanel panel = go.AddComponent<MainMenuPanel>();
			// Slides between the centre and one screen height down.
			Ui.Animation(go, FOGAnimation.AnimationTransform.Translate, Vector3.zero, new Vector3(0, -height), false);
			panel.quickMatchButton = Ui.Button("Quick Match", t, string.Empty, panel.OnPlay, 0, 60, 400, 100);
			// Listeners run in the order they were added, so panel.OnPlay runs before the manager
			// switches to the waiting lobby.
			panel.quickMatchButton.onClick.AddListener(menu.SwitchToWaitingLobby);
			// The button is given an empty label; the true argument also finds the Text if it is
			// inactive.
			panel.quickMatchText = panel.quickMatchButton.GetComponentInChildren<Text>(true);
			// The fee covers the button: a tap pays through EntranceFee, or flashes when coins are short.
			GameObject feeObject = Ui.Node("EntranceFee", t, 0, 60, 400, 100);
			EntranceFee fee = feeObject.AddComponent<EntranceFee>();
			Ui.Label("Fee", feeObject.transform, string.Empty, 150, 0, 80);
			// The cover button gets no text, and it is the one payToUseButton is linked to.
			fee.cover = Ui.Button("Quick Match", feeObject.transform, null, fee.OnClick, 0, 0, 400, 100).gameObject;
			fee.payToUseButton = panel.quickMatchButton;
			// At (150, 60) in the panel, which is the Fee label's spot: 150 across inside an
			// EntranceFee node that sits at (0, 60).
			GameObject flashObject = Ui.Node("FeeFlash", t, 150, 60, 80, 40);
			// Pulses between scale 1 and 1.3, with a 0.3-second cycle.
			FOGAnimation flash = Ui.Animation(Ui.Picture("Flash", flashObject.transform, 0, 0, 80, 40).gameObject, FOGAnimation.AnimationTransform.Scale, Vector3.one, Vector3.one * 1.3f, true);
			flash.singleCycleInterval = 0.3f;
			flash.notifyOnClose = flashObject;
			flashObject.AddComponent<Flash>().flashes = new[] { flash };
			panel.playersOnline = Ui.Label("PlayersOnline", t, string.Empty, 0, -20);
			panel.AutoLobby = Ui.Hidden(Ui.Node("AutoLobby", t));

			GameObject buttons = Ui.Node("Buttons", screen, 0, -160, 900, 80);
			Ui.Pop(buttons);
			Ui.Button("Practice", buttons.transform, "Practice", menu.SwitchToPractice, -260, 0);
			Ui.Button("Tutorial", buttons.transform, "How to play", menu.SwitchToTutorial, 0, 0);

			Image ad = Ui.Picture("MG Ad", screen, 0, -280, 640, 100);
			MGAdButton adButton = ad.gameObject.AddComponent<MGAdButton>();
			Ui.Set(adButton, "AdvertTexture", ad);
			ad.gameObject.AddComponent<Button>().onClick.AddListener(adButton.AdClicked);
			Ui.Pop(ad.gameObject);
			// HideOnPaid is flagged for ads, like the bar's No Ads button.
			ad.gameObject.AddComponent<HideOnPaid>().ads = true;
			return screen;
		}

		static RectTransform Lobby(Transform canvas, MainMenuInterfaceManager menu)
		{
			// Starts hidden, one full screen to the right at x = width.
			RectTransform screen = Ui.Hidden(Ui.Node("WaitingLobby", canvas, width, 0, width, height)).GetComponent<RectTransform>();
			GameObject go = Ui.Node("NewLobby", screen, 0, 0, 800, 600);
			Transform t = go.transform;
			Ui.Pop(go);
			NewLobby lobby = go.AddComponent<NewLobby>();
			lobby.menuManager = menu;
			string[] steps = { "Looking for an opponent", "Opponent found", "Preparing the table", "Table ready" };
			// Both arrays are sized 4 to match steps; the loop below fills each index.
			lobby.stepTexts = new Text[4];
			lobby.stepToggles = new Toggle[4];
			for (int i = 0; i < 4; i++)
			{
				// Rows are 70 units apart: y = 160, 90, 20 and -50.
				lobby.stepToggles[i] = Ui.Toggle("Step Toggle " + (i + 1), t, -260, 160 - 70 * i);
				// Users cannot tick these toggles; only code changes them.
				lobby.stepToggles[i].interactable = false;
				lobby.stepTexts[i] = Ui.Label("Step " + (i + 1), t, steps[i], 40, 160 - 70 * i, 480);
				lobby.stepTexts[i].gameObject.AddComponent<Outline>();
			}
			lobby.timer = Ui.Label("LobbyTimer", t, string.Empty, 0, -140);
			lobby.playersOnline = Ui.Label("LobbyPlayersOnline", t, string.Empty, 0, -190);
			// local is true for the player's own avatar and false for the opponent's.
			ShowAvatar(Ui.Picture("PlayerAvatar", t, -300, -60, 80, 80), true);
			ShowAvatar(Ui.Picture("OpponentAvatar", t, 300, -60, 80, 80), false);
			Ui.Button("Lobby Back", t, "Back", lobby.BackToMenu, 0, -250, 200, 50);
			return screen;
		}

		static void ShowAvatar(Image image, bool local)
		{
			UpdateAvatar avatar = image.gameObject.AddComponent<UpdateAvatar>();
			avatar.avatar = image;
			avatar.local = local;
		}

		static GameObject Popup(Transform canvas)
		{
			// A 10x10 holder; the popup itself is a hidden 600x300 child.
			GameObject go = Ui.Node("Popups", canvas, 0, 0, 10, 10);
			FOGPopup popups = go.AddComponent<FOGPopup>();
			GameObject popup = Ui.Hidden(Ui.Node("Popup", go.transform, 0, 0, 600, 300));
			popups.popup = popup;
			popups.text = Ui.Label("PopupText", popup.transform, string.Empty, 0, 40, 560, 160);
			// The popup's sound plays as it opens.
			popups.audio = popup.AddComponent<AudioSource>();
			popups.audio.playOnAwake = true;
			// OK just hides the popup again.
			Ui.Button("OK", popup.transform, "OK", delegate { popup.SetActive(false); }, 0, -100);
			return go;
		}
	}
}
