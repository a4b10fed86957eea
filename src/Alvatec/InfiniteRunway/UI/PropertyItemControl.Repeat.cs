/*
 * A settings row is built as a Grid from markup, showing a name, a description and an editor for
 * one value. Assigning DataModel binds the texts and picks the editor: a checkbox for bool values,
 * or a value text with an enum button or a popup selection button, depending on
 * PopupItemDisplayStyle. When a PropertyGrid is given, the constructor creates a context menu
 * whose selections write back into the data model. Render re-syncs the checkbox on every pass, and
 * Dispose raises a modal "Settings Warning" before disposing.
 */
using System;
using System.Linq;
using Alvatec.Framework;
using Alvatec.Framework.Graphics;
using Alvatec.Framework.UI;
using Alvatec.Framework.UI.Styles;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.UI.ContextMenu;

namespace Alvatec.InfiniteRunway.UI
{
	public class PropertyItemControl : Grid
	{
		#region Controls

		private TextBlock NameTextBlock;
		private TextBlock DescriptionTextBlock;
		private CheckBox checkBox;
		private TextBlock valueTextBlock;
		private EnumButton enumButton;
		private Button customSelectionButton;

		#endregion

		/// <summary>
		/// This menu exists only when the constructor received a PropertyGrid.
		/// </summary>
		ContextMenuEx contextMenu;

		PropertyItemDataModel dataModel;

		PropertyGrid propertyGrid;
		/// <summary>
		/// The second Dispose alert callback records the bool value here, and the first callback
		/// writes it back.
		/// </summary>
		bool lastSetting;

		/// <summary>
		/// Set this after construction, since it uses the named controls from the markup. A bool
		/// value gets the checkbox and keeps full name opacity, while any other value dims the name
		/// to 0.75.
		/// </summary>
		public PropertyItemDataModel DataModel
		{
			set
			{
				dataModel = value;
				NameTextBlock.Binding = new SinglePropertyBinding(dataModel, "Name");
				DescriptionTextBlock.Binding = new SinglePropertyBinding(dataModel, "Description");


				if (dataModel.Value is bool)
				{
					UpdateBindings();

					checkBox.Visibility = Visibility.Visible;

				}
				else
				{
					NameTextBlock.Opacity = 0.75;
					DescriptionTextBlock.Opacity = 1;
				}

				if (!(dataModel.Value is bool))
				{
					valueTextBlock.Binding = new SinglePropertyBinding(dataModel, "ValueString");
				}
				// Matching is exact and case-sensitive. A null or unknown style keeps the markup
				// widths (0.5*, 75, 75, 20) and leaves the editors hidden. The three known styles
				// all make column 1 a 1* column, so columns 0 and 1 share the free width in a
				// 0.5:1 ratio.
				switch (dataModel.PopupItemDisplayStyle)
				{
					case "combobox":
						customSelectionButton.Visibility = Visibility.Visible;
						LayoutRoot.ColumnDefinitions[1].Width = new GridLength(1.0, GridUnitType.Star);
						LayoutRoot.ColumnDefinitions[3].Width = new GridLength(20);
						valueTextBlock.Visibility = Visibility.Visible;
						break;
					case "enum":
						enumButton.Binding = new SinglePropertyBinding(dataModel, "Value");
						enumButton.EnumType = dataModel.EnumType;
						enumButton.Visibility = Visibility.Visible;
						LayoutRoot.ColumnDefinitions[3].Width = new GridLength(20);

						LayoutRoot.ColumnDefinitions[1].Width = new GridLength(1.0, GridUnitType.Star);
						valueTextBlock.Visibility = Visibility.Visible;
						break;
					case "contextmenu":
						valueTextBlock.Visibility = Visibility.Visible;
						customSelectionButton.Visibility = Visibility.Visible;
						LayoutRoot.ColumnDefinitions[1].Width = new GridLength(1.0, GridUnitType.Star);
						LayoutRoot.ColumnDefinitions[3].Width = new GridLength(20);
						break;
				}
			}
		}

