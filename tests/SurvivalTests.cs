using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Survival mode, played through the example's survival scene. The grid is 14 rows of 9
/// bubbles 0.64 wide, row 0 at y 5; board line k + 1 of the screen shows bubble row k.
/// </summary>
public class SurvivalTests
{
    // A board layout: one string a row from the top, "rgby" a colour, anything else empty.
    static List<List<int>> Layout(params string[] rows) => Enumerable.Range(0, 14).Select(i =>
        Enumerable.Range(0, 9).Select(j => i < rows.Length && j < rows[i].Length ? "rgby".IndexOf(rows[i][j]) : -1).ToList()).ToList();

    // The layout as the save file keeps it: every cell's type and a comma.
    static string Saved(params string[] rows) => string.Concat(Layout(rows).SelectMany(r => r).Select(t => t + ","));

    // A red column down the middle to row 12: a shot straight up lands in the last row.
    static readonly string[] Column = Enumerable.Repeat("....r", 13).ToArray();

    // A touch at a world point (the camera shows 112.5 pixels a unit, centred on the screen).
    static string Aim(double x, double y) => $"touch {Math.Round(360 + 112.5 * x)} {Math.Round(640 + 112.5 * y)}";

    static string[] Rows(string screen) => Game.Board(screen).Skip(1).Take(14).ToArray();

    // The bubbles of a board line (a pop's burst is not a letter).
    static string Letters(string row) => new string(row.Where(char.IsLetter).ToArray());

    // A new survival round on the given board; the seed fixes the colours of the shots.
    static Game Round(params string[] rows)
    {
        var g = new Game();
        g.Do("tap Play", "tap Survival");
        UnityEngine.Random.InitState(1);
        Game.Find<SBubbleShooterBase>().CreateLevel(Layout(rows));
        return g;
    }

    [Fact]
    public void NewRound_RandomBoardTopHalfInRunsOfTwo_BestFromSaveFile()
    {
        var g = new Game();
        GameData.instance.bestScoreIn = 500;
        GameData.instance.SaveScore();
        UnityEngine.Random.InitState(5);
        string s = new Game(g.Dir).Do("tap Play", "tap Survival");
        Assert.Contains("scene: SurvivalGame", s);
        Assert.Contains("text: BestScore = 500", s);
        Assert.Contains("text: Value = 0", s);
        string[] rows = Rows(s).Select(Letters).ToArray();
        foreach (string row in rows.Take(7))
        {
            Assert.Equal(9, row.Length);
            // Runs of two: each pair one colour, the next pair another.
            for (int j = 0; j < 8; j++) Assert.Equal(j % 2 == 0, row[j] == row[j + 1]);
        }
        Assert.All(rows.Skip(7), row => Assert.Equal("", row));
    }

    [Fact]
    public void Pop_AddsBurstAndDropScores_PlusTextFloatsUpAndGoes()
    {
        // A red shot straight up joins the red pair; the green hangs from them alone and drops.
        var g = Round("r...rr...", ".....g...");
        string s = g.Do(Aim(0, 3), "release", "wait 1.2");
        Assert.Contains("text: Value = 70", s);
        Assert.Contains("text: AddScore = +70", s);
        Assert.Equal("r", Letters(string.Concat(Rows(s))));
        RectTransform plus = Game.Find<DestroyByTime>().GetComponent<RectTransform>();
        float y = plus.anchoredPosition.y;
        g.Do("wait 0.2");
        Assert.True(plus.anchoredPosition.y > y);
        Assert.DoesNotContain("AddScore", g.Do("wait 1"));
    }

    [Fact]
    public void AimBeyondMaxRotation_CancelsTheShot()
    {
        var g = Round("....r");
        string s = g.Do(Aim(-3, -4.3), "release", "wait 1");
        Assert.DoesNotContain("Cannon shoot", s);
        Assert.Equal("r", Letters(string.Concat(Rows(s))));
        s = g.Do(Aim(-1, 3), "release", "wait 1");
        Assert.Equal("rr", Letters(string.Concat(Rows(s))));
    }

