/*
 * Draws one texture scaled into the control's bounds. Setting Source loads a texture by name from
 * ApplicationInfo.AssetFile after disposing the control and its current texture. Setting Bitmap
 * directly also records the texture's aspect ratio. Render draws the whole texture into Bounds,
 * tinted by the colour times the opacity and flipped by SpriteEffect, and Dispose releases the
 * texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Content;

namespace Alvatec.InfiniteRunway
{
    #region Image
    public class Image : UIControl
    {
        /// <summary>
        /// Width divided by height of the last non-null bitmap; for example, 512x256 gives 2.0.
        /// Assigning null leaves the previous value in place.
        /// </summary>
        private float currentAspectRatio = 0;
        private float currentX = 0;
        private Stretch stretch = Stretch.Uniform;
        private Color color = Color.White;
        private string _source;

        #region Properties
        public Stretch Stretch
        {
            set { stretch = value; }
        }

		public Color Color
		{
			set { color = value; }
		}

		public SpriteEffect SpriteEffect { get; set; }

        public string Source
        {
            set
            {
                Console.WriteLine(value);
                // Assigning the same name again returns here, so repeated assignments do not
                // reload or dispose anything.
                if (_source == value)
                    return;

				// This calls the control's whole Dispose, which disposes the current bitmap and
				// also runs the base control's Dispose before the new texture is loaded.
				Dispose ();
				_source = value;
				CurrentResourceType = ResourceType.Local;
				Bitmap = AssetManager.Manager.LoadTexture (ApplicationInfo.AssetFile, value);
            }
        }
        #endregion

        #region OnBoundsChanged
        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
        }
        #endregion

        #region Render
        public override void Render(RenderingContext context)
        {
            // Nothing is drawn while there is no bitmap or while BlockRendering is set.
            if (Bitmap == null)
                return;

            if (BlockRendering == true)
                return;

            currentX = Bounds.X;

			// The source rectangle is the full texture, so it is scaled to fill Bounds.
			// Multiplying the colour by the opacity scales alpha as well, so White at 0.5 opacity
			// draws at about half strength.
			context.DrawImage(Bitmap, new Rectangle((int)(currentX), Bounds.Y, Bounds.Width, Bounds.Height), new Rectangle(0, 0, Bitmap.Width, Bitmap.Height), color * opacity, (SpriteEffects)SpriteEffect);
        }
        #endregion

        #region Image
        public Image()
        {
        }

        public object Clone()
        {
            // This is a shallow copy: the clone shares the same Texture2D, so disposing either one
            // leaves the other holding a disposed texture.
            return MemberwiseClone();
        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            // Bitmap is set to null after disposal, so a second Dispose skips the texture.
            if (Bitmap != null)
            {
                Bitmap.Dispose();
                Bitmap = null;
            }
            base.Dispose();
        }
        #endregion

        Texture2D bitmap;
        public Texture2D Bitmap
        {
            get { return bitmap; }
            set
            {
                bitmap = value;
                if (bitmap != null)
                    currentAspectRatio = ((float)bitmap.Width / (float)bitmap.Height);
            }
        }

        public ResourceType CurrentResourceType { get; set; }

        public bool BlockRendering { get; set; }

        float rotation;
        public float Rotation
        {
            set
            {
                rotation = value;
            }
        }

        float scale;
        public float Scale
        {
            set
            {
                scale = value;
            }
        }
    }
    #endregion
}
