/*
 * Provides Civil 3D COGO point helpers for the active drawing: reporting the elevations or
 * coordinates of picked points, listing point styles and point label styles and looking them up by
 * name, finding the highest point number, and creating new points. The two CreateCogoPoint
 * overloads drive most of the rest. They first gather the style names and compute the next number
 * through LastCogoPointNumber, each in its own short transaction. Then they add the point in a new
 * transaction and apply the named styles through the ObjectId lookups. No fields are shared; every
 * method fetches the active document and Civil document on each call.
 */
using System;
using System.Collections.Generic;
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
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using Exception = System.Exception;

namespace PointMeasurePolyline
{
    class clsCogoPoint
    {
        /// <summary>
        /// Get Cogo Points from the model and assign to a collection of points.
        /// </summary>
        public static void GetCogoPoints()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            Entity entity;
            var cogoPoints = CivilApplication.ActiveDocument.CogoPoints;

            // Only entities whose DXF type name is AECC_COGO_POINT can be selected, so the cast
            // below is expected to yield a CogoPoint for each selected id.
            var filterList = new[]
            {
                new TypedValue((int) DxfCode.Start, "AECC_COGO_POINT")
            };

            var selectionFilter = new SelectionFilter(filterList);
            var selectionOpts = new PromptSelectionOptions {MessageForAdding = "\nSelect Cogo-Points: "};

            var selectionSetResult = ed.GetSelection(selectionOpts, selectionFilter);
            SelectionSet selectionSet = null;

            using (var tr = doc.TransactionManager.StartTransaction())
            {
                // Only an OK status reads the selection; any other status prints nothing, but the
                // transaction is still committed.
                switch (selectionSetResult.Status)
                {
                    case PromptStatus.OK:
                        selectionSet = selectionSetResult.Value;

                        for (var i = 0; i < selectionSet.Count; i++)
                        {
                            ObjectId objectId = selectionSet[i].ObjectId;
                            var cogoPt = tr.GetObject(objectId, OpenMode.ForRead) as CogoPoint;
                            // One elevation is written per selected point; nothing is collected or
                            // returned to the caller.
                            ed.WriteMessage("Point Elevation: " + cogoPt.Elevation);
                        }
                        break;
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Get a Cogo Point from the model.
        /// </summary>
        /// <returns><see cref="Point3d"/> 3d coordinates</returns>
        public static Point3d GetCogoPoint()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var cogoPt = new Point3d();

            try
            {
                var peOpts = new PromptEntityOptions("\nSelect CogoPoint!");
                // AutoCAD requires a reject message to be set before AddAllowedClass is called,
                // otherwise AddAllowedClass throws.
                peOpts.SetRejectMessage("\n No Object selected");
                // The true argument asks for an exact class match, so only CogoPoint itself is
                // accepted and derived classes are not.
                peOpts.AddAllowedClass(typeof (CogoPoint), true);
                var per = ed.GetEntity(peOpts);
                var id = per.ObjectId;

                using (var tr = doc.TransactionManager.StartTransaction())
                {
                    var pnt = tr.GetObject(id, OpenMode.ForRead) as CogoPoint;

                    // Easting, Northing and Elevation become X, Y and Z of the returned point.
                    cogoPt = new Point3d(pnt.Easting, pnt.Northing, pnt.Elevation);
                    ed.WriteMessage("Point coord.: " + cogoPt);

                    // Returning here disposes the transaction without Commit; the point was only
                    // read.
                    return cogoPt;
                }
            }
            catch (Exception e)
            {
            }
            // Reached only after the empty catch has swallowed an exception, and then the default
            // Point3d (0,0,0) is returned.
            return cogoPt;
        }

        /// <summary>
        /// Creates a collection of named label styles for Cogo Points.
        /// </summary>
        /// <returns><see cref="List{T}"/> 'List of strings' containing Cogo Point named label styles.</returns>
        public static List<string> CogoPointLabelStyle()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            var labelStyleCollection = new List<string>();

            using (var tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.DatabaseServices.Styles.LabelStyleCollection labelStyles =
                    civilDoc.Styles.LabelStyles.PointLabelStyles.LabelStyles;
                // Names are added in the order the label style collection enumerates them; the
                // CreateCogoPoint overloads only test them with Contains.
                foreach (ObjectId objId in labelStyles)
                {
                    var label = tr.GetObject(objId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    labelStyleCollection.Add(label.Name);
                }
                tr.Commit();
            }
            return labelStyleCollection;
        }

        /// <summary>
        /// Finds a Cogo Point label style by its name.
        /// </summary>
        /// <param name="StyleName"></param>
        /// <returns><see cref="ObjectId"/> of the named label style, or ObjectId.Null if it is not defined.</returns>
        public static ObjectId CogoPointLabelStyle(string StyleName)
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.DatabaseServices.Styles.LabelStyleCollection
                    pointLabelStyleColl = civilDoc.Styles.LabelStyles.PointLabelStyles.LabelStyles;
                foreach (ObjectId objId in pointLabelStyleColl)
                {
                    var label = tr.GetObject(objId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    // The == comparison is exact and case sensitive, and the first matching style
                    // wins, so a style spelled with different case is not found.
                    if (label.Name == StyleName)
                    {
                        // Returning inside the loop disposes the transaction without Commit; only
                        // reads were made.
                        return label.ObjectId;
                    }
                }
                tr.Commit();

                // ObjectId.Null tells the caller that no label style has that name.
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Returns the ObjectId of the first point style whose Name equals StyleName exactly, or
        /// ObjectId.Null when none does, using the same scan as the label style lookup.
        /// </summary>
        public static ObjectId CogoPointStyle(string StyleName)
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.DatabaseServices.Styles.PointStyleCollection pointStyleCollection = civilDoc.Styles.PointStyles;
                foreach (ObjectId styleId in pointStyleCollection)
                {
                    var pointStyle = tr.GetObject(styleId, OpenMode.ForRead) as PointStyle;
                    if (pointStyle.Name == StyleName)
                    {
                        return pointStyle.ObjectId;
                    }
                }
                tr.Commit();
                return ObjectId.Null;
            }
        }
        
