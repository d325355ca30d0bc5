using System;
using System.Collections;
using System.Collections.Generic;
using SamplerScripts.Deck;
using SamplerScripts.Lesson;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
	/// <summary>
	/// Pad cell of the grid: tracks touch and playback separately so the lit overlay stays up while
	/// either holds, and spawns timed hint views from the lesson hints for its sample.
	/// </summary>
	public class PadView : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
	{
		public PadGridView InternalPadGridView;

		[SerializeField]
		private Image _activateImage;
		[SerializeField]
		private Image _flashImage;
		[SerializeField]
		private Image _backgroundImage;
		[SerializeField]
		private PadHint _padHintPrefab;

		private RawImage _pastilleImage;

		private bool _pressed;
		private bool _playing;

		private Sample.Sample _sample;
		private SampleManager _sampleManager;
		private DeckManager _deckManager;
		private LessonHintManager _lessonHintManager;
		private LessonTimer _lessonTimer;
		private LessonManager _lessonManager;

		private static readonly Color DefaultEnableColor = new Color(1.0f, 1.0f, 1.0f);
		private static readonly Color DefaultDisableColor = Color.gray;

		public Color EnableColor = DefaultEnableColor;
		public Color DisableColor = DefaultDisableColor;
		public Sprite DisableSprite;

		private Sprite _defaultSprite;
		private Sprite _activeSprite;

		private const float CrossFadeInAlphaDuration = 0.1f;
		private const float MinActivatedDuration = 0.08f;
		private Coroutine _hideActivateImageCoroutine;

		private List<PadHint> _padHints;
		private List<LessonHint> _lessonHints;

		/// <summary>
		/// Subscriptions made here are undone in OnDestroy; the hint lists are created here so
		/// ResetHints and UpdatePadHints never see null.
		/// </summary>
		private void Awake()
		{
			_sampleManager = PadSceneGraph.GetSampleManager();
			_sampleManager.SamplePlayingStateChangedEvent += SampleManagerOnSamplePlayingStateChanged;
			_sampleManager.SampleStateChangedEvent += SampleManagerOnSampleStateChanged;

			_deckManager = PadSceneGraph.GetDeckManager();
			_lessonHintManager = PadSceneGraph.GetLessonHintManager();
			_lessonHintManager.LessonHintChanged += LessonHintManagerOnLessonHintChanged;

			_lessonTimer = PadSceneGraph.GetLessonTimer();
			_lessonTimer.CurrentLessonTimeChangedEvent += LessonTimerOnCurrentLessonTimeChangedEvent;

			_lessonManager = PadSceneGraph.GetLessonManager();

			// Takes the first RawImage found under this pad, which is hidden until the sample
			// state is Highlight.
			_pastilleImage = GetComponentInChildren<RawImage>();
			_pastilleImage.gameObject.SetActive(false);
			_pressed = false;

			_lessonHints = new List<LessonHint>();
			_padHints = new List<PadHint>();
		}

		private void OnDestroy()
		{
			_sampleManager.SamplePlayingStateChangedEvent -= SampleManagerOnSamplePlayingStateChanged;
			_sampleManager.SampleStateChangedEvent -= SampleManagerOnSampleStateChanged;

			_lessonHintManager.LessonHintChanged -= LessonHintManagerOnLessonHintChanged;

			_lessonTimer.CurrentLessonTimeChangedEvent -= LessonTimerOnCurrentLessonTimeChangedEvent;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Pointer down and enter can both arrive for one touch; the flag keeps Press(true) and
			// its grid notification to once per press.
			if (_pressed) return;
			Press(true);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (_pressed) return;

			// Entering with a press already under way lets a finger dragged across the grid
			// trigger each pad it reaches.
			bool wasClicked = eventData.pointerPress != null;
			if (!wasClicked) return;

			Press(true);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!_pressed) return;
			Press(false);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (!_pressed) return;
			Press(false);
		}

		[CanBeNull]
		public Sample.Sample GetModel()
		{
			return _sample;
		}

		private void Press(bool pressed)
		{
			if (pressed)
			{
				_pressed = true;
				// Snapping alpha to 0 first restarts the fade-in even when the overlay was already
				// partly lit.
				_activateImage.CrossFadeAlpha(0.0f, 0.0f, true);
				_activateImage.CrossFadeAlpha(1.0f, CrossFadeInAlphaDuration, true);

				InternalPadGridView.OnPadClicked(this);
			}
			else
			{
				_pressed = false;

				// While the sample plays, the overlay stays lit after release; the playback end or
				// the hide coroutine clears it.
				if (!_playing)
				{
					_activateImage.CrossFadeAlpha(0.0f, 0.0f, true);
				}
			}
		}

		private void SampleManagerOnSamplePlayingStateChanged(Sample.Sample sample, bool playing)
		{
			// Events fire for every sample, so pads without a model or with a different sample
			// ignore them.
			if (_sample == null || _sample.Id != sample.Id) return;
			_playing = playing;

			if (_playing)
			{
				_activateImage.CrossFadeAlpha(0.0f, 0.0f, true);
				_activateImage.CrossFadeAlpha(1.0f, CrossFadeInAlphaDuration, true);

				// The extra flash only shows when a lesson runs in Auto mode, so the pad flashes
				// as the lesson plays it.
				if (_lessonManager.GetCurrentMode() == LessonMode.Auto
					&& _lessonManager.GetCurrentLesson() != null)
				{
					_flashImage.CrossFadeAlpha(1.0f, 0.0f, true);
					_flashImage.CrossFadeAlpha(0.0f, 0.15f, true);
				}
				
				PostDelayHideActivateImage(sample.Duration);
			}
			else if (!_pressed)
			{
				CancelPostDelayHideActivateImage();
				_activateImage.CrossFadeAlpha(0.0f, 0.0f, true);
			}
		}

		public void SetModel([CanBeNull] Sample.Sample sample)
		{
			_sample = sample;

			var deck = _deckManager.GetDeck();
			// DeckA uses the default sprite, every other deck the alternative one.
			var defaultSprite = deck == Deck.Deck.DeckA
				? _sampleManager.GetDefaultSprite(sample)
				: _sampleManager.GetAlternativeDefaultSprite(sample);

			_defaultSprite = defaultSprite;
			_activeSprite = _sampleManager.GetActiveSprite(sample);

			_activateImage.sprite = _activeSprite;
			_activateImage.CrossFadeAlpha(0.0f, 0.0f, true);
			_flashImage.CrossFadeAlpha(0.0f, 0.0f, true);

			// Applies the current state at once, since the state event only reports later changes.
			SampleManagerOnSampleStateChanged(sample, _sampleManager.GetSampleState(sample));
			ResetHints();
		}

		private void SampleManagerOnSampleStateChanged(Sample.Sample sample, SampleState sampleState)
		{
			if (_sample == null || _sample.Id != sample.Id) return;

			switch (sampleState)
			{
				case SampleState.Deactivated:
				{
					// Disabling the component mutes this script's Unity callbacks but leaves the
					// event handlers subscribed.
					enabled = false;
					_backgroundImage.sprite = DisableSprite;
					_backgroundImage.color = DisableColor;
					_pastilleImage.gameObject.SetActive(false);
					break;
				}
				case SampleState.Highlight:
				{
					enabled = true;
					_backgroundImage.sprite = _defaultSprite;
					_backgroundImage.color = EnableColor;
					_pastilleImage.gameObject.SetActive(true);
					break;
				}
				case SampleState.Activated:
				{
					enabled = true;
					_backgroundImage.sprite = _defaultSprite;
					_backgroundImage.color = EnableColor;
					_pastilleImage.gameObject.SetActive(false);
					break;
				}
				default:
					// Any newly added SampleState must get a case here, or setting or changing a
					// model throws.
					throw new ArgumentException("Unknown sample state : " + sampleState);
			}
		}

		private void PostDelayHideActivateImage(float duration)
		{
			CancelPostDelayHideActivateImage();

			_hideActivateImageCoroutine = StartCoroutine(CreateHideActivatedImageEnumerator(duration));
		}

		private void CancelPostDelayHideActivateImage()
		{
			if (_hideActivateImageCoroutine == null) return;
			StopCoroutine(_hideActivateImageCoroutine);
			_hideActivateImageCoroutine = null;
		}

		private IEnumerator CreateHideActivatedImageEnumerator(float duration)
		{
			// Waits at most 0.08 s, then fades over the rest of the sample's length; e.g. duration
			// 0.5 waits 0.08 and fades over 0.42, duration 0.05 waits 0.05 and snaps out.
			float waitTime = Math.Min(MinActivatedDuration, duration);
			yield return new WaitForSeconds(waitTime);
			_activateImage.CrossFadeAlpha(0.0f, duration - waitTime, true);
		}

		private void LessonTimerOnCurrentLessonTimeChangedEvent(float currentLessonTime)
		{
			UpdatePadHints(currentLessonTime);
		}

		private void LessonHintManagerOnLessonHintChanged()
		{
			ResetHints();
			UpdatePadHints(_lessonTimer.GetCurrentLessonTime());
		}

		private void ResetHints()
		{
			// Replaced by the manager's list when a sample is set; without one, the cleared list
			// stays and no hints spawn.
			_lessonHints.Clear();
			if (_sample != null)
			{
				_lessonHints = _lessonHintManager.GetLessonHints(_sample.Id);
			}
			foreach (var padHint in _padHints)
			{
				DestroyImmediate(padHint.gameObject);
			}
			_padHints.Clear();
		}

		private void UpdatePadHints(float currentLessonTime)
		{
			if (_lessonHints.Count == 0 && _padHints.Count == 0) return;

			// Hints are taken from the front, so the list is expected to be sorted by StartTime;
			// an unsorted list would hold later hints back behind an earlier one not yet due.
			while (_lessonHints.Count > 0 && _lessonHints[0].StartTime < currentLessonTime)
			{
				var lessonHint = _lessonHints[0];
				_lessonHints.RemoveAt(0);
				var newPadHint = CreatePadHint(lessonHint);
				_padHints.Add(newPadHint);
			}

			if (_padHints.Count == 0) return;

			// Expired hints are collected first so _padHints is not changed while it is being
			// iterated.
			var toDestroy = new List<PadHint>();
			for (int i = 0; i < _padHints.Count; i++)
			{
				var padHint = _padHints[i];
				padHint.UpdateScale(currentLessonTime);
				var lessonHint = padHint.GetLessonHint();
				if (lessonHint.EndTime < currentLessonTime)
				{
					toDestroy.Add(padHint);
				}
			}

			for (int i = 0; i < toDestroy.Count; i++)
			{
				var padHint = toDestroy[i];
				DestroyImmediate(padHint.gameObject);
				_padHints.Remove(padHint);
			}
		}

		private PadHint CreatePadHint(LessonHint lessonHint)
		{
			var newPadHint = Instantiate(_padHintPrefab, _backgroundImage.transform);
			newPadHint.SetLessonHint(lessonHint);
			return newPadHint;
		}
	}
}
