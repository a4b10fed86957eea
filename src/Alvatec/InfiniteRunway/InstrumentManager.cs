/*
 * Keeps a registry of instrument models, each with callbacks and a requested pixel size, and a
 * fixed table of live instruments that each own a packed region of one shared render target.
 * Initialize registers the models, creates the canvas and packer, and must run before Create.
 * Create looks up the model, packs a region, claims the first unnamed slot, publishes the input
 * paths to StateManager and calls the model's Create callback. Update runs once per frame in three
 * read-locked passes: BeginUpdate, then Update and Render drawn into each instrument's viewport on
 * the bound canvas, then EndUpdate. DrawInstrument later copies a region of the canvas to a
 * destination rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SQLitePCL;
using System.Threading;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
    public static partial class InstrumentManager
    {
        /// <summary>
        /// Sizes both the description table and the instrument table.
        /// </summary>
        public const int MaxInstrumentCount = 2048;

        /// <summary>
        /// Only the Render callbacks are skipped; Update callbacks still run and may draw.
        /// </summary>
        public static bool DisableRender = false;

        /// <summary>
        /// Update resets this to false at the start of every frame.
        /// </summary>
        public static bool ForceUpdate = false;

        /// <summary>
        /// Shared canvas that every instrument's viewport is a region of; Initialize disposes and
        /// replaces it.
        /// </summary>
        public static RenderTarget2D canva = null;

        /// <summary>
        /// One binding of the shared canvas per scale; stock MonoGame draws into mip level 0 at
        /// every scale. Only indices 0..MaxScale are filled by Initialize.
        /// </summary>
        private static RenderTargetBinding[][] canvasBindings = new RenderTargetBinding[8][];

        /// <summary>
        /// Stored by Initialize.
        /// </summary>
        private static GraphicsDevice graphicsDevice;
        /// <summary>
        /// Hands out canvas regions to Create; regions are returned only when DestroyAll clears it.
        /// </summary>
        private static RectanglePacker rectanglePacker;

        /// <summary>
        /// Indexed in registration order; unfilled entries have a null Model.
        /// </summary>
        private static InstrumentDescription[] instrumentDescriptions = new InstrumentDescription[MaxInstrumentCount];
        /// <summary>
        /// Maps a model name to its index in instrumentDescriptions.
        /// </summary>
        private static Dictionary<string, int> instrumentDescriptionByModel = new Dictionary<string, int>();
        /// <summary>
        /// Next free description index, incremented by Register.
        /// </summary>
        private static int instrumentDescriptionCount;

        /// <summary>
        /// Caps CurrentScale. With 1, ViewportScale is 1 or 2.
        /// </summary>
        private const int MaxScale = 1;
        /// <summary>
        /// Stored unclamped by SetCurrentScale; CurrentScale clamps it, but Update tests this raw
        /// value.
        /// </summary>
        private static int currentScale;

        /// <summary>
        /// Slot index is the instrument handle; a slot with a null Name is free.
        /// </summary>
        private static Instrument[] instruments = new Instrument[MaxInstrumentCount];
        /// <summary>
        /// Maps an instrument name to its slot index.
        /// </summary>
        private static Dictionary<string, int> instrumentByName = new Dictionary<string, int>();
        /// <summary>
        /// Highest slot claimed since the last DestroyAll; every scan runs up to and including it.
        /// </summary>
        private static int instrumentCount = 0;

        /// <summary>
        /// One slot; a default slot has a null Name, description 0 and Initialized false.
        /// </summary>
        private struct Instrument
        {
            public int DescriptionIndex;
            public string Name;
            public Rectangle Viewport;
            public bool Initialized;

            /// <summary>
            /// The array passed to Create, kept as given.
            /// </summary>
            internal string[] Inputs;
        }

        /// <summary>
        /// Callbacks and canvas size shared by every instrument of one model.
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

            /// <summary>
            /// Size packed for each instance; GetRegisteredInstruments leaves out models whose
            /// Width is 0.
            /// </summary>
            public int Width;
            public int Height;
        }

        /// <summary>
        /// Recursion is allowed, so a thread already holding a read lock can take it again, such as
        /// DrawInstrument called from a callback inside Update's read-locked passes.
        /// </summary>
        private static ReaderWriterLockSlim stateLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public static string[] GetRegisteredInstruments()
        {
            // Scans all MaxInstrumentCount entries; unfilled ones drop out through the null Model
            // test.
            return instrumentDescriptions.Where(x => x.Model != null && x.Width != 0).Select(x => x.Model).ToArray();
        }
        /// <summary>
        /// Registers the models and recreates the shared canvas and packer. Regions packed earlier
        /// refer to the old packer, so this must run before instruments are created.
        /// </summary>
        public static void Initialize(GraphicsDevice device, int rtWidth, int rtHeight)
        {
            RegisterModels();

            graphicsDevice = device;

            int width = rtWidth;
            int height = rtHeight;

            // The null check covers the first call; later calls release the previous canvas before
            // replacing it.
            if (canva != null && !canva.IsDisposed)
            {
                canva.Dispose();
            }

            // Mipmapped, 16-bit Bgr565 with no alpha, no depth buffer and no multisampling; with
            // DiscardContents the contents may be lost each time it is bound, so every instrument
            // redraws its region each frame.
            canva = new RenderTarget2D(
                graphicsDevice,
                width,
                height,
                true,
                SurfaceFormat.Bgr565,
                DepthFormat.None,
                0,
                RenderTargetUsage.DiscardContents);

            // The new packer knows nothing of earlier regions.
            rectanglePacker = new RectanglePacker(rtWidth, rtHeight);

            // Every filled scale binds the same canvas.
            for (int scale = 0; scale <= MaxScale; scale++)
            {
                canvasBindings[scale] = new RenderTargetBinding[] { new RenderTargetBinding(canva) };
            }
        }

        /// <summary>
        /// The first registration of a model wins; a later call with the same model is ignored
        /// without error.
        /// </summary>
        public static void Register(string model, Action<InstrumentHandle, string, string[]> create, Action<InstrumentHandle> destroy, Action<InstrumentHandle, GameTime, RenderingContext, int, int> update, Action<InstrumentHandle, GameTime, RenderingContext, int, int> render, Action<InstrumentHandle, GameTime> beginUpdate = null, Action<InstrumentHandle, GameTime> endUpdate = null, int width = 0, int height = 0)
        {
            int instrumentId;
            if (!instrumentDescriptionByModel.TryGetValue(model, out instrumentId))
            {
                // Post-increment: the first model gets index 0, the second 1.
                instrumentId = instrumentDescriptionCount++;

                instrumentDescriptions[instrumentId] = new InstrumentDescription()
                {
                    Model = model,
                    Create = create,
                    Destroy = destroy,
                    Update = update,
                    Render = render,
                    BeginUpdate = beginUpdate,
                    EndUpdate = endUpdate,
                    Width = width,
                    Height = height
                };

                instrumentDescriptionByModel.Add(model, instrumentId);
            }
        }

        /// <summary>
        /// Returns the existing handle when the name is taken. If the model is unknown, -1 is
        /// returned as the handle. When TryPack fails, -1 is also returned. Inputs must not be
        /// null.
        /// </summary>
        public static InstrumentHandle Create(string model, string name, string[] inputs)
        {
            int handle = -1;

            // The whole lookup, packing, slot claim and Create callback run under one write lock.
            stateLock.EnterWriteLock();

            if (!instrumentByName.TryGetValue(name, out handle))
            {
                // TryGetValue sets handle to 0 on a miss, so it is reset to -1 before the
                // new-instrument path.
                handle = -1;

                int instrumentId;
                if (instrumentDescriptionByModel.TryGetValue(model, out instrumentId))
                {
                    ref InstrumentDescription instrumentDesc = ref instrumentDescriptions[instrumentId];

                    Rectangle viewport = Rectangle.Empty;

                    // When the model's size can't be packed, nothing is claimed and -1 is
                    // returned.
                    if (rectanglePacker.TryPack(instrumentDesc.Width, instrumentDesc.Height, ref viewport))
                    {
                        int index = -1;

                        // First slot with a null Name, so slots freed by Destroy are reused before
                        // new ones.
                        for (int i = 0; i < instruments.Length; i++)
                        {
                            if (instruments[i].Name == null)
                            {
                                index = i;
                                break;
                            }
                        }

                        // Lets the update loops reach the new slot: on an empty table the first
                        // Create takes slot 0 and the count stays 0, and the second takes slot 1
                        // and raises it to 1.
                        if (index > instrumentCount)
                        {
                            instrumentCount = index;
                        }

                        if (index == -1)
                        {
                            index = instrumentCount;
                            instrumentCount++;
                        }

                        for (int i = 0; i < inputs.Length; i++)
                        {
                            // Copied into a per-iteration local so each lambda captures its own
                            // path, not a shared loop variable.
                            string inputPath = inputs[i];

                            string handleName = name + "/inputs/" + i;

                            // State entries are named like "pfd/inputs/0"; an existing entry is
                            // kept, so a reused name keeps its first path.
                            if (StateManager.GetHandle(handleName) == StateHandle.Invalid)
                            {
                                StateManager.Register(handleName, () => { return inputPath; }, null);
                            }
                        }

                        handle = index;

                        // Stored with Initialized false, so if the Create callback throws, the
                        // slot stays named but the Update passes skip it.
                        instruments[handle] = new Instrument()
                        {
                            DescriptionIndex = instrumentId,
                            Name = name,
                            Viewport = viewport,
                            Initialized = false,

                            Inputs = inputs
                        };

                        // Mapped before the callback, so a later Create with this name returns
                        // this handle even if the callback failed.
                        instrumentByName.Add(name, handle);

                        // On failure the write lock is released and the exception rethrown; the
                        // slot, name and packed region stay claimed.
                        try
                        {
                            instrumentDesc.Create((InstrumentHandle)handle, name, inputs);
                        }
                        catch
                        {
                            stateLock.ExitWriteLock();
                            throw;
                        }

                        instruments[handle].Initialized = true;
                    }
                }
            }

            stateLock.ExitWriteLock();

            return (InstrumentHandle)handle;
        }

        /// <summary>
        /// The handles argument is not read, and this behaves the same as DestroyAll(). Slots
        /// are cleared, so they can be reused by later Create calls.
        /// </summary>
        public static void DestroyAll(StateHandle[] handles)
        {
            stateLock.EnterWriteLock();

            // Inclusive bound, matching the update loops.
            for (int i = 0; i <= instrumentCount; i++)
            {
                int instrumentId = instruments[i].DescriptionIndex;

                if (instruments[i].Name != null)
                {
                    // Models without a Destroy callback are skipped by the null-conditional call.
                    instrumentDescriptions[instrumentId].Destroy?.Invoke((InstrumentHandle)i);
                }

                instruments[i] = default;
            }

            instrumentByName.Clear();

            instrumentCount = 0;

            rectanglePacker.Clear();

            stateLock.ExitWriteLock();
        }

        /// <summary>
        /// Runs each named instrument's Destroy callback and resets every slot up to
        /// instrumentCount, then clears the name map, the count and the packer, so the next Create
        /// starts again at slot 0 with the full canvas free.
        /// </summary>
        public static void DestroyAll()
        {
            stateLock.EnterWriteLock();

            for (int i = 0; i <= instrumentCount; i++)
            {
                int instrumentId = instruments[i].DescriptionIndex;

                if (instruments[i].Name != null)
                {
                    instrumentDescriptions[instrumentId].Destroy?.Invoke((InstrumentHandle)i);
                }

                instruments[i] = default;
            }

            instrumentByName.Clear();

            instrumentCount = 0;

            rectanglePacker.Clear();

            stateLock.ExitWriteLock();
        }

        /// <summary>
        /// Releases the slot for reuse by clearing Name. The packer region is not returned. The
        /// invalid handle that Create returns for an unknown model has no slot.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            if (handle == InstrumentHandle.Invalid)
                return;

            stateLock.EnterWriteLock();

            ref Instrument instrument = ref instruments[(int)handle];

            int instrumentId = instrument.DescriptionIndex;

            // The model's Destroy callback runs before the name is removed, still under the write
            // lock.
            instrumentDescriptions[instrumentId].Destroy?.Invoke(handle);

            if (!string.IsNullOrEmpty(instrument.Name))
            {
                instrumentByName.Remove(instrument.Name);
            }

            // A freed slot falls back to description 0, and Update skips it as not initialized.
            instrument.DescriptionIndex = 0;
            // instrumentCount is not lowered, so later scans still visit this freed slot.
            instrument.Name = null;
            instrument.Viewport = default;
            instrument.Initialized = false;

            stateLock.ExitWriteLock();
        }

        public static int CurrentScale
        {
            get
            {
                // For example, SetCurrentScale(3) still reads back as 1.
                return Math.Min(MaxScale, currentScale);
            }
        }

        public static int ViewportScale
        {
            get
            {
                // Gives 1 at scale 0 and 2 at scale 1; Update passes it to rc.End.
                return (int)Math.Pow(2, CurrentScale);
            }
        }

        public static RenderTarget2D CanvaTexture
        {
            get
            {
                return canva;
            }
        }

        public static int CanvaWidth
        {
            get
            {
                // Reads canva, so it needs Initialize to have run; the same holds for CanvaHeight.
                return canva.Width;
            }
        }
        public static int CanvaHeight
        {
            get
            {
                return canva.Height;
            }
        }

        public static void SetCurrentScale(int scale)
        {
            // No clamping here; CurrentScale clamps on read.
            currentScale = scale;
        }

        public static void Update(GameTime gameTime, RenderingContext rc)
        {
            // Three passes follow, each under its own read lock, so a writer can run between them.
            ForceUpdate = false;

            stateLock.EnterReadLock();

            try
            {
                for (int i = 0; i < instrumentCount + 1; i++)
                {
                    ref Instrument instrument = ref instruments[i];

                    int instrumentId = instrument.DescriptionIndex;

                    ref InstrumentDescription instrumentDesc = ref instrumentDescriptions[instrumentId];

                    // Freed slots are skipped because Destroy and DestroyAll clear Initialized.
                    if (instrumentDesc.BeginUpdate != null && instrument.Initialized)
                    {
                        instrumentDesc.BeginUpdate((InstrumentHandle)i, gameTime);
                    }
                }
            }
            finally
            {
                stateLock.ExitReadLock();
            }

            stateLock.EnterReadLock();

            // Binds the canvas before any instrument draws.
            rc.GraphicsDevice.SetRenderTargets(canvasBindings[CurrentScale]);

            for (int i = 0; i < instrumentCount + 1; i++)
            {
                ref Instrument instrument = ref instruments[i];

                // Each instrument's calls sit in their own try, so one failing instrument doesn't
                // stop the rest.
                if (instrument.Name != null && instrument.Initialized)
                {
                    bool drawing = false;

                    try
                    {
                        int instrumentId = instrument.DescriptionIndex;

                        ref InstrumentDescription instrumentDesc = ref instrumentDescriptions[instrumentId];

                        if (instrumentDesc.Update != null)
                        {
                            // With a zero-width viewport Update still runs, but with no viewport
                            // set and no batch opened.
                            if (instrument.Viewport.Width != 0)
                            {
                                // Update draws too (an instrument without a Render callback draws
                                // only there, some others their background under Render), so its
                                // viewport and batch are opened around that call.
                                bool begin = true;

                                if (begin)
                                {
                                    rc.GraphicsDevice.Viewport = new Viewport(instrument.Viewport);
                                    rc.Begin();
                                    drawing = true;
                                }

                                instrumentDesc.Update((InstrumentHandle)i, gameTime, rc, instrument.Viewport.Width, instrument.Viewport.Height);

                                if (begin)
                                {
                                    // The raw currentScale picks the branch: above 1 the batch is
                                    // closed by rc.Clear, otherwise it is ended with
                                    // ViewportScale.
                                    if (currentScale > 1)
                                    {
                                        rc.Clear();
                                    }
                                    else
                                    {
                                        rc.End(ViewportScale);
                                    }
                                    drawing = false;
                                }
                            }
                            else
                            {
                                instrumentDesc.Update((InstrumentHandle)i, gameTime, rc, instrument.Viewport.Width, instrument.Viewport.Height);
                            }
                        }

                        // Runs after Update in a fresh batch on the same viewport, so its output
                        // lands over what Update drew.
                        if (instrumentDesc.Render != null && !DisableRender && instrument.Viewport.Width != 0)
                        {
                            rc.GraphicsDevice.Viewport = new Viewport(instrument.Viewport);
                            rc.Begin();
                            drawing = true;
                            instrumentDesc.Render((InstrumentHandle)i, gameTime, rc, instrument.Viewport.Width, instrument.Viewport.Height);

                            if (currentScale > 1)
                            {
                                rc.Clear();
                            }
                            else
                            {
                                rc.End(ViewportScale);
                            }
                        }
                    }
                    catch
                    {
                        // A failing instrument is skipped; the batch it left open is dropped so
                        // that the next one can begin.
                        if (drawing)
                        {
                            rc.Clear();
                        }
                    }
                }
            }

            stateLock.ExitReadLock();

            stateLock.EnterReadLock();

            try
            {
                // Runs only after every instrument has drawn.
                for (int i = 0; i < instrumentCount + 1; i++)
                {
                    ref Instrument instrument = ref instruments[i];

                    int instrumentId = instrument.DescriptionIndex;

                    ref InstrumentDescription instrumentDesc = ref instrumentDescriptions[instrumentId];

                    if (instrumentDesc.EndUpdate != null && instrument.Initialized)
                    {
                        instrumentDesc.EndUpdate((InstrumentHandle)i, gameTime);
                    }
                }
            }
            finally
            {
                stateLock.ExitReadLock();
            }
        }

        internal static void BuildHierarchy()
        {

        }

        /// <summary>
        /// Copies the instrument's canvas region to dstRectangle, which defaults to that same
        /// region, in its own batch ended at scale 1; the caller sets the render target.
        /// </summary>
        public static void DrawInstrument(InstrumentHandle handle, RenderingContext rc, Rectangle? dstRectangle = null)
        {
            stateLock.EnterReadLock();

            rc.Begin();

            ref Instrument instrument = ref instruments[(int)handle];

            if (!dstRectangle.HasValue)
            {
                dstRectangle = instrument.Viewport;
            }

            rc.DrawImage(CanvaTexture, dstRectangle.Value, instrument.Viewport, Color.White);

            rc.End(1);

            stateLock.ExitReadLock();
        }

        /// <summary>
        /// Reads without the lock; returns the model's description index as an InstrumentHandle
        /// rather than the slot index, with sizes of 0 and Invalid for an unknown name.
        /// </summary>
        public static  InstrumentHandle GetInstrumentSize(string name, out int width, out int height)
        {
            int handle;

            if (instrumentByName.TryGetValue(name, out handle))
            {
                ref Instrument instrument = ref instruments[handle];

                width = instrument.Viewport.Width;
                height = instrument.Viewport.Height;

                return (InstrumentHandle)instrument.DescriptionIndex;
            }

            width = 0;
            height = 0;

            return InstrumentHandle.Invalid;
        }

        public static  void DrawInstrument(string name, RenderingContext rc, Rectangle? dstRectangle = null)
        {
            int handle;

            // Unknown names draw nothing.
            if (instrumentByName.TryGetValue(name, out handle))
            {
                DrawInstrument((InstrumentHandle)handle, rc, dstRectangle);
            }
        }

        /// <summary>
        /// Gives the region as fractions of the canvas: on a 1024x1024 canvas, viewport (256, 0,
        /// 128, 64) gives offset (0.25, 0) and scale (0.125, 0.0625).
        /// </summary>
        internal static void GetTextureScaleOffset(InstrumentHandle handle, out Vector2 scale, out Vector2 offset)
        {
            ref Instrument instrument = ref instruments[(int)handle];

            offset.X = (float)instrument.Viewport.X / CanvaWidth;
            offset.Y = (float)instrument.Viewport.Y / CanvaHeight;

            scale.X = (float)instrument.Viewport.Width / CanvaWidth;
            scale.Y = (float)instrument.Viewport.Height / CanvaHeight;
        }
    }
}
