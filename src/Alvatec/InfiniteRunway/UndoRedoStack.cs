/*
 * Keeps a global history of reversible actions in two shared static stacks. Undo reverts the
 * newest action and moves it to the redo stack, and Redo re-executes it and moves it back. Each
 * undo and redo is reported to Analytics under the action's ToString.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
	public abstract class ActionBase
	{
		public string Name;
		protected ActionBase()
		{
		}
		public abstract void Execute();
		public abstract void Undo();
	}

	public static class UndoRedoStack
	{
		static Stack<ActionBase> stack = new Stack<ActionBase>();
		static Stack<ActionBase> redoStack = new Stack<ActionBase>();

		/// <summary>
		/// Only records the action without calling Execute; any new action drops the redo history.
		/// </summary>
		public static void Push(ActionBase action)
		{
			stack.Push(action);
			redoStack.Clear();
		}

		public static void Undo()
		{
            if (stack.Count != 0)
            {
                var action = stack.Pop();
                var properties = new Dictionary<string, string>();
                properties.Add("Action", action.ToString());
                Analytics.TrackEvent("ActionStack.Undo", properties);
                action.Undo();
                redoStack.Push(action);
            }
		}

		public static void Redo()
		{
            if (redoStack.Count != 0)
            {
                var action = redoStack.Pop();
                var properties = new Dictionary<string, string>();
                properties.Add("Action", action.ToString());
                Analytics.TrackEvent("ActionStack.Redo", properties);
                action.Execute();
                stack.Push(action);
            }
		}

		/// <summary>
		/// Valid only while the undo stack has an entry; Stack.Peek throws
		/// InvalidOperationException when it is empty.
		/// </summary>
		public static string CurrentUndoActionName
		{
			get { return stack.Peek().Name; }
		}
	}
}
