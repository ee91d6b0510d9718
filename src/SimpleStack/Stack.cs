/*
 * A minimal array-backed LIFO stack: Push writes at _size and doubles the array when full, while
 * Pop and Peek read the slot at _size - 1.
 */
using System;
using System.Collections.Generic;

namespace SimpleStack
{
    public class Stack<T>
    {
        private T[] _array;
        private const int _defaultCapacity = 6;
        private int _size;

        public Stack()
        {
            _array = new T[_defaultCapacity];
            _size = 0;
        }

        public Stack(int initialCapacity)
        {
            // Requests below 6 are raised to 6.
            if (initialCapacity < _defaultCapacity)
            {
                initialCapacity = _defaultCapacity;
            }
            _array = new T[initialCapacity];
            _size = 0;
        }

        public void Push(T item)
        {
            if (_size == _array.Length)
            {
                // e.g. the 7th push into a default stack grows it from 6 to 12 slots.
                T[] newArray = new T[2 * _array.Length];
                Array.Copy(_array, 0, newArray, 0, _size);
                _array = newArray;
            }
            _array[_size++] = item;
        }

        public T Pop()
        {
            if (_size == 0)
            {
                // Pop and Peek on an empty stack throw System.Exception.
                throw new Exception("stack is empty!");
            }
            T result = _array[--_size];
            _array[_size] = default(T); // Free memory quickly.
            return result;
        }

        public T Peek()
        {
            if (_size == 0)
            {
                throw new Exception("stack is empty!");
            }
            return _array[_size - 1];
        }

        public void Clear()
        {
            // Only used slots are cleared; capacity is kept.
            Array.Clear(_array, 0, _size); 
            _size = 0;
        }

        public int Count
        {
            get
            {
                return _size;
            }
        }

        public bool Contains(T obj)
        {
            int count = _size;
            // Scans from top to bottom calling Equals on each stored element, so a null element
            // reached in the scan throws.
            while (count-- > 0)
            {
                if (_array[count].Equals(obj))
                {
                    return true;
                }
            }
            return false;
        }        
    }
}
