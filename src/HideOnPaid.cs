using UnityEngine;

public class HideOnPaid : MonoBehaviour {

    public string paid;
    public bool ads;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // A nonzero flag hides the object; inactive objects get no Update, so it stays hidden.
        if (ads)
        {
            this.gameObject.SetActive(PlayerPrefs.GetInt("com.fog.removeads", 0) == 0);
        }
        else
        {
            this.gameObject.SetActive(PlayerPrefs.GetInt(paid, 0) == 0);
        }
	}
}
