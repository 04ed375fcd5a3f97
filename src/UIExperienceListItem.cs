/*
 * Shows one experience's title, description and image. Update pushes all three to the UI only when
 * the displayed title differs from title, so the description and image are refreshed only together
 * with a title change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExperienceListItem : MonoBehaviour
{
    public string title;
    public string description;
    public Texture2D image;

    public Text textTitle;
    public Text textDescription;
    public RawImage imagePreview;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(textTitle.text != title)
        {
            textTitle.text = title;
            textDescription.text = description;
            imagePreview.texture = image;
        }
	}
}
