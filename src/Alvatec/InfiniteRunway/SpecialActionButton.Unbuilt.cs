/*
 * Cycles a group's special actions on one button, showing the current action's name in upper case
 * and re-enabling itself each frame from aircraft state and the first action's requirements. A
 * click applies the next action to the user aircraft, queues it to ATC when an entity exists, and
 * advances. Update resyncs when the group's CurrentIndex differs.
 */
using System;
using Alvatec.InfiniteRunway.Core;
namespace Alvatec.InfiniteRunway;

public class SpecialActionButton : Button
{
	public SpecialActionGroup Group { get; set; }
	private SpecialActionItem nextAction;

	private bool enableAirborne;
	private bool enableParking;
	private bool enableAlways;


	private int currentActionIndex = 0;

	public SpecialActionButton(SpecialActionGroup group)
	{
		Group = group;
		// Needs at least two actions; requirements are read once from the first action only.
		nextAction = Group.Actions[1];
		var currentAction = Group.Actions[0];
		Text = currentAction.Name.ToUpper();
		if (currentAction.Requirements != null)
		{
			foreach (var r in currentAction.Requirements)
			{
				if (r == "Parking")
				{
					enableParking = true;
				}
				if (r == "Airborne")
				{
					enableAirborne = true;
				}
			}
		}
		else
		{
			enableAlways = true;
		}
	}


	public override void Update(float dt)
	{
		Enabled = false;
		if(UserAircraft.Instance.State.IsOnGround && UserAircraft.Instance.State.IsBraking && enableParking)
		{
			Enabled = true;
		}

		if (!UserAircraft.Instance.State.IsOnGround && enableAirborne)
		{
			Enabled = true;
		}

		if (enableAlways)
		{
			Enabled = true;
		}
		if (Group.CurrentIndex != currentActionIndex)
		{
			SetCurrentAction(Group.Actions[Group.CurrentIndex]);
		}
		base.Update(dt);
	}

	protected override void OnButtonClicked()
	{
		var newAction = nextAction;

		// A result of -1 skips the ATC update.
		int actionStateIndex = UserAircraft.Instance.SetSpecialActionState(newAction.Name, false);
		if (ATCManager.Entity != null && actionStateIndex != -1)
		{
			ATCManager.QueueStateUpdate(ATCManager.Entity.ID, actionStateIndex, newAction.Name, false);
		}
		SetCurrentAction(newAction);
		base.OnButtonClicked();
	}

	private void SetCurrentAction(SpecialActionItem currentAction)
	{
		// calculate the next action
		int nextIndex = 0;
		currentActionIndex = 0;
		Text = currentAction.Name.ToUpper();
		for (int i = 0; i < Group.Actions.Length; i++)
		{
			if (Group.Actions[i].Equals(currentAction))
			{
				currentActionIndex = i;
				nextIndex = i + 1;
				break;
			}
		}
		// Wraps around, e.g. with 3 actions, current 2 gives next 0; an action not found leaves
		// current 0 and next 0.
		nextIndex = nextIndex % Group.Actions.Length;
		nextAction = Group.Actions[nextIndex];

		// Checked whenever any action but the first is current.
		Checked = currentActionIndex != 0;
	}
}
