/*
 * Drives a screen's visibility through a four-state cycle, Hidden → Showing → Shown → Hiding →
 * Hidden, using an enabled canvas and animator states chosen by transition direction. Show and
 * Hide set the intermediate state, notify StateChanged and start an animation. The final Shown or
 * Hidden state is set only by OnShowAnimationEnd and OnHideAnimationEnd. Subclasses hook in
 * through Awake, Show and the OnScreenShown and OnScreenHidden callbacks.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace SamplerScripts.Common
{
    public class ScreenBehaviour : MonoBehaviour
    {
        public enum State
        {
            Showing,
            Shown,
            Hiding,
            Hidden
        }

        public enum TransitionOrientation
        {
            Bottom,
            Left,
            Right,
            NoTransition,
            Top
        }

        [SerializeField] private Canvas _internalCanvas;
        [SerializeField] private Animator _internalAnimatorController;
        /// <summary>
        /// Set in Awake from the canvas's enabled flag, so it is only ever Shown or Hidden before
        /// the first Show or Hide.
        /// </summary>
        private State _currentState;

        /// <summary>
        /// Hashes are computed once. Each string must match a state name in the animator controller
        /// for Play to find it.
        /// </summary>
        private static readonly int ShowNoAnimationHash = Animator.StringToHash("ShowNoAnimation");
        private static readonly int ShowTopAnimationHash = Animator.StringToHash("ShowTop");
        private static readonly int ShowBottomAnimationHash = Animator.StringToHash("ShowBottom");
        private static readonly int HideBottomAnimationHash = Animator.StringToHash("HideBottom");
        private static readonly int ShowLeftAnimationHash = Animator.StringToHash("ShowLeft");
        private static readonly int HideLeftAnimationHash = Animator.StringToHash("HideLeft");
        private static readonly int ShowRightAnimationHash = Animator.StringToHash("ShowRight");
        private static readonly int HideRightAnimationHash = Animator.StringToHash("HideRight");

        public event Action<State> StateChanged;

        protected virtual void Awake()
        {
            if (_internalCanvas.enabled)
            {
                _currentState = State.Shown;
            }
            else
            {
                _currentState = State.Hidden;
            }
        }

        public virtual void Show(TransitionOrientation orientation = TransitionOrientation.Bottom)
        {
            // Repeated Show calls while the screen is showing or shown are ignored and send no
            // event.
            if (_currentState == State.Shown || _currentState == State.Showing)
            {
                return;
            }

            if (_currentState == State.Hiding)
            {
                // Interrupting a hide skips the slide so the screen snaps back. The canvas is
                // still enabled at this point because only OnHideAnimationEnd disables it.
                orientation = TransitionOrientation.NoTransition;
            }

            _internalCanvas.enabled = true;
            _currentState = State.Showing;
            NotifyStateChanged(State.Showing);

            // Disabling, rebinding and re-enabling resets the animator to its default pose, so the
            // next Play starts from that pose even in the middle of a transition.
            _internalAnimatorController.enabled = false;
            _internalAnimatorController.Rebind();
            _internalAnimatorController.enabled = true;

            switch (orientation)
            {
                case TransitionOrientation.Bottom:
                    _internalAnimatorController.Play(ShowBottomAnimationHash);
                    break;
                case TransitionOrientation.Left:
                    _internalAnimatorController.Play(ShowLeftAnimationHash);
                    break;
                case TransitionOrientation.Right:
                    _internalAnimatorController.Play(ShowRightAnimationHash);
                    break;
                case TransitionOrientation.NoTransition:
                    _internalAnimatorController.Play(ShowNoAnimationHash);
                    break;
                case TransitionOrientation.Top:
                    _internalAnimatorController.Play(ShowTopAnimationHash);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
            }

            // Runs as soon as the show animation starts, not when it ends; the state here is still
            // Showing.
            OnScreenShown();
        }

        public void Hide(TransitionOrientation orientation = TransitionOrientation.Bottom)
        {
            // Hide uses the same guard as Show, so a second Hide while hiding sends no event.
            if (_currentState == State.Hidden || _currentState == State.Hiding)
            {
                return;
            }

            _currentState = State.Hiding;
            NotifyStateChanged(State.Hiding);

            _internalAnimatorController.enabled = false;
            _internalAnimatorController.Rebind();
            _internalAnimatorController.enabled = true;

            // Only Bottom, Left and Right have hide animations. Top and NoTransition reach the
            // default branch and throw.
            switch (orientation)
            {
                case TransitionOrientation.Bottom:
                    _internalAnimatorController.Play(HideBottomAnimationHash);
                    break;
                case TransitionOrientation.Left:
                    _internalAnimatorController.Play(HideLeftAnimationHash);
                    break;
                case TransitionOrientation.Right:
                    _internalAnimatorController.Play(HideRightAnimationHash);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
            }

            // Like OnScreenShown, this is called right after the animation starts, while the state
            // is Hiding.
            OnScreenHidden();
        }

        public State GetCurrentState()
        {
            return _currentState;
        }

        protected virtual void OnScreenShown()
        {
        }

        protected virtual void OnScreenHidden()
        {
        }

        [UsedImplicitly]
        private void OnShowAnimationEnd()
        {
            // Completes the show. Show never sets Shown itself, so the state stays Showing until
            // this runs.
            _currentState = State.Shown;
            NotifyStateChanged(State.Shown);
        }

        [UsedImplicitly]
        private void OnHideAnimationEnd()
        {
            // The canvas is disabled only here, after hiding completes, so the screen stays
            // visible while the state is Hiding.
            _internalCanvas.enabled = false;
            _currentState = State.Hidden;
            NotifyStateChanged(State.Hidden);
        }

        private void NotifyStateChanged(State state)
        {
            StateChanged?.Invoke(state);
        }
    }
}
