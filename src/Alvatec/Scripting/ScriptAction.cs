/*
 * One step of a Script, driven through optional start, update and completed callbacks, with an
 * optional timeout.
 */
using System;
using System.Diagnostics;

namespace Alvatec.Scripting
{
	public class ScriptAction
	{
		private Stopwatch watch;
		
		public float ActionTimeout { get; set; }
		public Action<ScriptAction> StartAction { get; set; }
		public Action<ScriptAction, float> UpdateAction { get; set; }
		public Action<ScriptAction> CompletedAction { get; set; }
		public bool Completed { get; set; }

		public virtual void Start()
		{	
			Completed = false;
			watch = Stopwatch.StartNew();
			if (StartAction != null)
			{
				StartAction(this);
			}
		}
		
		public virtual void Update(float dt)
		{
			if (UpdateAction != null)
			{
				UpdateAction(this, dt);
			}
			
			// A zero timeout disables the check. A zero dt also skips it. Elapsed time is
			// wall-clock time since Start, not summed dt.
			if (ActionTimeout != 0 && dt != 0)
			{
				if (watch.Elapsed.TotalSeconds >= ActionTimeout)
				{
					Completed = true;
				}
			}
		}
		
		internal void Complete()
		{
			if (CompletedAction != null)
			{
				CompletedAction(this);
			}
		}
	}
}
