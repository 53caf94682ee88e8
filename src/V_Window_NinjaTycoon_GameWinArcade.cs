/*
 * Runs the arcade-mode victory screen as a single shared window: Init loads the prefab, attaches
 * it to UICanvas.uiContainer and calls Setup through reflection, and Setup registers the instance
 * and hides it. Show_Instance plays a white flash that triggers confetti and the ribbon, plays
 * sounds, and streams rendered ninjas across the container from right to left. It fills localized
 * labels with GameStats values and the arcade score from MapLevel, then passes that score to
 * GameState_Stats.ReplaceStatsIfBetter. Objects created during a show register cleanup in
 * OnHideInstanceFunc, which Hide_Instance runs once and resets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

public class V_Window_NinjaTycoon_GameWinArcade : MonoBehaviour
{

   /// <summary>
   /// The runtime class name gives the prefab path "V_Window/pfV_Window_NinjaTycoon_GameWinArcade"
   /// and is the key Init passes to Type.GetType.
   /// </summary>
   private static readonly string windowTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();
   /// <summary>
   /// Set by Setup; Init only instantiates the prefab while this is null.
   /// </summary>
   private static V_Window_NinjaTycoon_GameWinArcade instance;

   /// <summary>
   /// Cleanup chain that Show_Instance adds to; Hide_Instance runs it and resets it to
   /// MyUtils.EmptyAction.
   /// </summary>
   private System.Action OnHideInstanceFunc = MyUtils.EmptyAction;
   public Window_Confetti windowConfetti;

   #region Open_Close
   /// <summary>
   /// Returns the shared window, creating it on first access.
   /// </summary>
   public static V_Window_NinjaTycoon_GameWinArcade GetInstance()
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
         // Setup assigns instance, which the callers of Init use immediately afterwards.
         windowType.GetMethod("Setup").Invoke(windowInstance.GetComponent(windowType), null);
      }
   }

   /// <summary>
   /// A window woken by Unity outside Init still registers itself as instance.
   /// </summary>
   private void Awake() { Setup(); }
   public void Setup()
   {
      instance = this;

      // Zero anchoredPosition and sizeDelta make the rect cover exactly the area between its
      // anchors.
      GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
      GetComponent<RectTransform>().sizeDelta = Vector2.zero;

      //languages
      Action OnChangeLanguage = () => {

      };
      // The handler is empty, so this call and the subscription have no visible effect.
      OnChangeLanguage();
      Localization.onChangeLanguage += OnChangeLanguage;

      //buttons
      transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;

      // Leaves a newly set-up window inactive until a show.
      Hide_Instance();
   }

   private void OnChangeInput()
   {
   }

   private void Start()
   {
      InputHandler.onChangeInput += OnChangeInput;
      // Called once directly, since the subscription only reacts to later input changes; the body
      // is empty.
      OnChangeInput();
   }

   public void Show_Instance()
   {
      gameObject.SetActive(true);

      // The hidden "copy" child is the template for each ninja card; DestroyChildren removes every
      // other child, clearing cards from a previous show.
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
      // Shuffled once per show, then walked in order with wrap-around. With 9 poses, the 10th
      // ninja reuses index 0.
      MyUtils.ShuffleArray(victoryAnimArr, 20);

      Action onFlashFunc = MyUtils.EmptyAction;
      
      int ninjaIndex = 0;
      List<Ninja> ninjaList = new List<Ninja>(Ninja.instanceList);
      // Keeps the list non-empty, so the modulo by ninjaList.Count in spawnNinja is never by zero.
      if (ninjaList.Count == 0) ninjaList.Add(Ninja.GetNewNinja());  ///Generate dummy ninja for showing on creds
      ninjaList.Reverse();  ///only so it looks like the first members are the last to spawn
      float ninjaMoveTime = 10f;
      // Picks ninjas cyclically; for 3 ninjas, the order is 0, 1, 2, 0, and so on.
      Action spawnNinja = () => {
         Ninja ninja = ninjaList[ninjaIndex];
         ninjaIndex = (ninjaIndex + 1) % ninjaList.Count;

         Vector2 ninjaSpawnerPosition = new Vector2(1030f, 0f);
         Vector2 finalPosition = new Vector2(-1030f, 0);

         Transform copyNinja = MyUtils.CloneTransform(copy, container, "ninja", ninjaSpawnerPosition);
         // Linear travel from x=1030 to x=-1030 in 10 seconds (206 units per second). With a spawn
         // every 1.5 seconds, cards are 309 units apart and about 7 are visible at once.
         LeanTween.value(copyNinja.gameObject, ninjaSpawnerPosition.x, finalPosition.x, ninjaMoveTime).setOnUpdate((float _f) => {
            copyNinja.GetComponent<RectTransform>().anchoredPosition = new Vector2(_f, finalPosition.y);
         }).setEase(LeanTweenType.linear);
         copyNinja.gameObject.SetActive(true);

         V_Object ninjaObject = Ninja.CreateNinjaCameraObject(ninja);

         ninjaObject.GetLogic<V_IObjectTransform>().GetTransform().Find("Shadow").localPosition = new Vector3(0, -4.4f);

         V_AnimationSystem.V_UnitAnimation ninjaAnimation = ninjaObject.GetLogic<V_AnimationSystem.V_UnitAnimation>();

         var victoryAnim = victoryAnimArr[victoryAnimArrIndex];
         victoryAnimArrIndex = (victoryAnimArrIndex + 1) % victoryAnimArr.Length;

         // The idle pose is forced before the material change and before the victory pose.
         ninjaAnimation.PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"));

         //Play animation materialized with effect
         V_IObjectTransformBody ninjaBody = ninjaObject.GetLogic<V_IObjectTransformBody>();
         // One Material reference is switched to the black solid-color shader and then back to the
         // white default shader before the victory pose.
         Material mat = ninjaBody.GetBodyMaterial();
         mat.shader = NinjaTycoonInspectorContainer.i.sh_EndlessSpritesSolidColor;
         mat.color = new Color(0, 0, 0, 1);
         ninjaBody.SetBodyMaterial(mat);

         mat.shader = NinjaTycoonInspectorContainer.i.sh_EndlessSpritesDefault;
         mat.color = new Color(1, 1, 1, 1);
         ninjaBody.SetBodyMaterial(mat);

         ninjaAnimation.PlayAnimForced(victoryAnim, 1);

         // The camera renders into a 512x512 texture, offset by (0, 1.2) from the ninja's
         // transform.
         V_ObjectLogic_UnitCamera ninjaCamera = new V_ObjectLogic_UnitCamera(ninjaObject, ninjaObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), ninjaObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, 1.2f), 12f, 512, 512);

         ninjaObject.AddRelatedObject(ninjaCamera);

         // The RawImage shows the camera's render texture, so the portrait travels with the card.
         copyNinja.Find("image").GetComponent<RawImage>().texture = ninjaCamera.renderTexture;
         copyNinja.Find("image").gameObject.SetActive(true);

         //Register callback to destroy ninja render rexture and game object
         OnHideInstanceFunc += ninjaObject.DestroySelf;
         //Destroy it once it has crossed the screen
         FunctionTimer.Create(() => {
            // Unregistering before destroying keeps a later hide from destroying the object again.
            // The 10-second timer matches the tween, so this runs as the card reaches x=-1030.
            OnHideInstanceFunc -= ninjaObject.DestroySelf;
            ninjaObject.DestroySelf();
         }, ninjaMoveTime);
      };
      
      transform.Find("backgroundRibbon").GetComponent<Image>().color = MyUtils.GetColorFromString("3AAB5BFF");
      // Upper-case localized Success text for the ribbon.
      transform.Find("result").GetComponent<Text>().text = Localization.GetString(Localization.Key.Success).ToUpper();
      transform.Find("thankYou").GetComponent<Text>().text = $"{Localization.GetString(Localization.Key.ThankYouForPlaying)}\n{Localization.GetString(Localization.Key.IHopeYouEnjoyedIt)}";

      //Activate confetti effect when screen flashes
      onFlashFunc += () => {
         windowConfetti.Show_Instance();
         // Registered when the flash fires, so the next hide closes the confetti.
         OnHideInstanceFunc += windowConfetti.Hide_Instance;
      };

      //Bring on the ribbon with a little delay so the player can take in the big picture a moment before focusing on the details.
      transform.Find("backgroundRibbon").gameObject.SetActive(false);
      // Hidden until the flash actions show them again.
      transform.Find("result").gameObject.SetActive(false);
      onFlashFunc += () => {
         transform.Find("backgroundRibbon").gameObject.SetActive(true);
         transform.Find("result").gameObject.SetActive(true);
         // The bubble tweens start 0.05 seconds after the ribbon and result become active.
         FunctionTimer.Create(() => {
            MyUtils.LeanTweenBubble(transform.Find("backgroundRibbon"));
            MyUtils.LeanTweenBubble(transform.Find("result"));
         }, .05f);
      };

      // Starts the flash fully transparent, ahead of the scheduled fade.
      transform.Find("flash").GetComponent<Image>().color = new Color(1, 1, 1, 0);
      
      FunctionTimer.Create(() => {
         // Fades the flash from alpha 1 to 0 over .3033 seconds, then runs the confetti and ribbon
         // actions gathered in onFlashFunc.
         MyUtils.CreateImageAlphaAnimation(transform.Find("flash").GetComponent<Image>(), Color.white, 1f, 0f, .3033f);
         onFlashFunc();
      }, 0);

      //sound + confetti
      FunctionTimer.Create(() => Sound_Manager.PlaySound(Sound_Manager.Sound.UI_Confetti), .05f);
      // The victory sound plays at once; the confetti sound is delayed by 0.05 seconds.
      Sound_Manager.PlaySound(Sound_Manager.Sound.Raid_Victory);

      //Spawn ninjas from right
      spawnNinja();
      // After the immediate first spawn, a new ninja follows every 1.5 seconds.
      FunctionPeriodic.Create(() => {
         spawnNinja();
      }, 1.5f); 

      //main menu button
      transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Loader.LoadMainMenu;
      // The click now loads the main menu instead of the Hide_Instance set in Setup. The button
      // waits 3 seconds, then eases from y=-520 to y=-420 over 1 second.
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

      // The "monthsSurvived" row is labelled with the localized ArcadeScore string.
      info.Find("monthsSurvivedLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.ArcadeScore);
      
      // Stat values are turned into text by concatenating them with an empty string.
      info.Find("ninjasRecruited").GetComponent<Text>().text = "" + GameStats.ninjasRecruited;
      info.Find("workersHired").GetComponent<Text>().text = "" + GameStats.workersHired;
      info.Find("missionsCompleted").GetComponent<Text>().text = "" + GameStats.missionsCompleted;
      info.Find("missionsSuccess").GetComponent<Text>().text = "" + GameStats.missionsSuccess;
      info.Find("missionsFailed").GetComponent<Text>().text = "" + GameStats.missionsFailed;
      info.Find("raidsSurvived").GetComponent<Text>().text = "" + GameStats.raidsSurvived;
      info.Find("raidersKilled").GetComponent<Text>().text = "" + GameStats.raidersKilled;

      // Shows the value returned by MapLevel.GetArcadeScore.
      info.Find("monthsSurvived").GetComponent<Text>().text = "" + MapLevel.GetArcadeScore();

      // Sends the same score to ReplaceStatsIfBetter under N_BestArcadeTimeSurvived, on every show
      // of this window.
      GameState_Stats.ReplaceStatsIfBetter(GameState_Stats.Type.N_BestArcadeTimeSurvived, MapLevel.GetArcadeScore());
   }
   /// <summary>
   /// Hides the window, runs each registered cleanup action once, then starts a new empty chain.
   /// </summary>
   public void Hide_Instance()
   {
      gameObject.SetActive(false);
      OnHideInstanceFunc();
      OnHideInstanceFunc = MyUtils.EmptyAction;
   }
   /// <summary>
   /// Makes sure the window exists, then shows it.
   /// </summary>
   public static void Show()
   {
      Init();
      instance.Show_Instance();
   }
   /// <summary>
   /// Also creates the window if none exists yet, then hides it.
   /// </summary>
   public static void Hide()
   {
      Init();
      instance.Hide_Instance();
   }
   #endregion

}
