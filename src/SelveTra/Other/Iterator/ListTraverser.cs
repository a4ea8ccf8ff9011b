/*
 * Walks a list through ListIterator and passes each item to ProcessItem until one returns false.
 * It returns that false, or true if every item succeeds.
 */
using System.Collections.Generic;

namespace SelveTra.Other.Iterator
{
    public abstract class ListTraverser<Item> where Item : class
    {
        private ListIterator<Item> _iterator;
        protected abstract bool ProcessItem(Item item);
        public ListTraverser(List<Item> aList)
        {
            _iterator = new ListIterator<Item>(aList);
        }
        public bool Traverse()
        {
            // Starting from false means an empty list reports false, the same as a failed item.
            bool result = false;
            _iterator.First();
            while (!_iterator.IsDone())
            {
                result = ProcessItem(_iterator.CurrentItem());
                if (!result)
                {
                    break;
                }
                _iterator.Next();
            }
            return result;
        }
    }
}
