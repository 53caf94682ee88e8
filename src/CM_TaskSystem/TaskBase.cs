/*
 * Empty abstract base that every task type used with QueuedTask must derive from.
 */
namespace CM_TaskSystem
{
    public abstract class TaskBase
    {
        protected TaskBase()
        {

        }
    }
}
