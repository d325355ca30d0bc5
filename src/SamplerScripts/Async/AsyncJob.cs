/*
 * Pairs a coroutine enumerator with a completion callback that takes a success flag, and both are
 * required to be non-null. AsyncJobExecutorBehaviour runs the enumerator and calls NotifyCallback
 * with true when it finishes, or with false when it is cancelled.
 */
using System;
using System.Collections;
using SamplerScripts.Common;

namespace SamplerScripts.Async
{
    public class AsyncJob
    {
        private readonly IEnumerator _tasks;
        private readonly Action<bool> _callback;

        public AsyncJob(IEnumerator tasks, Action<bool> callback)
        {
            Precondition.CheckNotNull(tasks);
            Precondition.CheckNotNull(callback);

            _tasks = tasks;
            _callback = callback;
        }

        public IEnumerator GetTasks()
        {
            return _tasks;
        }

        public void NotifyCallback(bool success)
        {
            _callback.Invoke(success);
        }
    }
}
