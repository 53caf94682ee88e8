/*
 * Wires each named child button to a handler when the scene wakes. Each dialog is wrapped in the
 * blocker: ShowBlocker runs before it opens, and HideBlocker runs on every way it closes, whether
 * confirmed, cancelled or refused. Edits go to the static V_GameHandler_AnimationSkeleton, and
 * after each change RefreshBodyParts rewrites the body part label from its animations.
 */
using System;
using System.Collections.Generic;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;
using V_AnimationSystem;

/// <summary>
/// The skeleton editor's buttons in scene V_AnimationSkeleton: a body part added on
/// V_GameHandler_AnimationSkeleton starts with its first keyframe; a part picked from the list is deleted or
/// moved up or down; play/pause and reset run the preview; Load opens a Data/Animations/*.hka file and the
/// sprite sheet comes from Data/Textures; Save names the animation and writes
/// V_GameHandler_AnimationSkeleton.Save() as Data/Animations/name.hka, the file UnitAnim loads, then plays it on
/// the V_GameHandler_Skeleton preview.
/// </summary>
public class V_AnimationSkeletonScene : MonoBehaviour {

    /// <summary>
    /// The only characters Misc_InputText accepts for a name, which SaveBtn turns into a file name:
    /// letters, digits and underscore.
    /// </summary>
    private const string validCharactersName = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_";

    private void Awake() {
        Cursor.visible = true;

        transform.Find("AddBodyPartBtn").GetComponent<Button_UI>().ClickFunc = AddBodyPartBtn;
        // Delete passes only the picked part's BodyPart, while Up and Down take the whole
        // V_Skeleton_Anim.
        transform.Find("DelBodyPartBtn").GetComponent<Button_UI>().ClickFunc = () => PickBodyPart(Localization.Key.Delete, anim => V_GameHandler_AnimationSkeleton.DelBodyPart(anim.bodyPart));
        transform.Find("BodyPartUpBtn").GetComponent<Button_UI>().ClickFunc = () => PickBodyPart(Localization.Key.Up, V_GameHandler_AnimationSkeleton.BodyPartUp);
        transform.Find("BodyPartDownBtn").GetComponent<Button_UI>().ClickFunc = () => PickBodyPart(Localization.Key.Down, V_GameHandler_AnimationSkeleton.BodyPartDown);
        transform.Find("PlayPauseBtn").GetComponent<Button_UI>().ClickFunc = V_GameHandler_AnimationSkeleton.PlayPause;
        transform.Find("ResetBtn").GetComponent<Button_UI>().ClickFunc = V_GameHandler_AnimationSkeleton.Reset;
        transform.Find("LoadBtn").GetComponent<Button_UI>().ClickFunc = LoadBtn;
        transform.Find("TextureBtn").GetComponent<Button_UI>().ClickFunc = PickTexture;
        transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = SaveBtn;
        transform.Find("MenuBtn").GetComponent<Button_UI>().ClickFunc = () => {
            ShowBlocker();
            V_Window_Generic_GameMenu.Show(HideBlocker);
        };
        // Starts hidden, so the blocker shows only while a dialog is open.
        HideBlocker();
    }

    private void Start() {
        // Start runs after every Awake in the scene, so the list is read once the scene's objects
        // are set up.
        RefreshBodyParts();
    }

    private void AddBodyPartBtn() {
        ShowBlocker();
        List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
        foreach (BodyPart.Preset preset in Enum.GetValues(typeof(BodyPart.Preset))) {
            // Custom is skipped because new BodyPart(preset) would give it an empty name.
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
                // For a duplicate, the picker closes and the blocker stays up until the info
                // dialog is dismissed.
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameAlreadyExists), HideBlocker);
            }
        }, Localization.GetString(Localization.Key.Add), HideBlocker);
    }

    /// <summary>
    /// Offers the current animations, labelled by body part name. The chosen one goes to onPick,
    /// and the list is refreshed afterwards.
    /// </summary>
    private void PickBodyPart(Localization.Key title, Action<V_Skeleton_Anim> onPick) {
        ShowBlocker();
        List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
        foreach (V_Skeleton_Anim anim in V_GameHandler_AnimationSkeleton.GetAnims()) {
            options.Add(new Misc_PickOption.Option(anim, anim.bodyPart.GetName()));
        }
        Misc_PickOption.Show(options.ToArray(), option => {
            onPick((V_Skeleton_Anim)option.value);
            RefreshBodyParts();
            HideBlocker();
        }, Localization.GetString(title), HideBlocker);
    }

    private void LoadBtn() {
        ShowBlocker();
        MyUtils.PickFile(Localization.GetString(Localization.Key.Load), GameHandler.LOC_ANIMATIONS, GameHandler.fileExtention_Animation, HideBlocker, fullPath => {
            // Only the save text after the header is handed to the skeleton editor.
            SaveSystem.Load(fullPath, out SaveSystem.FileData fileData);
            V_GameHandler_AnimationSkeleton.Load(fileData.save);
            RefreshBodyParts();
            HideBlocker();
        });
    }

    private void PickTexture() {
        ShowBlocker();
        MyUtils.PickFile(Localization.GetString(Localization.Key.ChooseSpriteSheet), GameHandler.LOC_TEXTURES, "png", HideBlocker, fullPath => {
            V_GameHandler_AnimationSkeleton.SetTexture(Workshop.LoadTextureFullPath(fullPath));
            HideBlocker();
        });
    }

    private void SaveBtn() {
        ShowBlocker();
        // The prompt starts from the current animation's name, or empty when it has none, so
        // saving again offers the same file.
        Misc_InputText.Show(V_GameHandler_AnimationSkeleton.GetAnimationName() ?? "", animName => {
            // An empty name would give a file named only ".hka", so it is refused and the info
            // dialog clears the blocker.
            if (animName == string.Empty) {
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.InvalidName), HideBlocker);
                return;
            }
            V_GameHandler_AnimationSkeleton.SetAnimationName(animName);
            SaveSystem.Save(GameHandler.LOC_ANIMATIONS, animName + "." + GameHandler.fileExtention_Animation, SaveSystem.FileData.FileType.Animation, V_GameHandler_AnimationSkeleton.Save());
            // This pair reloads every animation file at once, so GetUnitAnim below finds the new
            // animation instead of a placeholder.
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
            // Each line shows a body part's name and its keyframe count, for example "Head: 3".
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
