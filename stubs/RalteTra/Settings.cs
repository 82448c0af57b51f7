// Stand-in for the RalteTra graphics library (not served): only the drawing switches that
// ModelManagement.ModelDrawer reads. By default everything is drawn, extrusions included.
namespace RalteTra.Graphics
{
    public static class Settings
    {
        public static bool DrawAllElements { get; set; } = true;
        public static bool DrawExtrusion { get; set; } = true;
    }
}
