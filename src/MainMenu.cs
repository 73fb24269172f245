/*
 * Main menu button handlers. Each one plays the button sound and then hands off to the mode
 * selection panel, the settings panel, sharing or the rating page. Start switches the background
 * music to the menu track.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    #region Private & SerializeField Variables

    [SerializeField]
    private ModeSelectionUI modeSelectionUI;
    [SerializeField]
    private SettingsUI settingsUI;

    #endregion

    #region Private Methods

    private void Start()
    {
        AudioManager.Instance.SetBGMusic(AudioManager.BGMusicType.MENU);
    }

    #endregion

    #region UI Methods

    public void PlayBtn_OnClick()
    {
        AudioManager.Instance.PlayBtnSound();

        modeSelectionUI.ShowModeSelection();
    }

    public void SettingsBtn_OnClick()
    {
        AudioManager.Instance.PlayBtnSound();

        settingsUI.ShowSettings();
    }

    public void ShareBtn_OnClick()
    {
        AudioManager.Instance.PlayBtnSound();

        string text = "Hey, I'm playing this awesome Bubble Shooter game:";

        // Shares the fixed message; the remaining arguments are passed exactly as shown, with
        // "Share via..." as the final string.
        ShareManager.Instance.Share(text, true, string.Empty, string.Empty, "Share via...");
    }

    public void RateUsBtn_OnClick()
    {
		AudioManager.Instance.PlayBtnSound ();

        AppStoreManager.Instance.OpenRatingPage();
    }

    #endregion
}
