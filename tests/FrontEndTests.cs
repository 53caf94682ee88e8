/*
 * Runs the real program as a separate dotnet process in a new empty folder, sends it commands on
 * standard input and checks what it prints and the files it writes under game_Data. Commands are
 * written as one string joined by '|' and split into one line each. Because every test has its own
 * process and folder, these tests stay outside the shared "Program" collection, while the
 * collection definition here stops the in-process test classes from running at the same time.
 */
using System.IO;
using Xunit;

/// <summary>The engine stand-in runs every in-process test in one process: those tests run one at a time.</summary>
[CollectionDefinition("Program", DisableParallelization = true)]
public class ProgramCollection { }

/// <summary>The start and the menus: each test starts the program itself, as a player does, in a new install folder.</summary>
public class FrontEndTests {
    /// <summary>
    /// Escape speeds up the intro, so 200 frames reach ChooseLanguage instead of the 470 frames the
    /// boot test waits.
    /// </summary>
    private const string SkipIntro = "frames 20|key Escape|frames 200";
    /// <summary>
    /// Clicks the second choice in the language window, the one that saves Language=French.
    /// </summary>
    private const string French = "click Canvas/Window_MultipleChoice/Container/pfWindow_MultipleChoice_Single(Clone)#2/MouseButton|frames 10";
    private const string Menu = "Canvas/Window_MainMenu/";

    /// <summary>
    /// No command-line arguments are passed, and each piece between '|' becomes one line the
    /// program reads.
    /// </summary>
    private static string Play(string folder, string commands) { return HostRun.Program(folder, new string[0], commands.Split('|')); }

    [Fact]
    public void BootMakesTheFoldersAndTheIntroLeadsToChooseLanguage() {
        string folder = HostRun.NewFolder();
        string output = Play(folder, "frames 470|show");
        Assert.Contains("Scene: ChooseLanguage", output);
        Assert.True(Directory.Exists(Path.Combine(folder, "game_Data", "Data", "Units")));
        Assert.True(Directory.Exists(Path.Combine(folder, "game_Data", "Saves")));
    }

    [Fact]
    public void EscapeSpeedsTheIntroUp() {
        Assert.Contains("Scene: ChooseLanguage", Play(HostRun.NewFolder(), SkipIntro + "|show"));
    }

    [Fact]
    public void AChosenLanguageIsSavedAndChooseLanguageIsNotShownAgain() {
        string folder = HostRun.NewFolder();
        Assert.Contains("Scene: BattleRoyaleTycoon_MainMenu", Play(folder, SkipIntro + "|" + French + "|show"));
        Assert.Contains("Language=French", File.ReadAllText(Path.Combine(folder, "game_Data", "Data", "Options.txt")));
        // The second run uses the same folder without French, so the saved Options.txt is what
        // skips ChooseLanguage.
        string again = Play(folder, SkipIntro + "|show");
        Assert.DoesNotContain("ChooseLanguage", again);
        Assert.Contains("Scene: BattleRoyaleTycoon_MainMenu", again);
    }

    [Fact]
    public void MainMenuShowsOneWindowAtATimeWithTheVersionAndPlayOpensThePlayWindow() {
        string output = Play(HostRun.NewFolder(), SkipIntro + "|" + French + "|key Space|show Canvas|click " + Menu + "Play/MouseButton|show Canvas/Window_Play");
        Assert.Contains("Version \"v0.08 - 23-01-2019\"", output);
        Assert.Contains("  Window_MainMenu", output);
        // Only the output after the last "Scene:" line is checked, which is what the final show
        // printed.
        Assert.DoesNotContain("Window_PressAnyButton", output.Substring(output.LastIndexOf("Scene:")));
        // Upper-casing lets the text match whatever case the window uses.
        Assert.Contains("NINJA", output.Substring(output.LastIndexOf("Window_Play")).ToUpperInvariant());
    }

    [Fact]
    public void AChangedOptionIsKeptAfterARestart() {
        string folder = HostRun.NewFolder();
        // One right click on MusicVolume leaves it at 0.4, which is written to Options.txt.
        Play(folder, SkipIntro + "|" + French + "|key Space|click " + Menu + "Options/MouseButton|rclick Canvas/Window_Options/MusicVolume/MouseButton");
        Assert.Contains("MusicVolume=0.4", File.ReadAllText(Path.Combine(folder, "game_Data", "Data", "Options.txt")));
        string again = Play(folder, SkipIntro + "|key Space|click " + Menu + "Options/MouseButton|show Canvas/Window_Options/MusicVolume");
        // The saved 0.4 comes back after the restart and is shown as 40.
        Assert.Contains("40", again.Substring(again.LastIndexOf("MusicVolume")));
    }

    [Fact]
    public void ControlsShowTheirHints() {
        string output = Play(HostRun.NewFolder(), SkipIntro + "|" + French + "|key Space|show Canvas/Window_Controls");
        Assert.Contains("Label_Back \"RETOUR\"", output);
        Assert.Contains("Label_Select \"SÉLECTIONNER\"", output);
    }

    [Fact]
    public void ChoosingFrenchGivesTheMenuItsFrenchTexts() {
        Assert.Contains("Text \"JOUER\"", Play(HostRun.NewFolder(), SkipIntro + "|" + French + "|key Space|show " + Menu + "Play"));
    }

    [Fact]
    public void CreditsOpenTheStudioPage() {
        string output = Play(HostRun.NewFolder(), SkipIntro + "|" + French + "|key Space|click " + Menu + "Credits/MouseButton|click Canvas/Window_Credits/Twitter/MouseButton");
        Assert.Contains("OpenURL: https://twitter.com/ExampleGameStudio", output);
    }

    [Fact]
    public void QuitAsksFirstNoKeepsTheMenuAndYesEndsTheProgram() {
        string output = Play(HostRun.NewFolder(), SkipIntro + "|" + French + "|key Space|click " + Menu + "Quit/MouseButton|click Canvas/Window_QuestionDialog/No/MouseButton|show Canvas/Window_MainMenu"
            + "|click " + Menu + "Quit/MouseButton|click Canvas/Window_QuestionDialog/Yes/MouseButton|click Canvas/Window_ReviewMessage/Quit/MouseButton|show");
        // The show after No prints the main menu window right after the scene line.
        Assert.Contains("Scene: BattleRoyaleTycoon_MainMenu\nWindow_MainMenu", output);
        Assert.Contains("Application.Quit", output);
        // Nothing before the first main menu window line, printed after No, may contain
        // Application.Quit.
        Assert.DoesNotContain("Application.Quit", output.Substring(0, output.IndexOf("Window_MainMenu\n")));
        // The quit message is the last thing the process prints.
        Assert.EndsWith("Application.Quit\n", output);
    }
}
