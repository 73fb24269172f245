using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Shows interstitial ads with the ids for the running platform from the settings asset.
/// </summary>
public class AdsManager : Singleton<AdsManager>
{
    [SerializeField]
    private BubbleShooterSettings settings;

    public void ShowInterstitial()
    {
        string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer
            ? settings.admobInterstitialIdIOS
            : settings.admobInterstitialIdAndroid;
        new InterstitialAd(adUnitId).Show();
    }
}
