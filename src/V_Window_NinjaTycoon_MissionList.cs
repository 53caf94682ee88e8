/*
 * Builds and maintains an on-screen list of active missions, one row per mission, cloned from a
 * hidden template row. Each row shows outcome odds, a progress bar, reward text and ninja
 * portraits. The window is a lazily created singleton: Init instantiates a prefab found by the
 * class name and runs Setup through reflection, and Setup leaves the window hidden. Show_Instance
 * subscribes to mission start and finish events and replays the missions already active, so rows
 * appear for both existing and new missions. A finished mission's row is destroyed and the
 * remaining rows are restacked 62 units apart, while the container's vertical offset follows the
 * ninja list's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeMonkey.MonoBehaviours;
using CodeMonkey.Utils;
using static NinjaTycoon;
using Resource = NinjaTycoon.Resource;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_MissionList : MonoBehaviour {

	/// <summary>
	/// The same name builds the prefab path and resolves the Type whose Setup is invoked in Init.
	/// </summary>
	private static readonly string windowTypeName = typeof(V_Window_NinjaTycoon_MissionList).ToString();
		
	/// <summary>
	/// Assigned in Setup; Init only creates a window while this is still null.
	/// </summary>
	private static V_Window_NinjaTycoon_MissionList instance;

	private Transform copy;
	private Transform container;
	/// <summary>
	/// Lets RemoveMission find a mission's row; transformList holds the rows in display order for
	/// positioning.
	/// </summary>
	private Dictionary<Mission, Transform> dicMissionTransform;
	private List<Transform> transformList;
		
	
	public static V_Window_NinjaTycoon_MissionList GetInstance () {
		Init();
		return instance;
	}

	private static void Init () {
		if (instance == null) {
			Type t = System.Type.GetType(windowTypeName);
			// The prefab path is "V_Window/pf" plus the class name, and the clone is parented
			// under the UI canvas container.
			Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf"+windowTypeName), UICanvas.uiContainer).transform;
			// Awake also runs Setup when the clone is instantiated, and each run reassigns
			// instance and recreates both collections.
			t.GetMethod("Setup").Invoke(windowTransform.GetComponent(t), null);
		}
	}

	private void Awake() {
		Setup();
	}

	public void Setup () {
		instance = this;
		// Zero position and size delta make the rect match its anchor area.
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		Action SetupLang = () => {
		};
		SetupLang();
		Localization.onChangeLanguage += SetupLang;

		container = transform.Find("container");
		copy = container.Find("copy");
		// The template stays hidden; each clone is activated on its own.
		copy.gameObject.SetActive (false);
		
		transformList = new List<Transform>();
		dicMissionTransform = new Dictionary<Mission, Transform>();
		// The window stays inactive until Show is called.
		Hide_Instance();
	}

	private void OnChangeInput() {
		
	}

	private void Start() {
		InputHandler.onChangeInput += OnChangeInput;
		OnChangeInput();
		
		// Scaling to zero hides the window during a raid without deactivating its GameObject, and
		// raid end restores full scale.
		Raid.OnRaidStart += (sender, e) => { transform.localScale = Vector3.zero; };
		Raid.OnRaidEnd += (sender, e) => { transform.localScale = Vector3.one; };
	}

	public void Show_Instance () {
		gameObject.SetActive(true);
		
		// The offset is 20 per ninja beyond the first, so 3 ninjas give 40 and a container y of
		// -145.
		RefreshContainerPosition((V_Window_NinjaTycoon_NinjaList.GetInstance().GetListCount() - 1) * 20f);
		V_Window_NinjaTycoon_NinjaList.GetInstance().OnListSizeChanged += (object sender, EventArgs e) => {
			V_Window_NinjaTycoon_NinjaList.OnListSizeChangedEventArgs arg = e as V_Window_NinjaTycoon_NinjaList.OnListSizeChangedEventArgs;
			// This handler uses listCount itself rather than listCount - 1, unlike the initial
			// call.
			RefreshContainerPosition(arg.listCount * 20f);
		};
		
		Mission.OnNewMission += OnNewMission;
		Mission.OnFinishedMission += OnFinishedMission;
		// Each mission is passed as the sender because OnNewMission reads the mission from sender.
		foreach (Mission mission in Mission.activeMissionList) {
			OnNewMission(mission, EventArgs.Empty);
		}
	}

	private void AddMission(Mission mission) {
		// Each new row goes below the existing rows, 62 units apart, so with two rows already
		// present the new one sits at y -124.
		Transform missionTransform = MyUtils.CloneTransform(copy, container, "mission", new Vector2(0, -62 * transformList.Count), false);
		dicMissionTransform[mission] = missionTransform;
		missionTransform.gameObject.SetActive(true);

		//	Mission Outcome
		MissionInfo.Outcome outcome = mission.GetOutcome();
		string outcomeText = string.Empty;
		// The success percentage is always shown; the other three values are appended only when
		// above zero, each in its own rich-text colour tag.
		outcomeText = "<color=#" + MyUtils.GetStringFromColor(MissionInfo.Outcome.successColor) + ">" + MyUtils.GetPercentString(outcome.success, true) + "</color>";
		if (outcome.successInjury > 0f) outcomeText += " <color=#" + MyUtils.GetStringFromColor(MissionInfo.Outcome.successInjuryColor) + ">" + MyUtils.GetPercentString(outcome.successInjury, true) + "</color>";
		if (outcome.injured > 0f) outcomeText += " <color=#" + MyUtils.GetStringFromColor(MissionInfo.Outcome.injuredColor) + ">" + MyUtils.GetPercentString(outcome.injured, true) + "</color>";
		if (outcome.death > 0f) outcomeText += " <color=#" + MyUtils.GetStringFromColor(MissionInfo.Outcome.deathColor) + ">" + MyUtils.GetPercentString(outcome.death, true) + "</color>";

		missionTransform.Find("outcome").GetComponent<Text>().text = outcomeText;

		//	Progress Bar
		Vector3 barScale = new Vector3(0f, 1, 1);
		Transform barInTransform = missionTransform.Find("progressBar").Find("barIn");
		barInTransform.localScale = barScale;
		// barScale is captured by this closure, so each progress event rewrites only x, the
		// horizontal fill taken from GetProgress.
		Action OnProgressChange = () => {
			barScale.x = mission.GetProgress();
			barInTransform.localScale = barScale;
		};
		OnProgressChange();
		mission.OnProgressChange += (object sender, EventArgs e) => { OnProgressChange(); };

		//	Mission Complete
		Action OnComplete = () => {
			// A FunctionPeriodic toggles the "complete" marker every 0.4 seconds until the mission
			// raises OnFinished.
			bool completeVis = true;
			missionTransform.Find("complete").gameObject.SetActive(completeVis);
			FunctionPeriodic blink = FunctionPeriodic.Create(() => {
				completeVis = !completeVis;
				missionTransform.Find("complete").gameObject.SetActive(completeVis);
			}, .4f, "NinjaTycoon_MissionList");
			mission.OnFinished += (object sender, EventArgs e) => { blink.DestroySelf(); };
			missionTransform.Find("progressBar").Find("barIn").GetComponent<Image>().color = MyUtils.GetColorFromString("008BFF");
			missionTransform.GetComponent<Button_UI>().ClickFunc = () => {
				mission.ShowResult();
			};
			missionTransform.GetComponent<Button_UI>().SetHoverBehaviourType(Button_UI.HoverBehaviour.Change_SetActive);
		};
		mission.OnComplete += (object sender, EventArgs e) => { OnComplete(); };
		// A mission that is already complete when its row is built, such as one replayed from
		// Show_Instance, still gets the complete state.
		if (mission.IsComplete()) OnComplete();
		
		//	Reward
		Transform rewardTransform = missionTransform.Find("reward");
		MyUtils.DestroyChildren(rewardTransform);
		UI_TextComplex uiText = Resource.CreateTextComplex(rewardTransform, Vector2.zero, 11, mission.GetMissionInfo().reward.GetComplexText(), SpriteHolder.instance.f_Milibus_Bold);
		// Shifting left by the text's total width aligns its right edge with the reward anchor.
		uiText.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(-uiText.GetTotalWidth(), 0f);
		uiText.AddTextOutline(MyUtils.GetColorFromString_Alpha("00000080"), 1f);
		
		//	Ninja List
		Action OnChangeNinjaList = () => {
		};
		List<Ninja> ninjaList = mission.GetNinjaList();
		Transform ninjaContainer = missionTransform.Find("ninjaContainer");
		Transform ninjaCopy = ninjaContainer.Find("ninjaCopy");
		ninjaCopy.gameObject.SetActive(false);
		for (int i = 0; i < ninjaList.Count; i++) {
			Ninja ninja = ninjaList[i];
			// Portraits sit 81 units apart, and each one displays the render texture of its
			// ninja's unit camera.
			Transform ninjaTransform = MyUtils.CloneTransform(ninjaCopy, ninjaContainer, "ninja", new Vector2(81*i, 0), false);
			ninjaTransform.gameObject.SetActive(true);
			V_Object vObj = ninja.iNinja.GetLogicNinja().GetParentObject();
			V_ObjectLogic_UnitCamera logic = vObj.GetLogic<V_ObjectLogic_UnitCamera>();
			ninjaTransform.Find("image").GetComponent<RawImage>().texture = logic.renderTexture;
		}
		
		ComponentActions.AddComponent(missionTransform.gameObject, OnChangeNinjaList);
		
		transformList.Add(missionTransform);
	}

	private void RemoveMission(Mission mission) {
		// The indexer throws if the mission has no row.
		Transform missionTransform = dicMissionTransform[mission];
		transformList.Remove(missionTransform);
		dicMissionTransform.Remove(mission);
		Destroy(missionTransform.gameObject);
	}

	private void RefreshTransformPositions() {
		for (int i = 0; i < transformList.Count; i++) {
			Transform missionTransform = transformList[i];
			// Restacks the rows after a removal so that no gap is left.
			missionTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -62 * i);
		}
	}

	private void RefreshContainerPosition (float offsetY) {
		float x = -303.5f;
		// The container moves further left while the reinforcements window is visible; y is -105
		// minus the offset.
		if (V_Window_NinjaTycoon_Reinforcements.IsVisible()) x = -345f;
		container.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, -105 - offsetY);
	}

	private void OnNewMission(object sender, EventArgs e) {
		Mission mission = sender as Mission;

		AddMission(mission);
	}
	
	private void OnFinishedMission(object sender, EventArgs e) {
		Mission mission = sender as Mission;

		RemoveMission(mission);
		RefreshTransformPositions();
	}

	public static int GetMissionTransformAmount () {
		// GetInstance creates the window first if it does not exist yet.
		return GetInstance().transformList.Count;
	}

	public void Hide_Instance () {
		gameObject.SetActive(false);
	}
	
	public static void Show() {
		// Init runs first, so Show and Hide work before the window has been created.
		Init();
		instance.Show_Instance();
	}

	public static void Hide() {
		Init();
		instance.Hide_Instance();
	}
}
