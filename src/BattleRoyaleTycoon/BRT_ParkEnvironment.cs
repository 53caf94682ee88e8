/*
 * Manages the decorative objects placed on the park grid and the decoration-value map built from
 * them. Placement starts in TryAddObject, which checks the footprint with the building manager. It
 * then goes to AddObject, which maps an Env_-prefixed enum value to a nested EnvironmentObject
 * subclass by name and builds it through reflection; each subclass constructor calls Setup to
 * register its footprint. AddEnvironmentObject and RemoveEnvironmentObject keep the list of live
 * objects, rebuild the whole quadrant system after every change, and then raise
 * OnQuadrantSystemRefreshed. Saving writes the class name, position and direction as JSON, and
 * Load_Static finds the class by that name to rebuild the object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using CodeMonkey.Utils;
using PosXY_Int = MyUtils.PosXY_Int;

namespace BattleRoyaleTycoon {
    public class BRT_ParkEnvironment {

        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed environment;
        /// nothing in this class clears it.
        /// </summary>
        public static BRT_ParkEnvironment instance;

        /// <summary>
        /// Each object added through AddEnvironmentObject is also handed to this handler.
        /// RemoveEnvironmentObject does not touch it, so removal from the handler has to happen on
        /// the object's own RemoveObject path.
        /// </summary>
        private Park.ParkPlacedObjectHandler parkPlacedObjectHandler;
        /// <summary>
        /// Holds the per-cell decoration values that the GetEnvironmentValueNormalized overloads
        /// read. Every add or remove here resets it and refills it from environmentObjectList.
        /// </summary>
        private Park.DecorationsQuadrantSystem decorationsQuadrantSystem;
        /// <summary>
        /// Every object in this list adds its contribution to the quadrant system on each rebuild.
        /// An object built by a subclass Load is not in this list until it is passed to
        /// AddEnvironmentObject.
        /// </summary>
        private List<EnvironmentObject> environmentObjectList;

        /// <summary>
        /// Stores the two collaborators and starts with an empty list. No refresh runs here, so the
        /// quadrant system keeps whatever values it already had until the first add or remove.
        /// </summary>
        public BRT_ParkEnvironment(Park.ParkPlacedObjectHandler parkPlacedObjectHandler, Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
            instance = this;
            this.parkPlacedObjectHandler = parkPlacedObjectHandler;
            this.decorationsQuadrantSystem = decorationsQuadrantSystem;
            
            environmentObjectList = new List<EnvironmentObject>();
        }

        /// <summary>
        /// Raised only at the end of a rebuild, after every listed object has added its value, so
        /// handlers read the complete new map.
        /// </summary>
        public event EventHandler OnQuadrantSystemRefreshed;

        /// <summary>
        /// Size comes from the matching subclass's own GetSize for this direction, so a rotated
        /// Bush or Fence is checked with its rotated footprint. It returns false with no side
        /// effects when the area is invalid or occupied. When it returns true, the object has been
        /// built, registered with the building manager, added to the handler and the map has been
        /// rebuilt.
        /// </summary>
        public bool TryAddObject(Park.ParkPlacedObjectHandler.Type type, PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
            PosXY_Int size = EnvironmentObject.GetSize(type, buildingDir);
            if (Park.buildingManager.IsValidAndEmptyWithSize(quadrantPosition, size)) {
                AddObject(type, quadrantPosition, buildingDir);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Finds the nested class whose name equals the enum name with its first four characters
        /// removed. For example, Env_FlowerPot_2 becomes FlowerPot_2, which matches class
        /// FlowerPot_2. This method does no occupancy check, so a caller that skips TryAddObject
        /// must check the area itself.
        /// </summary>
        public void AddObject(Park.ParkPlacedObjectHandler.Type objectType, PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
            // Substring drops exactly the length of Env_ without checking that the prefix is
            // there, so an enum name shorter than four characters throws
            // ArgumentOutOfRangeException.
            string typeName = objectType.ToString().Substring("Env_".Length);
            foreach (Type type in EnvironmentObject.subTypeArr) {
                if (type.Name == typeName) {
                    // Every nested subclass declares a public constructor taking (PosXY_Int, Dir),
                    // and that constructor calls Setup. By the time Invoke returns, the instance's
                    // footprint is already registered with the building manager.
                    EnvironmentObject envObj = (EnvironmentObject)type
                        .GetConstructor(new Type[] { typeof(PosXY_Int), typeof(Park.BuildingObject.Dir) })
                        .Invoke(new object[] { quadrantPosition, buildingDir });
                    // Only the first name match is built and added; the return stops the loop and
                    // keeps the error below from being logged.
                    AddEnvironmentObject(envObj);
                    return;
                }
            }
            // Reached only when no nested type name matches. Nothing is built, added or refreshed,
            // and the method returns normally instead of throwing.
            Debug.LogError("ERROR: Unknown object type: " + objectType);
        }

        /// <summary>
        /// The object is put in the list before the rebuild so that its own contribution is part of
        /// the refreshed values; the other way round it would be missing until the next change.
        /// </summary>
        public void AddEnvironmentObject(EnvironmentObject environmentObject) {
            environmentObjectList.Add(environmentObject);
            parkPlacedObjectHandler.AddObject(environmentObject);
            RefreshDecorationsQuadrantSystem();
        }

        /// <summary>
        /// List.Remove does nothing if the object is absent, but the rebuild still runs and the
        /// event still fires in that case.
        /// </summary>
        public void RemoveEnvironmentObject(EnvironmentObject environmentObject) {
            environmentObjectList.Remove(environmentObject);
            RefreshDecorationsQuadrantSystem();
        }

        /// <summary>
        /// Rebuilds instead of subtracting: the values are reset first, then each listed object
        /// adds its contribution again. Each add or remove therefore costs one pass over all
        /// objects, but removal needs no per-object undo. Without the reset, every refresh would
        /// stack each object's value once more.
        /// </summary>
        private void RefreshDecorationsQuadrantSystem() {
            decorationsQuadrantSystem.ResetDecorationValue();
            foreach (EnvironmentObject environmentObject in environmentObjectList) {
                environmentObject.AddToDecorationsQuadrantSystem(decorationsQuadrantSystem);
            }
            // The null check avoids a NullReferenceException when nothing has subscribed.
            if (OnQuadrantSystemRefreshed != null) OnQuadrantSystemRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Converts the world point to a quadrant cell using the quadrant system's own mapping,
        /// then reads that cell through the PosXY_Int overload.
        /// </summary>
        public float GetEnvironmentValueNormalized(Vector3 worldPosition) {
            return GetEnvironmentValueNormalized(decorationsQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition));
        }

        /// <summary>
        /// Passes the cell's x and y straight through; what happens for cells outside the map is up
        /// to the quadrant system.
        /// </summary>
        public float GetEnvironmentValueNormalized(PosXY_Int posXY) {
            return decorationsQuadrantSystem.GetDecorationValueNormalized(posXY.x, posXY.y);
        }

        /// <summary>
        /// Base class for every placeable decoration. The reflection lookups in AddObject, GetSize
        /// and Load_Static call three things by name and signature, so each nested subclass must
        /// supply a (PosXY_Int, Dir) constructor, a public static GetSize(Dir) and a public static
        /// Load(string). Its class name must also equal the placed-object enum name without the
        /// Env_ prefix.
        /// </summary>
        public abstract class EnvironmentObject : Park.ParkPlacedObjectHandler.ParkPlacedObject {
            /// <summary>
            /// GetNestedTypes with no flags returns only public nested types, so the private
            /// SaveObject is left out while the public EnvironmentBaseSaveObject struct sits in the
            /// array alongside the subclasses. Every lookup picks by exact name, and the array is
            /// filled once when the class is first used.
            /// </summary>
            public static Type[] subTypeArr = typeof(EnvironmentObject).GetNestedTypes();

            /// <summary>
            /// Created in Setup from this object and handed to the building manager as the info for
            /// the registered footprint.
            /// </summary>
            protected Park.ParkBuildingInfo.EnvironmentObjectInfo environmentObjectInfo;

            [Serializable]
            private struct SaveObject {
                /// <summary>
                /// Holds GetType().Name, for example Statue, with no Env_ prefix; Load_Static
                /// matches against names in this form.
                /// </summary>
                public string type;
                public Park.ParkPlacedObjectHandler.ParkPlacedObject.BaseSaveObject baseSaveObject;
                public EnvironmentBaseSaveObject environmentBaseSaveObject;
            }

            [Serializable]
            public struct EnvironmentBaseSaveObject {
                public Park.BuildingObject.Dir buildingDir;
            }

            /// <summary>
            /// Assigned in Setup and written to the save. Bush, Fence and Fence_2 read it when
            /// picking sprites, and rotated subclasses use it for their footprint.
            /// </summary>
            protected Park.BuildingObject.Dir buildingDir;

            /// <summary>
            /// Protected and empty: all state comes from Setup, which each subclass constructor
            /// calls.
            /// </summary>
            protected EnvironmentObject() { }

            /// <summary>
            /// Each subclass builds its own world sprite, taking the world position from the given
            /// parkBuildingObject.
            /// </summary>
            public abstract V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject);
            /// <summary>
            /// Called only during a rebuild, after the reset, once for each listed object.
            /// </summary>
            public abstract void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem);

            /// <summary>
            /// Dispatches to the subclass's static GetSize(Dir) using the same name mapping as
            /// AddObject. Type.GetMethod with default flags does not return base-class statics, so
            /// this finds the subclass's one-argument GetSize and not this two-argument one. With
            /// no match it logs an error and returns a default PosXY_Int.
            /// </summary>
            public static PosXY_Int GetSize(Park.ParkPlacedObjectHandler.Type objectType, Park.BuildingObject.Dir buildingDir) {
                string typeName = objectType.ToString().Substring("Env_".Length);
                foreach (Type type in EnvironmentObject.subTypeArr) {
                    if (type.Name == typeName) {
                        return (PosXY_Int)type
                            .GetMethod("GetSize")
                            .Invoke(null, new object[] { buildingDir });
                    }
                }

                Debug.LogError("ERROR: Unknown object type: " + objectType);
                return new PosXY_Int();
            }

            /// <summary>
            /// Packs the direction, which is the only environment-specific part of the save.
            /// </summary>
            protected EnvironmentBaseSaveObject GetEnvironmentBaseSaveObject() {
                return new EnvironmentBaseSaveObject {
                    buildingDir = buildingDir,
                };
            }

            /// <summary>
            /// Combines the class name, the base fields from GetBaseSaveObject and the direction
            /// into one struct for JsonUtility.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                    environmentBaseSaveObject = GetEnvironmentBaseSaveObject()
                };
            }

            /// <summary>
            /// JsonUtility serializes the struct's public fields, which is why SaveObject and the
            /// structs it contains are marked Serializable.
            /// </summary>
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// Shared body of every subclass constructor. Position and direction are assigned
            /// before the info object is built from this, and registration with the building
            /// manager comes last, returning the buildingObject kept by the base. The size is
            /// passed in because each subclass computes it from its own GetSize.
            /// </summary>
            protected void Setup(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir, PosXY_Int size) {
                this.quadrantPosition = quadrantPosition;
                this.buildingDir = buildingDir;
                environmentObjectInfo = new Park.ParkBuildingInfo.EnvironmentObjectInfo(this);
                buildingObject = Park.buildingManager.AddParkBuildingInfo(quadrantPosition, size, environmentObjectInfo);
            }

            /// <summary>
            /// Common visual: the sprite is placed at the building position plus Vector3.one * 5 *
            /// 0.5 * -1, which is (-2.5, -2.5, -2.5). It uses scale 1, a white tint and a shadow
            /// component. Statue, Bush, Fence and Fence_2 build their own visuals instead.
            /// </summary>
            protected V_Object CreateVisualDefault(Park.ParkBuildingObject parkBuildingObject, Sprite sprite) {
                Vector3 offset = Vector3.one * 5f * .5f * -1;
                float cellSizeMod = 1;
                World_Sprite worldSprite = World_Sprite.Create(
                    parkBuildingObject.GetPosition() + offset,
                    Vector3.one * cellSizeMod, 
                    sprite, Color.white);
                // On this path a shadow is always added; among the custom visuals only Statue adds
                // one, while Bush and both fences do not.
                worldSprite.gameObject.AddComponent<AddSpriteShadow>();
                return V_Object.CreateObjectGameObject(worldSprite.gameObject);
            }

            /// <summary>
            /// Runs the base removal first, then drops this object from the environment list
            /// through Park.parkEnvironment, which rebuilds the map without this object's
            /// contribution.
            /// </summary>
            public override void RemoveObject() {
                base.RemoveObject();
                Park.parkEnvironment.RemoveEnvironmentObject(this);
            }

            /// <summary>
            /// Rebuilds an object from JSON by calling the matching subclass's static Load(string).
            /// objectType is compared with the class name as it is, with no prefix stripped, so it
            /// must be a bare name such as Statue, the same form Save writes.
            /// </summary>
            public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load_Static(string saveJson, string objectType) {
                foreach (Type type in EnvironmentObject.subTypeArr) {
                    if (type.Name == objectType) {
                        return (Park.ParkPlacedObjectHandler.ParkPlacedObject)type
                            .GetMethod("Load")
                            .Invoke(null, new object[] { saveJson });
                    }
                }
                // Unknown names give null and log nothing, unlike AddObject and GetSize.
                return null;
            }

            
            //
            // Definitions of each environment object
            //
            public class Statue : EnvironmentObject {
                /// <summary>
                /// Like every subclass constructor here, it takes the size from its own GetSize,
                /// and Setup registers that footprint with the building manager.
                /// </summary>
                public Statue(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// Fixed 4 by 4 footprint; the direction is ignored, so rotation never changes the
                /// occupied area.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(4, 4); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Statue; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    // Unlike the default visual, the sprite sits exactly at the building position
                    // with no offset and is scaled to 0.8.
                    Vector3 offset = new Vector3(0, 0);
                    float cellSizeMod = .8f;
                    World_Sprite worldSprite = World_Sprite.Create(
                        parkBuildingObject.GetPosition() + offset,
                        Vector3.one * cellSizeMod,
                        Assets.i.environmentObjects.s_Statue, Color.white);
                    worldSprite.gameObject.AddComponent<AddSpriteShadow>();
                    return V_Object.CreateObjectGameObject(worldSprite.gameObject);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    // Contributes one cell in from the corner, at quadrantPosition + (1, 1); for
                    // example, a statue at (10, 6) adds at (11, 7). It passes 100, 5, 35 where
                    // every other subclass passes 20, 2, 20.
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(1, 1), 100, 5, 35);
                }
                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    // Takes the position from the base part and the direction from the environment
                    // part, then runs the normal constructor. Loading therefore registers the
                    // footprint again but does not add the object to the environment list.
                    return new EnvironmentObject.Statue(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Bush : EnvironmentObject {
                public Bush(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// The footprint is the 3 by 1 base size passed through RotateSize with the
                /// direction, so it follows rotation; Fence and Fence_2 use the same rule.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return Park.BuildingObject.RotateSize(new PosXY_Int(3, 1), buildingDir); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Bush; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    Vector3 offset = Vector3.one * 5f * .5f * -1;
                    float cellSizeMod = 1;
                    Sprite sprite = Assets.i.environmentObjects.s_Bush_Down;
                    // Up and Down use the Down sprite, and Right and Left use the Right sprite.
                    // The default label shares the Up and Down case, so any other value falls back
                    // to the Down sprite.
                    switch (buildingDir) {
                        default:
                        case Park.BuildingObject.Dir.Up:
                        case Park.BuildingObject.Dir.Down:  sprite = Assets.i.environmentObjects.s_Bush_Down; break;
                        case Park.BuildingObject.Dir.Right:
                        case Park.BuildingObject.Dir.Left:  sprite = Assets.i.environmentObjects.s_Bush_Right; break;
                    }
                    // Same -2.5 offset and scale 1 as the default visual, but no shadow component
                    // is added.
                    World_Sprite worldSprite = World_Sprite.Create(
                        parkBuildingObject.GetPosition() + offset,
                        Vector3.one * cellSizeMod,
                        sprite, Color.white);
                    return V_Object.CreateObjectGameObject(worldSprite.gameObject);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    // Adding (0, 0) leaves the position unchanged, so the contribution lands on
                    // the footprint's corner cell; the remaining subclasses below contribute the
                    // same way.
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Bush(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Barrel : EnvironmentObject {
                public Barrel(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// 1 by 1 whatever the direction, like Crate, the flags, the flower pots and the
                /// lamps.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Barrel; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    // Uses the shared default visual with its own sprite, so the saved direction
                    // has no effect on how it looks.
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Barrel);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    // Same load path as Statue: the direction is restored but changes neither size
                    // nor sprite for this class.
                    return new EnvironmentObject.Barrel(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Crate : EnvironmentObject {
                public Crate(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Crate; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    // Shared default visual with the crate sprite, so it gets the shadow and the
                    // -2.5 offset.
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Crate);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Crate(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Flag : EnvironmentObject {
                public Flag(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Flag; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    // Flag and Flag_2 differ only in sprite and enum value; footprint and
                    // contribution are the same.
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Flag);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Flag(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Flag_2 : EnvironmentObject {
                public Flag_2(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Flag_2; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Flag_2);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Flag_2(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class FlowerGarden : EnvironmentObject {
                public FlowerGarden(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// Fixed 2 by 2, so a rotated placement still occupies the same square; GrassGarden
                /// uses the same size.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(2, 2); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_FlowerGarden; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_FlowerGarden);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.FlowerGarden(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class FlowerPot : EnvironmentObject {
                public FlowerPot(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_FlowerPot; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    // The four flower pot classes differ only in sprite and enum value.
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_FlowerPot);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.FlowerPot(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class FlowerPot_2 : EnvironmentObject {
                public FlowerPot_2(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_FlowerPot_2; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_FlowerPot_2);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.FlowerPot_2(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class FlowerPot_3 : EnvironmentObject {
                public FlowerPot_3(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_FlowerPot_3; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_FlowerPot_3);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.FlowerPot_3(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class FlowerPot_4 : EnvironmentObject {
                public FlowerPot_4(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_FlowerPot_4; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_FlowerPot_4);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.FlowerPot_4(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Fountain : EnvironmentObject {
                public Fountain(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// 4 along x and 3 along y in every direction, because RotateSize is not applied
                /// here, unlike Bush and the fences. A Right placement occupies the same cells as
                /// an Up placement.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(4, 3); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Fountain; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Fountain);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    // Despite the larger 4 by 3 footprint, it contributes the same 20, 2, 20 at
                    // its corner cell as a 1 by 1 barrel.
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Fountain(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class GrassGarden : EnvironmentObject {
                public GrassGarden(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(2, 2); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_GrassGarden; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_GrassGarden);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.GrassGarden(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Lamp : EnvironmentObject {
                public Lamp(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Lamp; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    // The four lamp classes differ only in sprite and enum value.
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Lamp);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Lamp(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Lamp_2 : EnvironmentObject {
                public Lamp_2(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Lamp_2; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Lamp_2);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Lamp_2(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Lamp_3 : EnvironmentObject {
                public Lamp_3(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Lamp_3; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Lamp_3);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Lamp_3(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Lamp_4 : EnvironmentObject {
                public Lamp_4(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(1, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Lamp_4; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Lamp_4);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Lamp_4(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Tree : EnvironmentObject {
                public Tree(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// Fixed 2 along x and 1 along y with no rotation, also used by Tree_2.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(2, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Tree; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Tree);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Tree(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Tree_2 : EnvironmentObject {
                public Tree_2(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return new PosXY_Int(2, 1); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Tree_2; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    return CreateVisualDefault(parkBuildingObject, Assets.i.environmentObjects.s_Tree_2);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    return new EnvironmentObject.Tree_2(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Fence : EnvironmentObject {
                public Fence(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                /// <summary>
                /// Rotated 3 by 1 footprint, the same rule as Bush, so the direction decides which
                /// way the fence runs on the grid.
                /// </summary>
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return Park.BuildingObject.RotateSize(new PosXY_Int(3, 1), buildingDir); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Fence; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    Vector3 offset = Vector3.one * 5f * .5f * -1;
                    float cellSizeMod = 1;
                    Sprite sprite = Assets.i.environmentObjects.s_Fence;
                    // Up, Down and any unlisted value use the horizontal fence sprite, while Right
                    // and Left use the vertical one.
                    switch (buildingDir) {
                        default:
                        case Park.BuildingObject.Dir.Up:
                        case Park.BuildingObject.Dir.Down: sprite = Assets.i.environmentObjects.s_Fence; break;
                        case Park.BuildingObject.Dir.Right:
                        case Park.BuildingObject.Dir.Left: sprite = Assets.i.environmentObjects.s_Fence_Vertical; break;
                    }
                    World_Sprite worldSprite = World_Sprite.Create(
                        parkBuildingObject.GetPosition() + offset,
                        Vector3.one * cellSizeMod,
                        sprite, Color.white);

                    // Left shares the vertical sprite with Right but is mirrored horizontally. It
                    // is then moved by (5, 0) on top of the usual offset: position + (-2.5, -2.5,
                    // -2.5) + (5, 0, 0) gives position + (2.5, -2.5, -2.5). Right keeps the
                    // unflipped sprite at the default offset.
                    if (buildingDir == Park.BuildingObject.Dir.Left) {
                        worldSprite.SetFlip(true, false);
                        worldSprite.SetPosition(parkBuildingObject.GetPosition() + offset + new Vector3(1, 0) * 5f);
                    }
                    return V_Object.CreateObjectGameObject(worldSprite.gameObject);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    // The direction has to come back from the save for the fence to get the same
                    // rotated footprint, sprite and flip it had before.
                    return new EnvironmentObject.Fence(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }

            public class Fence_2 : EnvironmentObject {
                public Fence_2(PosXY_Int quadrantPosition, Park.BuildingObject.Dir buildingDir) {
                    Setup(quadrantPosition, buildingDir, GetSize(buildingDir));
                }
                public static PosXY_Int GetSize(Park.BuildingObject.Dir buildingDir) { return Park.BuildingObject.RotateSize(new PosXY_Int(3, 1), buildingDir); }
                public override Park.ParkPlacedObjectHandler.Type GetPlacedObjectType() { return Park.ParkPlacedObjectHandler.Type.Env_Fence_2; }
                public override V_Object CreateVisual(Park.ParkBuildingObject parkBuildingObject) {
                    Vector3 offset = Vector3.one * 5f * .5f * -1;
                    float cellSizeMod = 1;
                    // Up and Down use this class's own sprite, but Right and Left use
                    // s_Fence_Vertical, the same vertical sprite as Fence.
                    Sprite sprite = Assets.i.environmentObjects.s_Fence_2;
                    switch (buildingDir) {
                        default:
                        case Park.BuildingObject.Dir.Up:
                        case Park.BuildingObject.Dir.Down: sprite = Assets.i.environmentObjects.s_Fence_2; break;
                        case Park.BuildingObject.Dir.Right:
                        case Park.BuildingObject.Dir.Left: sprite = Assets.i.environmentObjects.s_Fence_Vertical; break;
                    }
                    World_Sprite worldSprite = World_Sprite.Create(
                        parkBuildingObject.GetPosition() + offset,
                        Vector3.one * cellSizeMod,
                        sprite, Color.white);

                    // Same mirror and (5, 0) shift for Left as in Fence, ending at position +
                    // (2.5, -2.5, -2.5).
                    if (buildingDir == Park.BuildingObject.Dir.Left) {
                        worldSprite.SetFlip(true, false);
                        worldSprite.SetPosition(parkBuildingObject.GetPosition() + offset + new Vector3(1, 0) * 5f);
                    }
                    return V_Object.CreateObjectGameObject(worldSprite.gameObject);
                }
                public override void AddToDecorationsQuadrantSystem(Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
                    decorationsQuadrantSystem.AddDecorationValue(quadrantPosition + new PosXY_Int(0, 0), 20, 2, 20);
                }

                public static Park.ParkPlacedObjectHandler.ParkPlacedObject Load(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    // Builds through the constructor like the other subclasses, so the footprint
                    // is registered again on load.
                    return new EnvironmentObject.Fence_2(saveObject.baseSaveObject.quadrantPosition, saveObject.environmentBaseSaveObject.buildingDir);
                }
            }
        }
    }

}
