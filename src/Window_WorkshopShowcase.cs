/*
 * A main-menu strip of scrolling workshop thumbnails plus a shortcut that opens the workshop. The
 * first Show starts a coroutine that downloads a web page, pulls preview image URLs out of its
 * HTML, loads each into a texture, shuffles them and lays them out. The thumbnails and downloaded
 * flag are static, so later Shows reuse them. Each thumbnail gets its own per-frame updater that
 * scrolls it left and wraps it round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using CodeMonkey.Utils;
using DevionGames.UIWidgets;

public class Window_WorkshopShowcase : MonoBehaviour {

    private static Window_WorkshopShowcase instance;

    /// <summary>
    /// Shared by all instances; replaced with a fresh list each time a download completes.
    /// </summary>
    private static List<Texture2D> workshopThumbnailList = new List<Texture2D>();
    private static bool alreadyDownloaded = false;
    public Transform pfWindow_WorkshopShowcase_Single;
    private Transform container;
    private Action localizationUpdate;

    private void Awake() {
        instance = this;

        localizationUpdate = () => {
            transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
        };
        localizationUpdate();
        Localization.onChangeLanguage += localizationUpdate;

        container = transform.Find("Container_Mask").Find("Container");
        MyUtils.DestroyChildren(container);
        transform.Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
            Analytics.CustomEvent("mainMenu_workshopShowcase");
            SteamManager.ShowWorkshop();
        };

        Hide();
    }

    private void OnChangeInput() {
        transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
    }

    void Start() {
        OnChangeInput();
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= localizationUpdate;
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void PrintThumbnails() {
        MyUtils.DestroyChildren(container);
        // Thumbnails sit 108 units apart, so the strip length is count times 108, e.g. 5 images
        // give 540.
        float totalWidth = workshopThumbnailList.Count * 108;
        for (int i = 0; i < workshopThumbnailList.Count; i++) {
            Transform WindowWorkshopShowcaseSingleTransform = Instantiate(pfWindow_WorkshopShowcase_Single);
            WindowWorkshopShowcaseSingleTransform.SetParent(container, false);
            Vector2 pos = new Vector2(108 * i, 0);
            RectTransform rectTransform = WindowWorkshopShowcaseSingleTransform.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = pos;
            WindowWorkshopShowcaseSingleTransform.Find("Image").GetComponent<UnityEngine.UI.RawImage>().texture = workshopThumbnailList[i];

            FunctionUpdater.Create(() => {
                pos += new Vector2(-100f, 0) * Time.deltaTime;
                // Past -430 an item jumps forward by the whole strip length to wrap round, e.g.
                // with 5 images an item at -431 moves to 109.
                if (pos.x < -430f) {
                    pos += new Vector2(totalWidth, 0);
                }
                rectTransform.anchoredPosition = pos;
                return false;
            });
        }
    }

    // Update is called once per frame
    void Update() {
        // The shortcut is ignored while the options window is open so its input does not also open
        // the workshop.
        if(!Window_Options.IsVisible()) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
                Analytics.CustomEvent("mainMenu_workshopShowcase");
                SteamManager.ShowWorkshop();
            }
        }
    }

    private void RandomizeList() {
        if(workshopThumbnailList == null || workshopThumbnailList.Count == 0) {
            return;
        }

        // Fifty swaps of slot 0 with a random slot shuffle the order; the empty case returns above
        // because Range would then have no valid index to give.
        for (int i = 0; i < 50; i++) {
            int rnd = UnityEngine.Random.Range(0, workshopThumbnailList.Count);

            Texture2D tempGO = workshopThumbnailList[0];
            workshopThumbnailList[0] = workshopThumbnailList[rnd];
            workshopThumbnailList[rnd] = tempGO;
        }
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        // Once a download has succeeded the textures are reused and only the layout is rebuilt.
        if (alreadyDownloaded) {
            PrintThumbnails();
        } else {
            StartCoroutine(WorkshopShowcase_Download());
        }
    }

    private System.Collections.IEnumerator WorkshopShowcase_Download() {
        string url = "http://steamcommunity.com/sharedfiles/filedetails/?id=1314094214";
        Debug.Log("Downloading Workshop Showcase...");

        WWW www = new WWW(url);
        // Wait while the request is being processed
        yield return www;
        // The list is reset before the error check, so a failed request leaves it empty with
        // alreadyDownloaded still false, and the next Show tries again.
        workshopThumbnailList = new List<Texture2D>();

        // Handle errors
        if (null != www.error) {
            Debug.Log("Could not contact Steam Workshop Showcase");
            yield break;
        } else {
            Debug.Log("Steam Workshop Showcase downloaded");
            alreadyDownloaded = true;
            string htmlCode = www.text;

            int cycleProtection = 0;
            // At most 100 images are read; each pass cuts the HTML past the next preview image tag
            // and its src attribute and takes the text up to the closing quote as the URL.
            while (htmlCode.IndexOf("<img class=\"workshopItemPreviewImage") != -1 && cycleProtection < 100) {
                cycleProtection++;
                string textToFind = "<img class=\"workshopItemPreviewImage";
                htmlCode = htmlCode.Substring(htmlCode.IndexOf(textToFind) + textToFind.Length);

                textToFind = "src=\"";
                htmlCode = htmlCode.Substring(htmlCode.IndexOf(textToFind) + textToFind.Length);
                string imageUrl = htmlCode.Substring(0, htmlCode.IndexOf("\""));

                Texture2D img = new Texture2D(1, 1, TextureFormat.ARGB32, true);
                WWW wwwImage = new WWW(imageUrl);
                yield return wwwImage;
                if (wwwImage.error == null) {
                    wwwImage.LoadImageIntoTexture(img);
                }
                // A failed image download still adds the blank 1x1 texture, keeping one entry per
                // tag found.
                workshopThumbnailList.Add(img);
            }

            Debug.Log("Workshop showcase amount: " + workshopThumbnailList.Count);
            RandomizeList();
            // If the window was hidden during the download nothing is built now; the next Show
            // prints from the stored list.
            if(gameObject.activeSelf) {
                PrintThumbnails();
            }
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }


    public static void Hide() {
        instance.Hide_Instance();
    }
    public static void Show() {
        instance.Show_Instance();
    }
}
