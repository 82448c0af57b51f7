/*
 * Decides whether a template, such as a material or a moment-curvature law, is referenced by frame
 * section templates in the model. The public method keeps only templates in the frame section
 * purpose group and passes each one to the private overload. That overload can first require the
 * section to be in use by a frame, then compares the section's stored keys with t.Key.
 */
using System;
using System.Linq;

using Objects.ComputationalElements;
using Objects.Section;
using Objects.Template;

using ModelLibrary;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class FrameSectionOperations
    {
        public static bool CatchIfTemplateIsUsed(
            TemplateBase t, Collections collections, bool isUsedByComputationalElement = false
        )
        {
            // True when at least one frame section template in the collection references t; only
            // templates whose purpose falls in the frame section group (rectangular and slab
            // sections) are examined, and the templates are scanned in parallel.
            return collections.Templates.Values
                .AsParallel()
                .Cast<TemplateBase>()
                .Where(x => UtilityLibrary
                    .Tipi
                    .PurposeTypeManager
                    .SamePurposeTypeGroupForFrameSection(
                        x.PurposeType, 
                        UtilityLibrary.Tipi.PurposeTypeEnum.RectangularSection
                    ) && CatchIfTemplateIsUsed(collections, t, x, isUsedByComputationalElement)
                )
                .Count() > 0;
        }

        #region private 

        private static bool CatchIfTemplateIsUsed(
            Collections collections, TemplateBase t, TemplateBase x, bool isUsedByComputationalElement
        )
        {
            // With the flag set, x counts only when FrameOperations reports it in use, so a
            // material held only by unused sections is not reported.
            if (
                isUsedByComputationalElement && 
                !FrameOperations.CatchIfTemplateIsUsed(x, collections)
            )
            {
                return false;
            }

            // Only frame section templates expose the material and moment-curvature key getters,
            // so any other template cannot reference t.
            if (!(x is FrameSectionTemplateBase y))
            {
                return false;
            }

            // The purpose of t picks which of the section's keys are compared with t.Key.
            switch (t.PurposeType)
            {
                case UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.ElasticMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.SteelMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteBradeviaMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.GeotecnicalMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.FiberMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMultiLinearPlasticMaterial:
                case UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMaterial:
                    {
                        // A material matches as the main, unconfined or reinforcement material;
                        // e.g. t.Key 12 matches a section whose reinforcement key is 12 even if
                        // its main material key is 5.
                        if (y.GetMaterialKey() == t.Key)
                        {
                            return true;
                        }

                        if (y.GetUnconfinedMaterialKey() == t.Key)
                        {
                            return true;
                        }

                        if (y.GetReinforcementMaterialKey() == t.Key)
                        {
                            return true;
                        }

                        break;
                    }
                // Moment-curvature laws are checked against both bending planes, XY and XZ.
                case UtilityLibrary.Tipi.PurposeTypeEnum.MomentCurvature:
                    {
                        if (y.GetMomentCurvatureXYKey() == t.Key)
                        {
                            return true;
                        }

                        if (y.GetMomentCurvatureXZKey() == t.Key)
                        {
                            return true;
                        }

                        break;
                    }
                // Any other purpose of t never matches.
                default:
                    {
                        break;
                    }
            }

            return false;
        }

        #endregion
    }
}
