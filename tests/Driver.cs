/*
 * Runs the built program as a child "dotnet" process, writes commands to its standard input and
 * gathers its standard output line by line. Folder makes a fresh data folder for each test. Do
 * marks the end of its commands with "sync", which the game does not know, so it can tell where
 * that reply ends. Dice parses the "look" listing into Die records. Dispose sends "quit" and waits
 * for the process to exit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

// Runs the game as a player would: typed commands in, what it prints out.
sealed class Game : IDisposable
{
    readonly Process process;
    /// <summary>
    /// Filled from the output event on another thread while Do removes lines from it, so the
    /// collection has to be a blocking one.
    /// </summary>
    readonly BlockingCollection<string> output = new BlockingCollection<string>();
    public readonly string Data;

    public Game(string data, params string[] args)
    {
        Data = data;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // The test's own arguments come after "--data", so a later flag such as "--platform" is
        // passed through as given.
        foreach (string a in new[] { typeof(Program).Assembly.Location, "--data", data }.Concat(args)) start.ArgumentList.Add(a);
        // With no catalog given, the game is pointed at a file URL that does not exist, so no test
        // reaches a real catalog by accident.
        if (!args.Contains("--catalog")) { start.ArgumentList.Add("--catalog"); start.ArgumentList.Add("file:///nonexistent/catalog.xml"); }
        process = Process.Start(start);
        // The handler is attached before BeginOutputReadLine so no line is missed; the null Data
        // that comes when the stream ends is dropped.
        process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    // A new data folder, with PlayerPrefs lines such as "rolls=2.0,8.2".
    public static string Folder(params string[] prefs)
    {
        // A random name keeps tests that run in parallel out of each other's folders.
        string dir = Path.Combine(Path.GetTempPath(), "dice-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // With no prefs given, an empty prefs file is written.
        File.WriteAllLines(Path.Combine(dir, "playerprefs.txt"), prefs);
        return dir;
    }

    // Sends the commands and returns what they printed ("sync" is no command, so it marks the end).
    public List<string> Do(params string[] commands)
    {
        foreach (string c in commands.Append("sync")) process.StandardInput.WriteLine(c);
        var lines = new List<string>();
        string line;
        while (output.TryTake(out line, 60000) && line != "unknown command: sync") lines.Add(line);
        return lines;
    }

    public string Screen() { return string.Join("\n", Do("screen")); }

    public List<Die> Dice()
    {
        var dice = new List<Die>();
        foreach (string line in Do("look"))
        {
            // Only objects on layer 9 count as dice; group 3 is the world height, groups 5 and 6
            // the screen point, and the material group is optional.
            Match m = Regex.Match(line, @"^(\S+) layer 9 at \((\S+), (\S+), (\S+)\) screen \((\S+), (\S+)\)(?: material (\S+))?");
            // This parser is only called after m.Success is checked on the next line.
            Func<int, float> f = i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            // Position keeps the whole line up to " screen", name and world position included, so
            // comparing it shows whether a die moved.
            if (m.Success) dice.Add(new Die { Name = m.Groups[1].Value, Y = f(3), ScreenX = f(5), ScreenY = f(6), Material = m.Groups[7].Value, Position = line.Split(" screen")[0] });
        }
        return dice;
    }

    public string[] History() { return File.ReadAllLines(Path.Combine(Data, "history.dat")); }
    public string Prefs() { return File.ReadAllText(Path.Combine(Data, "playerprefs.txt")); }

    public void Dispose()
    {
        process.StandardInput.WriteLine("quit");
        process.WaitForExit();
    }
}

class Die
{
    public string Name, Material, Position;
    public float ScreenX, ScreenY, Y;
    /// <summary>
    /// Dice are named after the face they show, so the name parses as the die's value.
    /// </summary>
    public int Value { get { return int.Parse(Name); } }
    /// <summary>
    /// Invariant culture keeps a decimal point in the tap command on any system locale.
    /// </summary>
    public string Tap { get { return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", ScreenX, ScreenY); } }
}
