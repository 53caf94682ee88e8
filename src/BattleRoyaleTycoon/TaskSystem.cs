/*
 * Pools work items of type TTask. A TaskSystem holds ready tasks in one list and pending
 * QueuedTask entries in another; each entry wraps a function that may not yet be able to produce a
 * task. A periodic callback, created in each constructor with a 0.5 interval, polls every queued
 * entry. When its function returns a non-null task, the entry is dropped and the task joins the
 * ready list. Consumers take ready tasks in list order or at random; TaskBase only carries a
 * completion flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon {

    /// <summary>
    /// Each TryDequeueTask call counts tryDequeueTaskTickTimer down and calls the function only
    /// once the count reaches zero. With max 3, calls one and two return false without calling it,
    /// and call three invokes it. The count is never reset, so every later call invokes the
    /// function too.
    /// </summary>
    public class QueuedTask<TTask> where TTask : TaskBase {

        private System.Func<TTask> TryGetTaskFunc;
        private int tryDequeueTaskTickTimer;
        private int tryDequeueTaskTickTimerMax;
        private TTask dequeuedTask;

        public QueuedTask(System.Func<TTask> TryGetTaskFunc, int tryDequeueTaskTickTimerMax) {
            this.TryGetTaskFunc = TryGetTaskFunc;
            this.tryDequeueTaskTickTimerMax = tryDequeueTaskTickTimerMax;
            tryDequeueTaskTickTimer = tryDequeueTaskTickTimerMax;
        }

        public bool TryDequeueTask(out TTask task) {
            tryDequeueTaskTickTimer--;
            if (tryDequeueTaskTickTimer <= 0) {
                task = TryGetTaskFunc();
                // Remembers the last non-null result, so HasDequeuedTask stays true after
                // TaskSystem has moved the task to its ready list.
                if (task != null) dequeuedTask = task;
                return task != null;
            }
            // Before the countdown ends, task is null and the result is false.
            task = null;
            return false;
        }

        public TTask GetDequeuedTask() {
            return dequeuedTask;
        }

        public bool HasDequeuedTask() {
            return GetDequeuedTask() != null;
        }

    }

    /// <summary>
    /// The completion flag starts false and can only be set, never cleared.
    /// </summary>
    public abstract class TaskBase {

        private bool isComplete;

        protected TaskBase() {
        }
        
        public void SetTaskComplete() {
            isComplete = true;
        }

        public bool IsComplete() {
            return isComplete;
        }

    }

    public class TaskSystem<TTask> where TTask : TaskBase {

        private List<TTask> taskList;
        private List<QueuedTask<TTask>> queuedTaskList;

        public TaskSystem() {
            taskList = new List<TTask>();
            queuedTaskList = new List<QueuedTask<TTask>>();
            // DequeueTasksTick is registered here, so queued tasks are polled without any caller
            // driving it.
            CodeMonkey.Utils.FunctionPeriodic.Create(DequeueTasksTick, .5f);
        }

        /// <summary>
        /// Keeps the caller's list itself, so later changes through either reference affect both.
        /// </summary>
        public TaskSystem(List<TTask> taskList) {
            this.taskList = taskList;
            queuedTaskList = new List<QueuedTask<TTask>>();
            CodeMonkey.Utils.FunctionPeriodic.Create(DequeueTasksTick, .5f);
        }

        private void DequeueTasksTick() {
            for (int i=0; i<queuedTaskList.Count; i++) {
                QueuedTask<TTask> queuedTask = queuedTaskList[i];
                if (queuedTask.TryDequeueTask(out TTask task)) {
                    // Remove shifts later entries down one slot. The i-- below makes the loop
                    // revisit this index, so the next entry is not skipped.
                    queuedTaskList.Remove(queuedTask);
                    AddTask(task);
                    i--;
                }
            }
        }

        /// <summary>
        /// Prevents a Queued Task from turning into a regular task and being sent to the TaskSystem
        /// </summary>
        public void CancelQueuedTask(QueuedTask<TTask> queuedTask) {
            // If the entry has already become a regular task, Remove finds nothing and the task
            // stays in taskList.
            queuedTaskList.Remove(queuedTask);
        }

        public QueuedTask<TTask> EnqueueTask(System.Func<TTask> TryGetTaskFunc) {
            // A max of 1 means the function is first tried on the next tick after enqueueing.
            QueuedTask<TTask> queuedTask = new QueuedTask<TTask>(TryGetTaskFunc, 1);
            queuedTaskList.Add(queuedTask);
            return queuedTask;
        }

        public void AddTask(TTask task) {
            taskList.Add(task);
        }

        /// <summary>
        /// Returns the Prioritized Task and removes it from the TaskSystem
        /// </summary>
        public TTask RequestNextTask() {
            // An empty list gives null rather than an exception.
            if (taskList.Count == 0) return null;

            TTask task = taskList[0];
            taskList.Remove(task);
            return task;
        }

        /// <summary>
        /// Returns a Random Task and removes it from the TaskSystem
        /// </summary>
        public TTask RequestNextTaskRandom() {
            if (taskList.Count == 0) return null;

            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // falls in 0 to Count-1.
            int random = UnityEngine.Random.Range(0, taskList.Count);
            TTask task = taskList[random];
            taskList.Remove(task);
            return task;
        }

        public bool AreAllTasksComplete() {
            // Tasks handed out by RequestNextTask no longer count here, whatever their IsComplete
            // state.
            return taskList.Count == 0 && queuedTaskList.Count == 0;
        }

        public int GetTaskListCount() {
            return taskList.Count;
        }

        public int GetQueuedTaskListCount() {
            return queuedTaskList.Count;
        }

    }
}
