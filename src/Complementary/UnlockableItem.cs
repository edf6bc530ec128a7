/*
 * Data holder for one unlockable entry's unlocked and viewed flags. Both start false and can be
 * set independently, with no rule tying one to the other.
 */
namespace TelmeLor.Complementary
{
    public class UnlockableItem 
    {
        bool _isUnlocked;
        bool _isViewed;

        public UnlockableItem()
        {
            _isUnlocked = false;
            _isViewed = false;
        }

        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            set { _isUnlocked = value; }
        }

        public bool IsViewed
        {
            get { return _isViewed; }
            set { _isViewed = value; }
        }
    }
}
