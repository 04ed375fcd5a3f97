/*
 * Runs the loading overlay that GameSystem finds by the name "[Loading]". Callers set isShown and
 * message. Update fades the CanvasGroup toward the matching alpha at 4 per second and copies
 * message into the text. HideOverlay hides the overlay after 2 seconds, while Hide removes it at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class LoadingOverlay : MonoBehaviour
{
    public bool isShown;
    public bool isDownloading;

    public float downloadPercentage;
    public string message;
    public Text loadingTextUI;
    public Animator loadingAnimation;
    public CanvasGroup canvasGroup;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // If the active bundle's asset bundle is already loaded, the overlay starts hidden instead
        // of fading out.
        if (GameSystem.instance.activeBundle.BundleResource != null)
            Hide();

    }

    private void Update()
    {
        if(isShown & canvasGroup.alpha < 1)
        {
            FadeIn();
        }

        if(!isShown & canvasGroup.alpha > 0)
        {
            FadeOut();
        }

        if (loadingTextUI.text != message)
            loadingTextUI.text = message;
    }

    public void FadeOut()
    {
        canvasGroup.alpha -= Time.deltaTime * 4f;
        loadingAnimation.SetBool("fading", true);

        // Raycasts and interaction are released only after alpha reaches zero.
        if (canvasGroup.alpha <= 0)
        {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }

    }

    public void FadeIn()
    {
        canvasGroup.alpha += Time.deltaTime * 4f;
        loadingAnimation.SetBool("fading", false);

        // Input is blocked from the first frame that alpha rises above zero, not only once the
        // overlay is fully opaque.
        if (canvasGroup.alpha > 0 && canvasGroup.blocksRaycasts == false)
        {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
        }
    }

    public void HideOverlay()
    {
        StartCoroutine( DelayFade() );

    }

    IEnumerator DelayFade( )
    {
        yield return new WaitForSeconds(2f);
        isShown = false;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0f;
        isShown = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }
}
