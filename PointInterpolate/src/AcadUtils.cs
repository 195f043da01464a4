using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace PointInterpolate
{
    /// <summary>
    /// Static helpers for prompting and messaging on the active document's editor; each call looks
    /// up the current MdiActiveDocument rather than holding one.
    /// </summary>
    public static class AcadUtils
    {
        // class member variables
        private const string _CRLF = "\r\n";

        public static Boolean GetText(String promptMessage, out String str)
        {
            // assume failure
            Boolean ret = false;

            // get needed variables
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // prompt user for input
            PromptResult pr = ed.GetString(promptMessage);
            // Any status other than OK, such as Cancel or None, counts as failure and leaves the
            // string empty.
            if (pr.Status == PromptStatus.OK)
            {
                // Falls back to an empty string so callers never receive null when the result is
                // reported as success.
                str = pr.StringResult ?? String.Empty;
                ret = true;
            }
            else
            {
                str = String.Empty;
            }

            // return function result
            return ret;
        } // GetText


        /// <summary>
        /// Re-prompts until the text parses as a double or the user cancels; returns false with sta
        /// set to NaN on cancel.
        /// </summary>
        public static Boolean GetStation(String promptMessage, String tryAgainMessage, out Double sta)
        {
            // local variable
            Double outSta = Double.NaN;
            String tempStr = String.Empty;
            Boolean done = false;

            // loop until given any string or cancelled entirely
            while (AcadUtils.GetText(promptMessage, out tempStr))
            {
                // remove plus (+) sign, if present
                tempStr = tempStr.Replace("+", String.Empty).Replace(" ", String.Empty);

                // check if a double value can be successfully derived from the temp string
                if (Double.TryParse(tempStr, out outSta))
                {
                    // Only a successful parse sets done, so a cancelled prompt never reports a
                    // value.
                    done = true;
                    break;
                }

                // indicate mistake
                AcadUtils.WriteMessageToAcad(tryAgainMessage);
            }

            // set function output to local variable value
            sta = outSta;

            // assure return value
            return done;
        } // GetStation



        /// <summary>
        /// Extension method, so it can be called as "text".WriteMessageToAcad(); without a document
        /// it writes to the active one.
        /// </summary>
        public static void WriteMessageToAcad(this string msg, Autodesk.AutoCAD.ApplicationServices.Document doc = null)
        {
            // ensure a document object
            doc = doc ?? Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // display given indexError message
            doc.Editor.WriteMessage(msg);

            // forcefully add carriage return at end, if not given already
            if (!msg.EndsWith(_CRLF))
            {
                // Appends CRLF only when missing, so a message already ending in it does not
                // produce a blank line.
                doc.Editor.WriteMessage(_CRLF);
            }
        } // WriteMessageToAcad

        internal static Point3d GetPoint(string promptMessage)
        {
            // get needed variables
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // prompt user for selection
            PromptPointResult pr = ed.GetPoint(promptMessage);
            // A cancelled pick returns the origin (0,0,0), which callers treat as the cancel
            // signal; a real pick at the origin looks the same.
            Point3d result = new Point3d();
            if (pr.Status == PromptStatus.OK)
            {
                result = pr.Value;

                return result;
            }
            return result;
        }

        public delegate List<Type> GetValidSubClassesOfTypeDelegate(Type type);
    }
}
