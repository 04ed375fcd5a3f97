/*
 * Keeps one spawned button per bundle under this object, in step with GameSystem's bundle list.
 * Update rebuilds every child whenever the list size differs from the recorded count, and
 * AddBundle copies each bundle's fields into the spawned BundleSelectButton.
 */
using System.Collections.Generic;
using UnityEngine;

public class BundleButtonList : MonoBehaviour
{
    public List<Bundle> bundles;
    public int count;
    public GameObject bundleUIButton;

    // Use this for initialization
    void Start()
    {
        bundles = GameSystem.instance.bundles;
    }

	// Update is called once per frame
	void Update ()
    {

        // While the list is empty it is read again from GameSystem, because InitBundles assigns a
        // new list from GetBundles instead of filling the old one.
        if (bundles.Count == 0)
        {
            bundles = GameSystem.instance.bundles;
        }

        if (count != bundles.Count)
        {
            // An empty list never clears existing buttons. For example, with count 0 and three
            // bundles, three buttons are spawned and count becomes 3.
            if (bundles.Count > 0)
            { 
                ClearBundles();
                foreach (Bundle bundle in bundles)
                {
                    AddBundle(bundle);
                }
                count = bundles.Count;
            }

        }
    }

    public void ClearBundles()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        count = 0;
    }

    public void AddBundle( Bundle bundle )
    {
        GameObject spawned = Instantiate(bundleUIButton, transform);
        var bundleButton = spawned.GetComponent<BundleSelectButton>();

        bundleButton.title = bundle.title;
        bundleButton.subtitle = bundle.subtitle;
        bundleButton.bundleCode = bundle.code;
        bundleButton.bundleGUID = bundle.guid;
        bundleButton.isActive = bundle.active;

        // Images are looked up under Resources/EvsaVan/UI; a missing texture leaves the
        // background null.
        if (bundle.image != string.Empty)
            bundleButton.backgroundImage = Resources.Load<Texture2D>("EvsaVan/UI/" + bundle.image);

    }
}
