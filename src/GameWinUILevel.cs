using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Puzzle win popup with a next level button.
/// </summary>
public class GameWinUILevel : GameWinUI
{
    [SerializeField]
    private Button nextLvlBtn;

    public void SetNextLvlBtnAction(UnityAction action)
    {
        // A new action replaces the old one.
        nextLvlBtn.onClick.RemoveAllListeners();

        nextLvlBtn.onClick.AddListener(action);
    }
}
