/*
 * Supplies card artwork as a persistent singleton. It loads one sheet for the chosen deck style
 * and cuts it into a rows-by-columns grid of sprites, which Card reads as cards[suit, value]. It
 * also keeps the shared back sprite. Each frame it follows Settings.cardType and reloads the grid
 * when the style changes, while increaseCardSource steps that setting.
 */
using UnityEngine;

[DisallowMultipleComponent()]

public class CardsSource : MonoBehaviour
{

    public int cardsType;
    [HideInInspector()]
    public string cardsName;
    [HideInInspector()]
    public Sprite cardBack;
    public Sprite[,] cards;

    private Sprite cardsSheet;

    public int rows, columns;

    public const int numOfCardsType = 7;

    private int lastCardsType;

    public static CardsSource instance;


    // Start is called before the first frame update
    void Start()
    {

        DontDestroyOnLoad(this);

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        cardBack = Resources.Load<Sprite>("Textures/cards/back_classic");

        cardsName = string.Empty;
        loadCards();
    }

    // Update is called once per frame
    void Update()
    {
        // The comparison runs before cardsType is refreshed from Settings, so a changed setting is
        // loaded on the following frame.
        if (cardsType != lastCardsType)
        {
            loadCards();
        }


        cardsType = FindObjectOfType<Settings>().cardType;

    }


    void loadCards()
    {

        // Types 1 to 6 pick a named sheet, while 0 and any other number fall back to the default
        // sheet.
        switch (cardsType)
        {
            case (1):
                cardsSheet = Resources.Load<Sprite>("Textures/cards/milanesi");
                cardsName = "Milanesi";
                break;
            case (2):
                cardsSheet = Resources.Load<Sprite>("Textures/cards/piacentine");
                cardsName = "Piacentine";
                break;
            case (3):
                cardsSheet = Resources.Load<Sprite>("Textures/cards/sarde");
                cardsName = "Sarde";
                break;
            case (4):
                cardsSheet = Resources.Load<Sprite>("Textures/cards/siciliane");
                cardsName = "Siciliane";
                break;
            case (5):
                cardsSheet = Resources.Load<Sprite>("Textures/cards/bergamasche");
                cardsName = "Bergamasche";
                break;
            case (6):
                cardsSheet = Resources.Load<Sprite>("Textures/cards/trevisane");
                cardsName = "Trevisane";
                break;
            default:
                cardsSheet = Resources.Load<Sprite>("Textures/cards/napoletane");
                cardsName = "Napoletane";
                break;
        }

        lastCardsType = cardsType;




        cards = new Sprite[rows, columns];
        // texture.height / rows is integer division before the float conversion, so leftover
        // pixels are dropped: a 1001-pixel sheet with 4 rows gives 250-pixel cells.
        float h = (cardsSheet.texture.height / rows);
        float w = (cardsSheet.texture.width / columns);
        for (int column = 0; column < columns; column++)
        {
            for (int row = 0; row < rows; row++)
            {
                // Texture rects are measured from the bottom-left corner, so row 0 is the bottom
                // strip of the sheet.
                Rect r = new Rect((column * w), (row * h), w, h);
                cards[row, column] = Sprite.Create(cardsSheet.texture, r, Vector2.one / 2);
            }
        }
    }

    public void increaseCardSource(int i)
    {


        // Wraps over the 7 styles: 6 + 1 returns to 0 and 0 - 1 goes to 6.
        if (FindObjectOfType<Settings>().cardType + i == numOfCardsType)
        {
            FindObjectOfType<Settings>().cardType = 0;
        }
        else if (FindObjectOfType<Settings>().cardType + i < 0)
        {
            FindObjectOfType<Settings>().cardType = numOfCardsType - 1;
        }
        else
        {
            FindObjectOfType<Settings>().cardType += i;
        }


    }

}
