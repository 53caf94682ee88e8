using System;
using System.Collections.Generic;
using UnityEngine;
using V_AnimationSystem;

/// <summary>
/// A world object: units, buildings, projectiles and effects. It holds logic objects and related
/// objects, found again with GetLogic, and runs its active logic each update of its UpdateType
/// through V_Main. While one logic holds the super logic, that one gets UpdateAsSuperLogicActive
/// and the others UpdateAsSuperLogicInactive.
/// </summary>
public class V_Object {

    private static List<V_Object> instanceList = new List<V_Object>();

    public event EventHandler OnDestroySelf;

    private string name;
    private V_Main.UpdateType updateType;
    private List<object> logicList;
    private List<V_IObjectActiveLogic> activeLogicList;
    private V_ISuperLogic superLogic;
    private bool isDestroyed;

    private V_Object(string name, V_Main.UpdateType updateType) {
        this.name = name;
        this.updateType = updateType;
        logicList = new List<object>();
        activeLogicList = new List<V_IObjectActiveLogic>();
        superLogic = new V_ISuperLogic_Class();
        instanceList.Add(this);
        V_Main.RegisterOnUpdate(Update, updateType);
    }

    private void Update(float deltaTime) {
        foreach (V_IObjectActiveLogic activeLogic in activeLogicList.ToArray()) {
            if (isDestroyed) return;
            // Logic removed earlier in this update is skipped.
            if (!activeLogicList.Contains(activeLogic)) continue;
            V_IObjectActiveLogic activeSuperLogic = superLogic.GetSuperLogic();
            if (activeSuperLogic == null) {
                activeLogic.Update(deltaTime);
            } else if (activeSuperLogic == activeLogic) {
                activeLogic.UpdateAsSuperLogicActive(deltaTime);
            } else {
                activeLogic.UpdateAsSuperLogicInactive(deltaTime);
            }
        }
    }

    /// <summary>
    /// Runs one update with this delta time, outside the update lists.
    /// </summary>
    public void FakeUpdate(float deltaTime) {
        Update(deltaTime);
    }

    public void SetUpdateType(V_Main.UpdateType updateType) {
        V_Main.DeregisterOnUpdate(Update, this.updateType);
        this.updateType = updateType;
        V_Main.RegisterOnUpdate(Update, updateType);
    }

    /// <summary>
    /// Related objects are only held, to be found with GetLogic and destroyed with this object. A
    /// quadrant system logic also gets its LateUpdate run.
    /// </summary>
    public void AddRelatedObject(object relatedObject) {
        logicList.Add(relatedObject);
        if (relatedObject is V_ObjectLogic_QuadrantSystem quadrantSystemLogic) {
            V_Main.RegisterOnLateUpdateList(quadrantSystemLogic.LateUpdate);
        }
    }

    public void AddActiveLogic(V_IObjectActiveLogic activeLogic) {
        logicList.Add(activeLogic);
        activeLogicList.Add(activeLogic);
    }

    public void RemoveActiveLogic(V_IObjectActiveLogic activeLogic) {
        logicList.Remove(activeLogic);
        activeLogicList.Remove(activeLogic);
    }

    /// <summary>
    /// The first logic or related object of type T, in the order they were added; default when
    /// there is none.
    /// </summary>
    public T GetLogic<T>() {
        foreach (object logic in logicList) {
            if (logic is T t) return t;
        }
        return default;
    }

    public V_ISuperLogic GetSuperLogic() {
        return superLogic;
    }

    public Vector3 GetPosition() {
        V_IHasWorldPosition hasWorldPosition = GetLogic<V_IHasWorldPosition>();
        if (hasWorldPosition != null) return hasWorldPosition.GetPosition();
        V_IObjectTransform objectTransform = GetLogic<V_IObjectTransform>();
        if (objectTransform != null) return objectTransform.GetPosition();
        return Vector3.zero;
    }

    private bool HasPosition() {
        return GetLogic<V_IHasWorldPosition>() != null || GetLogic<V_IObjectTransform>() != null;
    }

    public Transform GetTransform() {
        return GetLogic<V_IObjectTransform>().GetTransform();
    }

    public Team GetTeam() {
        V_IHasTeam hasTeam = GetLogic<V_IHasTeam>();
        return hasTeam == null ? null : hasTeam.GetTeam();
    }

    public Team.Combined GetFriendlyTeamCombined() {
        return new Team.Combined(GetTeam());
    }

