/*
 * Keeps a task-running delegate in the current AppDomain's data under a string key and fetches it
 * so callers can route work through it. When no Action<Action> is stored under the key, or the
 * lookup throws, tasks run inline on the caller's thread instead. Every member catches and
 * discards exceptions, so a throwing task returns normally.
 */
using System;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public static class TaskExecutor
    {
        /// <summary>
        /// Replaces any delegate already stored under the same key; unlike the getter, a blank key
        /// is used as given.
        /// </summary>
        public static void SetModellesTaskExecutor(Action<Action> modelessTaskExecutor, string domainName = "FenveRex.Extentions.Modeless_Task_Executor")
        {
            try
            {
                AppDomain.CurrentDomain.SetData(domainName, modelessTaskExecutor);
            }
            catch { }
        }

        /// <summary>
        /// The result is never null: a missing or differently typed slot falls back to ExecuteTask.
        /// </summary>
        public static Action<Action> GetModellesTaskExecutor(string domainName = "FenveRex.Extentions.Modeless_Task_Executor")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(domainName))
                    domainName = "FenveRex.Extentions.Modeless_Task_Executor";

                var obj = AppDomain.CurrentDomain.GetData(domainName);
                if (obj != null && (obj is Action<Action>))
                {
                    return (Action<Action>)obj;
                }
            }
            catch { }
            return ExecuteTask;
        }

        public static void ExecuteTask(Action task)
        {
            try
            {
                if (task != null)
                    task();
            }
            catch { }
        }

        public static void ExecuteTaskModalOrModless(Action task)
        {
            try
            {
                var executor = GetModellesTaskExecutor();

                if (executor != null)
                    executor(task);
            }
            catch { }
        }

        /// <summary>
        /// Lets separate executors coexist under different keys; a blank key resolves to the
        /// default one.
        /// </summary>
        public static void ExecuteTaskModalOrModless(Action task, string domainName)
        {
            try
            {
                var executor = GetModellesTaskExecutor(domainName);

                if (executor != null)
                    executor(task);
            }
            catch { }
        }
    }
}
