using System.Collections;
using UnityEngine;

/// <summary>
/// Fades of UI panels. One call toggles: a transparent panel fades in, a visible one fades out
/// and is then deactivated.
/// </summary>
public static class UIanimation
{
    public static IEnumerator fadeGameObject(GameObject go, float interval)
    {
        CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();
        // The direction is decided at the call, so two calls in the same frame go the same way.
        bool fadeIn = canvasGroup.alpha == 0;
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            yield return null;
            t = interval > 0 ? (Time.time - startTime) / interval : 1;
            canvasGroup.alpha = fadeIn ? Mathf.Lerp(0, 1, t) : Mathf.Lerp(1, 0, t);
        }
        if (!fadeIn)
        {
            go.SetActive(false);
        }
    }
}
