/*
 * Sets up a scene that previews a skeleton animation: Awake resets shared game state, builds one
 * V_Object holding a transform body, a V_UnitSkeleton wired to that body's delegates and a
 * V_UnitAnimation, then lays out a grass background. Update moves the skeleton forward by frame
 * time while playing, or by zero followed by a refresh while paused. The static methods reach the
 * single instance stored in Awake, so they all need Awake to have run first.
 */
using System;
using UnityEngine;
using V_AnimationSystem;

public class V_GameHandler_Skeleton : MonoBehaviour {
    /// <summary>
    /// Set in Awake; if several handlers wake, the last one replaces the earlier ones.
    /// </summary>
    private static V_GameHandler_Skeleton instance;

    public Transform skeletonBody;
    public SetupBackgroundIsometricSprites setupBackgroundIsometricSprites;


    private V_UnitSkeleton unitSkeleton;
    private V_IObjectTransformBody transformBody;

    private string animName;

    private bool isPlaying;

    public Vector3 backgroundSpritesContainerSize;

    private void Awake() {

        instance = this;

        GameState.InitConstantArrays();
        GameSettings.PrepareNewGameUseAll();
        V_TimeScaleManager.ResetEffects();
        Blood_Handler.ResetStatic();


        V_Object _object = V_Object.CreateObject(V_Main.UpdateType.Main);

        transformBody = new V_ObjectTransformBody(
            skeletonBody,
            SpriteHolder.instance.m_DefaultUnitSpriteSheet
        );
        _object.AddRelatedObject(transformBody);


        // Built after transformBody because it takes that body's position-conversion and
        // mesh-setting methods as delegates.
        unitSkeleton = new V_UnitSkeleton(
            spriteSheetSize: 1f,
            delConvertLocalPositionToWorldPosition: transformBody.ConvertBodyLocalPositionToWorldPosition,
            setBodyMesh: transformBody.SetBodyMesh
        );
        _object.AddRelatedObject(unitSkeleton);

        V_UnitAnimation unitAnimation = new V_UnitAnimation(
            unitSkeleton
        );
        _object.AddRelatedObject(unitAnimation);

        setupBackgroundIsometricSprites.Setup(-200, -200, 200, 200, OvermapNode.Environment.Grass);
        // Only an all-zero inspector value is replaced; a size with just one zero axis is not
        // equal to Vector3.zero and is kept.
        if (backgroundSpritesContainerSize == Vector3.zero) {
            backgroundSpritesContainerSize = new Vector3(0.5f, 0.5f); // If size is 0, set default
        }
        setupBackgroundIsometricSprites.GetContainer().localScale = backgroundSpritesContainerSize;


        Cursor.visible = true;
    }

    private void Update() {
        // Called every frame, whether or not the animation is playing.
        unitSkeleton.SetHasVariableSortingOrder(true);
        if (isPlaying) {
            // Used to Preview skeleton Animaiton
            unitSkeleton.Update(Time.deltaTime);
        } else {
            // If not playing, call SkeletonRefresh
            unitSkeleton.Update(0);
            unitSkeleton.SkeletonRefresh();
        }
    }




    // Static methods to use in Animation System

    public static void SetTexture(Texture2D texture) {
        Material bodyMaterial = instance.transformBody.GetBodyMaterial();
        bodyMaterial.mainTexture = texture;
    }
    public static Texture2D GetTexture() {
        Material bodyMaterial = instance.transformBody.GetBodyMaterial();
        return (Texture2D)bodyMaterial.mainTexture;
    }

    public static void PlayAnim(UnitAnim unitAnim) {
        // Starts the anim with speed argument 1f and three null arguments, then marks playing so
        // the next Update advances the skeleton by Time.deltaTime.
        instance.unitSkeleton.PlayAnim(unitAnim, 1f, null, null, null);
        instance.isPlaying = true;
    }


    public static V_Skeleton_Anim[] GetAnims() {
        return instance.unitSkeleton.GetAnims();
    }

    public static void RefreshSortingOrder() {
        instance.unitSkeleton.SetHasVariableSortingOrder(true);
    }

    public static bool IsAnimationPlaying() => instance.isPlaying;

    public static void PlayPause() {
        instance.isPlaying = !instance.isPlaying;
    }

    public static void Pause() {
        instance.isPlaying = false;
    }

    /// <summary>
    /// Resets each anim that GetAnims returns and leaves isPlaying as it is.
    /// </summary>
    public static void Reset() {
        instance.Reset_Instance();
    }

    private void Reset_Instance() {
        foreach (V_Skeleton_Anim anim in GetAnims()) {
            anim.Reset();
        }
    }
}
