using UnityEngine;

public class MainCameraRatio : MonoBehaviour
{
    /// <summary>
    /// The target screen ratio of 16:9, about 1.78.
    /// </summary>
    const float targetaspect = 16.0f / 9.0f;        //needed matrix ratio

    void Awake()
    {
    }
}
