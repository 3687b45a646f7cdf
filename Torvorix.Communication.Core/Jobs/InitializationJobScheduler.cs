/*
 * Runs initialization jobs one at a time on the caller's thread, raising JobStarted with the job's
 * name before each one runs; an exception from a job reaches the caller.
 */
using System;

namespace Torvorix.Communication.Core.Jobs.Base
{
    /// <summary>
    /// Tells which initialization job runs now.
    /// </summary>
    public interface IInitializationJobSchedulerInfo
    {
        event Action<string> JobStarted;
    }

    public class InitializationJobScheduler : IInitializationJobSchedulerInfo
    {
        public event Action<string> JobStarted;

        public void Run(string jobName, Action job)
        {
            JobStarted?.Invoke(jobName);
            job();
        }
    }
}
