using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The daily bonus wheel: opened once a day, it spins, pays one of its prizes in coins, shows it
/// and closes.
/// </summary>
public class DailyBonus : MonoBehaviour {

	public int[] prizes = { 25, 50, 75, 100, 150, 200 };
	public RectTransform wheel;
	public Text amount;
	public float spinTime = 3f;
	public float showTime = 2f;

	private void OnEnable ()
	{
		StartCoroutine(Spin());
	}

	IEnumerator Spin()
	{
		MainMenuInterfaceManager menu = FindObjectOfType<MainMenuInterfaceManager>();
		int prize = Random.Range(0, prizes.Length);
		amount.text = string.Empty;
		menu.PlaySound(MainMenuInterfaceManager.SFX.WheelOfFortune);

		float start = Time.time;
		while (Time.time - start < spinTime)
		{
			wheel.localRotation = Quaternion.Euler(0f, 0f, -720f * (Time.time - start));
			yield return null;
		}
		// Stops with the prize's slice on top.
		wheel.localRotation = Quaternion.Euler(0f, 0f, 360f * prize / prizes.Length);

		PlayerStats.coins += prizes[prize];
		// A room joined meanwhile holds a copy of the coins, which the entrance fee writes back.
		if (ServerController.serverController)
			ServerController.serverController.coins = PlayerStats.coins;
		PlayerPrefs.Save();
		amount.text = "+" + prizes[prize];
		menu.PlaySound(MainMenuInterfaceManager.SFX.Coins);

		yield return new WaitForSeconds(showTime);
		gameObject.SetActive(false);
	}
}
