/*
 * Creates and binds list item views for lessons. Each view gets its lesson and a shared click
 * handler, which forwards the clicked view's lesson to the action set through
 * SetOnLessonClickAction.
 */
using System;
using BRAROTIA.Labs.UI.ListView;
using SamplerScripts.Lesson;
using SamplerScripts.Lesson.ListScreen;
using UnityEngine;

namespace SamplerScripts.Lesson.ListScreen
{
    public class LessonItemBinder : MonoBehaviour, IStaticBinder<LessonListItemViewBehaviour, Lesson>
    {
        [SerializeField] private LessonListItemViewBehaviour _itemPrefab;
        private Action<Lesson> _onLessonClickedAction;

        public void SetOnLessonClickAction(Action<Lesson> action)
        {
            _onLessonClickedAction = action;
        }

        public LessonListItemViewBehaviour CreateView()
        {
            return Instantiate(_itemPrefab);
        }

        /// <summary>
        /// Rebinding a reused view replaces both its model and its click action; position is not
        /// used.
        /// </summary>
        public void Bind(LessonListItemViewBehaviour view, Lesson model, int position)
        {
            view.SetModel(model);
            view.SetOnLessonListItemViewClickAction(OnLessonItemViewClickAction);
        }

        /// <summary>
        /// A click is ignored when the view has no lesson or when no action has been set yet.
        /// </summary>
        private void OnLessonItemViewClickAction(LessonListItemViewBehaviour lessonListItemView)
        {
            var lesson = lessonListItemView.GetModel();

            if (lesson != null && _onLessonClickedAction != null)
            {
                _onLessonClickedAction(lesson);
            }
        }
    }
}
