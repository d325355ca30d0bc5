/*
 * Turns sample packs into external packs asynchronously. It reports success and the results
 * through a callback, and progress text through an event.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Sample;

namespace SamplerScripts.AdditionalContent {
    public interface ExternalSamplePackDownloader {
        event Action<string> InfoMessageChanged;
        void GetExternalSamplePack(List<SamplePack> samplePacks, Action<bool, List<ExternalSamplePack>> callback);
    }
}
