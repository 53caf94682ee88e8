using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 40 (workshop content) and 41 (lifetime stats).</summary>
[Collection("Program")]
public class WorkshopTests {
    private const string Window = "UICanvas/V_Window_NinjaTycoon_Workshop";

    /// <summary>A file the player puts in the Workshop folder (a sprite .png or a thumbnail .jpg).</summary>
    private static void PutFile(string fileName) {
        string unused = HostRun.DataPath;
        Directory.CreateDirectory(Workshop.WORKSHOP_LOC);
        File.WriteAllBytes(Workshop.WORKSHOP_LOC + fileName, new Texture2D(256, 256).EncodeToPNG());
    }

    [Fact]
    public void CustomNinjaIsCreatedFromASpriteAndListedAfterARestart() {
        string folder = HostRun.NewFolder();
        Directory.CreateDirectory(folder + "/game_Data/Workshop");
        File.WriteAllBytes(folder + "/game_Data/Workshop/kunoichi.png", new Texture2D(256, 256).EncodeToPNG());
        HostRun.Program(folder, new[] { "NinjaTycoon_Workshop" }, "click " + Window + "/createBtn", "click " + Window + "/subCreate/nameBtn",
            "key Backspace", "type Kunoichi", "key Return", "click " + Window + "/subCreate/createBtn", "click UICanvas/Window_QuestionDialog/Yes/MouseButton");
        Assert.Contains("Name=Kunoichi", File.ReadAllText(folder + "/game_Data/Workshop/ukunoichi/kunoichi.ini"));

        string again = HostRun.Program(folder, new[] { "NinjaTycoon_Workshop" }, "show " + Window + "/subLoaded");
        Assert.Contains("name \"Kunoichi\"", again);
    }

    [Fact]
    public void UploadIsRefusedWithoutSteam() {
        var run = new HostRun("NinjaTycoon_Workshop");
        PutFile("ronin.png");
        PutFile("roninThumbnail.jpg");
        Workshop.CreateNinjaObject(new Workshop.FileSprite("ronin"), "Ronin");
        Workshop.LoadAll(false);
        run.Do("click " + Window + "/uploadBtn", "click " + Window + "/subUpload/uploadBtn", "click UICanvas/Window_QuestionDialog/Yes/MouseButton");
        Assert.Contains("This user is not currently logged into Steam.", run.Screen("UICanvas/Window_InfoDialog"));
        Assert.False(Directory.Exists(Workshop.WORKSHOP_LOC + "_0"));
    }

    [Fact]
    public void WorkshopSceneCreatesAnObjectIni() {
        PutFile("dagger.png");
        var run = new HostRun("Workshop");
        run.Do("click UICanvas/WorkshopScene/BtnNewObject", "click UICanvas/WorkshopScene/Container_NewObject/BtnName", "key D", "key A", "key G",
            "key Return", "click UICanvas/WorkshopScene/Container_NewObject/BtnCreate", "frames 5");
        Assert.Equal("Type=Weapon\nName=Dag\nSpawnAs=FE\nUseCount=0", File.ReadAllText(Workshop.WORKSHOP_LOC + "dagger/dagger.ini"));
        Assert.Contains("Container_LoadedObjects", run.Screen("UICanvas/WorkshopScene"));
    }

    [Fact]
    public void ObjectWithNoNameIsRefused() {
        PutFile("club.png");
        var run = new HostRun("Workshop");
        run.Do("click UICanvas/WorkshopScene/BtnNewObject", "click UICanvas/WorkshopScene/Container_NewObject/BtnName", "key Return",
            "click UICanvas/WorkshopScene/Container_NewObject/BtnCreate");
        Assert.Contains("Name cannot be empty", run.Screen("UICanvas/Window_InfoDialog"));
        Assert.False(Directory.Exists(Workshop.WORKSHOP_LOC + "club"));
    }

    [Fact]
    public void ObjectIniIsReadBack() {
        PutFile("shuriken.png");
        Workshop.CreateObject(new Workshop.FileSprite("shuriken"), "Star-Blade 2", "Secondary", "Enemy", 3);
        Assert.Equal("Type=Secondary\nName=Star-Blade 2\nSpawnAs=E\nUseCount=3", File.ReadAllText(Workshop.WORKSHOP_LOC + "shuriken/shuriken.ini"));
        Workshop.LoadAll(false);
        Assert.Equal("Star-Blade 2", Workshop.GetWorkshopNinja("shuriken|shuriken").ninjaName);
    }

    private static int WorkersHiredInStatsFile(string folder) {
        Assert.True(SaveSystem.Load(folder + "/game_Data/Data/Stats.hks", out SaveSystem.FileData fileData));
        return int.Parse(Regex.Match(fileData.save, "N_WorkersHired:([0-9]+)").Groups[1].Value);
    }

    [Fact]
    public void StatsAreWrittenByAGameAndLoadedAtTheNextStart() {
        string folder = HostRun.NewFolder();
        HostRun.Program(folder, new[] { "V_GameScene", "NinjaTycoon" }, "frames 300");
        int firstGame = WorkersHiredInStatsFile(folder);
        Assert.True(firstGame > 0);

        HostRun.Program(folder, new[] { "V_GameScene", "NinjaTycoon" }, "frames 300");
        Assert.Equal(2 * firstGame, WorkersHiredInStatsFile(folder));
    }

    [Fact]
    public void StatIsReplacedOnlyWhenBetter() {
        new HostRun("Workshop");
        GameState_Stats.Type type = GameState_Stats.Type.N_BestArcadeTimeSurvived;
        int best = GameState_Stats.GetStats(type) + 100;
        Assert.True(GameState_Stats.ReplaceStatsIfBetter(type, best));
        Assert.False(GameState_Stats.ReplaceStatsIfBetter(type, best - 40));
        Assert.Equal(best, GameState_Stats.GetStats(type));
    }
}
