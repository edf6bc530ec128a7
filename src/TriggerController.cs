using UnityEngine;

using TelmeLor;
using TelmeLor.Complementary;

	/// <summary>
	/// Fires a single tunnel effect once, when the current target comes within range or moves past
	/// it along Z.
	/// </summary>
	public class TriggerController : MonoBehaviour
	{
		public float DistanceToTrigger;
		float _distanceToTarget;
		GameObject _target;
		bool _initialized;
		bool _triggered;
		[HideInInspector]
		public TriggerType Type;
		
		TunnelGeneratorGame _tunnelGenRef;
		
		[HideInInspector]
		public BloomWrapper _bloomRef = new BloomWrapper();
		[HideInInspector]
		public TunnelFogData _fogData = new TunnelFogData();
		[HideInInspector]
		public VignetteWrapper _vigRef = new VignetteWrapper();

		[HideInInspector]
		public bool GeneralParticleOn;
		[HideInInspector]
		public float NewDrawDistance;
		[HideInInspector]
		public float LerpSpeed;
		[HideInInspector]
		public float TimeToLerp;
		[HideInInspector]
		public AnimationCurve SpeedCurve;

		[HideInInspector]
		public Color CameraBackGroundColor;
		
		[HideInInspector]
		public float SoftClipCameraFadeDistance;
		
		
		public void Initialize(TunnelGeneratorGame genRef, GameObject target)
		{
			_initialized = true;
			_triggered = false;

			_tunnelGenRef = genRef;
		}
		

		void Update ()
		{
			if(!_initialized)
			{
				return;
			}

			// None and ExitPosition are markers only and never fire.
			if(Type == TriggerType.None || Type == TriggerType.ExitPosition )
			{
				return;
			}

			_distanceToTarget = (transform.position - _tunnelGenRef.GetCurrentTarget().transform.position).sqrMagnitude;

			if(_distanceToTarget <= DistanceToTrigger*DistanceToTrigger && !_triggered)
			{
				doAction();
				_triggered = true;
			}
			
			//safeguard to make sure game works
			if( _tunnelGenRef.GetCurrentTarget().transform.position.z > transform.position.z && !_triggered)
			{
				doAction();
				_triggered = true;
			}
		}

		private void doAction()
		{
			switch(Type)
			{
			case TriggerType.Bloom:
				_tunnelGenRef.SetTargetBloom(_bloomRef);
				break;
			case TriggerType.Fog:
				_tunnelGenRef.applyFog(_fogData);
				break;
			case TriggerType.Vignette:
				_tunnelGenRef.SetTargetVignette(_vigRef);
				break;
			case TriggerType.GeneralParticles:
				_tunnelGenRef.ActivateDeactivateGP(GeneralParticleOn);
				break;
			case TriggerType.DrawDistance:
				_tunnelGenRef.SetTargetArtCameraDD(NewDrawDistance, TimeToLerp, SpeedCurve, LerpSpeed);
				break;
			case TriggerType.PositionalAudioInit:
				break;
			case TriggerType.CameraBackGroundColor:
				_tunnelGenRef.SetTargetCameraBackgroundColor(CameraBackGroundColor);
				break;
			case TriggerType.SoftClipFadeDistance:
				// Passes the reciprocal of the distance. A value of 0 gives infinity.
				_tunnelGenRef.SetTargetSoftClipFade(1/SoftClipCameraFadeDistance);
				break;
			case TriggerType.CameraLookPosition:
				break;
			// Every other type, such as the disc, tunnel and dragon types, is handled as a tunnel
			// state change.
			default:
				_tunnelGenRef.DoStateChange(Type);
				break;
			}
		}
		
		
		public enum TriggerType
		{
			DiscStart = 0,
			DiscStop = 1,
			TunnelOpening = 2,
			TunnelClosing = 3,
			DragonSpawn = 4,
			Bloom = 5,
			Fog = 6,
			Vignette = 7,
			GeneralParticles = 8,
			DrawDistance = 9,
			PositionalAudioInit = 10,
			ExitPosition = 11,
			CameraBackGroundColor = 12,
			SoftClipFadeDistance = 13,
			CameraLookPosition = 14,
			None = 15
		};
	}
