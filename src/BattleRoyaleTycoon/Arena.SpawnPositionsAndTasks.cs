/*
 * Supplies nested helpers for the partial Arena class: fight logic that picks targets and ends a
 * fight, setup and cleanup handlers that feed tasks to workers, spawn positions, two grids that
 * write path weights, and wall visuals. In a fight, targeting reads the shared guest list and the
 * building quadrant system's line-of-fire test, and every ending runs through FightComplete, which
 * raises the completion callback. The setup and cleanup handlers both wrap a TaskSystem, hand the
 * workers their orders and report completion only once every task is done and every worker is
 * idle. Spawn positions are handed out in rotation and saved as nested JSON. The risk and desire
 * grids change pathfinding weights only on empty quadrants, and their overlays redraw from the
 * live grid.
 */
using System.Collections.Generic;
using UnityEngine;
using WallSystem;
using CodeMonkey.Utils;
using System;
using GridPathfindingSystem;
using AStarPathfinding;
using System.Linq;

namespace BattleRoyaleTycoon {
public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic {

    private partial class ArenaFightHandler {

        /// <summary>
        /// Returns the nearest valid target, or null if none qualifies. A candidate must be another
        /// guest who is not dead, within range (the edge counts) and reachable by CanShootOver.
        /// Teammates are skipped unless the attacker is on the Brawler team, which may hit anyone.
        /// Because the compare is strictly less-than, a tie keeps the earlier guest in the list:
        /// with two targets both 4 units away, the first one found wins.
        /// </summary>
        public virtual Arena.V_ObjectLogic_GuestArenaAI GetTargetInRange(Arena.V_ObjectLogic_GuestArenaAI attacker, float range) {
            // Find closest target
            Arena.V_ObjectLogic_GuestArenaAI closestTarget = null;
            foreach (Arena.V_ObjectLogic_GuestArenaAI target in guestArenaAIList) {
                if (target == attacker) continue;
                if (target.IsDead()) continue;
                // This team test is the only difference from GetTargetListInRange, which keeps
                // teammates.
                if (attacker.GetTeam() != ArenaTeam.Brawler && target.GetTeam() == attacker.GetTeam()) continue;
                if (Vector3.Distance(attacker.GetPosition(), target.GetPosition()) <= range && buildingQuadrantSystem.CanShootOver(attacker.GetPosition(), target.GetPosition()) ) {
                    // Found a target in range
                    if (closestTarget == null) {
                        closestTarget = target;
                    } else {
                        // The distance to the current best is computed again each time instead of
                        // being stored.
                        if (Vector3.Distance(attacker.GetPosition(), target.GetPosition()) < Vector3.Distance(attacker.GetPosition(), closestTarget.GetPosition())) {
                            closestTarget = target;
                        }
                    }
                }
            }
            return closestTarget;
        }

        /// <summary>
        /// Collects every living guest other than the attacker that is within range and passes the
        /// line-of-fire test, with no team filter. It returns an empty list, not null, when nothing
        /// qualifies.
        /// </summary>
        public List<Arena.V_ObjectLogic_GuestArenaAI> GetTargetListInRange(Arena.V_ObjectLogic_GuestArenaAI attacker, float range) {
            // Find all targets in range
            List<Arena.V_ObjectLogic_GuestArenaAI> targetList = new List<Arena.V_ObjectLogic_GuestArenaAI>();
            foreach (Arena.V_ObjectLogic_GuestArenaAI target in guestArenaAIList) {
                if (target == attacker) continue;
                if (target.IsDead()) continue;
                if (Vector3.Distance(attacker.GetPosition(), target.GetPosition()) <= range && buildingQuadrantSystem.CanShootOver(attacker.GetPosition(), target.GetPosition()) ) {
                    // Found a target in range
                    targetList.Add(target);
                }
            }
            return targetList;
        }

        /// <summary>
        /// Splits the whole guest list by IsDead at the moment of the call, so the guest that just
        /// died lands in the dead list if it already reports dead. Both lists are then handed to
        /// the overload, which subclasses can override to apply their own win rule.
        /// </summary>
        protected virtual void GuestArenaAI_OnDead(Arena.V_ObjectLogic_GuestArenaAI deadGuestArenaAI) {
            List<Arena.V_ObjectLogic_GuestArenaAI> aliveGuestArenaAIList   = new List<Arena.V_ObjectLogic_GuestArenaAI>();
            List<Arena.V_ObjectLogic_GuestArenaAI> deadGuestArenaAIList = new List<Arena.V_ObjectLogic_GuestArenaAI>();
            foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                if (!gAI.IsDead()) {
                    aliveGuestArenaAIList.Add(gAI);
                } else {
                    deadGuestArenaAIList.Add(gAI);
                }
            }
            GuestArenaAI_OnDead(deadGuestArenaAI, aliveGuestArenaAIList, deadGuestArenaAIList);
        }

        /// <summary>
        /// The default rule is last one standing: only when exactly one guest is alive is that
        /// guest sent out as winner and the others sent out with a delay. With zero alive, or with
        /// two or more, nothing happens here and the fight goes on.
        /// </summary>
        protected virtual void GuestArenaAI_OnDead(Arena.V_ObjectLogic_GuestArenaAI deadGuestArenaAI, List<Arena.V_ObjectLogic_GuestArenaAI> aliveGuestArenaAIList, List<Arena.V_ObjectLogic_GuestArenaAI> deadGuestArenaAIList) {
            if (aliveGuestArenaAIList.Count == 1) {
                // Last one standing
                foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                    if (gAI == aliveGuestArenaAIList[0]) {
                        // Last Standing
                        gAI.LeaveArena_Winner();
                    } else {
                        gAI.LeaveArena_Delayed();
                    }
                }
                FightComplete();
            }
        }

