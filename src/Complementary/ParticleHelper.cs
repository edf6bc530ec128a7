/*
 * Drives every ParticleSystem under its object as a group. InitOnce gathers the systems and
 * creates a delay timer. Play starts them and sets isStarted; after that, Update polls every frame
 * and, once none is still playing, unregisters from the stage effects manager and despawns the
 * object through RecycleManager, unless noDespawnRegister is set. With independantPlay set, Update
 * skips that polling entirely, and Play(callback) also invokes callback when a one-unit timer
 * finishes.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
public class ParticleHelper : MonoBehaviourBase
{
	private bool isStarted;
	
	public ParticleSystem[] particleSystems;
	
	public GameObject[] spObjs;
	
	private GeneralTimer _delayTimer;
	
	private System.Action _callback;
	
	public bool independantPlay;
	
	public bool noDespawnRegister;
	
	public override void InitOnce()
	{
		if (!base.isInitOnceDone)
		{
			// This includes a ParticleSystem on this object itself; with none found, Update sees
			// nothing playing and despawns on the first frame after Play.
			particleSystems = GetComponentsInChildren<ParticleSystem>();
			
			_delayTimer = new GeneralTimer();
		}
		
		base.InitOnce();
	}
	
	public override void Init()
	{
		isStarted = false;
		
		base.Init();
	}
	
	public override void Cleanup()
	{
		isStarted = false;
		
		base.Cleanup();
	}
	
	protected override void OnDestroy()
	{
		particleSystems = null;
		
		base.OnDestroy();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected virtual void Update()
	{
		if (independantPlay)
		{
			return;
		}
		
		if (isStarted)
		{
			// flag ends true if any one system is still playing.
			bool flag = false;
			
			for (int i = 0; i < particleSystems.Length; i++)
			{
				flag |= particleSystems[i].isPlaying;
			}
			
			// With noDespawnRegister set, isStarted stays true, so this check repeats every frame.
			if (!flag && !noDespawnRegister)
			{
				isStarted = false;
				
				StageController.Instance.StageEffectsManager.UnregisterParticleSfx(this);
				
				RecycleManager.Despawn(this.gameObject);
			}
		}
	}
	
	public void Play()
	{
		for (int i = 0; i < particleSystems.Length; i++)
		{
			// Only this overload and Stop touch enableEmission, so Play turns emission back on
			// after Stop, while PlayIndependant and Play(callback) leave it as it is.
			particleSystems[i].enableEmission = true;
			
			particleSystems[i].Play();
		}
		
		isStarted = true;
	}
	
	public void PlayIndependant()
	{
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].Play();
		}
	}
	
	public void Play(System.Action callback)
	{
		for (int i = 0; i < particleSystems.Length; i++)
        {
			particleSystems[i].Play();
        }
		
		isStarted = true;
		
		_callback = callback;
		
		_delayTimer.Start(1, OnPlayEnd);
	}

	private void OnPlayEnd(GeneralTimer obj)
	{
		if (_callback != null)
		{
			_callback();
		}
	}
	
	public void Stop()
	{
		for (int i = 0; i < particleSystems.Length;  i++)
        {
			particleSystems[i].Stop();
			particleSystems[i].enableEmission = false;
        }
		
		isStarted = false;
	}
}
}
