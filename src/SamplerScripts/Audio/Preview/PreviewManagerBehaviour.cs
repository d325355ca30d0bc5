/*
 * Plays a timed audio preview of one sample pack at a time through the player manager and reports
 * which pack is in preview. StartPreview runs PreviewJob as a coroutine, which records the pack,
 * raises SamplePackInPreviewChanged, waits for loading, plays for the pack's preview duration,
 * then clears the pack and stops the music. StopPreview cuts this short, but only for the pack in
 * preview.
 */
using System;
using System.Collections;
using SamplerScripts.PadScene;
using SamplerScripts.Player;
using JetBrains.Annotations;
using SamplerScripts.Sample;
using UnityEngine;

namespace SamplerScripts.Audio.Preview
{  
    public class PreviewManagerBehaviour : MonoBehaviour, PreviewManager
    {
        /// <summary>
        /// Fetched in Start, so StartPreview and StopPreview need Start to have run first.
        /// </summary>
        private PlayerManager _playerManager;
        private SamplePack _samplePackInPreview;
        /// <summary>
        /// The running PreviewJob, kept so a new preview or StopPreview can cancel it; StopPreview
        /// sets it to null.
        /// </summary>
        private Coroutine _previewCoroutine;
        public event Action<SamplePack> SamplePackInPreviewChanged;

        private void Start()
        {
            _playerManager = PadSceneGraph.GetPlayerManager();
        }

        public void StartPreview(SamplePack samplePack)
        {
            // Cancelling the old job skips its cleanup; the new job then overwrites the pack in
            // preview and raises the change event itself.
            if (_previewCoroutine != null)
            {
                StopCoroutine(_previewCoroutine);
            }

            _previewCoroutine = StartCoroutine(PreviewJob(samplePack));
        }

        public void StopPreview(SamplePack samplePack)
        {
            // A request for a pack other than the one in preview is ignored. Passing null while
            // nothing is in preview matches, so music is still stopped and the event is raised
            // with null.
            if (_samplePackInPreview != samplePack)
            {
                return;
            }

            if (_previewCoroutine != null)
            {
                StopCoroutine(_previewCoroutine);
            }

            _previewCoroutine = null;
            _samplePackInPreview = null;
            _playerManager.StopMusic();
            SendSamplePackInPreviewChangedEvents();
        }

        public SamplePack GetSamplePackInPreview()
        {
            return _samplePackInPreview;
        }

        private IEnumerator PreviewJob(SamplePack samplePack)
        {
            if (string.IsNullOrEmpty(samplePack.PreviewPath))
            {
                throw new ArgumentException("Cannot preview sample pack: " + samplePack.Id +
                                            ". No preview available.");
            }

            _samplePackInPreview = samplePack;
            SendSamplePackInPreviewChangedEvents();

            bool isLoaded = false;
            _playerManager.LoadMusic(samplePack, () => { isLoaded = true; });
            // LoadMusic reports completion only through the callback, so the job waits for it
            // before playing.
            yield return new WaitUntil(() => isLoaded);
            _playerManager.PlayMusic();
            yield return new WaitForSeconds(samplePack.PreviewDurationInSeconds);

            _samplePackInPreview = null;
            _playerManager.StopMusic();
            SendSamplePackInPreviewChangedEvents();
        }

        private void SendSamplePackInPreviewChangedEvents()
        {
            if (SamplePackInPreviewChanged != null)
            {
                SamplePackInPreviewChanged(_samplePackInPreview);
            }
        }
    }  
}
