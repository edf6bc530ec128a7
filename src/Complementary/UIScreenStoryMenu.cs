/*
 * Story chapter menu that lays its chapter widgets on a closed Bezier loop and rotates them along
 * it as focus changes. The loop runs through each widget's starting local position plus one extra
 * point. On every focus change, SwitchChapter moves each widget along a sub-curve of the loop, or
 * of its reversed copy, to the slot that brings the focused chapter to widget 0's starting
 * position. SwitchChapter also updates the chapter name and its tint. It eases the background
 * shader's saturation and lightness toward locked or unlocked values. Init refreshes the lock and
 * completion state, then restores focus to the last played chapter. Update re-applies the locks
 * whenever the bypass flag changes while the menu is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenStoryMenu : UIScreenWidgetListBackgroundFade
	{
        /// <summary>
        /// Indexed by focusIndex, so it needs at least one entry per widget, in widget order.
        /// </summary>
        public string[] chapterNames;
        public LocalizedText chapterNameText;

        private UITweenColor chapterNameTweenColor;
		private Color lockColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
        private Color showColor = new Color(1f, 1f, 1f, 1f);
        private float chapterNameColorTime = 0.4f;

        /// <summary>
        /// The widget count, captured once in InitOnce. The loop curve itself holds nodeNum + 1
        /// nodes because of the extra closing node.
        /// </summary>
        private int nodeNum;
        private UITweenBezierCurveLocal[] chapterTweenLocalPosList;
        private BezierCurve3D curve;
        /// <summary>
        /// The same loop traversed backward, used when widgets must move the other way.
        /// SwitchChapter addresses node k of curve in it as nodeNum - k.
        /// </summary>
        private BezierCurve3D reverseCurve;
        private BezierCurveNode3D prevNode;
        private BezierCurveNode3D nextNode;
        private float localRatio;
        private float distToSeg;
        public Transform extraPoint;
        public float tweenPosTime = 0.3f;

        // temp for bg saturation switch
        private float lockSaturation = 0.12f;
        private float lockLightness = 0.56f;
        /// <summary>
        /// The prev/current pairs are the previous and current targets of the background blend.
        /// SwitchChapter combines them to compute the shader's "from" values.
        /// </summary>
        private float prevSaturation = 1f;
        private float prevLightness = 1f;
        private float currentSaturation = 1f; 
        private float currentLightness = 1f;

        /// <summary>
        /// Snapshot of the bypass flag taken at the last CheckLock, which Update compares against
        /// to detect a toggle.
        /// </summary>
        private bool isOldBypassLock;

        private string chapterName;
        private bool isToGame;

		public override void InitOnce()
		{
            if (!isInitOnceDone)
            {
                nodeNum = widgets.Count;

                curve = new BezierCurve3D();
                curve.isLoop = true;
                // Capacity covers one node per widget plus the extra closing node.
                curve.nodes = new List<BezierCurveNode3D>(nodeNum + 1);

                chapterTweenLocalPosList = new UITweenBezierCurveLocal[nodeNum];
                for (int i = 0; i < nodeNum; ++i)
                {
                    chapterTweenLocalPosList[i] = widgets[i].GetOrAddComponent<UITweenBezierCurveLocal>();

                    var node = new BezierCurveNode3D();
                    // Slot k of the loop is the position where widget k starts, so a widget's
                    // target slot is also the position of a widget.
                    node.position = widgets[i].transform.localPosition;
                    node.up = Vector3.forward;
                    node.arcStep = 0.1f;
                    curve.nodes.Add(node);
                }

                // An extra node closes the loop; its position is taken into the widgets' parent
                // space so it matches the local positions of the other nodes.
                var node2 = new BezierCurveNode3D();
                node2.position = widgets[0].transform.parent.InverseTransformPoint(extraPoint.position);
                node2.up = Vector3.forward;
                node2.arcStep = 0.1f;
                curve.nodes.Add(node2);
                curve.AutoSetTangent();
                curve.Recalculate(true);

                // Taken after Recalculate, so the reverse copy mirrors the finished curve.
                reverseCurve = curve.GetReverseCurve();

                chapterNameTweenColor = chapterNameText.GetOrAddComponent<UITweenColor>();
                chapterNameTweenColor.InitOnce();
            }
            base.InitOnce();
		}

		/// <summary>
		/// CheckLock and CheckComplete run before base.Init, and the base chain resets focusIndex
		/// to 0. The focus is then set from the last played chapter's sortOrder, which therefore
		/// must match the widget order. InitSetFocusIndex calls OnInitFocusChange, which snaps
		/// everything with zero-length tweens.
		/// </summary>
		public override void Init()
		{
            isToGame = false;
            CheckLock();
            CheckComplete();
            base.Init();
            int defaultFocusIndex = 0;
            if (StatusManager.lastStoryChapterName != null && GameDataCenter.chapterDataStorage.Contains(StatusManager.lastStoryChapterName))
            {
                defaultFocusIndex = GameDataCenter.chapterDataStorage[StatusManager.lastStoryChapterName].sortOrder;
            }
            InitSetFocusIndex(defaultFocusIndex);
		}

        /// <summary>
        /// Uses the same locking rule as SwitchChapter: a chapter is disabled only when it is
        /// locked and the bypass flag is off. Widgets that are not UIButtonFade are left as they
        /// are.
        /// </summary>
        private void CheckLock()
        {
            for (int i = 0; i < nodeNum; ++i)
            {
                UIButtonFade fade = widgets[i] as UIButtonFade;
                if (fade != null)
                {
                    if (!StatusManager.BypassChapterLock && StatusManager.IsChapterLocked(fade.widgetName))
                    {
                        fade.SetEnable(false, true);
                    }
                    else
                    {
                        fade.SetEnable(true, true);
                    }
                }
            }
            isOldBypassLock = StatusManager.BypassChapterLock;
        }

        private void CheckComplete()
        {
            for (int i = 0; i < nodeNum; ++i)
            {
                // Widgets that are not UIButtonStoryChapter get no completion mark.
                UIButtonStoryChapter btn = widgets[i] as UIButtonStoryChapter;
                if (btn != null)
                {
                    btn.SetComplete(StatusManager.IsChapterComplete(btn.widgetName));
                }
            }
        }

        public override void OnFocusChange()
		{
			SwitchChapter(false);
			base.OnFocusChange();
		}

		public override void OnInitFocusChange()
		{
			SwitchChapter(true);
			base.OnInitFocusChange();
		}

		public void SwitchChapter(bool isInit)
		{
            // update chapter name
            chapterNameText.SetAndRefreshText(chapterNames[focusIndex]);
            // update bg saturation
            bool isChapterLocked = !StatusManager.BypassChapterLock && StatusManager.IsChapterLocked(currentUIWidget.widgetName);
            // The current blend point is baked into the "from" values, read from the shader's
            // _Ratio, so a change made mid-fade starts from what is visible instead of jumping.
            // For example, with prev 1, current 0.12 and _Ratio 0.5, the new _SaturationFrom is
            // 0.56.
            var mat = textureFade.BackgroundMat;
            float ratio = mat.GetFloat("_Ratio");
            mat.SetFloat("_SaturationFrom", Mathf.Lerp(prevSaturation, currentSaturation, ratio));
            mat.SetFloat("_LightnessFrom", Mathf.Lerp(prevLightness, currentLightness, ratio));
            prevSaturation = currentSaturation;
            prevLightness = currentLightness;
            if (isChapterLocked)
            {
                currentSaturation = lockSaturation;
                currentLightness = lockLightness;
                // At init the duration is 0, so the tint applies immediately.
                chapterNameTweenColor.Tween(lockColor, isInit ? 0 : chapterNameColorTime, TweenType.QuadOut);
            }
            else
            {
                currentSaturation = 1;
                currentLightness = 1;
                chapterNameTweenColor.Tween(showColor, isInit ? 0 : chapterNameColorTime, TweenType.QuadOut);
            }
            mat.SetFloat("_SaturationTo", currentSaturation);
            mat.SetFloat("_LightnessTo", currentLightness);

            //update pos
            bool goingBack = false;
            for (int i = 0; i < chapterTweenLocalPosList.Length; ++i)
            {
                // Finds the loop segment the widget currently sits on. This can be part-way along
                // a previous tween.
                curve.GetNearestNodes(chapterTweenLocalPosList[i].transform.localPosition, out prevNode, out nextNode, out localRatio, out distToSeg);
                int prevIndex = curve.nodes.IndexOf(prevNode);
                int nextIndex = curve.nodes.IndexOf(nextNode);
                // The target slot for widget i. The focused widget, where i equals focusIndex,
                // gets slot 0, and each other widget keeps its offset from the focused one.
                int nextFocusIndex = MathUtil.Repeat(i - focusIndex, nodeNum);
                // These are the node distances forward from the segment's next node to the target
                // and backward from the target to the segment's previous node. The shorter one
                // decides whether the move is forward or reversed.
                int nextToFocusDist = MathUtil.RepeatDistance(nextIndex, nextFocusIndex, nodeNum);
                int prevToFocusDist = MathUtil.RepeatDistance(nextFocusIndex, prevIndex, nodeNum);

                BezierCurve3D subCurve = null;
                if (i == 0)
                {
                    goingBack = prevToFocusDist < nextToFocusDist;
                }

                if (goingBack)
                {
                    // The reversed span starts at the current segment's previous node, mapped into
                    // the reverse copy. Its node count is the distance plus one, wrapped by
                    // nodeNum + 1 because the loop includes the extra node.
                    subCurve = reverseCurve.GetSubCurve(nodeNum - prevIndex, MathUtil.RepeatDistance(nextFocusIndex, prevIndex, nodeNum + 1) + 1);
                }
                else
                {
                    // The forward span starts at the current segment's next node and runs to the
                    // target slot, with its count wrapped by nodeNum + 1 for the same reason.
                    subCurve = curve.GetSubCurve(nextIndex, MathUtil.RepeatDistance(nextIndex, nextFocusIndex, nodeNum + 1) + 1);
                }
                // The sub-curve is made open so the tween ends at the target slot instead of
                // wrapping around.
                subCurve.isLoop = false;

                // At init the duration is 0, so the widgets snap straight to their slots.
                chapterTweenLocalPosList[i].Tween(subCurve, isInit ? 0 : tweenPosTime, TweenType.QuadOut, true, null);
            }
        }
        protected override void Update()
        {
            // Re-applies the locks if the bypass flag is toggled while the menu is open.
            if (isOldBypassLock != StatusManager.BypassChapterLock)
            {
                CheckLock();
            }
            base.Update();
        }

		public void OnBack()
		{
            // Switches the main state machine to mode select before hiding this screen.
            SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.ModeSelect);
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
		}

		public void OnEnter()
		{
            // Records the focused chapter's widget name and marks the exit as leaving for the game
            // before hiding the screen.
            chapterName = currentUIWidget.widgetName;
            isToGame = true;
			SingletonBase<UIManagerGame>.Instance.HideUI(this);
		}

        public override void OnDismissEnd()
		{
			base.OnDismissEnd();
		}

        #region UICallback
        /// <summary>
        /// The flick axis depends on where the flick starts. The right half of the touch area uses
        /// the (1,1) diagonal, and the left half uses (1,-1). For example, a straight-up flick
        /// (0,1) gives about 0.707 on the right, which moves to the next chapter, and about -0.707
        /// on the left, which moves to the previous one. Rear touches are ignored, and controller
        /// touches count only from controller 0.
        /// </summary>
        protected override void OnFlick(FlickInfo flickInfo)
        {
            if (useFlick && flickInfo.type != UniTouchType.RearTouch)
            {
                if (flickInfo.type != UniTouchType.ControllerTouch
                    || flickInfo.controllerNum == 0)
                {
                    Vector2 targetDirection = (flickInfo.startPos.x * 2 > UniInputManager.Instance.TouchInput.TouchAreaSize.x ? new Vector2(1, 1) : new Vector2(1, -1));
                    targetDirection.Normalize();
                    float dotResult = Vector2.Dot(flickInfo.direction, targetDirection);
                    if (Mathf.Abs(dotResult) > flickDirectionThreshould)
                    {
                        if (dotResult > 0)
                        {
                            UpdateFocusIndex(1);
                        }
                        else
                        {
                            UpdateFocusIndex(-1);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
