/*
 * Turns layout markup into trees of UI controls and applies the layout values the markup carries.
 * ProcessElement walks an element's named children and creates each control from the _typeMatcher
 * table. It attaches each control to its container, through grid cells when the container is a
 * Grid and directly otherwise, and recurses into children that are containers. FillProperties then
 * runs type setup keyed by the markup element name and reads X, Y, Width, Height and alignment
 * from property elements, turning brace-wrapped text into bindings. The EnableScaling flag is
 * static state read while elements are processed, so changing it later does not rescale controls
 * already built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Builds control trees from markup, matching element names against _typeMatcher and setting
	/// supported properties from child elements.
	/// </summary>
	public static class XamlLoader
	{
		/// <summary>
		/// Several markup names share one control type; Label, Message, TextBox and TextBlock all
		/// build a TextBlock. The default comparer is case-sensitive, so "label" is not found and
		/// is only logged.
		/// </summary>
		private static Dictionary<string, Type> _typeMatcher = new Dictionary<string, Type>()
		{
			{"ContainerControl", typeof(ContainerControl)},
			{"Grid", typeof(Grid)},
			{"DataGrid", typeof(DataGrid)},
			{"Label", typeof(TextBlock)},
			{"ListView", typeof(ListBox)},
			{"Button", typeof(Button)},
			{"Panel", typeof(Canvas)},
			{"Message", typeof(TextBlock)},
			{"ProgressBar", typeof(ProgressSlider)},
			{"Toggle", typeof(CheckBox)},
			{"Slider", typeof(Slider)},
			{"Icon", typeof(Image)},
			{"Image", typeof(Image)},
			{"NumberPicker", typeof(Slider)},
			{"TextBlock", typeof(TextBlock)},
			{"TextBox", typeof(TextBlock)},
			{"Framebuffer2D", typeof(Image)},
			{"TabControl", typeof(TabControl)},
			{"ContentContainerControl", typeof(ContainerControl)},
			{"ScrollViewer", typeof(ScrollViewer)},
			{"ListViewItemContainer", typeof(ContainerControl)},
			{"NavigationBar", typeof(Grid)},
			{"RectangleShape", typeof(RectangleShape)},
			{"Spinner", typeof(Spinner)},
			{"GroupedListBox", typeof(GroupedListBox)},
			{"OverlayButton", typeof(OverlayButton)},
			{"CarouselControl", typeof(CarouselControl)},
			{"ListBox", typeof(ListBox)},
			{"GroupFlowLayoutControl", typeof(GroupFlowLayoutControl)},
			{"PropertyGrid2", typeof(PropertyGrid2)},
			{"FlowLayoutControl", typeof(FlowLayoutControl)},
			{"ValueKnobControl", typeof(ValueKnobControl)},
			{"AirportEditorControl", typeof(AirportEditorControl)},
			{"JogControl", typeof(JogControl)},
			{"ValueScaleControl", typeof(ValueScaleControl)},
			{"FlatHudCompass", typeof(FlatHudCompass)},
			{"MapControl", typeof(MapControl)},
			{"ControlsListBox", typeof(ControlsListBox)},
			{"ItemSearchControl", typeof(ItemSearchControl)},
			{"MapItemInfoControl", typeof(UI.MapItemInfoControl)},
			{"SimpleSlider", typeof(SimpleSlider)},
			{"MiddleSnapSlider", typeof(MiddleSnapSlider)},
			{"UiButtonsPanel", typeof(UiButtonsPanel)},
			{"LiveReplayTimelineControl", typeof(LiveReplayTimelineControl)},
			{"MessageLogListBox", typeof(MessageLogListBox)},
			{"HudControl", typeof(HudControl)},
		};

		/// <summary>
		/// These reference sizes divide the parsed X and Y values. The multiplier is the screen
		/// size when scaling is enabled, otherwise a fixed 1920 by 1080.
		/// </summary>
		private const float defaultWidth = 800f;
		private const float defaultHeight = 480f;
		/// <summary>
		/// Layout values in markup are written for an 800x480 reference, an aspect ratio of 1.667.
		/// </summary>
		private const float defaultAspectRatio = defaultWidth / defaultHeight;

		/// <summary>
		/// Off by default, so positions scale to 1920x1080 and containers get AutoScaleWidthPercent
		/// and AutoScaleHeightPercent set to false.
		/// </summary>
		private static bool EnableAutoLayoutScaling = false;

		public static bool EnableScaling
		{
			// Write-only; it takes effect only for elements processed after it is set.
			set { EnableAutoLayoutScaling = value; }
		}

		/// <summary>
		/// The layout file at that path under Content/ as a canvas of its controls.
		/// </summary>
		public static Canvas Load(string path)
		{
			return LayoutReader.Read<Canvas>(path);
		}

		/// <summary>
		/// A layout loaded as a page: it covers the screen unless asked not to.
		/// </summary>
		public static Canvas LoadPage(string path, bool fillScreen = true)
		{
			var page = Load(path);
			// The screen-sized bounds replace whatever size the layout itself produced; with
			// fillScreen false the loaded bounds are kept.
			if (fillScreen)
				page.Bounds = new Rectangle(0, 0, PlatformManager.ScreenWidth, PlatformManager.ScreenHeight);
			return page;
		}

		/// <summary>
		/// Only child elements that carry a Name attribute become controls; unnamed children are
		/// ignored here.
		/// </summary>
		internal static void ProcessElement(ContainerControl containerControl, XElement element)
		{
			string elementName = element.Name.LocalName;

			// Matching on LocalName means a namespaced name attribute such as x:Name also counts.
			var namedElements = element.Elements().Where(x => x.Attributes().Any(y => y.Name.LocalName == "Name"));

			// Each container reached by the recursion gets the current flag, not only the root.
			containerControl.AutoScaleWidthPercent = EnableAutoLayoutScaling;
			containerControl.AutoScaleHeightPercent = EnableAutoLayoutScaling;

			foreach (XElement child in namedElements)
			{
				string childName = child.Name.LocalName;

				Type type;
				// An unknown element name is logged, and its whole subtree is skipped, including
				// any named descendants.
				if (_typeMatcher.TryGetValue(childName, out type))
				{
					// If construction throws, the placeholder Control is kept, so instance is
					// still non-null below.
					var instance = new UIControl();
					try
					{
						// A type without a public parameterless constructor, or one that is not a
						// UIControl, throws here; the exception is caught and logged.
						instance = (UIControl)Activator.CreateInstance(type);
					}
					catch (Exception e)
					{
						Log.Debug("{0}", "Failed to create control instance for " + childName + " as " + type.Name + ": " + e.ToString());
					}

					if (instance != null)
					{
						// First cannot fail here because the filter at the top kept only elements
						// with a Name attribute.
						instance.Name = child.Attributes().First(a => a.Name.LocalName == "Name").Value;

						// Grid children are placed through their X/Y/Rows/Columns attributes; a panel's
						// child stands where its X, Y, Width and Height attributes say, read as the
						// elements of those names are.
						if (containerControl is Grid)
						{
							AddGridChild(((Grid)containerControl), child, instance);
						}
						else
						{
							containerControl.AddChild(instance);
							// The attributes are copied into a synthetic Panel element with one
							// child element per attribute, so they take the same scaled path as
							// property elements. For example, X="200" becomes <X>200</X> and lands
							// at 480 with scaling off.
							FillProperties(new XElement("Panel", child.Attributes().Where(a => a.Name.LocalName is "X" or "Y" or "Width" or "Height").Select(a => new XElement(a.Name.LocalName, a.Value))), instance);
						}

						if (containerControl is TabControl)
						{
							// Each child of a tab control is also passed to TabItem.Create after
							// it has been added to the container.
							TabItem item = TabItem.Create((TabControl)containerControl, instance);
						}

						// This runs after placement, so a property element such as <X> overrides
						// an X attribute on a panel child. Under a grid, the X attribute is a cell
						// index, while <X> sets a position.
						FillProperties(child, instance);

						// A caption given as the element's Text attribute.
						string caption = (string)child.Attribute("Text");
						// The caption is set after FillProperties, so a Text attribute wins over
						// the literal text that CreateTextBlock assigned from the element body.
						if (instance is Button && caption != null)
							((Button)instance).Text = caption;
						else if (instance is TextBlock && caption != null)
							((TextBlock)instance).Text = caption;
						else if (instance is Slider && caption != null)
							((Slider)instance).Text = caption;

						// Only a container holds controls; the child elements of other types are
						// their properties.
						if (child.HasElements && instance is ContainerControl)
						{
							// In the recursion, unnamed children are property elements;
							// FillProperties has already read them above.
							ProcessElement(instance as ContainerControl, child);
						}
					}
				}
				else
				{
					Log.Debug("{0}", "Could not find Type for " + childName);
				}
			}
		}

		/// <summary>
		/// Attributes that are missing or fail to parse leave their defaults in place: cell (0,0),
		/// a span of 1, and -1 for row width and height.
		/// </summary>
		private static void AddGridChild(Grid grid, XElement element, UIControl instance)
		{
			// int.TryParse and float.TryParse write zero to the out value when parsing fails. Only
			// an absent attribute keeps these initial values; Columns="abc", for example, gives a
			// span of 0, not 1.
			int row = 0, column = 0, columnSpan = 1, rowSpan = 1;
			float rowHeight = -1, rowWidth = -1;

			if (element.Attribute("X") != null)
			{
				int.TryParse(element.Attributes("X").FirstOrDefault().Value, out column);
			}
			if (element.Attribute("Y") != null)
			{
				int.TryParse(element.Attributes("Y").FirstOrDefault().Value, out row);
			}
			if (element.Attribute("Columns") != null)
			{
				int.TryParse(element.Attributes("Columns").FirstOrDefault().Value, out columnSpan);
			}
			if (element.Attribute("Rows") != null)
			{
				int.TryParse(element.Attributes("Rows").FirstOrDefault().Value, out rowSpan);
			}
			if (element.Attribute("RowWidth") != null)
			{
				float.TryParse(element.Attributes("RowWidth").FirstOrDefault().Value, out rowWidth);
			}
			if (element.Attribute("RowHeight") != null)
			{
				float.TryParse(element.Attributes("RowHeight").FirstOrDefault().Value, out rowHeight);
			}

			// X is the column and Y is the row. For example, X="2" Y="1" Columns="3" places the
			// control at row 1, column 2, spanning three columns.
			grid.AddChildToGrid(instance, row, column, rowSpan, columnSpan, rowWidth, rowHeight);
		}

		private static void CreateTabControl(XElement element, UIControl instance)
		{
			// The check is made by reflection on the runtime type; when a public Columns property
			// exists, the instance is cast to TabControl and only MaximumTabsPerRow is set.
			if (instance.GetType().GetProperty("Columns") != null)
			{
				if (element.Attribute("Columns") != null)
				{
					int columnNumber;
					if (int.TryParse(element.Attributes("Columns").FirstOrDefault().Value, out columnNumber))
					{
						((TabControl)instance).MaximumTabsPerRow = columnNumber;
					}
				}
			}
		}

		/// <summary>
		/// Each size entry is a number or "*"; "*" is stored as -1. Tokens that are neither are
		/// dropped, so "100,*,x" gives [100, -1].
		/// </summary>
		private static void CreateGrid(XElement element, UIControl instance)
		{
			List<Double> rowHeight = new List<Double>();
			List<Double> columnWidth = new List<Double>();

			// When an attribute is absent, an empty array is still assigned below, replacing any
			// sizes the Grid had.
			if (element.Attribute("ColumnSizes") != null)
			{
				var columns = element.Attributes("ColumnSizes").FirstOrDefault().Value;

				foreach (var column in columns.Split(','))
				{
					double width;
					if (double.TryParse(column.Trim(), out width))
					{
						columnWidth.Add(width);
					}
					else if (column.Trim() == "*")
					{
						columnWidth.Add(-1.0);
					}
				}
			}
			if (element.Attribute("RowSizes") != null)
			{
				// Rows follow the same rule as columns; for example, "*, 40" gives [-1, 40].
				var row = element.Attributes("RowSizes").FirstOrDefault().Value;

				foreach (var height in row.Split(','))
				{
					double height2;
					if (double.TryParse(height.Trim(), out height2))
					{
						rowHeight.Add(height2);
					}
					else if (height.Trim() == "*")
					{
						rowHeight.Add(-1.0);
					}
				}
			}
			((Grid)instance).ColumnSizes = columnWidth.ToArray();
			((Grid)instance).RowSizes = rowHeight.ToArray();
		}

		private static void CreateDataGrid(XElement element, UIControl instance)
		{
			List<Double> columnWidth = new List<Double>();

			if (element.Attribute("ColumnSizes") != null)
			{
				// Column widths use the same number-or-"*" rule as CreateGrid, with "*" stored as
				// -1.
				var columns = element.Attributes("ColumnSizes").FirstOrDefault().Value;

				foreach (var column in columns.Split(','))
				{
					double width;
					if (double.TryParse(column.Trim(), out width))
					{
						columnWidth.Add(width);
					}
					else if (column.Trim() == "*")
					{
						columnWidth.Add(-1.0);
					}
				}
			}

			((DataGrid)instance).ColumnWidths = columnWidth.ToArray();

			// The columns show the rows' properties named in Bindings, in order.
			if (element.Attribute("Bindings") != null)
			{
				var bindings = element.Attribute("Bindings").Value.Split(',');
				// The loop stops at whichever runs out first, the bindings or the columns present
				// after the widths were assigned. Three bindings over two columns bind only the
				// first two.
				for (int i = 0; i < bindings.Length && i < ((DataGrid)instance).Columns.Count; i++)
					((DataGrid)instance).Columns[i].Binding = bindings[i].Trim();
			}
		}

		/// <summary>
		/// Bounds and values are parsed as double and then converted to decimal. The change steps
		/// accept whole integers only.
		/// </summary>
		private static void CreateSlider(XElement element, UIControl instance)
		{
			// The bounds and the value are narrowed to float before assignment, and they are
			// applied in the order minimum, maximum, value.
			if (element.Attribute("Minimum") != null)
			{
				double minimum;
				if (double.TryParse(element.Attributes("Minimum").FirstOrDefault().Value, out minimum))
				{
					((Slider)instance).Minimum = (float)minimum;
				}
			}
			if (element.Attribute("Maximum") != null)
			{
				double maximum;
				if (double.TryParse(element.Attributes("Maximum").FirstOrDefault().Value, out maximum))
				{
					((Slider)instance).Maximum = (float)maximum;
				}
			}
			if (element.Attribute("Value") != null)
			{
				double value;
				if (double.TryParse(element.Attributes("Value").FirstOrDefault().Value, out value))
				{
					((Slider)instance).Value = (float)value;
				}
			}
			if (element.Attribute("LargeChange") != null)
			{
				int largeChange;
				// int.TryParse rejects "2.5", which leaves the step unchanged.
				if (int.TryParse(element.Attributes("LargeChange").FirstOrDefault().Value, out largeChange))
				{
					((Slider)instance).LargeChange = largeChange;
				}
			}
			if (element.Attribute("SmallChange") != null)
			{
				int smallChange;
				if (int.TryParse(element.Attributes("SmallChange").FirstOrDefault().Value, out smallChange))
				{
					((Slider)instance).SmallChange = smallChange;
				}
			}
		}

		/// <summary>
		/// Applies type-specific setup first, then reads the generic layout properties from child
		/// elements.
		/// </summary>
		internal static void FillProperties(XElement element, object instance)
		{
			bool parsed;
			// The switch keys on the markup name, not the created type. A Label or TextBox
			// element, though built as a TextBlock, therefore gets no text setup, and a
			// NumberPicker gets no slider setup.
			switch (element.Name.LocalName)
			{
				case "Grid":
					CreateGrid(element, (UIControl)instance);
					break;
				case "DataGrid":
					CreateDataGrid(element, (UIControl)instance);
					break;
				case "Slider":
					CreateSlider(element, (UIControl)instance);
					break;
				case "TextBlock":
					CreateTextBlock(element, (UIControl)instance);
					break;
				case "TabControl":
					CreateTabControl(element, (UIControl)instance);
					break;
				default:
					break;
			}

			foreach (XElement child in element.Elements())
			{
				string propertyName = child.Name.LocalName;

				// A child named "Parent.Prop" is treated as a property of the element, and the
				// part after the dot is matched as the property name.
				bool checkingSubElement = propertyName.StartsWith(element.Name.LocalName + ".");

				int startIndex = checkingSubElement ? propertyName.IndexOf('.') + 1 : 0;
				// Both branches reduce to propertyName.Length. For example, "Grid.Width" under a
				// Grid gives start 5, end 10 and the matched name "Width".
				int endIndex = checkingSubElement ? (propertyName.IndexOf('.') + 1 + (propertyName.Length - (propertyName.IndexOf('.') + 1))) : propertyName.Length;

				string subPropertyName = "";
				string subValueName = "";
				string subElementName = "";

				if (checkingSubElement)
				{
					subPropertyName = propertyName.Substring(propertyName.IndexOf('.') + 1, propertyName.Length - (propertyName.IndexOf('.') + 1));
					subValueName = subPropertyName.StartsWith("DragDrop") && subPropertyName.Contains(" ") ? XamlPropertyParser.ExtractSubArguments(subPropertyName) : "";
					subElementName = subPropertyName.StartsWith("DragDrop") && subPropertyName.Contains(" ") ? "DragDrop" : "";
					// For a "DragDrop" name containing a space, the trailing argument text and the
					// separators are cut from the matched name.
					endIndex = endIndex - subValueName.Length - (subValueName.Length > 0 ? 1 : 0) - (subElementName.Length > 0 ? 1 : 0);
				}

				// These values come from element.Value, the concatenated text of the whole element
				// and all its descendants, not from the child being read. They are the same on
				// every pass of the loop.
				string valueName = element.Value.StartsWith("{") && element.Value.EndsWith("}") ? XamlPropertyParser.ExtractArguments(element.Value) : "";
				string elementName = element.Value.StartsWith("{") && element.Value.EndsWith("}") && element.Value.Contains(" ") ? element.Value.Substring(element.Value.IndexOf("{") + 1, element.Value.IndexOf(" ") - (element.Value.IndexOf("{") + 1) ) : "";

				string methodName = "";

				// methodName also depends on the parent's text. For a DragDrop sub-property it is
				// the brace contents with the braces cut and spaces trimmed; "{ OnDrop }" gives
				// "OnDrop".
				if (checkingSubElement && element.Value.StartsWith("{"))
				{
					if (!subPropertyName.StartsWith("DragDrop"))
					{
						if (subPropertyName.Contains(" "))
						{
							methodName = XamlPropertyParser.ExtractSubArguments(subPropertyName);
						}
					}
					else
					{
						methodName = element.Value.Substring(1, element.Value.Length - 2).Trim();
					}
				}
				else if (element.Value.StartsWith("{") && element.Value.Contains(" "))
				{
					methodName = XamlPropertyParser.ExtractArguments(element.Value);
				}

				object value = null;
					switch (propertyName.Substring(startIndex, endIndex - startIndex))
					{
						case "X":
							// Brace-wrapped text containing "X," is handed to ExtensionParser, and
							// its result is cast to BindingModes. The binding is applied at once.
							// Any other text that fails to parse as a float leaves X unchanged.
							parsed = child.Value.StartsWith("{") && child.Value.EndsWith("}") && child.Value.Contains("X,");
							if (parsed)
							{
								object returnValue = ExtensionParser.ParseExtensionParameters(child.Value, typeof(double));
								value = new Binding((UIControl)instance, "X", (BindingModes)returnValue, typeof(double));
								((Binding)value).Apply();
							}
							else
							{
								// Positions are scaled from the 800x480 reference, either to the
								// screen or to 1920x1080. For example, x = 400 maps to 960 when
								// scaling is off.
								if (XamlPropertyParser.FloatTryParse(child.Value, out float x))
								{
									((UIControl)instance).X = (x * (EnableAutoLayoutScaling ? PlatformManager.ScreenWidth : 1920)) / defaultWidth;
								}
							}
							break;
						case "Y":
							parsed = child.Value.StartsWith("{") && child.Value.EndsWith("}") && child.Value.Contains("Y,");
							if (parsed)
							{
								object returnValue = ExtensionParser.ParseExtensionParameters(child.Value, typeof(double));
								value = new Binding((UIControl)instance, "Y", (BindingModes)returnValue, typeof(double));
								((Binding)value).Apply();
							}
							else
							{
								// With scaling off, y = 240 becomes 240 * 1080 / 480 = 540. With
								// scaling on and a 720-pixel-high screen, it becomes 360.
								if (XamlPropertyParser.FloatTryParse(child.Value, out float y))
								{
									((UIControl)instance).Y = (y * (EnableAutoLayoutScaling ? PlatformManager.ScreenHeight : 1080)) / defaultHeight;
								}
							}
							break;
						// Unlike X and Y, a literal width or height is not scaled. double.Parse
						// throws on non-numeric text instead of skipping it.
						case "Width":
							parsed = child.Value.StartsWith("{") && child.Value.EndsWith("}") && child.Value.Contains("Width,");
							if (parsed)
							{
								object returnValue = ExtensionParser.ParseExtensionParameters(child.Value, typeof(double));
								value = new Binding((UIControl)instance, "Width", (BindingModes)returnValue, typeof(double));
								((Binding)value).Apply();
							}
							else
							{
								((UIControl)instance).Width = (float)double.Parse(child.Value);
							}
							break;
						case "Height":
							parsed = child.Value.StartsWith("{") && child.Value.EndsWith("}") && child.Value.Contains("Height,");
							if (parsed)
							{
								object returnValue = ExtensionParser.ParseExtensionParameters(child.Value, typeof(double));
								value = new Binding((UIControl)instance, "Height", (BindingModes)returnValue, typeof(double));
								((Binding)value).Apply();
							}
							else
							{
								((UIControl)instance).Height = (float)double.Parse(child.Value);
							}
							break;
						// Both the content name and the plain name set the control's
						// HorizontalAlignment. A literal value is parsed ignoring case, so
						// "center" matches, while an unknown name throws ArgumentException.
						case "HorizontalContentAlignment":
						case "HorizontalAlignment":
							parsed = child.Value.StartsWith("{") && child.Value.EndsWith("}") && child.Value.Contains("HorizontalAlignment");
							if (parsed)
							{
								object returnValue = ExtensionParser.ParseExtensionParameters(child.Value, typeof(HorizontalAlignment));
								value = new Binding((UIControl)instance, "HorizontalAlignment", (BindingModes)returnValue, typeof(HorizontalAlignment));
								((Binding)value).Apply();
							}
							else
							{
								((UIControl)instance).HorizontalAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), child.Value, true);
							}
							break;
						// Vertical alignment follows the same rules as horizontal alignment and
						// writes VerticalAlignment.
						case "VerticalContentAlignment":
						case "VerticalAlignment":
							parsed = child.Value.StartsWith("{") && child.Value.EndsWith("}") && child.Value.Contains("VerticalAlignment");
							if (parsed)
							{
								object returnValue = ExtensionParser.ParseExtensionParameters(child.Value, typeof(VerticalAlignment));
								value = new Binding((UIControl)instance, "VerticalAlignment", (BindingModes)returnValue, typeof(VerticalAlignment));
								((Binding)value).Apply();
							}
							else
							{
								((UIControl)instance).VerticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), child.Value, true);
							}
							break;
						// Other property names are ignored here. A ColumnSizes element, for
						// instance, has no effect, because CreateGrid reads only the attribute.
						default:
							break;
					}
			}
		}

		/// <summary>
		/// Brace text that contains "Text=" becomes a binding; any other text is assigned
		/// literally. Only the element's own text counts, not that of its property elements.
		/// </summary>
		private static void CreateTextBlock(XElement element, UIControl instance)
		{
			// XElement.Value joins the text of all descendants, so copying only the direct text
			// nodes keeps property elements out. <TextBlock>Hello<Width>100</Width></TextBlock>
			// would otherwise give "Hello100".
			element = new XElement(element.Name, element.Nodes().OfType<XText>());
			if (string.IsNullOrEmpty(element.Value))
			{
				return;
			}

			string value = element.Value.StartsWith("{") && element.Value.Contains(" ") ? XamlPropertyParser.ExtractArguments(element.Value) : "";
			string elementName = element.Value.StartsWith("{") && element.Value.Contains(" ") ? element.Value.Substring(element.Value.IndexOf("{") + 1, element.Value.IndexOf(" ") - (element.Value.IndexOf("{") + 1)) : "";

			// A binding needs brace text that contains both a space and "Text=". Brace text that
			// lacks either is taken as literal text.
			bool check = element.Value.StartsWith("{") && element.Value.Contains(" ") && element.Value.Contains("Text=");

			// The parser runs on every non-empty text, but its result is used only in the binding
			// case.
			object returnValue = ExtensionParser.ParseExtensionParameters(element.Value, typeof(string));

			switch (check)
			{
				case true:
					// The pair's key is the binding mode, and its value becomes the converter
					// method name. If the parser returns anything else, no binding is made and no
					// text is assigned.
					if (returnValue is KeyValuePair<BindingModes, string> modes)
					{
						Binding<string> binding = new Binding<string>(((TextBlock)instance), "Text", modes.Key);
						binding.ConverterMethodName = modes.Value;
						binding.Apply();
					}
					break;
				default:
						((TextBlock)instance).Text = element.Value;
					break;
			}
		}
	}
}
