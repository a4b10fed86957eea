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
		private static Dictionary<string, Type> _typeMatcher = new Dictionary<string, Type>()
		{
			{"ContainerControl", typeof(ContainerControl)},
			{"Grid", typeof(Grid)},
			{"Canvas", typeof(Canvas)},
			{"Button", typeof(Button)},
			{"OverlayButton", typeof(OverlayButton)},
			{"Image", typeof(Image)},
			{"TextBlock", typeof(TextBlock)},
			{"RectangleShape", typeof(RectangleShape)},
			{"Spinner", typeof(Spinner)},
		};

		/// <summary>
		/// Reads a layout whose root is a Canvas.
		/// </summary>
		public static Canvas Load(string path)
		{
			return LayoutReader.Read<Canvas>(path);
		}

		public static Canvas LoadPage(string path, bool fillScreen = true)
		{
			var canvas = Load(path);
			if (fillScreen)
				canvas.Bounds = new Rectangle(0, 0, PlatformManager.ScreenWidth, PlatformManager.ScreenHeight);
			return canvas;
		}

		private const float defaultWidth = 800f;
		private const float defaultHeight = 480f;
		/// <summary>
		/// Layout values in markup are written for an 800x480 reference, an aspect ratio of 1.667.
		/// </summary>
		private const float defaultAspectRatio = defaultWidth / defaultHeight;

		private static bool EnableAutoLayoutScaling = false;

		public static bool EnableScaling
		{
			set { EnableAutoLayoutScaling = value; }
		}

		/// <summary>
		/// Only child elements that carry a Name attribute become controls; unnamed children are
		/// ignored here.
		/// </summary>
		internal static void ProcessElement(ContainerControl containerControl, XElement element)
		{
			string elementName = element.Name.LocalName;

			var namedElements = element.Elements().Where(x => x.Attributes().Any(y => y.Name.LocalName == "Name"));

			foreach (XElement child in namedElements)
			{
				string childName = child.Name.LocalName;

				Type type;
				if (_typeMatcher.TryGetValue(childName, out type))
				{
					// If construction throws, the placeholder Control is kept, so instance is
					// still non-null below.
					var instance = new UIControl();
					try
					{
						instance = (UIControl)Activator.CreateInstance(type);
					}
					catch (Exception e)
					{
						System.Diagnostics.Debug.WriteLine("Failed to create control instance for " + childName + " as " + type.Name + ": " + e.ToString());
					}

					if (instance != null)
					{
						instance.Name = child.Attribute("Name").Value;
						// Grid children are placed through their X/Y/Rows/Columns attributes; all
						// other containers simply append the child.
						if (containerControl is Grid)
						{
							AddGridChild(((Grid)containerControl), child, instance);
						}
						else
						{
							containerControl.AddChild(instance);
						}

						// The recursion assumes the new instance is a ContainerControl; for other
						// types the cast gives null.
						if (child.HasElements)
						{
							ProcessElement(instance as ContainerControl, child);
						}
					}
				}
				else
				{
					System.Diagnostics.Debug.WriteLine("Could not find Type for " + childName);
				}
			}
		}

		/// <summary>
		/// Attributes that are missing or fail to parse leave their defaults in place: cell (0,0),
		/// a span of 1, and -1 for row width and height.
		/// </summary>
		private static void AddGridChild(Grid grid, XElement element, UIControl instance)
		{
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

			grid.AddChild(column, row, columnSpan, rowSpan, instance);
		}
	}
}
