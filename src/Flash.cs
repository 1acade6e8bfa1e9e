/*
 * Shows and hides a set of FOGAnimation flash effects as one group. They are hidden on enable,
 * started together by StartFlashing (which also plays the no-coins sound) and stopped by
 * StopFlashing or by the animation's close callback.
 */
using UnityEngine;

public class Flash : MonoBehaviour {

    public FOGAnimation[] flashes;

	/// <summary>
	/// Each time this object is enabled it hides the flashes, so they never carry over from a
	/// previous showing.
	/// </summary>
	void OnEnable()
    {
        if (flashes != null)
        {
            foreach (var f in flashes)
            {
                f.gameObject.SetActive(false);
                f.enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void StartFlashing()
    {
        if (flashes != null)
        {
            foreach (var f in flashes)
            {
                f.gameObject.SetActive(true);
                f.enabled = true;
            }
        }

        // Plays even when flashes is null.
        FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.NoCoins);
    }

    public void StopFlashing()
    {
        if (flashes != null)
        {
            foreach (var f in flashes)
            {
                f.gameObject.SetActive(false);
                f.enabled = false;
            }
        }
    }

    public void OnFOGAnimationClose()
    {
        StopFlashing();
    }
}
