using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Reflection;
using Alvatec.Content;

#if __MOBILE__
using UIKit;
#elif __WINDOWS__
using System.Windows;
using System.Windows.Controls;
#endif

namespace Alvatec.InfiniteRunway
{
	public class DataGridColumnDefinition : ColumnDefinition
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
			boundProperty = parent.GetPrcProperty(propertyName);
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
			boundProperty = type.GetPrcProperty(binding);
		}

		public void SetValueConverter(Type converterType)
		{
			converter = (IAlvatecValueConverter)Activator.CreateInstance(converterType);
		}
	}
}
