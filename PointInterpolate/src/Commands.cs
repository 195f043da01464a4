using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
 

namespace PointInterpolate
{
    public class Commands
    {
        /// <summary>
        /// Measures the slope between two chosen COGO points, then creates points along that grade
        /// at each picked location until the user cancels.
        /// </summary>
        public void cmdCogoPointInterpolate()
        {
            // Get Document
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            
            bool finish = false;

            //Dim pt
            Point3d pt1 = new Point3d(0, 0, 0);
            Point3d pt2 = new Point3d(0, 0, 0);

            //-Get Point1
            ed.WriteMessage("\n1.Point ");
            pt1 = clsCogoPoint.GetCogoPoint();
            // A point exactly at (0,0,0) is indistinguishable from a cancel and ends the command.
            if (pt1.ToString() == "(0,0,0)") return;

            //-Get Point2
            ed.WriteMessage("\n2.Point ");
            pt2 = clsCogoPoint.GetCogoPoint();
            if (pt2.ToString() == "(0,0,0)") return;

            double distance = Math.Round(clsCalculate.GetDistance(pt1, pt2), 6); //Get distance between two points
            double delthaH = Math.Round(clsCalculate.GetDelthaH(pt1, pt2), 6);//Get height between two points
            // Each value is rounded to 6 decimals on its own; the printed slope is multiplied by
            // 100 to show a percentage, e.g. 0.025 shows as 2.5%.
            double slope = Math.Round(clsCalculate.GetSlope(pt1, pt2), 6);//get the slope

            ed.WriteMessage("\nDistance: {0}m, DeltaH: {1}m, Slope: {2}%", distance, delthaH, 100*slope);

            long cNum = Convert.ToInt64(clsCogoPoint.LastCogoPointNumber());//Last point number

            Point3d pt= new Point3d(0, 0, 0);
            //Interactive mode
            while (true)
            {
                pt= AcadUtils.GetPoint("\nSelect new CogoPoint Position!");

                if (pt.ToString() == "(0,0,0)")
                {
                    ed.WriteMessage("\n Cancel");
                    return;
                }

                // Distance is measured from pt1 in plan; it is negative on the side of pt1 away
                // from pt2, so points there follow the grade the other way.
                double distanceP01 =  Math.Round(clsCalculate.GetDistance(pt1, pt), 6); //Get distance between pt1 and pt.
                if ((pt.X - pt1.X) * (pt2.X - pt1.X) + (pt.Y - pt1.Y) * (pt2.Y - pt1.Y) < 0) distanceP01 = -distanceP01;
                double deltaH = Math.Round(clsCalculate.GetDelthaH(distanceP01, slope), 6);//Get height between pt1 and slope.

                // Z follows the grade from pt1: 10 m from pt1 at slope 0.02 gives pt1.Z + 0.2.
                Point3d newPt = new Point3d(pt.X, pt.Y, pt1.Z + deltaH);



                clsCogoPoint.CreateCogoPoint(newPt);

                if (finish) { break; }
            }  

        }

        public static Point2d pt { get; set; }
    }
}
