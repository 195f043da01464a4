/*
 * Wraps AutoCAD editor prompts on the active document, for text, station numbers and points, and
 * adds a helper that turns two 2D points into an angle. GetStation builds on GetText and calls
 * WriteMessageToAcad between attempts until the input parses or the prompt is cancelled. Each
 * method looks up the active document itself, so nothing is kept between calls except the
 * line-break constant.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Text;


namespace PointRotate
{
    public static class AcadUtils
    {
        private const string _CRLF = "\r\n";

        /// <summary>
        /// Returns true only when the prompt ends with OK; any other status leaves str empty, so
        /// callers can rely on the return value alone.
        /// </summary>
        public static bool GetText(string promptMessage, out string str)
        {
            bool blnEnteredValue = false;

            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            var res = ed.GetString(promptMessage);
            if (res.Status == PromptStatus.OK)
            {
                str = res.StringResult ?? string.Empty;
                blnEnteredValue = true;
            }
            else
            {
                str = string.Empty;
            }

            db = null;
            doc = null;

            return blnEnteredValue;
        }

        public static bool GetStation(string promptMessage, string tryAgainMessage, out double sta)
        {
            double result = double.NaN;
            string input = string.Empty;
            bool blnNumberRead = false;

            // The loop ends on a parsed number or on a prompt that is not OK. On a cancel, sta is
            // NaN if nothing was tried, or 0 after a failed parse.
            while (GetText(promptMessage, out input))
            {
                // Station notation is flattened before parsing, e.g. "12+34.5" becomes "1234.5"
                // and reads as 1234.5.
                input = input.Replace("+", string.Empty).Replace(" ", string.Empty);

                if (double.TryParse(input, out result))
                {
                    blnNumberRead = true;
                    break;
                }

                WriteMessageToAcad(tryAgainMessage);
            }

            sta = result;
            return blnNumberRead;
        }

        public static void WriteMessageToAcad(this string msg, Document doc = null)
        {
            doc = doc ?? Application.DocumentManager.MdiActiveDocument;

            doc.Editor.WriteMessage(msg);

            // new line
            if (!msg.EndsWith(_CRLF))
            {
                // Adds a line break only when the message lacks one, so the next message starts on
                // its own line.
                doc.Editor.WriteMessage(_CRLF);
            }                     
        }

        //Ask the user to select a point and return it as a 2dPoint
        internal static Autodesk.AutoCAD.Geometry.Point2d GetPoint(string promptMessage)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;

            var db = doc.Database;
            var ed = doc.Editor;

            PromptPointResult PPR = ed.GetPoint(promptMessage);
            Autodesk.AutoCAD.Geometry.Point2d PStart = new Autodesk.AutoCAD.Geometry.Point2d();
            // A prompt that is not OK returns the default (0,0), the same value as a pick at the
            // origin.
            if (PPR.Status == PromptStatus.OK)
            {
                PStart = new Autodesk.AutoCAD.Geometry.Point2d(PPR.Value.X, PPR.Value.Y);
                return PStart;
            }
            return PStart;
        }

        //calculate the angle between two 2d Points
        public static double GetAngle(Autodesk.AutoCAD.Geometry.Point2d pt1, Autodesk.AutoCAD.Geometry.Point2d pt2)
        {
            // Angle in radians of the vector from pt1 to pt2, measured from the X axis; (0,0) to
            // (0,1) gives π/2.
            Autodesk.AutoCAD.Geometry.Vector2d v = pt1.GetVectorTo(pt2);
            double angle = v.Angle;
            return angle;
        }

        //method for getting all valid Sub classes of a type
        public delegate List<Type> GetValidSubClassesOfTypeDelegate(Type type);


    }
}
