using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the signed-in Google Play user's picture in an Image.
/// </summary>
public class Avatar : MonoBehaviour {

	public Image avatar;

	private void Update ()
	{
		// The picture can arrive after sign-in, so this waits for it.
		Texture2D image = Social.localUser.image;
		if (!image || (avatar.sprite && avatar.sprite.texture == image))
			return;
		avatar.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
	}
}
