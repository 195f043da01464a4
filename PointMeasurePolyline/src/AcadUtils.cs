/*
 * Wraps editor prompts for the active AutoCAD document: a string prompt, a point prompt, an angle
 * between two 2D points, and a filtered selection of 3D polylines in model space. Each method
 * looks up the active document on its own call, so the helpers share no state and can be called in
 * any order. A prompt that does not end in OK gives false, the default point or an empty
 * collection rather than a separate status.
 */
using System;
using System.Linq;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcDbApp = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Exception = System.Exception;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;

namespace PointMeasurePolyline
{
    class AcadUtils
    {
        /// <summary>
        /// Request for manual input text from the editor.
        /// </summary>
        /// <param name="promptMessage"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool GetText(string promptMessage, out string str)
        {
            // Stays false unless the prompt returns OK, so any cancel or error status is reported
            // as false.
            var retval = false;

            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            var userSelectionResult = ed.GetString(promptMessage);
            if (userSelectionResult.Status == PromptStatus.OK)
            {
                // A null StringResult becomes an empty string, so on success str is never null.
                str = userSelectionResult.StringResult ?? String.Empty;
                retval = true;
            }
            else
            {
                // The out parameter must be assigned on every path; a prompt that is not OK leaves
                // it empty.
                str = string.Empty;
            }

            return retval;
        }

        /// <summary>
        /// Request for manual input of acad points from the editor.
        /// </summary>
        /// <param name="promptMessage"></param>
        /// <returns><see cref="Point2d"/></returns>
        internal static Point2d GetPoint(string promptMessage)
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            var ppr = ed.GetPoint(promptMessage);

            // The default Point2d is (0,0), and callers get it for any status other than OK, the
            // same value as a pick at the origin.
            var point2d = new Point2d();

            if (ppr.Status == PromptStatus.OK)
            {
                // The Z of the picked point is dropped; only X and Y are kept.
                point2d = new Point2d(ppr.Value.X, ppr.Value.Y);
                return point2d;
            }

            return point2d;
        }

        /// <summary>
        /// Calculates the angle between two points.
        /// </summary>
        /// <param name="pt1">First point/line.</param>
        /// <param name="pt2">Second point/line.</param>
        /// <returns><see cref="double"/> Angle between the points.</returns>
        public static double GetAngle(Point2d pt1, Point2d pt2)
        {
            // Vector2d.Angle is measured counterclockwise from the positive X axis in radians, in
            // the range 0 to 2π. For example, pt1 (0,0) and pt2 (0,1) give π/2, and swapping them
            // gives 3π/2.
            Vector2d vector = pt1.GetVectorTo(pt2);
            double angle = vector.Angle;
            return angle;
        }

        /// <summary>
        /// Filters for Polyline 3d objects only.
        /// </summary>
        /// <param name="promptMessage"></param>
        /// <returns><see cref="ObjectIdCollection"/>Selection set contain only 3d polyline.</returns>
        public static ObjectIdCollection Get3dPolyline(
            string promptMessage)
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var ed = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            SelectionSet selectionSet = null;
            ObjectIdCollection objectIdCollection = null;

            // Admits only POLYLINE entities whose group 70 flags have the 8 bit set, since the "&"
            // operator applies a bitwise AND to the pair after it, and whose group 410 layout is
            // Model. That lets 3D polylines through and rejects polylines without that bit and
            // objects in paper space.
            var filterList = new[]
            {
                new TypedValue((int) DxfCode.Start, "POLYLINE"),
                new TypedValue((int) DxfCode.Operator, "&"),
                new TypedValue((int) DxfCode.PolylineFlag, 8),
                new TypedValue((int) DxfCode.LayoutName, "Model")
            };
            var selectionFilter = new SelectionFilter(filterList);
            var selectionOpts = new PromptSelectionOptions{MessageForAdding = promptMessage};

            var selectionSetResult = ed.GetSelection(selectionOpts, selectionFilter);
            // Value is null when the prompt is cancelled or nothing matches, and the null check
            // below turns that into an empty collection.
            selectionSet = selectionSetResult.Value;

            // The transaction only opens objects for reading and is disposed without Commit.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                objectIdCollection = new ObjectIdCollection();

                if (selectionSet != null)
                {
                    foreach (SelectedObject o in selectionSet)
                    {
                        if (o != null)
                        {
                            // Opening each id checks that it resolves to an Entity before it is
                            // added; ids that fail the cast are skipped.
                            var ent = tr.GetObject(o.ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                            if (ent != null)
                            {
                                objectIdCollection.Add(ent.ObjectId);
                            }
                        }
                    }
                }
            }
            return objectIdCollection;
        }
    }
}
