using UnityEngine;
using Vuforia;

public class VuforiaCameraControl : MonoBehaviour
{
    public GameObject vuforiaUI;    // uses this UI object to determine whether to hide tracking or not

    /// <summary>
    /// Pausing the renderer also hides the tracking UI, and resuming shows it again, so both stay
    /// in step.
    /// </summary>
    public void VuforiaPause(bool pause)
    {
        Debug.Log("Pausing Vuforia:" + pause);
        VuforiaRenderer.Instance.Pause(pause);
        HideTrackingUI( pause );
    }

    /// <summary>
    /// vuforiaUI must be assigned; hide set to true deactivates it.
    /// </summary>
    public void HideTrackingUI( bool hide )
    {
        Debug.Log( "hide UI:" + hide );
        vuforiaUI.SetActive(!hide);
    }

    // starts or stops the object tracker
    public void ToggleVuforiaTracking( bool pause )
    {
        Tracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (pause)
        {
            tracker.Stop();
        }
        else
        {
            tracker.Start();
        }
    }

}
