// Stands in for the web player's branding bar, which a phone does not show.
[System.Serializable]
public class BrandingBar
{
	public bool enabled;
}
