// Stand-in for the CAD program's second API assembly: ApplicationServices.Application, which
// hands on to ApplicationServices.Core.Application of the main stand-in.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
    }
}
