using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Puzzle game-over popup with a retry button.
/// </summary>
public class GameOverUILevel : GameOverUI
{
    [SerializeField]
    private Button retryBtn;

    public void SetRetryBtnAction(UnityAction action)
    {
        // A new action replaces the old one.
        retryBtn.onClick.RemoveAllListeners();

        retryBtn.onClick.AddListener(action);
    }
}
