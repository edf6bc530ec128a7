/*
 * Lazily creates one shared T; for value types default(T) is non-null and is returned, otherwise
 * new T() is built.
 */
namespace TelmeLor {
    public class SingletonBase<T> where T : new() {
        protected static T _instance;
        public static T Instance {
            get {
                if ( _instance == null )
                    _instance = default(T) != null ? default(T) : new T();
                return _instance;
            }
        }
    }
}