                /// <summary>
                /// Lists the names of all point styles in enumeration order, for the Contains
                /// checks in CreateCogoPoint.
                /// </summary>
                public static List<string> CogoPointStyle()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            var pointStyleNames = new List<string>();

            using (var tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.DatabaseServices.Styles.PointStyleCollection pointStyleCollection = civilDoc.Styles.PointStyles;
                foreach (ObjectId styleId in pointStyleCollection)
                {
                    var pointStyle = tr.GetObject(styleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.PointStyle;
                    pointStyleNames.Add(pointStyle.Name);
                }
                tr.Commit();
            }

            return pointStyleNames;
        }

        /// <summary>
        /// Adds a COGO point at pt and names it with the next number. It then sets its description,
        /// elevation, always-visible leader and label rotation, and applies the point style and the
        /// label style when each exists in the drawing.
        /// </summary>
        public static void CreateCogoPoint(Point3d pt, double angle)
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            // Both style name lists are built before the main transaction starts, each inside a
            // transaction of its own.
            var labelStyleColl = CogoPointLabelStyle();
            var pointStyleColl = CogoPointStyle();
            // The new name comes from the highest point number in the collection. For example,
            // if the highest point is number 57, the new point is named 58.
            Int32 nextCogoPointNumber = Convert.ToInt32(LastCogoPointNumber()) + 1;

            // Convert.ToInt32 above throws OverflowException for a number past Int32.MaxValue, and
            // that call runs before this try block.
            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var cogoPointCollection = CivilApplication.ActiveDocument.CogoPoints;
                    // The point is added at pt with an initial description, then reopened ForWrite
                    // in the same transaction so the properties below can be set before Commit.
                    ObjectId cogoPointId = cogoPointCollection.Add(pt, "Interpol höjd", true);

                    var cPoint = tr.GetObject(cogoPointId, OpenMode.ForWrite) as CogoPoint;
                    // The name comes from the number computed before the point was added; the
                    // point's own PointNumber is not read here.
                    cPoint.PointName = String.Format("{0}", nextCogoPointNumber);
                    // RawDescription replaces the description that was passed to Add.
                    cPoint.RawDescription = "Interpol";
                    // Elevation is set again from pt.Z.
                    cPoint.Elevation = pt.Z;
                    cPoint.LeaderVisibility = LeaderVisibilityType.Always;
                    cPoint.LabelRotation = angle;

