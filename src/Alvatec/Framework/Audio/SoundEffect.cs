/*
 * Loads an .ogg asset from the title's Content folder fully into memory and hands the bytes to
 * FMOD to create a sound, adding 3D mode when asked. The file name and 3D flag are stored so
 * Reload can create the sound again with the same settings after Unload has released it. The
 * static speed, Doppler and distance values are plain stored settings. MasterVolume reads and
 * writes the master channel group of the shared fModSoundSystem.System, and reads as 0 while no
 * system exists.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.Framework.Audio
{
    public class SoundEffect
    {
        String filename;
        FMOD.Sound sound;
        bool is3d;

        public String Filename
        {
            get { return this.filename; }
            set { this.filename = value; }
        }

        public FMOD.Sound Sound
        {
            get { return this.sound; }
            set { this.sound = value; }
        }

        public bool Is3d
        {
            get { return this.is3d; }
            set { this.is3d = value; }
        }

        /// <summary>
        /// Releases the FMOD sound if one exists; a second call finds null and does nothing.
        /// </summary>
        public void Unload()
        {
            if (sound != null)
            {
                sound.release();
            }

            // set Sound to null, useful when deleting entities
            this.sound = null;
        }

        /// <summary>
        /// Uses whatever Filename and Is3d hold, so they must be set, normally by an earlier Load.
        /// </summary>
        internal void Reload()
        {
            Load(filename, is3d);
        }

        public void Load(String filename, bool is3d)
        {
            this.filename = filename;
            // For filename "sfx/boom" this opens "Content/sfx/boom.ogg".
            Stream s = TitleContainer.OpenStream("Content/" + filename + ".ogg");

            /* Create a memory stream to read it in */
            MemoryStream memStream = new MemoryStream();
            s.CopyTo(memStream);
            // CopyTo leaves the position at the end, so without this rewind the Read below would
            // get no bytes.
            memStream.Seek(0, SeekOrigin.Begin);

            /* Read in the whole shebang */
            byte[] data = new byte[memStream.Length];
            int length = (int)memStream.Length;
            memStream.Read(data, 0, length);
            memStream.Close();
            memStream.Dispose();

            // create sound from bytes
            FMOD.CREATESOUNDEXINFO exinfo = new FMOD.CREATESOUNDEXINFO();
            // FMOD expects cbsize to hold the marshalled size of the struct.
            exinfo.cbsize = Marshal.SizeOf(exinfo);
            // With OPENMEMORY this byte count tells FMOD how much of data makes up the file.
            exinfo.length = (uint)length;

            this.is3d = is3d;
            // OPENMEMORY makes createSound treat data as the file's contents, not as a file name.
            FMOD.MODE mode = FMOD.MODE.HARDWARE | FMOD.MODE.OPENMEMORY;
            if (this.is3d)
            {
                mode |= FMOD.MODE._3D;
            }
            // The created sound is written into the sound field through the ref argument.
            fModSoundSystem.System.createSound(data, mode, ref exinfo, ref sound);
        }

        public static float SpeedOfSound
        {
            get;
            set;
        }

        public static float DopplerScale
        {
            get;
            set;

        }

        public static float DistanceScale
        {
            get;
            set;
        }

        public static float MasterVolume
        {
            get
            {
                float volume = 0;
                if (fModSoundSystem.System != null)
                {
                    FMOD.ChannelGroup chanGroup = null;
                    fModSoundSystem.System.getMasterChannelGroup(ref chanGroup);
                    chanGroup.getVolume(ref volume);
                }
                return volume;
            }
            set
            {
                if (fModSoundSystem.System != null)
                {
                    FMOD.ChannelGroup chanGroup = null;
                    fModSoundSystem.System.getMasterChannelGroup(ref chanGroup);
                    chanGroup.setVolume(value);
                }
            }
        }
    }
}
