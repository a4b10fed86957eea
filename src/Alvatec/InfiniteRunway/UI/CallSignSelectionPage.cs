/*
 * Builds a two-tab callsign picker, one tab for airline operations and one for general aviation,
 * filled from a callsign manifest fetched while the page is built. Choosing a telephony code in
 * either tab runs UpdateListBox, which first refills that tab's suffix list through
 * UpdateSuffixListBox and then writes a preview such as "code#042". The suffixes start from the
 * matching manifest entry's start range; an airline entry with no range asks the server for the
 * last used suffix. SELECT is enabled only while the open tab has a suffix selected. It stores
 * code plus suffix in the engine settings, sends it to the auth manager and pops the page. The
 * string builder and the manifest are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    public class CallSignSelectionPage : PageBase
    {
        TabControl mainTabControl;
        bool disableUpdates;
        /// <summary>
        /// Shared by the suffix and preview code, including continuations that run when a server
        /// request completes; each use clears it first.
        /// </summary>
        System.Text.StringBuilder stringBuilder;
        Button okButton;
        /// <summary>
        /// Loaded once in the constructor. Airlines and GeneralAviationCallsigns fill the two code
        /// lists, and Data holds the entries whose start ranges drive the suffixes.
        /// </summary>
        public CallsignManifest database;
        /// <summary>
        /// UpdateCallsign sets these three fields just before it joins them into the stored
        /// callsign. currentSuffix holds the airline-tab suffix and currentGASuffix the
        /// general-aviation one.
        /// </summary>
        string currentCallsign;
        string currentSuffix;
        string currentGASuffix;

        ListBox telephonyCodesListbox;
        ListBox suffixListbox;
        TextBlock callSignTextBlock;
        TextBlock numericalIDTextBlock;

        ListBox gaTelephonyCodesListbox;
        ListBox gaSuffixListbox;
        TextBlock gaCallSignTextBlock;
        TextBlock gaIDTextBlock;
        Button backButton;

        /// <summary>
        /// Only stores the value; UpdateCallsign overwrites the field in both of its branches
        /// before it reads it.
        /// </summary>
        public string CurrentCallSign
        {
            set
            {
                currentCallsign = value;
            }
        }

        public CallSignSelectionPage()
        {
            stringBuilder = new System.Text.StringBuilder();

            Orientation = Orientation.Vertical;
            ControlVAlignment = VAlignment.Top;
            ControlHAlignment = HAlignment.Center;

            mainTabControl = new TabControl();
            mainTabControl.Margin = 10;

            var airlineTab = new TabControlItem();
            // The newline puts the tab label on two lines.
            airlineTab.Text = "   Airline\nOperations";
            airlineTab.Control = new Grid()
            {
                ColumnWidth = new string[] { "*", "Auto", "200" },
                RowHeight = new string[] { "50", "*",  "60", "65" },
            }.Add(new TextBlock("Callsign").Place(column: 0, row: 0))
             .Add(new TextBlock("Suffix").Place(column: 0, row: 1))
             .Add(new TextBlock("Numerical ID").Place(column: 0, row: 2))
             .Add(new TextBlock("SELECTED CALLSIGN").Place(row: 3)
                .AddProperty(TextBlock.FontSizeProperty, 18)
                .AddProperty(TextBlock.FontWeightProperty, 700)
                .AddProperty(TextBlock.AlignmentProperty, TextAlignment.Center))

            .Add(telephonyCodesListbox = new ListBox() { Margin = new Thickness(5) }.Place(column: 1, row: 0).PerformLayout())
            .Add(suffixListbox = new ListBox() { Margin = new Thickness(5) }.Place(column: 1, row: 1).PerformLayout())
            .Add(numericalIDTextBlock = new TextBlock() { Text = "3" }.Place(column: 1, row: 2))

            .Add(callSignTextBlock = new TextBlock() { Text = "N/A" }.Place(colspan: 2, row: 4)
                .AddProperty(TextBlock.FontSizeProperty, 18)
                .AddProperty(TextBlock.FontWeightProperty, 700)
                .AddProperty(TextBlock.AlignmentProperty, TextAlignment.Center));

            // All four list boxes share UpdateListBox, which tells them apart by comparing the
            // sender with the fields.
            telephonyCodesListbox.AllowSearch = false;
            telephonyCodesListbox.SelectedItemChanged += UpdateListBox;
            suffixListbox.SelectedItemChanged += UpdateListBox;

            airlineTab.ControlHAlignment = HAlignment.Center;
            mainTabControl.AddPage(airlineTab);

            var gaTab = new TabControlItem();
            gaTab.Text = "General Aviation";
            gaTab.Control = new Grid()
            {
                ColumnWidth = new string[] { "*", "Auto", "200" },
                RowHeight = new string[] { "50", "*",  "60", "65", "75" },
            }.Add(new TextBlock("Callsign").Place(column: 0, row: 0))
                .Add(new TextBlock("Suffix").Place(column: 0, row: 1))
                .Add(new TextBlock("Numerical ID").Place(column: 0, row: 2))
                .Add(new TextBlock("SELECTED CALLSIGN").Place(row: 3)
                .AddProperty(TextBlock.FontSizeProperty, 18)
                .AddProperty(TextBlock.FontWeightProperty, 700)
                .AddProperty(TextBlock.AlignmentProperty, TextAlignment.Center))
                .Add(new TextBlock(@"If you operate a Routings
File or Browser, please set
this Callsign in that app as well.")
                    .AddProperty(TextBlock.FontSizeProperty, 16)
                    .AddProperty(TextBlock.AlignmentProperty, TextAlignment.Center)
                    .Place(row: 4, colspan: 3)
                    .AddProperty(Grid.MarginProperty, 10)
                    .PerformLayout())

            .Add(gaTelephonyCodesListbox = new ListBox() { Margin = new Thickness(5) }.Place(column: 1, row: 0).PerformLayout())
            .Add(gaSuffixListbox = new ListBox() { Margin = new Thickness(5) }.Place(column: 1, row: 1).PerformLayout())
            .Add(gaIDTextBlock = new TextBlock() { Text = "1" }.Place(column: 1, row: 2))

            .Add(gaCallSignTextBlock = new TextBlock() { Text = "N/A" }.Place(colspan: 2, row: 6)
                .AddProperty(TextBlock.FontSizeProperty, 18)
                .AddProperty(TextBlock.FontWeightProperty, 700)
                .AddProperty(TextBlock.AlignmentProperty, TextAlignment.Center));

            gaTelephonyCodesListbox.AllowSearch = false;
            gaTelephonyCodesListbox.SelectedItemChanged += UpdateListBox;
            gaSuffixListbox.SelectedItemChanged += UpdateListBox;

            gaTab.ControlHAlignment = HAlignment.Center;
            mainTabControl.AddPage(gaTab);

            mainTabControl.SelectedTabChanged += mainTabControl_SelectedTabChanged;
			// This replaces the margin of 10 set when the tab control was created.
			mainTabControl.Margin = 7.5f;
            Control = mainTabControl;
            Control.ControlHAlignment = HAlignment.Stretch;
            Control.ControlVAlignment = VAlignment.Stretch;


            // The manifest is fetched synchronously, and the page lists whatever it returns.
            database = Alvatec.InfiniteRunway.APIClient.Client.GetCallSignManifest();
            // Each airline item shows its CallSign. That text is later matched against Data
            // entries' Callsign and against Airlines when the callsign is stored.
            foreach (var airline in database.Airlines)
                telephonyCodesListbox.Items.Add(new ListBoxItem() { Object = airline, Text = airline.CallSign });
            // General-aviation items show the country Prefix. That text is matched against an
            // entry's Callsign or its List keys.
            foreach (var country in database.GeneralAviationCallsigns)
                gaTelephonyCodesListbox.Items.Add(new ListBoxItem() { Object = country, Text = country.Prefix });

            var backImage = Engine.Current.AssetManager.GetAsset<Image>("SettingsPattern.png");
            var buttonStyle = GenericButtonStyle;

			buttonStyle.Add<Button>("Margin", new Thickness(0));

            // The back image is flipped horizontally and tinted blue, and its highlight image gets
            // a separate tint.
            backButton = new ImageButton(backImage) { Image = (Image)backImage.Clone() }.Place(row:0)
                .Add<ImageButton, Image>("Image", (b, i) => i.SpriteEffect = SpriteEffect.FlipHorizontal)
                .Add<ImageButton, Image>("Image", (b, i) => i.Color = Colors.PRIMARY_BLUE)
                .Add<ImageButton, Image>("HighlightImage", (b, i) => i.Color = new Color((48f / 255), (48f / 255), (192f / 255), 1))
                .Add<ImageButton>(ImageButtonStyle);

            backButton.Clicked += (a, b) => OnBackClicked();
            // The title and the back button both sit in column 0. SELECT sits in the fixed
            // 135-wide column 1 and starts disabled until Udpate enables it.
            Footer.Control = new Grid()
            {
				ColumnWidth = new[] { "*", "135" }
            }.Add(new TextBlock("Select Callsign"){ Margin = new Thickness(10, 0, 0, 0) })
             .Add(
                okButton = new IconButton(SelectButtonStyle){
                    XTranslation = -5f
                }.Add(new TextBlock("SELECT").SetStyle("TextBlack"), column: 1)
                .Add<Button>("IsEnabled", false)
                .Set(x => x.Clicked += UpdateCallsign),
                column: 1
            )
             .Add(backButton, column: 0);

            Footer.Control.Background = Colors.PRIMARY_BLUE;
            Footer.ControlHAlignment = HAlignment.Center;
            // A 2-high, half-transparent black line along the bottom edge of the footer.
            var separator = new Grid()
            {
                Height = 2,
                Background = new Color(0, 0, 0, 128),
                ControlVAlignment = VAlignment.Bottom
            };
            Footer.Control.Children.Add(separator);
        }


        void GaIDTextBlock_TextChanging(object sender, TextChangedEventArgs e)
        {
            var block = sender as NumericTextBlock;
            e.Cancel = block.Text.Length > 3;
        }

        void NumericalIDTextBlock_TextChanging(object sender, TextChangedEventArgs e)
        {
            var block = sender as NumericTextBlock;
            e.Cancel = block.Text.Length > 2;
        }

        /// <summary>
        /// Only plays the "Interface" one-shot sound when the tab changes.
        /// </summary>
        void mainTabControl_SelectedTabChanged(object sender, EventArgs e)
        {
            Alvatec.InfiniteRunway.InfiniteRunwayGame.Client.OneShotSoundEffects["Interface"].Play();
        }

        /// <summary>
        /// Refills the suffix list of the tab that owns the given code list. The else branch is
        /// taken for any listbox other than the airline code list.
        /// </summary>
        void UpdateSuffixListBox(ListBox listbox)
        {
            var entries = new List<Datum>();
            var telephony = string.Empty;
            int suffRange;

            entries = database.Data;

            // Entries with AithrContent set are moved ahead of the rest, each group keeping its
            // order, so the FirstOrDefault lookups below prefer them.
            entries = entries.Where(x => x.AithrContent == true).Concat(entries.Where(x => x.AithrContent == false)).ToList();

            if (listbox == telephonyCodesListbox)
            {
                // Commercial
                suffixListbox.Items.Clear();

                if (telephonyCodesListbox.SelectedIndex < 0)
                    return;

                telephony = telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text;

                if (callSignTextBlock != null)
                {
                    // Takes the first entry whose Callsign equals the selected airline code text.
                    var selectedCallsign = entries.Where(s => s.Callsign == telephony).FirstOrDefault();
                    suffRange = selectedCallsign.SuffixStartRange;

                    // A start range of 0 means the server is asked for the last used suffix. The
                    // list is then filled in the continuation, after this method has already
                    // returned.
                    if (suffRange == 0)
                        APIClient.Client.GetLastCallSignSuffix(telephony).ContinueWith(suff =>
                        {
                            suffRange = suff.Result + 1;
                            // A server result of -1 gives 0 here, and the list then starts at 100.
                            if (suffRange == 0)
                                suffRange = 100;

                            stringBuilder.Clear();
                            // Lists 100 consecutive suffixes padded to three digits. For example,
                            // a last suffix of 250 gives 251 to 350, and a start of 7 gives "007"
                            // to "106".
                            for (var i = suffRange; i < (suffRange + 100); i++)
                            {
                                var suffix = "";
                                if (i < 10)
                                    suffix = "00" + i;
                                else if (i >= 10 && i < 100)
                                    suffix = $"0{i}";
                                else suffix = $"{i}";

                                suffixListbox.Items.Add(new ListBoxItem()
                                {
                                    Object = suffix,
                                    Text = suffix
                                });
                            }
                        });
                    else
                    {
                        stringBuilder.Clear();
                        // Same 100-suffix padding as the server path, using the entry's own
                        // nonzero start.
                        for (var i = selectedCallsign.SuffixStartRange; i < (selectedCallsign.SuffixStartRange + 100); i++)
                        {
                            var suffix = "";
                            if (i < 10)
                                suffix = "00" + i;
                            else if (i >= 10 && i < 100)
                                suffix = $"0{i}";
                            else suffix = $"{i}";

                            suffixListbox.Items.Add(new ListBoxItem()
                            {
                                Object = suffix,
                                Text = suffix
                            });
                        }
                    }
                }
            }
            else
            {
                gaSuffixListbox.Items.Clear();

                if (gaTelephonyCodesListbox.SelectedIndex < 0)
                    return;

                telephony = gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text;

                if (gaCallSignTextBlock != null)
                {
                    // An entry matches if its Callsign is the selected code, or if the code is a
                    // key of its List with a non-empty value.
                    var selectaedCallSign = entries.Where(s => (s.Callsign == telephony || (s.List.ContainsKey(telephony) && s.List[telephony].Length > 0))) //callsign and callsign variants
                                  .FirstOrDefault();
                    suffRange = selectaedCallSign.SuffixStartRange;

                    var list = new List<string>();
                    // Neighbouring keys are only considered for entries with a nonzero start
                    // range. Otherwise the default start below applies.
                    if (suffRange != 0)
                    {
                        list.Add(selectaedCallSign.Callsign);

                        foreach (var x in selectaedCallSign.List)
                            if (x.Value.Length > 0)
                                list.Add(x.Key);

                        // The entry's Callsign and every key with a non-empty value must be hex
                        // text, or Int32.Parse throws a FormatException. For example, "0A" (10)
                        // sorts before "10" (16).
                        list = list.OrderBy((q) => { return Int32.Parse(q, System.Globalization.NumberStyles.HexNumber); }).ToList();

                        var orderedMatches = list;

                        var i = orderedMatches.IndexOf(telephony);
                        // Takes the key just before the selected one in hex order and picks the
                        // first Global entry that matches it. Its start range then sets the
                        // suffixes. When the selected key comes first, or no Global entry matches,
                        // the selected entry's own start range is kept.
                        if (i > 0)
                            selectaedCallSign = entries.Where(s => (s.Callsign == orderedMatches[i - 1] || (s.List.ContainsKey(orderedMatches[i - 1]) && s.List[orderedMatches[i - 1]].Length > 0))) //callsign and callsign variants
                                  .Where(s => s.Global == true)
                                  .FirstOrDefault() ?? selectaedCallSign;
                    }

                    // Read again because the previous step may have replaced the entry.
                    suffRange = selectaedCallSign.SuffixStartRange;

                    if (suffRange == 0)
                        suffRange = 11;

                    stringBuilder.Clear();

                    // Steps by 11 up to but not including 999, and pads only values under 100,
                    // with one "0". A start of 11 gives "011", "022" … "099", "110" … "990": 90
                    // items.
                    for (var i = suffRange; i < 999;)
                    {
                        var suffix = "";
                        if (i < 100)
                        {
                            suffix = "0" + i;
                            i = i + 11;
                        }
                        else
                        {
                            suffix = $"{i}";
                            i = i + 11;
                        }

                        gaSuffixListbox.Items.Add(new ListBoxItem()
                        {
                            Object = suffix,
                            Text = suffix
                        });
                    }
                }
            }
        }

        void InitializeSuffixListBox(ListBox listbox)
        {
            listbox.Items.Clear();

            UpdateSuffixListBox(listbox);
        }

        /// <summary>
        /// Runs for a selection change in any of the four list boxes. It recomputes the preview
        /// text of one tab.
        /// </summary>
        void UpdateListBox(object sender, EventArgs e)
        {
            var listbox = sender as ListBox;

            // A telephony code picked offers its suffixes.
            if (listbox == telephonyCodesListbox || listbox == gaTelephonyCodesListbox)
                UpdateSuffixListBox(listbox);

            // Only the airline code list takes this branch. Any other sender, including either
            // suffix list, recomputes the general-aviation preview below.
            if (listbox == telephonyCodesListbox)
            {
                if (telephonyCodesListbox.SelectedIndex >= 0)
                {
                    // Data is searched in its stored order here, without the AithrContent
                    // reordering.
                    var selectedCallsign = database.Data.Where(x => x.Callsign == telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text).FirstOrDefault();
                    var suffRange = selectedCallsign.SuffixStartRange;

                    // A zero start range sends its own server request, separate from the one in
                    // UpdateSuffixListBox. The preview is the code, "#" and the bare number, so a
                    // last suffix of 250 shows "code#251" and a start of 5 shows "code#5".
                    if (suffRange == 0)
                        APIClient.Client.GetLastCallSignSuffix(telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text).ContinueWith(suff =>
                        {
                            suffRange = suff.Result + 1;
                            if (suffRange == 0)
                                suffRange = 100;
                            stringBuilder.Clear();
                            stringBuilder.Append(telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text)
                            .Append("#")
                            .Append(suffRange).ToString();
                            callSignTextBlock.Text = stringBuilder.ToString();
                        });
                    else
                    {
                        stringBuilder.Clear();
                        stringBuilder.Append(telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text)
                        .Append("#")
                        .Append(suffRange).ToString();
                        callSignTextBlock.Text = stringBuilder.ToString();
                    }
                }
                else
                {
                    callSignTextBlock.Text = "N/A";
                }
            }
            else
            {
                var entries = database.Data;
                // The same reordering and match rule as the suffix list, so both pick the same
                // entry.
                entries = entries.Where(x => x.AithrContent == true).Concat(entries.Where(x => x.AithrContent == false)).ToList();

                if (gaTelephonyCodesListbox.SelectedIndex >= 0)
                {
                    var selectaedCallSign = entries.Where(x => (x.Callsign == gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text)
                                                              || (x.List.ContainsKey(gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text) && x.List[gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text] != ""))
                                                                  .FirstOrDefault();
                    var suffRange = selectaedCallSign.SuffixStartRange;

                    var list = new List<string>();
                    if (suffRange != 0)
                    {
                        list.Add(selectaedCallSign.Callsign);

                        foreach (var x in selectaedCallSign.List)
                            if (x.Value.Length > 0)
                                list.Add(x.Key);

                        list = list.OrderBy((q) => { return Int32.Parse(q, System.Globalization.NumberStyles.HexNumber); }).ToList();

                        var orderedMatches = list;

                        // Uses the same neighbouring-key rule as UpdateSuffixListBox, so the
                        // preview starts where the suffix list starts.
                        var i = orderedMatches.IndexOf(gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text);

                        if (i > 0)
                            selectaedCallSign = entries.Where(s => (s.Callsign == orderedMatches[i - 1] || (s.List.ContainsKey(orderedMatches[i - 1]) && s.List[orderedMatches[i - 1]].Length > 0))) //callsign and callsign variants
                                  .Where(s => s.Global == true)
                                  .FirstOrDefault() ?? selectaedCallSign;
                    }

                    suffRange = selectaedCallSign.SuffixStartRange;

                    if (suffRange == 0)
                        suffRange = 11;

                    // Values under 100 get one leading "0", so a start of 22 previews "code#022"
                    // and 110 previews "code#110".
                    stringBuilder.Clear();
                    stringBuilder.Append(gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text)
                        .Append("#")
                        .Append((suffRange < 100 ? "0" : "") + suffRange).ToString();
                    gaCallSignTextBlock.Text = stringBuilder.ToString();
                }
                else
                {
                    gaCallSignTextBlock.Text = "N/A";
                }
            }
        }

        /// <summary>
        /// The airline tab needs the disclaimer accepted before anything is stored. The
        /// general-aviation tab stores the callsign at once.
        /// </summary>
        void UpdateCallsign(object sender, EventArgs e)
        {
            if (mainTabControl.SelectedTabIndex == 0)
            {
                // Only the Yes result ("I AGREE") stores anything. CANCEL leaves the settings
                // unchanged and the page open.
                var msgBox = new ModalAlert();
                msgBox.Title = "Callsign Disclaimer";
                msgBox.AddButton(ModalAlert.ModalAlertButton.No, "CANCEL");
                msgBox.AddButton(ModalAlert.ModalAlertButton.Yes, "I AGREE");
                msgBox.Description = "By using a callsign, you agree that it is for the sole purposes of operating on RenleLix. Using callsigns outside of RenleLix is discouraged.\n\n**If discovered using a callsign outside the game, you will be subject to moderator action.**";
                msgBox.ResultCallback = (res) =>
                 {
                     if (res == ModalAlert.ModalAlertResult.Yes)
                     {
                         // The airline code text is replaced by the trimmed AirlineIcao of the
                         // first airline with that CallSign, if one exists. For example, ICAO
                         // "ABC" with suffix "042" is stored as "ABC042".
                         if (database.Airlines.Where(x => x.CallSign == telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text).FirstOrDefault() != null)
                             currentCallsign = database.Airlines.Where(x => x.CallSign == telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text).FirstOrDefault().AirlineIcao.Trim();
                         else
                             currentCallsign = telephonyCodesListbox.Items[telephonyCodesListbox.SelectedIndex].Text;

                         // The tab is read again when the user answers, so the suffix and setting
                         // used follow the tab open at that moment.
                         if (mainTabControl.SelectedTabIndex == 0)
                             currentSuffix = suffixListbox.Items[suffixListbox.SelectedIndex].Text;
                         else
                             currentGASuffix = gaSuffixListbox.Items[gaSuffixListbox.SelectedIndex].Text;

                         // Read, change one field, then Write, so the other engine settings are
                         // written back with it.
                         var settings = Engine.Current.SettingsManager.Read<EngineSettings>();

                         if (mainTabControl.SelectedTabIndex == 0)
                         {
                             settings.CallSignForAirline = currentCallsign + currentSuffix;
                         }
                         else
                         {
                             settings.CallSignForGA = currentCallsign + currentGASuffix;
                         }
                         Engine.Current.SettingsManager.Write(settings);
                         // The returned task is discarded, so the page pops without waiting for
                         // the auth manager.
                         _ = InfiniteRunwayGame.Instance.AuthManager.UpdateCallsign(mainTabControl.SelectedTabIndex == 0 ? settings.CallSignForAirline : settings.CallSignForGA);

                         Engine.Current.GameStateManager.PopState();
                     }
                 };
                msgBox.Show();
            }
            else
            {
                // General aviation stores the prefix text and the padded suffix directly, with no
                // ICAO lookup.
                currentCallsign = gaTelephonyCodesListbox.Items[gaTelephonyCodesListbox.SelectedIndex].Text;
                currentGASuffix = gaSuffixListbox.Items[gaSuffixListbox.SelectedIndex].Text;

                var settings = Engine.Current.SettingsManager.Read<EngineSettings>();
                settings.CallSignForGA = currentCallsign + currentGASuffix;
                Engine.Current.SettingsManager.Write(settings);
                _ = InfiniteRunwayGame.Instance.AuthManager.UpdateCallsign(settings.CallSignForGA);

                Engine.Current.GameStateManager.PopState();
            }
        }

        /// <summary>
        /// SELECT takes the open tab's callsign once its suffix is picked.
        /// </summary>
        public override void Udpate(float dt)
        {
            okButton.IsEnabled = (mainTabControl.SelectedTabIndex == 0 ? suffixListbox : gaSuffixListbox).SelectedIndex >= 0;
            base.Udpate(dt);
        }

        void SetCurrentSuffix(string suffix, ListBox list)
        {
            if (list == suffixListbox)
            {
                for (var i = 0; i < list.Items.Count; ++i)
                {
                    if (list.Items[i].Text == suffix)
                    {
                        list.SelectedIndex = i;
                        break;
                    }
                }
            }
            else
            {
                for (var i = 0; i < list.Items.Count; ++i)
                {
                    if (list.Items[i].Text == suffix)
                    {
                        list.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
    }
}
