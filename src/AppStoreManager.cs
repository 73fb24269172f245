using UnityEngine;

/// <summary>
/// Opens this game's page in the phone's app store.
/// </summary>
public class AppStoreManager : MonoBehaviour
{
    public static AppStoreManager Instance { get; private set; }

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

    public void OpenRatingPage()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