                    // The name list is checked first, so a missing style gives a message instead
                    // of ObjectId.Null being assigned, and the point keeps its current style.
                    if (labelStyleColl.Contains("Punkt- Höjd_höger") == true)
                    {
                        var idLabelStyle = CogoPointLabelStyle("Punkt- Höjd_höger");
                        cPoint.LabelStyleId = idLabelStyle;
                    }
                    else
                    {
                        ed.WriteMessage("\nLabelstylename: Punkt- 'Höjd_höger' not definition");
                    }

                    if (pointStyleColl.Contains("Ny markpunkt") == true)
                    {
                        var idPointStyle = CogoPointStyle("Ny markpunkt");
                        cPoint.StyleId = idPointStyle;
                    }
                    else
                    {
                        ed.WriteMessage("\nStylename: Punkt- 'Ny markpunkt' not definition");
                    }
                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                // Any exception inside the transaction lands here; the transaction is disposed
                // without Commit, so the added point is not kept.
                ed.WriteMessage("\nCouldn´t create CogoPoint...");
            }
        }

        /// <summary>
        /// Works like the two-argument overload and also places the point's label at pLocation.
        /// </summary>
        public static void CreateCogoPoint(Point3d pt, Point3d pLocation, double angle)
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            var labelStyleColl = CogoPointLabelStyle();
            var pointStyleColl = CogoPointStyle();
            Int32 nextCogoPointNumber = Convert.ToInt32(LastCogoPointNumber()) + 1;

            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var cogoPointCollection = CivilApplication.ActiveDocument.CogoPoints;
                    ObjectId cogoPointId = cogoPointCollection.Add(pt, "Interpol höjd", true);

                    var cPoint = tr.GetObject(cogoPointId, OpenMode.ForWrite) as CogoPoint;
                    cPoint.PointName = String.Format("{0}", nextCogoPointNumber);
                    cPoint.RawDescription = "Interpol";
                    cPoint.Elevation = pt.Z;
                    cPoint.LeaderVisibility = LeaderVisibilityType.Always;
                    cPoint.LabelRotation = angle;
                    // The label is placed at pLocation; the other overload leaves the label
                    // location as it is.
                    cPoint.LabelLocation = pLocation;
                    if (labelStyleColl.Contains("Punkt- Höjd_höger") == true)
                    {
                        var idLabelStyle = CogoPointLabelStyle("Punkt- Höjd_höger");
                        cPoint.LabelStyleId = idLabelStyle;
                    }
                    else
                    {
                        ed.WriteMessage("\nLabelstylename: Punkt- 'Höjd_höger' not definition");
                    }

                    if (pointStyleColl.Contains("Ny markpunkt") == true)
                    {
                        var idPointStyle = CogoPointStyle("Ny markpunkt");
                        cPoint.StyleId = idPointStyle;
                    }
                    else
                    {
                        ed.WriteMessage("\nStylename: Punkt- 'Ny markpunkt' not definition");
                    }
                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                // As in the other overload, a failure rolls back the whole transaction, including
                // the added point.
                ed.WriteMessage("\nCouldn´t create CogoPoint...");
            }
        }

        /// <summary>
        /// Returns the highest PointNumber in the COGO point collection, or 0 if the drawing has
        /// no points or the lookup fails.
        /// </summary>
        public static uint LastCogoPointNumber()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;

            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var cogoPointCollection = CivilApplication.ActiveDocument.CogoPoints;
                    // Count() and Max() are LINQ calls that walk the whole collection, so the
                    // cost grows with the number of points in the drawing.
                    var count = cogoPointCollection.Count();
                    // The count check is needed because LINQ Max on an empty sequence throws
                    // InvalidOperationException.
                    if (count > 0)
                    {
                        // Opens every point ForRead and takes the largest PointNumber, not the
                        // most recently added one; for points numbered 3, 57 and 12 it returns 57.
                        uint cogoPointNumber = cogoPointCollection.Max(id => (tr.GetObject(id, OpenMode.ForRead) as CogoPoint).PointNumber);
                        return cogoPointNumber;
                    }
                    tr.Commit();
                    // An empty collection gives 0, so the first point created is named 1.
                    return 0;
                }
            }
            catch (Exception e)
            {
                // After the message, execution falls through and 0 is returned.
                ed.WriteMessage("\nCouldn´t found last Number...");
            }
            return 0;
        }
    }
}
