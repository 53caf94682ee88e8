using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// One unit animation for each of the eight directions, found by name. Types are loaded from
    /// the .hkt files (the format of Save_Linked, which names the animations); a name no file holds
    /// gets a placeholder whose directions are the animations named the type's name plus the
    /// direction, such as "dBareHands_IdleDown", kept apart from the loaded types that the editors list.
    /// </summary>
    public class UnitAnimType {

        private const string SEPARATOR = "#UNITANIMTYPE#";
        private const string LINKED_SEPARATOR = "#UNITANIMTYPELINKED#";

        private static Dictionary<string, UnitAnimType> unitAnimTypeDic;
        private static Dictionary<string, UnitAnimType> placeholderDic = new Dictionary<string, UnitAnimType>();
        private static bool isDirty;

        private string name;
        private UnitAnim[] anims = new UnitAnim[Enum.GetValues(typeof(UnitAnim.AnimDir)).Length];
        private bool canOverwrite = true;

        private UnitAnimType(string name) {
            this.name = name;
        }

        /// <summary>
        /// The editable types are read first, so a default type of the same name replaces one.
        /// </summary>
        internal static void LoadAll() {
            unitAnimTypeDic = new Dictionary<string, UnitAnimType>();
            LoadFolder(GameHandler.LOC_ANIMATIONTYPES, true);
            LoadFolder(GameHandler.LOC_DEFAULT_ANIMATIONTYPES, false);
            isDirty = false;
        }

        private static void LoadFolder(string folder, bool canOverwrite) {
            foreach (string save in V_Animation.LoadSaves(folder, GameHandler.fileExtention_AnimationType)) {
                UnitAnimType unitAnimType = Load_Linked(save);
                unitAnimType.canOverwrite = canOverwrite;
                unitAnimTypeDic[unitAnimType.name] = unitAnimType;
            }
        }

        public static UnitAnimType GetUnitAnimType(string name) {
            UnitAnimType unitAnimType = TryGetUnitAnimType(name);
            if (unitAnimType == null && !placeholderDic.TryGetValue(name, out unitAnimType)) {
                unitAnimType = new UnitAnimType(name);
                foreach (UnitAnim.AnimDir animDir in Enum.GetValues(typeof(UnitAnim.AnimDir))) {
                    unitAnimType.SetAnim(animDir, UnitAnim.GetUnitAnim(name + animDir));
                }
                placeholderDic[name] = unitAnimType;
            }
            return unitAnimType;
        }

        /// <summary>
        /// The loaded type of this name, or null when no file holds it.
        /// </summary>
        internal static UnitAnimType TryGetUnitAnimType(string name) {
            if (unitAnimTypeDic == null) LoadAll();
            unitAnimTypeDic.TryGetValue(name, out UnitAnimType unitAnimType);
            return unitAnimType;
        }

        public static List<UnitAnimType> GetUnitAnimTypeList() {
            if (unitAnimTypeDic == null) LoadAll();
            return new List<UnitAnimType>(unitAnimTypeDic.Values);
        }

        public static UnitAnimType CreateNew(string name) {
            return new UnitAnimType(name);
        }

        public static void SetDirty() {
            isDirty = true;
        }

        public static void CheckDirty() {
            if (isDirty) LoadAll();
        }

        /// <summary>
        /// The text of a .hkt file in the animation types folder, or null when it cannot be read.
        /// </summary>
        public static string LoadAnimTypeString(string fileName) {
            if (SaveSystem.Load(GameHandler.LOC_ANIMATIONTYPES, fileName, out SaveSystem.FileData fileData)) {
                return fileData.save;
            }
            return null;
        }

        /// <summary>
        /// The name and, for each direction, the name of its animation (empty for none).
        /// </summary>
        public string Save_Linked() {
            return string.Join(LINKED_SEPARATOR, new string[] { name }.Concat(anims.Select(anim => anim == null ? "" : anim.GetName())));
        }

        public static UnitAnimType Load_Linked(string save) {
            string[] saveArr = MyUtils.SplitString(save, LINKED_SEPARATOR);
            UnitAnimType unitAnimType = new UnitAnimType(saveArr[0]);
            for (int i = 0; i < unitAnimType.anims.Length; i++) {
                if (saveArr[i + 1] != "") unitAnimType.SetAnim((UnitAnim.AnimDir)i, UnitAnim.GetUnitAnim(saveArr[i + 1]));
            }
            return unitAnimType;
        }

        /// <summary>
        /// The name and the whole of each direction's animation, so the text needs no other file.
        /// </summary>
        public string Save() {
            return string.Join(SEPARATOR, new string[] { name }.Concat(anims.Select(anim => anim == null ? "" : anim.Save())));
        }

        /// <summary>
        /// Reads the text of Save; an empty text is no type.
        /// </summary>
        public static UnitAnimType Load(string save) {
            if (save == "") return null;
            string[] saveArr = MyUtils.SplitString(save, SEPARATOR);
            UnitAnimType unitAnimType = new UnitAnimType(saveArr[0]);
            for (int i = 0; i < unitAnimType.anims.Length; i++) {
                unitAnimType.SetAnim((UnitAnim.AnimDir)i, UnitAnim.Load(saveArr[i + 1]));
            }
            return unitAnimType;
        }

        public string GetName() {
            return name;
        }

        public void SetName(string name) {
            this.name = name;
        }

        public bool CanOverwrite() {
            return canOverwrite;
        }

        public UnitAnim GetUnitAnim(UnitAnim.AnimDir animDir) {
            return anims[(int)animDir];
        }

        public UnitAnim GetUnitAnim(Vector3 dir) {
            return GetUnitAnim(UnitAnim.GetAnimDirFromVector(dir));
        }

        public void SetAnim(UnitAnim.AnimDir animDir, UnitAnim unitAnim) {
            anims[(int)animDir] = unitAnim;
            if (unitAnim != null) unitAnim.SetUnitAnimType(this);
        }

        public void SetAnimAllNull(UnitAnim unitAnim) {
            for (int i = 0; i < anims.Length; i++) {
                if (anims[i] == null) SetAnim((UnitAnim.AnimDir)i, unitAnim);
            }
        }

        /// <summary>
        /// Each empty direction takes the loaded animation named the type's name plus the
        /// direction, if there is one.
        /// </summary>
        public void TryFillDirections() {
            for (int i = 0; i < anims.Length; i++) {
                if (anims[i] == null) SetAnim((UnitAnim.AnimDir)i, UnitAnim.TryGetUnitAnim(name + (UnitAnim.AnimDir)i));
            }
        }

        public override string ToString() {
            return name;
        }
    }
}
