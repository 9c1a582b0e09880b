// Sets the stand-ins up from the options, builds the scene, runs a few frames and then
// the commands read from standard input until quit, the end of input or Application.Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Facebook;
using OnePF;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Options are read in order, and each option that takes a value consumes the next argument
    /// through ++i. Any other word prints the usage line and ends with exit code 2 before the scene
    /// is built.
    /// </summary>
    public static int Main(string[] args)
    {
        // The current thread and threads started later both use the invariant culture, so parsing
        // and printing numbers do not depend on the machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = Encoding.UTF8;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                case "--prefs": PlayerPrefs.FilePath = args[++i]; break;
                case "--store-unreachable": OpenIAB.storeReachable = false; break;
                case "--price": OpenIAB.price = args[++i]; break;
                case "--friends": FB.friends = new List<string>(args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries)); break;
                case "--connection-url": Scene.ConnectionUrl = args[++i]; break;
                default:
                    Console.Error.WriteLine("usage: host [--seed N] [--prefs FILE] [--store-unreachable] [--price P] [--friends id1,id2] [--connection-url URL]");
                    return 2;
            }
        }
        // Log lines go to standard output, interleaved with command results and errors.
        Debug.Logger = line => Console.Out.WriteLine(line);
        Scene.Build();
        // Five frames run before the first command is read.
        for (int i = 0; i < 5; i++)
        {
            Engine.RunFrame();
        }
        string command;
        // The loop ends on quit, on Application.isQuitting, or at the end of input; Main then
        // returns 0.
        while (!Commands.Quit && !Application.isQuitting && (command = Console.ReadLine()) != null)
        {
            Commands.Execute(command, Console.Out);
        }
        return 0;
    }
}
