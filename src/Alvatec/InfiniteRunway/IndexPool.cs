/*
 * Hands out integer indices from 0 to size-1 off a stack that Rent and Return lock. A returned
 * index goes back on top and is the next one rented.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    public class IndexPool
    {
        private int capacity;
        private Stack<int> freeIndices;

        /// <summary>
        /// Pushes size-1 down to 0, so a pool of size 3 rents 0, then 1, then 2.
        /// </summary>
        public IndexPool(int size)
        {
            capacity = size;
            freeIndices = new Stack<int>(size);
            for (int indice = 0; indice < size; indice++)
            {
                freeIndices.Push((size - indice) - 1);
            }
        }

        public int Rent()
        {
            lock (freeIndices)
            {
                return freeIndices.Pop();
            }
        }

        public void Return(int index)
        {
            lock (freeIndices)
            {
                freeIndices.Push(index);
            }
        }

        public int IndicesInUse => capacity - freeIndices.Count;
        public int Capacity => capacity;
    }
}
