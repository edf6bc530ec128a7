/*
 * Holds one chapter's saved progress: a lock flag, a high score, whether the evolved dragon was
 * reached, and an array of unlockable items that stays null until InitializeUnlockableData sizes
 * and fills it.
 */
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class ChapterSaveData
	{
		public bool locked;
		public int highscore;
		public bool reachedEvolvedDragon;

        public UnlockableItem[] unlockables;

        public ChapterSaveData()
        {
            this.locked = false;
            this.highscore = 0;
            this.reachedEvolvedDragon = false;
        }

		public void InitializeUnlockableData(int number)
		{
			unlockables = new UnlockableItem[number];
			for (int i = 0; i < number; i++)
			{
				unlockables[i] = new UnlockableItem();
			}
		}


		public void UnlockItem(int index)
		{
			// InitializeUnlockableData must run first; an index at or past the array length is
			// ignored.
			if (index < unlockables.Length)
			{
				unlockables[index].IsUnlocked = true;
			}
		}

		public void ViewItem(int index)
		{
			if (index < unlockables.Length)
			{
				unlockables[index].IsViewed = true;
			}
		}
	}
}
