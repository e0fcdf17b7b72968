using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;

namespace Norrivo
{
    /// <summary>
    /// A custom Style object.
    /// </summary>
    public class Style : BaseParagraphFormatting
    {
        /// <summary>
        /// The name used for lookups in GetStyleId. Duplicate names are allowed, and only the first
        /// registered one is found.
        /// </summary>
        public string Name;
        public string BasedOn = "Normal";
        /// <summary>
        /// Every Style created is added here and never removed, so the registry spans all documents
        /// in the process.
        /// </summary>
        private static List<Style> allStyles = new List<Style>();
        private string id;

        /// <summary>
        /// Creates a new Style
        /// </summary>
        /// <param name="Name">The name of the Style</param>
        /// <param name="BasedOn">The Style on which to base this style. eg. "Normal", "Heading1" etc.</param>
        public Style(string Name, string BasedOn)
        {
            this.Name = Name;
            this.BasedOn = BasedOn;
            allStyles.Add(this);
        }

        /// <summary>
        /// Creates a new Style using the sandard Normal Style as the default template. 
        /// </summary>
        /// <param name="Name">The name of the Style</param>
        public Style(string Name)
        {
            this.Name = Name;
            allStyles.Add(this);
        }

        /// <summary>
        /// Returns the Word Styles.xml File reference used to import the formatted Style.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Write-once: a second assignment throws.
        /// </summary>
        public void SetId(string Id)
        {
            if (string.IsNullOrEmpty(id))
            {
                id = Id;
            }
            else
            {
                throw new Exception("Style Id can only be set once.");
            }
        }

        public static string GetStyleId(string StyleName)
        {
            foreach (Style _style in allStyles)
            {
                if (_style.Name == StyleName)
                {
                    return _style.id;
                }
            }
            // An empty string means no style with that name is registered, or its id has not been
            // set yet.
            return "";
        }
    }
}
