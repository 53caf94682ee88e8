/*
 * Runs the Inklings game mode. Setup builds the map, a white paint overlay texture and the
 * overlap, paint and map-area systems, then places the camera. Start places five ink nodes and the
 * headquarters. FirstUpdate connects pathfinding to painting and opens the info and build windows.
 * Buildings and units are V_Objects assembled from related objects and active logic, and the blue
 * buildings feed a shared ink total held by Inklings. The static instance and map bounds set in
 * Setup are read by the camera clamp, so Setup must run before any camera is created.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using CodeMonkey.Utils;
using V_AnimationSystem;

public class V_GameHandlerLogic_Inklings : V_IGameHandlerLogic
{
    /// <summary>
    /// Set in Setup. The static ValidateCameraPosition reads the map bounds through it.
    /// </summary>
    private static V_GameHandlerLogic_Inklings instance;

    private Transform logicTransform;

    public V_GameHandlerLogic_Inklings()
    {

    }

    /// <summary>
    /// Opens the battle menu and starts as a no-op. Each SetActiveCameraType call replaces it, so
    /// it pauses the manual movement of whichever camera was created last.
    /// </summary>
    private static System.Action ShowMenu = () => { };

    /// <summary>
    /// Bounds of the map areas, taken from the local positions of the MapAreas_Min and MapAreas_Max
    /// markers. The overlap and paint systems share them, and the camera is clamped to them.
    /// </summary>
    private Vector3 mapAreasMin;
    private Vector3 mapAreasMax;

    public void Setup()
    {
        instance = this;

        // Inklings state is initialised first, before anything below that adds, spends or reads
        // ink.
        Inklings.Init();

        Options.PathfindingUseMultithreading = true;

        var t_pfV_Map = V_GameHandler.SetupMapOnly("pfV_Map_Inklings");

        var t_Info = t_pfV_Map.Find("Info");

        var mapMaterial = V_GameHandler.instance.transform.Find("Specials").Find("MapBackground").GetComponent<MeshRenderer>().material;
        var mapTexture = SpriteHolder.instance.inklingsMapTexture;

        // This texture has the same size as the map texture and is filled with white. It is bound
        // as _MultiplyTex, and multiplying by white leaves the map unchanged until
        // PaintQuadrantSystem writes colours into it.
        var paintedTexture = new Texture2D(mapTexture.width, mapTexture.height, TextureFormat.RGB24, false);
        var paintedColorArr = new Color[mapTexture.width * mapTexture.height];
        for(int i = 0; i < paintedColorArr.Length; i++) {
            paintedColorArr[i] = Color.white;
        }
        paintedTexture.SetPixels(paintedColorArr);
        // Apply uploads the pixels set above to the GPU. Without it, the material would not sample
        // the white fill.
        paintedTexture.Apply();
        mapMaterial.SetTexture("_MultiplyTex", paintedTexture);

        mapAreasMin = t_Info.Find("MapAreas_Min").localPosition;
        mapAreasMax = t_Info.Find("MapAreas_Max").localPosition;

        // The overlap and paint systems get the same bounds. The paint system also receives both
        // the source map texture and the overlay that it paints into.
        OverlapSystem.Init(8f, mapAreasMin, mapAreasMax);
        PaintQuadrantSystem.Init(5f, mapAreasMin, mapAreasMax, SpriteHolder.instance.inklingsMapTexture, paintedTexture);
        InkMapAreas.Init(SpriteHolder.instance.inklingsMapTexture);

        Cursor.visible = true;

        // The camera is set up last because its clamp reads mapAreasMin and mapAreasMax, which are
        // only filled above.
        SetActiveCameraType(V_GameHandler.CameraType.Ortho, t_Info.Find("PlayerStart").position);
    }

    public void Start()
    {
        // Node positions are in world units inside the map. A node only becomes useful once blue
        // owns its area.
        SpawnBuilding_InkNode(new Vector3(532, 219));
        SpawnBuilding_InkNode(new Vector3(232, 239));
        SpawnBuilding_InkNode(new Vector3(855, 180));
        SpawnBuilding_InkNode(new Vector3(872, 673));
        SpawnBuilding_InkNode(new Vector3(328, 522));
        // The headquarters is spawned after the nodes. It also marks its own area as the
        // headquarters area in InkMapAreas.
        SpawnBuilding_Headquarters(new Vector3(381, 124));
    }

    public void FirstUpdate()
    {
        // The pathfinding graph is handed to the paint system here rather than in Setup, so
        // AstarPath.active is first read once the first update runs.
        PaintQuadrantSystem.SetPathfindingGraph(AstarPath.active.astarData.gridGraph);

        V_Window_InklingsInfo.Show(() => Inklings.GetInkAmount());
        V_Window_InklingsBuild.Show();

        SpawnRegionPercentVisuals();

        // A paint change in any map area rebuilds every percentage label, not only the labels of
        // the area that changed.
        foreach(var mapArea in InkMapAreas.GetSingleArr()) {
            mapArea.OnChangePaintPosition += (object sender, InkMapAreas.Single.OnChangePaintPositionEventArgs e) => {
                SpawnRegionPercentVisuals();
            };
        }
    }

    public void Update(float deltaTime)
    {

    }

    /// <summary>
    /// The labels currently on screen. They are kept so that each rebuild can destroy the previous
    /// set first.
    /// </summary>
    private List<V_Object> regionPercentVisualList = new List<V_Object>();
    /// <summary>
    /// Rebuilds all labels from scratch. For each map area, it adds one label per real colour that
    /// covers part, but not all, of the area. Example: an area at Blue 0.25 and Red 0.75 gets two
    /// labels, while an area at Blue 1.0 gets none.
    /// </summary>
    private void SpawnRegionPercentVisuals()
    {
        foreach(var vObject in regionPercentVisualList) {
            vObject.DestroySelf();
        }
        regionPercentVisualList.Clear();

        foreach(var mapArea in InkMapAreas.GetSingleArr()) {
            var dicPaintColorPercent = mapArea.GetDicPaintColorPercent();
            var spawnedObjectList = new List<V_Object>();
            foreach(var color in dicPaintColorPercent.Keys) {
                // The None and NULL colours never get a label.
                if(color == Inklings.PaintColor.None || color == Inklings.PaintColor.NULL) {
                    continue;
                }

                var percent = dicPaintColorPercent[color];
                // A colour at exactly 0 or exactly 1 gets no label, because it is either absent or
                // owns the whole area.
                if(percent > 0 && percent < 1) {
                    var vObject = CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_Ink_RegionVisualPercent"), mapArea.GetAveragePositionVector());
                    regionPercentVisualList.Add(vObject);
                    spawnedObjectList.Add(vObject);
                    var t_vObject = vObject.GetLogic<V_IObjectTransform>().GetTransform();
                    t_vObject.Find("TextBackground").GetComponent<SpriteRenderer>().color = Inklings.GetColor(color);

                    // The share is floored to a whole percent but never shown as 0. For example,
                    // 0.537 shows 53, and 0.004 floors to 0 and is raised to 1, so any colour with
                    // some paint stays visible.
                    var percentInt = Mathf.FloorToInt(percent * 100);
                    if(percentInt <= 0) {
                        percentInt = 1;
                    }

                    t_vObject.Find("Text").GetComponent<TextMesh>().text = "" + percentInt;
                }
            }
            // The labels of one area are spread to the right of its average position, 20 units
            // apart. The first sits at the average point and the third at +40 on x.
            for(int i = 0; i < spawnedObjectList.Count; i++) {
                var vObject = spawnedObjectList[i];
                vObject.GetLogic<V_IObjectTransform>().SetPosition(mapArea.GetAveragePositionVector() + new Vector3(20f * i, 0));
            }
        }
    }

    /// <summary>
    /// Builds a good-team basic unit with walker speed 60, health 100 and sword-and-shield
    /// animations, then adds blue paint logic. The callback given to the paint logic destroys the
    /// blob. Spawners call this through the SpawnBlob delegate.
    /// </summary>
    private static V_Object SpawnBlob(Vector3 spawnPosition)
    {
        var vObject = CreateBasicUnit(spawnPosition, Team.GetGood(), 60, 100,
            SpriteHolder.instance.m_DefaultUnitSpriteSheet, UnitAnimType.GetUnitAnimType("dSwordShield_Walk"), UnitAnimType.GetUnitAnimType("dSwordShield_Idle"));
        vObject.AddActiveLogic(new V_ObjectLogic_PaintBlob(vObject, vObject.GetLogic<V_ObjectWalkerAnimated>(), Inklings.PaintColor.Blue, () => {
            vObject.DestroySelf();
        }));
        return vObject;
    }

    /// <summary>
    /// A blue harvester that turns ink generation in its area into the shared ink total. It is
    /// created when an ink node finishes construction.
    /// </summary>
    private static void SpawnBuilding_Harvester(Vector3 position)
    {
        var vObject = CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_InkBuilding_Harvester"), position);

        vObject.AddRelatedObject(new V_ObjectInfo_InkMapAreas {
            position = position,
            mapArea = InkMapAreas.GetSingleAt(position),
        });

        var mapArea = InkMapAreas.GetSingleAt(position);

        // Each building is described by a V_ObjectInfo_InkBuilding. It records the type, the map
        // area under the building's position and the owning colour.
        var inkBuilding = new V_ObjectInfo_InkBuilding { vObject = vObject, buildingType = Inklings.BuildingType.Harvester, mapArea = mapArea, paintColor = Inklings.PaintColor.Blue, };
        vObject.AddRelatedObject(inkBuilding);

        vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>().ClickFunc = () => {
            Window_DebugMessages.AddMessage("click!");
        };

        vObject.AddRelatedObject(new V_IHasTeam_Class(Team.GetGood()));

        // The condition lambda is re-read on every check. As a result, this harvester starts or
        // stops producing as its area gains or loses its ink link to the headquarters.
        var resourceGenerator = new V_ObjectLogic_ResourceGenerator(0, new V_ICooldown_Class(.2f, true), 1, () => mapArea.hasLinkToHeadquartersForInk);
        resourceGenerator.OnGenerateResource += (object sender, V_ObjectLogic_ResourceGenerator.OnGenerateResourceEventArgs e) => {
            // Each generation event moves everything the generator has accumulated into the shared
            // ink total, so the generator carries no balance between events.
            Inklings.AddInkAmount(resourceGenerator.GetAndRemoveAllResourceAmount());

            // A debug dash animation plays at the building each time ink is delivered.
            V_Object.CreateSkeletonPresetAnim_DebugDash(position);
        };
        vObject.AddActiveLogic(resourceGenerator);
    }

    /// <summary>
    /// The blue base. It always produces ink and holds a garrison that is spent to spawn paint
    /// blobs toward a dragged target. It also opens the upgrade window, applies its level-1 upgrade
    /// and registers itself with InkMapAreas.
    /// </summary>
    private static void SpawnBuilding_Headquarters(Vector3 position)
    {
        var vObject = CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_InkBuilding_Headquarters"), position);

        var mapArea = InkMapAreas.GetSingleAt(position);

        var inkBuilding = new V_ObjectInfo_InkBuilding { vObject = vObject, buildingType = Inklings.BuildingType.Headquarters, mapArea = mapArea, paintColor = Inklings.PaintColor.Blue, };

        vObject.AddRelatedObject(new V_ObjectInfo_InkMapAreas {
            position = position,
            mapArea = mapArea,
        });

        vObject.AddRelatedObject(inkBuilding);

        vObject.AddRelatedObject(new V_IHasTeam_Class(Team.GetGood()));

        // Unlike the harvester's, this condition always holds, so the headquarters produces ink
        // whether or not any area is linked.
        var resourceGenerator = new V_ObjectLogic_ResourceGenerator(0, new V_ICooldown_Class(.3f, true), 5, () => true);
        resourceGenerator.OnGenerateResource += (object sender, V_ObjectLogic_ResourceGenerator.OnGenerateResourceEventArgs e) => {
            Inklings.AddInkAmount(resourceGenerator.GetAndRemoveAllResourceAmount());

            V_Object.CreateSkeletonPresetAnim_DebugDash(position);
        };
        vObject.AddActiveLogic(resourceGenerator);

        // The blob generator acts as the garrison. It is stored on inkBuilding so that the upgrade
        // window can read GetGarrisonAmountMax and the spawner can draw from it.
        var inkBlobGenerator = new V_ObjectLogic_InkBlobGenerator(10, 50, new V_ICooldown_Class(0.8f, true), 1, () => true);
        inkBuilding.garrison = inkBlobGenerator;
        vObject.AddActiveLogic(inkBlobGenerator);
        var garrisonTextMesh = vObject.GetLogic<V_IObjectTransform>().GetTransform().Find("Text").GetComponent<TextMesh>();
        // The label is set once from the current amount. After that, the change event keeps it in
        // step.
        garrisonTextMesh.text = "" + inkBlobGenerator.GetGarrisonAmount();
        inkBlobGenerator.OnChangeGarrisonAmount += (object sender, V_IGarrison_Class.OnChangeGarrisonAmountEventArgs e) => {
            garrisonTextMesh.text = "" + e.newAmount;
        };

        // Spawning a blob draws from the garrison through TryRemoveAmount, and SpawnBlob creates
        // the unit.
        var spawnInkBlobs = new V_ObjectLogic_SpawnerInkBlobs(position, 0.1f, inkBlobGenerator.TryRemoveAmount, SpawnBlob, Inklings.PaintColor.Blue);
        vObject.AddActiveLogic(spawnInkBlobs);

        var t_button = vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>();
        spawnInkBlobs.AddDragSpawn(t_button, inkBuilding);
        var t_vObject = vObject.GetLogic<V_IObjectTransform>().GetTransform();
        // Target is the aim arrow. It stays hidden until a drag or a confirmed target and is
        // tinted blue.
        t_vObject.Find("Target").gameObject.SetActive(false);
        t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetColor("_Color", Inklings.GetColor(Inklings.PaintColor.Blue));

        // During a right-drag, the arrow points from the building toward the drag end. It is
        // stretched on x by distance/10, and its texture is tiled by distance/20 so the pattern
        // repeats instead of smearing. Example: a drag end 100 units away gives an x scale of 10
        // and a tiling of 5.
        t_button.triggerMouseRightDragOnEnter = true;
        t_button.MouseRightDragUpdateFunc += (Vector3 startDrag, Vector3 endDrag) => {
            t_vObject.Find("Target").gameObject.SetActive(true);

            var directionToEnd = endDrag - position;

            var angle = UtilsClass.GetAngleFromVectorFloat(directionToEnd.normalized);

            t_vObject.Find("Target").localEulerAngles = new Vector3(0, 0, angle);
            t_vObject.Find("Target").localScale = new Vector3(directionToEnd.magnitude / 10f, 1, 1);

            t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(directionToEnd.magnitude / 20f, 1));
        };

        // When the spawner confirms a target, the arrow is re-aimed at it. None, and any type not
        // listed, hides the arrow.
        spawnInkBlobs.OnSetTarget += (object sender, V_ObjectLogic_SpawnerInkBlobs.OnSetTargetEventArgs e) => {
            switch(e.targetType) {
            default:
            case V_ObjectLogic_SpawnerInkBlobs.TargetType.None:
                t_vObject.Find("Target").gameObject.SetActive(false);
                break;
            case V_ObjectLogic_SpawnerInkBlobs.TargetType.MapArea:
                t_vObject.Find("Target").gameObject.SetActive(true);

                // For an area target, the arrow aims at the area's average position, which is the
                // same point its labels use.
                var directionToEnd = e.targetMapArea.GetAveragePositionVector() - position;

                var angle = UtilsClass.GetAngleFromVectorFloat(directionToEnd.normalized);

                t_vObject.Find("Target").localEulerAngles = new Vector3(0, 0, angle);
                t_vObject.Find("Target").localScale = new Vector3(directionToEnd.magnitude / 10f, 1, 1);

                t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(directionToEnd.magnitude / 20f, 1));

                break;
            case V_ObjectLogic_SpawnerInkBlobs.TargetType.Building:
                t_vObject.Find("Target").gameObject.SetActive(true);

                // directionToEnd and angle are reused from the MapArea section because all switch
                // sections share one scope in C#.
                directionToEnd = e.targetInkBuilding.vObject.GetPosition() - position;

                angle = UtilsClass.GetAngleFromVectorFloat(directionToEnd.normalized);

                t_vObject.Find("Target").localEulerAngles = new Vector3(0, 0, angle);
                t_vObject.Find("Target").localScale = new Vector3(directionToEnd.magnitude / 10f, 1, 1);

                t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(directionToEnd.magnitude / 20f, 1));
                break;
            }
        };

        vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>().ClickFunc = () => {
            // Opens the window with a cost of 1000 and the current garrison maximum and rates. The
            // callback returns true only if 1000 ink is spent. In that case it first invokes this
            // button's click function again, so the window reopens with fresh values.
            V_Window_Inklings_BuildingHeadquarters.Show(inkBuilding, true, 1000, () => {
                if(Inklings.TrySpendInk(1000)) {
                    vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>().ClickFunc();
                    return true;
                }
                return false;
            }, 0, inkBuilding.garrison.GetGarrisonAmountMax(), resourceGenerator.GetRatePerSecond(), inkBlobGenerator.GetRatePerSecond(), spawnInkBlobs.GetSpawnCooldownMax());
        };

        // Runs after inkBuilding.garrison and all generators have been attached to the building.
        Inklings.BuildingUpgradeInfo.ApplyUpgrade(inkBuilding, 1);

        InkMapAreas.SetHeadquartersSingle(position);

        // AddBuilding fetches the building info back through GetLogic, so it must come after
        // AddRelatedObject(inkBuilding).
        InkMapAreas.AddBuilding(position, vObject.GetLogic<V_ObjectInfo_InkBuilding>());
    }

    /// <summary>
    /// A neutral node. When the blue player owns its area, a click starts construction, and on
    /// completion the node is replaced by a harvester at the same position.
    /// </summary>
    private static void SpawnBuilding_InkNode(Vector3 position)
    {
        var vObject = CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_InkBuilding_InkNode"), position);

        var inkMapAreaInfo = new V_ObjectInfo_InkMapAreas {
            position = position,
            mapArea = InkMapAreas.GetSingleAt(position),
        };
        vObject.AddRelatedObject(inkMapAreaInfo);

        // 0 means idle and 1 means construction has started. The click closure captures this flag,
        // so later clicks do nothing and only one progress and periodic pair is ever added.
        var state = 0;

        vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>().ClickFunc = () => {
            // Clicks are ignored unless the map area under the node is owned by blue.
            if(!inkMapAreaInfo.mapArea.IsOwner(Inklings.PaintColor.Blue)) {
                return;
            }

            if(state == 0) {
                var transformBar = new V_ObjectTransform_Bar(vObject.GetLogic<V_IObjectTransform>(), MyUtils.GetColor255(255, 174, 0), new Vector3(0, -12), new Vector3(40, 3));
                vObject.AddRelatedObject(transformBar);
                // On completion the node destroys itself and spawns a harvester at the same
                // position. The harvester then looks up the same map area.
                var logicProgress = new V_ObjectLogic_Progress(0, 100, () => {
                    vObject.DestroySelf();
                    SpawnBuilding_Harvester(position);
                });
                // Each periodic tick adds 1 progress.
                var logicPeriodic = new V_ObjectLogic_Periodic(.2f, () => {
                    logicProgress.AddProgress(1);
                });
                vObject.AddActiveLogic(logicProgress);
                vObject.AddActiveLogic(logicPeriodic);
                // Each progress step redraws the orange bar from the current progress ratio.
                logicProgress.OnAddProgress += (object sender, V_ObjectLogic_Progress.OnAddProgressEventArgs e) => {
                    transformBar.UpdateVisualBar(logicProgress.GetProgressRatio());
                };

                Window_DebugMessages.AddMessage("Constructing...");

                state = 1;
            }
        };

        vObject.AddRelatedObject(new V_IHasTeam_Class(Team.GetNeutral()));
    }

    /// <summary>
    /// A blue outpost with a garrison and blob spawning like the headquarters, but with different
    /// generator numbers. It has no ink production and no upgrade window, and its click only posts
    /// a debug message.
    /// </summary>
    public static void SpawnBuilding_Outpost(Vector3 position)
    {
        var vObject = CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_InkBuilding_Outpost"), position);

        vObject.AddRelatedObject(new V_ObjectInfo_InkMapAreas {
            position = position,
            mapArea = InkMapAreas.GetSingleAt(position),
        });

        var mapArea = InkMapAreas.GetSingleAt(position);

        var inkBuilding = new V_ObjectInfo_InkBuilding { vObject = vObject, buildingType = Inklings.BuildingType.Outpost, mapArea = mapArea, paintColor = Inklings.PaintColor.Blue, };
        vObject.AddRelatedObject(inkBuilding);

        vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>().ClickFunc = () => {
            Window_DebugMessages.AddMessage("click!");
        };

        // The numbers passed here are 5, 30 and a 1.5 cooldown, where the headquarters uses 10, 50
        // and 0.8.
        var inkBlobGenerator = new V_ObjectLogic_InkBlobGenerator(5, 30, new V_ICooldown_Class(1.5f, true), 1, () => true);
        inkBuilding.garrison = inkBlobGenerator;
        vObject.AddActiveLogic(inkBlobGenerator);
        var garrisonTextMesh = vObject.GetLogic<V_IObjectTransform>().GetTransform().Find("Text").GetComponent<TextMesh>();
        garrisonTextMesh.text = "" + inkBlobGenerator.GetGarrisonAmount();
        inkBlobGenerator.OnChangeGarrisonAmount += (object sender, V_IGarrison_Class.OnChangeGarrisonAmountEventArgs e) => {
            garrisonTextMesh.text = "" + e.newAmount;
        };

        var spawnInkBlobs = new V_ObjectLogic_SpawnerInkBlobs(position, 0.1f, inkBlobGenerator.TryRemoveAmount, SpawnBlob, Inklings.PaintColor.Blue);
        vObject.AddActiveLogic(spawnInkBlobs);

        var t_button = vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>();
        spawnInkBlobs.AddDragSpawn(t_button, inkBuilding);
        var t_vObject = vObject.GetLogic<V_IObjectTransform>().GetTransform();

        t_button.triggerMouseRightDragOnEnter = true;
        // The drag arrow follows the same scaling as the headquarters: distance/10 on x and
        // distance/20 for the texture tiling.
        t_button.MouseRightDragUpdateFunc += (Vector3 startDrag, Vector3 endDrag) => {
            t_vObject.Find("Target").gameObject.SetActive(true);

            var directionToEnd = endDrag - position;

            var angle = UtilsClass.GetAngleFromVectorFloat(directionToEnd.normalized);

            t_vObject.Find("Target").localEulerAngles = new Vector3(0, 0, angle);
            t_vObject.Find("Target").localScale = new Vector3(directionToEnd.magnitude / 10f, 1, 1);

            t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(directionToEnd.magnitude / 20f, 1));
        };

        t_vObject.Find("Target").gameObject.SetActive(false);
        t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetColor("_Color", Inklings.GetColor(Inklings.PaintColor.Blue));

        // The confirmed target is aimed at in the same way as in the headquarters handler.
        spawnInkBlobs.OnSetTarget += (object sender, V_ObjectLogic_SpawnerInkBlobs.OnSetTargetEventArgs e) => {
            switch(e.targetType) {
            default:
            case V_ObjectLogic_SpawnerInkBlobs.TargetType.None:
                t_vObject.Find("Target").gameObject.SetActive(false);
                break;
            case V_ObjectLogic_SpawnerInkBlobs.TargetType.MapArea:
                t_vObject.Find("Target").gameObject.SetActive(true);

                var directionToEnd = e.targetMapArea.GetAveragePositionVector() - position;

                var angle = UtilsClass.GetAngleFromVectorFloat(directionToEnd.normalized);

                t_vObject.Find("Target").localEulerAngles = new Vector3(0, 0, angle);
                t_vObject.Find("Target").localScale = new Vector3(directionToEnd.magnitude / 10f, 1, 1);

                t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(directionToEnd.magnitude / 20f, 1));

                break;
            case V_ObjectLogic_SpawnerInkBlobs.TargetType.Building:
                t_vObject.Find("Target").gameObject.SetActive(true);

                directionToEnd = e.targetInkBuilding.vObject.GetPosition() - position;

                angle = UtilsClass.GetAngleFromVectorFloat(directionToEnd.normalized);

                t_vObject.Find("Target").localEulerAngles = new Vector3(0, 0, angle);
                t_vObject.Find("Target").localScale = new Vector3(directionToEnd.magnitude / 10f, 1, 1);

                t_vObject.Find("Target").Find("Mesh").GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(directionToEnd.magnitude / 20f, 1));
                break;
            }
        };

        vObject.AddRelatedObject(new V_IHasTeam_Class(Team.GetGood()));

        // As with the headquarters, the building info must already be added for GetLogic to find
        // it.
        InkMapAreas.AddBuilding(position, vObject.GetLogic<V_ObjectInfo_InkBuilding>());
    }

    /// <summary>
    /// A blue building with no generator or garrison. It is only registered with its map area
    /// through InkMapAreas.
    /// </summary>
    public static void SpawnBuilding_InkTransporter(Vector3 position)
    {
        var vObject = CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_InkBuilding_InkTransporter"), position);

        vObject.AddRelatedObject(new V_ObjectInfo_InkMapAreas {
            position = position,
            mapArea = InkMapAreas.GetSingleAt(position),
        });

        var mapArea = InkMapAreas.GetSingleAt(position);

        var inkBuilding = new V_ObjectInfo_InkBuilding { vObject = vObject, buildingType = Inklings.BuildingType.InkTransporter, mapArea = mapArea, paintColor = Inklings.PaintColor.Blue, };
        vObject.AddRelatedObject(inkBuilding);

        vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>().ClickFunc = () => {
            Window_DebugMessages.AddMessage("click!");
        };

        vObject.AddRelatedObject(new V_IHasTeam_Class(Team.GetGood()));

        InkMapAreas.AddBuilding(position, vObject.GetLogic<V_ObjectInfo_InkBuilding>());
    }

    /// <summary>
    /// Charges a fixed 20 ink and returns whether Inklings allowed the spend.
    /// </summary>
    private static bool TrySpendBlobCost()
    {
        return Inklings.TrySpendInk(20);
    }

    /// <summary>
    /// Clamps x and y into the map bounds independently and leaves z unchanged. Example with min
    /// (0,0) and max (1000,700): (-50,800) becomes (0,700). It relies on Setup having set instance.
    /// </summary>
    private static Vector3 ValidateCameraPosition(Vector3 cameraPos)
    {
        // left boundary
        if(cameraPos.x < instance.mapAreasMin.x) {
            cameraPos.x = instance.mapAreasMin.x;
        }
        if(cameraPos.y < instance.mapAreasMin.y) {
            cameraPos.y = instance.mapAreasMin.y;
        }

        if(cameraPos.x > instance.mapAreasMax.x) {
            cameraPos.x = instance.mapAreasMax.x;
        }
        if(cameraPos.y > instance.mapAreasMax.y) {
            cameraPos.y = instance.mapAreasMax.y;
        }

        return cameraPos;
    }

    public static void SetActiveCameraType(V_GameHandler.CameraType cameraType, Vector3 cameraSpawnPosition)
    {
        // Any existing CameraLogic object is removed first, so switching camera types does not
        // leave two controllers running.
        V_Object.TryDestroyObject("CameraLogic");
        switch(cameraType) {
        // Any camera type other than Ortho takes the Fov path.
        default:
        case V_GameHandler.CameraType.Fov:
            var t_camera = V_GameHandler.SelectCameraType(V_GameHandler.CameraType.Fov);
            var vObject = V_Object.CreateObject("CameraLogic", V_Main.UpdateType.Main);
            vObject.AddActiveLogic(new V_ObjectLogic_Camera_Fov(t_camera));
            // The follow position starts fixed at the spawn point. Manual movement receives this
            // setter so it can supply its own follow position afterwards.
            V_ObjectLogic_Camera_Fov.SetGetCameraFollowPosition(() => cameraSpawnPosition);
            V_ObjectLogic_Camera_Fov.SetDefaultOrthoTarget(180);
            V_ObjectLogic_Camera_Fov.TeleportCamera();
            V_ObjectLogic_Camera_Fov.SetCameraMoveSpeedModifier(2f);
            // The Fov and Ortho setups differ only in the numbers passed to manual movement and in
            // which zoom setter is used.
            var cameraManualMovement = V_ObjectLogic_Camera_ManualMovement.Create(300, cameraSpawnPosition, 180, 60, 300, V_ObjectLogic_Camera_Fov.SetGetCameraFollowPosition, V_ObjectLogic_Camera_Fov.SetZoomOrtho, ValidateCameraPosition, null);

            // While the menu is open, manual camera movement is paused, and the menu's close
            // callback resumes it. The start button is bound to this action.
            ShowMenu = () => {
                cameraManualMovement.SetInactive();
                V_Window_Battle_GameMenu.Show(() => {
                    cameraManualMovement.SetActive();
                });
            };
            cameraManualMovement.GetLogicInput().GetButtonActionDic()[InputHandler.ButtonAction.StartButton] = ShowMenu;

            break;
        case V_GameHandler.CameraType.Ortho:
            // t_camera, vObject and cameraManualMovement are reused from the Fov section because
            // switch sections share one scope.
            t_camera = V_GameHandler.SelectCameraType(V_GameHandler.CameraType.Ortho);
            vObject = V_Object.CreateObject("CameraLogic", V_Main.UpdateType.Main);
            vObject.AddActiveLogic(new V_ObjectLogic_Camera(t_camera));
            V_ObjectLogic_Camera.SetGetCameraFollowPosition(() => cameraSpawnPosition);
            V_ObjectLogic_Camera.SetDefaultOrthoTarget(180);
            V_ObjectLogic_Camera.TeleportCamera();
            V_ObjectLogic_Camera.SetCameraMoveSpeedModifier(2f);
            cameraManualMovement = V_ObjectLogic_Camera_ManualMovement.Create(500, cameraSpawnPosition, 200, 70, 400, V_ObjectLogic_Camera.SetGetCameraFollowPosition, V_ObjectLogic_Camera.SetZoom, ValidateCameraPosition, null);

            ShowMenu = () => {
                cameraManualMovement.SetInactive();
                V_Window_Battle_GameMenu.Show(() => {
                    cameraManualMovement.SetActive();
                });
            };
            cameraManualMovement.GetLogicInput().GetButtonActionDic()[InputHandler.ButtonAction.StartButton] = ShowMenu;

            break;
        }
    }

    /// <summary>
    /// Assembles a pathfinding unit from related objects. The walker owns the unit's position, and
    /// the transform, world position, knockback, heal and death logic all read walker.GetPosition.
    /// </summary>
    private static V_Object CreateBasicUnit(Vector3 spawnPosition, Team unitTeam, float walkerSpeed, int healthNumberAmount, Material materialSpriteSheet,
        V_AnimationSystem.UnitAnimType walkAnimType, V_AnimationSystem.UnitAnimType idleAnimType)
    {
        var unitObject = V_Object.CreateObject(V_Main.UpdateType.Unit);

        var t_body = GameObject.Instantiate(SpriteHolder.instance.t_pfV_Unit_Basic, spawnPosition, Quaternion.identity);

        // The stopped visual and the minimap children are removed from this copy of the prefab.
        GameObject.Destroy(t_body.Find("VisualUnit_Stopped").gameObject);
        GameObject.Destroy(t_body.Find("Minimap").gameObject);

        V_IObjectWalker walker = new V_ObjectWalker_Pathfinding(spawnPosition, walkerSpeed, t_body.GetComponent<Seeker>());
        unitObject.AddRelatedObject(walker);
        unitObject.AddActiveLogic(new V_ObjectLogic_WalkerUpdater(walker));

        // The body transform is moved to the walker's position in late update, through the
        // register and deregister callbacks.
        V_IObjectTransform objectTransform = new V_ObjectTransform_LateUpdate(t_body, walker.GetPosition, V_Main.RegisterOnLateUpdateList, V_Main.DeregisterOnLateUpdateList);
        unitObject.AddRelatedObject(objectTransform);

        var objectTransformBody = new V_ObjectTransformBody(t_body.Find("Body"), materialSpriteSheet);
        unitObject.AddRelatedObject(objectTransformBody);

        unitObject.AddRelatedObject(new V_IUnitOverlapHandler_Class());

        var skeleton = new V_UnitSkeleton(1f, objectTransformBody.ConvertBodyLocalPositionToWorldPosition, objectTransformBody.SetBodyMesh);
        unitObject.AddRelatedObject(skeleton);
        unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(skeleton));
        var unitAnimation = new V_AnimationSystem.V_UnitAnimation(skeleton);
        unitObject.AddRelatedObject(unitAnimation);

        unitObject.AddRelatedObject(new V_IHasTeam_Class(unitTeam));

        unitObject.AddRelatedObject(new V_IHasWorldPosition_Class(walker.GetPosition));


        unitObject.AddRelatedObject(new V_IKnockback_Actor_Class(unitObject.GetLogic<V_IHasWorldPosition>()));
        // Knockback moves the unit by teleporting the walker.
        unitObject.AddRelatedObject(new V_IKnockback_Actee_Class(unitObject, walker.TeleportTo, walker.GetPosition));
        unitObject.AddRelatedObject(new V_ITarget_Actor_Class(unitObject, false, true));

        // The stun logic is added before the stunned visual and the counter, because both fetch
        // V_IStun_Actee through GetLogic.
        unitObject.AddActiveLogic(new V_ObjectLogic_Stun_Actee(walker, 1f, unitObject.GetSuperLogic()));
        unitObject.AddRelatedObject(new V_ObjectTransform_Stunned(objectTransform, unitObject.GetLogic<V_IStun_Actee>()));

        var counterActee = new V_ICounter_Actee_Class(unitObject, true, 10, 45, unitObject.GetLogic<V_IHasWorldPosition>());
        counterActee.AddOnCounterStun(unitObject.GetLogic<V_IStun_Actee>());
        counterActee.AddOnCounterKnockback(unitObject.GetLogic<V_IKnockback_Actee>());
        // After a counter, the counter priority drops to 1, and it returns to 10 when the stun
        // ends.
        counterActee.OnCounter += (object sender, V_ICounter_Actee_Class.OnCounterEventArgs e) => {
            counterActee.SetCounterPriority(1);
            unitObject.GetLogic<V_IStun_Actee>().OnStunOver += (object stunSender, System.EventArgs stunE) => {
                counterActee.SetCounterPriority(10);
            };
        };
        unitObject.AddRelatedObject(counterActee);

        V_IHealthSystemNumber healthSystemNumber = new V_HealthSystemNumber(healthNumberAmount);

        unitObject.AddRelatedObject(healthSystemNumber);
        unitObject.AddRelatedObject(new V_EventOnKill());
        healthSystemNumber.OnDead += (object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) => {
            // died
            if(!e.wasAlreadyDead) {
                var eventOnKill = e.attacker.GetLogic<V_EventOnKill>();
                if(eventOnKill != null) {
                    eventOnKill.Killed(unitObject);
                }
            }
        };

        unitObject.AddRelatedObject(new V_ObjectTransform_HealthSystemNumber(objectTransform, healthSystemNumber));

        unitObject.AddRelatedObject(new V_IHeal_Actee_Class(healthSystemNumber, walker.GetPosition));

        unitObject.AddRelatedObject(new V_ITarget_Actee_Class(unitObject.GetPosition, unitObject.GetTeam(), true, false, true));

        unitObject.AddRelatedObject(new V_HealthSystem(healthSystemNumber, null));

        unitObject.AddRelatedObject(new V_ObjectLogic_HandleDeath_Legacy(walker.GetPosition, null, healthSystemNumber, unitObject.DestroySelf));

        // Walking and idle animations are driven from the walker and the unit animation built
        // above.
        V_ObjectWalkerAnimated walkerAnimated = new V_ObjectWalkerAnimated(walker, unitAnimation, walkAnimType, idleAnimType);
        unitObject.AddActiveLogic(walkerAnimated);
        return unitObject;
    }

    /// <summary>
    /// Instantiates the prefab at the given position on the main update list. Its world position is
    /// read from the wrapping V_ObjectTransform.
    /// </summary>
    private static V_Object CreateObjectPrefab(GameObject prefab, Vector3 position)
    {
        var vObject = V_Object.CreateObject(V_Main.UpdateType.Main);

        var t_transform = GameObject.Instantiate(prefab, position, Quaternion.identity).transform;
        var objectTransform = new V_ObjectTransform(t_transform);
        vObject.AddRelatedObject(objectTransform);
        vObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectTransform.GetPosition));

        return vObject;
    }
}
