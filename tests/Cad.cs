using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Opens drawings written in the stand-in's file format, answers the command line and drives dialogs.</summary>
static class Cad
{
    public static Document Open(params string[] objects)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
        File.WriteAllLines(path, objects);
        return AcApp.DocumentManager.Open(path);
    }

    /// <summary>Runs an action with the given prompt answers on standard input; returns what it wrote.</summary>
    public static string Run(Action action, params string[] answers)
    {
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
        return output.ToString();
    }

    /// <summary>The model-space entities of type T, in drawing order.</summary>
    public static T[] Entities<T>(this Document doc) where T : Entity =>
        ((BlockTableRecord)doc.Database.CurrentSpaceId.GetObject(OpenMode.ForRead))
            .Select(id => id.GetObject(OpenMode.ForRead)).OfType<T>().ToArray();

    /// <summary>Runs show(), which opens modal dialogs; once each dialog is up, act(form) runs on it.</summary>
    public static void WithDialog(Action show, Action<Form> act)
    {
        Form done = null;
        EventHandler idle = (s, e) =>
        {
            Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != done);
            if (form != null) act(done = form);
        };
        System.Windows.Forms.Application.Idle += idle;
        try { show(); }
        finally { System.Windows.Forms.Application.Idle -= idle; }
    }

    public static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();
}
