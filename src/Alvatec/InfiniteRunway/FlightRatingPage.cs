/*
 * Declares a rating page on PageBase with two float reputation fields, a grade control, and five
 * text blocks for reputation, violation count, penalty, reputation earned and standing. Two of its
 * handlers take a Task<bool>, the shape of a continuation on an asynchronous yes/no result.
 */
using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    class FlightRatingPage : PageBase
    {
        float currentReputation;
        float targetReputation;

        GradeControl control;

        TextBlock currentReputationTextBlock;
        TextBlock violationCountTextBlock;
        TextBlock penaltyTextBlock;
        TextBlock reputationEarnedTextBlock;
        TextBlock currentStandingTextBlock;

        public FlightRatingPage() : base()
        {
        }

        private void standingTextBlock_Clicked(object sender, EventArgs e)
        {
        }

        void control_Clicked(object sender, EventArgs e)
        {

        }

        public override void Udpate(float dt)
        {

        }

        private void resDelegate(System.Threading.Tasks.Task<bool> res)
        {
        }

        private void result_delegate(Task<bool> res2)
        {
        }
    }
}
