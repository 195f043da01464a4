/*
 * Registers the xPointMeasPoly command, which prompts for 3D polylines in model space through
 * AcadUtils.Get3dPolyline and hands each selected one to clsPolyline.MeasurePolylineCogoPoint.
 */
using System;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcDbApp = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using RuntimeEx = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Publishing;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;


namespace PointMeasurePolyline
{
    public class Commands
    {
        [CommandMethod("xPointMeasPoly")]
        public void cmdPointMeasurePolyline()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;

            var polyLines = AcadUtils.Get3dPolyline("\nSelect 3dPolylines!");
            // Each polyline gets its own transaction, so the work for one is committed before the
            // next is opened; an empty selection skips the loop entirely.
            for (int i = 0; i < polyLines.Count; i++)
            {
                ObjectId polyId = polyLines[i];
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The selection filter only admits 3D polylines, so this cast is expected to
                    // yield a Polyline3d.
                    var pl = tr.GetObject(polyId, OpenMode.ForRead) as Polyline3d;
                    // The polyline is used before Commit, while the transaction still holds it
                    // open; 10.0 is the spacing between points along the polyline.
                    clsPolyline.MeasurePolylineCogoPoint(pl, 10.0d);
                    // Committing ends the transaction and keeps whatever was changed through it;
                    // disposing without Commit would discard those changes.
                    tr.Commit();
                }
            }
        }
    }
}
