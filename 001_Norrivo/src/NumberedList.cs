/*
 * Describes a list, numbered or bulleted, whose entries are paragraphs formatted with the list's
 * indentation and spacing. Each constructor takes a LevelId from a static counter shared by all
 * instances, so lists get 0, 1, 2 and so on in creation order within a process. Append copies the
 * current LeftIndent, Hanging and spacing values into each paragraph as it is added. Changing
 * those fields later does not alter entries already appended.
 */
using System;
using System.Collections.Generic;

using Norrivo;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using WP = DocumentFormat.OpenXml.Wordprocessing;

namespace Norrivo
{
    //Defines the numbering format of a list
    public enum enumDocumentListType
    {
        Bullet = 23,
        Decimal = 0,
        LowerRoman = 2,
        LowerLetter = 4,
        UpperRoman = 1,
        UpperLetter = 3
    }

    public class NumberedList : iDocumentAppend, iCellAppend
    {
        /// <summary>
        /// Private and static, so only this class advances it, once per constructed list; nothing
        /// here resets it.
        /// </summary>
        private static int numberOfDocumentLists;
        public List<Paragraph> listOfParagraphs = new List<Paragraph>();
        private int levelId;
        public int Start = 1;
        private char bulletChar = '•';
        private string bulletFont = "Symbol";
        private string listId = "";
        public int LeftIndent = Document.cmsToDxa(2);
        public int RightIndent = Document.cmsToDxa(2);
        public int Hanging = Document.cmsToDxa(1);
        public int SpacingBefore = 0;
        public int SpacingAfter = 0;
        enumDocumentListType listType;

        public NumberedList(enumDocumentListType ListType, int Start = 1)
        {
            listType = ListType;
            this.Start = Start;
            levelId = numberOfDocumentLists++;
        }

        /// <summary>
        /// Bullet lists keep Start at its default of 1, and with this constructor keep the Symbol
        /// font.
        /// </summary>
        public NumberedList(char BulletChar)
        {
            listType = enumDocumentListType.Bullet;
            levelId = numberOfDocumentLists++;
            bulletChar = BulletChar;
        }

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
            get { return levelId; }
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
            get { return bulletFont; }

        }

        public enumDocumentListType ListType
        {
            get { return listType; }
        }

        /// <summary>
        /// Changes the indentation and spacing of the passed Paragraph objects themselves, so a
        /// paragraph shared with other content carries the list formatting there too.
        /// </summary>
        public void Append(params Paragraph[] MultipleParagraps)
        {
            foreach (Paragraph Parag in MultipleParagraps)
            {
                Parag.LeftIndentation = LeftIndent;
                Parag.HangingIndentation = Hanging;
                Parag.SpacingAfter = SpacingAfter;
                Parag.SpacingBefore = SpacingBefore;
                listOfParagraphs.Add(Parag);
            }
        }

        /// <summary>
        /// Each string becomes a separate list entry.
        /// </summary>
        public void Append(params string[] MultipleStrings)
        {
            foreach (string Item in MultipleStrings)
            {
                Paragraph ThisParagraph = new Paragraph(Item);
                ThisParagraph.LeftIndentation = LeftIndent;
                ThisParagraph.HangingIndentation = Hanging;
                ThisParagraph.SpacingAfter = SpacingAfter;
                ThisParagraph.SpacingBefore = SpacingBefore;
                listOfParagraphs.Add(ThisParagraph);
            }
        }
    }


}
