using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match's UI layer: announces "Scopa!!!" and "Settebello!!!" for a moment.
/// </summary>
public class UI : MonoBehaviour
{
    public Text animText;
    public float animTime;

    void Start()
    {
        animText.gameObject.SetActive(false);
    }

    public void startTextAnim(string text)
    {
        StartCoroutine(co_textAnim(text));
    }

    IEnumerator co_textAnim(string text)
    {
        animText.text = text;
        animText.gameObject.SetActive(true);
        yield return new WaitForSeconds(animTime);
        // A later announcement keeps the text up for its own time.
        if (animText.text == text)
            animText.gameObject.SetActive(false);
    }
}
