/*
 * Footer binder for the list demo. It clones the footer prefab and gives the clone its text and
 * the stored click action.
 */
using System;
using BRAROTIA.Labs.UI.ListView;
using UnityEngine;

namespace BRAROTIA.Labs.UI.ListView.Demo
{
    public class ColorFooterBinder : MonoBehaviour, IFooterBinder<ColorFooterView, string>
    {
        public ColorFooterView ColorFooterView;

        private Action _action;

        public void SetOnClickAction(Action action)
        {
            _action = action;
        }
        
        public ColorFooterView CreateView()
        {
            return Instantiate(ColorFooterView);
        }

        public void Bind(ColorFooterView view, string text)
        {
            view.SetText(text);
            // The action is copied at bind time, so SetOnClickAction must be called before the
            // footer is bound.
            view.SetOnClickAction(_action);
        }
    }
}
