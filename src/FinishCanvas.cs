using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score of a finished hand: each row of GUtils.evaluateGame for both teams, the match
/// totals, the hand number and the target score.
/// </summary>
public class FinishCanvas : MonoBehaviour
{
    public float fadeInterval;
    public Text[] team1;            //scopa, cards, primiera, settebello, denari, total
    public Text[] team2;
    public Text total1;
    public Text total2;
    public Text manoText;
    public Text winScoreText;

    void Start()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        gameObject.SetActive(false);
    }

    public void showFinishCanvas(int[][] result, int[] partial, int manoNumber, int winScore)
    {
        for (int i = 0; i < result.Length; i++)
        {
            team1[i].text = result[i][0].ToString();
            team2[i].text = result[i][1].ToString();
        }
        // The match totals include this hand.
        total1.text = (partial[0] + result[5][0]).ToString();
        total2.text = (partial[1] + result[5][1]).ToString();
        manoText.text = "Mano " + (manoNumber + 1);
        winScoreText.text = "Si gioca ai " + winScore;

        gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 0;
        StartCoroutine(UIanimation.fadeGameObject(gameObject, fadeInterval));
    }
}
