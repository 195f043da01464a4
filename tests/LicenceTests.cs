using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

/// <summary>Needs the licence server stand-in running (README), which refuses every computer.</summary>
public class LicenceTests
{
    /// <summary>
    /// OpenSubKey gives null for a missing key, so this throws instead of returning null.
    /// </summary>
    static string Licence() => (string)Registry.CurrentUser.OpenSubKey(@"Software\iso").GetValue("license");

    static void CloseRegistrationForm(Form form)
    {
        Assert.IsType<LoadISOreg.Form1>(form);
        Assert.Equal(LoadISOreg.Computers.GetMacAddress(), Cad.Find<TextBox>(form, "textBox1_Mac").Text);
        Assert.Equal(Environment.MachineName, Cad.Find<TextBox>(form, "textBox2_CompName").Text);
        Cad.Find<Button>(form, "button1_close").PerformClick();
    }

    [Fact]
    public void LoadingAndIsoRunShowTheRegistrationFormAndReportFailure()
    {
        string path = Cad.Open().Name;
        string output = null;
        // Both loading the assembly and the IsoRun command show the registration form, hence two
        // failures.
        Cad.WithDialog(() => output = Cad.Run(() => Host.Program.Main(new[] { path, typeof(LoadISOreg.Program).Assembly.Location }), "IsoRun"),
            CloseRegistrationForm);
        Assert.Equal(2, Regex.Matches(output, "Registration not success!").Count);
        Assert.Equal("0", Licence());
    }

    [Fact]
    public void LoadRevokesTheLicenceWhetherOrNotTheKeyExists()
    {
        // With false, deleting an absent key does not throw, so the first load starts without the
        // key.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\iso", false);
        Cad.WithDialog(() => Assert.False(LoadISOreg.Program.Load()), CloseRegistrationForm);
        Assert.Equal("0", Licence());

        // A stored "1" must be overwritten with "0" once the server refuses.
        Registry.CurrentUser.CreateSubKey(@"Software\iso").SetValue("license", "1");
        Cad.WithDialog(() => Assert.False(LoadISOreg.Program.Load()), CloseRegistrationForm);
        Assert.Equal("0", Licence());
    }
}
