/*
 * Drives the game's menu scenes through the test host's text commands and checks what the player
 * sees and what lands in PlayerStats. Each test starts from Boot or Commands.Boot. It then mixes
 * "click", "type" and "wait" commands with test hooks on Google Play Games, Photon, the biller and
 * OneSignal. It reads the UI back through the "show" dump or direct scene lookups. Several tests
 * call SeenToday before booting so the daily bonus overlay does not cover the menu. Boot can be
 * called again mid-test to model a fresh start that keeps the saved stats.
 */
using System;
using System.Linq;
using GameStart;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 2-7 and 15-19 of shared/jobs.md, run through the start's scenes and commands.</summary>
public class MenuJobsTests : GameTest
{
	/// <summary>A new process: loading, the menu, and the logo played out.</summary>
	static string Boot()
	{
		// NewProcess comes first so the boot runs as a fresh start. The eight-second wait lets
		// loading, the logo and the menu finish. The returned command output lets callers look for
		// boot messages such as the avatar load.
		NewProcess();
		Commands.Boot();
		return Commands.Run("wait 8");
	}

	/// <summary>A player seen today: no daily bonus.</summary>
	static void SeenToday()
	{
		// Uses the same short-date format that the daily bonus test reads back from lastLogin, so
		// the next boot treats the player as already seen today.
		PlayerStats.lastLogin = DateTime.Today.ToShortDateString();
	}

	static string Show()
	{
		// The "show" command returns a text dump of the visible UI as "Name: text" lines, which
		// tests search with Assert.Contains.
		return Commands.Run("show");
	}

	static bool Playing(AudioClip clip)
	{
		// True only when some AudioSource is both playing and holding that exact clip, so a clip
		// that is assigned but stopped does not count.
		return Object.FindObjectsOfType<AudioSource>().Any(source => source.isPlaying && source.clip == clip);
	}

	static MainMenuInterfaceManager Menu
	{
		// Looked up on every access, so it finds the menu of whichever scene is loaded now.
		get { return Object.FindObjectOfType<MainMenuInterfaceManager>(); }
	}

	[Fact]
	public void DailyBonusIsPaidOnceADay()
	{
		// No SeenToday here: a new player's lastLogin lies before today, so the bonus wheel shows
		// after boot.
		Commands.Boot();
		Commands.Run("wait 5");
		Assert.True(GameObject.Find("Bar"));
		DailyBonus bonus = Object.FindObjectOfType<DailyBonus>();
		Assert.True(Playing(Menu.WheelOfFortune));
		Assert.Equal(DateTime.Today.ToShortDateString(), PlayerStats.lastLogin);
		Commands.Run("wait 6");
		Assert.False(bonus.gameObject.activeSelf);
		// A new player starts with 100 coins, so anything above 100 is the prize. For example, 350
		// coins means a 250 prize, which must be one of the wheel's prizes and read "+250".
		Assert.Contains(PlayerStats.coins - 100, bonus.prizes);
		Assert.Equal("+" + (PlayerStats.coins - 100), bonus.amount.text);
		int coins = PlayerStats.coins;

		// Back to the menu after a match: no logo; a new start the same day: no bonus.
		Application.LoadLevel(1);
		// Loading scene 1 directly models a return from a match: one second on, the menu bar is up
		// but no logo plays.
		Commands.Run("wait 1");
		Assert.Null(GameObject.Find("Logo"));
		Assert.True(GameObject.Find("Bar"));
		// A fresh boot on the same day finds lastLogin already set to today, so no DailyBonus
		// exists and the coin total stays as recorded.
		Boot();
		Assert.Null(Object.FindObjectOfType<DailyBonus>());
		Assert.Equal(coins, PlayerStats.coins);
	}

	[Fact]
	public void ProfileFollowsPlayerStats()
	{
		PlayerStats.playerName = "Minnie";
		PlayerStats.coins = 2500;
		PlayerStats.level = 2;
		PlayerStats.xp = 200;
		SeenToday();
		Boot();
		MainMenuProfile profile = Object.FindObjectOfType<MainMenuProfile>();
		string shown = Show();
		Assert.Contains("ProfileName: Minnie", shown);
		Assert.Contains("ProfileCoins: 2500", shown);
		Assert.Contains("ProfileLevel: 2", shown);
		// Level 2 spans 100 to 250 XP, so 200 XP is 100 of 150, which fills two thirds of the bar.
		Assert.Equal(2f / 3f, profile.xpBar.localScale.x, 3);
		Assert.Same(profile.coinsMH, profile.coinsImage.sprite);
		PlayerStats.coins = 20;
		// The profile refreshes on a later frame, so the short wait is needed before the new coin
		// total and its sprite show.
		Commands.Run("wait 0.1");
		Assert.Contains("ProfileCoins: 20", Show());
		Assert.Same(profile.coinsL, profile.coinsImage.sprite);
	}

