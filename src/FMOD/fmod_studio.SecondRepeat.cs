/*
 * Declares sequential-layout structs and a flags enum for passing FMOD Studio data to and from
 * native code: a piecewise linear mapping held as a point count and two unmanaged pointers,
 * plugin-instance and programmer-sound properties, and command-recording options.
 */
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PieceWiseLinearMapping
    {
        public int             numpoints;
        public IntPtr          pointparamvalues;
        public IntPtr          pointpositions;
    }
}

namespace FMOD.Studio
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FMOD_STUDIO_PLUGIN_INSTANCE_PROPERTIES
    {
        /// <summary>
        /// LPStr marshals the name as a pointer to a null-terminated ANSI string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string            name;
        public IntPtr            dsp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FMOD_STUDIO_PROGRAMMER_SOUND_PROPERTIES
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string name;
        public IntPtr sound;
        public int subsoundIndex;
    }

    /// <summary>
    /// Values combine with bitwise OR, and NORMAL, being zero, means no option is set.
    /// </summary>
    [Flags]
    public enum RECORD_COMMANDS_FLAGS : uint
    {
        /* 0x00000000 */
        NORMAL                      = 0,

        /* 0x00000001 */
        FILEFLUSH                   = 1,
    }
}
