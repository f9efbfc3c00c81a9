/*
 * Acts as a pile that gathers its child cards. Each frame it glides every card to the pile's
 * position and angle, turns face-up cards face down and hides a card once it lies there face down.
 * Its own renderer stands in for the stack whenever at least one card has arrived. make fills the
 * pile with one card per sheet cell, and shuffle reorders the children.
 */
using System.Collections.Generic;
using UnityEngine;

public class Deck : MonoBehaviour
{

    public List<Card> cards;

    public float animationTime;

    public GameObject card_prefab;

    public int scopa;

    private void Start()
    {
        cards = new List<Card>();
    }
    private void Update()
    {
        // Comparing only counts rebuilds the list, in child order, whenever cards join or leave.
        if (cards.Count != GetComponentsInChildren<Card>().Length)
        {
            cards.Clear();
            cards.AddRange(GetComponentsInChildren<Card>());

        }
        if (hasCard())
        {
            GetComponent<SpriteRenderer>().enabled = true;
        }
        else
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }

        foreach (Card c in cards)
        {

            if (c.transform.position != transform.position)
            {
                c.move(transform.position, animationTime);
            }

            // A card still off the pile's angle is turned, and also flipped if it is face up; an
            // aligned face-up card is flipped face down, and only an aligned face-down card is
            // hidden.
            if (Mathf.Abs(c.transform.rotation.eulerAngles.z - transform.eulerAngles.z) > 0.05)
            {

                if (c.isFlipped)
                {
                    c.rotateFlip(transform.rotation.eulerAngles.z, animationTime, false);
                }
                else
                {
                    c.rotateFlip(transform.rotation.eulerAngles.z, animationTime, true);
                }

            }
            else if (!c.isFlipped)
            {
                c.rotateFlip(transform.rotation.eulerAngles.z, animationTime, true);
            }
            else
            {
                c.GetComponent<SpriteRenderer>().enabled = false;
            }

        }

    }

    bool hasCard()
    {
        bool temp = false;
        foreach (Card c in cards)
        {
            if (c.transform.position == transform.position)
                temp = true;
        }
        return temp;
    }


    /// <summary>
    /// Draws cards at random without repeats and reattaches them in drawn order; each reparented
    /// card goes to the end of the children, so the new order is what Update reads back.
    /// </summary>
    public static void shuffle(List<Card> cards, GameObject current)
    {
        List<Card> temp = new List<Card>();
        int runs = cards.Count;



        foreach (Card c in cards)
        {
            c.transform.parent = null;
        }

        while (temp.Count < runs)
        {
            int i = Random.Range(0, cards.Count);
            temp.Add(cards[i]);
            cards.RemoveAt(i);
        }

        cards = temp;

        foreach (Card c in cards)
        {
            c.transform.parent = current.transform;
        }

    }

    public void make()
    {
        for (int ix = 0; ix < FindObjectOfType<CardsSource>().rows; ix++)
        {

            for (int iy = 0; iy < FindObjectOfType<CardsSource>().columns; iy++)
            {
                GameObject tempCard = Instantiate(card_prefab, transform);

                // The row index becomes the suit and the column index the value, matching the
                // cards[row, column] lookup in CardsSource.
                tempCard.GetComponent<Card>().suit = ix;
                tempCard.GetComponent<Card>().value = iy;
                tempCard.transform.rotation = transform.rotation;
                tempCard.GetComponent<SpriteRenderer>().enabled = false;
            }

        }
        // Calling Update here fills the list and starts the moves without waiting a frame.
        Update();
    }

    public void destroyCards()
    {
        foreach (Transform t in transform)
        {
            Destroy(t.gameObject);
        }
    }


}
