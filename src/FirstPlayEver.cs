/*
 * Drives the first-run profile panel, where the player either types a display name or signs in
 * with Google Play Games. On enable, a coroutine waits for Global.myInstance, shows the stored
 * name, hides Close while no name exists and hides the Google button on Amazon builds. NameSet
 * toggles between showing the name and editing it. SignIn drops into the same toggle while
 * authentication runs, then fills in the Google name, coins and avatar on success or returns to
 * editing on failure.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class FirstPlayEver : MonoBehaviour {

    public InputField nameField;
    public Text currentName;
    public GameObject Close;
    public GameObject Google;

    public Image Avatar;
    
    void OnEnable()
    {
        // Started by name, so it can also be stopped by name.
        StartCoroutine("StallEnable");
    }

    IEnumerator StallEnable()
    {
        while (!Global.myInstance)
            yield return null;

        currentName.text = PlayerStats.playerName;
        
        if (currentName.text == string.Empty)        
            Close.SetActive(false);
        
        // currentName starts enabled, so this first call opens the edit field filled with the
        // stored name.
        NameSet();

        if (Global.myInstance.isAmazon)
            Google.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Flips on currentName.enabled. Leaving edit mode with empty text keeps the old name;
    /// non-empty text is stored only after BannedWords.checkSwearing filters it.
    /// </summary>
    public void NameSet()
    {
        if (currentName.enabled)
        {
            nameField.gameObject.SetActive(true);
            currentName.enabled = false;
            nameField.text = PlayerStats.playerName;
        }
        else
        {
            nameField.gameObject.SetActive(false);
            currentName.enabled = true;

            if (nameField.text != string.Empty)
            {
                PlayerStats.playerName = BannedWords.checkSwearing(nameField.text);
                currentName.text = PlayerStats.playerName;
                Close.SetActive(true);
            }
        }
    }

    public void SignIn()
    {
        Google.SetActive(false);
        // The field is disabled before NameSet so that the toggle that follows cannot be edited
        // while authentication runs.
        nameField.enabled = false;
        NameSet();

        Debug.Log("Authenticate");
        PlayGamesPlatform.Instance.localUser.Authenticate((bool success) => {

            Debug.Log("Authenticate " + (success ? "succeeded" : "failed"));
            if (success)
            {
                // A successful sign-in marks the Google account and adds 100 coins on every
                // success.
                PlayerStats.hasGoogle = 1;
                PlayerStats.coins += 100;
                PlayerStats.playerName = Social.localUser.userName;
                currentName.text = PlayerStats.playerName;
                Close.SetActive(true);
                var av = Avatar.gameObject.AddComponent<Avatar>();
                av.avatar = this.Avatar;
            }
            else
            {
                nameField.enabled = true;
                NameSet();
            }
        });
    }   
}
