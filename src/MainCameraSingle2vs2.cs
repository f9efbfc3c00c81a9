/*
 * Each frame resets every deck and every card outside submittedScore to cardScale. As a result,
 * only cards in the capture animation keep the enlarged scale co_submitTrick gives them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainCameraSingle2vs2 : MonoBehaviour
{
    public float cardScale;
    public GameObject submittedScore;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    { 
        Card[] cards = FindObjectsOfType<Card>();

        foreach (Card card in cards)
        {
            if(card.transform.parent != submittedScore.transform)
            {
                card.transform.localScale = Vector3.one * cardScale;
            }
        }

        Deck[] decks = FindObjectsOfType<Deck>();

        foreach (Deck deck in decks)
        {
            deck.transform.localScale = Vector3.one * cardScale;
        }
    }
}
