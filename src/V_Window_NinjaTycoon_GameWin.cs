/*
 * Runs the end-of-game victory screen as a single shared window: Init loads the prefab from
 * resources, places it under UICanvas.uiContainer and calls Setup through reflection, and Setup
 * registers the instance and hides it. Show_Instance then runs a white flash that triggers
 * confetti and the ribbon, plays sounds, and sends rendered ninjas across the container from right
 * to left every 1.5 seconds. It also fills in localized stat labels and the GameStats values.
 * Per-ninja objects and the confetti register cleanup in OnHideInstanceFunc, which Hide_Instance
 * runs once and then resets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

public class V_Window_NinjaTycoon_GameWin : MonoBehaviour
{

   /// <summary>
   /// The runtime class name serves both as the prefab path suffix,
   /// "V_Window/pfV_Window_NinjaTycoon_GameWin", and as the Type.GetType key in Init.
   /// </summary>
   private static readonly string windowTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();
   /// <summary>
   /// Assigned by Setup; Init creates the window only while this is null.
   /// </summary>
   private static V_Window_NinjaTycoon_GameWin instance;

   /// <summary>
   /// Cleanup chain built up during a show; Hide_Instance invokes it and resets it to
   /// MyUtils.EmptyAction, so each show starts a fresh chain.
   /// </summary>
   private System.Action OnHideInstanceFunc = MyUtils.EmptyAction;
   public Window_Confetti windowConfetti;

   #region Open_Close
   /// <summary>
   /// Returns the shared window, creating it first if no instance has been registered.
   /// </summary>
   public static V_Window_NinjaTycoon_GameWin GetInstance()
   {
      Init();
      return instance;
   }
   private static void Init()
   {
      if (instance == null)
      {
         var windowType = Type.GetType(windowTypeName);
         Transform windowInstance = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
         // The reflective Setup call assigns instance, which GetInstance, Show and Hide
         // dereference right after Init.
         windowType.GetMethod("Setup").Invoke(windowInstance.GetComponent(windowType), null);
      }
   }

   /// <summary>
   /// A window that Unity wakes without going through Init still registers itself here.
   /// </summary>
   private void Awake() { Setup(); }
   public void Setup()
   {
      instance = this;

      // With zero anchoredPosition and sizeDelta, the rect exactly covers the area between its
      // anchors.
      GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
      GetComponent<RectTransform>().sizeDelta = Vector2.zero;

      //languages
      Action OnChangeLanguage = () => {

      };
      // The handler is empty, so running it now and subscribing it has no visible effect.
      OnChangeLanguage();
      Localization.onChangeLanguage += OnChangeLanguage;

      //buttons
      transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;

      // Ending Setup with a hide leaves a new window inactive until Show_Instance is called.
      Hide_Instance();
   }

   private void OnChangeInput()
   {
   }

   private void Start()
   {
      InputHandler.onChangeInput += OnChangeInput;
      // Called once directly because the subscription only fires on later input changes; the
      // handler body is empty.
      OnChangeInput();
   }

   public void Show_Instance()
   {
      gameObject.SetActive(true);

      // "copy" is the template for each moving ninja card; it stays hidden, and DestroyChildren
      // removes every other child, such as cards from an earlier show.
      Transform container = transform.Find("container");
      Transform copy = container.Find("copy");
      copy.gameObject.SetActive(false);
      MyUtils.DestroyChildren(container, new[] { "copy" });

      int victoryAnimArrIndex = 0;
      V_AnimationSystem.UnitAnim[] victoryAnimArr = {
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_1"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_2"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_3"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_4"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_5"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_7"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_8"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("Victory_9"),
         V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedDown")
      };
      // The array is shuffled once per show, and spawnNinja takes poses from it in order, wrapping
      // around. With 9 entries, the 10th ninja gets the pose at index 0 again.
      MyUtils.ShuffleArray(victoryAnimArr, 20);

      Action onFlashFunc = MyUtils.EmptyAction;
      
      int ninjaIndex = 0;
      List<Ninja> ninjaList = new List<Ninja>(Ninja.instanceList);
      // Guarantees a non-empty list, so that ninjaIndex % ninjaList.Count inside spawnNinja never
      // divides by zero.
      if (ninjaList.Count == 0) ninjaList.Add(Ninja.GetNewNinja());  ///Generate dummy ninja for showing on creds
      ninjaList.Reverse();  ///only so it looks like the first members are the last to spawn
      float ninjaMoveTime = 10f;
      // Each call takes the next ninja cyclically; with 3 ninjas, the indexes go 0, 1, 2, 0, and
      // so on.
      Action spawnNinja = () => {
         Ninja ninja = ninjaList[ninjaIndex];
         ninjaIndex = (ninjaIndex + 1) % ninjaList.Count;

         Vector2 ninjaSpawnerPosition = new Vector2(1030f, 0f);
         Vector2 finalPosition = new Vector2(-1030f, 0);

         Transform copyNinja = MyUtils.CloneTransform(copy, container, "ninja", ninjaSpawnerPosition);
         // Moves linearly from x=1030 to x=-1030 over 10 seconds, which is 206 units per second.
         // With a spawn every 1.5 seconds, the cards are 309 units apart and about 7 are on screen
         // at once.
         LeanTween.value(copyNinja.gameObject, ninjaSpawnerPosition.x, finalPosition.x, ninjaMoveTime).setOnUpdate((float _f) => {
            copyNinja.GetComponent<RectTransform>().anchoredPosition = new Vector2(_f, finalPosition.y);
         }).setEase(LeanTweenType.linear);
         copyNinja.gameObject.SetActive(true);

         V_Object ninjaObject = Ninja.CreateNinjaCameraObject(ninja);

         ninjaObject.GetLogic<V_IObjectTransform>().GetTransform().Find("Shadow").localPosition = new Vector3(0, -4.4f);

         V_AnimationSystem.V_UnitAnimation ninjaAnimation = ninjaObject.GetLogic<V_AnimationSystem.V_UnitAnimation>();

         var victoryAnim = victoryAnimArr[victoryAnimArrIndex];
         victoryAnimArrIndex = (victoryAnimArrIndex + 1) % victoryAnimArr.Length;

         // Forces the idle pose before the body material is changed and the victory pose is
         // played.
         ninjaAnimation.PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"));

         //Play animation materialized with effect
         V_IObjectTransformBody ninjaBody = ninjaObject.GetLogic<V_IObjectTransformBody>();
         // The same Material reference is set to the solid black shader and then back to the
         // default white shader before the victory pose starts.
         Material mat = ninjaBody.GetBodyMaterial();
         mat.shader = NinjaTycoonInspectorContainer.i.sh_EndlessSpritesSolidColor;
         mat.color = new Color(0, 0, 0, 1);
         ninjaBody.SetBodyMaterial(mat);

         mat.shader = NinjaTycoonInspectorContainer.i.sh_EndlessSpritesDefault;
         mat.color = new Color(1, 1, 1, 1);
         ninjaBody.SetBodyMaterial(mat);

         ninjaAnimation.PlayAnimForced(victoryAnim, 1);

         // Renders the ninja to a 512x512 render texture, with a camera offset of (0, 1.2) from
         // the ninja's transform.
         V_ObjectLogic_UnitCamera ninjaCamera = new V_ObjectLogic_UnitCamera(ninjaObject, ninjaObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), ninjaObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, 1.2f), 12f, 512, 512);

         ninjaObject.AddRelatedObject(ninjaCamera);

         // The card shows the camera's render texture, so the image moves with the tweened card.
         copyNinja.Find("image").GetComponent<RawImage>().texture = ninjaCamera.renderTexture;
         copyNinja.Find("image").gameObject.SetActive(true);

         //Register callback to destroy ninja render rexture and game object
         OnHideInstanceFunc += ninjaObject.DestroySelf;
         //Destroy it once it has crossed the screen
         FunctionTimer.Create(() => {
            // The action is removed first, so that a later Hide_Instance does not destroy an
            // object that is already gone. The 10-second delay matches the tween, so the destroy
            // happens as the card reaches x=-1030.
            OnHideInstanceFunc -= ninjaObject.DestroySelf;
            ninjaObject.DestroySelf();
         }, ninjaMoveTime);
      };
      
      transform.Find("backgroundRibbon").GetComponent<Image>().color = MyUtils.GetColorFromString("3AAB5BFF");
      // The ribbon text is the localized Success string in upper case.
      transform.Find("result").GetComponent<Text>().text = Localization.GetString(Localization.Key.Success).ToUpper();
      transform.Find("thankYou").GetComponent<Text>().text = $"{Localization.GetString(Localization.Key.ThankYouForPlaying)}\n{Localization.GetString(Localization.Key.IHopeYouEnjoyedIt)}";

      //Activate confetti effect when screen flashes
      onFlashFunc += () => {
         windowConfetti.Show_Instance();
         // Registered only once the flash fires, so the confetti is hidden on the next hide.
         OnHideInstanceFunc += windowConfetti.Hide_Instance;
      };

      //Bring on the ribbon with a little delay so the player can take in the big picture a moment before focusing on the details.
      transform.Find("backgroundRibbon").gameObject.SetActive(false);
      // Both stay hidden until onFlashFunc shows them.
      transform.Find("result").gameObject.SetActive(false);
      onFlashFunc += () => {
         transform.Find("backgroundRibbon").gameObject.SetActive(true);
         transform.Find("result").gameObject.SetActive(true);
         // Bubbles the ribbon and result 0.05 seconds after they appear.
         FunctionTimer.Create(() => {
            MyUtils.LeanTweenBubble(transform.Find("backgroundRibbon"));
            MyUtils.LeanTweenBubble(transform.Find("result"));
         }, .05f);
      };

      // The flash starts fully transparent, so nothing shows before the scheduled fade.
      transform.Find("flash").GetComponent<Image>().color = new Color(1, 1, 1, 0);
      
      FunctionTimer.Create(() => {
         // Fades white alpha from 1 to 0 over .3033 seconds, then runs everything added to
         // onFlashFunc: confetti, ribbon and result.
         MyUtils.CreateImageAlphaAnimation(transform.Find("flash").GetComponent<Image>(), Color.white, 1f, 0f, .3033f);
         onFlashFunc();
      }, 0);

      //sound + confetti
      FunctionTimer.Create(() => Sound_Manager.PlaySound(Sound_Manager.Sound.UI_Confetti), .05f);
      // The victory sound plays now, and the confetti sound follows 0.05 seconds later.
      Sound_Manager.PlaySound(Sound_Manager.Sound.Raid_Victory);

      //Spawn ninjas from right
      spawnNinja();
      // One ninja is spawned right away, then one every 1.5 seconds.
      FunctionPeriodic.Create(() => {
         spawnNinja();
      }, 1.5f); 

      //main menu button
      transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Loader.LoadMainMenu;
      // Setup had wired the close button to Hide_Instance; during a show it loads the main menu.
      // After 3 seconds it eases up from y=-520 to y=-420 over 1 second.
      RectTransform closeBtnRectTransform = transform.Find("closeBtn").GetComponent<RectTransform>();
      closeBtnRectTransform.anchoredPosition = new Vector2(0f, -520f);
      LeanTween.value(closeBtnRectTransform.gameObject, -520f, -420f, 1f).setOnUpdate((float _f) => {
         closeBtnRectTransform.anchoredPosition = new Vector2(0f, _f);
      }).setEase(LeanTweenType.easeOutQuart).setDelay(3f);
      
      //info
      Transform info = transform.Find("info");
      info.Find("stats").GetComponent<Text>().text = Localization.GetString(Localization.Key.Stats);
      info.Find("ninjasRecruitedLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.NinjasRecruited);
      info.Find("workersHiredLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.WorkersHired);
      info.Find("missionsCompletedLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.MissionsCompleted);
      info.Find("missionsSuccessLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.MissionsSuccess);
      info.Find("missionsFailedLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.MissionsFailed);
      info.Find("raidsSurvivedLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.RaidsSurvived);
      info.Find("raidersKilledLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.RaidersKilled);

      // Each stat value is turned into display text by concatenating it with an empty string.
      info.Find("ninjasRecruited").GetComponent<Text>().text = "" + GameStats.ninjasRecruited;
      info.Find("workersHired").GetComponent<Text>().text = "" + GameStats.workersHired;
      info.Find("missionsCompleted").GetComponent<Text>().text = "" + GameStats.missionsCompleted;
      info.Find("missionsSuccess").GetComponent<Text>().text = "" + GameStats.missionsSuccess;
      info.Find("missionsFailed").GetComponent<Text>().text = "" + GameStats.missionsFailed;
      info.Find("raidsSurvived").GetComponent<Text>().text = "" + GameStats.raidsSurvived;
      info.Find("raidersKilled").GetComponent<Text>().text = "" + GameStats.raidersKilled;
   }
   /// <summary>
   /// Deactivates the window, runs every registered cleanup action once and resets the chain.
   /// </summary>
   public void Hide_Instance()
   {
      gameObject.SetActive(false);
      OnHideInstanceFunc();
      OnHideInstanceFunc = MyUtils.EmptyAction;
   }
   /// <summary>
   /// Creates the window if needed, then shows it.
   /// </summary>
   public static void Show()
   {
      Init();
      instance.Show_Instance();
   }
   /// <summary>
   /// Hiding also creates the window first if none exists.
   /// </summary>
   public static void Hide()
   {
      Init();
      instance.Hide_Instance();
   }
   #endregion

}
