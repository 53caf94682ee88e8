using System.IO;
using UnityEngine;

/// <summary>Runs the program as the host joins it: a fresh start, typed commands, and what `show` prints.</summary>
public class HostRun {
    private readonly StringWriter output = new StringWriter();
    public readonly HostSession Session;

    /// <summary>The game reads its folders once per process (GameHandler.LOC_*), so all tests share one data folder.</summary>
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game_tests", Path.GetRandomFileName());

    static HostRun() { EngineHost.DataPath = DataPath; }

    public HostRun(string scene, string sceneType = null) {
        Session = new HostSession(output);
        Session.Start(scene, sceneType);
    }

    public string Do(params string[] commands) {
        foreach (string command in commands) Session.Command(command);
        return output.ToString();
    }

    public string Screen(string path = "") {
        var screen = new StringWriter();
        new HostSession(screen).Show(path);
        return screen.ToString();
    }
}
