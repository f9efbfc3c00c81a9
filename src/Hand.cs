using System.Collections.Generic;
using UnityEngine;

//The class that represents a group of cards on the table: there are 3 types, table,hand,bot.

public class Hand : MonoBehaviour
{
    public bool flip;                      //true if the card must be flipped, false if the card must be player scie up
    public List<Card> cards;               //the cards of the Hand
    public Vector3[]  cardsPosition;       //the array of position of the cards
    public float[] cardsRotation;          //the array of rotation of the cards
    public int row;                        //the number of rows (1 or 2)
    public int columns;                    //the number of columns
    public float width;                    //the width of the hand
    public float heigth;                   //the heigth of the hand
    public Vector2 pivot;                  //the pivot point of the hand (where every card starts to be placed, if you flip  vertical the pivot he will be (1/2;0))
    public float deltaHeigth;              //the height of a card
    public float deltaRot;                 //the rotation of a card
    public float deltaWidth;               //a free space that I can use
    public float animationTime;            //the animation-time of the movement of a card from its precedent position to the new one
    public int handType;                   //0: bothrows stay near the central vertical axe, 1: a card indicates the verse to the next index, 2: like hand and bot. 
    public string sortingLayerName;        //the name of the HandSortingLayer

    // Use this for initialization
    void Start()
    {
        cards = new List<Card>();
        cardsPosition = new Vector3[0];
        
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilds the list whenever the number of child cards changes. The order follows the
        // hierarchy, and that order drives both layout and layering.
        if(cards.Count != GetComponentsInChildren<Card>().Length)
        {
            cards.Clear();
            cards.AddRange(GetComponentsInChildren<Card>());
        }

        foreach(Card c in cards)
            c.GetComponent<SpriteRenderer>().enabled = true;

        // Layering runs before positioning. The list index becomes sortingOrder, so later cards
        // draw on top.
        setCardLayer();
        setCardPositions();
        for(int i = 0; i < cards.Count; i++)
        {
            // The 0.05 tolerance keeps a card that is already in place from starting a new move
            // every frame.
            if(Vector3.Distance(cards[i].transform.position, cardsPosition[i]) > 0.05f)
            {
                cards[i].move(cardsPosition[i],animationTime);
            }
            if(Mathf.Abs(cards[i].transform.eulerAngles.z - cardsRotation[i])>0.05)
            {
                // The card is flipped whenever its face state differs from this hand's flip
                // setting, even if the angle already matches.
                if((cards[i].isFlipped == true && flip == false) || (cards[i].isFlipped == false && flip == true))
                {
                    cards[i].rotateFlip(cardsRotation[i], animationTime, true);
                }
                else
                {
                    cards[i].rotateFlip(cardsRotation[i], animationTime, false);
                }
            }
            else
            {
                if((cards[i].isFlipped == true && flip == false) || (cards[i].isFlipped == false && flip == true))
                {
                    cards[i].rotateFlip(cardsRotation[i], animationTime, true);
                }
            }
        }
    }

