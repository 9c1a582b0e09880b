// Starts the game in this process as the host does, on saved data of the test's own, and runs the
// host's commands. Each start begins from the state that a new process of the host would have.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OnePF;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static readonly List<string> Log = new List<string>();
    const BindingFlags Statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

    // prefs: "coins=1234 level=4 language=ES"; numbers are kept as ints, the rest as strings.
    // settings: the stand-ins' settings, as the host's options give them before the scene is built.
    public static void Start(string prefs = "", int seed = 1, Action settings = null)
    {
        Engine.Reset();
        MessengerInternal.eventTable.Clear();
        typeof(UserData).GetField("instance", Statics).SetValue(null, null);
        typeof(GameSets).GetField("instance", Statics).SetValue(null, null);
        foreach (FieldInfo f in typeof(OpenIABEventManager).GetFields(Statics))
        {
            f.SetValue(null, null);
        }
        Translator.listUpdateables.Clear();
        Core.sameColor.Clear();
        Core.sameNumbers.Clear();
        HelpController.LimitPoints = 0;
        GameData.NUMBER_MODE = GameData.NUMBER_MODE_ARABIGO;
        GameData.TIME_HINT = GameData.TIME_HINT_DEFAULT;
        GameData.FREEZE_RECHARGE = 25;
        Lang.LANGUAGE_DEFAULT = Lang.Languages.EN;
        OpenIAB.storeReachable = true;
        OpenIAB.price = "$0.99";
        FB.friends = new List<string> { "1001", "1002", "1003" };
        FB.Logout();
        Scene.ConnectionUrl = null;
        Commands.Quit = false;

        PlayerPrefs.FilePath = Path.GetTempFileName();
        foreach (string pair in prefs.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=');
            int n;
            if (int.TryParse(kv[1], out n))
            {
                PlayerPrefs.SetInt(kv[0], n);
            }
            else
            {
                PlayerPrefs.SetString(kv[0], kv[1]);
            }
        }
        UnityEngine.Random.InitState(seed);
        if (settings != null)
        {
            settings();
        }
        Log.Clear();
        Debug.Logger = Log.Add;
        Scene.Build();
        Engine.Run(0.2f);
    }

    // Runs the host's commands and gives what they printed.
    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            Commands.Execute(command, output);
        }
        return output.ToString();
    }

    public static string Show()
    {
        return Run("show");
    }

    // The gems on the board, as the game made them.
    public static List<GemClass> Gems()
    {
        return Enumerable.Range(0, Magic.Display.childCount).Select(i => Magic.Display.GetChild(i).GetComponent<GemClass>()).Where(g => g != null).ToList();
    }

    public static T Get<T>(string path) where T : Component
    {
        return Commands.Find(path).GetComponent<T>();
    }
}
