/*
 * A settings page for simulation time. It holds a grid of labels, a time-of-day slider, five
 * preset checkboxes, year, month and day fields that open pick-from-list menus, and a box showing
 * the current sim time. Picks write offsets into Situation.Config.CurrentTimeConfig, and presets
 * and the slider call into Situation.Time. Udpate runs each frame: it refreshes the display,
 * slider and date texts, and holds TargetTimeMultiplier at 0 once any manual change has been made.
 * The update and navigation paths read Situation without null checks, so it must be assigned
 * before they run.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class TimePage : PageBase
    {
        #region Bindable Properties
        private Situation situation;
        #endregion

        #region Private Members
        /// <summary>
        /// Preset group that UpdateButtons unchecks; CheckBox instances go in, so CheckBox derives
        /// from Button.
        /// </summary>
        protected List<Button> buttons = new List<Button>();
        /// <summary>
        /// Its text is rewritten every Udpate from Situation.GetTimeStringLong.
        /// </summary>
        private TextBlock currentTimeTextBox = new TextBlock();
        private Slider timeSlider;
        private TextBlock yearTextBlock = new TextBlock();
        private TextBlock monthTextBlock = new TextBlock();
        private TextBlock dayTextBlock = new TextBlock();
        private float glpyhFontSize;
        private Dock glyphAlignment;
        private UI.ContextMenuEx yearContextMenu;
        private UI.ContextMenuEx monthContextMenu;
        private UI.ContextMenuEx dayContextMenu;

        /// <summary>
        /// While true, slider change events return before touching time.
        /// </summary>
        private bool updatingSliderPosition = false;
        /// <summary>
        /// Set by manual edits to date or time. While true, Udpate keeps TargetTimeMultiplier at 0,
        /// and OnNavigatedTo clears it.
        /// </summary>
        private bool isManualInterpolation = false;
        #endregion

        #region Properties

        /// <summary>
        /// Getter is private, so only this page reads it back.
        /// </summary>
        public Situation Situation
        {
            private get { return situation; }
            set { situation = value; }
        }

        #endregion
        #region Methods
        /// <summary>
        /// UI is built before the menus because the menu setup hooks FingerReleased on the year,
        /// month and day blocks.
        /// </summary>
        public TimePage()
            : base()
        {
            IncludeApplicationBarButton = true;
            IncludeEnhancedMenu = true;

            InitializeUI();
            ConfigureContextMenus();
        }

        /// <summary>
        /// Creates each control and adds row definitions as it goes, then assigns grid cells and
        /// adds every control to FullPageGrid.
        /// </summary>
        private void InitializeUI()
        {

            // 30-unit inset on all four sides of the page grid.
            FullPageGrid.Padding = new Padding(30);

            var timelabel = new TextBlock();
            timelabel.Text = "Sim Time";
            timelabel.FontSize = 36;
            timelabel.VerticalTextAlignment = VerticalAlignment.Center;
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 70 });

            TextBlock setCurTime = new TextBlock();
            setCurTime.Text = "Set time to current time:";
            setCurTime.VerticalTextAlignment = VerticalAlignment.Center;
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 78 });

            CheckBox currentTimeButton = new CheckBox();
            currentTimeButton.Text = "Current Time";
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 78 });

            yearTextBlock.VerticalTextAlignment = VerticalAlignment.Center;
            yearTextBlock.TextAlignment = HorizontalAlignment.Left;
            
            monthTextBlock.VerticalTextAlignment = VerticalAlignment.Center;
            monthTextBlock.TextAlignment = HorizontalAlignment.Center;
            
            dayTextBlock.VerticalTextAlignment = VerticalAlignment.Center;
            dayTextBlock.TextAlignment = HorizontalAlignment.Right;

            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });

            var yearTextBoxDescription = new TextBlock();
            yearTextBoxDescription.Text = "Year:";
            yearTextBoxDescription.VerticalTextAlignment = VerticalAlignment.Center;

            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });

            var dayTextBoxDescription = new TextBlock();
            dayTextBoxDescription.Text = "Month:";
            dayTextBoxDescription.VerticalTextAlignment = VerticalAlignment.Center;
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 100 });

            // This slider becomes timeSlider, and its value is treated as a fraction of a day.
            var yearSlider = new Slider();
            yearSlider.VerticalTextAlignment = VerticalAlignment.Center;
            yearSlider.ForceEditableAlignment = true;
            yearSlider.TotalTickValue = 366;
            yearSlider.WidthInTicks = 1;
            yearSlider.TickLineWidth = 3;
            yearSlider.NumberOfTicks = 5;
            yearSlider.DisplayTickLabels = true;
            // Changes set time of day, and press and release toggle container scrolling so
            // dragging does not scroll the page.
            yearSlider.SliderChanged += timeSlider_SliderPositionChanged;
            yearSlider.FingerPressed += timeSlider_FingerPressed;
            yearSlider.FingerReleased += timeSlider_FingerReleased;
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });

            var hoursTextBoxDescription = new TextBlock();
            hoursTextBoxDescription.Text = "Day:";
            hoursTextBoxDescription.VerticalTextAlignment = VerticalAlignment.Center;

            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
                        
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 140 });

            TextBlock setTimeTextBoxDescription = new TextBlock();
            setTimeTextBoxDescription.Text = "Set time of day (Zulu):";
            setTimeTextBoxDescription.VerticalTextAlignment = VerticalAlignment.Center;

            CheckBox sunriseButton = new CheckBox();
            CheckBox noonButton = new CheckBox();
            CheckBox sunsetButton = new CheckBox();
            CheckBox nightButton = new CheckBox();

            sunriseButton.Text = "Sunrise";
            // Each preset handler keeps its own box checked, applies the preset to Situation.Time,
            // and unchecks the other four, so the five boxes act as one choice.
            sunriseButton.FingerReleased += new EventHandler<TouchActionEventArgs>(delegate(object a, TouchActionEventArgs b)
            {
                if (sunriseButton.Checked == false)
                    sunriseButton.Checked = true;
                this.Situation.Time.SetToSunrise();
                noonButton.Checked = false;
                sunsetButton.Checked = false;
                nightButton.Checked = false;
                currentTimeButton.Checked = false;
            });
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 78 });

            noonButton.Text = "Noon";
            noonButton.FingerReleased += new EventHandler<TouchActionEventArgs>(delegate(object a, TouchActionEventArgs b)
            {
                if (noonButton.Checked == false)
                    noonButton.Checked = true;
                this.Situation.Time.SetToNoon();
                sunriseButton.Checked = false;
                sunsetButton.Checked = false;
                nightButton.Checked = false;
                currentTimeButton.Checked = false;
            });
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 78 });


            sunsetButton.Text = "Sunset";
            sunsetButton.FingerReleased += new EventHandler<TouchActionEventArgs>(delegate(object a, TouchActionEventArgs b)
            {
                if (sunsetButton.Checked == false)
                    sunsetButton.Checked = true;
                this.Situation.Time.SetToSunset();
                sunriseButton.Checked = false;
                noonButton.Checked = false;
                nightButton.Checked = false;
                currentTimeButton.Checked = false;
            });
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 78 });

            nightButton.Text = "Night";
            nightButton.FingerReleased += new EventHandler<TouchActionEventArgs>(delegate(object a, TouchActionEventArgs b)
            {
                if (nightButton.Checked == false)
                    nightButton.Checked = true;
                this.Situation.Time.SetToNight();
                sunriseButton.Checked = false;
                noonButton.Checked = false;
                sunsetButton.Checked = false;
                currentTimeButton.Checked = false;
            });
            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 78 });

            // The current-time handler follows the same pattern, clearing the four time-of-day
            // presets.
            currentTimeButton.FingerReleased += new EventHandler<TouchActionEventArgs>(delegate(object a, TouchActionEventArgs b)
            {
                if (currentTimeButton.Checked == false)
                    currentTimeButton.Checked = true;
                this.Situation.Time.SetToCurrentTime();
                sunriseButton.Checked = false;
                noonButton.Checked = false;
                sunsetButton.Checked = false;
                nightButton.Checked = false;
            });

            TextBlock curTimeDescription = new TextBlock();
            curTimeDescription.Text = "Current sim time (decimal Zulu):";
            curTimeDescription.VerticalTextAlignment = VerticalAlignment.Center;

            FullPageGrid.RowDefinitions.Add(new RowDefinition { Height = 140 });

            // Styled as an outlined, filled, left-aligned box that does not clip its text.
            currentTimeTextBox.ClipToBounds = false;
            currentTimeTextBox.BackgroundColor = ColorEx.TextBoxColor;
            currentTimeTextBox.OutlineColor = ColorEx.TextBoxOutlineColor;
            currentTimeTextBox.ForceEditableAlignment = true;
            currentTimeTextBox.ShowOutline = true;
            currentTimeTextBox.VerticalTextAlignment = VerticalAlignment.Center;
            currentTimeTextBox.TextAlignment = HorizontalAlignment.Left;
            currentTimeTextBox.ShowBackground = true;

            // Most controls start at column 0 and span two columns, one row each.
            Grid.SetColumn(timelabel, 0);
            Grid.SetRow(timelabel, 0);
            Grid.SetColumnSpan(timelabel, 2);

            Grid.SetColumn(currentTimeButton, 0);
            Grid.SetRow(currentTimeButton, 1);
            Grid.SetColumnSpan(currentTimeButton, 2);

            Grid.SetColumn(setCurTime, 0);
            Grid.SetRow(setCurTime, 2);
            Grid.SetColumnSpan(setCurTime, 2);

            // Row 3 pairs the "Year:" description in column 0 with the year value starting at
            // column 1.
            Grid.SetColumn(yearTextBlock, 1);
            Grid.SetRow(yearTextBlock, 3);
            Grid.SetColumnSpan(yearTextBlock, 2);

            Grid.SetColumn(monthTextBlock, 0);
            Grid.SetRow(monthTextBlock, 4);
            Grid.SetColumnSpan(monthTextBlock, 2);

            Grid.SetColumn(dayTextBlock, 0);
            Grid.SetRow(dayTextBlock, 5);
            Grid.SetColumnSpan(dayTextBlock, 2);

            Grid.SetColumn(yearTextBoxDescription, 0);
            Grid.SetRow(yearTextBoxDescription, 3);
            Grid.SetColumnSpan(yearTextBoxDescription, 1);

            Grid.SetColumn(dayTextBoxDescription, 0);
            Grid.SetRow(dayTextBoxDescription, 4);
            Grid.SetColumnSpan(dayTextBoxDescription, 1);
            
            Grid.SetColumn(hoursTextBoxDescription, 0);
            Grid.SetRow(hoursTextBoxDescription, 5);
            Grid.SetColumnSpan(hoursTextBoxDescription, 1);

            Grid.SetColumn(yearSlider, 0);
            Grid.SetRow(yearSlider, 6);
            Grid.SetColumnSpan(yearSlider, 2);

            Grid.SetColumn(setTimeTextBoxDescription, 0);
            Grid.SetRow(setTimeTextBoxDescription, 7);
            Grid.SetColumnSpan(setTimeTextBoxDescription, 2);

            Grid.SetColumn(sunriseButton, 0);
            Grid.SetRow(sunriseButton, 8);
            Grid.SetColumnSpan(sunriseButton, 2);

            Grid.SetColumn(noonButton, 0);
            Grid.SetRow(noonButton, 9);
            Grid.SetColumnSpan(noonButton, 2);

            Grid.SetColumn(sunsetButton, 0);
            Grid.SetRow(sunsetButton, 10);
            Grid.SetColumnSpan(sunsetButton, 2);

            Grid.SetColumn(nightButton, 0);
            Grid.SetRow(nightButton, 11);
            Grid.SetColumnSpan(nightButton, 2);

            Grid.SetColumn(curTimeDescription, 0);
            Grid.SetRow(curTimeDescription, 12);
            Grid.SetColumnSpan(curTimeDescription, 2);

            // The current-time box sits beside its description in row 12, from column 2 across
            // five columns.
            Grid.SetColumn(currentTimeTextBox, 2);
            Grid.SetRow(currentTimeTextBox, 12);
            Grid.SetColumnSpan(currentTimeTextBox, 5);

            FullPageGrid.Children.Add(timelabel);
            FullPageGrid.Children.Add(currentTimeButton);
            FullPageGrid.Children.Add(setCurTime);
            FullPageGrid.Children.Add(yearTextBlock);
            FullPageGrid.Children.Add(monthTextBlock);
            FullPageGrid.Children.Add(dayTextBlock);
            FullPageGrid.Children.Add(yearSlider);
            FullPageGrid.Children.Add(yearTextBoxDescription);
            FullPageGrid.Children.Add(dayTextBoxDescription);
            FullPageGrid.Children.Add(hoursTextBoxDescription);
            FullPageGrid.Children.Add(setTimeTextBoxDescription);
            FullPageGrid.Children.Add(sunriseButton);
            FullPageGrid.Children.Add(noonButton);
            FullPageGrid.Children.Add(sunsetButton);
            FullPageGrid.Children.Add(nightButton);
            FullPageGrid.Children.Add(curTimeDescription);
            FullPageGrid.Children.Add(currentTimeTextBox);

            // The slider is kept in a field so Udpate and OnNavigatedTo can drive it.
            timeSlider = yearSlider;

            // The five checkboxes that UpdateButtons unchecks together.
            buttons.Add(currentTimeButton);
            buttons.Add(sunriseButton);
            buttons.Add(noonButton);
            buttons.Add(sunsetButton);
            buttons.Add(nightButton);
        }

        /// <summary>
        /// Builds three hidden menus with identical styling and fills them with year, month and day
        /// entries. It then wires item clicks and the taps on the date blocks that open them.
        /// </summary>
        private void ConfigureContextMenus()
        {
            yearContextMenu = new UI.ContextMenuEx
            {
                PreffererdButtonSize = new Size(0, 70),
                IncludeBackButton = false,
                IncludeSimIndicator = false,
                IncludeSimMenu = false,
                FontSize = 24,
                EnableTransition = true,
                Visible = false
            };

            monthContextMenu = new UI.ContextMenuEx
            {
                PreffererdButtonSize = new Size(0, 70),
                IncludeBackButton = false,
                IncludeSimIndicator = false,
                IncludeSimMenu = false,
                FontSize = 24,
                EnableTransition = true,
                Visible = false
            };

            dayContextMenu = new UI.ContextMenuEx
            {
                PreffererdButtonSize = new Size(0, 70),
                IncludeBackButton = false,
                IncludeSimIndicator = false,
                IncludeSimMenu = false,
                FontSize = 24,
                EnableTransition = true,
                Visible = false
            };

            // Six year entries are created; UpdateYearContext replaces their texts with startYear
            // through startYear + 5.
            for (int i = 18; i <= 23; i++)
            {
                yearContextMenu.MenuItems.Add(new UI.TableButton { Text = i.ToString() });
            }

            for (int i = 1; i <= 12; i++)
            {
                monthContextMenu.MenuItems.Add(new UI.TableButton { Text = GetFullMonthString(i) });
            }

            // Thirty-one day entries; UpdateDayContext disables any beyond the month's length.
            for (int i = 1; i <= 31; i++)
            {
                dayContextMenu.MenuItems.Add(new UI.TableButton { Text = i.ToString() });
            }

            // A click writes the picked value as an offset into the time configuration.
            yearContextMenu.ContextMenuItemClicked += yearContextMenu_ItemClicked;
            monthContextMenu.ContextMenuItemClicked += monthContextMenu_ItemClicked;
            dayContextMenu.ContextMenuItemClicked += dayContextMenu_ItemClicked;

            // Releasing a date block refreshes its menu, then shows it.
            yearTextBlock.FingerReleased += yearTextBlock_FingerReleased;
            monthTextBlock.FingerReleased += monthTextBlock_FingerReleased;
            dayTextBlock.FingerReleased += dayTextBlock_FingerReleased;

            if (situation != null)
            {
                UpdateYearContext();
                UpdateMonthContext();
                UpdateDayContext();
            }
        }

        /// <summary>
        /// Lists startYear to startYear + 5 and disables any year in which the current month has
        /// fewer days than today's day.
        /// </summary>
        private void UpdateYearContext()
        {
            var month = Situation.Time.ZuluTime.Month;
            var day = Situation.Time.ZuluTime.Day;
            var startYear = 2018 + Situation.Config.CurrentTimeConfig.TimeOffset;
            // The preselected entry is index 0, startYear itself.
            yearContextMenu.Selection = 0;
            for (int i = 0; i < yearContextMenu.MenuItems.Count; i++)
            {
                var item = yearContextMenu.MenuItems[i];
                item.Text = (startYear + i).ToString();
                // With 29 February as the current date, only leap years stay enabled.
                item.IsEnabled = DateTime.DaysInMonth(startYear + i, month) >= day;
            }
        }

        private void yearTextBlock_FingerReleased(object sender, EventArgs e)
        {
            UpdateYearContext();
            yearContextMenu.Visible = true;
        }

        /// <summary>
        /// Shifts TimeOffset by the picked year minus the current Zulu year. A pick three years
        /// ahead turns an offset of 2 into 5.
        /// </summary>
        private void yearContextMenu_ItemClicked(object sender, EventArgs e)
        {
            Situation.Config.CurrentTimeConfig.TimeOffset = Situation.Config.CurrentTimeConfig.TimeOffset +
                Int32.Parse(yearContextMenu.MenuItems[yearContextMenu.Selection].Text) - Situation.Time.ZuluTime.Year;
            isManualInterpolation = true;
        }

        /// <summary>
        /// Preselects the current month and disables months whose length in startYear is below
        /// today's day number, held in daysInMonth.
        /// </summary>
        private void UpdateMonthContext()
        {
            var startMonth = Situation.Time.ZuluTime.Month;
            var startYear = 2018 + Situation.Config.CurrentTimeConfig.TimeOffset;
            var daysInMonth = Situation.Time.ZuluTime.Day;
            monthContextMenu.Selection = startMonth - 1;
            for (int i = 0; i < monthContextMenu.MenuItems.Count; i++)
            {
                var item = monthContextMenu.MenuItems[i];
                // On day 31, only the seven 31-day months remain enabled.
                item.IsEnabled = DateTime.DaysInMonth(startYear, i + 1) >= daysInMonth;
            }
        }
 
        private void monthTextBlock_FingerReleased(object sender, EventArgs e)
        {
            UpdateMonthContext();
            monthContextMenu.Visible = true;
        }

        /// <summary>
        /// Sets TimeOffsetMonth to the picked month number minus the current month. In month 3,
        /// picking the fifth entry (Selection 4) gives 4 + 1 - 3 = 2.
        /// </summary>
        private void monthContextMenu_ItemClicked(object sender, EventArgs e)
        {
            Situation.Config.CurrentTimeConfig.TimeOffsetMonth = monthContextMenu.Selection + 1 - Situation.Time.ZuluTime.Month;
            // The year menu is refreshed afterwards, since its enabled years depend on the month.
            UpdateYearContext();
            isManualInterpolation = true;
        }

        /// <summary>
        /// Preselects today's day and enables only the days that exist in the offset month of the
        /// offset year.
        /// </summary>
        private void UpdateDayContext()
        {
            // The month sum must stay within 1 to 12, since DateTime.DaysInMonth throws
            // ArgumentOutOfRangeException otherwise.
            var numberOfDays = DateTime.DaysInMonth(DateTime.Now.Year + Situation.Config.CurrentTimeConfig.TimeOffset, 
                Situation.Time.ZuluTime.Month + Situation.Config.CurrentTimeConfig.TimeOffsetMonth);
            dayContextMenu.Selection = Situation.Time.ZuluTime.Day - 1;
            // A 30-day month leaves the first thirty entries enabled and the thirty-first
            // disabled.
            for (int i = 0; i < 31; i++)
            {
                dayContextMenu.MenuItems[i].IsEnabled = i < numberOfDays;
            }
        }

        private void dayTextBlock_FingerReleased(object sender, EventArgs e)
        {
            UpdateDayContext();
            dayContextMenu.Visible = true;
        }

        /// <summary>
        /// Sets TimeOffsetDay to the picked day minus today's day; picking 10 on day 4 gives 6.
        /// </summary>
        private void dayContextMenu_ItemClicked(object sender, EventArgs e)
        {
            Situation.Config.CurrentTimeConfig.TimeOffsetDay = dayContextMenu.Selection + 1 - Situation.Time.ZuluTime.Day;
            isManualInterpolation = true;
        }

        /// <summary>
        /// Pressing the slider counts as a manual change and stops the page scrolling while
        /// dragging.
        /// </summary>
        private void timeSlider_FingerPressed(object sender, EventArgs e)
        {
            isManualInterpolation = true;
            Container.IsScrollEnabled = false;
        }

        /// <summary>
        /// Release gives scrolling back to the container.
        /// </summary>
        private void timeSlider_FingerReleased(object sender, EventArgs e)
        {
            Container.IsScrollEnabled = true;
        }

        private void decreaseTimeButton_ButtonClicked(object sender, EventArgs e)
        {
            isManualInterpolation = true;
            Situation.Time.MinusOneDay();
        }

        private void increaseTimeButton_ButtonClicked(object sender, EventArgs e)
        {
            isManualInterpolation = true;
            Situation.Time.PlusOneDay();
        }

        /// <summary>
        /// Ignored while updatingSliderPosition is set; otherwise marks a manual change.
        /// </summary>
        private void timeSlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
            if (updatingSliderPosition)
                return;

            isManualInterpolation = true;

            // Slider value is a fraction of 24 hours: 0.25 sets 06:00.
            Situation.Time.TimeOfDay = TimeSpan.FromHours(24) * e.NewValue;
        }

        /// <summary>
        /// Centres each TextBlock child in the button's content area using half the measured
        /// offsets. Content at X 0 and width 200 with XOffset 80 gives x = 0 + 100 - 40 = 60. It
        /// then sets the text and draws it.
        /// </summary>
        private void RenderText(Button button, RenderingContext context, string p)
        {
            foreach (var text in button.Controls)
            {
                if (text is TextBlock)
                {
                    // Measures the given string with the context's main font.
                    var giMonths = BaseTextController.MeasureCursorAlign(context.MainFont, p);
                    var y = button.ContentPosition.Y + button.ContentBounds.Height / 2 - giMonths.YOffset / 2;
                    var x = button.ContentPosition.X + button.ContentBounds.Width / 2 - giMonths.XOffset / 2;
                    ((TextBlock)text).Text = p;
                    text.Position = new Vector2(x, y);
                    text.Render(context);
                }
            }
        }

        /// <summary>
        /// Unchecks every preset button except b; passing null unchecks all five.
        /// </summary>
        private void UpdateButtons(Button b)
        {
            for (var i = 0; i < buttons.Count; i++)
            {
                if (b != null && buttons[i] == b)
                    continue;

                buttons[i].Checked = false;
            }
        }
        #endregion

        /// <summary>
        /// Glyph size and alignment are set after the base render, so they apply from the next
        /// frame.
        /// </summary>
        public override void Render(RenderingContext context)
        {
            base.Render(context);

            glpyhFontSize = 24;
            glyphAlignment = Dock.Right;

        }

        /// <summary>
        /// Runs every frame: refreshes the time display, sets the time-flow multiplier, syncs the
        /// slider, and rewrites the date texts.
        /// </summary>
        public override void Udpate(float dt)
        {
            base.Udpate(dt);

            // The Text setter skips equal strings, so an unchanged time raises no event.
            currentTimeTextBox.Text = Situation.GetTimeStringLong();

            // Under an active lockstep mode the slider's next move is forced smooth.
            if (Situation.Lockstep != null && Situation.Lockstep.Mode != LockstepMode.None)
                timeSlider.ForceNextSmooth = true;

            // Any manual change holds simulated time still until OnNavigatedTo clears the flag.
            if (isManualInterpolation)
                Situation.Time.TargetTimeMultiplier = 0;
            else
                Situation.Time.TargetTimeMultiplier = 1;

            if (Situation.Time.ZuluTime.Day % 7 != 0)
                timeSlider.Value = (float)(Situation.Time.TimeOfDay / TimeSpan.FromHours(24));

            // Paused time or lockstep unchecks every preset.
            if (Situation.Time.Mode == TimeMode.Paused || Situation.Lockstep?.Mode == LockstepMode.Lockstep)
            {
                UpdateButtons(null);
            }

            // The year text is startYear plus the year menu's current selection index; month and
            // day come straight from Zulu time.
            var startYear = 2018 + Situation.Config.CurrentTimeConfig.TimeOffset;
            var startMonth = Situation.Time.ZuluTime.Month;
            var daysInMonth = Situation.Time.ZuluTime.Day;
            yearTextBlock.Text = (startYear + yearContextMenu.Selection).ToString();
            monthTextBlock.Text = GetFullMonthString(startMonth);
            dayTextBlock.Text = daysInMonth.ToString();
        }

        /// <summary>
        /// Each visit resumes normal time flow, forces a smooth slider move and refreshes all three
        /// menus. This needs Situation to be set.
        /// </summary>
        public override void OnNavigatedTo()
        {
            isManualInterpolation = false;
            timeSlider.ForceNextSmooth = true;
            UpdateYearContext();
            UpdateMonthContext();
            UpdateDayContext();
        }
    }
}
