/*
 * Shows a scrolling window of leaderboard rows. UpdateLines sizes the row pool, clamps the
 * starting top index and applies it instantly, and later top-line changes move rows with a
 * 0.4-second tween. Visible rows are laid out from the first-line marker at fixed intervals. Rows
 * above the window are parked one interval above it, and rows below it just past the last visible
 * slot, faded out. Rows are spawned on demand and never removed, so they are reused.
 */
using System;
using System.Collections.Generic;
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary
{
	public class UIScrollViewLineLeaderboard : UIScrollViewLine 
	{
		public Vector3 lineInterval;
		public Transform firstLineMarker;
		private bool isInitUpdate;

		public UITweenAlpha baseTweenAlpha;

		public Transform lineRoot;
		public GameObject linePrefab;
		public List<UILeaderboardLineHelper> lines = new List<UILeaderboardLineHelper>();
		
		public UILeaderboardLineHelper myself;

		private int activeLineCount;

		protected Vector3 UpHideLocalPos
		{
			get { return firstLineMarker.localPosition - lineInterval; }
		}
		
		protected Vector3 DownHideLocalPos
		{
			get { return firstLineMarker.localPosition + lineInterval * displayCount; }
		}

		public override int TotalCount
		{
			get { return activeLineCount; }
		}
		
		void OnArrowUp()
		{
			SetValue(false, false);
		}
		
		void OnArrowDown()
		{
			SetValue(false, true);
		}
		
		public void UpdateLines(int focusIndex, int totalCount)
		{
			activeLineCount = totalCount;

			if (totalCount > lines.Count)
			{
				int needCount = totalCount - lines.Count;
				for (int i = 0; i < needCount; i++)
				{
					lines.Add(CreateLine());
				}
			}

			InitLines();

			// With 10 entries and 4 visible rows, a requested focus of 8 becomes 6 so the window
			// stays full; with fewer entries than visible rows the value goes negative, and the
			// next check turns it into 0.
			if (focusIndex > totalCount - displayCount)
			{
				focusIndex = totalCount - displayCount;
			}

			if (focusIndex < 0)
			{
				focusIndex = 0;
			}

			// Setting the cached index to -1 makes it differ from any valid index, and
			// isInitUpdate, set around the assignment, makes any row moves it triggers take zero
			// time.
			_topLineIndex = -1;

			isInitUpdate = true;
			TopLineIndex = focusIndex;
			isInitUpdate = false;
		}
		
		private float updateLineTime = 0.4f;
		
		private void InitLines()
		{
			for (int i = activeLineCount; i < lines.Count; i++)
			{
				lines[i].TweenOut(DownHideLocalPos, 0.0f);
			}

			bool showBar = false;

			for (int i = 0; i < activeLineCount; i++)
			{
				lines[i].SetBar(showBar);
				showBar = !showBar;
			}
		}

		private void UpdateLines()
		{
			for (int i = 0; i < activeLineCount; i++)
			{
				if (i < TopLineIndex || i >= TopLineIndex + displayCount)
				{
					lines[i].TweenOut(GetLineLocalPos(i), isInitUpdate ? 0.0f : updateLineTime);
				}
				else
				{
					lines[i].TweenIn(GetLineLocalPos(i), isInitUpdate ? 0.0f : updateLineTime);
				}
			}
		}

		protected override void OnLineChange()
		{
			UpdateLines();
			base.OnLineChange();
		}

		public UILeaderboardLineHelper CreateLine()
		{
			GameObject go = RecycleManager.Spawn(linePrefab);
			go.transform.parent = lineRoot;
			go.transform.localScale = Vector3.one;
			
			UILeaderboardLineHelper line = go.GetComponent<UILeaderboardLineHelper>();
			line.InitOnce();

			baseTweenAlpha.AddGameObject(go);
			
			return line;
		}
		
		private Vector3 GetLineLocalPos(int index)
		{
			if (index >= TopLineIndex + displayCount)
			{
				return DownHideLocalPos;
			}
			else if (index < TopLineIndex)
			{
				return UpHideLocalPos;
			}
			else
			{
				return firstLineMarker.localPosition + lineInterval * (index - TopLineIndex);
			}
		}
	}
}
