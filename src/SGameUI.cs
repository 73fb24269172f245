/*
 * Survival game HUD. It updates the score text and opens the pause panel with callbacks that pause
 * and resume the shooter. Win and game-over panels are injected through setters and shown only
 * when they have been set. SetPauseUI wires the restart button with the survival variant, which
 * also resets the saved run.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SGameUI : MonoBehaviour
{
    #region Private & SerializeField Variables

    [SerializeField]
    private SBubbleShooterBase bubbleShooterBase;
    [SerializeField]
    private Text scoreTxt;
    [SerializeField]
    private PauseUI pauseUI;

    /// <summary>
    /// Null until SetGameWinUI or SetGameOverUI is called; ShowGameWinUI and ShowGameOverUI do
    /// nothing while these are unset.
    /// </summary>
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
        pauseUI.SetSRestartBtnAction(restartBtnAction);
    }

    #endregion

    #region UI Methods

    public void PauseBtn_OnClick()
    {
        AudioManager.Instance.PlayBtnSound();

        // Pausing happens immediately inside ShowPauseUI; the resume lambda runs only after the
        // pause panel's hide animation ends.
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
