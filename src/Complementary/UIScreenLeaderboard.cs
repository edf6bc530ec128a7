/*
 * Shows per-chapter leaderboards as tabs, with one focusIndex per chapter, in either a friends
 * view or a global view. Init picks the starting tab from the chapter's sortOrder and registers
 * OnLeaderboardRefresh on every challenge chapter's board. It also shows either the board or the
 * login button, depending on sign-in. After bring-in, a signed-in player's data is requested from
 * LeaderboardManager, and refresh callbacks for the focused chapter redraw the friend rows, the
 * global summaries or the player's own row. Update mirrors the manager's fetching state with a
 * loading animation and rechecks sign-in every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelmeLor.Framework;
using TelmeLor.Framework.Networking;

namespace TelmeLor.Complementary
{
	public class UIScreenLeaderboard : UIScreenTabBackgroundFade
	{
		public Texture2D globalTex;

		/// <summary>
		/// leaderboardNames, chapterNames and barTex are all indexed by focusIndex, whose range
		/// comes from TotalCount (leaderboardNames.Length), so the other arrays need at least as
		/// many entries.
		/// </summary>
		public string[] leaderboardNames;

		public string globalLeaderboardName;

		public string[] chapterNames;

		/// <summary>
		/// One helper per chapter: RefreshGlobal reads chapterNames[i] for each helper index.
		/// </summary>
		public UILeaderboardTextGroupHelper[] globalTextHelpers;

		public Texture2D[] barTex;

		public Renderer barRend;

		public TextMesh leaderboardNameText;

		string loadingAnimName = "loading";

		public UIScrollViewLineLeaderboard leaderboard;

		public UIButtonAuxArrow leftArrow;

		public UIButtonAuxArrow rightArrow;

		bool isWorld = false;

		public Renderer rankIconRend;

		public AnimatedTexture loadingTex;

		public Renderer loadingRend;

		bool isRequestSent = false;

		bool isCurrentBoardUpdating = false;

		/// <summary>
		/// Maximum number of friend rows shown.
		/// </summary>
		int maxLine = 120;

		UITextureFade barFade = new UITextureFade();

		/// <summary>
		/// Rows used only by DebugRefreshLeaderboard.
		/// </summary>
		class NPRankInfo
		{
			public string onlineId;
			public int rank;
			public int score;
		}

		/// <summary>
		/// Which public Init overload was used decides which opener OnBack notifies.
		/// </summary>
		bool isFromRetry;
		UIScreenChallengeRetry retryScreen;
		UIScreenChallengeMenu menuScreen;

		public GameObject leaderboardGroup;
		public GameObject loginButton;

		string commonMessage = "Unable to connect to the leaderboards. \n Please try again later";

		/// <summary>
		/// Cached sign-in state; Update reads it again every frame.
		/// </summary>
		bool isSignedIn = false;

		public UITweenAlpha globalTweenAlpha;
		public UITweenAlpha friendTweenAlpha;

		public UIButtonDirect friendButton;
		public UIButtonDirect globalButton;

		protected override int TotalCount
		{
			get
			{
				return leaderboardNames.Length;
			}
		}

		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				currentUIWidget = leaderboard;
				leaderboard.InitOnce();

				barFade.InitOnce(barRend.material, mixShader, 256, 64);
			}

			base.InitOnce();
		}

		public override void Init()
		{
			barFade.Init();
			// Every Init starts in the friends view.
			barFade.Set(barTex[focusIndex]);

			SetFriend();

			base.Init();
		}

		public void Init(string chapterName, UIScreenChallengeRetry retryScreen)
		{
			this.retryScreen = retryScreen;

			Init(chapterName, true);
		}

		public void Init(string chapterName, UIScreenChallengeMenu menuScreen)
		{
			this.menuScreen = menuScreen;

			Init(chapterName, false);
		}

		/// <summary>
		/// An unknown chapter name falls back to tab 0. Callbacks are set on every challenge
		/// chapter, so OnLeaderboardRefresh has to filter by the focused one.
		/// </summary>
		void Init(string chapterName, bool isFromRetry)
		{
			this.isFromRetry = isFromRetry;

			int defaultIndex = 0;

			if (GameDataCenter.chapterDataStorage.Contains(chapterName))
			{
				defaultIndex = GameDataCenter.chapterDataStorage[chapterName].sortOrder;
			}

			InitSetFocusIndex(defaultIndex);

			List<ChapterData> chapterDatas = GameDataCenter.chapterDataStorage.GetChaptersByType(ChapterType.Challenge);

			for (int i = 0; i < chapterDatas.Count; i++)
			{
				SingletonMonoBase<LeaderboardManager>.Instance.GetLeaderboard(chapterDatas[i].name).RefreshLeaderboardCallback = OnLeaderboardRefresh;
			}

			loadingRend.gameObject.SetActive(false);

			isSignedIn = IsSignedIn();

			ToggleComponents(isSignedIn);
		}

		public override void BringIn(Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
		{
			// Manager errors show a dialog only while this screen is up; Dismiss clears the
			// handler.
			SingletonMonoBase<LeaderboardManager>.Instance.OnError = ShowErrorMessage;

			base.BringIn(onBringInEndCallback);
		}

		public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
		{
			SingletonMonoBase<LeaderboardManager>.Instance.OnError = null;

			base.Dismiss(onDismissEndCallback);
		}

		public override void OnBringInEnd()
		{
			base.OnBringInEnd();

			// Data is requested only when signed in, but the player's own row is refreshed either
			// way from the manager's current data.
			if (isSignedIn)
			{
				SendLeaderboardRequest();
			}

			RefreshMyself();
		}

		void SendLeaderboardRequest()
		{
			SingletonMonoBase<LeaderboardManager>.Instance.FetchDataFromOTG();
		}

		public override void Cleanup()
		{
			barFade.Cleanup();

			base.Cleanup();
		}

		bool _isShowingErrorMessage;
		/// <summary>
		/// The flag allows only one error dialog at a time. Input and all widgets stay disabled
		/// until OnErrorMessageReturn turns them back on, and commonMessage is shown instead of the
		/// passed text.
		/// </summary>
		public void ShowErrorMessage(string message)
		{
			if (!_isShowingErrorMessage)
			{
				_isShowingErrorMessage = true;

				isControlActive = false;

				for (int i = 0; i < uiWidgetList.Count; i++)
				{
					uiWidgetList[i].SetInteractive(false);
				}

				SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.DialogOKScreen, obj =>
				{
					(obj as UIScreenDialogOK).Init(commonMessage, "OK", OnErrorMessageReturn);
				});
			}
		}

		void OnErrorMessageReturn()
		{
			_isShowingErrorMessage = false;

			isControlActive = true;

			for (int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive(true);
			}
		}

		protected override void Update()
		{
			// Starts or stops the loading animation only when the fetching state changes, not
			// every frame.
			if (isCurrentBoardUpdating != SingletonMonoBase<LeaderboardManager>.Instance.IsFetchingData())
			{
				isCurrentBoardUpdating = SingletonMonoBase<LeaderboardManager>.Instance.IsFetchingData();

				if (isCurrentBoardUpdating)
				{
					loadingTex.Play(loadingAnimName);

					loadingRend.gameObject.SetActive(true);
				}
				else
				{
					loadingTex.Stop(loadingAnimName);

					loadingRend.gameObject.SetActive(false);
				}
			}

			if (!isInDismissProcess && !isLockControl && isControlActive)
			{
				// Button presses only punch the arrow visuals here.
				if (UniInput.GetButtonDown(UniInput.currentControllerID, positiveButton))
				{
					rightArrow.PunchFocus();
				}
				if (UniInput.GetButtonDown(UniInput.currentControllerID, negativeButton))
				{
					leftArrow.PunchFocus();
				}
			}

			// If sign-in is lost while the global view is open, the screen is sent back to the
			// friends view.
			bool isSignedInCurrent = IsSignedIn();

			if (isSignedInCurrent != isSignedIn)
			{
				isSignedIn = isSignedInCurrent;
			}

			ToggleComponents(isSignedIn);

			if (!isSignedIn && isWorld)
			{
				SetFriend();
			}

			base.Update();
		}

		public void ToggleComponents(bool isSignedIn)
		{
			leaderboard.lineRoot.gameObject.SetActive(isSignedIn);
			globalButton.gameObject.SetActive(isSignedIn);
			friendButton.gameObject.SetActive(isSignedIn);
			loginButton.SetActive(!isSignedIn);
		}

		bool IsSignedIn()
		{
			if (FB.IsLoggedIn)
			{
				return true;
			}

			return false;
		}

		public void OnLogin()
		{
			SingletonMonoBase<LeaderboardManager>.Instance.Login();
		}

		public void OnLeaderboardRefresh(string leaderboardId, RequestType requestType)
		{
			// Case-insensitive match against the focused chapter; refreshes for other chapters are
			// ignored.
			if (string.Equals(chapterNames[focusIndex], leaderboardId, System.StringComparison.CurrentCultureIgnoreCase))
			{
				if (requestType == RequestType.Friends)
				{
					RefreshLeaderboard();
				}
				else if (requestType == RequestType.Global)
				{
					RefreshGlobal();
				}
				else if (requestType == RequestType.OwnRank)
				{
					RefreshMyself();
				}
			}
		}

		public void RefreshLeaderboard()
		{
			Leaderboard leaderboardData = SingletonMonoBase<LeaderboardManager>.Instance.GetLeaderboard(chapterNames[focusIndex]);

			if (leaderboardData != null)
			{
				// In the global view, a friends refresh redraws the global summaries instead.
				if (isWorld == true)
				{
					RefreshGlobal();
				}
				else
				{
					// Passes the smaller of count − displayCount and the current top index, e.g.
					// 30 friends, 8 shown and top 25 give min(22, 25) = 22.
					int totalLeaderboardCount = Mathf.Min(maxLine, leaderboardData.Friends.Count);

					leaderboard.UpdateLines(Mathf.Min(totalLeaderboardCount - leaderboard.displayCount, leaderboard.TopLineIndex), totalLeaderboardCount);

					for (int i = 0; i < totalLeaderboardCount; i++)
					{
						// Friends without a positive score and a positive friend rank are not
						// written.
						if (leaderboardData.Friends[i].score > 0 && leaderboardData.Friends[i].rankAmongFriends > 0)
						{
							leaderboard.lines[i].SetInfo(leaderboardData.Friends[i].displayName, leaderboardData.Friends[i].rankAmongFriends, leaderboardData.Friends[i].score);
						}
					}
				}
			}
		}

		public void RefreshGlobal()
		{
			// Fills every chapter's summary, not only the focused one, with own score, global high
			// score and own global rank.
			for (int i = 0; i < globalTextHelpers.Length; i++)
			{
				Leaderboard leaderboardData = SingletonMonoBase<LeaderboardManager>.Instance.GetLeaderboard(chapterNames[i]);

				globalTextHelpers[i].Set(leaderboardData.OwnInfo.score, leaderboardData.GlobalHighScore, leaderboardData.OwnInfo.rankGlobal);
			}
		}

		public void DebugRefreshLeaderboard()
		{
			List<NPRankInfo> testPlayerList = new List<NPRankInfo>();

			for (int i = 0; i < 20; i++)
			{
				NPRankInfo info = new NPRankInfo();
				info.onlineId = "TestPlayer " + (i + 1);
				info.rank = (i + 1);
				info.score = (100);
				testPlayerList.Add(info);
			}

			int totalLeaderboardCount = Mathf.Min(maxLine, testPlayerList.Count);

			leaderboard.UpdateLines(Mathf.Min(totalLeaderboardCount - leaderboard.displayCount, leaderboard.TopLineIndex), totalLeaderboardCount);

			for (int i = 0; i < totalLeaderboardCount; i++)
			{
				leaderboard.lines[i].SetInfo(testPlayerList[i].onlineId, testPlayerList[i].rank, testPlayerList[i].score);
			}
		}

		public void RefreshMyself()
		{
			Leaderboard leaderboardData = SingletonMonoBase<LeaderboardManager>.Instance.GetLeaderboard(chapterNames[focusIndex]);

			if (leaderboardData != null)
			{
				// Without a positive score and friend rank, the rank is shown as "-"; the score is
				// shown either way.
				if (leaderboardData.OwnInfo.score > 0 && leaderboardData.OwnInfo.rankAmongFriends > 0)
				{
					leaderboard.myself.SetInfo(SingletonMonoBase<FCFacebook>.Instance.Name, leaderboardData.OwnInfo.rankAmongFriends, leaderboardData.OwnInfo.score);
				}
				else
				{
					leaderboard.myself.SetInfo(SingletonMonoBase<FCFacebook>.Instance.Name, "-", leaderboardData.OwnInfo.score);
				}
			}
		}

		public override void OnInitFocusChange()
		{
			barFade.Set(barTex[focusIndex]);

			leaderboardNameText.text = leaderboardNames[focusIndex];

			SwitchLeaderboard(isWorld);

			base.OnInitFocusChange();
		}

		/// <summary>
		/// The first focus sets the bar texture at once, while later changes fade it over
		/// backgroundSwitchTime; both reapply the current view for the new chapter.
		/// </summary>
		public override void OnFocusChange()
		{
			barFade.Fade(barTex[focusIndex], backgroundSwitchTime);

			leaderboardNameText.text = leaderboardNames[focusIndex];

			SwitchLeaderboard(isWorld);

			base.OnFocusChange();
		}

		protected override void OnNavigationInterval(NavigationType navigationType)
		{
			if (navigationType == NavigationType.Right)
			{
				rightArrow.PunchFocus();
			}

			if (navigationType == NavigationType.Left)
			{
				leftArrow.PunchFocus();
			}

			base.OnNavigationInterval(navigationType);
		}

		public void OnArrowLeft()
		{
			UpdateFocusIndex(-1);
		}

		public void OnArrowRight()
		{
			UpdateFocusIndex(1);
		}

		protected override void OnBack()
		{
			// The screen hides only when the opener reference is set, and the reference is cleared
			// so the return is reported once.
			if (isFromRetry)
			{
				if (retryScreen != null)
				{
					retryScreen.OnLeaderboardReturn();
					retryScreen = null;
					SingletonBase<UIManagerGame>.Instance.HideUI(this);
				}
			}
			else
			{
				if (menuScreen != null)
				{
					menuScreen.OnLeaderboardReturn();
					menuScreen = null;
					SingletonBase<UIManagerGame>.Instance.HideUI(this);
				}
			}
		}

		/// <summary>
		/// Works like ShowErrorMessage but shows the given message, and has no flag limiting it to
		/// one dialog.
		/// </summary>
		public void OnNetworkError(string errorMessage)
		{
			isControlActive = false;

			for (int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive(false);
			}

			SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.DialogOKScreen, obj =>
			{
				(obj as UIScreenDialogOK).Init(errorMessage, "OK", ErrorMessageCallback);
			});
		}

		void ErrorMessageCallback()
		{
			isControlActive = true;

			for (int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive(true);
			}
		}

		public void SwitchLeaderboard(bool isWorld)
		{
			this.isWorld = isWorld;

			RefreshLeaderboard();

			RefreshMyself();
		}

		/// <summary>
		/// Switches to the friends view at once, with 0-second tweens and no fade; OnFriend does
		/// the same with 0.4-second tweens and a background fade.
		/// </summary>
		public void SetFriend()
		{
			isWorld = false;
			canUpdateFocusIndex = true;

			globalTweenAlpha.TweenActiveOut(0, 0f, TweenType.QuadOut, null);
			friendTweenAlpha.TweenActiveIn(1f, 0f, TweenType.QuadOut, null);

			leaderboardNameText.text = leaderboardNames[focusIndex];

			textureFade.Set(backgroundTexs[focusIndex]);
			friendButton.SetEnable(false);
			globalButton.SetEnable(true);
		}

		public void OnFriend()
		{
			isWorld = false;
			canUpdateFocusIndex = true;

			globalTweenAlpha.TweenActiveOut(0, 0.4f, TweenType.QuadOut, null);
			friendTweenAlpha.TweenActiveIn(1f, 0.4f, TweenType.QuadOut, null);

			leaderboardNameText.text = leaderboardNames[focusIndex];

			textureFade.Fade(backgroundTexs[focusIndex], backgroundSwitchTime);
			friendButton.SetEnable(false);
			globalButton.SetEnable(true);
		}

		public void OnGlobal()
		{
			// Tab changes are turned off in the global view, which sums up all chapters at once.
			isWorld = true;
			canUpdateFocusIndex = false;

			friendTweenAlpha.TweenActiveOut(0, 0.4f, TweenType.QuadOut, null);
			globalTweenAlpha.TweenActiveIn(1f, 0.4f, TweenType.QuadOut, null);

			leaderboardNameText.text = globalLeaderboardName;

			textureFade.Fade(globalTex, backgroundSwitchTime);
			friendButton.SetEnable(true);
			globalButton.SetEnable(false);

			RefreshGlobal();
		}

		protected override void OnDestroy()
		{
			// In Unity, reading .material gives the renderer's own material instance, which is
			// destroyed here together with the screen.
			DestroyImmediate(loadingRend.material);

			DestroyImmediate(rankIconRend.material);

			barFade.OnDestroy();

			base.OnDestroy();
		}
	}

	public class LeaderboardWrapper
	{
	}
}
