/*
 * Holds run-level text settings such as font, colour, bold, italics, underline, strike-through,
 * hidden and font size, most of them as nullable flags.
 */
using System;

namespace Norrivo
{
    public class BaseTextFormatting
    {
        public String FontName { get; set; }
        public String FontColour = "";
		public Boolean? RightToLeft = null;
        public Boolean? Bold { get; set; }
        public Boolean? Italics { get; set; }

        Boolean? underLine { get; set; }
        public Boolean? UnderLine
        {
            get { return underLine; }
            // True fills in a single-line style and the colour 000000 only where none was set, so
            // an earlier choice is kept. False clears both. Null changes only the flag and leaves
            // style and colour as they are.
            set
            {
                if (value != null)
                {
                    if ((Boolean)value)
                    {
                        if (UnderLineStyle == enumUnderlineValues.None)
                            UnderLineStyle = enumUnderlineValues.Single;
                        if (UnderLineColour == "")
                            UnderLineColour = "000000";

                        underLine = true;
                    }
                    else
                    {
                        UnderLineStyle = enumUnderlineValues.None;
                        UnderLineColour = "";
                        underLine = false;
                    }
                }
                else
                    underLine = null;
            }
        }

        public enumUnderlineValues UnderLineStyle { get; set; }
        public String UnderLineColour = "";

        Boolean? strikeThrough = false;
		Boolean? StrikeThrough
		{
			get { return strikeThrough; }
			// Strike-through and double strike-through exclude each other: setting either to true
			// sets the other to null.
			set
			{
				if (value != null && (Boolean)value)
				{
					doubleStrikeThrough = null;
                }
				
				strikeThrough = value;

            }
		}
		Boolean? doubleStrikeThrough = false;
		Boolean? DoubleStrikeThrough
		{
			get { return doubleStrikeThrough; }
			set
			{
                if (value != null && (Boolean)value)
				{
					strikeThrough = null;
                }
				
				doubleStrikeThrough = value;
				
			}
		}
		
		
		
        public Boolean? Hidden { get; set; }

        double fontSize;
        public double FontSize
        {
            get { return fontSize; }
            set
            {
                // Rounds to the nearest 0.5 using Math.Round's default round-half-to-even. For
                // example, 10.3 doubles to 20.6, which rounds to 21 and gives 10.5. 10.25 doubles
                // to 20.5, which rounds to 20 and gives 10.
                fontSize = Math.Round(value * 2) / 2;
            }
        }

        public BaseTextFormatting()
        {
            UnderLineStyle = enumUnderlineValues.None;
        }
    }
}
