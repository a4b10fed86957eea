/*
 * Builds one settings row for a property that is read by reflection from an instance. Assigning
 * DataModel runs UpdateBindings, which adds the name and description and then, by property type
 * and value converter, an enum button, a callsign button or a checkbox, each bound to the
 * instance's property by name. Both constructors create the context menu, whose item clicks write
 * a bool to the property, either directly or from a Yes/No warning alert; lastSetting picks the
 * enable or the disable warning. Render resets the highlight colours on each frame the mouse is
 * up, and Dispose releases whichever editors were built. DataModel must be assigned before the
 * first Render, because Render reads NameTextBlock.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// One settings row with a name, a description and an editor. The editor is an enum button, a
    /// callsign button or a checkbox, chosen by the ValueConverter type.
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
        /// <summary>
        /// False takes the enable-warning path in ContextMenu_ItemClicked and true takes the
        /// disable-warning path. The alert callbacks change it only around their SetValue call.
        /// </summary>
        bool lastSetting = false;
        public PropertyItemDataModel DataModel
        {
            // The row is rebuilt at once, and only this setter creates NameTextBlock, which Render
            // dereferences.
            set{ dataModel = value; UpdateBindings(); }
        }

        public PropertyItemControl()
        {
            // With this constructor propertyGrid stays null, so the enum button or checkbox built
            // later is given null.
            contextMenu = new ContextMenuEx();
            contextMenu.ItemClicked += ContextMenu_ItemClicked;
            Height = Settings.Current.ItemHeight;
        }

        /// <summary>
        /// Toggles a bool property from "Auto"/"Off" menu text. When a warning is set, the value is
        /// written only in the alert callback, and a "No" answer writes the opposite value.
        /// </summary>
        void ContextMenu_ItemClicked(object sender, EventArgs e)
        {
            // The sender must be the clicked ListBoxItem. Any other sender leaves item null, and
            // reading item.Text then throws.
            var item = (sender as ListBoxItem);

            var alert = new ModalAlert();
            alert.Title = "Warning";
            alert.AddButton(ModalAlert.ModalAlertButton.Yes, "Yes");
            alert.AddButton(ModalAlert.ModalAlertButton.No, "No");
            // Example: lastSetting is false, EnableWarning is set and "Auto" is clicked. Yes
            // writes true and No writes false. For "Off", Yes writes false and No writes true.
            if(lastSetting == false)
            {
                if (!string.IsNullOrWhiteSpace(dataModel.EnableWarning))
                {
                    alert.Description = dataModel.EnableWarning;
                    alert.ResultCallback = (res) =>
                    {
                        if (res == ModalAlert.ModalAlertResult.Yes)
                        {
                            // lastSetting is true only while SetValue runs, so anything the setter
                            // triggers synchronously sees it as true. It ends false again.
                            lastSetting = true;
                            dataModel.Property.SetValue(dataModel.Instance, item.Text == "Auto");
                            lastSetting = false;
                        }
                        else
                        {
                            lastSetting = true;
                            dataModel.Property.SetValue(dataModel.Instance, item.Text != "Auto");
                            lastSetting = false;
                        }
                    };
                }
                else
                    dataModel.Property.SetValue(dataModel.Instance, item.Text == "Auto");
            }
            else
            {
                // On this path Yes writes true only when the text is "Off", and No writes true for
                // any other text.
                if (!string.IsNullOrWhiteSpace(dataModel.DisableWarning))
                {
                    alert.Description = dataModel.DisableWarning;
                    alert.ResultCallback = (res) =>
                    {
                        if (res == ModalAlert.ModalAlertResult.Yes)
                        {
                            // Mirrors the enable path: lastSetting is false during SetValue and
                            // true afterwards.
                            lastSetting = false;
                            dataModel.Property.SetValue(dataModel.Instance, item.Text == "Off");
                            lastSetting = true;
                        }
                        else
                        {
                            lastSetting = false;
                            dataModel.Property.SetValue(dataModel.Instance, item.Text != "Off");
                            lastSetting = true;
                        }
                    };
                }
                else
                    dataModel.Property.SetValue(dataModel.Instance, item.Text == "Auto");
            }

            // Shown only when a warning exists. Otherwise the value was already written above.
            if(!string.IsNullOrWhiteSpace(dataModel.EnableWarning) || !string.IsNullOrWhiteSpace(dataModel.DisableWarning))
                alert.Show();
        }


        /// <summary>
        /// Only the "ATC Voice" row reacts. The voice list loads asynchronously and the alert opens
        /// from the continuation.
        /// </summary>
        void ComboBoxSelectionButton_ButtonClicked(object sender, EventArgs e)
        {
            // The match is on the exact display name, so every other row ignores the click.
            if (dataModel.Name == "ATC Voice")
            {
                // If the request faults or is cancelled, res.Result throws inside the continuation
                // and no alert opens.
                Alvatec.InfiniteRunway.APIClient.Client.GetAircraftVoices().ContinueWith(res =>
                {
                    var voices = new System.Collections.Generic.List<VoiceInfo>();

                    voices.AddRange(res.Result);

                    var tmpAlert = new ModalAlert();
                    tmpAlert.Title = "Select a Voice";
                    tmpAlert.Description = "Select a voice from the following.";
                    // There is one button per voice name, in the order returned, and Cancel is
                    // added last.
                    tmpAlert.AddButtons(voices.Select(x => x.Name).ToList());
                    tmpAlert.AddButton(ModalAlert.ModalAlertButton.Cancel, "Cancel");
                    tmpAlert.Show();
                });
            }
        }

        /// <summary>
        /// Builds the child controls from dataModel, so DataModel must be set only once per control
        /// or the children are added again.
        /// </summary>
        void UpdateBindings()
        {
            // The same tint darkens the name row's background and the description's text while
            // either is pressed.
            var dark = new Color(25, 25, 25, 64);
            // The background goes blue while the callsign page is the main state and otherwise
            // follows the parent.
            valueTextBlock = new TextBlock(" ").SetStyle("ButtonText").Add<TextBlock>("Background", x => Engine.Current.GameStateManager.MainState is CallSignSelectionPage ? Colors.PRIMARY_BLUE : x.Parent.Background);
            // There is one star row and four columns: the first two share the leftover width, and
            // columns 2 and 3 size to their content.
            RowHeight = new String[] { "*" };
            ColumnWidth = new String[] { "*", "*", "Auto", "Auto" };
            // The name and the description both sit in cell (0,0) across three columns. Top
            // margins of 20 and 50 stack them vertically.
            Children.Add(NameTextBlock = new TextBlock(dataModel.Name).SetStyle("ButtonText").Place(0, 0, colspan: 3).PerformLayout());
            NameTextBlock.Margin = new Thickness(20, 20, 0, 0);
            // This is captured once here, so releasing or leaving the name restores the background
            // the row had when it was built.
            var previousBackground = Background;
            NameTextBlock.MouseDown += (a, b) => Background = dark;
            NameTextBlock.MouseUp += (a, b) => Background = previousBackground;
            NameTextBlock.MouseLeave += (a, b) => Background = previousBackground;

            DescriptionTextBlock = new TextBlock(dataModel.Description).SetStyle("DescriptionBlack").Place(0, 0, colspan: 3).PerformLayout();
			var previousTextColor = DescriptionTextBlock.Foreground;
            DescriptionTextBlock.Margin = new Thickness(20, 50, 0, 0);
            DescriptionTextBlock.MouseDown += (a, b) => DescriptionTextBlock.Foreground = dark;
            DescriptionTextBlock.MouseUp += (a, b) => DescriptionTextBlock.Foreground = previousTextColor;
            DescriptionTextBlock.MouseLeave += (a, b) => DescriptionTextBlock.Foreground = previousTextColor;
            Children.Add(DescriptionTextBlock);
            // The enum test comes first, so an enum property gets the enum button even when a
            // value converter is set.
            if (dataModel.Property.PropertyType.IsEnum)
            {
                // The property must carry the Framework.Utils PropertyNameAttribute, or the [0]
                // index throws. Only the row named "GA Callsign Selection" gets a white value
                // cell; every other row gets blue.
                Children.Add(new Grid()
                {
                    PanelContent = valueTextBlock,
                    Background = ((Alvatec.Framework.Utils.PropertyNameAttribute)dataModel.Property.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0]).Name == "GA Callsign Selection" ? Colors.WHITE : Colors.PRIMARY_BLUE
                }.Place(column: 2));
                enumButton = new Alvatec.InfiniteRunway.UI.EnumButton(propertyGrid)
                {
                    Background = Colors.PRIMARY_BLUE,
					SpriteFont = Engine.Current.AssetManager.GetAsset<DynamicSpriteFont>("SSEuler.xnb"),
                    OnValueChangedBindingPath = dataModel.Property.Name
                }.Place(column: 3);
                // The button reads and writes the instance's property by name, the same name given
                // as OnValueChangedBindingPath.
                enumButton.SetBinding(dataModel.Instance, dataModel.Property.Name);
                enumButton.SetStyle("ButtonText");
                enumButton.PerformLayout();
                // This is a 1-pixel white line at the bottom of the row, inset 20 on each side and
                // spanning all four columns.
                var separatorLine = new Grid()
                {
                    Height = 1,
                    ControlVAlignment = VAlignment.Bottom,
                    Background = Colors.WHITE,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                Children.Add(separatorLine);
                separatorLine.Place(0, row: 0, colspan: 4);
                Children.Add(enumButton);
            }
            else if (dataModel.ValueConverter != null && dataModel.ValueConverter == typeof(InfiniteRunway.UI.PropertyValueConverters.AsyncGridCallSignToString))
            {
                // A property with the AsyncGridCallSignToString converter gets a button in column
                // 3 bound to that property. Its background follows the same name rule as the enum
                // value cell.
                customSelectionButton = new SettingsButton()
                {
                    MouseDownTextColor = new Color(25, 25, 25, 64),
                    Background = ((Alvatec.Framework.Utils.PropertyNameAttribute)dataModel.Property.GetCustomAttributes(typeof(Alvatec.Framework.Utils.PropertyNameAttribute), true)[0]).Name == "GA Callsign Selection" ? Colors.WHITE : Colors.PRIMARY_BLUE,
					SpriteFont = Engine.Current.AssetManager.GetAsset<DynamicSpriteFont>("SSEuler.xnb")
                };
                customSelectionButton.SetBinding(dataModel.Instance, dataModel.Property.Name);
                customSelectionButton.SetStyle("ButtonText");
                customSelectionButton.PerformLayout();
                Children.Add(customSelectionButton);
                customSelectionButton.Place(row: 0, column: 3);
                // Opens a new callsign page on every click.
                customSelectionButton.ButtonClicked += (ss, tt) => Engine.Current.GameStateManager.PushState(new CallSignSelectionPage());
            }
            else if (dataModel.Property.PropertyType == typeof(bool))
            {
                // Bool rows put the blank value cell in column 2 and the checkbox in column 3. A
                // property that matches no branch gets only its name and description, and
                // valueTextBlock is not added.
                Children.Add(new Grid()
                {
                    PanelContent = valueTextBlock,
                    Background = Colors.PRIMARY_BLUE
                }.Place(column: 2));
                checkBox = new Alvatec.InfiniteRunway.UI.CheckBox(propertyGrid)
                {
                    Background = Colors.PRIMARY_BLUE,
					SpriteFont = Engine.Current.AssetManager.GetAsset<DynamicSpriteFont>("SSEuler.xnb"),
					OnValueChangedBindingPath = dataModel.Property.Name
                }.Place(column: 3);
                // This is bound the same way as the enum button, by the property's name on the
                // instance.
                checkBox.SetBinding(dataModel.Instance, dataModel.Property.Name);
                checkBox.SetStyle("ButtonText");
                checkBox.PerformLayout();
                var separatorLine = new Grid()
                {
                    Height = 1,
                    ControlVAlignment = VAlignment.Bottom,
                    Background = Colors.WHITE,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                Children.Add(separatorLine);
                separatorLine.Place(0, row: 0, colspan: 4);
                Children.Add(checkBox);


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
            Height = Settings.Current.ItemHeight;
        }

        void CheckBox_ButtonClicked(object sender, EventArgs e)
        {
            // This needs a built checkbox whose bound value is a bool, because the unboxing throws
            // otherwise. The same value is written back through reflection.
            if ((bool)checkBox.GetBindingValue())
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
            var isMouseDown = context.IsMouseDown;

            // Resets the highlight colours on every frame when the mouse is not pressed.
            if (!isMouseDown)
            {
                // On each frame without a pressed mouse, the row and the name turn transparent,
                // the checkbox turns blue and the enum button turns white. An enum button created
                // blue therefore shows white from the first such frame. customSelectionButton is
                // not reset.
                Background = Color.Transparent;
                NameTextBlock.Background = Color.Transparent;
                if (checkBox != null) checkBox.Background = Colors.PRIMARY_BLUE;
                if (enumButton != null) enumButton.Background = Colors.WHITE;
            }
            base.Render(context);
        }

        public override void Dispose()
        {
            // Each editor is null unless its branch in UpdateBindings ran, hence the checks. Both
            // constructors create contextMenu, so it needs no check.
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
