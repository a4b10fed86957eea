/*
 * Runs a list of ScriptActions one at a time. Update forwards dt to the current action and
 * advances when that action reports Completed. After the last action the script marks itself
 * Completed, which fires OnCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.Scripting
{
	public class Script
	{		
		private bool completed = false;
		private List<ScriptAction> actions = new List<ScriptAction>();
		protected int actionIndex;

		public string Name { get; set; }
		public string Description { get; set; }
		public string LongDescription { get; set; }
		public bool Completed {
			get { return completed; }
			set { 
				completed = value;
				// OnCompleted fires every time true is assigned, even if the script was already
				// completed.
				if (completed)
				{
					OnCompleted();
				}
			}
		}

		protected virtual void OnCompleted()
		{			
			
		}
		
		public List<ScriptAction> Actions {
			get { return actions; }
			set { actions = value; }
		}
		public ScriptAction CurrentAction { get; private set; }

		public void SkipCurrentScriptAction()
		{
			if (CurrentAction != null)
			{
				CurrentAction.Completed = true;
			}
			GoToNextAction();						
		}

		public virtual void Start()
		{
			actionIndex = 0;
			// First() throws on an empty action list, so a script needs at least one action.
			CurrentAction = actions.First();
			CurrentAction.Start();
		}
		
		public virtual void Update(float dt)
		{
			if (Completed)
			{
				return;
			}
			
			CurrentAction.Update(dt);
			
			if (CurrentAction.Completed)
			{
				GoToNextAction();								
			}
		}
		
		public virtual void Render()
		{
		}

		private void GoToNextAction()
		{
			if (CurrentAction != null)
			{
				// The finished action gets its Complete callback before the next one starts.
				CurrentAction.Complete();
			}

			actionIndex++;
			if (actionIndex >= actions.Count)
			{
				// CurrentAction becomes null here; Update's early return on Completed keeps it
				// from being used.
				CurrentAction = null;
				Completed = true;
			}
			else
			{								
				CurrentAction = actions[actionIndex];
				CurrentAction.Start();
			}
		}

		public virtual void SetStartPosition()
		{

		}
	}
}
