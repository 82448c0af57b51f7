/*
 * Holds the layer names used for model elements as public static strings, each tagged with
 * Group(0) or Group(1). These are mutable static fields, not constants, so any code can rename a
 * layer at runtime and every reader then sees the new name.
 */
namespace UtilityLibrary.Tipi
{
    static public class LayerSetting
    {
        /// <summary>
        /// Only the "0" layer carries group 0, which sets it apart from the element layers in group
        /// 1 below.
        /// </summary>
        [Group(0)]
        static public string Zero = "0";

        [Group(1)]
        static public string Node = "Node";

        [Group(1)]
        static public string Beam = "Beam";

        [Group(1)]
        static public string Frame = "Frame";

        [Group(1)]
        static public string Truss = "Truss";

        [Group(1)]
        static public string Column = "Column";

        [Group(1)]
        static public string Panel = "Panel";

        [Group(1)]
        static public string Fiber = "Fiber";

        [Group(1)]
        static public string Vault = "Vault";

        [Group(1)]
        static public string Slab = "Slab";

        [Group(1)]
        static public string LineReference = "LineReference";

        [Group(1)]
        static public string Restraint = "Restraint";

        [Group(1)]
        static public string Dome = "Dome";

        [Group(1)]
        static public string Drum = "Drum";
        
        [Group(1)]
        static public string Apse = "Apse";

        [Group(1)]
        static public string Arch = "Arch";

        [Group(1)]
        static public string Solid = "Solid";

        [Group(1)]
        static public string Link = "Link";


    }
}
