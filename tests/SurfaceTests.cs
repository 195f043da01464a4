using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Civil.DatabaseServices;
using Xunit;

public class SurfaceTests
{
    internal static readonly string[] Drawing =
    {
        "20\tSurfaceStyle\tName=Visa inte - yta", "21\tSurfaceStyle\tName=Trianglar Punkter och gräns",
        "30\tTinSurface\tName=Terrain\tStyleId=21", "31\tTinSurface\tName=Existing\tStyleId=21",
    };

    /// <summary>Runs show(), which opens modal dialogs; once each dialog is up, act(form) runs on it.</summary>
    internal static void WithDialog(Action show, Action<Form> act)
    {
        Form done = null;
        EventHandler idle = (s, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != done);
            if (form != null) act(done = form);
        };
        Application.Idle += idle;
        try { show(); }
        finally { Application.Idle -= idle; }
    }

    internal static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    [Fact]
    public void StyleDialogListsEverySurfaceAndGivesTheChosenOnesTheChosenStyle()
    {
        var doc = Cad.Open(Drawing);
        WithDialog(() => new Surfacetools.Commands().Start(), form =>
        {
            var surfaces = Find<ListBox>(form, "listBox1_Surface");
            var styles = Find<ComboBox>(form, "comboBox1_Style");
            Assert.Equal(new[] { "Existing", "Terrain" }, surfaces.Items.Cast<string>());
            Assert.Equal(2, styles.Items.Count);
            surfaces.ClearSelected();
            surfaces.SetSelected(1, true);
            styles.SelectedItem = "Visa inte - yta";
            Find<Button>(form, "button1_ok").PerformClick();
        });
        Assert.Equal(new[] { "Visa inte - yta", "Trianglar Punkter och gräns" }, doc.Entities<TinSurface>().Select(s => s.StyleName));
    }
}
