/*
 * Dashes the object on a cooldown. Each Update passes deltaTime to the cooldown, and when
 * TryUpdateAutoReset returns true it spawns a one-shot skeleton animation at the current position,
 * then dashes `distance` along a direction picked by the DashDir mode. The dash is a V_IDash_Class
 * built from the walker's TeleportTo and GetPosition, so the walker performs the movement. Both
 * super-logic update paths run the same Update, so dashing continues whether or not this logic
 * holds the super logic.
 */
using UnityEngine;
using System;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_Dash : V_IObjectActiveLogic
{

    /// <summary>
    /// Selects how GetDashDir picks a direction: the walker's last move, the direction toward the
    /// active target, or a random vector.
    /// </summary>
    public enum DashDir { LastMoveDir, TargetDir, Random }

    private V_Object parentObject;
    private V_IObjectWalker objectWalker;
    private V_ICooldown cooldown;
    private Func<V_Object> GetActiveTarget;
    
    private V_IDash dash;
    private float distance;
    private DashDir dashDir;
    /// <summary>
    /// Per-axis multipliers applied to the LastMoveDir and TargetDir results; with mods (1, 0), for
    /// example, only the horizontal part remains.
    /// </summary>
    private float dashDirModX;
    private float dashDirModY;

    public V_ObjectLogic_Dash(V_Object parentObject, V_IObjectWalker objectWalker, V_ICooldown cooldown, Func<V_Object> GetActiveTarget, float distance, DashDir dashDir, float dashDirModX, float dashDirModY)
    {
        this.parentObject = parentObject;
        this.objectWalker = objectWalker;
        this.cooldown = cooldown;
        this.GetActiveTarget = GetActiveTarget;
        this.distance = distance;
        this.dashDir = dashDir;
        this.dashDirModX = dashDirModX;
        this.dashDirModY = dashDirModY;


        // Built once, and bound to this walker's teleport and position, so every later dash moves
        // this walker.
        dash = new V_IDash_Class(objectWalker.TeleportTo, objectWalker.GetPosition);
    }

    public void Update(float deltaTime)
    {
        if (cooldown.TryUpdateAutoReset(deltaTime))
        {
            // Runs before the dash, so the animation appears at the pre-dash position.
            V_Object.CreateSkeletonPresetAnim(objectWalker.GetPosition(), SpriteHolder.instance.m_EnemyMinionFootball, UnitAnimTypeDefault.MinionAttack, new Vector3(0, -1), 1f);
            dash.Dash(GetDashDir(), distance);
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

    private Vector3 GetDashDir()
    {
        switch (dashDir)
        {
            // Any value not matched below falls through to LastMoveDir, so a direction is always
            // returned.
            default:
            case DashDir.LastMoveDir:
                Vector3 lastMoveDir = objectWalker.GetLastMoveDir();
                lastMoveDir.x *= dashDirModX;
                lastMoveDir.y *= dashDirModY;
                return lastMoveDir;
            case DashDir.TargetDir:
                V_Object targetObject = GetActiveTarget();
                Vector3 targetDir;
                if (targetObject == null)
                {
                    // With no target, the last move direction is used and then scaled by the same
                    // mods as a targeted dash.
                    targetDir = objectWalker.GetLastMoveDir();
                }
                else
                {
                    // Normalized vector from self to target; a target offset of (3, 4) gives (0.6,
                    // 0.8), and mods (1, 0.5) then yield (0.6, 0.4).
                    targetDir = (targetObject.GetPosition() - objectWalker.GetPosition()).normalized;
                }
                targetDir.x *= dashDirModX;
                targetDir.y *= dashDirModY;
                return targetDir;
            case DashDir.Random:
                // Random is neither scaled by the mods nor normalized; each component lies in [-1,
                // 1].
                return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        }
    }

}
