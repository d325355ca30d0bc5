/*
 * Keeps one catalogue row in step with the preview, sample, lesson and feature discovery managers.
 * SetModel fills the title, genre and cover, then syncs every indicator. Enable subscribes to the
 * managers' change events and resyncs preview and current-pack state. Disable unsubscribes, and
 * the two calls must strictly alternate. Button visibility follows the pack type: free packs show
 * play when unlocked and lesson whenever lessons exist. Premium and VIP packs show their get
 * button while locked, and show the lesson-included label when they are locked and have lessons.
 * Preview clicks toggle the preview for this row's pack.
 */
using System;
using SamplerScripts.Audio.Preview;
using SamplerScripts.Common;
using SamplerScripts.FeatureDiscovery;
using SamplerScripts.Lesson;
using SamplerScripts.SampleRepository;
using SamplerScripts.Sample;
using JetBrains.Annotations;

namespace SamplerScripts.Catalogue
{    
    public class CatalogueItemPresenter
    {
        private readonly CatalogueItemView _view;
        private readonly PreviewManager _previewManager;
        private readonly SampleManager _sampleManager;
        private readonly SampleRepository.SampleRepository _sampleRepository;  
        private readonly LessonManager _lessonManager;        
        private readonly FeatureDiscoveryManager _featureDiscoveryManager;

        private SamplePack _model;
        /// <summary>
        /// Tracks subscription state so that Enable and Disable each throw if called twice in a
        /// row.
        /// </summary>
        private bool _enabled;

        public CatalogueItemPresenter(CatalogueItemView view, PreviewManager previewManager,
            SampleManager sampleManager, SampleRepository.SampleRepository sampleRepository,
            LessonManager lessonManager,
            FeatureDiscoveryManager featureDiscoveryManager)
        {
            Precondition.CheckNotNull(view);
            Precondition.CheckNotNull(previewManager);
            Precondition.CheckNotNull(sampleManager);
            Precondition.CheckNotNull(lessonManager);
            Precondition.CheckNotNull(featureDiscoveryManager);

            _view = view;
            _previewManager = previewManager;
            _sampleManager = sampleManager;
            _sampleRepository = sampleRepository;
            _lessonManager = lessonManager;
            _featureDiscoveryManager = featureDiscoveryManager;
            _enabled = false;
        }

        /// <summary>
        /// Expects a non-null pack, because its title is read before any null check. The row may be
        /// enabled before or after this call; all sync methods treat a null model as no pack.
        /// </summary>
        public void SetModel(SamplePack samplePack)
        {
            _model = samplePack;
            
            _view.SetTitle(_model.Title);
            _view.SetGenre(_model.Genre);
            // The cover is looked up by pack Id in the repository, not read from the pack.
            SamplePackCover cover = _sampleRepository.GetCover(samplePack.Id);
            _view.SetCover(cover);

            // Syncing here as well is needed because Enable may have run before any model existed,
            // when the syncs had nothing to show.
            SyncPreviewState();
            SyncCurrentSamplePackState();
            SyncDiscoveryState();
            SyncNewIndicator();
        }

        private void SyncNewIndicator()
        {
            bool isNew = _sampleManager.IsSamplePackNew(_model);
            _view.SetNewIndicatorVisibility(isNew);
        }

        [CanBeNull]
        public SamplePack GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Called from the view's OnEnable. It resyncs preview and current-pack state because
        /// events raised while disabled were missed; discovery and new-indicator state are not
        /// resynced here.
        /// </summary>
        public void Enable()
        {
            if (_enabled)
            {
                throw new InvalidOperationException("Presenter already enabled.");
            }

            _enabled = true;
            _previewManager.SamplePackInPreviewChanged += PreviewManagerOnSamplePackInPreviewChanged;
            _sampleManager.CurrentSamplePackIdChangedEvent += SampleManagerCurrentSamplePackIdChangedEvent;
            _sampleManager.SampleLockStatesChangedEvent += SampleManagerOnSampleLockStatesChangedEvent;
            _sampleManager.OnNewSamplePackStateChangedEvent += OnNewSamplePackStateChanged;
            _featureDiscoveryManager.DiscoveryStateChangeEvent += FeatureDiscoveryManagerOnDiscoveryStateChangeEvent;

            SyncPreviewState();
            SyncCurrentSamplePackState();
        }

