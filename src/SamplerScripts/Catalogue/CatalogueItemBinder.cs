/*
 * Creates catalogue rows from InternalPrefab and wires each row's buttons back to handlers set by
 * the owning screen. Bind gives the view its sample pack and this binder's private click methods.
 * When a button is clicked, those methods read the pack back from the view and forward it to the
 * play, lesson or premium action; the VIP action takes no pack. Each handler does nothing if its
 * action is unset or the view has no model, and the fields are read only at click time, so the Set
 * methods may be called after rows are bound.
 */
using System;
using BRAROTIA.Labs.UI.ListView;
using SamplerScripts.Sample;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SamplerScripts.Catalogue
{
    public class CatalogueItemBinder : MonoBehaviour, IStaticBinder<CatalogueItemViewBehaviour, SamplePack>
    {
        public CatalogueItemViewBehaviour InternalPrefab;
        private Action<SamplePack> _onSamplePackPlayAction;
        private Action<SamplePack> _onSamplePackLessonAction;
        private Action<SamplePack> _onSamplePackPremiumAction;
        private Action _onSamplePackVipAction;

        public void SetOnSamplePackPlayAction(Action<SamplePack> action)
        {
            _onSamplePackPlayAction = action;
        }

        public void SetOnSamplePackLessonAction(Action<SamplePack> action)
        {
            _onSamplePackLessonAction = action;
        }

        public void SetOnSamplePackPremiumAction(Action<SamplePack> action)
        {
            _onSamplePackPremiumAction = action;
        }

        public void SetOnSamplePackVipAction(Action action)
        {
            _onSamplePackVipAction = action;
        }

        public CatalogueItemViewBehaviour CreateView()
        {
            return Object.Instantiate(InternalPrefab);
        }

        /// <summary>
        /// Registers the same four handlers on every row, so the actions live in this binder rather
        /// than in each view; position is not used.
        /// </summary>
        public void Bind(CatalogueItemViewBehaviour view, SamplePack model, int position)
        {
            view.SetModel(model);
            view.SetOnPlayButtonClickAction(OnPlayButtonClickAction);
            view.SetOnLessonButtonClickAction(OnLessonButtonClickAction);
            view.SetGetPremiumButtonClickAction(OnPremiumButtonClickAction);
            view.SetGetVipButtonClickAction(OnVipButtonClickAction);
        }

        private void OnLessonButtonClickAction(CatalogueItemViewBehaviour catalogueItemView)
        {
            SamplePack samplePack = catalogueItemView.GetModel();
            if (samplePack != null && _onSamplePackLessonAction != null)
            {
                _onSamplePackLessonAction(samplePack);
            }
        }

        private void OnPlayButtonClickAction(CatalogueItemViewBehaviour catalogueItemView)
        {
            SamplePack samplePack = catalogueItemView.GetModel();
            if (samplePack != null && _onSamplePackPlayAction != null)
            {
                _onSamplePackPlayAction(samplePack);
            }
        }

        private void OnPremiumButtonClickAction(CatalogueItemViewBehaviour catalogueItemView)
        {
            SamplePack samplePack = catalogueItemView.GetModel();
            if (_onSamplePackPremiumAction != null && samplePack != null)
            {
                _onSamplePackPremiumAction(samplePack);
            }
        }

        /// <summary>
        /// Unlike the other handlers, the VIP action is raised even when the row has no model.
        /// </summary>
        private void OnVipButtonClickAction(CatalogueItemViewBehaviour catalogueItemView)
        {
            if (_onSamplePackVipAction != null)
            {
                _onSamplePackVipAction();
            }
        }
    }
}
