using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it use the specified target as the viewport rectangle.
/// Both cameras can be orthographic, and the Viewport Camera should be deeper than the Source Camera.
/// Warning: movement, rotation or scaling on both the Viewport and Source cameras is not supported!
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;

    public float fullSize = 1f;

    Camera mCam;

    void Start ()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Screen y grows upward, so the bottom-right corner gives the lower edge: corners at
            // (100, 400) and (500, 100) on a 1000x500 screen give (0.1, 0.2, 0.4, 0.6).
            Rect rect = new Rect(
                tl.x / Screen.width,
                br.y / Screen.height,
                (br.x - tl.x) / Screen.width,
                (tl.y - br.y) / Screen.height);

            // fullSize is the orthographic size used when the viewport covers the full screen
            // height.
            float size = fullSize * rect.height;

            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
