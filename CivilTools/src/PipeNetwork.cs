using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace PipeNetwork
{
    public class Commands
    {
        /// <summary>
        /// Writes one line per pipe of every pipe network on the command line: network, pipe,
        /// start and end point, length, slope and inner diameter.
        /// </summary>
        public void CmdGetAllPipeEntities()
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

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId networkId in networks)
                {
                    Network network = tr.GetObject(networkId, OpenMode.ForRead) as Network;
                    foreach (ObjectId pipeId in network.GetPipeIds())
                    {
                        Pipe pipe = tr.GetObject(pipeId, OpenMode.ForRead) as Pipe;
                        ed.WriteMessage("\nNetwork: {0}, Pipe: {1}, Start: {2}, End: {3}, Length: {4:F3}m, Slope: {5:F2}%, Inner diameter: {6:F3}m",
                            network.Name, pipe.Name, pipe.StartPoint, pipe.EndPoint, pipe.Length3D, 100 * pipe.Slope, pipe.InnerDiameterOrWidth);
                    }
                }
                tr.Commit();
            }
        }
    }
}
