using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>Runs the program as the host joins it: a fresh start, typed commands, and what `show` prints.</summary>
public class HostRun {
    private readonly StringWriter output = new StringWriter();
    public readonly HostSession Session;

    /// <summary>The game reads its folders once per process (GameHandler.LOC_*), so all tests share one data folder.</summary>
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game_tests", Path.GetRandomFileName());

    static HostRun() { EngineHost.DataPath = DataPath; }

    public HostRun(string scene = null, string sceneType = null) {
        Session = new HostSession(output);
        if (scene != null) Session.Start(scene, sceneType);
        else EngineHost.Reset();
    }

    /// <summary>A new empty folder: a player's install with no game_Data yet.</summary>
    public static string NewFolder() {
        string folder = Path.Combine(Path.GetTempPath(), "game_tests", Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Starts the program itself (dotnet Host.dll) in the folder, types the commands and gives back all it printed.</summary>
    public static string Program(string folder, string[] args, params string[] commands) {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(typeof(HostSession).Assembly.Location);
        foreach (string arg in args) start.ArgumentList.Add(arg);
        using (Process process = Process.Start(start)) {
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (string command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.Close();
            process.WaitForExit(120000);
            return output.Result;
        }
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