    [Fact]
    public void FifthMiss_AddsRowInColoursLeft_BubbleInLastRowEndsGame()
    {
        var g = Round(Enumerable.Repeat("", 12).Append("r").ToArray());
        string s = null;
        // Misses: lone bubbles at the top, two cells apart.
        foreach (double x in new[] { -2.88, -1.6, -0.32, 0.96 }) s = g.Do(Aim(x, 5), "release", "wait 1.5");
        Assert.Equal("rrrr", Letters(Rows(s)[0]));
        Assert.DoesNotContain("button: Retry", s);
        s = g.Do(Aim(2.24, 5), "release", "wait 1.5");
        string[] rows = Rows(s);
        Assert.Equal("rrrrrrrrr", Letters(rows[0]));
        Assert.Equal("rrrrr", Letters(rows[1]));
        Assert.Equal("r", Letters(rows[13]));
        Assert.Contains("button: Retry", s);
    }

    [Fact]
    public void HitAtTheCount_AddsNoRow_TheNextMissDoes()
    {
        var g = Round(".......rr");
        string s = null;
        // Misses at the top (columns 0, 2, 4, then 5 by 4), then a hit in column 6 joins 4 to 8.
        foreach (double x in new[] { -2.88, -1.6, -0.32, 0.32, 0.96 }) s = g.Do(Aim(x, 5), "release", "wait 1.5");
        Assert.Equal("rr", Letters(Rows(s)[0]));
        Assert.Equal("", Letters(Rows(s)[1]));
        s = g.Do(Aim(2.24, 5), "release", "wait 1.5");
        Assert.Equal("rrrrrrrrr", Letters(Rows(s)[0]));
        Assert.Equal("rrr", Letters(Rows(s)[1]));
    }

    [Fact]
    public void GameOver_RaisesBest_PopupShowsScoreAndBest_ClearsRound_AdAndRetry()
    {
        var g = new Game();
        GameData.instance.currentScoreIn = 60;
        GameData.instance.bubbleTypeIn = Saved(Column);
        GameData.instance.SaveScore();
        g.Do("tap Play", "tap Survival", "tap OK");
        string s = g.Do(Aim(0, 3), "release", "wait 1");
        Assert.Contains("text: yourValue = 60", s);
        Assert.Contains("text: BestScoreValue = 60", s);
        Assert.Contains("ad: request interstitial interstitial-android", s);
        Assert.Equal(60, Prefs.Instance.BestScore);
        s = g.Do("tap Retry");
        Assert.Contains("text: Value = 0", s);
        Assert.Contains("text: BestScore = 60", s);
        Assert.Equal(9, Letters(Rows(s)[6]).Length);
        // The saved round is gone: Survival starts at once.
        s = g.Do("tap Pause", "wait 0.5", "tap Home", "tap Play", "tap Survival");
        Assert.Contains("scene: SurvivalGame", s);

        // A lower score keeps the best.
        Game.Find<SBubbleShooterBase>().CreateLevel(Layout(Column));
        s = g.Do(Aim(0, 3), "release", "wait 1");
        Assert.Contains("text: yourValue = 0", s);
        Assert.Contains("text: BestScoreValue = 60", s);
        Assert.Equal(60, Prefs.Instance.BestScore);
        Assert.Contains("text: BestScore = 60", g.Do("tap Retry"));
    }

    [Fact]
    public void ClearedBoard_WinPopupShowsScoreAndBest_RestartStartsNewRound()
    {
        var g = Round("....rr...");
        string s = g.Do(Aim(0, 3), "release", "wait 1.5");
        Assert.Contains("text: WinScore = 60", s);
        Assert.Contains("text: WinBestScore = 60", s);
        Assert.Equal(60, Prefs.Instance.BestScore);
        s = g.Do("tap Restart");
        Assert.Contains("text: Value = 0", s);
        Assert.DoesNotContain("WinScore", s);
        Assert.Equal(9, Letters(Rows(s)[6]).Length);
    }

