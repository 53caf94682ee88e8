/*
 * Tracks one active goal per map level, pays its reward when its condition is met, and then moves
 * on to the next goal. A static table maps each goal Type to display text and a reward.
 * SetStartingGoal or Load picks the first goal, and SetActiveGoalType either completes it at once,
 * when its condition already holds, or subscribes to a game event that checks it again. The shared
 * activeGoalType and ClearEvents hold the current goal and the action that undoes its
 * subscriptions. CompleteGoal runs ClearEvents, pays the reward, raises OnCompletedActiveGoal and
 * activates the following enum value, so goals form a chain ordered by the enum.
 */
using System;
using System.Collections.Generic;

public static partial class NinjaTycoon {

    public static partial class GoalSystem {
        /// <summary>
        /// Holds per-goal static data: a title evaluated when read and the reward paid when the
        /// goal completes.
        /// </summary>
        private class TypeInfo {
            /// <summary>
            /// Every goal Type that SetActiveGoalType uses needs an entry here, because GetTypeInfo
            /// indexes the dictionary directly and a missing key throws KeyNotFoundException. None
            /// and Complete have a zero reward and empty text. Entries built with a lambda format a
            /// parameterised localization string each time the title is read. For example, L1_13
            /// yields the RecruitNumNinjas text with "4" inserted.
            /// </summary>
            public static readonly Dictionary<Type, TypeInfo> typeInfoDic = new Dictionary<Type, TypeInfo> {
                { Type.None, new TypeInfo(0, string.Empty) },

                { Type.Complete, new TypeInfo(0, string.Empty) },

                { Type.L1_1, new TypeInfo(100, Localization.Key.BuildAWoodHarvester) },
                { Type.L1_2, new TypeInfo(100, Localization.Key.HireAWorker) },
                { Type.L1_3, new TypeInfo(100, Localization.Key.BuildAGoldMine) },
                { Type.L1_4, new TypeInfo(100, Localization.Key.HireAnotherWorker) },
                { Type.L1_5, new TypeInfo(100, Localization.Key.RecruitANinja) },
                { Type.L1_6, new TypeInfo(100, Localization.Key.SuccessfullyCompleteAMission) },
                { Type.L1_7, new TypeInfo(100, Localization.Key.BuildALibrary) },
                { Type.L1_8, new TypeInfo(100, Localization.Key.ResearchStoneHarvester) },
                { Type.L1_9, new TypeInfo(100, Localization.Key.BuildATrainingField) },
                { Type.L1_10, new TypeInfo(100, Localization.Key.BeginTrainingANinja) },
                { Type.L1_11, new TypeInfo(100, () => Localization.GetString(Localization.Key.CompleteAMissionWithMinDiff, "2")) },
                { Type.L1_12, new TypeInfo(100, () => Localization.GetString(Localization.Key.CraftAPieceOfEquip, "1")) },
                { Type.L1_13, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "4")) },
                { Type.L1_14, new TypeInfo(100, Localization.Key.CompleteScoutClanLeader) },
                { Type.L1_15, new TypeInfo(100, Localization.Key.BuildAThirdTower) },
                { Type.L1_16, new TypeInfo(100, Localization.Key.ResearchExpandedBuildArea) },
                { Type.L1_17, new TypeInfo(100, () => Localization.GetString(Localization.Key.HireNumWorkers, "20")) },
                { Type.L1_18, new TypeInfo(100, () => Localization.GetString(Localization.Key.CraftAPieceOfEquip, "2")) },
                { Type.L1_19, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "7")) },
                { Type.L1_20, new TypeInfo(100, Localization.Key.CompletePlanClanLeaderAssassination) },
                { Type.L1_21, new TypeInfo(100, Localization.Key.FullyTrainANinja) },
                { Type.L1_22, new TypeInfo(100, () => Localization.GetString(Localization.Key.CompleteAMissionWithMinDiff, "5")) },
                { Type.L1_23, new TypeInfo(100, Localization.Key.TrainANinjaSpec) },
                { Type.L1_24, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "10")) },
                { Type.L1_25, new TypeInfo(100, () => Localization.GetString(Localization.Key.CraftAPieceOfEquip, "3")) },
                { Type.L1_26, new TypeInfo(100, Localization.Key.CompleteAssassinateClanLeader) },
                { Type.L1_27, new TypeInfo(100, Localization.Key.SendNinjaSecure) },
                { Type.L1_28, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "10")) },
                { Type.L1_29, new TypeInfo(100, Localization.Key.SecureAllRegions) },
                { Type.L1_30, new TypeInfo(100, Localization.Key.SetupANewOutpost) },

                { Type.L2_0, new TypeInfo(100, Localization.Key.HireAWorker) },
                { Type.L2_1, new TypeInfo(100, Localization.Key.RecruitANinja) },
                { Type.L2_2, new TypeInfo(100, Localization.Key.BuildATrainingField) },
                { Type.L2_3, new TypeInfo(100, () => Localization.GetString(Localization.Key.CompleteAMissionWithMinDiff, "4")) },
                { Type.L2_4, new TypeInfo(100, () => Localization.GetString(Localization.Key.HireNumWorkers, "10")) },
                { Type.L2_5, new TypeInfo(100, () => Localization.GetString(Localization.Key.CraftAPieceOfEquip, "2")) },
                { Type.L2_6, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "5")) },
                { Type.L2_7, new TypeInfo(100, () => Localization.GetString(Localization.Key.CompleteAMissionWithMinDiff, "7")) },
                { Type.L2_8, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "10")) },
                { Type.L2_9, new TypeInfo(100, Localization.Key.CompleteAssassinateClanLeader) },
                { Type.L2_10, new TypeInfo(100, Localization.Key.SetupANewOutpost) },

                { Type.L3_0, new TypeInfo(100, Localization.Key.HireAWorker) },
                { Type.L3_1, new TypeInfo(100, Localization.Key.RecruitANinja) },
                { Type.L3_2, new TypeInfo(100, () => Localization.GetString(Localization.Key.HireNumWorkers, "10")) },
                { Type.L3_3, new TypeInfo(100, () => Localization.GetString(Localization.Key.RecruitNumNinjas, "5")) },
                { Type.L3_4, new TypeInfo(100, () => Localization.GetString(Localization.Key.CraftAPieceOfEquip, "3")) },
                { Type.L3_5, new TypeInfo(100, () => Localization.GetString(Localization.Key.CompleteAMissionWithMinDiff, "7")) },
                { Type.L3_6, new TypeInfo(100, Localization.Key.CompleteAssassinateClanLeader) },
                { Type.L3_7, new TypeInfo(100, Localization.Key.SecureAllRegions) },
            };
            /// <summary>
            /// GetText calls this on every read. Depending on which constructor built the entry, it
            /// returns fixed text, does a localization lookup, or runs a caller-supplied formatter.
            /// </summary>
            private Func<string> getTextFunc;
            /// <summary>
            /// GiveReward adds this to the player's resources when the goal completes.
            /// </summary>
            public ResourceAmount reward;
            /// <summary>
            /// Wraps the fixed text in a closure so GetText works the same way for every entry. The
            /// reward is always gold here.
            /// </summary>
            public TypeInfo(int goldReward, string text) {
                getTextFunc = () => text;
                reward = new ResourceAmount(Resource.Type.Gold, goldReward);
            }
            /// <summary>
            /// Puts off the localization lookup until each GetText call instead of resolving it
            /// when the table is built.
            /// </summary>
            public TypeInfo(int goldReward, Localization.Key localizationKey) {
                getTextFunc = () => Localization.GetString(localizationKey);
                reward = new ResourceAmount(Resource.Type.Gold, goldReward);
            }
            public TypeInfo(int goldReward, Func<string> getTextFunc) {
                this.getTextFunc = getTextFunc;
                reward = new ResourceAmount(Resource.Type.Gold, goldReward);
            }
            /// <summary>
            /// Unlike the other constructors, this one takes a ready-made reward, so the resource
            /// type is not limited to gold.
            /// </summary>
            public TypeInfo(string text, ResourceAmount reward) {
                getTextFunc = () => text;
                this.reward = reward;
            }
            /// <summary>
            /// Throws KeyNotFoundException for a type that has no table entry.
            /// </summary>
            public static TypeInfo GetTypeInfo(Type type) {
                return typeInfoDic[type];
            }
            public string GetText() {
                return getTextFunc();
            }
        }

        /// <summary>
        /// Restores the active goal from a save; the first field of the GOALSYSTEM section holds
        /// the goal's integer value. Going through SetActiveGoalType creates the event
        /// subscriptions again. A goal whose condition already holds in the loaded state completes
        /// straight away.
        /// </summary>
        public static void Load(string save) {
            string[] data = MyUtils.LoadStringWithEndpoints(save, "GOALSYSTEM");
            Type activeGoalType = MyUtils.GetEnumFromStringInt<Type>(data[0]);
            SetActiveGoalType(activeGoalType);
        }
        /// <summary>
        /// Map levels that are not listed fall through the default label to the Level_1 goal chain.
        /// </summary>
        public static void SetStartingGoal(MapLevel.Type mapLevelType) {
            UnityEngine.Debug.Log("GoalSystem Starting (" + mapLevelType + ")");
            switch (mapLevelType) {
            default:
            case MapLevel.Type.Level_1:
                SetActiveGoalType(Type.L1_1);
                break;
            case MapLevel.Type.Level_2:
                SetActiveGoalType(Type.L2_1);
                break;
            case MapLevel.Type.Level_3:
                SetActiveGoalType(Type.L3_1);
                break;
            }
        }
        /// <summary>
        /// The text is produced on each call through the entry's function, so it reflects the
        /// current localization.
        /// </summary>
        public static string GetActiveGoalTitle() {
            return TypeInfo.GetTypeInfo(activeGoalType).GetText();
        }
        public static ResourceAmount GetActiveGoalReward() {
            return TypeInfo.GetTypeInfo(activeGoalType).reward;
        }
        /// <summary>
        /// ClearEvents must hold no live subscriptions from an earlier goal; CompleteGoal clears
        /// them before it calls here. activeGoalType is assigned before the switch because the
        /// completion paths read it.
        /// </summary>
        private static void SetActiveGoalType(Type type) {
            activeGoalType = type;
            // Each case uses one of three patterns. The first tests now and otherwise tests again
            // on an event (TestActionOrSubscribe and its wrappers). The second completes on the
            // first firing of an event (CompleteActiveGoalOnEvent). The third is a custom handler
            // that reads the event data and completes only when a threshold is met.
            switch (activeGoalType) {
            case Type.L1_1:
                TestBuildingAmount(BuildingType.WoodGenerator, 1);
                break;
            case Type.L1_2:
                CompleteActiveGoalOnEvent(Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L1_3:
                TestBuildingAmount(BuildingType.GoldMine, 1);
                break;
            case Type.L1_4:
                CompleteActiveGoalOnEvent(Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L1_5:
                CompleteActiveGoalOnEvent(Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L1_6:
                CompleteActiveGoalOnEvent(V_Window_NinjaTycoon_MissionResult.GetInstance().OnShowInstance_SubUnsub);
                break;
            case Type.L1_7:
                TestBuildingAmount(BuildingType.Library, 1);
                break;
            case Type.L1_8:
                TestResearch(Research.Type.HarvestStone);
                break;
            case Type.L1_9:
                TestBuildingAmount(BuildingType.TrainingField, 1);
                break;
            case Type.L1_10:
                CompleteActiveGoalOnEvent(V_Window_NinjaTycoon_TrainingSetup.GetInstance().OnBeginTraining_SubUnsub);
                break;
            case Type.L1_11:
                // Completes only when a finished mission's difficulty is at least 1. Easier
                // missions leave the handler subscribed for the next mission.
                MyUtils.EventHandlerClass.Create(Mission.OnFinishedMission_SubUnsub, (sender, e) => {
                    Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;
                    if (args.missionInfo.difficulty >= 1) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L1_12:
                CompleteActiveGoalOnEvent(Equip.OnEquipCrafted_SubUnsub);
                break;
            case Type.L1_13:
                // Counts ninjas now and again after each recruit, so ninjas recruited before this
                // goal became active still count.
                TestActionOrSubscribe(() => GetAmountNinja() >= 4, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L1_14:
                TestActionOrSubscribe(() => MapLevel.mapLevel_MissionCompleted_ScoutClanLeaderBase, Mission.OnFinishedMission_SubUnsub);
                break;
            case Type.L1_15:
                TestBuildingAmount(BuildingType.Tower, 3);
                break;
            case Type.L1_16:
                TestResearch(Research.Type.BuildArea_1);
                break;
            case Type.L1_17:
                // Re-tested on hiring a worker, so the worker count is checked when a worker is
                // hired or when the goal is first set.
                TestActionOrSubscribe(() => GetAmountWorker() >= 20, Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L1_18:
                // Only crafted equipment of tier 2 or higher completes the goal. The sender is
                // cast to Equip and treated as the crafted item.
                MyUtils.EventHandlerClass.Create(Equip.OnEquipCrafted_SubUnsub, (sender, e) => {
                    Equip equip = sender as Equip;
                    if (equip.GetTier() >= 2) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L1_19:
                TestActionOrSubscribe(() => GetAmountNinja() >= 7, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L1_20:
                TestActionOrSubscribe(() => MapLevel.mapLevel_MissionCompleted_PlanClanLeaderAssassination, Mission.OnFinishedMission_SubUnsub);
                break;
            case Type.L1_21:
                // Completes once at least one ninja is available for specialization training. The
                // check runs again whenever any ninja changes state.
                TestActionOrSubscribe(() => Ninja.GetNinjaListAvailableForTrainingSpecialization().Count > 0, Ninja.OnAnyNinjaChangeState_SubUnsub);
                break;
            case Type.L1_22:
                MyUtils.EventHandlerClass.Create(Mission.OnFinishedMission_SubUnsub, (sender, e) => {
                    Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;
                    if (args.missionInfo.difficulty >= 4) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L1_23:
                MyUtils.EventHandlerClass.Create(SkillTraining.OnAnyTrainingCompleted_SubUnsub, (sender, e) => {
                    SkillTraining.OnTrainingCompletedEventArgs args = e as SkillTraining.OnTrainingCompletedEventArgs;
                    // Only a completed training of type Spec counts; any other training leaves the
                    // handler subscribed.
                    if (args.trainType == SkillTrainer.Type.Spec) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L1_24:
                TestActionOrSubscribe(() => GetAmountNinja() >= 10, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L1_25:
                MyUtils.EventHandlerClass.Create(Equip.OnEquipCrafted_SubUnsub, (sender, e) => {
                    Equip equip = sender as Equip;
                    if (equip.GetTier() >= 3) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L1_26:
                TestActionOrSubscribe(() => MapLevel.mapLevel_MissionCompleted_AssassinateClanLeader, Mission.OnFinishedMission_SubUnsub);
                break;
            case Type.L1_27:
                CompleteActiveGoalOnEvent(Ninja.OnAnyNinjaSentToRegion_SubUnsub);
                break;
            case Type.L1_28:
                TestActionOrSubscribe(() => GetAmountNinja() >= 10, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L1_29:
                // CanMoveToNextLevel is passed as the test itself and evaluated again whenever any
                // region's ninja list changes.
                TestActionOrSubscribe(MapLevel.CanMoveToNextLevel, Regions.OnAnyNinjaListChanged_SubUnsub);
                break;
            // No condition is set up here, so this goal stays active until another call changes
            // it. The same holds for L2_10 and L3_7.
            case Type.L1_30:
                break;

            case Type.L2_0:
                CompleteActiveGoalOnEvent(Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L2_1:
                CompleteActiveGoalOnEvent(Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L2_2:
                TestBuildingAmount(BuildingType.TrainingField, 1);
                break;
            case Type.L2_3:
                MyUtils.EventHandlerClass.Create(Mission.OnFinishedMission_SubUnsub, (sender, e) => {
                    Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;
                    if (args.missionInfo.difficulty >= 3) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L2_4:
                TestActionOrSubscribe(() => GetAmountWorker() >= 10, Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L2_5:
                MyUtils.EventHandlerClass.Create(Equip.OnEquipCrafted_SubUnsub, (sender, e) => {
                    Equip equip = sender as Equip;
                    if (equip.GetTier() >= 2) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L2_6:
                TestActionOrSubscribe(() => GetAmountNinja() >= 5, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L2_7:
                MyUtils.EventHandlerClass.Create(Mission.OnFinishedMission_SubUnsub, (sender, e) => {
                    Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;
                    if (args.missionInfo.difficulty >= 6) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L2_8:
                TestActionOrSubscribe(() => GetAmountNinja() >= 10, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L2_9:
                TestActionOrSubscribe(() => MapLevel.mapLevel_MissionCompleted_AssassinateClanLeader, Mission.OnFinishedMission_SubUnsub);
                break;
            case Type.L2_10:
                break;

            case Type.L3_0:
                CompleteActiveGoalOnEvent(Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L3_1:
                CompleteActiveGoalOnEvent(Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L3_2:
                TestActionOrSubscribe(() => GetAmountWorker() >= 10, Worker.OnHiredWorker_SubUnsub);
                break;
            case Type.L3_3:
                TestActionOrSubscribe(() => GetAmountNinja() >= 5, Ninja.OnRecruitNinja_SubUnsub);
                break;
            case Type.L3_4:
                MyUtils.EventHandlerClass.Create(Equip.OnEquipCrafted_SubUnsub, (sender, e) => {
                    Equip equip = sender as Equip;
                    if (equip.GetTier() >= 3) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L3_5:
                MyUtils.EventHandlerClass.Create(Mission.OnFinishedMission_SubUnsub, (sender, e) => {
                    Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;
                    if (args.missionInfo.difficulty >= 6) {
                        CompleteActiveGoal();
                    }
                }, ref ClearEvents);
                break;
            case Type.L3_6:
                TestActionOrSubscribe(() => MapLevel.mapLevel_MissionCompleted_AssassinateClanLeader, Mission.OnFinishedMission_SubUnsub);
                break;
            case Type.L3_7:
                break;
            }
            // This runs after the switch. When a goal's condition already held and the chain moved
            // on recursively, this call fires after the inner calls. Listeners that read the
            // active goal at any of these points see the newest goal, because the static
            // activeGoalType has already moved on.
            OnChangedActiveGoal?.Invoke(null, EventArgs.Empty);
        }
        /// <summary>
        /// Checks whether the research is unlocked now, then again each time any research is
        /// unlocked.
        /// </summary>
        private static void TestResearch(Research.Type researchType) {
            TestActionOrSubscribe(() => Research.IsUnlocked(researchType), Research.OnResearchUnlocked_SubUnsub);
        }
        /// <summary>
        /// Counts existing buildings first, then counts again on each new building. For example,
        /// L1_15 passes only once GetBuildingAmount(Tower) reaches 3.
        /// </summary>
        private static void TestBuildingAmount(BuildingType buildingType, int amount) {
            TestActionOrSubscribe(() => GetBuildingAmount(buildingType) >= amount, V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding_SubUnsub);
        }
        /// <summary>
        /// If the test already passes, the goal completes at once, and that recursively activates
        /// and tests the next goal. Otherwise the handler is registered, with ClearEvents passed by
        /// reference so the subscription can be undone later.
        /// </summary>
        private static void TestActionOrSubscribe(Func<bool> testAction, MyUtils.EventHandlerClass.SubUnsubHandler subUnsubHandler) {
            if (testAction()) {
                CompleteActiveGoal();
            } else {
                MyUtils.EventHandlerClass.Create(subUnsubHandler, GetActionCompleteGoalIfTestAction(testAction, activeGoalType), ref ClearEvents);
            }
        }
        /// <summary>
        /// goalType is captured when the handler is built. The handler therefore completes the goal
        /// it was made for instead of reading activeGoalType when the event fires.
        /// </summary>
        private static Action GetActionCompleteGoalIfTestAction(Func<bool> testAction, Type goalType) {
            return () => {
                if (testAction()) {
                    CompleteGoal(goalType);
                }
            };
        }
        /// <summary>
        /// Completes on the first firing of the event, whatever data the event carries.
        /// </summary>
        private static void CompleteActiveGoalOnEvent(MyUtils.EventHandlerClass.SubUnsubHandler subUnsubHandler) {
            MyUtils.EventHandlerClass.Create(subUnsubHandler, CompleteActiveGoal, ref ClearEvents);
        }
        private static void CompleteActiveGoal() {
            CompleteGoal(activeGoalType);
        }
        /// <summary>
        /// The order matters. Subscriptions are cleared first so no handler for the finished goal
        /// can fire again, and ClearEvents is reset to a no-op before the next goal registers new
        /// ones.
        /// </summary>
        private static void CompleteGoal(Type type) {
            ClearEvents();
            ClearEvents = MyUtils.EmptyAction;
            UnityEngine.Debug.Log("CompletedGoal: " + type);
            // The reward is added before OnCompletedActiveGoal is raised, so listeners already see
            // the updated resources. The completed type is passed as the event's sender.
            GiveReward(type);
            OnCompletedActiveGoal?.Invoke(type, EventArgs.Empty);
            // Enum.GetValues returns values sorted by their underlying value. The next goal is the
            // one with the next higher value, which is not necessarily the next one in source
            // order.
            Type[] goalTypeArray = (Type[])Enum.GetValues(typeof(Type));
            int index = Array.IndexOf(goalTypeArray, type);
            if (index != -1) {
                SetActiveGoalType(goalTypeArray[index + 1]);
            }
        }
        /// <summary>
        /// Looks up the goal's reward in the table and passes it to AddResource. None and Complete
        /// pay zero gold.
        /// </summary>
        private static void GiveReward(Type type) {
            AddResource(TypeInfo.GetTypeInfo(type).reward);
        }
    }
}
