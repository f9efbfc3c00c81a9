using System.Collections.Generic;
using UnityEngine;
using TMPro;

//The GUtils class is a class that gives support to the most important functions of the game: algorithms to evaluate the combinations of trick on the table, rules that check if groups of cards can make a scopa, card-scoreboard evaluations etc...

public class GUtils : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //algorithm to evaluate the possible combinations:
    //This function is crucial for the game, because is an algorithm that given the last card thrown and the cards on the table, evaluates all the possible captures with the thrown card. Steps:
    //1)It creates a matrix with a fix number of columns (the number of combinations depends by the max numbers of card on the table).
    //2)Then generates all the possible combinations occurring from the thrown card and its effects.
    //3)Then select the right subset of combinations (the subset is less than all the possible combinations in the Game scenario).
    //4)Finally the selected combinations of every depth are joined and returned together with their scores and the best combination.
    public static Combination evaluateTrick(List<Card> tableCards, Card thrownCard)
    {
        Combination comb = new Combination();

        // In mode 1 a thrown jack (value 0) captures the whole table. The result is one
        // combination of every table card plus the jack, marked as a trick.
        if(GameMode.mode==1 && thrownCard.value==0)      //if is double scopa and the card is a jack
        {
            List<Card> tempCombJ = new List<Card>();
            tempCombJ.AddRange(tableCards);
            tempCombJ.Add(thrownCard);

            comb.comb = new List<Card[]>();
            comb.comb.Add(tempCombJ.ToArray());

            comb.trick = new List<int>();
            comb.trick.Add(1);

            comb.scoreComb = new List<float>();
            foreach(Card[] c in comb.comb)
                comb.scoreComb.Add(GUtils.getScoreCards(c));   
            comb.setMaximumScoreComb();
            return comb;
        }

        //matrix creation
        Combination[] result = new Combination[4];  //(number of columns is the depth of the combinations)

        //initialize z dimension of the matrix
        for(int i = 0; i < result.Length; i++)
        {
            // Each depth gets its own empty lists so that the comb and trick entries at the same
            // index stay parallel.
            result[i] = new Combination();
            result[i].comb = new List<Card[]>();
            result[i].trick = new List<int>();
            result[i].scoreComb = new List<float>();
        }

        // Depth 1 pairs each table card with the thrown card. It is a trick only when the values
        // are equal.
        for(int i = 0; i < tableCards.Count; i++)
        {
            Card[] tempComb1 = new Card[2];
            tempComb1[0] = tableCards[i];
            tempComb1[1] = thrownCard;
            result[0].comb.Add(tempComb1);

            //check if is a trick
            if(thrownCard.value == tempComb1[0].value)
            {
                result[0].trick.Add(1);
            }
            else
            {
                result[0].trick.Add(0);
            }
        }

        // Depth 2 takes every unordered pair i<j. Values are stored from 0, so each gets +1 before
        // summing. For example, a thrown value 4 (counting 5) matches values 0 and 2 (1+3).
        for(int i = 0; i < tableCards.Count - 1; i++)
        {
            for(int j = i+1; j < tableCards.Count; j++)
            {
                Card[] tempComb2 = new Card[3];
                tempComb2[0] = tableCards[i];
                tempComb2[1] = tableCards[j];
                tempComb2[2] = thrownCard;
                result[1].comb.Add(tempComb2);
                
                //check if is a trick
                if(thrownCard.value+1 == (tempComb2[0].value+1) + (tempComb2[1].value+1))
                {
                    result[1].trick.Add(1);
                }
                else
                {
                    result[1].trick.Add(0);
                }
            }
        }

        // Depth 3 takes every triple i<j<k, summed the same way. With fewer than three table cards
        // the loop runs zero times.
        for(int i = 0; i < tableCards.Count - 2; i++)
        {
            for(int j = i+1; j < tableCards.Count - 1; j++)
            {
                for(int k = j+1; k < tableCards.Count; k++)
                {
                    Card[] tempComb3 = new Card[4];
                    tempComb3[0] = tableCards[i];
                    tempComb3[1] = tableCards[j];
                    tempComb3[2] = tableCards[k];
                    tempComb3[3] = thrownCard;
                    result[2].comb.Add(tempComb3);

                    //check if is a trick
                    if(thrownCard.value+1 == (tempComb3[0].value+1) + (tempComb3[1].value+1) + (tempComb3[2].value+1))
                    {
                        result[2].trick.Add(1);
                    }
                    else
                    {
                        result[2].trick.Add(0);
                    }
                }
            }
        }

        // Depth 4 is the deepest. Captures of five or more table cards are never generated.
        for(int i = 0; i < tableCards.Count - 3; i++)
        {
            for(int j = i+1; j < tableCards.Count - 2; j++)
            {
                for(int k = j+1; k < tableCards.Count - 1; k++)
                {
                    for(int l = k+1; l < tableCards.Count; l++)
                    {
                        Card[] tempComb4 = new Card[5];
                        tempComb4[0] = tableCards[i];
                        tempComb4[1] = tableCards[j];
                        tempComb4[2] = tableCards[k];
                        tempComb4[3] =  tableCards[l];
                        tempComb4[4] = thrownCard;
                        result[3].comb.Add(tempComb4);

                        //check if is a trick
                        if(thrownCard.value+1 == (tempComb4[0].value+1) + (tempComb4[1].value+1) + (tempComb4[2].value+1) + (tempComb4[3].value+1))
                        {
                            result[3].trick.Add(1);
                        }
                        else
                        {
                            result[3].trick.Add(0);
                        }
                    }
                }
            }
        }

        //select the right subset from the total number of combinations (remove the combinations with 0 in the trick list) and then union all the combination Matrix
        for(int i = 0; i < result.Length; i++)
        {
            // Comb and trick are removed at the same index to keep them parallel. The j--
            // re-checks the element that shifted into slot j.
            for(int j = 0; j < result[i].trick.Count; j++)
            {
                if(result[i].trick[j] == 0)
                {
                    result[i].comb.RemoveAt(j);
                    result[i].trick.RemoveAt(j);
                    j--;
                }
            }
        }

        // After filtering, every remaining trick entry is 1. Combinations are joined in depth
        // order, from single cards up to four cards.
        comb.comb = new List<Card[]>();
        comb.comb.AddRange(result[0].comb);
        comb.comb.AddRange(result[1].comb);
        comb.comb.AddRange(result[2].comb);
        comb.comb.AddRange(result[3].comb);

        comb.trick = new List<int>();
        comb.trick.AddRange(result[0].trick);
        comb.trick.AddRange(result[1].trick);
        comb.trick.AddRange(result[2].trick);
        comb.trick.AddRange(result[3].trick);

        // With no valid capture the lists are empty and maximumScoreComb stays null.
        comb.scoreComb = new List<float>();
        foreach(Card[] c in comb.comb)
            comb.scoreComb.Add(GUtils.getScoreCards(c));
        comb.setMaximumScoreComb();

        return comb;
    }

    /// <summary>
    /// Wraps a seat index into 0..3 for four seats. For example, i=3 and d=2 gives 5%4=1.
    /// </summary>
    public static int increaseIndex(int i,int d)
    {
        if(i+d>3)
        {
            return (i+d)%(4);            
        }
        else
        {
            return i+d;
        }
        
    }

    //Function to evaluate the partial score of cards:
    //This function has been splitted from the other function evaluateGame because was used in 'evaluateTrick' to evalute the card combinations.
    public static float getScoreCards(Card[] cardsComb)
    {
        // Plain sum of cardScore. An empty array gives 0.
        float val = 0.0f;
        foreach(Card c in cardsComb)
        {
            val += c.cardScore;
        }
            
        return val; 
    }

    //algorithm that evaluates the game at the end of all rounds and also the score of each round
    public static int[][] evaluateGame(Deck score1, Deck score2)
    {
        // Each array holds index 0 for the first deck and index 1 for the second.
        int[] scoreScopa = new int[2];        //score of the scopas
        int[] scoreCards = new int[2];        //number of cards. If there is parity nobody gets the point.
        int[] scorePrimiera = new int[2];     //score of the primiera. If there is parity nobody gets the point.
        int[] scoreSettebello = new int[2];   //score of the seven of denari. If noone gets it the point is 0.
        int[] scoreDenari = new int[2];       //number of denari. If there is parity nobody gets the point.
        int[] scorei = new int[2];            //total score of the player (scopas + settebello + 3 others).

        //SCOPA SCORE
        scoreScopa[0] = score1.scopa;
        scoreScopa[1] = score2.scopa;

        //CARDS SCORE
        scoreCards[0] = score1.cards.Count;
        scoreCards[1] = score2.cards.Count;

        //DENARI SCORE
        scoreDenari[0] = countDenari(score1);   
        scoreDenari[1] = countDenari(score2);

        //PRIMIERA SCORE
        scorePrimiera[0] = evaluatePrimiera(score1);
        scorePrimiera[1] = evaluatePrimiera(score2);

        //SETTEBELLO POINT
        if(hasSettebello(score1))
        {
            // Only one settebello exists, so at most one side gets the point. If neither has it,
            // both stay at the default 0.
            scoreSettebello[0] = 1;
            scoreSettebello[1] = 0;
        }
        else
        {
            if(hasSettebello(score2))
            {
                scoreSettebello[1] = 1;
                scoreSettebello[0] = 0;
            }
        }

        //EVALUATION of the SCORE
        scorei[0] = scoreScopa[0] + scoreSettebello[0];
        scorei[1] = scoreScopa[1] + scoreSettebello[1];
                    
        
        // A tie in cards, primiera or denari gives the point to neither player.
        if(scoreCards[0] > scoreCards[1])
        {
            scorei[0] += 1;
        }
        else if(scoreCards[1] > scoreCards[0])
        {
            scorei[1] += 1;
        }      

        if(scorePrimiera[0] > scorePrimiera[1])
        {
            scorei[0] += 1;
        }
        else if(scorePrimiera[1] > scorePrimiera[0])
        {
            scorei[1] += 1;
        }

        if(scoreDenari[0] > scoreDenari[1])
        {
            scorei[0] += 1;
        }
        else if(scoreDenari[1] > scoreDenari[0])
        {
            scorei[1] += 1;
        }

        // Callers read the result by position: scopa, cards, primiera, settebello, denari, total.
        int[][] res = new int[6][];
        res[0] = scoreScopa;
        res[1] = scoreCards;
        res[2] = scorePrimiera;
        res[3] = scoreSettebello;
        res[4] = scoreDenari;
        res[5] = scorei;

        return res;
    }

    ///count the denari cards of a player on his deck at the end of a round
    private static int countDenari(Deck score)
    {
        int count = 0;
        foreach(Card c in score.cards)
        {
            // Suit 3 is denari.
            if(c.suit == 3)
                count++;
        }
        return count;
    }

    ///evaluate the primiera of a player given his deck at the end of a round
    private static int evaluatePrimiera(Deck score)
    {
        // A suit with no cards leaves -1. A missing suit therefore lowers the sum instead of
        // adding 0.
        int denarival = -1;
        int bastonival = -1;
        int coppeval = -1;
        int spadeval = -1;

        foreach(Card c in score.cards)
        {
            switch(c.suit)
            {
                case 0:
                if(c.primieraScore > bastonival)
                    bastonival = c.primieraScore;
                break;

                case 1:
                if(c.primieraScore > spadeval)
                    spadeval = c.primieraScore;
                break;

                case 2:
                if(c.primieraScore > coppeval)
                    coppeval = c.primieraScore;
                break;

                case 3:
                if(c.primieraScore > denarival)
                    denarival = c.primieraScore;
                break;
            }
        }
        return denarival + bastonival + coppeval + spadeval;
    }

    //evaluate if a player has the settebello card on his deck at the end of a round
    private static bool hasSettebello(Deck score)
    {
        bool settebello = false;
        foreach(Card c in score.cards)
        {
            // The settebello is denari (suit 3) with value 6. Values start at 0, so value 6 is the
            // seven.
            if(c.suit == 3 && c.value == 6)
            {
                settebello = true;
            }
        }
        return settebello;
    }

    //function that returns True if at least one of the gameObject with 'tag' in the scene is ACTIVE
    public static bool isTagGroupActive(string tag)
    {
        bool status = false;

        // Returns false when no object carries the tag.
        foreach(GameObject go in GameObject.FindGameObjectsWithTag(tag))
        {
            if(go.activeSelf)
            {
                status = true;
            }
        }

        return status; 
    }
}
