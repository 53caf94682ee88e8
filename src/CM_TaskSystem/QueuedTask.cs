/*
 * Holds a function that tries to get a task; each TryDequeueTask call runs it again and returns
 * whatever it gives at that moment.
 */
using System;

namespace CM_TaskSystem
{
    public class QueuedTask<TTask> where TTask : TaskBase
    {
        private Func<TTask> tryGetTaskFunc;

        public QueuedTask(Func<TTask> tryGetTaskFunc)
        {
            this.tryGetTaskFunc = tryGetTaskFunc;
        }

        public TTask TryDequeueTask()
        {    
            return tryGetTaskFunc();            
        }
    }
}
