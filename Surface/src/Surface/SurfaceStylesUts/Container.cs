/*
 * Holds a display name with its drawing ObjectId, the entry type for the surface and style lists.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Surface.SurfaceStylesUts
{
    public class Container
    {
        public string Name { get; set; }
        public ObjectId Id { get; set; }
    }
}
