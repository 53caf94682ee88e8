/*
 * Supplies an arena's item placement and cleanup tasks, the cleanup of battle decorations, its
 * game mode rules and its capture-the-flag fight logic. The item handler turns spawn positions
 * into set-up tasks and floor items into clean-up tasks, and saves both to JSON. The decorations
 * handler subscribes to each guest's damage and shoot events in its constructor. It spawns blood,
 * casings, flashes and tracers, and files a destroy callback for each decoration in a spatial
 * quadrant grid. Each non-empty quadrant later becomes one clean-up task that runs its callbacks.
 * GameMode.CreateGameMode picks a mode subclass whose per-size player counts limit spawn
 * placement. The capture-the-flag handler tracks the flag carrier and the scores each frame and
 * ends the fight after three captures.
 */
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;
using System;
using CodeMonkey.Utils;
using System.Linq;

namespace BattleRoyaleTycoon {
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        private partial class ItemsHandler : Park.Item.IItemsHandler {

            /// <summary>
            /// Marks where one item goes during set-up; itemType None means an item of any type may
            /// be used. SetId and SaveId only store and return the id.
            /// </summary>
            [Serializable]
            public class ItemSpawnPosition {
                public int id;
                public Vector3 position;
                public V_Item.Type itemType;

                public ItemSpawnPosition() {
                }
                public void SetId(int id) {
                    this.id = id;
                }
                public int SaveId() {
                    return id;
                }
            }

            /// <summary>
            /// Holds the spawn positions together with the slot container's own save string, so one
            /// JsonUtility call writes both.
            /// </summary>
            [Serializable]
            private struct SaveObject {
                public List<ItemSpawnPosition> itemSpawnPositionList;
                public string itemSlotContainerSave;
            }


            /// <summary>
            /// Makes one ItemOnFloor clean-up task for every item whose location is Arena. The
            /// task's position comes from the container slot that holds that item.
            /// </summary>
            public List<CleanUpHandler.Task> GetCleanUpTaskList() {
                List<CleanUpHandler.Task> cleanUpTaskList = new List<CleanUpHandler.Task>();

                for (int i=0; i<itemList.Count; i++) {
                    Item item = itemList[i];
                    if (item.location == Item.Location.Arena) {
                        Slot slot = itemSlotContainer.GetSlotWithItem(item);

                        cleanUpTaskList.Add(new CleanUpHandler.Task.ItemOnFloor() {
                            item = item,
                            position = slot.position,
                            slot = slot,
                        });
                    }
                }

                return cleanUpTaskList;
            }

            /// <summary>
            /// Makes one queued task per spawn position. No item is chosen here: TryGetTaskFunc
            /// picks it only when it is called, so the choice depends on the container contents at
            /// that moment.
            /// </summary>
            public List<SetUpHandler.Task> GetSetUpTaskList() {
                List<SetUpHandler.Task> setUpTaskList = new List<SetUpHandler.Task>();

                for (int i = 0; i < itemSpawnPositionList.Count; i++) {
                    // This variable is declared inside the loop body, so each lambda captures its
                    // own spawn position rather than the last one.
                    ItemSpawnPosition itemSpawnPosition = itemSpawnPositionList[i];

                    SetUpHandler.Task.QueuedTask task = new SetUpHandler.Task.QueuedTask() {
                        TryGetTaskFunc = () => {
                            Slot slot;

                            // A typed position takes the highest-durability slot of that type. A
                            // None position takes the highest-durability slot of any type.
                            if (itemSpawnPosition.itemType != V_Item.Type.None) {
                                slot = itemSlotContainer.GetSlotWithItemTypeHighestDurability(itemSpawnPosition.itemType);
                            } else {
                                slot = itemSlotContainer.GetSlotHighestDurability();
                            }

                            if (slot != null && slot.item != null) {
                                Item item = slot.item;
                                // Marks the chosen item as not available before it is given to the
                                // ItemToPosition task.
                                item.SetAvailable(false);

                                return new SetUpHandler.Task.ItemToPosition() {
                                    item = item,
                                    position = itemSpawnPosition.position,
                                };
                            } else {
                                // Returns null when no slot is found or the chosen slot holds no
                                // item, so no task is produced for this position on this call.
                                return null;
                            }
                        },
                    };
                    setUpTaskList.Add(task);
                }

                return setUpTaskList;
            }

            private SaveObject GetSaveObject() {
                return new SaveObject {
                    itemSpawnPositionList = itemSpawnPositionList,
                    itemSlotContainerSave = itemSlotContainer.Save(),
                };
            }

            /// <summary>
            /// The slot container is stored as a nested JSON string inside the outer JSON.
            /// </summary>
            public string Save() => JsonUtility.ToJson(GetSaveObject());

            /// <summary>
            /// Restores the spawn positions first and then the container. Each loaded slot is then
            /// passed to AddSlot, so this must run after the container Load has filled GetSlotList.
            /// </summary>
            public void Load(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                itemSpawnPositionList = saveObject.itemSpawnPositionList;
                itemSlotContainer.Load(saveObject.itemSlotContainerSave, null);
                foreach (Slot slot in itemSlotContainer.GetSlotList()) {
                    AddSlot(slot);
                }
            }
        }

