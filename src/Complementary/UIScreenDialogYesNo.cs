/*
 * Shows a two-choice dialog whose content and button labels are looked up by key through
 * LocalizationManager. OnYes and OnNo each hide the dialog first, then pass true or false to the
 * stored callback when it is not null.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenDialogYesNo : UIScreen
    {
        public TextMesh contentText;
        public TextMesh yesText;
        public TextMesh noText;
        Action<bool> callback;

        public void Init(string contentName, string yesName, string noName, Action<bool> callback)
        {
            contentText.text = LocalizationManager.GetText(contentName);
            yesText.text = LocalizationManager.GetText(yesName);
            noText.text = LocalizationManager.GetText(noName);
            this.callback = callback;
        }

        public void OnYes()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);

            if (callback != null)
            {
                callback(true);
            }
        }

        public void OnNo()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);

            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