	[Fact]
	public void NameEntryMasksBannedWordsAndKeepsTheOldNameWhenEmpty()
	{
		Boot();
		// Typing into NameField stores the name through the banned-word filter, which masks the
		// matched word with one asterisk per letter.
		Commands.Run("type NameField Big shit");
		Assert.Equal("Big ****", PlayerStats.playerName);
		Assert.Contains("CurrentName: Big ****", Show());
		Commands.Run("click CurrentName");
		// Typing nothing leaves the earlier name in place rather than clearing it.
		Commands.Run("type NameField");
		Assert.Equal("Big ****", PlayerStats.playerName);
		Assert.Contains("CurrentName: Big ****", Show());
	}

	[Fact]
	public void GoogleSignInIsRefusedUnlessATestSignedAUserIn()
	{
		SeenToday();
		Boot();
		// With no test sign-in, the click does not sign in: the first-play name field stays active
		// and coins stay at the starting 100.
		Commands.Run("click Google Sign In");
		FirstPlayEver first = Object.FindObjectOfType<FirstPlayEver>();
		Assert.True(first.nameField.enabled && first.nameField.gameObject.activeSelf);
		Assert.Equal(100, PlayerStats.coins);

		Texture2D picture = Ui.Filled(Color.white).texture;
		// Registers a signed-in user with a plain white picture, so the next sign-in click
		// succeeds.
		PlayGamesPlatform.TestSignIn("Ada", picture);
		Boot();
		Commands.Run("click Edit Name");
		Commands.Run("click Google Sign In");
		Commands.Run("wait 0.1");
		Assert.Equal("Ada", PlayerStats.playerName);
		// A successful sign-in is expected to take coins from 100 to 200.
		Assert.Equal(200, PlayerStats.coins);
		Assert.Same(picture, GameObject.Find("GoogleAvatar").GetComponent<Image>().sprite.texture);
		// The picture is shared through the static AVATAR as well as shown on the GoogleAvatar
		// image.
		Assert.Same(picture, ChooseYourAvatar.AVATAR.texture);
	}

	[Fact]
	public void ChosenAvatarIsCachedAndLoadedOnTheNextStart()
	{
		Boot();
		Commands.Run("click Avatar");
		Commands.Run("click Avatar");
		// Two clicks on Avatar pick one. The test expects hasGoogle to become -2 and the picture
		// to be cached as base64 image bytes in avatarPic.
		Assert.Equal(-2, PlayerStats.hasGoogle);
		Texture2D cached = new Texture2D(1, 1);
		cached.LoadImage(Convert.FromBase64String(PlayerStats.avatarPic));
		Assert.Equal(Color.green, cached.GetPixels()[0]);
		// The next boot reports "Avatar loaded" and rebuilds AVATAR from the cached string, so its
		// pixel is green again.
		Assert.Contains("Avatar loaded", Boot());
		Assert.Equal(Color.green, ChooseYourAvatar.AVATAR.texture.GetPixels()[0]);
	}

	[Fact]
	public void QuickMatchRefusesTooFewCoinsForTheFeeAndOpensOffline()
	{
		PlayerStats.coins = 9;
		SeenToday();
		Commands.Boot();
		// The network is cut after Commands.Boot but before the wait, so the menu comes up
		// offline.
		Application.internetReachability = NetworkReachability.NotReachable;
		Commands.Run("wait 8");
		string shown = Show();
		Assert.Contains("Fee: 10", shown);
		Assert.Contains("Quick Match: Quick Match", shown);
		// 9 coins against a fee of 10 turns the fee label red.
		Assert.Equal(Color.red, GameObject.Find("Fee").GetComponent<Text>().color);
		Commands.Run("click Quick Match");
		// A refused match flashes, plays the NoCoins clip and leaves the waiting lobby hidden.
		Assert.True(GameObject.Find("Flash"));
		Assert.True(Playing(Menu.NoCoins));
		Assert.False(Menu.waitingLobby.gameObject.activeSelf);

		PlayerStats.coins = 10;
		// After coins are raised to exactly the fee, a frame passes so the menu reads the new
		// total. 10 is enough, and the lobby opens even offline.
		Commands.Run("wait 0.1");
		Commands.Run("click Quick Match");
		Assert.True(Menu.waitingLobby.gameObject.activeSelf);
	}

