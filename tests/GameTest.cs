using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on empty saved state, and keeps what it prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "basketball-tests-prefs.txt");
    static readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        File.Delete(prefsFile);
        Console.SetOut(output);
        Program.Start();
    }

    /// <summary>
    /// A relaunch: the same saved state, a new scene.
    /// </summary>
    protected void Relaunch()
    {
        Program.Start();
    }

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands)
            Program.Run(command);
        return output.ToString();
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
    }
}
