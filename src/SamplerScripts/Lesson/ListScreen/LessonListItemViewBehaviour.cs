/*
 * Unity component that renders one lesson list row and forwards model changes to a
 * LessonListItemPresenter, which calls back into the setters here to fill labels, icons, stars and
 * the two pad preview grids. Awake creates the presenter from managers taken from the scene graph,
 * so SetModel and GetModel work only after Awake has run. Clicks on the row go through
 * OnLessonListItemViewClicked to a callback registered by the row's owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SamplerScripts.Deck;
using SamplerScripts.Pad;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Lesson.ListScreen
{
    public class LessonListItemViewBehaviour : MonoBehaviour, LessonListItemView
    {
        #region Editor Setup

        [SerializeField] private Text _title;

        [SerializeField] private Text _bestScore;

        [SerializeField] private Text _lastScore;

        [SerializeField] private Image _lockIcon;

        [SerializeField] private Image _leftIndicator;

        [SerializeField] private Image _star1FilledImage;

        [SerializeField] private Image _star2FilledImage;

        [SerializeField] private Image _star3FilledImage;

        [SerializeField] private PadPreviewView _padsPreviewDeckA;

        [SerializeField] private PadPreviewView _padsPreviewDeckB;

        [SerializeField] private Button _playButton;

        /// <summary>
        /// Tint of the left indicator when the row is not locked; the locked tint replaces it while
        /// the lock icon is shown.
        /// </summary>
        public Color LeftIndicatorDefaultColor;
        public Color LeftIndicatorLockedColor;

        #endregion

        private Action<LessonListItemViewBehaviour> _onClickAction;
        private LessonListItemPresenter _presenter;

        private void Awake()
        {
            var lessonManager = PadScene.PadSceneGraph.GetLessonManager();
            var sampleManager = PadScene.PadSceneGraph.GetSampleManager();
            _presenter = new LessonListItemPresenter(this, lessonManager, sampleManager);
        }

        public void SetModel(Lesson lesson)
        {
            _presenter.SetModel(lesson);
        }

        public Lesson GetModel()
        {
            return _presenter.GetModel();
        }

        public void SetOnLessonListItemViewClickAction(Action<LessonListItemViewBehaviour> action)
        {
            _onClickAction = action;
        }

        [UsedImplicitly]
        public void OnLessonListItemViewClicked()
        {
            // Does nothing when no click callback has been registered.
            if (_onClickAction != null) _onClickAction.Invoke(this);
        }

        public void SetPlayButtonClickable(bool clickable)
        {
            _playButton.interactable = clickable;
        }

        public void SetTitle(string title)
        {
            _title.text = title;
        }

        public void SetLockVisibility(bool visible)
        {
            // The lock icon and the indicator colour change together, so a locked row always shows
            // the locked tint.
            _leftIndicator.color = visible ? LeftIndicatorLockedColor : LeftIndicatorDefaultColor;
            _lockIcon.gameObject.SetActive(visible);
        }

        public void SetScoreVisibility(bool visible)
        {
            _bestScore.enabled = visible;
            _lastScore.enabled = visible;
        }

        public void SetBestScorePrecentage(float bestScorePercentage)
        {
            // Truncates to one decimal instead of rounding: 87.46 becomes 874.6, floors to 874,
            // and is shown as "87.4%".
            var scorePercentage = Math.Floor(bestScorePercentage * 10) / 10;
            _bestScore.text = "Best Score: " + scorePercentage.ToString("0.0") + "%";
        }

        public void SetLastScorePercentage(float lastScorePercentage)
        {
            var scorePercentage = Math.Floor(lastScorePercentage * 10) / 10;
            _lastScore.text = "Last Score: " + scorePercentage.ToString("0.0") + "%";
        }

        /// <summary>
        /// Fills the three star images in order from a fractional count. 1.5 gives star 1 full,
        /// star 2 half full and star 3 empty, while 0.4 fills only star 1 to 0.4. Values of 2 or
        /// more fill the first two stars and put the remainder into star 3.
        /// </summary>
        public void SetNumberOfStars(float numberOfStars)
        {
            if (numberOfStars < 1)
            {
                _star1FilledImage.fillAmount = numberOfStars;
                _star2FilledImage.fillAmount = 0;
                _star3FilledImage.fillAmount = 0;
            }
            else if (numberOfStars < 2)
            {
                _star1FilledImage.fillAmount = 1;
                _star2FilledImage.fillAmount = numberOfStars - 1;
                _star3FilledImage.fillAmount = 0;
            }
            else
            {
                _star1FilledImage.fillAmount = 1;
                _star2FilledImage.fillAmount = 1;
                _star3FilledImage.fillAmount = numberOfStars - 2;
            }
        }

        /// <summary>
        /// Splits the flat pad list into two decks of NumberSamplesPerDeck entries each. The list
        /// needs at least that many entries, and when it holds more it needs at least twice that
        /// many, or GetRange throws. With exactly one deck's worth, deck B is padded with Disable
        /// entries, so both grids always receive full lists.
        /// </summary>
        public void SetPadPreview(List<PadPreviewState> padStates, bool isLessonUnlocked)
        {
            var deckAPadState = padStates.GetRange(0, DeckManagerImpl.NumberSamplesPerDeck);
            var deckBPadState = new List<PadPreviewState>();
            if (padStates.Count > DeckManagerImpl.NumberSamplesPerDeck)
                deckBPadState.AddRange(padStates.GetRange(DeckManagerImpl.NumberSamplesPerDeck, DeckManagerImpl.NumberSamplesPerDeck));
            else
                deckBPadState.AddRange(Enumerable.Repeat(PadPreviewState.Disable, DeckManagerImpl.NumberSamplesPerDeck));
            _padsPreviewDeckA.SetPadPreview(deckAPadState, isLessonUnlocked);
            _padsPreviewDeckB.SetPadPreview(deckBPadState, isLessonUnlocked);
        }
    }
}
