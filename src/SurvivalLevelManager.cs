/*
 * Runs survival mode on top of SBubbleShooterBase: it builds the starting grid, listens to its
 * move, win, game-over and pause events, and answers each. The grid comes from GameData's saved
 * bubble string when its flag is "Y", otherwise it is generated at random. After enough moves an
 * unsuccessful shot adds bubbles at the top. On a win or loss the best score in Prefs is raised if
 * beaten, and the result UI gets a button that restarts survival through LevelLoader.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivalLevelManager : MonoBehaviour
{
    [SerializeField]
    private SBubbleShooterBase bubbleShooterBase;
    [SerializeField]
    private GameWinUISurvival gameWinUI;
    [SerializeField]
    private GameOverUISurvival gameOverUI;

    private int addBubblesAfterMoves;
    private int movesCounter;

    /// <summary>
    /// Every handler added here is removed in OnDisable, so a disabled manager stops reacting to
    /// the shooter's events.
    /// </summary>
    private void OnEnable()
    {
        bubbleShooterBase.MoveMade += OnMoveMade;
        bubbleShooterBase.BubblesFinished += OnBubblesFinished;
        bubbleShooterBase.GameOver += OnGameOver;
        bubbleShooterBase.GamePaused += OnGamePaused;
    }

    private void Start()
    {
        addBubblesAfterMoves = BubbleShooterSettingsManager.Instance.SurvivalSettings.AddBubblesAfter;

        // An empty bubbleType falls back to a random level even with the flag set, since
        // GetCookieLevel cannot parse an empty string.
        if (GameData.instance.flag.Equals("Y") && !string.IsNullOrEmpty(GameData.instance.bubbleType))
        {
            bubbleShooterBase.CreateLevel(GetCookieLevel(GameData.instance.bubbleType));
        }
        else
            bubbleShooterBase.CreateLevel(GetLevel());
    }

    private void OnDisable()
    {
        bubbleShooterBase.MoveMade -= OnMoveMade;
        bubbleShooterBase.BubblesFinished -= OnBubblesFinished;
        bubbleShooterBase.GameOver -= OnGameOver;
        bubbleShooterBase.GamePaused -= OnGamePaused;
    }

    private void OnMoveMade(SBubbleShooterBase.MoveType moveType)
    {
        ++movesCounter;

        // With AddBubblesAfter 5, moves 1–4 do nothing; if move 5 succeeds the counter keeps
        // climbing, and the first unsuccessful move from then on adds bubbles and resets it.
        if (movesCounter >= addBubblesAfterMoves && moveType == SBubbleShooterBase.MoveType.UNSUCCESSFUL)
        {
            bubbleShooterBase.AddBubblesAtTop();
            movesCounter = 0;
        }
    }

    private void OnBubblesFinished()
    {
        // The best score here lives in Prefs, separate from GameData.bestScore.
        if (bubbleShooterBase.Score > Prefs.Instance.BestScore)
        {
            Prefs.Instance.BestScore = bubbleShooterBase.Score;
        }

        bubbleShooterBase.SetGameWinUI(gameWinUI);
        gameWinUI.SetScore(bubbleShooterBase.Score);
        gameWinUI.SetBestScore(Prefs.Instance.BestScore);
        gameWinUI.SetRestartBtnAction(() =>
        {
            AudioManager.Instance.PlayBtnSound();
            LevelLoader.Instance.StartSurvivalGame();
        });
    }

    private void OnGameOver()
    {
        if (bubbleShooterBase.Score > Prefs.Instance.BestScore)
        {
            Prefs.Instance.BestScore = bubbleShooterBase.Score;
        }

        bubbleShooterBase.SetGameOverUI(gameOverUI);
        gameOverUI.SetRetryBtnAction(() =>
        {
            AudioManager.Instance.PlayBtnSound();
            LevelLoader.Instance.StartSurvivalGame();
        });
    }

    private void OnGamePaused(bool isPaused)
    {
        if (isPaused)
        {
            bubbleShooterBase.SetPauseUI(() =>
            {
                AudioManager.Instance.PlayBtnSound();
                LevelLoader.Instance.StartSurvivalGame();
            });
        }
    }

    /// <summary>
    /// Fills the top half of numberOfRows by integer division (9 rows fill rows 0–3) and puts −1 in
    /// every cell of the rest. Each row picks a fresh colour and changes it every two columns.
    /// </summary>
    private List<List<int>> GetLevel()
    {
        List<List<int>> level = new List<List<int>>();
        
        for (int i = 0; i < bubbleShooterBase.numberOfRows; ++i)
        {
            List<int> colors = new List<int>();
            int color = Random.Range(0, bubbleShooterBase.bubbleSprites.Count);
            int bubblesCount = 0;

            for (int j = 0; j < bubbleShooterBase.numberOfColumns; ++j)
            {
                if (bubblesCount >= 2)
                {
                    int newColor = Random.Range(0, bubbleShooterBase.bubbleSprites.Count);
                    // Nudging a repeated pick keeps neighbouring pairs apart: with 4 sprites, a
                    // repeat of 3 becomes (3+1)%4=0.
                    if (newColor == color)
                        newColor = (newColor + 1) % bubbleShooterBase.bubbleSprites.Count;

                    color = newColor;
                    bubblesCount = 0;
                }

                ++bubblesCount;

                if (i < bubbleShooterBase.numberOfRows / 2)
                {
                    colors.Add(color);  
                }
                else
                {
                    colors.Add(-1);     
                }
            }

            level.Add(colors);
        }

        return level;
    }

    private List<List<int>> GetCookieLevel(string bubbleType)
    {
        // Drops the last character as a trailing separator, so "1,2,-1," yields 1, 2, -1. Values
        // are read row by row, so fewer than numberOfRows×numberOfColumns entries throws
        // IndexOutOfRangeException.
        string[] bubbleTypes = bubbleType.Substring(0, bubbleType.Length-1).Split(',');
        List<List<int>> level = new List<List<int>>();
        int n = 0;

        for (int i = 0; i < bubbleShooterBase.numberOfRows; ++i)
        {
            List<int> colors = new List<int>();

            for (int j = 0; j < bubbleShooterBase.numberOfColumns; ++j)
            {

                colors.Add(int.Parse(bubbleTypes[n]));
                ++n;
            }

            level.Add(colors);
        }
            

        return level;
    }
}
