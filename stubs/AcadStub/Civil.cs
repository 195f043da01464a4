// Stand-in for the civil-engineering layer of the CAD program (Autodesk.Civil.*): COGO points,
// surfaces (TIN and grid) and styles, kept in the drawing database of the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Autodesk.Civil
{
    public enum LeaderVisibilityType { Never, ShowIfLabeled, Always }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument =>
            new CivilDocument(AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
    }

    public class CivilDocument
    {
        private readonly Database db;
        internal CivilDocument(Database db) { this.db = db; }
        public ObjectIdCollection GetSurfaceIds() => new ObjectIdCollection(db.IdsOf<DatabaseServices.Surface>());
        public StylesRoot Styles => new StylesRoot(db);
        public CogoPointCollection CogoPoints => new CogoPointCollection(db);
        public ObjectIdCollection GetPipeNetworkIds() => new ObjectIdCollection(db.IdsOf<Network>());
    }
}

namespace Autodesk.Civil.DataShortcuts
{
    /// <summary>Empty: the plug-ins import this namespace and use none of it.</summary>
    public class Placeholder { }
}

namespace Autodesk.Civil.DatabaseServices
{
    public class CogoPoint : Entity
    {
        public uint PointNumber { get; set; }
        public string PointName { get; set; } = "";
        public string RawDescription { get; set; } = "";
        public double Easting { get; set; }
        public double Northing { get; set; }
        public double Elevation { get; set; }
        public Point3d Location => new Point3d(Easting, Northing, Elevation);
        public double LabelRotation { get; set; }
        public Point3d LabelLocation { get; set; }
        public LeaderVisibilityType LeaderVisibility { get; set; }
        public ObjectId StyleId { get; set; }
        public ObjectId LabelStyleId { get; set; }
        internal override string DxfName => "AECC_COGO_POINT";
    }

    /// <summary>The drawing's COGO points in the order they were made.</summary>
    public class CogoPointCollection : IEnumerable<ObjectId>
    {
        private readonly Database db;
        internal CogoPointCollection(Database db) { this.db = db; }

        /// <summary>Adds a point in model space; it takes the next point number after the highest in use.</summary>
        public ObjectId Add(Point3d location, string description, bool useNextPointNumber)
        {
            uint next = db.Objects.Values.OfType<CogoPoint>().Select(p => p.PointNumber).DefaultIfEmpty(0u).Max() + 1;
            var point = new CogoPoint
            {
                PointNumber = next, RawDescription = description, Easting = location.X, Northing = location.Y,
                Elevation = location.Z, LabelLocation = location, OwnerId = db.CurrentSpaceId,
            };
            return db.Add(point);
        }

        public IEnumerator<ObjectId> GetEnumerator() => db.IdsOf<CogoPoint>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A surface of any kind: the drawing's surface ids list them all.</summary>
    public class Surface : Entity
    {
        public string Name { get; set; }
        public ObjectId StyleId { get; set; }
        public string StyleName => StyleId.IsNull ? "" : ((StyleBase)StyleId.GetObject(OpenMode.ForRead)).Name;
    }

    public class TinSurface : Surface
    {
        internal override string DxfName => "AECC_TIN_SURFACE";
    }

    public class GridSurface : Surface
    {
        internal override string DxfName => "AECC_GRID_SURFACE";
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A pipe network: its pipes and structures are the parts whose NetworkId names it.</summary>
    public class Network : Entity
    {
        public string Name { get; set; }
        public ObjectIdCollection GetPipeIds() => PartIds<Pipe>();
        public ObjectIdCollection GetStructureIds() => PartIds<Structure>();
        private ObjectIdCollection PartIds<T>() where T : Part =>
            new ObjectIdCollection(Database.Objects.Values.OfType<T>().Where(p => p.NetworkId == ObjectId).Select(p => p.ObjectId));
        internal override string DxfName => "AECC_PIPE_NETWORK";
    }

    /// <summary>A pipe or structure of a pipe network.</summary>
    public class Part : Entity
    {
        public string Name { get; set; }
        public ObjectId NetworkId { get; set; }
    }

    public class Pipe : Part
    {
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double InnerDiameterOrWidth { get; set; }
        public double Length2D => new Point2d(StartPoint.X, StartPoint.Y).GetDistanceTo(new Point2d(EndPoint.X, EndPoint.Y));
        public double Length3D => StartPoint.DistanceTo(EndPoint);
        /// <summary>Rise over plan length, start to end.</summary>
        public double Slope => (EndPoint.Z - StartPoint.Z) / Length2D;
        internal override string DxfName => "AECC_PIPE";
    }

    public class Structure : Part
    {
        public Point3d Position { get; set; }
        internal override string DxfName => "AECC_STRUCTURE";
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public class StyleBase : DBObject
    {
        public string Name { get; set; }
    }

    public class SurfaceStyle : StyleBase { }
    public class PointStyle : StyleBase { }
    public class LabelStyle : StyleBase { }

    /// <summary>Every style of type T in the drawing, looked up by exact name.</summary>
    public class StyleCollectionBase<T> : IEnumerable<ObjectId> where T : StyleBase, new()
    {
        private readonly Database db;
        internal StyleCollectionBase(Database db) { this.db = db; }
        private IEnumerable<T> Styles => db.Objects.Values.OfType<T>();
        public int Count => Styles.Count();
        public bool Contains(string name) => Styles.Any(s => s.Name == name);
        public ObjectId this[string name] =>
            (Styles.FirstOrDefault(s => s.Name == name) ?? throw new ArgumentException("No style named " + name)).ObjectId;

        public ObjectId Add(string name)
        {
            if (Contains(name)) throw new ArgumentException("A style named " + name + " exists already");
            return db.Add(new T { Name = name });
        }

        public IEnumerator<ObjectId> GetEnumerator() => db.IdsOf<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SurfaceStyleCollection : StyleCollectionBase<SurfaceStyle> { internal SurfaceStyleCollection(Database db) : base(db) { } }
    public class PointStyleCollection : StyleCollectionBase<PointStyle> { internal PointStyleCollection(Database db) : base(db) { } }
    public class LabelStyleCollection : StyleCollectionBase<LabelStyle> { internal LabelStyleCollection(Database db) : base(db) { } }

    public class StylesRoot
    {
        private readonly Database db;
        internal StylesRoot(Database db) { this.db = db; }
        public SurfaceStyleCollection SurfaceStyles => new SurfaceStyleCollection(db);
        public PointStyleCollection PointStyles => new PointStyleCollection(db);
        public LabelStylesRoot LabelStyles => new LabelStylesRoot(db);
    }

    public class LabelStylesRoot
    {
        private readonly Database db;
        internal LabelStylesRoot(Database db) { this.db = db; }
        public PointLabelStylesRoot PointLabelStyles => new PointLabelStylesRoot(db);
    }

    public class PointLabelStylesRoot
    {
        private readonly Database db;
        internal PointLabelStylesRoot(Database db) { this.db = db; }
        public LabelStyleCollection LabelStyles => new LabelStyleCollection(db);
    }
}