        public void Disable()
        {
            if (!_enabled)
            {
                throw new InvalidOperationException("Presenter already disabled.");
            }

            _enabled = false;
            _previewManager.SamplePackInPreviewChanged -= PreviewManagerOnSamplePackInPreviewChanged;
            _sampleManager.CurrentSamplePackIdChangedEvent -= SampleManagerCurrentSamplePackIdChangedEvent;
            _sampleManager.SampleLockStatesChangedEvent -= SampleManagerOnSampleLockStatesChangedEvent;
            _sampleManager.OnNewSamplePackStateChangedEvent -= OnNewSamplePackStateChanged;
            _featureDiscoveryManager.DiscoveryStateChangeEvent -= FeatureDiscoveryManagerOnDiscoveryStateChangeEvent;
        }

        /// <summary>
        /// Starts a preview of this pack unless it is the one already playing, in which case it
        /// stops it. Starting a preview replaces any other pack's preview.
        /// </summary>
        public void OnPreviewClicked()
        {
            SamplePack currentSamplePackInPreview = _previewManager.GetSamplePackInPreview();
            if (currentSamplePackInPreview != _model)
            {
                _previewManager.StartPreview(_model);
            }
            else
            {
                _previewManager.StopPreview(_model);
            }
        }

        /// <summary>
        /// Stops this row's preview, if it is running, before the view raises its premium click
        /// action.
        /// </summary>
        public void OnGetPremiumButtonClicked()
        {
            SamplePack currentSamplePackInPreview = _previewManager.GetSamplePackInPreview();
            if (currentSamplePackInPreview == _model)
            {
                _previewManager.StopPreview(_model);
            }
        }

        /// <summary>
        /// Same as the premium case, for the VIP click.
        /// </summary>
        public void OnGetVipButtonClicked()
        {
            SamplePack currentSamplePackInPreview = _previewManager.GetSamplePackInPreview();
            if (currentSamplePackInPreview == _model)
            {
                _previewManager.StopPreview(_model);
            }
        }

        /// <summary>
        /// Pressing play counts as discovering pack loading; the highlight then follows the
        /// discovery state through SyncDiscoveryState.
        /// </summary>
        public void OnPlayClicked()
        {
            _featureDiscoveryManager.MarkFeatureAsDiscovered(Feature.LoadSamplePack);
        }

        private void PreviewManagerOnSamplePackInPreviewChanged(SamplePack samplePack)
        {
            SyncPreviewState(samplePack);
        }

        private void SampleManagerCurrentSamplePackIdChangedEvent(string newSamplePackId)
        {
            SyncCurrentSamplePackState();
        }

        private void SyncPreviewState()
        {
            SamplePack currentSamplePackInPreview = _previewManager.GetSamplePackInPreview();
            SyncPreviewState(currentSamplePackInPreview);
        }

        /// <summary>
        /// Hides the preview button when there is no model or the pack has no PreviewPath, which is
        /// the same condition PreviewJob throws on. Otherwise it shows the playing or idle icon by
        /// comparing this pack with the pack in preview by reference.
        /// </summary>
        private void SyncPreviewState(SamplePack currentSamplePackInPreview)
        {
            if (_model == null || string.IsNullOrEmpty(_model.PreviewPath))
            {
                _view.SetPreviewButtonVisibility(false);
                return;
            }

            _view.SetPreviewButtonVisibility(true);
            bool previewing = currentSamplePackInPreview != null && currentSamplePackInPreview == _model;
            _view.SetPreviewIndicator(previewing);
        }

        private void SampleManagerOnSampleLockStatesChangedEvent()
        {
            SyncCurrentSamplePackState();
        }

