/*
 * Base for the UI controls here. It holds layout state (Bounds and the touch rectangle derived
 * from it, margin, alignment), appearance (background, opacity, font), a data context, and the
 * touch gestures it turns into events. Input arrives through OnFingerPressed, OnFingerReleased,
 * OnFingerMoved and OnPinch. A Stopwatch started on each press is checked every Update to tell a
 * click from a long press. Focus and input capture are static, so at most one control holds each
 * at a time. Subclasses plug in through virtual hooks such as UpdateDataContext, OnBoundsChanged,
 * UpdateFont and InvalidateLayout.
 */
using System;
using System.Diagnostics;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public partial class UIControl : IDisposable
	{
        /// <summary>
        /// Each event starts with an empty handler, so raising it works with no subscribers.
        /// </summary>
        public event EventHandler<PinchActionEventArgs> Pinched = (sender, e) => { };
        private ScalingType scalingType;
    
        public event EventHandler PinchedCompleted = (sender, e) => { };
        public event EventHandler Tapped = (sender, e) => { };
    
        /// <summary>
        /// Static: SetFocus raises it with the newly focused control as sender.
        /// </summary>
        public static event EventHandler FocsedControlChanged = (sender, e) => { };
        public event EventHandler Clicked = (sender, e) => { };
        public event EventHandler<TouchActionEventArgs> FingerMoved = (sender, e) => { };
        public event EventHandler<TouchActionEventArgs> FingerPressed = (sender, e) => { };
        public event EventHandler<TouchActionEventArgs> FingerReleased = (sender, e) => { };
        public event EventHandler<TouchActionEventArgs> FingerDoubleTap = (sender, e) => { };
        public event EventHandler<TouchActionEventArgs> LongPress = (sender, e) => { };
        private int touchInputPriority;
        private object tag;
        private object _dataContext;
        private int depth;
    
        public ScalingType ScalingType
        {
            get { return this.scalingType; }
            set { this.scalingType = value; }
        }
    
        public virtual void OnScalingTypeUpdated()
        {
        }
    
        public int TouchInputPriority
        {
            get { return this.touchInputPriority; }
            set { this.touchInputPriority = value; }
        }
    
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
    
        public object DataContext
        {
            get { return this._dataContext; }
            // The value is stored before UpdateDataContext runs, so overrides read the new
            // context. The hook runs on every assignment, even of the same object.
            set { this._dataContext = value; this.UpdateDataContext(); }
        }
    
        public int Depth
        {
            get { return this.depth; }
            set { this.depth = value; }
        }
    
        public Color background;
    
        public Color Background
        {
            get { return this.background; }
            set 
            { 
            	this.background = value;
            }
        }
    
        private Margin margin;
    
        public Margin Margin
        {
            get { return this.margin; }
            set 
            { 
            	this.margin = value;
            }
        }
    
		private bool enabled;

		public virtual bool Enabled {
			get { return this.enabled; }
			set {
				this.enabled = value;
			}
		}
	
		private string name;

		public string Name
		{
			get { return this.name; }
			set 
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Scales the background image tint in Render; starts at 1.
		/// </summary>
		protected float opacity;

        public float Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }
    
		private HorizontalAlignment horizontalAlignment;

		public HorizontalAlignment HorizontalAlignment {
			get { return this.horizontalAlignment; }
			set {
				this.horizontalAlignment = value;
            }
        }
	
		private VerticalAlignment verticalAlignment;

		public VerticalAlignment VerticalAlignment {
			get {
				return this.verticalAlignment;
			}
			set {
				this.verticalAlignment = value;
			}
		}

        private bool visibility;

		public virtual bool Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
        }
    
		/// <summary>
		/// The getter reads the field, but the setter goes through the virtual Visibility, so on a
		/// ContainerControl setting IsVisible also reaches the children.
		/// </summary>
		public bool IsVisible
        {
            get { return this.visibility; }
            set { this.Visibility = value; }
        }
    
        private bool isDirty;

        protected Rectangle bounds;
		
        public Rectangle Bounds {
        	get {
				return this.bounds;
			}
        	set {
				// The hooks run only on an actual change, in this order: OnBoundsChanged,
				// OnTransformedBoundsChanged, then the touch rectangle is rebuilt.
				if (this.bounds != value) {
					this.bounds = value;
                    this.OnBoundsChanged();
                    // Controls are drawn untransformed: their bounds are their transformed bounds.
                    this.OnTransformedBoundsChanged();
					this.isDirty = true;
                    this.UpdateTouchBounds();
				}
			}
		}
	
        private int touchBoundsOffsetX;
        private int touchBoundsOffsetY;
		
        public int TouchBoundsOffsetX
		{
			set 
			{
                this.touchBoundsOffsetX = value;
                // Changing an offset marks the touch rectangle dirty and rebuilds it at once.
                this.touchBoundsDirty = true;
                this.UpdateTouchBounds();
			}
		}
	
		public int TouchBoundsOffsetY
		{
			set 
			{
                this.touchBoundsOffsetY = value;
                this.touchBoundsDirty = true;
                this.UpdateTouchBounds();
			}
		}
	
        public Rectangle TouchBounds
		{
			protected set;
			get;
		}

        private bool touchBoundsDirty;

        /// <summary>
        /// TouchBounds is Bounds shifted by the offsets, with the size unchanged. Example: Bounds
        /// (10, 20, 32, 32) with offsets 5 and -4 gives (15, 16, 32, 32).
        /// </summary>
        protected virtual void UpdateTouchBounds()
		{
            Rectangle touchBounds = this.Bounds;
            touchBounds.X = (touchBounds.X + this.touchBoundsOffsetX);
			touchBounds.Y = (touchBounds.Y + this.touchBoundsOffsetY);
            this.TouchBounds = touchBounds;
            this.touchBoundsDirty = false;
		}
	
		/// <summary>
		/// Reads Bounds directly; there is no separate transformed rectangle.
		/// </summary>
		public int TransformedBoundsX
		{
			get
			{
				return this.Bounds.X;
			}
		}

		public int TransformedBoundsY
		{
			get
			{
				return this.Bounds.Y;
			}
		}
	
		public int ActualWidth
		{
			get
			{
				return this.Bounds.Width;
			}
		}

		public int ActualHeight
		{
			get
			{
				return this.Bounds.Height;
			}
		}

        private UIControl parent;

		public UIControl Parent {
			get { return this.parent; }
			set {
				this.parent = value;
			}
		}
    
        /// <summary>
        /// Assigning here does not raise FocsedControlChanged; SetFocus does.
        /// </summary>
        public static UIControl FocusedControl {
            get { return UIControl.focusedControl; }
            set { UIControl.focusedControl = value; }
        }
		
        public bool IsFocused
        {
            get { return (object)this == UIControl.focusedControl; }
        }
	
        private static UIControl focusedControl;

        /// <summary>
        /// The change event is raised only when focus moves to a different control.
        /// </summary>
        public virtual void SetFocus()
		{
			if (UIControl.focusedControl != this)
			{
				UIControl.focusedControl = this;
                this.OnFocusedControlChanged();
			}
		}
	
        protected virtual void OnFocusedControlChanged()
		{
			if (UIControl.FocsedControlChanged != null)
				UIControl.FocsedControlChanged(this, new EventArgs());
		}

        private static UIControl capturedInputControl;
    
        public static UIControl CapturedInputControl
        {
            get { return UIControl.capturedInputControl; }
            set { UIControl.capturedInputControl = value; }
        }
        public bool HasCapturedInput
        {
            get { return (object)this == UIControl.capturedInputControl; }
        }

        /// <summary>
        /// True only while no control holds the capture, this one included.
        /// </summary>
        public bool CanCaptureInput
        {
            get { return UIControl.capturedInputControl == null; }
        }
    
        /// <summary>
        /// Takes the capture without checking CanCaptureInput, replacing any other holder.
        /// </summary>
        public void CaptureInput()
        {
            UIControl.capturedInputControl = this;
        }
    
        /// <summary>
        /// Static: frees the capture no matter which control holds it.
        /// </summary>
        public static void ReleaseCapture()
        {
            UIControl.capturedInputControl = null;
        }
        protected static int capturedTime;
        private int _font;

        public virtual int Font
        {
            get { return this._font; }
            set { this._font = value; }
        }
        private string _fontFamily;
        private float _fontSize;

        /// <summary>
        /// Unlike FontSize, this calls UpdateFont on every assignment, even of the same family.
        /// </summary>
        public string FontFamily
        {
            get { return this._fontFamily; }
            set
            {
                this._fontFamily = value;
                this.UpdateFont();
            }
        }
        public float FontSize
        {
            get { return this._fontSize; }
            set
            {
                // Setting the same size again does nothing, so an UpdateFont that sets the size
                // it computed ends there.
                if (this._fontSize == value)
                    return;
                this._fontSize = value;
                this.UpdateFont();
            }
        }
    
        public virtual void UpdateFont()
        {
        }
    
        /// <summary>
        /// Bounds goes through its setter because (0, 0, 32, 32) differs from the default empty
        /// rectangle. OnBoundsChanged and UpdateTouchBounds therefore run here, including subclass
        /// overrides, before the subclass constructor body.
        /// </summary>
        public UIControl()
		{
			this.Bounds = new Rectangle(0, 0, 32, 32);
            this.background = new Color(0, 0, 0, 0);
			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.VerticalAlignment = VerticalAlignment.Stretch;
			this.opacity = 1f;
			this.Visibility = true;
			this.enabled = true;
		}
    
        /// <summary>
        /// The image is drawn into Bounds only when one is set and the control is visible.
        /// Color.White * opacity scales every channel, so an opacity of 0.5 gives a half-strength
        /// white tint.
        /// </summary>
        public virtual void Render(RenderingContext context)
        {
            if (this.BackgroundImage != null && this.visibility)
                context.DrawImage(this.BackgroundImage, this.Bounds, Color.White * this.opacity);
        }
    
        /// <summary>
        /// The loading text is drawn only between BeginAsyncOperation and EndAsyncOperation;
        /// updates counts the frames it was drawn.
        /// </summary>
        public virtual void RenderAsyncOperationOverlay(RenderingContext context)
        {
            if (!this.asyncOperationPending)
                return;
            context.DrawString(this.asyncLoadingText, this.overlayX, this.overlayY, UIUtils.GetFont(Theme.DefaultFontFamily, Theme.TextSizes.Normal), Color.White);
            this.updates = (this.updates + 1);
        }
    
        private int pressIndex;
    
        protected Stopwatch pressTimer;

        private int updates;
        private float overlayX;
        private float overlayY;
    
        protected int touchCount;

		protected float totalTraveledDistance;
		
		protected bool firstPinch;
		protected float currentDiff;
		protected float previousDiff;
		protected bool pinching;
		
        protected bool longPressCalled;
    
        protected virtual void RenderFocusedOutline(RenderingContext context)
        {
        }
    
        /// <summary>
        /// Bindings are applied every frame. The long-press check is skipped once a long press has
        /// fired, until the next OnFingerPressed clears the flag.
        /// </summary>
        public virtual void Update(float p)
        {
            this.ApplyPropertyBindings();
            if (this.longPressCalled)
                return;
			this.CheckLongPress();
        }
    
        /// <summary>
        /// Fires at most once per press: a running timer past 300 ms sets longPressCalled and stops
        /// the timer. It runs only from Update, so detection happens at frame granularity.
        /// </summary>
        protected virtual void CheckLongPress()
        {
			if (this.pressTimer != null && this.pressTimer.IsRunning && this.pressTimer.ElapsedMilliseconds > 300L)
			{
                this.longPressCalled = true;
				this.pressTimer.Stop();
				TouchActionEventArgs e = new TouchActionEventArgs(TouchAction.LongPress);
				this.OnLongPress(e);
            }
        }
    
        protected virtual void OnClicked()
        {
            if (this.Clicked == null)
                return;
            this.Clicked((object)this, new EventArgs());
        }
    
        public bool disposed;

		protected bool fingerDown;
    
        protected virtual void UpdateDataContext()
        {
        }
    
        protected virtual void OnBoundsChanged()
        {
        }

        protected virtual void OnTransformedBoundsChanged()
		{
		}
	
        /// <summary>
        /// The value is floored before new Bounds are built, so 10.7 becomes 10 and -0.5 becomes
        /// -1. X, Y and Width are kept, and the Bounds setter's hooks run.
        /// </summary>
        public float Height
        {
            get { return this.Bounds.Height; }
            set { this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, (int)Math.Floor((double)value)); }
        }
    
        public float Width
        {
            get { return this.Bounds.Width; }
            set { this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, (int)Math.Floor((double)value), this.Bounds.Height); }
        }
    
        internal virtual void InvalidateLayout()
        {
        }
    
        private bool asyncOperationPending;
    
        private string asyncLoadingText;
    
        public bool FingerDown
        {
            get { return this.fingerDown; }
        }
    
        /// <summary>
        /// Marks the finger as down after raising FingerMoved, even if no press was seen.
        /// </summary>
        internal virtual void OnFingerMoved(TouchActionEventArgs e)
        {
            if (this.FingerMoved != null)
                this.FingerMoved((object)this, e);
            this.fingerDown = true;
        }
    
        protected virtual void OnLongPress(TouchActionEventArgs e)
        {
            if (this.LongPress == null)
                return;
            this.LongPress((object)this, e);
        }
    
        protected void ApplyOpacity(RenderingContext context)
        {
        }
    
        protected void PopOpacity(RenderingContext context)
        {
        }

        /// <summary>
        /// Starts a press: clears the long-press flag, remembers the finger index so the release
        /// can be matched, and restarts the timer, creating it on first use.
        /// </summary>
        internal virtual void OnFingerPressed(TouchActionEventArgs e)
        {
            this.longPressCalled = false;
            this.fingerDown = true;
            this.pressIndex = e.Index;
            if (this.pressTimer == null)
                this.pressTimer = new Stopwatch();
            this.pressTimer.Restart();
            if (this.FingerPressed != null)
                this.FingerPressed((object)this, e);
        }
    
        protected virtual void OnFingerDoubleTap(TouchActionEventArgs e)
        {
            if (this.FingerDoubleTap == null)
                return;
            this.FingerDoubleTap((object)this, e);
        }
    
        /// <summary>
        /// Click and tap need the press's finger index, no long press, and at most 300 ms elapsed.
        /// Example: a release at 250 ms raises Clicked then Tapped, and a release after a long
        /// press raises neither. A release at 350 ms before any Update has run also raises neither,
        /// because the timer stops here. FingerReleased is raised for every release, matched or
        /// not.
        /// </summary>
        internal virtual void OnFingerReleased(TouchActionEventArgs e)
        {
            if (e.Index == this.pressIndex && !this.longPressCalled)
            {
                if (this.pressTimer != null && this.pressTimer.ElapsedMilliseconds <= 300L)
                {
                    this.OnClicked();
                    this.OnTap(e);
                }
                if (this.pressTimer != null)
                    this.pressTimer.Stop();
            }
            if (this.FingerReleased != null)
                this.FingerReleased((object)this, e);
            this.fingerDown = false;
            // Pinched always holds at least the empty handler, so firstPinch is reset on every
            // release.
            if (this.Pinched != null)
            {
                this.firstPinch = false;
            }
        }
		
		private void OnPinchedCompleted()
		{
            this.firstPinch = false;
			if (this.PinchedCompleted!= null)
                this.PinchedCompleted(this, new EventArgs());
		}
	
        internal virtual void OnPinch(PinchActionEventArgs e)
        {
			if (this.Pinched != null)
			{
				this.Pinched(this, e);
			}
        }
    
        /// <summary>
        /// Raises Tapped with a plain EventArgs; the touch arguments in e are not passed on.
        /// </summary>
        internal virtual void OnTap(TouchActionEventArgs e)
        {
            if (this.Tapped == null)
                return;
            this.Tapped((object)this, new EventArgs());
        }
	
		public virtual void Dispose()
		{
        }
    
        public bool OverrideCapturedInputs
        {
            get { return this.overrideCapturedInputs; }
            set { this.overrideCapturedInputs = value; }
        }
    
        /// <summary>
        /// processingText shows in the overlay drawn by RenderAsyncOperationOverlay until
        /// EndAsyncOperation is called.
        /// </summary>
        public void BeginAsyncOperation(string processingText = "Loading...")
        {
            this.asyncLoadingText = processingText;
            this.asyncOperationPending = true;
        }
    
        public void EndAsyncOperation()
        {
            this.asyncOperationPending = false;
        }
        
        /// <summary>
        /// Static, so one setting applies to all controls.
        /// </summary>
        public static bool DisableUICaching
        {
            get { return UIControl.disableUICaching; }
            set { UIControl.disableUICaching = value; }
        }
        
        public static bool EnableOffScreenRendering
        {
            get { return UIControl.enableOffScreenRendering; }
            set { UIControl.enableOffScreenRendering = value; }
        }

		public float TotalTraveledDistance {
			get { return this.totalTraveledDistance; }
			set {
				this.totalTraveledDistance = value;
			}
		}

		public bool ClippedByParent { get; internal set; }

		private static bool disableUICaching;
		private static bool enableOffScreenRendering;
		private bool overrideCapturedInputs;

		/// <summary>
		/// Empty drag-and-drop hooks for subclasses; the position is passed by ref.
		/// </summary>
		internal virtual void Dropped(ref Vector2 vector2, object originControl, object tag)
		{
		}

		internal virtual void DraggingOver (ref Vector2 vector2, object tag)
		{
		}
	}
}
