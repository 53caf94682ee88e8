/*
 * Drives the unit editor, the animation-type editor and the skeleton editor through HostRun the
 * way a player clicks and types. Each test then checks both the screen text and the files written
 * under GameHandler's data folders. Helpers put a sprite sheet or an animation file in place, pick
 * an entry in the shared Misc_PickOption list by its visible text, and answer the Misc_InputText
 * prompt. Several tests save, clear Dont_Destroy_Creator.created and start a second HostRun of the
 * same scene to load what the first run wrote. All tests share one data folder and static game
 * state, so the Program collection keeps them from running in parallel.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The unit editor and the animation-type and skeleton editors.</summary>
[Collection("Program")]
public class EditorsTests {
    /// <summary>
    /// Hierarchy paths used by the host's click and show commands; Options is the container whose
    /// children Pick scans for a visible name.
    /// </summary>
    private const string Editor = "Canvas/V_UnitInfo";
    private const string Options = "Canvas/Misc_PickOption/Container/Container";
    private const string TypeEditor = "Canvas/V_UnitAnimTypeScene";
    private const string SkeletonEditor = "Canvas/V_AnimationSkeleton";

    /// <summary>A sprite sheet the player puts in Data/Textures for a new unit.</summary>
    private static void PutSpriteSheet(string fileName) {
        // Reading DataPath runs HostRun's static constructor, which sets EngineHost.DataPath
        // before GameHandler.LOC_TEXTURES is first read; the value itself is not used.
        string unused = HostRun.DataPath;
        Directory.CreateDirectory(GameHandler.LOC_TEXTURES);
        // The content is a blank 64×64 texture encoded as PNG; the tests only need the file to be
        // listed by its name.
        File.WriteAllBytes(GameHandler.LOC_TEXTURES + fileName, new Texture2D(64, 64).EncodeToPNG());
    }

    /// <summary>An animation the player has in Data/Animations.</summary>
    private static void PutAnimation(string name) {
        string unused = HostRun.DataPath;
        // The file is the animation's name plus .hka in LOC_ANIMATIONS, the same name the pick
        // lists and file checks in these tests use.
        SaveSystem.Save(GameHandler.LOC_ANIMATIONS, name + ".hka", SaveSystem.FileData.FileType.Animation, V_AnimationSystem.UnitAnim.GetUnitAnim(name).Save());
        V_AnimationSystem.UnitAnim.SetDirty();
    }

    /// <summary>Clicks the option of the open Misc_PickOption that shows this text.</summary>
    private static void Pick(HostRun run, string option) {
        // The match is renamed to Picked so the click can address it by a fixed path whatever its
        // position in the list; every item with that text is renamed.
        foreach (Transform item in HostSession.Find(Options).transform) {
            if (item.Find("Name").GetComponent<Text>().text == option) item.name = "Picked";
        }
        run.Do("click " + Options + "/Picked/Button");
    }

    private static void Type(HostRun run, string text) {
        // The text is typed into the open Misc_InputText and confirmed with its OkBtn in one Do
        // call.
        run.Do("type " + text, "click Canvas/Misc_InputText/OkBtn");
    }

    private static void NewUnit(HostRun run, string name) {
        // The new-unit flow asks for a sprite sheet first and then a name, so sheet.png must
        // already be in LOC_TEXTURES (see PutSpriteSheet).
        run.Do("click " + Editor + "/NewBtn");
        Pick(run, "sheet.png");
        Type(run, name);
    }

    [Fact]
    public void UnitWithAnActionAndItsConditionIsSavedAndLoadedAfterARestart() {
        PutSpriteSheet("sheet.png");
        var run = new HostRun("V_UnitInfo");
        NewUnit(run, "Knight");
        // The condition is made before the action, so the action's paramCondition pick list can
        // offer it under its readable name Enemy Near.
        run.Do("click " + Editor + "/BarContainer/NewButtonsContainer/newConditionBtn/Btn");
        Pick(run, "Has target in range");
        Type(run, "Enemy Near");
        run.Do("click " + Editor + "/BarContainer/NewButtonsContainer/newActionBtn/Btn");
        Pick(run, "Action");
        Type(run, "Strike");
        // Opens the new action's dialog, then its condition parameter, whose pick list holds the
        // condition made above.
        run.Do("click " + Editor + "/BarContainer/ActionsContainer/Action_1/Btn", "click " + Editor + "/DialogContainer/ParametersContainer/paramCondition/Btn");
        Pick(run, "Enemy Near");
        run.Do("click " + Editor + "/SaveBtn");
        Assert.Contains("Saved Knight", run.Screen("Canvas/Window_InfoDialog"));
        // The saved folder and file use the unit's internal name, looked up from the readable name
        // Knight: LOC_UNITINFO + name + "/" + name + ".hku".
        string name = UnitInfo.GetUnitInfo_NameReadable("Knight").name;
        Assert.True(File.Exists(GameHandler.LOC_UNITINFO + name + "/" + name + ".hku"));

        // The second HostRun plays a restart; created is cleared first so the new run does not
        // find the first run's flag set.
        Dont_Destroy_Creator.created = false;
        run = new HostRun("V_UnitInfo");
        run.Do("click " + Editor + "/LoadBtn");
        Pick(run, "Knight");
        run.Do("click " + Editor + "/BarContainer/ActionsContainer/Action_1/Btn");
        // After the reload the action keeps both its name and its link to the condition, shown by
        // the condition's readable name.
        Assert.Contains("Label \"Strike (Action)\"", run.Screen(Editor + "/DialogContainer/Label_Info"));
        Assert.Contains("Text \"Enemy Near\"", run.Screen(Editor + "/DialogContainer/ParametersContainer/paramCondition"));
    }

    [Fact]
    public void UnitFileKeepsActionsVariablesAndConditions() {
        // Builds and round-trips a unit through UnitInfo's file calls with no editor UI; DataPath
        // is read only to run HostRun's static constructor, as in PutSpriteSheet.
        string unused = HostRun.DataPath;
        UnitInfo unit = UnitInfo.Create("Archer");
        unit.GetExtraUnitVariableContainer().AddVariable(new VariableObject("arrows", VariableObject.Type.Int));
        var tint = new VariableObject("tint", VariableObject.Type.Color);
        tint.Set(valColor: "FF0000");
        unit.GetExtraUnitVariableContainer().AddVariable(tint);
        var targets = new VariableObject("targets", VariableObject.Type.Int_List);
        targets.Set(valIntList: new System.Collections.Generic.List<int> { 3, 5 });
        unit.GetExtraUnitVariableContainer().AddVariable(targets);
        UnitActionCondition condition = UnitActionCondition.CreateCondition(UnitActionCondition.Type.HasTargetInRange);
        condition.nameReadable = "In Range";
        unit.AddCondition(condition);
        UnitAction_Action action = (UnitAction_Action)UnitAction.CreateAction(UnitAction.Type.Action);
        action.nameReadable = "Shoot";
        action.actionCondition = condition;
        unit.AddAction(action);

        UnitInfo.File_Save(unit.name, unit);
        // File_Save takes the internal name, while File_Load takes the file name with its .hku
        // extension.
        UnitInfo loaded = UnitInfo.File_Load(unit.name + ".hku");

        // A new unit already holds a UnitVariables and an Attack action, so the one added Action
        // comes third, at index 2.
        Assert.Equal(new[] { UnitAction.Type.UnitVariables, UnitAction.Type.Attack, UnitAction.Type.Action }, loaded.actionList.ConvertAll(a => a.type));
        Assert.Equal("arrows", loaded.GetExtraUnitVariableContainer().variableList[0].name);
        Assert.Equal(VariableObject.Type.Int, loaded.GetExtraUnitVariableContainer().variableList[0].type);
        string color = null;
        // Get fills its ref argument; the Color variable gives back the hex string it was set
        // with.
        loaded.GetExtraUnitVariableContainer().variableList[1].Get(ref color);
        Assert.Equal("FF0000", color);
        System.Collections.Generic.List<int> numbers = null;
        // For an Int_List, Get also reports success through its return value.
        Assert.True(loaded.GetExtraUnitVariableContainer().variableList[2].Get(ref numbers));
        Assert.Equal(new[] { 3, 5 }, numbers);
        Assert.Equal("In Range", loaded.conditionList[0].nameReadable);
        // Same rather than Equal: after the load, the action points to the loaded condition object
        // itself, not to a separate copy.
        Assert.Same(loaded.conditionList[0], ((UnitAction_Action)loaded.actionList[2]).actionCondition);
        // Saving the loaded unit gives exactly the original's save text, so a round trip loses and
        // reorders nothing.
        Assert.Equal(unit.Save(), loaded.Save());
    }

    [Fact]
    public void LeavingWithUnsavedChangesAsksFirst() {
        PutSpriteSheet("sheet.png");
        var run = new HostRun("V_UnitInfo");
        NewUnit(run, "Rookie");
        // Twenty frames pass before LoadGameScene is clicked; because the new unit was never
        // saved, the editor asks before it leaves.
        run.Do("frames 20", "click " + Editor + "/LoadGameScene");
        Assert.Contains("There are unsaved changes", run.Screen("Canvas/Window_QuestionDialog"));
        // No keeps the editor scene active and removes its Blocker overlay.
        run.Do("click Canvas/Window_QuestionDialog/No/MouseButton", "frames 5");
        Assert.Equal("V_UnitInfo", SceneManager.GetActiveScene().name);
        Assert.Null(HostSession.Find(Editor + "/Blocker"));

        // Yes leaves without saving and opens the game scene with the test battle map.
        run.Do("click " + Editor + "/LoadGameScene", "click Canvas/Window_QuestionDialog/Yes/MouseButton", "frames 5");
        Assert.Equal("V_GameScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(HostSession.Find("pfV_Map_Test_Battle(Clone)"));
    }

    [Fact]
    public void PublishIsRefusedWithoutSteam() {
        PutSpriteSheet("sheet.png");
        // The thumbnail file is put in Workshop.WORKSHOP_LOC before the publish window is opened.
        File.WriteAllBytes(Workshop.WORKSHOP_LOC + "thumbnail.jpg", new Texture2D(64, 64).EncodeToPNG());
        var run = new HostRun("V_UnitInfo");
        NewUnit(run, "Scout");
        run.Do("click " + Editor + "/PublishBtn", "click " + Editor + "/PublishWindow/PublishBtn");
        // Without a running Steam client, the publish attempt ends in this info dialog.
        Assert.Contains("This user is not currently logged into Steam.", run.Screen("Canvas/Window_InfoDialog"));
    }

    [Fact]
    public void AnimationTypeIsSavedAndLoadedAfterARestart() {
        PutAnimation("Bow");
        var run = new HostRun("V_UnitAnimTypeScene");
        // A name cleared with Backspace and confirmed is refused with Invalid name, and the
        // dialog's Ok closes it before the real attempt.
        run.Do("click " + TypeEditor + "/NewBtn", "key Backspace", "click Canvas/Misc_InputText/OkBtn");
        Assert.Contains("Invalid name", run.Screen("Canvas/Window_InfoDialog"));
        run.Do("click Canvas/Window_InfoDialog/Ok/MouseButton", "click " + TypeEditor + "/NewBtn");
        Type(run, "Salute");
        // Down is one of the UnitAnimsContainer slots; its BtnIn opens the animation pick list,
        // where Bow appears because PutAnimation wrote it.
        run.Do("click " + TypeEditor + "/UnitAnimsContainer/Down/BtnIn");
        Pick(run, "Bow");
        run.Do("click " + TypeEditor + "/SaveBtn");
        // Saving writes <name>.hkt to LOC_ANIMATIONTYPES.
        Assert.True(File.Exists(GameHandler.LOC_ANIMATIONTYPES + "Salute.hkt"));

        Dont_Destroy_Creator.created = false;
        run = new HostRun("V_UnitAnimTypeScene");
        run.Do("click " + TypeEditor + "/LoadBtn");
        Pick(run, "Salute");
        Assert.Contains("Text \"Salute\"", run.Screen(TypeEditor + "/AnimationNameBtn"));
        // The reloaded type shows Bow in the UnitAnim field of its Left slot.
        Assert.Contains("UnitAnim \"Bow\"", run.Screen(TypeEditor + "/UnitAnimsContainer/Left"));
    }

    [Fact]
    public void SkeletonEditorBuildsAFrameAndSavesTheAnimation() {
        var run = new HostRun("V_AnimationSkeleton");
        // BodyParts shows one text line per added part, here Head: 1.
        run.Do("click " + SkeletonEditor + "/AddBodyPartBtn");
        Pick(run, "Head");
        Assert.Contains("\"Head: 1\\n\"", run.Screen(SkeletonEditor + "/BodyParts"));
        run.Do("click " + SkeletonEditor + "/SaveBtn");
        Type(run, "Nod");
        // Saving asks for a name and writes the animation straight to LOC_ANIMATIONS as Nod.hka.
        Assert.True(File.Exists(GameHandler.LOC_ANIMATIONS + "Nod.hka"));
        // The saved animation's first skeleton anim belongs to the Head preset and holds one
        // frame.
        V_AnimationSystem.V_Skeleton_Anim head = V_AnimationSystem.UnitAnim.GetUnitAnim("Nod").GetAnims()[0];
        Assert.Equal(V_AnimationSystem.BodyPart.Preset.Head, head.bodyPart.preset);
        Assert.Single(head.frames);
    }

    [Fact]
    public void AnimationPickListAfterASavedTypeHoldsOnlyRealAnimations() {
        PutAnimation("Wave");
        var run = new HostRun("V_UnitAnimTypeScene");
        run.Do("click " + TypeEditor + "/NewBtn");
        Type(run, "Slash");
        // Slash is saved and its info dialog dismissed before the Down slot's animation list is
        // opened.
        run.Do("click " + TypeEditor + "/SaveBtn", "click Canvas/Window_InfoDialog/Ok/MouseButton", "click " + TypeEditor + "/UnitAnimsContainer/Down/BtnIn");
        var listed = HostSession.Find(Options).transform.Cast<Transform>().Select(item => item.Find("Name").GetComponent<Text>().text);
        // Expected entries are the .hka file names without extension; both sides are sorted, so
        // only the entries and their counts matter, not list order.
        var files = Directory.GetFiles(GameHandler.LOC_ANIMATIONS, "*.hka").Select(Path.GetFileNameWithoutExtension);
        Assert.Contains("Wave", listed);
        Assert.Equal(files.OrderBy(name => name), listed.OrderBy(name => name));
    }

    [Fact]
    public void SkeletonAnimationIsSavedReloadedThroughLoadAndAPartDeleted() {
        var run = new HostRun("V_AnimationSkeleton");
        run.Do("click " + SkeletonEditor + "/AddBodyPartBtn");
        Pick(run, "Head");
        run.Do("click " + SkeletonEditor + "/AddBodyPartBtn");
        Pick(run, "Body");
        // Confirming the name prompt without typing anything is refused.
        run.Do("click " + SkeletonEditor + "/SaveBtn", "click Canvas/Misc_InputText/OkBtn");
        Assert.Contains("Invalid name", run.Screen("Canvas/Window_InfoDialog"));
        run.Do("click Canvas/Window_InfoDialog/Ok/MouseButton", "click " + SkeletonEditor + "/SaveBtn");
        Type(run, "Bend");
        // After Bend is saved, its info dialog is closed and Body is deleted in the editor only;
        // the file still holds both parts.
        run.Do("click Canvas/Window_InfoDialog/Ok/MouseButton", "click " + SkeletonEditor + "/DelBodyPartBtn");
        Pick(run, "Body");
        Assert.Contains("\"Head: 1\\n\"", run.Screen(SkeletonEditor + "/BodyParts"));

        run.Do("click " + SkeletonEditor + "/LoadBtn");
        // The Load list shows file names with their .hka extension, unlike the animation pick
        // list.
        Pick(run, "Bend.hka");
        Assert.Contains("\"Head: 1\\nBody: 1\\n\"", run.Screen(SkeletonEditor + "/BodyParts"));
        // Deleting from the reloaded animation removes Head and keeps Body.
        run.Do("click " + SkeletonEditor + "/DelBodyPartBtn");
        Pick(run, "Head");
        Assert.Contains("\"Body: 1\\n\"", run.Screen(SkeletonEditor + "/BodyParts"));
    }
}
