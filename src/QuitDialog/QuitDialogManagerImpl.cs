/*
 * Shows a quit confirmation popup when a back press reaches it through the global input manager.
 * The constructor registers it at quit priority, and Destroy removes that registration;
 * PadSceneGraph calls Destroy from its OnDestroy. Choosing Quit in the popup calls
 * Application.Quit.
 */
using GlobalInput;
using UnityEngine;

namespace QuitDialog
{
    public class QuitDialogManagerImpl : QuitDialogManager, OnBackPressedListener
    {
        private GlobalInputManager _globalInputManager;
        private bool _popupDisplayed;
        private MNPopup _popup;

        public QuitDialogManagerImpl(GlobalInputManager globalInputManager)
        {
            _globalInputManager = globalInputManager;
            _globalInputManager.AddOnBackPressedListeners(this, GlobalInputManagerImpl.Priority.Quit);

            _popup = new MNPopup("Beat Maker Pro", "You are about to quit the game");
            _popup.AddAction("Quit", () => { Application.Quit(); _popupDisplayed = false; });
            _popup.AddAction("Cancel", () => { _popupDisplayed = false; });
        }

        public void Destroy()
        {
            _globalInputManager.RemoveOnBackPressedListeners(this);
        }

        /// <summary>
        /// Shows the popup on every back press, with no check of whether it is already shown, and
        /// returns true each time.
        /// </summary>
        public bool OnBackPressed()
        {
            _popup.Show();

            return true;
        }
    }
}
