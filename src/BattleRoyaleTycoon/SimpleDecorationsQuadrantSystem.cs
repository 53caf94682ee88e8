/*
 * Groups destroy callbacks by world position into the cells of a quadrant grid, so decorations can
 * be removed together. Each cell creates its DecorationObject on first use and keeps the callbacks
 * there. DestroyAll walks the cells returned by GetNotEmptySingleList, runs and clears each cell's
 * callbacks, then removes the cell's object.
 */
namespace BattleRoyaleTycoon {
    public class SimpleDecorationsQuadrantSystem : QuadrantSystem<SimpleDecorationsQuadrantSystem.DecorationsSingle, SimpleDecorationsQuadrantSystem.DecorationObject> {
        public class SimpleDestroySelf {
            private System.Action destroySelfAction;
            public SimpleDestroySelf(System.Action destroySelfAction) {
                this.destroySelfAction = destroySelfAction;
            }
            public void DestroySelf() {
                destroySelfAction();
            }
        }


        public class DecorationsSingle : QuadrantSystemSingle<DecorationObject> {
            public event System.EventHandler OnAddSimpleDestroySelf;
            /// <summary>
            /// Registers a debug updater that outlines this cell in cyan on each update while
            /// IsEmpty is false.
            /// </summary>
            public override void Start() {
                V_Object.CreateDebugUpdater(
                    delegate (float deltaTime) {
                        if (!IsEmpty()) {
                            Debug_DrawQuadrant(UnityEngine.Color.cyan);
                        }
                    }
                );
            }

            public void AddSimpleDestroySelf(SimpleDestroySelf simpleDestroySelf) {
                if(obj == null) { obj = new DecorationObject(); }
                obj.simpleDestroySelfList.Add(simpleDestroySelf);
                if(OnAddSimpleDestroySelf != null) OnAddSimpleDestroySelf(this, System.EventArgs.Empty);
            }

            public int GetSimpleDestroySelfListCount() {
                // Creates an empty DecorationObject if none exists, so even a count query leaves
                // the cell holding an object.
                if (obj == null) { obj = new DecorationObject(); }
                return obj.simpleDestroySelfList.Count;
            }

            /// <summary>
            /// Runs and clears the callbacks, then calls RemoveObject; an empty cell is left
            /// untouched.
            /// </summary>
            public void CleanUpObjects() {
                if (!IsEmpty()) {
                    obj.CleanUpObjects();
                    RemoveObject();
                }
            }
        }

        public class DecorationObject {
            public System.Collections.Generic.List<SimpleDestroySelf> simpleDestroySelfList = new System.Collections.Generic.List<SimpleDestroySelf>();
            public DecorationObject() {

            }

            /// <summary>
            /// Each callback runs once, in the order it was added, and the list is then cleared so
            /// no callback runs twice.
            /// </summary>
            public void CleanUpObjects() {
                foreach (SimpleDestroySelf ds in simpleDestroySelfList) {
                    ds.DestroySelf();
                }
                simpleDestroySelfList.Clear();
            }
        }


        public SimpleDecorationsQuadrantSystem(float quadrantSize, UnityEngine.Vector3 minXY, UnityEngine.Vector3 maxXY) : base(quadrantSize, minXY, maxXY) {

        }

        public void AddSimpleDestroySelf(UnityEngine.Vector3 pos, SimpleDestroySelf simpleDestroySelf) {
            GetSingle(pos).AddSimpleDestroySelf(simpleDestroySelf);
        }

        public System.Collections.Generic.List<DecorationsSingle> GetDecorationObjectList() {
            return GetNotEmptySingleList();
        }

        public void DestroyAll() {
            foreach (DecorationsSingle single in GetDecorationObjectList()) {
                single.CleanUpObjects();
            }
        }
    }
}
