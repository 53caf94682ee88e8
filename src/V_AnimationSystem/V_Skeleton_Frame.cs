/*
 * Holds one pose as public mutable fields. Lerp builds a blend of two poses, and Clone calls it
 * with t = 0. Save and Load turn a pose into separator-joined text and back; both use the same
 * field order and the same 1000 scale for size, rotation, scales and pivot. V_Skeleton_Anim uses
 * Lerp to fill the frames between its keyframes.
 */
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// One pose of a body part at a frame of its animation: the quad's position, size, rotation and
    /// corner offsets, the sprite sheet region it shows, and the trigger fired on reaching it.
    /// </summary>
    public class V_Skeleton_Frame {

        private const string SEPARATOR = "#SKELETONFRAME#";

        /// <summary>
        /// The frame index of this pose; V_Skeleton_Anim sorts its keyframes by this and sizes its
        /// table from the largest value.
        /// </summary>
        public int frameCount;
        public Vector3 pos;
        public float size;
        public float rotation;
        /// <summary>
        /// Passed to the Update callback when the frame is reached; null or empty means no trigger.
        /// </summary>
        public string trigger;
        public UVType uvType;
        public float scaleX;
        public float scaleY;
        /// <summary>
        /// Not blended, so a blended frame keeps the sorting order of its earlier keyframe.
        /// </summary>
        public int sortingOrder;
        public Vector2 pivot;
        /// <summary>
        /// The four corner offsets are added to the quad's corners before rotation;
        /// V_Skeleton_Updater uses 00 for left-down, 01 for left-up, 11 for right-up and 10 for
        /// right-down.
        /// </summary>
        public Vector3 vertexOffset00;
        public Vector3 vertexOffset01;
        public Vector3 vertexOffset11;
        public Vector3 vertexOffset10;

        public V_Skeleton_Frame(int frameCount, Vector3 pos, float size, float rotation, string trigger, UVType uvType, float scaleX, float scaleY, int sortingOrder, Vector2 pivot, Vector3 vertexOffset00, Vector3 vertexOffset01, Vector3 vertexOffset11, Vector3 vertexOffset10) {
            this.frameCount = frameCount;
            this.pos = pos;
            this.size = size;
            this.rotation = rotation;
            this.trigger = trigger;
            this.uvType = uvType;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.sortingOrder = sortingOrder;
            this.pivot = pivot;
            this.vertexOffset00 = vertexOffset00;
            this.vertexOffset01 = vertexOffset01;
            this.vertexOffset11 = vertexOffset11;
            this.vertexOffset10 = vertexOffset10;
        }

        public UVType GetUVType() {
            return uvType;
        }

        /// <summary>
        /// Blending a frame with itself at t = 0 gives a new object with equal values, keeping its
        /// frameCount and trigger.
        /// </summary>
        public V_Skeleton_Frame Clone() {
            return Lerp(this, this, 0f, frameCount, trigger);
        }

        /// <summary>
        /// The pose t of the way from a to b. Sprite region and sorting order stay those of a.
        /// </summary>
        public static V_Skeleton_Frame Lerp(V_Skeleton_Frame a, V_Skeleton_Frame b, float t, int frameCount, string trigger) {
            // Unity's Lerp clamps t to 0..1. With rotations 0 and 90 and t = 0.5, the result is
            // 45. frameCount and trigger come from the caller, not from a or b.
            return new V_Skeleton_Frame(frameCount, Vector3.Lerp(a.pos, b.pos, t), Mathf.Lerp(a.size, b.size, t), Mathf.Lerp(a.rotation, b.rotation, t), trigger, a.uvType,
                Mathf.Lerp(a.scaleX, b.scaleX, t), Mathf.Lerp(a.scaleY, b.scaleY, t), a.sortingOrder, Vector2.Lerp(a.pivot, b.pivot, t),
                Vector3.Lerp(a.vertexOffset00, b.vertexOffset00, t), Vector3.Lerp(a.vertexOffset01, b.vertexOffset01, t),
                Vector3.Lerp(a.vertexOffset11, b.vertexOffset11, t), Vector3.Lerp(a.vertexOffset10, b.vertexOffset10, t));
        }

        /// <summary>
        /// A null trigger is written as empty by string.Join, so it loads back as an empty string.
        /// </summary>
        public string Save() {
            string[] saveArr = new string[] {
                "" + frameCount,
                MyUtils.Save_Vector3(pos),
                MyUtils.Save_Float(size, 1000f),
                MyUtils.Save_Float(rotation, 1000f),
                trigger,
                uvType.ToString(),
                MyUtils.Save_Float(scaleX, 1000f),
                MyUtils.Save_Float(scaleY, 1000f),
                "" + sortingOrder,
                MyUtils.Save_Vector2(pivot, 1000f),
                MyUtils.Save_Vector3(vertexOffset00),
                MyUtils.Save_Vector3(vertexOffset01),
                MyUtils.Save_Vector3(vertexOffset11),
                MyUtils.Save_Vector3(vertexOffset10),
            };
            return string.Join(SEPARATOR, saveArr);
        }

        /// <summary>
        /// Indices must match the order Save writes; UVType.Get turns the text that ToString wrote
        /// back into a UV type.
        /// </summary>
        public static V_Skeleton_Frame Load(string save) {
            string[] saveArr = MyUtils.SplitString(save, SEPARATOR);
            return new V_Skeleton_Frame(
                MyUtils.Parse_Int(saveArr[0]),
                MyUtils.Load_Vector3(saveArr[1]),
                MyUtils.Load_Float(saveArr[2], 1000f),
                MyUtils.Load_Float(saveArr[3], 1000f),
                saveArr[4],
                UVType.Get(saveArr[5]),
                MyUtils.Load_Float(saveArr[6], 1000f),
                MyUtils.Load_Float(saveArr[7], 1000f),
                MyUtils.Parse_Int(saveArr[8]),
                MyUtils.Load_Vector2(saveArr[9], 1000f),
                MyUtils.Load_Vector3(saveArr[10]),
                MyUtils.Load_Vector3(saveArr[11]),
                MyUtils.Load_Vector3(saveArr[12]),
                MyUtils.Load_Vector3(saveArr[13]));
        }
    }
}
