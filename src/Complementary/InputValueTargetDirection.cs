/*
 * Turns one finger on one half of the screen into a unit direction for the left or right side,
 * mirrored so each side points outward. With no finger tracked, Update registers a touch that has
 * just begun on this half. With one tracked, the finger's vertical offset from a floating center
 * becomes a ratio in [-1, 1], then an angle between -90 and 90 degrees, then the vector. The
 * center follows the finger past the usable range and is set on touch-down so the current
 * direction is kept. A touch that is no longer on screen, crosses the middle or meets a pause is
 * released, and the last direction stays.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;
using TelmeLor.Complementary;

namespace TelmeLor.Complementary
{
    public class InputValueTargetDirection : InputValueBase<Vector2>
    {
        private bool _isLeft;
        private Vector2 _currentDirection;
        private float _currentUnifiedAngle;
        private TouchEventDispatcher _touchDispatcher;
        private bool _isOnTouchControl;
        private int _fingerID;
        private HashSet<int> fingerRegisterSet = new HashSet<int>();

        private Vector2 _screenCenter;
        private float _screenOffsetHeight;
		private float _baseAngle;
		private float _touchXMin;
		private float _touchXMax;
		private float _touchRangeFactor;
		private float _touchRangeFactorMin = 0.4f;
		private float _touchRangeFactorMax = 0.7f;
		private float _unifiedTouchAngle;
        private float _touchControlSpeed = 2f;
        private float _touchControlMin = 8f;
        private float _touchControlMax = 16f;

        private Vector2 _startVector;
		private float _radius = 1.0f;
		private float _radiusMin;
		private float _radiusMax;
        private float _radiusRatioMin = 0.55f;
        private float _radiusRatioMax = 0.7f;
        private float _defaultPPi = 326f;
        private float _diffFactor = 0.01f;
        private float _diffFactorMin = 0.008f;
        private float _diffFactorMax = 0.015f;
        private float _stickControlDeadZone = 0.1f;
        private float _stickControlSpeed = 20f;
        private float _lazyZoneAngle = 40.0f;
        private float _stickControlMin = 10f;
        private float _stickControlMax = 45f;

        private float TouchRangeMin {
            get { return _screenOffsetHeight + SingletonMonoBase<MainController>.Instance.gameScreenHeight * (0.5f - _touchRangeFactor * 0.5f); }
        }

        private float TouchRangeMax {
            get { return _screenOffsetHeight + SingletonMonoBase<MainController>.Instance.gameScreenHeight * (0.5f + _touchRangeFactor * 0.5f); }
        }


		private float _touchControlCenterY;
		private float _availableTouchRadiusY;
		private float _touchUseRatioY = 0.25f;
		private float _touchUseRatioYMin = 0.6f;
		private float _touchUseRatioYMax = 0.15f;
		private float _mapCurveRatio = 0.5f;
		private float _mapCurveRatioMin = 0.8f;
		private float _mapCurveRatioMax = 0.1f;

		Vector2 prevPos = Vector2.zero;

        private bool useTouch = true;

        /// <summary>
        /// Screen geometry is read once here from Screen and MainController, so MainController must
        /// already exist. The direction starts pointing outward: (-1, 0) on the left, (1, 0) on the
        /// right.
        /// </summary>
        public InputValueTargetDirection(bool isLeft) {
            _isLeft = isLeft;
            _currentDirection = _isLeft ? -Vector2.right : Vector2.right;
            _currentUnifiedAngle = 0.0f;

            if (useTouch) {
            }

            _isOnTouchControl = false;

            _screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            _screenOffsetHeight = (Screen.height - SingletonMonoBase<MainController>.Instance.gameScreenHeight) * 0.5f; 
            _touchXMin = SingletonMonoBase<MainController>.Instance.gameScreenWidth * 0.5f * 0.2f;
            _touchXMax = SingletonMonoBase<MainController>.Instance.gameScreenWidth * 0.5f * 0.7f;
            _radiusMin = _radiusRatioMin * SingletonMonoBase<MainController>.Instance.gameScreenHeight * 0.5f;
            _radiusMax = _radiusRatioMax * SingletonMonoBase<MainController>.Instance.gameScreenHeight * 0.5f;
            _availableTouchRadiusY = SingletonMonoBase<MainController>.Instance.gameScreenHeight * 0.5f;
        }

		protected override object GetValue() {
			return _currentDirection;
		}

        public override Vector2 GetValueVector2() {
            return _currentDirection;
        }

        public override void Update(float deltaTime) {
            // While paused nothing is read, new touches included, so a finger that began during
            // the pause is never registered.
            if (_isInPause) return;

            if (_isOnTouchControl) {
                _touchControlSpeed = (SingletonBase<UserSettings>.Instance.controlSettings.sensitivity * (_touchControlMax - _touchControlMin) + _touchControlMin);
				
				UniTouch touch = UniInput.GetTouchFromFingerId(_fingerID);

                Vector2 currentPos = touch.position;
                Vector2 moveDir = currentPos - prevPos;
				prevPos = currentPos;


                if (touch.IsOnScreen && IsOnCorrectSide(touch.position.x)) {
                    // Higher sensitivity shrinks the travel. On a 1000-pixel-high game screen,
                    // sensitivity 0 gives 0.6 × 500 = 300 pixels from center to either end, and
                    // sensitivity 1 gives 75.
                    _touchUseRatioY = Mathf.Lerp(_touchUseRatioYMin, _touchUseRatioYMax, SingletonBase<UserSettings>.Instance.controlSettings.sensitivity);
                    _mapCurveRatio = Mathf.Lerp(_mapCurveRatioMin, _mapCurveRatioMax, SingletonBase<UserSettings>.Instance.controlSettings.sensitivity);

                    Vector3 touchPosLocal = (Vector3)touch.position;
                    touchPosLocal.y -= _touchControlCenterY;

                    // A finger above the center gives a negative ratio; e.g. with 300 pixels of
                    // travel, 150 pixels above gives -0.5.
                    float yRatio = -touchPosLocal.y / (_availableTouchRadiusY * _touchUseRatioY);
                    // Past either end, the center is dragged along so the finger sits exactly at
                    // ratio 1 or -1. Moving back then responds at once instead of first retracing
                    // the overshoot.
                    if (yRatio >= 1.0f) {
                        _touchControlCenterY = touch.position.y + _availableTouchRadiusY * _touchUseRatioY;
                    } else if (yRatio <= -1.0f) {
                        _touchControlCenterY = touch.position.y - _availableTouchRadiusY * _touchUseRatioY;
                    }

					yRatio = Mathf.Clamp(yRatio, -1.0f, 1.0f);

					// The ratio becomes an angle running from 90 degrees at -1 through 0 to -90 at
					// 1, so a finger above the center points the direction upward.
					float touchAngle = YRatio2Angle(yRatio);
					_unifiedTouchAngle = touchAngle;
					
					touchAngle = _unifiedTouchAngle * Mathf.Deg2Rad;
					// Cosine is never negative in this angle range, so the left handler flips x to
					// point leftward.
					_currentDirection = new Vector2((float)Mathf.Cos(touchAngle), (float)Mathf.Sin(touchAngle));
					if ((_isLeft && _currentDirection.x > 0.0f) || (!_isLeft && _currentDirection.x < 0.0f)) {
						_currentDirection.x = -_currentDirection.x;
					}
				} else {
					UnregisterFinger();
				}
                
            } else {
                for (int i = 0; i < UniInput.TouchCount; ++i) {
                    UniTouch touch = UniInput.Touches.buffer[i];

                    // Only touches in their first frame qualify, so a finger that crossed over
                    // from the other half is not picked up until it is lifted and placed again.
                    // The scan stops at the first finger that registers.
                    if (!fingerRegisterSet.Contains(touch.fingerId) && DetectFirstTouch(touch)) {
                        break;
                    }
                }
            }

            base.Update(deltaTime);
        }

		public override void Reset() {
			_currentDirection = _isLeft ? -Vector2.right : Vector2.right;
			_currentUnifiedAngle = 0.0f;

            base.Reset();
		}

		/// <summary>
		/// Blends a linear map with 10 percent of an arccosine curve; e.g. -0.5 gives Lerp(45, 30,
		/// 0.1) = 43.5 degrees. The result is odd-symmetric, which FindYRatioFromAngle relies on.
		/// </summary>
		private float YRatio2Angle(float yRatio) {
			float curvedAngle = Mathf.Acos(yRatio) * Mathf.Rad2Deg - 90.0f;
			float lineAngle = yRatio * -90.0f;
			return Mathf.Lerp(lineAngle, curvedAngle, 0.1f);
		}
		
		/// <summary>
		/// Approximate inverse of YRatio2Angle. Negative angles use the odd symmetry, and positive
		/// ones are searched within ratios -1 to 0. The first guess is -angle/90: for 45 that is
		/// -0.5, which maps to 43.5, so the second pass gives about -0.516. Zero iterations return
		/// 0.
		/// </summary>
		private float FindYRatioFromAngle(float angle, int iterationNum) {
			if (angle < 0.0f) {
				return -FindYRatioFromAngle(-angle, iterationNum);
			}

			float lowerBoundYRatio = -1.0f;
			float lowerBoundAngle = 0.0f;
			float higherBoundAngle = 90.0f;
			float higherBoundYRatio = 0.0f;
			float tValue = 0.0f;
			float value = 0.0f;
			for (int i = 0; i < iterationNum; ++i) {
				tValue = 1 - (angle - higherBoundYRatio) / (higherBoundAngle - higherBoundYRatio);
				value = Mathf.Lerp(lowerBoundYRatio, lowerBoundAngle, tValue);
				if (YRatio2Angle(value) == angle)
					break;
				else if (YRatio2Angle(value) > angle) {
					higherBoundAngle = YRatio2Angle(value);
					lowerBoundYRatio = value;
				} else {
					higherBoundYRatio = YRatio2Angle(value);
					lowerBoundAngle = value;
				}
			}
			return value;
		}

        private bool DetectFirstTouch(UniTouch touch) {
            if (touch.phase != TouchPhase.Began) {
                return false;
            }

            if (IsOnCorrectSide(touch.position.x)) {
                RegisterFinger(touch.fingerId);

                _startVector = (touch.position - _screenCenter).normalized;
 

				prevPos = touch.position;

				// The current direction's angle is wrapped into -90 to 270 and clamped to this
				// side's half: 90 to 270 on the left, -90 to 90 on the right. For example, the
				// left start direction gives 180.
				_baseAngle = Mathf.Repeat((Mathf.Atan2(_currentDirection.y, _currentDirection.x) * Mathf.Rad2Deg) + 90.0f, 360.0f) - 90.0f;
				
				if (_isLeft) {
					if (_baseAngle < 0f) {
						_baseAngle = 270f;
					} else if (_baseAngle >= 0f && _baseAngle < 90f) {
						_baseAngle = 90f;
					}
				} else if (!_isLeft) {
					if (_baseAngle > 90.0f && _baseAngle <= 180f) {
						_baseAngle = 90f;
					} else if (_baseAngle > 180f) {
						_baseAngle = -90f;
					}
				} 

				// Mirroring the left angle as 180 minus it puts both sides in -90 to 90, so (-1,
				// 0) gives 0.
				float baseBaseAngle = _baseAngle;
				if (_isLeft) {
					baseBaseAngle = 180 - _baseAngle;
				}

				// The center is placed so the touch-down point already maps to the current
				// direction, avoiding a jump; with only two search passes the match is
				// approximate.
				_touchControlCenterY = touch.position.y - (FindYRatioFromAngle(-baseBaseAngle, 2)) * _availableTouchRadiusY * _touchUseRatioY;


                return true;
            }

            return false;
        }

		private float getAngle() {
			float _baseAngle = Mathf.Repeat((Mathf.Atan2(_currentDirection.y, _currentDirection.x) * Mathf.Rad2Deg) + 90.0f, 360.0f) - 90.0f;
			if (_isLeft) {
				if (_baseAngle < 0f) {
					_baseAngle = 270f;
				} else if (_baseAngle >= 0f && _baseAngle < 90f) {
					_baseAngle = 90f;
				}
			} else if (!_isLeft) {
				if (_baseAngle > 90.0f && _baseAngle <= 180f) {
					_baseAngle = 90f;
				} else if (_baseAngle > 180f) {
					_baseAngle = -90f;
				}
			} 

			return _baseAngle;
		}

        private bool IsOnCorrectSide(float touchX) {
            float diffX = touchX - Screen.width * 0.5f;
            return (_isLeft && diffX < 0.0f) || (!_isLeft && diffX > 0.0f);
        }

        private void RegisterFinger(int fingerId) {
            _isOnTouchControl = true;
            _fingerID = fingerId;
            fingerRegisterSet.Add(fingerId);
        }

        private void UnregisterFinger() {
            if (_isOnTouchControl) {
                _isOnTouchControl = false;
                fingerRegisterSet.Remove(_fingerID);
            }
        }

        public override void OnPause() {
            if (_isInPause) {
                UnregisterFinger();
            }
        }

        private float minDeltaX;
        private float maxDeltaX;
        private float minDeltaY; 
        private float maxDeltaY;

    }
}
