using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on empty saved state, and keeps what it prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string StartGame = "call UIManager.CALLBACK_BUTTON_StartDefaultGame";
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "basketball-tests-prefs.txt");
    static readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        File.Delete(prefsFile);
        Console.SetOut(output);
        Launch();
    }

    /// <summary>
    /// A new process on the saved state: the game's static state starts over and the scene is
    /// built again.
    /// </summary>
    protected void Launch()
    {
        SetStatic(typeof(GameManager), "first_launch", true);
        SetStatic(typeof(IAPManager), "m_StoreController", null);
        SetStatic(typeof(IAPManager), "m_StoreExtensionProvider", null);
        NormalGameMode.timerSpeedIncrease = 0.1f;
        StandInStore.Paid = false;
        Program.Start();
    }

    static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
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

    protected static UIManager.EditorReferences UI { get { return UIManager.instance.references; } }

    protected static int Score { get { return int.Parse(UI.scoreText1.text); } }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
    }
}
