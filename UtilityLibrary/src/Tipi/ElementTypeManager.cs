/*
 * Sorts element types into two groups that never overlap. Twelve listed enum members count as
 * computational, and every other member counts as geometric, because the geometric test is just
 * the negation of the computational one.
 */
using System;


namespace UtilityLibrary.Tipi

{
    static public class ElementTypeManager
    {
        static public Boolean IsGeometricElement(ElementTypeEnum type)
        {
            return (!IsComputationalElement(type));
        }

        static public Boolean IsComputationalElement(ElementTypeEnum type)
        {
            // The listed members fall through to one shared true. Any value not listed, including
            // an integer cast to the enum that matches no member, returns false and so is treated
            // as geometric.
            switch (type)
            {
                case ElementTypeEnum.Node:                    
                case ElementTypeEnum.Restraint:
                case ElementTypeEnum.Interface:
                case ElementTypeEnum.InterfaceMF:
                case ElementTypeEnum.InterfaceBC:
                case ElementTypeEnum.Quad:
                case ElementTypeEnum.Vertex:
                case ElementTypeEnum.Truss:
                case ElementTypeEnum.Solid:
                case ElementTypeEnum.Link:
                case ElementTypeEnum.Fiber:
                case ElementTypeEnum.NodeC:

                    return true;
                default:
                    return false;
            }
        }

    }
}
