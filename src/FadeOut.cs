/*
 * Fades a CanvasGroup out after an optional delay, and fades it back in whenever GameSystem posts
 * a loading message, clearing that message. Alpha changes by 4 per second, so a full fade takes
 * about a quarter second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeOut : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public bool isFadeOut;
    public bool isFadeIn;
    public float autoFadeTime;
    // Use this for initialization
    void Start ()
    {
       // With a delay of zero or less, nothing fades until isFadeOut is set.
       if( autoFadeTime > 0 )
        {
            StartCoroutine( AutoFade() );
        }
	}

    IEnumerator AutoFade()
    {
        yield return new WaitForSeconds(autoFadeTime);
        isFadeOut = true;
    }

    // Update is called once per frame
    void Update ()
    {
        if (GameSystem.instance.loadingMessage != string.Empty)
        {
            isFadeIn = true;
            GameSystem.instance.loadingMessage = string.Empty;
        }

        if ( canvasGroup.alpha == 0.001f && isFadeIn )
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

		if (isFadeOut && canvasGroup.alpha > 0)
		{
			canvasGroup.alpha -= Time.deltaTime * 4f;
		}

        if (isFadeIn && canvasGroup.alpha < 1)
        {
            isFadeOut = false;
            canvasGroup.alpha += Time.deltaTime * 4f;
        }

		if (canvasGroup.alpha == 1f)
		{
            isFadeIn = false;
		}

		if (canvasGroup.alpha == 0 )
		{
            isFadeOut = false;
            isFadeIn = false;
            // Alpha is left at 0.001 rather than 0, so this branch runs only once. That same value
            // is what the fade-in check above tests before it turns input back on.
            canvasGroup.alpha = 0.001f;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

	}
}
