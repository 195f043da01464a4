// Stand-in for the CAD program's drawing database (Autodesk.AutoCAD.DatabaseServices): an
// in-memory drawing with only the types and members the plug-ins call. Transactions are plain:
// no open-mode checks and no roll-back.
//
// The drawing file (read by Database.ReadDwgFile and when a drawing is opened, written by
// Database.SaveAs) is plain text, one object a line, fields separated by tabs:
//     handle <TAB> kind <TAB> Property=value <TAB> Property=value ...
// The kind is the stand-in's class name (CogoPoint, TinSurface, Polyline3d, Layout, ...). Values:
// numbers with a decimal point, points as x,y,z, a point list as x,y,z;x,y,z, an object reference
// as the other object's handle, enums by name. Lines starting with # are comments. Every drawing
// starts with the objects of a new drawing (handles 1 to 6: block table, layer table, layout
// dictionary, model space, layer "0", layout "Model"); a line with one of those handles replaces
// it. An entity without OwnerId goes to model space. The handle is what a pick answers with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }
    public enum DwgVersion { Current, AC1027 }
    public enum DxfCode { Start = 0, Operator = -4, PolylineFlag = 70, LayoutName = 410 }
    public enum TextHorizontalMode { TextLeft, TextCenter, TextRight }
    public enum TextVerticalMode { TextBase, TextBottom, TextVerticalMid, TextTop }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public struct ObjectId
    {
        internal ObjectId(Database db, long handle) { Database = db; Handle = handle; }
        public static ObjectId Null => default(ObjectId);
        public Database Database { get; }
        public long Handle { get; }
        public bool IsNull => Database == null;
        public DBObject GetObject(OpenMode mode)
        {
            // Needs no open transaction here. The real ObjectId.GetObject goes through the top
            // transaction and fails when none is active. Every open mode gives back the same
            // shared object.
            if (Database == null || !Database.Objects.TryGetValue(Handle, out DBObject obj))
                throw new Runtime.Exception("eInvalidObjectId " + this);
            return obj;
        }
        public override string ToString() => "(" + Handle + ")";
        public override bool Equals(object obj) => obj is ObjectId id && id.Database == Database && id.Handle == Handle;
        public override int GetHashCode() => Handle.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids;
        public ObjectIdCollection() { ids = new List<ObjectId>(); }
        internal ObjectIdCollection(IEnumerable<ObjectId> items) { ids = items.ToList(); }
        public int Count => ids.Count;
        public ObjectId this[int index] => ids[index];
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public ObjectId Id => ObjectId;
        public ObjectId OwnerId { get; set; }
        public Database Database => ObjectId.Database;
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        /// <summary>
        /// Removes the object from the drawing, so its ObjectId stops resolving. The real Erase
        /// only marks the object erased: it stays in the database with IsErased set.
        /// </summary>
        public void Erase() => Database.Objects.Remove(ObjectId.Handle);
        public void Dispose() { }
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        internal virtual string DxfName => GetType().Name.ToUpperInvariant();
        internal virtual int PolylineFlag => 0;
    }

    public class AnnotationScale
    {
        public double DrawingUnits { get; set; } = 1.0;
        public double PaperUnits { get; set; } = 1.0;
    }

    public class Database : IDisposable
    {
        internal readonly SortedDictionary<long, DBObject> Objects = new SortedDictionary<long, DBObject>();
        internal const long ModelSpaceHandle = 4;

        public Database() : this(true, false) { }
        /// <summary>
        /// Both arguments are ignored, so every database gets the default objects. The real
        /// Database(false, true) starts empty, ready for ReadDwgFile.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            Add(new BlockTable());
            Add(new LayerTable());
            Add(new DBDictionary());
            Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            Add(new LayerTableRecord { Name = "0" });
            Add(new Layout { LayoutName = "Model", BlockTableRecordId = new ObjectId(this, ModelSpaceHandle) });
        }

        public TransactionManager TransactionManager => new TransactionManager();
        public ObjectId BlockTableId => new ObjectId(this, 1);
        public ObjectId LayerTableId => new ObjectId(this, 2);
        public ObjectId LayoutDictionaryId => new ObjectId(this, 3);
        public ObjectId CurrentSpaceId => new ObjectId(this, ModelSpaceHandle);
        public ObjectId Clayer { get; set; }
        public double Textsize { get; set; } = 2.5;
        public AnnotationScale Cannoscale { get; set; } = new AnnotationScale();

        internal ObjectId Add(DBObject obj)
        {
            long handle = Objects.Count == 0 ? 1 : Objects.Keys.Last() + 1;
            Objects[handle] = obj;
            obj.ObjectId = new ObjectId(this, handle);
            if (Clayer.IsNull && obj is LayerTableRecord) Clayer = obj.ObjectId;
            return obj.ObjectId;
        }

        internal IEnumerable<ObjectId> IdsOf<T>() => Objects.Values.Where(o => o is T).Select(o => o.ObjectId).ToList();
        internal IEnumerable<ObjectId> Owned(ObjectId owner) => Objects.Values.Where(o => o.OwnerId.Equals(owner)).Select(o => o.ObjectId).ToList();

        /// <summary>
        /// The share mode, code-page flag and password are ignored.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                string[] fields = line.Split('\t');
                Type type = typeof(Database).Assembly.GetTypes().FirstOrDefault(t => t.Name == fields[1] && typeof(DBObject).IsAssignableFrom(t))
                    ?? throw new InvalidDataException("Unknown kind " + fields[1] + " in " + fileName);
                var obj = (DBObject)Activator.CreateInstance(type, true);
                long handle = long.Parse(fields[0], CultureInfo.InvariantCulture);
                obj.ObjectId = new ObjectId(this, handle);
                if (obj is Entity) obj.OwnerId = CurrentSpaceId;
                foreach (string field in fields.Skip(2))
                {
                    int eq = field.IndexOf('=');
                    var prop = type.GetProperty(field.Substring(0, eq));
                    prop.SetValue(obj, Parse(prop.PropertyType, field.Substring(eq + 1)));
                }
                Objects[handle] = obj;
            }
        }

        public void CloseInput(bool closeFile) { }

        /// <summary>
        /// The version argument is ignored; every save writes the same text format.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            var lines = new List<string> { "# drawing file of the CAD stand-in: handle, kind, Property=value, tab-separated" };
            foreach (var pair in Objects)
            {
                var fields = new List<string> { pair.Key.ToString(CultureInfo.InvariantCulture), pair.Value.GetType().Name };
                foreach (var prop in pair.Value.GetType().GetProperties())
                    if (prop.CanWrite && prop.GetSetMethod() != null && prop.GetIndexParameters().Length == 0)
                        fields.Add(prop.Name + "=" + Format(prop.GetValue(pair.Value)));
                lines.Add(string.Join("\t", fields));
            }
            File.WriteAllLines(fileName, lines);
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null: return "";
                case ObjectId id: return id.IsNull ? "0" : id.Handle.ToString(CultureInfo.InvariantCulture);
                case Point3d p: return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.X, p.Y, p.Z);
                case List<Point3d> list: return string.Join(";", list.Select(p => Format(p)));
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private object Parse(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(ObjectId)) return text == "0" || text == "" ? ObjectId.Null : new ObjectId(this, long.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(Point3d))
            {
                double[] c = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Point3d(c[0], c[1], c.Length > 2 ? c[2] : 0);
            }
            if (type == typeof(List<Point3d>)) return text.Split(';').Select(s => (Point3d)Parse(typeof(Point3d), s)).ToList();
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public void Dispose() { }
    }

    public static class HostApplicationServices
    {
        private static Database working;
        public static Database WorkingDatabase
        {
            get => working ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Abort() { }
        public void Dispose() { }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>A table that lists every record of type T in the drawing, by handle.</summary>
    public abstract class SymbolTable<T> : DBObject, IEnumerable<ObjectId> where T : SymbolTableRecord
    {
        public bool Has(string name) => Database.Objects.Values.OfType<T>().Any(r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// A name that is missing throws InvalidOperationException from First, not the exception
        /// the real table indexer gives.
        /// </summary>
        public ObjectId this[string name] => Database.Objects.Values.OfType<T>().First(r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).ObjectId;
        public IEnumerator<ObjectId> GetEnumerator() => Database.IdsOf<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable<BlockTableRecord> { }
    public class LayerTable : SymbolTable<LayerTableRecord> { }
    public class LayerTableRecord : SymbolTableRecord { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public ObjectId AppendEntity(Entity entity)
        {
            entity.OwnerId = ObjectId;
            return Database.Add(entity);
        }
        public IEnumerator<ObjectId> GetEnumerator() => Database.Owned(ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Layout : DBObject
    {
        public string LayoutName { get; set; }
        public ObjectId BlockTableRecordId { get; set; }
        public int TabOrder { get; set; }
        public bool ModelType => LayoutName == "Model";
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// <summary>The layout dictionary: its entries are the drawing's layouts.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        /// <summary>
        /// Every DBDictionary lists all layouts in the drawing, whichever dictionary it is. A real
        /// dictionary holds only its own entries.
        /// </summary>
        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            Database.Objects.Values.OfType<Layout>().Select(l => new DBDictionaryEntry(l.LayoutName, l.ObjectId)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockReference : Entity
    {
        public ObjectId BlockTableRecord { get; set; }
        public Point3d Position { get; set; }
        public ObjectIdCollection AttributeCollection => new ObjectIdCollection(Database.Owned(ObjectId));
        internal override string DxfName => "INSERT";
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public string TextString { get; set; }
        public double Rotation { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        internal override string DxfName => "TEXT";
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
        internal override string DxfName => "ATTRIB";
    }

    public class Line : Entity
    {
        public Line() { }
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double Angle => new Point2d(StartPoint.X, StartPoint.Y).GetVectorTo(new Point2d(EndPoint.X, EndPoint.Y)).Angle;
        public Vector3d GetFirstDerivative(Point3d point) => StartPoint.GetVectorTo(EndPoint);
    }

    /// <summary>A 3D polyline through its vertices; parameter i runs along segment i.</summary>
    public class Polyline3d : Entity
    {
        public List<Point3d> Vertices { get; set; } = new List<Point3d>();
        public Point3d StartPoint => Vertices[0];
        public double Length => Enumerable.Range(1, Vertices.Count - 1).Sum(i => Vertices[i - 1].DistanceTo(Vertices[i]));
        internal override string DxfName => "POLYLINE";
        internal override int PolylineFlag => 8;

        public Point3d GetPointAtDist(double dist)
        {
            if (dist < 0 || dist > Length + 1e-9) throw new Runtime.Exception("eInvalidInput");
            for (int i = 1; i < Vertices.Count; i++)
            {
                double seg = Vertices[i - 1].DistanceTo(Vertices[i]);
                if (dist <= seg || i == Vertices.Count - 1)
                    return Vertices[i - 1] + Vertices[i - 1].GetVectorTo(Vertices[i]) * (seg == 0 ? 0 : Math.Min(dist / seg, 1));
                dist -= seg;
            }
            return Vertices[0];
        }

        /// <summary>The segment vector of the segment the point lies on (the later one at a vertex).</summary>
        public Vector3d GetFirstDerivative(Point3d point)
        {
            int best = 1;
            double bestDist = double.MaxValue;
            for (int i = 1; i < Vertices.Count; i++)
            {
                Vector3d v = Vertices[i - 1].GetVectorTo(Vertices[i]);
                Vector3d w = Vertices[i - 1].GetVectorTo(point);
                double len2 = v.X * v.X + v.Y * v.Y + v.Z * v.Z;
                double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, (v.X * w.X + v.Y * w.Y + v.Z * w.Z) / len2));
                double d = (Vertices[i - 1] + v * t).DistanceTo(point);
                if (d <= bestDist + 1e-9) { best = i; bestDist = Math.Min(d, bestDist); }
            }
            return Vertices[best - 1].GetVectorTo(Vertices[best]);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Empty: the plug-ins import this namespace and use none of it.</summary>
    public class Placeholder { }
}
