using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between scenes and holds the puzzle levels. Levels count from 1: level n is levels[n - 1],
/// one pixel a bubble, the top pixel row being row 0.
/// </summary>
public class LevelLoader : Singleton<LevelLoader>
{
    #region Constants

    public const string MainMenuScene = "MainMenu";
    public const string LevelSelectionScene = "LevelSelection";
    public const string PuzzleGameScene = "PuzzleGame";
    public const string SurvivalGameScene = "SurvivalGame";

    #endregion

    #region Public, Private & SerializeField Variables

    public int levelToStart;

    [SerializeField]
    private Texture2D[] levels;
    [SerializeField]
    private ColorMappings colorMappings;

    public int TotalLevels
    {
        get { return levels.Length; }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// A pixel outside the texture or of a colour with no mapping is an empty cell (-1).
    /// </summary>
    private int GetBubbleType(Texture2D level, int x, int y)
    {
        if (x >= level.width || y < 0)
        {
            return -1;
        }
        Color color = level.GetPixel(x, y);
        foreach (ColorToBubbleType mapping in colorMappings.mappings)
        {
            if (mapping.color == color)
            {
                return mapping.bubbleType;
            }
        }
        return -1;
    }

    #endregion

    #region Public Methods

    public void GoToMainMenu()
    {
        SceneManager.LoadScene(MainMenuScene);
    }

    public void GoToLevelSelection()
    {
        SceneManager.LoadScene(LevelSelectionScene);
    }

    public void StartLevelsGame(int level)
    {
        levelToStart = level;
        SceneManager.LoadScene(PuzzleGameScene);
    }

    public void RestartLevel()
    {
        StartLevelsGame(levelToStart);
    }

    /// <summary>
    /// After the last level the level list opens instead.
    /// </summary>
    public void StartNextLevel()
    {
        if (levelToStart < TotalLevels)
        {
            StartLevelsGame(levelToStart + 1);
        }
        else
        {
            GoToLevelSelection();
        }
    }

    public void StartSurvivalGame()
    {
        SceneManager.LoadScene(SurvivalGameScene);
    }

    /// <summary>
    /// Builds the bubble types of levelToStart, sized to the scene's board. Texture rows are read
    /// from the top, as GetPixel counts y from the bottom. A level with no texture gets the top third
    /// of the rows filled, one colour a column.
    /// </summary>
    public List<List<int>> LoadLevelToStart()
    {
        BubbleShooterBase board = FindObjectOfType<BubbleShooterBase>();
        Texture2D level = levels[levelToStart - 1];
        List<List<int>> bubbleTypes = new List<List<int>>();
        for (int i = 0; i < board.numberOfRows; i++)
        {
            List<int> row = new List<int>();
            for (int j = 0; j < board.numberOfColumns; j++)
            {
                if (level != null)
                {
                    row.Add(GetBubbleType(level, j, level.height - 1 - i));
                }
                else if (i < board.numberOfRows / 3)
                {
                    row.Add(colorMappings.mappings[j % colorMappings.mappings.Count].bubbleType);
                }
                else
                {
                    row.Add(-1);
                }
            }
            bubbleTypes.Add(row);
        }
        return bubbleTypes;
    }

    public bool IsLevelUnlocked(int level)
    {
        return level <= LastUnlockedLvl();
    }

    /// <summary>
    /// An opened level of 0 means nothing was saved yet, so level 1 is open.
    /// </summary>
    public int LastUnlockedLvl()
    {
        int openedLevel = GameData.instance.GetOpendedLevel();
        return openedLevel == 0 ? 1 : openedLevel;
    }

    /// <summary>
    /// Only winning the last unlocked level opens a new one; replaying an earlier level changes
    /// nothing.
    /// </summary>
    public void UnlockNextLevel()
    {
        if (levelToStart == LastUnlockedLvl() && levelToStart < TotalLevels)
        {
            GameData.instance.SaveOpendedLevel(levelToStart + 1);
        }
    }

    #endregion
}
