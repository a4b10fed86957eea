/*
 * Adds to the existing UI, audio and game classes the members the network page calls, mostly as
 * partial classes and small static holders. Shared state lives in static Current instances and
 * public static fields, which any caller can read and write. Deferred work goes through
 * Dispatcher.BeginInvoke: MainGame.Schedule hands an action over, and Delay.RunDelay hands it over
 * with a wait. Control events are routed onto the controls' own click events rather than kept
 * separately.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    // The UI names the network page (ATCPage) is written with, on the built controls; nothing
    // opens the page, so what has no built equivalent is its plainest form.

    public struct LengthF
    {
        public float Value;

        public LengthF(float value)
        {
            Value = value;
        }
    }

    public partial class ColumnDefinition
    {
        /// <summary>
        /// Always builds a pixel-unit column, so new LengthF(120) gives a 120-pixel column.
        /// </summary>
        public ColumnDefinition(LengthF width) : this(GridUnit.Pixel, width.Value)
        {
        }
    }

    public partial class Margin
    {
        /// <summary>
        /// Passes horizontal, vertical, horizontal, vertical to the four-value constructor, so
        /// opposite sides get equal values: (8, 4) gives 8, 4, 8, 4.
        /// </summary>
        public Margin(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical)
        {
        }
    }

    public partial class Button
    {
        /// <summary>
        /// Runs the parameterless constructor first, so its setup is done before Content is
        /// assigned.
        /// </summary>
        public Button(string content) : this()
        {
            Content = content;
        }

        public Vector2 MaxImageSize { get; set; }

        /// <summary>
        /// Matches the EventHandler shape so it can be attached to another control's event; it
        /// ignores sender and e and raises this button's own click.
        /// </summary>
        public void ButtonClick(object sender, EventArgs e)
        {
            OnButtonClicked();
        }
    }

    public partial class CheckBox
    {
        /// <summary>
        /// Handlers are stored on ButtonClicked, so they run whenever ButtonClicked is raised, and
        /// they are removed only by passing the same delegate.
        /// </summary>
        public event EventHandler CheckedChanged { add { ButtonClicked += value; } remove { ButtonClicked -= value; } }
    }

    public partial class ListBox
    {
        public int ItemSpacing { get; set; }

        public Color TextColor { get; set; }

        public void AddColumnDefinition(ColumnDefinition column)
        {
        }

        /// <summary>
        /// Returns its argument unchanged, so row 3 is index 3.
        /// </summary>
        public int GetRowIndex(int row)
        {
            return row;
        }
    }

    /// <summary>
    /// The message list's rows as the other list generation adds them.
    /// </summary>
    public partial class FlowLayoutControl
    {
        public Orientation StackOrientation { get; set; }

        public bool UpdateOnPause { get; set; }

        public object CurrentMouseEvent { get; set; }

        public void AddItem(object item, int width = 0, int height = 1)
        {
        }

        /// <summary>
        /// Adds each entry in list order with AddItem's defaults, width 0 and height 1; a null list
        /// throws when it is enumerated.
        /// </summary>
        public void AddItems(List<SelectionEntry> items)
        {
            foreach (var item in items)
                AddItem(item);
        }

        public void ClearItems()
        {
        }

        public object GetVisibleItem(int index)
        {
            return null;
        }

        /// <summary>
        /// Only title and message reach ModalAlert.Show; view and modal do not change the call.
        /// </summary>
        public void ShowError(string title, string message, object view, bool modal)
        {
            ModalAlert.Show(title, message);
        }
    }

    public partial class MessageEntriesListBox
    {
        public string FlightGridServer { get; set; }

        public string FlightInfo { get; set; }

        /// <summary>
        /// The list the controller's replies are added to.
        /// </summary>
        protected FlowLayoutControl entriesList = new FlowLayoutControl();

        void UpdateEntry()
        {
        }

        void AddFrequencyButton(Frequency frequency)
        {
        }
    }

    public static class ChildrenExtensions
    {
        /// <summary>
        /// Adds the control in its cell (column, row; the spans are one cell here).
        /// </summary>
        public static void Add(this List<UIControl> children, UIControl control, int column, int row, int columnSpan, int rowSpan)
        {
            // Place receives only column and row, and whatever Place returns is what joins the
            // list.
            children.Add(control.Place(column, row));
        }
    }

    public static class ElementVisibility
    {
        public const bool Visible = true, Collapsed = false;
    }

    public static class ControlConstants
    {
        public const string DetailsFontKey = "Details";
    }

    public class Skin
    {
        /// <summary>
        /// One shared skin for the process, so changes to Fonts are seen by every caller.
        /// </summary>
        public static Skin Current { get; } = new Skin();

        /// <summary>
        /// Starts with the Details entry only, so Fonts[ControlConstants.DetailsFontKey] succeeds
        /// while any other key throws KeyNotFoundException until it is added.
        /// </summary>
        public Dictionary<string, SkinFont> Fonts { get; } = new Dictionary<string, SkinFont> { { ControlConstants.DetailsFontKey, new SkinFont() } };

        public void RecursiveStrokeAndOpacity(object control, object lastActive)
        {
        }
    }

    /// <summary>
    /// A skin's font: the font id and its line height.
    /// </summary>
    public class SkinFont
    {
        /// <summary>
        /// Read from the rendering context on every access, so the same SkinFont reports whichever
        /// font is current at that moment.
        /// </summary>
        public int Font => RenderingContext.Instance.CurrentFont;

        public int LineHeight { get; set; } = 20;

        /// <summary>
        /// Lets a SkinFont stand where an int font id is expected by yielding Font; a null SkinFont
        /// throws NullReferenceException here.
        /// </summary>
        public static implicit operator int(SkinFont font) => font.Font;
    }

    public static class UIUtilities
    {
        /// <summary>
        /// Public static fields, not constants, so any code can change them for all later readers.
        /// </summary>
        public static int HUDGap = 10;

        public static int MainPage = 0;

        public static Rectangle ImageButtonBackground = new Rectangle(0, 0, 64, 64);

        public static string SettingsPath => FileSystem.AppDataRoot;

        /// <summary>
        /// Path.Combine joins with the platform separator; if file is an absolute path, Combine
        /// returns it and folder is dropped.
        /// </summary>
        public static string BuildPath(string folder, string file)
        {
            return System.IO.Path.Combine(folder, file);
        }
    }

    public class MapPageControl
    {
        public static MapPageControl Current { get; } = new MapPageControl();

        public static event Action<MapPageControl, bool> OnMapPageControlVisibilityChanged;

        public MapViewControl MapView { get; } = new MapViewControl();

        public class MapViewControl
        {
            public void StopTracking()
            {
            }
        }
    }

    public static class TabPageControl
    {
        public static Dictionary<int, Button> TabButtons { get; } = new Dictionary<int, Button>();
    }

    public class AppState
    {
        public static AppState Current { get; } = new AppState();

        public bool FollowPilot { get; set; }
    }

    public class InfinitySettings
    {
        public static InfinitySettings Current { get; } = new InfinitySettings();

        public bool ATCGrid { get; set; }
    }

    public class TouchManager
    {
        public static TouchManager Current { get; } = new TouchManager();

        public UIControl LastActiveControl { get; set; }

        public List<int> ActiveTouches { get; } = new List<int>();
    }

    public static class MediaHelper
    {
        public class Media
        {
            public float Volume { get; set; }
        }

        public static void PlayMedia(string name)
        {
        }

        /// <summary>
        /// Returns a new Media on every call, with Volume starting at 0, so nothing carries over
        /// between calls with the same name.
        /// </summary>
        public static Media CreateOrResetMedia(string name)
        {
            return new Media();
        }
    }

    public class UIButtonEventArgs : EventArgs
    {
        public int ButtonIndex { get; set; }
    }

    /// <summary>
    /// The prompt to join a network (its mode the network's kind); its buttons report their index.
    /// </summary>
    public class ConnectInputAlert
    {
        public event EventHandler<UIButtonEventArgs> Clicked;

        public string Mode { get; set; }

        public void Show()
        {
            // Mode becomes the title, the message is empty, and the alert result is cast to int
            // for ButtonIndex; with no subscribers, Clicked?.Invoke does nothing.
            ModalAlert.Show(Mode, "", "Join", "Cancel", res => Clicked?.Invoke(this, new UIButtonEventArgs { ButtonIndex = (int)res }));
        }
    }

    /// <summary>
    /// The game loop as the network page schedules its UI work on it: its time and its camera.
    /// </summary>
    public class MainGame
    {
        public static MainGame Current { get; } = new MainGame();

        public GameTime GameTime { get; } = new GameTime();

        public Camera Camera { get; } = new Camera();

        /// <summary>
        /// Hands the entry's Action to Dispatcher.BeginInvoke, the same path the Action overload
        /// takes.
        /// </summary>
        public void Schedule(ScheduleEntry entry)
        {
            Dispatcher.BeginInvoke(entry.Action);
        }

        public void Schedule(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        public class ScheduleEntry
        {
            public Action Action { get; }

            public ScheduleEntry(Action action)
            {
                Action = action;
            }
        }
    }

    public static class AudioManager
    {
        public static float SoundLevel { get; set; } = 1;
    }

    public class Camera
    {
        public void Track(object target, bool smooth)
        {
        }
    }

    public partial class SelectionEntry
    {
        public ATCSelectionStage Stage { get; set; }
        /// <summary>
        /// Defaults to 1, the same height AddItem assumes.
        /// </summary>
        public int RowHeight { get; set; } = 1;
        public int Width { get; set; }
        public string SubText { get; set; }
        public string DefaultText { get; set; }
        public string Name { get; set; }
    }

    public partial class FrequencySelectionEntry
    {
        public event EventHandler Clicked;
    }

    public partial class Airport
    {
        public List<Frequency> Frequencies { get; } = new List<Frequency>();

        /// <summary>
        /// Null when Definition is null, rather than throwing.
        /// </summary>
        public string Name => Definition?.Name;

        public bool IsOnAirport(Coordinate? location)
        {
            return false;
        }
    }

    public partial class UIControl
    {
        public bool Hit(object mouseEvent)
        {
            return false;
        }

        public void Deselect()
        {
        }
    }

    public static class Delay
    {
        public static void RunDelay(float seconds, Action action)
        {
            // Seconds become whole milliseconds by truncation: 0.25 gives 250, and 1.0005 gives
            // 1000 because 1000.5 is cut, not rounded.
            Dispatcher.BeginInvoke(action, (int)(seconds * 1000));
        }
    }

    public enum ChatSource { From, To }

    /// <summary>
    /// A reply of the controller in its list: the message, to or from the aircraft.
    /// </summary>
    public class ControllerMessageEntry : TextBlock
    {
        /// <summary>
        /// Shows message.Label only; source does not change the text, and a null message throws.
        /// </summary>
        public ControllerMessageEntry(ATC.MessageBase message, ChatSource source)
        {
            Text = message.Label;
        }
    }
}

namespace Alvatec.InfiniteRunway.ATC
{
    public static class Messages
    {
        public const string NOGPS = "NO GPS";
    }
}
