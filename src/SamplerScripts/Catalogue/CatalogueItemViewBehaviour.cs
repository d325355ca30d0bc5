/*
 * Unity view for one catalogue row. It sets sprites, texts, button visibility and play-button
 * animations on request, and passes clicks on. It builds its CatalogueItemPresenter on the first
 * OnEnable from managers in PadSceneGraph, then enables and disables the presenter along with the
 * GameObject, so subscriptions last only while the row is active. Clicks go to the presenter for
 * preview and discovery handling and to actions set by the binder. Premium and VIP clicks reach
 * the presenter first, so a running preview stops before the binder's action runs.
 */
using System;
using JetBrains.Annotations;
using BRAROTIA.Labs.UI.ListView;
using SamplerScripts.Audio.Preview;
using SamplerScripts.Common;
using SamplerScripts.FeatureDiscovery;
using SamplerScripts.Lesson;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Catalogue
{
    public class CatalogueItemViewBehaviour : MonoBehaviour, CatalogueItemView
    {
        public Image InternalCover;
        public Image InternalPreviewImage;
        public GameObject InternalPreviewImageContainer;
        public Button InternalPreviewButton;
        public Text InternalGenreText;
        public Text InternalTitle;

        /// <summary>
        /// Icons that SetPreviewIndicator swaps between for a playing and an idle preview.
        /// </summary>
        [SerializeField]
        private Sprite _inPreviewIndicator;

        [SerializeField]
        private Sprite _notInPreviewIndicator;

        /// <summary>
        /// Marks the pack currently loaded; only the Image component is toggled, not its
        /// GameObject.
        /// </summary>
        [SerializeField]
        private Image _leftIndicator;

        [SerializeField]
        private Button _playButton;

        [SerializeField]
        private Button _lessonButton;

        [SerializeField]
        private Button _getPremiumButton;

        [SerializeField]
        private Button _getVipButton;

        [SerializeField]
        private Text _lessonIncludedIndicator;

        [SerializeField]
        private Animator _playButtonAnimator;

        [SerializeField]
        private GameObject _newIndicator;

        /// <summary>
        /// Set by the binder on every Bind; an unset action is skipped at click time.
        /// </summary>
        private Action<CatalogueItemViewBehaviour> _onPlayButtonClickAction;
        private Action<CatalogueItemViewBehaviour> _onLessonButtonClickAction;
        private Action<CatalogueItemViewBehaviour> _onGetPremiumButtonClickAction;
        private Action<CatalogueItemViewBehaviour> _onGetVipButtonClickAction;

        private CatalogueItemPresenter _presenter;

        /// <summary>
        /// The presenter is created once and reused across enable cycles. Calling Enable again is
        /// allowed because OnDisable has already called Disable.
        /// </summary>
        private void OnEnable()
        {
            if (_presenter == null)
            {
                SampleManager sampleManager = PadSceneGraph.GetSampleManager();
                PreviewManager previewManager = PadSceneGraph.GetPreviewManager();
                SampleRepository.SampleRepository sampleRepository = PadSceneGraph.GetSampleRepository();
                LessonManager lessonManager = PadSceneGraph.GetLessonManager();
                FeatureDiscoveryManager featureDiscoveryManager = PadSceneGraph.GetFeatureDiscoveryManager();
                _presenter = new CatalogueItemPresenter(this, previewManager, sampleManager, sampleRepository, lessonManager, featureDiscoveryManager);
            }

            _presenter.Enable();
        }

        private void OnDisable()
        {
            _presenter.Disable();
        }

        /// <summary>
        /// The presenter exists only after the first OnEnable, so this needs the row to have been
        /// active once.
        /// </summary>
        public void SetModel(SamplePack samplePack)
        {
            _presenter.SetModel(samplePack);
        }

        /// <summary>
        /// Returns null before the first OnEnable; the binder's click handlers check for that.
        /// </summary>
        [CanBeNull]
        public SamplePack GetModel()
        {
            if (_presenter == null)
            {
                return null;
            }

            return _presenter.GetModel();
        }

        public void SetOnPlayButtonClickAction(Action<CatalogueItemViewBehaviour> action)
        {
            _onPlayButtonClickAction = action;
        }

        public void SetOnLessonButtonClickAction(Action<CatalogueItemViewBehaviour> action)
        {
            _onLessonButtonClickAction = action;
        }

        public void SetGetPremiumButtonClickAction(Action<CatalogueItemViewBehaviour> action)
        {
            _onGetPremiumButtonClickAction = action;
        }

        public void SetGetVipButtonClickAction(Action<CatalogueItemViewBehaviour> action)
        {
            _onGetVipButtonClickAction = action;
        }

        /// <summary>
        /// Marked UsedImplicitly because no code here calls the click entry points; they are wired
        /// from outside.
        /// </summary>
        [UsedImplicitly]
        public void OnPreviewButtonClicked()
        {
            _presenter.OnPreviewClicked();
        }

        /// <summary>
        /// The binder's action runs before the presenter marks pack loading as discovered.
        /// </summary>
        [UsedImplicitly]
        public void OnPlayButtonClicked()
        {
            if (_onPlayButtonClickAction != null)
            {
                _onPlayButtonClickAction(this);
            }
            _presenter.OnPlayClicked();
        }

        [UsedImplicitly]
        public void OnGetVipButtonClicked()
        {
            _presenter.OnGetVipButtonClicked();
            
            if (_onGetVipButtonClickAction != null)
            {
                _onGetVipButtonClickAction(this);
            }
        }

        [UsedImplicitly]
        public void OnGetPremiumButtonClicked()
        {
            _presenter.OnGetPremiumButtonClicked();
            if (_onGetPremiumButtonClickAction != null)
            {
                _onGetPremiumButtonClickAction(this);
            }
        }

        /// <summary>
        /// Lesson clicks bypass the presenter entirely.
        /// </summary>
        [UsedImplicitly]
        public void OnLessonButtonClicked()
        {
            if (_onLessonButtonClickAction != null)
            {
                _onLessonButtonClickAction(this);
            }
        }

        public void SetCurrentIndicatorVisibility(bool visible)
        {
            _leftIndicator.enabled = visible;
        }

        /// <summary>
        /// Hides the icon container and turns off the Button component, so a hidden preview cannot
        /// be clicked.
        /// </summary>
        public void SetPreviewButtonVisibility(bool visible)
        {
            InternalPreviewImageContainer.SetActive(visible);
            InternalPreviewButton.enabled = visible;
        }

        public void SetPreviewIndicator(bool playing)
        {
            if (playing)
            {
                InternalPreviewImage.sprite = _inPreviewIndicator;
            }
            else
            {
                InternalPreviewImage.sprite = _notInPreviewIndicator;
            }
        }

        /// <summary>
        /// Expects a non-null cover, since its sprite is read directly.
        /// </summary>
        public void SetCover(SamplePackCover samplePackCover)
        {
            InternalCover.sprite = samplePackCover.Image;
        }

        public void SetTitle(string title)
        {
            InternalTitle.text = title;
        }

        public void SetGenre(string genre)
        {
            InternalGenreText.text = genre;
        }

        /// <summary>
        /// The buttons and the lesson label are shown and hidden through their GameObjects.
        /// </summary>
        public void SetPlayButtonVisibility(bool visible)
        {
            _playButton.gameObject.SetActive(visible);
        }

        public void SetLessonButtonVisibility(bool visible)
        {
            _lessonButton.gameObject.SetActive(visible);
        }

        public void SetGetPremiumButtonVisibility(bool visible)
        {
            _getPremiumButton.gameObject.SetActive(visible);
        }

        public void SetGetVipButtonVisibility(bool visible)
        {
            _getVipButton.gameObject.SetActive(visible);
        }

        public void SetLessonIncludedIndicatorVisibility(bool visible)
        {
            _lessonIncludedIndicator.gameObject.SetActive(visible);
        }

        /// <summary>
        /// State names are hashed once for Animator.Play and must match states in
        /// _playButtonAnimator's controller.
        /// </summary>
        private static readonly int AnimationIdleHash = Animator.StringToHash("Idle");
        private static readonly int AnimationHighlightHash = Animator.StringToHash("Highlight");

        public void PlayHighlightAnimation()
        {
            _playButtonAnimator.Play(AnimationHighlightHash);
        }

        public void PlayIdleAnimation()
        {
            _playButtonAnimator.Play(AnimationIdleHash);
        }

        public void SetNewIndicatorVisibility(bool visible)
        {
            _newIndicator.SetActive(visible);
        }
    }
}
