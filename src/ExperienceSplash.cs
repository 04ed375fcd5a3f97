using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class ExperienceSplash : MonoBehaviour
{
    public Bundle activeBundle;
    public Text title;
    public Text subtitle;
    public Text description;

    public Tracker imageTracker;
    // Use this for initialization
    void Start ()
    {
        // Needs GameSystem to have chosen an active bundle before this scene starts.
        activeBundle = GameSystem.instance.activeBundle;

        title.text = activeBundle.title;
        subtitle.text = activeBundle.subtitle;
        description.text = activeBundle.description;

        // Stops the object tracker once Vuforia has started, while the splash is shown.
        VuforiaARController.Instance.RegisterVuforiaStartedCallback( StopTracker );
    }

    public void StopTracker()
    {
        imageTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        imageTracker.Stop();

    }

    public void OnDisable()
    {
        // Restarts tracking only if StopTracker ran and stored the tracker.
        if (imageTracker != null)
        {
            imageTracker.Start();
        }
    }

    public void OnDestroy()
    {
        // The callback outlives this scene, so it is removed with the splash.
        VuforiaARController.Instance.UnregisterVuforiaStartedCallback( StopTracker );
    }
    // Update is called once per frame
    void Update ()
    {

    }
}
