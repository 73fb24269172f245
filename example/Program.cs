using System;

/// <summary>
/// Starts the game at the main menu and plays it from typed commands, one a line, printing the
/// screen after each. Options: --data DIR (where the save file and settings are kept),
/// --screen WxH (the screen's size in pixels).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string data = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--screen")
            {
                string[] size = args[i + 1].Split('x');
                UnityEngine.EngineHost.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
            }
        }
        Host.Start(data);
        Console.Write(Host.Screen());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            if (!Host.Do(line)) break;
            Console.Write(Host.Screen());
        }
    }
}
