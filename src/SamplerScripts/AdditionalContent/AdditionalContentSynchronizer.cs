/*
 * Synchronizes content and takes a continuation to run afterwards.
 */
using System;

namespace SamplerScripts.AdditionalContent {
    public interface AdditionalContentSynchronizer {
        void Synchronize(Action continuation);
    }
}