    [Fact]
    public void Pause_ResumeGoesOn_HomeWithNoScoreSavesNothing()
    {
        var g = new Game();
        g.Do("tap Play", "tap Survival");
        Assert.Contains("audio: Music menu paused", g.Do("tap Pause"));
        string s = g.Do("tap Resume", "wait 0.5");
        Assert.Contains("audio: Music menu playing", s);
        Assert.DoesNotContain("button: Resume", s);
        string cookie = Path.Combine(g.Dir, "cookie.dat");
        byte[] saved = File.ReadAllBytes(cookie);
        Assert.Contains("scene: MainMenu", g.Do("tap Pause", "wait 0.5", "tap Home"));
        Assert.Equal(saved, File.ReadAllBytes(cookie));
    }

    [Fact]
    public void HomeSavesRound_PromptOkResumesIt_PauseRestartClearsIt()
    {
        var g = Round("r...rr...", ".....g...");
        string[] board = Rows(g.Do(Aim(0, 3), "release", "wait 3"));
        Assert.Contains("scene: MainMenu", g.Do("tap Pause", "wait 0.5", "tap Home"));
        // In the same run: only Survival shows the prompt, which reads the save first.
        Assert.DoesNotContain("button: OK", g.Do("tap Play"));
        string s = g.Do("tap Survival");
        Assert.Contains("scene: MainMenu", s);
        Assert.Contains("button: OK", s);
        Assert.Contains("button: NO", s);
        s = g.Do("tap OK");
        Assert.Contains("scene: SurvivalGame", s);
        Assert.Contains("text: Value = 70", s);
        Assert.Equal(board, Rows(s));
        s = g.Do("tap Pause", "wait 0.5", "tap Restart");
        Assert.Contains("text: Value = 0", s);
        Assert.Equal(9, Letters(Rows(s)[6]).Length);
        s = g.Do("tap Pause", "wait 0.5", "tap Home", "tap Play", "tap Survival");
        Assert.Contains("scene: SurvivalGame", s);
    }

    [Fact]
    public void PromptNo_StartsNewRound_ClearsRound_KeepsBestAndOpenedLevel()
    {
        var g = new Game();
        GameData d = GameData.instance;
        (d.bestScoreIn, d.currentScoreIn, d.openedLevelIn, d.bubbleTypeIn) = (500, 60, 3, Saved("r"));
        d.SaveScore();
        g = new Game(g.Dir);
        string s = g.Do("tap Play", "tap Survival", "tap NO");
        Assert.Contains("scene: SurvivalGame", s);
        Assert.Contains("text: Value = 0", s);
        Assert.Contains("text: BestScore = 500", s);
        Assert.Equal(9, Letters(Rows(s)[6]).Length);
        d = GameData.instance;
        d.LoadScore();
        Assert.Equal((500, 0, "", 3), (d.bestScore, d.currentScore, d.bubbleType, d.openedLevel));
    }

    [Fact]
    public void ShowAim_BouncesOffTheWall_StopsAtABubbleOrTheTop()
    {
        var g = Round("", "", "", "", "", "", "", "", "", "", ".r", "", "....r");
        SAimController aim = Game.Find<SAimController>();
        string[] Dots(string touch)
        {
            g.Do(touch);
            aim.ShowAim(0.32f, null);
            return Game.Board(g.Do("screen"));
        }
        int Top(string[] b) => Array.FindIndex(b, l => l.Contains('.'));

        // 45 degrees left: to the wall at row 12, then up right to the bubble of row 10 (line 11).
        string[] b = Dots(Aim(-3, -1.4));
        Assert.Equal(1, b.Where(l => l.Contains('.')).Min(l => l.IndexOf('.')));
        Assert.Equal(12, Top(b));
        Assert.True(b[12].IndexOf('.') > 1);
        // Up, grazing the bubble of row 12 (line 13): stops under it, with no glance off it.
        b = Dots(Aim(0.48, 3));
        Assert.Equal(14, Top(b));
        Assert.Single(b[14], c => c == '.');
        // Up right, clear of bubbles: ends at its top under the top boundary (line 0); the last
        // dot may fall a step short.
        b = Dots(Aim(2, 3));
        Assert.InRange(Top(b), 1, 2);
        Assert.Equal(b.Max(l => l.LastIndexOf('.')), b[Top(b)].LastIndexOf('.'));
    }
}
