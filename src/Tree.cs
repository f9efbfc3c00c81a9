/*
 * Builds a fixed-depth game tree from the live hands and picks the root move with the best worst
 * case. Each level is a list of sibling lists, one per node above, filled by
 * Node.generateChildren. backPropagate takes the lowest score in each deepest sibling list and
 * selects the list whose lowest score is highest. It then climbs to the root's child and returns
 * its index, which matches the card's position in the moving seat's hand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tree
{
    List<List<List<Node>>> tree;

    public Tree()
    {
        tree = new List<List<List<Node>>>();
    }

    public void updateTree(Hand[] hand, Hand table, int playerNum, int n)
    {
        tree.Clear();
        tree.Add(new List<List<Node>>());
        tree[0].Add(new List<Node>());
        tree[0][0].Add(new Node());

        List<List<Card>> handList = new List<List<Card>>();
        foreach(Hand h in hand)
        {
            handList.Add(h.cards);
        }

        tree[0][0][0].setRootNode(table.cards, handList, playerNum);

        for (int i = 0; i < n; i++)
        {
            tree.Add(new List<List<Node>>());
            for (int j = 0; j < tree[i].Count; j++)
            {
                for (int k = 0; k < tree[i][j].Count; k++)
                {
                    tree[i + 1].Add(tree[i][j][k].generateChildren());
                }
            }
        }
    }

    public int backPropagate()
    {
        List<float> mins = new List<float>();
        foreach(List<Node> nodeList in tree[tree.Count - 1])
        {
            mins.Add(getmin(nodeList));
        }

        Node returnNode = tree.Last()[mins.IndexOf(mins.Max())][0];

        // Needs at least one generated level. With depth 2, the climb stops after one step.
        while(returnNode.parent != tree[0][0][0])
        {
            returnNode = returnNode.parent;
        }

        return tree[0][0][0].children.IndexOf(returnNode);
    }

    public float getmin(List<Node> list)
    {
        float minValue = float.MaxValue;
        foreach (Node node in list)
            if (node.score < minValue)
                minValue = node.score;

        return minValue;
    }

    public float getmax(List<Node> list)
    {
        float maxValue = float.MinValue;
        foreach (Node node in list)
            if (node.score > maxValue)
                maxValue = node.score;

        return maxValue;
    }
}
