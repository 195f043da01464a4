using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Xunit;

public class CivilToolsTests
{
    /// <summary>
    /// P1 runs from S1 to S2, and its end points equal their positions. Every item points at
    /// network 40 through NetworkId.
    /// </summary>
    static readonly string[] Network =
    {
        "40\tNetwork\tName=VA", "41\tStructure\tName=S1\tNetworkId=40\tPosition=10,20,3",
        "42\tStructure\tName=S2\tNetworkId=40\tPosition=40,60,2.5",
        "43\tPipe\tName=P1\tNetworkId=40\tStartPoint=10,20,3\tEndPoint=40,60,2.5\tInnerDiameterOrWidth=0.2",
    };

    /// <summary>
    /// Starts the host with the drawing and the command assembly, then feeds input as command
    /// lines.
    /// </summary>
    static string Host(string drawing, params string[] input) =>
        Cad.Run(() => global::Host.Program.Main(new[] { drawing, typeof(CivilTools.Commands).Assembly.Location }), input);

    static string TempFile(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return path;
    }

    [Fact]
    public void EveryLicensedCommandRefusesWithoutALicence()
    {
        // The assembly loads 11 commands. The eleventh, ct, opens its dialog without a licence in
        // the next test.
        string[] commands = { "cdExportVA", "cdDelLayer", "cdPipedatas", "cdInterpolateCogoPoints", "cdRotCogoPoints",
            "cdPointMeasPoly", "cdSurfDisplay", "cdTxtImport", "cdMultiplot", "cdStamp" };
        string output = Host(Cad.Open(Network).Name, commands);
        Assert.Contains("Loaded CivilTools.dll: 11 commands", output);
        // Exactly one refusal per command: none is skipped and none is refused twice.
        Assert.Equal(10, Regex.Matches(output, "No License found!").Count);
        Assert.DoesNotContain("Unknown command", output);
    }

