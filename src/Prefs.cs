using UnityEngine;

/// <summary>
/// Settings and the survival best score, kept in PlayerPrefs. Sound and music are on and the best
/// score is 0 until first set.
/// </summary>
public class Prefs : Singleton<Prefs>
{
    #region Public & Private Variables

    private const string SoundKey = "sound";
    private const string MusicKey = "music";
    private const string BestScoreKey = "best_score";

    public bool IsSoundOn
    {
        get { return GetInt(SoundKey, 1) == 1; }
        set { SetInt(SoundKey, value ? 1 : 0); }
    }

    public bool IsMusicOn
    {
        get { return GetInt(MusicKey, 1) == 1; }
        set { SetInt(MusicKey, value ? 1 : 0); }
    }

    public int BestScore
    {
        get { return GetInt(BestScoreKey, 0); }
        set { SetInt(BestScoreKey, value); }
    }

    #endregion

    #region Private Methods

    private static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultValue;
    }

    private static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    #endregion
}
