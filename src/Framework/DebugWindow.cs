/*
 * Draws an on-screen debug window with Unity's immediate-mode GUI. The window shows an FPS
 * readout, a row of tab labels, and one panel: either a scrolling, color-coded list of
 * DebugConsole messages or a block of MemoryStats figures. InitOnce starts a coroutine that
 * refreshes the shared sFPS string and fpsColor every half second, and OnGUI reads them.
 * SetWindowVisible gates both drawing and the ScrollByStep methods. The console keeps following
 * the newest message until a scroll moves it off the bottom, and GUI color changes are wrapped in
 * pushes and pops on a shared stack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Text;
using TelmeLor.Framework;

namespace TelmeLor.Framework
{
	public class DebugWindow : SingletonMonoBase<DebugWindow>
	{
		public UniButtonCode[] showButtons = new UniButtonCode[]{UniButtonCode.L1, UniButtonCode.DPadLeft};
		public UniButtonCode stepUpButton = UniButtonCode.DPadUp;
		public UniButtonCode stepDownButton = UniButtonCode.DPadDown;
		public UniButtonCode stepLeftButton = UniButtonCode.DPadLeft;
		public UniButtonCode stepRightButton = UniButtonCode.DPadRight;
		public UniButtonCode cleanButton = UniButtonCode.Square;
		public UniButtonCode switchLeftButton = UniButtonCode.L1;
		public UniButtonCode switchRightButton = UniButtonCode.R1;
		
		/// <summary>
		/// Selects which panel DebugWindowGUI draws: 0 is the console and 1 is memory stats. Any
		/// other value draws the tab row with no panel under it.
		/// </summary>
		private int tabIndex;
		private int totalTabs = 2;
		private bool isShowWindow = false;
		
		/// <summary>
		/// GUILayout.Window returns this rect every frame and it is stored back here, so a drag
		/// through GUI.DragWindow persists to the next frame.
		/// </summary>
		Rect windowRect = new Rect(20f, 20f, 600f, 400f);
		/// <summary>
		/// Lets color changes nest. Each SaveGUIColor must be matched by one LoadGUIColor within
		/// the same GUI call, or a later Pop restores the wrong color or finds the stack empty.
		/// </summary>
		Stack<Color> prevGuiColorStack = new Stack<Color>();
		
		// Vars for Debug Console
		#region Debug Console Vars
		Vector2 debugConsoleScrollPos = new Vector2(float.MaxValue, float.MaxValue);
		/// <summary>
		/// Each console row takes messageHeight plus messageHeightOffset, which comes from the box
		/// margin. That is 21 units per row, the unit used by ScrollByStepY and by the
		/// scroll-height formula.
		/// </summary>
		float messageHeight = 20f;
		int messageHeightOffset = 1;
		/// <summary>
		/// Height of the visible scroll area, measured in DebugConsoleGUI from the layout positions
		/// just above and just below the scroll view.
		/// </summary>
		float messageTotalHeight = 0f;
		/// <summary>
		/// Largest vertical scroll offset: the content height minus the visible height.
		/// </summary>
		float scrollTotalHeight = 0f;
		/// <summary>
		/// While true, DebugConsoleGUI pins the scroll position to scrollTotalHeight each frame, so
		/// new messages stay in view.
		/// </summary>
		bool isScrollAtEnd = true;
		/// <summary>
		/// Reset whenever the window opens. The first scroll-position change seen after that does
		/// not switch off following the newest message.
		/// </summary>
		bool isFirstTimeDetectScroll = true;
		#endregion
		
		// Vars for FPS
		#region Performance Stats Vars
		Rect fpsRect = new Rect(10f, 10f, 100f, 20f);
		public Color fpsColor = Color.white;
		public string sFPS = string.Empty;
		
		float frequency = 0.5f; // The update frequency of the fps
		int nbDecimal = 1; // How many decimal do you want to display
		float accum = 0f; // FPS accumulated over the interval
		int frames = 0; // Frames drawn over the interval
		#endregion
		
		// Vars for Memory Stats
		#region Memory Stats Vars
		StringBuilder memoryInfo = new StringBuilder();
		#endregion
		
		/// <summary>
		/// The base flag isInitOnceDone guards the coroutine start and the MemoryStats setup, so a
		/// repeated call does not start a second FPS loop. base.InitOnce runs afterwards in every
		/// case.
		/// </summary>
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				StartCoroutine(FPS());
				MemoryStats.Instance.InitOnce();
			}
			
			base.InitOnce();
		}
		
		void Update()
		{
		}
		
		IEnumerator FPS()
		{
			while (true)
			{
				float fps = accum / frames;
				sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
				
				fpsColor = fps >= 30  ? Color.green : (fps > 10 ? Color.red : Color.yellow);
				
				accum = 0;
				frames = 0;
				
				// Each pass formats the FPS text with nbDecimal decimals, clamped to 0–10, then
				// zeroes the counters and waits frequency seconds (0.5) before the next sample.
				yield return new WaitForSeconds(frequency);
			}
		}
		
		/// <summary>
		/// Acts only when the visibility actually changes. Opening the window re-arms
		/// isFirstTimeDetectScroll, so the console starts pinned to the newest message.
		/// </summary>
		public void SetWindowVisible(bool isShow)
		{
			if(isShow != isShowWindow)
			{
				isShowWindow = isShow;
				
				if(isShow)
				{
					isFirstTimeDetectScroll = true;
				}
				else
				{
				}
			}
		}
		
		/// <summary>
		/// Moves by whole rows. For example, step -2 shifts y by -42 (2 × 21) and turns off
		/// end-following. A positive step does not turn following back on; only reaching the bottom
		/// in DebugConsoleGUI does.
		/// </summary>
		public void ScrollByStepY(int step)
		{
			if(isShowWindow)
			{
				if(step < 0)
					isScrollAtEnd = false;
				
				debugConsoleScrollPos.y += (messageHeight + messageHeightOffset) * step;
			}
		}
		
		/// <summary>
		/// Moves horizontally by step raw units, not by rows. Like the vertical scroll, it is
		/// ignored while the window is hidden.
		/// </summary>
		public void ScrollByStepX(int step)
		{
			if(isShowWindow)
			{
				debugConsoleScrollPos.x += step;
			}
		}
		
		void OnGUI()
		{
			if(isShowWindow)
			{
				// Window id 0 identifies this window to the GUI system, and DebugWindowGUI draws
				// its contents.
				windowRect = GUILayout.Window(0, windowRect, DebugWindowGUI, "Debug Window");
			}
			else
			{
			}
		}
		
		void DebugWindowGUI(int windowID)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			PerformanceStatsGUI();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			
			// Tabs
			SaveGUIColor();
			
			// Gray is the default tab color. DrawTab raises only the selected tab to white and
			// then restores gray for the next tab.
			GUI.color = Color.gray;
			
			DrawTab(0, "Debug Console");
			DrawTab(1, "Memory Stats");
			
			LoadGUIColor();
			
			GUILayout.EndHorizontal();
			
			switch(tabIndex)
			{
				case 0:
					DebugConsoleGUI();
					break;
				case 1:
					MemoryStatsGUI();
					break;
			}
			
			// Called last, so the controls drawn above get input first and the remaining window
			// area acts as a drag handle.
			GUI.DragWindow();
		}
		
		void DrawTab(int index, string name)
		{
			SaveGUIColor();
			if(tabIndex == index)
				GUI.color = Color.white;
			GUILayout.Box(name);
			LoadGUIColor();
		}
		
		void DebugConsoleGUI()
		{
			GUILayout.BeginHorizontal();
			GUILayout.EndHorizontal();
			// An empty horizontal group gives a layout rect whose y marks the top of the scroll
			// view. A matching group after EndScrollView marks the bottom.
			float minHeight = GUILayoutUtility.GetLastRect().y;
			
			float prevScrollPos = debugConsoleScrollPos.y;
			debugConsoleScrollPos = GUILayout.BeginScrollView(debugConsoleScrollPos);
				
				// Update after the first run
				if(scrollTotalHeight > 0)
				{
					if(prevScrollPos != debugConsoleScrollPos.y)
					{
						// Update whether the scroll is at end
						isScrollAtEnd = debugConsoleScrollPos.y >= scrollTotalHeight - 0.1f;
						
						if(!isScrollAtEnd && isFirstTimeDetectScroll)
						{
							isFirstTimeDetectScroll = false;
							isScrollAtEnd = true;
						}
					}
				}
				
				GUIStyle messageStyle = new GUIStyle("Box");
				messageStyle.margin = new RectOffset(messageHeightOffset, messageHeightOffset, messageHeightOffset, messageHeightOffset);
				messageStyle.padding = new RectOffset(5, 5, 0, 0);
				messageStyle.alignment = TextAnchor.MiddleLeft;
				
				SaveGUIColor();
				
				// Loop through messages
				foreach(DebugMessage message in DebugConsole.messageQueue)
				{
					switch(message.level)
					{
						case DebugMessageLevel.NORMAL:
							GUI.color = Color.white;
							break;
						case DebugMessageLevel.WARNING:
							GUI.color = Color.yellow;
							break;
						case DebugMessageLevel.ERROR:
							GUI.color = Color.red;
							break;
					}
					
					GUILayout.Label(message.message, messageStyle, GUILayout.Height(messageHeight));
				}
				
				LoadGUIColor();
			GUILayout.EndScrollView();
			
			GUILayout.BeginHorizontal();
			GUILayout.EndHorizontal();
			float maxHeight = GUILayoutUtility.GetLastRect().y;
			
			// Only a positive difference is kept, so a pass where the two marker rects coincide
			// leaves the last good height in place.
			if(maxHeight - minHeight > 0)
				messageTotalHeight = maxHeight - minHeight;
			
			// Update scroll total height
			int totalMessageCount = DebugConsole.messageQueue.Count;
			// Example: 50 messages in a 300-high view give 50 × 21 + 1 − 300 = 751. The extra
			// messageHeightOffset accounts for the margin after the last row.
			scrollTotalHeight = (float)totalMessageCount * ((float)messageHeight + (float)messageHeightOffset) + (float)messageHeightOffset - messageTotalHeight;
			
			if(isScrollAtEnd)
			{
				debugConsoleScrollPos.y = scrollTotalHeight;
			}
        }
		
		/// <summary>
		/// Rebuilds the whole text on every GUI call from fresh MemoryStats values, each memory
		/// figure labeled in MB. The builder is emptied after the label is drawn, so the next call
		/// starts from nothing rather than appending to old text.
		/// </summary>
		void MemoryStatsGUI()
		{
			GUILayout.BeginVertical("Box");
			
			memoryInfo.AppendLine().
						Append("Available User Memory : " + MemoryStats.GetAvailableUserMemory().ToString() + " MB").AppendLine().
						Append("Total User Memory : " + MemoryStats.GetTotalUserMemory().ToString() + " MB").AppendLine().
						Append("CurrentInuseSize : " + MemoryStats.GetCurrentInuseSize().ToString() + " MB").AppendLine().
						Append("CurrentSystemSize : " + MemoryStats.GetCurrentSystemSize().ToString() + " MB").AppendLine().
						Append("MaxSystemSize : " + MemoryStats.GetMaxSystemSize().ToString() + " MB").AppendLine().
						Append("Max VRAM : " + MemoryStats.GetMaxVideoMemory().ToString() + " MB").AppendLine().
						Append("Free VRAM : " + MemoryStats.GetFreeVideoMemory().ToString() + " MB").AppendLine().
						Append("Textures : " + MemoryStats.GetUsedTexturesCount().ToString() + " - " + MemoryStats.GetUsedTexturesMemory().ToString() + " MB").AppendLine().
						Append("Number of Scene Objects : " + MemoryStats.GetNumberOfSceneObjects().ToString()).AppendLine().
						Append("Number of Renderers : " + MemoryStats.GetNumberOfActiveRenderers().ToString()).AppendLine().
						Append("Number of Materials : " + MemoryStats.GetNumberOfUniqueMaterials().ToString()).AppendLine().
						Append("Number of Scene Materials : " + MemoryStats.GetNumberOfMaterials().ToString()).AppendLine();
			
			GUILayout.Label(memoryInfo.ToString());
			
			GUILayout.EndVertical();
			
			memoryInfo.Remove(0, memoryInfo.Length);
		}
		
		void PerformanceStatsGUI()
		{
			SaveGUIColor();
			
			GUI.color = fpsColor;
			// Drawn at the fixed fpsRect position with the color chosen by the FPS coroutine. The
			// outer color is then restored.
			GUI.Box(fpsRect, sFPS + " FPS");
			
			LoadGUIColor();
		}
		
		//============================
		// MISC
		//============================
		void SaveGUIColor()
		{
			prevGuiColorStack.Push(GUI.color);
		}
		
		void LoadGUIColor()
		{
			GUI.color = prevGuiColorStack.Pop();
		}
	}
}
