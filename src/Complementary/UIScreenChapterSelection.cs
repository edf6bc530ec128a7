/*
 * Shows the chapters of one chapter type as a carousel, with the focused label at the middle
 * layout point and a cross-fading background behind it. InitOnce loads the chapter data, creates
 * one label per chapter in sorted order and builds the materials and render textures, and
 * InitLabels then picks the labels for a type. Left and right navigation calls SwitchFocus, which
 * tweens the labels to new layout points and starts a fade in UpdateBackground. Picking an
 * unlocked chapter dismisses the screen, and OnDismissEnd hands the stored name to
 * chapterSelectCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenChapterSelection : UIScreen
	{
		public UIChapterLabel chapterLabelPrefab;
		public Renderer backgroundVisual;
		public Transform chapterLabelRoot;
		public Transform[] layoutPoints;
		private float backgroundSwitchTime = 1.5f;
		private float backgroundSwitchToVideoTime = 1f;
		public Texture2D[] chapterLabelTextures;
		public Texture2D chapterLabelTextureDefault;
		public Texture2D backgroundTexture;
		public MovieTexBlock[] chapterMovieTexs;
		public string defaultBackgroundVideoName;
		public Texture2D defaultBackgroundFrameTex;
		private float extraWaitTime = 0.001f;
		
		private RenderTexture currentBackgroundRendTex;
		private bool isInSwitch = false;
		private float backgroundWaitTime = 0f;
		public Dictionary<string, MovieTexBlock> chapterMovieDic;
		private Texture2D currentBackgroundFrameTex;
		private RenderTexture rendTex;
		
		public Shader mixShader;
		private Material mixMat;
		public Shader flipShader;
		private Material flipMat;
		
		private GeneralTimer backgroundFadeTimer;
		
		private string selectedChapterName = string.Empty;
		private GeneralTimer navHoldLeftTimer = new GeneralTimer();
		private GeneralTimer navHoldRightTimer = new GeneralTimer();
		private GeneralTimer navCoolDownTimer = new GeneralTimer();
		private List<string> lockList = new List<string>();

		public System.Action<string> chapterSelectCallback;
		public System.Action cancelCallback;

		private Material backgroundMat;
		private UIChapterLabel[] chapterLabels;
		private UIChapterLabel[] currentLabels;
		private int totalLayoutPointNum;
		private int centerLayoutPointIndex;
		private int totalSideLayoutPointNum;
		private int focusButtonIndex;
		private bool isHoldLeft;
		private bool isHoldRight;

		private ChapterType lastChapterType = ChapterType.Empty;
		
		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				totalLayoutPointNum = layoutPoints.Length;
				// With an odd number of points the center has the same count on each side; five
				// points give center index 2.
				totalSideLayoutPointNum = totalLayoutPointNum / 2;
				centerLayoutPointIndex = totalSideLayoutPointNum;

				GameDataCenter.InitOnce();
				GameDataCenter.chapterDataStorage.Load();

				chapterLabels = new UIChapterLabel[GameDataCenter.chapterDataStorage.Count];
				List<string> chapterNames = GameDataCenter.chapterDataStorage.DataNames;
				// Sorts by chapterType, then sortOrder, then name, which fixes the label order and
				// the indices that focus moves through.
				chapterNames.Sort((string x, string y) => { 
					ChapterData cdX = GameDataCenter.chapterDataStorage[x];
					ChapterData cdY = GameDataCenter.chapterDataStorage[y];
					
					if (cdX.chapterType == cdY.chapterType)
					{
						if (cdX.sortOrder == cdY.sortOrder)
						{
							return cdX.name.CompareTo(cdY.name);
						}
						return cdX.sortOrder.CompareTo(cdY.sortOrder);
					}
					return cdX.chapterType.CompareTo(cdY.chapterType);
				});

				for (int i = 0; i < GameDataCenter.chapterDataStorage.Count; i++)
				{
					chapterLabels[i] = (UIChapterLabel)MonoBehaviour.Instantiate(chapterLabelPrefab);
					chapterLabels[i].SetChapter(chapterNames[i]);
					chapterLabels[i].transform.parent = chapterLabelRoot;
					
					// Points every button action of the label at this screen's game object as
					// listener.
					foreach (var action in chapterLabels[i].button.actions)
					{
						action.listener = gameObject;
					}
					
					bool isFound = false;
					// A name containing "Chapter" picks its texture from its last two characters,
					// read as a 1-based number, so "Chapter03" selects chapterLabelTextures[2].
					// Names that fail to parse or fall outside the array get the default texture.
					if (chapterNames[i].Contains("Chapter"))
					{
						int chapterNameNo = 0;
						if (int.TryParse(chapterNames[i].Substring(chapterNames[i].Length - 2), out chapterNameNo))
						{
							chapterNameNo--;
							if (chapterNameNo >= 0 && chapterNameNo < chapterLabelTextures.Length)
							{
								chapterLabels[i].SetVisualTexture(chapterLabelTextures[chapterNameNo]);
								isFound = true;
							}
						}
					}
					
					if (!isFound)
					{
						chapterLabels[i].SetVisualTexture(chapterLabelTextureDefault);
					}
				}

				// Renderer.material gives this renderer its own copy of the material, which
				// OnDestroy destroys.
				backgroundMat = backgroundVisual.material;
				backgroundMat.mainTexture = backgroundTexture;

				focusButtonIndex = 0;

				chapterMovieDic = new Dictionary<string, MovieTexBlock>();

				// rendTex is scratch space for UpdateBackground, while currentBackgroundRendTex
				// holds the running composite.
				rendTex = RenderTexture.GetTemporary(1024, 512, 0, RenderTextureFormat.ARGB32);
				rendTex.wrapMode = TextureWrapMode.Clamp;
				currentBackgroundRendTex = new RenderTexture(1024, 512, 0, RenderTextureFormat.ARGB32);

				foreach (MovieTexBlock movieTex in chapterMovieTexs)
				{
					// A later entry with the same chapterName replaces an earlier one.
					chapterMovieDic[movieTex.chapterName] = movieTex;
				}
				
				mixMat = new Material(mixShader);
				flipMat = new Material(flipShader);
				flipMat.SetFloat("_Flip", 1.0f);
				
				backgroundFadeTimer = new GeneralTimer();

				Init();
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			if (currentUIWidget != null)
			{
				currentUIWidget.SetFocus(false);
			}

			base.Init();
		}

		public void InitLabels(ChapterType chapterType)
		{
			// Focus is kept when the same type is shown again and goes back to the first label
			// when the type changes.
			if (chapterType != lastChapterType)
			{
				lastChapterType = chapterType;
				focusButtonIndex = 0;
			}

			List<UIChapterLabel> chapterLabelList = new List<UIChapterLabel>();
			foreach (var chapterLabel in chapterLabels)
			{
				if (GameDataCenter.chapterDataStorage[chapterLabel.button.widgetName].chapterType == chapterType)
				{
					chapterLabelList.Add(chapterLabel);
					chapterLabel.gameObject.SetActive(true);
				}
				else
				{
					chapterLabel.gameObject.SetActive(false);
				}
			}

			currentLabels = chapterLabelList.ToArray();
			for (int i = 0; i < currentLabels.Length; i++)
			{
				// Each label sits at the layout point offset from the center by its distance from
				// the focus, clamped at both ends. With five points and focus 1, label 0 goes to
				// point 1, label 1 to point 2, and label 4 would need point 5 but lands on point
				// 4.
				int layoutPointIndex = Mathf.Clamp(centerLayoutPointIndex + i - focusButtonIndex, 0, totalLayoutPointNum - 1);
				currentLabels[i].transform.localPosition = layoutPoints[layoutPointIndex].localPosition;
				currentLabels[i].transform.localRotation = layoutPoints[layoutPointIndex].localRotation;
				currentLabels[i].transform.localScale = layoutPoints[layoutPointIndex].localScale;
				currentLabels[i].button.SetEnable(true);
			}

			// The type must have at least one chapter, because the focused label is read from
			// currentLabels next.
			focusButtonIndex = Mathf.Clamp(focusButtonIndex, 0, currentLabels.Length - 1);

			currentUIWidget = currentLabels[focusButtonIndex].button;
			currentUIWidget.SetFocus(true);

			string nextChapterName = currentUIWidget.widgetName;

			// Starts on the default frame with _Ratio at 1, the value a finished fade ends on, so
			// no fade plays until focus moves.
			currentBackgroundFrameTex = defaultBackgroundFrameTex;

			backgroundMat.SetTexture("_ToTex", currentBackgroundFrameTex);
			backgroundMat.SetFloat("_Ratio", 1.0f);
			backgroundMat.SetFloat("_FlipTo", 0.0f);
			isInSwitch = false;
		}

		
		public override void Cleanup()
		{
			if (currentUIWidget != null)
			{
				currentUIWidget.SetFocus(false);
			}
			
			currentUIWidget = null;
			
			// Disables the buttons of all labels, including those hidden by the current type.
			for (int i = 0; i < GameDataCenter.chapterDataStorage.Count; i++)
			{
				chapterLabels[i].button.SetEnable(false);
			}

			isHoldLeft = false;
			isHoldRight = false;
			
			navHoldLeftTimer.Reset();
			navHoldRightTimer.Reset();
			navCoolDownTimer.Reset();
			backgroundFadeTimer.Reset();
			
			base.Cleanup();
		}
		

		protected override bool OnConfirm()
		{
			// The select sound plays only when the base class accepted the confirm.
			bool confirmed = base.OnConfirm();
			if (confirmed)
			{
				AudioManager.PlayMenuSelectSound();
			}
			return confirmed;
		}
		
		protected override bool OnCancel()
		{
			if (cancelCallback != null)
			{
				cancelCallback();
			}
			
			return base.OnCancel();
		}
		
		protected override void OnNavigationInterval(NavigationType navigationType)
		{
			switch (navigationType)
			{
				case NavigationType.Left:
					// The move sound plays even at either end of the list, where the clamped index
					// equals the current one and SwitchFocus does nothing.
					SwitchFocus(Mathf.Clamp(focusButtonIndex - 1, 0, currentLabels.Length - 1));
					AudioManager.PlayMenuMoveSound();
					break;
				case NavigationType.Right:
					SwitchFocus(Mathf.Clamp(focusButtonIndex + 1, 0, currentLabels.Length - 1));
					AudioManager.PlayMenuMoveSound();
					break;
			}
			
			base.OnNavigationInterval(navigationType);
		}
		
		/// <summary>
		/// Freezes what is on screen as the new starting image and fades toward the focused
		/// chapter's frame, so switching during a fade carries on from the partial blend. At a
		/// ratio of 0.9 or more the target frame is copied directly; below that, the old composite
		/// passes through mixMat with the current ratio.
		/// </summary>
		public void UpdateBackground()
		{
			//Copy the current composite and save to texture
			float ratio = backgroundMat.GetFloat("_Ratio");
			if (ratio >= 0.9f)
			{
				Graphics.Blit(currentBackgroundFrameTex, currentBackgroundRendTex);
			}
			else
			{
				// Copies the composite into rendTex first, because the next blit writes
				// currentBackgroundRendTex and cannot also read from it.
				Graphics.Blit(currentBackgroundRendTex, rendTex);
				mixMat.SetTexture("_FromTex", rendTex);
				mixMat.SetFloat("_Ratio", ratio);
				Graphics.Blit(currentBackgroundFrameTex, currentBackgroundRendTex, mixMat);
			}

			backgroundMat.SetTexture("_FromTex", currentBackgroundRendTex);
			backgroundMat.SetFloat("_FlipFrom", 0.0f);
			
			//Update the next frame texture

			string nextChapterName = currentUIWidget.widgetName;

			currentBackgroundFrameTex = defaultBackgroundFrameTex;

			// A chapter with no entry in chapterMovieDic keeps the default frame.
			if (chapterMovieDic.ContainsKey(nextChapterName))
			{
				currentBackgroundFrameTex = chapterMovieDic[nextChapterName].chapterFrameTex;
			}

			backgroundMat.SetTexture("_ToTex", currentBackgroundFrameTex);
			backgroundMat.SetFloat("_FlipTo", 0.0f);

			backgroundMat.SetFloat("_Ratio", 0f);
			// Moves _Ratio from 0 to 1 over backgroundSwitchTime with a QuadIn ease, then sets it
			// to exactly 1 when the timer ends.
			backgroundFadeTimer.Start(backgroundSwitchTime, (switchFinishObj) =>
			{
				backgroundMat.SetFloat("_Ratio", 1f);
			},
			(switchUpdateObj) =>
			{
				backgroundMat.SetFloat("_Ratio", switchUpdateObj.GetEaseRate(TweenType.QuadIn));
			});
		}
		
		public override void BringIn(System.Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
		{
			base.BringIn(onBringInEndCallback);
		}
		
		public override void OnDismissEnd()
		{
			if (chapterSelectCallback != null)
			{
				// Passes the name from the last OnChapterSelect, or an empty string if none ran.
				chapterSelectCallback(selectedChapterName);
			}
			
			base.OnDismissEnd();
		}
		
		public void OnChapterSelect(UIButton button)
		{
			// The name is stored before the lock checks, so a refused selection still replaces it.
			selectedChapterName = button.widgetName;
			if (lockList.Contains(selectedChapterName))
			{
				return;
			}

			// Locked chapters are ignored unless StatusManager.BypassChapterLock is set, and
			// chapters in lockList are ignored even then.
			if (!StatusManager.BypassChapterLock)
			{
				if (StatusManager.IsChapterLocked(selectedChapterName))
				{
					return;
				}
			}
			
			Dismiss(null);
		}
		
		public void SwitchFocus(int newFocusButtonIndex)
		{
			// The same index returns early, so no tween or background fade starts.
			if (newFocusButtonIndex == focusButtonIndex)
			{
				return;
			}
			
			if (currentUIWidget != null)
			{
				currentUIWidget.SetFocus(false);
			}

			focusButtonIndex = newFocusButtonIndex;
			currentUIWidget = currentLabels[focusButtonIndex].button;
			currentUIWidget.SetFocus(true);

			for (int i = 0; i < currentLabels.Length; i++)
			{
				int layoutPointIndex = Mathf.Clamp(centerLayoutPointIndex + i - focusButtonIndex, 0, totalLayoutPointNum - 1);
				// Position tweens to the layout point's world position, while rotation and scale
				// use its local values.
				currentLabels[i].uiTweenPosition.Tween(layoutPoints[layoutPointIndex].position, 0.5f, TweenType.QuadOut);
				currentLabels[i].uiTweenRotation.Tween(layoutPoints[layoutPointIndex].localRotation, 0.5f, TweenType.QuadOut);
				currentLabels[i].uiTweenScale.Tween(layoutPoints[layoutPointIndex].localScale, 0.5f, TweenType.QuadOut);
				currentLabels[i].button.SetEnable(true);
			}

			UpdateBackground();
		}
		
		
		protected override void OnDestroy()
		{
			// The materials and render texture made by this screen are destroyed here, and the
			// temporary texture goes back to the pool.
			if (mixMat != null)
			{
				DestroyImmediate(mixMat);
			}
			if (flipMat != null)
			{
				DestroyImmediate(flipMat);
			}
			if (backgroundMat != null)
			{
				DestroyImmediate(backgroundMat);
			}
			
			DestroyImmediate(currentBackgroundRendTex);
			RenderTexture.ReleaseTemporary(rendTex);

			base.OnDestroy();
		}
	}
	
	/// <summary>
	/// Links a chapter name to its background frame in the inspector, and InitOnce keys
	/// chapterMovieDic by chapterName.
	/// </summary>
	[System.Serializable]
	public class MovieTexBlock
	{
		public string chapterName;
		public Texture2D chapterFrameTex;
		public string videoName;
	}
}
