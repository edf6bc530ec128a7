using UnityEngine;
using TelmeLor;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// Eases the object's speed toward targetSpeed and moves it forward every frame.
    /// </summary>
    public class LocalEffectsRootController : MonoBehaviour
    {
        float moveSpeed;
        public float targetSpeed;
        private float accelFactor = 8.0f; //a measure for how smooth the acceleration (rampup/rampdn) of the moving root will be

        public LocalEffectsRootController()
        {
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            UpdateSpeedAndPosition();
        }

        void UpdateSpeedAndPosition()
        {
            float delta = 1.0f * Time.deltaTime;

            // The gap closes by 8 times its size per second, for example at 60 fps with target 10
            // from 0, the speed is about 1.33 after the first frame.
            float accel = (targetSpeed - moveSpeed) * accelFactor;
            moveSpeed += accel * delta;
            transform.Translate(transform.forward * moveSpeed * delta);
        }

        public void SetTargetSpeed(float speed)
        {
            targetSpeed = speed;
        }

    }
}
