/*
 * Holds the process-wide FMOD system used by every Sound. Initialize must run before any Sound
 * plays: it creates the system, initializes it with 32 channels and sets 3D settings.
 */
using System;
using FMOD;

namespace Alvatec.Framework.Audio
{
	class fModSoundSystem
	{
		private static FMOD.System system;

		public static FMOD.System System
		{
			get { return system; }
			set { system = value; }
		}

		static void CheckError(RESULT result)
		{
			
		}

		internal static void Initialize()
		{					
			RESULT result = Factory.System_Create(ref system);
			CheckError(result);

			uint version = 0;
			result = system.getVersion(ref version);		
			CheckError(result);
			
			result = system.init(32, INITFLAGS.NORMAL, global::System.IntPtr.Zero);
			CheckError(result);
			
			result = system.set3DSettings(1, 1, 1);
		}
	}
}
