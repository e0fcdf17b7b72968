/*
 * Names a paragraph style and the style it builds on, with BasedOn defaulting to Normal unless the
 * two-argument constructor supplies it. Its Id starts null and SetId fills it once; a second call
 * after a non-empty id throws.
 */
using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;


namespace Norrivo
{
    public class Style : BaseParagraphFormatting
    {
        private string id;

        public string Name;
        public string BasedOn = "Normal";

        public Style(string Name, string BasedOn)
        {
            this.Name = Name;
            this.BasedOn = BasedOn;
        }

        public Style(string Name)
        {
            this.Name = Name;
        }

        public string Id
        {
            get { return id; }
        }

        internal void SetId(string Id)
        {
            if (String.IsNullOrEmpty(id) == true)
            {
                id = Id;
            }
            else
            {
                throw new Exception("Style Id can only be set once.");
            }
        }
    }
}
