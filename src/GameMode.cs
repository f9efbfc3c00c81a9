using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu component that picks the rules and the target score of the next match.
/// mode 0 is classic scopa; mode 1 lets an ace (value 0) take the whole table.
/// </summary>
public class GameMode : MonoBehaviour
{
    public static int mode = 0;
    public static int winScore = 11;

    void Start()
    {
        // Back at the menu, the rating popup shows once enough matches were started.
        RateMyApp rate = RateMyApp.instance;
        if (rate != null && !rate.popupNo && rate.counter >= Random.Range(rate.minRandomTimes, rate.maxRandomTimes))
        {
            rate.showRateMyApp();
        }
    }

    public void setMode(int m)
    {
        mode = m;
    }

    //starts a match against the computer played to the given points
    public void playSingle(int points)
    {
        winScore = points;
        RateMyApp.instance.increaseCounter();
        SceneManager.LoadScene(1);
    }
}
