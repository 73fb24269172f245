using UnityEngine;

/// <summary>
/// Gives the game modes their settings; both modes read the one settings asset.
/// </summary>
public class BubbleShooterSettingsManager : Singleton<BubbleShooterSettingsManager>
{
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

}
