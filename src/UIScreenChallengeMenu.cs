/*
 * Runs the challenge chapter-select menu. Init enables each chapter button by lock state, focuses
 * the last played chapter and refreshes the banners and the unlockables count. Init(bool) then
 * plays either the long entry fade from the title or a short fade-in. From the title, the buttons
 * stay disabled until a chain of timers and tweens ends and restores their recorded states;
 * pressing Start during the fade jumps to a shorter chain. Leaving sets isToGame or isToUnlockable
 * and hides the screen, and OnDismissEnd acts on that flag.
 */
using TelmeLor.Framework;
using System;
using UnityEngine;

namespace TelmeLor
{
	namespace Complementary
	{
		public class UIScreenChallengeMenu:UIScreenWidgetList
		{

			public UIChallengeMenuBannerHelper[] bannerHelpers;
			float lockSaturation = .12f;
			float lockLightness = .56f;
			float prevSaturation = 1f;
			float prevLightness = 1f;
			float currentSaturation = 1f;
			float currentLightness = 1f;

			public UIImageFade bgFade;
			public UITweenAlpha bgTweenAlpha;
			public GameObject bgRealObj;
			public UITweenAlpha baseTweeenAlpha;
			/// <summary>
			/// One timer reused for each delay in the entry fade chain.
			/// </summary>
			GeneralTimer baseFadeDelayTimer = new GeneralTimer();
			
			/// <summary>
			/// Each button's enabled state at fade start. SwitchUIControl(true) restores these, so
			/// they must be recorded before the title fade disables the buttons.
			/// </summary>
			private bool[] buttonEnabled;
			public UIButtonUnlockableEnter unlockableButton;
			string chapterName;
			bool isToGame;
			bool isToUnlockable;

			/// <summary>
			/// Bypass flag seen at the last CheckLock; Update reruns CheckLock and the banners when
			/// StatusManager's flag differs.
			/// </summary>
			bool isOldBypassLock;

			public GameObject playstationButton;

			/// <summary>
			/// False only while the background fade is playing; Update allows a Start-press skip
			/// only then.
			/// </summary>
			bool isBgFadeDone;

			public UIButton[] buttons;
			
			public override void Init ()
			{
				isToGame=false;
				isToUnlockable=false;
				CheckLock();

				base.Init ();

				int index = 0;
				// Focus defaults to index 0 unless chapterDataStorage knows the last challenge
				// chapter, in which case that chapter's sortOrder is used.
				if(StatusManager.lastChallengeChapterName!=null && GameDataCenter.chapterDataStorage.Contains(StatusManager.lastChallengeChapterName))
				{
					index = GameDataCenter.chapterDataStorage[StatusManager.lastChallengeChapterName].sortOrder;
				}
				InitSetFocusIndex(index);
				
				InitBannerHelpers();
				unlockableButton.Init(StatusManager.GetNumberOfNewItems());

				// The extra button appears once the level-played count reaches 10.
				if(StatusManager.GetNumberOfTimesLevelPlayed()>=10)
				{
					playstationButton.SetActive(true);
				}
				else
				{
					playstationButton.SetActive(false);
				}
			}

			public void Init(bool isFromTitle)
			{
				if(isFromTitle)
				{
					//Do initial background fade.
					bgRealObj.SetActive(false);
					baseTweeenAlpha.Set(0f);
					
					// Recorded before SwitchUIControl(false) disables every button.
					buttonEnabled=new bool[buttons.Length];
					for(int i=0;i<buttons.Length;i++)
					{
						buttonEnabled[i]=buttons[i].IsEnabled;
					}
					SwitchUIControl(false);
					// Kept true through the 0.08 s delay, so Start cannot skip before the fade has
					// begun; OnBgFadeBegin clears it.
					isBgFadeDone = true;
					baseFadeDelayTimer.Start(0.08f,OnBgFadeBegin);
				}
				else
				{
					isBgFadeDone = true;
					bgFade.gameObject.SetActive(false);
					baseTweeenAlpha.Tween(0f,1f,0.4f,TweenType.QuadOut);
				}
			}

			void OnBgFadeEnd()
			{
				// Does nothing after a skip, because the skip already set isBgFadeDone and started
				// the shorter chain.
				if(!isBgFadeDone)
				{
					isBgFadeDone = true;
					bgRealObj.SetActive(true);
					// bgTweenAlpha fades to 0 over 1.2 s and is then deactivated. After 0.3 s the
					// base fades in over 0.5 s, and 0.1 s after that (0.4 s in total) the buttons
					// are re-enabled.
					bgTweenAlpha.Tween(0f,1.2f,TweenType.QuadOut,OnBgTweenAlphaEnd);
					baseFadeDelayTimer.Start(0.3f,OnBaseFadeDelayTimerEnd);
				}
			}

			/// <summary>
			/// Skip path: the same steps with shorter times. The overlay fades out over 0.4 s, the
			/// base fades in over 0.5 s, and the buttons come back after 0.1 s.
			/// </summary>
			void OnBgFadeSkipEnd()
			{
				isBgFadeDone = true;
				bgRealObj.SetActive(true);
				bgTweenAlpha.Tween(0f,0.4f,TweenType.QuadOut,OnBgTweenAlphaEnd);
				baseTweeenAlpha.Tween(1f,0.5f,TweenType.Linear);
				baseFadeDelayTimer.Start(0.1f,OnSwitchOnControl);
			}

			void OnBgTweenAlphaEnd(UITweenBase tween)
			{
				bgTweenAlpha.gameObject.SetActive(false);
			}

