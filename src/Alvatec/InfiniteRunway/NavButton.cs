/*
 * Draws a button that shows one navigation radio's label, its tuned frequency and its station
 * name, all read from shared state. The constructor maps the chosen source to a state path and
 * fetches three handles (name, frequency, tuned) once. Render then reads those handles on every
 * call, builds the text in a reused StringBuilder, and draws it over a translucent rectangle.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class NavButton : Button
    {
        private StateHandle navNameState;
        private StateHandle navFrequencyState;
        private StateHandle navTunedState;
        
        private NavSource source;

        public string NavType { get; set; }
        public string NavButtonName { get; set; }
        public string Frequency { get; set; }

        private StringBuilder stringBuilder = new StringBuilder();
        
        public NavButton(NavSource source)
        {
            string stateName = String.Empty;
            this.source = source;

            switch (source)
            {
                case NavSource.NAV1:
                    stateName = "aircraft/0/systems/nav_sources/nav/1";
                    this.NavButtonName = "NAV 1";
                    break;
                case NavSource.NAV2:
                    stateName = "aircraft/0/systems/nav_sources/nav/2";
                    this.NavButtonName = "NAV 2";
                    break;
                case NavSource.ADF1:
                    stateName = "aircraft/0/systems/nav_sources/adf/1";
                    this.NavButtonName = "ADF 1";
                    break;
                case NavSource.ADF2:
                    stateName = "aircraft/0/systems/nav_sources/adf/2";
                    this.NavButtonName = "ADF 2";
                    break;
            }
            
            // Handles are resolved once here, so Render does no path lookups on each frame.
            this.navNameState = StateManager.GetHandle(stateName + "/name");
            this.navFrequencyState = StateManager.GetHandle(stateName + "/frequency");
            this.navTunedState = StateManager.GetHandle(stateName + "/tuned");
        }

        public override void Render(RenderingContext context)
        {
            bool tuned;
            int frequency;
            string frequencyName;
            
            StateManager.GetValue(this.navTunedState, out tuned);
            StateManager.GetValue(this.navFrequencyState, out frequency);
            StateManager.GetValue(this.navNameState, out frequencyName);

            // Clearing reuses the same buffer, so no new string is allocated per render.
            this.stringBuilder.Clear();
            // The untuned placeholder keeps the same three-line layout as a tuned readout: label,
            // frequency, name.
            if (!tuned)
            {
                this.stringBuilder.AppendLine(this.NavButtonName);
                this.stringBuilder.Append("---.--\n---");
            }
            else
            {
                this.stringBuilder.AppendLine(this.NavButtonName);
                
                // ADF sources show whole units by integer division, e.g. 35000 becomes 350. NAV
                // sources show two decimals, e.g. 11030 becomes 110.30.
                if (this.source == NavSource.ADF2 || this.source == NavSource.ADF1)
                {
                    this.stringBuilder.AppendDecimal(frequency / 100,  0);
                }
                else
                {
                    this.stringBuilder.AppendFixedPoint((double)frequency / 100, 2);    
                }
                
                this.stringBuilder.Append("\n");
                this.stringBuilder.Append(frequencyName);
            }
            
            // An alpha of 32 out of 255 gives a faint dark backdrop behind the text.
            context.DrawRectangle(this.TransformedBounds, new Color(0, 0, 0, 32));
            // A property can't be passed by ref, so the bounds are copied into a local for
            // DrawString.
            var textBounds = this.TransformedBounds;
            context.DrawString(this.stringBuilder, ref textBounds, this.Font, Color.White, VerticalAlignment.Middle, this.TextAlignment);
        }
    }
}
