/*
 * Plays one body part's keyframed pose track. The constructor and RemakeTween expand the keyframes
 * into a table with one pose per frame index, and Update steps an index through that table by
 * elapsed time, reporting triggers and loops. The position, rotation and sorting getters read the
 * current table entry and add the aim set by ApplyAimDir. Save_Static and Load turn an animation
 * into separator-joined text and back, and Load rebuilds the table through the constructor.
 * Callers share the keyframe array through the public field, so their edits show only after
 * RemakeTween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeMonkey.Utils;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// The animation of one body part: keyframes at frame numbers, played one frame each
    /// frameRateOriginal seconds. The frames between keyframes are interpolated by RemakeTween; the
    /// animation lasts up to and including its last keyframe, then loops.
    /// </summary>
    public class V_Skeleton_Anim {

        private const string SEPARATOR = "#SKELETONANIM#";
        private const string FRAME_LIST_SEPARATOR = "#SKELETONFRAMELIST#";

        /// <summary>
        /// Sorted in place by RemakeTween, so after construction index 0 holds the lowest
        /// frameCount.
        /// </summary>
        public V_Skeleton_Frame[] frames;
        public BodyPart bodyPart;
        private float frameRateOriginal;
        /// <summary>
        /// One pose per frame index, from 0 to the last keyframe's frameCount; Update and
        /// GetCurrentFrame read only this, never the keyframes.
        /// </summary>
        private V_Skeleton_Frame[] tweenFrames;
        private int currentFrame;
        private float frameTimer;
        private float aimAngle;
        private Vector3 aimPositionOffset;
        private int aimSortingOrderOffset;

        public V_Skeleton_Anim(V_Skeleton_Frame[] frames, BodyPart bodyPart, float frameRateOriginal) {
            this.frames = frames;
            this.bodyPart = bodyPart;
            this.frameRateOriginal = frameRateOriginal;
            RemakeTween();
        }

        /// <summary>
        /// Rebuilds every frame from the keyframes. Call it after changing keyframes.
        /// </summary>
        public void RemakeTween() {
            Array.Sort(frames, (a, b) => a.frameCount.CompareTo(b.frameCount));
            tweenFrames = new V_Skeleton_Frame[Mathf.Max(1, frames[frames.Length - 1].frameCount + 1)];
            int key = 0;
            for (int i = 0; i < tweenFrames.Length; i++) {
                while (key < frames.Length - 1 && frames[key + 1].frameCount <= i) key++;
                V_Skeleton_Frame from = frames[key];
                V_Skeleton_Frame to = key < frames.Length - 1 ? frames[key + 1] : from;
                // Indices before the first keyframe give a negative t, which Unity's Lerp clamps
                // to 0, so they copy the first keyframe's pose.
                float t = to.frameCount == from.frameCount ? 0f : (float)(i - from.frameCount) / (to.frameCount - from.frameCount);
                // Only an index that sits exactly on a keyframe carries its trigger, so blended
                // frames never fire it again.
                tweenFrames[i] = V_Skeleton_Frame.Lerp(from, to, t, i, i == from.frameCount ? from.trigger : "");
            }
            // Keeps the playing index inside a table that may have shrunk after keyframe edits.
            currentFrame = Mathf.Min(currentFrame, tweenFrames.Length - 1);
        }

        /// <summary>
        /// Advances by deltaTime, calling onTrigger for each triggered frame reached. Returns true
        /// when the animation passed its end and started again.
        /// </summary>
        public bool Update(float deltaTime, Action<string> onTrigger) {
            bool looped = false;
            frameTimer += deltaTime;
            // One call can step several frames. With frameRateOriginal 0.1 and deltaTime 0.25, it
            // steps twice, fires each reached frame's trigger in order and leaves about 0.05 in
            // frameTimer.
            while (frameTimer >= frameRateOriginal) {
                frameTimer -= frameRateOriginal;
                currentFrame++;
                // Wrapping lands on frame 0, so its trigger fires on every loop; Reset sets frame
                // 0 without firing it.
                if (currentFrame >= tweenFrames.Length) {
                    currentFrame = 0;
                    looped = true;
                }
                string trigger = tweenFrames[currentFrame].trigger;
                if (!string.IsNullOrEmpty(trigger)) onTrigger(trigger);
            }
            return looped;
        }

        public void Reset() {
            currentFrame = 0;
            frameTimer = 0f;
        }

        /// <summary>
        /// Continues from the other animation's point in its cycle, clamped to this table's last
        /// index.
        /// </summary>
        public void CopyTime(V_Skeleton_Anim other) {
            currentFrame = Mathf.Min(other.currentFrame, tweenFrames.Length - 1);
            frameTimer = other.frameTimer;
        }

        public V_Skeleton_Frame GetCurrentFrame() {
            return tweenFrames[currentFrame];
        }

        public V_Skeleton_Frame GetFirstFrame() {
            return frames[0];
        }

        /// <summary>
        /// Seconds one pass of the animation takes.
        /// </summary>
        public float GetAnimTimer() {
            // For example, a table of 5 frames at 0.1 seconds gives 0.5 seconds.
            return tweenFrames.Length * frameRateOriginal;
        }

        public float GetFrameRateOriginal() {
            return frameRateOriginal;
        }

        /// <summary>
        /// Takes effect from the next Update; the table is not rebuilt.
        /// </summary>
        public void SetFrameRateOriginal(float frameRateOriginal) {
            this.frameRateOriginal = frameRateOriginal;
        }

        /// <summary>
        /// Changes only the keyframes; GetSortingOrder reads the table, which keeps the old orders
        /// until RemakeTween.
        /// </summary>
        public void SetAllFramesSortingOrder(int sortingOrder) {
            foreach (V_Skeleton_Frame frame in frames) {
                frame.sortingOrder = sortingOrder;
            }
        }

        /// <summary>
        /// Turns the whole part towards dir (the frames are drawn facing right), moves it by
        /// positionOffset and adds sortingOrderOffset to its sorting order.
        /// </summary>
        public void ApplyAimDir(Vector3 dir, Vector3 positionOffset, int sortingOrderOffset) {
            aimAngle = UtilsClass.GetAngleFromVectorFloat(dir);
            aimPositionOffset = positionOffset;
            aimSortingOrderOffset = sortingOrderOffset;
        }

        public Vector3 GetPosition() {
            // The frame's position is rotated by the aim angle about the part's origin before the
            // offset is added.
            return aimPositionOffset + UtilsClass.ApplyRotationToVector(GetCurrentFrame().pos, aimAngle);
        }

        public float GetRotation() {
            return GetCurrentFrame().rotation + aimAngle;
        }

        public int GetSortingOrder() {
            return GetCurrentFrame().sortingOrder + aimSortingOrderOffset;
        }

        /// <summary>
        /// Reads the keyframes, not the table.
        /// </summary>
        public List<V_Skeleton_Frame> GetTriggerFrames() {
            return frames.Where(frame => !string.IsNullOrEmpty(frame.trigger)).ToList();
        }

        /// <summary>
        /// The copy gets its own keyframe objects and a rebuilt table; its time and aim start at
        /// their defaults.
        /// </summary>
        public V_Skeleton_Anim CloneOnlyKeyframes() {
            return new V_Skeleton_Anim(frames.Select(frame => frame.Clone()).ToArray(), bodyPart, frameRateOriginal);
        }

        /// <summary>
        /// Field order must match the indices Load reads: preset as an int, custom name, frame
        /// rate, then the frames.
        /// </summary>
        public static string Save_Static(V_Skeleton_Anim single) {
            string[] saveArr = new string[] {
                "" + (int)single.bodyPart.preset,
                single.bodyPart.customName,
                MyUtils.Save_Float(single.frameRateOriginal, 1000000f),
                string.Join(FRAME_LIST_SEPARATOR, single.frames.Select(frame => frame.Save())),
            };
            return string.Join(SEPARATOR, saveArr);
        }

        /// <summary>
        /// Reads the frame rate with the same 1000000 scale that Save_Static writes it with.
        /// </summary>
        public static V_Skeleton_Anim Load(string save) {
            string[] saveArr = MyUtils.SplitString(save, SEPARATOR);
            BodyPart bodyPart = new BodyPart((BodyPart.Preset)MyUtils.Parse_Int(saveArr[0]), saveArr[1]);
            V_Skeleton_Frame[] frames = MyUtils.SplitString(saveArr[3], FRAME_LIST_SEPARATOR).Select(V_Skeleton_Frame.Load).ToArray();
            return new V_Skeleton_Anim(frames, bodyPart, MyUtils.Load_Float(saveArr[2], 1000000f));
        }
    }
}
