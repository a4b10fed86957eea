using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Random whole numbers from min up to (not including) max.
    /// </summary>
    public static class Rand
    {
        static readonly Random random = new Random();

        public static int Get(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
