using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Reflection;

#if __MOBILE__
using UIKit;
#elif __WINDOWS__
using System.Windows;
using System.Windows.Controls;
#endif

namespace Alvatec.InfiniteRunway
{
	public partial class DataGridColumnDefinition : ColumnDefinition
	{
		private PropertyInfo boundProperty;
		private IAlvatecValueConverter converter;
		private string binding;
		private string headerText;
		private HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left;
		private string stringFormat;

		public string Binding
		{
			set
			{
				binding = value;
			}
		}

		public string Header
		{
			set
			{
				headerText = value;
			}
		}

		public HorizontalAlignment HorizontalAlignment
		{
			set
			{
				horizontalAlignment = value;
			}
		}

		public void SetBinding(Type parent, string propertyName)
		{
			boundProperty = parent.GetProperty(propertyName);
			this.binding = propertyName;
		}

		public string BindingStringFormat
		{
			set
			{
				this.stringFormat = value;
			}
		}

		internal void SetBinding(Type type)
		{
			boundProperty = type.GetProperty(binding);
		}

		/// <summary>
		/// The cell text of a row: the bound property's value, converted and formatted when the
		/// column says so.
		/// </summary>
		internal string GetText(object item)
		{
			if (item == null || binding == null)
				return string.Empty;
			object value = (boundProperty ?? item.GetType().GetProperty(binding))?.GetValue(item, null);
			if (converter != null)
				value = converter.Convert(value, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
			return stringFormat != null ? string.Format(stringFormat, value) : value?.ToString() ?? string.Empty;
		}

		public void SetValueConverter(Type converterType)
		{
			converter = (IAlvatecValueConverter)Activator.CreateInstance(converterType);
		}
	}
}
