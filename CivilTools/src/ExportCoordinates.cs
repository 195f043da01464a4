using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace ExportCoordinates
{
    public class Commands
    {
        /// <summary>
        /// Writes one line per structure of every pipe network to a text file the user names:
        /// network, structure, X, Y, Z of its position.
        /// </summary>
        public void ExportCoordinates()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument cdoc = CivilApplication.ActiveDocument;

            ObjectIdCollection networks = cdoc.GetPipeNetworkIds();
            if (networks.Count == 0)
            {
                ed.WriteMessage("\nNo pipe network found in Drawing!");
                return;
            }

            PromptFileNameResult pr = ed.GetFileNameForSave("\nExport coordinates to file: ");
            if (pr.Status != PromptStatus.OK) return;

            List<string> lines = new List<string>();
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId networkId in networks)
                {
                    Network network = tr.GetObject(networkId, OpenMode.ForRead) as Network;
                    foreach (ObjectId structureId in network.GetStructureIds())
                    {
                        Structure structure = tr.GetObject(structureId, OpenMode.ForRead) as Structure;
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2:F3},{3:F3},{4:F3}",
                            network.Name, structure.Name, structure.Position.X, structure.Position.Y, structure.Position.Z));
                    }
                }
                tr.Commit();
            }

            File.WriteAllLines(pr.StringResult, lines);
            ed.WriteMessage("\n{0} structures exported to {1}", lines.Count, pr.StringResult);
        }
    }
}
