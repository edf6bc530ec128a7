/*
 * Options screen driven directly by per-frame input in Update. Up and Down move the focus between
 * option blocks with scale and alpha tweens, and Left and Right change the focused option, which
 * is picked by matching the block's name string. Sensitivity and the inverted-Y flag are written
 * straight into UserSettings. A language change sets LocalizationManager.CurrentLanguage and
 * refreshes the captions through SetText. UpdateOptions runs each frame to redraw the on/off text
 * and to place the slider knob from the stored sensitivity. Init(bool, bool) records whether the
 * screen came from a pause; only then can the pause key close it and the back path return to the
 * pause screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenPauseOption : UIScreen
    {
        /// <summary>
        /// One option row. name is the key matched by the switch in Update, and the three tweens
        /// give the row its focused or unfocused look.
        /// </summary>
        [Serializable]
        public class OptionBlock
        {
            public string name;
            public UITweenScale optionTitleTweenScale;
            public UITweenAlpha optionBackgroundTweenAlpha;
            public UITweenAlpha optionHintTweenAlpha;
        }

        public OptionBlock[] optionBlocks;

        public GameObject sliderBackground;
        public GameObject sliderBlock;

        public TextMesh sensitivityCaptionText;

        public TextMesh dragonYOptionCaptionText, dragonYOptionText;

        public TextMesh languageCaptionText;
        public TextMesh languageNameText;

        /// <summary>
        /// Local x limits of the slider knob, taken in InitOnce from the centre and width of the
        /// slider background.
        /// </summary>
        float sliderMinX, sliderMaxX;

        int blockIndex;

        /// <summary>
        /// The focused block's title is scaled to 10 and the other titles to 9. The focused block's
        /// background has alpha 0.2 and its hint has alpha 1.
        /// </summary>
        Vector3 focusScale = new Vector3(10f, 10f, 1f);
        Vector3 unfocusScale = new Vector3(9f, 9f, 1f);

        /// <summary>
        /// Sensitivity edited here stays between 10 and 45, and the same range maps it onto the
        /// slider track.
        /// </summary>
        float sensitivityMin = 10f;
        float sensitivityMax = 45f;

        List<LanguageOption> languageList = new List<LanguageOption>();
        List<string> languageNameList = new List<string>();
        int currentLangIndex;

        float switchTitleTime = 0.3f;
        float switchHintTime = 0.3f;

        bool isFromPause;
        bool isPauseFromStory;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                float minX = sliderBackground.transform.localPosition.x;
                float scale = sliderBackground.transform.localScale.x;

                // The background's x scale is treated as its width: a centre of 0 with a scale of
                // 4 gives limits of -2 and 2.
                sliderMinX = minX - scale * 0.5f;
                sliderMaxX = minX + scale * 0.5f;

                // Builds two parallel lists that hold a language and its display name at the same
                // index, in the order the dictionaries are enumerated.
                foreach(var ld in LocalizationManager.LanguageDictionaries)
                {
                    languageList.Add(ld.language);
                    languageNameList.Add(ld.langName);
                }

                // IndexOf gives -1 if the current language has no dictionary, and SetText needs a
                // valid index here.
                currentLangIndex = languageList.IndexOf(LocalizationManager.CurrentLanguage);
            }

            base.InitOnce();
        }

        public override void Init()
        {
            blockIndex = 0;
            // Zero-duration tweens apply the look at once, so block 0 starts focused without any
            // animation.
            for(int i = 0; i < optionBlocks.Length; ++i)
            {
                if(i == blockIndex)
                {
                    optionBlocks[i].optionTitleTweenScale.Tween(focusScale, 0f, TweenType.Linear);
                    optionBlocks[i].optionBackgroundTweenAlpha.Tween(0.2f, 0f, TweenType.Linear);
                    optionBlocks[i].optionHintTweenAlpha.Tween(1f, 0f, TweenType.Linear);
                }
                else
                {
                    optionBlocks[i].optionTitleTweenScale.Tween(unfocusScale, 0f, TweenType.Linear);
                    optionBlocks[i].optionBackgroundTweenAlpha.Tween(0f, 0f, TweenType.Linear);
                    optionBlocks[i].optionHintTweenAlpha.Tween(0f, 0f, TweenType.Linear);
                }
            }

            SetText();
            UpdateOptions();

            base.Init();
        }

        public void Init(bool isFromPause, bool isPauseFromStory)
        {
            this.isFromPause = isFromPause;
            this.isPauseFromStory = isPauseFromStory;
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        protected override void Update()
        {
            var currBlockIndex = blockIndex;

            // Pressing Down and Up in the same frame cancels out. The clamp then keeps the focus
            // on the first or last block instead of wrapping.
            if (GameInput.GetActionOn(InputActionType.NavigationDown))
            {
                currBlockIndex++;
            }
            if (GameInput.GetActionOn(InputActionType.NavigationUp))
            {
                currBlockIndex--;
            }

            currBlockIndex = Mathf.Clamp(currBlockIndex, 0, optionBlocks.Length - 1);

            if(currBlockIndex != blockIndex)
            {
                optionBlocks[blockIndex].optionTitleTweenScale.Tween(unfocusScale, switchTitleTime, TweenType.QuadOut);
                optionBlocks[blockIndex].optionBackgroundTweenAlpha.Tween(0f, switchTitleTime, TweenType.QuadOut);
                optionBlocks[blockIndex].optionHintTweenAlpha.Tween(0f, switchHintTime, TweenType.QuadOut);

                optionBlocks[currBlockIndex].optionTitleTweenScale.Tween(focusScale, switchTitleTime, TweenType.QuadOut);
                optionBlocks[currBlockIndex].optionBackgroundTweenAlpha.Tween(0.2f, switchTitleTime, TweenType.QuadOut);
                optionBlocks[currBlockIndex].optionHintTweenAlpha.Tween(1f, switchHintTime, TweenType.QuadOut);

                blockIndex = currBlockIndex;
            }

            switch (optionBlocks[blockIndex].name)
            {
                case "SENSITIVITY":
                    {
                        var val = SingletonBase<UserSettings>.Instance.controlSettings.sensitivity;
                        // Hold input changes the value by 1 on every frame while the key is held.
                        // Holding both keys cancels out.
                        if (GameInput.GetActionHold(InputActionType.NavigationLeft))
                        {
                            val -= 1f;
                        }
                        if (GameInput.GetActionHold(InputActionType.NavigationRight))
                        {
                            val += 1f;
                        }

                        val = Mathf.Clamp(val, sensitivityMin, sensitivityMax);

                        SingletonBase<UserSettings>.Instance.controlSettings.sensitivity = val;
                    }
                    break;

                case "FLY_CONTROL_Y_INVERSE":
                    {
                        // Toggles once per press of either Left or Right.
                        if (GameInput.GetActionOn(InputActionType.NavigationLeft) || GameInput.GetActionOn(InputActionType.NavigationRight))
                        {
                            SingletonBase<UserSettings>.Instance.controlSettings.isDragonInverseY = !SingletonBase<UserSettings>.Instance.controlSettings.isDragonInverseY;
                        }
                    }
                    break;

                case "LANGUAGE":
                    {
                        var index = currentLangIndex;
                        // Interval-hold input steps the language repeatedly while the key is held.
                        if (GameInput.GetActionIntervalHold(InputActionType.NavigationLeft))
                        {
                            index--;
                        }
                        if (GameInput.GetActionIntervalHold(InputActionType.NavigationRight))
                        {
                            index++;
                        }

                        // Mathf.Repeat wraps in both directions: with 3 languages, -1 becomes 2
                        // and 3 becomes 0.
                        index = (int)Mathf.Repeat(index, languageList.Count);

                        // The captions are rebuilt only when the language has actually changed.
                        if(index != currentLangIndex)
                        {
                            currentLangIndex = index;
                            LocalizationManager.CurrentLanguage = languageList[currentLangIndex];
                            SetText();
                        }
                    }
                    break;
            }

            // Runs every frame, so the on/off text and the knob follow the settings even when they
            // were changed elsewhere.
            UpdateOptions();

            // The pause key unpauses and closes this screen only when the screen was opened from a
            // pause.
            if (isFromPause)
            {
                if (GameInput.GetActionOn(InputActionType.Pause))
                {
                    SingletonMonoBase<MainController>.Instance.UnPauseGame();
                    SingletonBase<UIManagerGame>.Instance.HideUI(this);
                }
            }

            base.Update();
        }

        public void UpdateOptions()
        {
            dragonYOptionText.text = LocalizationManager.GetText( SingletonBase<UserSettings>.Instance.controlSettings.isDragonInverseY ? "ON" : "OFF" );

            // sensitivity
            var pos = sliderBlock.transform.localPosition;
            var sensitivity = SingletonBase<UserSettings>.Instance.controlSettings.sensitivity;

            // Maps the sensitivity range onto the track: 27.5 gives (27.5 - 10) / 35 = 0.5, the
            // midpoint between sliderMinX and sliderMaxX. Mathf.Lerp clamps values outside 10 to
            // 45 to the ends of the track.
            pos.x = Mathf.Lerp(sliderMinX, sliderMaxX, (sensitivity - sensitivityMin) / (sensitivityMax - sensitivityMin));

            sliderBlock.transform.localPosition = pos;
        }

        public void SetText()
        {
            sensitivityCaptionText.text = LocalizationManager.GetText("SENSITIVITY");

            // Also sets the on/off text, which UpdateOptions otherwise refreshes every frame.
            dragonYOptionText.text = LocalizationManager.GetText(SingletonBase<UserSettings>.Instance.controlSettings.isDragonInverseY ? "ON" : "OFF");
            dragonYOptionCaptionText.text = LocalizationManager.GetText("FLYING_CONTROL_Y_INVERSE");

            languageCaptionText.text = LocalizationManager.GetText("LANGUAGE");
            languageNameText.text = languageNameList[currentLangIndex];
        }

        protected override bool OnCancel()
        {
            OnBack();

            return base.OnCancel();
        }

        /// <summary>
        /// Does nothing when the screen was not opened from a pause, so a cancel then runs only the
        /// base handling.
        /// </summary>
        public void OnBack()
        {
            if(isFromPause)
            {
                // The pause screen is shown again with its story flag and focus index 2 before
                // this screen is hidden.
                SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.PauseScreen,
                                                             obj =>
                                                             {
                                                                 var pauseUI = obj as UIScreenPause;
                                                                 pauseUI.Init(isPauseFromStory);
                                                                 pauseUI.InitSetFocusIndex(2);
                                                             });

                SingletonBase<UIManagerGame>.Instance.HideUI(this);
            }
        }
    }
}
