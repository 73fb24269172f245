using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Shows interstitial ads with the ids for the running platform from the settings asset. The ad
/// client shows an interstitial only once it has been loaded with a request, so one is asked
/// for at the start and again after each show.
/// </summary>
public class AdsManager : Singleton<AdsManager>
{
    [SerializeField]
    private BubbleShooterSettings settings;

    private InterstitialAd interstitial;

    private void Start()
    {
        RequestInterstitial();
    }

    /// <summary>Shows the loaded interstitial, if there is one, and asks for the next.</summary>
    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        RequestInterstitial();
    }

    private void RequestInterstitial()
    {
        string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer
            ? settings.admobInterstitialIdIOS
            : settings.admobInterstitialIdAndroid;
        interstitial = new InterstitialAd(adUnitId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }
}