	[Fact]
	public void ShopSellsForCoinsAndCashPurchasesAreUnpaid()
	{
		SeenToday();
		Boot();
		Assert.Contains("PlayerOpensShop", Commands.Run("click Shop"));
		// Cues: oak (cash), carbon (cash or 500 coins), gold (cash or 1500 coins); then classic.
		Commands.Run("click Cues");
		Commands.Run("wait 0.1");
		// Buy 2 is the carbon cue; with 100 coins against its 500 price, the coin payment is
		// refused and the cash-or-coins dialog closes.
		Commands.Run("click Buy 2");
		Commands.Run("click Pay Coins");
		Assert.False(FOGBiller.IsBought("com.fog.cue.carbon"));
		Assert.Null(GameObject.Find("CashOrCoins"));

		PlayerStats.coins = 600;
		Commands.Run("click Buy 2");
		Commands.Run("click Pay Coins");
		Assert.True(FOGBiller.IsBought("com.fog.cue.carbon"));
		// 600 minus the 500 coin price leaves 100, and the bought cue is equipped at once.
		Assert.Equal(100, PlayerStats.coins);
		Assert.Equal("com.fog.cue.carbon", PlayerStats.equippedCue);

		Commands.Run("click Buy 3");
		// No cash purchase completes here, so the popup reports failure and the gold cue stays
		// unbought.
		Commands.Run("click Pay Cash");
		Assert.Contains("PopupText: Your purchase of com.fog.cue.gold was not successful", Show());
		Assert.False(FOGBiller.IsBought("com.fog.cue.gold"));

		Commands.Run("click Page Forward");
		Commands.Run("wait 0.1");
		// The next page starts with the classic cue; equipping it replaces carbon.
		Commands.Run("click Equip 1");
		Assert.Equal("com.fog.cue.classic", PlayerStats.equippedCue);
		Commands.Run("click Restore");
		Assert.Contains("PopupText: Your transactions were restored", Show());
	}

	[Fact]
	public void TestCompletedPurchasesTakeEffect()
	{
		SeenToday();
		Boot();
		Commands.Run("click Shop");
		Commands.Run("wait 0.1");
		// The hook completes a store purchase directly: 500 coins on top of the starting 100 gives
		// 600.
		Unibiller.TestCompletePurchase("com.fog.coins500");
		Assert.Equal(600, PlayerStats.coins);
		Unibiller.TestCompletePurchase(FOGBiller.NON_CONSUMABLE_NO_ADS);
		// The no-ads purchase takes effect a frame later and removes both the No Ads button and
		// the ad slot.
		Commands.Run("wait 0.1");
		Assert.Null(GameObject.Find("No Ads"));
		Assert.Null(GameObject.Find("MG Ad"));

		// After the chat pack purchase, a practice game started from the menu shows the object
		// named "Rack them up again!" one second in.
		Unibiller.TestCompletePurchase("com.fog.chatpack.banter");
		Commands.Run("click Close Shop");
		Commands.Run("click Practice");
		Commands.Run("wait 1");
		Assert.True(GameObject.Find("Rack them up again!"));
	}

	static ExitGames.Client.Photon.Hashtable Stats(string name)
	{
		// The remote player's stats are three games with two wins and one loss, plus classic
		// equipment. Key spelling, including the spaces in EQUIP FELT and EQUIP FRAME beside
		// EQUIP_CUE, is part of what is sent.
		ExitGames.Client.Photon.Hashtable stats = new ExitGames.Client.Photon.Hashtable();
		stats.Add("PLAYER_NAME", name);
		stats.Add("GAMES", 3);
		stats.Add("LOSSES", 1);
		stats.Add("WINS", 2);
		stats.Add("STREAK", 1);
		stats.Add("LEVEL", 1);
		stats.Add("EQUIP_CUE", "com.fog.cue.classic");
		stats.Add("EQUIP FELT", "com.fog.tablefelt.classic");
		stats.Add("EQUIP FRAME", "com.fog.tabletrim.classic");
		return stats;
	}

