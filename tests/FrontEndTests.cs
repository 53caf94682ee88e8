using Xunit;

/// <summary>The engine stand-in runs every test in one process: tests that start the program run one at a time.</summary>
[CollectionDefinition("Program", DisableParallelization = true)]
public class ProgramCollection { }

[Collection("Program")]
public class FrontEndTests {
    [Fact]
    public void MainMenuShowsTheVersion() {
        var run = new HostRun("BattleRoyaleTycoon_MainMenu");
        run.Do("frames 2");
        Assert.Contains("Version \"v0.08 - 23-01-2019\"", run.Screen("Canvas/Window_Version"));
    }
}
