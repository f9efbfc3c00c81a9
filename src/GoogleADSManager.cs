/*
 * Keeps a single ad object alive across scenes. In Start, the first instance becomes the shared
 * instance, subscribes to scene events, starts the ads SDK, and requests a top banner and an
 * interstitial. Loading a scene hides or shows the banner, and unloading scene 1 or 2 shows the
 * interstitial. Closing an interstitial loads the next one.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class GoogleADSManager : MonoBehaviour
{
    private BannerView banner;
    private InterstitialAd interstitial;
    /// <summary>
    /// Set by the first instance whose Start runs. Later copies destroy themselves.
    /// </summary>
    public static GoogleADSManager instance;

    private bool justEndGame;

    private string appId = "YOUR_ADMOB_APP_ID";
    private string bannerID = "YOUR_ADMOB_BANNER_UNIT_ID";
    private string interstitialID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private string testDeviceID = "YOUR_TEST_DEVICE_ID";

    void Start()
    {
        if (instance == null)
        {
            instance = this;
            SceneManager.sceneLoaded += onSceneLoaded;
            SceneManager.sceneUnloaded += onSceneUnloaded;
        }
        else
        {
            // A duplicate leaves before subscribing, so the scene handlers are attached only once.
            Destroy(gameObject);
            return;
        }

        // Survives scene changes, so the banner, the interstitial and the scene handlers persist.
        DontDestroyOnLoad(gameObject);
        MobileAds.Initialize(appId);
        requestBannerView();
        requestInterstitial();
        justEndGame = false;
    }

    void Awake()
    {
       
    }

    public void requestBannerView()
    {
        banner = new BannerView(bannerID, AdSize.Banner, AdPosition.Top);
        AdRequest req = new AdRequest.Builder().Build();
        banner.LoadAd(req);
        banner.Show();
    }

    public void requestInterstitial()
    {
        if (interstitial != null)
        {
            // Releases the previous interstitial before it is replaced.
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(interstitialID);
        AdRequest req = new AdRequest.Builder().Build();
        interstitial.LoadAd(req);
        // Each request destroys the old ad object and builds a new one, so the close handler is
        // attached to that new object, and closing it loads the next ad.
        interstitial.OnAdClosed += HandleOnAdClosed;
     
    }

    public void showInterstitial()
    {
        // If the ad has not finished loading, nothing is shown and nothing retries.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        requestInterstitial();
    }

    public void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
       
        // The scene with build index 2 hides the banner, and every other scene shows it again.
        if (scene.buildIndex == 2)
        {
            justEndGame = true;
            banner.Hide();
        }
        else
        {
            banner.Show();
        }
    }

    public void onSceneUnloaded(Scene scene)
    {
        // Unloading scene 1 or 2 shows the interstitial. Other indices do nothing.
        switch (scene.buildIndex)
        {
            case 1:
                showInterstitial();
                break;
            case 2:
              
                showInterstitial();
                break;
        }
    }

}
