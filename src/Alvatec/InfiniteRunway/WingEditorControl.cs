/*
 * Shows one PartLiftParameters table as a graph of lift value against angle and lets the user drag
 * point values, smooth the curve and copy it to matching parts. Render draws a dim overlay,
 * applies mouse-wheel zoom to XRange and YRange, then draws axes, grid lines and the curve clipped
 * to the inner rectangle. A finger press picks the nearest point, a move changes that point's
 * value or pans the view, and a release copies the table when synchronizing is checked. ToWindow
 * and ToGraph convert between graph units and pixels with the current ranges, so drawing and hit
 * testing use the same mapping.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    #region WingEditorControl
	public class WingEditorControl : Grid
    {
        #region Editor Mode
        public enum ModifierMode { None, ScaleX, ScaleY, MoveX, MoveY}
        #endregion
        #region Members
        /// <summary>
        /// Holds the graph coordinates of the last press, drawn in the graph's top-left corner.
        /// </summary>
        StringBuilder log = new StringBuilder();
        /// <summary>
        /// Index into Parameters.Angles and Values of the point being dragged; -1 means none.
        /// </summary>
        int selectedPointIndex = -1;
        RectangleShape wingEditorRectangle;
        ContextMenuEx modeContextMenu;
        ModifierMode currentMode = ModifierMode.None;
        CheckBox synchronizeCheckbox;
        /// <summary>
        /// Set once a drag changes a value, so a release propagates only real edits.
        /// </summary>
        bool pointMoved;
        Button modeButton;
        /// <summary>
        /// Press position in graph units, not pixels.
        /// </summary>
        Vector2 fingerDownPosition;
        #endregion
        #region Constructor
        public WingEditorControl()
        {
            // The XAML is loaded with a 0.125 custom multiplier and DPI scaling, then the scaling
            // type is set to Resolution and the multiplier gets its saved value back.
            float oldCustomMultiplier = DisplayInformation.CustomMultiplier;
            DisplayInformation.CustomMultiplier = 0.125f;
            UIUtils.ScalingType = ScalingType.Dpi;
            Canvas canvas = XamlLoader.Load(@"UI/Pages/WingEditorControl.xaml");
            AddChild(0, 0, canvas.Children.First<UIControl>());

            Button cancelButton = canvas.FindControl("cancelButton") as Button;
            cancelButton.ButtonClicked += new EventHandler(CancelButton_ButtonClicked);
            synchronizeCheckbox = canvas.FindControl("synchronizeCheckbox") as CheckBox;
            synchronizeCheckbox.ButtonClicked += applyToAllButton_ButtonClicked;
            Button saveButton = canvas.FindControl("saveButton") as Button;
            saveButton.ButtonClicked += new EventHandler(saveButton_ButtonClicked);
            Button loadButton = canvas.FindControl("loadButton") as Button;
            loadButton.ButtonClicked += new EventHandler(loadButton_ButtonClicked);
            modeButton = canvas.FindControl("modeButton") as Button;
            modeButton.ButtonClicked += new EventHandler(modeButton_ButtonClicked);
            Button smoothButton = canvas.FindControl("smoothButton") as Button;
            smoothButton.ButtonClicked += new EventHandler(smoothButton_ButtonClicked);
            UIUtils.ScalingType = ScalingType.Resolution;

            wingEditorRectangle = canvas.FindControl("wingEditorRectangle") as RectangleShape;
            DisplayInformation.CustomMultiplier = oldCustomMultiplier;

            // Initial view: angles from -45 to 45 on X and lift values from -7 to 7 on Y.
            XRange = new Range(-45, 45);
            YRange = new Range(-7, 7);
        }
        #endregion
        #region Private
        /// <summary>
        /// Three-point moving average over interior points. Neighbours are read from the unchanged
        /// Parameters.Values, so each average uses unsmoothed data, and the first and last values
        /// stay fixed. For example, 0, 3, 9, 3 becomes 0, 4, 5, 3, since (0+3+9)/3 = 4 and
        /// (3+9+3)/3 = 5. The result is copied to matching parts whether or not the checkbox is
        /// set.
        /// </summary>
        private void smoothButton_ButtonClicked(object sender, EventArgs e)
        {
            float[] values = Parameters.Values.ToArray();
            for (int i = 1; i < values.Length-1; i++)
            {
                values[i] = (Parameters.Values[i-1] + Parameters.Values[i] + Parameters.Values[i+1])/3;
            }
            Array.Copy(values, Parameters.Values, values.Length);
            ApplyToAll(); 
        }
        /// <summary>
        /// Creates the menu once, then refills it with the ModifierMode names on each opening,
        /// marks the entry for currentMode and opens it at the button's top-right corner.
        /// </summary>
        private void modeButton_ButtonClicked(object sender, EventArgs e)
        {
            if (modeContextMenu == null)
            {
                modeContextMenu = new ContextMenuEx();
                modeContextMenu.ItemClicked += new EventHandler(ModeContextMenu_ItemClicked);
            }
            var enumType = typeof(ModifierMode);
            Array values = Enum.GetValues(enumType);
            var names = Enum.GetNames(enumType);
            modeContextMenu.ItemsSource = names;
            for (int i = 0; i < values.Length; i++)
            {
                var enumValue = values.GetValue(i);
                if ((int)enumValue == (int)currentMode)
                {
                    modeContextMenu.SelectedItem = enumValue;
                }
            }
            modeContextMenu.Open(new Vector2(modeButton.TransformedBounds.Right, modeButton.TransformedBounds.Y));
        }
        /// <summary>
        /// The items are enum names, so the chosen string parses back to a mode; Enum.Parse throws
        /// for a string that is not a member name.
        /// </summary>
        private void ModeContextMenu_ItemClicked(object sender, EventArgs e)
        {
            var mode = Enum.Parse(typeof(ModifierMode), (string)modeContextMenu.SelectedItem);
            currentMode = (ModifierMode)mode;
        }
        private void loadButton_ButtonClicked(object sender, EventArgs e)
        {
        }
        private void saveButton_ButtonClicked(object sender, EventArgs e)
        {
        }
        private void applyToAllButton_ButtonClicked(object sender, EventArgs e)
        {
        }
       
        /// <summary>
        /// Copies the edited table's Angles and Values into root and tip tables of parts in
        /// UserAircraft.Instance.Configuration, which is read here rather than through the edited
        /// part. Surface groups are: left or right flap; right aileron together with None; and
        /// elevator. A target surface outside these groups copies nothing. Array.Copy throws
        /// ArgumentException when a target array is shorter than the source.
        /// </summary>
        private void ApplyToAll() 
        {
            PartLiftParameters parameters = Parameters;
            eSections targetSurface = Parameters.Part.ControlSurface;
            foreach (WingDefinition wing in UserAircraft.Instance.Configuration.WingDefinitions)
            {
                foreach(WingPartDefinition part in wing.WingPartDefinitions)
                {
                    bool copyThis = false;
                    // matching flap type
                    if (targetSurface == eSections.LeftFlap || targetSurface == eSections.RightFlap)
                    {
                        if(part.ControlSurface == eSections.LeftFlap || part.ControlSurface == eSections.RightFlap)
                        {
                            copyThis = true;
                        }
                    }
                    // matching aileron type
                    if (targetSurface == eSections.RightAileron || targetSurface == eSections.None)
                    {
                        if (part.ControlSurface == eSections.RightAileron || part.ControlSurface == eSections.None)
                        {
                            copyThis = true;
                        }
                    }
                    // matching elevator type
                    if (targetSurface == eSections.Elevator || targetSurface == eSections.Elevator
                        )
                    {
                        if (part.ControlSurface == eSections.Elevator)
                        {
                            copyThis = true;
                        }
                    }
                    // copy parameters if matching types
                    if(copyThis)
                    {
                        foreach(var liftTable in part.RootLiftParametersTable)
                        {
                            // only copy within the same flap deflection group of the table
                            if(liftTable.FlapDeflection == parameters.FlapDeflection)
                            {
                                Array.Copy(parameters.Angles, liftTable.Angles, parameters.Angles.Length);
                                Array.Copy(parameters.Values, liftTable.Values, parameters.Values.Length);
                            }
                        }
                        foreach (var liftTable in part.TipLiftParametersTable)
                        {
                            // only copy within the same flap deflection group of the table
                            if (liftTable.FlapDeflection == parameters.FlapDeflection)
                            {
                                Array.Copy(parameters.Angles, liftTable.Angles, parameters.Angles.Length);
                                Array.Copy(parameters.Values, liftTable.Values, parameters.Values.Length);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Public methods
        public override bool Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
            }
        }

        /// <summary>
        /// Must be set before the control renders or takes input, since both read it without a null
        /// check.
        /// </summary>
        public PartLiftParameters Parameters { get; internal set; }

        private void CancelButton_ButtonClicked(object sender, EventArgs e)
        {
            Visibility = false;
        }

        #endregion
        #region Render
        /// <summary>
        /// Draws the base control, then a black fill at 0.1 opacity over its whole bounds, and
        /// polls the mouse wheel on every frame.
        /// </summary>
        public override void Render(RenderingContext context)
        {
            base.Render(context);
            context.PushOpacity(0.1f);
            context.FillRectangle(transformedBounds.X, transformedBounds.Y, transformedBounds.Width, transformedBounds.Height, Color.Black, 0);
            context.Pop();

            var scrollValue = InputService.Instance.MouseDevice.ScrollWheelOffset;
            if(scrollValue != 0)
            {
                // Only the sign of the wheel offset counts. Each frame with scrolling narrows
                // (positive) or widens (negative) both ends equally by 1% of the X span and 0.25%
                // of the Y span, keeping the centre. For example, X -45..45 becomes -44.1..44.1
                // and Y -7..7 becomes -6.965..6.965.
                var direction = scrollValue > 0 ? 1 : -1;
                var xChange = (XRange.Max - XRange.Min) * 0.01 * direction;
                var yChange = (YRange.Max - YRange.Min) * 0.0025 * direction;

                XRange = new Range(XRange.Min + xChange, XRange.Max - xChange);
                YRange = new Range(YRange.Min + yChange, YRange.Max - yChange);
            }

            var insideRectangle = wingEditorRectangle.TransformedBounds;
            DrawGraph(context, ref insideRectangle);
        }

        public Range XRange { get; set; }
        public Range YRange { get; set; }

        /// <summary>
        /// Clips to the inner rectangle so ticks, grid lines and curve parts outside the view are
        /// cut off; the clip is popped afterwards.
        /// </summary>
        private void DrawGraph(RenderingContext context, ref Rectangle bounds)
        {
            context.PushClip(bounds);

            DrawAxes(context, ref bounds);

            context.Pop();
        }
        #endregion
        #region Input handling
        /// <summary>
        /// Hit-tests every curve point in pixels and keeps the closest one within 10 DPI-scaled
        /// pixels. A press farther away leaves selectedPointIndex at -1, so later moves act on the
        /// view instead. The press position is stored in graph units for the overlay text and for
        /// panning.
        /// </summary>
        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            pointMoved = false;

            var insideRectangle = wingEditorRectangle.TransformedBounds;
            selectedPointIndex = -1;
            var minDist = float.MaxValue;
            for(int i = 0; i < Parameters.Angles.Length;i++)
            {
                float angle = Parameters.Angles[i];
                float liftValue = Parameters.Values[i];
                var pt = ToWindow(new Vector2(angle, liftValue), ref insideRectangle);
                var dist = (e.Position - pt).Length();
                if(dist < 10.ScaleForCurrentDPI() && dist < minDist)
                {
                    selectedPointIndex = i;
                    minDist = dist;
                }
            }

            var point = ToGraph(e.Position, ref insideRectangle);
            log.Clear();
            log.AppendFormat("{0},{1}", point.X, point.Y);
            fingerDownPosition = point;


            base.OnFingerPressed(e);
        }

        /// <summary>
        /// Copies to matching parts only after a point was dragged and the synchronize box is
        /// checked; a press without movement changes nothing.
        /// </summary>
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            if(pointMoved && synchronizeCheckbox.Checked)
            {
                ApplyToAll();
            }
            base.OnFingerReleased(e);
        }

        protected override void OnFingerDoubleTap(TouchActionEventArgs e)
        {
            base.OnFingerDoubleTap(e);
        }
        
        /// <summary>
        /// A held point takes the finger's graph Y as its new value while its angle stays fixed;
        /// the curve is redrawn from Parameters on the next frame.
        /// </summary>
        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            Rectangle insideRectangle = wingEditorRectangle.TransformedBounds;
            if (selectedPointIndex != -1 && this.fingerDown)
            {
                var pt = ToGraph(e.Position, ref insideRectangle);
                Parameters.Values[selectedPointIndex] = pt.Y;
                pointMoved = true;
            }
            else if ((fingerDown) && (currentMode != ModifierMode.None))
            {
                
                if (currentMode == ModifierMode.MoveY)
                {
                    Vector2 startWindow = ToWindow(fingerDownPosition, ref insideRectangle);
                    Vector2 endWindow = ToWindow(e.Position, ref insideRectangle);
                    var offset = startWindow - endWindow;
                    for (int i = 0; i < Parameters.Values.Length; i++)
                    {
                    }
                }
                else
                {
                    // ScaleX, ScaleY and MoveX all land here and shift both ends of each range by
                    // the same amount, panning without zooming: X moves by 0.01 and Y by 0.0001
                    // per unit of offset. Setting Max and Min through the property compiles only
                    // because Range is a class.
                    Vector2 startWindow = ToWindow(fingerDownPosition, ref insideRectangle);
                    Vector2 endWindow = ToWindow(e.Position, ref insideRectangle);
                    var offset = startWindow - endWindow;
                    XRange.Max += offset.X * 0.01f;
                    XRange.Min += offset.X * 0.01f;
                    YRange.Max += offset.Y * 0.0001f;
                    YRange.Min += offset.Y * 0.0001f;
                }
            }

            base.OnFingerMoved(e);
        }
        #endregion
        #region Draw axes
        /// <summary>
        /// Draws, in order: the Y axis at angle 0, the X axis at lift 0, angle ticks with faint
        /// grid lines and labels every 5 from -90 to 85, minor lift ticks every 0.1, major lift
        /// ticks every 1 from -20 to 19 with faint lines and labels, then the curve and the press
        /// text. Ticks cover fixed spans, and the clip hides the ones outside the view.
        /// </summary>
        private void DrawAxes(RenderingContext context, ref Rectangle bounds)
        {
            var headYStart = ToWindow(new Vector2(0, (float)YRange.Max), ref bounds);
            var headYEnd = ToWindow(new Vector2(0, (float)YRange.Min), ref bounds);
            context.DrawLine(headYStart, headYEnd, Color.White, 1);

            // compute an appropriate interval
            var dist = Math.Floor(Math.Log10((YRange.Max - YRange.Min) / 6.0));
            var interval = 1.0;
            // recessive line scale
            var divisions = Math.Pow(10, dist);

            var headXStart = ToWindow(new Vector2((float)XRange.Max, 0), ref bounds);
            var headXEnd = ToWindow(new Vector2((float)XRange.Min, 0), ref bounds);
            context.DrawLine(headXStart, headXEnd, Color.White, 1);

            int font = UIUtils.GetFontForCurrentDpi(UIUtils.DefaultFontFamily, Theme.TextSizes.Tiny);
            for (float i = -90; i < 90; i += 5)
            {
                headXStart = ToWindow(new Vector2(i, 0), ref bounds);
                headXEnd = ToWindow(new Vector2(i, 0), ref bounds);
                // Each angle tick runs 5 scaled pixels downward from the X axis.
                headXEnd.Y += 5.ScaleForCurrentDPI();
                context.DrawLine(headXStart, headXEnd, Color.White, 1);

                context.PushOpacity(0.1f);
                context.DrawLine(new Vector2(headXStart.X, bounds.Y), new Vector2(headXStart.X, bounds.Bottom), Color.White, 1);
                context.Pop();

                if ((int)(i) % 5 == 0)
                {
                    // The #0 format prints a whole number and keeps a 0 for zero.
                    string text = string.Format("{0:#0}", i);
                    var textDimensions = context.MeasureString(font, text);
                    context.DrawString(text, headXStart.X - textDimensions.X * 0.5f, headXStart.Y + textDimensions.Y * 0.5f, font, Color.White);
                }
            }
            for (double i = -20; i < 20; i += interval/10)
            {
                headXStart = ToWindow(new Vector2(0, (float)i), ref bounds);
                headXEnd = ToWindow(new Vector2(0, (float)i), ref bounds);
                headXStart.X -= 2.ScaleForCurrentDPI();
                headXEnd.X += 2.ScaleForCurrentDPI();
                context.DrawLine(headXStart, headXEnd, Color.White, 1);
            }
            
            for (double i = -20; i < 20; i += interval)
            {
                headXStart = ToWindow(new Vector2(0, (float)i), ref bounds);
                headXEnd = ToWindow(new Vector2(0, (float)i), ref bounds);
                headXStart.X -= 5.ScaleForCurrentDPI();
                headXEnd.X += 5.ScaleForCurrentDPI();
                context.DrawLine(headXStart, headXEnd, Color.White, 1);

                context.PushOpacity(0.1f);
                context.DrawLine(new Vector2(bounds.X, headXStart.Y), new Vector2(bounds.Right, headXStart.Y), Color.White, 1);
                context.Pop();

                string text = string.Format("{0:#0}", i);
                var textDimensions = context.MeasureString(font, text);
                // Right-aligned 5 scaled pixels left of the major tick and centred on it
                // vertically.
                context.DrawString(text, headXStart.X - textDimensions.X - 5.ScaleForCurrentDPI(), headXStart.Y - textDimensions.Y * 0.5f, font, Color.White);
            }

            Vector2 lastPoint = default(Vector2);
            bool first = true;
            // Points are joined in array order, so the curve follows Angles as stored. The
            // selected point is filled orange and the others white, each as a circle of radius 3
            // scaled pixels.
            for(int i = 0; i < Parameters.Angles.Length; i++)
            {
                float angle = Parameters.Angles[i];
                float liftValue = Parameters.Values[i];
                var pt = ToWindow(new Vector2(angle, liftValue), ref bounds);
                Color color = Color.White;
                if(selectedPointIndex == i)
                {
                    color = Color.Orange;
                }
                if(first)
                {
                    first = false;
                }
                else
                {
                    context.DrawLine(ref lastPoint, ref pt, Color.White, 1.ScaleForCurrentDPI());
                }
                context.FillCircle(pt.X, pt.Y, 3.ScaleForCurrentDPI(), color);
                lastPoint = pt;
            }

            // Drawn twice, first in black offset by one pixel down-right and then in white, so the
            // text stays readable on light and dark areas.
            context.DrawString(log, bounds.X +  5.ScaleForCurrentDPI()+1f, bounds.Y + 5.ScaleForCurrentDPI()+1f, font, Color.Black);
            context.DrawString(log, bounds.X +  5.ScaleForCurrentDPI(), bounds.Y + 5.ScaleForCurrentDPI(), font, Color.White);
        }
        #endregion

       

        internal void Refresh()
        {
        }
        #region Helpers
        /// <summary>
        /// Shifts the point by |Min| so that Min maps to the left or bottom edge, then scales by
        /// the bounds size over Total. Y is flipped so larger values go up. With X from -45 to 45,
        /// angle 0 becomes 45 and lands at bounds.X + 45 * Width / XRange.Total. The shift equals
        /// -Min only while Min is zero or negative.
        /// </summary>
        private Vector2 ToWindow(Vector2 pt, ref Rectangle bounds)
        {
            pt.X += (float)Math.Abs(XRange.Min);
            pt.Y += (float)Math.Abs(YRange.Min);
            return new Vector2(
                bounds.X + (float)(pt.X * bounds.Width / (XRange.Total)),
                bounds.Y + (float)bounds.Height - (float)(pt.Y * bounds.Height / YRange.Total));
        }
        /// <summary>
        /// Reverses ToWindow: takes pixel offsets from the left and bottom of the bounds, scales
        /// them by Total over the bounds size, then removes the |Min| shift.
        /// </summary>
        private Vector2 ToGraph(Vector2 pt, ref Rectangle bounds)
        {
            var retval = new Vector2(
                (pt.X - bounds.X) * (float)XRange.Total / bounds.Width,
                (bounds.Height - (pt.Y - bounds.Y)) * (float)YRange.Total / bounds.Height);
            retval.X -= (float)Math.Abs(XRange.Min);
            retval.Y -= (float)Math.Abs(YRange.Min);
            return retval;
        }
        #endregion
    }
    #endregion
}
