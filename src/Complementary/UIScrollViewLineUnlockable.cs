/*
 * Lays out a grid of unlockable buttons, one line per chapter name and a fixed number per line,
 * and scrolls it line by line through the base scroll view. CreateButtons builds every button once
 * from the lock and viewed status and the screen's per-chapter textures. On each line change,
 * OnLineChange tweens in the buttons of lines inside the visible window, tweens out the others,
 * shows or hides the arrows and locks button input until the tween time has passed. isInitUpdate
 * makes the first layout instant and skips that input lock. Flicks and arrow events call SetValue
 * to move the view.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScrollViewLineUnlockable : UIScrollViewLine
    {
        public float lineInterval;
        public Transform firstLineMarker;

        public UIScreenUnlockable screen;

        bool isInitUpdate = false;

        public UITweenAlpha baseTweenAlpha;

        public UIButtonAuxArrow upArrow;
        public UIButtonAuxArrow downArrow;

        public Transform lineRoot;
        public GameObject buttonPrefab;

        int totalUnlockbaleNum; 

        public string[] chapterNames;

        /// <summary>
        /// Indexed as [line][slot], where the line index is also the index into chapterNames.
        /// </summary>
        UIButtonUnlockable[][] buttons;

        int activeLineCount;

        /// <summary>
        /// The centre slot index of a line: with 5 per chapter, (5 - 1) * 0.5 = 2.
        /// </summary>
        float lineMid;

        float updateLineTime = 0.4f;

        int unlockableNumPerChapter = 5;

        GeneralTimer controlTimer = new GeneralTimer();

        /// <summary>
        /// Counts lines, not buttons, so the base scroller and the down-arrow check work in whole
        /// lines.
        /// </summary>
        public override int TotalCount
        {
            get
            {
                return activeLineCount;
            }
        }

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // The jagged array is filled here, before CreateButtons runs, because
                // CreateButtons writes into it.
                buttons = new UIButtonUnlockable[chapterNames.Length][];
                for (int i = 0; i < buttons.Length; ++i)
                {
                    buttons[i] = new UIButtonUnlockable[unlockableNumPerChapter];
                }

                totalUnlockbaleNum = chapterNames.Length * unlockableNumPerChapter;
                activeLineCount = chapterNames.Length;

                // create buttons
                lineMid = (unlockableNumPerChapter - 1) * 0.5f;
                CreateButtons();

                upArrow.InitOnce();
                downArrow.InitOnce();
            }

            base.InitOnce();
        }

        public override void Init()
        {
            upArrow.SetArrowBlink(true);
            downArrow.SetArrowBlink(true);

            base.Init();
        }

        public override void Cleanup()
        {
            upArrow.Cleanup();
            downArrow.Cleanup();

            controlTimer.Reset();

            base.Cleanup();
        }

        void OnArrowUp()
        {
            SetValue(false, false);
        }

        void OnArrowDown()
        {
            SetValue(false, true);
        }

        public override void NavigateInterval(NavigationType direction)
        {
            // The arrows only punch while control is active, but base navigation runs either way.
            if (IsControlActive)
            {
                if (direction == NavigationType.Up)
                {
                    upArrow.PunchFocus();
                }
                if (direction == NavigationType.Down)
                {
                    downArrow.PunchFocus();
                }
            }

            base.NavigateInterval(direction);
        }

        public void CreateButtons()
        {
            int keyIndex = 0;
            for (int i = 0; i < chapterNames.Length; ++i)
            {
                for (int j = 0; j < unlockableNumPerChapter; ++j)
                {
                    // The lock flag is the inverse of IsItemUnlocked and the new flag is the
                    // inverse of IsItemViewed. Textures are chosen per line i, and keyIndex
                    // numbers the buttons 0..N-1 across all lines.
                    buttons[i][j] = CreateUnlockable(i, chapterNames[i], j, keyIndex, !StatusManager.IsItemUnlocked(chapterNames[i], j), !StatusManager.IsItemViewed(chapterNames[i], j), screen.unlockTexs[i], screen.lockTexs[i], screen.glowTexs[i]);
                    // posOffset later drives the horizontal shift in GetLineLocalPos.
                    buttons[i][j].posOffset = i - lineMid;
                    buttons[i][j].eventListener = screen.gameObject;
                    keyIndex++;
                }
            }

            // _topLineIndex is cleared to -1 before TopLineIndex is set to 0. isInitUpdate is
            // raised around the assignment so any layout it triggers uses zero-duration tweens and
            // no input lock.
            _topLineIndex = -1;

            isInitUpdate = true;
            TopLineIndex = 0;
            isInitUpdate = false;
        }

        public void SwitchControl(bool isOn)
        {
            for (int i = 0; i < chapterNames.Length; ++i)
            {
                for (int j = 0; j < unlockableNumPerChapter; ++j)
                {
                    buttons[i][j].SetInteractive(isOn);
                }
            }
        }

        public void RefreshButton(int lineIndex, int chapterIndex, int groupIndex)
        {
            // The second index selects the slot within the line. Status is re-read from
            // StatusManager, and textures are again taken per line.
            buttons[lineIndex][chapterIndex].Refresh(!StatusManager.IsItemUnlocked(chapterNames[lineIndex], chapterIndex), !StatusManager.IsItemViewed(chapterNames[lineIndex], chapterIndex), screen.unlockTexs[lineIndex], screen.lockTexs[lineIndex]);
        }

        void UpdateLines()
        {
            for (int i = 0; i < activeLineCount; ++i)
            {
                // The visible window is TopLineIndex up to, but not including, TopLineIndex +
                // displayCount.
                if (i < TopLineIndex || i >= TopLineIndex + displayCount)
                {
                    for (int j = 0; j < unlockableNumPerChapter; ++j)
                    {
                        // Outgoing tweens take 0.4 of updateLineTime (0.4 * 0.4 = 0.16s), while
                        // incoming ones take the full 0.4s.
                        buttons[i][j].TweenOut(GetLineLocalPos(i, buttons[i][j].posOffset), isInitUpdate ? 0f : updateLineTime * 0.4f);
                    }
                }
                else
                {
                    for (int j = 0; j < unlockableNumPerChapter; ++j)
                    {
                        buttons[i][j].TweenIn(GetLineLocalPos(i, buttons[i][j].posOffset), isInitUpdate ? 0f : updateLineTime);
                    }
                }
            }

            // All buttons stay non-interactive for updateLineTime, and OnControlTimerEnd turns
            // them back on.
            if (!isInitUpdate)
            {
                SwitchControl(false);

                controlTimer.Start(updateLineTime, OnControlTimerEnd);
            }
        }

        void OnControlTimerEnd(GeneralTimer timer)
        {
            SwitchControl(true);
        }

        protected override void OnLineChange()
        {
            UpdateLines();

            if (TopLineIndex > 0)
            {
                upArrow.gameObject.SetActive(true);
            }
            else
            {
                upArrow.gameObject.SetActive(false);
            }
            // For example, with 6 lines, displayCount 4 and TopLineIndex 2, 2 + 4 < 6 is false, so
            // the down arrow is hidden.
            if (TopLineIndex + displayCount < TotalCount)
            {
                downArrow.gameObject.SetActive(true);
            }
            else
            {
                downArrow.gameObject.SetActive(false);
            }

            base.OnLineChange();
        }

        public UIButtonUnlockable CreateUnlockable(int lineIndex, string chapterName, int chapterIndex, int groupIndex, bool isLocked, bool isNew, Texture2D tex, Texture2D lockTex, Texture2D glowTex)
        {
            GameObject button = Instantiate(buttonPrefab) as GameObject;
            // Reparenting in Unity keeps the world transform, so the local scale is set back to
            // one afterwards.
            button.transform.parent = lineRoot;
            button.transform.localScale = Vector3.one;


            UIButtonUnlockable uiButton = button.GetComponent<UIButtonUnlockable>();
            uiButton.InitOnce();
            uiButton.Init(lineIndex, chapterName, chapterIndex, groupIndex, isLocked, isNew, tex, lockTex, glowTex);

            
            // Registering the button with baseTweenAlpha makes it fade with the rest of the list.
            baseTweenAlpha.AddGameObject(button);

            return uiButton;
        }

        Vector3 GetLineLocalPos(int index, float offset)
        {
            Vector3 pos = firstLineMarker.localPosition;
            if (index >= TopLineIndex + displayCount)
            {
                pos.y += lineInterval * displayCount;
            }
            else if (index < TopLineIndex)
            {
                pos.y -= lineInterval;
            }
            else
            {
                pos.y += lineInterval * (index - TopLineIndex);
            }
            // For example, offset -2 with interval 1 moves x by +2.4.
            pos.x -= lineInterval * offset * 1.2f;

            return pos;
        }

        /// <summary>
        /// Touch positions never change the value of this list.
        /// </summary>
        public override void SetValue(Vector3 touchWorldPos)
        {
           
        }

        public override void OnFlick(FlickInfo flickInfo)
        {
            // A flick counts only when it is mostly vertical, with |x| < 0.7. An upward y matches
            // OnArrowDown's call and a downward y matches OnArrowUp's. base.OnFlick runs in every
            // case.
            if (Mathf.Abs(flickInfo.direction.x) < 0.7f)
            {
                if (flickInfo.direction.y > 0f)
                {
                    SetValue(false, true);
                }
                else
                {
                    SetValue(false, false);
                }
            }

            base.OnFlick(flickInfo);
        }

    }
}
