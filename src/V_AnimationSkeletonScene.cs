using System;
using System.Collections.Generic;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;
using V_AnimationSystem;

/// <summary>
/// The skeleton editor's buttons in scene V_AnimationSkeleton: a body part added on
/// V_GameHandler_AnimationSkeleton starts with its first keyframe; Save names the animation and writes
/// V_GameHandler_AnimationSkeleton.Save() as Data/Animations/name.hka, the file UnitAnim loads, then plays it on
/// the V_GameHandler_Skeleton preview.
/// </summary>
public class V_AnimationSkeletonScene : MonoBehaviour {

    private const string validCharactersName = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_";

    private void Awake() {
        Cursor.visible = true;

        transform.Find("AddBodyPartBtn").GetComponent<Button_UI>().ClickFunc = AddBodyPartBtn;
        transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = SaveBtn;
        transform.Find("MenuBtn").GetComponent<Button_UI>().ClickFunc = () => {
            ShowBlocker();
            V_Window_Generic_GameMenu.Show(HideBlocker);
        };
        HideBlocker();
    }

    private void Start() {
        RefreshBodyParts();
    }

    private void AddBodyPartBtn() {
        ShowBlocker();
        List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
        foreach (BodyPart.Preset preset in Enum.GetValues(typeof(BodyPart.Preset))) {
            if (preset == BodyPart.Preset.Custom) continue;
            options.Add(new Misc_PickOption.Option(preset, preset.ToString()));
        }
        Misc_PickOption.Show(options.ToArray(), option => {
            BodyPart bodyPart = new BodyPart((BodyPart.Preset)option.value);
            if (V_GameHandler_AnimationSkeleton.IsBodyPartUnique(bodyPart)) {
                V_GameHandler_AnimationSkeleton.AddBodyPart(bodyPart);
                RefreshBodyParts();
                HideBlocker();
            } else {
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameAlreadyExists), HideBlocker);
            }
        }, Localization.GetString(Localization.Key.Add), HideBlocker);
    }

    private void SaveBtn() {
        ShowBlocker();
        Misc_InputText.Show(V_GameHandler_AnimationSkeleton.GetAnimationName() ?? "", animName => {
            V_GameHandler_AnimationSkeleton.SetAnimationName(animName);
            SaveSystem.Save(GameHandler.LOC_ANIMATIONS, animName + "." + GameHandler.fileExtention_Animation, SaveSystem.FileData.FileType.Animation, V_GameHandler_AnimationSkeleton.Save());
            UnitAnim.SetDirty();
            UnitAnim.CheckDirty();
            V_GameHandler_Skeleton.PlayAnim(UnitAnim.GetUnitAnim(animName));
            Debug.Log("Saved " + animName);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.Saved) + " " + animName, HideBlocker);
        }, validCharactersName, 50, HideBlocker, Localization.GetString(Localization.Key.Animation));
    }

    private void RefreshBodyParts() {
        string text = "";
        foreach (V_Skeleton_Anim anim in V_GameHandler_AnimationSkeleton.GetAnims()) {
            text += anim.bodyPart.GetName() + ": " + anim.frames.Length + "\n";
        }
        transform.Find("BodyParts").GetComponent<Text>().text = text;
    }

    private void ShowBlocker() {
        transform.Find("Blocker").gameObject.SetActive(true);
    }

    private void HideBlocker() {
        transform.Find("Blocker").gameObject.SetActive(false);
    }
}
