/*
 * Holds a paragraph as an ordered list of runs, plus a style and the formatting inherited from
 * BaseParagraphFormatting. Every Append adds a run and makes it the current run, which
 * PreserveSpacing and FormatLastAddedRun act on, so formatting through them applies to whichever
 * run was added last. Text, images and the PAGE and NUMPAGES field codes all enter as runs. The
 * item-list constructor builds the run list lazily through Append, which is why each Append checks
 * for a null list.
 */
using System.Drawing;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;



namespace Norrivo
{
    public class Paragraph : BaseParagraphFormatting, iDocumentAppend, iCellAppend
    {
        private Style style;
        private List<Run> internalRuns;
        private Run currentRun;

        public bool PageBreakBefore { get; set; }

        /// <summary>
        /// Leaves currentRun null, so reading or setting PreserveSpacing before any run is appended
        /// throws NullReferenceException.
        /// </summary>
        public Paragraph()
        {
            internalRuns = new List<Run>();

        }

        public Paragraph(string Text)
        {
            internalRuns = new List<Run>();
            currentRun = new Run(Text);
            internalRuns.Add(currentRun);
        }

        public Paragraph(Run Run)
        {
            internalRuns = new List<Run>();
            currentRun = Run;
            internalRuns.Add(currentRun);
        }


        /// <summary>
        /// Matches exact runtime types only, so items that are neither Run nor Image are skipped.
        /// With no items, the run list is never created and InternalRuns returns null.
        /// </summary>
        public Paragraph(params iParagraphAppend[] MultipleItems)
        {
            foreach (iParagraphAppend Item in MultipleItems)
            {
                if (Item.GetType() == typeof(Run))
                {
                    Append((Run)Item);
                }
                else
                {
                    if (Item.GetType() == typeof(Image))
                    {
                        Append((Image)Item);
                    }
                }
            }
        }

        public List<Run> InternalRuns
        {
            get { return internalRuns; }
        }

        /// <summary>
        /// Reads and writes the flag on the last appended run only, not on earlier runs.
        /// </summary>
        public bool PreserveSpacing
        {
            get { return currentRun.PreserveSpacing; }
            set { currentRun.PreserveSpacing = value; }
        }

        public Run FormatLastAddedRun
        {
            get { return currentRun; }
        }

        public Style Style
        {
            get { return style; }
            set { style = value; }
        }


        public void Append(string Text)
        {
            if (internalRuns == null)
            { 
                internalRuns = new List<Run>();
            }
            currentRun = new Run(Text);
            internalRuns.Add(currentRun);

        }

        public void Append(Run Run)
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = Run;
            internalRuns.Add(currentRun);

        }

        public void Append(Image ThisImage)
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = new Run(ThisImage);
            internalRuns.Add(currentRun);
        }

        public void Append(params iParagraphAppend[] MultipleItems)
        {
            foreach (iParagraphAppend Item in MultipleItems)
            {
                if (Item.GetType() == typeof(Run))
                {
                    Append((Run)Item);
                }
                else
                {
                    if (Item.GetType() == typeof(Image))
                    {
                        Append((Image)Item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a field-code run for Word's PAGE field, which shows the current page number;
        /// AppendNumberOfPages does the same with NUMPAGES for the total page count.
        /// </summary>
        public void AppendPageNumber()
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = Run.SetFieldCode(" PAGE ");
            internalRuns.Add(currentRun);
        }

        public void AppendNumberOfPages()
        {
            if (internalRuns == null)
            {
                internalRuns = new List<Run>();
            }
            currentRun = Run.SetFieldCode(" NUMPAGES ");
            internalRuns.Add(currentRun);
        }
    }
}
