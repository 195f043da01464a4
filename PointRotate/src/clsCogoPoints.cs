using System.Collections.Generic;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;

namespace PointRotate
{
    class clsCogoPoints
    {
        //Select all cogo points and return them as a list
        public static List<CogoPoint> GetCogoPoints()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument cdoc = CivilApplication.ActiveDocument;

            List<CogoPoint> cpts_list = new List<CogoPoint>();

            // The selection filter keeps only entities whose DXF type is a Civil 3D COGO point, so
            // the cast below is expected to find CogoPoint objects.
            TypedValue[] tvs = new TypedValue[1] 
            { 
            new TypedValue((int)DxfCode.Start, "AECC_COGO_POINT") 
            }; //Filter for AECC_COGO_POINT as a DXF Code

            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nSelect Cogo-Points: ";
            PromptSelectionResult psr = ed.GetSelection(pso, sf);
            SelectionSet AllCpts = null;
            using (Transaction Trans = doc.TransactionManager.StartTransaction())
            {

                // When the selection is cancelled or empty, the transaction still commits and the
                // method returns an empty list.
                if (psr.Status == PromptStatus.OK)
                {
                    AllCpts = psr.Value;

                    for (int i = 0; i < AllCpts.Count; i++)
                    {
                        ObjectId ObjId = AllCpts[i].ObjectId;
                        CogoPoint Cogo = ObjId.GetObject(OpenMode.ForRead) as CogoPoint;
                        cpts_list.Add(Cogo);
                    }
                }
                Trans.Commit();
                return cpts_list; //return the list
            }
        }
        //change the point rotation
        public static void RotateCogoPoints(CogoPoint Cogo, double Angle)
        {
            // Sets the label's rotation only; the point's position and its other properties stay
            // as they are. The point was read in a transaction that has ended, so it is opened
            // again for write in one of its own.
            using (Transaction Trans = Cogo.Database.TransactionManager.StartTransaction())
            {
                CogoPoint CogoForWrite = Trans.GetObject(Cogo.ObjectId, OpenMode.ForWrite) as CogoPoint;
                CogoForWrite.LabelRotation = Angle;
                Trans.Commit();
            }
        }
    }
}
