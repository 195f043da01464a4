// Stand-in for the CAD program itself: a console host. Arguments: an optional drawing file, then
// the plug-in DLLs to load. It opens the drawing (or a new one), loads each DLL as NETLOAD does
// (IExtensionApplication.Initialize; the [CommandMethod] methods of its public types), then reads
// command names from standard input, case-insensitive; QSAVE saves the drawing to its file.
// A command's prompts read the lines that follow.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Host
{
    public static class Program
    {
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static int Main(string[] args)
        {
            string drawing = args.FirstOrDefault(a => !a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)) ?? "Drawing1.dwg";
            var doc = AcApp.DocumentManager.Open(drawing);
            Console.WriteLine("Drawing: " + doc.Name);
            foreach (string dll in args.Where(a => a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)))
                Load(Path.GetFullPath(dll));

            while (true)
            {
                Console.Write("\nCommand: ");
                string name = Console.In.ReadLine();
                if (name == null) return 0;
                name = name.Trim();
                if (name.Length == 0) continue;
                if (name.Equals("QSAVE", StringComparison.OrdinalIgnoreCase))
                {
                    doc.Database.SaveAs(doc.Name, DwgVersion.Current);
                    Console.Write("Saved " + doc.Name);
                }
                else if (commands.TryGetValue(name, out MethodInfo method))
                    Run(method);
                else
                    Console.Write("Unknown command \"" + name.ToUpperInvariant() + "\".");
            }
        }

        private static void Load(string dll)
        {
            Type[] types = Assembly.LoadFrom(dll).GetExportedTypes();
            foreach (Type type in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract))
                Guard(() => ((IExtensionApplication)Instance(type)).Initialize());
            int count = 0;
            foreach (Type type in types)
                foreach (MethodInfo method in type.GetMethods())
                    foreach (CommandMethodAttribute attr in method.GetCustomAttributes<CommandMethodAttribute>())
                    {
                        commands[attr.GlobalName] = method;
                        count++;
                    }
            Console.WriteLine("Loaded " + Path.GetFileName(dll) + ": " + count + " commands");
        }

        private static object Instance(Type type)
        {
            if (!instances.TryGetValue(type, out object obj)) instances[type] = obj = Activator.CreateInstance(type);
            return obj;
        }

        private static void Run(MethodInfo method) =>
            Guard(() => method.Invoke(method.IsStatic ? null : Instance(method.DeclaringType), null));

        private static void Guard(Action action)
        {
            try { action(); }
            catch (System.Exception ex)
            {
                Console.Write("\nUnhandled exception: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex));
            }
        }
    }
}