    //function to set the position of the cards on the table: this function depends by the type of the card
    void setCardPositions()
    {
        // The arrays are reallocated only when the card count changes. Otherwise the earlier
        // values are overwritten in place.
        if(this.cardsPosition.Length != this.cards.Count)
        {
            this.cardsPosition = new Vector3[this.cards.Count];
            this.cardsRotation = new float[this.cards.Count];
        }
        switch(handType)
        {
        // The first half of the cards goes in one row,
        // and the second half is offset back by depth*deltaHeigth.
        case 0:
                int depth = this.cardsPosition.Length;

                for(int i = 0; i < this.cardsPosition.Length; i++)
                {
                    //condition on the index: I set different positions for the cards on the two rows
                    if(i < depth/2)
                    {
                        //I select the Y dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].y = this.transform.position.y + (-width/2 + (i+ 0.5f + columns)%columns*width/columns)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) + i*deltaHeigth*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    
                        //I select the X dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].x = this.transform.position.x + (-width/2 + (i+ 0.5f + columns)%columns*width/columns)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) + i*deltaHeigth*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    }
                    else
                    {
                        //I select the Y dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].y =  this.transform.position.y + (-width/2 + (i+ 0.5f + columns)%columns*width/columns)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) - (i*deltaHeigth - depth*deltaHeigth)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    
                        //I select the X dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].x =  this.transform.position.x + (-width/2 + (i+ 0.5f + columns)%columns*width/columns)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) - (i*deltaHeigth - depth*deltaHeigth) * Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    }
                    // Fans the cards around the centre. With 4 cards, i-depth/2 gives -2, -1, 0, 1
                    // times deltaRot.
                    this.cardsRotation[i] = this.transform.rotation.eulerAngles.z + deltaRot* (i - depth/2);     
                }
        break;
        // Like case 0, but the cards are spread evenly across width according to the card count,
        // not the column slot.
        case 1:
                depth = this.cardsPosition.Length;

                for(int i = 0; i < this.cardsPosition.Length; i++)
                {
                    //condition on the index: I set different positions for the cards on the two rows
                    if(i < depth/2)
                    {
                        //I select the Y dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].y = this.transform.position.y + (-width/2 + (i+ 0.5f)*width/this.cards.Count)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) + i*deltaHeigth*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    
                        //I select the X dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].x = this.transform.position.x + (-width/2 + (i+ 0.5f)*width/this.cards.Count)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) + i*deltaHeigth*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    }
                    else
                    {
                        //I select the Y dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].y =  this.transform.position.y + (-width/2 + (i+ 0.5f)*width/this.cards.Count)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) - (i*deltaHeigth - depth*deltaHeigth)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    
                        //I select the X dimension of the frame to be inside the table boundaries
                        this.cardsPosition[i].x =  this.transform.position.x + (-width/2 + (i+ 0.5f)*width/this.cards.Count)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad) - (i*deltaHeigth - depth*deltaHeigth) * Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                    }
                    this.cardsRotation[i] = this.transform.rotation.eulerAngles.z + deltaRot* (i - depth/2);     
                }
        break;
        case 2:
                //if I have a cards.Count <= columns the cards are placed in only one row, else on more than one (the other cases are not used in this game)
                if(this.cards.Count <= this.columns)
                {
                    // While the cards fit in one row, the row width grows with the count. For
                    // example, 3 cards give 3*deltaWidth.
                    float newFixedWidth = deltaWidth*this.cards.Count;

                    for(int i = 0; i < this.cardsPosition.Length; i++)
                    {
                        this.cardsPosition[i].x = this.transform.position.x + (-newFixedWidth/2 + (i+ 0.5f )*newFixedWidth/this.cards.Count)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                        this.cardsPosition[i].y = this.transform.position.y + (-newFixedWidth/2 + (i+ 0.5f)*newFixedWidth/this.cards.Count)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                        this.cardsRotation[i] = this.transform.rotation.eulerAngles.z;
                    }
                }
                else
                {
                    // With more cards than columns, the width is fixed to columns*deltaWidth.
                    // i/columns picks the row, which is shifted by half the height per row.
                    float newFixedWidth = deltaWidth*this.columns;

                    for(int i = 0; i < this.cardsPosition.Length; i++)
                    {
                        this.cardsPosition[i].x = this.transform.position.x + (-newFixedWidth/2 + (i+ 0.5f + columns)%columns*newFixedWidth/columns)*Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                        this.cardsPosition[i].y = this.transform.position.y + (-newFixedWidth/2 + (i+ 0.5f + columns)%columns*newFixedWidth/columns)*Mathf.Sin(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad)  + (- heigth/2*(i/columns) + (pivot.y / 2) *heigth) *Mathf.Cos(this.transform.rotation.eulerAngles.z*Mathf.Deg2Rad);
                        this.cardsRotation[i] = this.transform.rotation.eulerAngles.z;
                    }
                }
        break;
        }
    
    }

    //function to set the sorting layer of the cards
    void setCardLayer()
    {
        for(int i = 0; i < this.cards.Count; i++)
        {
            // The list index becomes the draw order.
            this.cards[i].GetComponent<SpriteRenderer>().sortingOrder = i;
            this.cards[i].GetComponent<SpriteRenderer>().sortingLayerName = this.sortingLayerName;
        }
    }
}
