/*
 * A JogControl that fades in at speed 10 and out at speed 40; its touch and update handling pass
 * straight through to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
	public class SystemsJogControl :JogControl
	{      
        public SystemsJogControl() : base()
        {
            FadeInSpeed = 10;
            FadeOutSpeed = 40;
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            base.OnFingerPressed(e);
        }


		public override void Update(float p)
		{
			base.Update(p);
		}
	}
}
