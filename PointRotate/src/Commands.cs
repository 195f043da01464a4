using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace PointRotate
{
    public class Commands
    {
        //command for rotating cogo points
        public void cmdRotateCogoPoints()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            //get all cogo points
            List<CogoPoint> cpts = clsCogoPoints.GetCogoPoints();
            //check if cogo points exist
            if (cpts.Count > 0)
            {
                Point2d Start = AcadUtils.GetPoint("\nSelect first point!");
                //check if there is an existing center
                if (Start.ToString() != "(0,0)")
                {
                    Point2d Ziel = AcadUtils.GetPoint("\nSelect second point!");
                    //check if there is an existing angle around which should be rotated
                    if (Ziel.ToString() != "(0,0)")
                    {
                        // Every selected point gets the same angle: the direction from the first
                        // pick to the second.
                        double angle = AcadUtils.GetAngle(Start, Ziel);
                        foreach (CogoPoint item in cpts)
                        {
                            clsCogoPoints.RotateCogoPoints(item, angle);
                        }
                    }
                } 
            }
        }


    }
}
