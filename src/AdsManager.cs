using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Shows interstitial ads with the ids for the running platform from the settings asset.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance { get; private set; }

    [SerializeField]
    private BubbleShooterSettings settings;

    private void Awake()
    {
        // The first instance survives scene loads; a later copy removes itself.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowInterstitial()
    {
        string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer
            ? settings.admobInterstitialIdIOS
            : settings.admobInterstitialIdAndroid;
        new InterstitialAd(adUnitId).Show();
    }
}
