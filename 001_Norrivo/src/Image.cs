/*
 * Describes a picture for a paragraph or table cell, loaded from a file path or a byte array.
 * Natural size stays zero until code in the assembly calls SetHeightAndWidth, which derives the
 * output size from the stored scaling percentages, so scaling may be set before or after the size
 * is known. SetId fixes the identifier once. A failed path check is reported through Errors and
 * ErrorMessage rather than by throwing.
 */
using System;
using System.Drawing;
using System.IO;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;


namespace Norrivo
{
    public class Image : iParagraphAppend, iCellAppend
    {
        public bool Errors = false;
        public string ErrorMessage = "";
        public string BorderColour = "";
        private double borderWidth = 0.5;

        private string imageId = "";
        private long outputWidth = 0;
        private long outputHeight = 0;
        private long width = 0;
        private long height = 0;
        private double widthScalingPercent = 100;
        private double heightScalingPercent = 100;
        private byte[] image = null;
        private string fileName = "";

        public Image(string FileName)
        {
            System.IO.FileInfo F = new FileInfo(FileName);
            // A missing file leaves fileName empty, so FileName returns an empty string alongside
            // the error flag.
            if (F.Exists == true)
            {
                fileName = FileName;
            }
            else
            {
                Errors = true;
                ErrorMessage = "File Not found at " + FileName;
            }

        }

        public Image(byte[] ThisImage)
        {
            image = ThisImage;
        }


        public string ImageId
        {
            get { return imageId; }
        }

        public long Width
        {
            get { return width; }
        }

        public long Height
        {
            get { return height; }
        }

        /// <summary>
        /// Sets both axes without the positive check the per-axis setters make; a 400 by 300 image
        /// at 50 gives an output of 200 by 150.
        /// </summary>
        public double Scaling
        {
            set
            {
                widthScalingPercent = value;
                heightScalingPercent = value;
                outputHeight = (long)Math.Round(height * value / 100, 0);
                outputWidth = (long)Math.Round(width * value / 100, 0);

            }
        }

        public double WidthScaling
        {
            get { return widthScalingPercent; }
            set
            {
                if (value > 0)
                {
                    widthScalingPercent = value;
                    outputWidth = (long)Math.Round(width * value / 100, 0);
                }
            }
        }

        public double HeightScaling
        {
            get { return heightScalingPercent; }
            set
            {
                if (value > 0)
                {
                    heightScalingPercent = value;
                    outputHeight = (long)Math.Round(height * value / 100, 0);
                }
            }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public byte[] ImageArray
        {
            get { return image; }
        }

        public long OutputHeight
        {
            get { return outputHeight; }
        }

        public long OutputWidth
        {
            get { return outputWidth; }
        }



        public double BorderWidth
        {
            get { return borderWidth; }
            // Snaps to the nearest quarter: 0.3 becomes 1.2, rounds to 1 and returns 0.25;
            // Math.Round's default rounds halves to even, so 0.375 becomes 1.5, then 2, then 0.5.
            set { borderWidth = Math.Round(value * 4, 0) / 4; }
        }

        internal void SetHeightAndWidth(long NewHeight, long NewWidth)
        {
            height = NewHeight;
            // Recomputes output size from the percentages already held, so with a Scaling of 50
            // set earlier a height of 101 gives 50.5, which rounds to even, 50.
            outputHeight = (long)Math.Round(NewHeight * heightScalingPercent / 100, 0);
            width = NewWidth;
            outputWidth = (long)Math.Round(NewWidth * widthScalingPercent / 100, 0);
        }

        internal void SetId(string Id)
        {
            // Only a null or empty id counts as unset, so a second call after a non-empty id
            // throws, while a call after an empty string was set still succeeds.
            if (String.IsNullOrEmpty(imageId) == true)
            {
                imageId = Id;
            }
            else
            {
                throw new Exception("Image Id can only be set once");
            }
        }
    }
}
