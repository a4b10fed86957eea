using System;
using System.Reflection;

namespace Alvatec.Framework
{
    public static class AssemblyExtension
    {
        public static DateTime GetBuildDateTime (this Assembly assembly)
        {
            Version version = assembly.GetName().Version;
            return new DateTime(2000, 1, 1).Add(new TimeSpan(TimeSpan.TicksPerDay * version.Build +    // days since 1 January 2000
                                      TimeSpan.TicksPerSecond * 2 * version.Revision));              // seconds since midnight, (multiply by 2 to get original)
        }
    }
}
