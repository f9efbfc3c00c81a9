using System.IO;
using UnityEngine;

// The class used to access to the SETTING data saved locally

[DisallowMultipleComponent]
public class Settings : MonoBehaviour
{   
    public int cardType;                          //the type of card's graphic  
    public int background;                        //the type of table's graphic
    public bool musicOnOff;                       //if the music is activated
    public bool effectsOnOff;                     //if the effects are activated
    public SettingsData data;                     //the data saved locally  

    // Use this for initialization
    void Start()
    {
        //make this persistent across scenes
        DontDestroyOnLoad(this.gameObject);

        //check if the file setting exists
        if (settingsExists())
            LoadSettings();                 //load the saved settings
        else                                
        {                                   //set the default settings
            // Defaults used on first run: music and effects on, card type 0, background 1. Only
            // data is filled here.
            data = new SettingsData();
            data.musicOnOff = true;
            data.effectsOnOff = true;      
            data.cardType = 0;
            data.background = 1;
            saveSettings(data);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //function to load saved settings
    public void LoadSettings()
    {
        //check if the file exists
        if(File.Exists(Application.persistentDataPath + "/settings.gd"))
        {
            string json = File.ReadAllText(Application.persistentDataPath + "/settings.gd");
            // An empty or unparsable file leaves the current fields unchanged.
            if(json.Length != 0)
            {
                SettingsData dt = null;
                try
                {
                    dt = JsonUtility.FromJson<SettingsData>(json);
                }
                catch (System.Exception)
                {
                    dt = null;
                }
                if(dt != null)
                {
                    this.cardType = dt.cardType;
                    this.background = dt.background;
                    this.musicOnOff = dt.musicOnOff;
                    this.effectsOnOff = dt.effectsOnOff;
                    this.data = dt;
                }
            }
        }
    }

    //function to check if this class's file exists in the local data
    public static bool settingsExists()
    {
        return File.Exists(Application.persistentDataPath + "/settings.gd");
    }
    
    //function to save locally the SETTINGS
    public static void saveSettings(SettingsData settingsData)
    {
        File.WriteAllText(Application.persistentDataPath + "/settings.gd", JsonUtility.ToJson(settingsData));
    }

    //function to get all the settings data field in an object of type SettingsData
    public SettingsData getSettings()
    {
        // Builds a new snapshot of the current fields, ready to be saved with saveSettings.
        SettingsData dt = new SettingsData();

        dt.musicOnOff = this.musicOnOff;
        dt.effectsOnOff = this.effectsOnOff;
        dt.background = this.background;
        dt.cardType = this.cardType;

        return dt;
    }
}

[System.Serializable]
public class SettingsData
{
    public int cardType;
    public int background;
    public bool musicOnOff;
    public bool effectsOnOff;             
}
