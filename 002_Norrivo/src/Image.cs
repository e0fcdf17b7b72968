using System;
using System.Linq;
using System.IO;

namespace Norrivo
{
    /// <summary>
    /// Staorage for an Image item.
    /// </summary>
    public class Image : iParagraphAppend, iCellAppend
    {
        /// <summary>
        /// Set only when the file is missing; the byte-array constructor never sets it.
        /// </summary>
        public bool Errors;
        public string ErrorMessage = "";
        public string BorderColour = "";
        /// <summary>
        /// Default border width, in quarter steps as required by BorderWidth.
        /// </summary>
        private double borderWidth = 0.5;
        private string imageId = "";
        private long outputWidth;
        private long outputHeight;
        /// <summary>
        /// Stays 0 until SetHeightAndWidth supplies the size, so scaling done earlier gives 0
        /// output sizes.
        /// </summary>
        private long width;
        private long height;
        private double widthScalingPercent = 100;
        private double heightScalingPercent = 100;
        private string fileName="";
        private byte[] image;

        /// <summary>
        /// Create a new Image Object from a File.
        /// </summary>
        /// <param name="FileName">Location of the Image File</param>
        public Image(string FileName)
        {
            // A missing file does not throw; Errors and ErrorMessage are set and fileName stays
            // empty.
            FileInfo _FileDetails = new FileInfo(FileName);
            if (_FileDetails.Exists)
            {
                fileName = FileName;
            }
            else
            {
                Errors = true;
                ErrorMessage = "File Not found at " + FileName;
            }
          }

        /// <summary>
        /// Create a new Image Oject from a byte array. This is used for Merge fields in MailMerge Documents.
        /// </summary>
        /// <param name="ThisImage"></param>
        public Image(byte[] ThisImage)
        {
            // The array is kept as passed and is not checked; FileName stays empty for this form.
            image = ThisImage;
        }

        /// <summary>
        /// Returns the Id assigned to this Image File.
        /// </summary>
        public string ImageId
        {
            get { return imageId; }
        }

        /// <summary>
        /// This returns the width of the Image in units of 635 per pixel.
        /// Image must be processed to return this value.
        /// </summary>
        public long Width
        {
            get { return width; }
        }

        /// <summary>
        /// This returns the Height of the Image in units of 635 per pixel.
        /// Image must be processed to return this value.
        /// </summary>
        public long Height
        {
            get { return height; }
        }

        /// <summary>
        /// This Sets the Image Width and main the Aspect Ratio. 
        /// This should be a value over 0 and no greater than 100.
        /// </summary>
        public double Scaling
        {
            // Applies one percentage to both axes so the aspect ratio holds, e.g. width 6350,
            // height 3175 at 50 gives 3175 and 1588. Unlike WidthScaling, a value of 0 or less is
            // not rejected.
            set 
            { 
                widthScalingPercent = value;
                heightScalingPercent = value;
                // Uses the size already held, so setting this before SetHeightAndWidth gives 0
                // output until SetHeightAndWidth recalculates from the stored percentage.
                outputHeight = (long)System.Math.Round((height * value) / 100, 0);
                outputWidth = (long)System.Math.Round((width * value) / 100, 0);
            }
        }

        /// <summary>
        /// Gets or Sets the Image Width. 
        /// Values of zero or less are ignored.
        /// This method will affect the Aspect Ratio if only used without Setting the height.
        /// </summary>
        public double WidthScaling
        {
            get { return widthScalingPercent; }
            set
            {
                if (value > 0)
                {
                   widthScalingPercent = value;
                   outputWidth = (long)System.Math.Round((width * value) / 100, 0);
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Image Height.
        /// Values of zero or less are ignored.
        /// This method will affect the Aspect Ratio if only used without Setting the width.
        /// </summary>
        public double HeightScaling
        {
            get { return heightScalingPercent; }
            set
            {
                if (value > 0)
                {
                    heightScalingPercent = value;
                    outputHeight = (long)System.Math.Round((height * value) / 100, 0);
                }
            }
        }

        /// <summary>
        /// The Local File Path from which the Image is derived.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Image as a Byte Array.
        /// </summary>
        public byte[] ImageArray
        {
            get { return image; }
        }

        /// <summary> 
        /// The Image Height in units of 635 per pixel.
        /// </summary>
        public long OutputHeight
        {
            get { return outputHeight; }
        }

        /// <summary>
        /// The Image Width in units of 635 per pixel.
        /// </summary>
        public long OutputWidth
        {
            get { return outputWidth; }
        }

        /// <summary>
        /// Border width for the Image. Any value must be in units of 0.25.
        /// </summary>
        public double BorderWidth
        {
            get { return borderWidth; }
            set 
            { 
                // Accepts only multiples of 0.25: 11.75 × 4 = 47 is whole, while 11.3 × 4 = 45.2
                // is not and throws.
                if(((value*4) == Math.Floor(value*4)))
	            {
                    borderWidth = value;
	            }
                else
	            {
                    throw new Exception("Border size must be either a whole number or a whole number plus quarters e.g 8, or 11.75");
	            }
            }
        }

        /// <summary>
        /// Stores the source size and recalculates both output sizes from the current percentages,
        /// so scaling set earlier still applies.
        /// </summary>
        public void SetHeightAndWidth(long NewHeight, long NewWidth)
        {
            height = NewHeight;
            outputHeight = (long)System.Math.Round(NewHeight * heightScalingPercent / 100);
            width = NewWidth;
            outputWidth = (long)System.Math.Round(NewWidth * widthScalingPercent / 100);
        }

        /// <summary>
        /// Write-once: a second call throws, which keeps the id from changing after it has been
        /// assigned.
        /// </summary>
        public void SetId(string Id)
        {
            if (string.IsNullOrEmpty(imageId))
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
