/*
 * Builds the columns, unit labels and per-fiber row values for two spreadsheet tables of geometry
 * fibers. For each table, the header list, the unit list and the value list are read position by
 * position. So the three must keep the same length and order. The first table has seven columns:
 * name, the four node keys, thickness and normal. The second has two: name and material template
 * name. Every member builds and returns a new list on each call.
 */
using ExcelLibrary.Excel;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace ModelManagement.GeometryElementsOperations
{
    public static partial class GeometryFiberOperations
    {

        public static List<ExcelHeader> GetExcelHeadersFiberInput1()
        {
            return new List<ExcelHeader>() { new ExcelHeader("Id", ExcelHeaderTypeEnum.Float),
                                      new ExcelHeader("Node1", ExcelHeaderTypeEnum.Float),
                                      new ExcelHeader("Node2", ExcelHeaderTypeEnum.Float),
                                      new ExcelHeader("Node3", ExcelHeaderTypeEnum.Float),
                                      new ExcelHeader("Node4", ExcelHeaderTypeEnum.Float),
                                      new ExcelHeader("Thick", ExcelHeaderTypeEnum.Float),
                                      new ExcelHeader("Norm", ExcelHeaderTypeEnum.Float) };
        }

        public static List<object> GetExcelHeadersDimensionFiberInput1()
        {
            // Only the sixth column, Thick, carries a unit; every other column is marked
            // DefaultValues.Unitless.
            return new List<object>() { DefaultValues.Unitless , DefaultValues.Unitless,DefaultValues.Unitless,DefaultValues.Unitless,DefaultValues.Unitless,"cm",DefaultValues.Unitless};
         }

        public static List<object> GetExcelValuesFiberInput1(Collections Collections, GeometryFiber f)
        {
            // Node keys are written as strings, while Thickness and Normal are passed on as their
            // own values.
            return new List<object>() { f.Name,
                                        f.NodeKey1.ToString(),
                                        f.NodeKey2.ToString(),
                                        f.NodeKey3.ToString(),
                                        f.NodeKey4.ToString(),
                                        f.Thickness,
                                        f.Normal
            };
        }

        public static List<ExcelHeader> GetExcelHeadersFiberInput2()
        {
            return new List<ExcelHeader>() {  new ExcelHeader("Id", ExcelHeaderTypeEnum.Float),
                                              new ExcelHeader("Material", ExcelHeaderTypeEnum.Float)
            };
        }

        public static List<object> GetExcelHeadersDimensionFiberInput2()
        {
            return new List<object>() { DefaultValues.Unitless, DefaultValues.Unitless };
        }

        public static List<object> GetExcelValuesFiberInput2(Collections Collections, GeometryFiber f)
        {
            // The material column shows the Name of the template stored under f.MaterialKey in
            // Collections.Templates, not the key itself.
            return new List<object>() { f.Name,
                                        Collections.Templates[f.MaterialKey].Name
            };

        }
    }
}
