using UnityEngine;

public class MainCameraRatio : MonoBehaviour
{
    /// <summary>
    /// The target screen ratio of 16:9, about 1.78.
    /// </summary>
    const float targetaspect = 16.0f / 9.0f;        //needed matrix ratio

    void Awake()
    {
        // Shrinks the camera's viewport to 16:9, leaving black bars above and below or at the
        // sides.
        float windowaspect = (float)Screen.width / Screen.height;
        float scaleheight = windowaspect / targetaspect;
        Camera camera = GetComponent<Camera>();
        Rect rect = camera.rect;
        if (scaleheight < 1.0f)
        {
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
        }
        else
        {
            float scalewidth = 1.0f / scaleheight;
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;
        }
        camera.rect = rect;
    }
}