    public Team.Combined GetEnemyTeamCombined() {
        return Team.GetEnemyTeamCombined(GetTeam());
    }

    /// <summary>
    /// Destroys every logic that can destroy itself and leaves the update and object lists; a
    /// second call does nothing.
    /// </summary>
    public void DestroySelf() {
        if (isDestroyed) return;
        isDestroyed = true;
        instanceList.Remove(this);
        V_Main.DeregisterOnUpdate(Update, updateType);
        foreach (object logic in logicList.ToArray()) {
            if (logic is V_ObjectLogic_QuadrantSystem quadrantSystemLogic) {
                V_Main.DeregisterOnLateUpdateList(quadrantSystemLogic.LateUpdate);
            }
            if (logic is V_IDestroySelf destroySelf) destroySelf.DestroySelf();
        }
        OnDestroySelf?.Invoke(this, EventArgs.Empty);
    }



    #region Preset Logic
    public void AddPresetLogic_Attack_Melee(float attackRange, int attackDamage, float attackFrameRateMod, float targetRange, float cancelAttackDistance) {
        V_AttackAnimated_Melee attackMelee = new V_AttackAnimated_Melee(this, GetLogic<V_ObjectWalkerAnimated>(), GetLogic<V_UnitAnimation>(), attackRange, attackDamage, attackFrameRateMod, cancelAttackDistance);
        AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(this, GetLogic<V_ITarget_Actor>(), GetTeam(), GetLogic<V_ObjectWalkerAnimated>(), GetLogic<V_UnitAnimation>(), null, targetRange, attackMelee, GetSuperLogic(), 50, 50));
    }

    /// <summary>
    /// A guided archer fires arrows that turn toward their target by guidedArrowAmount.
    /// </summary>
    public void AddPresetLogic_Attack_Archer(float attackRange, float attackFrameRateMod, float arrowSpeed, int attackDamage, float targetRange, bool leadTarget, float leadTargetAmount,
        float cancelAttackDistance, bool guidedArrow, float guidedArrowAmount, int superLogicPriority, V_ICooldown cooldown, UnitAnimType arrowAttackAnimType) {
        V_IAttack attack;
        if (guidedArrow) {
            attack = new V_AttackAnimated_ArrowGuided(this, GetLogic<V_ObjectWalkerAnimated>(), GetLogic<V_UnitAnimation>(), attackRange, attackFrameRateMod, arrowSpeed, attackDamage, cancelAttackDistance, leadTarget, leadTargetAmount, GetEnemyTeamCombined(), guidedArrowAmount, arrowAttackAnimType);
        } else {
            attack = new V_AttackAnimated_Arrow(this, GetLogic<V_ObjectWalkerAnimated>(), GetLogic<V_UnitAnimation>(), attackRange, attackFrameRateMod, arrowSpeed, attackDamage, cancelAttackDistance, leadTarget, leadTargetAmount, GetEnemyTeamCombined(), arrowAttackAnimType);
        }
        AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(this, GetLogic<V_ITarget_Actor>(), GetTeam(), GetLogic<V_ObjectWalkerAnimated>(), GetLogic<V_UnitAnimation>(), cooldown, targetRange, attack, GetSuperLogic(), superLogicPriority, superLogicPriority));
    }
    #endregion



    #region Static
    public static V_Object CreateObject(V_Main.UpdateType updateType) {
        return CreateObject("V_Object", updateType);
    }

    public static V_Object CreateObject(string name, V_Main.UpdateType updateType) {
        return new V_Object(name, updateType);
    }

    /// <summary>
    /// Wraps an existing GameObject: its Transform gives the object's position.
    /// </summary>
    public static V_Object CreateObjectGameObject(GameObject gameObject) {
        V_Object vObject = CreateObject(V_Main.UpdateType.Main);
        V_IObjectTransform objectTransform = new V_ObjectTransform(gameObject.transform);
        vObject.AddRelatedObject(objectTransform);
        vObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectTransform.GetPosition));
        return vObject;
    }

    public static V_Object CreateObjectPrefab(GameObject prefab, Vector3 position) {
        return CreateObjectGameObject(GameObject.Instantiate(prefab, position, Quaternion.identity));
    }

    /// <summary>
    /// A unit of the basic unit prefab: pathfinding walker, skeleton animation, team, targeting,
    /// stun, knockback, counter, health and death. With controllerKeys the unit also has health
    /// buttons; with a UnitInfo it walks and idles with that unit's animations.
    /// </summary>
    public static V_Object CreateBasicUnit(Vector3 spawnPosition, Team unitTeam, float walkerSpeed, int healthNumberAmount, Material materialSpriteSheet, List<Player.GamepadButton> controllerKeys = null, UnitInfo unitInfo = null) {
        V_Object unitObject = CreateObject(V_Main.UpdateType.Unit);

        Transform t_body = GameObject.Instantiate(SpriteHolder.instance.t_pfV_Unit_Basic, spawnPosition, Quaternion.identity);

        V_IObjectWalker walker = new V_ObjectWalker_Pathfinding(spawnPosition, walkerSpeed, t_body.GetComponent<Seeker>());
        unitObject.AddRelatedObject(walker);
        unitObject.AddActiveLogic(new V_ObjectLogic_WalkerUpdater(walker));

        V_IObjectTransform objectTransform = new V_ObjectTransform_LateUpdate(t_body, walker.GetPosition, V_Main.RegisterOnLateUpdateList, V_Main.DeregisterOnLateUpdateList);
        unitObject.AddRelatedObject(objectTransform);

        V_ObjectTransformBody objectTransformBody = new V_ObjectTransformBody(t_body.Find("Body"), materialSpriteSheet);
        unitObject.AddRelatedObject(objectTransformBody);

        unitObject.AddRelatedObject(new V_IUnitOverlapHandler_Class());

        V_UnitSkeleton unitSkeleton = new V_UnitSkeleton(1f, objectTransformBody.ConvertBodyLocalPositionToWorldPosition, objectTransformBody.SetBodyMesh);
        unitObject.AddRelatedObject(unitSkeleton);
        unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(unitSkeleton));
        V_UnitAnimation unitAnimation = new V_UnitAnimation(unitSkeleton);
        unitObject.AddRelatedObject(unitAnimation);

        unitObject.AddRelatedObject(new V_IHasTeam_Class(unitTeam));
        unitObject.AddRelatedObject(new V_IHasWorldPosition_Class(walker.GetPosition));
        if (unitInfo != null) unitObject.AddRelatedObject(new V_ObjectInfo_UnitInfo { unitInfo = unitInfo });

        unitObject.AddRelatedObject(new V_IKnockback_Actor_Class(unitObject.GetLogic<V_IHasWorldPosition>()));
        unitObject.AddRelatedObject(new V_IKnockback_Actee_Class(unitObject, walker.TeleportTo, walker.GetPosition));
        unitObject.AddRelatedObject(new V_ITarget_Actor_Class(unitObject, false, true));

        unitObject.AddActiveLogic(new V_ObjectLogic_Stun_Actee(walker, 1f, unitObject.GetSuperLogic()));
        unitObject.AddRelatedObject(new V_ObjectTransform_Stunned(objectTransform, unitObject.GetLogic<V_IStun_Actee>()));

        V_ICounter_Actee_Class counterActee = new V_ICounter_Actee_Class(unitObject, true, 10, 45, unitObject.GetLogic<V_IHasWorldPosition>());
        counterActee.AddOnCounterStun(unitObject.GetLogic<V_IStun_Actee>());
        counterActee.AddOnCounterKnockback(unitObject.GetLogic<V_IKnockback_Actee>());
        unitObject.AddRelatedObject(counterActee);

        V_IHealthSystemNumber healthSystemNumber = new V_HealthSystemNumber(healthNumberAmount);
        unitObject.AddRelatedObject(healthSystemNumber);
        unitObject.AddRelatedObject(new V_EventOnKill(healthSystemNumber, unitObject));
        unitObject.AddRelatedObject(new V_ObjectTransform_HealthSystemNumber(objectTransform, healthSystemNumber));

        V_IHealthSystemButton healthSystemButton = null;
        if (controllerKeys != null) {
            healthSystemButton = new V_HealthSystemButton(controllerKeys);
            unitObject.AddRelatedObject(healthSystemButton);
            unitObject.AddRelatedObject(new V_ObjectTransform_HealthSystemButton(objectTransform, healthSystemButton, new Vector3(0, 15)));
        }

        unitObject.AddRelatedObject(new V_IHeal_Actee_Class(healthSystemNumber, walker.GetPosition));
        unitObject.AddRelatedObject(new V_ITarget_Actee_Class(unitObject.GetPosition, unitTeam, true, controllerKeys != null, true));
        unitObject.AddRelatedObject(new V_HealthSystem(healthSystemNumber, healthSystemButton));
        unitObject.AddRelatedObject(new V_ObjectLogic_HandleDeath_Legacy(walker.GetPosition, healthSystemButton, healthSystemNumber, unitObject.DestroySelf));

        UnitAnimType walkAnimType = unitInfo != null ? unitInfo.walkAnimType : UnitAnimTypeDefault.Walk;
        UnitAnimType idleAnimType = unitInfo != null ? unitInfo.idleAnimType : UnitAnimTypeDefault.Idle;
        unitObject.AddActiveLogic(new V_ObjectWalkerAnimated(walker, unitAnimation, walkAnimType, idleAnimType));
        return unitObject;
    }

    /// <summary>
    /// An arrow of the firing object's team that flies along dir and calls OnHitTarget on the
    /// first target of targetTeamCombined it reaches.
    /// </summary>
    public static V_Object CreateArrow(V_Object arrowFiredFromObject, Vector3 position, Vector3 dir, float speed, Team.Combined targetTeamCombined, V_ObjectLogic_ObjectArrow.DelOnHitTarget OnHitTarget) {
        V_Object arrowObject = CreateObject(V_Main.UpdateType.Unit);
        V_IObjectTransform objectTransform = new V_ObjectTransform(new GameObject("Arrow").transform);
        // Like a unit, an arrow has a Shadow child (the RTS selection marks what it selects under it).
        new GameObject("Shadow").transform.SetParent(objectTransform.GetTransform(), false);
        arrowObject.AddRelatedObject(objectTransform);
        Team team = arrowFiredFromObject.GetTeam();
        arrowObject.AddRelatedObject(new V_IHasTeam_Class(team));
        V_ObjectLogic_ObjectArrow arrowLogic = new V_ObjectLogic_ObjectArrow(objectTransform, arrowObject, arrowFiredFromObject, position, dir, speed, team, targetTeamCombined, arrowFiredFromObject.GetLogic<V_ITarget_Actor>(), OnHitTarget, arrowObject.DestroySelf);
        arrowObject.AddActiveLogic(arrowLogic);
        arrowObject.AddRelatedObject(new V_IHasWorldPosition_Class(arrowLogic.GetPosition));
        return arrowObject;
    }

    public static V_Object CreateArrowGuided(V_Object arrowFiredFromObject, Vector3 position, Vector3 dir, V_Object targetObject, float speed, float guidedToTargetAmount, Team.Combined targetTeamCombined, V_ObjectLogic_ObjectArrowGuided.DelOnHitTarget OnHitTarget) {
        V_Object arrowObject = CreateObject(V_Main.UpdateType.Unit);
        V_IObjectTransform objectTransform = new V_ObjectTransform(new GameObject("ArrowGuided").transform);
        // Like a unit, an arrow has a Shadow child (the RTS selection marks what it selects under it).
        new GameObject("Shadow").transform.SetParent(objectTransform.GetTransform(), false);
        arrowObject.AddRelatedObject(objectTransform);
        Team team = arrowFiredFromObject.GetTeam();
        arrowObject.AddRelatedObject(new V_IHasTeam_Class(team));
        V_ObjectLogic_ObjectArrowGuided arrowLogic = new V_ObjectLogic_ObjectArrowGuided(objectTransform, arrowObject, arrowFiredFromObject, position, dir, targetObject, guidedToTargetAmount, speed, team, targetTeamCombined, arrowFiredFromObject.GetLogic<V_ITarget_Actor>(), OnHitTarget, arrowObject.DestroySelf);
        arrowObject.AddActiveLogic(arrowLogic);
        arrowObject.AddRelatedObject(new V_IHasWorldPosition_Class(arrowLogic.GetPosition));
        return arrowObject;
    }

    /// <summary>
    /// The spinning arrow left over after a deflection; it hits nothing.
    /// </summary>
    public static V_Object CreateArrowDeflected(Vector3 position, Vector3 dir, float speed) {
        V_Object arrowObject = CreateObject(V_Main.UpdateType.Unit);
        Transform transform = new GameObject("ArrowDeflected").transform;
        transform.position = position;
        V_IObjectTransform objectTransform = new V_ObjectTransform(transform);
        arrowObject.AddRelatedObject(objectTransform);
        arrowObject.AddActiveLogic(new V_ObjectLogic_ProjectileDeflected(objectTransform, position, dir, speed, arrowObject.DestroySelf));
        return arrowObject;
    }

    /// <summary>
    /// An animated body with nothing else: a Transform with a mesh "Body" child drawn with the
    /// material, its skeleton and unit animation.
    /// </summary>
    public static V_Object CreateSkeleton(Vector3 position, Material material) {
        V_Object vObject = CreateObject(V_Main.UpdateType.Main);

        Transform transform = new GameObject("Skeleton").transform;
        transform.position = position;
        GameObject body = new GameObject("Body");
        body.transform.SetParent(transform, false);
        body.AddComponent<MeshFilter>();
        body.AddComponent<MeshRenderer>();
        body.AddComponent<PositionMeshSorter>();

        V_IObjectTransform objectTransform = new V_ObjectTransform(transform);
        vObject.AddRelatedObject(objectTransform);
        vObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectTransform.GetPosition));
        V_ObjectTransformBody objectTransformBody = new V_ObjectTransformBody(body.transform, material);
        vObject.AddRelatedObject(objectTransformBody);

        V_UnitSkeleton unitSkeleton = new V_UnitSkeleton(1f, objectTransformBody.ConvertBodyLocalPositionToWorldPosition, objectTransformBody.SetBodyMesh);
        vObject.AddRelatedObject(unitSkeleton);
        vObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(unitSkeleton));
        vObject.AddRelatedObject(new V_UnitAnimation(unitSkeleton));
        return vObject;
    }

    /// <summary>
    /// A skeleton that plays unitAnim once, turned to dir and scaled, then destroys itself.
    /// sortingOrder is added to its position sorting.
    /// </summary>
    public static V_Object CreateSkeletonPresetAnim(Vector3 position, Material material, UnitAnim unitAnim, float frameRate, Vector3 dir, Vector3 scale, int sortingOrder) {
        V_Object vObject = CreateSkeleton(position, material);
        V_IObjectTransform objectTransform = vObject.GetLogic<V_IObjectTransform>();
        objectTransform.SetEulerZ(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        objectTransform.SetScale(scale);
        vObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = sortingOrder;
        vObject.GetLogic<V_UnitAnimation>().PlayAnimForced(unitAnim, frameRate, (UnitAnim completedUnitAnim) => vObject.DestroySelf());
        return vObject;
    }

    /// <summary>
    /// A skeleton that plays the animation of unitAnimType facing dir once, then destroys itself.
    /// </summary>
    public static V_Object CreateSkeletonPresetAnim(Vector3 position, Material material, UnitAnimType unitAnimType, Vector3 dir, float frameRate) {
        V_Object vObject = CreateSkeleton(position, material);
        vObject.GetLogic<V_UnitAnimation>().PlayAnimForced(unitAnimType, dir, frameRate, (UnitAnim completedUnitAnim) => vObject.DestroySelf());
        return vObject;
    }

    public static V_Object CreateSkeletonPresetAnim_DebugDash(Vector3 position) {
        return CreateSkeletonPresetAnim(position, SpriteHolder.instance.m_White, UnitAnimDefault.EffectDash, 1f, new Vector3(1, 0), Vector3.one, 0);
    }

    /// <summary>
    /// Shows an item bundle at the position.
    /// </summary>
    public static V_Object CreateItemBundle(V_ItemBundle itemBundle, Vector3 position) {
        V_Object vObject = CreateObject(V_Main.UpdateType.Main);
        Transform transform = new GameObject("ItemBundle").transform;
        transform.position = position;
        V_IObjectTransform objectTransform = new V_ObjectTransform(transform);
        vObject.AddRelatedObject(objectTransform);
        vObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectTransform.GetPosition));
        vObject.AddRelatedObject(new V_IHasItemBundle_Class(itemBundle));
        vObject.AddRelatedObject(new V_ObjectTransform_ItemBundle(objectTransform));
        return vObject;
    }

    /// <summary>
    /// An item bundle lying on the world at its own location.
    /// </summary>
    public static V_Object CreateWorldItemBundle(V_ItemBundle itemBundle) {
        return CreateItemBundle(itemBundle, itemBundle.GetWorldPosition());
    }

    /// <summary>
    /// An object that only runs the action each update.
    /// </summary>
    public static V_Object CreateDebugUpdater(Action<float> action) {
        V_Object vObject = CreateObject("DebugUpdater", V_Main.UpdateType.Main);
        vObject.CreateFunctionUpdater(action);
        return vObject;
    }

    public static V_Object CreateDebugText(Vector3 position, Func<string> GetDebugText) {
        V_Object vObject = CreateObject("DebugText", V_Main.UpdateType.Main);
        vObject.AddActiveLogic(new V_ObjectLogic_DebugText(() => position, GetDebugText));
        return vObject;
    }

    /// <summary>
    /// Runs the action after timer seconds of Main update time, then destroys itself.
    /// </summary>
    public static V_Object CreateFunctionTimerObject(Action action, float timer) {
        V_Object vObject = CreateObject("FunctionTimer", V_Main.UpdateType.Main);
        vObject.CreateFunctionTimer(() => {
            action();
            vObject.DestroySelf();
        }, timer);
        return vObject;
    }

    /// <summary>
    /// Destroys the first object with this name; false when there is none.
    /// </summary>
    public static bool TryDestroyObject(string name) {
        foreach (V_Object vObject in instanceList) {
            if (vObject.name == name) {
                vObject.DestroySelf();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forgets every object, as when the scene that holds them is unloaded; their logic is not
    /// destroyed and they run no more.
    /// </summary>
    public static void CleanUpAllObjects() {
        foreach (V_Object vObject in instanceList) {
            vObject.isDestroyed = true;
            V_Main.DeregisterOnUpdate(vObject.Update, vObject.updateType);
        }
        instanceList.Clear();
    }

    public static List<V_Object> GetList(Vector3 position, float range) {
        return GetList(position, range, QuadrantSystem.Single.Type.Object, null, int.MaxValue);
    }

    public static List<V_Object> GetList(Vector3 position, float range, QuadrantSystem.Single.Type quadrantType) {
        return GetList(position, range, quadrantType, null, int.MaxValue);
    }

    /// <summary>
    /// Objects with a position within range, in creation order, that match the quadrant type and
    /// IsValid, at most maxAmount of them. The team types match objects of that team; the other
    /// types match any object.
    /// </summary>
    public static List<V_Object> GetList(Vector3 position, float range, QuadrantSystem.Single.Type quadrantType, Func<V_Object, bool> IsValid, int maxAmount) {
        List<V_Object> vObjectList = new List<V_Object>();
        foreach (V_Object vObject in instanceList.ToArray()) {
            if (vObjectList.Count >= maxAmount) break;
            if (vObject.isDestroyed || !vObject.HasPosition() || !vObject.IsQuadrantType(quadrantType)) continue;
            if (Vector3.Distance(position, vObject.GetPosition()) > range) continue;
            if (IsValid != null && !IsValid(vObject)) continue;
            vObjectList.Add(vObject);
        }
        return vObjectList;
    }

    private bool IsQuadrantType(QuadrantSystem.Single.Type quadrantType) {
        switch (quadrantType) {
            default: return true;
            case QuadrantSystem.Single.Type.Team_Good: return Team.GetGood().IsTeam(GetTeam());
            case QuadrantSystem.Single.Type.Team_Evil: return Team.GetEvil().IsTeam(GetTeam());
            case QuadrantSystem.Single.Type.Team_One: return Team.GetOne().IsTeam(GetTeam());
        }
    }

    public static List<V_Object> GetListInsideRectArea(Vector3 lowerLeftCorner, Vector3 upperRightCorner) {
        List<V_Object> vObjectList = new List<V_Object>();
        foreach (V_Object vObject in instanceList) {
            if (!vObject.HasPosition()) continue;
            Vector3 position = vObject.GetPosition();
            if (position.x >= lowerLeftCorner.x && position.y >= lowerLeftCorner.y && position.x <= upperRightCorner.x && position.y <= upperRightCorner.y) {
                vObjectList.Add(vObject);
            }
        }
        return vObjectList;
    }

    public static List<V_Object> FilterObjectList(List<V_Object> vObjectList, Func<V_Object, bool> IsValid) {
        return vObjectList.FindAll(vObject => IsValid(vObject));
    }

    public static List<V_Object> FilterObjectList_Distance(List<V_Object> vObjectList, Vector3 position, float range) {
        return vObjectList.FindAll(vObject => Vector3.Distance(position, vObject.GetPosition()) <= range);
    }
    #endregion
}
