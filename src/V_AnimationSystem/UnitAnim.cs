using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// A named animation of a whole unit: one skeleton animation per body part. Animations are
    /// loaded from the .hka files (the format of Save) and found by name; a name no file holds gets
    /// a blank placeholder that still loops, fires the game's usual triggers and completes, kept
    /// apart from the loaded animations that the editors list.
    /// </summary>
    public class UnitAnim {

        public enum AnimDir {
            Down,
            Up,
            Left,
            Right,
            DownLeft,
            DownRight,
            UpLeft,
            UpRight,
        }

        private const string SEPARATOR = "#ANIMATION#";
        private const string ANIM_LIST_SEPARATOR = "#SKELETONANIMLIST#";
        private static readonly string[] PLACEHOLDER_TRIGGERS = new string[] { "ATTACK_HIT", "FIRE_ARROW", "TRIGGER" };
        private static readonly AnimDir[] ANGLE_DIRS = new AnimDir[] { AnimDir.Right, AnimDir.UpRight, AnimDir.Up, AnimDir.UpLeft, AnimDir.Left, AnimDir.DownLeft, AnimDir.Down, AnimDir.DownRight };

        private static Dictionary<string, UnitAnim> unitAnimDic;
        private static Dictionary<string, UnitAnim> placeholderDic = new Dictionary<string, UnitAnim>();
        private static bool isDirty;

        private string name;
        private V_Skeleton_Anim[] anims;
        private UnitAnimType unitAnimType;

        public UnitAnim(string name, V_Skeleton_Anim[] anims) {
            this.name = name;
            this.anims = anims;
        }

        internal static void LoadAll() {
            unitAnimDic = new Dictionary<string, UnitAnim>();
            foreach (string save in V_Animation.LoadSaves(GameHandler.LOC_ANIMATIONS, GameHandler.fileExtention_Animation)
                .Concat(V_Animation.LoadSaves(GameHandler.LOC_DEFAULT_ANIMATIONS, GameHandler.fileExtention_Animation))) {
                UnitAnim unitAnim = Load(save);
                unitAnimDic[unitAnim.name] = unitAnim;
            }
            isDirty = false;
        }

        public static UnitAnim GetUnitAnim(string name) {
            UnitAnim unitAnim = TryGetUnitAnim(name);
            if (unitAnim == null && !placeholderDic.TryGetValue(name, out unitAnim)) {
                unitAnim = CreatePlaceholder(name);
                placeholderDic[name] = unitAnim;
            }
            return unitAnim;
        }

        internal static UnitAnim TryGetUnitAnim(string name) {
            if (unitAnimDic == null) LoadAll();
            unitAnimDic.TryGetValue(name, out UnitAnim unitAnim);
            return unitAnim;
        }

        private static UnitAnim CreatePlaceholder(string name) {
            List<V_Skeleton_Frame> frames = new List<V_Skeleton_Frame> { CreateBlankFrame(0, "") };
            for (int i = 0; i < PLACEHOLDER_TRIGGERS.Length; i++) {
                frames.Add(CreateBlankFrame(10 + i, PLACEHOLDER_TRIGGERS[i]));
            }
            frames.Add(CreateBlankFrame(20, ""));
            return new UnitAnim(name, new V_Skeleton_Anim[] { new V_Skeleton_Anim(frames.ToArray(), new BodyPart(BodyPart.Preset.Body), 1f / 60f) });
        }

        private static V_Skeleton_Frame CreateBlankFrame(int frameCount, string trigger) {
            return new V_Skeleton_Frame(frameCount, Vector3.zero, 5f, 0, trigger, UVType.dBodyDown, 1f, 1f, 0, Vector2.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero);
        }

        public static List<UnitAnim> GetUnitAnimList() {
            if (unitAnimDic == null) LoadAll();
            return new List<UnitAnim>(unitAnimDic.Values);
        }

        /// <summary>
        /// Marks the files as changed, so the next CheckDirty loads them again.
        /// </summary>
        public static void SetDirty() {
            isDirty = true;
        }

        public static void CheckDirty() {
            if (isDirty) LoadAll();
        }

        public static AnimDir GetAnimDirFromVector(Vector3 dir) {
            return ANGLE_DIRS[GetAngleSector(dir, 8)];
        }

        public static AnimDir GetAnimDirFromVectorLimit4Directions(Vector3 dir) {
            return ANGLE_DIRS[GetAngleSector(dir, 4) * 2];
        }

        private static int GetAngleSector(Vector3 dir, int sectorCount) {
            int sector = Mathf.RoundToInt(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg / (360f / sectorCount));
            return (sector % sectorCount + sectorCount) % sectorCount;
        }

        public string Save() {
            return string.Join(SEPARATOR, MyUtils.Save_List(new List<V_Skeleton_Anim>(anims), V_Skeleton_Anim.Save_Static, ANIM_LIST_SEPARATOR), name);
        }

        /// <summary>
        /// Reads the text of Save or of a .hka file; an empty text is no animation.
        /// </summary>
        public static UnitAnim Load(string save) {
            if (save == "") return null;
            string[] saveArr = MyUtils.SplitString(save, SEPARATOR);
            return new UnitAnim(saveArr[1], MyUtils.Load_List(saveArr[0], V_Skeleton_Anim.Load, ANIM_LIST_SEPARATOR).ToArray());
        }

        public string GetName() {
            return name;
        }

        public V_Skeleton_Anim[] GetAnims() {
            return anims;
        }

        public V_Skeleton_Anim GetSkeletonAnim_BodyPartPreset(BodyPart.Preset preset) {
            return anims.FirstOrDefault(anim => anim.bodyPart.preset == preset);
        }

        public UnitAnimType GetUnitAnimType() {
            return unitAnimType;
        }

        internal void SetUnitAnimType(UnitAnimType unitAnimType) {
            this.unitAnimType = unitAnimType;
        }

        /// <summary>
        /// A copy with its own frames and play state, so it can be aimed and played without
        /// changing this one.
        /// </summary>
        public UnitAnim Clone() {
            UnitAnim clone = new UnitAnim(name, anims.Select(anim => anim.CloneOnlyKeyframes()).ToArray());
            clone.unitAnimType = unitAnimType;
            return clone;
        }

        public void ApplyAimDir(Vector3 dir, Vector3 positionOffset, int sortingOrderOffset) {
            foreach (V_Skeleton_Anim anim in anims) {
                anim.ApplyAimDir(dir, positionOffset, sortingOrderOffset);
            }
        }

        public void ResetAnims() {
            foreach (V_Skeleton_Anim anim in anims) {
                anim.Reset();
            }
        }

        /// <summary>
        /// The triggers of all body parts in the order of their frames.
        /// </summary>
        public List<string> GetTriggerList() {
            return anims.SelectMany(anim => anim.GetTriggerFrames()).OrderBy(frame => frame.frameCount).Select(frame => frame.trigger).ToList();
        }

        public override string ToString() {
            return name;
        }
    }
}
