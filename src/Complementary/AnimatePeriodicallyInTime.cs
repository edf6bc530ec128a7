using UnityEngine;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Plays this object's animation again and again, waiting a random time between minInterval and
	/// maxInterval seconds before each play, and calls playCallback at every play.
	/// </summary>
	public class AnimatePeriodicallyInTime : MonoBehaviour
	{
		public float minInterval = 2f;
		public float maxInterval = 5f;

		public System.Action playCallback;

		float waitTime;

		void Start()
		{
			waitTime = Random.Range(minInterval, maxInterval);
		}

		void Update()
		{
			waitTime -= Time.deltaTime;
			if (waitTime > 0f)
				return;

			waitTime += Random.Range(minInterval, maxInterval);
			if (animation != null)
				animation.Play();
			if (playCallback != null)
				playCallback();
		}
	}
}
