using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Masks banned words in player names, and names the computer opponents.
/// </summary>
public static class BannedWords {

	/// <summary>
	/// The computer opponents' names; PoolAvatars holds each one's index into ChooseYourAvatar.avatars.
	/// </summary>
	public static readonly string[] PoolNames = {
		"Ace", "Bella", "Chalky", "Duke", "Eddie", "Fiona", "Gus", "Holly", "Ivan", "Jade",
		"Kit", "Lola", "Max", "Nina", "Otto", "Pip", "Queenie", "Rex", "Sally", "Tex"
	};
	public static readonly int[] PoolAvatars = {
		0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
		10, 11, 12, 13, 14, 15, 16, 17, 18, 19
	};

	static string[] words;

	/// <summary>
	/// Replaces each banned word, in any case, with as many asterisks.
	/// </summary>
	public static string checkSwearing(string text)
	{
		if (words == null)
		{
			words = Resources.Load<TextAsset>("BannedWords").text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		}
		foreach (string word in words)
		{
			text = Regex.Replace(text, Regex.Escape(word), new string('*', word.Length), RegexOptions.IgnoreCase);
		}
		return text;
	}

	public static string GetPoolName(out int avatar)
	{
		avatar = Random.Range(0, PoolNames.Length);
		return PoolNames[avatar];
	}
}
