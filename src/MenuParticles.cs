using UnityEngine;

public class MenuParticles : MonoBehaviour {

	public GameObject myParticles;
	public GameObject myBackground;
	MainMenuInterfaceManager myMenu;

	// Use this for initialization
	void Start () {
		myMenu = FindObjectOfType<MainMenuInterfaceManager> ();
	}
	
	// Update is called once per frame
	void Update () {
		// With no menu manager in the scene the particles are left as they are.
		if (myMenu == null)
			return;
		if (myMenu.menuMode == MenuMode.InGameMenu)
		{
			if(myParticles) myParticles.SetActive(false);
		}
		else
		{
			if(myParticles) myParticles.SetActive(true);
		}
	}
}
