using System;
using System.IO;
using Xunit;

// The engine stand-in is one player with one set of objects, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started through the example's host on a save file of its own, as a person starts it,
/// with what it prints kept for the test.
/// </summary>
public sealed class Session : IDisposable
{
    readonly StringWriter output = new StringWriter();
    public readonly string SaveFile;
    public readonly Host Host;

    public Session(string url = Host.DefaultUrl, string saveFile = null)
    {
        SaveFile = saveFile ?? Path.Combine(Path.GetTempPath(), "race-test-" + Guid.NewGuid() + ".txt");
        Host = new Host(url, SaveFile, output);
    }

    public string Output { get { return output.ToString(); } }

    public Session Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
        return this;
    }

    /// <summary>What the screen command prints now.</summary>
    public string Screen()
    {
        int start = output.GetStringBuilder().Length;
        Do("screen");
        return Output.Substring(start);
    }

    /// <summary>Quits, then starts the game again on the same save file.</summary>
    public Session Restart()
    {
        Do("quit");
        return new Session(Host.DefaultUrl, SaveFile);
    }

    /// <summary>From the menu into the race of that track, up to the end of the countdown.</summary>
    public Session Race(int track)
    {
        return Do("wait 0.1", "click " + track, "wait 4.1");
    }

    public void Dispose()
    {
        File.Delete(SaveFile);
    }
}