    [Fact]
    public void ToolBoxFreezesAndThawsTheChosenSurface()
    {
        string path = Cad.Open(SurfaceTests.Drawing).Name;
        string[] styles = null;
        Cad.WithDialog(() => Host(path, "ct"), form =>
        {
            var list = Cad.Find<ListView>(form, "listView1_Surface");
            Assert.Equal(new[] { "Existing", "Terrain" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            // The list comes sorted as Existing, Terrain, so index 1 is Terrain.
            list.Items[1].Selected = true;
            Cad.Find<Button>(form, "button1_Freeze").PerformClick();
            // Read between freeze and thaw: Existing keeps its style, and the frozen Terrain has
            // the hidden style.
            styles = list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
            list.Items[1].Selected = true;
            Cad.Find<Button>(form, "button2_Thaw").PerformClick();
            form.Close();
        });
        Assert.Equal(new[] { "Trianglar Punkter och gräns", "Visa inte - yta" }, styles);
        // After thaw, every TIN surface has its original style again.
        Assert.All(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Entities<TinSurface>(), s => Assert.Equal("Trianglar Punkter och gräns", s.StyleName));
    }

    [Fact]
    public void FreezeAddsAFallbackStyleWhenItsStyleIsMissingAndReusesIt()
    {
        // This drawing has no surface style, so the first freeze must add one and the second must
        // end with the same name.
        var doc = Cad.Open("30\tTinSurface\tName=Terrain", "31\tTinSurface\tName=Existing");
        Cad.WithDialog(() => new CivilTools.Form1().ShowDialog(), form =>
        {
            for (int i = 0; i < 2; i++)
            {
                Cad.Find<ListView>(form, "listView1_Surface").Items[i].Selected = true;
                Cad.Find<Button>(form, "button1_Freeze").PerformClick();
            }
            form.Close();
        });
        Assert.All(doc.Entities<TinSurface>(), s => Assert.Equal("example style", s.StyleName));
    }

    [Fact]
    public void ExportWritesEveryStructureOfThePipeNetworks()
    {
        Cad.Open(Network);
        string file = Path.GetTempFileName();
        string output = Cad.Run(() => new ExportCoordinates.Commands().ExportCoordinates(), file);
        // One line per structure: network, name, then coordinates with three decimals.
        Assert.Equal(new[] { "VA,S1,10.000,20.000,3.000", "VA,S2,40.000,60.000,2.500" }, File.ReadAllLines(file));
        Assert.Contains("2 structures exported", output);
    }

    [Fact]
    public void PipeDataListsEveryPipe()
    {
        Cad.Open(Network);
        string output = Cad.Run(() => new PipeNetwork.Commands().CmdGetAllPipeEntities());
        // Length is √(30²+40²+0.5²) = √2500.25 ≈ 50.0025, printed 50.002. Slope is −0.5 over 50 in
        // plan, giving −1.00%.
        Assert.Contains("Network: VA, Pipe: P1, Start: (10,20,3), End: (40,60,2.5), Length: 50.002m, Slope: -1.00%, Inner diameter: 0.200m", output);
    }

    [Fact]
    public void PipeCommandsReportADrawingWithoutNetwork()
    {
        Cad.Open();
        Assert.Contains("No pipe network", Cad.Run(() => new PipeNetwork.Commands().CmdGetAllPipeEntities()));
        Assert.Contains("No pipe network", Cad.Run(() => new ExportCoordinates.Commands().ExportCoordinates()));
    }

    [Fact]
    public void DelLayerErasesTheLayerWithItsEntitiesInEverySpace()
    {
        var doc = Cad.Open("7\tLayerTableRecord\tName=Water", "8\tBlockTableRecord\tName=*Paper_Space",
            "10\tLine\tLayer=Water", "11\tLine\tLayer=Water\tOwnerId=8", "12\tLine");
        // Typed in lower case, so the name must match the layer Water regardless of case.
        string output = Cad.Run(() => new LayerDelete.Commands().RemoveLayer(), "water");
        Assert.Contains("deleted with 2 entities", output);
        // Entities reads only the current space, so the single line left is 12.
        Assert.Single(doc.Entities<Line>());
        var layers = (LayerTable)doc.Database.LayerTableId.GetObject(OpenMode.ForRead);
        Assert.False(layers.Has("Water"));
    }

    [Fact]
    public void DelLayerKeepsUnknownZeroAndCurrentLayers()
    {
        var doc = Cad.Open("10\tLine");
        Assert.Contains("Layer Sewer not found", Cad.Run(() => new LayerDelete.Commands().RemoveLayer(), "Sewer"));
        // Layer 0 is refused, and the line on it stays.
        Assert.Contains("can't be deleted", Cad.Run(() => new LayerDelete.Commands().RemoveLayer(), "0"));
        Assert.Single(doc.Entities<Line>());
    }

    [Fact]
    public void TxtImportMakesNamedPointsAndSkipsBadLines()
    {
        var doc = Cad.Open();
        string file = TempFile("A1,100.5,200,10.25,Manhole, north", "A2,x,1,2,bad", "A3,1,2", "A4,101,201,11,Valve");
        string output = Cad.Run(() => new ImportTxt.cCommands().ImportTxt(), file);
        var points = doc.Entities<CogoPoint>();
        Assert.Equal(new[] { "A1", "A4" }, points.Select(p => p.PointName));
        Assert.Equal(new[] { "Manhole, north", "Valve" }, points.Select(p => p.RawDescription));
        Assert.Equal(new[] { 100.5, 200, 10.25 }, new[] { points[0].Easting, points[0].Northing, points[0].Elevation });
        Assert.Contains("Line 2 skipped", output);
        Assert.Contains("Line 3 skipped", output);
        Assert.Contains("2 points imported", output);
    }

    [Fact]
    public void MultiplotPlotsEveryPaperLayoutIntoOneFile()
    {
        // Layouts are listed out of tab order, and the pages must follow TabOrder.
        Cad.Open("7\tBlockTableRecord\tName=*Paper_Space", "8\tLayout\tLayoutName=Plan\tBlockTableRecordId=7\tTabOrder=2",
            "9\tBlockTableRecord\tName=*Paper_Space0", "10\tLayout\tLayoutName=Cover\tBlockTableRecordId=9\tTabOrder=1");
        string file = Path.GetTempFileName();
        Cad.Run(() => new MPlot.cCommands().Start(), file);
        Assert.Equal(new[] { "Page 1: Cover", "Page 2: Plan" }, File.ReadAllLines(file));

        Cad.Open();
        Assert.Contains("No paper-space layout", Cad.Run(() => new MPlot.cCommands().Start()));
    }
}
