/*
 * Static helpers that work on the active Civil 3D drawing. Two of them read surface styles or TIN
 * surfaces into lists of Container sorted by Name, and the third assigns a style, looked up by
 * name, to TIN surfaces with a given name. Each method fetches the active document, its editor and
 * the CivilDocument, and opens its own transaction, so calls share no state and can be made in any
 * order. An empty drawing or a caught exception produces an editor message and a null or false
 * result instead of a thrown error.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Collections.Generic;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Surface.SurfaceStylesUts
{
    public class SurfaceStylesUts
    {
        /// <summary>
        /// Returns Container entries holding each style's name and ObjectId. It returns null, not
        /// an empty list, when the drawing has no styles or reading fails, so callers must check
        /// for null.
        /// </summary>
        public static List<Container> ReadTinStyles()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            List<Container> listStyleNames = null;
            try
            {
                if (civilDoc.Styles.SurfaceStyles.Count == 0)
                {
                    ed.WriteMessage("No SurfaceStyles found in Drawing!");
                    return null;
                }

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // The list is still null at this point, so a new one is always created.
                    if (listStyleNames == null)
                        listStyleNames = new List<Container>();
                    foreach (ObjectId o in civilDoc.Styles.SurfaceStyles)
                    {
                        // If the object is not a SurfaceStyle, the cast gives null and reading its
                        // Name throws; the catch then makes the whole method return null.
                        SurfaceStyle myTinStyle = o.GetObject(OpenMode.ForRead) as SurfaceStyle;
                        listStyleNames.Add(new Container() { Name = myTinStyle.Name, Id = myTinStyle.Id });
                    }

                    // Sorts by Name with the default string comparison, for example "Slope",
                    // "Contours" becomes "Contours", "Slope"; OrderBy is stable, so equal names
                    // keep their collection order.
                    IEnumerable<Container> sortEnum = from f in listStyleNames orderby f.Name select f;
                    listStyleNames = sortEnum.ToList();

                    // The transaction only read objects, so committing it ends it without changes.
                    tr.Commit();

                    return listStyleNames;
                }
            }
            catch (System.Exception)
            {
                ed.WriteMessage("\nError in ReadTinStyles!");
                return null;
            }
        }

        /// <summary>
        /// Unlike ReadTinStyles, each entry here gets only a Name; its Id is left at the default
        /// value.
        /// </summary>
        public static List<Container> ReadTinSurface()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            List<Container> listSurfaceNames = null;
            try
            {
                // GetSurfaceIds returns every surface type, which is why the loop below filters
                // for TinSurface.
                ObjectIdCollection surfaceIds = civilDoc.GetSurfaceIds();

                if (surfaceIds.Count == 0)
                {
                    ed.WriteMessage("No surfaces found in Drawing!");
                    return null;
                }

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    if (listSurfaceNames == null)
                        listSurfaceNames = new List<Container>();
                    for (int i = 0; i < surfaceIds.Count; i++)
                    {
                        // An object that is not a TinSurface gives null here and is skipped.
                        TinSurface mySurface = surfaceIds[i].GetObject(OpenMode.ForRead) as TinSurface;
                        if (mySurface == null) continue;
                        if (mySurface.Name != null)
                        {
                            listSurfaceNames.Add(new Container() { Name = mySurface.Name});
                        }
                        else ed.WriteMessage("\n " + mySurface.Name + " not okay.");
                    }

                    // Uses the same name sort as ReadTinStyles.
                    IEnumerable<Container> sortEnum = from f in listSurfaceNames orderby f.Name select f;
                    listSurfaceNames = sortEnum.ToList();

                    tr.Commit();

                    return listSurfaceNames;
                }
            }
            catch (System.Exception)
            {
                ed.WriteMessage("\nError in ReadTinSurface");
                return null;
            }
        }

        /// <summary>
        /// Gives every TinSurface whose name equals SurfName the style StyleName, changing all
        /// matches if names repeat; returns true once the change is committed.
        /// </summary>
        public static bool SetTinStyle(string SurfName, string StyleName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            // The style lookup sits outside the try, so any exception it raises reaches the caller
            // rather than the catch below.
            ObjectId styleId = civilDoc.Styles.SurfaceStyles[StyleName];

            try
            {
                ObjectIdCollection surfaceIds = civilDoc.GetSurfaceIds();

                if (surfaceIds.Count == 0)
                {
                    ed.WriteMessage("No surfaces found in Drawing!");
                    return false;
                }

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // The loop does not stop at the first match, so every surface with the same
                    // name is restyled.
                    foreach (ObjectId o in surfaceIds)
                    {
                        TinSurface mySurface = o.GetObject(OpenMode.ForRead) as TinSurface;

                        if (mySurface != null && SurfName == mySurface.Name)
                        {
                            SurfaceStyle mySurfaceStyle = styleId.GetObject(OpenMode.ForWrite) as SurfaceStyle;
                            // The surface was opened ForRead, so it must be upgraded to write mode
                            // before StyleId can be set.
                            mySurface.UpgradeOpen();
                            mySurface.StyleId = styleId;
                        }
                    }

                    tr.Commit();
                    // Returns true even when no surface matched SurfName, so true only means the
                    // transaction committed.
                    return true;
                }
            }
            catch (System.Exception)
            {
                ed.WriteMessage("\nError in SetTinStyle!");
            }

            // Returns false when the drawing has no surfaces or the try block fails.
            return false;
        }
    }
}
