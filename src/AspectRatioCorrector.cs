using UnityEngine;

/// <summary>
/// On start, fits the camera viewport to AspectRatioTarget, adding black bars top and bottom or at
/// the sides.
/// </summary>
public class AspectRatioCorrector : MonoBehaviour
{
    public float AspectRatioTarget;

    // Use this for initialization
    void Start()
    {
        // Screen size read once. Rotating or resizing later is not followed.
        float fCurrentAspectRatio = (float)Screen.width / (float)Screen.height;
        // Above 1 the screen is wider than the target. For example a 16:9 screen with a 4:3 target
        // gives 1.78 / 1.33, about 1.33.
        float fScaleX = fCurrentAspectRatio / AspectRatioTarget;

        Camera attachedCamera = GetComponent<Camera>();

        // if scaled height is less than current height, add letterbox
        if (fScaleX < 1.0f)
        {
            Rect rect = attachedCamera.rect;

            rect.width = 1.0f;
            // The screen is taller than the target, so the height shrinks and the view is centred.
            // At 0.75 the bars are 0.125 each.
            rect.height = fScaleX;
            rect.x = 0.0f;
            rect.y = (1.0f - fScaleX) / 2.0f;
            attachedCamera.rect = rect;
        }
        else // add pillarbox
        {
            // Uses the width share that keeps the target ratio. With a scale of 1.33 the width is
            // 0.75, centred at x 0.125.
            float fScaleY = 1.0f / fScaleX;
            Rect rect = attachedCamera.rect;

            rect.width = fScaleY;
            rect.height = 1.0f;
            rect.x = (1.0f - fScaleY) / 2.0f;
            rect.y = 0.0f;
            attachedCamera.rect = rect;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
