/*
 * A button that runs actions from a SpecialActionGroup. The constructor records whether any action
 * enables airborne, parking or always use; Update rewrites the button text and current action for
 * the takeoff-test, flight-plan and frequency-tuning cases, then filters the group's actions by
 * those flags and the aircraft's state to pick the current action. A click executes the current
 * action with the name of the next eligible action, which SetCurrentAction finds. Setting Group
 * advances currentActionIndex and selects that action.
 */
using Alvatec.Framework;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class SpecialActionButton : Button
    {
        SpecialActionItem nextAction;
        SpecialActionGroup group;
        bool enableAirborne;
        bool enableParking;
        bool enableAlways;
        int currentActionIndex;

        public SpecialActionButton(SpecialActionGroup group)
            : base()
        {
            this.group = group;
            VerticalContentAlignment = VerticalAlignment.Center;
            // Each scan sets its flag if at least one action has it; the filters in Update and
            // SetCurrentAction need both this flag and the action's own.
            foreach (var item in group.Actions)
            {
                if (item.EnableAirborne)
                {
                    enableAirborne = true;
                    break;
                }
            }

            foreach (var item in group.Actions)
            {
                if (item.EnableParking)
                {
                    enableParking = true;
                    break;
                }
            }

            foreach (var item in group.Actions)
            {
                if (item.EnableAlways)
                {
                    enableAlways = true;
                    break;
                }
            }
        }

        public override void Update(float dt)
        {
            switch(Content)
            {
                case "Initiate Exit Rollout":
                case "Resume Takeoff":
                case "Test Rejected Takeoff":
                    // Resume Takeoff is offered when the takeoff spool and its cutout are set, the
                    // aircraft is past the runway midpoint and more than 30 seconds have passed
                    // since TouchdownTime; touchdown at 100 s and now at 131 s qualifies.
                    if (((Aircraft)Game.Aircraft).IsTakeoffSpool && ((Aircraft)Game.Aircraft).IsTakeoffSpoolCutout && ((Aviator)Game.Aviator).CheckRunwayMarkings(Game.Aircraft, LocalizationMetadataStore.Instance, RunwayMarkingChecks.IsAfterMidPoint) && Application.CurrentTimeInMilliseconds.TotalSeconds - ((Aircraft)Game.Aircraft).TouchdownTime.TotalSeconds > 30)
                    {
                        if(Content!="Resume Takeoff")
                            Content = "Resume Takeoff";
                        // Names are compared ignoring case, and First throws if the group has no
                        // action with that name.
                        CurrentAction = group.Actions.First(a => string.Compare("Resume Takeoff", a.Name, true) == 0);
                    }
                    else if (((Aircraft)Game.Aircraft).IsTakeoffSpool && ((Aircraft)Game.Aircraft).IsTakeoffSpoolCutout && ((Aircraft)Game.Aircraft).OnGround && ((Aviator)Game.Aviator).Runway.GetPosition(ref ((Aircraft)Game.Aircraft).Position, regionType: RegionType.takeoff).ElapsedTime.TotalSeconds >= ((TakeoffRunwayRegionMarking)((Aviator)Game.Aviator).CheckRunwayMarkings(Game.Aircraft, LocalizationMetadataStore.Instance, RunwayMarkingChecks.IsAfterTakeoffStartPoint, RegionType.takeoff)).GetCalculatedAccelerationStopTime(((Aircraft)Game.Aircraft).TakeoffWeight).TotalSeconds)
                    {
                        // This branch runs when the spool conditions hold on the ground and the
                        // time spent in the takeoff region has reached the acceleration-stop time
                        // calculated for the takeoff weight.
                        if (Content != "Initiate Exit Rollout")
                            Content = "Initiate Exit Rollout";
                        CurrentAction = group.Actions.First(a => string.Compare("Initiate Exit Rollout", a.Name, true) == 0);
                    }
                    else
                    {
                        if (Content != "Test Rejected Takeoff")
                            Content = "Test Rejected Takeoff";
                        CurrentAction = group.Actions.First(a => string.Compare("Test Rejected Takeoff", a.Name, true) == 0);
                    }
                    break;
                case "Cancel IFR Flight Plan":
                    // After the cancellation the text changes, so this case no longer matches on
                    // later updates.
                    if (((Aircraft)Game.Aircraft).HasCancelledFlightPlan)
                        Content = "Flight Plan Cancelled";
                    break;
                case "Tune Frequency - Manual":
                    // Runs on every Update while the text is unchanged: Tune Frequency executes
                    // with the value at currentActionIndex when in range, then the action named by
                    // the text is restored.
                    CurrentAction = group.Actions.First(a => string.Compare("Tune Frequency", a.Name, true)==0);
                    if (Values.Count > currentActionIndex)
                        group.ExecuteAction(CurrentAction, Values[currentActionIndex]);

                    CurrentAction = group.Actions.First(a => string.Compare(Content, a.Name, true) == 0);
                    break;
                case "Tune Frequency - Automatic":
                    if (CurrentAction == null || CurrentAction.Name != Content)
                        CurrentAction = group.Actions.First(a => string.Compare(Content, a.Name, true) == 0);

                    // Executed on every Update while this text is shown; the action is looked up
                    // again only when its name differs from the text.
                    group.ExecuteAction(CurrentAction);
                    break;
            }

            if (group!=null && group.Actions != null)
            {
                // Because && binds tighter than ||, the last line holds two alternatives: a
                // parking action on the ground away from the starting spot, or Cancel IFR Flight
                // Plan while IsTaxiing is 0.
                var actions = group.Actions.Where(a =>
                    (enableAlways && a.EnableAlways)
                    || (a.EnableAirborne && enableAirborne && Game.Aircraft.OnGround == false)
                    || (a.EnableParking && enableParking && Game.Aircraft.OnGround == true && !Game.Aircraft.Bounds.Intersects(((Aviator)Game.Aviator).Runway.StartingSpot.Position) || a.Name=="Cancel IFR Flight Plan" && ((Aircraft)Game.Aircraft).IsTaxiing == 0)
                    )
                    .ToArray();
                // One eligible action is selected directly; with several, the second is selected
                // only when the current action's name equals the text, so CurrentAction must be
                // set by then.
                if (actions.Length == 1)
                    SetCurrentAction(actions[0]);
                else if (actions.Length > 1)
                {
                    if (CurrentAction.Name == Content)
                        SetCurrentAction(actions[1]);
                }
            }

            base.Update(dt);
        }

        protected override void OnButtonClicked()
        {
            if (group != null && CurrentAction != null)
                group.ExecuteAction(CurrentAction, nextAction == null ? null : nextAction.Name);

            base.OnButtonClicked();
        }

        private void SetCurrentAction(SpecialActionItem currentAction)
        {
            this.CurrentAction = currentAction;
            // SkipWhile stops at the current action, so the search includes it; by precedence the
            // exact-type test applies only to the always alternative, and the airborne alternative
            // does not check OnGround here.
            this.nextAction = group.Actions.SkipWhile(a => a != CurrentAction).FirstOrDefault(a => a.GetType() == typeof(SpecialActionItem) && (enableAlways && a.EnableAlways)
                    || (a.EnableAirborne && enableAirborne)
                    || (a.EnableParking && enableParking));

            var valueActionItem = this.CurrentAction as ValueActionItem;
            var definition = (Values == null || Values.Count==0) ? null : Values[0];

            // this means new action group was selected by jogeye button, so we reset the default value to 0
            if (valueActionItem != null && (definition==null || definition.Description!=valueActionItem.Name))
            {
                // SetValues also resets currentActionIndex to 0, which the Group setter then
                // increments.
                SetValues(valueActionItem);
				OnValueChanged();
			}
        }

        private void SetValues(ValueActionItem valueActionItem)
        {
            currentActionIndex = 0;
            Values.Clear();
            foreach (var valueItem in valueActionItem.ValueRange)
            {
                Values.Add(new ValueDefinition<ValueActionItem>() { Description = valueItem.Description, Value = valueItem });
            }
        }

        public SpecialActionGroup Group
        {
            set
            {
                group = value;
                // The index is incremented before use, so with index 0 the first assignment
                // selects Actions[1]; an index past the end throws.
                currentActionIndex++;

                var action = group.Actions[currentActionIndex];
                var valueAction = action as ValueActionItem;

                if (valueAction!=null)
                    SetValues(valueAction);

                SetCurrentAction(action);
            }
        }
    }
}
