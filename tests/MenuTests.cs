/*
 * Checks the program's start and its menus by driving a Game with typed commands and reading the
 * screen text it returns, along with the engine host's records of played clips, opened URLs and
 * live objects. Several tests build a second Game on the same save folder, which acts as a
 * restart, to show that settings and the save outlive a run. The save file is read back with
 * BinaryFormatter so its content can be compared as one string.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

#pragma warning disable SYSLIB0011 // GameData's save file is written with BinaryFormatter.

/// <summary>The start and the menus.</summary>
public class MenuTests
{
    /// <summary>
    /// Counts live objects that carry a component of the given type, so a manager made again when
    /// the main menu reloads would show up as a count of 2.
    /// </summary>
    static int Count(Type type) => EngineHost.Objects.Count(o => o.GetComponent(type) != null);

    /// <summary>
    /// The save holds one serialized string; the cast throws if it holds any other type.
    /// </summary>
    static string Cookie(string dir)
    {
        using FileStream file = File.OpenRead(Path.Combine(dir, "cookie.dat"));
        return (string)new BinaryFormatter().Deserialize(file);
    }

    /// <summary>
    /// Notes how many clips were already played, runs the command, then skips that many, so only
    /// the clips this one command played are returned.
    /// </summary>
    static string[] PlayedBy(Game g, string command)
    {
        int n = EngineHost.Played.Count;
        g.Do(command);
        return EngineHost.Played.Skip(n).ToArray();
    }

    [Fact]
    public void StartMakesEachManagerOnceWritesTheDefaultSaveAndPlaysMenuMusic()
    {
        var g = new Game();
        // A fresh folder gets the default save at once: both scores 0, flag N, level 1 opened and
        // an empty bubble string.
        Assert.Equal("{\"best_score\":0,\"current_score\":0,\"flag\":\"N\",\"opened_level\":1,\"bubble_type\":\"\"}", Cookie(g.Dir));
        // AdsManager asks for an interstitial as it starts.
        Assert.Contains("ad: request interstitial interstitial-android", g.Do("screen"));
        // Going to the level list and back reloads the main menu, which is where duplicate
        // managers or a second start of the music would show.
        string screen = g.Do("tap Play", "tap Puzzle", "tap Back");

        Assert.Contains("scene: MainMenu", screen);
        foreach (Type t in new[] { typeof(LevelLoader), typeof(PopupManager), typeof(AudioManager), typeof(Prefs),
            typeof(LoadingManager), typeof(ShareManager), typeof(AppStoreManager), typeof(AdsManager),
            typeof(BubbleShooterSettingsManager), typeof(EventSystem), typeof(GameData) })
            Assert.True(Count(t) == 1, t.Name + " x" + Count(t));
        Assert.Contains("audio: Music menu playing", screen);
        // The menu and its settings panel ask for the music at each menu start; playing music goes on.
        Assert.Single(EngineHost.Played, "Music menu");
    }

    [Fact]
    public void PlayShowsTheModePanelCloseHidesItWhenTheClipEndsPuzzleOpensTheLevelList()
    {
        var g = new Game();
        Assert.DoesNotContain("button: Puzzle", g.Do("screen"));
        string screen = g.Do("tap Play");
        Assert.Contains("button: Puzzle", screen);
        Assert.Contains("button: Survival", screen);

        // Close leaves the panel on screen until its hide clip has run; 0.3 seconds is enough for
        // it to go.
        Assert.Contains("button: Puzzle", g.Do("tap Close"));
        Assert.DoesNotContain("button: Puzzle", g.Do("wait 0.3"));

        Assert.Contains("scene: LevelSelection", g.Do("tap Play", "tap Puzzle"));
    }

    [Fact]
    public void SoundAndMusicFlipTheirSettingIconAndAudioAndHoldAfterARestart()
    {
        var g = new Game();
        string screen = g.Do("tap Settings");
        Assert.Contains("button: Sound [sound-on]", screen);
        Assert.Contains("button: Music [music-on]", screen);

        Assert.Contains("button: Sound [sound-off]", g.Do("tap Sound"));
        // With sound already off, tapping Music plays nothing at all, not even the button effect.
        Assert.Empty(PlayedBy(g, "tap Music"));
        screen = g.Do("screen");
        Assert.Contains("button: Music [music-off]", screen);
        Assert.DoesNotContain("audio:", screen);

        // The restart keeps both settings off, and the menu starts no music.
        g = new Game(g.Dir);
        screen = g.Do("tap Settings");
        Assert.Contains("button: Sound [sound-off]", screen);
        Assert.Contains("button: Music [music-off]", screen);
        Assert.DoesNotContain("audio:", screen);

        screen = g.Do("tap Sound", "tap Music");
        Assert.Contains("button: Sound [sound-on]", screen);
        Assert.Contains("button: Music [music-on]", screen);
        Assert.Contains("audio: Music menu playing", screen);
        // With sound back on, Close plays only the button effect.
        Assert.Equal(new[] { "Effects button" }, PlayedBy(g, "tap Close"));
        Assert.DoesNotContain("button: Music", g.Do("wait 0.3"));
    }

    [Fact]
    public void ShareHandsTheOsTheMessageAndRateUsOpensTheStorePage()
    {
        const string share = "url: share:?text=Hey%2C%20I%27m%20playing%20this%20awesome%20Bubble%20Shooter%20game%3A&chooser=Share%20via...";
        // The store link is built from the application identifier the engine reports.
        string rate = "url: market://details?id=" + Application.identifier;
        var g = new Game();
        // Share and RateUs each open one URL, from the main menu and again from the settings
        // panel, four in all.
        Assert.Contains(share, g.Do("tap Share"));
        Assert.Contains(rate, g.Do("tap RateUs"));

        g.Do("tap Settings");
        Assert.Contains(share, g.Do("tap Share"));
        Assert.Contains(rate, g.Do("tap RateUs"));
        Assert.Equal(4, EngineHost.OpenedUrls.Count);
    }

    [Fact]
    public void CarouselSwipesOnePageRescalesStopsAtBothEndsAndJumpsOnButtonClick()
    {
        var g = new Game();
        UIScrollContent pages = Game.Find<UIScrollContent>();
        // On the first page a swipe toward it moves nothing; the centred page is drawn at scale
        // 0.8.
        Assert.Contains("image: Image (0) x0.8", g.Do("swipe 100 300"));
        Assert.Equal(0f, pages.transform.localPosition.y);

        // A swipe the other way moves exactly one page, 510 units; the page leaving the centre
        // shrinks to 0.5 and the new one grows to 0.8.
        string screen = g.Do("swipe 300 100");
        Assert.Equal(510f, pages.transform.localPosition.y);
        Assert.Contains("image: Image (0) x0.5", screen);
        Assert.Contains("image: Image (1) x0.8", screen);
        g.Do("swipe 200 200");
        Assert.Equal(510f, pages.transform.localPosition.y);

        // ButtonClick jumps straight to a page: 10 × 510 = 5100. A further swipe stays there, and
        // the reverse swipe steps back one page to 9 × 510 = 4590.
        pages.ButtonClick(10);
        Assert.Equal(5100f, pages.transform.localPosition.y);
        g.Do("swipe 300 100");
        Assert.Equal(5100f, pages.transform.localPosition.y);
        screen = g.Do("swipe 100 300");
        Assert.Equal(4590f, pages.transform.localPosition.y);
        Assert.Contains("image: Image (9) x0.8", screen);
        Assert.Contains("image: Image (10) x0.5", screen);
    }

    [Fact]
    public void FpsLabelShowsTheSmoothedFrameTimeAndRateInTheGame()
    {
        var g = new Game();
        // Two seconds of frames let the smoothed value settle at 16.7 ms, which the label also
        // shows as 60 fps.
        string screen = g.Do("tap Play", "tap Puzzle", "tap 1", "wait 2");
        Assert.Contains("scene: PuzzleGame", screen);
        Assert.Contains("label: 16.7 ms (60 fps)", screen);
    }

    [Fact]
    public void RemoveAdsRestoreAndUnlockLevelsOnlyPlayTheButtonSound()
    {
        var g = new Game();
        g.Do("tap Settings");
        foreach (string button in new[] { "RemoveAds", "RestoreIAP" })
            Assert.Equal(new[] { "Effects button" }, PlayedBy(g, "tap " + button));

        g.Do("tap Close", "wait 0.3", "tap Play", "tap Puzzle");
        // Taken before the tap, so any interstitial request the tap made would raise the count.
        int ads = GoogleMobileAds.Api.InterstitialAd.Requests.Count;
        Assert.Equal(new[] { "Effects button" }, PlayedBy(g, "tap UnlockLevels"));
        string screen = g.Do("screen");
        Assert.Contains("scene: LevelSelection", screen);
        Assert.Contains("button: LevelItem (2) [locked]", screen);
        Assert.Empty(EngineHost.OpenedUrls);
        Assert.Equal(ads, GoogleMobileAds.Api.InterstitialAd.Requests.Count);
    }

    [Fact]
    public void GameDataReadsBackItsSaveGivesZeroWithoutOneAndRefusesAFileThatIsNoString()
    {
        var g = new Game();
        string cookie = Path.Combine(g.Dir, "cookie.dat");
        // With no save file, LoadScore gives 0 instead of failing.
        File.Delete(cookie);
        Assert.Equal(0, GameData.instance.LoadScore());

        // SaveScore writes the fields ending in In; after the restart, LoadScore's values show in
        // the plain fields.
        GameData data = GameData.instance;
        (data.bestScoreIn, data.currentScoreIn, data.flagIn, data.openedLevelIn, data.bubbleTypeIn) = (42, 7, "Y", 3, "0,1");
        data.SaveScore();
        new Game(g.Dir);
        Assert.Equal(42, GameData.instance.LoadScore());
        Assert.Equal((7, "Y", 3, "0,1"), (GameData.instance.currentScore, GameData.instance.flag, GameData.instance.openedLevel, GameData.instance.bubbleType));

        // A save that holds a serialized int instead of a string makes startup throw, and the
        // message names System.Int32.
        using (FileStream file = File.Create(cookie)) new BinaryFormatter().Serialize(file, 42);
        Assert.Contains("System.Int32", Assert.Throws<SerializationException>(() => new Game(g.Dir)).Message);
    }
}
