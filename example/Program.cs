// The engine's part, and no more: starts the game's assembly, runs the frame loop and hands typed characters to it.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    static bool ended;

    public static int Main()
    {
        Assembly game = Assembly.Load("TFE");
        EngineHost.Reset();
        // The web services the game contacts, as stand-ins on this machine; the settings point the game at them.
        var wordPress = new StandIns.WordPressStandInServer();
        WPServerSettings.instance.localServer = wordPress.url;
        var diploma = new StandIns.DiplomaStandInServer();
        Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", "diploma-service.example=" + diploma.url);
        var dictionaries = new StandIns.FileStandInServer(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "TFE", "Dictionaries"));
        TFEDictionarySettings.instance.url = dictionaries.url;
        EngineHost.RegisterScene("Mission", MissionScene.Build);
        // A new pilot who picked the first mission on the headquarters map.
        TFE.NewGame("Pilot", TFE.Difficulty.Easy, TFE.Mode.ARC);
        TFE.player.Mission = 1;
        EngineHost.Boot(game, "Mission");
        var report = new MissionReport();

        var typed = new ConcurrentQueue<char>();
        var reader = new Thread(() =>
        {
            // A live terminal hands over each key as it is pressed (Enter, Space, Escape and Backspace among them; Ctrl+D ends
            // the input); piped input comes a character at a time.
            int c;
            while ((c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true) is var key && key.Key != ConsoleKey.Backspace ? key.KeyChar : '\b') != -1 && c != 4) typed.Enqueue((char)c);
            Volatile.Write(ref ended, true);
        }) { IsBackground = true };
        reader.Start();

        // One frame a character; a live keyboard gets frames at the engine's pace.
        while (!Application.isQuitting)
        {
            if (typed.TryDequeue(out char ch))
            {
                // A capital letter is typed with Shift held, as on a keyboard.
                if (char.IsUpper(ch)) { EngineHost.PressKey(KeyCode.LeftShift); EngineHost.ReleaseKey(KeyCode.LeftShift); }
                EngineHost.TypeText(ch.ToString());
            }
            else if (Volatile.Read(ref ended)) break;
            EngineHost.Tick(1f / 60f);
            report.Frame();
            Thread.Sleep(16);
        }
        EngineHost.Tick(1f / 60f);
        return 0;
    }
}
