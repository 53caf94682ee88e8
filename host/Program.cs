using System;
using System.IO;

/// <summary>
/// The start: does what the Unity player does for this game and no more. It loads the first scene (or the scene
/// named on the command line), runs frames and reads typed commands from standard input.
/// </summary>
public static class Program {
    public const string FirstScene = "Intro";

    public static int Main(string[] args) {
        var host = new HostSession(Console.Out);
        host.Start(args.Length > 0 ? args[0] : FirstScene, args.Length > 1 ? args[1] : null);
        string line;
        while (!host.QuitRequested && (line = Console.ReadLine()) != null) {
            host.Command(line);
        }
        return 0;
    }
}
