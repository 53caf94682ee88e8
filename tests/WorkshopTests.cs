/*
 * Drives the workshop screens and the lifetime stats through the engine host, and checks the files
 * left on disk. Some tests run one scene in-process with HostRun and script clicks, keys and
 * frames against it. Others call HostRun.Program twice on a fresh folder, so the second session
 * must read what the first one wrote under game_Data. PutFile seeds the workshop folder with a
 * generated image, and StatInFile reads one counter back out of the saved stats file. Tests that
 * leave units behind delete them again, because later battle scenes spawn every known unit.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Workshop content and lifetime stats.</summary>
[Collection("Program")]
public class WorkshopTests {
    /// <summary>
    /// Path prefix of the ninja workshop window. It is joined with child names in the click and
    /// show commands.
    /// </summary>
    private const string Window = "UICanvas/V_Window_NinjaTycoon_Workshop";

    /// <summary>A file the player puts in the Workshop folder (a sprite .png or a thumbnail .jpg).</summary>
    private static void PutFile(string fileName) {
        string unused = HostRun.DataPath;
        Directory.CreateDirectory(Workshop.WORKSHOP_LOC);
        // A blank 256x256 texture encoded as PNG serves as the content, even for the .jpg
        // thumbnail names.
        File.WriteAllBytes(Workshop.WORKSHOP_LOC + fileName, new Texture2D(256, 256).EncodeToPNG());
    }

    [Fact]
    public void CustomNinjaIsCreatedFromASpriteAndListedAfterARestart() {
        string folder = HostRun.NewFolder();
        Directory.CreateDirectory(folder + "/game_Data/Workshop");
        // The sprite goes into the new folder's game_Data/Workshop, where the spawned session
        // looks for workshop files.
        File.WriteAllBytes(folder + "/game_Data/Workshop/kunoichi.png", new Texture2D(256, 256).EncodeToPNG());
        // The first session creates a ninja from the sprite and clears the default name with
        // Backspace. It then types Kunoichi and confirms, and the ini lands in
        // ukunoichi/kunoichi.ini, which is the sprite name with a u prefix.
        HostRun.Program(folder, new[] { "NinjaTycoon_Workshop" }, "click " + Window + "/createBtn", "click " + Window + "/subCreate/nameBtn",
            "key Backspace", "type Kunoichi", "key Return", "click " + Window + "/subCreate/createBtn", "click UICanvas/Window_QuestionDialog/Yes/MouseButton");
        Assert.Contains("Name=Kunoichi", File.ReadAllText(folder + "/game_Data/Workshop/ukunoichi/kunoichi.ini"));

        // The second session on the same folder must list the ninja again, so it has to be loaded
        // from disk.
        string again = HostRun.Program(folder, new[] { "NinjaTycoon_Workshop" }, "show " + Window + "/subLoaded",
            "click " + Window + "/uploadBtn", "click " + Window + "/subUpload/uploadBtn", "show UICanvas/Window_QuestionDialog");
        Assert.Contains("name \"Kunoichi\"", again);
        // With no thumbnail in the folder there is nothing to upload.
        Assert.Contains("No active object UICanvas/Window_QuestionDialog", again);
    }

    [Fact]
    public void UploadIsRefusedWithoutSteam() {
        var run = new HostRun("NinjaTycoon_Workshop");
        PutFile("ronin.png");
        PutFile("roninThumbnail.jpg");
        // The ninja is created directly, and LoadAll(false) lists it before the upload clicks.
        Workshop.CreateNinjaObject(new Workshop.FileSprite("ronin"), "Ronin");
        Workshop.LoadAll(false);
        run.Do("click " + Window + "/uploadBtn", "click " + Window + "/subUpload/uploadBtn", "click UICanvas/Window_QuestionDialog/Yes/MouseButton");
        Assert.Contains("This user is not currently logged into Steam.", run.Screen("UICanvas/Window_InfoDialog"));
        // A refused upload must not leave a published folder such as _0 behind.
        Assert.False(Directory.Exists(Workshop.WORKSHOP_LOC + "_0"));
    }

    [Fact]
    public void WorkshopSceneCreatesAnObjectIni() {
        PutFile("dagger.png");
        var run = new HostRun("Workshop");
        // Keys D, A, G type Dag. The ini still takes its folder and file name from the sprite,
        // dagger, not from the typed name.
        run.Do("click UICanvas/WorkshopScene/BtnNewObject", "click UICanvas/WorkshopScene/Container_NewObject/BtnName", "key D", "key A", "key G",
            "key Return", "click UICanvas/WorkshopScene/Container_NewObject/BtnCreate", "frames 5");
        // Fields are newline-separated key=value pairs in a fixed order. With no choices made, the
        // type is Weapon, SpawnAs is FE and UseCount is 0.
        Assert.Equal("Type=Weapon\nName=Dag\nSpawnAs=FE\nUseCount=0", File.ReadAllText(Workshop.WORKSHOP_LOC + "dagger/dagger.ini"));
        Assert.Contains("Container_LoadedObjects", run.Screen("UICanvas/WorkshopScene"));
    }

    [Fact]
    public void ObjectWithNoNameIsRefused() {
        PutFile("club.png");
        var run = new HostRun("Workshop");
        // Pressing Return with nothing typed leaves the name empty. Creation must then show an
        // error and write no club folder.
        run.Do("click UICanvas/WorkshopScene/BtnNewObject", "click UICanvas/WorkshopScene/Container_NewObject/BtnName", "key Return",
            "click UICanvas/WorkshopScene/Container_NewObject/BtnCreate");
        Assert.Contains("Name cannot be empty", run.Screen("UICanvas/Window_InfoDialog"));
        Assert.False(Directory.Exists(Workshop.WORKSHOP_LOC + "club"));
    }

    [Fact]
    public void ObjectIniIsReadBack() {
        PutFile("shuriken.png");
        // The spawn choice Enemy is stored as SpawnAs=E, and the count 3 is stored as UseCount=3.
        Workshop.CreateObject(new Workshop.FileSprite("shuriken"), "Star-Blade 2", "Secondary", "Enemy", 3);
        Assert.Equal("Type=Secondary\nName=Star-Blade 2\nSpawnAs=E\nUseCount=3", File.ReadAllText(Workshop.WORKSHOP_LOC + "shuriken/shuriken.ini"));
        Workshop.LoadAll(false);
        // Loaded entries are looked up by folder and sprite name joined with a bar, here
        // shuriken|shuriken.
        Assert.Equal("Star-Blade 2", Workshop.GetWorkshopNinja("shuriken|shuriken").ninjaName);
    }

    [Fact]
    public void PublishedUnitPackIsListedAsAWorkshopUnitAfterARestart() {
        new HostRun("Workshop");
        // The _2002 pack folder mimics a published download: it holds a backup unit file, its
        // sprite and an ini naming it.
        string folder = HostRun.NewFolder(), pack = folder + "/game_Data/Workshop/_2002/";
        UnitInfo unit = UnitInfo.Create("Ogre");
        UnitInfo.File_Save_Backup(pack, unit.name, unit);
        File.WriteAllBytes(pack + unit.name + ".png", new Texture2D(64, 64).EncodeToPNG());
        File.WriteAllText(pack + unit.name + ".ini", "Type=Knight\nName=Ogre");

        // The restarted session must list Ogre among the loaded objects.
        string again = HostRun.Program(folder, new[] { "Workshop" }, "show UICanvas/WorkshopScene/Container_LoadedObjects");
        Assert.Contains("Name \"Ogre\"", again);
    }

    [Fact]
    public void APublishedUnitsPackLoadsBackAsAWorkshopUnitAndPacksWithItsData() {
        new HostRun("Workshop");
        PutFile("ogreThumbnail.jpg");
        UnitInfo unit = UnitInfo.Create("Ogre");
        File.WriteAllBytes(UnitInfo.File_Save(unit.name, unit) + unit.name + ".png", new Texture2D(64, 64).EncodeToPNG());
        // The empty callbacks ignore the upload result. The next step only relies on the tmp
        // folder this call leaves in the workshop folder.
        Workshop.Try_Upload_UnitInfo(GameHandler.LOC_UNITINFO + unit.name, "ogreThumbnail", "Ogre", m => { }, m => { });
        Directory.Move(Workshop.WORKSHOP_LOC + "tmp", Workshop.WORKSHOP_LOC + "_3003"); // as a subscriber's download lies
        Workshop.LoadAll(false);
        // After LoadAll, the unit is found through its parent folder name, _3003.
        Workshop_UnitInfo loaded = Workshop.workshopUnitInfoList.Find(u => u.parent == "_3003");
        Assert.Equal(unit.name, loaded.name);
        // CreatePack returns the pack's folder name under WORKSHOP_LOC, and that folder must hold
        // the unit's .hku data file.
        string pack = Workshop.CreatePack(new System.Collections.Generic.List<Workshop_Base> { loaded }, "Ogre Pack", "ogreThumbnail");
        Assert.True(File.Exists(Workshop.WORKSHOP_LOC + pack + "/" + unit.name + ".hku"));
        // The battle scenes of later tests spawn every unit there is: this one goes again.
        Workshop.workshopUnitInfoList.Remove(loaded);
        // The unit file, the fake download and the pack are deleted recursively, so later tests
        // never find them.
        foreach (string folder in new[] { GameHandler.LOC_UNITINFO + unit.name, Workshop.WORKSHOP_LOC + "_3003", Workshop.WORKSHOP_LOC + pack }) Directory.Delete(folder, true);
    }

    [Fact]
    public void OpeningTheUploadTabKeepsTheLoadedList() {
        var run = new HostRun("NinjaTycoon_Workshop");
        PutFile("samurai.png");
        Workshop.CreateNinjaObject(new Workshop.FileSprite("samurai"), "Samurai Blue");
        Directory.Move(Workshop.WORKSHOP_LOC + "usamurai", Workshop.WORKSHOP_LOC + "_1001"); // as a downloaded pack
        Workshop.LoadAll(false);
        // Switching to the upload tab and back must still show the loaded ninja.
        run.Do("click " + Window + "/uploadBtn", "click " + Window + "/loadedBtn");
        Assert.Contains("name \"Samurai Blue\"", run.Screen(Window + "/subLoaded"));
    }

    private static int StatInFile(string folder, string stat) {
        // Fails the test if the stats file cannot be loaded.
        Assert.True(SaveSystem.Load(folder + "/game_Data/Data/Stats.hks", out SaveSystem.FileData fileData));
        // The save text holds entries such as N_WorkersHired:12, and the regex takes the digits
        // after the stat name, here 12.
        return int.Parse(Regex.Match(fileData.save, stat + ":([0-9]+)").Groups[1].Value);
    }

    [Fact]
    public void StatsAreWrittenByAGameAndLoadedAtTheNextStart() {
        string folder = HostRun.NewFolder();
        // 300 frames of a game scene hire some workers, and the stat is saved by the end of the
        // session.
        HostRun.Program(folder, new[] { "V_GameScene", "NinjaTycoon" }, "frames 300");
        int firstGame = StatInFile(folder, "N_WorkersHired");
        Assert.True(firstGame > 0);

        HostRun.Program(folder, new[] { "V_GameScene", "NinjaTycoon" }, "frames 300");
        // Stats are lifetime totals. The second identical session starts from the loaded file, so
        // the count doubles, for example 7 becomes 14.
        Assert.Equal(2 * firstGame, StatInFile(folder, "N_WorkersHired"));
    }

    [Fact]
    public void AStatCountedJustBeforeLeavingAGameIsInTheFileAtTheNextStart() {
        string folder = HostRun.NewFolder();
        string game = "UICanvas/pfV_Window_NinjaTycoon_";
        // The session dismisses the assistant, places a wood generator, runs at top speed and
        // quits through the game menu. The building counted just before leaving must still reach
        // the file.
        HostRun.Program(folder, new[] { "V_GameScene", "NinjaTycoon" }, "frames 5", "click " + game + "Assistant(Clone)/okBtn",
            "click " + game + "Build(Clone)/container/WoodGenerator", "click " + game + "TimeControls(Clone)/superfast", "frames 600",
            "click " + game + "TimeControls(Clone)/options", "click UICanvas/pfV_Window_Generic_GameMenu(Clone)/QuitBtn", "frames 5");
        Assert.True(StatInFile(folder, "N_BuildingsConstructed") > 0);
    }

    [Fact]
    public void StatIsReplacedOnlyWhenBetter() {
        new HostRun("Workshop");
        GameState_Stats.Type type = GameState_Stats.Type.N_BestArcadeTimeSurvived;
        // Starting 100 above the stored value makes the first replace an improvement. The second
        // call, 40 lower, must be rejected and leave the best unchanged.
        int best = GameState_Stats.GetStats(type) + 100;
        Assert.True(GameState_Stats.ReplaceStatsIfBetter(type, best));
        Assert.False(GameState_Stats.ReplaceStatsIfBetter(type, best - 40));
        Assert.Equal(best, GameState_Stats.GetStats(type));
    }
}
