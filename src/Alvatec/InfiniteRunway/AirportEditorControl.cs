/*
 * Holds the state of an airport editor control derived from Grid: the airport being edited, cursor
 * and touch-gesture tracking, selection and clipboard data, ruler and screenshot settings, and
 * references to many buttons, popup menus and layout panels. Field initializers run before the
 * constructor body, so the started stopwatch, the hidden file manager and the empty lists all
 * exist by the time the constructor turns off smart scaling and calls Initialize.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
  public partial class AirportEditorControl:Grid
  {
    /// <summary>
    /// Starts at DateTime.MinValue, which is earlier than any real clock reading, and only code
    /// inside this class can change it.
    /// </summary>
    public DateTime LastSaveTime {get; private set;} = DateTime.MinValue;
    private CursorAction cursorAction = CursorAction.Manipulate;
    public AirportDefinition CurrentAirport {get; private set;}
    private Vector2 previousPosition = Vector2.Zero;
    private Vector2 pressedFingerPosition;
    private List<int> elevationQueryObjectIDs = new List<int>();
    private List<string> filterList = new List<string>();
    private bool selectionRectanglePending;
    private Vector2 SelectionStart;
    private Rectangle SelectionRectangle;
    /// <summary>
    /// Starts as an empty array rather than null, so reading its Length or looping over it works
    /// before anything has been copied.
    /// </summary>
    private int[] clipboardItem = new int[0];
    private Button saveFileButton;
    private Button texturingButton;
    private ContainerPopupControl fileMenuPage;
    private ContainerPopupControl editMenuPage;
    private ContainerPopupControl developerMenuPage;
    private ContainerPopupControl satelliteMenuPage;
    private ContainerPopupControl taxiwayMenuPage;
    private ContainerPopupControl viewMenuPage;
    private ContainerPopupControl pavementMenuPage;
    private ContainerPopupControl objectMenuPage;
    private ContainerPopupControl buildingMenuPage;
    private Button selectObjectButton;
    private Button translateObjectButton;
    private bool EnableAutoSave = true;
    private CheckBox fileButton;
    private FlowLayoutControl leftSideControls;
    private FlowLayoutControl rightSideControls;
    private FlowLayoutControl libraryFlowControl;
    private FlowLayoutControl itemsListFlowControl;
    private Margin buttonMargin;
    private int controlsWidth;
    private int controlsHeight;
    /// <summary>
    /// Static, so one data model is shared by every instance of this control rather than held per
    /// editor.
    /// </summary>
    public static AirportPackageDataModel SceneryDataModel;
    private RectangleShape backgroundRect;
    private int glyphFont;
    private GroupFlowLayoutControl modelsFlowControl;
    /// <summary>
    /// Starts at -1 rather than the default 0, so an object whose ID is 0 is not mistaken for the
    /// one being edited before anything is chosen.
    /// </summary>
    private int currentlyEditedObjectID = -1;
    private bool  _fingerDown;
    private int totalMoved;
    private bool movingSelected;
    /// <summary>
    /// Static like SceneryDataModel, so all editor instances read and write the same selection
    /// info.
    /// </summary>
    public static SelectionInfo CurrentSelectionInfo;
    private ListBox currentItemsListbox;
    private PropertyGrid2 objectPropertyGrid;
    /// <summary>
    /// Passes straight through to objectPropertyGrid with no checks, so assigning it swaps the grid
    /// reference the class itself uses.
    /// </summary>
    public PropertyGrid2 ObjectPropertyGrid
    {
      get
      {
        return objectPropertyGrid;
      }
      set
      {
        objectPropertyGrid = value;
      }
    }
    private TabControl propertiesTabControl;
    private Button copyButton;
    private Button pasteButton;
    private Grid rightSection;
    private SceneryStatisticsControl statisticsControl;

    private Button shareSelectedBundleButton;
    private Button saveBundleButton;
    private Button editorModeButton;
    private Button shapeEditingModeButton;
    private Button snapPointsButton;
    private Button reversePointsButton;
    private Button straightenLineButton;
    private Button splitLineButton;
    private Button addToSelectionButton;
    private Button removeToSelectionButton;
    private Button deleteBundleButton;
    private Button lockSelectedButton;
    private Button unlockSelectedButton;
    private Button createTaxiwayButton;
    private Button createRoadwayButton;
    private Button createTaxiwayGraphConnectionButton;
    private Button createPavementButton;
    private Button createBuildingButton;
    private Button createPavementHoleButton;
    private Button addObjectButton;
    private Button deleteObjectButton;
    private Button insertPointButton;
    private Button showStartLocationsButton;
    private Button showModelsButton;
    private Button showTaxiwaysButton;
    private Button showPavementsButton;
    private Button showRunwaysButton;
    private Button showTaxiwayNetworkButton;
    private Button showBuildingsButton;
    private Button showSatelliteButton;
    private Button resetAltitudeButton;
    private Button moveTopButton;
    private Button moveUpButton;
    private Button moveDownButton;
    private Button moveToBottomButton;
    private FlowLayoutControl modifiersFlowControl;
    public bool BuildingTaxiwayGraph{get; private set;}
    public bool CheckingTaxiwayNetwork {get; private set;}
    private Button itemsListFilterButton;
    private ContextMenuEx itemsListFilterMenu;
    private float lastLatOffsetValue;
    private float lastLonOffsetValue;
    /// <summary>
    /// Nullable so that it can also mean that no elevation query exists; it begins that way.
    /// </summary>
    private Planet.ElevationQuery? elevationQuery = null;
    private bool holeStart = false;
    /// <summary>
    /// Created with Visibility set to false, so the file manager exists from construction on but
    /// stays hidden until something shows it.
    /// </summary>
    private AirportEditorFileManager fileManager = new AirportEditorFileManager{Visibility =false};
    private List<ContainerPopupControl> popupControls = new List<ContainerPopupControl>();
    private bool takingScreenshots = false;
    private StringBuilder stringBuilder = new StringBuilder();
    private int currentModelIndex = 0;
    private ModelInfo currentModelInfo;
    private bool showRuler = false;
    private bool isPinching = false;
    private Vector3D rulerPinchPosition1;
    private Vector3D rulerPinchPosition2;
    private Vector3 rulerOffset;
    private PinchActionEventArgs startAction;
    private double[] offsetLats;
    private double[] offsetLons;
    private ActionBase currentAction;
    private double tempOrientation;
    private ContextMenuEx selectionMenu;
    /// <summary>
    /// StartNew begins timing as soon as the instance is created, before the constructor body runs,
    /// unlike rulerStopwatch below, which is created stopped.
    /// </summary>
    private Stopwatch stopwatch = Stopwatch.StartNew();
    private int lastItemsCount;
    private FacadeEditorControl facadeEditor;
    private FacadeAssignmentControl facadeAssignmentControl;
    public StringBuilder osmDownloadStringBuilder = new StringBuilder();
    private bool ignoreSelectedItemChange;
    /// <summary>
    /// Created without being started, so its elapsed time stays zero until Start is called on it.
    /// </summary>
    private Stopwatch rulerStopwatch = new Stopwatch();
    private Button autoTextureOrientationButton;
    private int modelID = -1;
    private float changeAirplaneTimer = float.MaxValue;
    /// <summary>
    /// Default screenshot position in degrees, kept as double like the offsetLats and offsetLons
    /// arrays.
    /// </summary>
    private double screenshotLatitude = 18.449824;
    private double screenshotLongitude = -65.987571;
    private List<ScreenshotPreset> presets = new List<ScreenshotPreset>();
    private List<ModelInfo> selectedScreenshotModels = new List<ModelInfo>();
    private ContextMenuEx facadeSelectionMenu = new ContextMenuEx();

    /// <summary>
    /// Smart scaling is turned off before Initialize runs, so any work done in Initialize already
    /// sees it disabled.
    /// </summary>
    public AirportEditorControl()
    {
      DisableSmartScaling = true;
      Initialize();
    }
  }
}
