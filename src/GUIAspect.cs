/*
 * Picks one of three UI layouts (4:3, 3:2, 16:9) from the screen's width-to-height ratio and keeps
 * exactly one of them active. The ratio is checked in Awake and again every frame, so the layout
 * follows resizes and rotation. GetCurrent exposes the active layout's RectTransform.
 */
using UnityEngine;


public class GUIAspect : MonoBehaviour {

    public GameObject _4x3;
    public GameObject _3x2;
    public GameObject _16x9;

    protected MainMenuInterfaceManager ui;
    protected RectTransform current;

    public RectTransform GetCurrent()
    {
        return current;
    }

	// Use this for initialization
	void Awake () {
        ui = FindObjectOfType<MainMenuInterfaceManager>();
        CorrectAspect();
	}
	
	// Update is called once per frame
	void Update () {
        CorrectAspect();
	}

    void CorrectAspect()
    {
        // Below 1.5 the ratio is measured from 4:3 (1.333) to 3:2; at or above 1.5 it is measured
        // from 3:2 to 16:9 (1.778).
        float aspect = (float)Screen.width / (float)Screen.height;
        if (aspect < 1.5f)
        {
            _16x9.SetActive(false);

            float step = (aspect - 4f / 3f) / (1.5f - 4f / 3f);
            
            // 4:3 is kept up to about 1.45. For example, 1.4 gives step (1.4 - 1.333) / 0.167 =
            // 0.4, so 4:3. Ratios narrower than 4:3 give a negative step and also get 4:3.
            if (step < 0.7)
            {                
                _4x3.SetActive(true);
                _3x2.SetActive(false);
                current = _4x3.GetComponent<RectTransform>();
            }
            else
            {
                _3x2.SetActive(true);
                _4x3.SetActive(false);
                current = _3x2.GetComponent<RectTransform>();
            }
        }
        else
        {            
            float _16x9step = (aspect - 1.5f) / (16f / 9f - 1.5f);
            // 3:2 is kept up to about 1.58. A 16:10 screen (1.6) gives (1.6 - 1.5) / 0.278 = 0.36,
            // so it gets the 16:9 layout.
            if (_16x9step < 0.3)
            {
                _16x9.SetActive(false);
                _3x2.SetActive(true);
                current = _3x2.GetComponent<RectTransform>();
            }
            else
            {
                _16x9.SetActive(true);
                _3x2.SetActive(false);
                current = _16x9.GetComponent<RectTransform>();
            }
            _4x3.SetActive(false);
        }
    }
}
