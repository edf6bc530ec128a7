/*
 * Moves its object along world +Z by speed units per second, scaled by Time.deltaTime; speed 2
 * moves it 2 units each second at any frame rate.
 */
using UnityEngine;

namespace TelmeLor.Complementary.Test
{
public class DiscMoveTest : MonoBehaviourBase
{
	public float speed;	
	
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
		base.Cleanup();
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
		transform.position += Vector3.forward * speed * Time.deltaTime;
	}
}
}
