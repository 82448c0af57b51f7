/*
 * Reports whether a template is referenced by any geometry fiber, and supplies a single-table
 * spreadsheet layout for fibers. The header, unit and value builders must stay aligned column by
 * column: Id, Material, Thickness and then four node columns, in that order.
 */
using ExcelLibrary.Excel;
using ModelLibrary;
using Objects;
using Objects.Template;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace ModelManagement.GeometryElementsOperations
{
    public static partial class GeometryFiberOperations
    {

        /// <summary>
        /// True when any fiber uses the template; only FiberMaterial templates can match, through
        /// MaterialKey.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            // Every fiber is tested even after a match; only whether the count ends up positive
            // matters.
            int count = 0;
            foreach (GeometryFiber f in collections.GeometryFibers.Collection.Values)
            {
                if (CatchIfTemplateIsUsed(t, f))
                    count+=1;
            }

            return (count > 0);
        }

        private static bool CatchIfTemplateIsUsed(TemplateBase t, GeometryFiber f)
        {
            // A MasonryMaterial template, or a template with any other purpose, never counts as
            // used by a fiber.
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    break;
                case PurposeTypeEnum.FiberMaterial:
                    if (f.MaterialKey == t.Key)
                        return true;
                    break;
                default:
                    break;
            }


            return false;
        }



        public static List<ExcelHeader> GetExcelHeadersFiberInput()
        {
            List<ExcelHeader> t = new List<ExcelHeader>();
            t.Add(new ExcelHeader("Id", ExcelHeaderTypeEnum.Float));
            t.Add(new ExcelHeader("Material", ExcelHeaderTypeEnum.Float));
            t.Add(new ExcelHeader("Thickness", ExcelHeaderTypeEnum.Float));

            // Node columns are named Node0 to Node3, unlike the Node1 to Node4 headers of the
            // other fiber table.
            for (int i = 0; i < 4;i++)
                t.Add(new ExcelHeader("Node" + i.ToString(), ExcelHeaderTypeEnum.Float));
            return t;
        }

        public static List<object> GetExcelHeadersDimensionFiberInput()
        {
            List<object> t = new List<object>();
            t.Add(DefaultValues.Unitless );
            t.Add(DefaultValues.Unitless );
            // The thickness column is labelled mm, and GetExcelValuesFiberInput fills it with
            // Thickness times 10. A thickness of 2.5 is written as 25 here, where the Input1 table
            // writes the raw 2.5 under cm.
            t.Add("mm" );
            for (int i = 0; i < 4; i++)
                t.Add(DefaultValues.Unitless);

            return t;
        }

        public static List<object> GetExcelValuesFiberInput(Collections Collections, GeometryFiber q)
        {
            List<object> t = new List<object>();
            t.Add(q.Name );
            t.Add(Collections.Templates[q.MaterialKey].Name );
            t.Add(q.Thickness * 10);
            // Node keys are taken from positions 0 to 3 of NodeKeys and written as strings.
            for (int i = 0; i < 4; i++)
                t.Add(q.NodeKeys[i].ToString());

            return t;
        }

    }
}
