using System.IO;
using UnityEngine;
using UnityEngine.UI;

//This class manage the rating of the app

public class RateMyApp : MonoBehaviour
{
    private float animationTime;
    public static RateMyApp instance;
    private UtilizationData utilizationData;            //data saved for the user

    public int counter;                          //the number of started game of an user
    public bool popupNo;                         //if the user don't want to rate
    public int minRandomTimes;                   //randonm function parameters
    public int maxRandomTimes;                   

    // Use this for initialization
    void Start ()
    {
        //make this persistent across scenes
        DontDestroyOnLoad(this.gameObject);
        // DontDestroyOnLoad runs before the singleton check. Any later copy is destroyed, and the
        // first instance is kept.
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        // The canvas is hidden straight after loading. It is shown only through showRateMyApp.
        loadUtilizationData();          
        GetComponent<CanvasGroup>().alpha = 0;
        gameObject.SetActive(false);
    }
    
    // Update is called once per frame
    void Update ()
    {
        
    }

    //function to make appear this canvas
    public void showRateMyApp()
    {
        gameObject.SetActive(true);
        StartCoroutine(UIanimation.fadeGameObject(this.gameObject, this.animationTime));
    }

    //function to open the Play store page of the app
    public void openPlayStore()
    {
        // Opening the store page also resets the game counter.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.syraria.SimpleScopone");
        showRateMyApp();
        eraseCounter();
    }

    //save user data
    public void saveUtilizationData(UtilizationData data)
    {
        //JSON serialization to save anonymus data on the user device
        File.WriteAllText(Application.persistentDataPath + "/utilizationData.gd", JsonUtility.ToJson(data));
    }

    //load user data
    public void loadUtilizationData()
    {
        //check if the file exists
        if (File.Exists(Application.persistentDataPath + "/utilizationData.gd"))
        {
            //JSON deserialization to read data from the user device
            try
            {
                // An unreadable file falls back to defaults instead of throwing.
                utilizationData = JsonUtility.FromJson<UtilizationData>(File.ReadAllText(Application.persistentDataPath + "/utilizationData.gd"));
            }
            catch (System.Exception)
            {
                utilizationData = null;
            }
            if (utilizationData == null)
                utilizationData = new UtilizationData();
            counter = utilizationData.counter;
            popupNo = utilizationData.popupNo;
        }
        else
        {
            // On first run, a default file is written. counter and popupNo keep their field
            // values.
            UtilizationData utData = new UtilizationData();
            utData.counter = 0;
            utData.popupNo = false;
            saveUtilizationData(utData);
        }
    }

    //increase the global variable and then save the data
    public void increaseCounter()
    {
        counter++;
        // The full state is written on every increment, so the file always holds the latest count.
        UtilizationData utData = new UtilizationData();
        utData.counter = counter;
        utData.popupNo = popupNo;
        saveUtilizationData(utData);
    }

    //set to zero the count of user game numbers
    public void eraseCounter()
    {
        counter = 0;
        UtilizationData utData = new UtilizationData();
        utData.counter = counter;
        utData.popupNo = popupNo;
        saveUtilizationData(utData);
        showRateMyApp();
    }

    //click the button to cancel the rating popup forever
    public void cancelPopup()
    {
        popupNo = true;
        UtilizationData utData = new UtilizationData();
        // Declining also resets the counter to 0 and is saved before eraseCounter runs.
        utData.counter = 0;
        utData.popupNo = popupNo;
        saveUtilizationData(utData);
        showRateMyApp();
        eraseCounter();
    }
}

[System.Serializable]
public class UtilizationData
{
    public int counter;                          //the number of started game of an user
    public bool popupNo;                         //if the user don't want to rate
}            
