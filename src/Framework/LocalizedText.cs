/*
 * Shows a localized string on a TextMesh on the same GameObject. Awake caches the TextMesh and
 * fills it by looking up textName in LocalizationManager, so the manager must be initialized
 * before this object wakes. SetAndRefreshText switches to another key and updates the text at
 * once.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
    public class LocalizedText : MonoBehaviourBase
    {
        public string textName;

        private TextMesh textMesh;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // Guarded by the base flag so the component lookup happens only once.
                textMesh = GetComponent<TextMesh>();
            }

            base.InitOnce();
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        #region Unity methods

        protected override void Awake()
        {
            InitOnce();
            RefreshText();
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected virtual void Update()
        {
        }
        #endregion

        public void SetAndRefreshText(string textName)
        {
            this.textName = textName;
            RefreshText();
        }

        public void RefreshText()
        {
            if (textMesh != null)
            {
                // A key that is missing, or a language with no table, sets the text to null.
                textMesh.text = LocalizationManager.GetText(textName);
            }
        }
    }
}
