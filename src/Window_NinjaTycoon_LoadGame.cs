/*
 * Lists the saved games found on disk as clickable rows and fills a summary panel for the row
 * under the pointer. Awake only sets up the localized Back label and its mouse button. Show
 * activates the window and rebuilds the list every time, so files added since the last visit
 * appear. Each row is cloned from a hidden template and loads its game on click. It reads its save
 * file the first time the pointer passes over it and caches the result in variables captured by
 * that row's closures. Back, by click or by input, returns to the play window.
 */
using System.Collections.Generic;
using CodeMonkey.Utils;
using static NinjaTycoon;
using UnityEngine;
using UnityEngine.UI;

public class Window_NinjaTycoon_LoadGame : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;
    private System.Action labelUpdate;

    private void Awake() {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        labelUpdate = () => {
            Localization.SetText(base.transform, "Back", Localization.GetString(Localization.Key.Back).ToUpper());
        };
        labelUpdate();
        Localization.onChangeLanguage += labelUpdate;
        
        // Hover callbacks show and hide Back's highlight through the tween helper below, and the
        // click returns to the play window.
        Button_UI buttonUI = transform.Find("Back").Find("MouseButton").gameObject.AddComponent<Button_UI>();
        buttonUI.ClickFunc = Click_Back;
        buttonUI.MouseOverOnceFunc = SetBackgroundVisibility("Back", true);
        buttonUI.MouseOutOnceFunc = SetBackgroundVisibility("Back", false);

    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= labelUpdate;
    }

    private void Update() {

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Play);
        }

    }

    private void SetupContainer() {
        // The "copy" child is the row template. It is hidden and spared by DestroyChildren, so
        // rows from an earlier Show are cleared while the template remains for cloning.
        Transform containerTransform = transform.Find("container").Find("container");
        Transform template = containerTransform.Find("copy");
        template.gameObject.SetActive(false);
        MyUtils.DestroyChildren(containerTransform, new []{"copy"});

        // Blanked so no details from a previous visit stay before the pointer reaches a row.
        Transform info = transform.Find("info");
        info.Find("fileName").GetComponent<Text>().text = string.Empty;
        info.Find("saveDate").GetComponent<Text>().text = string.Empty;
        info.Find("gameDate").GetComponent<Text>().text = string.Empty;
        info.Find("resources").GetComponent<Text>().text = string.Empty;
        info.Find("ninjaWorkerCount").GetComponent<Text>().text = string.Empty;
        info.Find("mapLevel").GetComponent<Text>().text = string.Empty;

        List<string> loadList = FileSystem.GetLoadFileList();
        // Row height in units, also passed to the scrolling setup so rows and scroll range agree.
        // For example, index 3 sits at y = -66.
        float height = 22f;
        for (var index = 0; index < loadList.Count; index++) {
            // Declared inside the loop body so each row's closures keep their own file name.
            string loadFile = loadList[index];
            Transform copyTransform = MyUtils.CloneTransform(template, containerTransform, "load", new Vector2(0, -height * index));
            copyTransform.gameObject.SetActive(true);
            copyTransform.Find("text").GetComponent<Text>().text = loadFile;
            copyTransform.Find("mouseButton").GetComponent<Button_UI>().ClickFunc = () => {
                NinjaTycoon.LoadGame(loadFile);
            };
            // These locals are fresh for every row and are shared only by that row's hover
            // closure, so together they act as a per-row cache. After a successful read the file
            // is never read again. A failed read leaves fileLoaded false, so the next hover tries
            // again.
            bool fileLoaded = false;

            // Load the file on demand because the processing is consuming
            SaveSystem.FileData fileData = new SaveSystem.FileData();
            FileSystem.SaveSummary saveSummary = new FileSystem.SaveSummary();
            copyTransform.Find("mouseButton").GetComponent<Button_UI>().MouseOverOnceFunc = () => {
                if (!fileLoaded && FileSystem.File_TryLoadData(loadFile, out fileData)) {
                    saveSummary = FileSystem.LoadSaveSummary(fileData);
                    fileLoaded = true;
                }

                if (fileLoaded) {
                    info.Find("fileName").GetComponent<Text>().text = "File: " + loadFile;
                    info.Find("saveDate").GetComponent<Text>().text = fileData.headerData.date;
                    // Day and month get one added and are padded to two digits. Stored day 4,
                    // month 0 and year 12 display as "05/01/12".
                    info.Find("gameDate").GetComponent<Text>().text = "Game Date: " + (saveSummary.day+1).ToString("D2") + "/" + (saveSummary.month+1).ToString("D2") + "/" + saveSummary.year;
                    // Each amount is wrapped in a rich-text color tag built from that resource's
                    // color, with one line per resource.
                    info.Find("resources").GetComponent<Text>().text =
                        "<color=#" + MyUtils.GetStringFromColor(NinjaTycoon.Resource.GetColor(Resource.Type.Gold)) + ">" + saveSummary.goldAmount + "</color>\n" +
                        "<color=#" + MyUtils.GetStringFromColor(NinjaTycoon.Resource.GetColor(Resource.Type.Wood)) + ">" + saveSummary.woodAmount + "</color>\n" +
                        "<color=#" + MyUtils.GetStringFromColor(NinjaTycoon.Resource.GetColor(Resource.Type.Stone)) + ">" + saveSummary.stoneAmount + "</color>\n" +
                        "<color=#" + MyUtils.GetStringFromColor(NinjaTycoon.Resource.GetColor(Resource.Type.Iron)) + ">" + saveSummary.ironAmount + "</color>\n" +
                        "<color=#" + MyUtils.GetStringFromColor(NinjaTycoon.Resource.GetColor(Resource.Type.Diamond)) + ">" + saveSummary.diamondAmount + "</color>\n";
                    info.Find("ninjaWorkerCount").GetComponent<Text>().text = "Ninjas: " + saveSummary.ninjaCount + "; Workers: " + saveSummary.workerCount;
                    // mapLevel is cast to int and shown one higher, so 0 reads as "Level 1".
                    info.Find("mapLevel").GetComponent<Text>().text = "Level " + ((int)saveSummary.mapLevel + 1);
                }
                else {
                    // When the file can't be read, only its name is shown and the rest is cleared,
                    // so details from a row hovered earlier do not stay on screen.
                    info.Find("fileName").GetComponent<Text>().text = "File: " + loadFile;
                    info.Find("saveDate").GetComponent<Text>().text = string.Empty;
                    info.Find("gameDate").GetComponent<Text>().text = string.Empty;
                    info.Find("resources").GetComponent<Text>().text = string.Empty;
                    info.Find("ninjaWorkerCount").GetComponent<Text>().text = string.Empty;
                    info.Find("mapLevel").GetComponent<Text>().text = string.Empty;
                }
            };
        }

        // Sized from the same row height and the number of files, so every cloned row can be
        // scrolled into view.
        MyUtils.SetupScrollingArea(transform.Find("container"), height, loadList.Count);
    }

    private void Click_Back() {
        BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Play);
    }
    
    private System.Action SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            if (visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            }
            else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); 
        };
    }

    public void Show() {
        transform.gameObject.SetActive(true);
        // Runs after activation on every Show, so the list always reflects the files currently on
        // disk.
        SetupContainer();
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
    }

}
