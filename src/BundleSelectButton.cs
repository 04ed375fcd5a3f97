/*
 * Shows one bundle as a button and launches it on request. Each frame Update finds and caches its
 * CanvasGroup, its RawImage and the Text components of its "Title" and "Subtitle" children, then
 * copies the public fields into them. Inactive bundles are shown at half opacity and cannot be
 * clicked.
 */
using ImaginationOverflow.UniversalDeepLinking;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Update also runs in the editor, so the text and image preview there without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class BundleSelectButton : MonoBehaviour
{
    [Header("Bundle Info")]
    public Texture2D backgroundImage;
    public string title;
    public string subtitle;
    public string bundleGUID;
    public string bundleCode;
    public bool isActive;

    private Text textTitle;
    private Text textSubtitle;
    private RawImage imageBackgroundImage;

    private CanvasGroup canvasGroup;



    // Update is called once per frame
    void Update()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        if (imageBackgroundImage == null)
        {
            imageBackgroundImage = GetComponent<RawImage>();
        }


        if (textTitle == null)
        {
            textTitle = transform.Find("Title").GetComponent<Text>();
        }

		if (textSubtitle == null)
		{
			textSubtitle = transform.Find("Subtitle").GetComponent<Text>();
		}

        if (textTitle != null)
        {
            // The title is shown in upper case and the subtitle as given.
            textTitle.text = title.ToUpper();
        }

		if (textSubtitle != null)
		{
			textSubtitle.text = subtitle;
		}


		if (imageBackgroundImage != null)
		{
            imageBackgroundImage.texture = backgroundImage;
		}

        if(!isActive)
        {
            canvasGroup.interactable = false;
            canvasGroup.alpha = 0.5f;
        }
        else
        {
            canvasGroup.interactable = true;
            canvasGroup.alpha = 1f;
        }
    }

	public void LaunchBundle()
	{
        Debug.Log("launching");

        // Loading is skipped unless the bundle is active and its code is non-empty.
        if (isActive && bundleCode != string.Empty)
        {
            
            GameSystem.instance.LoadBundle(bundleCode);
            Debug.Log(string.Format("Starting Bundle: {0}", bundleCode));
        }
            

	}
}
