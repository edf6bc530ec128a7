/*
 * Keeps whole-game progress flags and a dictionary of per-chapter saves keyed by chapter name,
 * with helpers that read and change lock and completion state. Lookups use TryGetValue, so an
 * unknown name is skipped by the lock and unlock setters and reads as neither locked nor complete.
 * ResetChapters differs: it indexes two chapters by name directly.
 */
using System.Collections.Generic;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class GameSaveData
	{
		public Dictionary<string, ChapterSaveData> chapterData;

        public bool isFirstTimeGame;
	    public bool canSkipIntro;
		public bool tutorialCompleted;
        /// <summary>
        /// Not set in the constructor, so it starts at the int default of 0.
        /// </summary>
        public int numberOfTimesLevelPlayed;

		public GameSaveData()
		{
			chapterData = new Dictionary<string, ChapterSaveData>();

		    tutorialCompleted = false;
            isFirstTimeGame = false;
	        canSkipIntro = false;
	    }

		public void SetTutorialCompleted()
		{
			tutorialCompleted = true;
		}

		public void ResetTutorialCompleted()
		{
			tutorialCompleted = false;
		}

		public void LockChapter(string chapterName)
		{
			ChapterSaveData chapter;
			if (chapterData.TryGetValue(chapterName, out chapter))
			{
				chapter.locked = true;
			}
		}

		public bool IsChapterComplete(string chapterName)
		{
			ChapterSaveData chapter;
			if (chapterData.TryGetValue(chapterName, out chapter))
			{
				// A chapter counts as complete once its evolved dragon was reached.
				return chapter.reachedEvolvedDragon;
			}
			return false;
		}

		public bool IsChapterLocked(string chapterName)
		{
			ChapterSaveData chapter;
			if (chapterData.TryGetValue(chapterName, out chapter))
			{
				return chapter.locked;
			}
			return false;
		}

        public void UnlockChapter(string chapterName)
        {
            ChapterSaveData chapter;
            if (chapterData.TryGetValue(chapterName, out chapter))
            {
                chapter.locked = false;
            }
        }

        public void UnlockAllChapters()
        {
            foreach (var chapter in chapterData)
            {
                chapter.Value.locked = false;
            }
        }

        /// <summary>
        /// Locks every chapter and clears its score and completion, then reopens the two starting
        /// chapters.
        /// </summary>
        public void ResetChapters()
        {
            foreach (var chapter in chapterData)
            {
                chapter.Value.locked = true;
                chapter.Value.reachedEvolvedDragon = false;
                chapter.Value.highscore = 0;
            }

            // The indexer throws KeyNotFoundException if either name is missing from chapterData.
            chapterData["Chapter 1"].locked = false;
			chapterData["Water"].locked = false;
        }
	}
}
