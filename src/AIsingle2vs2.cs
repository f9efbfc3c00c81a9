/*
 * Picks the card an AI seat throws. throwCardPerfect returns the hand card at the index chosen by
 * the search tree's backPropagate. throwCardUnknownInformation scores each card with a NextState.
 * On an empty table it throws the card with the lowest scopaProbability; otherwise it throws the
 * one with the highest deltaScore. zeroProbCards is reset by aiInitialize, filled by the dealer's
 * updateAiProbs and read by NextState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class AIsingle2vs2 : MonoBehaviour
{
    private DealerSingle2vs2 dealer;
    public Tree tree;
    public List<Card>[] zeroProbCards;
    // Use this for initialization
    void Start()
    {
        dealer = FindObjectOfType<DealerSingle2vs2>();
        tree = new Tree();
    }

    public Card throwCardPerfect(Hand hand)
    {
        if (hand.cards.Count == 1)
            return hand.cards[0];
        else
            return hand.cards[this.tree.backPropagate()];
    }

    public Card throwCardUnknownInformation(Hand ownHand)
    {
        if (ownHand.cards.Count == 1)
            return ownHand.cards[0];

        List<NextState> nextStates = new List<NextState>();

        foreach (Card card in ownHand.cards)
            nextStates.Add(new NextState(ownHand, card, dealer, zeroProbCards));

        float[] scores = new float[nextStates.Count];
        float[] opponentScores = new float[nextStates.Count];

        //tiro prima con la probabilità di fare scopa (punti probabili)
        float[] scopaProbabilities = new float[nextStates.Count];

        //tiro secondo il delta score (punti probabili dell'avversario)
        float[] deltaScores = new float[nextStates.Count];

        int[] indexes = new int[nextStates.Count];
        int index = 0;
        foreach (NextState nextState in nextStates)
        {
            scores[index] = nextState.ownScore;
            opponentScores[index] = nextState.highestScoreForTheOpponent;
            scopaProbabilities[index] = nextState.scopaProbability;
            deltaScores[index] = nextState.deltaScore;
            indexes[index] = index;
            index++;
        }

        // Sorting the keys moves indexes with them, so indexes[0] is the card least likely to
        // leave a scopa. Mode-1 value-0 throws score +∞ and land last.
        if (dealer.table.cards.Count == 0)
        {
            Array.Sort(scopaProbabilities, indexes);
            Debug.Log("asd");
        }
        else
        {
            // Reversing both arrays makes the order descending. Deltas [0.5, -1, 2] give indexes
            // [2, 0, 1], so card 2 is thrown.
            Array.Sort(deltaScores, indexes);
            Array.Reverse(deltaScores);
            Array.Reverse(indexes);
        }

        return ownHand.cards[indexes[0]];
    }

    public void aiInitialize()
    {
        zeroProbCards = new List<Card>[4];

        for (int i = 0; i < zeroProbCards.Length; i++)
        {
            zeroProbCards[i] = new List<Card>();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
