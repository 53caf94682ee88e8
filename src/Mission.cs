/*
 * Runs timed missions for teams of ninjas and keeps the pool of mission offers. A Mission joins
 * activeMissionList when built and starts ticking once its start trigger calls BeginMission. It
 * counts TimeTickSystem ticks up to outcome.completionTime, then computes a FinishMissionResults
 * and raises OnComplete. FinishMission later applies rewards, injuries and deaths, removes the
 * mission from the list and raises OnFinished and OnFinishedMission. Missions save as positional
 * strings with ninjas stored by id and relinked in a LoadLinkReferences callback, while
 * TryGenerateMissionInfo picks a difficulty from the ninja count and a type that has fewer than
 * two offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class NinjaTycoon
{
    public class Mission
    {
        public class OnFinishedMissionEventArgs : EventArgs
        {
            public FinishMissionResults finishMissionResults;
            public MissionInfo missionInfo;
        }

        /// <summary>
        /// Lets other code subscribe and unsubscribe the static OnFinishedMission through one
        /// object; CleanUp nulls it, so Init rebuilds it through InitSubUnsub_Static.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnFinishedMission_SubUnsub;
        /// <summary>
        /// Instance counterpart for OnComplete, rebuilt by each constructor through InitSubUnsub.
        /// </summary>
        public MyUtils.EventHandlerClass.SubUnsubHandler OnComplete_SubUnsub;
        public static event EventHandler OnNewMission;
        public static event EventHandler OnFinishedMission;
        public event EventHandler OnProgressChange;
        public event EventHandler OnComplete;
        public event EventHandler OnFinished;

        private static void InitSubUnsub_Static()
        {
            OnFinishedMission_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(handler => OnFinishedMission += handler, handler => OnFinishedMission -= handler);
        }

        private void InitSubUnsub()
        {
            OnComplete_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(handler => OnComplete += handler, handler => OnComplete -= handler);
        }

        public enum State
        {
            Active,
            Complete,
        }

        /// <summary>
        /// Active until OnTimeTick reaches completionTime. On save, Complete decides whether
        /// results are written; on load, it decides whether ticking resumes.
        /// </summary>
        public State state;
        private MissionInfo missionInfo;
        private MissionInfo.Outcome outcome;

        /// <summary>
        /// Stays the default struct until the mission completes. It is set once by OnTimeTick or
        /// restored on load, and read by ShowResult and FinishMission.
        /// </summary>
        private FinishMissionResults finishMissionResults;
        
        private List<Ninja> ninjaList;

        /// <summary>
        /// Ticks counted since the mission began ticking; it is saved, so a loaded mission resumes
        /// from the same progress.
        /// </summary>
        private int timeTickCount;

        /// <summary>
        /// Holds every mission from construction until FinishMission. A mission's save id is its
        /// index here, so removing one shifts the ids of those after it.
        /// </summary>
        public static List<Mission> activeMissionList;

        // Cleanup Static Variables to prevent memory leaks
        public static void CleanUp()
        {
            // Only static state is cleared; the instance events of missions still alive are left
            // as they are.
            OnFinishedMission_SubUnsub = null;
            OnNewMission = null;
            OnFinishedMission = null;
            activeMissionList = null;
        }

        // Load
        public static void Init()
        {
            // Clearing first drops handlers and missions from a previous session before the list
            // is recreated.
            CleanUp();

            InitSubUnsub_Static();

            activeMissionList = new List<Mission>();
        }

        public static string Save_Static()
        {
            // Writes the whole active list, each mission through Save_Single, inside a MISSION
            // section; Load reads element 0 back with the same list tag.
            return MyUtils.SaveStringWithEndpoints(new string[] {
                "" + MyUtils.Save_List(activeMissionList, Save_Single_Static, "#MISSIONSINGLELIST#"),
                ""
            }, "MISSION");
        }

        public static void FirstUpdate_Load(string save)
        {
            Load(save);
        }

        public static void Load(string save)
        {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "MISSION");
            // With no MISSION section the array is empty, and the empty first field then loads as
            // an empty mission list.
            if (content.Length == 0)
            {
                content = new string[] { "" };  // First time
            }

            // Each mission is rebuilt by the string constructor, which neither adds itself to the
            // list nor raises OnNewMission, so the list is replaced wholesale here.
            activeMissionList = MyUtils.Load_List<Mission>(content[0], Load_Single, "#MISSIONSINGLELIST#");
        }

        /// <summary>
        /// Registers the mission and announces it but does not start ticking; BeginMission wires
        /// each ninja to the start trigger.
        /// </summary>
        private Mission(MissionInfo missionInfo, MissionInfo.Outcome outcome, List<Ninja> ninjaList)
        {
            InitSubUnsub();

            this.missionInfo = missionInfo;
            this.outcome = outcome;
            this.ninjaList = ninjaList;
            timeTickCount = 0;
            state = State.Active;

            activeMissionList.Add(this);

            if (OnNewMission != null) OnNewMission(this, EventArgs.Empty);
        }

        public static Mission BeginMission(MissionInfo missionInfo, MissionInfo.Outcome outcome, List<Ninja> ninjaList)
        {
            Mission newMission = new Mission(missionInfo, outcome, ninjaList);

            // The trigger is built with the instance BeginMission as its action, so ticking starts
            // when the trigger fires it rather than here. Each ninja gets its own single and is
            // handed SetStateTrue to report through.
            MyUtils.BoolGroupTrigger missionStartTrigger = new MyUtils.BoolGroupTrigger(newMission.BeginMission);
            foreach (Ninja ninja in ninjaList)
            {
                MyUtils.BoolGroupTrigger.Single single = missionStartTrigger.AddSingle();
                ninja.iNinja.BeginMission(newMission, single.SetStateTrue);
            }

            return newMission;
        }

        /// <summary>
        /// Fields are read by position: state, info, outcome, ninja id list, tick count, then a
        /// complete mission's results. This must match the order written by Save_Single.
        /// </summary>
        private Mission(string save)
        {
            InitSubUnsub();

            string[] content = MyUtils.LoadStringWithEndpoints(save, "MISSIONSINGLE");

            state = (Mission.State)MyUtils.GetEnumFromStringInt<Mission.State>(content[0]);
            missionInfo = MissionInfo.Load_Single(content[1]);
            outcome = MissionInfo.Outcome.Load_Single(content[2]);

            // Only ninja ids are stored. The ids wait in this local for the callback below, which
            // turns them back into Ninja objects through Ninja.LoadId.
            List<int> ninjaListIdList = MyUtils.Load_List<int>(content[3], int.Parse, "#NINJAIDLIST#");

            timeTickCount = int.Parse(content[4]);

            // Both the ninja lookup and the tick subscription wait for LoadLinkReferences, so
            // ninjaList stays null until that event is raised.
            NinjaTycoon.LoadLinkReferences += () =>
            {
                ninjaList = new List<Ninja>();
                foreach (int ninjaId in ninjaListIdList)
                {
                    ninjaList.Add(Ninja.LoadId(ninjaId));
                }

                // An active mission resubscribes with its saved tick count and continues from
                // where it was; a complete one does not tick again.
                if (state == State.Complete)
                {
                    // Already complete: the saved results come back as they were, since their
                    // bonuses are already in the ninjas' saved skills. A save from before they
                    // were kept has no sixth field and calculates them.
                    finishMissionResults = content.Length > 5 ? FinishMissionResults.Load(content[5]) : CalculateFinishMissionResults(ninjaList, missionInfo, MissionInfo.Outcome.Result.CalculateResult(ninjaList, outcome));
                }
                else
                {
                    // Begin listening
                    TimeTickSystem.OnTimeTick += OnTimeTick;
                }
            };
        }



        public MissionInfo GetMissionInfo()
        {
            return missionInfo;
        }

        public MissionInfo.Outcome GetOutcome()
        {
            return outcome;
        }

        public bool IsComplete()
        {
            return state == State.Complete;
        }

        public void BeginMission()
        {
            // Counting starts from the current timeTickCount, which is 0 for a new mission.
            TimeTickSystem.OnTimeTick += OnTimeTick;
        }

        public List<Ninja> GetNinjaList()
        {
            return ninjaList;
        }

        public float GetProgress()
        {
            // Fraction of completionTime elapsed; for example, 3 ticks of 12 gives 0.25. The
            // multiply by 1f forces float division.
            return timeTickCount * 1f / outcome.completionTime;
        }

        public int GetProgressPercent()
        {
            // Same ratio scaled to 100 and floored. For example, 5 ticks of 12 gives 41.67 and
            // returns 41; it reaches 100 only on the completing tick.
            return Mathf.FloorToInt(timeTickCount * 1f / outcome.completionTime * 100f);
        }

        public void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e)
        {
            // Progress is raised on every tick, including the completing one, before the
            // completion check.
            timeTickCount++;
            if (OnProgressChange != null) OnProgressChange(this, EventArgs.Empty);
            if (timeTickCount >= outcome.completionTime) {
                // State, results and unsubscribe all happen before OnComplete, so a handler that
                // calls ShowResult or FinishMission sees the results and gets no further ticks.
                state = State.Complete;

                // Calculating also adds skill bonuses to the ninjas right away, so this runs once
                // per mission.
                finishMissionResults = CalculateFinishMissionResults(ninjaList, missionInfo, MissionInfo.Outcome.Result.CalculateResult(ninjaList, outcome));
                TimeTickSystem.OnTimeTick -= OnTimeTick;
                if (OnComplete != null) OnComplete(this, EventArgs.Empty);
            }
        }

        public void ShowResult()
        {
            // Both windows get the same result data, which is only set once the mission is
            // complete.
            V_Window_NinjaTycoon_MissionResult.Show(this, missionInfo, outcome, finishMissionResults);
            V_Window_NinjaTycoon_MissionResultsAnim.Show(this, missionInfo, outcome, finishMissionResults);
        }

        /// <summary>
        /// Holds the rolled outcome plus entries for affected ninjas. A ninja with no effect, such
        /// as one whose bonus add failed, gets no entry, so TryGetNinjaResult can return false for
        /// a team member.
        /// </summary>
        public struct FinishMissionResults
        {
            public List<NinjaResult> ninjaResultList;
            public MissionInfo.Outcome.Result outcomeResult;

            /// <summary>
            /// The subclass marks what happened. FinishMission tests Injured and Death by type, and
            /// Load_Static picks the subclass by its saved name.
            /// </summary>
            public class NinjaResult
            {
                public Ninja ninja;

                public class Bonus : NinjaResult
                {
                    public int bonusSkillAmount;
                    public Ninja.Skill.Type skillType;
                }
                public class Injured : NinjaResult
                {

                }
                public class Death : NinjaResult
                {

                }

                public static string Save_Static(NinjaResult ninjaResult)
                {
                    // A non-Bonus entry borrows an empty Bonus so every record has four comma
                    // fields; for example, an Injured one saves its name, its ninja id, 0 and the
                    // default skill type. The class name is the saved tag, so renaming a subclass
                    // breaks old saves.
                    Bonus bonus = ninjaResult as Bonus ?? new Bonus();
                    return ninjaResult.GetType().Name + "," + ninjaResult.ninja.SaveId() + "," + bonus.bonusSkillAmount + "," + MyUtils.SaveEnumAsStringInt(bonus.skillType);
                }

                public static NinjaResult Load_Static(string save)
                {
                    string[] content = save.Split(',');
                    // Only Bonus reads fields 2 and 3. Death matches by name, and any other tag,
                    // Injured included, becomes Injured.
                    NinjaResult ninjaResult = content[0] == "Bonus" ? new Bonus { bonusSkillAmount = int.Parse(content[2]), skillType = MyUtils.GetEnumFromStringInt<Ninja.Skill.Type>(content[3]) } : content[0] == "Death" ? new Death() : new Injured();
                    // Ninja ids are resolved at once, so this must run after ninjas can be looked
                    // up; Mission's load path calls it inside its LoadLinkReferences callback.
                    ninjaResult.ninja = Ninja.LoadId(int.Parse(content[1]));
                    return ninjaResult;
                }
            }

            public string Save()
            {
                // Field order is type, result ninja id, then the entry list; Load reads the same
                // positions under the same section and list tags.
                return MyUtils.SaveStringWithEndpoints(new string[] {
                    MyUtils.SaveEnumAsStringInt(outcomeResult.type),
                    "" + outcomeResult.resultNinja.SaveId(),
                    MyUtils.Save_List(ninjaResultList, NinjaResult.Save_Static, "#NINJARESULTLIST#"),
                }, "FINISHMISSIONRESULTS");
            }

            public static FinishMissionResults Load(string save)
            {
                string[] content = MyUtils.LoadStringWithEndpoints(save, "FINISHMISSIONRESULTS");
                return new FinishMissionResults {
                    outcomeResult = new MissionInfo.Outcome.Result { type = MyUtils.GetEnumFromStringInt<MissionInfo.Outcome.Result.Type>(content[0]), resultNinja = Ninja.LoadId(int.Parse(content[1])) },
                    ninjaResultList = MyUtils.Load_List<NinjaResult>(content[2], NinjaResult.Load_Static, "#NINJARESULTLIST#"),
                };
            }

            public bool TryGetNinjaResult(Ninja ninja, out NinjaResult ninjaResult)
            {
                // Match is by reference, and the first matching entry is returned.
                foreach (NinjaResult ninjaResultTemp in ninjaResultList)
                {
                    if (ninjaResultTemp.ninja == ninja)
                    {
                        ninjaResult = ninjaResultTemp;
                        return true;
                    }
                }
                ninjaResult = null;
                return false;
            }
        }

        /// <summary>
        /// Builds the result for a given outcome. On success it applies skill bonuses directly to
        /// the ninjas, so it changes state and must not run twice for one mission. Injuries and
        /// deaths are only recorded here and are applied later by FinishMission.
        /// </summary>
        public static FinishMissionResults CalculateFinishMissionResults(List<Ninja> ninjaList, MissionInfo missionInfo, MissionInfo.Outcome.Result outcomeResult)
        {
            FinishMissionResults finishMissionResults = new FinishMissionResults();
            finishMissionResults.ninjaResultList = new List<FinishMissionResults.NinjaResult>();
            finishMissionResults.outcomeResult = outcomeResult;

            if (outcomeResult.IsSuccess())
            {
                // Success
                List<Ninja> ninjaBonusList = new List<Ninja>(ninjaList);
                // The injured ninja is taken off the copy, so they get an Injured entry instead of
                // a bonus; the copy leaves the mission's own list untouched.
                if(outcomeResult.type == MissionInfo.Outcome.Result.Type.SuccessInjury)
                {
                    // 1 Ninja got injured
                    ninjaBonusList.Remove(outcomeResult.resultNinja);
                    finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Injured
                    {
                        ninja = outcomeResult.resultNinja,
                    });
                }

                // Give Bonus to all remaining Ninjas
                foreach (Ninja ninjaTemp in ninjaBonusList) {
                    // RoundToInt(3.5f) gives 4 and the int Range excludes its max of 14, so each
                    // bonus is 4 to 13.
                    int randomBonus = UnityEngine.Random.Range(Mathf.RoundToInt(3.5f), Mathf.RoundToInt(14f));
                    Ninja.Skill.Type randomType;
                    // A Bonus entry is added only when the skill add succeeds.
                    if (ninjaTemp.TryForceAddLevelRandomSkill(randomBonus, out randomType))
                    {
                        finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Bonus
                        {
                            ninja = ninjaTemp,
                            bonusSkillAmount = randomBonus,
                            skillType = randomType,
                        });
                    }
                }
            } else
            {
                // Mission Failure
                switch (outcomeResult.type)
                {
                    case MissionInfo.Outcome.Result.Type.Failure:
                        // All good
                        break;
                    case MissionInfo.Outcome.Result.Type.Injured:
                        // Someone Injured
                        switch (missionInfo.type)
                        {
                            default:
                                finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Injured
                                {
                                    ninja = outcomeResult.resultNinja,
                                });
                                break;
                            case MissionInfo.Type.Quest_ScoutClanLeaderBase:
                                // Every other Ninja got injured :(
                                for(int i = 0; i < ninjaList.Count; i += 2) {
                                    finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Injured
                                    {
                                        ninja = ninjaList[i],
                                    });
                                }
                                break;
                            case MissionInfo.Type.Quest_PlanClanLeaderAssassination:
                            case MissionInfo.Type.Quest_AssassinateClanLeader:
                                // Each Ninja tried to assasinate but got taken out
                                foreach (Ninja ninjaTemp in ninjaList) {
                                    finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Injured
                                    {
                                        ninja = ninjaTemp,
                                    });
                                }
                                break;
                        }
                        break;
                    case MissionInfo.Outcome.Result.Type.Death:
                        // Someone died :(
                        switch (missionInfo.type)
                        {
                            default:
                                finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Death
                                {
                                    ninja = outcomeResult.resultNinja,
                                });
                                break;
                            // Both quest types fall through to the same loop, so every team member
                            // gets a Death entry.
                            case MissionInfo.Type.Quest_ScoutClanLeaderBase:
                                // Everyone died :(
                            case MissionInfo.Type.Quest_PlanClanLeaderAssassination:
                                // Everyone died :(
                                foreach(Ninja ninjaTemp in ninjaList)
                                {
                                    finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Death
                                    {
                                        ninja = ninjaTemp,
                                    });
                                }
                                break;
                            case MissionInfo.Type.Quest_AssassinateClanLeader:
                                // 1 Death. The rest injured
                                int randomSelectedForDeath = UnityEngine.Random.Range(0, ninjaList.Count);
                                finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Death
                                {
                                    ninja = ninjaList[randomSelectedForDeath],
                                });
                                for(int i = 0; i < ninjaList.Count; i++)
                                {
                                    if (i != randomSelectedForDeath)
                                    {
                                        finishMissionResults.ninjaResultList.Add(new FinishMissionResults.NinjaResult.Injured
                                        {
                                            ninja = ninjaList[i],
                                        });
                                    }
                                }
                                break;
                        }
                        break;
                }

            }

            return finishMissionResults;
        }

        /// <summary>
        /// Expects a Complete mission, since it reads finishMissionResults. It applies the recorded
        /// results and pays the reward, then unregisters the mission and raises OnFinished before
        /// the static OnFinishedMission.
        /// </summary>
        public void FinishMission() {
            // Give Reward
            if (finishMissionResults.outcomeResult.IsSuccess())
            {
                NinjaTycoon.AddResource(missionInfo.reward);
            }

            // All Ninjas give stuff
            foreach (Ninja ninja in ninjaList) {
                ninja.iNinja.FinishMission();
            }

            // Injure Ninja
            if(finishMissionResults.outcomeResult.type == MissionInfo.Outcome.Result.Type.SuccessInjury)
            {
                foreach(FinishMissionResults.NinjaResult ninjaResult in finishMissionResults.ninjaResultList)
                {
                    if (ninjaResult is FinishMissionResults.NinjaResult.Injured) {
                        // Success injuries pass difficulty minus 2 and failure injuries the full
                        // difficulty; with difficulty 5 that is 3 here and 5 below.
                        ninjaResult.ninja.SetInjured(missionInfo.difficulty - 2);
                    }
                }
            }

            if (!finishMissionResults.outcomeResult.IsSuccess())
            {
                // Mission Failure
                switch (finishMissionResults.outcomeResult.type)
                {
                    case MissionInfo.Outcome.Result.Type.Failure:
                        // All good
                        break;
                    case MissionInfo.Outcome.Result.Type.Injured:
                        // Someone Injured
                    case MissionInfo.Outcome.Result.Type.Death:
                        // Someone died :(
                        foreach (FinishMissionResults.NinjaResult ninjaResult in finishMissionResults.ninjaResultList) {
                            if (ninjaResult is FinishMissionResults.NinjaResult.Injured) {
                                ninjaResult.ninja.SetInjured(missionInfo.difficulty);
                            }
                            if (ninjaResult is FinishMissionResults.NinjaResult.Death) {
                                ninjaResult.ninja.SetDead();
                            }
                        }
                        break;
                }

                // Only a failed mission may respawn its offer, and only when its info asks for it.
                if (missionInfo.RespawnMissionInfoOnFailure())
                {
                    missionInfo.TryRespawnMissionInfo();
                }
            }

            // Removing shifts the save ids of later missions, so ids taken before this call no
            // longer match.
            activeMissionList.Remove(this);
            if (OnFinished != null) OnFinished(this, EventArgs.Empty);

            if (OnFinishedMission != null) OnFinishedMission(this, new OnFinishedMissionEventArgs { finishMissionResults = finishMissionResults, missionInfo = missionInfo });
        }

        // Load/Save ID
        public static Mission LoadId(int id)
        {
            // The range guard makes the -1 that SaveId returns for an unlisted mission load as
            // null.
            if(id >= 0 && id < activeMissionList.Count)
            {
                return activeMissionList[id];
            } else
            {
                return null;
            }
        }

        public int SaveId()
        {
            return activeMissionList.IndexOf(this);
        }

        public static string Save_Single_Static(Mission single)
        {
            return single.Save_Single();
        }

        public string Save_Single()
        {
            // Results are written only for a complete mission. An active one writes an empty sixth
            // field, which the load constructor does not read.
            return MyUtils.SaveStringWithEndpoints(new string[] {
                "" + MyUtils.SaveEnumAsStringInt(state),
                missionInfo.Save_Single(),
                outcome.Save_Single(),
                MyUtils.Save_List(ninjaList, ninja => {return "" + ninja.SaveId();}, "#NINJAIDLIST#"),
                ""+timeTickCount,
                state == State.Complete ? finishMissionResults.Save() : "",
            }, "MISSIONSINGLE");
        }

        public static Mission Load_Single(string save)
        {
            return new Mission(save);
        }
    }

    public partial class MissionInfo
    {
        /// <summary>
        /// CleanUp resets these, so a new session starts with no quest marked as spawned.
        /// </summary>
        public static bool alreadySpawnedQuest_ScoutClanLeaderBase = false;
        public static bool alreadySpawnedQuest_PlanClanLeaderAssassination = false;
        public static bool alreadySpawnedQuest_AssassinateClanLeader = false;

        private const int MAX_DIFFICULTY = 500;

        public Type type;
        public int difficulty;
        public int difficultyAttack;
        public int difficultyStealth;
        public int difficultySupport;
        public int difficultyAgility;
        public int minAttack;
        public int minStealth;
        public int minSupport;
        public int minAgility;
        public int maxNinjas;
        public ResourceAmount reward;
        public int completionTime;
        public int spawnTime;
        public int expireTime;

        /// <summary>
        /// Offers waiting to be taken. Init recreates the list, and it is counted per type to cap
        /// generation at two offers per type.
        /// </summary>
        public static List<MissionInfo> availableMissionInfoList;
        public static event EventHandler OnAvailableMissionInfoAdd;
        public static event EventHandler OnAvailableMissionInfoRemove;



        private static void InitSubUnsub_Static()
        {
        }

        // Cleanup Static Variables to prevent memory leaks
        public static void CleanUp()
        {
            OnAvailableMissionInfoAdd = null;
            OnAvailableMissionInfoRemove = null;

            alreadySpawnedQuest_ScoutClanLeaderBase = false;
            alreadySpawnedQuest_PlanClanLeaderAssassination = false;
            alreadySpawnedQuest_AssassinateClanLeader = false;

            availableMissionInfoList = null;
        }


        // Load
        public static void Init_Load(string save)
        {
            Init();

            Load(save);
        }

        public static void Init()
        {
            CleanUp();

            InitSubUnsub_Static();

            availableMissionInfoList = new List<MissionInfo>();
        }

        /// <summary>
        /// An info built this way subscribes to ticks at once; the load constructor below does not
        /// call SubscribeOnTimeTick.
        /// </summary>
        public MissionInfo()
        {
            SubscribeOnTimeTick();
        }

        /// <summary>
        /// Reads fifteen fields by position with the reward last; the order must match what
        /// Save_Single writes.
        /// </summary>
        private MissionInfo(string save)
        {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "MISSIONINFOSINGLE");

            type = (MissionInfo.Type)MyUtils.GetEnumFromStringInt<MissionInfo.Type>(content[0]);
            difficulty = int.Parse(content[1]);
            difficultyAttack = int.Parse(content[2]);
            difficultyStealth = int.Parse(content[3]);
            difficultySupport = int.Parse(content[4]);
            difficultyAgility = int.Parse(content[5]);
            minAttack = int.Parse(content[6]);
            minStealth = int.Parse(content[7]);
            minSupport = int.Parse(content[8]);
            minAgility = int.Parse(content[9]);
            maxNinjas = int.Parse(content[10]);
            completionTime = int.Parse(content[11]);
            spawnTime = int.Parse(content[12]);
            expireTime = int.Parse(content[13]);
            reward = ResourceAmount.Load(content[14]);
        }

        public static void AddAvailableMissionInfo(MissionInfo missionInfo)
        {
            availableMissionInfoList.Add(missionInfo);
            if (OnAvailableMissionInfoAdd != null) OnAvailableMissionInfoAdd(missionInfo, EventArgs.Empty);
        }

        public static void RemoveAvailableMissionInfo(MissionInfo missionInfo)
        {
            availableMissionInfoList.Remove(missionInfo);
            if (OnAvailableMissionInfoRemove != null) OnAvailableMissionInfoRemove(missionInfo, EventArgs.Empty);
        }


        private static int GetNumberOfAvailableMissionsOfType(Type type)
        {
            int count = 0;

            foreach (MissionInfo missionInfo in availableMissionInfoList) {
                if (missionInfo.type == type) count++;
            }

            return count;
        }

        private static List<Type> GetAvailableGenerateMissionTypeList()
        {
            // Starts from the four generated types and drops any that already has two or more
            // offers listed.
            List<Type> availableMissionTypeList = new List<Type> {
                MissionInfo.Type.Scout,
                MissionInfo.Type.Ambush,
                MissionInfo.Type.Follow,
                MissionInfo.Type.Escort,
            };

            for (int i = 0; i < availableMissionTypeList.Count; i++) {
                if (GetNumberOfAvailableMissionsOfType(availableMissionTypeList[i]) >= 2) {
                    // The i-- keeps the loop from skipping the item that slides into the removed
                    // slot.
                    availableMissionTypeList.RemoveAt(i); i--;
                }
            }

            return availableMissionTypeList;
        }

        /// <summary>
        /// Refuses a type that already has two offers, or one already offered at this exact
        /// difficulty.
        /// </summary>
        private static bool CanGenerateMissionInfo(Type type, int difficulty)
        {
            if (GetNumberOfAvailableMissionsOfType(type) >= 2) return false;

            foreach (MissionInfo missionInfo in availableMissionInfoList) {
                if (missionInfo.type == type &&
                    missionInfo.difficulty == difficulty) return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when nothing can spawn, so callers must check. The first argument passed on
        /// is r1, the value checked as difficulty, drawn from a window that rises with the ninja
        /// count.
        /// </summary>
        public static MissionInfo TryGenerateMissionInfo()
        {
            int randomMin = 0;
            int randomMax = 2;
            if (GetAmountNinja() >= 2) {
                randomMin = 0; randomMax = 2;   // 2 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 3) {
                randomMin = 0; randomMax = 3;   // 3 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 4) {
                randomMin = 0; randomMax = 4;   // 4 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 5) {
                randomMin = 1; randomMax = 5;   // 5 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 6) {
                randomMin = 2; randomMax = 6;   // 6 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 7) {
                randomMin = 3; randomMax = 7;   // 7 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 8) {
                randomMin = 4; randomMax = 8;   // 8 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 9) {
                randomMin = 5; randomMax = 9;   // 9 Ninjas
            }
            if (NinjaTycoon.GetAmountNinja() >= 10) {
                randomMin = 6; randomMax = 10;   // 10 Ninjas
            }
            // Later thresholds overwrite earlier ones, so the highest one met wins. The int Range
            // excludes the max, so 7 ninjas gives Range(3, 7), a value from 3 to 6; fewer than 2
            // ninjas gives 0 or 1.
            int r1 = UnityEngine.Random.Range(randomMin, randomMax);

            List<Type> availableGenerateMissionTypeList = GetAvailableGenerateMissionTypeList();
            if (availableGenerateMissionTypeList.Count == 0) return null;   // No available Mission Type to spawn

            // The type is drawn before the duplicate check, so a clash returns null rather than
            // trying another type.
            Type r2type = availableGenerateMissionTypeList[UnityEngine.Random.Range(0, availableGenerateMissionTypeList.Count)];

            if (!CanGenerateMissionInfo(r2type, r1)) return null;

            return GenerateMissionInfo(r1, r2type);
        }
    }
}
