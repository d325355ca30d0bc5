/*
 * Runs AsyncJobs as coroutines on this component and tracks each running job in a table keyed by
 * the job instance. Execute ignores a job already in the table. The wrapper removes a job and
 * reports true once its enumerator finishes, while Cancel stops it, removes it and reports false.
 * Awake creates the table, so it must run before Execute or Cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SamplerScripts.Async
{
    public class AsyncJobExecutorBehaviour : MonoBehaviour, AsyncJobExecutor
    {
        private Dictionary<AsyncJob, Coroutine> _startedCoroutine;

        private void Awake()
        {
            _startedCoroutine = new Dictionary<AsyncJob, Coroutine>();
        }

        public void Execute(AsyncJob asyncJob)
        {
            if (_startedCoroutine.ContainsKey(asyncJob))
            {
                return;
            }
            
            var coroutine = StartCoroutine(WrappedAsyncJob(asyncJob));
            _startedCoroutine[asyncJob] = coroutine;
        }

        public void Cancel(AsyncJob asyncJob)
        {
            if (!_startedCoroutine.ContainsKey(asyncJob))
            {
                return;
            }

            var coroutine = _startedCoroutine[asyncJob];
            StopCoroutine(coroutine);
            _startedCoroutine.Remove(asyncJob);
            asyncJob.NotifyCallback(false);
        }

        private IEnumerator WrappedAsyncJob(AsyncJob asyncJob)
        {
            // Yielding the job's enumerator runs it as a nested coroutine, so the lines below run
            // only after it completes.
            yield return asyncJob.GetTasks();
            _startedCoroutine.Remove(asyncJob);
            asyncJob.NotifyCallback(true);
        }
    }
}
