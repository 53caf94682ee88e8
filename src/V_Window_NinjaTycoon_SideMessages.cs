/*
 * Shows a side panel that lists the game's side messages as clickable rows and keeps it in step
 * with the add and remove events of NinjaTycoon.SideMessages. A static Init builds the window once
 * from a prefab, and Setup records the instance and leaves it hidden. Show_Instance clears old
 * rows, subscribes to the events and replays the current singleList through the same add handler.
 * Each add clones a hidden template row, and each add or remove restacks the rows 32 units apart.
 * Hide_Instance deactivates the panel and unsubscribes through the stored ClearEventCallbacks
 * action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class V_Window_NinjaTycoon_SideMessages : MonoBehaviour {

    /// <summary>
    /// Holds this class's full name, read by reflection in the static constructor, and serves both
    /// to resolve the Type and to build the prefab path "V_Window/pf" plus that name.
    /// </summary>
    private static readonly string windowTypeName;

    /// <summary>
    /// Assigned in Setup, and Init treats null here as "window not built yet".
    /// </summary>
    [SerializeField] private static V_Window_NinjaTycoon_SideMessages instance;

    /// <summary>
    /// Rows in display order, where index i sits at y = -32 * i.
    /// </summary>
    private List<Transform> transformList;
    /// <summary>
    /// Lets RemoveSingle find the row that belongs to a given message.
    /// </summary>
    private Dictionary<NinjaTycoon.SideMessages.Single, Transform> singleTransformDic;
    /// <summary>
    /// Holds the unsubscribe step for the current Show, and the empty action whenever the panel is
    /// not subscribed.
    /// </summary>
    private Action ClearEventCallbacks;





    static V_Window_NinjaTycoon_SideMessages()
    {
        windowTypeName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString();
    }

    public static V_Window_NinjaTycoon_SideMessages GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            Type windowType = Type.GetType(windowTypeName);
            // The prefab is placed under UICanvas.uiContainer, and Setup is then invoked on its
            // component of this type, which sets instance.
            Transform findWindowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            windowType.GetMethod("Setup").Invoke(findWindowTransform.GetComponent(windowType), null);
        }
    }

    private void Awake()
    {
        this.Setup();
    }

    public void Setup() {
        instance = this;
        // Resets the placement carried by the prefab so the panel sits exactly on its anchors.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Action _ActionUpdateLanguage = new Action(() =>
        {
        });
        _ActionUpdateLanguage();
        Localization.onChangeLanguage += _ActionUpdateLanguage;

        transformList = new List<Transform>();
        singleTransformDic = new Dictionary<NinjaTycoon.SideMessages.Single, Transform>();

        ClearEventCallbacks = MyUtils.EmptyAction;

        // Setup leaves the panel hidden, so nothing appears until Show is called.
        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    private void Start()
    {
        InputHandler.onChangeInput += this.OnChangeInput;
        this.OnChangeInput();
    }


    public void Show_Instance()
    {
        gameObject.SetActive(true);
        Transform container = transform.Find("container");
        Transform copy = container.Find("copy");
        copy.gameObject.SetActive(false);
        // Destroys every row from a previous Show but keeps the inactive template, so the rebuild
        // starts empty.
        MyUtils.DestroyChildren(container, new string[] { "copy" });
        transformList.Clear();
        singleTransformDic.Clear();

        // Any earlier subscription is dropped first so each handler fires once per event; Hide
        // unsubscribes through ClearEventCallbacks.
        NinjaTycoon.SideMessages.OnSingleAdded -= SideMessages_OnSingleAdded;
        NinjaTycoon.SideMessages.OnSingleRemoved -= SideMessages_OnSingleRemoved;
        NinjaTycoon.SideMessages.OnSingleAdded += SideMessages_OnSingleAdded;
        NinjaTycoon.SideMessages.OnSingleRemoved += SideMessages_OnSingleRemoved;
        ClearEventCallbacks = () => {
            NinjaTycoon.SideMessages.OnSingleAdded -= SideMessages_OnSingleAdded;
            NinjaTycoon.SideMessages.OnSingleRemoved -= SideMessages_OnSingleRemoved;
        };

        // Replays the messages that already exist so the panel matches singleList, and they stack
        // in the same order.
        foreach (NinjaTycoon.SideMessages.Single single in NinjaTycoon.SideMessages.singleList)
        {
            SideMessages_OnSingleAdded(single, EventArgs.Empty);
        }
    }

    private void SideMessages_OnSingleAdded(object sender, EventArgs e) {
        AddSingle(sender as NinjaTycoon.SideMessages.Single);
        RepositionTransforms();
    }

    private void SideMessages_OnSingleRemoved(object sender, EventArgs e) {
        RemoveSingle(sender as NinjaTycoon.SideMessages.Single);
        RepositionTransforms();
    }

    private void AddSingle(NinjaTycoon.SideMessages.Single single) {
        Transform container = transform.Find("container");
        Transform copy = container.Find("copy");

        // Each new row goes below the existing ones: with two rows already listed, the third lands
        // at y = -64.
        Transform shopItemTransform = MyUtils.CloneTransform(copy, container, "single", new Vector2(0, -32 * transformList.Count), false);
        shopItemTransform.gameObject.SetActive(true);

        Transform textContainer = shopItemTransform.Find("textContainer");
        textContainer.gameObject.SetActive(true);
        // The unique timer name lets hovering cancel only this row's three-second auto-hide of its
        // label.
        String randomName = MyUtils.GetIdStringLong();
        FunctionTimer.Create(() => {
            textContainer.gameObject.SetActive(false);
        }, 3.0f, randomName);
        Text text = textContainer.Find("text").GetComponent<Text>();
        text.text = single.text;
        float preferredWidth = textContainer.Find("text").GetComponent<Text>().preferredWidth;
        float prefferedY = textContainer.Find("textBackground").GetComponent<RectTransform>().sizeDelta.y;
        // The label background grows to the text width plus 15 (text 100 wide gives 115), keeping
        // its height.
        textContainer.Find("textBackground").GetComponent<RectTransform>().sizeDelta = new Vector2(preferredWidth + 15f, prefferedY);

        shopItemTransform.GetComponent<Button_UI>().ClickFunc = () =>
        {
            single.Click();
        };
        shopItemTransform.GetComponent<Button_UI>().MouseRightClickFunc = () =>
        {
            single.DestroySelf();
        };
        // Hovering reopens the label and stops the pending auto-hide, so the label stays until the
        // pointer leaves.
        shopItemTransform.GetComponent<Button_UI>().MouseOverOnceFunc = () =>
        {
            textContainer.gameObject.SetActive(true);
            FunctionTimer.StopFirstTimerWithName(randomName);
        };
        shopItemTransform.GetComponent<Button_UI>().MouseOutOnceFunc = () =>
        {
            textContainer.gameObject.SetActive(false);
        };

        this.transformList.Add(shopItemTransform);
        this.singleTransformDic[single] = shopItemTransform;
    }

    private void RemoveSingle(NinjaTycoon.SideMessages.Single single) {

        // The message must have been added through AddSingle; otherwise the dictionary indexer
        // throws.
        Transform singleTransform = this.singleTransformDic[single];

        this.transformList.Remove(singleTransform);

        Destroy(singleTransform.gameObject);

    }

    /// <summary>
    /// Restacks after any change so gaps close: removing the first of three rows moves the others
    /// to 0 and -32.
    /// </summary>
    private void RepositionTransforms() {
        for (int i = 0; i < this.transformList.Count; i++)
        {
            Transform singleTransform = this.transformList[i];
            singleTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -32 * i);
        }
    }

    public void Hide_Instance()
    {
        gameObject.SetActive(false);
        ClearEventCallbacks();
        // Resetting to the empty action means a later Hide has nothing left to undo.
        ClearEventCallbacks = MyUtils.EmptyAction;
    }




    /// <summary>
    /// Init guarantees an instance exists, so Show and Hide can be called before the window is
    /// built.
    /// </summary>
    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}
