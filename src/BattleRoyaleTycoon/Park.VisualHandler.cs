/*
 * Draws the park grid's waiting queue pieces and environment objects as building objects are added
 * to it. Each new park building object becomes one entry in visualList, chosen by the type of its
 * building info. Queue visuals are all redrawn together whenever the queue manager reports a piece
 * added or removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {

    public static partial class Park {

        /*
         * Visuals of the park grid: the waiting queue paths and the decorations.
         * */
        private partial class VisualHandler : BaseVisualHandler {

            /// <summary>
            /// printBackground is forwarded unchanged; the last Setup argument is fixed to false.
            /// </summary>
            public VisualHandler(BuildingManager buildingManager, BuildingQuadrantSystem buildingQuadrantSystem, bool printBackground) {
                Setup(buildingManager, buildingQuadrantSystem, printBackground, false);
                // The park is no building with a window, so its selector would only cover
                // everything on the map.
                DestroySelectorWorldSprite();
                // A queue piece's fences and flag depend on its neighbours, so every piece is drawn
                // again when one is added or removed.
                waitingQueueManager.OnWaitingQueueBuildingInfoAdded += (object sender, EventArgs e) => UpdateWaitingQueueVisuals();
                waitingQueueManager.OnWaitingQueueBuildingInfoRemoved += (object sender, EventArgs e) => UpdateWaitingQueueVisuals();
            }

            /// <summary>
            /// Every visual is walked, but only queue visuals redraw; object visuals keep their
            /// first drawing.
            /// </summary>
            private void UpdateWaitingQueueVisuals() {
                foreach (Visual visual in visualList) {
                    if (visual is WaitingQueueVisual) (visual as WaitingQueueVisual).UpdateVisual();
                }
            }

            protected override void BuildingManager_OnBuildingAdded(BuildingObject buildingObject) {
                ParkBuildingObject parkBuildingObject = buildingObject as ParkBuildingObject;
                // Building objects that are not a ParkBuildingObject get no visual here.
                if (parkBuildingObject == null) return;
                // The two checks are separate ifs, so an info matching neither type adds nothing
                // to visualList.
                if (parkBuildingObject.GetParkBuildingInfo() is ParkBuildingInfo.WaitingQueue) {
                    visualList.Add(new WaitingQueueVisual(parkBuildingObject, parkBuildingObject.GetParkBuildingInfo() as ParkBuildingInfo.WaitingQueue));
                }
                if (parkBuildingObject.GetParkBuildingInfo() is ParkBuildingInfo.EnvironmentObjectInfo) {
                    BRT_ParkEnvironment.EnvironmentObject environmentObject = (parkBuildingObject.GetParkBuildingInfo() as ParkBuildingInfo.EnvironmentObjectInfo).environmentObject;
                    // The environment object builds its own V_Object for this building object;
                    // ObjectVisual only ties that V_Object to it.
                    visualList.Add(new ObjectVisual(parkBuildingObject, environmentObject.CreateVisual(parkBuildingObject)));
                }
            }

            private class ObjectVisual : Visual {
                public ObjectVisual(BuildingObject buildingObject, V_Object vObject) {
                    Setup(buildingObject, vObject);
                }
            }

            public partial class WaitingQueueVisual {
                /// <summary>
                /// State a queue visual keeps between redraws: its building object and queue info,
                /// a background sprite, the fence sprites and the flag object.
                /// </summary>
                private ParkBuildingObject parkBuildingObject;
                private ParkBuildingInfo.WaitingQueue waitingQueue;
                private World_Sprite backgroundWorldSprite;
                private List<World_Sprite> fenceSpriteList;
                private GameObject flagGameObject;
            }
        }
    }
}
