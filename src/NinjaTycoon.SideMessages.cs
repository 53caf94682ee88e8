/*
 * Keeps the list of short notices shown at the side of the screen. Init_Late subscribes to game
 * events such as research, injuries, training, deaths, region duty, month changes, village growth,
 * goals and raids, and turns each into a Single through AddSingle. A Single raises OnDestroyed
 * when clicked or dismissed; the handler removes it from the list and raises OnSingleRemoved. The
 * list is saved and reloaded, and loaded messages are wired to the same removal. Init or Init_Load
 * must run before Init_Late, because the event handlers add to singleList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {
    public static class SideMessages {
        public static event EventHandler OnSingleAdded;
        public static event EventHandler OnSingleRemoved;

        public class Single {
            public enum Icon {
                None,
                Info,
            }

            public Icon icon;
            public string text;

            /// <summary>
            /// Set only by the three-argument constructor. It is not saved, so a loaded message has
            /// no click action.
            /// </summary>
            public Action onClickAction;

            public Single(Icon icon, string text) {
                this.icon = icon;
                this.text = text;
            }

            public Single(Icon icon, string text, Action onClickAction) {
                this.icon = icon;
                this.text = text;
                this.onClickAction = onClickAction;
            }

            public event EventHandler OnDestroyed;
            /// <summary>
            /// The action runs before the message destroys itself, so clicking removes the notice
            /// whether or not an action was set.
            /// </summary>
            public void Click() {
                onClickAction?.Invoke();
                DestroySelf();
            }

            /// <summary>
            /// Only raises the event; removal from singleList is done by the handler that AddSingle
            /// or Load attached.
            /// </summary>
            public void DestroySelf() {
                OnDestroyed?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// A static wrapper that fits the delegate shape MyUtils.Save_List expects.
            /// </summary>
            public static string Save_Static(Single single) {
                return single.Save();
            }

            public string Save() {
                // The icon is stored as its integer string at index 0 and the text at index 1,
                // matching the private load constructor.
                string[] arr = new string[] {
                ""+ MyUtils.SaveEnumAsStringInt(icon),
                text,
                };
                return MyUtils.SaveStringWithEndpoints(arr, "SIDEMESSAGES");
            }

            public static Single Load(string save) {
                return new Single(save);
            }

            /// <summary>
            /// Builds a message from its saved fields; OnDestroyed stays unhooked until the static
            /// Load subscribes it.
            /// </summary>
            private Single(string save) {
                string[] values = MyUtils.LoadStringWithEndpoints(save, "SIDEMESSAGES");
                icon = MyUtils.GetEnumFromStringInt<Icon>(values[0]);
                text = values[1];
            }
        }

        /// <summary>
        /// Null after CleanUp until Init or Load assigns it.
        /// </summary>
        public static List<Single> singleList; // Saved

        public static void CleanUp() {
            OnSingleAdded = null;
            OnSingleRemoved = null;
            singleList = null;
        }

        /// <summary>
        /// CleanUp drops all subscribers first, then Load rebuilds the list from the save.
        /// </summary>
        public static void Init_Load(string save) {
            CleanUp();
            Load(save);
        }

        public static void Init() {
            CleanUp();
            singleList = new List<Single>();
        }

        public static void Init_Late() {
            Research.OnResearchUnlocked += (object sender, EventArgs e) => {
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.ResearchComplete) + ": " + Research.TypeInfo.GetNameString((Research.Type)sender));
            };
            Ninja.OnAnyNinjaInjured += (object sender, EventArgs e) => {
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.NinjaInjured, (sender as Ninja).name));
            };
            SkillTraining.OnAnyTrainingCompleted += (object sender, EventArgs e) => {
                // Basic training shows only the skill; any other trainer type adds the
                // special-training label before it.
                SkillTraining.OnTrainingCompletedEventArgs args = e as SkillTraining.OnTrainingCompletedEventArgs;
                string completedText;
                if (args.trainType == SkillTrainer.Type.Basic) {
                    completedText = Localization.GetString(Localization.Key.NinjaFinishedTraining, args.ninja.name) + " (" + Ninja.Skill.GetLocalizationString(args.skillType) + ")";
                } else {
                    completedText = Localization.GetString(Localization.Key.NinjaFinishedTraining, args.ninja.name) + " (" + Localization.GetString(Localization.Key.SpecialTraining) + ", " + Ninja.Skill.GetLocalizationString(args.skillType) + ")";
                }
                AddSingle(Single.Icon.Info, completedText);
            };
            Ninja.OnAnyNinjaDead += (object sender, EventArgs e) => {
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.NinjaDied, (sender as NinjaTycoon.Ninja).name));
            };
            Ninja.OnAnyNinjaSentToRegion += (object sender, EventArgs e) => {
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.NinjaSentToSecureRegion, (sender as Ninja).name));
            };
            OnNewMonth += (object sender, EventArgs e) => {
                // Uses lastMonth and lastYear so the notice names the month that just ended.
                OnNewMonthEventArgs args = e as OnNewMonthEventArgs;
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.LastMonth) + ": " + NinjaTycoon.GetMonthString(args.lastMonth) + " " + args.lastYear);
            };
            Equip.OnEquipCrafted += (object sender, EventArgs e) => {
            };

            // The flags start from the current ninja count, so sizes already reached are not
            // announced again. For example, with 5 ninjas at this call, small is true; recruiting
            // to 6 announces only medium.
            bool smallVillage = GetAmountNinja() >= 3;
            bool mediumVillage = GetAmountNinja() >= 6;
            bool largeVillage = GetAmountNinja() >= 10;
            Ninja.OnRecruitNinja += (object sender, EventArgs e) => {
                if (!smallVillage && GetAmountNinja() >= 3) {
                    smallVillage = true;
                    AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.Congratulations) + " " + Localization.GetString(Localization.Key.OurVillageIsNow, Localization.GetString(Localization.Key.SmallVillage)));
                }
                if (!mediumVillage && GetAmountNinja() >= 6) {
                    mediumVillage = true;
                    AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.Congratulations) + " " + Localization.GetString(Localization.Key.OurVillageIsNow, Localization.GetString(Localization.Key.MediumVillage)));
                }
                if (!largeVillage && GetAmountNinja() >= 10) {
                    largeVillage = true;
                    AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.Congratulations) + " " + Localization.GetString(Localization.Key.OurVillageIsNow, Localization.GetString(Localization.Key.LargeVillage)));
                }
            };
            GoalSystem.OnCompletedActiveGoal += (object sender, EventArgs e) => {
                // The goal title and reward are read when the event fires, from whatever
                // GoalSystem reports as active at that moment.
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.GoalComplete) + ": " + GoalSystem.GetActiveGoalTitle() + "; " + GoalSystem.GetActiveGoalReward());
            };
            Raid.OnRaidEnd += (object sender, EventArgs e) => {
                Raid.OnRaidEndEventArgs args = e as Raid.OnRaidEndEventArgs;
                // The building figure is the count of damagedBuildingList, not a damage amount.
                AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.RaidOver) + " - " + Localization.GetString(Localization.Key.EnemiesKilled) + ": " + args.enemyKillCount + "; " + Localization.GetString(Localization.Key.BuildingsDamaged) + ": " + args.damagedBuildingList.Count);
            };
        }

        public static void AddSingle(Single.Icon icon, string text) {
            Single single = new Single(icon, text);
            // Subscribed before the message is listed, so a click or DestroySelf at any later
            // point removes it.
            single.OnDestroyed += (object sender, EventArgs e) => {
                OnSingleDestroyed(sender as Single);
            };
            singleList.Add(single);
            // The new Single is passed as the sender so listeners can display it.
            OnSingleAdded?.Invoke(single, EventArgs.Empty);
        }

        private static void OnSingleDestroyed(Single single) {
            // Removing a message that is not in the list leaves the list unchanged.
            singleList.Remove(single);
            OnSingleRemoved?.Invoke(single, EventArgs.Empty);
        }

        public static string Save() {
            string[] arr = new string[] {
                ""+  MyUtils.Save_List(singleList, Single.Save_Static, "#SIDEMESSAGESSINGLE#"),
                };

            return MyUtils.SaveStringWithEndpoints(arr, "SIDEMESSAGES");
        }

        public static void Load(string save) {
            string[] values = MyUtils.LoadStringWithEndpoints(save, "SIDEMESSAGES");
            // An empty result is replaced by one empty string, so values[0] exists and Load_List
            // receives an empty input.
            if (values.Length == 0) {
                values = new string[] { string.Empty };
            }
            singleList = MyUtils.Load_List<Single>(values[0], Single.Load, "#SIDEMESSAGESSINGLE#");

            // Loaded messages get the same destroy handler that AddSingle attaches, so they can be
            // removed like new ones.
            foreach (Single single in singleList) {
                single.OnDestroyed += (object sender, EventArgs e) => {
                    OnSingleDestroyed(sender as Single);
                };
            }

        }
    }
}
