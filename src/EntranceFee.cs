/*
 * Shows an entry fee of half the multiplayer defeat prize, rounded up, and enables the pay button
 * only when the player has enough coins. OnEnable registers this component as MultiplayerManager's
 * fee, sizes the cover over the pay button unless manualResize is set, and finds the child button.
 * Update recalculates the fee and canCharge every frame. OnClick forwards to the pay button or
 * flashes a warning. CommitCharge deducts the fee from the server coin count and copies the result
 * to PlayerStats.
 */
using UnityEngine;
using UnityEngine.UI;

public class EntranceFee : MonoBehaviour {

	public bool manualResize = true;
	Text feeText;
	public bool canCharge;
	public Button payToUseButton;
	int fee;
	Button childButton;
	public GameObject cover;

	void OnEnable () {
		feeText = gameObject.GetComponentInChildren<Text>();
		if (payToUseButton) {
			if (!manualResize) {
				cover.transform.position = payToUseButton.transform.position;
				cover.GetComponent<RectTransform> ().SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, payToUseButton.GetComponent<RectTransform> ().rect.width);
				cover.GetComponent<RectTransform> ().SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, payToUseButton.GetComponent<RectTransform> ().rect.height);
			}
			childButton = GetComponentInChildren<Button>();
		}
		MultiplayerManager.instance.fee = this;
		// The fee and canCharge hold as soon as it shows, before its first Update.
		Update ();
	}

	void Update () {

		// Example: a defeatPrize of 75 gives 37.5, which rounds up to a fee of 38.
		fee = Mathf.CeilToInt(MultiplayerManager.instance.defeatPrize/2f);

		feeText.text = fee.ToString();

		if (PlayerStats.coins < fee) {
			feeText.color = Color.red;
			canCharge = false;
		} else {
			feeText.color = Color.white;
			canCharge = true;
		}

		if (payToUseButton) {
			payToUseButton.interactable = canCharge;
		}

	}

	public void OnClick() {
		if (payToUseButton) {
			if (canCharge) {
				Debug.Log ("Can Charge");
				payToUseButton.onClick.Invoke ();
			} else {
				Debug.Log ("Can't Charge!");
				FindObjectOfType<Flash> ().StartFlashing ();
			}
		}
	}

	public void OnPointerDown () {
		if (payToUseButton) {
			payToUseButton.gameObject.GetComponent<Image> ().color = payToUseButton.colors.pressedColor;
		}
	}

	public void OnPointerUp () {
		if (payToUseButton) {
			payToUseButton.gameObject.GetComponent<Image> ().color = payToUseButton.colors.normalColor;
			// Copies the sprite states of the button found in OnEnable back onto the pay button.
			payToUseButton.spriteState = childButton.spriteState;
		}
	}

	public void CommitCharge () {
		// Charges the fee from the most recent Update, which is the amount last shown to the
		// player.
		ServerController.serverController.coins -= fee;
		PlayerStats.coins = ServerController.serverController.coins;
	}
}
