/*
 * Scores one candidate throw for an AI seat. notOwned holds cards in other hands, minus those
 * listed in zeroProbCards[dealer.turn]. The throw is applied to copies of the hand and table, and
 * ownScore is the value of its best capture. highestScoreForTheOpponent is the best reply any
 * notOwned card has on the resulting table, and deltaScore is their difference. scopaProbability
 * is the share of notOwned cards whose value + 1 equals the remaining table's summed value + 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NextState
{
    public float ownScore;
    public float highestScoreForTheOpponent;
    public float scopaProbability;
    public float deltaScore;

    public NextState(Hand ownHand, Card throwCard, DealerSingle2vs2 dealer, List<Card>[] zeroProbCards)
    {
        List<Card> notOwned = new List<Card>();
        List<Card> owned = new List<Card>();

        //Per ogni lista trova le carte osservate
        #region
        foreach (Hand h in dealer.hand)
        {
            if (h != ownHand)
                notOwned.AddRange(h.cards);
            else
                owned.AddRange(h.cards);

        }

        foreach (Deck score in dealer.score)
        {
            owned.AddRange(score.cards);
        }
        #endregion

        foreach (Card card in zeroProbCards[dealer.turn])
        {
            if (notOwned.Contains(card))
                notOwned.Remove(card);
        }

        //Valuta la mossa corrente
        Combination eval = GUtils.evaluateTrick(dealer.table.cards, throwCard);

        Hand subHand = new Hand();
        Hand subTable = new Hand();

        subHand.cards = new List<Card>();
        subTable.cards = new List<Card>();

        subHand.cards.AddRange(ownHand.cards);
        subTable.cards.AddRange(dealer.table.cards);

        //Toglie l'elemento della mossa corrente (finale)
        subHand.cards.Remove(throwCard);

        //Aggiunge l'elemento della mossa corrente (finale)
        subTable.cards.Add(throwCard);

        //Calcolo lo score della mossa corrente
        if (eval.maximumScoreComb == null)
        {
            ownScore = 0;
        }
        else
        {
            ownScore = GUtils.getScoreCards(eval.maximumScoreComb);

            foreach (Card card in eval.maximumScoreComb)
            {
                owned.Add(card);
                subTable.cards.Remove(card);
            }
        }

        //Calcolo probabile punteggio dell'avversario
        List<float> calcOpponentScoresList = new List<float>();

        foreach (Card card in notOwned)
        {
            Combination subEval = GUtils.evaluateTrick(subTable.cards, card);

            if (subEval.maximumScoreComb != null)
            {
                float opponentScore = GUtils.getScoreCards(subEval.maximumScoreComb);

                if (subEval.maximumScoreComb.Length - 1 == subTable.cards.Count)
                {
                    // In mode 1 no scopa is added when the reply card has value 0; co_submitTrick
                    // applies the same rule.
                    if(GameMode.mode != 1 || card.value != 0)
                        opponentScore += 1;
                }

                // The small random addition keeps candidate throws with equal replies from tying
                // in deltaScore.
                calcOpponentScoresList.Add(opponentScore + UnityEngine.Random.Range(0.005f, 0.01f));
            }
        }

        if (calcOpponentScoresList.Count > 0)
            highestScoreForTheOpponent = calcOpponentScoresList.Max();
        else
            highestScoreForTheOpponent = 0f;
        deltaScore = ownScore - highestScoreForTheOpponent;

        //Calcolo probabilità di fare scopa
        int deckSum = 0;

        // A table left with cards of value 2 and 3 sums to 3 + 4 = 7, so only notOwned cards of
        // value 6 match.
        foreach (Card card in subTable.cards)
            deckSum += (card.value + 1);

        int matchNum = 0;

        foreach (Card card in notOwned)
        {
            if ((card.value + 1) == deckSum)
                matchNum++;
        }


        // A value-0 throw in mode 1 gets +∞, which puts it last in AIsingle2vs2's ascending sort.
        // An empty notOwned gives 0/0, which is NaN.
        if (throwCard.value != 0 || GameMode.mode != 1)
            scopaProbability = ((float)matchNum / notOwned.Count) + UnityEngine.Random.Range(0f, 0.0001f);
        else
            scopaProbability = float.PositiveInfinity;
    }
}
