/*
 * Base skeleton that caches a main spritesheet and an overmap spritesheet, building each on first
 * request through virtual builders that subclasses override. The base builders do nothing, so its
 * getters return null. Cloning saves the skeleton to a string and loads it back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Skeleton_Base : ISkeleton {

    protected Texture2D spriteSheet;
    protected Texture2D spriteSheetOvermap;
    public bool isEnemy;
    /// <summary>
    /// The int overload of Random.Range excludes the max, so the id is between 1000 and 9998.
    /// </summary>
    public int randomId = UnityEngine.Random.Range(1000, 9999);
    protected bool forceHighQualityOvermapSpritesheet;

    /// <summary>
    /// Rebuilds both sheets even when they are already cached.
    /// </summary>
    public void ReBuildSpriteSheet() {
        BuildSpriteSheet();
        BuildSpriteSheetOvermap();
    }

    protected virtual void BuildSpriteSheet() {

    }

    protected virtual void BuildSpriteSheetOvermap() {

    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        if (spriteSheetOvermap == null) {
            BuildSpriteSheetOvermap();
        }
        return spriteSheetOvermap;
    }

    public Texture2D GetSkeletonSpriteSheet() {
        if (spriteSheet == null) {
            BuildSpriteSheet();
        }
        return spriteSheet;
    }

    public void SetForceHighQualityOvermapSpritesheet(bool set) {
        forceHighQualityOvermapSpritesheet = set;
    }

    /// <summary>
    /// Creates a clone of this skeleton. Little hacky but still works.
    /// Sometimes calls should NOT use clone (default weapon for example, that should create a separate weapon not clonoe it) 
    /// </summary>
    public  ISkeleton Clone() {
       // Round-trips through SaveSkeleton and Skeleton.LoadSkeleton with the same save and
       // separator types, so the clone holds only what the save string captures.
       return Skeleton.LoadSkeleton(SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.Normal), Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.Normal);
    }

    public virtual string SaveSkeleton() {
        return SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.Normal);
    }
    public virtual string SaveSkeleton(Skeleton.SaveType saveType, Skeleton.SeparatorType separatorType) {
        // A base skeleton saves as an empty string.
        return "";
    }


    public virtual void TriggerUsageCount() {
        
    }

    public virtual List<string> GetWorkshopInUse() {
        return new List<string>();
    }
}
