/*
 * Defines one unit type for the game and editor: animations, body and shadow placement, stats, and
 * three lists (actions, code blocks, conditions) whose members are linked to each other and to the
 * unit's variables through RefreshAllLinks. A definition round-trips through a
 * "#UNITINFO#"-delimited string via Save and the private string constructor, and that round trip
 * also drives Clone and the file helpers. Static lists hold the built-in units, units loaded from
 * the unit folders and workshop units; Init must run before any lookup, and LoadWorkshopUnits
 * replaces the workshop part. Spawn turns a definition into a live V_Object, with hard-wired logic
 * for three built-in names.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitInfo {
	

	/// <summary>
	/// Allowed characters for the unit name field in GetParamInfoList; this set equals the two
	/// below plus a trailing space, so names may contain spaces while the other two sets may not.
	/// </summary>
	public const string VALID_NAME_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_ ";
	public const string VALID_BODYPART_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_";
	public const string VALID_SPRITENAME_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_";

	/// <summary>
	/// Movement order made of a mode and a position list, serialized as the mode's int value and
	/// the position list, joined by "#BEHAVIOUR#".
	/// </summary>
	public class Behaviour {

		public enum Mode {
			HoldPosition,
			Waypoint,
		}

		public Mode mode;
		public List<Vector3> positionList;

		public Behaviour(Mode mode) {
			this.mode = mode;
			positionList = new List<Vector3>();
		}

		/// <summary>
		/// Stores the caller's list reference without copying, so later changes through either
		/// owner are seen by both.
		/// </summary>
		public Behaviour(Mode mode, List<Vector3> positionList) {
			this.mode = mode;
			this.positionList = positionList;
		}

		public Behaviour(Mode mode, Vector3 position) {
			this.mode = mode;
			this.positionList = new List<Vector3> { position };
		}

		/// <summary>
		/// Parses the format written by Save: field 0 is the mode as an integer and field 1 is the
		/// position list; int.Parse throws if field 0 is not numeric.
		/// </summary>
		public Behaviour(string save) {
			string[] saveSplit = MyUtils.SplitString(save, "#BEHAVIOUR#");
			mode = (Mode)int.Parse(saveSplit[0]);
			positionList = MyUtils.Load_List<Vector3>(saveSplit[1], MyUtils.Load_Vector3, "#POSITIONLIST#");
		}

		/// <summary>
		/// The default branch returns the enum's plain text for any value without a localized case,
		/// such as an integer cast outside the two defined modes.
		/// </summary>
		public static string GetModeString(Mode mode) {
			switch (mode) {
				default: return "" + mode;
				case Mode.HoldPosition: return Localization.GetString(Localization.Key.HoldPosition);
				case Mode.Waypoint: return Localization.GetString(Localization.Key.Waypoints);
			}
		}

		public string GetModeString() {
			return GetModeString(mode);
		}

		/// <summary>
		/// Shifts every stored position in place; the Vector2 converts to a Vector3 with z = 0, so
		/// z values are kept, e.g. (1,2,5) + (3,4) gives (4,6,5).
		/// </summary>
		public void OffsetPositionList(Vector2 offset) {
			for (int i = 0; i < positionList.Count; i++) {
				positionList[i] += (Vector3)offset;
			}
		}

		/// <summary>
		/// Copies the list so the clone's positions can be changed without touching this instance;
		/// Vector3 is a struct, so the elements are copied too.
		/// </summary>
		public Behaviour Clone() {
			return new Behaviour(mode, new List<Vector3>(positionList));
		}

		/// <summary>
		/// Like the two-argument constructor, keeps the passed list by reference.
		/// </summary>
		public void SetMode(Mode mode, List<Vector3> positionList) {
			this.mode = mode;
			this.positionList = positionList;
		}

		public override string ToString() {
			return "" + mode;
		}

		/// <summary>
		/// The field order here must match the indices read by the string constructor.
		/// </summary>
		public string Save() {
			string[] saveArray = new string[] {
				(int)mode + "",
				MyUtils.Save_List(positionList, MyUtils.Save_Vector3, "#POSITIONLIST#")
			};
			return string.Join("#BEHAVIOUR#", saveArray);
		}

		public static Behaviour Load(string save) {
			return new Behaviour(save);
		}

	}

	public V_AnimationSystem.UnitAnimType idleAnimType;
	public V_AnimationSystem.UnitAnimType walkAnimType;
	public string name;
	public string nameReadable;
	public Vector2 bodyOffset;
	public Vector2 bodyScale;
	public Vector2 shadowOffset;
	public Vector2 shadowScale;
	public float walkFrameRate;
	public float moveSpeed;
	public int healthAmount;
	public List<UnitAction> actionList;
	public List<UnitActionCodeBlock> codeBlockList;
	public List<UnitActionCondition> conditionList;

	/// <summary>
	/// Folder used to look up per-unit sound files; set by LoadFileParent and Init, and left null
	/// for units built in code, which then use only the shared sounds.
	/// </summary>
	public string unitInfoPath;
	public string textureFilename;
	/// <summary>
	/// Texture, material and icon are built lazily: Spawn fills material and GetIcon builds icon
	/// from it. None of the three is written by Save.
	/// </summary>
	Texture2D texture;
	Material material;
	Sprite icon;

	/// <summary>
	/// Per-instance sound cache keyed by sound name, created on first GetUnitSound call.
	/// </summary>
	private Dictionary<string, CustomSound> cachedUnitSounds;

	/// <summary>
	/// Registries stay null until Init runs; the workshop list is replaced again by
	/// LoadWorkshopUnits.
	/// </summary>
	private static List<UnitInfo> unitInfoList;
	private static List<UnitInfo> unitInfoWorkshopList;

	/// <summary>
	/// Shortcuts filled by Init; any unit that was not found leaves its field null.
	/// </summary>
	public static UnitInfo Minion;
	public static UnitInfo Shielder;
	public static UnitInfo Arrow;
	public static UnitInfo Spartan;
	public static UnitInfo Persian;
	public static UnitInfo Ogre;
	public static UnitInfo Chicken;
	public static UnitInfo Marine;
	public static UnitInfo SpaceNinja;
	public static UnitInfo ChuckBoris;
	public static UnitInfo Zombie;
	public static UnitInfo Archangel;
	public static UnitInfo Ninja;

	/// <summary>
	/// Offsets and scales are left at Vector2.zero here; Create and Init assign them afterwards.
	/// </summary>
	public UnitInfo(string name, string nameReadable, V_AnimationSystem.UnitAnimType idleAnimType, V_AnimationSystem.UnitAnimType walkAnimType, float walkFrameRate, float moveSpeed, int healthAmount) {
		this.name = name;
		this.nameReadable = nameReadable;
		this.walkFrameRate = walkFrameRate;
		this.moveSpeed = moveSpeed;
		this.healthAmount = healthAmount;
		SetIdleAnimType(idleAnimType);
		SetWalkAnimType(walkAnimType);
		actionList = new List<UnitAction>();
		codeBlockList = new List<UnitActionCodeBlock>();
		conditionList = new List<UnitActionCondition>();
	}

	/// <summary>
	/// Reads the fields by fixed index in the order Save writes them. Index 4 holds the literal
	/// "TEXTURE" and is skipped, and the 1000f factor must be the same one Save uses. Links are
	/// refreshed last because actions, code blocks and conditions can refer to each other only once
	/// all three lists exist.
	/// </summary>
	UnitInfo(string save) {
		string[] saveSplit = MyUtils.SplitString(save, "#UNITINFO#");
		idleAnimType = V_AnimationSystem.UnitAnimType.Load(saveSplit[0]);
		walkAnimType = V_AnimationSystem.UnitAnimType.Load(saveSplit[1]);
		name = saveSplit[2];
		nameReadable = saveSplit[3];

		bodyOffset = MyUtils.Load_Vector2(saveSplit[5], 1000f);
		bodyScale = MyUtils.Load_Vector2(saveSplit[6], 1000f);
		shadowOffset = MyUtils.Load_Vector2(saveSplit[7], 1000f);
		shadowScale = MyUtils.Load_Vector2(saveSplit[8], 1000f);
		walkFrameRate = MyUtils.Load_Float(saveSplit[9], 1000f);
		moveSpeed = MyUtils.Load_Float(saveSplit[10], 1000f);
		healthAmount = MyUtils.Parse_Int(saveSplit[11]);
		actionList = MyUtils.Load_List<UnitAction>(saveSplit[12], UnitAction.Load, "#UNITACTIONLIST#");
		codeBlockList = MyUtils.Load_List<UnitActionCodeBlock>(saveSplit[13], UnitActionCodeBlock.Load, "#CODEBLOCKLIST#");
		conditionList = MyUtils.Load_List<UnitActionCondition>(saveSplit[14], UnitActionCondition.Load, "#CONDITIONLIST#");
		RefreshAllLinks();
	}

	/// <summary>
	/// Returns true for every folder name.
	/// </summary>
	public static bool IsVisibleDefaultAnimationFolder(string folderName) {
		return true;
	}

	public void SetIdleAnimType(V_AnimationSystem.UnitAnimType unitAnimType) {
		this.idleAnimType = unitAnimType;
	}

	public void SetWalkAnimType(V_AnimationSystem.UnitAnimType unitAnimType) {
		this.walkAnimType = unitAnimType;
	}

	public void AddAction(UnitAction unitAction) {
		actionList.Add(unitAction);
	}

	public void AddCodeBlock(UnitActionCodeBlock codeBlock) {
		codeBlockList.Add(codeBlock);
	}

	public void AddCondition(UnitActionCondition condition) {
		conditionList.Add(condition);
	}

	/// <summary>
	/// Returns the first attack action in list order, or null if the list has none.
	/// </summary>
	public UnitAction_Attack GetDefaultActionAttack() {
		foreach (UnitAction unitAction in actionList) {
			if (unitAction is UnitAction_Attack) {
				return (UnitAction_Attack)unitAction;
			}
		}
		return null;
	}

	public UnitAction_UnitVariables GetDefaultActionUnitVariables() {
		foreach (UnitAction unitAction in actionList) {
			if (unitAction is UnitAction_UnitVariables) {
				return (UnitAction_UnitVariables)unitAction;
			}
		}
		return null;
	}

	/// <summary>
	/// Leaves out only the first attack action and the first variables action. With two attack
	/// actions A1 and A2, A2 is returned as an extra. The two lookups rerun for each element.
	/// </summary>
	public List<UnitAction> GetExtraActions() {
		List<UnitAction> unitActionRet = new List<UnitAction>();
		foreach (UnitAction unitAction in actionList) {
			if (unitAction != GetDefaultActionAttack() && unitAction != GetDefaultActionUnitVariables()) {
				unitActionRet.Add(unitAction);
			}
		}
		return unitActionRet;
	}

	/// <summary>
	/// Needs a UnitAction_UnitVariables in actionList; with none, the null result is dereferenced
	/// and throws.
	/// </summary>
	public VariableObjectContainer GetExtraUnitVariableContainer() {
		return GetDefaultActionUnitVariables().extraUnitVariableContainer;
	}

	public VariableObjectContainer GetDefaulfVariableContainer() {
		return GetDefaultActionUnitVariables().unitVariableObjectContainer;
	}

	/// <summary>
	/// Builds a new list with the default variables first and the extra variables after;
	/// RefreshAllLinks and the name check both use this order.
	/// </summary>
	public List<VariableObject> GetTotalVariableList() {
		List<VariableObject> list = new List<VariableObject>(GetDefaulfVariableContainer().variableList);
		list.AddRange(GetExtraUnitVariableContainer().variableList);
		return list;
	}

	public string GetNameReadable() {
		return nameReadable;
	}

	/// <summary>
	/// Each removal is followed by a full link refresh, so the remaining items re-resolve their
	/// links against the shortened lists.
	/// </summary>
	public void RemoveAction(UnitAction unitAction) {
		actionList.Remove(unitAction);
		RefreshAllLinks();
	}

	/// <summary>
	/// Removes only from the extra container; the default container's variables are not touched
	/// here.
	/// </summary>
	public void RemoveVariable(VariableObject varObject) {
		VariableObjectContainer varCon = GetExtraUnitVariableContainer();
		varCon.variableList.Remove(varObject);
		RefreshAllLinks();
	}

	public void RemoveCondition(UnitActionCondition condition) {
		conditionList.Remove(condition);
		RefreshAllLinks();
	}

	public void RemoveCodeBlock(UnitActionCodeBlock codeBlock) {
		codeBlockList.Remove(codeBlock);
		RefreshAllLinks();
	}

	/// <summary>
	/// Builds the variable list once and hands the same four lists to every action, code block and
	/// condition, in that order.
	/// </summary>
	public void RefreshAllLinks() {
		List<VariableObject> varList = GetTotalVariableList();
		foreach (UnitAction unitAction in actionList) {
			unitAction.RefreshLinks(actionList, varList, codeBlockList, conditionList);
		}
		foreach (UnitActionCodeBlock codeBlock in codeBlockList) {
			codeBlock.RefreshLinks(actionList, varList, codeBlockList, conditionList);
		}
		foreach (UnitActionCondition condition in conditionList) {
			condition.RefreshLinks(actionList, varList, codeBlockList, conditionList);
		}
	}

	/// <summary>
	/// Exact, case-sensitive comparison on nameReadable; returns true for an empty list.
	/// IsNameUnique_Variable below compares VariableObject.name across both containers instead.
	/// </summary>
	public bool IsNameUnique_Action(string actionName) {
		foreach (UnitAction unitAction in actionList) {
			if (unitAction.nameReadable == actionName) {
				return false;
			}
		}
		return true;
	}

	public bool IsNameUnique_Variable(string varName) {
		foreach (VariableObject varObject in GetTotalVariableList()) {
			if (varObject.name == varName) {
				return false;
			}
		}
		return true;
	}

	public bool IsNameUnique_Condition(string conditionName) {
		foreach (UnitActionCondition condition in conditionList) {
			if (condition.nameReadable == conditionName) {
				return false;
			}
		}
		return true;
	}

	public bool IsNameUnique_CodeBlock(string codeBlockName) {
		foreach (UnitActionCodeBlock codeBlock in codeBlockList) {
			if (codeBlock.nameReadable == codeBlockName) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Treats any name whose first character is 'd' as built-in, as with "dMinion"; generated names
	/// start with 'u'. An empty name throws.
	/// </summary>
	public bool IsDefault() {
		return name[0] == 'd';
	}

	public bool IsDefaultUnit() {
		return name == "uDefaultUnit000000";
	}

	/// <summary>
	/// Membership is checked by IndexOf, which uses reference equality because UnitInfo does not
	/// override Equals; the workshop list must already exist.
	/// </summary>
	public bool IsWorkshop() {
		return unitInfoWorkshopList.IndexOf(this) != -1;
	}

	/// <summary>
	/// Deep copy through the save string. Fields that Save does not write are not copied:
	/// unitInfoPath, textureFilename, material, icon and the sound cache.
	/// </summary>
	public UnitInfo Clone() {
		return UnitInfo.Load(this.Save());
	}

	/// <summary>
	/// Looks in the unit's own folder first and falls back to the shared sound. Whatever the
	/// fallback returns, null included, is cached and not looked up again.
	/// </summary>
	public CustomSound GetUnitSound(string unitSoundName) {
		if (cachedUnitSounds == null) {
			cachedUnitSounds = new Dictionary<string, CustomSound>();
		}
		
		if (!cachedUnitSounds.ContainsKey(unitSoundName)) {
			// Needs new Sound data
			CustomSound customSound = null;
			if (unitInfoPath != null) {
				customSound = CustomSound.TryCreateCustomSoundInsideFolder(unitInfoPath, unitSoundName);
			}
			if (customSound != null) {
				// Find sound in local folder
				cachedUnitSounds[unitSoundName] = customSound;
			} else {
				// Find sound in Default folder
				cachedUnitSounds[unitSoundName] = CustomSound.GetUnitSound(unitSoundName);
			}
		}
		return cachedUnitSounds[unitSoundName];
	}

	/// <summary>
	/// Needs material to be set, which Spawn does; otherwise reading mainTexture throws. The icon
	/// is a crop of the unit texture around the eyes part of the first frame of the idle animation
	/// facing up.
	/// </summary>
	public Sprite GetIcon() {
		if (icon == null) {
			Texture2D unitTexture = (Texture2D)material.mainTexture;
			Rect uvPosRect = new Rect(0, 0, 256, 256);
			V_AnimationSystem.UnitAnim unitAnim = idleAnimType.GetUnitAnim(V_AnimationSystem.UnitAnim.AnimDir.Up);
			// For this one unit name, logs each body part's preset and custom name before the eyes
			// lookup.
			if (name == "dArrow") {
				V_AnimationSystem.V_Skeleton_Anim[] skeletonAnimArray = unitAnim.GetAnims();
				foreach (V_AnimationSystem.V_Skeleton_Anim skelAnim in skeletonAnimArray) {
					Debug.Log(skelAnim.bodyPart.preset + " :: " + skelAnim.bodyPart.customName);
				}
			}
			V_AnimationSystem.V_Skeleton_Anim eyesAnim = unitAnim.GetSkeletonAnim_BodyPartPreset(V_AnimationSystem.BodyPart.Preset.Eyes);
			if (eyesAnim == null) {
				eyesAnim = unitAnim.GetSkeletonAnim_BodyPartPreset(V_AnimationSystem.BodyPart.Preset.Eyes2);
			}
			// With neither eyes preset present, the icon is a 1×1 pixel crop at the texture's
			// origin.
			if (eyesAnim == null) {
				uvPosRect = new Rect(0, 0, 1, 1);
			} else {
				V_AnimationSystem.V_Skeleton_Frame skelFrame = eyesAnim.GetFirstFrame();
				V_AnimationSystem.UVType uv = skelFrame.GetUVType();
				uv.GetUVCoords(out Vector2 uvLeftDown, out Vector2 uvRightUp);
				// Converts UV fractions to pixels; e.g. UVs (0.25,0.5) to (0.5,0.75) on a 512×512
				// texture give Rect(128, 256, 128, 128).
				uvPosRect = new Rect(uvLeftDown.x * unitTexture.width, uvLeftDown.y * unitTexture.height, (uvRightUp.x - uvLeftDown.x) * unitTexture.width, (uvRightUp.y - uvLeftDown.y) * unitTexture.height);
			}
			icon = Sprite.Create(unitTexture, uvPosRect, new Vector2(.5f, .5f));
		}
		return icon;
	}

	/// <summary>
	/// Each entry pairs a localized label with closures over this instance, so an edit made through
	/// the list writes straight into the fields and calls the same setters.
	/// </summary>
	public List<ParamInfo> GetParamInfoList() {
		List<ParamInfo> paramInfoList = new List<ParamInfo>();
		paramInfoList.Add(new ParamInfo_String {
			name = Localization.GetString(Localization.Key.Name),
			GetValFunc = () => nameReadable,
			SetValFunc = (string _s) => { nameReadable = _s; },
			maxChars = 30,
			validDictionary = VALID_NAME_DIC
		});
		paramInfoList.Add(new ParamInfo_UnitAnimType {
			name = Localization.GetString(Localization.Key.IdleAnimation),
			GetValFunc = () => idleAnimType,
			SetValFunc = (V_AnimationSystem.UnitAnimType _u) => { SetIdleAnimType(_u); },
		});
		paramInfoList.Add(new ParamInfo_UnitAnimType {
			name = Localization.GetString(Localization.Key.WalkAnimation),
			GetValFunc = () => walkAnimType,
			SetValFunc = (V_AnimationSystem.UnitAnimType _u) => { SetWalkAnimType(_u); },
		});
		// Health is limited to 1..99999, move speed to 0..999 and walk frame rate to 0.1..10.
		paramInfoList.Add(new ParamInfo_Int {
			name = Localization.GetString(Localization.Key.HealthAmount),
			minValue = 1,
			maxValue = 99999,
			GetValFunc = () => healthAmount,
			SetValFunc = (int _i) => { healthAmount = _i; },
		});
		paramInfoList.Add(new ParamInfo_Float {
			name = Localization.GetString(Localization.Key.MoveSpeed),
			minValue = 0f,
			maxValue = 999f,
			GetValFunc = () => moveSpeed,
			SetValFunc = (float _f) => { moveSpeed = _f; },
		});
		paramInfoList.Add(new ParamInfo_Float {
			name = Localization.GetString(Localization.Key.WalkFramerate),
			minValue = .1f,
			maxValue = 10f,
			GetValFunc = () => walkFrameRate,
			SetValFunc = (float _f) => { walkFrameRate = _f; },
		});
		// The position setters get a Vector3 and store it in a Vector2 field, which drops z.
		paramInfoList.Add(new ParamInfo_Position {
			name = Localization.GetString(Localization.Key.BodyScale),
			GetValFunc = () => bodyScale,
			SetValFunc = (Vector3 vec) => { bodyScale = vec; },
		});
		paramInfoList.Add(new ParamInfo_Position {
			name = Localization.GetString(Localization.Key.BodyOffset),
			GetValFunc = () => bodyOffset,
			SetValFunc = (Vector3 vec) => { bodyOffset = vec; },
		});
		paramInfoList.Add(new ParamInfo_Position {
			name = Localization.GetString(Localization.Key.ShadowScale),
			GetValFunc = () => shadowScale,
			SetValFunc = (Vector3 vec) => { shadowScale = vec; },
		});
		paramInfoList.Add(new ParamInfo_Position {
			name = Localization.GetString(Localization.Key.ShadowOffset),
			GetValFunc = () => shadowOffset,
			SetValFunc = (Vector3 vec) => { shadowOffset = vec; },
		});
		return paramInfoList;
	}

	/// <summary>
	/// Clears the material on every unit in both registries, so the next Spawn of a custom unit
	/// reloads its texture.
	/// </summary>
	public static void ClearMaterials() {
		foreach (UnitInfo unitInfo in UnitInfo.GetTotalUnitInfoList()) {
			unitInfo.material = null;
		}
	}

	/// <summary>
	/// Removes spaces, adds a 'u' prefix and a random six-digit suffix (Unity's integer
	/// Random.Range excludes 999999). E.g. "Big Guy" becomes "uBigGuy" followed by a number such as
	/// 482913. The result is not checked against existing names.
	/// </summary>
	public static string GenerateUnitName(string nameReadable) {
		string id = nameReadable.Replace(" ", string.Empty);
		id = "u" + id + Random.Range(100000, 999999);
		return id;
	}

	/// <summary>
	/// Template for a new editor unit. The variables action goes in first and the attack action
	/// second, so the first-match default getters find both.
	/// </summary>
	public static UnitInfo Create(string nameReadable) {
		string name = UnitInfo.GenerateUnitName(nameReadable);
		Debug.Log("Creating new Unit: "+nameReadable+"; "+name);
		UnitInfo unitInfo = new UnitInfo(name, nameReadable, V_AnimationSystem.UnitAnimType.GetUnitAnimType("dSwordShield_Idle"), V_AnimationSystem.UnitAnimType.GetUnitAnimType("dSwordShield_Walk"), 1f, 30f, 200);
		unitInfo.bodyOffset = new Vector2(0,3.5f);
		unitInfo.bodyScale = new Vector2(1,1);
		unitInfo.shadowOffset = new Vector2(0, -3.8f);
		unitInfo.shadowScale = new Vector2(6, 6);
		VariableObjectContainer unitVariableContainer = new VariableObjectContainer();
		unitInfo.AddAction(new UnitAction_UnitVariables {
			extraUnitVariableContainer = unitVariableContainer
		});
		unitInfo.AddAction(new UnitAction_Attack {
			nameReadable = "Attack",
			attackRange = 20f,
			attackSpeed = 1f,
			attackDamage = 30,
			cancelAttackDistance = 35f,
			targetRange = 150f,
			unitAnimType = V_AnimationSystem.UnitAnimType.GetUnitAnimType("dSwordShield_Attack"),
			damageTrigger = "ATTACK_HIT",
			logicPriority = 50,
			attackLogicPriority = 90,
			attackSoundName = "Sword",
		});
		return unitInfo;
	}

	/// <summary>
	/// Static form of Save, used as the delegate for MyUtils.Save_List.
	/// </summary>
	public static string Save_Static(UnitInfo single) {
		return single.Save();
	}

	/// <summary>
	/// The order written here (indices 0 to 14, with "TEXTURE" at 4) is the exact order the string
	/// constructor reads.
	/// </summary>
	public string Save() {
		string[] saveArray = new string[] {
			idleAnimType.Save(),
			walkAnimType.Save(),
			name,
			nameReadable,
			"TEXTURE",
			MyUtils.Save_Vector2(bodyOffset, 1000f),
			MyUtils.Save_Vector2(bodyScale, 1000f),
			MyUtils.Save_Vector2(shadowOffset, 1000f),
			MyUtils.Save_Vector2(shadowScale, 1000f),
			MyUtils.Save_Float(walkFrameRate, 1000f),
			MyUtils.Save_Float(moveSpeed, 1000f),
			healthAmount + "",
			MyUtils.Save_List(actionList, UnitAction.Save_Static, "#UNITACTIONLIST#"),
			MyUtils.Save_List(codeBlockList, UnitActionCodeBlock.Save_Static, "#CODEBLOCKLIST#"),
			MyUtils.Save_List(conditionList, UnitActionCondition.Save_Static, "#CONDITIONLIST#")
		};
		return string.Join("#UNITINFO#", saveArray);
	}

	/// <summary>
	/// Gathers sound names from actions and code blocks (conditions are not scanned). Only
	/// non-default sounds that have a file path are copied, each to targetFolder + internal name +
	/// ".wav". targetFolder is joined by plain concatenation, so it needs its trailing separator,
	/// and files that already exist are skipped, which also covers duplicate names.
	/// </summary>
	public void CopyExtraFilesInUse(string targetFolder) {
		List<string> fileNameList = new List<string>();
		foreach (UnitAction unitAction in actionList) {
			string[] soundNameList = unitAction.GetSoundNamesInUse();
			if (soundNameList != null) {
				fileNameList.AddRange(soundNameList);
			}
		}
		foreach (UnitActionCodeBlock codeBlock in codeBlockList) {
			string[] soundNameList = codeBlock.GetSoundNamesInUse();
			if (soundNameList != null) {
				fileNameList.AddRange(soundNameList);
			}
		}
		foreach (string soundName in fileNameList) {
			CustomSound customSound = CustomSound.GetUnitSound(soundName);
			if (!customSound.IsDefaultSound() && customSound.filePath != null) {
				if (!System.IO.File.Exists(targetFolder + customSound.GetNameInternal() + ".wav")) {
					System.IO.File.Copy(customSound.filePath, targetFolder + customSound.GetNameInternal() + ".wav");
				}
			}
		}
	}

	/// <summary>
	/// Reads parent/name.hku and points the texture at parent + "/" + name + ".png". Returns null
	/// if the file cannot be loaded.
	/// </summary>
	public static UnitInfo LoadFileParent(string parent, string name) {
		UnitInfo ret;
		if (SaveSystem.Load(parent, name + ".hku", out SaveSystem.FileData fileData)) {
			ret = UnitInfo.Load(fileData.save);
		} else {
			ret = null;
		}
		if (ret != null) {
			ret.textureFilename = parent + "/" + name + ".png";
			ret.unitInfoPath = parent;
		}
		return ret;
	}

	public static UnitInfo Load(string save) {
		return new UnitInfo(save);
	}

	/// <summary>
	/// The three built-in names get team-dependent sprite sheets and fixed attack logic, and they
	/// ignore actionList and the offset and scale fields. Teams Good and One use the friendly
	/// sheet. Every other unit is built from its actions and placement fields.
	/// </summary>
	public V_Object Spawn(Vector3 spawnPosition, Team unitTeam) {
		if (name == "dMinion") {
			Material minionMaterial = SpriteHolder.instance.m_BattlesEnemyMinionSpriteSheet;
			if (unitTeam == Team.GetGood() || unitTeam == Team.GetOne()) {
				minionMaterial = SpriteHolder.instance.m_BattlesFriendlyMinionSpriteSheet;
			}
			this.material = minionMaterial;
			V_Object unitObj = V_Object.CreateBasicUnit(spawnPosition, unitTeam, moveSpeed, healthAmount, minionMaterial, null, this);
			int attackDamage = 20;
			float attackSpeed = 1f;
			float targetRange = 150f;
			V_AttackAnimated_Melee attackMelee = new V_AttackAnimated_Melee(unitObj, unitObj.GetLogic<V_ObjectWalkerAnimated>(), unitObj.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 15f, attackDamage, attackSpeed, 35f, V_AnimationSystem.UnitAnimType.GetUnitAnimType("dMinion_Attack"), "ATTACK_HIT");
			unitObj.AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(unitObj, unitObj.GetLogic<V_ITarget_Actor>(), unitTeam, unitObj.GetLogic<V_ObjectWalkerAnimated>(), unitObj.GetLogic<V_AnimationSystem.V_UnitAnimation>(), null, targetRange, attackMelee, unitObj.GetSuperLogic(), 50, 90, null));
			return unitObj;
		}
		if (name == "dShielder") {
			Material shielderMaterial = SpriteHolder.instance.m_EnemyShielderSpriteSheet;
			if (unitTeam == Team.GetGood() || unitTeam == Team.GetOne()) {
				shielderMaterial = SpriteHolder.instance.m_FriendlyShielderSpriteSheet;
			}
			this.material = shielderMaterial;
			V_Object unitObj = V_Object.CreateBasicUnit(spawnPosition, unitTeam, moveSpeed, healthAmount, shielderMaterial, null, this);
			int attackDamage = 20;
			float attackSpeed = 1f;
			float targetRange = 150f;
			V_AttackAnimated_Melee attackMelee = new V_AttackAnimated_Melee(unitObj, unitObj.GetLogic<V_ObjectWalkerAnimated>(), unitObj.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 15f, attackDamage, attackSpeed, 35f, V_AnimationSystem.UnitAnimType.GetUnitAnimType("dShielder_Attack"), "ATTACK_HIT");
			unitObj.AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(unitObj, unitObj.GetLogic<V_ITarget_Actor>(), unitTeam, unitObj.GetLogic<V_ObjectWalkerAnimated>(), unitObj.GetLogic<V_AnimationSystem.V_UnitAnimation>(), null, targetRange, attackMelee, unitObj.GetSuperLogic(), 50, 90, null));
			unitObj.AddActiveLogic(new V_ObjectLogic_ProjectileDeflect(3, V_ICooldown_NeverOver.GetInstance()));
			return unitObj;
		}
		if (name == "dArrow") {
			Material arrowMaterial = SpriteHolder.instance.m_EnemyArrowSpriteSheet;
			if (unitTeam == Team.GetGood() || unitTeam == Team.GetOne()) {
				arrowMaterial = SpriteHolder.instance.m_FriendlyArrowSpriteSheet;
			}
			this.material = arrowMaterial;
			V_Object unitObj = V_Object.CreateBasicUnit(spawnPosition, unitTeam, moveSpeed, healthAmount, arrowMaterial, null, this);
			int attackDamage = 30;
			float attackSpeed = 1f;
			float targetRange = 250f;
			unitObj.AddPresetLogic_Attack_Archer(200f, attackSpeed, 120f, attackDamage, targetRange, false, 1f, 220f, false, 0f, 50, null, V_AnimationSystem.UnitAnimType.GetUnitAnimType("dArrow_Attack"));
			return unitObj;
		}
		{
			// The material is built once per instance and reused by later spawns until
			// ClearMaterials resets it.
			if (this.material == null) {
				this.texture = Workshop.LoadTextureFullPath(textureFilename);
				this.material = new Material(SpriteHolder.instance.m_UnitSpriteSheet);
				this.material.mainTexture = this.texture;
			}
			V_Object unitObj = V_Object.CreateBasicUnit(spawnPosition, unitTeam, moveSpeed, healthAmount, this.material, null, this);
			// Links are refreshed before any action is added so each action works against the
			// current lists; a fresh variable list is built for every action.
			foreach (UnitAction unitAction in actionList) {
				unitAction.RefreshLinks(actionList, GetTotalVariableList(), codeBlockList, conditionList);
			}
			foreach (UnitAction unitAction in actionList) {
				unitAction.AddAction(unitObj);
			}
			// Assumes the spawned object's transform has children named "Shadow" and "Body". The
			// Vector2 values become local positions and scales with z = 0.
			unitObj.GetLogic<V_IObjectTransform>().GetTransform().Find("Shadow").localPosition = shadowOffset;
			unitObj.GetLogic<V_IObjectTransform>().GetTransform().Find("Shadow").localScale = shadowScale;
			unitObj.GetLogic<V_IObjectTransform>().GetTransform().Find("Body").localPosition = bodyOffset;
			unitObj.GetLogic<V_IObjectTransform>().SetScale(bodyScale);
			unitObj.GetLogic<V_ObjectWalkerAnimated>().SetWalkFrameRateMod(walkFrameRate);
			return unitObj;
		}
	}

	/// <summary>
	/// Returns the last entry of the non-workshop list; after Init this holds at least the three
	/// built-ins.
	/// </summary>
	public static UnitInfo GetLastUnitInfo() {
		return unitInfoList[unitInfoList.Count-1];
	}

	public static void AddNewUnitInfo(UnitInfo unitInfo) {
		unitInfoList.Add(unitInfo);
	}

	/// <summary>
	/// Returns a new list with the built-in and folder units first and the workshop units after.
	/// Name lookups take the first match, so a local unit hides a workshop unit with the same name.
	/// </summary>
	public static List<UnitInfo> GetTotalUnitInfoList() {
		List<UnitInfo> unitInfoTotalList = new List<UnitInfo>(unitInfoList);
		unitInfoTotalList.AddRange(unitInfoWorkshopList);
		return unitInfoTotalList;
	}

	/// <summary>
	/// Rebuilds the workshop list from scratch on each call, from Workshop.workshopUnitInfoList.
	/// </summary>
	public static void LoadWorkshopUnits() {
		unitInfoWorkshopList = new List<UnitInfo>();
		foreach (Workshop_UnitInfo ws_unitInfo in Workshop.workshopUnitInfoList) {
			unitInfoWorkshopList.Add(ws_unitInfo.unitInfo);
		}
	}

	/// <summary>
	/// The backup file is named "&lt;name&gt;_yyyyMMdd_HHmmss", so backups of one unit taken within
	/// the same second share a file name.
	/// </summary>
	public static void File_Save_Backup(UnitInfo unitInfo) {
		string dir = System.DateTime.Now.ToString("yyyyMMdd_HHmmss"); 
		File_Save_Backup(GameHandler.LOC_BACKUPUNITS, unitInfo.name+"_"+dir, unitInfo);
	}

	public static string File_Save_Backup(string parentFolder, string fileNameNoExtension, UnitInfo unitInfo) {
		SaveSystem.Save(parentFolder, fileNameNoExtension+".hku", SaveSystem.FileData.FileType.UnitInfo, unitInfo.Save());
		return parentFolder;
	}

	/// <summary>
	/// Writes LOC_UNITINFO/&lt;name&gt;/&lt;name&gt;.hku and returns that folder path, with its
	/// trailing slash.
	/// </summary>
	public static string File_Save(string fileNameNoExtension, UnitInfo unitInfo) {
		string parentFolder = GameHandler.LOC_UNITINFO+fileNameNoExtension+"/";
		SaveSystem.Save(parentFolder, fileNameNoExtension+".hku", SaveSystem.FileData.FileType.UnitInfo, unitInfo.Save());
		return parentFolder;
	}

	public static UnitInfo File_Load(string fileName) {
		string save = File_LoadString(fileName);
		if (save == null) {
			return null;
		}
		return new UnitInfo(save);
	}

	/// <summary>
	/// Cuts the last four characters (the ".hku") to get the folder name. E.g. "uFoo123456.hku" is
	/// read from LOC_UNITINFO + "uFoo123456/". Names shorter than four characters throw.
	/// </summary>
	public static string File_LoadString(string fileName) {
		if (SaveSystem.Load(GameHandler.LOC_UNITINFO + fileName.Substring(0, fileName.Length-4) + "/", fileName, out SaveSystem.FileData fileData)) {
			return fileData.save;
		}
		return null;
	}

	/// <summary>
	/// Resets both registries, adds the three built-ins and sets their shortcuts, then loads each
	/// subfolder of LOC_UNITINFO that contains &lt;folder&gt;/&lt;folder&gt;.hku. The workshop list
	/// is still empty while the shortcuts are looked up.
	/// </summary>
	public static void Init() {
		unitInfoList = new List<UnitInfo>();
		unitInfoWorkshopList = new List<UnitInfo>();
		// Init Units
		UnitInfo minionUnitInfo = new UnitInfo("dMinion", "Minion", V_AnimationSystem.UnitAnimType.GetUnitAnimType("dMinion_Idle"), V_AnimationSystem.UnitAnimType.GetUnitAnimType("dMinion_Walk"), 1f, 34, 130);
		minionUnitInfo.bodyOffset = new Vector2(0, 3.5f);
		minionUnitInfo.bodyScale = new Vector2(1, 1);
		minionUnitInfo.shadowOffset = new Vector2(0, -3.8f);
		minionUnitInfo.shadowScale = new Vector2(6, 6);
		unitInfoList.Add(minionUnitInfo);
		unitInfoList.Add(new UnitInfo("dShielder", "Shielder", V_AnimationSystem.UnitAnimType.GetUnitAnimType("dShielder_Idle"), V_AnimationSystem.UnitAnimType.GetUnitAnimType("dShielder_Walk"), 1f, 24, 170));
		unitInfoList.Add(new UnitInfo("dArrow", "Arrow", V_AnimationSystem.UnitAnimType.GetUnitAnimType("dArrow_Idle"), V_AnimationSystem.UnitAnimType.GetUnitAnimType("dArrow_Walk"), 1f, 30, 150));
		// Every unit carries the variables action the editor reads (the unit editor opens the last
		// unit, a built-in one when Data/Units holds none); Spawn ignores it for these three.
		foreach (UnitInfo builtInUnitInfo in unitInfoList) builtInUnitInfo.AddAction(new UnitAction_UnitVariables { extraUnitVariableContainer = new VariableObjectContainer() });
		// Add Default Sample Units
		Minion = UnitInfo.GetUnitInfo_NameReadable("Minion");
		Shielder = UnitInfo.GetUnitInfo_NameReadable("Shielder");
		Arrow = UnitInfo.GetUnitInfo_NameReadable("Arrow");
		// Add Default Custom AI units
		UnitInfo unitInfo;
		
		System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(GameHandler.LOC_UNITINFO);
		System.IO.DirectoryInfo[] subdirs;
		subdirs = dir.GetDirectories();
		
		foreach(System.IO.DirectoryInfo subdir in subdirs) {	
			System.IO.FileInfo[] f1;
			f1 = subdir.GetFiles( subdir.Name + ".hku");
			
			if (f1.Length > 0)	{
				// Goes through File_Load, which rebuilds the folder path from the file name, and
				// then sets the texture and sound paths for that folder.
				unitInfo = File_Load(subdir.Name + ".hku");
				unitInfo.textureFilename = GameHandler.LOC_UNITINFO + subdir.Name + "/" + subdir.Name + ".png";
				unitInfo.unitInfoPath = GameHandler.LOC_UNITINFO + subdir.Name + "/";
				// Logs only units whose name does not start with 'd'.
				if (unitInfo.name[0] != 'd') {
					Debug.Log("Loaded Unit: "+unitInfo.nameReadable);
				}
				unitInfoList.Add(unitInfo);
				// Shortcuts are matched by internal name. If two folders hold the same name, the
				// folder read later sets the field.
				if (unitInfo.name == "dSpartan") {
					Spartan = unitInfo;
				}
				if (unitInfo.name == "dPersian") {
					Persian = unitInfo;
				}
				if (unitInfo.name == "dOgre") {
					Ogre = unitInfo;
				}
				if (unitInfo.name == "dSpaceNinja") {
					SpaceNinja = unitInfo;
				}
				if (unitInfo.name == "dChuckBoris") {
					ChuckBoris = unitInfo;
				}
				if (unitInfo.name == "dChicken") {
					Chicken = unitInfo;
				}
				if (unitInfo.name == "dMarine") {
					Marine = unitInfo;
				}
				if (unitInfo.name == "dZombie") {
					Zombie = unitInfo;
				}
				if (unitInfo.name == "dArchangel") {
					Archangel = unitInfo;
				}
				if (unitInfo.name == "dNinja") {
					Ninja = unitInfo;
				}
			}
		}
	}

	public static List<UnitInfo> GetUnitInfoList() {
		return unitInfoList;
	}

	/// <summary>
	/// Leaves out only the three hard-wired built-ins; other 'd' units loaded from folders stay
	/// editable.
	/// </summary>
	public static List<UnitInfo> GetEditableUnitInfoList() {
		List<UnitInfo> list = new List<UnitInfo>();
		foreach (UnitInfo unitInfo in UnitInfo.GetTotalUnitInfoList()) {
			if (unitInfo.name == "dMinion"
			|| unitInfo.name == "dShielder"
			|| unitInfo.name == "dArrow"
			)
			continue;

			list.Add(unitInfo);
		}
		return list;
	}

	/// <summary>
	/// Leaves out every unit whose name starts with 'd', folder-loaded 'd' units included.
	/// </summary>
	public static List<UnitInfo> GetCustomUnitInfoList() {
		List<UnitInfo> list = new List<UnitInfo>();
		foreach (UnitInfo unitInfo in UnitInfo.GetTotalUnitInfoList()) {
			if (unitInfo.name[0] == 'd')
			continue;

			list.Add(unitInfo);
		}
		return list;
	}

	/// <summary>
	/// First match by display name across the total list; logs a message and returns null if none
	/// matches.
	/// </summary>
	public static UnitInfo GetUnitInfo_NameReadable(string nameReadable) {
		foreach (UnitInfo unitInfo in GetTotalUnitInfoList()) {
			if (unitInfo.nameReadable == nameReadable) {
				return unitInfo;
			}
		}
		Debug.Log("UnitInfo "+nameReadable+" not found!");
		return null;
	}
	/// <summary>
	/// Same search by internal name, but without the log message.
	/// </summary>
	public static UnitInfo GetUnitInfo(string name) {
		foreach (UnitInfo unitInfo in GetTotalUnitInfoList()) {
			if (unitInfo.name == name) {
				return unitInfo;
			}
		}
		return null;
	}



}
