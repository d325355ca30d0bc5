/*
 * Checks how the Escape key, read as the back action, is routed: with no other listener it opens a
 * quit popup whose choices either close it or ask the engine to quit, and a listener added at
 * pause priority takes the key first. Back queues the key and runs half a second, so the popup has
 * time to show.
 */
using GlobalInput;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class QuitDialogTests
    {
        private static void Back()
        {
            Input.QueueKeyDown(KeyCode.Escape);
            App.Run(0.5f);
        }

        [Fact]
        public void BackShowsTheQuitPopupCancelClosesItAndQuitEndsTheApp()
        {
            App.Start();
            App.Run(3);
            // The popup shown after the launch, possibly null, is kept so the test can tell a
            // newly shown popup from it.
            MNPopup before = MNPopup.Shown;

            Back();
            Assert.NotSame(before, MNPopup.Shown);
            Assert.Equal("You are about to quit the game", MNPopup.Shown.Message);
            // Choice 2 closes the popup without quitting; choice 1 below confirms the quit.
            MNPopup.Choose(2);
            Assert.Null(MNPopup.Shown);
            Assert.False(Engine.QuitRequested);

            Back();
            MNPopup.Choose(1);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void APauseListenerTakesTheBackKeyBeforeTheQuitDialogAndQuickPressesCountOnce()
        {
            App.Start();
            App.Run(3);
            MNPopup before = MNPopup.Shown;
            var pause = new Listener();
            App.Find<GlobalInputManagerImpl>("Services/GlobalInputManager").AddOnBackPressedListeners(pause, GlobalInputManagerImpl.Priority.Pause);

            // Two key presses 0.1 seconds apart must reach the listener only once, and since it
            // returns true, the quit popup never replaces the one shown before.
            Input.QueueKeyDown(KeyCode.Escape);
            App.Run(0.1f);
            Back();
            Assert.Equal(1, pause.Presses);
            Assert.Same(before, MNPopup.Shown);
        }

        private class Listener : OnBackPressedListener
        {
            public int Presses;

            public bool OnBackPressed()
            {
                Presses++;
                return true;
            }
        }
    }
}
