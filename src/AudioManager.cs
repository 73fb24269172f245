using UnityEngine;

/// <summary>
/// Plays the background music and the sound effects. Prefs is read at each play and toggle, since
/// Loader may create it after this manager.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public enum BGMusicType { MENU }

    #region Public, Private & SerializeField Variables

    [SerializeField]
    private AudioSource musicSource;
    [SerializeField]
    private AudioSource sfxSource;
    [SerializeField]
    private AudioClip menuMusic;
    [SerializeField]
    private AudioClip btnSound;
    [SerializeField]
    private AudioClip swooshSound;
    [SerializeField]
    private AudioClip gameWinSound;

    #endregion

    #region Private Methods

    private void PlaySound(AudioClip clip)
    {
        sfxSource.mute = !Prefs.Instance.IsSoundOn;
        sfxSource.clip = clip;
        sfxSource.Play();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// MENU, the only type, loops the menu music. Music that already plays goes on rather than
    /// starting over.
    /// </summary>
    public void SetBGMusic(BGMusicType type)
    {
        musicSource.mute = !Prefs.Instance.IsMusicOn;
        if (musicSource.clip == menuMusic && musicSource.isPlaying)
        {
            return;
        }
        musicSource.clip = menuMusic;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PauseBGMusic()
    {
        musicSource.Pause();
    }

    public void ResumeBGMusic()
    {
        musicSource.UnPause();
    }

    public void StopBGMusic()
    {
        musicSource.Stop();
    }

    public void PlayBtnSound()
    {
        PlaySound(btnSound);
    }

    public void PlaySwooshSound()
    {
        PlaySound(swooshSound);
    }

    public void PlayGameWinSound()
    {
        PlaySound(gameWinSound);
    }

    public void ToggleSound()
    {
        Prefs.Instance.IsSoundOn = !Prefs.Instance.IsSoundOn;
        sfxSource.mute = !Prefs.Instance.IsSoundOn;
    }

    public void ToggleMusic()
    {
        Prefs.Instance.IsMusicOn = !Prefs.Instance.IsMusicOn;
        musicSource.mute = !Prefs.Instance.IsMusicOn;
    }

    #endregion
}
