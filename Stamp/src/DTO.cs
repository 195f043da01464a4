/*
 * Plain data holders with no behaviour of their own. File and Block carry what cBlock reads from a
 * drawing, and Grid holds one block's attributes together with its layout and file names.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace Stamp
{
    internal class File
    {
        public string Filename { get; set; }
        public List< Block> LayoutBlocks { get; set; }
        public Layout Layout { get; set; }
    }
    internal class Block
    {
        public string Blockname { get; set; }
        /// <summary>
        /// Maps each attribute tag to its text, with one entry per distinct tag.
        /// </summary>
        public Dictionary<string, string> Attribute { get; set; }
    }
    internal class Grid
    {
        public Dictionary<string, string> Attribut { get; set; }
        public string Blockname { get; set; }
        public Layout Layout { get; set; }
        public string Layoutname { get; set; }
        public string Filename { get; set; }
    }
}
