/*
 * Keeps a static list of side messages, each a Single with an icon, text, optional sprite and
 * optional click action. AddSingle creates a message, appends it and raises OnSingleAdded. A
 * message leaves the list when it raises its own OnDestroyed, through Click or DestroySelf, and
 * OnSingleRemoved then fires. Init or Init_Load must run before AddSingle, because CleanUp leaves
 * the list null. Init_Late turns each research unlock into an info message. Save and Load write
 * and read the list as endpoint-wrapped strings through MyUtils.
 */
using System;
using System.Collections.Generic;
using static MyUtils;

namespace BattleRoyaleTycoon {

    public static class SideMessages {

        public static event EventHandler OnSingleAdded;
        public static event EventHandler OnSingleRemoved;

        /// <summary>
        /// Null after CleanUp until Init or Load assigns it; AddSingle and OnSingleDestroyed use it
        /// without a null check.
        /// </summary>
        private static List<Single> singleList;

        /// <summary>
        /// Setting both events to null drops every listener from an earlier initialisation, so old
        /// subscribers stop being notified.
        /// </summary>
        public static void CleanUp() {
            OnSingleAdded = null;
            OnSingleRemoved = null;
            singleList = null;
        }

        public static void Init_Load(string save) {
            CleanUp();
            Load(save);
        }

        public static void Init() {
            CleanUp();
            singleList = new List<Single>();
        }

        /// <summary>
        /// The event sender is cast to Research.Type, so the unlock event must pass that enum value
        /// as its sender. Each call adds one more subscription.
        /// </summary>
        public static void Init_Late() {
            Research.OnResearchUnlocked += delegate (object sender, EventArgs e) {
                Research.Type researchType = (Research.Type) sender;
                // Text is the localized "research complete" string, then ": ", then the research
                // name; the research sprite becomes the icon.
                Single single = AddSingle(Single.Icon.Info, Localization.GetString(Localization.Key.ResearchComplete) + ": " + Research.TypeInfo.GetNameString(researchType), Research.GetSprite(researchType));
            };
        }


        /// <summary>
        /// The removal handler is attached before the message is listed, so any later DestroySelf
        /// takes it out again. Listeners of OnSingleAdded get the new Single as sender.
        /// </summary>
        public static Single AddSingle(Single.Icon icon, string text, UnityEngine.Sprite sprite = null) {
            Single single = new Single(icon, text);
            single.iconSprite = sprite;
            // DestroySelf passes the message itself as sender, so the cast yields that same
            // Single.
            single.OnDestroyed += delegate (object sender, EventArgs e) {
                OnSingleDestroyed(sender as Single);
            };
            singleList.Add(single);
            if (OnSingleAdded != null) OnSingleAdded(single, EventArgs.Empty);
            return single;
        }

        /// <summary>
        /// List.Remove on an entry that is already gone does nothing, but OnSingleRemoved is still
        /// raised.
        /// </summary>
        private static void OnSingleDestroyed(Single single) {
            singleList.Remove(single);
            if (OnSingleRemoved != null) OnSingleRemoved(single, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the live list, not a copy, so caller edits change the stored messages.
        /// </summary>
        public static List<Single> GetSingleList() {
            return singleList;
        }

        public static string Save() {
            // The array has a single element: the whole message list under the
            // "#SIDEMESSAGESSINGLE#" separator.
            string[] saveArr = {
                "" + MyUtils.Save_List(singleList, Single.Save_Static, "#SIDEMESSAGESSINGLE#"),
            };
            return MyUtils.SaveStringWithEndpoints(saveArr, "SIDEMESSAGES");
        }

        public static void Load(string save) {
            string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "SIDEMESSAGES");
            // An empty result is replaced by one empty string, so saveArr[0] exists when it is
            // passed to Load_List.
            if (saveArr.Length == 0) saveArr = new string[] { "" };
            singleList = MyUtils.Load_List(saveArr[0], Single.Load, "#SIDEMESSAGESSINGLE#");

            // OnDestroyed
            foreach (Single single in singleList) {
                // Loaded messages bypass AddSingle, so the removal handler is attached here
                // instead. OnSingleAdded is not raised for them.
                single.OnDestroyed += delegate (object sender, EventArgs e) {
                    OnSingleDestroyed(sender as Single);
                };
            }
        }

        public class Single {
            public UnityEngine.Sprite iconSprite;
            public Icon icon;
            public string text;
            /// <summary>
            /// Invoked by Click just before the message destroys itself. It is not part of the
            /// saved string.
            /// </summary>
            public Action onClickAction;
            public event EventHandler OnDestroyed;

            public Single(Icon icon, string text) {
                this.icon = icon;
                this.text = text;
            }

            public Single(Icon icon, string text, Action onClickAction) {
                this.icon = icon;
                this.text = text;
                this.onClickAction = onClickAction;
            }

            /// <summary>
            /// Reads the layout Save writes: index 0 is the icon as an integer string, index 1 is
            /// the text. iconSprite and onClickAction stay null, so GetSprite returns the fallback
            /// question icon.
            /// </summary>
            private Single(string save) {
                string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "SIDEMESSAGES");
                icon = MyUtils.GetEnumFromStringInt<Icon>(saveArr[0]);
                text = saveArr[1];
            }

            /// <summary>
            /// The action runs first. DestroySelf then raises OnDestroyed, and the list's handler
            /// removes the message.
            /// </summary>
            public void Click() {
                if (onClickAction != null) onClickAction();
                DestroySelf();
            }

            /// <summary>
            /// Does no cleanup of its own; removal depends entirely on the handler subscribed in
            /// AddSingle or Load.
            /// </summary>
            public void DestroySelf() {
                if (OnDestroyed != null) OnDestroyed(this, EventArgs.Empty);
            }

            public UnityEngine.Sprite GetSprite() {
                // A message without its own sprite, including every loaded one, shows the shared
                // question icon.
                if (iconSprite != null) return iconSprite;
                return Assets.i.chatBubbleAssets.questionIcon;
            }

            /// <summary>
            /// Static adapter so MyUtils.Save_List can take a method that maps one Single to its
            /// string.
            /// </summary>
            public static string Save_Static(Single single) {
                return single.Save();
            }

            // 0 - icon
            // 1 - text
            public string Save() {
                // The enum is stored as its integer string, and the constructor that takes a save
                // string reads it back with GetEnumFromStringInt.
                string[] saveArr = {
                    "" + MyUtils.SaveEnumAsStringInt(icon),
                    text,
                };
                return MyUtils.SaveStringWithEndpoints(saveArr, "SIDEMESSAGES");
            }

            public static Single Load(string save) {
                return new Single(save);
            }

            public enum Icon {
                None,
                Info,
            }

        }

    }

}
