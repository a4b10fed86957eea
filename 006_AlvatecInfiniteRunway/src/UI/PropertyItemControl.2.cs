using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Resources;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// One settings row with a name, a description and an editor: an enum button for an enum, a
    /// callsign button for the callsign converter, a checkbox for a bool; other values have none.
    /// </summary>
    public class PropertyItemControl : Grid
    {
        TextBlock NameTextBlock;
        TextBlock DescriptionTextBlock;
        CheckBox checkBox;
        TextBlock valueTextBlock;
        EnumButton enumButton;
        Button customSelectionButton;
        ContextMenuEx contextMenu;
        PropertyItemDataModel dataModel;
        PropertyGrid propertyGrid;
        bool lastSetting = false;
        public PropertyItemDataModel DataModel
        {
            set{ dataModel = value; UpdateBindings(); }
        }

        public PropertyItemControl()
        {
            contextMenu = new ContextMenuEx();
            contextMenu.ItemClicked += ContextMenu_ItemClicked;
            Height = new PropertyGrid().ItemHeight;
        }

        /// <summary>
        /// Toggles a bool property from "Auto"/"Off" menu text. When a warning is set, the value is
        /// written only in the alert callback, and a "No" answer writes the opposite value.
        /// </summary>
        void ContextMenu_ItemClicked(object sender, EventArgs e)
        {
            var item = ((sender as ContextMenuEx).SelectedItem as ListBoxItem);

            string description = null;
            Action<ModalAlert.ModalAlertResult> resultCallback = null;
            if(lastSetting == false)
            {
                if (!string.IsNullOrWhiteSpace(dataModel.EnableWarning))
                {
                    description = dataModel.EnableWarning;
                    resultCallback = (res) =>
                    {
                        if (res == ModalAlert.ModalAlertResult.MainAction)
                        {
                            lastSetting = true;
                            dataModel.Property.SetValue(dataModel.Instance, item.Title == "Auto");
                            lastSetting = false;
                        }
                        else
                        {
                            lastSetting = true;
                            dataModel.Property.SetValue(dataModel.Instance, item.Title != "Auto");
                            lastSetting = false;
                        }
                    };
                }
                else
                    dataModel.Property.SetValue(dataModel.Instance, item.Title == "Auto");
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(dataModel.DisableWarning))
                {
                    description = dataModel.DisableWarning;
                    resultCallback = (res) =>
                    {
                        if (res == ModalAlert.ModalAlertResult.MainAction)
                        {
                            lastSetting = false;
                            dataModel.Property.SetValue(dataModel.Instance, item.Title == "Off");
                            lastSetting = true;
                        }
                        else
                        {
                            lastSetting = false;
                            dataModel.Property.SetValue(dataModel.Instance, item.Title != "Off");
                            lastSetting = true;
                        }
                    };
                }
                else
                    dataModel.Property.SetValue(dataModel.Instance, item.Title == "Auto");
            }

            // Shown only when a warning exists. Otherwise the value was already written above.
            if(!string.IsNullOrWhiteSpace(dataModel.EnableWarning) || !string.IsNullOrWhiteSpace(dataModel.DisableWarning))
                ModalAlert.Show("Warning", description, "Yes", "No", resultCallback);
        }


        /// <summary>
        /// Only the "ATC Voice" row reacts. The voice list loads asynchronously and the alert opens
        /// from the continuation.
        /// </summary>
        void ComboBoxSelectionButton_ButtonClicked(object sender, EventArgs e)
        {
            if (dataModel.Name == "ATC Voice")
            {
                // The voices offered are the ones the settings know of.
                System.Threading.Tasks.Task.FromResult(new[] { ApplicationSettings.Instance.CurrentVoice, ApplicationSettings.Instance.DefaultVoice }).ContinueWith(res =>
                {
                    var voices = new System.Collections.Generic.List<string>();

                    voices.AddRange(res.Result);

                    ModalAlert.Show("Select a Voice", "Select a voice from the following.\n" + string.Join("\n", voices), "Cancel", string.Empty, r => { });
                });
            }
        }

        /// <summary>
        /// Builds the child controls from dataModel, so DataModel must be set only once per control
        /// or the children are added again.
        /// </summary>
        void UpdateBindings()
        {
            var dark = new Color(25, 25, 25, 64);
            // The value cell is blue, or white on the GA callsign row.
            valueTextBlock = new TextBlock(" ") { Background = Theme.LightBlueColor };
            RowSizes = new double[] { -1 };
            ColumnSizes = new double[] { -1, -1, 0, 200 };
            AddChild(0, 0, 3, 1, NameTextBlock = new TextBlock(AppResources.ResourceManager.GetString(dataModel.Name) ?? dataModel.Name));
            NameTextBlock.Margin = new Margin(20, 20, 0, 0);
            var previousBackground = Background;
            NameTextBlock.FingerPressed += (a, b) => Background = dark;
            NameTextBlock.FingerReleased += (a, b) => Background = previousBackground;

            DescriptionTextBlock = new TextBlock(AppResources.ResourceManager.GetString(dataModel.Description) ?? dataModel.Description);
			var previousTextColor = DescriptionTextBlock.Foreground;
            DescriptionTextBlock.Margin = new Margin(20, 50, 0, 0);
            DescriptionTextBlock.FingerPressed += (a, b) => DescriptionTextBlock.Foreground = dark;
            DescriptionTextBlock.FingerReleased += (a, b) => DescriptionTextBlock.Foreground = previousTextColor;
            AddChild(0, 0, 3, 1, DescriptionTextBlock);
            if (dataModel.Property.PropertyType.IsEnum)
            {
                valueTextBlock.Background = ((Alvatec.Framework.Utils.PropertyNameAttribute)dataModel.Property.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0]).Name == "GA Callsign Selection" ? Color.White : Theme.LightBlueColor;
                AddChild(2, 0, valueTextBlock);
                enumButton = new Alvatec.InfiniteRunway.UI.EnumButton(propertyGrid)
                {
                    Background = Theme.LightBlueColor,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                enumButton.SetBinding(dataModel.Instance, dataModel.Property.Name);
                var separatorLine = new Grid()
                {
                    Height = 1,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Background = Color.White,
                    Margin = new Margin(20, 0, 20, 0)
                };
                AddChild(0, 0, 4, 1, separatorLine);
                AddChild(3, 0, enumButton);
            }
            else if (dataModel.ValueConverter != null && dataModel.ValueConverter.Name == "AsyncGridCallSignToString")
            {
                customSelectionButton = new Button()
                {
                    Background = ((Alvatec.Framework.Utils.PropertyNameAttribute)dataModel.Property.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0]).Name == "GA Callsign Selection" ? Color.White : Theme.LightBlueColor,
                };
                customSelectionButton.SetBinding(dataModel.Instance, dataModel.Property.Name);
                AddChild(3, 0, customSelectionButton);
                // Opens a new callsign page on every click.
                customSelectionButton.ButtonClicked += (ss, tt) => WindowContainer.Instance.Navigate(new CallSignSelectionPage());
            }
            else if (dataModel.Property.PropertyType == typeof(bool))
            {
                valueTextBlock.Background = Theme.LightBlueColor;
                AddChild(2, 0, valueTextBlock);
                checkBox = new CheckBox()
                {
                    Background = Theme.LightBlueColor,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                checkBox.SetBinding(dataModel.Instance, dataModel.Property.Name);
                var separatorLine = new Grid()
                {
                    Height = 1,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Background = Color.White,
                    Margin = new Margin(20, 0, 20, 0)
                };
                AddChild(0, 0, 4, 1, separatorLine);
                AddChild(3, 0, checkBox);


            }
        }

        /// <summary>
        /// The index argument is not stored.
        /// </summary>
        public PropertyItemControl(PropertyGrid propertyGrid, int index)
        {
            this.propertyGrid = propertyGrid;
            contextMenu = new ContextMenuEx();
            contextMenu.ItemClicked += ContextMenu_ItemClicked;
            Height = propertyGrid.ItemHeight;
        }

        void CheckBox_ButtonClicked(object sender, EventArgs e)
        {
            if (checkBox.Checked)
            {
                dataModel.Property.SetValue(dataModel.Instance, true);
            }
            else
            {
                dataModel.Property.SetValue(dataModel.Instance, false);
            }
        }

        override public void Render(Alvatec.Framework.RenderingContext context)
        {
            var isMouseDown = FingerDown;

            // Resets the highlight colours on every frame when the mouse is not pressed.
            if (!isMouseDown)
            {
                Background = Color.Transparent;
                NameTextBlock.Background = Color.Transparent;
                if (checkBox != null) checkBox.Background = Theme.LightBlueColor;
                if (enumButton != null) enumButton.Background = Color.White;
            }
            base.Render(context);
        }

        public override void Dispose()
        {
            if (enumButton != null)
            {
                enumButton.Dispose();
            }
            if (checkBox != null)
            {
                checkBox.Dispose();
            }
            if (customSelectionButton != null) customSelectionButton.Dispose();
            contextMenu.Dispose();
            contextMenu.Dispose();
            base.Dispose();
        }
    }
}