	[Fact]
	public void QuickChatShowsLinesBothWaysWithAHumanOpponent()
	{
		Boot();
		Commands.Run("click Quick Match");
		Commands.Run("wait 1");
		// One second into a quick match, the fake remote player arrives and sends its stats. Six
		// seconds lets the match start before the chat opens.
		Photon.RemotePlayer.Arrive("Bob");
		Photon.RemotePlayer.SendRPC("PlayerStatsReceived", Stats("Bob"));
		Commands.Run("wait 6");
		Commands.Run("click Chat");
		Commands.Run("wait 1");
		Commands.Run("click Nice shot!");
		Assert.Contains("MyBubble: Nice shot!", Show());
		// Sending a line shows it in the local bubble and puts a ReceiveChatMessage RPC carrying
		// that text in the remote player's outbox.
		Assert.Contains(Photon.RemotePlayer.Outbox, rpc => rpc.Key == "ReceiveChatMessage" && (string)rpc.Value[0] == "Nice shot!");

		Photon.RemotePlayer.SendRPC("ReceiveChatMessage", "Good game!");
		Assert.Contains("OpponentBubble: Good game!", Show());
		// An incoming line shows in the opponent's bubble and plays the Chat clip.
		Assert.True(Playing(Menu.Chat));
	}

	[Fact]
	public void NoAdIsServedSoTheDefaultAdShowsAndLinksOpen()
	{
		Boot();
		// With no ad served, the ad slot shows Global's default ad texture and no video ad is
		// flagged.
		Assert.Same(Global.myInstance.defaultAd, GameObject.Find("MG Ad").GetComponent<Image>().sprite.texture);
		Assert.False(Global.hasVideoAd);
		// The three clicks' outputs are joined so one string can be searched for each opened link.
		string opened = Commands.Run("click MG Ad") + Commands.Run("click More Games") + Commands.Run("click More Apps");
		Assert.Contains("OpenURL: http://games.example", opened);
		Assert.Contains("OpenURL: " + Global.APPSTORE_GOOGLE, opened);

		// No interstitial: leaving the lobby goes on at once.
		bool exited = false;
		// With no interstitial, OnAdExit must fire straight away on leaving the lobby, and the
		// game clock must be back at normal speed.
		Global.myInstance.OnAdExit = delegate { exited = true; };
		Commands.Run("click Quick Match");
		Commands.Run("wait 1");
		Commands.Run("click Lobby Back");
		Assert.True(exited);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CloudSaveComesBackUnchanged()
	{
		Boot();
		ISavedGameMetadata opened = null;
		byte[] loaded = null;
		// The callbacks capture the opened metadata and the loaded bytes so save and load can be
		// chained. The test relies on OpenSavedGame calling back before it returns, since opened
		// is used on the next lines.
		Global.myInstance.OnGameOpen = delegate (SavedGameRequestStatus status, ISavedGameMetadata game) { opened = game; };
		Global.myInstance.OnGameLoad = delegate (SavedGameRequestStatus status, byte[] data) { loaded = data; };
		Global.OpenSavedGame("profile");
		byte[] saved = Global.SaveDataToByteArray(new[] { "com.fog.cue.gold" });
		Texture2D shot = Global.getScreenshot();
		// The screenshot stored with the save covers the whole screen.
		Assert.Equal(new Vector2(Screen.width, Screen.height), new Vector2(shot.width, shot.height));
		Global.SaveGame(opened, saved, TimeSpan.FromMinutes(5), shot);
		Assert.Contains("PopupText: Game saved!", Show());
		Global.LoadGameData(opened);
		// The bytes loaded back must equal the bytes saved, element for element.
		Assert.Equal(saved, loaded);
		Assert.Contains("PopupText: Game loaded!", Show());
	}

	[Fact]
	public void NotificationShowsAsAPopupWithItsSound()
	{
		Boot();
		// The delivered notification's text becomes a popup, and the popup's audio plays the same
		// clip the chat uses.
		OneSignal.TestDeliver("Your table is ready", null, true);
		Assert.Contains("PopupText: Your table is ready", Show());
		FOGPopup popup = Object.FindObjectOfType<FOGPopup>();
		Assert.True(popup.audio.isPlaying);
		Assert.Same(Menu.Chat, popup.audio.clip);
	}
}
