/*
 * Builds and keeps up to date the on-screen look of one park area run by a BaseBuildingManager.
 * That look covers the background, the walls with their shadow mesh, one visual per building, and
 * a large clickable selector that opens the matching build window. A subclass calls Setup once,
 * which subscribes to the manager's add, remove and load events. After that, each added building
 * goes either to the wall grid or to a nested Visual kept in visualList, and each removal looks up
 * that Visual by building reference. Buildings this class does not draw are passed to virtual
 * hooks, and RefreshAll and DestroyAll rebuild or tear down everything from the manager's building
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using static MyUtils;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /**
     * Handles the visual side of a PlayPark
     * */
    public class BaseVisualHandler {
        
        /// <summary>
        /// Base for per-building visuals. A subclass constructor builds its GameObject, wraps it in
        /// a V_Object and then must call Setup; until then buildingObject, vObject and transform
        /// stay null and DestroySelf does nothing.
        /// </summary>
        public abstract class Visual {
            
            /// <summary>
            /// The building this visual draws. GetVisualWithBuildingObject matches on this
            /// reference, so removal only finds the visual when the remove event carries the same
            /// object instance.
            /// </summary>
            protected BuildingObject buildingObject;
            protected V_Object vObject;
            protected Transform transform;
        
            protected Visual() { }

            public void Setup(BuildingObject buildingObject, V_Object vObject) {
                this.buildingObject = buildingObject;
                this.vObject = vObject;
                transform = vObject.GetLogic<V_IObjectTransform>().GetTransform();
            }

            /// <summary>
            /// Guarded because vObject is only assigned by Setup. Both the handler's DestroyAll and
            /// its remove path come through here.
            /// </summary>
            public virtual void DestroySelf() {
                if(vObject != null) vObject.DestroySelf();
            }

            public BuildingObject GetBuildingObject() {
                return buildingObject;
            }
        }

        /// <summary>
        /// Entrance gate made of an invisible click area wired to the handler's window and hover
        /// callbacks, pillars and floor chosen by facing direction, and a banner with the
        /// building's name, type icon and open or closed state.
        /// </summary>
        public class EntranceVisual : Visual {
            
            private EntranceBuildingObject entranceBuildingObject;
            /// <summary>
            /// Looked up once in the constructor from the park's buildings handler. The banner
            /// reads its name, type and open state and subscribes to its open-state event.
            /// </summary>
            private BaseBuildingComplete baseBuildingComplete;
            
            public EntranceVisual(EntranceBuildingObject entranceBuildingObject,
                                    System.Action ShowBuildingWindow,
                                    System.Action ShowSelectorWorldSprite,
                                    System.Action HideSelectorWorldSprite) {
                this.entranceBuildingObject = entranceBuildingObject;
                this.baseBuildingComplete = Park.buildingsHandler.GetBuildingCompleteWith(entranceBuildingObject);
                string buildingName = baseBuildingComplete.name;
                
                // Every part below is parented under this GameObject at the entrance centre, so
                // all the offsets that follow are local to that centre.
                GameObject gameObject = new GameObject("EntranceVisual");
                gameObject.transform.position = entranceBuildingObject.GetCenterPosition();
                // Click area with no sprite and a fully transparent colour, so it is invisible but
                // still carries the button callbacks. Its position, and for side entrances its
                // rotation, are changed per direction further down.
                World_Sprite worldSprite = World_Sprite.Create(gameObject.transform, new Vector3(0f, 3.57f), 
                    new Vector3(22f, 8.5f),
                    null, new Color(1f, 1f, 1f, 0f), 10000);
                
                // The three callbacks come from the handler: a click opens the building window,
                // and the other two show and hide the selector highlight, as wired in
                // BuildingManager_OnBuildingAdded.
                worldSprite.AddButton(ShowBuildingWindow, ShowSelectorWorldSprite, HideSelectorWorldSprite);
                
                
                // Banner creation is kept in a local function so each direction case can build it
                // after its pillars and then move or rotate the returned sprite.
                Func<World_Sprite> GetBanner = () => {
                    World_Sprite banner = World_Sprite.Create(gameObject.transform, new Vector3(-10f, 3.6f),
                        Vector3.one, Assets.i.s_BuildingEntranceBanner, Color.white, 19);
                    // The title is the building's name, parented to the banner so it follows the
                    // banner's later moves and rotations.
                    TextMesh title = UtilsClass.CreateWorldText(buildingName, banner.transform,
                        new Vector3(5.3f, -0.4f),
                        8, Color.white, TextAnchor.LowerCenter, TextAlignment.Center, 5000);
                    title.characterSize = 2.2f;
                    title.lineSpacing = 0.7f;
                    title.font = GeneralAssets.i.f_NotoSans_Bold;
                    title.GetComponent<Renderer>().material = GeneralAssets.i.f_NotoSans_Bold.material;

                    // Rendered width is twice the half-extent. At 14 world units or more, the text
                    // shrinks to character size 2 and splits at its first space, e.g. "Grand Food
                    // Court" becomes "Grand" above "Food Court"; a name without a space only gets
                    // the smaller size.
                    float titleBounds = title.GetComponent<Renderer>().bounds.extents.x * 2;
                    if(titleBounds >= 14) {
                        title.characterSize = 2f;
                        int spaceIndex = buildingName.IndexOf(' ');
                        if(spaceIndex != -1) {
                            string wrappedName = buildingName.Substring(0, spaceIndex) + "\n" + buildingName.Substring(spaceIndex + 1);
                            title.text = wrappedName;
                        }
                        titleBounds = title.GetComponent<Renderer>().bounds.extents.x * 2;
                    }

                    // Sliced draw mode stretches the banner sprite to 20 by 6 while keeping its
                    // borders intact. The next line then sets local x to -20 / 2 = -10 and keeps
                    // the y given at creation.
                    banner.gameObject.GetComponent<SpriteRenderer>().drawMode = SpriteDrawMode.Sliced;
                    banner.gameObject.GetComponent<SpriteRenderer>().size = new Vector2(20f, 6f);
                    banner.transform.localPosition = new Vector3(-banner.gameObject.GetComponent<SpriteRenderer>().size.x / 2, banner.transform.localPosition.y);
                    
                    // Building type Icon
                    World_Sprite.Create(banner.transform, new Vector3(2.471f, -0.45f), 
                        Vector3.one * 4f,
                        BuildingsHandler.GetBuildingTypeIcon(baseBuildingComplete.GetBuildingType()), 
                        Color.white, 26);
                    
                    
                    // Open/Closed Sprite
                    World_Sprite openClosedColor = World_Sprite.Create(banner.transform, new Vector3(2.471f, -0.45f), 
                        Vector3.one * 4f,
                        Assets.i.s_White, 
                        Color.white, 25);
                    // Shows the coloured overlay at the icon's spot only while the building is
                    // Closed or Closing, tinted by GetOpenStateColor; Open and any unlisted state
                    // hide it. The nested checks make it do nothing once the overlay's GameObject
                    // is gone, because Unity compares destroyed objects equal to null.
                    Action refreshOpenClosedSprite = () => {
                        if(baseBuildingComplete != null) {
                            if(openClosedColor != null) {
                                if(openClosedColor.gameObject != null) {
                            
                                    switch(baseBuildingComplete.GetOpenState()) {
                                    default:
                                    case BaseBuildingComplete.OpenState.Open:
                                        openClosedColor.SetActive(false);
                                        break;
                                    case BaseBuildingComplete.OpenState.Closed:
                                    case BaseBuildingComplete.OpenState.Closing:
                                        openClosedColor.SetActive(true);
                                        openClosedColor.SetColor(BaseBuildingComplete.GetOpenStateColor(baseBuildingComplete.GetOpenState()));
                                        break;
                                    }
                                
                                }
                            }
                        }
                    };
                    // Applied once now so the banner starts with the current state, and again each
                    // time the building raises OnIsOpenForGuestsChanged.
                    refreshOpenClosedSprite();
                    baseBuildingComplete.OnIsOpenForGuestsChanged += (object sender, System.EventArgs e) => {
                        refreshOpenClosedSprite();
                    };
                    
                    
                    return banner;
                };

                // Any direction value other than the four listed uses the Down layout.
                switch(entranceBuildingObject.GetDir()) {
                default:
                case BuildingObject.Dir.Down:
                    // Pillar Left
                    World_Sprite pillar1 = World_Sprite.Create(gameObject.transform, new Vector3(7.35f, -0.96f), Vector3.one,
                        Assets.i.s_BuildingEntrancePillar, Color.white, 5);
                    
                    // Pillar Right
                    World_Sprite pillar2 = World_Sprite.Create(gameObject.transform, new Vector3(-7.35f, -0.96f), Vector3.one,
                        Assets.i.s_BuildingEntrancePillar, Color.white, 5);
                    
                    
                    // Entrance Floor
                    World_Sprite floor = World_Sprite.Create(gameObject.transform, new Vector3(0f, 0f), Vector3.one, Assets.i.s_BuildingEntranceFloor_Down);
                    
                    // Down keeps the click area and the banner at their default spots, with two
                    // low pillars and the downward floor.
                    World_Sprite banner = GetBanner();
                    
                    break;
                case BuildingObject.Dir.Up:
                    // Up moves the click area up to y 8.35, draws the upward floor, places the
                    // pillars higher at y 3.55 and lifts the banner 2 more units after it is
                    // built.
                    worldSprite.SetPosition(new Vector3(0f, 8.35f));
                    
                    // Entrance Floor
                    World_Sprite floor1 = World_Sprite.Create(gameObject.transform, new Vector3(0f, 0f), Vector3.one, Assets.i.s_BuildingEntranceFloor_Up,
                        Color.white, -50);
                    
                    // Pillar Left
                    World_Sprite pillar3 = World_Sprite.Create(gameObject.transform, new Vector3(7.35f, 3.55f), Vector3.one,
                        Assets.i.s_BuildingEntrancePillar, Color.white, 10);
                    
                    // Pillar Right
                    World_Sprite pillar4 = World_Sprite.Create(gameObject.transform, new Vector3(-7.35f, 3.55f), Vector3.one,
                        Assets.i.s_BuildingEntrancePillar, Color.white, 10);
                    

                    World_Sprite banner2 = GetBanner();
                    banner2.transform.localPosition = banner2.transform.localPosition + new Vector3(0f, 2f);
                    break;
                case BuildingObject.Dir.Right:
                    // Side entrances get a single pillar and no floor. The click area turns 90
                    // degrees, and the banner is rotated and placed explicitly: Right uses 90
                    // degrees at (2.9, -5.1), Left uses -90 degrees at (-2.9, 14.2).
                    worldSprite.SetRotation(90);
                    worldSprite.SetPosition(new Vector3(2.55f, 4.76f));
                    
                    // Pillar Down
                    World_Sprite pillar5 = World_Sprite.Create(gameObject.transform, new Vector3(2.75f, -3.3f), Vector3.one,
                        Assets.i.s_BuildingEntrancePillar, Color.white, 4);
                    
                    World_Sprite banner3 = GetBanner();
                    banner3.SetRotation(90);
                    banner3.transform.localPosition = new Vector3(2.9f, -5.1f);
                    break;
                case BuildingObject.Dir.Left:
                    worldSprite.SetRotation(90);
                    worldSprite.SetPosition(new Vector3(-2.55f, 4.76f));
                    
                    // Pillar Down
                    World_Sprite pillar6 = World_Sprite.Create(gameObject.transform, new Vector3(-2.75f, -3.3f), Vector3.one,
                        Assets.i.s_BuildingEntrancePillar, Color.white, 4);
                    
                    World_Sprite banner4 = GetBanner();
                    banner4.SetRotation(-90);
                    banner4.transform.localPosition = new Vector3(-2.9f, 14.2f);
                    break;
                }

                // Setup comes last because it reads the transform through this V_Object, which
                // only exists once the GameObject is complete.
                V_Object v_Object = V_Object.CreateObjectGameObject(gameObject);
                
                Setup(entranceBuildingObject, v_Object);
            }

        }

        /// <summary>
        /// Exit gate made of pillars only, with no click area, banner, floor or link to a complete
        /// building. Side exits get two pillars stacked along y, where side entrances have one.
        /// </summary>
        public class ExitVisual : Visual {
            
            private ExitBuildingObject exitBuildingObject;
            
            public ExitVisual(ExitBuildingObject exitBuildingObject) {
                this.exitBuildingObject = exitBuildingObject;

                GameObject gameObject = new GameObject("ExitVisual");
                gameObject.transform.position = exitBuildingObject.GetCenterPosition();
                switch(exitBuildingObject.GetDir()) {
                default:
                case BuildingObject.Dir.Down:
                    // Pillar Left
                    World_Sprite pillar1 = World_Sprite.Create(gameObject.transform, new Vector3(7.35f, -0.96f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 9);
                    
                    // Pillar Right
                    World_Sprite pillar2 = World_Sprite.Create(gameObject.transform, new Vector3(-7.35f, -0.96f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 9);
                    break;
                case BuildingObject.Dir.Up:
                    // Pillar Left
                    World_Sprite pillar3 = World_Sprite.Create(gameObject.transform, new Vector3(7.35f, 3.55f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 10);
                    
                    // Pillar Right
                    World_Sprite pillar4 = World_Sprite.Create(gameObject.transform, new Vector3(-7.35f, 3.55f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 10);  
                    break;
                // Right and Left use the same y offsets (-3.3 and 7.3) and differ only in the sign
                // of x.
                case BuildingObject.Dir.Right:
                    // Pillar Down
                    World_Sprite pillar5 = World_Sprite.Create(gameObject.transform, new Vector3(2.75f, -3.3f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 4);
                    
                    // Pillar Up
                    World_Sprite pillar6 = World_Sprite.Create(gameObject.transform, new Vector3(2.75f, 7.3f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 7);
                    break;
                case BuildingObject.Dir.Left:
                    // Pillar Down
                    World_Sprite pillar7 = World_Sprite.Create(gameObject.transform, new Vector3(-2.75f, -3.3f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 4);
                    
                    // Pillar Up
                    World_Sprite pillar8 = World_Sprite.Create(gameObject.transform, new Vector3(-2.75f, 7.3f), Vector3.one,
                        Assets.i.s_BuildingExitPillar, Color.white, 7);
                    break;
                }
                
                V_Object v_Object = V_Object.CreateObjectGameObject(gameObject);
                Setup(exitBuildingObject, v_Object);
            }

        }
        
        /// <summary>
        /// Grey marker at three times unit scale, placed straight at the slot's world centre with
        /// no parent and given sorting order 50.
        /// </summary>
        public class ItemSlotVisual : Visual {
            public ItemSlotVisual(SimpleItemSlotBuildingObject simpleItemSlotBuildingObject) {
                World_Sprite itemSlot = World_Sprite.Create(simpleItemSlotBuildingObject.GetCenterPosition() , Vector3.one * 3f, Assets.i.s_ItemSlot, Color.grey);
                itemSlot.SetSortingOrder(50);
                V_Object v_Object = V_Object.CreateObjectGameObject(itemSlot.gameObject);
                
                Setup(simpleItemSlotBuildingObject, v_Object);
            }
        }
        
        // Used for regular ItemSlot
        public class ItemSlotVisualGeneric : Visual {
            /// <summary>
            /// Same marker as ItemSlotVisual but for any BuildingObject. The add handler in this
            /// class never creates it, so only subclasses do.
            /// </summary>
            public ItemSlotVisualGeneric(BuildingObject buildingObject) {
                World_Sprite itemSlot = World_Sprite.Create(buildingObject.GetCenterPosition() , Vector3.one * 3f, Assets.i.s_ItemSlot, Color.grey);
                itemSlot.SetSortingOrder(50);
                V_Object v_Object = V_Object.CreateObjectGameObject(itemSlot.gameObject);
                
                Setup(buildingObject, v_Object);
            }
        }

        
        // B A S E   V I S U A L    H A N D L E R

        protected BaseBuildingManager baseBuildingManager;
        /// <summary>
        /// Quadrant grid whose width and height size the wall grids and whose bounds size the
        /// selector. Its OnSizeModified event drives resizing, but only when Setup printed a
        /// background.
        /// </summary>
        protected BuildingQuadrantSystem baseBuildingQuadrantSystem;

        /// <summary>
        /// Null when Setup runs with createVisualWallGridSystem false. Wall add and remove events
        /// then fall through to the visual lookup and the subclass hooks, and ModifySize,
        /// DestroyWalls and PrintWalls skip the grid.
        /// </summary>
        protected VisualWallGridSystem visualWallGridSystem;
        
        /// <summary>
        /// Null until SetBackgroundSprite is called; PrintBackground then substitutes the pebble
        /// ground in white.
        /// </summary>
        protected Sprite backgroundSprite;
        protected Color backgroundColor;

        /// <summary>
        /// When true, PrintBackground adds a grass layer on top of the base background.
        /// </summary>
        protected bool printGrassSprite;
        
        protected World_Sprite backgroundWorldSprite;

        /// <summary>
        /// Translucent click area over the whole quadrant system that opens the building window.
        /// CreateBuildingSelectorSprite rebuilds it and DestroySelectorWorldSprite nulls it.
        /// </summary>
        protected World_Sprite selectorWorldSprite;
        
        /// <summary>
        /// One dashed marker per quadrant cell, created by ShowValidBuildingAreas and destroyed and
        /// cleared by HideValidBuildingAreas.
        /// </summary>
        private List<World_Sprite> validBuildingAreasWorldSpriteList;
        private FunctionUpdater validBuildingAreasFunctionUpdater;

        protected WallShadowMesh wallShadowMesh;
        
        /// <summary>
        /// Visuals for entrances, exits, simple item slots and whatever subclasses add.
        /// HasEntranceVisual and GetVisualWithBuildingObject scan it in order.
        /// </summary>
        protected List<Visual> visualList;

        /// <summary>
        /// Raised at the end of every PrintBackground, once the base and the optional grass sprites
        /// exist.
        /// </summary>
        protected event EventHandler OnPrintedBackground;

        public BaseVisualHandler() {
            
        }
        
        /// <summary>
        /// Must run once before anything else, because it creates the lists that the event handlers
        /// and ShowValidBuildingAreas use, and it creates them before subscribing. Walls are
        /// printed while wallShadowMesh is still null, so PrintWalls skips its refresh here and the
        /// mesh is refreshed explicitly right after it is built.
        /// </summary>
        protected void Setup(BaseBuildingManager baseBuildingManager, BuildingQuadrantSystem baseBuildingQuadrantSystem, bool printBackground = true, bool createVisualWallGridSystem = true) {
            this.baseBuildingManager = baseBuildingManager;
            this.baseBuildingQuadrantSystem = baseBuildingQuadrantSystem;

            validBuildingAreasWorldSpriteList = new List<World_Sprite>();
            
            visualList = new List<Visual>();
            
            baseBuildingManager.OnBuildingAdded += BuildingManager_OnBuildingAdded;
            baseBuildingManager.OnBuildingRemoved += BuildingManager_OnBuildingRemoved;
            baseBuildingManager.OnLoad += BuildingManager_OnLoad;

            if(createVisualWallGridSystem) {
                visualWallGridSystem = VisualWallGridSystem.Create(5f, baseBuildingManager.GetLowerLeftPosition()
                    , 6f, 1.8f, 0.28f);
                PrintWalls();
            }

            wallShadowMesh = new WallShadowMesh(baseBuildingQuadrantSystem.GetLowerLeftPosition(), visualWallGridSystem, null, null);
            wallShadowMesh.Refresh();
            
            // This class only follows size changes of the quadrant system when a background is
            // printed; otherwise resizing has to go through ModifySize directly.
            if(printBackground) {
                PrintBackground();
                baseBuildingQuadrantSystem.OnSizeModified += BaseBuildingQuadrantSystem_OnSizeModified;
            }
            
            // Created last because RefreshSelectorCanClick inside it reads visualList, which is
            // still empty here, so the selector starts clickable.
            CreateBuildingSelectorSprite();
        }

        /// <summary>
        /// Derives the size change from the wall grid's current size and the manager's new size,
        /// e.g. a 10 by 8 wall grid and a 12 by 9 manager give ModifySize(2, 1). It reads
        /// visualWallGridSystem without a null check, so it requires the wall grid to exist.
        /// </summary>
        private void BaseBuildingQuadrantSystem_OnSizeModified(object sender, System.EventArgs e) {
            int oldWidth = visualWallGridSystem.GetWidth();
            int oldHeight = visualWallGridSystem.GetHeight();
            int newWidth = baseBuildingManager.GetWidth();
            int newHeight = baseBuildingManager.GetHeight();
            ModifySize(newWidth - oldWidth, newHeight - oldHeight);
            PrintBackground();
        }

        /// <summary>
        /// On load the whole scene is rebuilt from the manager's building list rather than patched.
        /// </summary>
        private void BuildingManager_OnLoad(object sender, System.EventArgs e) {
            RefreshAll();
        }

        /// <summary>
        /// The sender is the removed building itself. A wall goes to the wall grid first; otherwise
        /// a tracked Visual is destroyed and dropped from visualList. Only a building matching
        /// neither case reaches the virtual overload for subclasses.
        /// </summary>
        private void BuildingManager_OnBuildingRemoved(object sender, System.EventArgs e) {
            BuildingObject building = sender as BuildingObject;
            PosXY_Int buildingPosition = building.GetQuadrantPosition();

            if(building is WallBuildingObject && visualWallGridSystem != null) {
                visualWallGridSystem.RemoveWallInGrid(buildingPosition);
                wallShadowMesh.Refresh();
                return;
            }
            
            Visual visual = GetVisualWithBuildingObject(building);
            if(visual != null) {
                visual.DestroySelf();
                visualList.Remove(visual);
                return;
            }
            
            BuildingManager_OnBuildingRemoved(building);
        }

        protected virtual void BuildingManager_OnBuildingRemoved(BuildingObject buildingObject) {
            
        }
        
        /// <summary>
        /// Dispatch order: walls go to the wall grid when there is one, then entrances, exits and
        /// simple item slots each get their own Visual, and anything else goes to the virtual
        /// overload. RefreshAll also calls this directly for every non-wall building.
        /// </summary>
        private void BuildingManager_OnBuildingAdded(object sender, System.EventArgs e) {
            BuildingObject building = sender as BuildingObject;
            PosXY_Int buildingPosition = building.GetQuadrantPosition();

            if(building is WallBuildingObject && visualWallGridSystem != null) {
                visualWallGridSystem.AddWallInGrid(buildingPosition);
                wallShadowMesh.Refresh();
                return;
            }
            
            if(building is EntranceBuildingObject) {
                EntranceBuildingObject entranceBuildingObject = building as EntranceBuildingObject;
                // The entrance's button reuses the selector's three actions.
                // RefreshSelectorCanClick then disables the selector's collider, since an entrance
                // visual now exists.
                visualList.Add(new EntranceVisual(entranceBuildingObject, () => {
                    ShowBuildingWindow();
                }, () => {
                    ShowSelectorWorldSprite();
                }, () => {
                    HideSelectorSprite();
                }));
                RefreshSelectorCanClick();
                return;
            }
            
            if(building is ExitBuildingObject) {
                ExitBuildingObject exitBuildingObject = building as ExitBuildingObject;
                visualList.Add( new ExitVisual(exitBuildingObject) );
                return;
            }
            
            if(building is SimpleItemSlotBuildingObject) {
                visualList.Add(new ItemSlotVisual(building as SimpleItemSlotBuildingObject));
                return;
            }
            
            BuildingManager_OnBuildingAdded(building);
        }

        protected virtual void BuildingManager_OnBuildingAdded(BuildingObject buildingObject) {
            
        }

        /**
         * Show Valid PlayPark Positions to place new PlayParks.
         **/
        public void ShowValidBuildingAreas() {
            // Clears markers left by an earlier call so repeated calls do not stack sprites.
            HideValidBuildingAreas();
            
            // Starts as an empty delegate and gets one appended check per cell, so a single call
            // re-colours every marker.
            System.Action checkValidLoc = () => { };
            for(int x = 0; x < baseBuildingQuadrantSystem.GetWidth(); x++) {
                for(int y = 0; y < baseBuildingQuadrantSystem.GetHeight(); y++) {
                    // Declared inside the loop so each appended lambda captures its own cell and
                    // sprite; a 3 by 2 quadrant system gives 6 markers and 6 checks.
                    PosXY_Int quadrantLocation = new PosXY_Int(x, y);
                    PosXY_Int quadrantSizeOne = new PosXY_Int(1, 1);
                    
                    World_Sprite worldSprite = World_Sprite.Create(baseBuildingManager.GetBuildingWorldPosition(quadrantLocation), Vector3.one * 4f, Assets.i.s_SquareDiagonalDashes, Color.white);
                    worldSprite.SetSortingOrderOffset(-3);
                    validBuildingAreasWorldSpriteList.Add(worldSprite);
                    
                    checkValidLoc += () => {
                        Color validLocColor = MyUtils.GetColorFromString("329CFF");
                        // A cell gets the first colour only when the manager reports it valid and
                        // empty for a 1 by 1 footprint, and the second colour otherwise. Alpha is
                        // set to 0.75 in both cases.
                        if(!baseBuildingManager.IsValidAndEmptyWithSize(quadrantLocation, quadrantSizeOne)) {
                            validLocColor = MyUtils.GetColorFromString("C31013");
                        }
                        validLocColor.a = 0.75f;
                        worldSprite.SetColor(validLocColor);
                    };
                }
            }
            // Run once now so the markers are coloured at once, then handed to a FunctionUpdater
            // whose handle is kept for HideValidBuildingAreas.
            checkValidLoc();
            validBuildingAreasFunctionUpdater = FunctionUpdater.Create(checkValidLoc, "ValidBuildingAreasFunctionUpdater");
        }

        /**
         * Hide Valid PlayPark Positions to place new PlayParks.
         **/
        public void HideValidBuildingAreas() {
            // Works even before any Show call, because Setup creates the list.
            foreach(World_Sprite validPosWorldSprite in validBuildingAreasWorldSpriteList) validPosWorldSprite.DestroySelf();
            validBuildingAreasWorldSpriteList.Clear();
            if(validBuildingAreasFunctionUpdater != null) {
                validBuildingAreasFunctionUpdater.DestroySelf();
            }
        }
        
        /// <summary>
        /// Public teardown that goes through the virtual DestroySelf, so subclasses can add their
        /// own cleanup around DestroyAll.
        /// </summary>
        public void Demolish() {
            DestroySelf();
        }

        protected virtual void DestroySelf() {
            DestroyAll();
        }

        /// <summary>
        /// Removes every Visual, the background, the walls and the selector. RefreshAll depends on
        /// this before it rebuilds.
        /// </summary>
        protected virtual void DestroyAll() {
            foreach(Visual visual in visualList)
            {
                visual.DestroySelf();
            }
            visualList.Clear();
            
            if(backgroundWorldSprite != null) backgroundWorldSprite.DestroySelf();
            DestroyWalls();
            DestroySelectorWorldSprite();
        }
        
        /// <summary>
        /// Nulls the field after destroying it, so the null checks in ShowSelectorWorldSprite,
        /// HideSelectorSprite and RefreshSelectorCanClick treat the selector as absent.
        /// </summary>
        protected void DestroySelectorWorldSprite() {
            if(selectorWorldSprite != null) {
                selectorWorldSprite.DestroySelf();
                selectorWorldSprite = null;
            }
        }

        protected void CreateBuildingSelectorSprite() {
            // Sized to the quadrant system's span plus 1 wide and 8 tall, and centred 2 units
            // above its centre; e.g. min (0,0) and max (30,20) give a 31 by 28 click area.
            Vector3 worldSpriteSize = baseBuildingQuadrantSystem.GetMaxXY() - baseBuildingQuadrantSystem.GetMinXY();
            worldSpriteSize += new Vector3(1, 8);
            
            // Any earlier selector is destroyed first, so ModifySize and RefreshAll do not leave
            // an old one behind.
            DestroySelectorWorldSprite();
            selectorWorldSprite = World_Sprite.Create(null, baseBuildingQuadrantSystem.GetCenterPosition() + new Vector3(0, 2), worldSpriteSize, null, new Color(1f, 1f, 1f, 0.2f), 10000);
            // Created at alpha 0.2 but hidden straight away at alpha 0, and hidden again by the
            // timer 0.01 seconds later. A click opens the building window and the two hover
            // callbacks show or hide the highlight.
            HideSelectorSprite();
            selectorWorldSprite.AddButton(() => {
                ShowBuildingWindow();
            }, () => {
                ShowSelectorWorldSprite();
            }, () => {
                HideSelectorSprite();
            });
            
            FunctionTimer.Create(() => { HideSelectorSprite(); }, 0.01f);

            RefreshSelectorCanClick();
        }
        
        /// <summary>
        /// Disables the selector's collider whenever an entrance visual exists, so clicks reach the
        /// entrance's own button. It is only re-enabled when this runs again with no entrance in
        /// visualList, as in the next CreateBuildingSelectorSprite.
        /// </summary>
        private void RefreshSelectorCanClick() {
            if(selectorWorldSprite != null) selectorWorldSprite.gameObject.GetComponent<BoxCollider2D>().enabled = !HasEntranceVisual();
        }

        /**
         * Build Menu is either visible or hidden
         * */
        private bool IsBuildingWindowVisible() {
            // Finds the complete building that owns this manager. With none, or for Warehouse or
            // any unlisted type, the result is false.
            BaseBuildingComplete baseBuildingComplete = Park.buildingsHandler.GetBuildingCompleteWith(baseBuildingManager);
            if(baseBuildingComplete != null) {
                switch(baseBuildingComplete.GetBuildingType()) {
                case BuildingsHandler.BuildingType.Arena:
                    // Each case casts with as to that type's BuildingComplete and asks its window
                    // class whether the window is showing for this building.
                    Arena.BuildingComplete arenaComplete = baseBuildingComplete as Arena.BuildingComplete;
                    return BRT_Window_BuildArena.IsVisible_Static(arenaComplete);
                case BuildingsHandler.BuildingType.FoodKiosk:
                    return BRT_Window_BuildFoodKiosk.IsVisible_Static(baseBuildingComplete as FoodKiosk.BuildingComplete);
                case BuildingsHandler.BuildingType.DrinkKiosk:
                    return BRT_Window_BuildDrinkKiosk.IsVisible_Static(baseBuildingComplete as DrinkKiosk.BuildingComplete);
                case BuildingsHandler.BuildingType.DuelShowdown:
                    return BRT_Window_BuildDuelShowdown.IsVisible_Static(baseBuildingComplete as DuelShowdown.BuildingComplete);
                case BuildingsHandler.BuildingType.Bathroom:
                    return BRT_Window_BuildBathroom.IsVisible_Static(baseBuildingComplete as Bathroom.BuildingComplete);
                case BuildingsHandler.BuildingType.Laboratory:
                    return BRT_Window_BuildLaboratory.IsVisible_Static(baseBuildingComplete as Laboratory.BuildingComplete);
                case BuildingsHandler.BuildingType.ShootingRange:
                    return BRT_Window_BuildShootingRange.IsVisible_Static(baseBuildingComplete as ShootingRange.BuildingComplete);
                case BuildingsHandler.BuildingType.TargetPractice:
                    return BRT_Window_BuildTargetPractice.IsVisible_Static(baseBuildingComplete as TargetPractice.BuildingComplete);
                case BuildingsHandler.BuildingType.AgilityTarget:
                    return BRT_Window_BuildAgilityTarget.IsVisible_Static(baseBuildingComplete as AgilityTarget.BuildingComplete);
                case BuildingsHandler.BuildingType.Warehouse:
                    
                    break;
                case BuildingsHandler.BuildingType.Workshop:
                    return BRT_Window_BuildWorkshop.IsVisible_Static(baseBuildingComplete as Workshop.BuildingComplete);
                }
            }
            return false;
        }

        /// <summary>
        /// Hides the selector first, then stops if this building's window is already visible, so
        /// repeated clicks do not reopen it. Warehouse and unlisted types open no window.
        /// </summary>
        private void ShowBuildingWindow() {
            BaseBuildingComplete baseBuildingComplete = Park.buildingsHandler.GetBuildingCompleteWith(baseBuildingManager);
            HideSelectorSprite();
            if(IsBuildingWindowVisible()) return;
            
            if(baseBuildingComplete != null) {
                switch(baseBuildingComplete.GetBuildingType()) {
                case BuildingsHandler.BuildingType.Arena:
                    Arena.BuildingComplete arenaComplete = baseBuildingComplete as Arena.BuildingComplete;
                    arenaComplete.GetArenaGameModeType();
                    BRT_Window_BuildArena.Show_Static(arenaComplete);
            
                    break;
                case BuildingsHandler.BuildingType.FoodKiosk:
                    BRT_Window_BuildFoodKiosk.Show_Static(baseBuildingComplete as FoodKiosk.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.DrinkKiosk:
                    BRT_Window_BuildDrinkKiosk.Show_Static( baseBuildingComplete as DrinkKiosk.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.DuelShowdown:
                    BRT_Window_BuildDuelShowdown.Show_Static(baseBuildingComplete as DuelShowdown.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.Bathroom:
                    BRT_Window_BuildBathroom.Show_Static(baseBuildingComplete as Bathroom.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.Laboratory:
                    BRT_Window_BuildLaboratory.Show_Static(baseBuildingComplete as Laboratory.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.ShootingRange:
                    BRT_Window_BuildShootingRange.Show_Static(baseBuildingComplete as ShootingRange.BuildingComplete );
                    break;
                case BuildingsHandler.BuildingType.TargetPractice:
                    BRT_Window_BuildTargetPractice.Show_Static(baseBuildingComplete as TargetPractice.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.AgilityTarget:
                    BRT_Window_BuildAgilityTarget.Show_Static(baseBuildingComplete as AgilityTarget.BuildingComplete);
                    break;
                case BuildingsHandler.BuildingType.Warehouse:
                    
                    break;
                case BuildingsHandler.BuildingType.Workshop:
                    BRT_Window_BuildWorkshop.Show_Static(baseBuildingComplete as Workshop.BuildingComplete);
                    break;
                }
            }
        }

        /// <summary>
        /// Hover highlight at alpha 0.3, skipped while this building's window is visible.
        /// </summary>
        private void ShowSelectorWorldSprite() {
            if(selectorWorldSprite != null) {
                if(!IsBuildingWindowVisible()) {
                    selectorWorldSprite.SetColor(new Color(1f, 1f, 1f, 0.3f));
                }
            }
        }

        /// <summary>
        /// Alpha 0 leaves the sprite and its button in place but makes them invisible.
        /// </summary>
        private void HideSelectorSprite() {
            if(selectorWorldSprite != null) selectorWorldSprite.SetColor(new Color(1f, 1f, 1f, 0f));
        }
        
        /// <summary>
        /// Decides whether the selector stays clickable; true as soon as any EntranceVisual is in
        /// visualList.
        /// </summary>
        private bool HasEntranceVisual() {
            foreach(Visual visual in visualList) {
                if(visual is EntranceVisual) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Compares by reference and returns the first match, or null when no visual draws this
        /// building.
        /// </summary>
        private Visual GetVisualWithBuildingObject(BuildingObject buildingObject) {
            foreach(Visual visual in visualList) {
                if(visual.GetBuildingObject() == buildingObject) {
                    return visual;
                }
            }
            return null;
        }

        /// <summary>
        /// Public and also called by the size-change handler. modifyX and modifyY are deltas, not
        /// new sizes. Walls are then redrawn from the manager's building list and the selector is
        /// rebuilt to the new bounds; the background is not reprinted here.
        /// </summary>
        public void ModifySize(int modifyX, int modifyY) {
            if(visualWallGridSystem != null) visualWallGridSystem.ModifySize(modifyX, modifyY);
            DestroyWalls();
            PrintWalls();
            CreateBuildingSelectorSprite();
        }

        /// <summary>
        /// Reprints at once, so the grass layer appears or disappears immediately.
        /// </summary>
        protected void SetPrintGrassSprite(bool set) {
            printGrassSprite = set;
            PrintBackground();
        }
        
        /// <summary>
        /// A null sprite makes PrintBackground fall back to pebbles, and it also replaces the given
        /// colour with white.
        /// </summary>
        protected void SetBackgroundSprite(Sprite backgroundSprite, Color backgroundColor) {
            this.backgroundSprite = backgroundSprite;
            this.backgroundColor = backgroundColor;
            PrintBackground();
        }
        
        /// <summary>
        /// Each call destroys the previous background first. It then prints one spanning the
        /// manager's lower-left to upper-right corners, snapped to quadrants, at sorting order -5.
        /// </summary>
        protected virtual void PrintBackground() {
            if(backgroundSprite == null) {
                backgroundSprite = Assets.i.s_GroundPebbles;
                backgroundColor = Color.white;
            }
            if(backgroundWorldSprite != null) backgroundWorldSprite.DestroySelf();
            backgroundWorldSprite = BaseBuildingComplete.PrintBackground(
                                                                        baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(
                                                                            baseBuildingManager.GetLowerLeftPosition()),
                                                                        baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(
                                                                            baseBuildingManager.GetUpperRightPosition()), 
                                                                        backgroundSprite, 
                                                                        backgroundColor);
            backgroundWorldSprite.SetSortingOrder(-5);

            if(printGrassSprite) {
                World_Sprite grassworldSprite = BaseBuildingComplete.PrintBackground(
                    baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(
                        baseBuildingManager.GetLowerLeftPosition()),
                    baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(
                        baseBuildingManager.GetUpperRightPosition()), 
                    Assets.i.s_BackgroundGrassTiles, 
                    Color.white);
                grassworldSprite.SetSortingOrder(-4);
                // Parented to the background sprite's transform, so it moves with it and, under
                // Unity's hierarchy rules, is destroyed along with the background's GameObject. It
                // uses sorting order -4, one above the base.
                grassworldSprite.SetParent(backgroundWorldSprite.transform);
            }
            
            // Raised after both layers exist, so subscribers see the current
            // backgroundWorldSprite.
            if(OnPrintedBackground != null) OnPrintedBackground(this, System.EventArgs.Empty);
        }
        
        public virtual void LoadComplete() {
            
        }

        /// <summary>
        /// Everything is torn down first, then walls are drawn from the list, then the background.
        /// Each non-wall building is replayed through the add handler, since walls were already
        /// drawn by PrintWalls. The selector comes last because DestroyAll removed it, and by then
        /// it sees any rebuilt entrance visual.
        /// </summary>
        protected virtual void RefreshAll() {
            DestroyAll();
            
            PrintWalls();
            PrintBackground();
            
            List<BuildingObject> buildingObjectList = baseBuildingManager.GetBuildingObjectList();

            foreach(BuildingObject building in buildingObjectList) {
                if(building is WallBuildingObject) continue;

                BuildingManager_OnBuildingAdded(building, System.EventArgs.Empty);
            }

            CreateBuildingSelectorSprite();
        }

        protected virtual void DestroyWalls() {
            // Grid sized to the quadrant system with every cell left null, unlike PrintWalls,
            // which marks wall cells with "1". The wall grid and shadow mesh are then redrawn from
            // this grid.
            string[,] grid = new string[baseBuildingQuadrantSystem.GetWidth(), baseBuildingQuadrantSystem.GetHeight()];

            if(visualWallGridSystem != null) {
                visualWallGridSystem.PrintWallGrid(grid);
                if(wallShadowMesh != null) wallShadowMesh.Refresh();
            }
        }

        protected virtual void PrintWalls() {
            // Each wall's quadrant position marks its cell with "1". A wall outside the quadrant
            // system's width or height throws an IndexOutOfRangeException.
            string[,] grid = new string[baseBuildingQuadrantSystem.GetWidth(), baseBuildingQuadrantSystem.GetHeight()];
            List<BuildingObject> buildingObjectList = baseBuildingManager.GetBuildingObjectList();

            foreach(BuildingObject building in buildingObjectList) {
                if(building is WallBuildingObject) {
                    var buildingPosition = building.GetQuadrantPosition();
                    grid[buildingPosition.x, buildingPosition.y] = "1";
                }
            }

            if(visualWallGridSystem != null) {
                visualWallGridSystem.PrintWallGrid(grid);
                // Skipped during Setup's first PrintWalls, because the shadow mesh is created only
                // after the walls are printed.
                if(wallShadowMesh != null) wallShadowMesh.Refresh();
            }
        }
    }
}
