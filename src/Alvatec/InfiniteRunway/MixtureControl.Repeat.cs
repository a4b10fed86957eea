/*
 * Declares a button-derived control that pairs with a Slider and reacts to touch, pause and
 * modal-dialog changes. Alongside the slider it keeps a current and target alpha for fading, a
 * state handle, start and stop texts, a string builder and three floats.
 */
using Alvatec.Framework;
using Alvatec.Framework.Input;
using Alvatec.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Alvatec.InfiniteRunway
{
    public class MixtureControl : Button
    {
        /// <summary>
        /// Readable by anyone but settable only by this class or its subclasses.
        /// </summary>
        public float FadeInSpeed { get; protected set; }
        public float FadeOutSpeed { get; protected set; }
        /// <summary>
        /// Both alpha values start at 1, so a new control begins with current equal to target.
        /// </summary>
        protected float currentAlpha = 1f;
        protected float targetAlpha = 1f;
        private StateHandle mixtureState;
        private String startText;
        private String stopText;
        private System.Text.StringBuilder builder = new System.Text.StringBuilder();
        private Slider slider;
        private float valueDown;

        private float thumbDown;
        private float textDown;


        public MixtureControl(string rootPath, int index): base()
		{
		}

		internal override void OnFingerPressed(TouchActionEventArgs e)
		{
		}

		internal override void OnFingerMoved(TouchActionEventArgs e)
		{
		}

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
        }

        private void Instance_Paused(object sender, EventArgs e)
        {
        }

        private void Close()
        {
        }

        private void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
        }

		public override void Update(float dt)
		{
		}

        protected override void OnButtonClicked()
        {
        }

        private void Slider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
        }

        public override void Render(RenderingContext context)
		{
		}
	}
}
