/*
 * Demo entry point that fills a static list view with the configured colors and adds a clickable
 * footer that logs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Labs.UI.ListView.Demo
{
    public class ListViewDemoMainBehaviour : MonoBehaviour
    {
        public ColorItemBinder InternalBinder;
        public List<Color> InternalColors;
        public StaticListView InternalStaticListView;
        public ColorFooterBinder InternalColorFooterBinder;

        void Start()
        {
            // The action is set first because the binder copies it when AddFooter binds the view;
            // Populate then keeps that footer as the last row.
            InternalColorFooterBinder.SetOnClickAction(OnClick);
            InternalStaticListView.AddFooter(InternalColorFooterBinder, "Footer");
            InternalStaticListView.Populate(InternalBinder, InternalColors);
        }

        private void OnClick()
        {
            Debug.Log("Footer has been clicked");
        }
    }
}
