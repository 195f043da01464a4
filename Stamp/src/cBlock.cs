/*
 * Reads a drawing file into a side database without opening it in the editor, to list or rewrite
 * the attribute values of block references placed directly on its layouts. GetBlockFromFile walks
 * every layout and uses GetAttributesInBlock to gather each attributed reference's block name with
 * its tag-to-value map. GetAttributeTags turns one such map into its tags. UpdateBlock finds the
 * layout with the given name and calls UpdateAttributesInBlock once per tag, then saves the file
 * under its own path. Both public readers make the side database the host's working database while
 * they use it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Stamp
{
    class cBlock
    {
        /// <summary>
        /// Returns false only when the file cannot be read. Once the file is read, it returns true
        /// even when no layout is named layoutname, and then nothing is saved. Failures after
        /// reading are not caught here and reach the caller. For example, layoutname "Layout1" with
        /// attribute {"TITLE": "Plan"} sets TITLE to "Plan" on every reference to blockname in that
        /// layout, then overwrites the file.
        /// </summary>
        public static bool UpdateBlock(string filename, string layoutname, string blockname, Dictionary<string, string> attribute)
        {
            Database curDb = HostApplicationServices.WorkingDatabase;
            // new Database(false, true) builds an empty database with no document attached, so
            // ReadDwgFile can fill it from disk.
            Database db = new Database(false, true);
            try
            {
                db.ReadDwgFile(filename, FileShare.ReadWrite, false, "");
                // CloseInput(true) loads every object and releases the file, so the later SaveAs
                // can write to the same path.
                db.CloseInput(true);
                HostApplicationServices.WorkingDatabase = db;
            }
            catch (Exception ex)
            {
                MessageBox.Show("\nUnable to open .dwg file : " + ex.StackTrace);
                db.Dispose();
                return false;
            }

            // The side database is disposed and curDb restored on every exit, also when an edit
            // or the save throws.
            Transaction tr = db.TransactionManager.StartTransaction();
            using (db)
            using (tr)
            try
            {
                DBDictionary layoutDict = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                foreach (DBDictionaryEntry item in layoutDict)
                {
                    Layout layout = tr.GetObject(item.Value, OpenMode.ForRead) as Layout;
                    // Layout names are compared with ordinal, case-sensitive equality, so
                    // "layout1" does not match "Layout1".
                    if (layout.LayoutName == layoutname)
                    {
                        foreach (KeyValuePair<string, string> entry in attribute)
                        {
                            string Tag = entry.Key;
                            string txt = entry.Value;

                            // Each tag is written in its own nested transaction started inside tr.
                            // A tag that no attribute carries changes nothing.
                            UpdateAttributesInBlock(db, layout.BlockTableRecordId, blockname, Tag,  txt);
                        }
                        // The caller's working database is put back before the save. The finally
                        // block does the same on every other exit.
                        HostApplicationServices.WorkingDatabase = curDb;
                        db.SaveAs(filename, DwgVersion.AC1027);
                    }
                }
                return true;
            }
            finally
            {
                HostApplicationServices.WorkingDatabase = curDb;
            }
        }

        /// <summary>
        /// Writes attbValue into every attribute tagged attbName on references to the block named
        /// blockName that sit directly in the space btrId, and returns how many it changed.
        /// References nested inside other blocks are not searched. For two matching references that
        /// each carry the tag once, the result is 2.
        /// </summary>
        private static int UpdateAttributesInBlock(Database db, ObjectId btrId, string blockName, string attbName, string attbValue)
        {
            int count = 0;
            Transaction tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);               
                foreach (ObjectId id in btr)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        BlockReference blkRef = ent as BlockReference;
                        if (blkRef != null)
                        {
                            BlockTableRecord innerBtr = (BlockTableRecord)tr.GetObject(blkRef.BlockTableRecord, OpenMode.ForRead);
                            if (innerBtr.Name == blockName)
                            {
                                foreach (ObjectId attId in blkRef.AttributeCollection)
                                {
                                    DBObject obj = tr.GetObject(attId, OpenMode.ForRead);
                                    AttributeReference attRef = obj as AttributeReference;
                                    if (attRef != null)
                                    {
                                        if (attRef.Tag == attbName)
                                        {
                                            // Attributes are opened for read and upgraded only
                                            // when their tag matches, so attributes that don't
                                            // match are never opened for write.
                                            attRef.UpgradeOpen();
                                            attRef.TextString = attbValue;
                                            attRef.DowngradeOpen();
                                            count++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }
            return count;
        }
        /// <summary>
        /// Returns null when the file cannot be read. Otherwise it returns one File for each layout
        /// entry, including layouts with no attributed references, whose LayoutBlocks list is then
        /// empty. Every File carries the same Filename.
        /// </summary>
        public static List<File> GetBlockFromFile(string Filename)
        {
            Database curDb = HostApplicationServices.WorkingDatabase;
            // The active document is used only to print the read error on its command line.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = new Database(false, true);
            List<File> docs = new List<File>();
 
            try
            {
                db.ReadDwgFile(Filename, FileShare.ReadWrite, false, "");
                db.CloseInput(true);
                HostApplicationServices.WorkingDatabase = db;
            }
            catch (Exception ex)
            {
                doc.Editor.WriteMessage("\nUnable to open .dwg file : " + ex.StackTrace);
                db.Dispose();
                return null;
            }

            Transaction tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                DBDictionary layoutDict = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                foreach (DBDictionaryEntry item in layoutDict)
                {
                    Layout layout = tr.GetObject(item.Value, OpenMode.ForRead) as Layout;
                    // Each layout's own space record is scanned, so model space and each paper
                    // space layout are listed separately.
                    List<Block> list = GetAttributesInBlock(db, layout.BlockTableRecordId);
                    docs.Add(new File() { Filename = Filename, LayoutBlocks = list, Layout = layout });
                }
                tr.Commit();
            }
            HostApplicationServices.WorkingDatabase = curDb;
            return docs;

        }
        /// <summary>
        /// Lists the references placed directly in btrId that carry at least one attribute, each as
        /// a block name with a tag-to-value map, in the record's own order. Any exception ends the
        /// scan, and the references gathered so far are returned.
        /// </summary>
        private static List< Block> GetAttributesInBlock(Database db, ObjectId btrId)
        {
            List<Block> blocks = new List<Block>();
            Dictionary<string, string> atts = new Dictionary<string, string>();
            try
            {
                Transaction tr = db.TransactionManager.StartTransaction();
                using (tr)
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);
                    int BlockIndex = 0;
                    foreach (ObjectId id in btr)
                    {
                        Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        if (ent != null)
                        {
                            BlockReference blkRef = ent as BlockReference;
                            if (blkRef != null)
                            {
                                BlockTableRecord innerBtr = (BlockTableRecord)tr.GetObject(blkRef.BlockTableRecord, OpenMode.ForRead);
                                BlockIndex++;
                                if (blkRef.AttributeCollection.Count > 0)
                                {
                                    // A fresh map for each reference keeps two references from
                                    // sharing one dictionary.
                                    atts = new Dictionary<string, string>();
                                    foreach (ObjectId attId in blkRef.AttributeCollection)
                                    {
                                        DBObject obj = tr.GetObject(attId, OpenMode.ForRead);
                                        AttributeReference attRef = obj as AttributeReference;
                                        if (attRef != null)
                                        {
                                            // A repeated tag keeps the value of its last
                                            // attribute, so the scan goes on to the next blocks.
                                            atts[attRef.Tag] = attRef.TextString;

                                        }
                                    }
                                    blocks.Add(new Block() { Blockname = innerBtr.Name, Attribute = atts });
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            catch (Exception)
            {
            }
            return blocks;
        }
        /// <summary>
        /// Returns the block's tags in the order its map enumerates them. For a map holding TITLE
        /// and DATE, the result holds those two strings.
        /// </summary>
        public static List< string> GetAttributeTags(Block block)
        {
            List<string> tags = new List<string>();
            foreach (KeyValuePair<string, string> entry in block.Attribute)
            {
                tags.Add( entry.Key);                
            }
            return tags;
        }
    }

}
