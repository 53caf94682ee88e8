/*
 * Drives a workshop window with three panels: a list of loaded ninjas, a form to create a ninja
 * from a texture file, and an upload form that pairs a ninja with a thumbnail. A single instance
 * is created on demand from a prefab, and Setup wires it up and opens it. Each time a panel is
 * shown, SetActiveSub hides all three and rebuilds the chosen one by cloning a hidden "copy"
 * template once per item. Selection in the lists is tracked by closures that remember the picked
 * item and how to clear its marker. A "blocker" child is shown while a dialog or text input is
 * open and hidden again on each way that dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using System.Collections.Generic;

public class V_Window_NinjaTycoon_Workshop : MonoBehaviour
{
    /// <summary>
    /// Assigned in Setup; Init uses null here to decide whether the prefab still has to be created.
    /// </summary>
    private static V_Window_NinjaTycoon_Workshop instance;

    private Transform subLoaded, subCreate, subUpload;
    /// <summary>
    /// Read inside the static initializer, so the declaring type is this class and the string is
    /// its type name, used both for the prefab path and for looking the component type up.
    /// </summary>
    private static readonly string windowTypeName = $"{System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType}";

    /// <summary>
    /// Runs once on the next Hide_Instance and is then reset to an empty action.
    /// </summary>
    private System.Action OnHideInstanceFunc = MyUtils.EmptyAction;

    private enum Sub
    {
        Loaded,
        Create,
        Upload,
    }

    public static V_Window_NinjaTycoon_Workshop GetInstance()
    {
        Init();
        return instance;
    }

    private static void Init()
    {
        // The window is instantiated under the UI container, and Setup is invoked by reflection on
        // the component found by type name; Setup assigns instance, so it is set once Init
        // returns.
        if (instance == null)
        {
            var type = System.Type.GetType(windowTypeName);
            Transform windowTransform = Object.Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            var component = windowTransform.GetComponent(type);
            type.GetMethod("Setup").Invoke(component, null);
        }
    }

    private void Awake()
    {
        Setup();
    }

    /// <summary>
    /// Setup also runs from Awake; each run makes this object the instance and ends by hiding and
    /// then showing the window.
    /// </summary>
    public void Setup()
    {
        instance = this;

        // A zero anchored position and size delta make the rect fill its parent when its anchors
        // stretch.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        System.Action lastChangeLanguage = () => { };
        lastChangeLanguage();
        Localization.onChangeLanguage += lastChangeLanguage;
        {
            // Hiding first flushes any pending OnHideInstanceFunc before the window is shown
            // again.
            Hide_Instance();
        }

        Cursor.visible = true;

        Show_Instance();
    }

    private void OnChangeInput()
    {
    }

    private void Start()
    {
        // OnChangeInput is run once right after subscribing so the current input state is applied
        // at start.
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    #region Show/Hide


    /// <summary>
    /// Labels are written on every show, so the text follows the current language each time the
    /// window opens.
    /// </summary>
    public void Show_Instance()
    {
        gameObject.SetActive(true);

        transform.Find("title").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Workshop).ToUpper();
        transform.Find("loadedBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Loaded).ToUpper();
        transform.Find("createBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Create).ToUpper();
        transform.Find("uploadBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upload).ToUpper();

        // The panel transforms are cached here, so SetActiveSub and the ShowSub methods need
        // Show_Instance to have run first.
        subLoaded = this.transform.Find("subLoaded");
        subCreate = transform.Find("subCreate");
        subUpload = transform.Find("subUpload");

        subLoaded.Find("loadedObjectsLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.LoadedObjects).ToUpper();

        subCreate.Find("textureLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.Texture).ToUpper() +" - "+Workshop.WORKSHOP_LOC;
        subCreate.Find("createBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Create).ToUpper();

        subUpload.Find("objectLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.Object).ToUpper();
        subUpload.Find("thumbnailLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.Thumbnail).ToUpper();
        subUpload.Find("uploadBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upload).ToUpper();

        transform.Find("backBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        transform.Find("backBtn").GetComponent<Button_UI>().ClickFunc = Loader.LoadMainMenu;
        transform.Find("loadedBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            SetActiveSub(Sub.Loaded);
        };

        transform.Find("createBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            SetActiveSub(Sub.Create);
        };

        transform.Find("uploadBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            SetActiveSub(Sub.Upload);
        };

        // The loaded panel is the one shown each time the window opens.
        SetActiveSub(Sub.Loaded);
    }

    /// <summary>
    /// All three panels are deactivated before the chosen one is rebuilt, so only one is visible;
    /// an unknown value falls back to the loaded panel.
    /// </summary>
    private void SetActiveSub(Sub sub)
    {
        subLoaded.gameObject.SetActive(false);
        subCreate.gameObject.SetActive(false);
        subUpload.gameObject.SetActive(false);

        switch (sub)
        {
            default:
            case Sub.Loaded:
                ShowSub_Loaded();
                break;
            case Sub.Create:
                ShowSub_Create();
                break;
            case Sub.Upload:
                ShowSub_Upload();
                break;
        }
    }

    private void ShowSub_Loaded()
    {
        subLoaded.gameObject.SetActive(true);
        // The list is copied so the loop works on its own snapshot of the ninjas.
        List<Workshop_Ninja> loadedWorkshopNinjaList = new List<Workshop_Ninja>(Workshop_Ninja.GetAllList());

        Transform containerTrans = subLoaded.Find("container");
        Transform copyWorkshopNinjaTrans = containerTrans.Find("copy");
        // The template is hidden and kept, while every other child, the clones from the last
        // build, is destroyed before cloning again.
        copyWorkshopNinjaTrans.gameObject.SetActive(false);
        MyUtils.DestroyChildren(containerTrans, new string[] { "copy" });
        for (int i = 0; i < loadedWorkshopNinjaList.Count; i++)
        {
            Workshop_Ninja workshopNinja = loadedWorkshopNinjaList[i];

            // Clones sit side by side 270 units apart; the third ninja, with i = 2, lands at x =
            // 540.
            Transform workshopNinjaTrans = MyUtils.CloneTransform(copyWorkshopNinjaTrans, containerTrans, "workshopNinjaTrans", new Vector2(270 * i, 0));
            workshopNinjaTrans.gameObject.SetActive(true);

            workshopNinjaTrans.Find("type").GetComponent<Text>().text = "Ninja";
            workshopNinjaTrans.Find("name").GetComponent<Text>().text = (workshopNinja.ninjaName);
            workshopNinjaTrans.Find("image").GetComponent<RawImage>().texture = workshopNinja.GetTextureThumbnail();
        }
    }

    private void ShowSub_Create()
    {
        subCreate.gameObject.SetActive(true);
        Transform containerTrans = subCreate.Find("containerTexture");
        Transform copyTrans = containerTrans.Find("copy");
        copyTrans.gameObject.SetActive(false);
        MyUtils.DestroyChildren(containerTrans, new string[] { "copy" });
        List<Workshop.FileSprite> fileSpriteList = Workshop.GetFileSpriteListInWorkshopLoc();

        // The deselect action and selected sprite are shared by every tile's click handler:
        // clicking a new tile shows its marker, clears the previous tile's marker, then stores how
        // to clear its own.
        System.Action deselectLastFileSprite = MyUtils.EmptyAction;
        Workshop.FileSprite selectedFileSprite = null;
        for (int i = 0; i < fileSpriteList.Count; i++)
        {
            var fileSprite = fileSpriteList[i];

            Transform fileSpriteTrans = MyUtils.CloneTransform(copyTrans, containerTrans, "fileSpriteTrans", new Vector2(220 * i, 0));
            fileSpriteTrans.gameObject.SetActive(true);

            fileSpriteTrans.Find("image").GetComponent<RawImage>().texture = fileSprite.texture;
            fileSpriteTrans.GetComponent<Button_UI>().ClickFunc = () =>
            {
                // Clicking the already selected tile does nothing, so its marker is not cleared by
                // its own deselect action.
                if ((object)selectedFileSprite == (object)fileSprite) { return; }
                selectedFileSprite = fileSprite;
                fileSpriteTrans.Find("selected").gameObject.SetActive(true);
                deselectLastFileSprite();
                deselectLastFileSprite = () =>
                {
                    fileSpriteTrans.Find("selected").gameObject.SetActive(false);
                };
            };
            // Only the first tile finds nothing selected, so it is clicked in code and starts out
            // selected; with no files nothing is selected and Create does nothing.
            if (selectedFileSprite == null)
            {
                fileSpriteTrans.GetComponent<Button_UI>().ClickFunc();
            }
        }

        // The name lives only in this closure and is reset to the default each time the create
        // panel is rebuilt.
        string ninjaName = "Ninja Name";
        System.Action refreshNameButtonText = () =>
        {
            subCreate.Find("nameBtn").Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Name) + ": <color=#C5A47BFF>" + ninjaName + "</color>";
        };
        refreshNameButtonText();

        subCreate.Find("nameBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            ShowBlocker();
            // On confirm the blocker is hidden and the name and button text are updated; the
            // cancel callback only hides the blocker, keeping the old name.
            Misc_InputText.Show(ninjaName, (string str) =>
            {
                HideBlocker();
                ninjaName = str;
                refreshNameButtonText();
            }, "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ 0123456789.-", 30, HideBlocker, "Ninja Name", Misc_InputText.PositionType.Relative, default(Vector2), 359f);
        };

        subCreate.Find("createBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            if (selectedFileSprite != null)
            {
                ShowBlocker();
                // On Yes the ninja is created from the chosen file, all workshop data is reloaded,
                // and switching to the loaded panel rebuilds that list so the new ninja appears.
                Window_QuestionDialog.Show("Create Ninja?", Window_QuestionDialog.Buttons.YesNo, () =>
                {
                    Workshop.CreateNinjaObject(selectedFileSprite, ninjaName);

                    Workshop.LoadAll(false);

                    HideBlocker();

                    SetActiveSub(Sub.Loaded);
                }, () =>
                {
                    HideBlocker();
                });
            }
        };
    }
    private void ShowSub_Upload()
    {
        subUpload.gameObject.SetActive(true);
        Transform containerObjectTrans = subUpload.Find("containerObject");
        Transform copyObjectTrans = containerObjectTrans.Find("copy");
        copyObjectTrans.gameObject.SetActive(false);
        MyUtils.DestroyChildren(containerObjectTrans, new string[] { "copy" });
        // Ninjas for which IsWorkshop returns true are dropped, so only the others are offered for
        // upload.
        List<Workshop_Ninja> usedWorkshopNinjaList = new List<Workshop_Ninja>(Workshop_Ninja.GetAllList());
        for (int i = 0; i < usedWorkshopNinjaList.Count; i++)
        {
            if (usedWorkshopNinjaList[i].IsWorkshop())
            {
                usedWorkshopNinjaList.RemoveAt(i);
                // Stepping back after RemoveAt checks the item that shifted into this index; with
                // [A, B] where A is removed, i goes to -1 and then to 0, which is now B.
                i--;
            }
        }

        System.Action deselectSelectedObject = MyUtils.EmptyAction;
        Workshop_Ninja selectedWorkshopNinjaToUpload = null;
        // Ninja tiles are 340 units apart and use the same closure selection scheme as the create
        // panel, with the first tile selected in code.
        for (int i = 0; i < usedWorkshopNinjaList.Count; i++)
        {
            var workshopNinja = usedWorkshopNinjaList[i];

            Transform workshopNinjaTrans = MyUtils.CloneTransform(copyObjectTrans, containerObjectTrans, "workshopNinjaTrans", new Vector2(340 * i, 0));
            workshopNinjaTrans.gameObject.SetActive(true);

            workshopNinjaTrans.Find("type").GetComponent<Text>().text = ("Ninja");
            workshopNinjaTrans.Find("name").GetComponent<Text>().text = (workshopNinja.ninjaName);
            workshopNinjaTrans.Find("image").GetComponent<RawImage>().texture = workshopNinja.GetTextureThumbnail();
            workshopNinjaTrans.GetComponent<Button_UI>().ClickFunc = () =>
            {
                if (selectedWorkshopNinjaToUpload == workshopNinja) { return; }
                selectedWorkshopNinjaToUpload = workshopNinja;
                workshopNinjaTrans.Find("selected").gameObject.SetActive(true);
                deselectSelectedObject();
                deselectSelectedObject = () =>
                {
                    workshopNinjaTrans.Find("selected").gameObject.SetActive(false);
                };
            };
            if (selectedWorkshopNinjaToUpload == null)
            {
                workshopNinjaTrans.GetComponent<Button_UI>().ClickFunc();
            }
        }

        Transform containerThumbnailTrans = subUpload.Find("containerThumbnail");
        Transform copyThumbnailTrans = containerThumbnailTrans.Find("copy");
        copyThumbnailTrans.gameObject.SetActive(false);
        MyUtils.DestroyChildren(containerThumbnailTrans, new string[] { "copy" });
        var thumbnailList = Workshop.GetPossibleThumbnailsInWorkshopLoc();

        System.Action deselectSelectedThumbnail = MyUtils.EmptyAction;
        Texture2D selectedThumbnailTexture = null;
        // Thumbnail tiles are 120 units apart; the first is selected in code, so a thumbnail is
        // chosen whenever any exist.
        for (int i = 0; i < thumbnailList.Count; i++)
        {
            var thumbnailTexture = thumbnailList[i];

            Transform thumbnailTrans = MyUtils.CloneTransform(copyThumbnailTrans, containerThumbnailTrans, "thumbnailTrans", new Vector2(120 * i, 0));
            thumbnailTrans.gameObject.SetActive(true);

            thumbnailTrans.Find("image").GetComponent<RawImage>().texture = thumbnailTexture;
            thumbnailTrans.GetComponent<Button_UI>().ClickFunc = () =>
            {
                if (selectedThumbnailTexture == thumbnailTexture) { return; }
                selectedThumbnailTexture = thumbnailTexture;
                thumbnailTrans.Find("selected").gameObject.SetActive(true);
                deselectSelectedThumbnail();
                deselectSelectedThumbnail = () =>
                {
                    thumbnailTrans.Find("selected").gameObject.SetActive(false);
                };
            };
            if (selectedThumbnailTexture == null)
            {
                thumbnailTrans.GetComponent<Button_UI>().ClickFunc();
            }
        }

        subUpload.Find("uploadBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            // The upload asks for confirmation only when a ninja and a thumbnail are selected;
            // with either missing the button does nothing.
            if (selectedWorkshopNinjaToUpload != null && selectedThumbnailTexture != null)
            {
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ReallyUploadToWorkshopQuestion) + "\n" + selectedWorkshopNinjaToUpload.ninjaName, Window_QuestionDialog.Buttons.YesNo, () =>
                {
                    // The close callback of the loading window hides the blocker and returns to
                    // the loaded panel, whichever way the upload ends.
                    Window_LoadingMessages.Show(Localization.GetString(Localization.Key.UploadingToWorkshop), () =>
                    {
                        HideBlocker();
                        SetActiveSub(Sub.Loaded);
                    });
                    // The upload is given the ninja's parent, the thumbnail texture's name and the
                    // ninja name; one callback handles success and the other failure.
                    Workshop.Try_Upload_Ninja(selectedWorkshopNinjaToUpload.parent, selectedThumbnailTexture.name, selectedWorkshopNinjaToUpload.ninjaName,
                    (string message) =>
                    {
                        // On success the message from the upload is passed on to open the workshop
                        // page, and an analytics event is logged.
                        string successMessage = message;
                        Window_LoadingMessages.FinalMessage(Localization.GetString(Localization.Key.SuccessfullyUploadedToWorkshop));
                        SteamManager.ShowWorkshop(successMessage);
                        Analytics.CustomEvent("workshop_Upload");
                    },
                    (string message) =>
                    {
                        // The failure text from the upload is appended below the localized failure
                        // line.
                        Window_LoadingMessages.FinalMessage(Localization.GetString(Localization.Key.FailedToUploadPackToWorkshop) + "\n" + message);
                    });


                }, () =>
                {
                    HideBlocker();
                });
            }
        };
    }


    #region Blocker

    private void ShowBlocker()
    {
        // Shown before each dialog or text input opens and hidden on each of their confirm and
        // cancel paths.
        transform.Find("blocker").gameObject.SetActive(true);
    }

    private void HideBlocker()
    {
        transform.Find("blocker").gameObject.SetActive(false);
    }

    #endregion

    #region Hide
    /// <summary>
    /// The hide callback is cleared after it runs, so it fires at most once per assignment.
    /// </summary>
    public void Hide_Instance()
    {
        gameObject.SetActive(false);
        OnHideInstanceFunc();
        OnHideInstanceFunc = MyUtils.EmptyAction;
    }

    /// <summary>
    /// Init runs first, so Show and Hide create the window if it does not exist yet.
    /// </summary>
    public static void Show()
    {
        Init();
        instance.Show_Instance();
    }

    public static void Hide()
    {
        Init();
        instance.Hide_Instance();
    }

    #endregion
    #endregion
}
