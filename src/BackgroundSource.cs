/*
 * Loads every sprite under Textures/Backgrounds into a persistent singleton, and each frame shows
 * on its Image the sprite at the index Settings.background holds, so changing that index anywhere
 * swaps the picture.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent()]
public class BackgroundSource : MonoBehaviour
{

    public int numOfBackgrounds;

    public Sprite[] backgroundsSprite;

    public static BackgroundSource instance;
    // Start is called before the first frame update
    void Start()
    {

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }


        backgroundsSprite = Resources.LoadAll<Sprite>("Textures/Backgrounds");

        numOfBackgrounds = backgroundsSprite.Length;

        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<Image>().sprite = backgroundsSprite[FindObjectOfType<Settings>().background];
    }

    /// <summary>
    /// Steps the stored index by i and wraps at both ends: with 5 backgrounds, 4 + 1 gives 0 and 0
    /// - 1 gives 4.
    /// </summary>
    public void increaseBackground(int i)
    {
        if (FindObjectOfType<Settings>().background + i == numOfBackgrounds)
        {
            FindObjectOfType<Settings>().background = 0;
        }
        else if (FindObjectOfType<Settings>().background + i < 0)
        {
            FindObjectOfType<Settings>().background = numOfBackgrounds - 1;
        }
        else
        {
            FindObjectOfType<Settings>().background += i;
        }
    }

}
