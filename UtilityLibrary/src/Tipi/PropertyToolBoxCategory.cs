/*
 * Names the categories of a property toolbox and keeps a static flag for each one saying whether
 * it is expanded. The names are compile-time constants, but the flags are mutable statics shared
 * across the process, so a change made in one place is seen everywhere.
 */
namespace UtilityLibrary.Tipi
{
    static public class PropertyToolBoxCategory
    {
        public const string ModelPoints = "ModelPoints";

        public const string Material = "Material";

        public const string Load = "Load";

        public const string Geometry = "Geometry";

        public const string Truss = "Truss";

        public const string Restraint = "Restraint";

        public const string ReferenceSystem = "ReferenceSystem";

        public const string Parent = "Parent";

        public const string Advanced = "Advanced";

        public const string Common = "Common";

        public const string Response = "Response";

        /// <summary>
        /// Each flag pairs with the constant of the same prefix. Only Geometry and Common start
        /// expanded.
        /// </summary>
        public static bool ModelPointsIsExpanded = false;
        public static bool MaterialIsExpanded = false;
        public static bool LoadIsExpanded = false;
        public static bool GeometryIsExpanded = true;
        public static bool TrussIsExpanded = false;
        public static bool RestraintIsExpanded = false;
        public static bool ReferenceSystemIsExpanded = false;
        public static bool ParentIsExpanded = false;
        public static bool AdvancedIsExpanded = false;
        public static bool CommonIsExpanded = true;
        public static bool ResponseIsExpanded = false;

    }

}
