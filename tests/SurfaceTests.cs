using System.Linq;
using System.Windows.Forms;
using Autodesk.Civil.DatabaseServices;
using Xunit;

public class SurfaceTests
{
    /// <summary>
    /// Grid surface 25 is not a TIN, so only Existing and Terrain are listed.
    /// </summary>
    internal static readonly string[] Drawing =
    {
        "20\tSurfaceStyle\tName=Visa inte - yta", "21\tSurfaceStyle\tName=Trianglar Punkter och gräns", "25\tGridSurface\tName=Grid\tStyleId=21",
        "30\tTinSurface\tName=Terrain\tStyleId=21", "31\tTinSurface\tName=Existing\tStyleId=21",
    };

    [Fact]
    public void StyleDialogListsEverySurfaceAndGivesTheChosenOnesTheChosenStyle()
    {
        var doc = Cad.Open(Drawing);
        Cad.WithDialog(() => new Surfacetools.Commands().Start(), form =>
        {
            var surfaces = Cad.Find<ListBox>(form, "listBox1_Surface");
            var styles = Cad.Find<ComboBox>(form, "comboBox1_Style");
            Assert.Equal(new[] { "Existing", "Terrain" }, surfaces.Items.Cast<string>());
            Assert.Equal(2, styles.Items.Count);
            surfaces.ClearSelected();
            // The list is sorted, so index 1 is Terrain.
            surfaces.SetSelected(1, true);
            styles.SelectedItem = "Visa inte - yta";
            Cad.Find<Button>(form, "button1_ok").PerformClick();
        });
        // Drawing order is Terrain (30) then Existing (31), and only Terrain gets the new style.
        Assert.Equal(new[] { "Visa inte - yta", "Trianglar Punkter och gräns" }, doc.Entities<TinSurface>().Select(s => s.StyleName));
    }
}
