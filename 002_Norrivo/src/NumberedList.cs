using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;


namespace Norrivo
{
    /// <summary>
    /// A list of paragraphs sharing one numbering or bullet format. Each instance takes a unique
    /// LevelId from a static counter.
    /// </summary>
    public class NumberedList : iDocumentAppend, iCellAppend
    {
        /// <summary>
        /// Shared across all lists in the process and never reset, so ids keep increasing across
        /// documents. The increment is not thread-safe.
        /// </summary>
        static int numberOfDocumentLists;

        private int levelId;
        private char bulletChar = '•';
        private string bulletFont = "Symbol";
        private string listId = "";

        public int Start = 1;
        /// <summary>
        /// Indents are in dxa, from Document.cmsToDxa.
        /// </summary>
        public uint LeftIndent = Document.cmsToDxa(2);
        public uint RightIndent = Document.cmsToDxa(2);
        public uint Hanging = Document.cmsToDxa(1);
        public uint SpacingBefore;
        public uint SpacingAfter;
        private enumDocumentListType listType;

        /// <summary>
        /// Public and mutable; paragraphs added here directly skip the indent and spacing that
        /// Append applies.
        /// </summary>
        public List<Paragraph> listOfParagraphs = new List<Paragraph>();

        /// <summary>
        /// Creates a new Numbered List of the Determined Type and starting at Number 1 or Nominated number.
        /// </summary>
        /// <param name="ListType">A Numbered List Type Eg. enumListType.decimal, uppercase etc.</param>
        /// /// <param name="Start">The number or character at which to Start the List. If no value is entered the default is 1.
        public NumberedList(enumDocumentListType ListType, int Start = 1)
        {
            listType = ListType;
            this.Start = Start;
            // Post-increment: the first list gets 0, the next 1, and so on.
            levelId = numberOfDocumentLists++;
        }

        /// <summary>
        /// Creates a new Numbered List using the Bullet Symbol from the Symbol Font Family.
        /// </summary>
        /// <param name="BulletChar">The Symbol you wish to display. See (Character Map) "Symbol" Font.</param>
        public NumberedList(char BulletChar)
        {
            listType = enumDocumentListType.Bullet;
            // Start keeps its field default of 1 for bullet lists.
            levelId = numberOfDocumentLists++;
            bulletChar = BulletChar;
        }

        /// <summary>
        /// Craete a New Numbered List using a Bullet Symbol from any available Font Family.
        /// </summary>
        /// <param name="BulletChar">The Symbol you wish to display. See (Character Map)</param>
        /// <param name="BulletFont">The Font which the symbol should be fetched from. This MUST be available on the Users system.</param>
        public NumberedList(char BulletChar, string BulletFont)
        {
            listType = enumDocumentListType.Bullet;
            levelId = numberOfDocumentLists++;
            bulletChar = BulletChar;
            bulletFont = BulletFont;
        }

        public string ListId
        {
            get { return listId; }
        }

        public int LevelId
        {
            get
            {
                return levelId;
            }
        }

        public string BulletChar
        {
            get
            {
                return bulletChar.ToString();
            }
        }

        public string BulletFont
        {
            get
            {
                return bulletFont;
            }
        }

        /// <summary>
        /// Returns a Document List Type
        /// </summary>
        public enumDocumentListType ListType
        {
            get
            {
                return listType;
            }
        }
        
        /// <summary>
        /// Adds more than one Paragraph to the List.
        /// </summary>
        /// <param name="MultipleParagraps">An Array of Paragraphs.</param>
        public void Append(params Paragraph[] MultipleParagraps)
        {
            foreach (Paragraph _para in MultipleParagraps)
            {
                // The indent and spacing in effect at the time of the call are copied onto the
                // paragraph, overwriting its own values; later changes to the list do not reach
                // paragraphs already added.
                _para.LeftIndentation = LeftIndent;
                _para.HangingIndentation = Hanging;
                _para.SpacingAfter = SpacingAfter;
                _para.SpacingBefore = SpacingBefore;
                listOfParagraphs.Add(_para);
            }
        }

        /// <summary>
        /// Adds more than one text string to the List.
        /// </summary>
        /// <param name="MultipleStrings">An Array of Strings.</param>
        public void Append(params string[] MultipleStrings)
        {
            foreach (string _text in MultipleStrings)
            {
                // Each string becomes its own list item.
                Paragraph _para = new Paragraph(_text);
                _para.LeftIndentation = LeftIndent;
                _para.HangingIndentation = Hanging;
                _para.SpacingAfter = SpacingAfter;
                _para.SpacingBefore = SpacingBefore;
                listOfParagraphs.Add(_para);
            }
        }
    }
}
