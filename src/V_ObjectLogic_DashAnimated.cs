/*
 * Plays a forced attack animation each time the cooldown fires, and dashes only when that
 * animation raises the trigger named animTrigger. Its dash-direction rules match the non-animated
 * dash logic. Update starts the animation and registers OnAnimTrigger with it. The dash itself
 * happens later, inside that callback, through a V_IDash_Class bound to the walker's TeleportTo
 * and GetPosition. Both super-logic update paths call Update, so the cooldown keeps running in
 * either case.
 */
using UnityEngine;
using System;
using V_AnimationSystem;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_DashAnimated : V_IObjectActiveLogic
{

    /// <summary>
    /// Chooses the GetDashDir source: last move direction, direction toward the active target, or a
    /// random vector.
    /// </summary>
    public enum DashDir { LastMoveDir, TargetDir, Random }

    private V_Object parentObject;
    private V_IObjectWalker objectWalker;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_AnimationSystem.UnitAnimType unitAnimType;
    /// <summary>
    /// Trigger name that OnAnimTrigger compares against; other triggers from the same animation are
    /// ignored.
    /// </summary>
    private string animTrigger;
    private V_ICooldown cooldown;
    private Func<V_Object> GetActiveTarget;
    
    private V_IDash dash;
    private float distance;
    private DashDir dashDir;
    private float dashDirModX;
    /// <summary>
    /// Multipliers on the x and y of the LastMoveDir and TargetDir results.
    /// </summary>
    private float dashDirModY;

    public V_ObjectLogic_DashAnimated(V_Object parentObject, V_IObjectWalker objectWalker, V_AnimationSystem.V_UnitAnimation unitAnimation, V_AnimationSystem.UnitAnimType unitAnimType, string animTrigger, V_ICooldown cooldown, Func<V_Object> GetActiveTarget, float distance, DashDir dashDir, float dashDirModX, float dashDirModY)
    {
        this.parentObject = parentObject;
        this.objectWalker = objectWalker;
        this.unitAnimation = unitAnimation;
        this.unitAnimType = unitAnimType;
        this.animTrigger = animTrigger;
        this.cooldown = cooldown;
        this.GetActiveTarget = GetActiveTarget;
        this.distance = distance;
        this.dashDir = dashDir;
        this.dashDirModX = dashDirModX;
        this.dashDirModY = dashDirModY;


        dash = new V_IDash_Class(objectWalker.TeleportTo, objectWalker.GetPosition);
    }

    public void Update(float deltaTime)
    {
        if (cooldown.TryUpdateAutoReset(deltaTime))
        {
            // Only the animation starts here; the dash waits for OnAnimTrigger, so the object
            // moves partway through the animation instead of at the cooldown moment.
            unitAnimation.PlayAnimForced(unitAnimType, 1f, null, OnAnimTrigger, null);
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime)
    {
        Update(deltaTime);
    }
    
    public void UpdateAsSuperLogicInactive(float deltaTime)
    {
        Update(deltaTime);
    }

    private void OnAnimTrigger(string trigger)
    {
        // An exact string match is needed, so an animation without this trigger plays but never
        // dashes.
        if (trigger == animTrigger)
        {
            // The direction is computed at trigger time, so it uses the target's position at that
            // moment rather than at animation start.
            dash.Dash(GetDashDir(), distance);
        }
    }

    private Vector3 GetDashDir()
    {
        switch (dashDir)
        {
            // Unmatched values fall through to LastMoveDir.
            default:
            case DashDir.LastMoveDir:
                Vector3 lastMoveDir = objectWalker.GetLastMoveDir();
                lastMoveDir.x *= dashDirModX;
                lastMoveDir.y *= dashDirModY;
                return lastMoveDir;
            case DashDir.TargetDir:
                V_Object targetObject = GetActiveTarget();
                Vector3 targetDir;
                // Without a target, the last move direction stands in and is scaled the same way.
                if (targetObject == null)
                {
                    targetDir = objectWalker.GetLastMoveDir();
                }
                else
                {
                    targetDir = (targetObject.GetPosition() - objectWalker.GetPosition()).normalized;
                }
                targetDir.x *= dashDirModX;
                targetDir.y *= dashDirModY;
                return targetDir;
            case DashDir.Random:
                // Not normalized and not scaled by the mods; each component lies in [-1, 1].
                return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        }
    }

}
