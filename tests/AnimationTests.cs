/*
 * Drives the V_AnimationSystem directly, with a skeleton stepped by hand. The tests cover a forced
 * one-shot animation's triggers and completion, an animation type's save and load, and which walk
 * animation a direction picks. Each test constructs a HostRun first and sits in the "Program"
 * collection, so xUnit runs it one at a time with the other tests of that collection.
 */
using System.Collections.Generic;
using UnityEngine;
using V_AnimationSystem;
using Xunit;

[Collection("Program")]
public class AnimationTests {
    public AnimationTests() { new HostRun(); }

    [Fact]
    public void AnAnimationFiresEachTriggerOnceAndCompletesAfterItsFrames() {
        var skeleton = new V_UnitSkeleton(1f, v => v, m => { });
        var unitAnimation = new V_UnitAnimation(skeleton);
        var triggers = new List<string>();
        int completed = 0;
        unitAnimation.PlayAnimForced(UnitAnim.GetUnitAnim("TestAttackAnim"), 1f, anim => completed++, trigger => triggers.Add(trigger));
        // Nine steps of 1/30 s (0.3 s) leave the animation running, and the two steps below (about
        // 0.37 s) finish it, so its length falls between the two.
        for (int i = 0; i < 9; i++) skeleton.Update(1f / 30f);
        Assert.Equal(0, completed);
        for (int i = 0; i < 2; i++) skeleton.Update(1f / 30f);
        // Each trigger is recorded once, in the order the frames reach it, and none repeats on the
        // frame that completes the animation.
        Assert.Equal(new[] { "ATTACK_HIT", "FIRE_ARROW", "TRIGGER" }, triggers);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void AnAnimationTypeSavedAndLoadedGivesTheSameAnimationsBack() {
        UnitAnimType type = UnitAnimType.CreateNew("TestType");
        type.SetAnim(UnitAnim.AnimDir.Left, UnitAnim.GetUnitAnim("TestType_Left"));
        SaveSystem.Save(GameHandler.LOC_ANIMATIONTYPES, "TestType.hkt", SaveSystem.FileData.FileType.AnimationType, type.Save_Linked());
        UnitAnimType loaded = UnitAnimType.Load_Linked(UnitAnimType.LoadAnimTypeString("TestType.hkt"));
        // Assert.Same, not Equal: the linked load must give back the very UnitAnim object the
        // saved type held, not a copy of it.
        Assert.Same(type.GetUnitAnim(UnitAnim.AnimDir.Left), loaded.GetUnitAnim(UnitAnim.AnimDir.Left));
        // The plain Save string must survive a Load and a second Save unchanged.
        Assert.Equal(type.Save(), UnitAnimType.Load(type.Save()).Save());
    }

    [Fact]
    public void AUnitsWalkAnimationTurnsWithItsDirection() {
        UnitAnimTypeDefault.Init();
        var skeleton = new V_UnitSkeleton(1f, v => v, m => { });
        var unitAnimation = new V_UnitAnimation(skeleton);
        var played = new List<string>();
        skeleton.OnAnyPlayAnim += anim => played.Add(anim.GetName());
        unitAnimation.PlayAnim(UnitAnimTypeDefault.Walk, new Vector3(1, 0));
        // Playing the same walk in the same direction fires no second OnAnyPlayAnim. Only the turn
        // to -x below adds a second name, so the list holds two entries, not three.
        unitAnimation.PlayAnim(UnitAnimTypeDefault.Walk, new Vector3(1, 0));
        unitAnimation.PlayAnim(UnitAnimTypeDefault.Walk, new Vector3(-1, 0));
        Assert.Equal(new[] { "dMinion_WalkRight", "dMinion_WalkLeft" }, played);
    }
}
