using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A node in the search. Score is cumulative from the root and counts from the root player's team:
/// positive when the root player or their partner captures, negative when an opponent does.
/// </summary>
public class Node
{
    public State state;
    public Node parent;
    public List<Node> children = new List<Node>();

    public int playerNum;
    public int rootPlayerNum;
    public float score;

    public Node() { }

    public void setRootNode(List<Card> table, List<List<Card>> hand, int playerNum)
    {
        state = new State(table, hand);
        parent = null;
        this.playerNum = playerNum;
        rootPlayerNum = playerNum;
        this.score = 0;
    }

    /// <summary>
    /// The root moves as its own player. Every deeper node moves as the next seat, because the
    /// player number stored in a child is the one who just played.
    /// </summary>
    public List<Node> generateChildren()
    {
        int num;
        if (parent != null)
            num = GUtils.increaseIndex(this.playerNum, 1);
        else
            num = this.playerNum;

        for (int i = 0; i < this.state.hand[num].Count; i++)
        {
            //Aggiungi childNode[i]
            this.children.Add(new Node());

            //Inizializza il child
            this.children[this.children.Count - 1].playerNum = num;
            this.children[this.children.Count - 1].parent = this;
            this.children[this.children.Count - 1].rootPlayerNum = this.rootPlayerNum;

            //Crea le nuove liste dello stato successivo costituito dalla lista originaria più l'elemento selezionato

            #region
            List<List<Card>> totalList = new List<List<Card>>();
            // Copy of the mover's hand minus the thrown card. The other players' lists are shared
            // with the parent, not copied.
            List<Card> cardList = new List<Card>();

            //Crea la lista di carte che rappresenta lo stato successivo
            cardList.AddRange(this.state.hand[num]);
            cardList.Remove(this.state.hand[num][i]);

            //Crea la tabella aggiornata per lo stato successivo
            foreach (List<Card> list in this.state.hand)
            {
                // IndexOf finds the first equal list. This matches the loop position only while no
                // two hand lists are the same reference.
                if (this.state.hand.IndexOf(list) != num)
                    totalList.Add(list);
                else
                    totalList.Add(cardList);
            }
            #endregion

            #region
            Combination evaluatedTrick = GUtils.evaluateTrick(this.state.table, this.state.hand[num][i]);
            List<Card> subTable = new List<Card>();

            //Aggiorna il figlio corrispondente
            if (evaluatedTrick.comb.Count > 0)
            {
                //Trova le carte rimanenti sul tavolo dopo che la presa è stata scelta
                foreach (Card card in this.state.table)
                {
                    // The table left after the highest-scoring capture. Cards in that capture are
                    // removed, everything else stays.
                    if (!evaluatedTrick.maximumScoreComb.ToList().Contains(card))
                        subTable.Add(card);
                }

                //Aggiorna il punteggio del nodo figlio
                if (num == this.rootPlayerNum || num == GUtils.increaseIndex(this.rootPlayerNum, 2))
                {
                    children[children.Count - 1].score = GUtils.getScoreCards(evaluatedTrick.maximumScoreComb);
                    // Clearing the table is worth one extra point, like a scopa.
                    if (subTable.Count == 0)
                    {
                        children[children.Count - 1].score += 1f;
                    }
                }
                else
                {
                    children[children.Count - 1].score = GUtils.getScoreCards(evaluatedTrick.maximumScoreComb);
                    children[children.Count - 1].score *= -1;

                    if (subTable.Count == 0)
                    {
                        children[children.Count - 1].score -= 1f;
                    }
                }
            }
            else
            {
                //Aggiorna la tabella inserendo la carta lanciata nel caso in cui non si ottenga una presa  
                subTable.AddRange(this.state.table);
                // With no capture the thrown card stays on the table for later plies.
                subTable.Add(this.state.hand[num][i]);

                //il punteggio non varia
                children[children.Count - 1].score = 0;
            }
            #endregion

            // Adds the parent's score, so a leaf carries the total of its whole line. For example
            // +3, then -2, then +1 gives 2.
            children[children.Count - 1].score += children[children.Count - 1].parent.score;
            children[children.Count - 1].state = new State(subTable, totalList);
        }

        return this.children;
    }
}
