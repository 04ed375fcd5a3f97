/*
 * Lists the active bundle's active experiences as spawned UIExperienceListItem children. The list
 * is rebuilt whenever the experience count differs from the recorded count. Each item's image
 * comes from the bundle's asset bundle, with a default texture from Resources as the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIExperienceList : MonoBehaviour
{
    public List<Experience> experiences;
    public int count;
    public GameObject experienceUIItem;

    // Use this for initialization
    void Start ()
    {
        experiences = GameSystem.instance.activeBundle.experiences;
	}
	
	// Update is called once per frame
	void Update ()
    {
		
        // While the list is empty, it is read again from the active bundle, because LoadBundle
        // assigns that bundle a new experiences list.
        if( experiences.Count == 0)
        {
            experiences = GameSystem.instance.activeBundle.experiences;
        }

        if( count != experiences.Count)
        {
            if ( experiences.Count > 0)
            { 
                ClearExperiences();

                foreach (Experience experience in experiences)
                {
                    if( experience.active )
                        AddExperience(experience);
                }

                // count includes inactive experiences that got no item, so that it matches
                // experiences.Count. For example, five experiences with two inactive give three
                // items and a count of 5.
                count = experiences.Count;
            }
        }
    }

    public void ClearExperiences()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        count = 0;
    }

    public void AddExperience(Experience experience)
    {
        GameObject spawned = Instantiate(experienceUIItem, transform);
        var experienceItem = spawned.GetComponent<UIExperienceListItem>();

        experienceItem.title = experience.title;
        experienceItem.description = experience.description;

        if (experience.image != string.Empty)
            experienceItem.image = GameSystem.instance.activeBundle.BundleResource.LoadAsset(experience.image) as Texture2D;

        // The fallback covers both an empty image name and a name that the asset bundle does not
        // contain.
        if (experienceItem.image == null)
            experienceItem.image = Resources.Load<Texture2D>("EvsaVan/UI/defaultExperinceImage");
    }

}