        /// <summary>
        /// Runs on both current-pack and lock-state changes, because unlocking changes which
        /// buttons a row shows. Example: a locked premium pack with two lessons shows the get
        /// premium button and the lesson-included label; once unlocked, it shows play and lesson
        /// instead.
        /// </summary>
        private void SyncCurrentSamplePackState()
        {
            string currentSamplePackId = _sampleManager.GetCurrentSamplePackId();
            bool current = _model != null && _model.Id == currentSamplePackId;
            _view.SetCurrentIndicatorVisibility(current);

            if (_model != null)
            {
                switch (_model.Type)
                {
                    case SamplePackType.Free:
                        SyncFreeSamplePack(_model);
                        break;
                    case SamplePackType.Premium:
                        SyncPremiumSamplePack(_model);
                        break;
                    case SamplePackType.Vip:
                        SyncVipSamplePack(_model);
                        break;
                    default:
                        // Any pack type other than Free, Premium and Vip throws here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Only changes to LoadSamplePack affect catalogue rows.
        /// </summary>
        private void FeatureDiscoveryManagerOnDiscoveryStateChangeEvent(Feature feature, DiscoveryState state)
        {
            if (feature == Feature.LoadSamplePack)
            {
                SyncDiscoveryState();
            }
        }

        private void SyncDiscoveryState()
        {
            if (IsDiscoveryFeatureElligible())
            {
                _view.PlayHighlightAnimation();
            }
            else
            {
                _view.PlayIdleAnimation();
            }
        }

        private void SyncFreeSamplePack(SamplePack freeSamplePack)
        {
            bool unlocked = _sampleManager.IsSamplePackUnlocked(freeSamplePack);
            // Free packs show the lesson button even while locked, and never show the
            // lesson-included label.
            bool hasLesson = _lessonManager.GetLessons(freeSamplePack).Count > 0;

            _view.SetPlayButtonVisibility(unlocked);
            _view.SetLessonButtonVisibility(hasLesson);
            _view.SetGetPremiumButtonVisibility(false);
            _view.SetGetVipButtonVisibility(false);
            _view.SetLessonIncludedIndicatorVisibility(false);
        }

        private void SyncPremiumSamplePack(SamplePack premiumSamplePack)
        {
            bool unlocked = _sampleManager.IsSamplePackUnlocked(premiumSamplePack);
            bool hasLesson = _lessonManager.GetLessons(premiumSamplePack).Count > 0;

            _view.SetPlayButtonVisibility(unlocked);
            _view.SetLessonButtonVisibility(unlocked && hasLesson);
            _view.SetLessonIncludedIndicatorVisibility(!unlocked && hasLesson);
            _view.SetGetPremiumButtonVisibility(!unlocked);
            _view.SetGetVipButtonVisibility(false);
        }

        private void SyncVipSamplePack(SamplePack vipSamplePack)
        {
            bool unlocked = _sampleManager.IsSamplePackUnlocked(vipSamplePack);
            bool hasLesson = _lessonManager.GetLessons(vipSamplePack).Count > 0;

            _view.SetPlayButtonVisibility(unlocked);
            _view.SetLessonButtonVisibility(unlocked && hasLesson);
            _view.SetLessonIncludedIndicatorVisibility(!unlocked && hasLesson);
            _view.SetGetVipButtonVisibility(!unlocked);
            _view.SetGetPremiumButtonVisibility(false);
        }

        /// <summary>
        /// True only for the row holding the pack with FirstSamplePackId, and only while
        /// LoadSamplePack is still ToDiscover, so no other row plays the highlight.
        /// </summary>
        private bool IsDiscoveryFeatureElligible()
        {
            if (_model == null)
            {
                return false;
            }

            if (_model.Id != SamplePack.FirstSamplePackId)
            {
                return false;
            }

            DiscoveryState state = _featureDiscoveryManager.GetDiscoveryState(Feature.LoadSamplePack);
            return state == DiscoveryState.ToDiscover;
        }

        /// <summary>
        /// Only clears the indicator, because the new state is never turned back on from this
        /// event. A view enabled before its first SetModel has no model and ignores it.
        /// </summary>
        private void OnNewSamplePackStateChanged(string samplePackId)
        {
            if (_model != null && _model.Id.Equals(samplePackId))
            {
                _view.SetNewIndicatorVisibility(false);
            }
        }
    }
}
