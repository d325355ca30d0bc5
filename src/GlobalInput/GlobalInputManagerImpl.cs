/*
 * Routes Escape key presses to registered back-press listeners in two priority tiers. Update
 * restarts a coroutine on every press, so a burst of presses within 0.25 seconds gives one
 * notification, a quarter second after the last press. The coroutine offers the press to Pause
 * listeners first and reaches Quit listeners only when none of them handles it. The listener lists
 * are created in Awake, so registration has to come after Awake has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GlobalInput {
    public class GlobalInputManagerImpl : MonoBehaviour, GlobalInputManager {
        /// <summary>
        /// One list per Priority value, kept in registration order; the first listener in a list
        /// whose OnBackPressed returns true ends the search.
        /// </summary>
        private Dictionary<Priority, List<OnBackPressedListener>> _onBackPressedListeners;

        private Coroutine _handleKeyCodeEscapeCoroutine;

        private void Awake() {
            _onBackPressedListeners = new Dictionary<Priority, List<OnBackPressedListener>>();
            _onBackPressedListeners[Priority.Quit] = new List<OnBackPressedListener>();
            _onBackPressedListeners[Priority.Pause] = new List<OnBackPressedListener>();
        }

        private void Update() {
            if(Input.GetKeyDown(KeyCode.Escape)) {
                // Stopping the pending job before starting a new one drops an earlier press that
                // is still in its wait, so it is not delivered as well.
                if (_handleKeyCodeEscapeCoroutine != null) {
                    StopCoroutine(_handleKeyCodeEscapeCoroutine);
                }
                _handleKeyCodeEscapeCoroutine = StartCoroutine(HandleKeyCodeEscapeJob());
            }
        }

        public enum Priority {
            Quit, Pause
        }

        public bool AddOnBackPressedListeners(OnBackPressedListener listener, Priority priority) {
            // Returns false for null or for a listener already in this tier; the same listener can
            // still be added once to each tier.
            if (listener == null || _onBackPressedListeners[priority].Contains(listener)) {
                return false;
            }
            _onBackPressedListeners[priority].Add(listener);
            return true;
        }

        public bool RemoveOnBackPressedListeners(OnBackPressedListener listener) {
            // Stops at the first tier found holding the listener, so one registered in both tiers
            // needs two calls to leave both.
            foreach (var priority in _onBackPressedListeners.Keys) {
                if (_onBackPressedListeners[priority].Remove(listener)) {
                    return true;
                }
            }
            return false;
        }

        private IEnumerator HandleKeyCodeEscapeJob() {
            yield return new WaitForSeconds(0.25f);
            if (NotifyListenersByPriority(Priority.Pause)) {
                yield break;
            }
            NotifyListenersByPriority(Priority.Quit);
        }

        private bool NotifyListenersByPriority(Priority priority) {
            foreach (var listener in _onBackPressedListeners[priority]) {
                if (listener.OnBackPressed()) {
                    return true;
                }
            }
            return false;
        }
    }
}
