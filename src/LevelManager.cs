using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts moves, shifts the grid down, and wires the win, game-over and pause popups to the
/// shooter's events.
/// </summary>
public class LevelManager : MonoBehaviour
{

    [SerializeField]
    private BubbleShooterBase bubbleShooterBase;

    [SerializeField]
    private GameWinUILevel gameWinUI;

    [SerializeField]
    private GameOverUILevel gameOverUI;

    /// <summary>
    /// Read from the puzzle settings in Start; a value of zero or less lets every missed shot shift
    /// the grid.
    /// </summary>
    private int shiftBubblesDownAfterMoves;

    private Texture2D currentLevel;

    private int movesCounter;

    /// <summary>
    /// Subscribing in OnEnable and removing the same handlers in OnDisable keeps a disabled or
    /// destroyed manager from being called by the shooter.
    /// </summary>
    void OnEnable()
    {
        bubbleShooterBase.MoveMade += OnMoveMade;
        bubbleShooterBase.BubblesFinished += OnBubblesFinished;
        bubbleShooterBase.GameOver += OnGameOver;
        bubbleShooterBase.GamePaused += OnGamePaused;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Shift bubbles down after X moves after bubble impact
        shiftBubblesDownAfterMoves = BubbleShooterSettingsManager.Instance.PuzzleSettings.ShiftBubblesAfter;


        // Loads a level from texture or a default one if the texture wasn't setup yet and returns a bubble matrix of it
        List<List<int>> level = LevelLoader.Instance.LoadLevelToStart();


        // Creates the actual gameplay level
        bubbleShooterBase.CreateLevel(level);
    }

    /// <summary>
    /// Must remove exactly the handlers added in OnEnable, or a reloaded scene leaves stale
    /// handlers on the shooter.
    /// </summary>
    void OnDisable()
    {
        // Unsubscribing from base's functions
        bubbleShooterBase.MoveMade -= OnMoveMade;
        bubbleShooterBase.BubblesFinished -= OnBubblesFinished;
        bubbleShooterBase.GameOver -= OnGameOver;
        bubbleShooterBase.GamePaused -= OnGamePaused;
    }

    // Function that is called when any type of move is made (successful or not)
    void OnMoveMade(BubbleShooterBase.MoveType moveType)
    {
        // Count the total of moves
        movesCounter++;

        // Check the count and type of move to know if we need to shift bubbles down according to designer's setting
        if (movesCounter >= shiftBubblesDownAfterMoves && moveType == BubbleShooterBase.MoveType.UNSUCCESSFUL)
        {
            // Shiting bubbles down if all conditions are met
            bubbleShooterBase.ShiftBubblesDown();

            // Resetting the counter
            movesCounter = 0;
        }
    }

    // Function to execute after all bubbles pop up and are removed
    void OnBubblesFinished()
    {
        // Unlocking the next level
        LevelLoader.Instance.UnlockNextLevel();

        // Setting a game win popup to pop up after all bubbles clear them out
        bubbleShooterBase.SetGameWinUI(gameWinUI);

        // Set game win's next lvl button
        gameWinUI.SetNextLvlBtnAction(() =>
        {
            // Play btn sound
            AudioManager.Instance.PlayBtnSound();

            // Starts the next level
            LevelLoader.Instance.StartNextLevel();
        });
    }

    // Function to execute when after game over is achieved
    void OnGameOver()
    {
        // Set game over to pop up and appear after all of bubbles left the board
        bubbleShooterBase.SetGameOverUI(gameOverUI);

        // Set game over's retry button
        gameOverUI.SetRetryBtnAction(() =>
        {
            // Play btn sound
            AudioManager.Instance.PlayBtnSound();

            // Restart level
            LevelLoader.Instance.RestartLevel();
        });
    }

    // Function to execute when game is paused
    void OnGamePaused(bool isPaused)
    {
        // A false value brings up no pause menu here, so resuming needs no handling.
        if (isPaused)
        {
            // Set game pause ui if the game is really paused (not like the stage is loading in)
            bubbleShooterBase.SetPauseUI(() =>
            {
                // Play btn sound
                AudioManager.Instance.PlayBtnSound();

                // Restart level
                LevelLoader.Instance.RestartLevel();
            });
        }
    }
}
