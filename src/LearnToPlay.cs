/*
 * Runs a scripted how-to-play sequence. Start rewrites each steps entry so its separator becomes a
 * line break, shows a popup, clears the prompt through OnShot, waits WAIT seconds and then calls
 * Step1. Step1 to Step5 are public; each shows the matching steps entry when the array is long
 * enough, and switches the hand, control, flash and cue animation for that stage. Update freezes
 * the cue animation at its From position once the force slider leaves zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class LearnToPlay : MonoBehaviour
{
    public Text       tutorialText;
    public Image      tutorialHand;
    public string[]   steps;
    public GameObject control;
    public GameObject flash;
    public FOGAnimation cueAnimation;
    public FOGCueForce cueForce;

    public const float WAIT = 3.5f;
    public const string SEPARATOR = "><";

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. The in-place replace means every later step
    /// shows multi-line text, so "Pull&gt;&lt;back" becomes two lines.
    /// </summary>
    private IEnumerator Start()
    {
        control.SetActive(false);
        for(int i=0;i<steps.Length;i++)
        {
            steps[i] = steps[i].Replace(SEPARATOR, "\n");
        }
        Global.Popup("How\nto\nplay", null);
        OnShot();
        yield return new WaitForSeconds(WAIT);
        Step1();
    }

    private void Update()
    {
        // The animation is disabled every frame while the slider is non-zero, even if Step3 has
        // just enabled it.
        if(cueForce && cueAnimation && cueForce.slider.value != 0)
        {
            cueAnimation.enabled = false;
            cueAnimation.GetComponent<RectTransform>().anchoredPosition = cueAnimation.From;
        }
    }

    public void Step1()
    {
        if(tutorialHand)
            tutorialHand.gameObject.SetActive(true);
        if(tutorialText)
        if(steps.Length>0)
        {
            tutorialText.text = steps[0];
        }
        if(control)
            control.SetActive(false);
        if(flash)
            flash.SetActive(false);
        if(cueAnimation)
            cueAnimation.enabled = false;
    }

    public void Step2()
    {
        if(tutorialHand)
            tutorialHand.gameObject.SetActive(false);
        if(tutorialText)
        if(steps.Length>1)
        {
            tutorialText.text = steps[1];
        }
        if(control)
            control.SetActive(false);
        if(flash)
            flash.SetActive(false);
        if(cueAnimation)
            cueAnimation.enabled = false;
    }

    public void Step3()
    {
        if(tutorialText)
        if(steps.Length>2)
        {
            tutorialText.text = steps[2];
        }
        if(control)
            control.SetActive(true);
        // Checking activeSelf avoids re-enabling an already active flash.
        if(flash && !flash.activeSelf)
            flash.SetActive(true);
        if(cueAnimation)
            cueAnimation.enabled = true;
    }

    public void Step4()
    {
        if(tutorialText)
        if(steps.Length>3)
        {
            tutorialText.text = steps[3];
        }
        if(flash && flash.activeSelf)
            flash.SetActive(false);
        if(cueAnimation)
            cueAnimation.enabled = false;
    }

    public void Step5()
    {
        if(tutorialText)
        if(steps.Length>4)
        {
            tutorialText.text = steps[4];
        }
        if(flash)
            flash.SetActive(false);
        if(cueAnimation)
            cueAnimation.enabled = false;
        
        // This needs a MainMenuInterfaceManager in the scene, because the result of
        // FindObjectOfType is used without a check.
        FindObjectOfType<MainMenuInterfaceManager>().PlaySoundXOR(MainMenuInterfaceManager.SFX.Win);
    }

    public void OnShot()
    {
        if(tutorialText)
            tutorialText.text = string.Empty;
        if(flash)
            flash.SetActive(false);
        if(cueAnimation)
            cueAnimation.enabled = false;
    }
}
