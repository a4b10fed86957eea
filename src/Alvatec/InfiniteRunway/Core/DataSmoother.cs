/*
 * Keeps the newest pushed values first and drops the oldest once the count passes capacity; with
 * capacity left at 0, each push is dropped at once.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    public class DataSmoother
    {
        public int Capacity
        {
            set
            {
                capacity = value;
            }
        }

        int capacity;
        System.Collections.Generic.LinkedList<float> _data = new System.Collections.Generic.LinkedList<float>();

        public void PushData(float data)
        {
            _data.AddFirst(data);

            if (_data.Count > capacity)
                _data.RemoveLast();
        }
    }
}
