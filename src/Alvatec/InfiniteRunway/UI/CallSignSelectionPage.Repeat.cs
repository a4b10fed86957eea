/*
 * Lets the user build a multiplayer call sign from a localized manifest of codes and suffixes, and
 * writes the result into EnableCapable.CurrentServer. The constructor loads the manifest and fills
 * the code list. Confirming a row calls selectCallsign and then updateCallSign, which ends in
 * SetCallsign. SetCallsign reads CurrentServer.Callsign back and splits it into currentCallSign
 * and a suffix according to the selected tab: tab 0 uses Mode Unknown and Flags 0, tab 1 uses Mode
 * Vfr and Flags 128. Because SetCallsign parses whatever Callsign holds, the tab handler writes
 * Callsign before calling it.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Utils;
using System;
using System.Drawing;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Alvatec.InfiniteRunway.UI
{
    public partial class CallSignSelectionPage : PageBase
    {
        /// <summary>
        /// Entries read from the call-sign JSON resource. When loading fails this is an empty
        /// array, so the lists built from it stay empty.
        /// </summary>
        public Alvatec.InfiniteRunway.Utils.CallsignManifest[] database;

        ListBox telephonyCodesListbox;

        ListBox suffixListbox;

        TextBlock callSignTextBlock;
        TextBlock numericalIDTextBlock;
        TextBlock GACallSignTextBlock;

        string currentCallSign;
        string currentSuffix;
        string currentGASuffix;

        TabControl mainTabControl;
        ListBox suffixListboxGa;

        /// <summary>
        /// Set true only for the length of each SetCallsign call made by the tab handler and by
        /// updateCallSign.
        /// </summary>
        bool disableUpdates;

        /// <summary>
        /// Cleared at the end of SetCallsign's Mode Unknown branch.
        /// </summary>
        System.Text.StringBuilder stringBuilder;

        public CallSignSelectionPage()
        {
            this.stringBuilder = new StringBuilder();
            this.telephonyCodesListbox = new ListBox((Grid)this.gridRoot);
            this.telephonyCodesListbox.Position = new PointF(0f, 45f);
            // The code list fills the left half, starting 45 pixels down. With a 1000×800 page and
            // a 50-pixel title it is 500 wide and 800 − 50 − 245 = 505 high.
            this.telephonyCodesListbox.Size = new SizeF(this.Size.Width / 2f, this.Size.Height - this.gridTitle.Size.Height - 245f);

            this.inputContainer = new Grid();
            this.inputContainer.Size = new SizeF(this.Size.Width / 2f, this.Size.Height - 245f);
            this.inputContainer.DesignSize = new SizeF(this.Size.Width / 2f, this.Size.Height - 245f);
            // The input container takes the right half, starting at x = Size.Width / 2. It uses
            // the same background color literal as the list boxes.
            this.inputContainer.Position = new PointF(this.Size.Width / 2f, 45f);
            this.inputContainer.BackgroundColor = new Framework.UI.Color(0.0588235296f, 0.08627451f, 0.117647059f, 1f);
            this.gridRoot.AddElement(this.inputContainer);


            Locale locale = LocaleManager.Shared.CurrentLocale;
            this.telephonyCodesListbox.BackgroundColor = new Framework.UI.Color(0.0588235296f, 0.08627451f, 0.117647059f, 1f);
            try
            {
                // Tries the resource for the current locale's language-region code first. When
                // that resource is absent, GetManifestResourceStream returns null and the en
                // resource is used instead.
                System.IO.Stream manifestResourceStream = Alvatec.Framework.A.Assembly.GetManifestResourceStream("Alvatec.InfiniteRunway.i18n.Callsign." + locale.LangDashRegion + ".json");
                if (manifestResourceStream == null)
                {
                    manifestResourceStream = Alvatec.Framework.A.Assembly.GetManifestResourceStream("Alvatec.InfiniteRunway.i18n.Callsign.en.json");
                }
                // The using disposes whichever of the two streams was opened once deserialization
                // ends.
                using (manifestResourceStream)
                {
                    this.database = (CallsignManifest[])new DataContractJsonSerializer(typeof(CallsignManifest[])).ReadObject(manifestResourceStream);
                }
            }
            catch (Exception e)
            {
                // Any failure while reading or parsing is logged and replaced by an empty
                // database, so the loop below adds no rows.
                Console.WriteLine(e);
                this.database = new CallsignManifest[0];
            }
            // Each manifest becomes one row titled with its doc_id. C# gives each foreach
            // iteration its own i, so every callback closes over its own entry.
            foreach (CallsignManifest i in this.database)
            {
                ListBoxItem newItem = new ListBoxItem(i.doc_id, 0);
                // The callback acts only on a Yes result. updateCallSign gets the code list as
                // sender, so in Mode Unknown the confirmed row's title becomes currentSuffix
                // before SetCallsign re-parses.
                newItem.SetupControl(res =>
                {
                    if (res == ModalAlert.ModalAlertResult.Yes)
                    {
                        // This picks the entry that belongs to the confirmed row.
                        this.selectCallsign(i);
                        this.updateCallSign(this.telephonyCodesListbox, null);
                    }
                }, this);
                this.telephonyCodesListbox.AddItem(newItem);
                // The row whose doc_id is "3333" starts selected: SelectedIndex is set to the
                // index of the row just appended.
                if (i.doc_id.Equals("3333"))
                {
                    this.telephonyCodesListbox.SelectedIndex = this.telephonyCodesListbox.Elements.Count - 1;
                    this.selectCallsign(this.database[3333]);
                }
            }
        }

        /// <summary>
        /// Switching tabs rewrites Mode, Callsign and Flags for the new tab before SetCallsign
        /// parses that Callsign. On tab 0 the call sign is currentCallSign + currentSuffix with
        /// Flags 0. On tab 1 it is the general-aviation text, or the literal "4FLIGHT" when that
        /// text is empty, with Flags 128.
        /// </summary>
        void mainTabControl_SelectedTabChanged(object sender, EventArgs e)
        {
            EnableCapable.CurrentServer.Mode = (this.mainTabControl.SelectedIndex == 0 ? MultiplayerFlightMode.Unknown : MultiplayerFlightMode.Vfr);
            EnableCapable.CurrentServer.Callsign = ((this.mainTabControl.SelectedIndex == 0) ? (this.currentCallSign + this.currentSuffix) : ((this.GACallSignTextBlock.Text.Length > 0) ? this.GACallSignTextBlock.Text : "4FLIGHT"));
            EnableCapable.CurrentServer.Flags = ((this.mainTabControl.SelectedIndex == 1) ? 128u : 0u);
            this.disableUpdates = true;
            this.SetCallsign();
            this.disableUpdates = false;
            // Moves the tab indicator to the list that belongs to the selected tab.
            if (this.mainTabControl.SelectedIndex == 0)
            {
                this.UpdateSuffixListBox(this.suffixListbox);
            }
            else
            {
                this.UpdateSuffixListBox(this.suffixListboxGa);
            }
            this.suffixListbox.SetHeight(this.suffixListbox.Size.Height, true);
        }

        /// <summary>
        /// The tween target is 0 for the main suffix list and the width of the second tab item for
        /// any other list.
        /// </summary>
        void UpdateSuffixListBox(ListBox listbox)
        {
            this.tabs.UpdateOffsetTween((listbox == this.suffixListbox) ? 0 : this.tabs.TabItems[1].Size.Width);
        }

        /// <summary>
        /// Adds a half-page background grid to the list, then fills the list from the suffixes of
        /// database entry 3333. Type is set to "2" just above, so the Type test always passes and
        /// only the length check decides. With 3333 or fewer entries the list stays empty and
        /// CurrentServer.Callsign is cleared.
        /// </summary>
        void InitializeSuffixListBox(ListBox listbox)
        {
            Grid inputContainer = new Grid();
            inputContainer.BackgroundColor = new Framework.UI.Color(0.0588235296f, 0.08627451f, 0.117647059f, 1f);
            inputContainer.DesignSize = new SizeF(this.Size.Width / 2f, this.Size.Height - 245f);
            inputContainer.Size = new SizeF(this.Size.Width / 2f, this.Size.Height - 245f);
            inputContainer.Position = new PointF(0f, 0f);
            listbox.AddElement(inputContainer);
            EnableCapable.CurrentServer.Type = "2";
            listbox.BackgroundColor = new Framework.UI.Color(0.0588235296f, 0.08627451f, 0.117647059f, 1f);
            if (EnableCapable.CurrentServer.Type.Equals("2") && this.database.Length > 3333)
            {
                foreach (CallsignSuffix suffix in this.database[3333].callsignManifest)
                {
                    ListBoxItem newItem = new ListBoxItem(suffix.suffixDescription, 0);
                    newItem.SetupControl(delegate (ModalAlert.ModalAlertResult res)
                            {
                                if (res == ModalAlert.ModalAlertResult.Yes)
                                {
                                    this.selectCallsign(this.database[3333]);
                                    this.updateCallSign(this.suffixListbox, null);
                                }
                            }
                        , this);
                    // A row starts selected when its symbol equals the current call sign with
                    // every occurrence of the first suffix's symbol removed. For example, call
                    // sign "XAY" with first symbol "A" gives "XY".
                    if (suffix.suffixSymbol.Equals(EnableCapable.CurrentServer.Callsign.Replace(this.database[3333].callsignManifest[0].suffixSymbol, "")))
                    {
                        newItem.IsSelected = true;
                    }
                    listbox.AddItem(newItem);
                }
                // Returning here skips the clearing of Callsign below.
                return;
            }
            if (EnableCapable.CurrentServer.Type.Equals("2"))
            {
                EnableCapable.CurrentServer.Callsign = "";
            }
        }

        /// <summary>
        /// Only History and Shared modes change anything here. History stores "HIST_" plus the new
        /// text, with Flags 0. Shared sets Flags 128 and then uses the new text (or "4FLIGHT" when
        /// it is empty) if the general-aviation list exists, otherwise currentCallSign +
        /// currentSuffix if the main list exists. Other modes leave the server untouched.
        /// </summary>
        void GACallSignTextBlock_TextChanging(object sender, TextChangedEventArgs e)
        {
            switch (EnableCapable.CurrentServer.Mode)
            {
                case MultiplayerFlightMode.History:
                    EnableCapable.CurrentServer.Callsign = "HIST_" + e.NewValue;
                    EnableCapable.CurrentServer.Flags = 0;
                    return;

                case MultiplayerFlightMode.Shared:
                    EnableCapable.CurrentServer.Flags = 128;
                    if (this.suffixListboxGa != null)
                    {
                        EnableCapable.CurrentServer.Callsign = ((e.NewValue.Length > 0) ? e.NewValue : "4FLIGHT");
                        return;
                    }
                    if (this.suffixListbox != null)
                    {
                        EnableCapable.CurrentServer.Callsign = this.currentCallSign + this.currentSuffix;
                        return;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Rebuilds the call sign from the stored fields; the new text in e is not read.
        /// </summary>
        void numericalIDTextBlock_TextChanging(object sender, TextChangedEventArgs e)
        {
            EnableCapable.CurrentServer.Callsign = this.currentCallSign + this.currentSuffix;
        }

        /// <summary>
        /// Does nothing without a current server. In Mode Unknown, a ListBox sender's selected
        /// title becomes the suffix through SetCurrentSuffix. In every mode, SetCallsign then
        /// re-parses the call sign.
        /// </summary>
        void updateCallSign(object sender, EventArgs e)
        {
            if (EnableCapable.CurrentServer == null)
            {
                return;
            }
            if (sender is ListBox && MultiplayerFlightMode.Unknown == EnableCapable.CurrentServer.Mode)
                this.SetCurrentSuffix((sender as ListBox).SelectedItem.Title, (sender as ListBox));
            this.disableUpdates = true;
            this.SetCallsign();
            this.disableUpdates = false;
        }

        /// <summary>
        /// On tab 1 the suffix alone becomes both the call sign and currentGASuffix. Otherwise it
        /// is appended to currentCallSign. When it comes from the main suffix list, currentGASuffix
        /// also keeps a copy with every "TEST_API4D_" removed.
        /// </summary>
        void SetCurrentSuffix(string suffix, ListBox list)
        {
            if (this.mainTabControl.SelectedIndex == 1)
            {
                this.currentGASuffix = suffix;
                EnableCapable.CurrentServer.Callsign = suffix;
                return;
            }
            if (list == this.suffixListbox)
            {
                this.currentGASuffix = suffix.Replace("TEST_API4D_", "");
            }
            this.currentSuffix = suffix;
            EnableCapable.CurrentServer.Callsign = this.currentCallSign + this.currentSuffix;
        }

        /// <summary>
        /// Splits CurrentServer.Callsign into currentCallSign and a suffix, and syncs the UI. Mode
        /// and Flags are first reset from the tab. The Vfr branch strips a suffix symbol chosen by
        /// the selected row. The Unknown branch splits at spaces and sends the tail to the numeric
        /// field.
        /// </summary>
        void SetCallsign()
        {
            string text = EnableCapable.CurrentServer.Callsign;

            // text is the call sign with every "TEST_API4D_" removed. The Unknown branch splits
            // this text, while the Vfr branch starts again from the unstripped Callsign.
            text = text.Replace("TEST_API4D_", "");
            this.currentCallSign = text;
            this.currentSuffix = "";
            this.currentGASuffix = "";
            // Mode and Flags follow the tab here, so the branches below see Unknown on tab 0 and
            // Vfr on tab 1.
            EnableCapable.CurrentServer.Mode = ((this.mainTabControl.SelectedIndex == 0) ? MultiplayerFlightMode.Unknown : MultiplayerFlightMode.Vfr);
            EnableCapable.CurrentServer.Flags = ((this.mainTabControl.SelectedIndex == 1) ? 128u : 0u);
            ListBoxItem selectedItem;
            // The selected row of the tab's own suffix list supplies the title that the Vfr branch
            // matches. IgnoreSelection is set only while that row is read.
            if (this.mainTabControl.SelectedIndex == 0)
            {
                this.suffixListbox.SelectedItem.IgnoreSelection = true;
                selectedItem = this.suffixListbox.SelectedItem;
                this.suffixListbox.SelectedItem.IgnoreSelection = false;
            }
            else
            {
                this.suffixListboxGa.SelectedItem.IgnoreSelection = true;
                selectedItem = this.suffixListboxGa.SelectedItem;
                this.suffixListboxGa.SelectedItem.IgnoreSelection = false;
            }
            if (EnableCapable.CurrentServer.Mode != MultiplayerFlightMode.Unknown)
            {
                this.currentCallSign = text;
            }
            else if (EnableCapable.CurrentServer.Callsign != null && EnableCapable.CurrentServer.Callsign.Length >= 4)
            {
                this.currentCallSign = EnableCapable.CurrentServer.Callsign.Substring(0, 4);
            }
            MultiplayerFlightMode mode = EnableCapable.CurrentServer.Mode;
            if (mode != MultiplayerFlightMode.Unknown)
            {
                // Trace: Callsign "N12 X", with a selected row whose description matches a suffix
                // with symbol "X", gives currentCallSign "N12" and currentGASuffix " X". When
                // several suffixes match, the last match across all entries sets currentGASuffix.
                if (mode == MultiplayerFlightMode.Vfr)
                {
                    this.currentCallSign = EnableCapable.CurrentServer.Callsign;
                    for (int i = 0; i < this.database.Length; i++)
                    {
                        foreach (CallsignSuffix current in this.database[i].callsignManifest)
                        {
                            if (current.suffixDescription.Equals(selectedItem.Title))
                            {
                                this.currentCallSign = this.currentCallSign.Replace(" " + current.suffixSymbol, "");
                                this.currentGASuffix = " " + current.suffixSymbol;
                            }
                        }
                    }
                    if (this.currentGASuffix == null)
                    {
                        this.currentGASuffix = "";
                    }
                    for (int i = 0; i < this.database.Length; i++)
                    {
                        if (this.database[i].doc_id.Equals(this.currentCallSign))
                        {
                            this.currentCallSign = this.database[i].doc_id;
                        }
                    }
                    // currentSuffix receives the symbol with its leading space, such as " X", or
                    // "" when no row matched.
                    this.currentSuffix = this.currentGASuffix;
                }
            }
            else
            {
                // Trace: "ABC 12 Heavy" splits into "ABC", "12" and "Heavy". currentCallSign
                // becomes "ABC" and the suffix becomes " 12 Heavy", which the Heavy check turns
                // into " 12 ". Text without a space keeps an empty suffix.
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                if (array.Length != 0)
                {
                    this.currentCallSign = array[0];
                }
                if (array.Length > 1)
                {
                    this.currentSuffix = text.Replace(this.currentCallSign, "");
                    // Each weight word is removed only when it ends the suffix, and Replace then
                    // removes every occurrence of that word. The checks run in order, so "Super"
                    // is tested on what remains after "Heavy".
                    if (this.currentSuffix.EndsWith("Heavy"))
                    {
                        this.currentSuffix = this.currentSuffix.Replace("Heavy", "");
                    }
                    if (this.currentSuffix.EndsWith("Super"))
                    {
                        this.currentSuffix = this.currentSuffix.Replace("Super", "");
                    }
                    if (this.currentSuffix.EndsWith("Ultra"))
                    {
                        this.currentSuffix = this.currentSuffix.Replace("Ultra", "");
                    }
                }
                CallsignManifest[] array2 = this.database;
                for (int i = 0; i < array2.Length; i++)
                {
                    CallsignManifest current2 = array2[i];
                    if (this.currentCallSign.Equals(current2.doc_id))
                    {
                        this.currentCallSign = current2.doc_id;
                    }
                }
                // Only the first entry whose doc_id equals the parsed code is passed to
                // selectCallsign.
                for (int i = 0; i < this.database.Length; i++)
                {
                    if (this.database[i].doc_id.Equals(this.currentCallSign))
                    {
                        this.selectCallsign(this.database[i]);
                        break;
                    }
                }
                // The parsed suffix goes to the numeric field and currentSuffix is emptied, so in
                // Mode Unknown the suffix lives in the text field.
                this.numericalIDTextBlock.Text = this.currentSuffix;
                this.currentSuffix = "";
                this.stringBuilder.Remove(0, this.stringBuilder.Length);
            }
            // Trace: Flags 128 stays 128 (128 | 1 << 7 is 128) and num becomes 128, so the zero
            // branch is skipped. Any other value leaves num at 0 and sets Flags to 0. Tab 1 then
            // forces 128 again.
            uint num = 0;

            if (EnableCapable.CurrentServer.Flags == 128)
            {
                EnableCapable.CurrentServer.Flags = num = (uint)(EnableCapable.CurrentServer.Flags | 1 << 7);
            }

            if (num == 0)
            {
                EnableCapable.CurrentServer.Flags = num;
            }
            if (this.mainTabControl.SelectedIndex == 1)
            {
                EnableCapable.CurrentServer.Flags = 128;
            }
        }
    }
}
