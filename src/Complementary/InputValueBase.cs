/*
 * Base for continuous input values. The typed getters default to 0 and Vector2.zero, and
 * GetValue<T> casts the boxed result of the protected GetValue, which subclasses may override
 * along with Update, Reset and OnPause.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public class InputValueBase
	{
        protected bool _isInPause = false;

        public InputValueBase() { }

		public T GetValue<T>() {
			return (T)GetValue();
		}

        public virtual float GetValueFloat() {
            return 0.0f;
        }

        public virtual Vector2 GetValueVector2() {
            return Vector2.zero;
        }

        protected virtual object GetValue() {
			return null;
		}

        public virtual void Update(float deltaTime) { }

        public virtual void Reset() { }

        /// <summary>
        /// OnPause runs only on a real change of the flag; subclasses read _isInPause to decide
        /// what to skip.
        /// </summary>
        public virtual void Pause(bool isPause) {
            if (_isInPause != isPause) {
                _isInPause = isPause;
                OnPause();
            }
        }

        public virtual void OnPause() { }
    }

	public class InputValueBase<T> : InputValueBase
	{
		public InputValueBase() { }

		protected override object GetValue() {
			return (object)default(T);
		}
	}
}
