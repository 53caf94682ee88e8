/*
 * Tests the save file format, each game's separate save, the options file and the language
 * fallback, all against the shared data folder. The constructor resets the engine before every
 * test.
 */
using System.IO;
using Xunit;

[Collection("Program")]
public class SaveAndSettingsTests {
    /// <summary>
    /// A HostRun with no scene only resets the engine. xUnit builds a new instance for each test,
    /// so every test starts from that reset.
    /// </summary>
    public SaveAndSettingsTests() { new HostRun(); }

    [Fact]
    public void SaveSystemGivesTheContentBackAndRefusesADamagedFile() {
        string folder = Path.Combine(HostRun.DataPath, "SaveTest");
        SaveSystem.Save(folder, "a.svb", SaveSystem.FileData.FileType.NinjaTycoonSave, "content\nwith lines");
        Assert.True(SaveSystem.Load(folder, "a.svb", out SaveSystem.FileData data));
        Assert.Equal("content\nwith lines", data.save);
        Assert.Equal(SaveSystem.FileData.FileType.NinjaTycoonSave, data.headerData.fileType);

        string path = Path.Combine(folder, "a.svb");
        byte[] bytes = File.ReadAllBytes(path);
        // XOR changes one byte in the middle of the file, and the damaged file must fail to load.
        bytes[bytes.Length / 2] ^= 0x5a;
        File.WriteAllBytes(path, bytes);
        Assert.False(SaveSystem.Load(folder, "a.svb", out data));
        // A plain text file with no save header also fails to load.
        File.WriteAllText(Path.Combine(folder, "b.svb"), "not a save file from this game, just text");
        Assert.False(SaveSystem.Load(folder, "b.svb", out data));
    }

    private static HostRun PlayButton(string button) {
        var run = new HostRun("BattleRoyaleTycoon_MainMenu");
        run.Do("frames 2", "key Space", "frames 2", "click Canvas/Window_MainMenu/Play/MouseButton", "frames 2", "click Canvas/Window_Play/" + button + "/MouseButton", "frames 30");
        return run;
    }

    [Fact]
    public void EachGamesContinueLoadsOnlyItsOwnSave() {
        HostRun run = PlayButton("NinjaTycoon");
        run.Do("click UICanvas/pfV_Window_NinjaTycoon_Assistant(Clone)/okBtn", "click UICanvas/pfV_Window_NinjaTycoon_Build(Clone)/container/WoodGenerator",
            "click UICanvas/pfV_Window_NinjaTycoon_TimeControls(Clone)/superfast", "frames 620");
        PlayButton("BattleRoyaleTycoon");
        BattleRoyaleTycoon.Bank.Load("{\"goldAmount\":12345}");
        // BattleRoyaleTycoon saves with 12345 gold after the NinjaTycoon game has run.
        BattleRoyaleTycoon.FileSystem.File_Save("park");

        run = PlayButton("NinjaTycoon_Continue");
        // NinjaTycoon's Continue still finds its own 270 wood after the other game's save.
        Assert.Contains("wood \"270\"", run.Screen("UICanvas/pfV_Window_NinjaTycoon_Info(Clone)"));
        NinjaTycoon.FileSystem.File_Save("campaign");
        PlayButton("BattleRoyaleTycoon_Continue");
        // Saving NinjaTycoon again leaves the park's 12345 gold intact.
        Assert.Equal(12345, BattleRoyaleTycoon.Bank.GetGoldAmount());
    }

    [Fact]
    public void OptionsAreSavedAndReadBackAtTheNextStart() {
        Options.MusicVolume = .25f;
        Options.LowMemoryMode = true;
        Options.Save(false);
        Options.MusicVolume = 1f;
        Options.LowMemoryMode = false;
        // The values are overwritten in memory first, so Init can only match the assertions by
        // reading the saved file.
        Options.Init();
        Assert.Equal(.25f, Options.MusicVolume);
        Assert.True(Options.LowMemoryMode);
    }

    [Fact]
    public void ALanguageWithoutItsFileFallsBackToEnglish() {
        Localization.Init();
        Localization.ClearChangeLanguageFuncs();
        Localization.SetLanguage(Localization.Language.Polish);
        Assert.Equal("Loading", Localization.GetString(Localization.Key.Loading));
        // English is set back so later tests in the process read English strings.
        Localization.SetLanguage(Localization.Language.English);
    }
}
