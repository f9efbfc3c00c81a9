/*
 * Button handlers here only flip or step values on the shared Settings object and on the
 * CardsSource and BackgroundSource singletons. Update then rewrites every label from those values
 * each frame, so the texts follow any change without further calls. Start looks up Settings before
 * hiding the panel, and close hands settings.getSettings() to Settings.saveSettings.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings panel (tagged SubMenu1, so menus and matches wait while it is open): music and
/// effects switches, deck and background pickers. Closing saves the settings.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    public Text cardsName;
    public Text backgroundName;
    public Text musicText;
    public Text effectsText;

    private Settings settings;

    void Start()
    {
        settings = FindObjectOfType<Settings>();
        gameObject.SetActive(false);
    }

    void Update()
    {
        cardsName.text = CardsSource.instance.cardsName;
        // background counts from zero, so index 0 shows as "Sfondo 1".
        backgroundName.text = "Sfondo " + (settings.background + 1);
        musicText.text = settings.musicOnOff ? "Musica: ON" : "Musica: OFF";
        effectsText.text = settings.effectsOnOff ? "Effetti: ON" : "Effetti: OFF";
    }

    public void open()
    {
        gameObject.SetActive(true);
    }

    public void close()
    {
        Settings.saveSettings(settings.getSettings());
        gameObject.SetActive(false);
    }

    public void switchMusic()
    {
        settings.musicOnOff = !settings.musicOnOff;
    }

    public void switchEffects()
    {
        settings.effectsOnOff = !settings.effectsOnOff;
    }

    public void nextCards()
    {
        // Only the step is passed here; cardsName is read again on the next Update, which
        // refreshes the label.
        CardsSource.instance.increaseCardSource(1);
    }

    public void previousCards()
    {
        CardsSource.instance.increaseCardSource(-1);
    }

    public void nextBackground()
    {
        BackgroundSource.instance.increaseBackground(1);
    }

    public void previousBackground()
    {
        BackgroundSource.instance.increaseBackground(-1);
    }
}
