using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StampTests
{
    /// <summary>A drawing with the title block TITLE on Layout1 and Layout2, and a block without attributes.</summary>
    static string Drawing(string drawnBy) => Cad.Open(
        "7\tBlockTableRecord\tName=*Paper_Space", "8\tLayout\tLayoutName=Layout1\tBlockTableRecordId=7",
        "9\tBlockTableRecord\tName=*Paper_Space0", "10\tLayout\tLayoutName=Layout2\tBlockTableRecordId=9",
        "11\tBlockTableRecord\tName=TITLE", "12\tBlockTableRecord\tName=ARROW",
        "20\tBlockReference\tBlockTableRecord=11\tOwnerId=7",
        "21\tAttributeReference\tTag=DRAWN\tTextString=" + drawnBy + "\tOwnerId=20", "22\tAttributeReference\tTag=SHEET\tTextString=1\tOwnerId=20",
        "23\tBlockReference\tBlockTableRecord=12\tOwnerId=7",
        "30\tBlockReference\tBlockTableRecord=11\tOwnerId=9",
        "31\tAttributeReference\tTag=DRAWN\tTextString=" + drawnBy + "\tOwnerId=30", "32\tAttributeReference\tTag=SHEET\tTextString=2\tOwnerId=30").Name;

    [Fact]
    public void StampStopsAtTheRefusingLicence()
    {
        Cad.Open();
        int dialogs = 0;
        Cad.WithDialog(() => new Stamp.cCommands().Start(), form =>
        {
            dialogs++;
            Assert.IsType<LoadISOreg.Form1>(form);
            form.Close();
        });
        // The registration form from the licence check is the only dialog, so the stamp form never
        // opens.
        Assert.Equal(1, dialogs);
    }

    [Fact]
    public void StampFormUpdatesTheEditedAttributeInItsFileAndLayout()
    {
        string first = Drawing("AB"), second = Drawing("CD");
        var stamp = new Stamp.Form1();
        // The missing file in the middle is skipped, leaving two files with two layouts each: 4
        // rows.
        stamp.LoadFiles(new[] { first, "missing.dwg", second });
        Cad.WithDialog(() => stamp.ShowDialog(), form =>
        {
            var grid = Cad.Find<DataGridView>(form, "dataGridView1_blocks");
            Assert.Equal(4, grid.Rows.Count);
            // Columns are file, layout, block, then the attribute values in tag order. ARROW has
            // no attributes and gives no row.
            Assert.Equal(new object[] { first, "Layout2", "TITLE", "AB", "2" }, grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            grid.Rows[1].Cells["DRAWN"].Value = "XY";
            Cad.Find<Button>(form, "button2_update").PerformClick();
            form.Close();
        });
        string[] saved = File.ReadAllLines(first);
        // Only Layout2's DRAWN (31) changes. Layout1's 21 keeps AB, and the second file stays
        // untouched.
        Assert.Contains("TextString=XY", saved.Single(l => l.StartsWith("31\t")));
        Assert.Single(saved.Where(l => l.Contains("=XY")));
        Assert.Contains("TextString=AB", saved.Single(l => l.StartsWith("21\t")));
        Assert.DoesNotContain("=XY", File.ReadAllText(second));
    }
}
