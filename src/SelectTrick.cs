using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the human choose among several captures: one button per capture, labelled with its
/// table cards. The object stays active; its panel child shows and hides.
/// </summary>
public class SelectTrick : MonoBehaviour
{
    public GameObject panel;
    public GameObject buttonPrefab;        //a Button with a child Text

    void Start()
    {
        panel.SetActive(false);
    }

    public void showSelectTrick(Combination combination)
    {
        foreach (Transform t in panel.transform)
        {
            Destroy(t.gameObject);
        }
        for (int i = 0; i < combination.comb.Count; i++)
        {
            Card[] trick = combination.comb[i];
            GameObject button = Instantiate(buttonPrefab, panel.transform);
            button.name = "Presa" + i;

            // The last card of a capture is the thrown one, the others are on the table.
            List<string> tableCards = new List<string>();
            for (int j = 0; j < trick.Length - 1; j++)
                tableCards.Add(trick[j].name);
            button.GetComponentInChildren<Text>().text = string.Join(" + ", tableCards);

            button.GetComponent<Button>().onClick.AddListener(() => trickSelected(trick));
        }
        panel.SetActive(true);
    }

    void trickSelected(Card[] trick)
    {
        panel.SetActive(false);
        DealerSingle2vs2 single = FindObjectOfType<DealerSingle2vs2>();
        if (single != null)
            single.trickSelected(trick);
        else
            FindObjectOfType<DealerMulti2vs2>().trickSelected(trick);
    }
}
