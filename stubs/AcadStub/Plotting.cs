// Stand-in for the CAD program's plot engine (Autodesk.AutoCAD.PlottingServices). It stands in
// for a plot device: plotting to a file writes that file, one line per page naming its layout.
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.PlottingServices
{
    public static class PlotFactory
    {
        public static PlotEngine CreatePublishEngine() => new PlotEngine();
    }

    public class PlotInfo
    {
        public ObjectId Layout { get; set; }
        public bool IsValidated { get; internal set; }
    }

    public class PlotInfoValidator
    {
        /// <summary>Checks that the plot info names a layout.</summary>
        public void Validate(PlotInfo info)
        {
            if (!(info.Layout.GetObject(OpenMode.ForRead) is Layout)) throw new Runtime.Exception("eInvalidInput: not a layout");
            info.IsValidated = true;
        }
    }

    public class PlotPageInfo { }

    public class PlotEngine : IDisposable
    {
        private StreamWriter file;
        private int pages;

        public void BeginPlot(object progressDialog, object parameters) { }

        public void BeginDocument(PlotInfo info, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            if (plotToFile) file = new StreamWriter(fileName);
        }

        public void BeginPage(PlotPageInfo pageInfo, PlotInfo info, bool lastPage, object parameters)
        {
            if (!info.IsValidated) throw new Runtime.Exception("eInvalidInput: plot info not validated");
            file?.WriteLine("Page {0}: {1}", ++pages, ((Layout)info.Layout.GetObject(OpenMode.ForRead)).LayoutName);
        }

        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters) { }
        public void EndDocument(object parameters) { file?.Dispose(); file = null; }
        public void EndPlot(object parameters) { }
        public void Dispose() { file?.Dispose(); }
    }
}
