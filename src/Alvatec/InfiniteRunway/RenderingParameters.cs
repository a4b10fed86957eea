/*
 * Holds rendering flags for billboarding, double-sided drawing, light status and visibility, plus
 * a DepthStencilState. Every property has only a setter, which stores the value in the private
 * field of the same name.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public class RenderingParameters
    {
        private bool billboard;
        private bool doubleSided;
        private bool isLight;
        private bool visible;
        /// <summary>
        /// DepthStencilState is a class, so this field keeps a reference to the object passed in,
        /// and later changes to that object show through it.
        /// </summary>
        private DepthStencilState depthStencilState;

        public bool Billboard { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { this.billboard = value; } }
        public bool DoubleSided { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { this.doubleSided = value; } }
        public bool IsLight { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { this.isLight = value; } }
        public bool Visible { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { this.visible = value; } }
        public DepthStencilState DepthStencilState { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { this.depthStencilState = value; } }
    }
}
