using UnityEngine;

/// <summary>
/// Shows whose turn it is: one child per seat, in seat order; only the child at index turn is
/// active, and -1 shows none.
/// </summary>
public class PlayerIndicator : MonoBehaviour
{
    public int turn = -1;

    void Update()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(i == turn);
            i++;
        }
    }
}
