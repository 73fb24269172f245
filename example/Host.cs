using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part for a player: starts the game, runs typed commands on the frame loop and
/// prints the screen as text. No rule of the game is decided here.
/// </summary>
public static class Host
{
    static Vector2 lastTouch;
    static int urlsShown, adsShown;

    public static void Start(string persistentDataPath = null)
    {
        if (persistentDataPath != null) EngineHost.PersistentDataPath = persistentDataPath;
        Scenes.Register();
        EngineHost.Start(LevelLoader.MainMenuScene);
        urlsShown = 0;
        adsShown = InterstitialAd.Requests.Count;
        EngineHost.Frame();
    }

    /// <summary>Runs one typed command; returns false on quit.</summary>
    public static bool Do(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        string arg = string.Join(" ", w.Skip(1));
        switch (w[0])
        {
            case "tap":
                Button button = FindButton(arg);
                if (button == null) Console.WriteLine("no button: " + arg);
                else Act(() => button.onClick.Invoke());
                break;
            case "touch":
            case "drag":
                lastTouch = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
                Act(() => EngineHost.Touch(w[0] == "touch" ? TouchPhase.Began : TouchPhase.Moved, lastTouch));
                break;
            case "release":
                Act(() => EngineHost.Touch(TouchPhase.Ended, lastTouch));
                break;
            case "swipe":
                Act(() =>
                {
                    EngineHost.GuiEvent(UnityEngine.EventType.MouseDown, new Vector2(float.Parse(w[1]), UnityEngine.Screen.height / 2));
                    EngineHost.GuiEvent(UnityEngine.EventType.MouseUp, new Vector2(float.Parse(w[2]), UnityEngine.Screen.height / 2));
                });
                break;
            case "wait":
                for (int i = (int)Math.Round(float.Parse(w[1]) * 60); i > 0; i--) EngineHost.Frame();
                break;
            case "screen":
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: tap NAME, touch X Y, drag X Y, release, swipe X1 X2, wait S, screen, quit");
                break;
        }
        return true;
    }

    // The input's frame, then one more so that what it started (a scene's Start) has run.
    static void Act(Action input)
    {
        input();
        EngineHost.Frame();
        EngineHost.Frame();
    }

    static IEnumerable<GameObject> Active => EngineHost.Objects.Where(g => g.activeInHierarchy);

    /// <summary>The active button with that object name or label; the newest first.</summary>
    public static Button FindButton(string name) => Active.Reverse().Select(g => g.GetComponent<Button>())
        .FirstOrDefault(b => b != null && b.enabled && (b.name == name || b.GetComponent<Text>()?.text == name));

    public static string Screen()
    {
        var s = new StringBuilder("scene: " + EngineHost.Scene + "\n");
        foreach (GameObject g in Active)
        {
            Text text = g.GetComponent<Text>();
            Image image = g.GetComponent<Image>();
            string sprite = image?.sprite != null ? " [" + image.sprite.name + "]" : "";
            if (g.GetComponent<Button>() != null)
                s.Append("button: " + g.name + (text != null && text.text != g.name ? " (" + text.text + ")" : "") + sprite + "\n");
            else if (text != null) s.Append("text: " + g.name + " = " + text.text + "\n");
            else if (image != null && g.transform.localScale != Vector3.one) s.Append($"image: {g.name} x{g.transform.localScale.x:0.0}\n");
            if (g.GetComponent<ScrollRect>() is ScrollRect scroll) s.Append($"scroll: {g.name} {scroll.horizontalNormalizedPosition:0.00}\n");
            if (g.GetComponent<AudioSource>() is AudioSource a && !a.mute && (a.isPlaying || a.isPaused))
                s.Append($"audio: {a.name} {a.clip.name} {(a.isPlaying ? "playing" : "paused")}\n");
        }
        foreach (string label in EngineHost.Labels) s.Append("label: " + label + "\n");
        foreach (string url in EngineHost.OpenedUrls.Skip(urlsShown)) s.Append("url: " + url + "\n");
        foreach (string ad in InterstitialAd.Requests.Skip(adsShown)) s.Append("ad: request interstitial " + ad + "\n");
        urlsShown = EngineHost.OpenedUrls.Count;
        adsShown = InterstitialAd.Requests.Count;
        return s.Append(Board()).ToString();
    }

    /// <summary>
    /// The camera's view as a grid of characters, half a bubble wide and a bubble row high: each
    /// active sprite is the first letter of its sprite's name; a sprite wider than two units
    /// (the top boundary) fills its whole row.
    /// </summary>
    public static string Board()
    {
        Camera cam = Camera.main;
        if (cam == null) return "";
        const float cellW = 0.32f, cellH = 0.554f;
        float halfH = cam.orthographicSize, halfW = halfH * UnityEngine.Screen.width / UnityEngine.Screen.height;
        Vector3 c = cam.transform.position;
        int cols = (int)Math.Round(2 * halfW / cellW) + 1, rows = (int)Math.Round(2 * halfH / cellH) + 1;
        var grid = new char[rows, cols];
        var order = new int[rows, cols];
        foreach (SpriteRenderer r in Active.Select(g => g.GetComponent<SpriteRenderer>()).Where(r => r != null && r.sprite != null))
        {
            Vector3 p = r.transform.position;
            int row = (int)Math.Round((c.y + halfH - p.y) / cellH), col = (int)Math.Round((p.x - c.x + halfW) / cellW);
            if (row < 0 || row >= rows || col < 0 || col >= cols) continue;
            bool wide = r.bounds.size.x >= 2f;
            for (int j = wide ? 0 : col; j <= (wide ? cols - 1 : col); j++)
                if (grid[row, j] == 0 || r.sortingOrder >= order[row, j])
                {
                    grid[row, j] = r.sprite.name[0];
                    order[row, j] = r.sortingOrder;
                }
        }
        var s = new StringBuilder("+" + new string('-', cols) + "+\n");
        for (int i = 0; i < rows; i++)
        {
            s.Append('|');
            for (int j = 0; j < cols; j++) s.Append(grid[i, j] == 0 ? ' ' : grid[i, j]);
            s.Append("|\n");
        }
        return s.Append("+" + new string('-', cols) + "+\n").ToString();
    }
}
