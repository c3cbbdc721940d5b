/*
 * Pans the camera by dragging, using the first touch on Android or iOS and the left mouse button
 * elsewhere. On the first pressed frame it records the pointer and camera positions. While
 * pressed, it places the camera at that recorded position minus the pointer's movement, converted
 * to viewport units and scaled by `panSpeed`.
 */
using UnityEngine;

public class CameraInputMover : MonoBehaviour
{
    public float panSpeed = 1f;

    private Vector3 mouseOrigin;
    private bool isPanning;
    private bool touchPressed;
    private Vector3 cameraOrigin;

    private void Update()
    {
        Vector3 pressedPosition = Vector3.zero;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchPressed = true;
                }
            }
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    touchPressed = false;
                }
            }
            // On mobile the pointer position is read only while a touch exists; otherwise it stays
            // zero for this frame.
            if (Input.touchCount > 0)
                pressedPosition = Input.GetTouch(0).position;
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchPressed = true;
            }
            if (Input.GetMouseButtonUp(0))
            {
                touchPressed = false;
            }

            pressedPosition = Input.mousePosition;
        }

        if (touchPressed)
        {
            // Origins are captured only once per press, so the offset is always measured from
            // where the drag began.
            if (!isPanning)
            {
                mouseOrigin = pressedPosition;
                cameraOrigin = transform.position;
                isPanning = true;
            }
        }
        else if (isPanning)
        {
            isPanning = false;
        }

        if (isPanning)
        {
            // Moving opposite to the drag keeps the content under the finger. E.g. a 192 px drag
            // to the right on a 1920 px wide full-screen camera is 0.1 viewport, so the camera
            // moves 0.1 × panSpeed to the left of its origin.
            Vector3 difference = -Camera.main.ScreenToViewportPoint(pressedPosition - mouseOrigin) * panSpeed;
            transform.position = cameraOrigin + difference;
        }
    }
}
