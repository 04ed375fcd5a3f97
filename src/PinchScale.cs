using UnityEngine;

/// <summary>
/// One finger moves the object along its local Z axis; two fingers change its uniform scale.
/// </summary>
public class PinchScale : MonoBehaviour
{
    // for allow content to be dragged and pinched up and down
    public GameObject interactiveObject;

    private Vector3 oldScale;
    private Vector3 oldPosition;
    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;

    public void Start()
    {
        oldScale = interactiveObject.transform.localScale;
        oldPosition = interactiveObject.transform.localPosition;
    }

    private void Update()
    {
        // If there is one touch on the device...
        if (Input.touchCount == 1)
        {
            // Store the touch.
            Touch touchZero = Input.GetTouch(0);

            // Find the position in the previous frame of the touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;

            // Find the magnitude of the touch position in each frame.
            float prevTouchDeltaMag = touchZeroPrevPos.magnitude;
            // The single-finger change is based on distance from the screen origin, not on drag
            // direction. Moving towards the bottom-left and moving away from it push the object in
            // opposite directions.
            float touchDeltaMag = touchZero.position.magnitude;

            // Divided by 1000. A touch that ends 100 pixels nearer the origin moves the object 0.1
            // units along Z.
            Vector3 newPos = new Vector3(0, 0, ((prevTouchDeltaMag - touchDeltaMag) / 1000));
            interactiveObject.transform.localPosition = interactiveObject.transform.localPosition - newPos;
        }

        // If there are two touches on the device...
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // A pinch that widens by 100 pixels gives -0.1, so the scale grows by 0.1 on each
            // axis.
            float zoomFactor = (prevTouchDeltaMag - touchDeltaMag) / 1000;

            // Nothing limits the scale, so it can reach zero or go negative.
            Vector3 resize = interactiveObject.transform.localScale - new Vector3(zoomFactor, zoomFactor, zoomFactor);

            interactiveObject.transform.localScale = resize;
        }

    }


    /// <summary>
    /// Returns the object to the scale and position captured in Start.
    /// </summary>
    public void Reset()
    {
        interactiveObject.transform.localScale = oldScale;
        interactiveObject.transform.localPosition = oldPosition;
    }
}
