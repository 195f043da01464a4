/*
 * Works with Civil 3D COGO points in the active drawing: it prompts the user to pick them and read
 * their coordinates, looks up point and label styles by name, and adds new points. Each method
 * fetches the active document itself and opens its own transaction, so calls can be made in any
 * order, and the style lookups can run inside another method's open transaction. CreateCogoPoint
 * with a coordinate ties these together: it gathers the style name lists, adds the point, names it
 * from LastCogoPointNumber and assigns styles only when the wanted names exist. Failures in the
 * coordinate pick, point creation and number lookup are caught and end in a default value or a
 * message.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

//Civil 3D-Reference
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using System;
using System.Collections.Generic;
using System.Linq;


namespace PointInterpolate
{
    class clsCogoPoint
    {
        public clsCogoPoint()
        {

        }

        /// <summary>
        /// Lists the elevation of each COGO point in a user selection; a cancelled or failed prompt
        /// returns at once, without opening a transaction.
        /// </summary>
        public static void GetCogoPoints()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            CogoPointCollection icogoCol = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;


            // Filtering on the DXF entity type name keeps the selection set to COGO point objects,
            // so the cast below expects a CogoPoint.
            TypedValue[] filList = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "AECC_COGO_POINT") };

            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nSelect Cogo-Points: ";
            PromptSelectionResult res = ed.GetSelection(opts, filter);
            SelectionSet sSet = null;

            // If the prompt status is OK, objects were selected
            if (res.Status != PromptStatus.OK) { return; }
            {
                sSet = res.Value;
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < sSet.Count; i++) //sSet for all selected items
                    {
                        ObjectId oneCogoPointId = sSet[i].ObjectId;
                        CogoPoint Cogopoint = oneCogoPointId.GetObject(OpenMode.ForRead) as CogoPoint;
                        // Each id is opened read-only and nothing is changed, so the commit only
                        // closes the transaction.
                        ed.WriteMessage($"Point Elevation: {Cogopoint.Elevation}");
                        
                    }
                    tr.Commit();
                }
            }      
        }
        /// <summary>
        /// Returns the picked point as (Easting, Northing, Elevation); when anything in the pick or
        /// the read throws, the catch falls through and the origin is returned, and callers test
        /// for that origin.
        /// </summary>
        public static Point3d GetCogoPoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            Point3d coord = new Point3d();
            
            try
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect CogoPoint!");
                // Restrict the prompt to CogoPoints
                peo.SetRejectMessage("\n No Object selected");
                // With exact match set to true, only the CogoPoint class itself is accepted; other
                // picks are rejected with the message above.
                peo.AddAllowedClass(typeof(CogoPoint), true);
                PromptEntityResult per = ed.GetEntity(peo);
                ObjectId ofId = per.ObjectId;
                using (Transaction tr = doc.TransactionManager.StartTransaction()) 
                {
                    CogoPoint cPoint = tr.GetObject(ofId, OpenMode.ForRead) as CogoPoint;
                    coord = new Point3d(cPoint.Easting, cPoint.Northing, cPoint.Elevation);
                    ed.WriteMessage("Point coord.: " + coord.ToString());
                    return coord;
                }
            }
            catch (Exception ex)
            {

            }
            return coord;
        }

        /// <summary>
        /// Collects the names of all point label styles in the drawing, in collection order; the
        /// list is used for Contains checks before a style is looked up by name.
        /// </summary>
        public static List<string> CogoPointLabelStyle()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            
            List<string> labelStyles = new List<string>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var labelStyleCol = cDoc.Styles.LabelStyles.PointLabelStyles.LabelStyles;
                foreach (var item in labelStyleCol)
                {
                    var labelStyle = tr.GetObject(item, OpenMode.ForRead) as LabelStyle;
                    labelStyles.Add(labelStyle.Name);
                }
                tr.Commit();
                return labelStyles;
            }

        }


        /// <summary>
        /// Returns the id of the first point label style whose name matches exactly (case-sensitive
        /// ==), or ObjectId.Null if none does; the early return leaves the read-only transaction
        /// uncommitted, which discards nothing.
        /// </summary>
        public static ObjectId CogoPointLabelStyle(string StyleName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var labelStyleCol = cDoc.Styles.LabelStyles.PointLabelStyles.LabelStyles;
                foreach (var item in labelStyleCol)
                {
                    var labelStyle = tr.GetObject(item, OpenMode.ForRead) as LabelStyle;
                    if (labelStyle.Name == StyleName)
                    {
                        return labelStyle.ObjectId;
                    }
                }
                tr.Commit();
                return ObjectId.Null;
            }

        }

        /// <summary>
        /// Same search as the label style lookup, over point styles: first exact name match, else
        /// ObjectId.Null.
        /// </summary>
        public static ObjectId CogoPointStyle(string StyleName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pointStyleCol = cDoc.Styles.PointStyles;
                foreach (var item in pointStyleCol)
                {
                    var pointStyle = tr.GetObject(item, OpenMode.ForRead) as PointStyle;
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
        /// Names of all point styles, used by CreateCogoPoint(Point3d) to test whether a style
        /// exists before assigning it.
        /// </summary>
        public static List<string> CogoPointStyle()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            List<string> Styles = new List<string>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pointStyleCol = cDoc.Styles.PointStyles;
                foreach (var item in pointStyleCol)
                {
                    var pointStyle = tr.GetObject(item, OpenMode.ForRead) as PointStyle;
                    Styles.Add(pointStyle.Name);
                }
                tr.Commit();
                return Styles;
            }

        }

        /// <summary>
        /// Interactive create Cogopoint
        /// </summary>
        public static void CreateCogoPoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CivilDocument cDoc = CivilApplication.ActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // Counter for point names; it only grows, so the loop below ends only when the point
            // prompt does not return OK.
            int i = 0;


            CogoPointCollection icogoCol = CivilApplication.ActiveDocument.CogoPoints;
            while (i >= 0)
            {
                PromptPointOptions pPtOpt = new PromptPointOptions("\nSelect the location to Create a COGO Point :");
                PromptPointResult pPtRes = ed.GetPoint(pPtOpt);
                if (pPtRes.Status != PromptStatus.OK) return;
                Point3d pt3d = pPtRes.Value;
                // Each point gets its own transaction, so points picked before a cancel stay
                // committed.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ObjectId pId = icogoCol.Add(pt3d, "Interpol höjd", true);
                    CogoPoint cogoP3d = pId.GetObject(OpenMode.ForWrite) as CogoPoint;
                    // Names follow the counter from zero: the first pick is named 0, the next 1,
                    // and so on.
                    cogoP3d.PointName = string.Format("{0}", i++);
                    cogoP3d.RawDescription = "This is Survey Base Point";
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Create Cogopoint by coordinate
        /// </summary>
        public static void CreateCogoPoint(Point3d pt)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CivilDocument cDoc = CivilApplication.ActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // Both style name lists are read up front in their own transactions, before the point
            // transaction starts.
            List<string> CogoPointLabelStyleList = CogoPointLabelStyle();
            List<string> CogoPointStyleList = CogoPointStyle();

            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CogoPointCollection icogoCol = CivilApplication.ActiveDocument.CogoPoints;
                    // If anything below throws, the catch skips Commit, so disposing the
                    // transaction discards the added point as well.
                    ObjectId pId = icogoCol.Add(pt, "Interpol höjd", true);
                    CogoPoint cogoP3d = pId.GetObject(OpenMode.ForWrite) as CogoPoint;
                    // The name reuses the number of the last point in the collection.
                    long n = Convert.ToInt64(LastCogoPointNumber());
                    cogoP3d.PointName = $"{n}";
                    cogoP3d.RawDescription = $"Interpol";
                    // Elevation is taken from pt.Z, the interpolated height the command computed.
                    cogoP3d.Elevation =pt.Z;
                    cogoP3d.LeaderVisibility = Autodesk.Civil.LeaderVisibilityType.ShowIfLabeled;
                    
                    // Style assignment is optional: when a named style is missing, a message is
                    // written and the point keeps the styles it was created with.
                    if (CogoPointLabelStyleList.Contains("Punkt- Höjd_höger"))
                    {
                        ObjectId labelId = CogoPointLabelStyle("Punkt- Höjd_höger");
                        cogoP3d.LabelStyleId = labelId;
                    }
                    else { ed.WriteMessage($"\nLabelstylename: Punkt- 'Höjd_höger' not definition"); }

                    if (CogoPointStyleList.Contains("Ny markpunkt"))
                    {
                        ObjectId pointStyleId = CogoPointStyle("Ny markpunkt");
                        cogoP3d.StyleId = pointStyleId;
                    }
                    else { ed.WriteMessage($"\nStylename: Punkt- 'Ny markpunkt' not definition"); }
                    tr.Commit();

                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage("\nCouldn´t create interpolation...");
            }           
        }

        /// <summary>
        /// Returns the PointNumber of the last id in the collection's enumeration order, or 0 when
        /// the collection is empty or the lookup throws, so callers cannot tell an empty drawing
        /// from a failure.
        /// </summary>
        public static uint LastCogoPointNumber()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CivilDocument cDoc = CivilApplication.ActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CogoPointCollection icogoCol = CivilApplication.ActiveDocument.CogoPoints;
                    // Count and Last are LINQ calls over the collection's ids, so Last walks the
                    // whole sequence; the count check keeps Last from throwing on an empty
                    // collection.
                    int count = icogoCol.Count();
                    if (count > 0) 
                    {
                        CogoPoint Copoint = tr.GetObject(icogoCol.Last(), OpenMode.ForRead) as CogoPoint;
                        // The point number, not the name, is returned; CreateCogoPoint(Point3d)
                        // turns it into the new point's name.
                        uint cNum = Copoint.PointNumber;
                        return cNum;
                    }
                    tr.Commit();
                    return 0;

                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage("\nCouldn´t found last Number...");
            }
            return 0;
        }
    }
}
