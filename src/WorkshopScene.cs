/*
 * Runs the custom-object menu scene. It has four sub-screens: a grid of loaded objects with the
 * main buttons, a form that builds a new object from a sprite file, a screen that packs chosen
 * objects with a thumbnail and uploads them to the Steam Workshop, and an instructions panel.
 * Awake builds three CursorMenu instances for keyboard, gamepad and mouse navigation. SetActiveSub
 * decides which container is visible, and Update drives only that sub-screen's menu. Before
 * showing the on-screen keyboard, a choice list or a dialog, the scene deactivates its own
 * GameObject, and the callbacks reactivate it. Creating or uploading goes through static Workshop
 * calls, and Refresh rebuilds the object lists from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WorkshopScene : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the most recently awakened scene is the one used.
    /// NewObjectSpriteStruct.OnClick and the static Refresh reach the live scene through this
    /// field.
    /// </summary>
    private static WorkshopScene instance;

    /// <summary>
    /// Prefabs assigned in the inspector; the CreateWorkshopSingle* helpers clone them for object
    /// tiles, sprite tiles and thumbnail tiles.
    /// </summary>
    public Transform pfWorkshop_Single;
    public Transform pfWorkshop_SingleSprite;
    public Transform pfWorkshop_SingleThumbnail;

    /// <summary>
    /// LoadedObjects is the first member, so it is also the default value of activeSub before
    /// SetActiveSub ever runs.
    /// </summary>
    private enum Sub { LoadedObjects, NewObject, UploadWorkshop, Instructions }

    /// <summary>
    /// Picks which menu Update ticks and which exit branch SetActiveSub runs before switching.
    /// </summary>
    private Sub activeSub;
    /// <summary>
    /// Main-screen menu with five actions, indices 0 to 4. The other two menus serve the new-object
    /// form and the upload screen.
    /// </summary>
    private CursorMenu cursorMenu;
    private CursorMenu newObjectCursorMenu;
    private CursorMenu uploadWorkshopCursorMenu;
    private Transform container_LoadedObjects;
    private Transform container_NewObject;
    private Transform container_Instructions;
    private Transform container_UploadWorkshop;

    /// <summary>
    /// One entry per sprite file found in the workshop folder, in tile order. Action indices 0 to
    /// Count-1 of newObjectCursorMenu follow the same order.
    /// </summary>
    private List<NewObjectSpriteStruct> newObjectSpriteStructList;
    /// <summary>
    /// The sprite tile whose border is white. Its fileSprite is passed to Workshop.CreateObject and
    /// drives the Type choices.
    /// </summary>
    private NewObjectSpriteStruct newObject_NewObjectSpriteStructSelected;
    private string newObject_Type = "Weapon";
    private string newObject_SpawnAs = "Both";
    /// <summary>
    /// 0 is shown as INFINITE. Decrease and SetNewObjectMaxUses clamp the value at 0; Increase has
    /// no upper bound.
    /// </summary>
    private int newObject_MaxUses;

    /// <summary>
    /// Reset to "Pack Name" each time the upload screen opens, and trimmed before the empty check
    /// in Click_UploadWorkshop_Upload.
    /// </summary>
    private string uploadWorkshop_PackName;
    /// <summary>
    /// The thumbnail tile currently bordered white. Its texture name becomes
    /// uploadWorkshop_ThumbnailFile. It is cleared and reset to the first thumbnail whenever the
    /// upload screen is rebuilt.
    /// </summary>
    private Transform uploadWorkshop_ThumbnailFileTransform;
    private string uploadWorkshop_ThumbnailFile;
    /// <summary>
    /// Holds the include flag for each upload tile. Click_UploadWorkshop_Upload reads only this
    /// list to build the pack.
    /// </summary>
    private List<UploadWorkshopObjectTransform> uploadWorkshopObjectTransformList;

    /// <summary>
    /// Wiring order matters here. The containers are looked up first because the Setup methods and
    /// menu actions use them. The lists must be built before the new-object menu, whose indices
    /// depend on the sprite count. SetActiveSub runs last, once every menu exists.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // The menus are driven by the mouse, so the cursor is shown.
        Cursor.visible = true;
        container_LoadedObjects = transform.Find("Container_LoadedObjects");
        container_NewObject = transform.Find("Container_NewObject");
        container_Instructions = transform.Find("Container_Instructions");
        container_UploadWorkshop = transform.Find("Container_UploadWorkshop");

        // Rewrites the font and text of every fixed label. It runs once now and again on every
        // language change. Titles and buttons are upper-cased, and form labels get a trailing
        // colon.
        System.Action UpdateFont = delegate () {
            transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnNewObject").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnInstructions").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnUploadWorkshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBrowseWorkshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_Sprite").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_Name").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_Type").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_SpawnAs").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_MaxUses").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("BtnCreate").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_LoadedObjects").Find("Label_Loaded").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("Label_PackName").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("Label_SelectObjects").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("Label_Thumbnail").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("BtnUpload").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            // Texts are set after fonts, so a new language's glyphs come from its matching font.
            transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.CustomObjects).ToUpper();
            transform.Find("BtnNewObject").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewObject).ToUpper();
            transform.Find("BtnInstructions").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Instructions).ToUpper();
            transform.Find("BtnUploadWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.UploadWorkshop).ToUpper();
            transform.Find("BtnBrowseWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Container_NewObject").Find("Label_Sprite").GetComponent<Text>().text = Localization.GetString(Localization.Key.Sprite).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_Name").GetComponent<Text>().text = Localization.GetString(Localization.Key.Name).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_Type").GetComponent<Text>().text = Localization.GetString(Localization.Key.Type).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_SpawnAs").GetComponent<Text>().text = Localization.GetString(Localization.Key.SpawnAs).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_MaxUses").GetComponent<Text>().text = Localization.GetString(Localization.Key.MaxUses).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("BtnCreate").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Create).ToUpper();
            transform.Find("Container_NewObject").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Container_LoadedObjects").Find("Label_Loaded").GetComponent<Text>().text = Localization.GetString(Localization.Key.LoadedObjects).ToUpper();
            transform.Find("Container_UploadWorkshop").Find("Label_PackName").GetComponent<Text>().text = Localization.GetString(Localization.Key.PackName).ToUpper() + ":";
            transform.Find("Container_UploadWorkshop").Find("Label_SelectObjects").GetComponent<Text>().text = Localization.GetString(Localization.Key.SelectObjectsToIncludeInPack).ToUpper();
            transform.Find("Container_UploadWorkshop").Find("Label_Thumbnail").GetComponent<Text>().text = Localization.GetString(Localization.Key.Thumbnail).ToUpper() + " (256x256 .JPG)";
            transform.Find("Container_UploadWorkshop").Find("BtnUpload").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upload).ToUpper();
            transform.Find("Container_UploadWorkshop").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        UpdateFont();
        // Subscribing after the first call means the labels are correct before any language change
        // arrives.
        Localization.onChangeLanguage += UpdateFont;

        transform.Find("WorkshopLoc").GetComponent<Text>().text = Workshop.WORKSHOP_LOC;

        // In the calls below, each action takes its own index, then four neighbour indices (-1 for
        // none), then the deselect, select and click delegates. The four navigation buttons 0 to 3
        // chain to each other and all point at 4 (Back). Back lists 0 and 1 as its neighbours.
        cursorMenu = new CursorMenu();
        // SetBackgroundVisibility(..., false) is the deselect delegate and (..., true) the select
        // delegate. Highlighting a button means showing its Background child.
        cursorMenu.AddCursorAction(0, -1, 4, -1, 1, SetBackgroundVisibility("BtnNewObject", false), SetBackgroundVisibility("BtnNewObject", true), Click_NewObject);
        cursorMenu.AddCursorAction(1, -1, 4, 0, 2, SetBackgroundVisibility("BtnInstructions", false), SetBackgroundVisibility("BtnInstructions", true), Click_Instructions);
        cursorMenu.AddCursorAction(2, -1, 4, 1, 3, SetBackgroundVisibility("BtnUploadWorkshop", false), SetBackgroundVisibility("BtnUploadWorkshop", true), Click_UploadWorkshop);
        cursorMenu.AddCursorAction(3, -1, 4, 2, -1, SetBackgroundVisibility("BtnBrowseWorkshop", false), SetBackgroundVisibility("BtnBrowseWorkshop", true), Click_BrowseWorkshop);
        cursorMenu.AddCursorAction(4, 0, -1, 1, -1, SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true), Click_Back);
        // SetupDirections is called only after every action is added, so all neighbour indices
        // refer to existing actions.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        // Mouse targets use the same indices 0 to 4 as the actions above, so hovering or clicking
        // a button fires the matching action.
        cursorMenu.AddMouseButtonToIndex(0, transform.Find("BtnNewObject"));
        cursorMenu.AddMouseButtonToIndex(1, transform.Find("BtnInstructions"));
        cursorMenu.AddMouseButtonToIndex(2, transform.Find("BtnUploadWorkshop"));
        cursorMenu.AddMouseButtonToIndex(3, transform.Find("BtnBrowseWorkshop"));
        cursorMenu.AddMouseButtonToIndex(4, transform.Find("BtnBack"));

        // Called before the Setup calls below, which read Workshop's object, thumbnail and sprite
        // lists.
        Workshop.MakeSureDefaultPreviewExists();
        SetupLoadedObjects();
        SetupUploadWorkshopLoadedObjects();
        SetupNewObjectSprites();

        newObjectCursorMenu = new CursorMenu();
        // With no sprite files, the form gets no actions at all. The menu is still set up empty so
        // Update can tick it.
        if (newObjectSpriteStructList.Count > 0)
        {
            // OnClick first blackens the border of the previously selected tile. Storing sprite 0
            // here first gives it a real tile to recolour, and then it turns that same tile white.
            newObject_NewObjectSpriteStructSelected = newObjectSpriteStructList[0];
            newObjectSpriteStructList[0].OnClick();

            for (int i = 0; i < newObjectSpriteStructList.Count; i++)
            {
                // Sprites are navigated with up and down. With 3 sprites, sprite 0 gets up -1 and
                // down 1, and sprite 2 gets up 1 and down -1. Each sprite's third argument, Count,
                // leads to the Name button.
                int indexUp = i - 1 >= 0 ? i - 1 : -1;
                int indexDown = i + 1 < newObjectSpriteStructList.Count ? i + 1 : -1;
                newObjectCursorMenu.AddCursorAction(i, -1, newObjectSpriteStructList.Count, indexUp, indexDown, newObjectSpriteStructList[i].OnDeselect, newObjectSpriteStructList[i].OnSelect, newObjectSpriteStructList[i].OnClick);
            }
            // The form buttons take indices Count to Count+5 and chain to each other: Name points
            // back to sprite 0 and forward to Type, and so on through Back.
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count, 0, newObjectSpriteStructList.Count + 1, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnName"), false), SetBackgroundVisibility(container_NewObject.Find("BtnName"), true), Click_NewObject_Name);
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 1, newObjectSpriteStructList.Count, newObjectSpriteStructList.Count + 2, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnType"), false), SetBackgroundVisibility(container_NewObject.Find("BtnType"), true), Click_NewObject_Type);
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 2, newObjectSpriteStructList.Count + 1, newObjectSpriteStructList.Count + 3, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnSpawnAs"), false), SetBackgroundVisibility(container_NewObject.Find("BtnSpawnAs"), true), Click_NewObject_SpawnAs);
            // MaxUses shows both its Background and its Controls child while selected. It takes
            // two action delegates, increase then decrease. OnChangeInput pairs the increase icon
            // with Menu_Select and the decrease icon with Menu_Action_1.
            newObjectCursorMenu.AddCursorAction(
                newObjectSpriteStructList.Count + 3, 
                newObjectSpriteStructList.Count + 2, 
                newObjectSpriteStructList.Count + 4, 
                -1, 
                -1, 
                delegate () 
                {
                    container_NewObject.Find("BtnMaxUses").Find("Background").gameObject.SetActive(false);
                    container_NewObject.Find("BtnMaxUses").Find("Controls").gameObject.SetActive(false);
                },
                delegate ()
                {
                    container_NewObject.Find("BtnMaxUses").Find("Background").gameObject.SetActive(true);
                    container_NewObject.Find("BtnMaxUses").Find("Controls").gameObject.SetActive(true);
                },
                Click_NewObject_MaxUses_Increase,
                Click_NewObject_MaxUses_Decrease
            );
            // Create points back to MaxUses and forward to Back, the last action, which has no
            // next neighbour.
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 4, newObjectSpriteStructList.Count + 3, newObjectSpriteStructList.Count + 5, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnCreate"), false), SetBackgroundVisibility(container_NewObject.Find("BtnCreate"), true), Click_NewObject_Create);
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 5, newObjectSpriteStructList.Count + 4, -1, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnBack"), false), SetBackgroundVisibility(container_NewObject.Find("BtnBack"), true), Click_BackToLoadedObjects);
            // Each sprite tile is a mouse target for its own index.
            for (int i = 0; i < newObjectSpriteStructList.Count; i++)
            {
                newObjectCursorMenu.AddMouseButtonToIndex(i, newObjectSpriteStructList[i].transform);
            }
            // This order must match the action indices Count to Count+5 above, or the mouse would
            // trigger the wrong button.
            string[] newObjectButtons = new string[] { "BtnName", "BtnType", "BtnSpawnAs", "BtnMaxUses", "BtnCreate", "BtnBack" };
            for (int i = 0; i < newObjectButtons.Length; i++)
            {
                newObjectCursorMenu.AddMouseButtonToIndex(newObjectSpriteStructList.Count + i, container_NewObject.Find(newObjectButtons[i]));
            }
        }
        newObjectCursorMenu.SetupDirections();
        newObjectCursorMenu.SelectFirstAction();

        // This first call also runs the LoadedObjects exit branch, because activeSub already
        // defaults to LoadedObjects. The branch deselects and dims the main buttons, and the entry
        // branch then re-enables them.
        SetActiveSub(Sub.LoadedObjects);
    }

    /// <summary>
    /// Swaps the MaxUses prompt icons to the sprites of the current input device. It is subscribed
    /// in Start and also called there once.
    /// </summary>
    private void OnChangeInput()
    {
        container_NewObject.Find("BtnMaxUses").Find("Controls").Find("IncreaseImage").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        container_NewObject.Find("BtnMaxUses").Find("Controls").Find("DecreaseImage").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    /// <summary>
    /// Every container is hidden first, and only the target one is shown again. Only leaving
    /// LoadedObjects has cleanup: its highlight is removed and the main buttons dim to show they
    /// are inactive.
    /// </summary>
    private void SetActiveSub(Sub sub)
    {
        container_LoadedObjects.gameObject.SetActive(false);
        container_NewObject.gameObject.SetActive(false);
        container_UploadWorkshop.gameObject.SetActive(false);
        container_Instructions.gameObject.SetActive(false);
        
        switch (activeSub) {
        case Sub.LoadedObjects:
            cursorMenu.TriggerDeselectFunc();
            SetMainButtonsAccessible(false);
            break;

        case Sub.NewObject:
            break;

        case Sub.UploadWorkshop:
            break;

        case Sub.Instructions:
            break;
        }

        activeSub = sub;

        // Entering LoadedObjects restores full-alpha buttons and reselects the button that was
        // highlighted before leaving.
        switch (activeSub) {
        case Sub.LoadedObjects:
            SetMainButtonsAccessible(true);

            container_LoadedObjects.gameObject.SetActive(true);
            cursorMenu.SelectPreviouslySelectedIndex();
            break;

        case Sub.NewObject:
            container_NewObject.gameObject.SetActive(true);
            // Each visit resets the form. Sprite 0 is highlighted and clicked again, which resets
            // type, spawn and max uses, and the name text goes back to "Object Name".
            newObjectCursorMenu.SelectFirstAction();
            if (newObjectSpriteStructList.Count > 0)
            {
                newObjectSpriteStructList[0].OnClick();

                // The name lives only in this Text. Click_NewObject_Create reads it back from
                // here.
                container_NewObject.Find("BtnName").Find("Text").GetComponent<Text>().text = "Object Name";
            }
            break;

        case Sub.UploadWorkshop:
            container_UploadWorkshop.gameObject.SetActive(true);
            uploadWorkshopCursorMenu.SelectFirstAction();

            // The pack name resets on each visit. The thumbnail file is taken from whichever
            // thumbnail tile is still selected, with "defaultPreview" used only when no tile
            // exists.
            uploadWorkshop_PackName = "Pack Name";
            uploadWorkshop_ThumbnailFile = "defaultPreview";
            if (uploadWorkshop_ThumbnailFileTransform != null)
            {
                uploadWorkshop_ThumbnailFile = uploadWorkshop_ThumbnailFileTransform.Find("Sprite").GetComponent<RawImage>().texture.name;
            }
            container_UploadWorkshop.Find("BtnPackName").Find("Text").GetComponent<Text>().text = uploadWorkshop_PackName;
            break;

        case Sub.Instructions:
            container_Instructions.gameObject.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// Fills a grid five tiles wide with 205 by 105 spacing. Existing tiles are destroyed first, so
    /// calling it again from Refresh does not duplicate them.
    /// </summary>
    private void SetupLoadedObjects()
    {
        int row = 0;
        int col = 0;
        int width = 5;

        Transform container_Mask = container_LoadedObjects.Find("LoadedObjects_Mask").Find("Container");
        MyUtils.DestroyChildren(container_Mask);
        // col advances for every object, even ones that get no tile, so non-Workshop_UnitInfo
        // entries leave empty slots. The 6th object lands at col 0, row 1, at (0, -105).
        foreach (Workshop_Base workshopBase in Workshop.GetAllList_SortDateModified())
        {
            if (workshopBase is Workshop_UnitInfo)
            {
                CreateWorkshopSingle(workshopBase as Workshop_UnitInfo, container_Mask, col * (205), -row * (105));
            }
            col ++;
            if (col >= width)
            {
                col = 0;
                row ++;
            }
        }
    }

    /// <summary>
    /// Rebuilds the upload screen and its menu from scratch. Index 0 is the pack name. The object
    /// tiles fill two rows column by column, followed by Upload and Back, and then a single row of
    /// thumbnails. After all actions are added, neighbour links are patched by hand.
    /// </summary>
    private void SetupUploadWorkshopLoadedObjects()
    {
        // Both the list and the menu are replaced, so an earlier screen's include flags and
        // actions are dropped.
        uploadWorkshopObjectTransformList = new List<UploadWorkshopObjectTransform>();
        uploadWorkshopCursorMenu = new CursorMenu();
        uploadWorkshopCursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility(container_UploadWorkshop, "BtnPackName", false), SetBackgroundVisibility(container_UploadWorkshop, "BtnPackName", true), Click_UploadWorkshop_Name);
        // This menu is rebuilt on Refresh, so the mouse functions of the scene's own buttons are replaced.
        uploadWorkshopCursorMenu.AddMouseButtonToIndex(0, container_UploadWorkshop.Find("BtnPackName"), true);

        // Filling is column-major with two rows. Object k goes to col k/2, row k%2, at (205*col,
        // -105*row); for example, object 5 sits at col 2, row 1, at (410, -105).
        int row = 0;
        int col = 0;
        int width = 2;

        Transform container_LoadedObjects_Mask = container_UploadWorkshop.Find("LoadedObjects_Mask").Find("Container");
        MyUtils.DestroyChildren(container_LoadedObjects_Mask);

        // Becomes the object at col 0, row 1, which is the second object. It stays null with fewer
        // than two objects. Thumbnails use it as their up neighbour.
        CursorMenu.Single firstButtonInColumn = null;
        // Indexed [col, row] and sized for 100 columns of two rows, matching the two-row fill.
        CursorMenu.Single[,] cursorMenuActionArray = new CursorMenu.Single[100, 2];

        foreach (Workshop_Base workshopBase in Workshop.GetAllList_SortDateModified())
        {
            // A Workshop_UnitInfo tile shows its unit; any other object (the .ini objects
            // Workshop.LoadAll reads) shows its name and type.
            Transform pfObj = workshopBase is Workshop_UnitInfo ? CreateWorkshopSingle(workshopBase as Workshop_UnitInfo, container_LoadedObjects_Mask, col * (205), -row * (105)) : CreateWorkshopSingle(workshopBase as Workshop_Ninja, container_LoadedObjects_Mask, col * (205), -row * (105));
            // A reference type, so the click closure below and the list share one object. Flips
            // made through the menu are seen by Click_UploadWorkshop_Upload.
            UploadWorkshopObjectTransform uploadWorkshopObjectTransform = new UploadWorkshopObjectTransform(pfObj, workshopBase);
            uploadWorkshopObjectTransformList.Add(uploadWorkshopObjectTransform);

            // col belongs to the whole method, so a closure that captured it would see its final
            // value. tmpCol keeps this tile's column.
            int tmpCol = col;
            // Calls without an explicit index return the new Single, and its .index is used for
            // mouse binding and neighbour links.
            cursorMenuActionArray[col, row] = uploadWorkshopCursorMenu.AddCursorAction(
                delegate () {
                    pfObj.Find("Background").gameObject.SetActive(false);
                }, 
                delegate ()
                {
                    pfObj.Find("Background").gameObject.SetActive(true);
                    // Scrolls the strip so the selected column sits where column 2 would be. For
                    // tmpCol 4 the container shifts by -410, and columns 0 to 2 need no shift.
                    if (tmpCol >= 2)
                    {
                        container_UploadWorkshop.Find("LoadedObjects_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(-205 * (tmpCol - 2), 0);
                    }
                    else
                    {
                        container_UploadWorkshop.Find("LoadedObjects_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    }
                },
                delegate ()
                {
                    // Each click toggles whether the object goes into the pack. The border turns
                    // white when included and black when not, and every tile starts excluded.
                    uploadWorkshopObjectTransform.include = !uploadWorkshopObjectTransform.include;
                    pfObj.Find("Border").GetComponent<Image>().color = uploadWorkshopObjectTransform.include ? new Color(1, 1, 1) : new Color(0, 0, 0);
                }
            );
            uploadWorkshopCursorMenu.AddMouseButtonToIndex(cursorMenuActionArray[col, row].index, pfObj);

            if (row == 1 && firstButtonInColumn == null)
            {
                firstButtonInColumn = cursorMenuActionArray[col, row];
            }

            // row wraps at 2 (width here counts rows), so two objects fill a column before col
            // advances.
            row ++;
            if (row >= width)
            {
                row = 0;
                col ++;
            }
        }

        // Upload and Back get the next indices after the objects and are linked only to each other
        // and to the thumbnails.
        CursorMenu.Single cursorActionUpload = uploadWorkshopCursorMenu.AddCursorAction(SetBackgroundVisibility(container_UploadWorkshop, "BtnUpload", false), SetBackgroundVisibility(container_UploadWorkshop, "BtnUpload", true), Click_UploadWorkshop_Upload);
        CursorMenu.Single cursorActionBack = uploadWorkshopCursorMenu.AddCursorAction(SetBackgroundVisibility(container_UploadWorkshop, "BtnBack", false), SetBackgroundVisibility(container_UploadWorkshop, "BtnBack", true), Click_BackToLoadedObjects);
        uploadWorkshopCursorMenu.AddMouseButtonToIndex(cursorActionUpload.index, container_UploadWorkshop.Find("BtnUpload"), true);
        uploadWorkshopCursorMenu.AddMouseButtonToIndex(cursorActionBack.index, container_UploadWorkshop.Find("BtnBack"), true);

        cursorActionUpload.downIndex = cursorActionBack.index;
        cursorActionBack.upIndex = cursorActionUpload.index;



        //Thumbnail
        List<Texture2D> possibleThumbnails = Workshop.GetPossibleThumbnailsInWorkshopLoc();
        // The thumbnail row reuses col and the mask variable. Clearing the selected tile here
        // makes the first thumbnail added become the default choice.
        col = 0;
        CursorMenu.Single firstCursorActionThumbnail = null;
        uploadWorkshop_ThumbnailFileTransform = null;

        List<CursorMenu.Single> thumbnailCursorMenuSingleList = new List<CursorMenu.Single>();
        container_LoadedObjects_Mask = container_UploadWorkshop.Find("Thumbnail_Mask").Find("Container");
        MyUtils.DestroyChildren(container_LoadedObjects_Mask);
        foreach (Texture2D texture2d in possibleThumbnails)
        {
            Transform thumbnailTransform = CreateWorkshopSingleThumbnail(container_LoadedObjects_Mask, col * 105, 0);
            thumbnailTransform.Find("Sprite").GetComponent<RawImage>().texture = texture2d;
            Texture2D tmpTexture = texture2d;

            // The first thumbnail becomes the default: it gets a white border, and its texture
            // name is stored for the pack.
            if (uploadWorkshop_ThumbnailFileTransform == null)
            {
                uploadWorkshop_ThumbnailFileTransform = thumbnailTransform;
                uploadWorkshop_ThumbnailFile = tmpTexture.name;
                thumbnailTransform.Find("Border").GetComponent<Image>().color = new Color(1, 1, 1);
            }

            int tmpCol = col;
            CursorMenu.Single cursorMenuSingle = uploadWorkshopCursorMenu.AddCursorAction(
                delegate () {
                    thumbnailTransform.Find("Background").gameObject.SetActive(false);
                }, 
                delegate ()
                {
                    thumbnailTransform.Find("Background").gameObject.SetActive(true);
                    // The same scroll idea as the object strip, but the row starts moving at
                    // column 7. For tmpCol 9 the container shifts by -210.
                    if (tmpCol >= 7)
                    {
                        container_UploadWorkshop.Find("Thumbnail_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(-105 * (tmpCol - 7), 0);
                    }
                    else
                    {
                        container_UploadWorkshop.Find("Thumbnail_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    }
                },
                delegate ()
                {
                    // Moves the selection: the old tile's border goes black, and the clicked tile
                    // becomes the white-bordered selection with its texture name stored.
                    uploadWorkshop_ThumbnailFileTransform.Find("Border").GetComponent<Image>().color = new Color(0, 0, 0);

                    uploadWorkshop_ThumbnailFileTransform = thumbnailTransform;
                    uploadWorkshop_ThumbnailFile = tmpTexture.name;
                    thumbnailTransform.Find("Border").GetComponent<Image>().color = new Color(1, 1, 1);
                }
            );
            thumbnailCursorMenuSingleList.Add(cursorMenuSingle);
            uploadWorkshopCursorMenu.AddMouseButtonToIndex(cursorMenuSingle.index, thumbnailTransform);

            col ++;
            // Every thumbnail leads down to Upload.
            cursorMenuSingle.downIndex = cursorActionUpload.index;

            if (firstCursorActionThumbnail == null)
            {
                firstCursorActionThumbnail = cursorMenuSingle;
            }
        }

        // Chains neighbouring thumbnails left and right. The loop needs two or more thumbnails; a
        // single thumbnail gets no sideways links here.
        for (int i = 0; i < thumbnailCursorMenuSingleList.Count - 1; i++)
        {
            thumbnailCursorMenuSingleList[i].rightIndex = thumbnailCursorMenuSingleList[i + 1].index;
            thumbnailCursorMenuSingleList[i + 1].leftIndex = thumbnailCursorMenuSingleList[i].index;

            // All thumbnails then point up at the second object, so going up lands in the lower
            // object row.
            if (firstButtonInColumn != null)
            {
                thumbnailCursorMenuSingleList[i].upIndex = firstButtonInColumn.index;
                thumbnailCursorMenuSingleList[i + 1].upIndex = firstButtonInColumn.index;
            }
        }

        // Relies on at least one thumbnail having been added above, since
        // firstCursorActionThumbnail is read here.
        cursorActionUpload.upIndex = firstCursorActionThumbnail.index;
        // The last array column has no right neighbour, so null avoids reading past the array.
        for (int x = 0; x < cursorMenuActionArray.GetLength(0); x ++)
        {
            for (int y = 0; y < cursorMenuActionArray.GetLength(1); y ++)
            {
                CursorMenu.Single action = cursorMenuActionArray[x, y];
                CursorMenu.Single right = x + 1 < cursorMenuActionArray.GetLength(0) ? cursorMenuActionArray[x + 1, y] : null;
                CursorMenu.Single down = y + 1 < cursorMenuActionArray.GetLength(1) ? cursorMenuActionArray[x, y + 1] : null;

                if (action != null)
                {
                    // Every top-row object leads up to the pack-name button at index 0.
                    if (y == 0)
                    {
                        action.upIndex = 0;
                    }
                    if (right != null)
                    {
                        action.rightIndex = right.index;
                        right.leftIndex = action.index;
                    }
                    // Links vertical neighbours inside a column. Otherwise, as for row 1 or a lone
                    // row-0 tile in the last column, the tile's down neighbour becomes the first
                    // thumbnail.
                    if (down != null)
                    {
                        action.downIndex = down.index;
                        down.upIndex = action.index;
                    } else {
                        action.downIndex = firstCursorActionThumbnail.index;
                        // Only fills the first thumbnail's up link if nothing set it yet. With two
                        // or more thumbnails and objects, the earlier loop already pointed it at
                        // the second object.
                        if (firstCursorActionThumbnail.upIndex == -1)
                        {
                            firstCursorActionThumbnail.upIndex = action.index;
                        }
                    }
                }
            }
        }

        uploadWorkshopCursorMenu.SetupDirections();
        uploadWorkshopCursorMenu.SelectFirstAction();
    }

    /// <summary>
    /// Builds one sprite tile per sprite file, in a single row 105 apart. Old tiles are destroyed
    /// first. Awake wires these into newObjectCursorMenu afterwards.
    /// </summary>
    private void SetupNewObjectSprites()
    {
        newObjectSpriteStructList = new List<NewObjectSpriteStruct>();
        Transform container_LoadedObjects_Mask = container_NewObject.Find("Sprites_Mask").Find("Container");
        MyUtils.DestroyChildren(container_LoadedObjects_Mask);
        List<Workshop.FileSprite> fileSpriteList = Workshop.GetFileSpriteListInWorkshopLoc();
        int col = 0;
        foreach (Workshop.FileSprite fileSprite in fileSpriteList)
        {
            Transform pfObj = CreateWorkshopSingleSprite(fileSprite, container_LoadedObjects_Mask, col * (105), 0);
            newObjectSpriteStructList.Add(new NewObjectSpriteStruct(pfObj, fileSprite));
            col ++;
        }
    }

    /// <summary>
    /// Only the active sub-screen's menu receives input. The two sub-screens also return to
    /// LoadedObjects on Menu_Back. LoadedObjects relies on its own Back action, and Instructions
    /// has no case here.
    /// </summary>
    private void Update()
    {
        switch (activeSub) {
        case Sub.LoadedObjects:
            cursorMenu.Update();
            break;

        case Sub.NewObject:
            newObjectCursorMenu.Update();
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                Click_BackToLoadedObjects();
            }
            break;

        case Sub.UploadWorkshop:
            uploadWorkshopCursorMenu.Update();
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                Click_BackToLoadedObjects();
            }
            break;
        }
    }

    private void Click_NewObject()
    {
        SetActiveSub(Sub.NewObject);
    }

    private void Click_BackToLoadedObjects()
    {
        SetActiveSub(Sub.LoadedObjects);
    }

    /// <summary>
    /// Opens the instructions page in the Steam overlay, chosen by the active language. Both
    /// Portuguese variants share one page, and English, Gibberish and any unlisted language use the
    /// default page.
    /// </summary>
    private void Click_Instructions()
    {
        switch (Localization.activeLanguage) {
        case Localization.Language.Polish:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928618402");
            break;
        case Localization.Language.Portuguese_Brazil:
        case Localization.Language.Portuguese:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928611778");
            break;
        case Localization.Language.French:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928622210");
            break;
        case Localization.Language.Italian:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928620718");
            break;
        case Localization.Language.German:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928625013");
            break;
        case Localization.Language.Spanish:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928623515");
            break;
        case Localization.Language.English:
        case Localization.Language.Gibberish:
        default:
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=924674634");
            break;
        }
    }

    private void Click_UploadWorkshop()
    {
        SetActiveSub(Sub.UploadWorkshop);
    }

    private void Click_BrowseWorkshop()
    {
        Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/YOUR_STEAM_APP_ID/workshop/");
    }

    /// <summary>
    /// Leaves the scene for the main menu.
    /// </summary>
    private void Click_Back()
    {
        Loader.LoadMainMenu();
    }





    /// <summary>
    /// The scene hides while the on-screen keyboard is open. The entered text is written straight
    /// into the Name button, and an empty entry is only rejected later by Create.
    /// </summary>
    private void Click_NewObject_Name()
    {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.ObjectName).ToUpper(), string.Empty, delegate (string str) {
            gameObject.SetActive(true);
            container_NewObject.Find("BtnName").Find("Text").GetComponent<Text>().text = str;
        }, 30);
    }

    /// <summary>
    /// Builds the Type choices from the selected sprite's possible types. If the first entry is
    /// Unknown, Weapon is the only choice. Reading index 0 requires a non-empty array.
    /// </summary>
    private void Click_NewObject_Type()
    {
        List<Window_MultipleChoice.Choice> choiceList = new List<Window_MultipleChoice.Choice>();
        Workshop.ObjectType[] possibleObjectTypes = newObject_NewObjectSpriteStructSelected.fileSprite.GetPossibleObjectType();
        if (possibleObjectTypes[0] == Workshop.ObjectType.Unknown) {
            choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Weapon), delegate ()
            {
                gameObject.SetActive(true);
                SetNewObjectType("Weapon");
            }));
        } else {
            // The label defaults to Weapon for any type the switch does not list.
            foreach (Workshop.ObjectType objectType in possibleObjectTypes) {
                string typeDisplayString = Localization.GetString(Localization.Key.Weapon);
                switch (objectType) {
                    case Workshop.ObjectType.Weapon:    typeDisplayString = Localization.GetString(Localization.Key.Weapon);    break;
                    case Workshop.ObjectType.Secondary: typeDisplayString = Localization.GetString(Localization.Key.Secondary); break;
                    case Workshop.ObjectType.Helmet:    typeDisplayString = Localization.GetString(Localization.Key.Helmet);    break;
                    case Workshop.ObjectType.Armor:     typeDisplayString = Localization.GetString(Localization.Key.Armor);     break;
                    case Workshop.ObjectType.Knight:    typeDisplayString = Localization.GetString(Localization.Key.Knights);   break;
                }
                choiceList.Add(new Window_MultipleChoice.Choice(typeDisplayString, delegate ()
                {
                    gameObject.SetActive(true);
                    // Concatenation stores the enum name; for example, ObjectType.Knight becomes
                    // "Knight", which SetNewObjectType maps to the Knights label.
                    SetNewObjectType("" + objectType);
                }));
            }
        }

        // The scene is hidden only after the choices are built. Each choice's callback reactivates
        // it.
        gameObject.SetActive(false);
        Window_MultipleChoice.Show(Localization.GetString(Localization.Key.ObjectType).ToUpper(), choiceList.ToArray());
    }

    /// <summary>
    /// Offers three fixed spawn sides. Each choice reactivates the scene and stores its string key.
    /// </summary>
    private void Click_NewObject_SpawnAs()
    {
        List<Window_MultipleChoice.Choice> choiceList = new List<Window_MultipleChoice.Choice>();
        choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Both), delegate ()
        {
            gameObject.SetActive(true);
            SetNewObjectSpawnAs("Both");
        }));
        choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Friendly), delegate ()
        {
            gameObject.SetActive(true);
            SetNewObjectSpawnAs("Friendly");
        }));
        choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Enemy), delegate ()
        {
            gameObject.SetActive(true);
            SetNewObjectSpawnAs("Enemy");
        }));

        gameObject.SetActive(false);
        Window_MultipleChoice.Show(Localization.GetString(Localization.Key.SpawnAs).ToUpper(), choiceList.ToArray());
    }

    private void Click_NewObject_MaxUses_Increase()
    {
        newObject_MaxUses ++;
        // 0 reads as INFINITE, so stepping up from 0 gives 1.
        container_NewObject.Find("BtnMaxUses").Find("Text").GetComponent<Text>().text = newObject_MaxUses == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : ("" + newObject_MaxUses);
    }

    private void Click_NewObject_MaxUses_Decrease()
    {
        newObject_MaxUses --;
        // Clamped at 0. Going from 1 down to 0 shows INFINITE, and a further decrease stays at 0.
        if (newObject_MaxUses < 0) {
            newObject_MaxUses = 0;
        }
        container_NewObject.Find("BtnMaxUses").Find("Text").GetComponent<Text>().text = newObject_MaxUses == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : ("" + newObject_MaxUses);
    }

    /// <summary>
    /// Used by NewObjectSpriteStruct.OnClick to set the default, with the same clamp and display
    /// rule as the buttons.
    /// </summary>
    private void SetNewObjectMaxUses(int max)
    {
        newObject_MaxUses = max;
        if (newObject_MaxUses < 0) {
            newObject_MaxUses = 0;
        }
        container_NewObject.Find("BtnMaxUses").Find("Text").GetComponent<Text>().text = newObject_MaxUses == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : ("" + newObject_MaxUses);
    }

    private void SetNewObjectSpawnAs(string spawnAs)
    {
        newObject_SpawnAs = spawnAs;

        string displayStr;
        // Any unknown string displays the Both label, but the field keeps the string it was given.
        switch (newObject_SpawnAs) {
        case "Both":
        default:        displayStr = Localization.GetString(Localization.Key.Both);     break;
        case "Friendly":displayStr = Localization.GetString(Localization.Key.Friendly); break;
        case "Enemy":   displayStr = Localization.GetString(Localization.Key.Enemy);    break;
        }
        container_NewObject.Find("BtnSpawnAs").Find("Text").GetComponent<Text>().text = displayStr;
    }

    private void SetNewObjectType(string newType)
    {
        newObject_Type = newType;

        string displayStr;
        // Maps the stored type name to its localized label. Unmatched names show Weapon, and the
        // field is left as given.
        switch (newObject_Type) {
        case "Weapon":
        default:            displayStr = Localization.GetString(Localization.Key.Weapon);   break;
        case "Secondary":   displayStr = Localization.GetString(Localization.Key.Secondary);break;
        case "Helmet":      displayStr = Localization.GetString(Localization.Key.Helmet);   break;
        case "Armor":       displayStr = Localization.GetString(Localization.Key.Armor);    break;
        case "Knight":      displayStr = Localization.GetString(Localization.Key.Knights);  break;
        }
        container_NewObject.Find("BtnType").Find("Text").GetComponent<Text>().text = displayStr;
    }

    /// <summary>
    /// Reads the name back from the button text and trims it; a blank or all-space name opens an
    /// error dialog instead. The untouched default "Object Name" is not empty, so it passes.
    /// </summary>
    private void Click_NewObject_Create()
    {
        string objectName = container_NewObject.Find("BtnName").Find("Text").GetComponent<Text>().text;
        objectName = objectName.Trim();
        if (objectName == string.Empty) {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameCannotBeEmpty), delegate ()
            {
                gameObject.SetActive(true);
            });
        } else {
            // Creates the object file from the selected sprite and form values. Everything is then
            // reloaded, and the whole scene is loaded again, so Awake rebuilds every list.
            Workshop.CreateObject(newObject_NewObjectSpriteStructSelected.fileSprite, objectName, newObject_Type, newObject_SpawnAs, newObject_MaxUses);
            Workshop.LoadAll(false);
            Loader.Load("Workshop");
        }
    }





    /// <summary>
    /// Unlike the object name, the pack name is kept in a field, which the upload step trims and
    /// validates.
    /// </summary>
    private void Click_UploadWorkshop_Name()
    {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.PackName), string.Empty, delegate (string str) {
            gameObject.SetActive(true);
            uploadWorkshop_PackName = str;
            container_UploadWorkshop.Find("BtnPackName").Find("Text").GetComponent<Text>().text = uploadWorkshop_PackName;
        }, 30);
    }

    private void Click_UploadWorkshop_Description()
    {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show("Pack Description", string.Empty, delegate (string str) {
            gameObject.SetActive(true);
            container_UploadWorkshop.Find("BtnDescription").Find("Text").GetComponent<Text>().text = str;
        }, 15);
    }

    /// <summary>
    /// Checks two things in order: at least one object must be included, then the trimmed pack name
    /// must not be empty. Each failure shows a dialog and leaves the scene reactivated afterwards.
    /// </summary>
    private void Click_UploadWorkshop_Upload()
    {
        List<Workshop_Base> includeInPack = new List<Workshop_Base>();
        foreach (UploadWorkshopObjectTransform uploadWorkshopObjectTransform in uploadWorkshopObjectTransformList)
        {
            if (uploadWorkshopObjectTransform.include)
            {
                includeInPack.Add(uploadWorkshopObjectTransform.workshopBase);
            }
        }

        if (includeInPack.Count == 0)
        {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.MustSelectOneObject), delegate ()
            {
                gameObject.SetActive(true);
            });
        } else {
            // The trimmed value is stored back, so both CreatePack and the upload get the trimmed
            // name.
            uploadWorkshop_PackName = uploadWorkshop_PackName.Trim();
            if (uploadWorkshop_PackName == string.Empty)
            {
                gameObject.SetActive(false);
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameCannotBeEmpty), delegate ()
                {
                    gameObject.SetActive(true);
                });
            } else {
                // The scene stays hidden during upload, and the result window shows progress
                // messages as each step starts.
                gameObject.SetActive(false);
                WorkshopScene_WorkshopResult.Show(string.Empty);
                WorkshopScene_WorkshopResult.AddMessage(Localization.GetString(Localization.Key.CreatingWorkshopPack));
                Debug.Log("Creating workshop pack...");
                // The returned pack id is shown to the user and passed to the upload call.
                string packId = Workshop.CreatePack(includeInPack, uploadWorkshop_PackName, uploadWorkshop_ThumbnailFile);

                WorkshopScene_WorkshopResult.AddMessage(Localization.GetString(Localization.Key.WorkshopPackCreated) + " " + packId);
                WorkshopScene_WorkshopResult.AddMessage(Localization.GetString(Localization.Key.UploadingToWorkshop));
                // Exactly one of the two callbacks is expected. On success, dismissing the dialog
                // reloads the scene and the new Workshop item is opened. On failure, the error
                // text is shown and the scene reactivated so the user can retry.
                Workshop.Try_Upload_Workshop_Pack(packId, uploadWorkshop_PackName, delegate (string workshopId)
                {
                    WorkshopScene_WorkshopResult.Hide();
                    Debug.Log("Workshop upload success!");
                    Window_InfoDialog.Show(Localization.GetString(Localization.Key.SuccessfullyUploadedToWorkshop), delegate () {
                        Loader.Load("Workshop");
                    });
                    SteamManager.ShowWorkshop(workshopId);
                },
                delegate (string failMessage)
                {
                    WorkshopScene_WorkshopResult.Hide();
                    Debug.Log("Workshop upload Failed: " + failMessage);
                    Window_InfoDialog.Show(Localization.GetString(Localization.Key.FailedToUploadPackToWorkshop) + "\n" + failMessage, delegate ()
                    {
                        gameObject.SetActive(true);
                    });
                });
            }
        }
    }





    /// <summary>
    /// The three overloads return closures that look up the Background child only when invoked. The
    /// named child must therefore exist when the menu fires, not when the closure is built. This
    /// one searches under the given parent.
    /// </summary>
    private System.Action SetBackgroundVisibility(Transform parent, string transformName, bool visibility)
    {
        return delegate ()
        {
            parent.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Searches for the named child directly under the scene's root transform.
    /// </summary>
    private System.Action SetBackgroundVisibility(string transformName, bool visibility)
    {
        return delegate ()
        {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Takes the button transform itself and toggles its Background child.
    /// </summary>
    private System.Action SetBackgroundVisibility(Transform backgroundParent, bool visibility)
    {
        return delegate ()
        {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Purely visual: it sets label alpha to 1 or 0.3 on the five main buttons. Input is routed by
    /// activeSub in Update, not by this.
    /// </summary>
    private void SetMainButtonsAccessible(bool set)
    {
        transform.Find("BtnNewObject").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1f) : new Color(1, 1, 1, 0.3f);
        transform.Find("BtnInstructions").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1f) : new Color(1, 1, 1, 0.3f);
        transform.Find("BtnUploadWorkshop").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1f) : new Color(1, 1, 1, 0.3f);
        transform.Find("BtnBrowseWorkshop").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1f) : new Color(1, 1, 1, 0.3f);
        transform.Find("BtnBack").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1f) : new Color(1, 1, 1, 0.3f);
    }



    /// <summary>
    /// Tiles for Workshop_UnitInfo entries show the unit's readable name, with the type label fixed
    /// to "Knight".
    /// </summary>
    private Transform CreateWorkshopSingle(Workshop_UnitInfo workshopKnight, Transform container, float positionX, float positionY)
    {
        Transform pfWorkshop_Single = CreateWorkshopSingle(container, positionX, positionY);

        pfWorkshop_Single.Find("Name").GetComponent<Text>().text = workshopKnight.unitInfo.nameReadable;
        pfWorkshop_Single.Find("Type").GetComponent<Text>().text = "Knight";

        return pfWorkshop_Single;
    }

    /// <summary>
    /// Shows the object's own name and type strings.
    /// </summary>
    private Transform CreateWorkshopSingle(Workshop_Ninja workshopObject, Transform container, float positionX, float positionY)
    {
        Transform pfWorkshop_Single = CreateWorkshopSingle(container, positionX, positionY);

        pfWorkshop_Single.Find("Name").GetComponent<Text>().text = workshopObject.ninjaName;
        pfWorkshop_Single.Find("Type").GetComponent<Text>().text = workshopObject.objectType;

        return pfWorkshop_Single;
    }

    /// <summary>
    /// Clones the tile prefab into the container. With SetParent(container, false), the prefab's
    /// local layout is kept under the new parent instead of preserving world position.
    /// anchoredPosition then places it.
    /// </summary>
    private Transform CreateWorkshopSingle(Transform container, float positionX, float positionY)
    {
        Transform pfWorkshop_Single = Instantiate(this.pfWorkshop_Single);
        pfWorkshop_Single.SetParent(container, false);
        pfWorkshop_Single.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return pfWorkshop_Single;
    }

    /// <summary>
    /// Sprite tiles show the file's thumbnail texture and file name. Awake wires the click
    /// behaviour through NewObjectSpriteStruct.
    /// </summary>
    private Transform CreateWorkshopSingleSprite(Workshop.FileSprite fileSprite, Transform container, float positionX, float positionY)
    {
        Transform pfWorkshop_SingleSprite = Instantiate(this.pfWorkshop_SingleSprite);
        pfWorkshop_SingleSprite.SetParent(container, false);
        pfWorkshop_SingleSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        pfWorkshop_SingleSprite.Find("Sprite").GetComponent<RawImage>().texture = fileSprite.GetTextureThumbnail();
        pfWorkshop_SingleSprite.Find("Name").GetComponent<Text>().text = fileSprite.fileName;

        return pfWorkshop_SingleSprite;
    }

    private Transform CreateWorkshopSingleSprite(Transform container, float positionX, float positionY)
    {
        Transform pfWorkshop_SingleSprite = Instantiate(this.pfWorkshop_SingleSprite);
        pfWorkshop_SingleSprite.SetParent(container, false);
        pfWorkshop_SingleSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return pfWorkshop_SingleSprite;
    }

    /// <summary>
    /// Thumbnail tiles start empty; SetupUploadWorkshopLoadedObjects assigns the texture.
    /// </summary>
    private Transform CreateWorkshopSingleThumbnail(Transform container, float positionX, float positionY)
    {
        Transform pfWorkshop_SingleThumbnail = Instantiate(this.pfWorkshop_SingleThumbnail);
        pfWorkshop_SingleThumbnail.SetParent(container, false);
        pfWorkshop_SingleThumbnail.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return pfWorkshop_SingleThumbnail;
    }





    private class UploadWorkshopObjectTransform
    {
        public Transform transform;
        public Workshop_Base workshopBase;
        /// <summary>
        /// Starts false in the constructor, so an object goes into the pack only after its tile is
        /// clicked.
        /// </summary>
        public bool include;

        public UploadWorkshopObjectTransform(Transform transform, Workshop_Base workshopBase)
        {
            this.transform = transform;
            this.workshopBase = workshopBase;
            include = false;
        }
    }





    /// <summary>
    /// A value type whose two fields are set only in the constructor. Copies made by list access,
    /// delegate creation or assignment to newObject_NewObjectSpriteStructSelected all refer to the
    /// same tile and file.
    /// </summary>
    private struct NewObjectSpriteStruct
    {
        public Transform transform;
        public Workshop.FileSprite fileSprite;

        public NewObjectSpriteStruct(Transform transform, Workshop.FileSprite fileSprite)
        {
            this.transform = transform;
            this.fileSprite = fileSprite;
        }

        /// <summary>
        /// Passed as the select delegate: it shows the Background highlight without changing the
        /// chosen sprite.
        /// </summary>
        public void OnSelect()
        {
            transform.Find("Background").gameObject.SetActive(true);
        }

        public void OnDeselect()
        {
            transform.Find("Background").gameObject.SetActive(false);
        }

        /// <summary>
        /// Makes this tile the chosen sprite and resets the form defaults. Type becomes the first
        /// possible type, or Weapon when that is Unknown. Spawn becomes Both, and max uses becomes
        /// 1 for Knight and 0 (INFINITE) otherwise.
        /// </summary>
        public void OnClick()
        {
            // The previous selection's border is blackened before the field is overwritten, so
            // only one tile stays white.
            instance.newObject_NewObjectSpriteStructSelected.transform.Find("Border").GetComponent<Image>().color = new Color(0, 0, 0);
            instance.newObject_NewObjectSpriteStructSelected = this;
            instance.newObject_NewObjectSpriteStructSelected.transform.Find("Border").GetComponent<Image>().color = new Color(1, 1, 1);

            Workshop.ObjectType[] possibleObjectTypes = fileSprite.GetPossibleObjectType();
            if (possibleObjectTypes[0] == Workshop.ObjectType.Unknown) {
                instance.SetNewObjectType("Weapon");
            } else {
                instance.SetNewObjectType("" + possibleObjectTypes[0]);
            }
            instance.SetNewObjectSpawnAs("Both");
            // Only the first possible type decides the max-uses default.
            if (possibleObjectTypes[0] == Workshop.ObjectType.Knight) {
                instance.SetNewObjectMaxUses(1);
            } else {
                instance.SetNewObjectMaxUses(0);
            }
        }
    }

    /// <summary>
    /// Static entry point for other code. It does nothing while no scene is alive.
    /// </summary>
    public static void Refresh()
    {
        if (instance != null)
        {
            instance.Refresh_Instance();
        }
    }

    /// <summary>
    /// Rebuilds the loaded-object grid and the upload screen with its menu. The new-object sprites
    /// and their menu are left as they were.
    /// </summary>
    private void Refresh_Instance()
    {
        Debug.Log("Refreshing WorkshopScene...");
        SetupLoadedObjects();
        SetupUploadWorkshopLoadedObjects();
    }

}
