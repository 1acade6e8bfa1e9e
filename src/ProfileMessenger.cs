using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Quick chat: shows the player's line in their bubble and sends it to a human opponent, whose
/// lines show in the opponent's bubble.
/// </summary>
public class ProfileMessenger : MonoBehaviour {

	public Text myBubble;
	public Text opponentBubble;
	public float showTime = 3f;

	static ProfileMessenger shown;

	private void Start ()
	{
		if (gameObject == MultiplayerManager.instance.gameObject)
			return;
		shown = this;
		// Lines arrive as an RPC to the MultiplayerManager's PhotonView, so a receiver sits there.
		if (!MultiplayerManager.instance.GetComponent<ProfileMessenger>())
			MultiplayerManager.instance.gameObject.AddComponent<ProfileMessenger>();
	}

	public void ShowAndSendMessage(string message)
	{
		StartCoroutine(Show(myBubble, message));
		MultiplayerManager.instance.SendRPCToNetworkPlayer("ReceiveChatMessage", 0, message);
	}

	[PunRPC]
	void ReceiveChatMessage(string message)
	{
		// Lines that come while no chat is on screen are dropped.
		if (!shown || !shown.gameObject.activeInHierarchy)
			return;
		shown.StartCoroutine(shown.Show(shown.opponentBubble, message));
		FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Chat);
	}

	IEnumerator Show(Text bubble, string message)
	{
		bubble.text = message;
		bubble.gameObject.SetActive(true);
		yield return new WaitForSeconds(showTime);
		// A newer line keeps the bubble up.
		if (bubble.text == message)
			bubble.gameObject.SetActive(false);
	}
}