        /// <summary>
        /// Groups decoration destroy callbacks by position into quadrants of quadrantSize between
        /// minXY and maxXY. Each DecorationsSingle holds at most one DecorationObject, which
        /// collects all callbacks filed in that quadrant.
        /// </summary>
        private class DecorationsQuadrantSystem : QuadrantSystem<DecorationsQuadrantSystem.DecorationsSingle, DecorationsQuadrantSystem.DecorationObject> {

            public DecorationsQuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) : base(quadrantSize, minXY, maxXY) {
            }

            /// <summary>
            /// Files the callback with whichever single GetSingle returns for pos.
            /// </summary>
            public void AddSimpleDestroySelf(Vector3 pos, DecorationsHandler.SimpleDestroySelf simpleDestroySelf) {
                GetSingle(pos).AddSimpleDestroySelf(simpleDestroySelf);
            }

            public List<DecorationsSingle> GetDecorationObjectList() {
                return GetNotEmptySingleList();
            }

            /// <summary>
            /// Runs and clears the callbacks of every non-empty single.
            /// </summary>
            public void DestroyAll() {
                foreach (DecorationsSingle decorationsSingle in GetDecorationObjectList()) {
                    decorationsSingle.CleanUpObjects();
                }
            }

            public class DecorationsSingle : QuadrantSystemSingle<DecorationObject> {

                public DecorationsSingle(){}

                public override void Start() {
                }

                /// <summary>
                /// Creates the DecorationObject on the first callback in this quadrant; later
                /// callbacks reuse it.
                /// </summary>
                public void AddSimpleDestroySelf(DecorationsHandler.SimpleDestroySelf simpleDestroySelf) {
                    if (obj == null) {
                        obj = new DecorationObject();
                    }
                    obj.simpleDestroySelfList.Add(simpleDestroySelf);
                }

                /// <summary>
                /// The IsEmpty guard makes a second call a no-op. The callbacks run before
                /// RemoveObject drops the object from this single.
                /// </summary>
                public void CleanUpObjects() {
                    if (!IsEmpty()) {
                        obj.CleanUpObjects();
                        RemoveObject();
                    }
                }
            }

            public class DecorationObject {

                public List<DecorationsHandler.SimpleDestroySelf> simpleDestroySelfList = new List<DecorationsHandler.SimpleDestroySelf>();

                public DecorationObject() {
                }

