/*
 * Turns raw touch input into left or right swipe events for the intro carousel. Once
 * StartInputCoroutine runs, InputRoutine polls Input.touches every frame, follows one finger from
 * touch-down, and fires SwipeDetected when that finger has moved kMoveTreshold pixels horizontally
 * while _isInDetectionDelay is still set. A second coroutine sets that flag and clears it after
 * kDetectionTime seconds. ResetDetection clears all tracking state after each decision, end or
 * cancel, so each touch yields at most one event.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SamplerScripts.IntroCarousel
{
    public class IntroCarouselSwipeRecognizer : MonoBehaviour
    {
        private const int kInvalidTouchId = -777;
        private const int kVeryFarTouch = -7777;
        private Coroutine _inputCoroutine;
        private float _currentX;
        private float _touchDownX;
        private Coroutine _detectionDelayCoroutine;

        private bool _isInDetectionDelay;

        public delegate void Swipe(bool leftDirection);

        public event Swipe SwipeDetected;

        public float kDetectionTime = 0.2f;
        private int _currentTouchId;
        public float kMoveTreshold = 18f;

        private void Awake()
        {
            // Fields default to 0, which is a real fingerId, so the sentinels must be set before
            // any input is read.
            ResetDetection();
        }

        public void StartInputCoroutine()
        {
            if (_inputCoroutine == null)
            {
                ResetDetection();
                _inputCoroutine = StartCoroutine(InputRoutine());
            }
        }

        public void StopInputCoroutine()
        {
            if (_inputCoroutine != null)
            {
                StopCoroutine(_inputCoroutine);
                _inputCoroutine = null;
            }
        }

        private void StartDetectionDelayCoroutine()
        {
            if (_detectionDelayCoroutine == null)
            {
                // The handle stays set after the wait ends, so a new delay starts only after
                // ResetDetection has stopped and cleared it.
                _detectionDelayCoroutine = StartCoroutine(DetectionDelayRoutine(kDetectionTime));
            }
        }

        private void StopDetectionDelayCoroutine()
        {
            if (_detectionDelayCoroutine != null)
            {
                StopCoroutine(_detectionDelayCoroutine);
                _detectionDelayCoroutine = null;
            }
        }

        private IEnumerator InputRoutine()
        {
            while (true)
            {
                foreach (Touch touch in Input.touches)
                {
                    _currentX = touch.position.x;

                    // The first Began claims its finger; a Began from any other finger while one
                    // is tracked is skipped entirely.
                    if ((_currentTouchId == kInvalidTouchId) && (touch.phase == TouchPhase.Began))
                    {
                        _currentTouchId = touch.fingerId;
                    }
                    else if ((touch.phase == TouchPhase.Began) && (touch.fingerId != _currentTouchId))
                    {
                        continue;
                    }


                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            StartDetectionDelayCoroutine();
                            _touchDownX = _currentX;
                            break;
                        case TouchPhase.Moved:
                            if (touch.fingerId == _currentTouchId)
                            {
                                // The threshold applies to the travel since touch-down: with 18,
                                // one 20 px step fires, and so do two 10 px steps.
                                if (Math.Abs(_currentX - _touchDownX) >= kMoveTreshold)
                                {
                                    // Down at x=100 and moved to x=80: |80 − 100| = 20 ≥ 18, and
                                    // 80 < 100 passes true, a left swipe.
                                    OnSwipeDetected(_currentX < _touchDownX);
                                }
                            }

                            break;
                        case TouchPhase.Canceled:
                            // A cancel or lift of any finger, tracked or not, drops the current
                            // attempt.
                            ResetDetection();
                            break;
                        case TouchPhase.Ended:
                            ResetDetection();
                            break;
                        case TouchPhase.Stationary:
                            break;
                    }
                }

                yield return null;
            }
        }

        private IEnumerator DetectionDelayRoutine(float delayInSec)
        {
            _isInDetectionDelay = true;

            yield return new WaitForSeconds(delayInSec);

            _isInDetectionDelay = false;
        }

        private void OnSwipeDetected(bool leftDirection)
        {
            // Once the delay has run out the flag is false, so a drag reaching the threshold too
            // slowly sends no event, yet detection still resets and that finger's later moves are
            // ignored.
            if ((SwipeDetected != null) && _isInDetectionDelay)
            {
                SwipeDetected(leftDirection);
            }

            ResetDetection();
        }

        private void ResetDetection()
        {
            _isInDetectionDelay = false;
            _currentX = kVeryFarTouch;
            _touchDownX = kVeryFarTouch;
            _currentTouchId = kInvalidTouchId;
            StopDetectionDelayCoroutine();
        }
    }
}
