using UnityEngine;

/// <summary>
/// A manager made once by Loader and kept across scenes: the first instance is Instance and
/// survives scene loads; a later copy removes itself.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = (T)this;
        DontDestroyOnLoad(gameObject);
    }
}
