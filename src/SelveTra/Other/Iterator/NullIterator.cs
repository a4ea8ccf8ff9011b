/*
 * Empty iterator: IsDone is always true and CurrentItem always null, so any loop over it ends
 * immediately.
 */
namespace SelveTra.Other.Iterator
{
    public sealed class NullIterator<T> : Iterator<T> where T : class
    {
        public T CurrentItem()
        {
            return null;
        }

        public void First()
        {
        }

        public bool IsDone()
        {
            return true;
        }

        public void Next()
        {
        }
    }
}
