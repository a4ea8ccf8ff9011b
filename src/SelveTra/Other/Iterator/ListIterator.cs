/*
 * Index-based iterator: First resets to zero, Next advances, and IsDone becomes true once the
 * index reaches Count.
 */
using System.Collections.Generic;

namespace SelveTra.Other.Iterator
{
    public class ListIterator<Item> : Iterator<Item> where Item : class
    {
        /// <summary>
        /// Holds the caller's list by reference, so changes made to that list are visible during
        /// iteration.
        /// </summary>
        private readonly List<Item> _list;
        private int _current;

        public ListIterator(List<Item> list)
        {
            _list = list;
        }
        public void First() //Reset
        {
            _current = 0;
        }
        public void Next() //MoveNext
        {
            _current++;
        }
        public bool IsDone()
        {
            return _current >= _list.Count;
        }
        public Item CurrentItem() //Current
        {
            // Returns null past the end instead of throwing, which the class constraint on Item
            // permits.
            if (IsDone())
                return null;
            return _list[_current];
        }
    }
}
