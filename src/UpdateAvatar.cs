/*
 * Each frame shows the local player's chosen avatar, or, when local is off, the opponent's,
 * ignoring errors.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateAvatar : MonoBehaviour {
	
	public Image avatar;
	public bool local = true;
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
		if (local)
		{
			avatar.sprite = ChooseYourAvatar.AVATAR;
		}
		else
		{
			try
			{
				avatar.sprite = MultiplayerManager.instance.opponentAvatar;
			}
			catch
			{}
		}
	}
}