        /// <summary>
        /// Ends the fight in favour of one given guest, whether or not it is still alive. Every
        /// other guest in the list leaves with a delay, and then FightComplete runs.
        /// </summary>
        protected void SingleWinner(Arena.V_ObjectLogic_GuestArenaAI winnerGuestArenaAI) {
            foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                if (gAI == winnerGuestArenaAI) {
                    // Last Standing
                    gAI.LeaveArena_Winner();
                } else {
                    gAI.LeaveArena_Delayed();
                }
            }
            FightComplete();
        }

        /// <summary>
        /// Takes the team of the first living guest and checks that every other living guest shares
        /// it. For example, alive Red, Red, Blue fails and the fight goes on. With no guests alive,
        /// everyone leaves with a delay and the fight still completes.
        /// </summary>
        protected void TestTeamWin(List<Arena.V_ObjectLogic_GuestArenaAI> aliveGuestArenaAIList, List<Arena.V_ObjectLogic_GuestArenaAI> deadGuestArenaAIList) {
            if (aliveGuestArenaAIList.Count >= 1) {
                // More than 1 guest left
                // Check if team has won
                ArenaTeam team = aliveGuestArenaAIList[0].GetTeam();
                bool teamHasWon = true;
                foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in aliveGuestArenaAIList) {
                    if (gAI.GetTeam() != team) {
                        teamHasWon = false;
                        break;
                    }
                }
                if (teamHasWon) {
                    // Only 1 team left alive - WIN
                    foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                        if (gAI.GetTeam() == team) {
                            // Last Standing
                            gAI.LeaveArena_Winner();
                        } else {
                            gAI.LeaveArena_Delayed();
                        }
                    }
                    FightComplete();
                } else {
                    // More than 1 team alive - Keep Fighting
                }
            } else {
                // No guests left
                foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                    gAI.LeaveArena_Delayed();
                }
                FightComplete();
            }
        }

        /// <summary>
        /// Only sends guests out. It neither sets the completed flag nor raises the completion
        /// callback, so a caller that needs those must also call FightComplete.
        /// </summary>
        protected void TellAllGuestsToLeaveArena() {
            foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                gAI.LeaveArena_Delayed();
            }
        }

        /// <summary>
        /// Sets the flag first, so IsFightCompleted already returns true inside the callback. It
        /// then unsubscribes the shoot handler from each guest, so no shots are handled after the
        /// end. The callback is called without a null check and must be set.
        /// </summary>
        protected virtual void FightComplete() {
            isFightCompleted = true;
            foreach (Arena.V_ObjectLogic_GuestArenaAI gAI in guestArenaAIList) {
                gAI.OnShoot -= GuestArenaAI_OnShoot;
            }
            onFightCompleteAction();
        }

        public bool IsFightCompleted() {
            return isFightCompleted;
        }

        /// <summary>
        /// The default drops an item for every death. It is virtual, so fight types can override
        /// it.
        /// </summary>
        public virtual bool ShouldDropItemOnDeath(Arena.V_ObjectLogic_GuestArenaAI guestArenaAI) {
            return true;
        }
    }

    /// <summary>
    /// Runs the arena cleanup after a fight by handing random tasks from a TaskSystem to the
    /// workers. Once the tasks run out, it sends each worker back to idle.
    /// </summary>
    private class CleanUpHandler {

        public class Task : TaskBase {
            public System.Action cleanUpAction;

            /// <summary>
            /// Calls the stored action directly, so a task built without cleanUpAction throws here.
            /// </summary>
            public void CleanUp() {
                cleanUpAction();
            }
            /// <summary>
            /// Holds a floor position for a blood-cleaning task. The action that does the work is
            /// still cleanUpAction.
            /// </summary>
            public class BloodOnFloor : CleanUpHandler.Task {
                public Vector3 position;
            }
            /// <summary>
            /// Holds the item, its slot and where it lies, so the cleanup action can return the
            /// item.
            /// </summary>
            public class ItemOnFloor : CleanUpHandler.Task {
                public Vector3 position;
                public Arena.Item item;
                public Arena.Slot slot;
            }
        }

        private Action onCleanUpCompleteAction;
        private List<V_ObjectLogic_WorkerArenaAI> workerArenaAIList;
        private TaskSystem<Task> taskSystem;

        /// <summary>
        /// The given task list seeds the TaskSystem. Each worker is then started with this handler,
        /// so it must be fully built before the loop runs, because workers may ask it for orders.
        /// </summary>
        public CleanUpHandler(Action onCleanUpCompleteAction, List<V_ObjectLogic_WorkerArenaAI> workerArenaAIList, List<Task> taskList) {
            this.onCleanUpCompleteAction = onCleanUpCompleteAction;
            this.workerArenaAIList = workerArenaAIList;
            taskSystem = new TaskSystem<Task>(taskList);
            foreach (Arena.V_ObjectLogic_WorkerArenaAI worker in workerArenaAIList) {
                worker.StartCleanUp(this);
            }
        }

        /// <summary>
        /// When no task is left, the worker is sent back to idle with TryExecuteCleanUpComplete as
        /// its callback. Otherwise it gets a task picked at random.
        /// </summary>
        public void RequestOrder(Arena.V_ObjectLogic_WorkerArenaAI workerArenaAI) {
            if (AreAllCleaningTasksComplete()) {
                workerArenaAI.ExecuteOrder_BackToIdle(TryExecuteCleanUpComplete);
            } else {
                Task task = taskSystem.RequestNextTaskRandom();
                workerArenaAI.ExecuteOrder(task);
            }
        }

        /// <summary>
        /// Both checks are needed: tasks can be used up while other workers are still busy with
        /// their last task. Only the call that finds every worker idle raises the completion
        /// callback.
        /// </summary>
        private void TryExecuteCleanUpComplete() {
            if (AreAllCleaningTasksComplete() && AreAllWorkersIdle()) {
                onCleanUpCompleteAction();
            }
        }

        private bool AreAllCleaningTasksComplete() {
            return taskSystem.AreAllTasksComplete();
        }

        /// <summary>
        /// Returns true for an empty worker list.
        /// </summary>
        private bool AreAllWorkersIdle() {
            foreach (Arena.V_ObjectLogic_WorkerArenaAI worker in workerArenaAIList) {
                if (!worker.IsIdle()) {
                    return false;
                }
            }
            return true;
        }

    }

    /// <summary>
    /// Mirrors CleanUpHandler for arena setup. Tasks are taken in order, not at random, deferred
    /// tasks can be queued, and workers can join partway through.
    /// </summary>
    private class SetUpHandler {

        public class Task : TaskBase {
            /// <summary>
            /// Asks a worker to place an item at a world position.
            /// </summary>
            public class ItemToPosition : SetUpHandler.Task {
                public Item item;
                public Vector3 position;
            }

            /// <summary>
            /// Wraps a function that the TaskSystem keeps in a queue. The wrapper itself is never
            /// added as a task.
            /// </summary>
            public class QueuedTask : SetUpHandler.Task {
                public Func<SetUpHandler.Task> TryGetTaskFunc;
            }
        }

        private Action onSetUpCompleteAction;
        private List<V_ObjectLogic_WorkerArenaAI> workerArenaAIList;
        private TaskSystem<Task> taskSystem;

        /// <summary>
        /// QueuedTask entries are unwrapped so that only their function is queued, and every other
        /// task is added directly. Workers are started only after all tasks are loaded.
        /// </summary>
        public SetUpHandler(Action onSetUpCompleteAction, List<V_ObjectLogic_WorkerArenaAI> workerArenaAIList, List<Task> taskList) {
            this.onSetUpCompleteAction = onSetUpCompleteAction;
            this.workerArenaAIList = workerArenaAIList;
            taskSystem = new TaskSystem<Task>();
            foreach (Task task in taskList) {
                if (task is Task.QueuedTask) {
                    taskSystem.EnqueueTask((task as Task.QueuedTask).TryGetTaskFunc);
                } else {
                    taskSystem.AddTask(task);
                }
            }
            foreach (Arena.V_ObjectLogic_WorkerArenaAI worker in workerArenaAIList) {
                worker.StartSetUp(this);
            }
        }

        /// <summary>
        /// Adds to the same list object the constructor was given, so the caller's list grows too.
        /// The new worker also counts in the later all-idle check.
        /// </summary>
        public void AddWorker(Arena.V_ObjectLogic_WorkerArenaAI workerArenaAI) {
            workerArenaAIList.Add(workerArenaAI);
            workerArenaAI.StartSetUp(this);
        }

        /// <summary>
        /// Uses RequestNextTask rather than the random pick the cleanup handler uses.
        /// </summary>
        public void RequestOrder(Arena.V_ObjectLogic_WorkerArenaAI workerArenaAI) {
            if (AreAllTasksComplete()) {
                workerArenaAI.ExecuteOrder_BackToIdle(TryExecuteSetUpComplete);
            } else {
                Task task = taskSystem.RequestNextTask();
                workerArenaAI.ExecuteOrder(task);
            }
        }

        /// <summary>
        /// As with cleanup, setup counts as complete only when no task is left and every worker,
        /// including any added late, is idle.
        /// </summary>
        private void TryExecuteSetUpComplete() {
            if (AreAllTasksComplete() && AreAllWorkersIdle()) {
                onSetUpCompleteAction();
            }
        }

        private bool AreAllTasksComplete() {
            return taskSystem.AreAllTasksComplete();
        }

        private bool AreAllWorkersIdle() {
            foreach (Arena.V_ObjectLogic_WorkerArenaAI worker in workerArenaAIList) {
                if (!worker.IsIdle()) {
                    return false;
                }
            }
            return true;
        }

    }

    /// <summary>
    /// Keeps an ordered list of spawn points and a cursor used to hand them out in rotation. It can
    /// save and load itself as JSON.
    /// </summary>
    public class ArenaSpawnPositions {

        /// <summary>
        /// A spawn point with a team. The guest moves to moveToPosition, which starts equal to
        /// position until it is set.
        /// </summary>
        public class SpawnPosition {

            /// <summary>
            /// Mirrors the instance fields so that JsonUtility can serialize them. The event is
            /// left out.
            /// </summary>
            [Serializable]
            private struct SaveObject {
                public int id;
                public Vector3 position;
                public ArenaTeam team;
                public Vector3 moveToPosition;
            }

            public event EventHandler OnChangedMoveToPosition;

            private int id;
            public Vector3 position;
            public Vector3 moveToPosition;
            public ArenaTeam team;

            /// <summary>
            /// A new point starts with moveToPosition equal to position.
            /// </summary>
            public SpawnPosition(int id, Vector3 position, ArenaTeam team) {
                this.id = id;
                this.position = position;
                this.team = team;
                this.moveToPosition = position;
            }

            /// <summary>
            /// Used only when loading, to restore a saved moveToPosition that differs from
            /// position.
            /// </summary>
            private SpawnPosition(int id, Vector3 position, ArenaTeam team, Vector3 moveToPosition) {
                this.id = id;
                this.position = position;
                this.team = team;
                this.moveToPosition = moveToPosition;
            }

            /// <summary>
            /// Called when the list renumbers its points, so that each id stays equal to the
            /// point's list index.
            /// </summary>
            public void SetId(int id) {
                this.id = id;
            }

            /// <summary>
            /// Raises OnChangedMoveToPosition after the field is updated, so listeners read the new
            /// value.
            /// </summary>
            public void SetMoveToPosition(Vector3 moveToPosition) {
                this.moveToPosition = moveToPosition;
                OnChangedMoveToPosition?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Returns the id, which matches the index that LoadId expects.
            /// </summary>
            public int SaveId() {
                return id;
            }

            private SaveObject GetSaveObject() {
                return new SaveObject {
                    id = id,
                    position = position,
                    team = team,
                    moveToPosition = moveToPosition,
                };
            }

            /// <summary>
            /// A static wrapper whose shape fits the list save helper, which is given one callback
            /// per element.
            /// </summary>
            public static string Save_Static(SpawnPosition spawnPosition) {
                return spawnPosition.Save();
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// Builds the point with the private constructor so that the saved moveToPosition is
            /// kept as stored.
            /// </summary>
            public static SpawnPosition Load_Static(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                return new SpawnPosition(saveObject.id, saveObject.position, saveObject.team, saveObject.moveToPosition);
            }

        }


        /// <summary>
        /// Stores the spawn position list as one JSON string that is placed inside this object's
        /// JSON.
        /// </summary>
        [Serializable]
        private struct SaveObject {
            public int nextSpawnPositionIndex;
            public string spawnPositionListSave;
        }

        private int nextSpawnPositionIndex;
        private List<SpawnPosition> spawnPositionList;

        public ArenaSpawnPositions() {
            nextSpawnPositionIndex = 0;
            spawnPositionList = new List<SpawnPosition>();
        }

        /// <summary>
        /// Uses the current count as the id, so a new point's id equals the index it takes when
        /// appended. For example, with 2 points in the list the new one gets id 2.
        /// </summary>
        public SpawnPosition AddSpawnPosition(Vector3 position, ArenaTeam team) {
            SpawnPosition spawnPosition = new SpawnPosition(spawnPositionList.Count, position, team);
            AddSpawnPosition(spawnPosition);
            return spawnPosition;
        }

        /// <summary>
        /// Appends without changing the id, as Load uses it for points that already carry their
        /// saved ids.
        /// </summary>
        public void AddSpawnPosition(SpawnPosition spawnPosition) {
            spawnPositionList.Add(spawnPosition);
        }

        /// <summary>
        /// After removal the cursor resets to 0 if it now points past the end. For example, with 3
        /// points and the cursor at 2, removing one leaves 2 points and the cursor goes back to 0.
        /// All ids are then renumbered so they match list indices again.
        /// </summary>
        public void RemoveSpawnPosition(SpawnPosition spawnPosition) {
            spawnPositionList.Remove(spawnPosition);
            if (nextSpawnPositionIndex >= spawnPositionList.Count) {
                nextSpawnPositionIndex = 0;
            }

            // Recount
            for (int i = 0; i < spawnPositionList.Count; i++) {
                spawnPositionList[i].SetId(i);
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect this object directly.
        /// </summary>
        public List<SpawnPosition> GetSpawnPositionList() {
            return spawnPositionList;
        }

        public int GetSpawnPositionListCount() {
            return spawnPositionList.Count;
        }

        public SpawnPosition GetNextSpawnPosition() {
            // Reads at the index before advancing. The modulo cycles through the list, so with 3
            // positions the calls return 0, 1, 2, 0, and so on. An empty list throws here, both
            // from the index and from the modulo by zero. Removing a position wraps this index
            // back to 0 if it would point past the end of the shorter list.
            SpawnPosition spawnPosition = spawnPositionList[nextSpawnPositionIndex];
            nextSpawnPositionIndex = (nextSpawnPositionIndex + 1) % spawnPositionList.Count;
            return spawnPosition;
        }

        /// <summary>
        /// Treats the id as a list index and throws if it is out of range.
        /// </summary>
        public SpawnPosition LoadId(int id) {
            return spawnPositionList[id];
        }

        /*
         * Save
         * */
        private SaveObject GetSaveObject() {
            // The cursor is saved too, so the rotation carries on from the same point after
            // loading.
            return new SaveObject {
                nextSpawnPositionIndex = nextSpawnPositionIndex,
                spawnPositionListSave = MyUtils.Save_List_Json(spawnPositionList, SpawnPosition.Save_Static),
            };
        }

        public string Save() {
            return JsonUtility.ToJson(GetSaveObject());
        }

        /*
         * Load
         * */
        public void Load(string saveJson) {
            // Restores the cursor before the points are added, and the points are appended to
            // whatever the list already holds.
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            nextSpawnPositionIndex = saveObject.nextSpawnPositionIndex;
            foreach (SpawnPosition spawnPosition in MyUtils.Load_List_Json(saveObject.spawnPositionListSave, SpawnPosition.Load_Static)) {
                AddSpawnPosition(spawnPosition);
            }
        }


    }

    /// <summary>
    /// Records a risk level for each building quadrant and turns it into a pathfinding weight. It
    /// also shows a colour overlay of the grid.
    /// </summary>
    private class ArenaRiskMap {

        private enum Risk {
            None,
            Low,
            Med,
            High,
        }

        /// <summary>
        /// Its weights are set with the same x/y quadrant coordinates that the risk grid uses.
        /// </summary>
        private GridPathfindingSystem.GridPathfinding gridPathfinding;
        private ArenaBuildingManager buildingManager;
        private Risk[,] riskGrid;
        private Action destroyVisualsAction;

        public ArenaRiskMap(GridPathfindingSystem.GridPathfinding gridPathfinding, ArenaBuildingManager buildingManager) {
            this.gridPathfinding = gridPathfinding;
            this.buildingManager = buildingManager;
            // Sized to the building manager's grid, so quadrant coordinates index both arrays
            // alike.
            riskGrid = new Risk[buildingManager.GetWidth(), buildingManager.GetHeight()];
        }

        /// <summary>
        /// Each level is paired with a weight: None 0, Low 8, Med 14, High 22.
        /// </summary>
        public void SetRiskNone(Vector3 worldPosition) {
            SetRisk(worldPosition, Risk.None, 0);
        }

        public void SetRiskLow(Vector3 worldPosition) {
            SetRisk(worldPosition, Risk.Low, 8);
        }

        public void SetRiskMed(Vector3 worldPosition) {
            SetRisk(worldPosition, Risk.Med, 14);
        }

        public void SetRiskHigh(Vector3 worldPosition) {
            SetRisk(worldPosition, Risk.High, 22);
        }

        /// <summary>
        /// Changes nothing when the quadrant is not empty, so the risk level and the weight stay in
        /// step on occupied cells.
        /// </summary>
        private void SetRisk(Vector3 worldPosition, Risk risk, int riskWeight) {
            MyUtils.PosXY_Int gridPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
            if (buildingManager.IsEmpty(gridPosition)) {
                riskGrid[gridPosition.x, gridPosition.y] = risk;
                gridPathfinding.SetWeight(gridPosition.x, gridPosition.y, riskWeight);
            }
        }

        /// <summary>
        /// Destroys any earlier overlay before building a new one, so repeated calls do not stack
        /// sprites. There is one sprite per cell, and a periodic function repaints it every 0.1
        /// seconds from the live grid, so later risk changes show without a rebuild.
        /// </summary>
        public void ShowVisual() {
            destroyVisualsAction?.Invoke();
            destroyVisualsAction = null;

            for (int x = 0; x < riskGrid.GetLength(0); x++) {
                for (int y = 0; y < riskGrid.GetLength(1); y++) {
                    Vector3 offsetPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(x, y);
                    World_Sprite worldSprite = World_Sprite.Create(offsetPosition, Vector3.one * 2f, 500);
                    // Each sprite and each periodic function is added to one combined delegate, so
                    // a single call tears all of them down.
                    destroyVisualsAction += worldSprite.DestroySelf;
                    // Copies are needed because a C# for-loop variable is shared by all the
                    // lambdas made in the loop. Without them, every lambda would read the final x
                    // and y.
                    int tmpX = x;
                    int tmpY = y;
                    FunctionPeriodic functionPeriodic = FunctionPeriodic.Create(() => { 
                        Color color;
                        switch (riskGrid[tmpX, tmpY]) {
                            // Any value without its own case is drawn like None.
                            default:
                            case Risk.None: color = new Color(1, 1, 1, .2f); break;
                            case Risk.Low:  color = new Color(0, 1, 0, .4f); break;
                            case Risk.Med:  color = new Color(1, 1, 0, .4f); break;
                            case Risk.High: color = new Color(1, 0, 0, .4f); break; 
                        }
                        worldSprite.SetColor(color);
                    }, .1f);
                    destroyVisualsAction += functionPeriodic.DestroySelf;
                }
            }
        }

        /// <summary>
        /// Clears the delegate after calling it, so a second call, or ShowVisual afterwards, does
        /// not destroy the same objects twice.
        /// </summary>
        public void HideVisual() {
            destroyVisualsAction?.Invoke();
            destroyVisualsAction = null;
        }

    }

    /// <summary>
    /// Works like ArenaRiskMap but marks quadrants to seek or avoid. Marked cells can also be read
    /// back as world positions.
    /// </summary>
    private class ArenaDesireMap {

        private enum Desire {
            None,
            Desire,
            Avoid
        }

        private GridPathfindingSystem.GridPathfinding gridPathfinding;
        private ArenaBuildingManager buildingManager;
        private Desire[,] desireGrid;
        private Action destroyVisualsAction;

        public ArenaDesireMap(GridPathfindingSystem.GridPathfinding gridPathfinding, ArenaBuildingManager buildingManager) {
            this.gridPathfinding = gridPathfinding;
            this.buildingManager = buildingManager;
            desireGrid = new Desire[buildingManager.GetWidth(), buildingManager.GetHeight()];
        }

        /// <summary>
        /// Scans the columns in order, x first and then y, and returns the world position of every
        /// Desire cell. Avoid and None cells are left out.
        /// </summary>
        public List<Vector3> GetDesirePositionList() {
            List<Vector3> desirePositionList = new List<Vector3>();
            for (int x = 0; x < desireGrid.GetLength(0); x++) {
                for (int y = 0; y < desireGrid.GetLength(1); y++) {
                    if (desireGrid[x, y] == Desire.Desire) {
                        Vector3 offsetPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(x, y);
                        desirePositionList.Add(offsetPosition);
                    }
                }
            }
            return desirePositionList;
        }

        public void SetDesireNone(Vector3 worldPosition) {
            SetDesire(worldPosition, Desire.None, 0);
        }

        /// <summary>
        /// Desire sets weight 0, the same as None, so it leaves path cost unchanged. It differs
        /// only in being listed by GetDesirePositionList.
        /// </summary>
        public void SetDesire(Vector3 worldPosition) {
            SetDesire(worldPosition, Desire.Desire, 0);
        }

        /// <summary>
        /// Avoid is the only desire state with a weight other than zero: 30, which is higher than
        /// the High risk weight of 22.
        /// </summary>
        public void SetAvoid(Vector3 worldPosition) {
            SetDesire(worldPosition, Desire.Avoid, 30);
        }

        /// <summary>
        /// As with risk, occupied quadrants are skipped, so neither the grid nor the weight changes
        /// there.
        /// </summary>
        private void SetDesire(Vector3 worldPosition, Desire desire, int desireWeight) {
            MyUtils.PosXY_Int gridPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
            if (buildingManager.IsEmpty(gridPosition)) {
                desireGrid[gridPosition.x, gridPosition.y] = desire;
                gridPathfinding.SetWeight(gridPosition.x, gridPosition.y, desireWeight);
            }
        }

        /// <summary>
        /// Works like the risk overlay, except that each repaint also sets sorting order 10.
        /// </summary>
        public void ShowVisual() {
            destroyVisualsAction?.Invoke();
            destroyVisualsAction = null;

            for (int x = 0; x < desireGrid.GetLength(0); x++) {
                for (int y = 0; y < desireGrid.GetLength(1); y++) {
                    Vector3 offsetPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(x, y);
                    World_Sprite worldSprite = World_Sprite.Create(offsetPosition, Vector3.one * 2, 500);
                    destroyVisualsAction += worldSprite.DestroySelf;
                    int tmpX = x;
                    int tmpY = y;
                    FunctionPeriodic functionPeriodic = FunctionPeriodic.Create(() => { 
                        Color color;
                        switch (desireGrid[tmpX, tmpY]) {
                            default:
                            case Desire.None:   color = new Color(1, 1, 1, .2f); break;
                            case Desire.Desire: color = new Color(0, 1, 0, .5f); break;
                            case Desire.Avoid:  color = new Color(1, 0, 0, .5f); break; 
                        }
                        worldSprite.SetColor(color);
                        worldSprite.SetSortingOrder(10);
                    }, .1f);
                    destroyVisualsAction += functionPeriodic.DestroySelf;
                }
            }
        }

        public void HideVisual() {
            destroyVisualsAction?.Invoke();
            destroyVisualsAction = null;
        }

    }

    private partial class VisualHandler : BaseVisualHandler {

        /// <summary>
        /// The walls sit on grids of cells 5 units across, laid out from the quadrant system's
        /// minimum corner.
        /// </summary>
        private const int VISUAL_WALL_GRID_DIVIDER = 1;
        private const float VISUAL_WALL_GRID_SIZE = 5f;

        private ArenaBuildingManager buildingManager;
        private BuildingQuadrantSystem buildingQuadrantSystem;
        private Arena arena;
        private VisualWallGridSystem visualOuterWallsGridSystem;
        private VisualWallGridSystem visualWallHighGridSystem;
        private VisualWallGridSystem visualWallChestGridSystem;

        /// <summary>
        /// Builds three wall grid systems with the same cell size and origin. The third argument is
        /// 8 for outer and high walls and 4 for chest walls, and each has its own materials. Outer
        /// walls are printed right away and again in RefreshAll. The shadow mesh is built last,
        /// from all three systems.
        /// </summary>
        public VisualHandler(ArenaBuildingManager buildingManager, BuildingQuadrantSystem buildingQuadrantSystem, Arena arena) {
            this.buildingManager = buildingManager;
            this.buildingQuadrantSystem = buildingQuadrantSystem;
            this.arena = arena;

            visualOuterWallsGridSystem = VisualWallGridSystem.Create(VISUAL_WALL_GRID_SIZE, buildingQuadrantSystem.GetMinXY(), 8f, 1.8f, 0.28f, 0f);
            visualOuterWallsGridSystem.SetPaddingLeftRight(0f, 0f);
            visualOuterWallsGridSystem.SetWallMaterials(Assets.i.m_Black, Assets.i.m_ArenaWallHigh_Face, Assets.i.m_ArenaWallHigh_Top);
            PrintOuterWalls();

            visualWallHighGridSystem = VisualWallGridSystem.Create(VISUAL_WALL_GRID_SIZE, buildingQuadrantSystem.GetMinXY(), 8f, 1.8f, 0.28f, 0f);
            visualWallHighGridSystem.SetPaddingLeftRight(0f, 0f);
            visualWallHighGridSystem.SetWallMaterials(Assets.i.m_Black, Assets.i.m_ArenaWallHigh_Face, Assets.i.m_ArenaWallHigh_Top);

            visualWallChestGridSystem = VisualWallGridSystem.Create(VISUAL_WALL_GRID_SIZE, buildingQuadrantSystem.GetMinXY(), 4f, 1.8f, 0.28f, 0f);
            visualWallChestGridSystem.SetPaddingLeftRight(0f, 0f);
            visualWallChestGridSystem.SetWallMaterials(Assets.i.m_Black, Assets.i.m_ArenaWallChest_Face, Assets.i.m_ArenaWallChest_Top);

            Setup(buildingManager, buildingQuadrantSystem, true, false);

            SetPrintGrassSprite(true);
            RefreshAll();

            wallShadowMesh = new WallShadowMesh(buildingQuadrantSystem.GetMinXY(), visualOuterWallsGridSystem, visualWallHighGridSystem, visualWallChestGridSystem);

            arena.OnStateChanged += Arena_OnStateChanged;
        }

        protected override void DestroyWalls() {
            // The new array has every entry at its default, so printing it to each wall system
            // leaves nothing drawn.
            string[,] fakeWallGrid = new string[baseBuildingQuadrantSystem.GetWidth(), baseBuildingQuadrantSystem.GetHeight()]; // Empty grid

            // Each system is null-checked, so this can run while any of these fields are still
            // unset.
            if (visualOuterWallsGridSystem != null) {
                visualOuterWallsGridSystem.PrintWallGrid(fakeWallGrid);
            }
            if (visualWallHighGridSystem != null) {
                visualWallHighGridSystem.PrintWallGrid(fakeWallGrid);
            }
            if (visualWallChestGridSystem != null) {
                visualWallChestGridSystem.PrintWallGrid(fakeWallGrid);
            }
            if (wallShadowMesh != null) {
                wallShadowMesh.Refresh();
            }
        }

        /// <summary>
        /// Passes each arena state change on to every visual that implements IArenaEvents. Other
        /// visuals are skipped.
        /// </summary>
        private void Arena_OnStateChanged(object sender, System.EventArgs e) {
            foreach (Visual visual in visualList) {
                if (visual is IArenaEvents) {
                    (visual as IArenaEvents).ArenaStateChanged(arena);
                }
            }
        }

        public override void LoadComplete() {
            RefreshAll();
        }

        /// <summary>
        /// Outer walls are printed after the base refresh, which may destroy walls through
        /// DestroyWalls.
        /// </summary>
        protected override void RefreshAll() {
            base.RefreshAll();
            PrintOuterWalls();
        }

        /// <summary>
        /// Each wall type is removed from its own grid system and the shadow mesh is refreshed. The
        /// early return keeps the base handler from also handling the wall. Any other building goes
        /// to the base handler.
        /// </summary>
        protected override void BuildingManager_OnBuildingRemoved(Park.BuildingObject buildingObject) {
            MyUtils.PosXY_Int quadrantPosition = buildingObject.GetQuadrantPosition();

            if (buildingObject is Park.WallBuildingObject) {
                visualOuterWallsGridSystem.RemoveWallInGrid(quadrantPosition);
                wallShadowMesh.Refresh();
                return;
            } 
            if (buildingObject is ArenaWallHighBuildingObject) {
                visualWallHighGridSystem.RemoveWallInGrid(quadrantPosition);
                wallShadowMesh.Refresh();
                return;
            }
            if (buildingObject is ArenaWallChestBuildingObject) {
                visualWallChestGridSystem.RemoveWallInGrid(quadrantPosition);
                wallShadowMesh.Refresh();
                return;
            }
            base.BuildingManager_OnBuildingRemoved(buildingObject);
            
        }

    }
}

}
