using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Survival win popup with the round's score, the best score and a restart button.
/// </summary>
public class GameWinUISurvival : GameWinUI
{
    [SerializeField]
    private Text scoreTxt;
    [SerializeField]
    private Text bestScoreTxt;
    [SerializeField]
    private Button restartBtn;

    public void SetScore(int score)
    {
        scoreTxt.text = score.ToString();
    }

    public void SetBestScore(int bestScore)
    {
        bestScoreTxt.text = bestScore.ToString();
    }

    public void SetRestartBtnAction(UnityAction action)
    {
        // A new action replaces the old one.
        restartBtn.onClick.RemoveAllListeners();

        restartBtn.onClick.AddListener(action);
    }
}
