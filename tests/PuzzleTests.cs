/*
 * Plays puzzle mode through the example's scenes and reads the results from the text screen: board
 * rows, the cannon row and the preview row. Each test seeds the random generator before building a
 * fresh program, so the dealt colours repeat from run to run. It then shoots with a touch, a
 * release and a wait long enough for the flight and everything it sets off. Helpers cut board
 * lines out of the screen by index. A few tests also call the shooter base, aim controller and
 * camera directly to check transforms, time scale and aim dots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Puzzle mode: the level list, the levels, aiming and shooting, pops and drops, shifts
/// and game over, winning, pause, the swap, the camera, the aim path and the shooter base's calls,
/// played through the example's scenes.
/// </summary>
public class PuzzleTests
{
    // Board rows of a 720x1280 screen: the cannon (player bubble) and the next bubbles' row.
    const int CannonRow = 18, PreviewRow = 20;
    // Touches: straight up; 20 degrees left, which bounces off the left wall into the top row.
    const string Up = "360 1000", Left20 = "69 956";

    /// <summary>A fresh program with levels up to opened unlocked, on level n.</summary>
    static Game Level(int n, int opened = 1, int seed = 1)
    {
        // Seeding before the Game is built fixes the colours dealt when the level starts; the
        // Retry test reseeds the same way to get the same start again.
        UnityEngine.Random.InitState(seed);
        var g = new Game();
        // The unlock goes through the save, so the level list built by tap Puzzle already sees it.
        if (opened > 1) GameData.instance.SaveOpendedLevel(opened);
        g.Do("tap Play", "tap Puzzle", "tap " + n);
        return g;
    }

    // Long enough for the flight, the pops and drops, the next bubble's load and the bursts.
    static string Shoot(Game g, string at) => g.Do("touch " + at, "release", "wait 4");

    static string Row(string screen, int i) => Game.Board(screen)[i].TrimEnd();

    static string[] Rows(string screen, int from, int count) =>
        Game.Board(screen).Skip(from).Take(count).Select(r => r.TrimEnd()).ToArray();

    /// <summary>
    /// Counts the 'o' marks on the preview row; each miss hides one preview.
    /// </summary>
    static int Previews(string screen) => Row(screen, PreviewRow).Count(c => c == 'o');

    // The player bubble's colour, then the next bubble's.
    static string Dealt(string screen) => Row(screen, CannonRow).Trim() + Row(screen, PreviewRow).Trim()[0];

    /// <summary>
    /// Index of the board line that starts with '=', which moves down by one each time the board
    /// shifts.
    /// </summary>
    static int TopRow(string screen) => Array.FindIndex(Game.Board(screen), r => r.StartsWith("="));

    /// <summary>
    /// World positions of the aim dots that are active in the hierarchy; inactive dots are left
    /// out.
    /// </summary>
    static Vector3[] AimDots() => EngineHost.Objects.Where(o => o.activeInHierarchy && o.name == "AimDot")
        .Select(o => o.transform.position).ToArray();

    [Fact]
    public void LevelListUnlocksUpToTheOpenedLevelScrollsToItAndStartsOnlyUnlockedOnes()
    {
        var g = new Game();
        GameData.instance.SaveOpendedLevel(5);
        string s = g.Do("tap Play", "tap Puzzle");
        // Opened level 5 lists six items, 1 to 5 unlocked and 6 locked; tapping 6 stays on the
        // list.
        Assert.Equal(6, s.Split('\n').Count(l => l.StartsWith("button: LevelItem")));
        for (int n = 1; n <= 6; n++)
            Assert.Contains($"button: LevelItem ({n}) [{(n <= 5 ? "unlocked" : "locked")}]", s);
        Assert.Contains("scroll: Levels 0.00", s);
        Assert.Contains("scene: LevelSelection", g.Do("tap 6"));
        Assert.Contains("scene: MainMenu", g.Do("tap Back"));
        s = g.Do("tap Play", "tap Puzzle", "tap 5");
        Assert.Contains("scene: PuzzleGame", s);
        Assert.Contains("text: level = 5", s);
    }

    [Fact]
    public void ALevelStartsWithItsTexturesBoardOrTheDefaultLevel()
    {
        Game g = Level(2, opened: 6);
        string s = g.Do("screen");
        Assert.Contains("text: level = 2", s);
        // Level 2 uses its own layout, and alternate rows are drawn one column further in. Level 5
        // shows repeating r g b y rows instead.
        Assert.Equal(new[] { " r r r g g g r r r", "  g g r r g r r g g", " r r g g r g g r r", "" }, Rows(s, 1, 4));
        s = g.Do("tap Pause", "tap ABack", "tap 5");
        Assert.Contains("text: level = 5", s);
        Assert.Equal(new[] { " r g b y r g b y r", "  r g b y r g b y r", " r g b y r g b y r", "  r g b y r g b y r", "" },
            Rows(s, 1, 5));
    }

    [Fact]
    public void TouchTurnsTheCannonClampedAndReleaseShootsOnlyInsideTheRange()
    {
        Game g = Level(1);
        Transform cannon = Game.Find<PlayerController>().transform;
        g.Do("touch " + Left20);
        // A touch at (69, 956) turns the cannon about 19.74 degrees. The single aim dot sits one
        // unit above the touch's world point, and the arrow turns by the same angle.
        Assert.Equal(19.74f, cannon.rotation.eulerAngles.z, 2);
        Vector3 touch = Camera.main.ScreenToWorldPoint(new Vector3(69, 956, 0));
        Assert.Equal(new[] { new Vector3(touch.x, touch.y + 1f, 0) }, AimDots());
        GameObject arrow = EngineHost.Objects.Single(o => o.activeInHierarchy && o.name == "Arrow");
        Assert.Equal(19.74f, arrow.transform.rotation.eulerAngles.z, 2);

        // A drag low to the right clamps the rotation at 290 degrees (−70), outside the shooting
        // range: the dots vanish, and the release fires nothing. The player bubble stays loaded
        // and the top row keeps its two reds.
        g.Do("drag 700 160");
        Assert.Equal(290f, cannon.rotation.eulerAngles.z, 2);
        Assert.Empty(AimDots());
        string s = g.Do("release", "wait 2.5");
        Assert.Equal("          r", Row(s, CannonRow));
        Assert.Equal("         r r", Row(s, 1));

        // Off the left wall into the top row, then against that bubble.
        s = Shoot(g, Left20);
        Assert.Equal(new[] { "   r     r r", "" }, Rows(s, 1, 2));
        s = Shoot(g, Left20);
        // The second shot along the same line sticks under the first, in row 2.
        Assert.Equal(new[] { "   r     r r", "  r", "" }, Rows(s, 1, 3));
    }

    [Fact]
    public void AMissHidesAPreviewBubbleThreeOfAColourPopAndOnlyColoursLeftAreDealt()
    {
        Game g = Level(1);
        string s = g.Do("screen");
        // Level 1 starts with four previews; the two misses leave two, and the pop that follows
        // keeps that count.
        Assert.Equal(4, Previews(s));
        s = Shoot(g, Left20);                   // (0, 1), alone: a miss
        Assert.Equal(3, Previews(s));
        Assert.Equal("rr", Dealt(s));
        s = Shoot(g, Left20);                   // (1, 0), a pair: a miss
        Assert.Equal(2, Previews(s));
        Assert.Equal("rr", Dealt(s));
        s = Shoot(g, Left20);                   // (2, 0): three reds pop
        Assert.Equal(new[] { "         r r", "", "" }, Rows(s, 1, 3));
        Assert.Equal(2, Previews(s));
        // Only red is left on the board, so both dealt bubbles are red.
        Assert.Equal("rr", Dealt(s));
    }

    [Fact]
    public void BubblesCutOffFromTheTopDropAfterAPop()
    {
        // A red straight up pops seven reds; the greens and reds they held at the left drop.
        Game g = Level(2, opened: 2, seed: 3);
        Assert.Equal("rg", Dealt(g.Do("screen")));
        string s = Shoot(g, Up);
        // The cells cleared by the pop and the drop show as blanks, so the remaining bubbles
        // appear further right on each line.
        Assert.Equal(new[] { "       g g g r r r", "          g r r g g", "           g g r r", "" }, Rows(s, 1, 4));
    }

    [Fact]
    public void EveryFifthMoveMissedShiftsTheBoardDownUntilALastRowBubbleEndsTheGame()
    {
        Game g = Level(2, opened: 2, seed: 1);
        string start = g.Do("screen"), s = start, tops = "";
        // Shoots up to 15 times and stops once Retry appears; each shot appends the top line's
        // index, one digit per shot, giving a string like "0000111112".
        for (int shot = 0; shot < 15 && !s.Contains("button: Retry"); shot++)
        {
            s = Shoot(g, Up);
            tops += TopRow(s);
        }
        // One pop, then misses: moves 5 and 10 shift; the second shift puts a bubble in the last row.
        Assert.Equal("0000111112", tops);
        Assert.Contains("ad: request interstitial interstitial-android", s);
        Assert.Contains("button: Back", s);

        // Reseeding before Retry makes the restarted level deal as it did at the start, so the
        // whole board matches the first screen.
        UnityEngine.Random.InitState(1);
        s = g.Do("tap Retry");
        Assert.Contains("text: level = 2", s);
        Assert.Equal(Game.Board(start), Game.Board(s));
        for (int shot = 0; shot < 15 && !s.Contains("button: Retry"); shot++) s = Shoot(g, Up);
        Assert.Contains("scene: LevelSelection", g.Do("tap Back"));
    }

    [Fact]
    public void ClearingTheBoardWinsUnlocksAndSavesTheNextLevelAndNextStartsIt()
    {
        Game g = Level(1);
        // Level 1 holds just two reds in row 0 and deals red, so a single shot straight up clears
        // it.
        string s = Shoot(g, Up);
        Assert.Contains("button: Next", s);
        Assert.Contains("ad: request interstitial interstitial-android", s);
        s = g.Do("tap Next");
        Assert.Contains("text: level = 2", s);
        Assert.Equal(" r r r g g g r r r", Row(s, 1));
        // The restart on the same folder shows level 2 unlocked, so the win was written to the
        // save.
        s = new Game(g.Dir).Do("tap Play", "tap Puzzle");
        Assert.Contains("button: LevelItem (2) [unlocked]", s);
        Assert.Contains("button: LevelItem (3) [locked]", s);
    }

    [Fact]
    public void AnUnlockKeepsTheSavedRoundAndReplayingAnEarlierLevelUnlocksNothing()
    {
        var g = new Game();
        GameData d = GameData.instance;
        (d.bestScoreIn, d.currentScoreIn, d.flagIn, d.bubbleTypeIn, d.openedLevelIn) = (70, 30, "Y", "0,1,", 1);
        d.SaveScore();
        g = new Game(g.Dir);
        g.Do("tap Play", "tap Puzzle", "tap 1");
        Shoot(g, Up);
        g = new Game(g.Dir);
        d = GameData.instance;
        Assert.Equal((70, 30, "Y", "0,1,", 2), (d.bestScore, d.currentScore, d.flag, d.bubbleType, d.openedLevel));

        // With level 3 already opened, winning level 1 again leaves 3 unlocked instead of setting
        // the opened level to 2.
        d.SaveOpendedLevel(3);
        g.Do("tap Play", "tap Puzzle", "tap 1");
        Assert.Contains("button: Next", Shoot(g, Up));
        Assert.Contains("button: LevelItem (3) [unlocked]", new Game(g.Dir).Do("tap Play", "tap Puzzle"));
    }

    [Fact]
    public void NextAfterTheLastLevelOpensTheLevelList()
    {
        Game g = Level(6, opened: 6);
        // Replaces level 6 with an empty 14 × 9 grid except for two reds at row 0, columns 4 and
        // 5, so one shot up clears the board.
        List<List<int>> level = Enumerable.Range(0, 14).Select(i => Enumerable.Repeat(-1, 9).ToList()).ToList();
        level[0][4] = level[0][5] = 0;
        Game.Find<BubbleShooterBase>().CreateLevel(level);
        Assert.Contains("button: Next", Shoot(g, Up));
        Assert.Contains("scene: LevelSelection", g.Do("tap Next"));
    }

    [Fact]
    public void PauseStopsTimeMusicAndShootingAndResumeWaitsForTheHideClip()
    {
        Game g = Level(1);
        string s = g.Do("tap Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("audio: Music menu paused", s);
        Assert.Contains("button: Resume", s);
        // The shot made during the pause does not fire: after resuming, the top row still holds
        // its two reds.
        g.Do("touch " + Up, "release");
        g.Do("tap Resume");
        // Resume restores time only after the hide clip: the scale is still 0 right after the tap
        // and back to 1 after 0.5 seconds.
        Assert.Equal(0f, Time.timeScale);
        s = g.Do("wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("audio: Music menu playing", s);
        Assert.DoesNotContain("button: Resume", s);
        s = g.Do("wait 2.5");
        Assert.Equal("         r r", Row(s, 1));
    }

    [Fact]
    public void PauseMenuRestartsTheLevelUnpausedOrLeavesForTheMenuOrTheList()
    {
        Game g = Level(1);
        Shoot(g, Left20);
        // Restart after a miss brings back the level's start board, normal time and the music.
        string s = g.Do("tap Pause", "tap Restart");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.Find<BubbleShooterBase>().IsGamePaused);
        Assert.Contains("audio: Music menu playing", s);
        Assert.Contains("text: level = 1", s);
        Assert.Equal(new[] { "         r r", "" }, Rows(s, 1, 2));
        Assert.Contains("scene: MainMenu", g.Do("tap Pause", "tap AHome"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("scene: LevelSelection", g.Do("tap Play", "tap Puzzle", "tap 1", "tap Pause", "tap ABack"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ExchangeSwapsThePlayerBubbleAndTheNextBubble()
    {
        Game g = Level(2, opened: 2, seed: 2);
        // Seed 2 deals green then red; Exchange swaps them.
        Assert.Equal("gr", Dealt(g.Do("screen")));
        Assert.Equal("rg", Dealt(g.Do("tap Exchange")));
        // The swapped-in red is what flies: it pops the reds above.
        Assert.Equal("       g g g r r r", Row(Shoot(g, Up), 1));
    }

    [Fact]
    public void GameCameraWidensANarrowScreenToTheBoardsWidthOnly()
    {
        // On a 720 × 1600 screen the size is raised so that the visible width, 2 × size × 720 /
        // 1600, is 6.4 units, the span between the walls at ±3.2. A wide 1280 × 720 screen keeps
        // size 5.
        new Game(width: 720, height: 1600).Do("tap Play", "tap Puzzle", "tap 1");
        Assert.Equal(6.4f, Camera.main.orthographicSize * 2f * 720f / 1600f, 3);
        new Game(width: 1280, height: 720).Do("tap Play", "tap Puzzle", "tap 1");
        Assert.Equal(5f, Camera.main.orthographicSize);
    }

    [Fact]
    public void ShowAimStopsAtABubbleOrTheTopAndCutsTheLastLegAfterAWall()
    {
        Level(1);
        AimController aim = Game.Find<AimController>();
        // Straight up, the dots run along x = 0 and stop where a 0.32-radius bubble touches the
        // reds at x ±0.32, y 5. The centres are then 0.64 apart, so the stop is at y = 5 − √(0.64²
        // − 0.32²) ≈ 4.446.
        aim.ShowAim(0.32f, null);
        Vector3[] dots = AimDots();
        Assert.All(dots, d => Assert.Equal(0f, d.x, 3));
        // Touching the reds at (-0.32, 5) and (0.32, 5).
        Assert.Equal(5f - (float)Math.Sqrt(0.64f * 0.64f - 0.32f * 0.32f), dots.Max(d => d.y), 3);

        foreach (float angle in new[] { 20f, 40f })
        {
            // Turned left, the path meets the wall first. Starting from y −4.4, moving 2.88
            // sideways climbs 2.88·cos/sin: 7.91 at 20°, so the bounce is at y 3.51 and the last
            // leg is 1.49 / 0.94 ≈ 1.59. At 40° the bounce is at y −0.97, and the leg of 7.79 is
            // cut to 2.
            aim.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            aim.ShowAim(0.32f, null);
            dots = AimDots();
            float a = angle * Mathf.Deg2Rad, sin = (float)Math.Sin(a), cos = (float)Math.Cos(a);
            // The left wall's face is at -3.2: the circle's centre bounces at -2.88.
            var bounce = new Vector3(-2.88f, -4.4f + 2.88f * cos / sin, 0);
            Assert.Contains(dots, d => Vector3.Distance(d, bounce) < 0.01f);
            // The top boundary's underside is at 5.32; a last leg longer than 2 is cut to 2.
            Vector3 end = bounce + new Vector3(sin, cos, 0) * Math.Min(2f, (5f - bounce.y) / cos);
            Assert.Equal(0f, Vector3.Distance(end, dots.OrderBy(d => d.y).Last()), 2);
        }
    }

    [Fact]
    public void ShooterBaseReadsTheBoardAndShakesItsBubblesUntilTold()
    {
        Game g = Level(1);
        BubbleShooterBase b = Game.Find<BubbleShooterBase>();
        // GetBubbleAt takes the row, then the column; row 14 is past the 14-row grid and gives
        // null. Type −1 counts empty cells, 14 × 9 − 2 = 124.
        Assert.Equal(0, b.GetBubbleAt(0, 4).BubbleType);
        Assert.Null(b.GetBubbleAt(14, 0));
        int[][] types = b.GetBubbleTypes();
        Assert.Equal(14, types.Length);
        Assert.Equal(new[] { -1, -1, -1, -1, 0, 0, -1, -1, -1 }, types[0]);
        Assert.Equal(2, b.GetNumberOfBubblesOfType(0));
        Assert.Equal(14 * 9 - 2, b.GetNumberOfBubblesOfType(-1));

        Transform holder = GameObject.Find("BubblesHolder").transform;
        bool shaking = true;
        // The holder keeps moving while the predicate returns true and is back at the origin once
        // it returns false.
        b.ShakeBubblesUntil(() => shaking);
        g.Do("wait 0.2");
        Assert.NotEqual(Vector3.zero, holder.position);
        shaking = false;
        g.Do("wait 0.2");
        Assert.Equal(Vector3.zero, holder.position);
    }

    [Fact]
    public void ShooterBaseEditModeHidesAndDealsThePlayerAndKillOrDropEmptiesTheBoard()
    {
        Game g = Level(1);
        BubbleShooterBase b = Game.Find<BubbleShooterBase>();
        // Edit mode empties the cannon row and hides the preview at column 2. Leaving it deals two
        // reds again and shows four previews.
        b.SetEditMode(true);
        string s = g.Do("wait 0.5");
        Assert.Equal("", Row(s, CannonRow));
        Assert.Equal(' ', Row(s, PreviewRow)[2]);
        b.SetEditMode(false);
        s = g.Do("wait 0.5");
        Assert.Equal("rr", Dealt(s));
        Assert.Equal(4, Previews(s));

        // KillAllBubbles marks each bubble as x at once; within a second they are gone and no type
        // 0 remains.
        b.KillAllBubbles();
        Assert.Equal("         x x", Row(g.Do("screen"), 1));
        Assert.Equal("", Row(g.Do("wait 1"), 1));
        Assert.Equal(0, b.GetNumberOfBubblesOfType(0));

        g.Do("tap Pause", "tap Restart");
        b = Game.Find<BubbleShooterBase>();
        // After a restart, DropAllBubbles also empties the board within a second.
        b.DropAllBubbles();
        Assert.Equal("", Row(g.Do("wait 1"), 1));
        Assert.Equal(0, b.GetNumberOfBubblesOfType(0));
    }
}
