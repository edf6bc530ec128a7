/*
 * A singleton component that exposes system, graphics, profiler and garbage-collector memory
 * readings as static float properties. Each property reads its value fresh on every access, in the
 * units its source reports.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

public class ProfileStats : TelmeLor.SingletonMonoBase<ProfileStats>
{
	/// <summary>
	/// 0x100000 is 1,048,576 bytes, a divisor for turning byte counts into megabytes. None of the
	/// properties here applies it.
	/// </summary>
	public const int SIZE_MB = 0x100000;
	
	public static float SystemMemorySize { get { return (float)SystemInfo.systemMemorySize; } }
	public static float GraphicsMemorySize { get { return (float)SystemInfo.graphicsMemorySize; } }
	public static float TotalUnusedReservedMemory { get { return (float)Profiler.GetTotalUnusedReservedMemory(); } }
	public static float TotalReservedMemory { get { return (float)Profiler.GetTotalReservedMemory(); } }
	public static float TotalAllocatedMemory { get { return (float)Profiler.GetTotalAllocatedMemory(); } }
	/// <summary>
	/// Passing false returns the current managed-heap estimate without forcing a garbage collection
	/// first.
	/// </summary>
	public static float TotalGCMemory { get { return (float)GC.GetTotalMemory(false); } }
	public static float UsedHeapSize { get { return (float)Profiler.usedHeapSize; } }
	public static float MonoUsedSize { get { return (float)Profiler.GetMonoUsedSize(); } }
	public static float MonoHeapSize { get { return (float)Profiler.GetMonoHeapSize(); } }

	/// <summary>
	/// Adds no first-time setup of its own and relies entirely on the base InitOnce.
	/// </summary>
	public override void InitOnce()
	{
		if(!isInitOnceDone)
		{
		}
		
		base.InitOnce();
	}
}
