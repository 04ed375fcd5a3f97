/*
 * Drives an animated character. It can play its audio with a delay when enabled. Through inverse
 * kinematics it makes the head look toward the main camera. Wave and Speech toggle one animator
 * bool at a time, resetting every other parameter and the starting pose first.
 */
using UnityEngine;

public class PrefabCharacter : MonoBehaviour
{
    public AudioSource audioclip;
    public bool autoPlay;
    [Range(0, 4)] public float audioDelay;

    public Transform viewTarget;

    public Animator anim;

    private Vector3 defaultPosition;
    private Quaternion defaultRotation;

    public void Awake()
    {
        // Camera.main is the camera tagged MainCamera. Without one, viewTarget stays null and the
        // look-at step is skipped.
        viewTarget = Camera.main.transform;

    }

    public void Start()
    {
        // Captured in Start, after any placement applied during instantiation, so ClearAnimation
        // returns the character to that pose.
        defaultRotation = gameObject.transform.localRotation;
        defaultPosition = gameObject.transform.localPosition;
    }

    void OnEnable()
    {
        if (audioclip != null && autoPlay == true)
        {
            audioclip.PlayDelayed(audioDelay);
        }
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (viewTarget)
        {
            anim.SetLookAtPosition(viewTarget.position);
            // Weights are overall 0.9, body 0.3 and head 1.
            anim.SetLookAtWeight(0.9f, 0.3f, 1f);
        }
    }

    public void Wave()
    {
        // The new value is read before ClearAnimation resets it. A second call therefore turns
        // waving off again.
        bool active = !anim.GetBool("waving");
        ClearAnimation();
        anim.SetBool("waving", active);
    }

    public void Speech()
    {
        bool active = !anim.GetBool("speaking");
        ClearAnimation();
        anim.SetBool("speaking", active);
    }

    public void ClearAnimation()
    {
        // Every parameter is set false by name, so at most one of waving and speaking stays on
        // after Wave or Speech.
        foreach (var a in anim.parameters)
        {
            anim.SetBool(a.name, false);
        }

        gameObject.transform.localPosition = this.defaultPosition;
        gameObject.transform.localRotation = this.defaultRotation;

    }



}
