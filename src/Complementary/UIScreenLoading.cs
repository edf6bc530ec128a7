/*
 * Loading screen that on each Init either shows one randomly picked localized hint with its title
 * or hides both. A hint appears only when the caller asks for one and the user's hint setting is
 * on.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenLoading : UIScreen
    {
        public GameObject hintTitleObj;
        public LocalizedText hintContentText;
        public string[] hintCandidates, hintCandidatesPS4;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                hintContentText.InitOnce();
            }

            base.InitOnce();
        }

        public void Init(bool showHint)
        {
            if (showHint && SingletonBase<UserSettings>.Instance.miscSettings.showHint)
            {
                hintTitleObj.SetActive(true);
                hintContentText.gameObject.SetActive(true);

                string hintCandidate = string.Empty;
                // Random.Range with int arguments excludes the upper bound, so the index runs from
                // 0 to Length - 1: with 3 hints it is 0, 1 or 2. The array must not be empty.
                hintCandidate = hintCandidates[Random.Range(0, hintCandidates.Length)];
                hintContentText.SetAndRefreshText(hintCandidates[Random.Range(0, hintCandidates.Length)]);
            }
            else
            {
                hintTitleObj.SetActive(false);
                hintContentText.gameObject.SetActive(false);
            }
        }
    }
}
