using System;
using System.Globalization;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace ImportTxt
{
    public class cCommands
    {
        /// <summary>
        /// Makes a COGO point of each line "point name, easting, northing, elevation, description"
        /// of a text file; a line that doesn't parse is reported and skipped.
        /// </summary>
        public void ImportTxt()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cdoc = CivilApplication.ActiveDocument;

            PromptFileNameResult pr = ed.GetFileNameForOpen("\nCoordinate file to import: ");
            if (pr.Status != PromptStatus.OK) return;

            string[] lines = File.ReadAllLines(pr.StringResult);
            int count = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Trim().Length == 0) continue;
                    string[] fields = lines[i].Split(new[] { ',' }, 5);
                    double easting = 0, northing = 0, elevation = 0;
                    if (fields.Length < 5
                        || !double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out easting)
                        || !double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out northing)
                        || !double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out elevation))
                    {
                        ed.WriteMessage("\nLine {0} skipped: {1}", i + 1, lines[i]);
                        continue;
                    }
                    ObjectId pointId = cdoc.CogoPoints.Add(new Point3d(easting, northing, elevation), fields[4].Trim(), true);
                    CogoPoint point = tr.GetObject(pointId, OpenMode.ForWrite) as CogoPoint;
                    point.PointName = fields[0].Trim();
                    count++;
                }
                tr.Commit();
            }
            ed.WriteMessage("\n{0} points imported.", count);
        }
    }
}
