/*
 * Starts the asynchronous load of the main-menu scene on the first Update and meanwhile shows one
 * loadingText entry per elapsed second.
 */
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public string[] loadingText;
    public Text textmesh;
    public GameObject loadingTexture;
    public static bool loadStarted = false;
    private float timer;

    void Start()
    {
            Debug.Log("Started");
    }

    System.Collections.IEnumerator Load()
    {
        Debug.Log("Starting Load...");
        yield return Application.LoadLevelAsync(MultiplayerManager.MAIN_MENU);
        Debug.Log("Loading complete");
    }

    void Update()
    {
        // loadStarted is static and only ever set here, so while it stays true later instances
        // skip the load.
        if (!loadStarted)
        {
            Debug.Log("Flag has not been set");
            loadStarted = true;
            Debug.Log("Flag has been set");
            StartCoroutine(Load());
        }
        timer += Time.deltaTime;
        // The whole seconds of timer pick the line: at 2.7 s entry 2 shows, and past the last
        // index the final entry stays.
        if ((int) timer <= loadingText.Length - 1)
        {
            textmesh.text = loadingText[(int)timer];
        }
    }
}
