using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.PlottingServices;

namespace MPlot
{
    public class cCommands
    {
        /// <summary>
        /// Plots every paper-space layout, in tab order, one page each, into one plot file the
        /// user names.
        /// </summary>
        public void Start()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary layoutDict = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                List<Layout> layouts = new List<Layout>();
                foreach (DBDictionaryEntry item in layoutDict)
                {
                    Layout layout = tr.GetObject(item.Value, OpenMode.ForRead) as Layout;
                    if (!layout.ModelType) layouts.Add(layout);
                }
                if (layouts.Count == 0)
                {
                    ed.WriteMessage("\nNo paper-space layout found in Drawing!");
                    return;
                }
                layouts = layouts.OrderBy(l => l.TabOrder).ToList();

                PromptFileNameResult pr = ed.GetFileNameForSave("\nPlot file name: ");
                if (pr.Status != PromptStatus.OK) return;

                using (PlotEngine pe = PlotFactory.CreatePublishEngine())
                {
                    pe.BeginPlot(null, null);
                    for (int i = 0; i < layouts.Count; i++)
                    {
                        PlotInfo pi = new PlotInfo { Layout = layouts[i].ObjectId };
                        new PlotInfoValidator().Validate(pi);
                        if (i == 0) pe.BeginDocument(pi, doc.Name, null, 1, true, pr.StringResult);
                        pe.BeginPage(new PlotPageInfo(), pi, i == layouts.Count - 1, null);
                        pe.BeginGenerateGraphics(null);
                        pe.EndGenerateGraphics(null);
                        pe.EndPage(null);
                    }
                    pe.EndDocument(null);
                    pe.EndPlot(null);
                }
                tr.Commit();
                ed.WriteMessage("\n{0} layouts plotted to {1}", layouts.Count, pr.StringResult);
            }
        }
    }
}
