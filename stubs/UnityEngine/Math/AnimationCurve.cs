// Stand-in for the Unity engine's AnimationCurve: Evaluate (what the game calls) and the keys to build one.
namespace UnityEngine
{
	public class AnimationCurve
	{
		Keyframe[] _keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])_keys.Clone(); }
			set
			{
				_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				System.Array.Sort(_keys, (p, q) => p.time.CompareTo(q.time));
			}
		}

		// Hermite between the two keys around time; before the first or after the last key, that key's value.
		public float Evaluate(float time)
		{
			int n = _keys.Length;
			if (n == 0)
				return 0f;
			if (time <= _keys[0].time)
				return _keys[0].value;
			if (time >= _keys[n - 1].time)
				return _keys[n - 1].value;
			int i = 0;
			while (time > _keys[i + 1].time)
				i++;
			Keyframe k0 = _keys[i], k1 = _keys[i + 1];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}
	}
}
