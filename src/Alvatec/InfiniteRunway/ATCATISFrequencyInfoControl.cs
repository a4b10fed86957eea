/*
 * Holds one ATC frequency and its controller-side info for the ATIS view, plus four direction
 * flags. Each flag is a write-only property that stores the value and, when its checkbox exists,
 * mirrors it onto that checkbox. The flags are read back in two ways: HasSpecialAssignment reports
 * whether any flag is set, and HeadingString turns the set flags into a short label.
 */
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    internal class ATCATISFrequencyInfoControl : Grid
    {
        private CheckBox northCheckbox = null, eastCheckbox = null, southCheckbox = null, westCheckbox = null;
        private TextBlock nameTextBlock = null;
        /// <summary>
        /// These flags, not the checkboxes, are what the getters read, so a value set before any
        /// checkbox exists is still reported.
        /// </summary>
        private bool _north = false, _east = false, _south = false, _west = false;
        private readonly Frequency _frequency;
        private readonly ATCFrequencyInfo _atcFrequency;

        public bool North
        {
            set
            {
                _north = value;
                if (northCheckbox != null)
                    northCheckbox.Checked = value;
            }
        }

        public bool South
        {
            set
            {
                _south = value;
                if (southCheckbox != null)
                    southCheckbox.Checked = value;
            }
        }

        public bool East
        {
            set
            {
                _east = value;
                if (eastCheckbox != null)
                    eastCheckbox.Checked = value;
            }
        }

        public bool West
        {
            set
            {
                _west = value;
                if (westCheckbox != null)
                    westCheckbox.Checked = value;
            }
        }

	    public bool HasSpecialAssignment
        {
            get
            {
                // Holds when at least one of the four directions is set, and is false when none
                // are.
                return _north || _west || _south || _east;
            }
        }

        public string HeadingString
        {
            get
            {
                // The letters always come out in the order N, S, E, W, whatever order the flags
                // were set in.
                var headingList = new List<string>();
                if (_north)
                    headingList.Add("N");
                if (_south)
                    headingList.Add("S");
                if (_east)
                    headingList.Add("E");
                if (_west)
                    headingList.Add("W");

                // For example, North and West set gives "N/W", all four give "N/S/E/W", and none
                // give an empty string.
                return string.Join("/", headingList);
            }
        }

        public Frequency Frequency
        {
            get
            {
                return _frequency;
            }
        }

        public ATCFrequencyInfo ATCFrequency
        {
            get
            {
                return _atcFrequency;
            }
        }

        public ATCATISFrequencyInfoControl(Frequency frequency, ATCFrequencyInfo atcFrequency)
        {
            _frequency = frequency;
            _atcFrequency = atcFrequency;
        }

        public override void Update(float p)
        {


            base.Update(p);
        }
    }
}
