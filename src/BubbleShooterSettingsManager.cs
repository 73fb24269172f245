using UnityEngine;

/// <summary>
/// Gives the game modes their settings; both modes read the one settings asset.
/// </summary>
public class BubbleShooterSettingsManager : MonoBehaviour
{
    public static BubbleShooterSettingsManager Instance { get; private set; }

    [SerializeField]
    private BubbleShooterSettings settings;

    public BubbleShooterSettings PuzzleSettings
    {
        get { return settings; }
    }

    public BubbleShooterSettings SurvivalSettings
    {
        get { return settings; }
    }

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
