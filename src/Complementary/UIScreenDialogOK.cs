/*
 * Shows a one-button message dialog. One Init formats the content with string.Format and a single
 * parameter, while the other uses the text as given, and both store the callback. OnOK hides the
 * dialog before invoking the callback if one was set, and Back acts like OK.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenDialogOK : UIScreen
    {
        public TextMesh contentText;
        public TextMesh okText;
        Action callback;

        public void Init(string contentName, object contentParam, string okName, Action callback)
        {
            contentText.text = string.Format(contentName, contentParam);
            okText.text = okName;
            this.callback = callback;
        }

		public void Init(string contentName, string okName, Action callback)
		{
			contentText.text = contentName;
			okText.text = okName;
			this.callback = callback;
		}

        public void OnOK()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);

            if (callback != null)
            {
                callback();
            }
        }

        protected override void OnBack()
        {
            OnOK();

            base.OnBack();
        }
    }
}
