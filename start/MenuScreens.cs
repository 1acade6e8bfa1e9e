/*
 * Builds the screens the menu manager switches between and that game code drives: the game-over
 * versus room, the in-game HUD with its force, spin and camera controls, tutorial, chat and exit
 * dialogs, the shop with its tabs and item slots, and the daily bonus panel. Each builder creates
 * a node tree, adds the controller component and assigns that controller's fields from the nodes
 * it just made. Panels that slide in start off screen, and their on-screen targets are stored as
 * separate vectors. These builders are called from Build after the manager exists, and GameOver
 * needs that manager passed in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Menu
	{
		/// <summary>
		/// Items per shop page: Item places slot i at x = (i - 1) * 330, giving -330, 0 and 330.
		/// </summary>
		const int shopSlots = 3;

		static RectTransform GameOver(Transform canvas, MainMenuInterfaceManager menu)
		{
			// Starts hidden, one screen to the right at x = width.
			RectTransform screen = Ui.Hidden(Ui.Node("GameOver", canvas, width, 0, width, height)).GetComponent<RectTransform>();
			GameOverScreen over = screen.gameObject.AddComponent<GameOverScreen>();
			over.menuManager = menu;
			// Added disabled, so it does nothing until enabled.
			over.OnGameOverOut = screen.gameObject.AddComponent<Animator>();
			over.OnGameOverOut.enabled = false;
			GameObject versus = Ui.Node("VersusRoom", screen, 0, 0, width, height);
			Transform t = versus.transform;
			over.versusRoom = versus;
			// The boxes start one screen width to the left and right and have targets at -250 and
			// 250, 500 units apart.
			over.blueBox = Ui.Node("BlueBox", t, -width, 0, 400, 400).GetComponent<RectTransform>();
			over.redBox = Ui.Node("RedBox", t, width, 0, 400, 400).GetComponent<RectTransform>();
			over.blueBoxTarget = new Vector2(-250, 0);
			over.redBoxTarget = new Vector2(250, 0);
			over.blueName = Ui.Label("BlueName", over.blueBox, string.Empty, 0, 160);
			over.redName = Ui.Label("RedName", over.redBox, string.Empty, 0, 160);
			over.blueStats = Ui.Label("BlueStats", over.blueBox, string.Empty, 0, -160);
			over.redStats = Ui.Label("RedStats", over.redBox, string.Empty, 0, -160);
			over.blueWin = Side("Blue", over.blueBox);
			over.redWin = Side("Red", over.redBox);
			over.prizeText = Ui.Label("GameOverPrize", t, string.Empty, 0, 120, 200);
			over.challengeAcceptedText = Ui.Label("ChallengeText", t, string.Empty, 0, -200, 500);
			over.acceptButton = Ui.Button("Play Again", t, "Play again", over.AskToPlayAgain, 0, -260);
			// Starts with the text "60".
			over.Timer = Ui.Label("Timer", screen, "60", 0, 250, 100).gameObject;
			// Placed near the top-left corner: 140 in from the left edge and 50 down from the top.
			Ui.Button("Back To Menu", screen, "Menu", over.BackToMenu, -width / 2 + 140, height / 2 - 50, 200, 60);
			return screen;
		}

		static OnPlayerGameOverGUI Side(string colour, Transform box)
		{
			OnPlayerGameOverGUI side = Ui.Node(colour + "Win", box, 0, 0, 300, 300).AddComponent<OnPlayerGameOverGUI>();
			side.me = Ui.Picture(colour + "Avatar", side.transform, 0, 40, 120, 120);
			// The win and loss marks overlap at (0, -60).
			side.winMark = Ui.Label(colour + "Won", side.transform, "Winner!", 0, -60, 200).gameObject;
			side.lossMark = Ui.Label(colour + "Lost", side.transform, "Lost", 0, -60, 200).gameObject;
			Text level = Ui.Label(colour + "LevelUp", side.transform, "Level up!", 0, -100, 200);
			// The level-up text starts hidden; IncrementLevel is given the same Text as levelText.
			side.levelUpMark = Ui.Hidden(level.gameObject).AddComponent<IncrementLevel>();
			side.levelUpMark.levelText = level;
			return side;
		}

		static RectTransform InGame(Transform canvas)
		{
			RectTransform screen = Ui.Hidden(Ui.Node("InGame", canvas, 0, 0, width, height)).GetComponent<RectTransform>();
			Transform t = screen;
			InGameScreen game = screen.gameObject.AddComponent<InGameScreen>();

			game.NormalOverlay = Ui.Node("NormalOverlay", t, 0, 0, width, height).GetComponent<RectTransform>();
			game.WaitingForGame = Ui.Label("WaitingForGame", game.NormalOverlay, "Waiting for the opponent...", 0, 0, 500).rectTransform;
			game.prize = Ui.Label("Prize", game.NormalOverlay, string.Empty, 0, height / 2 - 40, 200);
			game.PracticeModeOverlay = Ui.Node("PracticeOverlay", t, 0, 0, width, height).GetComponent<RectTransform>();
			Ui.Label("PracticeText", game.PracticeModeOverlay, "Practice", 0, height / 2 - 40, 200);

			game.ProfilesAndMessaging = Ui.Node("ProfilesAndMessaging", t, 0, height / 2 + 100, width, 200).GetComponent<RectTransform>();
			// The strip starts at height/2 + 100; since it is 200 tall, it is just above the
			// screen. The target, height/2 - 100, puts it flush with the top edge.
			game.ProfilesAndMessaging1 = new Vector2(0, height / 2 - 100);
			Messenger(game.ProfilesAndMessaging);

			game.Controls = Ui.Node("Controls", t, width / 2 + 100, 0, 200, 600).GetComponent<RectTransform>();
			// Same scheme from the right: 200 wide at width/2 + 100 lies just outside the screen,
			// and width/2 - 100 is flush with the right edge.
			game.Controls1 = new Vector2(width / 2 - 100, 0);
			GameObject forceObject = Ui.Node("Force", game.Controls, 0, 80, 80, 400);
			Slider slider = forceObject.AddComponent<Slider>();
			slider.minValue = 0;
			slider.maxValue = 1;
			FOGCueForce force = forceObject.AddComponent<FOGCueForce>();
			force.slider = slider;
			// Ui.Set is given the name "startValue" and 0; the slider's range is 0 to 1.
			Ui.Set(force, "startValue", 0f);
			Ui.Set(force, "myAnimation", Ui.Animation(forceObject, FOGAnimation.AnimationTransform.Scale, Vector3.one, Vector3.one * 1.1f, false));
			// Each slider change calls MoveForceSlider.
			slider.onValueChanged.AddListener(delegate { force.MoveForceSlider(); });
			FOGCircularSlider spin = CircularSlider("Spin", game.Controls, 0, -220, 150);
			game.spinControl = spin.gameObject;
			spin.turnBased = true;
			// The pivot marker is linked to the spin slider through the member named
			// "circularSlider".
			Ui.Set(Ui.Picture("SpinPivot", spin.transform, 0, 0, 20, 20).gameObject.AddComponent<FOGBallPivotController>(), "circularSlider", spin);

			// Placed 140 units in from the screen's bottom-left corner.
			game._3DCameraControl = CircularSlider("CameraCircularSlider", t, -width / 2 + 140, -height / 2 + 140, 200).gameObject;
			game.cameraButton = Ui.Button("Camera", t, "2D / 3D", delegate { game.OnAskForCamera(); }, -width / 2 + 100, height / 2 - 120, 160, 60).gameObject;
			Ui.Button("Menu", t, "Menu", game.OnAskForMainMenu, -width / 2 + 100, height / 2 - 50, 160, 60);

			// The tutorial gets the Controls object and the force component, so it must be built
			// after both.
			game.TutorialModeOverlay = Tutorial(t, game.Controls.gameObject, force);

			game.AreYouSure = Ui.Node("AreYouSure", t, 0, 0, 600, 400).GetComponent<RectTransform>();
			Ui.Label("AreYouSureText", game.AreYouSure, "Leave the game?", 0, 120);
			Ui.Button("Exit", game.AreYouSure, "Exit", game.OnExitToMainMenu, 0, 30);
			Ui.Button("Exit To Lobby", game.AreYouSure, "New opponent", game.OnExitToLobby, 0, -50);
			Ui.Button("Back", game.AreYouSure, "Back", game.OnBackToGame, 0, -130);

			game.PracticeFinishPopup = Ui.Node("PracticeFinished", t, 0, 0, 600, 400);
			Ui.Label("PracticeFinishedText", game.PracticeFinishPopup.transform, "All done!", 0, 120);
			Ui.Button("Resume", game.PracticeFinishPopup.transform, "Play again", game.OnPracticeResume, 0, 0);
			Ui.Button("Leave", game.PracticeFinishPopup.transform, "Menu", game.OnExitToMainMenu, 0, -80);
			return screen;
		}

		/// <summary>
		/// Creates a square picture with a FOGCircularSlider and a touch marker a quarter of its
		/// size: for size 150, the marker is 37.5 square.
		/// </summary>
		static FOGCircularSlider CircularSlider(string name, Transform parent, float x, float y, float size)
		{
			GameObject go = Ui.Picture(name, parent, x, y, size, size).gameObject;
			FOGCircularSlider slider = go.AddComponent<FOGCircularSlider>();
			Ui.Set(slider, "touch", Ui.Picture(name + " Touch", go.transform, 0, 0, size / 4, size / 4).rectTransform);
			return slider;
		}

		static RectTransform Tutorial(Transform parent, GameObject controls, FOGCueForce force)
		{
			RectTransform overlay = Ui.Node("TutorialOverlay", parent, 0, 0, width, height).GetComponent<RectTransform>();
			LearnToPlay learn = overlay.gameObject.AddComponent<LearnToPlay>();
			learn.tutorialText = Ui.Label("TutorialText", overlay, string.Empty, 0, 200, 800, 100);
			learn.tutorialHand = Ui.Picture("TutorialHand", overlay, 0, -100, 80, 80);
			learn.steps = new[] {
				"Touch the table and drag><to aim the cue",
				"Aim at the ball you want to pot",
				"Pull the power bar down><to set the power",
				"Let go to shoot!",
				"Well done!><Now you know how to play" };
			learn.control = controls;
			// A 120x420 rect at (width/2 - 100, 80). Once Controls has slid in to width/2 - 100,
			// that is where the 400-tall force slider sits, 80 up inside it.
			learn.flash = Ui.Hidden(Ui.Picture("TutorialFlash", overlay, width / 2 - 100, 80, 120, 420).gameObject);
			// Moves 240 units down, from y = 200 to y = -40, at a fixed x near the right edge.
			learn.cueAnimation = Ui.Animation(Ui.Picture("CueHint", overlay, width / 2 - 180, 200, 60, 60).gameObject, FOGAnimation.AnimationTransform.Translate, new Vector3(width / 2 - 180, 200), new Vector3(width / 2 - 180, -40), true);
			learn.cueAnimation.cyclical = true;
			learn.cueForce = force;
			return overlay;
		}

		static void Messenger(Transform parent)
		{
			GameObject go = Ui.Node("Messages", parent, 0, -150, 400, 50);
			// The 400x200 list is the content of a 400x50 viewport, so only part of it shows at
			// once.
			go.AddComponent<ScrollRect>().content = Ui.Node("MessageList", go.transform, 0, 0, 400, 200).GetComponent<RectTransform>();
			MessengerWall wall = go.AddComponent<MessengerWall>();
			wall.messages = new[] { "Hi!", "Good luck!", "Nice shot!", "Oops!", "Well played!", "Thanks!", "Your turn!", "Good game!" };
			// Prefabs.Make must have run before this line, or the prefab is null.
			wall.messagePrefab = Prefabs.Message;
			wall.triggerButton = Ui.Button("Chat", parent, "Chat", wall.Trigger, 260, -40, 120, 50).gameObject;
			// The wall starts closed, with the name "isClosed" set to true.
			Ui.Set(wall, "isClosed", true);
			ProfileMessenger bubbles = go.AddComponent<ProfileMessenger>();
			// Both bubbles start hidden: the player's at x = -300 and the opponent's at x = 300.
			bubbles.myBubble = Ui.Hidden(Ui.Label("MyBubble", parent, string.Empty, -300, -40, 400).gameObject).GetComponent<Text>();
			bubbles.opponentBubble = Ui.Hidden(Ui.Label("OpponentBubble", parent, string.Empty, 300, -100, 400).gameObject).GetComponent<Text>();
		}

		static GameObject Shop(Transform canvas)
		{
			GameObject shop = Ui.Hidden(Ui.Node("Shop", canvas, 0, 0, width, height));
			Transform t = shop.transform;
			ShopScreen screen = shop.AddComponent<ShopScreen>();
			string[] names = { "Coins", "Cues", "Felts", "Trims", "Chat Packs" };
			GameObject[] tabs = new GameObject[names.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				// A for loop has one loop variable shared by every iteration's closure. Without
				// this copy, each button would see i = 5 once the loop ends and show no tab.
				int shown = i;
				// The cast ties tab i to the enum value i, so the order of names must match
				// ShopTab.ItemType.
				tabs[i] = Tab(t, (ShopTab.ItemType)i);
				tabs[i].SetActive(i == 0);
				// Tab buttons run 220 apart, from x = -440 to 440; a tap shows only the matching
				// tab.
				Ui.Button(names[i], t, names[i], delegate { for (int j = 0; j < tabs.Length; j++) tabs[j].SetActive(j == shown); }, -440 + 220 * i, height / 2 - 130, 200, 50);
			}
			Ui.Button("Restore", t, "Restore purchases", FOGBiller.RestoreTransactions, 300, -height / 2 + 50, 300, 50);
			Ui.Button("Close Shop", t, "Close", delegate { shop.SetActive(false); }, width / 2 - 80, height / 2 - 130, 120, 50);
			// A hidden cash-or-coins chooser; its two buttons call the screen's PayWithCash and
			// PayWithCoins.
			screen.cashOrCoins = Ui.Hidden(Ui.Node("CashOrCoins", t, 0, 0, 500, 300));
			Ui.Label("CashOrCoinsText", screen.cashOrCoins.transform, "Pay with cash or coins?", 0, 80, 450);
			Ui.Button("Pay Cash", screen.cashOrCoins.transform, "Cash", screen.PayWithCash, -130, -40, 220);
			Ui.Button("Pay Coins", screen.cashOrCoins.transform, "Coins", screen.PayWithCoins, 130, -40, 220);
			return shop;
		}

		static GameObject Tab(Transform parent, ShopTab.ItemType type)
		{
			GameObject go = Ui.Node(type + " Tab", parent, 0, -20, 1100, 500);
			Transform t = go.transform;
			ShopTab tab = go.AddComponent<ShopTab>();
			tab.itemType = type;
			tab.items = new ShopItem[shopSlots];
			for (int i = 0; i < shopSlots; i++)
				tab.items[i] = Item(t, i + 1, (i - 1) * 330);
			// The page buttons sit at ±530, just inside the tab's 1100-unit width (±550).
			tab.back = Ui.Button("Page Back", t, "<", tab.OnBack, -530, 0, 60, 60);
			tab.forward = Ui.Button("Page Forward", t, ">", tab.OnForward, 530, 0, 60, 60);
			GameObject dots = Ui.Node("Dots", t, 0, -230, 100, 20);
			DotSlider dotSlider = dots.AddComponent<DotSlider>();
			tab.dots = dotSlider;
			dotSlider.slider = dots.AddComponent<Slider>();
			// Users cannot drag the dot slider.
			dotSlider.slider.interactable = false;
			dotSlider.background = Ui.Node("Dots Background", dots.transform, 0, 0, 100, 20).GetComponent<RectTransform>();
			dotSlider.handle = Ui.Picture("Dots Handle", dots.transform, 0, 0, 20, 20).rectTransform;
			dotSlider.dotPrefab = Prefabs.Dot;
			return go;
		}

		static ShopItem Item(Transform parent, int n, float x)
		{
			// n is 1-based and is used only in the child names.
			GameObject go = Ui.Node("Item " + n, parent, x, 0, 300, 420);
			Transform t = go.transform;
			ShopItem item = go.AddComponent<ShopItem>();
			item.uiItem = Ui.Picture("Item Picture " + n, t, 0, 90, 200, 200);
			item.uiItemName = Ui.Picture("Item Name Picture " + n, t, 0, -30, 260, 40);
			item.uiItemNameText = Ui.Label("Item Name " + n, t, string.Empty, 0, -30, 260);
			// Each price sits in its own panel: the item hides the panel when there is no such price.
			item.uiPriceCash = Ui.Label("Cash Price " + n, Ui.Node("Cash " + n, t, -75, -90, 140, 40).transform, string.Empty, 0, 0, 140);
			item.uiPriceCoins = Ui.Label("Coin Price " + n, Ui.Node("Coins " + n, t, 75, -90, 140, 40).transform, string.Empty, 0, 0, 140);
			item.buy = Ui.Button("Buy " + n, t, "Buy", item.OnBuy, 0, -160, 200, 50);
			// Buy and Equip share one rect.
			item.equip = Ui.Button("Equip " + n, t, "Equip", item.OnEquip, 0, -160, 200, 50);
			return item;
		}

		static DailyBonus Bonus(GameObject panel)
		{
			// The panel is made hidden in Build, and this only fills it.
			DailyBonus bonus = panel.AddComponent<DailyBonus>();
			Ui.Label("DailyBonusTitle", panel.transform, "Daily bonus", 0, 170);
			bonus.wheel = Ui.Picture("Wheel", panel.transform, 0, 0, 260, 260).rectTransform;
			bonus.amount = Ui.Label("BonusAmount", panel.transform, string.Empty, 0, -160);
			return bonus;
		}
	}
}
