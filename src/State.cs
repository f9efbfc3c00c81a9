/*
 * Pairs a table card list with one hand list per seat. The lists are stored, not copied.
 */
using System.Collections.Generic;
using UnityEngine;

public class State
{
    public List<Card> table;
    public List<List<Card>> hand;
    
    public State(List<Card> table, List<List<Card>> hand)
    {
        this.table = table;
        this.hand = hand;
    }
}
