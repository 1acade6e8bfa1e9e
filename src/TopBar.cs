using UnityEngine;

public class TopBar : MonoBehaviour {

	/// <summary>
	/// The bar, inactive until the logo is done; its FOGAnimation plays on enable.
	/// </summary>
	public FOGAnimation bar;

	public void OnAnimationFinish()
	{
		bar.gameObject.SetActive(true);
	}
}
