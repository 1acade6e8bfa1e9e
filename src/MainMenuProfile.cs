/*
 * Each frame copies the player's name, coins, level and XP bar scale from PlayerStats into the UI
 * and picks a coin icon by balance.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuProfile : MonoBehaviour {
	
	public Text name;
	public Text coins;
	public Text level;
	
	public RectTransform xpBar;

	public Image coinsImage;

	public Sprite coinsL;
	public Sprite coinsML;
	public Sprite coinsM;
	public Sprite coinsMH;
	public Sprite coinsH;

	private void Start ()
	{
	}
	
	private void Update ()
	{
		name.text = PlayerStats.playerName;
		coins.text = PlayerStats.coins.ToString();
		level.text = PlayerStats.level.ToString();

		xpBar.localScale = new Vector3(FOGGame.XPForLevel(PlayerStats.xp), 1, 1);

		// Thresholds are exclusive upper limits: 49 coins uses coinsL, 75 uses coinsML, 2000 uses
		// coinsMH and 10000 uses coinsH.
		if (PlayerStats.coins < 50)
		{
			coinsImage.sprite = coinsL;
		} 
		else if (PlayerStats.coins < 100)
		{
			coinsImage.sprite = coinsML;
		}
		else if (PlayerStats.coins < 2000)
		{
			coinsImage.sprite = coinsM;
		}
		else if (PlayerStats.coins < 10000)
		{
			coinsImage.sprite = coinsMH;
		}
		else
		{
			coinsImage.sprite = coinsH;
		}
	}
}
