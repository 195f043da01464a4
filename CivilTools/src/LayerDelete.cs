using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace LayerDelete
{
    public class Commands
    {
        /// <summary>
        /// Deletes the layer the user names together with every entity on it. Layer "0" and the
        /// current layer are kept.
        /// </summary>
        public void RemoveLayer()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptResult pr = ed.GetString("\nName of the layer to delete: ");
            if (pr.Status != PromptStatus.OK) return;
            string layerName = pr.StringResult;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!lt.Has(layerName))
                {
                    ed.WriteMessage("\nLayer {0} not found!", layerName);
                    return;
                }
                ObjectId layerId = lt[layerName];
                if (layerName == "0" || layerId == db.Clayer)
                {
                    ed.WriteMessage("\nLayer {0} is layer 0 or the current layer and can't be deleted!", layerName);
                    return;
                }

                int count = 0;
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in btr)
                    {
                        Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        if (ent != null && string.Equals(ent.Layer, layerName, StringComparison.OrdinalIgnoreCase))
                        {
                            ent.UpgradeOpen();
                            ent.Erase();
                            count++;
                        }
                    }
                }
                tr.GetObject(layerId, OpenMode.ForWrite).Erase();
                tr.Commit();
                ed.WriteMessage("\nLayer {0} deleted with {1} entities.", layerName, count);
            }
        }
    }
}
