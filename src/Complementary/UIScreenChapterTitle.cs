/*
 * Chapter title screen whose Init passes one localized text name to both the title label and its
 * shadow label, keeping the two identical.
 */
using UnityEngine;

using TelmeLor.Framework;

namespace TelmeLor.Complementary {
    public class UIScreenChapterTitle : UIScreen
    {
        public LocalizedText titleText;
        public LocalizedText titleShadowText;
        GeneralTimer timer = new GeneralTimer();


        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {

            }
            
            base.InitOnce();
        }

        public void Init(string textName)
        {
            titleText.SetAndRefreshText(textName);
            titleShadowText.SetAndRefreshText(textName);
        }
    } 
}
