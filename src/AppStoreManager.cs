using UnityEngine;

/// <summary>
/// Opens this game's page in the phone's app store.
/// </summary>
public class AppStoreManager : Singleton<AppStoreManager>
{
    public void OpenRatingPage()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
