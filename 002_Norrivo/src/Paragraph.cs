using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    /// <summary>
    /// A Paragraph Object.
    /// </summary>
    public class Paragraph : BaseParagraphFormatting, iDocumentAppend, iCellAppend
    {
        /// <summary>
        /// Null unless set, which leaves the paragraph without a custom style.
        /// </summary>
        private Style style;
        private List<Run> internalRuns;
        /// <summary>
        /// The target of PreserveSpacing and FormatLastAddedRun; each Append replaces it.
        /// </summary>
        private Run currentRun;

        /// <summary>
        /// If a New Page is the first element in a paragraph. Setting this property to true will initiate a page break before that Paragraph.
        /// </summary>
        public bool PageBreakBefore { get; set; }

        /// <summary>
        /// Creates a new Paragraph Object.
        /// </summary>
        public Paragraph()
        {
            internalRuns = new List<Run>();
        }

        /// <summary>
        /// Creates a new Paragraph Object with the passed text.
        /// </summary>
        /// <param name="Text">The Paragraph Text.</param>
        public Paragraph(string Text)
        {
            internalRuns = new List<Run>();
            currentRun = new Run(Text);
            internalRuns.Add(currentRun);
        }

        /// <summary>
        /// Creates a new Paragraph Object with the passed Run as the first item.
        /// </summary>
        /// <param name="Run">The Run in the Paragraph.</param>
        public Paragraph(Run Run)
        {
            internalRuns = new List<Run>();
            currentRun = Run;
            internalRuns.Add(currentRun);
        }

        /// <summary>
        /// Creates a new Paragraph Object. This Constructor allows for Multiple Runs to be added on Construction.
        /// </summary>
        /// <param name="MultipleItems"></param>
        public Paragraph(params iParagraphAppend[] MultipleItems)
        {
            // internalRuns is not created here, but each Append call creates it on first use. If
            // no items are passed, it stays null.
            foreach (iParagraphAppend item in MultipleItems)
            {
                // Only an exact Run or Image is handled; other iParagraphAppend types are dropped.
                if (item.GetType() == typeof(Run))
                {
                    Append((Run)item);
                }
                else if (item.GetType() == typeof(Image))
                {
                    Append((Image)item);
                }
            }
        }

        /// <summary>
        /// The Runs that make up a Paragraph.
        /// </summary>
        public List<Run> InternalRuns
        {
            get
            {
                return internalRuns;
            }
        }

        /// <summary>
        /// Affects only the most recent run, and throws NullReferenceException if no run has been
        /// added yet.
        /// </summary>
        public bool PreserveSpacing
        {
            get
            {
                return currentRun.PreserveSpacing;
            }
            set
            {
                currentRun.PreserveSpacing = value;
            }
        } 

        /// <summary>
        /// Formatting set through this affects only the last added run, not the earlier ones.
        /// </summary>
        public Run FormatLastAddedRun
        {
            get { return currentRun; }
        }

        public Style Style
        {
            get { return style; }
            set { style = value; }
        }

        /// <summary>
        /// Appends Text to The Paragraph.
        /// </summary>
        /// <param name="Text">Text to be Appended</param>
        public void Append(string Text)
        {
            // Needed because the params constructor can leave the list null.
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = new Run(Text);
            internalRuns.Add(currentRun);
        }

        /// <summary>
        /// Appends a Run to The Paragraph
        /// </summary>
        /// <param name="Run">Run to be Appended</param>
        public void Append(Run Run)
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = Run;
            internalRuns.Add(currentRun);
        }

        /// <summary>
        /// Appends an Image to the Paragraph
        /// </summary>
        /// <param name="ThisImage">Image to be Appended</param>
        public void Append(Image ThisImage)
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }

            // The image is wrapped in an Image-type run so it flows inline with the text.
            currentRun = new Run(ThisImage);
            internalRuns.Add(currentRun);
        }

        /// <summary>
        /// Appends a number of Paragraph Runs to the Paragraph Object.
        /// </summary>
        /// <param name="MultipleItems">The Runs that are to be added to the Paragraph.</param>
        public void Append(params iParagraphAppend[] MultipleItems)
        {
            foreach (iParagraphAppend item in MultipleItems)
            {
                if (item.GetType() == typeof(Run))
                {
                    Append((Run)item);
                }
                else if (item.GetType() == typeof(Image))
                {
                    Append((Image)item);
                }
            }
        }

        /// <summary>
        /// Inserts a Page Number field in the appropriate format into The Document.
        /// </summary>
        public void AppendPageNumber()
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            // The spaces around the field name match the text that Run(enumFieldCode) produces.
            currentRun = new Run(" PAGE ", enumRunType.FieldCode);
            internalRuns.Add(currentRun);
        }

        /// <summary>
        /// Inserts a field to display the number of pages in the appropriate format into the Document.
        /// </summary>
        public void AppendNumberOfPages()
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = new Run(" NUMPAGES ", enumRunType.FieldCode);
            internalRuns.Add(currentRun);
        }
    }
}
