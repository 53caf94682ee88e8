/*
 * Represents one hired ninja. A private SetState drives a state machine (Idle, Mission, Training,
 * Injured, Inspiring, raid and region states, Fired, Dead), and each change raises a per-ninja
 * event and an OnAny… event. A NinjaActivity object held in activeActivity tracks the current job,
 * and its progress ticks are re-raised as this ninja's progress events. Recruit moves the ninja
 * from the recruit list into instanceList, whose index is the save id, then builds its world
 * object and hooks up skill-level forwarding. Static helpers assemble the layered V_Object units
 * used for portraits and for walking units on the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    public static partial class NinjaTycoon {
        public partial class Ninja {
            /// <summary>
            /// Raised only by ChangeNinjaSprite; each thumbnail built by CreateThumbnailVisual
            /// subscribes to it so its body texture follows the new sprite.
            /// </summary>
            public event EventHandler OnChangedNinjaSprite;

            /// <summary>
            /// Raised from SetState on every transition, just before OnAnyNinjaChangeState, so
            /// handlers see the new state.
            /// </summary>
            public event EventHandler OnStateChange;
            public event EventHandler OnNinjaActivityChange;
            public event EventHandler OnSkillTrainingIncrease;
            public event EventHandler OnEquipChange;
            public event EventHandler OnInjuryHealed;
            public event EventHandler OnMissionSkillBonus;
            public event EventHandler OnNinjaFired;
            /// <summary>
            /// The progress events below carry a progress value in OnProgressEventArgs; for
            /// training it is the trained skill's ratio, not the activity's own progress.
            /// </summary>
            public event EventHandler<OnProgressEventArgs> OnInjuryProgress;
            public event EventHandler<OnProgressEventArgs> OnMissionProgress;
            public event EventHandler<OnProgressEventArgs> OnSkillTrainingProgress;

            /// <summary>
            /// Each portrait unit is spawned at x 2000 with a z taken from thumbnailPositionZ,
            /// which grows by 0.2 per call, so the first portrait sits at the starting z and the
            /// next 0.2 further along, and no two portraits share a depth.
            /// </summary>
            static V_ObjectLogic_UnitCamera CreateThumbnailVisual(Ninja ninja) {
                V_Object unitObject = V_Object.CreateObject(V_Main.UpdateType.Unit);
                Transform t = GameObject.Instantiate(SpriteHolder.instance.t_pfV_Unit_NinjaTycoon, new Vector3(2000, 0, thumbnailPositionZ), Quaternion.identity);
                thumbnailPositionZ += 0.2f;
                V_IObjectTransformBody unitTransformBody = new V_ObjectTransformBody(t.Find("Body"), NinjaTycoonInspectorContainer.i.m_Ninja);
                unitObject.AddRelatedObject(unitTransformBody);
                // Sets the texture once now so the portrait shows the current sprite before any
                // change event fires.
                unitObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = ninja.GetNinjaSpriteTexture();
                // Keeps this portrait in step with later ChangeNinjaSprite calls by re-reading the
                // ninja's texture each time the event is raised.
                ninja.OnChangedNinjaSprite += (object sender, EventArgs e) => {
                    if (unitObject == null) return;
                    unitObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = ninja.GetNinjaSpriteTexture();
                };
                // The skeleton maps body-local positions to world positions through the body
                // transform and writes its meshes back through SetBodyMesh; the SkeletonUpdater
                // added as active logic is what advances it.
                V_AnimationSystem.V_UnitSkeleton unitSkeleton = new V_AnimationSystem.V_UnitSkeleton(1,
                    new V_AnimationSystem.V_UnitSkeleton.DelConvertLocalPositionToWorldPosition(unitTransformBody.ConvertBodyLocalPositionToWorldPosition),
                    unitTransformBody.SetBodyMesh);
                unitObject.AddRelatedObject(unitSkeleton);
                unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(unitSkeleton));
                V_AnimationSystem.V_UnitAnimation unitAnimation = new V_AnimationSystem.V_UnitAnimation(unitSkeleton);
                unitObject.AddRelatedObject(unitAnimation);
                // Each portrait gets a slightly different idle speed between 0.3 and 0.35, so
                // several portraits on screen drift out of step instead of animating together.
                float animSpeed = UnityEngine.Random.Range(0.3f, 0.35f);
                unitAnimation.PlayAnimForced(
                    V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"), animSpeed, null, null, null
                );
                
                // The camera logic is given the unit, its animation and its transform, plus the
                // offset, distance and size values written here, and is returned so the caller can
                // use the rendered portrait.
                var logicUnitCamera = new V_ObjectLogic_UnitCamera(unitObject, unitAnimation, t, new Vector3(0, 1.2f, 0), 8f, 128, 128);
                unitObject.AddRelatedObject(logicUnitCamera);
                return logicUnitCamera;
            }

            /// <summary>
            /// Builds a full map unit as a V_Object with parts attached in order: a pathfinding
            /// walker, a transform that follows it, a body, a skeleton with animation, a team,
            /// targeting, a numeric health system with kill and death handling, and a
            /// walker-animation switcher.
            /// </summary>
            static V_Object CreateBasicUnit(Vector3 spawnPosition, Team unitTeam, float walkerSpeed, int healthNumberAmount, Material materialSpriteSheet, V_AnimationSystem.UnitAnimType walkAnimType, V_AnimationSystem.UnitAnimType idleAnimType) {
            
                V_Object unitObject = V_Object.CreateObject(V_Main.UpdateType.Unit);
                Transform t = GameObject.Instantiate(SpriteHolder.instance.t_pfV_Unit_NinjaTycoon, spawnPosition, Quaternion.identity);

                // The walker owns the unit's position; the transform, world-position,
                // death-handling and targeting parts all read it through GetPosition delegates, so
                // it is created first.
                V_IObjectWalker objectWalker = new V_ObjectWalker_Pathfinding(spawnPosition, walkerSpeed, t.GetComponent<Seeker>());
                unitObject.AddRelatedObject(objectWalker);
                unitObject.AddActiveLogic(new V_ObjectLogic_WalkerUpdater(objectWalker));
            
                // Registers itself with the late-update lists and each late update moves t to the
                // walker's current position.
                V_IObjectTransform objectTransform = new V_ObjectTransform_LateUpdate(t, objectWalker.GetPosition, V_Main.RegisterOnLateUpdateList, V_Main.DeregisterOnLateUpdateList);
                unitObject.AddRelatedObject(objectTransform);

                V_IObjectTransformBody unitTransformBody = new V_ObjectTransformBody(t.Find("Body"), materialSpriteSheet);
                unitObject.AddRelatedObject(unitTransformBody);

                unitObject.AddRelatedObject(new V_IUnitOverlapHandler_Class());

                V_AnimationSystem.V_UnitSkeleton unitSkeleton = new V_AnimationSystem.V_UnitSkeleton(1,
                    new V_AnimationSystem.V_UnitSkeleton.DelConvertLocalPositionToWorldPosition(unitTransformBody.ConvertBodyLocalPositionToWorldPosition),
                    unitTransformBody.SetBodyMesh);
                unitObject.AddRelatedObject(unitSkeleton);
                unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(unitSkeleton));

                V_AnimationSystem.V_UnitAnimation unitAnimation = new V_AnimationSystem.V_UnitAnimation(unitSkeleton);
                unitObject.AddRelatedObject(unitAnimation);

                unitObject.AddRelatedObject(new V_IHasTeam_Class(unitTeam));

                unitObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectWalker.GetPosition));

                unitObject.AddRelatedObject(new V_ITarget_Actor_Class(unitObject, false, true));

                // One numeric health system is shared by the kill event, the health display on the
                // transform, V_HealthSystem and the death handler, which calls
                // unitObject.DestroySelf.
                V_IHealthSystemNumber healthSystem = new V_HealthSystemNumber(healthNumberAmount);
                unitObject.AddRelatedObject(healthSystem);
            
                unitObject.AddRelatedObject(new V_EventOnKill(healthSystem, unitObject));
            
                unitObject.AddRelatedObject(new V_ObjectTransform_HealthSystemNumber(objectTransform, healthSystem));
            
                // Calls unitObject.GetTeam() here, after the V_IHasTeam_Class holding unitTeam has
                // been attached above.
                unitObject.AddRelatedObject(new V_ITarget_Actee_Class(unitObject.GetPosition, unitObject.GetTeam(), true, false, true));
            
                unitObject.AddRelatedObject(new V_HealthSystem(healthSystem, null));
            
                unitObject.AddRelatedObject(new V_ObjectLogic_HandleDeath_Legacy(objectWalker.GetPosition, null, healthSystem, unitObject.DestroySelf));

                // Added as active logic so it can switch the animation between walkAnimType and
                // idleAnimType as the walker moves or stops.
                V_ObjectWalkerAnimated unitWalkerAnimated = new V_ObjectWalkerAnimated(objectWalker, unitAnimation, walkAnimType, idleAnimType);
                unitObject.AddActiveLogic(unitWalkerAnimated);
            
                return unitObject;
            }
        
            /// <summary>
            /// Wraps the add and remove accessors of seven of the events in SubUnsubHandler objects
            /// so other code can subscribe and unsubscribe through a field; OnChangedNinjaSprite,
            /// OnNinjaActivityChange, OnMissionSkillBonus and OnNinjaFired get no handler here.
            /// </summary>
            private void InitSubUnsub() {
                OnStateChange_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                    sub => OnStateChange += sub,
                    unsub => OnStateChange -= unsub
                );
                OnSkillTrainingIncrease_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                    sub => OnSkillTrainingIncrease += sub,
                    unsub => OnSkillTrainingIncrease -= unsub
                );
                OnEquipChange_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                    sub => OnEquipChange += sub,
                    unsub => OnEquipChange -= unsub
                );
                OnInjuryHealed_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                    sub => OnInjuryHealed += sub,
                    unsub => OnInjuryHealed -= unsub
                );
                OnInjuryProgress_SubUnsub = new MyUtils.EventHandlerGenericClass<OnProgressEventArgs>.SubUnsubHandler(
                    sub => OnInjuryProgress += sub,
                    unsub => OnInjuryProgress -= unsub
                );
                OnMissionProgress_SubUnsub = new MyUtils.EventHandlerGenericClass<OnProgressEventArgs>.SubUnsubHandler(
                    sub => OnMissionProgress += sub,
                    unsub => OnMissionProgress -= unsub
                );
                OnSkillTrainingProgress_SubUnsub = new MyUtils.EventHandlerGenericClass<OnProgressEventArgs>.SubUnsubHandler(
                    sub => OnSkillTrainingProgress += sub,
                    unsub => OnSkillTrainingProgress -= unsub
                );
            }

            /// <summary>
            /// Forwards each of the four skills' OnAnyLevelChanged as OnAnyNinjaLevelChanged with
            /// this ninja as sender. Recruit calls it last; calling it a second time would add a
            /// second set of lambdas, and each level change would then be raised twice.
            /// </summary>
            void SubscribeToAllSkillLevelChanged() {
                skillStealth.OnAnyLevelChanged += (object sender, System.EventArgs e) => {
                    if (OnAnyNinjaLevelChanged != null) OnAnyNinjaLevelChanged(this, EventArgs.Empty);
                };
                skillAttack.OnAnyLevelChanged += (object sender, System.EventArgs e) => {
                    if (OnAnyNinjaLevelChanged != null) OnAnyNinjaLevelChanged(this, EventArgs.Empty);
                };
                skillSupport.OnAnyLevelChanged += (object sender, System.EventArgs e) => {
                    if (OnAnyNinjaLevelChanged != null) OnAnyNinjaLevelChanged(this, EventArgs.Empty);
                };
                skillAgility.OnAnyLevelChanged += (object sender, System.EventArgs e) => {
                    if (OnAnyNinjaLevelChanged != null) OnAnyNinjaLevelChanged(this, EventArgs.Empty);
                };
            }

            /// <summary>
            /// Stores the sprite first so handlers that call GetNinjaSpriteTexture during the event
            /// get the new texture.
            /// </summary>
            public void ChangeNinjaSprite(NinjaSprite ninjaSprite) {
                this.ninjaSprite = ninjaSprite;
                if (OnChangedNinjaSprite != null) OnChangedNinjaSprite(this, EventArgs.Empty);
            }

            /// <summary>
            /// Creates a random Normal sprite on first request when none is set and keeps it, so
            /// every later call and Save_Single use that same sprite.
            /// </summary>
            public Texture2D GetNinjaSpriteTexture() {
                if(ninjaSprite == null) {
                    ninjaSprite = NinjaSprite.Normal.CreateRandom();
                }
                return ninjaSprite.GetTexture();
            }

            #region Save/Load
            /// <summary>
            /// The id is the ninja's position in instanceList; anything outside 0 to Count-1, such
            /// as the -1 from an unrecruited ninja, yields null.
            /// </summary>
            public static Ninja LoadId(int id) {
                if (id >= 0 && id < instanceList.Count) {
                    return instanceList[id];
                }
                return null;
            }
            /// <summary>
            /// IndexOf returns -1 for a ninja not in instanceList, for example one still on the
            /// recruit list, and LoadId maps that back to null.
            /// </summary>
            public int SaveId() {
                return instanceList.IndexOf(this);
            }

            /// <summary>
            /// Static form of Save_Single that calls it on the given ninja, so single must not be
            /// null.
            /// </summary>
            public static string Save_Single_Static(Ninja single) {
                return single.Save_Single();
            }
            /// <summary>
            /// Field order is state, name, house id (-1 when homeless), position (zero when iNinja
            /// is not set), the four skills in Stealth, Attack, Support, Agility order, the
            /// activity ("" when none) and the sprite ("" when none). Load_Single passes the string
            /// to the Ninja(string) constructor, so this order and the NINJASINGLE tag must stay in
            /// step with that reader.
            /// </summary>
            public string Save_Single() {
                string[] saveArr = {
                    MyUtils.SaveEnumAsStringInt<State>(state),
                    name,
                    house == null ? "-1" : "" + house.SaveId(),
                    MyUtils.Save_Vector3(iNinja == null ? Vector3.zero : iNinja.GetPosition()),
                    skillStealth.Save_Single(),
                    skillAttack.Save_Single(),
                    skillSupport.Save_Single(),
                    skillAgility.Save_Single(),
                    activeActivity == null ? "" : activeActivity.Save(),
                    ninjaSprite == null ? "" : ninjaSprite.Save()
                };
                return MyUtils.SaveStringWithEndpoints(saveArr, "NINJASINGLE");
            }
            public static Ninja Load_Single(string save) {
                return new Ninja(save);
            }
            #endregion
        
            #region Ninja Logic
            /// <summary>
            /// The twin gets the same name, the same sprite object, and copied skill and specialty
            /// levels. Each equipped item is replaced by a newly crafted one of the same type
            /// through CraftEquip_Silent. State, house, activity and iNinja are not copied here.
            /// </summary>
            public static Ninja CloneNinja(Ninja ninja) {
                Ninja twin = new Ninja();
                twin.name = ninja.name;
                twin.ninjaSprite = ninja.ninjaSprite;
                twin.skillStealth.level = ninja.skillStealth.level;
                twin.skillAttack.level = ninja.skillAttack.level;
                twin.skillSupport.level = ninja.skillSupport.level;
                twin.skillAgility.level = ninja.skillAgility.level;

                twin.skillStealth.levelSpecialty = ninja.skillStealth.levelSpecialty;
                twin.skillAttack.levelSpecialty = ninja.skillAttack.levelSpecialty;
                twin.skillSupport.levelSpecialty = ninja.skillSupport.levelSpecialty;
                twin.skillAgility.levelSpecialty = ninja.skillAgility.levelSpecialty;

                if (ninja.skillStealth.HasEquip()) twin.skillStealth.SetEquip(Equip.CraftEquip_Silent(ninja.skillStealth.GetEquip().type));
                if (ninja.skillAttack.HasEquip()) twin.skillAttack.SetEquip(Equip.CraftEquip_Silent(ninja.skillAttack.GetEquip().type));
                if (ninja.skillSupport.HasEquip()) twin.skillSupport.SetEquip(Equip.CraftEquip_Silent(ninja.skillSupport.GetEquip().type));
                if (ninja.skillAgility.HasEquip()) twin.skillAgility.SetEquip(Equip.CraftEquip_Silent(ninja.skillAgility.GetEquip().type));

                return twin;
            }

            /// <summary>
            /// Each ratio is scaled by 70 and rounded, so 0.5 gives level 35 and 1 gives 70. Ratios
            /// are not clamped, so 1.2 gives 84.
            /// </summary>
            public void SetSkillRatios(float ratioStealth, float ratioAttack, float ratioSupport, float ratioAgility) {
                const int maxLevel = 70;
                skillStealth.level = Mathf.RoundToInt(ratioStealth * maxLevel);
                skillAttack.level = Mathf.RoundToInt(ratioAttack * maxLevel);
                skillSupport.level = Mathf.RoundToInt(ratioSupport * maxLevel);
                skillAgility.level = Mathf.RoundToInt(ratioAgility * maxLevel);
            }

            /// <summary>
            /// States without a localized key, such as Fired, fall to the default branch and return
            /// the enum name. Training appends the trained skill's type only when the activity
            /// really is a Training.
            /// </summary>
            public string GetStateString() {
                switch (state) {
                    default: return "" + state;
                    case State.Idle: return Localization.GetString(Localization.Key.Idle);
                    case State.Mission: return Localization.GetString(Localization.Key.Mission);
                    case State.Injured: return Localization.GetString(Localization.Key.Injured);
                    case State.Dead: return Localization.GetString(Localization.Key.Dead);
                    case State.Inspiring: return Localization.GetString(Localization.Key.Inspiring);
                    case State.Raid_Hide: return Localization.GetString(Localization.Key.Hiding);
                    case State.Raid_Tower: return Localization.GetString(Localization.Key.Defending);
                    case State.Region: return Localization.GetString(Localization.Key.Map);
                    case State.Training:
                        if (activeActivity is NinjaActivity.Training) return Localization.GetString(Localization.Key.Training) + ": " + (activeActivity as NinjaActivity.Training).skillTraining.GetSkillType();
                        return Localization.GetString(Localization.Key.Training);
                }
            }
        
            public State GetState() {
                return state;
            }
            /// <summary>
            /// Every state change goes through here. The state is stored before both events are
            /// raised. Callers such as Fire and SetDead clear activeActivity only afterwards, so
            /// OnStateChange handlers still see the old activity.
            /// </summary>
            private void SetState(State state) {	
                this.state = state;

                if (OnStateChange != null) OnStateChange(this, EventArgs.Empty);
                if (OnAnyNinjaChangeState != null) OnAnyNinjaChangeState(this, EventArgs.Empty);
            }
            public void SetState_Training() {
                SetState(State.Training);
            }
            public void SetState_Inspiring() {
                SetState(State.Inspiring);
            }
            public void SetState_Raid_Tower() {
                SetState(State.Raid_Tower);
            }
            public void SetState_Raid_Hide() {
                SetState(State.Raid_Hide);
            }
            public void SetState_Idle() {
                SetState(State.Idle);
            }
            /// <summary>
            /// Marks the ninja as securing a region and also raises OnAnyNinjaSentToRegion.
            /// </summary>
            public void SetState_Region() {
                SetState(State.Region);
                if (OnAnyNinjaSentToRegion != null) OnAnyNinjaSentToRegion(this, EventArgs.Empty);
            }
            /// <summary>
            /// Uses the same Region state as SetState_Region and differs only in raising
            /// OnAnyNinjaSentToReinforcements.
            /// </summary>
            public void SetState_Reinforcements() {
                SetState(State.Region);
                if(OnAnyNinjaSentToReinforcements != null) OnAnyNinjaSentToReinforcements(this, EventArgs.Empty);
            }
            public bool IsRaidState() {
                return state == State.Raid_Hide || state == State.Raid_Tower;
            }
            public bool IsIdle() {
                return state == State.Idle;
            }
            public bool IsDead() {
                return state == State.Dead;
            }
            public bool IsInjured() {
                return state == State.Injured;
            }
            public bool IsAvailableForMission() {
                return state == State.Idle;
            }
            public bool IsAvailableForTraining() {
                return state == State.Idle;
            }
            public bool IsTraining() {
                return state == State.Training;
            }
            public bool IsSecuringRegion() {
                return state == State.Region;
            }
            /// <summary>
            /// Requires Idle and the four skills' total levels to sum to at least 590; for example
            /// four skills at 150 give 600 and qualify, while four at 147 give 588 and do not.
            /// </summary>
            public bool IsAvailableForRegion() {
                int ninjaTotalLevel = skillStealth.GetTotalLevel() + skillAttack.GetTotalLevel() + skillSupport.GetTotalLevel() + skillAgility.GetTotalLevel();
                return state == State.Idle && ninjaTotalLevel >= 590;
            }
            /// <summary>
            /// True only when every one of the four skills reports training maxed for this trainer
            /// type; one unmaxed skill returns false at once.
            /// </summary>
            public bool IsTrainingMaxed(SkillTrainer.Type trainType) {
                foreach(Skill skill in GetSkillArr()) {
                    if (!skill.IsSkillTrainingMaxed(trainType)) return false;
                }
                return true;
            }

            public NinjaActivity GetActiveActivity() {
                return activeActivity;
            }
            /// <summary>
            /// Returns null unless the state is Training and the activity is a Training activity,
            /// in which case it returns the skill that activity trains.
            /// </summary>
            public Skill GetActiveTrainingSkill() {
                if(state == State.Training) {
                    if (activeActivity is NinjaActivity.Training) return GetSkill((activeActivity as NinjaActivity.Training).skillTraining.GetSkillType());
                    return null;
                }
                return null;
            }
            /// <summary>
            /// Basic trainers offer every skill not yet maxed at Basic. Any other trainer type
            /// offers only skills already maxed at Basic but not yet maxed at that type, so higher
            /// training opens up skill by skill after Basic. Both lists keep the Stealth, Attack,
            /// Support, Agility order.
            /// </summary>
            public List<Skill.Type> GetValidTrainingSkillTypeList(SkillTrainer.Type skillTrainerType) {
                List<Skill.Type> list = new List<global::NinjaTycoon.Ninja.Skill.Type>();
                if (skillTrainerType == SkillTrainer.Type.Basic) {
                    foreach (Skill skill in GetSkillArr()) {
                        if (!IsSkillTrainingMaxed(skillTrainerType, skill.type)) {
                            list.Add(skill.type);
                        }
                    }
                }else {
                    foreach (Skill skill in GetSkillArr()) {
                        if (IsSkillTrainingMaxed(SkillTrainer.Type.Basic, skill.type) && !IsSkillTrainingMaxed(skillTrainerType, skill.type)) {
                            list.Add(skill.type);
                        }
                    }
                }
                return list;
            }

            /// <summary>
            /// Does nothing unless the ninja is currently inspiring, so it is harmless to call in
            /// other states.
            /// </summary>
            public void StopInspiring() {
                if (state == State.Inspiring) {
                    SetState(State.Idle);
                    activeActivity = null;
                    if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Sets the state without checking the current one, then swaps in an Inspiring activity
            /// tied to the given building.
            /// </summary>
            public void SetInspiring(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire inspireBuilding) {
                SetState(State.Inspiring);
                activeActivity = new NinjaActivity.Inspiring(inspireBuilding);
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
            }
            /// <summary>
            /// Order matters: state becomes Fired, the activity is cleared and the activity and
            /// fired events are raised before the four slots are set to Equip.None, so fired
            /// handlers still see the ninja's equipment.
            /// </summary>
            public void Fire() {
                SetState(State.Fired);
                activeActivity = null;
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
                if (OnNinjaFired != null) OnNinjaFired(this, EventArgs.Empty);
                if (OnAnyNinjaFired != null) OnAnyNinjaFired(this, EventArgs.Empty);
                SetEquip(Skill.Type.Stealth, Equip.None);
                SetEquip(Skill.Type.Attack, Equip.None);
                SetEquip(Skill.Type.Support, Equip.None);
                SetEquip(Skill.Type.Agility, Equip.None);
            }
            /// <summary>
            /// Same order as Fire: Dead state, cleared activity and events, and only then all four
            /// equipment slots emptied.
            /// </summary>
            public void SetDead() {
                SetState(State.Dead);
                activeActivity = null;
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
                if (OnAnyNinjaDead != null) OnAnyNinjaDead(this, EventArgs.Empty);
                SetEquip(Skill.Type.Stealth, Equip.None);
                SetEquip(Skill.Type.Attack, Equip.None);
                SetEquip(Skill.Type.Support, Equip.None);
                SetEquip(Skill.Type.Agility, Equip.None);
            }
        
            /// <summary>
            /// Heal time is 400 plus 300 per difficulty level, divided by the map's general speed
            /// multiplier and rounded; difficulty 2 gives 1000, and with a multiplier of 2 that
            /// becomes 500. OnInjuryHealedFunc is passed as the completion callback.
            /// </summary>
            public void SetInjured(int missionDifficulty) {
                SetState(State.Injured);
                int missionTimeMultiplier = 400 + 300 * missionDifficulty;
                missionTimeMultiplier = Mathf.RoundToInt((float)missionTimeMultiplier / MapLevel.GetLevelGeneralSpeedMultiplier());
                activeActivity = new NinjaActivity.Injured(missionTimeMultiplier, OnInjuryHealedFunc);
                (activeActivity as NinjaActivity.Injured).OnProgressTick += (object sender, System.EventArgs e) => {
                    // Re-reads activeActivity on each tick, so the cast assumes the activity is
                    // still the Injured one while ticks arrive.
                    if (OnInjuryProgress != null) OnInjuryProgress(this, new OnProgressEventArgs() { progress = (activeActivity as NinjaActivity.Injured).GetProgress() });
                };
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
                if (OnAnyNinjaInjured != null) OnAnyNinjaInjured(this, EventArgs.Empty);
            }
            /// <summary>
            /// Rebuilds an injury from a save using the base value of 400 before activity.Load
            /// applies the saved data. Unlike SetInjured it raises neither OnNinjaActivityChange
            /// nor OnAnyNinjaInjured.
            /// </summary>
            private void LoadInjured(string save) {
                SetState(State.Injured);
                int missionTimeMultiplier = 400;
                activeActivity = new NinjaActivity.Injured(missionTimeMultiplier, OnInjuryHealedFunc);
                (activeActivity as NinjaActivity.Injured).OnProgressTick += (object sender, System.EventArgs e) => {
                    if (OnInjuryProgress != null) OnInjuryProgress(this, new OnProgressEventArgs() { progress = (activeActivity as NinjaActivity.Injured).GetProgress() });
                };
                activeActivity.Load(save);
            }
            /// <summary>
            /// Ignored when the current activity is not an injury.
            /// </summary>
            public void SetInjuryHealProductivity(float productivity) {
                NinjaActivity.Injured injuredActivity = activeActivity as NinjaActivity.Injured;
                if(injuredActivity != null) injuredActivity.SetProductivity(productivity);
            }
            /// <summary>
            /// Returns 0 when the ninja is not injured, so 0 also means no active injury.
            /// </summary>
            public float GetInjuredProgress() {
                NinjaActivity.Injured injuredActivity = activeActivity as NinjaActivity.Injured;
                if (injuredActivity != null) return injuredActivity.GetProgress();
                return 0;
            }
            /// <summary>
            /// Runs when the injury activity completes. It calls iNinja.SetIdle first, so iNinja
            /// must already be set, which Recruit does. It then returns to Idle, clears the
            /// activity and raises both events.
            /// </summary>
            private void OnInjuryHealedFunc() {
                iNinja.SetIdle();
                SetState(State.Idle);
                activeActivity = null;
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
                if (OnInjuryHealed != null) OnInjuryHealed(this, EventArgs.Empty);
            }
        
            /// <summary>
            /// The progress lambda captures activityMission rather than reading activeActivity, so
            /// it keeps reporting that mission's progress.
            /// </summary>
            public void BeginMission(Mission mission) {
                SetState(State.Mission);
                NinjaActivity.Mission activityMission = new NinjaActivity.Mission(mission);
                activeActivity = activityMission;
                activityMission.OnProgressTick += (object sender, System.EventArgs e) => {
                    if (OnMissionProgress != null) OnMissionProgress(this, new OnProgressEventArgs() { progress = activityMission.GetProgress() });
                };

                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
            }
            /// <summary>
            /// Restores a mission from a save string through the Mission(string) constructor.
            /// Unlike BeginMission it does not raise OnNinjaActivityChange.
            /// </summary>
            public void LoadMission(string save) {
                SetState(State.Mission);
                NinjaActivity.Mission activityMission = new NinjaActivity.Mission(save);
                activeActivity = activityMission;
                activityMission.OnProgressTick += (object sender, System.EventArgs e) => {
                    if (OnMissionProgress != null) OnMissionProgress(this, new OnProgressEventArgs() { progress = activityMission.GetProgress() });
                };
            }
            /// <summary>
            /// Returns to Idle and clears the activity without checking that a mission was running.
            /// </summary>
            public void FinishMission() {
                SetState(State.Idle);
                activeActivity = null;
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
            }
        
            /// <summary>
            /// For a Spec trainer, every other skill's specialization is reset before the activity
            /// starts, so only the trained skill keeps one. Progress ticks report the trained
            /// skill's ratio from GetSkill rather than the activity's progress.
            /// </summary>
            public void BeginTraining(SkillTrainer skillTrainer, SkillTraining skillTraining) {
                SetState(State.Training);
                if (skillTrainer.type == SkillTrainer.Type.Spec) ResetSkillSpecExcept(skillTraining.GetSkillType());
                activeActivity = new NinjaActivity.Training(skillTrainer, skillTraining);
                NinjaActivity.Training activityTraining = activeActivity as NinjaActivity.Training;
                activityTraining.OnProgressTick += (object sender, System.EventArgs e) => {
                    if (OnSkillTrainingProgress != null) OnSkillTrainingProgress(this, new OnProgressEventArgs() { progress = GetSkill(skillTraining.GetSkillType()).GetRatio() });
                };
                if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
            }

            /// <summary>
            /// Does nothing unless the state is Training.
            /// </summary>
            public void StopTraining() {
                if (state == State.Training) {
                    SetState(State.Idle);
                    activeActivity = null;
                    if (OnNinjaActivityChange != null) OnNinjaActivityChange(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Resets the specialization of all skills except the one of the given type.
            /// </summary>
            private void ResetSkillSpecExcept(Skill.Type skillType) {
                foreach(Skill skill in GetSkillArr()) {
                    if (skill.type == skillType) continue;
                    skill.ResetSpecialization();
                }
            }
            #endregion

            #region Creation/Destruction
            /// <summary>
            /// Recruits only while the current count is below the maximum; with 5 of 5 ninjas it
            /// returns false and nothing changes.
            /// </summary>
            private bool TryRecruit() {
                if (GetAmountNinja() < GetAmountMaxNinja()) {
                    Recruit();
                    return true;
                }else {
                    // Can't recruit
                    return false;
                }
            }
            public void Recruit() {
                Recruit(null);
            }

            /// <summary>
            /// Steps run in order: set the house, move from recruitNinjaList into instanceList
            /// (which makes SaveId valid), build the world object and map it in ninjaObjectDic,
            /// create iNinja, auto-equip, raise OnRecruitNinja, and finally subscribe to skill
            /// level changes.
            /// </summary>
            private void Recruit(V_ObjectInfo_NinjaTycoon_Building ninjaHouse) {
                // Set house
                if(ninjaHouse != null) {
                    this.house = ninjaHouse;
                    ninjaHouse.AddOccupant(this);
                }
                // Remove from recruit list
                recruitNinjaList.Remove(this);
                // Add to ninja list
                instanceList.Add(this);
                // Create ninja object
                V_ObjectLogic_NinjaTycoon_Ninja ninjaObject = Ninja.CreateNinja(this).GetLogic<V_ObjectLogic_NinjaTycoon_Ninja>();
                // Indexer assignment overwrites any earlier entry for this ninja instead of
                // throwing on a duplicate key.
                ninjaObjectDic[this] = ninjaObject;

                iNinja = new INinja_Class(this, ninjaObject);
                Equip.AutoEquip(this);

                if (OnRecruitNinja != null) OnRecruitNinja(this, new OnRecruitNinjaEventArgs() { ninjaHouse = ninjaHouse });
                SubscribeToAllSkillLevelChanged();
            }
        
            #endregion

            #region Skill Management
            /// <summary>
            /// Builds a new array on every call, always in Stealth, Attack, Support, Agility order,
            /// the same order Save_Single writes the skills.
            /// </summary>
            public Skill[] GetSkillArr() {
                return new Skill[] { skillStealth, skillAttack, skillSupport, skillAgility };
            }
            /// <summary>
            /// The default label shares the Stealth case, so any value outside the four known types
            /// returns skillStealth.
            /// </summary>
            public Skill GetSkill(Skill.Type skillType) {
                switch (skillType) {
                    default:
                    case Skill.Type.Stealth: return skillStealth;
                    case Skill.Type.Attack: return skillAttack;
                    case Skill.Type.Support: return skillSupport;
                    case Skill.Type.Agility: return skillAgility;
                }
            }
            #endregion

        }
    }
