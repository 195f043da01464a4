// Stand-in for the CAD program's command line (Autodesk.AutoCAD.EditorInput): messages go to
// standard output, prompt answers are read from standard input, one line each. A string is the
// line; a point is x,y or x,y,z; an entity pick is a handle; a selection is handles separated by
// spaces, kept when they pass the selection filter; a file name is the line. An empty line or the
// end of input cancels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK = 5100, None = 5000, Error = -5001, Cancel = -5002 }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }

    public class PromptPointResult : PromptResult
    {
        public Point3d Value { get; internal set; }
    }

    public class PromptEntityResult : PromptResult
    {
        public ObjectId ObjectId { get; internal set; }
    }

    public class PromptFileNameResult : PromptResult { }

    public class PromptSelectionResult
    {
        public PromptStatus Status { get; internal set; }
        public SelectionSet Value { get; internal set; }
    }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal string RejectMessage = "";
        internal readonly List<Type> Allowed = new List<Type>();
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) { RejectMessage = message; }
        /// <summary>
        /// exactMatch is ignored, so subclasses of the type always pass in GetEntity. The real
        /// option with exactMatch true accepts only that exact class.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) { Allowed.Add(type); }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "\nSelect objects: ";
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly List<SelectedObject> items;
        internal SelectionSet(IEnumerable<ObjectId> ids) { items = ids.Select(id => new SelectedObject(id)).ToList(); }
        public int Count => items.Count;
        public SelectedObject this[int index] => items[index];
        public IEnumerator<SelectedObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Applies the DXF codes the plug-ins use: entity type names, polyline flags, layout name.</summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] values) { this.values = values; }

        /// <summary>
        /// Only the three codes below are tested. Any other code, including Operator (-4) grouping,
        /// is skipped, while the real selection filter applies them.
        /// </summary>
        internal bool Accepts(Entity entity)
        {
            foreach (TypedValue tv in values)
            {
                switch ((DxfCode)tv.TypeCode)
                {
                    case DxfCode.Start:
                        // Names are matched whole and without regard to case; the real filter also
                        // takes wildcard patterns.
                        if (!tv.Value.ToString().Split(',').Any(n => n.Trim().Equals(entity.DxfName, StringComparison.OrdinalIgnoreCase))) return false;
                        break;
                    case DxfCode.PolylineFlag:
                        int flag = Convert.ToInt32(tv.Value);
                        if ((entity.PolylineFlag & flag) != flag) return false;
                        break;
                    case DxfCode.LayoutName:
                        var layout = entity.Database.Objects.Values.OfType<Layout>().FirstOrDefault(l => l.BlockTableRecordId.Equals(entity.OwnerId));
                        if (layout == null || !layout.LayoutName.Equals(tv.Value.ToString(), StringComparison.OrdinalIgnoreCase)) return false;
                        break;
                }
            }
            return true;
        }
    }

    public class Editor
    {
        private readonly Document document;
        internal Editor(Document document) { this.document = document; }

        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        /// <summary>Writes the prompt and reads one answer; null when the answer is empty or input ended.</summary>
        private static string Ask(string prompt)
        {
            Console.Write(prompt);
            string line = Console.In.ReadLine();
            return string.IsNullOrWhiteSpace(line) ? null : line.Trim();
        }

        private static T Cancelled<T>() where T : PromptResult, new() => new T { Status = PromptStatus.Cancel, StringResult = "" };

        public PromptResult GetString(string message)
        {
            string line = Ask(message);
            return line == null ? Cancelled<PromptResult>() : new PromptResult { Status = PromptStatus.OK, StringResult = line };
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            string line = Ask(options.Message);
            if (line == null) return Cancelled<PromptPointResult>();
            var parts = line.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN).ToArray();
            if (parts.Length < 2 || parts.Length > 3 || parts.Any(double.IsNaN))
                return new PromptPointResult { Status = PromptStatus.Error };
            return new PromptPointResult { Status = PromptStatus.OK, Value = new Point3d(parts[0], parts[1], parts.Length > 2 ? parts[2] : 0) };
        }

        /// <summary>Reads handles until one names an entity of an allowed class.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message);
                if (line == null) return Cancelled<PromptEntityResult>();
                var entity = Find(line) as Entity;
                if (entity != null && (options.Allowed.Count == 0 || options.Allowed.Any(t => t.IsInstanceOfType(entity))))
                    return new PromptEntityResult { Status = PromptStatus.OK, ObjectId = entity.ObjectId };
                WriteMessage(entity == null ? "\nNo object found." : options.RejectMessage);
            }
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            string line = Ask(options.MessageForAdding);
            if (line == null) return new PromptSelectionResult { Status = PromptStatus.Cancel };
            var ids = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Find).OfType<Entity>().Where(e => filter == null || filter.Accepts(e))
                .Select(e => e.ObjectId).Distinct().ToList();
            WriteMessage("\n{0} found", ids.Count);
            return ids.Count == 0
                ? new PromptSelectionResult { Status = PromptStatus.Error }
                : new PromptSelectionResult { Status = PromptStatus.OK, Value = new SelectionSet(ids) };
        }

        public PromptFileNameResult GetFileNameForSave(string message) => GetFileName(message);
        public PromptFileNameResult GetFileNameForOpen(string message) => GetFileName(message);

        private PromptFileNameResult GetFileName(string message)
        {
            string line = Ask(message);
            return line == null ? Cancelled<PromptFileNameResult>() : new PromptFileNameResult { Status = PromptStatus.OK, StringResult = line };
        }

        private DBObject Find(string handle)
        {
            return long.TryParse(handle, out long h) && document.Database.Objects.TryGetValue(h, out DBObject obj) ? obj : null;
        }
    }
}
