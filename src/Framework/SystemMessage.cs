/*
 * Routes dialogs that need player input through one handler and runs a completion callback when
 * each one closes. SystemMessageCenter keeps one slot for error dialogs and one slot shared by
 * both save-data dialogs. A Show call made while its slot is busy is ignored along with its
 * callback. Init must run before any Show or Update call, since they use the handler it creates.
 */
using System;
using UnityEngine;

namespace TelmeLor.Framework
{
    /// <summary>
    /// Base handler whose display methods do nothing. Its update methods return false, so a dialog
    /// shown through this base class never reports finished.
    /// </summary>
    public class ErrorDialogHandler
    {
        public ErrorDialogHandler() { }

        public virtual void Init()
        {
        }

        public virtual bool UpdateErrorDialog()
        {
            return false;
        }

        public virtual bool UpdateSaveDataDialog()
        {
            return false;
        }

        public virtual void ShowErrorDialog(int errorCode)
        {
        }

        public virtual void ShowSaveDataDialogNoSave()
        {
        }

        public virtual void ShowSaveDataDialogNoSaveDead()
        {
        }
    }

    //关于系绕需要玩家交互的信息统一处理和分发

    public static class SystemMessageCenter
    {
        static System.Action errorDialogCallback;

        static System.Action saveDataDialogCallback;

        static bool hasErrorDialog;

        static bool hasSaveDataDialog;

        static ErrorDialogHandler errorDialogHandler;

        public static void Init()
        {
            errorDialogHandler = new ErrorDialogHandler();
            errorDialogHandler.Init();
        }

        public static void Update()
        {
            // Polled each frame. The flag is cleared before the callback runs, and the callback
            // runs at most once per dialog.
            if (hasErrorDialog)
            {
                bool dialogFinished = errorDialogHandler.UpdateErrorDialog();

                if (dialogFinished)
                {
                    hasErrorDialog = false;
                    if (errorDialogCallback != null)
                    {
                        errorDialogCallback();
                        errorDialogCallback = null;
                    }
                }
            }

            if (hasSaveDataDialog)
            {
                bool dialogFinished = errorDialogHandler.UpdateSaveDataDialog();

                if (dialogFinished)
                {
                    hasSaveDataDialog = false;
                    if (saveDataDialogCallback != null)
                    {
                        saveDataDialogCallback();
                        saveDataDialogCallback = null;
                    }
                }
            }
        }

        /// <summary>
        /// The error code reaches the handler only when no error dialog is pending.
        /// </summary>
        public static void ShowErrorDialog(int errorCode, Action callback)
        {
            if (!hasErrorDialog)
            {
                hasErrorDialog = true;
                errorDialogCallback = callback;
                errorDialogHandler.ShowErrorDialog(errorCode);
            }
        }

        /// <summary>
        /// Both save-data variants share hasSaveDataDialog, so only one of them can be pending at a
        /// time.
        /// </summary>
        public static void ShowSaveDataDialogNoSave(Action callback)
        {
            if (!hasSaveDataDialog)
            {
                hasSaveDataDialog = true;
                saveDataDialogCallback = callback;
                errorDialogHandler.ShowSaveDataDialogNoSave();
            }
        }

        public static void ShowSaveDataDialogNoSaveDead(Action callback)
        {
            if (!hasSaveDataDialog)
            {
                hasSaveDataDialog = true;
                saveDataDialogCallback = callback;
                errorDialogHandler.ShowSaveDataDialogNoSaveDead();
            }
        }
    }
}
