/*
 * Keeps one active Script globally and forwards frame updates and rendering to it.
 */
namespace Alvatec.Scripting
{
	public class ScriptManager
	{		
		public static Script Script { get; private set; }

		public static void StartScript(Script script)
		{
			Script = script;
			Script.Completed = false;
			Script.Start();
		}

		public static void Update(float dt)
		{			
			if (Script != null)
			{
				Script.Update(dt);
			}
		}

		public static void Render()
		{
			if (Script != null)
			{
				Script.Render();
			}
		}

		public static void StopScript()
		{
			Script = null;
		}

		public static void RestartScript()
		{
			if (Script != null)
			{
				Script.Completed = false;
				// The script's start position is reset before Start restarts it from its first
				// action.
				Script.SetStartPosition();
				Script.Start();
			}
		}
	}
}
