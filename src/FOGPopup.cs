using UnityEngine;
using UnityEngine.UI;

public class FOGPopup : MonoBehaviour {
    public Text text;
    public GameObject popup;
    public AudioSource audio;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }
    public void Popup(string message, AudioClip sound = null) {
        // With no sound passed in, the Chat clip from MainMenuInterfaceManager is used, so one
        // must exist in the scene.
        audio.clip = sound ? sound : FindObjectOfType<MainMenuInterfaceManager>().Chat;
        print("Popup: " + message);
        text.text = message;
        popup.SetActive(true);
    }
}
