/*
 * Imitates a synchronization by waiting one second of game time in a coroutine, then running the
 * continuation. The component must be active on a GameObject for the coroutine to run.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SamplerScripts.AdditionalContent
{
    public class AdditionalContentSynchronizerDummy : MonoBehaviour, AdditionalContentSynchronizer
    {
        public void Synchronize(Action continuation)
        {
            StartCoroutine(FakeSynchronizationJob(continuation));
        }

        private static IEnumerator FakeSynchronizationJob(Action continuation)
        {
            yield return new WaitForSeconds(1.0f);
            continuation();
        }
    }
}
