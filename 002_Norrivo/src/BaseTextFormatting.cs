/*
 * Holds character-level formatting options; most are nullable, so null can mean the option is not
 * set. Property setters keep related options consistent. Turning underline on fills in a Single
 * style and colour 000000 where none was chosen, and turning it off clears both. The two
 * strike-through flags clear each other. Font size accepts only whole or half values and throws
 * for anything else.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    public class BaseTextFormatting
    {
        public string FontName { get; set; }
        public string FontColour = "";
        public bool? Bold { get; set; }
        public bool? Italics { get; set; }
        public bool? Hidden { get; set; }

        private bool? underLine { get; set; }
        public bool? UnderLine
        {
            get { return underLine; }
            set
            {
                // Setting null clears only the flag and leaves UnderLineStyle and UnderLineColour
                // as they were.
                if (value != null)
                {
                    if ((bool)value)
                    {
                        // A style or colour already chosen is kept; only the None style and the
                        // empty colour receive defaults.
                        if (UnderLineStyle == UnderlineValues.None)
                        {
                            UnderLineStyle = UnderlineValues.Single;
                        }
                        if (UnderLineColour == "")
                        {
                            UnderLineColour = "000000";
                        }
                        underLine = true;
                    }
                    else
                    {
                        UnderLineStyle = UnderlineValues.None;
                        UnderLineColour = "";
                        underLine = false;
                    }
                }
                else
                {
                    underLine = null;
                }
            }
        }
        public UnderlineValues UnderLineStyle { get; set; }
        public string UnderLineColour = "";
        private bool? strikeThrough = false;
        private bool? StrikeThrough { 
            get { return strikeThrough; }
            set
            {
                if (value != null && (bool)value)
                {
                    // Enabling single strike-through sets the double flag to null; assigning false
                    // or null here leaves the double flag untouched.
                    doubleStrikeThrough = null;
                    strikeThrough = value;
                }
                else
                {
                    strikeThrough = value;
                }
            }
        }

        private bool? doubleStrikeThrough = false;
        private bool? DoubleStrikeThrough {
            get { return doubleStrikeThrough; }
            set
            {
                if (value != null && (bool)value)
                {
                    // This mirrors StrikeThrough: turning double strike-through on sets the single
                    // flag to null.
                    strikeThrough = null;
                    doubleStrikeThrough = value;
                }
                else
                {
                    doubleStrikeThrough = value;
                }
            }
        }

        private double fontSize;
        public double FontSize
        {
            get { return fontSize; }
            set 
            {
                // Doubling and flooring tests for a half step. For 11.5, 23 equals 23 and the
                // value is kept; for 11.3, 22.6 differs from 22 and an exception is thrown.
                if (value * 2 == Math.Floor(value * 2))
                {
                    fontSize = value;
                }
                else
                {
                    throw new Exception("Font size must be in increments of a half. e.g. 8, or 11.5");
                }
            }
        }

        public BaseTextFormatting()
        {
            // Starting at None lets the UnderLine setter tell that no style was chosen yet.
            UnderLineStyle = UnderlineValues.None;
        }

    }
}
