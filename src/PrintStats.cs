/*
 * Debug overlay that draws an IMGUI window listing memory figures read from ProfileStats on every
 * GUI pass. OnGUI draws the window while isShowWindow is true. ProfileStatsGUI fills a reused
 * StringBuilder, shows it as one label, then empties it.
 */
using UnityEngine;

public class PrintStats : TelmeLor.MonoBehaviourBase
{
	#region -Private Fields-
	private System.Text.StringBuilder memoryInfo;

	private Rect windowRect = new Rect(200, 20, 600, 400);
	private bool isShowWindow = true;
	#endregion
	protected override void Start()
	{
		memoryInfo = new System.Text.StringBuilder();
	}
	
	private void OnGUI()
	{
		if(isShowWindow)
		{
			// Storing the returned rect keeps the window size GUILayout computes from one frame to
			// the next.
			windowRect = GUILayout.Window(0, windowRect, ProfileStatsGUI, "ProfileStats");
		}
	}
	
	private void ProfileStatsGUI(int windowID)
	{
		GUILayout.BeginVertical("Box");
		
		// Byte counts are divided by 1048576 (1024 x 1024) to give megabytes, so 52428800 bytes
		// shows as 50.00 MB. The system and graphics sizes are printed as given, already in MB.
		memoryInfo
			.Append("System Memory : " + ProfileStats.SystemMemorySize.ToString() + " MB").AppendLine()
			.Append("Graphics Memory : " + ProfileStats.GraphicsMemorySize.ToString() + " MB").AppendLine().AppendLine()
			.Append("Total Reserved : " + (ProfileStats.TotalReservedMemory / 1048576f).ToString("0.00") + " MB").AppendLine()
			.Append("Total Unused : " + (ProfileStats.TotalUnusedReservedMemory / 1048576f).ToString("0.00") + " MB").AppendLine().AppendLine()
			.Append("Unity : ").AppendLine()
			.Append("\t\tUsed Heap : " + (ProfileStats.UsedHeapSize / 1048576f).ToString("0.00") + " MB").AppendLine().AppendLine()
			.Append("Mono : ").AppendLine()
			.Append("\t\tUsed Heap : " + (ProfileStats.TotalGCMemory / 1048576f).ToString("0.00") + " MB").AppendLine()
			.Append("\t\tAllocated Heap : " + (ProfileStats.MonoHeapSize / 1048576f).ToString("0.00") + " MB").AppendLine()
			;

		GUILayout.Label(memoryInfo.ToString());
		GUILayout.EndVertical();
		
		// Emptying the builder after display stops the next pass from appending a second copy of
		// the text.
		memoryInfo.Remove(0, memoryInfo.Length);
	}
}