			void OnBgFadeBegin(GeneralTimer timer)
			{
				isBgFadeDone = false;
				bgFade.Play(OnBgFadeEnd);
			}

			void OnBaseFadeDelayTimerEnd(GeneralTimer timer)
			{
				baseTweeenAlpha.Tween(1f,0.5f,TweenType.Linear);
				baseFadeDelayTimer.Start(0.1f,OnSwitchOnControl);
			}

			void OnSwitchOnControl(GeneralTimer timer)
			{
				SwitchUIControl(true);
			}

			private void InitBannerHelpers()
			{
				for(int i=0;i<bannerHelpers.Length;i++)
				{
					bannerHelpers[i].Init();
				}
			}

			private void CheckLock()
			{
				// Only UIButtonFade widgets are touched. A button is disabled when its widgetName
				// names a locked chapter and the bypass is off.
				for(int i = 0; i < widgets.Count; i++)
				{
					UIButtonFade uiButton = widgets[i] as UIButtonFade;
					if(uiButton != null)
					{
						if(!StatusManager.BypassChapterLock && StatusManager.IsChapterLocked(uiButton.widgetName))
						{
							uiButton.SetEnable(false,true);
						}
						else
						{
							uiButton.SetEnable(true,true);
						}
					}
				}
				isOldBypassLock=StatusManager.BypassChapterLock;
			}
			
			public override void OnWidgetSetFocus(UIWidget widget)
			{
				// Disabled widgets do not take focus through the base class but still show their
				// banner. This relies on bannerHelpers being in the same order as widgets.
				if(widget.IsEnabled)
				{
					base.OnWidgetSetFocus(widget);
					bannerHelpers[focusIndex].UnlockShow();
				}
				else
				{
					bannerHelpers[widgets.IndexOf(widget)].UnlockShow();
				}
			}

			public void OnLeaderboard()
			{
				// Input stays blocked while the leaderboard is shown; OnLeaderboardReturn turns it
				// back on.
				isControlActive = false;
				for(int i = 0; i < uiWidgetList.Count; i++)
				{
					uiWidgetList[i].SetInteractive(false);
				}

				SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.LeaderboardScreen,
				                                             delegate(UIScreenBase<UIScreenType> obj)
				                                             {
					UIScreenLeaderboard screenLB = obj as UIScreenLeaderboard;
					screenLB.Init(currentUIWidget.widgetName, this);
				});
			}

			public void OnOption()
			{
				// Both flags are cleared, so OnDismissEnd makes neither transition when this hide
				// completes.
				isToGame=false;
				isToUnlockable=false;
				SingletonBase<UIManagerGame>.Instance.HideUI(this);
				SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.OptionScreen,
				                                             delegate(UIScreenBase<UIScreenType> obj)
				                                             {
					UIScreenOption screenOption = obj as UIScreenOption;
					screenOption.Init(OptionSourceType.MainMenu, false);
				});
			}

			public void OnLeaderboardReturn()
			{
				isControlActive = true;
				for(int i = 0; i < uiWidgetList.Count; i++)
				{
					uiWidgetList[i].SetInteractive(true);
				}
			}

			public void OnTutorial()
			{
				isControlActive = false;
				for(int i = 0; i < uiWidgetList.Count; i++)
				{
					uiWidgetList[i].SetInteractive(false);
				}
				// OnLeaderboardReturn also serves as the tutorial's completion callback that
				// restores input.
				TutorialManagerMobile.Instance.Play(OnLeaderboardReturn, true);
			}

			public void OnEnter()
			{
				//Bring to game screen.
				chapterName=currentUIWidget.widgetName;
				isToGame = true;
				isToUnlockable=false;
				SingletonBase<UIManagerGame>.Instance.HideUI(this);
			}
			
			public void OnUnlockable()
			{
				isToGame=false;
				isToUnlockable = true;
				SingletonBase<UIManagerGame>.Instance.HideUI(this);
			}
			
			public void OnPlaystation()
			{
				Application.OpenURL("http://www.playstation.com/en-us/games/entwined-ps4");
			}

			public override void Cleanup ()
			{
				baseFadeDelayTimer.Reset();
				base.Cleanup ();
			}

			public override void OnDismissEnd()
			{
				// Runs after the hide animation. The game path hands the chosen chapter to
				// MainController and switches its state machine to challenge mode. The unlockable
				// path unloads this menu and shows the unlockable screen once loading ends.
				if(isToGame)
				{
					SingletonMonoBase<MainController>.Instance.ChapterName = chapterName;
					SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.ChallengeMode);
				}
				else if(isToUnlockable)
				{
					SingletonBase<UIManagerGame>.Instance.UnloadMenu();
					SingletonBase<UIManagerGame>.Instance.LoadUnlockable(OnUILoadEnd);
				}
				base.OnDismissEnd ();
			}

			void OnUILoadEnd()
			{
				if(isToUnlockable)
				{
					SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.UnlockableScreen);
				}
			}

			protected override void Update ()
			{
				//Check for start
				if(!isBgFadeDone && GameInput.GetActionOn(InputActionType.Start))
				{
					baseFadeDelayTimer.Reset();
					OnBgFadeSkipEnd();
				}
				
				if(isOldBypassLock!=StatusManager.BypassChapterLock)
				{
					CheckLock();
					InitBannerHelpers();
				}
				base.Update ();
			}

			private void SwitchUIControl(bool isEnabled)
			{
				for(int i=0;i<buttons.Length;i++)
				{
					// Disabling forces every button off; enabling restores each button to its
					// recorded state instead of turning them all on.
					buttons[i].SetEnable(isEnabled?buttonEnabled[i]:false,true);
				}
			}
		}
	}
}
