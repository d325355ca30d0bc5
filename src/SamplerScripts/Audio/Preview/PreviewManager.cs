/*
 * Starts and stops a sample pack preview, and exposes the pack in preview through a getter and a
 * change event.
 */
using System;
using JetBrains.Annotations;
using SamplerScripts.Sample;

namespace SamplerScripts.Audio.Preview {
    public interface PreviewManager {
        event Action<SamplePack> SamplePackInPreviewChanged;

        void StartPreview(SamplePack samplePack);

        void StopPreview(SamplePack samplePack);

        /// <summary>
        /// Annotated as possibly null, so callers must check the result.
        /// </summary>
        [CanBeNull]
        SamplePack GetSamplePackInPreview();
    }
}
