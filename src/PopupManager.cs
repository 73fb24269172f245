using UnityEngine;

/// <summary>
/// Kept across scenes by Loader; nothing calls more than Instance.
/// </summary>
public class PopupManager : MonoBehaviour
{
    public static PopupManager Instance { get; private set; }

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
}
