/*
 * Marks stations along a 3D polyline at a fixed distance step. One method draws a tick line and a
 * distance label at each station; the other hands each station to clsCogoPoint.CreateCogoPoint.
 * Both use the active document and a single transaction. Stations run from distance 0 in multiples
 * of step. At each station, points are offset along a vector perpendicular to the polyline's first
 * derivative, scaled by a size read from the drawing database.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace PointMeasurePolyline
{
    class clsPolyline
    {
        public static void MeasurePolylineStation(Polyline3d pline,double step )
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;


            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    if (pline != null)
                        ed.WriteMessage("\n{0},{1}", pline.StartPoint.X, pline.StartPoint.Y);

                    double txtsize = db.Textsize;

                    double pLength = pline.Length;
                    int i = 1;
                    // Truncation drops any partial last span: length 105 with step 10 gives nSpan
                    // 10, so stations run from 0 to 100 and the last 5 units get no mark.
                    int nSpan = (int)(pLength / step);


                    Line line = null;
                    DBText text = null;

                    Vector3d vectLine;

                    Vector3d vectLinePerpVector;

                    Point3d StartPoint;
                    Point3d MidPoint;
                    Point3d EndPoint;

                    // Runs nSpan + 1 times so that the start of the polyline, station 0, is marked
                    // as well.
                    for (i = 0; i < nSpan + 1; i++)
                    {
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                        StartPoint = pline.GetPointAtDist(step * i);
                        vectLinePerpVector = pline.GetFirstDerivative(StartPoint).GetPerpendicularVector();

                        // The tick reaches 8 text heights out along the perpendicular, and the
                        // label is anchored at 5, so the text sits over the tick rather than on
                        // the polyline.
                        MidPoint = (StartPoint + vectLinePerpVector * txtsize * 8.0d);

                        EndPoint = (StartPoint + vectLinePerpVector * txtsize * 5.0d);

                        line = new Line(StartPoint, MidPoint);
                        btr.AppendEntity(line);
                        trans.AddNewlyCreatedDBObject(line, true);

                        vectLine = line.GetFirstDerivative(MidPoint).GetPerpendicularVector();

                        text = new DBText();
                        text.Position = EndPoint;
                        // The label is the station distance with two decimals: step 25 at i = 3
                        // gives "75.00".
                        text.TextString = string.Format("{0:f2}", i * step);
                        text.HorizontalMode = TextHorizontalMode.TextCenter;
                        text.VerticalMode = TextVerticalMode.TextBottom;
                        // With centre/bottom alignment, AutoCAD places the text by AlignmentPoint,
                        // so it is set to the same point as Position.
                        text.AlignmentPoint = EndPoint;

                        // Line.Angle plus pi makes the text read along the tick. If the result
                        // falls between pi/2 and 3pi/2, it is turned a further half circle. For
                        // example, angle 0.2 gives 3.34, which is in range and becomes 6.48, the
                        // same direction as 0.2. Angle 2.0 gives 5.14, which stays unchanged.
                        double rot = line.Angle + Math.PI;
                        if (rot > Math.PI / 2 && rot < (Math.PI * 3.0 / 2.0))
                        {
                            rot = rot + Math.PI;
                        }
                        text.Rotation = rot;

                        btr.AppendEntity(text);
                        trans.AddNewlyCreatedDBObject(text, true);
                    }


                }
                catch (Exception ex)
                {
                    ed.WriteMessage("\nCouldn´t mark stations: " + ex.Message);
                }
                // Commit sits after the catch, so ticks and labels added before an exception are
                // kept.
                trans.Commit();
            }
        }

        public static void MeasurePolylineCogoPoint(Polyline3d pline, double step)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;


            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    if (pline != null)
                        ed.WriteMessage("\n{0},{1}", pline.StartPoint.X, pline.StartPoint.Y);

                    // Here the offset unit is the current annotation scale's drawing units, not
                    // the TEXTSIZE value used for station labels.
                    double txtsize = db.Cannoscale.DrawingUnits;

                    double pLength = pline.Length;
                    int i = 1;
                    int nSpan = (int)(pLength / step);


                    Line line = null;
                    DBText text = null;

                    Vector3d vectLine;

                    Vector3d vectLinePerpVector;

                    Point3d StartPoint;
                    Point3d MidPoint;
                    Point3d EndPoint;

                    Point2d pntLine1;
                    Point2d pntLine2;

                    Vector2d vectRotation;

                    double dRotation;
                    for (i = 0; i < nSpan + 1; i++)
                    {
                        StartPoint = pline.GetPointAtDist(step * i);
                        vectLinePerpVector = pline.GetFirstDerivative(StartPoint).GetPerpendicularVector();

                        MidPoint = (StartPoint + vectLinePerpVector * txtsize * 8.0d);

                        // The COGO point label is placed 2 units out, closer than the 5 used for
                        // station text.
                        EndPoint = (StartPoint + vectLinePerpVector * txtsize * 2.0d);

                        pntLine1 = new Point2d(MidPoint.X, MidPoint.Y);
                        pntLine2 = new Point2d(EndPoint.X, EndPoint.Y);

                        // The vector runs from the far point back toward the polyline. If the
                        // perpendicular is +Y, this vector is -Y with angle 3pi/2, and adding pi/2
                        // gives a rotation of 2pi.
                        vectRotation = pntLine1.GetVectorTo(pntLine2);

                        dRotation = vectRotation.Angle;

                        dRotation += (Math.PI / 2.0d);

                        clsCogoPoint.CreateCogoPoint(StartPoint, EndPoint, dRotation);
                    
                    }


                }
                catch (Exception ex)
                {
                    ed.WriteMessage("\nCouldn´t create CogoPoints: " + ex.Message);
                }
                trans.Commit();
            }
        }
    }
}
