/*
 * Static holder for a word array, assigned through the write-only Words property; the static
 * constructor does no work.
 */
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Persistent_Data.Cloud
{
    public static class UserInputChecker
    {
        private static string list;
        private static string[] array;
        public static string[] Words
        {
            set
            {
                array = value;
            }
        }

        static UserInputChecker()
        {
        }
    }
}
