using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Puzzle-mode HUD: score text, pause button and optional win and game-over screens.
/// </summary>
public class GameUI : MonoBehaviour
{
    #region Private & SerializeField Variables

    [SerializeField]
    private BubbleShooterBase bubbleShooterBase;
    [SerializeField]
    private Text scoreTxt;
    [SerializeField]
    private PauseUI pauseUI;

    private GameWinUI gameWinUI;
    private GameOverUI gameOverUI;

    #endregion

    #region Public Methods

    public void SetGameWinUI(GameWinUI ui)
    {
        gameWinUI = ui;
    }

    public void SetGameOverUI(GameOverUI ui)
    {
        gameOverUI = ui;
    }

    public void SetPauseUI(UnityAction restartBtnAction)
    {
        pauseUI.SetRestartBtnAction(restartBtnAction);
    }

    #endregion

    #region UI Methods

    public void PauseBtn_OnClick()
    {
        AudioManager.Instance.PlayBtnSound();

        pauseUI.ShowPauseUI(() => bubbleShooterBase.PauseGame(true), () => bubbleShooterBase.ResumeGame(true));
    }

    #endregion

    #region GameEvents & Callbacks

    public void SetScoreTxt(string txt)
    {
        scoreTxt.text = txt;
    }

    public void ShowGameWinUI()
    {
        // Nothing is shown until the level manager supplies a screen.
        if (gameWinUI != null)
        {
            gameWinUI.ShowGameWinUI();
        }
    }

    public void ShowGameOverUI()
    {
        if (gameOverUI != null)
        {
            gameOverUI.ShowGameOverUI();
        }
    }

    #endregion
}
