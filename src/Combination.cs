using System.Collections.Generic;

//This is a class that contains for cards evaluation 

public class Combination
{
    public List<Card[]> comb;
    public List<int> trick;
    public List<float> scoreComb;
    public Card[] maximumScoreComb;

    //function to evaluate the best combination to eat for scoring
    public void setMaximumScoreComb()
    {
        // Starts below any card total, so the first combination always wins at least once. On ties
        // the earliest combination is kept. An empty comb leaves the field unchanged.
        float maxScore = -10.0f;        //min possible score according to the cards
        foreach(Card[] c in this.comb)
        {
            if(GUtils.getScoreCards(c) > maxScore)
            {
                maxScore = GUtils.getScoreCards(c);
                this.maximumScoreComb = c;
            }
        }

    }
}