                /// <summary>
                /// Runs every destroy callback and then clears the list, so the same decorations
                /// are not destroyed twice.
                /// </summary>
                public void CleanUpObjects() {
                    foreach (DecorationsHandler.SimpleDestroySelf simpleDestroySelf in simpleDestroySelfList) {
                        simpleDestroySelf.DestroySelf();
                    }
                    simpleDestroySelfList.Clear();
                }
            }
        }

        private class DecorationsHandler {

            private DecorationsQuadrantSystem decorationsQuadrantSystem;
            private List<V_ObjectLogic_GuestArenaAI> guestArenaAIList;

            /// <summary>
            /// Hooks the damage, shoot and extra-bullet events of each guest in the list passed
            /// here. Only guests in that list at construction time get these handlers.
            /// </summary>
            public DecorationsHandler(DecorationsQuadrantSystem decorationsQuadrantSystem, List<V_ObjectLogic_GuestArenaAI> guestArenaAIList) {
                this.decorationsQuadrantSystem = decorationsQuadrantSystem;
                this.guestArenaAIList = guestArenaAIList;

                foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                    // On damage, blood is spawned flying away from the attacker. If there is no
                    // attacker, a random direction is used instead.
                    guestArenaAI.GetHealthSystemNumber().OnDamaged += (object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) => {
                        V_Object attackerObject = e.attacker;
                        Vector3 attackerDir;
                        if (attackerObject != null) {
                            // Example: guest at (10,0,0) and attacker at (0,0,0) give direction
                            // (1,0,0), so the blood sprays away from the shooter.
                            attackerDir = (guestArenaAI.GetPosition() - attackerObject.GetPosition()).normalized;
                        } else {
                            attackerDir = UtilsClass.GetRandomDir();
                        }

                        // Spawns two blood pieces. The destroy action removes each piece's entry
                        // from the Mesh_Blood generic mesh by its index.
                        List<Blood_Handler> bloodHandlerList = Blood_Handler.SpawnBlood(2, guestArenaAI.GetPosition(), attackerDir);

                        Action destroySelfAction = () => {
                            foreach (Blood_Handler bloodHandler in bloodHandlerList) {
                                int index = bloodHandler.GetGenericMeshIndex();
                                Generic_Mesh_Script.RemoveGeneric("Mesh_Blood", index);
                            }
                        };

                        DecorationsHandler.SimpleDestroySelf simpleDestroySelf = new DecorationsHandler.SimpleDestroySelf(destroySelfAction);

                        // Both pieces are filed under the quadrant of the first piece's estimated
                        // landing point. Cleaning that quadrant removes both, even if the second
                        // lands in another quadrant.
                        decorationsQuadrantSystem.AddSimpleDestroySelf(bloodHandlerList[0].GetFinalPositionEstimate(), simpleDestroySelf);
                    };
                    guestArenaAI.OnShoot += (object sender, V_ObjectLogic_GuestArenaAI.OnShootEventArgs onShootEventArgs) => {
                        Vector3 dir = (onShootEventArgs.shootTargetPosition - guestArenaAI.GetPosition()).normalized;
                        // The casing is ejected roughly sideways. Random.Range with ints excludes
                        // the upper bound, so the angle is 90 plus -10 to 9 degrees, which is 80
                        // to 99.
                        Vector3 casingDir = dir.ApplyRotationToVector(90 + UnityEngine.Random.Range(-10, 10));

                        Bullet_Casing_Handler bulletCasing = Bullet_Casing_Handler.SpawnBulletCasing(guestArenaAI.GetPosition(), casingDir);
                        // The index is captured so the destroy action can remove this casing from
                        // the Mesh_Casing generic mesh.
                        int index = bulletCasing.GetGenericMeshIndex();

                        Action destroySelfAction = () => {
                            Generic_Mesh_Script.RemoveGeneric("Mesh_Casing", index);
                        };

                        DecorationsHandler.SimpleDestroySelf simpleDestroySelf = new DecorationsHandler.SimpleDestroySelf(destroySelfAction);

                        decorationsQuadrantSystem.AddSimpleDestroySelf(bulletCasing.GetFinalPositionEstimate(), simpleDestroySelf);

                        // The muzzle flash and the tracer both start at the skeleton's MuzzleFlash
                        // body part. The sound is chosen by the guest's weapon type.
                        V_AnimationSystem.V_UnitSkeleton unitSkeleton = (V_AnimationSystem.V_UnitSkeleton)guestArenaAI.GetParentObject().GetLogic<V_AnimationSystem.V_UnitSkeleton>();
                        Vector3 dipPos = unitSkeleton.GetBodyPartPosition("MuzzleFlash");
                        Shoot_Flash.AddFlash(dipPos);

                        WeaponTracerMesh.Create(dipPos, onShootEventArgs.shootTargetPosition);

                        V_Item.PlaySound(guestArenaAI.GetWeaponType(), guestArenaAI.GetPosition());
                    };

                    // Extra bullets only draw a tracer, with no casing, flash or sound.
                    guestArenaAI.OnShootExtraBullets += (object sender, V_ObjectLogic_GuestArenaAI.OnShootEventArgs onShootEventArgs) => {
                        V_AnimationSystem.V_UnitSkeleton unitSkeleton = (V_AnimationSystem.V_UnitSkeleton)guestArenaAI.GetParentObject().GetLogic<V_AnimationSystem.V_UnitSkeleton>();
                        Vector3 dipPos = unitSkeleton.GetBodyPartPosition("MuzzleFlash");
                        WeaponTracerMesh.Create(dipPos, onShootEventArgs.shootTargetPosition);
                    };
                }
                
                
            }

            /// <summary>
            /// Destroys every decoration still filed in the quadrant grid.
            /// </summary>
            public void DestroySelf() {
                decorationsQuadrantSystem.DestroyAll();
            }

            /// <summary>
            /// Makes one BloodOnFloor task per non-empty quadrant, placed at that quadrant's
            /// center. Casings share these tasks because they are filed in the same grid. Each
            /// task's cleanUpAction is bound to its own single's CleanUpObjects.
            /// </summary>
            public List<CleanUpHandler.Task> GetCleanUpTaskList() {
                List<CleanUpHandler.Task> cleanUpTaskList = new List<CleanUpHandler.Task>();

                List<DecorationsQuadrantSystem.DecorationsSingle> decorationsSingleList = decorationsQuadrantSystem.GetDecorationObjectList();

                foreach (DecorationsQuadrantSystem.DecorationsSingle decorationsSingle in decorationsSingleList) {
                    cleanUpTaskList.Add(new CleanUpHandler.Task.BloodOnFloor() {
                        position = decorationsSingle.GetCenterPosition(),
                        cleanUpAction = decorationsSingle.CleanUpObjects,
                    });
                }

                return cleanUpTaskList;
            }


            /// <summary>
            /// Wraps one destroy action so the quadrant grid can store and run it without knowing
            /// what kind of decoration it removes.
            /// </summary>
            public class SimpleDestroySelf {

                private Action destroySelfAction;

                public SimpleDestroySelf(Action destroySelfAction) {
                    this.destroySelfAction = destroySelfAction;
                }

                public void DestroySelf() {
                    destroySelfAction();
                }
            }

        }

        #region Game Modes
        public abstract partial class GameMode {
            /// <summary>
            /// KingOfTheHill, DeathMatch and FreeForAll have no case of their own in the static
            /// switches below, so each takes that switch's default branch.
            /// </summary>
            public enum Type {
                BattleRoyale,
                TeamDeathmatch,
                CaptureTheFlag,
                Duel,
                KingOfTheHill,
                DeathMatch,
                FreeForAll,
            }

            public Type type;
            protected ArenaSize arenaSize;

            protected GameMode() {
            }

            /// <summary>
            /// Any type without its own case gets the Battle Royale icon.
            /// </summary>
            public static Sprite GetSprite(Type gameModeType) {
                switch (gameModeType) {
                    default:
                    case Type.BattleRoyale:     return Assets.i.buildingIconAssets.arenaBRIcon;
                    case Type.TeamDeathmatch:   return Assets.i.buildingIconAssets.arenaTDMIcon;
                    case Type.CaptureTheFlag:   return Assets.i.buildingIconAssets.arenaCTFIcon;
                    case Type.Duel:             return Assets.i.buildingIconAssets.arenaDuelIcon;
                }
            }

            /// <summary>
            /// Builds the mode subclass for the type. Any type without its own case builds a
            /// BattleRoyale.
            /// </summary>
            public static GameMode CreateGameMode(Type gameModeType, ArenaSize arenaSize) {
                switch (gameModeType) {
                    default:
                    case Type.BattleRoyale:     return new BattleRoyale(arenaSize);
                    case Type.TeamDeathmatch:   return new TeamDeathmatch(arenaSize);
                    case Type.CaptureTheFlag:   return new CaptureTheFlag(arenaSize);
                    case Type.Duel:             return new Duel(arenaSize);
                }
            }

            /// <summary>
            /// The Battle Royale name is a literal; the other names come from localization.
            /// </summary>
            public static string GetNameText(Type gameModeType) {
                switch (gameModeType) {
                    default:
                    case Type.BattleRoyale:     return "Battle Royale";
                    case Type.TeamDeathmatch:       return BRT_Localization.GetString(BRT_Localization.Key.TeamDeathmatch);
                    case Type.CaptureTheFlag:       return BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag);
                    case Type.Duel:                 return BRT_Localization.GetString(BRT_Localization.Key.Duel);
                }
            }

            public static string GetNameShortText(Type gameModeType) {
                switch (gameModeType) {
                    default:
                    case Type.BattleRoyale:     return "BR";
                    case Type.TeamDeathmatch:   return "TDM";
                    case Type.CaptureTheFlag:   return "CTF";
                    case Type.Duel:             return "Duel";
                }
            }

            /// <summary>
            /// Battle Royale shows one number; every other type shows "NvsN". Example:
            /// TeamDeathmatch with Large gives "10vs10".
            /// </summary>
            public static string GetPlayerCountString(Type gameModeType, ArenaSize arenaSize) {
                switch (gameModeType) {
                    case Type.BattleRoyale:
                        return "" + GetTeamPlayerCount(gameModeType, arenaSize);
                    default:
                        return "" + GetTeamPlayerCount(gameModeType, arenaSize) + "vs" + GetTeamPlayerCount(gameModeType, arenaSize);
                }
            }

            /// <summary>
            /// Static per-team counts that match the subclass overrides below. Example:
            /// CaptureTheFlag with Medium returns 6. A type without its own case uses the Duel
            /// branch and gets 1.
            /// </summary>
            public static int GetTeamPlayerCount(Type gameModeType, ArenaSize arenaSize) {
                switch (gameModeType) {
                    case Type.BattleRoyale: {
                        switch (arenaSize) {
                            default:
                            case ArenaSize.Small:   return 15;
                            case ArenaSize.Medium:  return 15;
                            case ArenaSize.Large:   return 30;
                        }
                    }
                    case Type.TeamDeathmatch: {
                        switch (arenaSize) {
                            default:
                            case ArenaSize.Small:   return 5;
                            case ArenaSize.Medium:  return 5;
                            case ArenaSize.Large:   return 10;
                        }
                    }
                    case Type.CaptureTheFlag: {
                        switch (arenaSize) {
                            default:
                            case ArenaSize.Small:   return 3;
                            case ArenaSize.Medium:  return 6;
                            case ArenaSize.Large:   return 10;
                        }
                    }
                    default:
                    case Type.Duel: {
                        switch (arenaSize) {
                            default:
                            case ArenaSize.Small:   return 1;
                            case ArenaSize.Medium:  return 1;
                            case ArenaSize.Large:   return 1;
                        }
                    }
                }
            }

            public virtual string GetNameString() {
                return GetNameText(type);
            }

            /// <summary>
            /// Subclasses override this. The base logs an error and returns "1vs1".
            /// </summary>
            public virtual string GetPlayerCountString() {
                Debug.LogError("Base.GetPlayerCountString();");
                return "1vs1";
            }

            /// <summary>
            /// Default rule: one more spawn is allowed while the total across all teams is below
            /// GetPlayerCountMax. Example: Battle Royale Large has a max of 30, so a spawn may be
            /// added while 29 or fewer exist.
            /// </summary>
            public virtual bool CanAddPlayerSpawn(ArenaTeam arenaTeam, ArenaSpawnPositions arenaSpawnPositions) {
                return arenaSpawnPositions.GetSpawnPositionList().Count < GetPlayerCountMax();
            }

            /// <summary>
            /// Base defaults are 50 per team, so a max of 100 players, a min of 2, and 50 for both
            /// item counts.
            /// </summary>
            public virtual int GetTeamPlayerCount() => 50;
            public virtual int GetPlayerCountMax() => GetTeamPlayerCount() * 2;
            public virtual int GetPlayerCountMin() => 2;
            public virtual int GetItemCountMin() => 50;
            public virtual int GetItemCountMax() => 50;

            /// <summary>
            /// The base mode needs no extra placed objects.
            /// </summary>
            public virtual bool HasAllObjectsPlaced(BaseBuildingManager buildingManager) {
                return true;
            }

            /// <summary>
            /// The base saves an empty string, and its Load only logs an error, so each subclass
            /// overrides both.
            /// </summary>
            public virtual string Save() => string.Empty;

            public virtual void Load(string saveJson) {
                Debug.LogError("Error: Loading Base GameMode");
            }

            public partial class BattleRoyale : GameMode {
                public BattleRoyale(ArenaSize arenaSize) {
                    this.type = Type.BattleRoyale;
                    this.arenaSize = arenaSize;
                }

                public override int GetTeamPlayerCount() {
                    switch (arenaSize) {
                        default:
                        case ArenaSize.Small:   return 15;
                        case ArenaSize.Medium:  return 15;
                        case ArenaSize.Large:   return 30;
                    }
                }
                /// <summary>
                /// One shared pool of players, so the max is the per-size count itself, not
                /// doubled. The min of 2 is inherited.
                /// </summary>
                public override int GetPlayerCountMax() => GetTeamPlayerCount();
                public override string GetPlayerCountString() => "" + GetTeamPlayerCount();

                /// <summary>
                /// This mode keeps no state beyond its type and size. Save writes an empty object,
                /// and Load parses the JSON but discards the result.
                /// </summary>
                private SaveObject GetSaveObject() {
                    return new SaveObject {
                    };
                }

                public override string Save() => JsonUtility.ToJson(GetSaveObject());

                public override void Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                }
            }

            public partial class TeamDeathmatch : GameMode {
                public TeamDeathmatch(ArenaSize arenaSize) {
                    this.type = Type.TeamDeathmatch;
                    this.arenaSize = arenaSize;
                }

                /// <summary>
                /// Counts only the spawns of the given team against the per-team cap. Example: with
                /// Small (5 per team) and 5 red spawns, red is refused but blue is still allowed.
                /// </summary>
                public override bool CanAddPlayerSpawn(ArenaTeam arenaTeam, ArenaSpawnPositions arenaSpawnPositions) {
                    int teamPlayerCountMax = GetTeamPlayerCount();

                    int spawnCount = 0;
                    foreach (ArenaSpawnPositions.SpawnPosition spawnPosition in arenaSpawnPositions.GetSpawnPositionList()) {
                        if (spawnPosition.team == arenaTeam) {
                            spawnCount++;
                        }
                    }

                    return spawnCount < teamPlayerCountMax;
                }

                public override int GetTeamPlayerCount() {
                    switch (arenaSize) {
                        default:
                        case ArenaSize.Small:   return 5;
                        case ArenaSize.Medium:  return 5;
                        case ArenaSize.Large:   return 10;
                    }
                }
                public override int GetPlayerCountMax() => GetTeamPlayerCount() * 2;
                /// <summary>
                /// Min equals max, so both teams must be full, for example 10 players for Small.
                /// </summary>
                public override int GetPlayerCountMin() => GetPlayerCountMax();
                public override string GetPlayerCountString() => "" + GetTeamPlayerCount() + "vs" + GetTeamPlayerCount();

                private SaveObject GetSaveObject() {
                    return new SaveObject {
                    };
                }

                public override string Save() => JsonUtility.ToJson(GetSaveObject());

                public override void Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                }
            }

            /// <summary>
            /// Besides the counts, this mode stores the flag's start position and one base position
            /// per team.
            /// </summary>
            public class CaptureTheFlag : GameMode {

                public Vector3 flagPosition;
                public Vector3 redTeamBasePosition;
                public Vector3 blueTeamBasePosition;
                public Vector3 greenTeamBasePosition;
                public Vector3 yellowTeamBasePosition;

                public CaptureTheFlag(ArenaSize arenaSize) {
                    this.type = Type.CaptureTheFlag;
                    this.arenaSize = arenaSize;
                }

                /// <summary>
                /// Uses the same per-team spawn cap as TeamDeathmatch.
                /// </summary>
                public override bool CanAddPlayerSpawn(ArenaTeam arenaTeam, ArenaSpawnPositions arenaSpawnPositions) {
                    int teamPlayerCountMax = GetTeamPlayerCount();

                    int spawnCount = 0;
                    foreach (ArenaSpawnPositions.SpawnPosition spawnPosition in arenaSpawnPositions.GetSpawnPositionList()) {
                        if (spawnPosition.team == arenaTeam) {
                            spawnCount++;
                        }
                    }

                    return spawnCount < teamPlayerCountMax;
                }

                public override int GetTeamPlayerCount() {
                    switch (arenaSize) {
                        default:
                        case ArenaSize.Small:   return 3;
                        case ArenaSize.Medium:  return 6;
                        case ArenaSize.Large:   return 10;
                    }
                }
                public override int GetPlayerCountMax() => GetTeamPlayerCount() * 2;
                public override int GetPlayerCountMin() => GetPlayerCountMax();
                public override string GetPlayerCountString() => "" + GetTeamPlayerCount() + "vs" + GetTeamPlayerCount();

                public void SetFlagPosition(Vector3 flagPosition) {
                    this.flagPosition = flagPosition;
                }

                /// <summary>
                /// A team value without its own case writes to the blue base. GetTeamBasePosition
                /// below reads from the blue base in the same case.
                /// </summary>
                public void SetTeamBasePosition(ArenaTeam team, Vector3 teamBasePosition) {
                    switch (team) {
                        case ArenaTeam.Red:     redTeamBasePosition     = teamBasePosition; break;
                        default:
                        case ArenaTeam.Blue:    blueTeamBasePosition    = teamBasePosition; break;
                        case ArenaTeam.Green:   greenTeamBasePosition   = teamBasePosition; break;
                        case ArenaTeam.Yellow:  yellowTeamBasePosition  = teamBasePosition; break;
                    }
                }

                public Vector3 GetTeamBasePosition(ArenaTeam team) {
                    switch (team) {
                        case ArenaTeam.Red:     return redTeamBasePosition;
                        default:
                        case ArenaTeam.Blue:    return blueTeamBasePosition;
                        case ArenaTeam.Green:   return greenTeamBasePosition;
                        case ArenaTeam.Yellow:  return yellowTeamBasePosition;
                    }
                }

                /// <summary>
                /// At least one flag position object and two base position objects must be placed
                /// before this mode counts as ready.
                /// </summary>
                public override bool HasAllObjectsPlaced(BaseBuildingManager buildingManager) {
                    if (buildingManager.GetAmountOfType(typeof(Arena.FlagPositionBuildingObject)) < 1) return false;
                    if (buildingManager.GetAmountOfType(typeof(Arena.BasePositionBuildingObject)) < 2) return false;
                    
                    return true;
                }

                #region Save
                /// <summary>
                /// All five positions are persisted; the player counts come from the arena size
                /// instead.
                /// </summary>
                [Serializable]
                private struct SaveObject {
                    public Vector3 flagPosition;
                    public Vector3 redTeamBasePosition;
                    public Vector3 blueTeamBasePosition;
                    public Vector3 greenTeamBasePosition;
                    public Vector3 yellowTeamBasePosition;
                }

                private SaveObject GetSaveObject() {
                    return new SaveObject {
                        flagPosition = flagPosition,
                        redTeamBasePosition = redTeamBasePosition,
                        blueTeamBasePosition = blueTeamBasePosition,
                        greenTeamBasePosition = greenTeamBasePosition,
                        yellowTeamBasePosition = yellowTeamBasePosition,
                    };
                }

                public override string Save() => JsonUtility.ToJson(GetSaveObject());

                /// <summary>
                /// Overwrites all five positions with the loaded values.
                /// </summary>
                public override void Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                    this.flagPosition = saveObject.flagPosition;
                    this.redTeamBasePosition = saveObject.redTeamBasePosition;
                    this.blueTeamBasePosition = saveObject.blueTeamBasePosition;
                    this.greenTeamBasePosition = saveObject.greenTeamBasePosition;
                    this.yellowTeamBasePosition = saveObject.yellowTeamBasePosition;
                }
                #endregion
            }

            public partial class Duel : GameMode {
                /// <summary>
                /// One player per team at every size, so the max is 2. The min of 2 is inherited.
                /// </summary>
                public Duel(ArenaSize arenaSize) {
                    this.type = Type.Duel;
                    this.arenaSize = arenaSize;
                }

                public override int GetTeamPlayerCount() {
                    switch (arenaSize) {
                        default:
                        case ArenaSize.Small: return 1;
                        case ArenaSize.Medium: return 1;
                        case ArenaSize.Large: return 1;
                    }
                }
                public override int GetPlayerCountMax() => GetTeamPlayerCount() * 2;
                public override string GetPlayerCountString() => "" + GetTeamPlayerCount() + "vs" + GetTeamPlayerCount();

                private SaveObject GetSaveObject() {
                    return new SaveObject {
                    };
                }

                public override string Save() => JsonUtility.ToJson(GetSaveObject());

                public override void Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                }
            }
        }

        #endregion

        #region Arena Fight Logic
        private partial class CaptureTheFlag_ArenaFightHandler : ArenaFightHandler {

            /// <summary>
            /// A null guestCarryingFlag means the flag is lying free. Only red and blue scores are
            /// kept.
            /// </summary>
            private GameMode.CaptureTheFlag captureTheFlagGameMode;
            private V_Object flagObject;
            private V_ObjectLogic_GuestArenaAI guestCarryingFlag;
            private int scoreRed, scoreBlue;

            /// <summary>
            /// Builds the flag as a yellow sprite scaled by 7 and places it at the mode's flag
            /// position. Sorting order 10000 keeps it drawn above lower-ordered sprites.
            /// </summary>
            public CaptureTheFlag_ArenaFightHandler(BuildingQuadrantSystem buildingQuadrantSystem, ItemsHandler itemsHandler, List<V_ObjectLogic_GuestArenaAI> guestArenaAIList, Action onFightCompleteAction, GameMode.CaptureTheFlag captureTheFlagGameMode, Arena.MapUsageQuadrantSystem mapUsageQuadrantSystem, ArenaDesireMap arenaDesireMap, ArenaPlacedItemsHandler arenaPlacedItemsHandler) : base(buildingQuadrantSystem, itemsHandler, guestArenaAIList, onFightCompleteAction, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler) {
                this.captureTheFlagGameMode = captureTheFlagGameMode;

                GameObject flagGameObject = new GameObject();
                flagGameObject.AddComponent<SpriteRenderer>().sprite = Assets.i.s_ArenaFlag;
                flagGameObject.GetComponent<SpriteRenderer>().color = Color.yellow;
                flagGameObject.GetComponent<SpriteRenderer>().sortingOrder = 10000;
                flagGameObject.transform.localScale = Vector3.one * 7f;
                flagObject = V_Object.CreateObjectGameObject(flagGameObject);
                flagObject.GetLogic<V_IObjectTransform>().SetPosition(captureTheFlagGameMode.flagPosition);

                scoreRed = 0;
                scoreBlue = 0;
            }

            private bool IsFlagOnFloor() {
                return guestCarryingFlag == null;
            }

            private bool IsGuestCarryingFlag(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                return !IsFlagOnFloor() && guestArenaAI == guestCarryingFlag;
            }

            /// <summary>
            /// Returns a point offset from the flag by UtilsClass.GetRandomDir(50f). After
            /// FightComplete sets flagObject to null, it falls back to the stored flag start
            /// position.
            /// </summary>
            private Vector3 GetRandomPositionNearFlagWithinLineOfSight() {
                if (flagObject != null) {
                    return flagObject.GetPosition() + UtilsClass.GetRandomDir(50f);
                } else {
                    return captureTheFlagGameMode.flagPosition;
                }
            }

            /// <summary>
            /// The carrier heads to its own team's base. Every other guest heads near the flag,
            /// whether or not it is being carried.
            /// </summary>
            public override Vector3 GetGuestMoveToPosition(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                if (IsGuestCarryingFlag(guestArenaAI)) {
                    return captureTheFlagGameMode.GetTeamBasePosition(guestArenaAI.GetTeam());
                }

                if (IsFlagOnFloor()) {
                    return GetRandomPositionNearFlagWithinLineOfSight();
                }

                return GetRandomPositionNearFlagWithinLineOfSight();
            }

            public override V_ObjectLogic_GuestArenaAI GetTargetInRange(V_ObjectLogic_GuestArenaAI attacker) {
                if (IsGuestCarryingFlag(attacker)) {
                    // Guest can't Shoot because he's carrying the flag
                    return null;
                } else {
                    // Guest can shoot
                    return base.GetTargetInRange(attacker);
                }
            }

            /// <summary>
            /// Runs the base update first and does nothing more once the fight is completed.
            /// </summary>
            public override void Update(float deltaTime) {
                base.Update(deltaTime);

                if (IsFightCompleted()) {
                    // Fight completed
                    return;
                }

                if (IsFlagOnFloor()) {
                    // Every living Guest near the flag tries to grab it
                    float grabForFlagDistance = 50f;
                    foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                        if (guestArenaAI.IsDead()) continue;

                        if (!guestArenaAI.CanMoveToGrabObject()) continue;

                        if (Vector3.Distance(guestArenaAI.GetPosition(), flagObject.GetPosition()) <= grabForFlagDistance) {
                            // Close enough to flag
                            float grabDistanceMin = 10f;
                            // The first guest to arrive while the flag is free becomes the carrier
                            // and is sent to its base, so later arrivals find it taken. The second
                            // callback reports true as soon as someone holds the flag.
                            guestArenaAI.MoveToGrabObject(flagObject.GetPosition(), grabDistanceMin, (grabGuestArenaAI)=> {
                                if (IsFlagOnFloor()) {
                                    guestCarryingFlag = grabGuestArenaAI;
                                    guestCarryingFlag.MoveTo(captureTheFlagGameMode.GetTeamBasePosition(guestCarryingFlag.GetTeam()));
                                }
                            }, (grabGuestArenaAI)=> {
                                if (!IsFlagOnFloor()) {
                                    // Another guest grabbed flag already!
                                    return true;
                                } else {
                                    return false;
                                }
                            });
                        }
                    }
                } else {
                    // Guest is carrying flag
                    flagObject.GetLogic<V_IObjectTransform>().SetPosition(guestCarryingFlag.GetPosition());

                    // Check if gone back to base
                    float enterBaseMaxDistance = 10f;
                    // A carrier within 10 units of its own base scores, and the flag is reset to
                    // its start position.
                    if (Vector3.Distance(guestCarryingFlag.GetPosition(), captureTheFlagGameMode.GetTeamBasePosition(guestCarryingFlag.GetTeam())) <= enterBaseMaxDistance) {
                        // Entered Team Base
                        flagObject.GetLogic<V_IObjectTransform>().SetPosition(captureTheFlagGameMode.flagPosition); // Move flag back to its start position

                        // Score!!!
                        switch (guestCarryingFlag.GetTeam()) {
                            // Only Red and Blue have scores. Any other team's capture counts
                            // toward Red through the default case.
                            default:
                            case ArenaTeam.Red:     scoreRed++;     break;
                            case ArenaTeam.Blue:    scoreBlue++;    break;
                        }

                        // Clearing the carrier frees the flag at its start position for the next
                        // frame's grab check.
                        guestCarryingFlag = null;

                        TestArenaOver();
                    }
                }
            }

            private void TestArenaOver() {
                // The fight ends after three captures in total across both teams, for example 2 to
                // 1.
                if (scoreRed + scoreBlue >= 3) {
                    TellAllGuestsToLeaveArena();
                    FightComplete();
                }
            }

            /// <summary>
            /// Destroys the flag and nulls the reference before the base completion runs.
            /// GetRandomPositionNearFlagWithinLineOfSight then falls back to the stored position.
            /// </summary>
            protected override void FightComplete() {
                flagObject.DestroySelf();
                flagObject = null;
                base.FightComplete();
            }

            protected override void GuestArenaAI_OnDead(V_ObjectLogic_GuestArenaAI deadGuestArenaAI) {

                // A dying carrier drops the flag. Its position is only moved while carried, so it
                // stays where the carrier last was.
                if (IsGuestCarryingFlag(deadGuestArenaAI)) {
                    guestCarryingFlag = null;
                }

                // Respawn after a while
                float respawnAfter = 2.5f;
                // Dead guests come back after 2.5 seconds instead of staying out of the fight.
                deadGuestArenaAI.RespawnWithTimer(respawnAfter);
            }

        }
        #endregion
    }
}
