/*
 * Keeps two dictionaries: English, loaded first and used as the fallback, and the active
 * language's; a lookup tries the active one, then English, then a name taken from the key.
 * SetLanguage swaps the active dictionary and then raises onChangeLanguage so listeners can
 * redraw, and GetText, GetStringBitmap and SetLanguage run Init first when English was never
 * loaded. The font follows the language: three languages switch to a font with their letters, and
 * GetStringBitmap keeps bitmap-font text in English for them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's texts in the active language, read from Resources/Localization/&lt;Language&gt;.txt
/// (lines "Key=Text", "{0}" marks where an argument goes). A language without a file, or a key
/// missing from it, falls back to English.
/// </summary>
public static class Localization {

    /// <summary>
    /// Each member's name is also the resource name LoadTextDic asks for, e.g. Portuguese_Brazil
    /// reads Localization/Portuguese_Brazil, so renaming one makes the lookup miss its file and
    /// fall back to English.
    /// </summary>
    public enum Language {
        English, French, German, Spanish, Portuguese_Brazil, Portuguese, Russian, Chinese_Simplified, Korean,
        Polish, Italian, Gibberish
    }

    /// <summary>
    /// Lookups use the member name as the key, so each name must match the text before '=' in the
    /// files; renaming a member without its lines makes its lookups fall back.
    /// </summary>
    public enum Key {
        Action, ActionName, ActionType, Actions, Add, AddCodeAction, AddCondition, All, AlwaysFalse,
        AlwaysTrue, Amount, AnimatedAction, Animation, AnimationSpeed, AnimationTrigger,
        AnimationTypeAlreadyExistsOverwriteQuestion, AnimationTypeName, ArcadeScore,
        AreYouSureYouWantToUploadWorkshop, Armor, Assistant_Arcade_1, Assistant_Level_2, Assistant_Welcome,
        AttackCancelDistance, AttackDamage, AttackDistance,
        AttackLogicPriority, AttackSpeed, AttacksRaiders, Back, Begin, BeginTrainingANinja, Blacksmith,
        BodyOffset, BodyScale, Boots, Both, BrowseWorkshop, BuildAGoldMine, BuildALibrary, BuildAThirdTower,
        BuildATrainingField, BuildAWoodHarvester, BuildAnim, BuildAnimType, BuildArea, BuildUnit,
        BuildersHut, BuildingsDamaged, Button_Back, Button_Select, CalcPositionDir, CalcPositionDistance,
        CanStartAttack, Cancel, CannotAfford, CannotOverwrite, CannotUploadDefaultUnits, CapsLock,
        ChangeType, CheckOutSteamDiscussions, ChooseAnimationFor, ChooseAnimationTypeToLoad,
        ChooseAnotherName, ChooseSpriteSheet, ChooseUnitToLoad, ClosestTarget, CodeActionType, CodeBlock,
        CodeBlockName, CodeBlocks, Combo_Bolt, Combo_Earthshatter, Combo_Flurry, Combo_Healing,
        Combo_Inspire, Combo_Refresh, Combo_Shield, Combo_Spike, Combo_SuperSelf, Combo_SuperSlash,
        Combo_Whirlwind, CompareType, CompleteAMissionWithMinDiff, CompleteAssassinateClanLeader,
        CompletePlanClanLeaderAssassination, CompleteScoutClanLeader, Condition, ConditionGroup,
        ConditionTest, ConditionType, Conditions, Congratulations, ConstructionArea, ContinueAnywayQuestion,
        ControllerRecommended, Controls_Attack, CooldownTimer, CraftAPieceOfEquip,
        CraftsEquipmentThatIncreases, Create, CreatingWorkshopPack, CustomObjects, Damage, DamageTrigger,
        Dash, DashDir, DashDistance, Dead, Death, DefaultVariables, Defending, Delete, Developer, Diamond,
        Direction, DirectionBetweenPositions, Distance, Divide, Down, DownLeft, DownRight, EndBattle,
        EndPosition, EnemiesKilled, Enemy, EquipmentTier, ExecuteCodeBlock, ExpandsBuildArea,
        FailedToUploadPackToWorkshop, Failure, Fast, FrameRate, Friendly, FullyTrainANinja, GameOver,
        GameSpeed, GathersIron, GathersStone, GoalComplete, Gold, GoldMine,
        GrantsSeveralBonusesToTheWholeVillage, HarvestIron, HarvestStone, HasTargetAmountInRange,
        HasTargetInRange, Heal, HealAmount, HealthAmount, Height, Helmet, Help, HideUI, Hiding, HireAWorker,
        HireAnotherWorker, HireNumWorkers, HoldPosition, Hospital, HouseNinja, HouseWorker, Howdy,
        IHopeYouEnjoyedIt, IdLikeToAskYouToWriteAReview, Idle, IdleAnimation, ImTheDeveloperGeneric,
        IncomingRaid, IncreasesGameSpeed, IncreasesSpeedOfBlacksmithCrafting, IncreasesSpeedOfHospital,
        IncreasesSpeedOfTraining, Infinite, Info, Injured, Injury, Inspire, Inspiring, Instructions,
        Intensity, InvalidName, Iron, IteratorVariable, Knights, KnockedTarget, Kunai, LargeVillage,
        LastMonth, LastMoveDir, Left, Library, Load, Loaded, LoadedObjects, Loading, LogicPriority,
        ManyThanks, Map, MaxUses, MaximumNumberOfNinjasSelected, MaximumTargets, MediumVillage, Menu,
        Menu_Credits, Menu_Newsletter, Menu_Options, Menu_Play, Menu_Quit, MismatchedTriggers, Mission,
        MissionsCompleted, MissionsFailed, MissionsSuccess, MoreCalneVelStudiosGames, MoveCodeActionDown,
        MoveCodeActionUp, MoveSpeed, Multiply, MustSelectNumberNinjas, MustSelectOneObject, Name,
        NameAlreadyExists, NameCannotBeEmpty, New, NewActionName, NewCodeBlockName, NewConditionName,
        NewObject, NewVariableName, NewsletterSignUp, Ninja, NinjaDied, NinjaFinishedTraining, NinjaInjured,
        NinjaIsAlreadySpecialized, NinjaSentToSecureRegion, Ninjas, NinjasRecruited, No, NoNinjaSelected,
        None, Normal, NumberDays, Object, ObjectName, ObjectType, Ok, OnAnimComplete, OnAnimStart,
        OnAttackBegin, OnAttackComplete, OnAttackTrigger, OnKnockbackSlideComplete, OnSlideComplete,
        OpenSteamPage, OurVillageIsNow, PackName, Pause, PeriodicAction, Position, PressKeyToBind, QuitGame,
        Raid, RaidOver, RaidersKilled, RaidsSurvived, Random, Range, ReallyUploadToWorkshopQuestion,
        RecruitANinja, RecruitNinja, RecruitNumNinjas, RemoveAction, RemoveCodeAction, RemoveCodeBlock,
        RemoveCondition, RemoveVariable, ResearchComplete, ResearchExpandedBuildArea, ResearchStoneHarvester,
        RetrainQuestion, Return, Right, Sandbox, Save, SaveAs, Saved, Scale, Secondary, SecureAllRegions,
        SelectObjectsToIncludeInPack, SendNinjaSecure, SetupANewOutpost, ShadowOffset, ShadowScale,
        ShakeCamera, SkillAgility, SkillAttack, SkillStealth, SkillSupport, Skill_Inspire, Slide,
        SmallVillage, SoLetMeKnowAnyThoughtsYouHave, SortingOrder, Sound, SpawnAs,
        SpawnPresetAnim_EffectDash, SpecialTraining, SpecialTrainingField, Speed,
        SpeedsRecoveryOfInjuredNinjas, Sprite, SpriteSheet, StartPosition, Stats,
        SteamReviewsHelpMakeTheGameBetter, Stone, StopTraining, StringAdd, Subtract, Success,
        SuccessfullyCompleteAMission, SuccessfullyUploadedToWorkshop, Superfast, TargetDir,
        TargetKnockbackSlide, TargetList, TargetObject, TargetObjectList, TargetRange, TargetSlide,
        TargetStun, TargetTeamType, TargetingGetClosestTarget, TargetingGetTargetList, Teleport,
        TeleportPosition, TestConditionTimer, Texture, ThankYouForPlaying, ThankYouForSupport,
        ThereAreUnsavedChanges, Thumbnail, Tier, Time, Timer, Tower, TowerDealsMoreDamage, TrainANinjaSpec,
        Training, TrainingField, TrainsNinjasInASpecialization, TrainsNinjasWithoutSending, Type, UnitName,
        UnlocksCraftingEquipmentTier, Up, UpLeft, UpRight, Upload, UploadWorkshop, UploadingToWorkshop,
        Value, VarChange, VarSet, VarTest, Variable, VariableName, VariableType, Variables, WalkAnimation,
        WalkFramerate, Waypoints, Weapon, Width, Wood, WoodGenerator, WorkersHired, Workshop,
        WorkshopPackCreated, Yes, YouCannotModifyWorkshop, ZoomIn, ZoomOut
    }

    public static Language activeLanguage = Language.English;
    public static event Action onChangeLanguage;

    /// <summary>
    /// Also serves as the "loaded" flag: the public entry points test it for null to decide whether
    /// to run Init.
    /// </summary>
    private static Dictionary<string, string> englishDic;
    /// <summary>
    /// Holds either a dictionary loaded for activeLanguage or englishDic itself, after Init or when
    /// the chosen language has no file.
    /// </summary>
    private static Dictionary<string, string> activeDic;

    public static void Init() {
        // A missing English file still gives an empty dictionary, so lookups never meet null and
        // fall through to the name fallback.
        englishDic = LoadTextDic(Language.English) ?? new Dictionary<string, string>();
        activeLanguage = Language.English;
        activeDic = englishDic;
    }

    public static void SetLanguage(Language language) {
        // Calling this before Init loads English first, so the fallback exists before the chosen
        // language replaces activeDic.
        if (englishDic == null) Init();
        activeLanguage = language;
        // A language without a file makes activeDic the English dictionary; a file lacking some
        // keys is still used, and GetText covers those keys from English.
        activeDic = LoadTextDic(language) ?? englishDic;
        // Raised only after both activeDic and activeLanguage hold the new language, so handlers
        // that call GetString or GetFont already see it.
        onChangeLanguage?.Invoke();
    }

    /// <summary>
    /// Drops every language-change listener; scene loads call it, as the listeners belong to the
    /// old scene's objects.
    /// </summary>
    public static void ClearChangeLanguageFuncs() {
        onChangeLanguage = null;
    }

    /// <summary>
    /// Key.Menu_Play looks up the line "Menu_Play=..."; the args go on to GetText unchanged.
    /// </summary>
    public static string GetString(Key key, params string[] args) {
        return GetText(key.ToString(), args);
    }

    /// <summary>
    /// Looks up a text by its name in the file; each argument replaces its "{i}" mark, or is
    /// appended after a space when the text has none.
    /// </summary>
    public static string GetText(string name, string[] args) {
        if (englishDic == null) Init();
        // The English lookup runs only when the active one fails, and writes its result into the
        // same text variable.
        if (!activeDic.TryGetValue(name, out string text) && !englishDic.TryGetValue(name, out text)) {
            // A name found in neither dictionary keeps what follows its last '.': "Menu.Play"
            // gives "Play", and a name without a dot is kept whole because LastIndexOf returns -1.
            text = name.Substring(name.LastIndexOf('.') + 1);
        }
        // Example: text "Recruit {0} ninjas" with args ["3", "now"] becomes "Recruit 3 ninjas",
        // then "Recruit 3 ninjas now" because "{1}" is absent. Replace swaps every copy of a mark,
        // and an argument that itself holds "{1}" is filled by the next pass.
        for (int i = 0; i < args.Length; i++) {
            string mark = "{" + i + "}";
            text = text.Contains(mark) ? text.Replace(mark, args[i]) : text + " " + args[i];
        }
        return text;
    }

    /// <summary>
    /// The text for the bitmap font, which has Latin letters only: English while a special-font
    /// language is active.
    /// </summary>
    public static string GetStringBitmap(Key key) {
        // Outside the three special-font languages this is the ordinary lookup. Inside them it
        // reads English only and skips the active dictionary; a key missing from English shows its
        // member name.
        if (!IsFontSpecial()) return GetString(key);
        if (englishDic == null) Init();
        return englishDic.TryGetValue(key.ToString(), out string text) ? text : key.ToString();
    }

    public static string GetLanguageString(Language language) {
        switch (language) {
            // English and Gibberish have no case of their own and show their enum name; the others
            // give the language's own name.
            default:                            return language.ToString();
            case Language.French:               return "Français";
            case Language.German:               return "Deutsch";
            case Language.Spanish:              return "Español";
            case Language.Portuguese_Brazil:    return "Português (Brasil)";
            case Language.Portuguese:           return "Português";
            case Language.Russian:              return "Русский";
            case Language.Chinese_Simplified:   return "简体中文";
            case Language.Korean:               return "한국어";
            case Language.Polish:               return "Polski";
            case Language.Italian:              return "Italiano";
        }
    }

    /// <summary>
    /// Languages whose letters the game's normal font lacks.
    /// </summary>
    public static bool IsFontSpecial() {
        return activeLanguage == Language.Russian || activeLanguage == Language.Chinese_Simplified || activeLanguage == Language.Korean;
    }

    public static Font GetFont() {
        // Chosen on each call from activeLanguage, so text already on screen keeps its old font
        // until it is set again, e.g. by an onChangeLanguage handler.
        return IsFontSpecial() ? GeneralAssets.i.f_NotoSans_Regular : GeneralAssets.i.f_Curzon_Regular;
    }

    /// <summary>
    /// Sets the text and font of the button parent/name's "Text" child.
    /// </summary>
    public static void SetText(Transform parent, string name, string text) {
        // Both Find calls must succeed and the result must carry a Text component; Find returns
        // null for a missing child, so the next call then throws.
        Text uiText = parent.Find(name).Find("Text").GetComponent<Text>();
        uiText.text = text;
        uiText.font = GetFont();
    }

    /// <summary>
    /// Returns null when Resources has no Localization/&lt;language&gt; text asset; Init and
    /// SetLanguage test for that to fall back.
    /// </summary>
    private static Dictionary<string, string> LoadTextDic(Language language) {
        TextAsset textAsset = Resources.Load<TextAsset>("Localization/" + language);
        if (textAsset == null) return null;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (string line in textAsset.text.Split('\n')) {
            int index = line.IndexOf('=');
            // Only the first '=' splits, so a text may contain '='; index > 0 skips lines without
            // '=' (-1) and lines with an empty key (0). The key is not trimmed. Splitting on '\n'
            // leaves a '\r' at the end of each value, which TrimEnd drops. "Ok=OK\r" gives key
            // "Ok" and value "OK". The two characters \n in a text become a line break, and a
            // repeated key keeps its last line.
            if (index > 0) dic[line.Substring(0, index)] = line.Substring(index + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
        return dic;
    }
}
