/*
 * Contract for a type with a Copy method that takes a sample of T.
 */
namespace TelmeLor.Framework
{
	public interface ICopyable<T> 
	{
		void Copy(T sample);
	}
}