		/// <summary>
		/// Passing a null grid means no context menu is created and the selection button is not
		/// hooked.
		/// </summary>
		public PropertyItemControl() : this(null, 0)
		{
		}

		/// <summary>
		/// The sender must be a SettingsItemContextMenu, or the cast throws. The selected item's
		/// Tag becomes the new value, and only the "contextmenu" style copies the item's text onto
		/// the button.
		/// </summary>
		private void ContextMenu_ItemClicked(object sender, EventArgs e)
		{
			var contextMenu = (SettingsItemContextMenu)sender;
			dataModel.Value = (contextMenu.SelectedItem as ContextMenuItem).Tag;
			if (dataModel.PopupItemDisplayStyle != null)
			{
				switch (dataModel.PopupItemDisplayStyle)
				{
					case "contextmenu":
						customSelectionButton.Text = contextMenu.SelectedItem.Text;
						break;
				}
			}
		}

		private void ComboBoxSelectionButton_ButtonClicked(object sender, EventArgs e)
		{
			// The menu's parent is read as a Grid after Show, and its RenderOrder is set to 999.
			contextMenu.Show();
			(contextMenu.Parent as Grid).RenderOrder = 999;
		}

		private void UpdateBindings()
		{
			if (dataModel.Value is bool)
			{
				// Toggled is set before the binding is attached, so the checkbox starts out
				// matching the current value.
				checkBox.Toggled = (bool)dataModel.Value;
				checkBox.Binding = new SinglePropertyBinding(dataModel, "Value");
			}
		}

		public PropertyItemControl(PropertyGrid propertyGrid, int index) : base(@"<Grid xmlns=                                      ""http://schemas.alvatec.com/Framework"" 
                                      xmlns:x=                                   ""http://schemas.alvatec.com/Framework/XAML"" x:Name=""LayoutRoot"" Margin=""5,5,5,2"">
                                    <Grid.ColumnDefinitions>
                                        <ColumnDefinition Width=""0.5*""/>
                                        <ColumnDefinition Width=""75""/>
										<ColumnDefinition Width=""75""/>
                                        <ColumnDefinition Width=""20""/>

                                    </Grid.ColumnDefinitions>
                                    
                                    <CheckBox VerticalAlignment=""Center"" HorizontalAlignment=""Right"" 
									    
										x:Name=""checkBox"" Visibility=""Hidden""
                                        />
									<Button 
                                        Visibility=""Hidden""
										x:Name=""customSelectionButton"" Margin=""0,0,70,0"" Grid.Column=""2"">
                                        <ImageView VerticalAlignment=""Center"" HorizontalAlignment=""Right"" Margin=""0,0,5,0"" Width=""20"" Height=""20"" Source=""{res: Framework|Images/&gt;&gt;}"" AtlasId=""Framework.CommonAtlas"" />
                                    </Button>
                                    <TextBlock x:Name=""NameTextBlock"" VerticalAlignment=""Center"" FontSize=""0.625em"" />
                                    <TextBlock x:Name=""DescriptionTextBlock"" Grid.Row=""1"" VerticalAlignment=""Center"" Style=""font-size:0.5em"" />
                                    <TextBlock x:Name=""valueTextBlock"" Visibility=""Hidden"" Grid.Column=""2"" VerticalAlignment=""Center"" />
                                    <uicontrols:EnumButton x:Name=""enumButton"" Visibility=""Hidden""  Grid.Column=""2"" VerticalAlignment=""Center"" HorizontalAlignment=""Center"" />
									                                    
								                                    </Grid>"){
			// A default model keeps Render and the click handlers working with a non-null
			// dataModel before DataModel is assigned.
			dataModel = new PropertyItemDataModel();
			this.propertyGrid = propertyGrid;
			if (propertyGrid != null)
			{
				contextMenu = new SettingsItemContextMenu(propertyGrid, index);
				contextMenu.ItemClicked += ContextMenu_ItemClicked;
				customSelectionButton.ButtonClicked += ComboBoxSelectionButton_ButtonClicked;
			}


			checkBox.ButtonClicked += CheckBox_ButtonClicked;

		}

