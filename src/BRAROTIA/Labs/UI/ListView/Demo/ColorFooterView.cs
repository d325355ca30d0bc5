/*
 * Footer view that shows a text and runs an optional action when it is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BRAROTIA.Labs.UI.ListView.Demo
{
    public class ColorFooterView : MonoBehaviour, IPointerDownHandler
    {
        public Text InternalText;
        
        private Action _onClickAction;

        public void SetText(string text)
        {
            InternalText.text = text;
        }

        public void SetOnClickAction(Action action)
        {
            _onClickAction = action;
        }
        
        /// <summary>
        /// Fires on pointer down rather than on release, and does nothing if no action was set.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_onClickAction != null)
            {
                _onClickAction();   
            }
        }
    }
}
