/*
 * Checks the game's rules and small components without booting the menu: XP and level maths, the
 * banned-word filter, PlayerStats defaults and persistence, shop sorting and paging, avatar
 * chunking, an alpha animation and save-data bytes. Components are built on bare GameObjects with
 * only the fields they need. Host.Frame advances frames so their per-frame code runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests : GameTest
{
	[Theory]
	[InlineData(0, 1)]
	[InlineData(100, 1)]
	[InlineData(101, 2)]
	[InlineData(251, 3)]
	public void XPToLevelNeedsEachLevelsCostExceeded(int xp, int level)
	{
		// Level costs are 100 for level 1, then 150, 200 and so on, and a level is reached only
		// when its cost is exceeded. So 100 XP is still level 1, 101 is level 2, and 251 passes
		// 100+150=250 for level 3.
		Assert.Equal(level, FOGGame.XPToLevel(xp));
	}

	[Theory]
	[InlineData(50, 0.5f)]
	[InlineData(100, 1f)]
	[InlineData(200, 2f / 3f)]
	public void XPForLevelFillsTheCurrentLevelsBar(int xp, float fill)
	{
		// The fill is progress within the current level. 50 of 100 is 0.5, and 100 of 100 is a
		// full bar while still at level 1. 200 is 100 into level 2's 150, which is two thirds.
		Assert.Equal(fill, FOGGame.XPForLevel(xp), 3);
	}

	[Fact]
	public void LevelCostGrowsByFiftyAndTheFlatScaleStepsEveryFifty()
	{
		Assert.Equal(new[] { 0, 100, 150, 200 }, new[] { 0, 1, 2, 3 }.Select(FOGGame.NonCumulativeLevelToXP));
		// The non-cumulative scale steps a level every 50 XP from 100: 99 is level 1, 100 and 149
		// are level 2, and 150 is level 3.
		Assert.Equal(new[] { 1, 2, 2, 3 }, new[] { 99, 100, 149, 150 }.Select(FOGGame.NonCumulativeXPToLevel));
		Assert.Equal(0.6f, FOGGame.NonCumulativeXPForLevel(60), 3);
		// Fill on that scale: 60 of the first 100 is 0.6, and 125 is 25 into the 100 to 150 band,
		// which is 0.5.
		Assert.Equal(0.5f, FOGGame.NonCumulativeXPForLevel(125), 3);
	}

	[Theory]
	[InlineData(6, 5, 13)]
	[InlineData(4, 5, 30)]
	public void XPAwardShrinksAgainstWeakerAndGrowsAgainstStronger(int mine, int his, int award)
	{
		// One level above the opponent earns 13 XP; one level below earns 30.
		Assert.Equal(award, FOGGame.XPAward(mine, his));
	}

	[Fact]
	public void CheckSwearingMasksBannedWordsInAnyCase()
	{
		// Matching ignores case and also finds banned words inside longer words, masking only the
		// matched letters.
		Assert.Equal("Big ****ty ****", BannedWords.checkSwearing("Big SHITty Dick"));
		Assert.Equal("Cue Master", BannedWords.checkSwearing("Cue Master"));
	}

	[Fact]
	public void NewPlayerStartsWithDefaultsAndChangesPersist()
	{
		Assert.Equal(string.Empty, PlayerStats.playerName);
		Assert.Equal(new[] { 100, 1, 0, 0 }, new[] { PlayerStats.coins, PlayerStats.level, PlayerStats.xp, PlayerStats.hasGoogle });
		Assert.Equal(new[] { "com.fog.cue.classic", "com.fog.tablefelt.classic", "com.fog.tabletrim.classic" }, new[] { PlayerStats.equippedCue, PlayerStats.equippedFelt, PlayerStats.equippedTrim });
		// A new player's last login lies before today, which lets the daily bonus show on first
		// boot.
		Assert.True(Convert.ToDateTime(PlayerStats.lastLogin) < DateTime.Today);
		Assert.Equal(string.Empty, PlayerStats.avatarPic);

		PlayerStats.playerName = "Minnie";
		PlayerStats.coins = 7;
		PlayerStats.equippedCue = "com.fog.cue.gold";
		// Saving must write the changed values to the prefs file, and the getters must still
		// return them afterwards.
		PlayerPrefs.Save();
		string saved = System.IO.File.ReadAllText(prefsFile);
		Assert.Contains("Minnie", saved);
		Assert.Contains("com.fog.cue.gold", saved);
		Assert.Equal(7, PlayerStats.coins);
	}

	static FOGBiller.BillingItem Item(string id, string cash, string coins)
	{
		return new FOGBiller.BillingItem { itemID = id, itemPriceCash = cash, itemPriceCoins = coins };
	}

	[Fact]
	public void ItemsOfTypeAreSortedByPriceWithPriceLessItemsLast()
	{
		FOGBiller biller = new GameObject("Biller").AddComponent<FOGBiller>();
		// The felt is left out by type, and the classic cue, having no prices, sorts last.
		biller.products = new[] {
			Item("com.fog.cue.classic", "", ""),
			Item("com.fog.cue.gold", "1.99", "500"),
			Item("com.fog.tablefelt.red", "0.99", "100"),
			Item("com.fog.cue.wood", "0.99", "200"),
		};
		// No store price is known, so the coin prices decide.
		Assert.Equal(new[] { "com.fog.cue.wood", "com.fog.cue.gold", "com.fog.cue.classic" }, biller.GetItemsOfType("cue").Select(b => b.itemID));
	}

	[Fact]
	public void ShopTabPagesThroughItsSlots()
	{
		FOGBiller biller = new GameObject("Biller").AddComponent<FOGBiller>();
		// Seven coin items priced 1 to 7 coins over three slots give pages 0, 1 and 2, and the
		// last page holds only coins7.
		biller.products = Enumerable.Range(1, 7).Select(i => Item("com.fog.coins" + i, "0.99", i.ToString())).ToArray();
		ShopTab tab = new GameObject("Tab").AddComponent<ShopTab>();
		tab.itemType = ShopTab.ItemType.Coins;
		tab.items = Enumerable.Range(0, 3).Select(i => Slot()).ToArray();
		tab.back = new GameObject("Back").AddComponent<Button>();
		tab.forward = new GameObject("Forward").AddComponent<Button>();
		tab.dots = new GameObject("Dots").AddComponent<DotSlider>();
		tab.dots.slider = new GameObject("Slider", typeof(RectTransform)).AddComponent<Slider>();
		tab.dots.background = new GameObject("Background").AddComponent<RectTransform>();
		tab.dots.handle = new GameObject("Handle").AddComponent<RectTransform>();
		tab.dots.dotPrefab = new GameObject("Dot").AddComponent<RectTransform>().gameObject;
		// The first frame fills page 0 and hides the back button.
		Host.Frame();
		Assert.Equal(new[] { "com.fog.coins1", "com.fog.coins2", "com.fog.coins3" }, tab.items.Select(i => i.itemID));
		Assert.False(tab.back.gameObject.activeSelf);

		tab.OnForward();
		tab.OnForward();
		tab.OnForward();
		// The expected slider value 2 means the extra forward call stays on the last page. Its two
		// empty slots hide, forward hides and back shows.
		Host.Frame();
		Assert.Equal("com.fog.coins7", tab.items[0].itemID);
		Assert.Equal(new[] { true, false, false }, tab.items.Select(i => i.gameObject.activeSelf));
		Assert.Equal(2, tab.dots.slider.value);
		Assert.False(tab.forward.gameObject.activeSelf);
		Assert.True(tab.back.gameObject.activeSelf);
	}

	static ShopItem Slot()
	{
		ShopItem item = new GameObject("Slot").AddComponent<ShopItem>();
		// Only the paging is under test, so the slots do not update themselves.
		item.enabled = false;
		item.uiItemNameText = new GameObject("Name").AddComponent<Text>();
		item.uiItemName = new GameObject("NameImage").AddComponent<Image>();
		return item;
	}

	[Fact]
	public void AvatarFloatsSplitIntoPhotonSizedChunksAndJoinBack()
	{
		float[] floats = Enumerable.Range(0, 70000).Select(i => (float)i).ToArray();
		List<float[]> chunks = ChooseYourAvatar.splitArray(floats);
		// Chunks hold at most 32767 floats. 70000 splits as 32767+32767+4466, 65534 fills exactly
		// two and 32767 exactly one, and joining restores the original order.
		Assert.Equal(new[] { 32767, 32767, 4466 }, chunks.Select(c => c.Length));
		Assert.Equal(floats, ChooseYourAvatar.joinArray(chunks));
		Assert.Equal(2, ChooseYourAvatar.splitArray(new float[65534]).Count);
		Assert.Single(ChooseYourAvatar.splitArray(new float[32767]));
		// Three floats make one colour, so 1, 0, 0 gives red.
		Assert.Equal(new[] { Color.red }, ChooseYourAvatar.FloatsToColours(new[] { 1f, 0f, 0f }));
	}

	[Fact]
	public void AnAlphaAnimationFadesInWhenPlayedForward()
	{
		Image image = new GameObject("Fade").AddComponent<Image>();
		image.color = Color.clear;
		GameStart.Ui.Animation(image.gameObject, FOGAnimation.AnimationTransform.Alpha, Vector3.zero, Vector3.one, false).Trigger();
		// Sixty frames are enough for the fade from clear to reach full alpha.
		for (int i = 0; i < 60; i++)
			Host.Frame();
		Assert.Equal(1f, image.color.a);
	}

	[Fact]
	public void SaveDataRoundTripsThroughBytes()
	{
		string[] bought = { "com.fog.removeads", "com.fog.cue.gold" };
		Assert.Equal(bought, Global.FromByteArray<string[]>(Global.SaveDataToByteArray(bought)));
		// Bytes that do not deserialize give null rather than throwing.
		Assert.Null(Global.FromByteArray<string[]>(new byte[] { 1, 2, 3 }));
	}
}