		/// <summary>
		/// Clicks flip only bool values; any other value type is left unchanged.
		/// </summary>
		private void CheckBox_ButtonClicked(object sender, EventArgs e)
		{
			if (dataModel.Value is bool)
			{
				dataModel.Value = !(bool)dataModel.Value;
			}
		}

		public override void Render(RenderingContext context)
		{
			// Copying the value on every render makes changes made elsewhere to dataModel.Value
			// show up on the checkbox.
			if (dataModel.Value is bool)
			{
				checkBox.Toggled = (bool)dataModel.Value;
			}
			base.Render(context);
		}
		/// <summary>
		/// An alert titled "Settings Warning" is shown with two callbacks, and base.Dispose is also
		/// passed to it before being called directly. The second callback stops early when
		/// CurrentIndex is -1. Otherwise it sends the enable or the disable warning, matching the
		/// current bool value, but only when that warning is not empty.
		/// </summary>
		public override void Dispose()
		{
			Framework.UI.ModalAlert.Show(delegate(Framework.UI.ModalAlert.ModalAlertResult res)
			{
				dataModel.Value = lastSetting;
				propertyGrid.descLabel.Text = (string)dataModel.EnableWarning;
				
			}, delegate(Framework.UI.ModalAlert.ModalAlertResult res)
			{
				if (dataModel.Value is bool) lastSetting = (bool)dataModel.Value;
				propertyGrid.descLabel.Text = (string)dataModel.DisableWarning;

				if (dataModel.Value is bool) checkBox.Toggled = (bool)dataModel.Value;
				if (dataModel.CurrentIndex == -1) return;
				if (dataModel.Value is bool)
				{
					if ((bool)dataModel.Value)
					{
						if (dataModel.EnableWarning.Length > 0) propertyGrid.SendMessage("warning<-Flower~" + dataModel.EnableWarning);
					}
					else
					{
						if (dataModel.DisableWarning.Length > 0) propertyGrid.SendMessage("warning<-Flower~" + dataModel.DisableWarning);
					}
				}
			}, "Settings Warning", base.Dispose);

			base.Dispose();
		}

	}

    /// <summary>
    /// Describes a settings property by name, description, index, category and the optional
    /// warnings shown when it is disabled or enabled.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    sealed class PropertyNameAttribute : Attribute
    {
        readonly string name;

        readonly string description;

        bool canShow;

        int index;

        string category;

        string disableWarning;

        string enableWarning;

        public PropertyNameAttribute(string name, string description, int index, string category, string disableWarning = "", string enableWarning = "")
        {
            this.name = name;
            this.description = description;
            this.index = index;
            this.category = category;
            this.disableWarning = disableWarning;
            this.enableWarning = enableWarning;
        }

        /// <summary>
        /// The category defaults to "Other", and both warnings default to empty strings.
        /// </summary>
        public PropertyNameAttribute(string name, string description, int index)
            : this(name, description, index, "Other")
        {
        }

        #region Public Properties

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// Index can be read publicly, but only the attribute itself can change it.
        /// </summary>
        public int Index
        {
            get { return index; }
            private set { index = value; }
        }

        /// <summary>
        /// Category and the two warnings can only be written after construction.
        /// </summary>
        public string Category
        {
            set { category = value; }
        }

        public string DisableWarning
        {
            set
            {
                disableWarning = value;
            }
        }

        public string EnableWarning
        {
            set
            {
                enableWarning = value;
            }
        }

        public bool CanShow
        {
            set
            {
            }
        }

        #endregion
    }

    /// <summary>
    /// Records a Type for a property, which can be replaced later through the write-only Type
    /// setter.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    sealed class ValueConverterAttribute : Attribute
    {
        Type type;

        public ValueConverterAttribute(Type type)
        {
            this.type = type;
        }

        public Type Type
        {
            set
            {
                type = value;
            }
        }
    }
}
