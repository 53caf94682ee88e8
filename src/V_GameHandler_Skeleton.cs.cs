/*
 * Hosts a skeleton animation editor: Awake builds a transform body, a V_UnitSkeleton and a
 * V_UnitAnimation on one V_Object, and Update either plays the skeleton or holds it at its current
 * time. The static editing methods change the body-part list in two ways: they copy GetAnims into
 * a list, change it and pass the result to SetAnimsArr, or they swap neighbours in place to change
 * order. Save writes keyframe-only clones plus animName as one string, and Load and
 * V_LoadAnimationString parse that format back and rebuild tweens. Every static call goes through
 * the instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using V_AnimationSystem;

public class V_GameHandler_AnimationSkeleton : MonoBehaviour {

    private static V_GameHandler_AnimationSkeleton instance;


    public Transform skeletonBody;
    public SetupBackgroundIsometricSprites setupBackgroundIsometricSprites;

    /// <summary>
    /// Awake replaces whatever is assigned here with a new skeleton.
    /// </summary>
    public V_AnimationSystem.V_UnitSkeleton unitSkeleton;
    private V_IObjectTransformBody transformBody;
    private string animName;
    private bool isPlaying;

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
        // The two-argument Vector3 constructor leaves z at 0, so the container is scaled 0.5 on x
        // and y and 0 on z.
        setupBackgroundIsometricSprites.GetContainer().localScale = new Vector3(0.5f, 0.5f);

        Cursor.visible = true;
    }

    private void Update() {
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

    public static V_Skeleton_Anim[] GetAnims() {
        return instance.unitSkeleton.GetAnims();
    }

    public static Vector3 GetPositionBodyPart(BodyPart bodyPart) {
        return instance.GetPositionBodyPart_Instance(bodyPart);
    }

    /// <summary>
    /// Returns the current frame position of the first anim whose bodyPart equals the argument, or
    /// Vector3.zero when none match, so a zero result can also mean a part sitting at the origin.
    /// </summary>
    private Vector3 GetPositionBodyPart_Instance(BodyPart bodyPart) {
        foreach (V_Skeleton_Anim v_Skeleton_Anim in instance.unitSkeleton.GetAnims()) {
            if (v_Skeleton_Anim.bodyPart == bodyPart) {
                return v_Skeleton_Anim.GetCurrentFrame().pos;
            }
        }
        return Vector3.zero;
    }

    public static void BodyPartUp(V_Skeleton_Anim anim) {
        instance.BodyPartUp_Instance(anim);
    }

    private void BodyPartUp_Instance(V_Skeleton_Anim anim) {
        // Swaps the anim with its predecessor in the array that GetAnims returns; at index 0
        // nothing moves. For [A,B,C] and B the order becomes [B,A,C].
        int SelectedBodyPartIndex = System.Array.IndexOf(GetAnims(), anim);
        if (SelectedBodyPartIndex > 0) {
            GetAnims()[SelectedBodyPartIndex] = GetAnims()[SelectedBodyPartIndex - 1];
            GetAnims()[SelectedBodyPartIndex - 1] = anim;
        }
    }

    public static void BodyPartDown(V_Skeleton_Anim anim) {
        instance.BodyPartDown_Instance(anim);
    }
    private void BodyPartDown_Instance(V_Skeleton_Anim anim) {
        int SelectedBodyPartIndex = System.Array.IndexOf(GetAnims(), anim);
        // Swaps the anim with the next element unless it is already last. For [A,B,C] and B the
        // order becomes [A,C,B].
        if (SelectedBodyPartIndex < GetAnims().Length - 1) {
            GetAnims()[SelectedBodyPartIndex] = GetAnims()[SelectedBodyPartIndex + 1];
            GetAnims()[SelectedBodyPartIndex + 1] = anim;
        }
    }


    public static string GetAnimationName() {
        return instance.animName;
    }

    public static void SetAnimationName(string newName) {
        instance.animName = newName;
    }


    public static void AddBodyPart(BodyPart bodyPart) {
        List<V_Skeleton_Anim> anims = new List<V_Skeleton_Anim>(GetAnims());
        // 60 / 60 is integer division and gives 1, so the value is 1f/60f, about 0.0167.
        float frameRateOriginal = 60 / 60 * (1f / 60f);

        UVType uVType;
        // Custom and any other unlisted preset fall to default, which shares the Head case and
        // gets UVType.dHeadDown.
        switch (bodyPart.preset) {
            default:
            case BodyPart.Preset.Head: uVType = UVType.dHeadDown; break;
            case BodyPart.Preset.Body: uVType = UVType.dBodyDown; break;
            case BodyPart.Preset.Weapon: uVType = UVType.dWeapon; break;
            case BodyPart.Preset.Secondary: uVType = UVType.dSecondary; break;
            case BodyPart.Preset.LeftArm: // Left Arm
            case BodyPart.Preset.RightArm: // Right Arm
                uVType = UVType.dHand; break;
            case BodyPart.Preset.LeftLeg: // Left Leg
            case BodyPart.Preset.RightLeg: // Right Leg
                uVType = UVType.dFoot; break;
        }

        // The new part gets a single frame and is appended after all existing parts, so it sits
        // last in the array passed to SetAnimsArr.
        anims.Add(new V_Skeleton_Anim(new V_Skeleton_Frame[] {
            new V_Skeleton_Frame(0, new Vector3(0, 0), 5f, 0, "", uVType, 1f, 1f, 0, new Vector2(), new Vector3(), new Vector3(), new Vector3(), new Vector3()),
        }, bodyPart, frameRateOriginal));

        instance.unitSkeleton.SetAnimsArr(anims.ToArray());
    }

    public static void DelBodyPart(BodyPart bodyPart) {
        List<V_Skeleton_Anim> anims = new List<V_Skeleton_Anim>(GetAnims());

        // Removes only the first anim whose bodyPart equals the argument; the break stops the loop
        // there, so any later duplicates stay. When nothing matches, the same parts are set back.
        for (int i = 0; i < anims.Count; i++) {
            if (anims[i].bodyPart == bodyPart) {
                // Found body Part to Delete
                anims.Remove(anims[i]);
                break;
            }
        }

        instance.unitSkeleton.SetAnimsArr(anims.ToArray());
    }


    /// <summary>
    /// Custom parts clash only when both preset and customName are equal, while other presets clash
    /// on preset alone. A second Head is therefore rejected, but two Custom parts with different
    /// names are both allowed.
    /// </summary>
    public static bool IsBodyPartUnique(BodyPart bodyPart) {
        List<V_Skeleton_Anim> anims = new List<V_Skeleton_Anim>(GetAnims());
        if (bodyPart.preset == BodyPart.Preset.Custom) {
            // Check by Preset and CustomName
            foreach (V_Skeleton_Anim anim in anims) {
                if (anim.bodyPart.preset == bodyPart.preset && anim.bodyPart.customName == bodyPart.customName) return false;
            }
        } else {
            // Check by Preset only
            foreach (V_Skeleton_Anim anim in anims) {
                if (anim.bodyPart.preset == bodyPart.preset) return false;
            }
        }
        return true;
    }

    public static void RefreshSortingOrder() {
        instance.unitSkeleton.SetHasVariableSortingOrder(true);
    }

    public static void SetAnimsArr(V_Skeleton_Anim[] anims) {
        instance.unitSkeleton.SetAnimsArr(anims);
    }


    public static bool IsAnimationPlaying() => instance.isPlaying;

    public static void PlayPause() {
        instance.isPlaying = !instance.isPlaying;
    }

    public static void Pause() {
        instance.isPlaying = false;
    }


    public static void Reset() {
        instance.Reset_Instance();
    }

    private void Reset_Instance() {
        foreach (V_Skeleton_Anim anim in GetAnims()) {
            anim.Reset();
        }
    }


    public static string Save() {
        return instance.Save_Instance();
    }

    private string Save_Instance() {
        List<V_Skeleton_Anim> anims = new List<V_Skeleton_Anim>();
        foreach (V_Skeleton_Anim v_Skeleton_Anim in GetAnims()) {
            // The clones, not the live anims, are serialized, so only what CloneOnlyKeyframes
            // keeps reaches the string.
            anims.Add(v_Skeleton_Anim.CloneOnlyKeyframes());
        }

        string[] saveArr = {
            anims.Save_List<V_Skeleton_Anim>(V_Skeleton_Anim.Save_Static, "#SKELETONANIMLIST#"),
            animName,
        };
        // The result is the anim list joined by #SKELETONANIMLIST#, then #ANIMATION#, then
        // animName. Load and V_LoadAnimationString split on the same markers, so all three must
        // change together.
        return string.Join("#ANIMATION#", saveArr);
    }

    public static void Load(string save) {
        string[] saveArr = save.SplitString("#ANIMATION#");
        List<V_Skeleton_Anim> anims = new List<V_Skeleton_Anim>();
        anims = saveArr[0].Load_List(V_Skeleton_Anim.Load, "#SKELETONANIMLIST#");

        // Fixing Default Sorting Order
        if (anims[0].GetCurrentFrame().sortingOrder == -100) {
            Debug.Log("Fixing default sortingOrder");
            // Every frame of the part at list index i gets sortingOrder 100 + i*100, so three
            // parts get 100, 200 and 300 in list order.
            for (int i = 0; i < anims.Count; i++) {
                anims[i].SetAllFramesSortingOrder(100 + i * 100);
            }
        }

        foreach (V_Skeleton_Anim v_Skeleton_Anim in anims) {
            // Tweens are rebuilt from the loaded frames before the anims are handed to the
            // skeleton.
            v_Skeleton_Anim.RemakeTween();
        }

        instance.unitSkeleton.SetAnimsArr(anims.ToArray());
        // The section after #ANIMATION# is the name, which Save always writes.
        instance.animName = saveArr[1];


        instance.unitSkeleton.SetHasVariableSortingOrder(true);
    }



    public static V_Skeleton_Anim[] V_LoadAnimationString(string readAllText, int animationFrameMultiplier = 2) {

        string[] saveArr = readAllText.SplitString("#ANIMATION#");
        List<V_Skeleton_Anim> anims = new List<V_Skeleton_Anim>();
        anims = saveArr[0].Load_List(V_Skeleton_Anim.Load, "#SKELETONANIMLIST#");


        foreach (V_Skeleton_Anim v_Skeleton_Anim in anims) {
            foreach (V_Skeleton_Frame frame in v_Skeleton_Anim.frames) {
                // With the default multiplier 2, a frameCount of 5 becomes 10 and a rate of 1/60
                // becomes 1/120, so frameCount times rate stays 5/60.
                frame.frameCount *= animationFrameMultiplier;
            }
            v_Skeleton_Anim.SetFrameRateOriginal(v_Skeleton_Anim.GetFrameRateOriginal() / animationFrameMultiplier);
        }


        foreach (V_Skeleton_Anim v_Skeleton_Anim in anims) {
            v_Skeleton_Anim.RemakeTween();
        }

        // Unlike Load, this returns the anims without touching the skeleton or animName and
        // applies no sorting-order change.
        return anims.ToArray();
    }

}
