using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Marks a type whose members a trimming linker must keep (the mobile builds); the desktop
    /// build keeps every member, so the mark only carries its setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
