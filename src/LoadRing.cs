/*
 * Animates a loading ring: each time the object is enabled, a coroutine runs every frame and, once
 * timeStep seconds have built up, puts the current ball back to normal scale and enlarges the next
 * one, wrapping to the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadRing : MonoBehaviour
{

    public GameObject[] balls;
    public float timeStep;

    private float timer;
    private int imageIndex;
    // Use this for initialization

    void OnEnable()
    {
        StartCoroutine("AnimateRing");
    }

    private IEnumerator AnimateRing()
    {
        while (true)
        {
            timer += Time.deltaTime;

            // timer and imageIndex are fields, so they keep their values across a disable and
            // re-enable; balls must hold at least one entry.
            if (timer >= timeStep)
            {
                balls[imageIndex].transform.localScale = Vector3.one;
                if (imageIndex < balls.Length - 1)
                {
                    imageIndex++;
                }
                else
                {
                    imageIndex = 0;
                }
                balls[imageIndex].transform.localScale = new Vector3(1.3f, 1.3f, 1);
                timer = 0;
            }

            yield return null;
        }
    }
}
