/*
 * Generates, expires, prices and saves mission offers. GenerateMissionInfo turns a difficulty and
 * type into skill requirements, team size, reward and duration and adds the mission to the
 * available list, and OnTimeTick removes it once its expiry tick comes. GetPossibleOutcome weighs
 * a team's skills against the requirements into an Outcome of probabilities with its own seed, and
 * Result.CalculateResult turns that into one result. Save and Load keep the available list and the
 * once-only quest flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon
{
    public partial class MissionInfo
    {
        public enum Type
        {
            Scout,
            Ambush,
            Follow,
            Escort,
            Quest_ScoutClanLeaderBase,
            Quest_PlanClanLeaderAssassination,
            Quest_AssassinateClanLeader,
        }

        public class Outcome
        {
            public static readonly Color successColor = MyUtils.GetColorFromString("3FB43FFF");
            public static readonly Color successInjuryColor = MyUtils.GetColorFromString("A5C83CFF");
            public static readonly Color failureColor = MyUtils.GetColorFromString("8C8C8CFF");
            public static readonly Color injuredColor = MyUtils.GetColorFromString("E6A532FF");
            public static readonly Color capturedColor = MyUtils.GetColorFromString("9650C8FF");
            public static readonly Color deathColor = MyUtils.GetColorFromString("C83232FF");
            public static readonly Color[] colorArr = new Color[] { successColor, successInjuryColor, failureColor, injuredColor, capturedColor, deathColor };

            /// <summary>
            /// These are probabilities from 0 to 1 as GetPossibleOutcome fills them. Success plus
            /// failure is 1, successInjury is a slice of success, and death and injured are slices
            /// of failure.
            /// </summary>
            public float success;
            public float successInjury;
            public float failure;
            public float injured;
            public float captured;
            public float death;
            public int completionTime;
            public int seed;

            /// <summary>
            /// Save_Float with factor 10000 keeps four decimals, e.g. 0.0495 saves as "495";
            /// Load_Single must read the eight fields in this order with the same factor.
            /// </summary>
            public string Save_Single()
            {
                return MyUtils.SaveStringWithEndpoints(new string[] {
                    MyUtils.Save_Float(success, 10000f),
                    MyUtils.Save_Float(successInjury, 10000f),
                    MyUtils.Save_Float(failure, 10000f),
                    MyUtils.Save_Float(injured, 10000f),
                    MyUtils.Save_Float(captured, 10000f),
                    MyUtils.Save_Float(death, 10000f),
                    "" + completionTime,
                    "" + seed,
                }, "OUTCOME");
            }

            public static Outcome Load_Single(string save)
            {
                string[] content = MyUtils.LoadStringWithEndpoints(save, "OUTCOME");
                return new Outcome {
                    success = MyUtils.Load_Float(content[0], 10000f),
                    successInjury = MyUtils.Load_Float(content[1], 10000f),
                    failure = MyUtils.Load_Float(content[2], 10000f),
                    injured = MyUtils.Load_Float(content[3], 10000f),
                    captured = MyUtils.Load_Float(content[4], 10000f),
                    death = MyUtils.Load_Float(content[5], 10000f),
                    completionTime = int.Parse(content[6]),
                    seed = int.Parse(content[7]),
                };
            }

            public class Result
            {
                // The first mission of a new game always succeeds.
                public static bool FIRST_MISSION_SUCCESS = false;

                public enum Type
                {
                    Success,
                    SuccessInjury,
                    Failure,
                    Injured,
                    Death,
                }

                public Type type;
                public Ninja resultNinja;

                public bool IsSuccess()
                {
                    return type == Type.Success || type == Type.SuccessInjury;
                }

                /// <summary>
                /// The roll comes from the outcome's own seed, so a loaded mission gets the same
                /// result again.
                /// </summary>
                public static Result CalculateResult(List<Ninja> ninjaList, Outcome outcome)
                {
                    // The roll is drawn first and the ninja index second, both from this one
                    // generator. Changing their order or adding a draw before them gives saved
                    // missions different results.
                    System.Random random = new System.Random(outcome.seed);
                    float roll = (float)random.NextDouble();
                    Ninja randomNinja = ninjaList.Count > 0 ? ninjaList[random.Next(ninjaList.Count)] : null;

                    // The flag serves a single call: it is cleared before returning, so later
                    // missions roll normally. The ninja is still drawn from the seed.
                    if (FIRST_MISSION_SUCCESS)
                    {
                        FIRST_MISSION_SUCCESS = false;
                        return new Result { type = Type.Success, resultNinja = randomNinja };
                    }

                    // Example with success 0.53, successInjury 0.0495, death 0.0752 and injured
                    // 0.188. A roll of 0.03 gives SuccessInjury and 0.3 gives Success. A roll of
                    // 0.6 leaves 0.07 after the subtraction and gives Death, 0.7 leaves 0.17 and
                    // gives Injured, and 0.9 leaves 0.37 and gives Failure.
                    if (roll < outcome.success)
                    {
                        if (roll < outcome.successInjury) return new Result { type = Type.SuccessInjury, resultNinja = randomNinja };
                        return new Result { type = Type.Success, resultNinja = randomNinja };
                    }
                    roll -= outcome.success;
                    if (roll < outcome.death) return new Result { type = Type.Death, resultNinja = randomNinja };
                    if (roll < outcome.death + outcome.injured) return new Result { type = Type.Injured, resultNinja = randomNinja };
                    return new Result { type = Type.Failure, resultNinja = randomNinja };
                }
            }
        }

        /// <summary>
        /// Quests get this as expireTime, so the expiry test in OnTimeTick holds only once the tick
        /// count reaches it.
        /// </summary>
        private const int QUEST_EXPIRE_TIME = int.MaxValue - 1;
        private const int MISSION_EXPIRE_TICKS = 1800;

        public static MissionInfo GenerateMissionInfo(int difficulty, Type type)
        {
            // Each difficulty step adds 20 skill points to the total the team must bring, split over
            // the four skills by the mission type.
            int difficultyTotal = (difficulty + 1) * 20;
            // Quest types match no case and keep these even weights, so each skill asks for a
            // quarter of the total.
            float stealth = .25f, attack = .25f, support = .25f, agility = .25f;
            switch (type)
            {
                case Type.Scout: stealth = .55f; attack = .05f; support = .15f; agility = .25f; break;
                case Type.Ambush: stealth = .15f; attack = .55f; support = .05f; agility = .25f; break;
                case Type.Follow: stealth = .25f; attack = .05f; support = .15f; agility = .55f; break;
                case Type.Escort: stealth = .05f; attack = .25f; support = .55f; agility = .15f; break;
            }
            // Example, difficulty 2 Scout: the total of 60 gives stealth 33, attack 3, support 9
            // and agility 15. maxNinjas is 2 + 2 / 2 = 3 (integer division, reaching the cap of 6
            // from difficulty 8 on). The reward is 140 gold and completionTime is 210.
            MissionInfo missionInfo = new MissionInfo
            {
                type = type,
                difficulty = difficulty,
                difficultyStealth = Mathf.RoundToInt(difficultyTotal * stealth),
                difficultyAttack = Mathf.RoundToInt(difficultyTotal * attack),
                difficultySupport = Mathf.RoundToInt(difficultyTotal * support),
                difficultyAgility = Mathf.RoundToInt(difficultyTotal * agility),
                maxNinjas = Mathf.Clamp(2 + difficulty / 2, 2, 6),
                reward = new ResourceAmount(Resource.Type.Gold, 60 + 40 * difficulty),
                completionTime = 150 + 30 * difficulty,
                spawnTime = TimeTickSystem.GetTime(),
            };
            missionInfo.expireTime = IsQuest(type) ? QUEST_EXPIRE_TIME : missionInfo.spawnTime + MISSION_EXPIRE_TICKS;

            AddAvailableMissionInfo(missionInfo);
            return missionInfo;
        }

        private static bool IsQuest(Type type)
        {
            return type == Type.Quest_ScoutClanLeaderBase || type == Type.Quest_PlanClanLeaderAssassination || type == Type.Quest_AssassinateClanLeader;
        }

        public static void TrySpawnQuestMissionInfo_ScoutClanLeaderBase()
        {
            // Each quest spawns at most once while its flag is set, and Save and Load carry the
            // flags into loaded games. The three quests use difficulty 3, 6 and 9, shown as 4, 7
            // and 10.
            if (alreadySpawnedQuest_ScoutClanLeaderBase) return;
            alreadySpawnedQuest_ScoutClanLeaderBase = true;
            GenerateMissionInfo(3, Type.Quest_ScoutClanLeaderBase);
        }

        public static void TrySpawnQuestMissionInfo_PlanClanLeaderAssassination()
        {
            if (alreadySpawnedQuest_PlanClanLeaderAssassination) return;
            alreadySpawnedQuest_PlanClanLeaderAssassination = true;
            GenerateMissionInfo(6, Type.Quest_PlanClanLeaderAssassination);
        }

        public static void TrySpawnQuestMissionInfo_AssassinateClanLeader()
        {
            if (alreadySpawnedQuest_AssassinateClanLeader) return;
            alreadySpawnedQuest_AssassinateClanLeader = true;
            GenerateMissionInfo(9, Type.Quest_AssassinateClanLeader);
        }

        private void SubscribeOnTimeTick()
        {
            TimeTickSystem.OnTimeTick += OnTimeTick;
        }

        private void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e)
        {
            // A mission no longer in the available list, after BeginMission or removal elsewhere,
            // drops its own handler on the next tick instead of expiring.
            if (availableMissionInfoList == null || !availableMissionInfoList.Contains(this))
            {
                TimeTickSystem.OnTimeTick -= OnTimeTick;
                return;
            }
            // Example: a normal mission spawned at tick 500 is removed on the first tick at or
            // after 2300.
            if (TimeTickSystem.GetTime() >= expireTime)
            {
                TimeTickSystem.OnTimeTick -= OnTimeTick;
                RemoveAvailableMissionInfo(this);
            }
        }

        public bool RespawnMissionInfoOnFailure()
        {
            return IsQuest(type);
        }

        public bool TryRespawnMissionInfo()
        {
            // The list must not be null here. A mission with the same type and difficulty already
            // on offer blocks the respawn, so repeated calls add at most one copy.
            foreach (MissionInfo missionInfo in availableMissionInfoList)
            {
                if (missionInfo.type == type && missionInfo.difficulty == difficulty) return false;
            }
            GenerateMissionInfo(difficulty, type);
            return true;
        }

        public Mission BeginMission(List<Ninja> ninjaList)
        {
            // The mission leaves the list before starting, so its tick handler unsubscribes on the
            // next tick. The Outcome, with its seed, is fixed here for the Mission.
            RemoveAvailableMissionInfo(this);
            return Mission.BeginMission(this, GetPossibleOutcome(ninjaList), ninjaList);
        }

        public string GetTypeString()
        {
            return "" + type;
        }

        public string GetDifficultyString()
        {
            return "" + (difficulty + 1);
        }

        private int GetDifficultySkill(Ninja.Skill.Type skillType)
        {
            switch (skillType)
            {
                default:
                case Ninja.Skill.Type.Stealth: return difficultyStealth;
                case Ninja.Skill.Type.Attack: return difficultyAttack;
                case Ninja.Skill.Type.Support: return difficultySupport;
                case Ninja.Skill.Type.Agility: return difficultyAgility;
            }
        }

        public int GetDifficultySkillMax_Capped()
        {
            // The floor of 1 keeps the divisions in GetDifficultyRatio away from zero when every
            // requirement is 0.
            return Mathf.Max(1, difficultyStealth, difficultyAttack, difficultySupport, difficultyAgility);
        }

        private static int GetTeamSkill(Ninja.Skill.Type skillType, List<Ninja> ninjaList)
        {
            int total = 0;
            foreach (Ninja ninja in ninjaList)
            {
                total += ninja.GetSkill(skillType).GetTotalLevel();
            }
            return total;
        }

        /// <summary>
        /// ratioOriginal is the skill the mission asks for and ratioIncremental the part of it the
        /// selected ninjas cover, both against the largest skill requirement.
        /// </summary>
        public void GetDifficultyRatio(Ninja.Skill.Type skillType, List<Ninja> ninjaList, out float ratioOriginal, out float ratioIncremental)
        {
            int required = GetDifficultySkill(skillType);
            // Example with requirements 33, 3, 9 and 15 (largest 33): a team stealth of 20 gives
            // ratioOriginal 1 and ratioIncremental 20/33 ≈ 0.61. A team attack of 10 gives 3/33
            // for both, as points above the requirement are capped. The * 1f makes these float
            // divisions.
            ratioOriginal = required * 1f / GetDifficultySkillMax_Capped();
            ratioIncremental = Mathf.Min(GetTeamSkill(skillType, ninjaList), required) * 1f / GetDifficultySkillMax_Capped();
        }

        /// <summary>
        /// Coverage is the share of the required skill points the team brings (0 to 1). Success
        /// runs from 5% with no coverage to 95% at full coverage; the rest is failure, part of which
        /// injures or kills, more so on harder missions.
        /// </summary>
        public Outcome GetPossibleOutcome(List<Ninja> ninjaList)
        {
            // Worked example with the same requirements (60 in all): team skills of 20, 10, 9 and
            // 0 cover 20 + 3 + 9 + 0 = 32, a coverage of about 0.533. Surplus in one skill never
            // makes up for another.
            float coverage = 0f;
            if (ninjaList.Count > 0)
            {
                int covered = 0;
                int required = 0;
                foreach (Ninja.Skill.Type skillType in new Ninja.Skill.Type[] { Ninja.Skill.Type.Stealth, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Support, Ninja.Skill.Type.Agility })
                {
                    covered += Mathf.Min(GetTeamSkill(skillType, ninjaList), GetDifficultySkill(skillType));
                    required += GetDifficultySkill(skillType);
                }
                coverage = required == 0 ? 1f : covered * 1f / required;
            }

            Outcome outcome = new Outcome();
            // An empty team gets 0 success rather than the 5% floor. In the example, success =
            // 0.05 + 0.9 × 0.533 = 0.53 and successInjury = 0.53 × 0.2 × 0.467 ≈ 0.0495, which
            // shrinks to 0 at full coverage.
            outcome.success = ninjaList.Count == 0 ? 0f : 0.05f + 0.9f * coverage;
            outcome.successInjury = outcome.success * 0.2f * (1f - coverage);
            outcome.failure = 1f - outcome.success;
            // The death share of failure grows by 3 points per difficulty step from 10%, capped by
            // Clamp01: difficulty 2 gives 0.47 × 0.16 ≈ 0.075. Injured is always 40% of failure.
            outcome.death = outcome.failure * Mathf.Clamp01(0.1f + difficulty * 0.03f);
            outcome.injured = outcome.failure * 0.4f;
            outcome.captured = 0f;
            // Poor coverage stretches the time up to double: 210 × (2 - 0.533) ≈ 308, while full
            // coverage keeps 210.
            outcome.completionTime = Mathf.RoundToInt(completionTime * (2f - coverage));
            // Each call draws a new seed, so two outcomes for the same team share their odds but
            // not their roll.
            outcome.seed = UnityEngine.Random.Range(0, int.MaxValue);
            return outcome;
        }

        public static string Save()
        {
            // The field order is the save format: Load reads the list at 0 and the three quest
            // flags at 1 to 3.
            return MyUtils.SaveStringWithEndpoints(new string[] {
                MyUtils.Save_List(availableMissionInfoList, Save_Single_Static, "#MISSIONINFOLIST#"),
                MyUtils.Save_Bool(alreadySpawnedQuest_ScoutClanLeaderBase),
                MyUtils.Save_Bool(alreadySpawnedQuest_PlanClanLeaderAssassination),
                MyUtils.Save_Bool(alreadySpawnedQuest_AssassinateClanLeader),
            }, "MISSIONINFO");
        }

        private static void Load(string save)
        {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "MISSIONINFO");
            // A string without MISSIONINFO markers, or with fewer than four fields, leaves the
            // list and flags untouched.
            if (content.Length < 4) return;

            // An empty list field loads as no missions. Each loaded mission is subscribed to ticks
            // and listed, so it can still expire after loading.
            foreach (MissionInfo missionInfo in MyUtils.Load_List(content[0], Load_Single, "#MISSIONINFOLIST#"))
            {
                missionInfo.SubscribeOnTimeTick();
                AddAvailableMissionInfo(missionInfo);
            }
            alreadySpawnedQuest_ScoutClanLeaderBase = MyUtils.Load_Bool(content[1]);
            alreadySpawnedQuest_PlanClanLeaderAssassination = MyUtils.Load_Bool(content[2]);
            alreadySpawnedQuest_AssassinateClanLeader = MyUtils.Load_Bool(content[3]);
        }

        public static string Save_Single_Static(MissionInfo single)
        {
            return single.Save_Single();
        }

        public string Save_Single()
        {
            // This order is the format read by the MissionInfo(string) constructor that
            // Load_Single calls; attack comes before stealth here.
            return MyUtils.SaveStringWithEndpoints(new string[] {
                MyUtils.SaveEnumAsStringInt(type),
                "" + difficulty,
                "" + difficultyAttack,
                "" + difficultyStealth,
                "" + difficultySupport,
                "" + difficultyAgility,
                "" + minAttack,
                "" + minStealth,
                "" + minSupport,
                "" + minAgility,
                "" + maxNinjas,
                "" + completionTime,
                "" + spawnTime,
                "" + expireTime,
                reward.Save(),
            }, "MISSIONINFOSINGLE");
        }

        public static MissionInfo Load_Single(string save)
        {
            return new MissionInfo(save);
        }
    }
}
