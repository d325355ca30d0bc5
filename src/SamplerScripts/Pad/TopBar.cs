/*
 * Top bar that shows the current sample pack title in freestyle, or the lesson's pack and title
 * while a lesson is active, and re-raises its button clicks as events. Awake fetches the managers,
 * Start subscribes and applies the current pack and lesson once so the bar is correct before any
 * change event, and OnDestroy unsubscribes.
 */
using System;
using JetBrains.Annotations;
using SamplerScripts.Deck;
using SamplerScripts.Lesson;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
	public class TopBar : MonoBehaviour
	{
		[SerializeField]
		private Text _samplePackName;
		[SerializeField]
		private Text _lessonName;
		[SerializeField]
		private Text _samplePackNameLesson;
		[SerializeField]
		private Button _displayLesson;
		
		/// <summary>
		/// Raised by the public click methods below, which are hooked up as UI callbacks; with no
		/// subscriber nothing happens.
		/// </summary>
		public event Action CatalogClickListener;
		public event Action StoreClickListener;
		public event Action LessonClickListener;
		
		private LessonManager _lessonManager;
		private SampleManager _sampleManager;

		private void Awake()
		{
			_lessonManager = PadSceneGraph.GetLessonManager();
			_sampleManager = PadSceneGraph.GetSampleManager();
		}

		private void Start()
		{
			_lessonManager.CurrentLessonChangedEvent += CurrentLessonChanged;
			_sampleManager.CurrentSamplePackIdChangedEvent += CurrentSamplePackIdChanged;
			
			// The pack is applied before the lesson, and a null lesson means freestyle.
			CurrentSamplePackIdChanged(_sampleManager.GetCurrentSamplePackId());
			CurrentLessonChanged(_lessonManager.GetCurrentLesson());
		}

		private void OnDestroy()
		{
			_lessonManager.CurrentLessonChangedEvent -= CurrentLessonChanged;
			_sampleManager.CurrentSamplePackIdChangedEvent -= CurrentSamplePackIdChanged;
		}

		private void CurrentSamplePackIdChanged(string samplePackId)
		{
			// Titles are shown upper-cased.
			_samplePackName.text = _sampleManager.GetSamplePack(samplePackId).Title.ToUpper();
		}

		void CurrentLessonChanged(Lesson.Lesson lesson)
		{
			if (lesson != null)
			{
				DisplayLessonMode(lesson);
			}
			else
			{
				DisplayFreestyleMode();
			}
		}

		private void DisplayLessonMode(Lesson.Lesson lesson)
		{
			// Lesson mode hides the plain pack label and shows the lesson button carrying the
			// lesson's own pack title and lesson title.
			_samplePackName.gameObject.SetActive(false);
			_displayLesson.gameObject.SetActive(true);
			SamplePack samplePack = _sampleManager.GetSamplePack(lesson.GetSamplePackId());
			_samplePackNameLesson.text = samplePack.Title.ToUpper();
			_lessonName.text = lesson.GetTitle().ToUpper();
		}

		private void DisplayFreestyleMode()
		{
			// Freestyle hides the lesson button but leaves its texts as they were.
			_samplePackName.gameObject.SetActive(true);
			_displayLesson.gameObject.SetActive(false);
		}

		[UsedImplicitly]
		public void OnCatalogClicked()
		{
			CatalogClickListener?.Invoke();
		}

		[UsedImplicitly]
		public void OnStoreClicked()
		{
			StoreClickListener?.Invoke();
		}

		[UsedImplicitly]
		public void OnLessonClicked()
		{
			LessonClickListener?.Invoke();
		}
	}
}
