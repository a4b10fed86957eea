/*
 * Holds the instrument model registry and the drawing resources shared behind it. It keeps a
 * description per model with its lifecycle delegates, lookup tables keyed by model and by instance
 * name, one render target with its bindings, a rectangle packer and a reader-writer lock. Its
 * public methods cover registration, per-frame update, drawing by handle or by name, applying an
 * instrument to an aircraft model, and destruction. GetTextureScaleOffset always returns an
 * identity scale and a zero offset.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Alvatec.InfiniteRunway
{
    public static class InstrumentManager
    {
        /// <summary>
        /// Create receives the instance handle, a name and an input list; Update and Render also
        /// receive the rendering context and two ints; BeginUpdate and EndUpdate may stay null,
        /// because Register defaults them to null.
        /// </summary>
        private struct InstrumentDescription
        {
            public string Model;
            public Action<InstrumentHandle, string, string[]> Create;
            public Action<InstrumentHandle> Destroy;
            public Action<InstrumentHandle, GameTime> BeginUpdate;
            public Action<InstrumentHandle, GameTime, RenderingContext, int, int> Update;
            public Action<InstrumentHandle, GameTime, RenderingContext, int, int> Render;
            public Action<InstrumentHandle, GameTime> EndUpdate;
            public int Width;
            public int Height;
        }

        public static bool DisableRender;
        public static bool ForceUpdate;

        public const int MaxInstrumentCount = 2048;

        private static GraphicsDevice graphicsDevice;
        private static RenderTarget2D canvas;
        private static RenderTargetBinding[] canvasBindings;

        private static RectanglePacker rectanglePacker;

        private static InstrumentDescription[] instrumentDescriptions;
        private static Dictionary<string, int> instrumentDescriptionByModel;
        private static int instrumentDescriptionCount;

        private static Dictionary<string, int> instrumentByName;
        private static int instrumentCount;

        /// <summary>
        /// ReaderWriterLockSlim allows many readers or one writer at a time.
        /// </summary>
        private static ReaderWriterLockSlim stateLock;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize(GraphicsDevice device, int rtWidth, int rtHeight)
        {

        }

        /// <summary>
        /// beginUpdate and endUpdate default to null and width and height to 0, so a model can
        /// register with only create, destroy, update and render.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Register(string model, Action<InstrumentHandle, string, string[]> create, Action<InstrumentHandle> destroy, Action<InstrumentHandle, GameTime, RenderingContext, int, int> update, Action<InstrumentHandle, GameTime, RenderingContext, int, int> render, Action<InstrumentHandle, GameTime> beginUpdate = null, Action<InstrumentHandle, GameTime> endUpdate = null, int width = 0, int height = 0)
        {
            
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DestroyAll(StateHandle[] handles)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DestroyAll()
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(GameTime gameTime, RenderingContext rc)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BuildHierarchy()
        {
            
        }

        /// <summary>
        /// Overloaded by handle or by instance name; dstRectangle defaults to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawInstrument(InstrumentHandle handle, RenderingContext rc, Rectangle? dstRectangle = null)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyInstrument(string name, string node, AircraftModel model)
        {
            
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawInstrument(string name, RenderingContext rc, Rectangle? dstRectangle = null)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GetTextureScaleOffset(InstrumentHandle handle, out Vector2 scale, out Vector2 offset)
        {
            // Scale one and offset zero whatever the handle, so callers apply no scaling or shift.
            scale = Vector2.One;
            offset = Vector2.Zero;
        }
    }
}
