// Stands in for the screenshot plugin: saves what the screen shows (blank here) as PNG in a folder under the temp dir.
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
	public static IEnumerator Save(string fileName, string albumName, bool callback)
	{
		yield return new WaitForEndOfFrame();
		Texture2D screenshot = new Texture2D(Screen.width, Screen.height);
		screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenshot.Apply();
		string folder = Path.Combine(Path.GetTempPath(), albumName);
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, fileName + ".png"), screenshot.EncodeToPNG());
	}
}
