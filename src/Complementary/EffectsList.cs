namespace TelmeLor.Complementary
{
    public partial class EffectsManager
    {
        /// <summary>
        /// One name per effect prefab under Resources/Effects. No effect is named anywhere in the
        /// game, and the folder is not part of it, so there are none.
        /// </summary>
        public enum EffectsList
        {
        }
    }
}
