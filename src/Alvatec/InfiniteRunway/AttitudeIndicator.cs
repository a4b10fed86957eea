/*
 * A UIControl subclass with render, bounds-change and init methods and a set of line-drawing
 * helpers. Its fields hold a pixels-per-degree scale, a translation matrix, a line width and
 * interval, an outline colour, and the circle radii and angle distance used for the flight-path
 * vector.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.CompilerServices;
    using Alvatec.Framework;
    using Alvatec.RenleLix;
    using Alvatec.InfiniteRunway;
    using Alvatec.InfiniteRunway.Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    
    public class AttitudeIndicator : UIControl
    {
        float pixelsPerDegree;
        bool initialized;
        Matrix translation;
        float lineWidth;
        
        int interval;

        Color outlineColor;

        float flightPathVectorCircleRadius;
        float flightPathVectorHalfCircleRadius;
        float flightPathVectorAngleDist;

        bool enableFlightPathVector;

        public bool EnableFlightPathVector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AttitudeIndicator()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnBoundsChanged()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Init()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }
        
        /// <summary>
        /// A caller that omits lineWidth gets 1f, not the lineWidth field. Inside this method the
        /// parameter hides the field of the same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DrawShadowedLine(ref Vector2 v1, ref Vector2 v2, RenderingContext context, float lineWidth = 1f)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RenderAttitudeIndicator(RenderingContext context)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RenderFlightPathVector(RenderingContext context)
        {
        }
        
        /// <summary>
        /// Takes no endpoints. A call picks between the two DrawShadowedLine overloads by its
        /// argument list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DrawShadowedLine(RenderingContext context)
        {
        }

        /// <summary>
        /// The endpoints and the matrix come by ref, so the method works on the caller's variables
        /// directly. The angle and the shadowPass flag come by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLine(ref Vector2 from, ref Vector2 to, Color color, RenderingContext context, ref Matrix m, int angle, bool shadowPass)
        {
        }
    }
}
