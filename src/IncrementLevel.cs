using UnityEngine;
using UnityEngine.UI;

public class IncrementLevel : MonoBehaviour {

    public Text levelText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {


        // This runs once per enable. Local shows the level from XP; otherwise it appends "+".
        if (!needsUpdate) return;

        levelText.text = isLocal ? FOGGame.XPToLevel(PlayerStats.xp).ToString() : levelText.text + "+";

        needsUpdate = false;
	}

    protected bool needsUpdate;
    public bool isLocal;

    void OnEnable()
    {
        needsUpdate = true;
    }
}
