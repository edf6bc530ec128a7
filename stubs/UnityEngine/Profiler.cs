// Stand-in for the Unity engine's Profiler (UnityEngine.Profiler in Unity 4): memory figures from the .NET garbage collector and the process.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Profiler
	{
		public static uint usedHeapSize { get { return GetMonoUsedSize(); } }

		static uint Clamp(long bytes)
		{
			return (uint)Math.Min(Math.Max(bytes, 0L), uint.MaxValue);
		}

		public static uint GetMonoUsedSize()
		{
			return Clamp(GC.GetTotalMemory(false));
		}

		public static uint GetMonoHeapSize()
		{
			return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes);
		}

		public static uint GetTotalAllocatedMemory()
		{
			return GetMonoUsedSize();
		}

		public static uint GetTotalReservedMemory()
		{
			using (Process p = Process.GetCurrentProcess())
				return Clamp(p.WorkingSet64);
		}

		public static uint GetTotalUnusedReservedMemory()
		{
			return Clamp((long)GetTotalReservedMemory() - GetTotalAllocatedMemory());
		}
	}
}
