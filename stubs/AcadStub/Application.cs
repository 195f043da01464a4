// Stand-in for the CAD program's documents and runtime (Autodesk.AutoCAD.ApplicationServices,
// .Core, .Runtime): only what the plug-ins and the host call.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        internal Document(string name, Database database)
        {
            Name = name;
            Database = database;
            Editor = new Editor(this);
        }

        /// <summary>The drawing file's path.</summary>
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>The stand-in has no display, so display commands such as REGEN have nothing to do.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) { }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }

        /// <summary>Opens a drawing file, or starts a new drawing under that name when there is no such file, and makes it active.</summary>
        public Document Open(string fileName)
        {
            var db = new Database();
            if (File.Exists(fileName)) db.ReadDwgFile(fileName, FileShare.Read, false, "");
            return MdiActiveDocument = new Document(Path.GetFullPath(fileName), db);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "LOGINNAME": return Environment.UserName;
                default: throw new Runtime.Exception("eInvalidInput: " + name);
            }
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Empty: the plug-ins import this namespace and use none of it.</summary>
    public class Placeholder { }
}

namespace Autodesk.AutoCAD.Publishing
{
    /// <summary>Empty: the plug-ins import this namespace and use none of it.</summary>
    public class Placeholder { }
}


namespace Autodesk.Aec.DatabaseServices
{
    /// <summary>Empty: the plug-ins import this namespace and use none of it.</summary>
    public class Placeholder { }
}
