/*
 * Component on a spawned current sphere that holds its CurrentData. SetCurrentData starts a timer
 * for data.survivalTime that fades the material's alpha as the timer's Rate rises, then asks
 * CurrentGenerator to destroy the object. CurrentData carries the force direction, the lifetime
 * and the boost charge amount.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
public class CurrentObject : MonoBehaviourBase
{
	public CurrentData data;
	
	public bool IsUsed;
	
	private GeneralTimer timer = new GeneralTimer();
	
	public override void InitOnce()
	{
		if (!base.isInitOnceDone)
		{
			
		}
		
		base.InitOnce();
	}
	
	public override void Init()
	{
		base.Init();
	}
	
	public override void Cleanup()
	{
		timer.Reset();
		
		base.Cleanup();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		IsUsed = false;
		
		base.Start();
	}
	
	protected virtual void Update()
	{
		
	}
	
	public void SetCurrentData(CurrentData data)
	{
		this.data = data;
		
		timer.Start(data.survivalTime, (obj) => {
			// Going through the generator also removes this object from currentObjList, not just
			// its GameObject.
			CurrentGenerator.Instance.DestroyCurrent(this);
		}, 
		(obj_2) => {
			// Alpha is 1 minus Rate, so Rate 0.25 gives alpha 0.75.
			this.renderer.material.color = this.renderer.material.color.WithAlpha(1 - obj_2.Rate);
		});
	}
}

public class CurrentData
{
	public Vector3 forceDirection;
	
	public float survivalTime;
	
	public int boostChargeAmount = 1;
}
}
