using System.Collections.Generic;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    static class ATCUtils
    {
        static Dictionary<char, string> letters;

		/// <summary>
		/// Both dump methods have empty bodies.
		/// </summary>
		public static void DumpMessageOptions(MessageBase msg)
		{
		}

		static void DumpMessageOptionsInternal(List<MessageOption> list, int level)
		{
		}
    }
}
