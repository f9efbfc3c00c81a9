/*
 * Represents one playing card as a sprite. On start it derives a name, a primiera weight and a
 * ranking weight from its suit and value. Each frame it draws either its face from the shared
 * CardsSource grid or the common back. Movement and rotation run as coroutines started through
 * move and rotateFlip, each guarded by a busy flag, so a request made during an animation is
 * ignored; Deck issues these requests every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Card : MonoBehaviour
{

    private CardsSource cardsSource;

    public int suit, value;

    public bool isFlipped, isMoving, isFlipping, isRotating;

    public float cardScore;

    public int primieraScore;

    // Start is called before the first frame update
    void Start()
    {
        cardsSource = FindObjectOfType<CardsSource>();

        setCardScore();

        // The name is the value plus one followed by a word for the suit, so suit 0 value 0
        // becomes "1 bastoni".
        switch (suit)
        {
            case (0):
                name = (value + 1) + " bastoni";
                break;
            case (1):
                name = (value + 1) + " spade";
                break;
            case (2):
                name = (value + 1) + " coppe";
                break;
            case (3):
                name = (value + 1) + " denari";
                break;
        }


        // Values 0 to 9 add 16, 12, 13, 14, 15, 18, 21, 10, 10 and 10 to whatever primieraScore
        // already holds, so value 6 carries the largest weight.
        switch (value)
        {
            case (0):
                primieraScore += 16;
                break;
            case (1):
                primieraScore += 12;
                break;
            case (2):
                primieraScore += 13;
                break;
            case (3):
                primieraScore += 14;
                break;
            case (4):
                primieraScore += 15;
                break;
            case (5):
                primieraScore += 18;
                break;
            case (6):
                primieraScore += 21;
                break;
            case (7):
                primieraScore += 10;
                break;
            case (8):
                primieraScore += 10;
                break;
            case (9):
                primieraScore += 10;
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

        
            // isFlipped true means face down, so the back sprite is shown.
            if (!isFlipped) {
                GetComponent<SpriteRenderer>().sprite = cardsSource.cards[suit, value];
            }
            else
            {
                GetComponent<SpriteRenderer>().sprite = cardsSource.cardBack;
            }

        

    }

    /// <summary>
    /// The ranking weight is a base of 1/21, plus 0.25 for suit 3, plus the value's primiera weight
    /// over 70. For suit 3 value 5 that is about 0.0476 + 0.25 + 0.2571 = 0.5548 before the jitter.
    /// </summary>
    void setCardScore()
    {
        cardScore = 1f / 21;
        if (suit == 3)
        {
            cardScore += 0.25f;
        }
        switch (value)
        {
            case (0):
                cardScore += 16f / 70;
                // In GameMode.mode 1 the value-0 card falls below zero: about 0.0476 + 0.2286 -
                // 2.7 ≈ -2.42 for a suit other than 3.
                if (GameMode.mode == 1)
                {
                    cardScore -= 2.7f;
                }
                break;
            case (1):
                cardScore += 12f / 70;
                break;
            case (2):
                cardScore += 13f / 70;
                break;
            case (3):
                cardScore += 14f / 70;
                break;
            case (4):
                cardScore += 15f / 70;
                break;
            case (5):
                cardScore += 18f / 70;
                break;
            case (6):
                cardScore += 21f / 70;
                break;
            case (7):
                cardScore += 10f / 70;
                break;
            case (8):
                cardScore += 10f / 70;
                break;
            case (9):
                cardScore += 10f / 70;
                break;
        }
        // Suit 3 value 6 is pinned to 1, above every other card, whose weights stay under 0.56;
        // only the jitter is added after this.
        if (value == 6 && suit == 3)
        {
            cardScore = 1;
        }
        // A small jitter taken from the card itself, so cards with equal weight rarely tie and
        // every client of an online match ranks the captures alike.
        cardScore += (suit * 10 + value) * 0.0001f - 0.002f;
    }

    /// <summary>
    /// Does nothing while a move is running, so callers may ask every frame, and a new target is
    /// taken up once the current move ends.
    /// </summary>
    public void move(Vector2 to, float interval)
    {
        if (!isMoving)
        {
            StartCoroutine(co_move(to, interval));
        }
    }

    public void rotateFlip(float angle, float interval, bool flip)
    {
        if (!isRotating)
        {
            StartCoroutine(co_rotate(angle, interval, flip));
        }

    }

    /// <summary>
    /// Eases toward the target by sin(fraction × π/2) of the elapsed time, so motion is fastest at
    /// first and slows into the target; at half the interval the card has covered about 71% of the
    /// way.
    /// </summary>
    IEnumerator co_move(Vector2 to, float interval)
    {
        isMoving = true;

        float startTime = Time.time;
        Vector2 startPos = transform.position;
        Vector2 pos = startPos;
        while (Time.time - startTime < interval)
        {
            pos = Vector3.Lerp(startPos, to, Mathf.Sin((Time.time - startTime) / interval * Mathf.PI / 2));
            transform.position = pos;
            yield return null;
        }
        // The loop can end short of the target, so the position is snapped onto it.
        transform.position = to;

        isMoving = false;
    }

    /// <summary>
    /// Turns the card to z angle over interval seconds; with flip it also adds 180 degrees about y.
    /// isFlipped switches once more than half the time has passed, when the card is edge-on, so the
    /// face swap is hidden.
    /// </summary>
    IEnumerator co_rotate(float angle, float interval, bool flip)
    {
        isRotating = true;
        if (flip)
        {
            isFlipping = flip;
        }
        float startTime = Time.time;
        bool startFlip = isFlipped;
        Quaternion startRotation = transform.rotation;
        while (Time.time - startTime < interval)
        {
            if (flip)
            {
                transform.rotation = Quaternion.Slerp(startRotation, Quaternion.Euler(startRotation.eulerAngles.x, startRotation.eulerAngles.y + 180, angle), (Time.time - startTime) / interval);
                if (Time.time - startTime > interval / 2)
                {
                    isFlipped = !startFlip;
                }
            }
            else
            {
                transform.rotation = Quaternion.Slerp(startRotation, Quaternion.Euler(startRotation.eulerAngles.x, startRotation.eulerAngles.y, angle), (Time.time - startTime) / interval);
            }
            yield return null;
        }
        if (flip)
        {
            transform.rotation = Quaternion.Euler(startRotation.eulerAngles.x, startRotation.eulerAngles.y + 180, angle);

        }
        else
        {
            // The elapsed fraction is at least 1 here and Slerp clamps it, so the card lands
            // exactly on the target rotation.
            transform.rotation = Quaternion.Slerp(startRotation, Quaternion.Euler(startRotation.eulerAngles.x, startRotation.eulerAngles.y, angle), (Time.time - startTime) / interval);
        }
        isFlipping = false;
        isRotating = false;
    }



}
