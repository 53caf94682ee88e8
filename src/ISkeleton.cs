/*
 * A skeleton that exposes its normal and overmap sprite sheets, can be rebuilt or forced to a
 * high-quality overmap sheet, and saves to a string. One save overload takes a save type and a
 * separator type. Clone returns another ISkeleton.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISkeleton {
    Texture2D GetSkeletonSpriteSheetOvermap();
    Texture2D GetSkeletonSpriteSheet();

    void SetForceHighQualityOvermapSpritesheet(bool set);
    void ReBuildSpriteSheet();
    void TriggerUsageCount();

    string SaveSkeleton();
    string SaveSkeleton(Skeleton.SaveType saveType, Skeleton.SeparatorType separatorType);

    public List<string> GetWorkshopInUse();

    public ISkeleton Clone();
}
