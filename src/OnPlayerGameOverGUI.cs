/*
 * Sets one player's game over box: OnWin shows the win or loss mark and hides the level up mark,
 * so OnLevelUp must come after it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's box on the game over screen.
/// </summary>
public class OnPlayerGameOverGUI : MonoBehaviour {

	public Image me;
	public GameObject winMark;
	public GameObject lossMark;
	public IncrementLevel levelUpMark;

	public void OnWin(bool won)
	{
		winMark.SetActive(won);
		lossMark.SetActive(!won);
		levelUpMark.gameObject.SetActive(false);
	}

	public void OnLevelUp(bool isLocal)
	{
		levelUpMark.isLocal = isLocal;
		levelUpMark.gameObject.SetActive(true);
		FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.LevelUp);
	}
}
