using UnityEngine;

/// <summary>
/// The player's profile, kept in PlayerPrefs. The defaults are a new player's values.
/// </summary>
public static class PlayerStats {

	public static string playerName
	{
		get { return PlayerPrefs.GetString("playerName", string.Empty); }
		set { PlayerPrefs.SetString("playerName", value); }
	}

	public static int coins
	{
		get { return PlayerPrefs.GetInt("coins", 100); }
		set { PlayerPrefs.SetInt("coins", value); }
	}

	public static int level
	{
		get { return PlayerPrefs.GetInt("level", 1); }
		set { PlayerPrefs.SetInt("level", value); }
	}

	public static int xp
	{
		get { return PlayerPrefs.GetInt("xp", 0); }
		set { PlayerPrefs.SetInt("xp", value); }
	}

	public static int numberOfGames
	{
		get { return PlayerPrefs.GetInt("numberOfGames", 0); }
		set { PlayerPrefs.SetInt("numberOfGames", value); }
	}

	public static int numberOfWins
	{
		get { return PlayerPrefs.GetInt("numberOfWins", 0); }
		set { PlayerPrefs.SetInt("numberOfWins", value); }
	}

	public static int numberOfLosses
	{
		get { return PlayerPrefs.GetInt("numberOfLosses", 0); }
		set { PlayerPrefs.SetInt("numberOfLosses", value); }
	}

	public static int currentStreak
	{
		get { return PlayerPrefs.GetInt("currentStreak", 0); }
		set { PlayerPrefs.SetInt("currentStreak", value); }
	}

	public static string equippedCue
	{
		get { return PlayerPrefs.GetString("equippedCue", "com.fog.cue.classic"); }
		set { PlayerPrefs.SetString("equippedCue", value); }
	}

	public static string equippedFelt
	{
		get { return PlayerPrefs.GetString("equippedFelt", "com.fog.tablefelt.classic"); }
		set { PlayerPrefs.SetString("equippedFelt", value); }
	}

	public static string equippedTrim
	{
		get { return PlayerPrefs.GetString("equippedTrim", "com.fog.tabletrim.classic"); }
		set { PlayerPrefs.SetString("equippedTrim", value); }
	}

	/// <summary>
	/// A short date; a new player's lies long before today, so the first start pays the daily bonus.
	/// </summary>
	public static string lastLogin
	{
		get { return PlayerPrefs.GetString("lastLogin", System.DateTime.MinValue.ToShortDateString()); }
		set { PlayerPrefs.SetString("lastLogin", value); }
	}

	/// <summary>
	/// 1 when signed in to Google Play, 0 for the default avatar, minus the chosen avatar's number otherwise.
	/// </summary>
	public static int hasGoogle
	{
		get { return PlayerPrefs.GetInt("hasGoogle", 0); }
		set { PlayerPrefs.SetInt("hasGoogle", value); }
	}

	public static bool is3D
	{
		get { return PlayerPrefs.GetInt("is3D", 0) != 0; }
	}

	/// <summary>
	/// The avatar as a Base64 PNG; empty until one is chosen.
	/// </summary>
	public static string avatarPic
	{
		get { return PlayerPrefs.GetString("avatarPic", string.Empty); }
		set { PlayerPrefs.SetString("avatarPic", value); }
	}

	public static int avatarPicWidth
	{
		get { return PlayerPrefs.GetInt("avatarPicWidth", 0); }
		set { PlayerPrefs.SetInt("avatarPicWidth", value); }
	}

	public static int avatarPicHeight
	{
		get { return PlayerPrefs.GetInt("avatarPicHeight", 0); }
		set { PlayerPrefs.SetInt("avatarPicHeight", value); }
	}
}
