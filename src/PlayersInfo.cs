using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Names and scope of the four seats, names and scores of the two teams.
/// </summary>
public class PlayersInfo : MonoBehaviour
{
    public Text[] names;
    public Text[] scopas;
    public Text team1Name;
    public Text team2Name;
    public Text team1Score;
    public Text team2Score;

    public void setInfo(string[] playerNames, int[] playerScopas, int score1, int score2, string team1, string team2)
    {
        for (int i = 0; i < names.Length; i++)
        {
            names[i].text = playerNames[i];
            scopas[i].text = "Scope: " + playerScopas[i];
        }
        team1Name.text = team1;
        team2Name.text = team2;
        team1Score.text = score1.ToString();
        team2Score.text = score2.ToString();
    }
}
