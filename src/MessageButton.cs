using UnityEngine;
using UnityEngine.UI;

public class MessageButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    /// <summary>
    /// Plays a click, then passes the label text up the hierarchy to any Blah handler, such as
    /// MessengerWall.Blah.
    /// </summary>
    public void OnClick()
    {
        FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Click);
        this.SendMessageUpwards("Blah", GetComponentInChildren<Text>().text);
    }
}
