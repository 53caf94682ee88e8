using System.IO;
using UnityEngine;

/// <summary>Runs the program as the host joins it: a fresh start, typed commands, and what `show` prints.</summary>
public class HostRun {
    private readonly StringWriter output = new StringWriter();
    public readonly HostSession Session;

    public HostRun(string scene, string sceneType = null) {
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "game_tests", Path.GetRandomFileName());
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
