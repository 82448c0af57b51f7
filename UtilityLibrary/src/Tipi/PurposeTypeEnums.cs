/*
 * Answers questions about PurposeTypeEnum values with fixed switch tables: whether two purpose
 * types belong together, and what readable label, short category name or PNG file name a type has,
 * and which types make up its group. The pairwise tests come in several rule sets:
 * SamePurposeTypeGroupForPropertyControl picks one of three by the selected element type, while
 * SamePurposeTypeGroup and SamePurposeTypeGroupForFrameSection take no element.
 * GetPurposeTypeGroup reads the Ordering flags, so its result depends on those flags as well as on
 * its argument. TemplateAttribute ties a purpose type to an annotated member and uses
 * SamePurposeTypeGroup to decide whether an empty choice is offered.
 */
namespace UtilityLibrary.Tipi
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Every pairwise test here is symmetric, because each case accepts the second argument only
    /// from the same set that listed the first. A type with no case in a rule set gives false even
    /// when both arguments are equal, so "same type" does not imply "same group".
    /// </summary>
    public static class PurposeTypeManager
    {
        /// <summary>
        /// Inquire if two items belong to the same category for a property control
        /// </summary>
        public static bool SamePurposeTypeGroupForPropertyControl(ElementTypeEnum SelectedObject, PurposeTypeEnum PurposeType1, PurposeTypeEnum PurposeType2)
        {
            // Dispatch on the element type alone. GeometryPanel, Quad, Vertex and Solid share the
            // masonry-element rules, Truss has its own, and any other ElementTypeEnum value falls
            // through to the general two-argument rules.
            switch (SelectedObject)
            {
                case ElementTypeEnum.GeometryPanel:
                case ElementTypeEnum.Quad:
                case ElementTypeEnum.Vertex:
                case ElementTypeEnum.Solid:
                    // Example: (Quad, ConcreteBradeviaMaterial, FiberMaterial) returns true here,
                    // because the masonry-element rules put Fiber in the same set as the concrete
                    // material. The same pair under the general rules returns false.
                    return PurposeTypeManager.SamePurposeTypeGroupForPropertyControlMasonryElements(PurposeType1, PurposeType2);

                case ElementTypeEnum.Truss:
                    // Example: (Truss, MasonryMaterial, GeotecnicalMaterial) returns true, because
                    // only the truss rules join these two. Any of the masonry elements would
                    // return false for the same pair.
                    return PurposeTypeManager.SamePurposeTypeGroupForPropertyControlTruss(PurposeType1, PurposeType2);

                default:
                    // This is the private two-argument overload. The call is chosen by argument
                    // count, so it does not recurse into the public method.
                    return PurposeTypeManager.SamePurposeTypeGroupForPropertyControl(PurposeType1, PurposeType2);
            }
        }

        /// <summary>
        /// General property-control rules for elements outside the masonry and truss lists. Only
        /// one material set has more than one member; every other listed type matches only itself,
        /// and load types are never grouped with one another here.
        /// </summary>
        private static bool SamePurposeTypeGroupForPropertyControl(PurposeTypeEnum PurposeType1, PurposeTypeEnum PurposeType2)
        {
            // r stays false for any type without a case, for example GroupObjects,
            // LoadDynamicFunction, LoadCombination or All, whatever the second argument is.
            bool r = false;
            switch (PurposeType1)
            {
                case PurposeTypeEnum.AccSpectrum:
                    if (PurposeType2 == PurposeTypeEnum.AccSpectrum)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.Schema:
                    if (PurposeType2 == PurposeTypeEnum.Schema)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    if (PurposeType2 == PurposeTypeEnum.MomentCurvature)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.BeamColumn:
                    if (PurposeType2 == PurposeTypeEnum.BeamColumn)
                    {
                        r = true;
                    }
                    break;

                // Geotechnical material matches itself under these rules. The masonry-element
                // rules have no case for it and always return false.
                case PurposeTypeEnum.GeotecnicalMaterial:
                    if (PurposeType2 == PurposeTypeEnum.GeotecnicalMaterial)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MasonryMaterial:
                    if ((PurposeType2 == PurposeTypeEnum.MasonryMaterial))
                    {
                        r = true;
                    }
                    break;

                // Elastic, steel, concrete and wood are interchangeable here. Example:
                // (WoodMaterial, SteelMaterial) gives true, but (WoodMaterial, FiberMaterial)
                // gives false because Fiber is outside this set.
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                case PurposeTypeEnum.WoodMaterial:
                    if (PurposeType2 == PurposeTypeEnum.ElasticMaterial || PurposeType2 == PurposeTypeEnum.SteelMaterial || PurposeType2 == PurposeTypeEnum.ConcreteBradeviaMaterial || PurposeType2 == PurposeTypeEnum.WoodMaterial)
                    {
                        r = true;
                    }
                    break;

                // Fiber stands alone under these rules, although the truss and masonry-element
                // rules each put it in a wider material set.
                case PurposeTypeEnum.FiberMaterial:
                    if ((PurposeType2 == PurposeTypeEnum.FiberMaterial))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.RectangularSection:
                    if (PurposeType2 == PurposeTypeEnum.RectangularSection)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.SlabCompositeSection:
                    if ((PurposeType2 == PurposeTypeEnum.SlabCompositeSection))
                    {
                        r = true;
                    }
                    break;

                // Each load type from here down matches only itself. Example: (AreaLoad, LineLoad)
                // gives false, while SamePurposeTypeGroup gives true for the same pair.
                case PurposeTypeEnum.AreaLoad:
                    if (PurposeType2 == PurposeTypeEnum.AreaLoad)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.LineLoad:
                    if (PurposeType2 == PurposeTypeEnum.LineLoad)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.PointLoad:
                    if ((PurposeType2 == PurposeTypeEnum.PointLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.VaultLoad:
                    if ((PurposeType2 == PurposeTypeEnum.VaultLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.WindLoad:
                    if ((PurposeType2 == PurposeTypeEnum.WindLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.VehicleLoad:
                    if ((PurposeType2 == PurposeTypeEnum.VehicleLoad))
                    {
                        r = true;
                    }
                    break;

                default:
                    break;
            }

            return r;
        }

        /// <summary>
        /// Rules used when the selected element is a truss. Materials split into two sets of
        /// different make-up from the other rules, and several types present elsewhere have no case
        /// at all.
        /// </summary>
        public static bool SamePurposeTypeGroupForPropertyControlTruss(PurposeTypeEnum PurposeType1, PurposeTypeEnum PurposeType2)
        {
            // Defaults to false, which is also the result for ConcreteBradeviaMaterial,
            // WoodMaterial and SlabCompositeSection, since they have no case in this switch.
            bool r = false;
            switch (PurposeType1)
            {
                case PurposeTypeEnum.AccSpectrum:
                    if (PurposeType2 == PurposeTypeEnum.AccSpectrum)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.Schema:
                    if (PurposeType2 == PurposeTypeEnum.Schema)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    if (PurposeType2 == PurposeTypeEnum.MomentCurvature)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.BeamColumn:
                    if (PurposeType2 == PurposeTypeEnum.BeamColumn)
                    {
                        r = true;
                    }
                    break;

                // Masonry and geotechnical materials are interchangeable only under these truss
                // rules and the frame-section rule. Example: (GeotecnicalMaterial,
                // MasonryMaterial) gives true.
                case PurposeTypeEnum.MasonryMaterial:
                case PurposeTypeEnum.GeotecnicalMaterial:
                    if (PurposeType2 == PurposeTypeEnum.MasonryMaterial || PurposeType2 == PurposeTypeEnum.GeotecnicalMaterial)
                    {
                        r = true;
                    }
                    break;

                // Three-member set of elastic, steel and fiber. Example: (FiberMaterial,
                // ElasticMaterial) gives true, while (ConcreteBradeviaMaterial, SteelMaterial)
                // reaches no case and gives false.
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.FiberMaterial:
                    if (PurposeType2 == PurposeTypeEnum.ElasticMaterial || PurposeType2 == PurposeTypeEnum.SteelMaterial || PurposeType2 == PurposeTypeEnum.FiberMaterial)
                    {
                        r = true;
                    }
                    break;

                // Only the rectangular section has a case in this switch, so it matches itself
                // alone; a slab composite section never matches under truss rules.
                case PurposeTypeEnum.RectangularSection:
                    if ((PurposeType2 == PurposeTypeEnum.RectangularSection))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.AreaLoad:
                    if (PurposeType2 == PurposeTypeEnum.AreaLoad)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.LineLoad:
                    if (PurposeType2 == PurposeTypeEnum.LineLoad)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.PointLoad:
                    if ((PurposeType2 == PurposeTypeEnum.PointLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.VaultLoad:
                    if ((PurposeType2 == PurposeTypeEnum.VaultLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.WindLoad:
                    if ((PurposeType2 == PurposeTypeEnum.WindLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.VehicleLoad:
                    if ((PurposeType2 == PurposeTypeEnum.VehicleLoad))
                    {
                        r = true;
                    }
                    break;

                default:
                    break;
            }

            return r;
        }

        /// <summary>
        /// Rules for GeometryPanel, Quad, Vertex and Solid. These rules hold the widest material
        /// set of the three property-control rule sets, but masonry stays on its own.
        /// </summary>
        private static bool SamePurposeTypeGroupForPropertyControlMasonryElements(PurposeTypeEnum PurposeType1, PurposeTypeEnum PurposeType2)
        {
            // Also the result for GeotecnicalMaterial and for any type without a case, such as
            // GroupObjects or LoadDynamicFunction.
            bool r = false;
            switch (PurposeType1)
            {
                case PurposeTypeEnum.Schema:
                    if (PurposeType2 == PurposeTypeEnum.Schema)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    if (PurposeType2 == PurposeTypeEnum.AccSpectrum)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    if (PurposeType2 == PurposeTypeEnum.MomentCurvature)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.BeamColumn:
                    if (PurposeType2 == PurposeTypeEnum.BeamColumn)
                    {
                        r = true;
                    }
                    break;

                // Masonry matches only masonry here. Example: (MasonryMaterial, ElasticMaterial)
                // gives false, though SamePurposeTypeGroup returns true for it.
                case PurposeTypeEnum.MasonryMaterial:
                    if ((PurposeType2 == PurposeTypeEnum.MasonryMaterial))
                    {
                        r = true;
                    }
                    break;

                // Five interchangeable materials: the four of the general rules plus fiber.
                // Example: (FiberMaterial, WoodMaterial) gives true here but false under the
                // general rules.
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                case PurposeTypeEnum.WoodMaterial:
                case PurposeTypeEnum.FiberMaterial:
                    if (PurposeType2 == PurposeTypeEnum.ElasticMaterial || PurposeType2 == PurposeTypeEnum.SteelMaterial || PurposeType2 == PurposeTypeEnum.ConcreteBradeviaMaterial || PurposeType2 == PurposeTypeEnum.WoodMaterial || PurposeType2 == PurposeTypeEnum.FiberMaterial)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.RectangularSection:
                    if ((PurposeType2 == PurposeTypeEnum.RectangularSection))
                    {
                        r = true;
                    }
                    break;

                // Slab composite sections match themselves here, unlike under the truss rules;
                // they still do not pair with rectangular sections.
                case PurposeTypeEnum.SlabCompositeSection:
                    if ((PurposeType2 == PurposeTypeEnum.SlabCompositeSection))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.AreaLoad:
                    if (PurposeType2 == PurposeTypeEnum.AreaLoad)
                    {
                        r = true;
                    }
                    break;

                // Load cases match only themselves, as in the other two property-control rule
                // sets; their order in this switch has no effect.
                case PurposeTypeEnum.VehicleLoad:
                    if ((PurposeType2 == PurposeTypeEnum.VehicleLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.LineLoad:
                    if (PurposeType2 == PurposeTypeEnum.LineLoad)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.PointLoad:
                    if ((PurposeType2 == PurposeTypeEnum.PointLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.VaultLoad:
                    if ((PurposeType2 == PurposeTypeEnum.VaultLoad))
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.WindLoad:
                    if ((PurposeType2 == PurposeTypeEnum.WindLoad))
                    {
                        r = true;
                    }
                    break;

                default:
                    break;
            }

            return r;
        }

        /// <summary>
        /// Broad grouping that is independent of the element. All seven material types form one
        /// group, the two section types form one, and the six load types form one with
        /// LoadCombination, the group the load generation asks for. GroupObjects and
        /// LoadDynamicFunction match only themselves.
        /// </summary>
        public static bool SamePurposeTypeGroup(PurposeTypeEnum PurposeType1, PurposeTypeEnum PurposeType2)
        {
            // r stays false for types without a case, such as All, Sezioni_Asta_DoppioT,
            // ConcreteMaterial or ConcreteMultiLinearPlasticMaterial, even when both arguments are
            // the same value.
            bool r = false;
            switch (PurposeType1)
            {
                case PurposeTypeEnum.Schema:
                    if (PurposeType2 == PurposeTypeEnum.Schema)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    if (PurposeType2 == PurposeTypeEnum.AccSpectrum)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    if (PurposeType2 == PurposeTypeEnum.MomentCurvature)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.BeamColumn:
                    if (PurposeType2 == PurposeTypeEnum.BeamColumn)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.GroupObjects:
                    if (PurposeType2 == PurposeTypeEnum.GroupObjects)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    if (PurposeType2 == PurposeTypeEnum.LoadDynamicFunction)
                    {
                        r = true;
                    }
                    break;

                // Example: (GeotecnicalMaterial, FiberMaterial) gives true, because any two of the
                // seven listed materials match.
                case PurposeTypeEnum.MasonryMaterial:
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                case PurposeTypeEnum.WoodMaterial:
                case PurposeTypeEnum.GeotecnicalMaterial:
                case PurposeTypeEnum.FiberMaterial:
                    if (PurposeType2 == PurposeTypeEnum.ElasticMaterial || PurposeType2 == PurposeTypeEnum.MasonryMaterial || PurposeType2 == PurposeTypeEnum.SteelMaterial || PurposeType2 == PurposeTypeEnum.ConcreteBradeviaMaterial || PurposeType2 == PurposeTypeEnum.WoodMaterial || PurposeType2 == PurposeTypeEnum.GeotecnicalMaterial || PurposeType2 == PurposeTypeEnum.FiberMaterial)
                    {
                        r = true;
                    }
                    break;

                // Sezioni_Asta_DoppioT is not part of this set; it has no case here and never
                // matches.
                case PurposeTypeEnum.RectangularSection:
                case PurposeTypeEnum.SlabCompositeSection:
                    if (PurposeType2 == PurposeTypeEnum.RectangularSection || PurposeType2 == PurposeTypeEnum.SlabCompositeSection)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.WindLoad:
                case PurposeTypeEnum.VaultLoad:
                case PurposeTypeEnum.VehicleLoad:
                // Example: (LoadCombination, VehicleLoad) gives true, and
                // TemplateAttribute.AddNothingItem depends on this load set when it tests against
                // AreaLoad.
                case PurposeTypeEnum.LoadCombination:
                    if (PurposeType2 == PurposeTypeEnum.AreaLoad || PurposeType2 == PurposeTypeEnum.LineLoad || PurposeType2 == PurposeTypeEnum.PointLoad || PurposeType2 == PurposeTypeEnum.WindLoad || PurposeType2 == PurposeTypeEnum.VaultLoad || PurposeType2 == PurposeTypeEnum.VehicleLoad || PurposeType2 == PurposeTypeEnum.LoadCombination)
                    {
                        r = true;
                    }
                    break;

                default:
                    break;
            }

            return r;
        }

        /// <summary>
        /// Frame-section rule. Masonry and geotechnical materials form one group. Elastic, steel,
        /// concrete, wood and fiber form another. Sections (with the double-T here) and loads group
        /// as in SamePurposeTypeGroup. Schema, BeamColumn and LoadDynamicFunction give false.
        /// </summary>
        public static bool SamePurposeTypeGroupForFrameSection(PurposeTypeEnum PurposeType1, PurposeTypeEnum PurposeType2)
        {
            // r stays false for types without a case, including those named in the summary plus
            // All and LoadCombination.
            bool r = false;
            switch (PurposeType1)
            {
                case PurposeTypeEnum.AccSpectrum:
                    if (PurposeType2 == PurposeTypeEnum.AccSpectrum)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    if (PurposeType2 == PurposeTypeEnum.MomentCurvature)
                    {
                        r = true;
                    }
                    break;

                // GroupObjects matches only itself, the same as in SamePurposeTypeGroup.
                case PurposeTypeEnum.GroupObjects:
                    if (PurposeType2 == PurposeTypeEnum.GroupObjects)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.MasonryMaterial:
                case PurposeTypeEnum.GeotecnicalMaterial:
                    if (PurposeType2 == PurposeTypeEnum.MasonryMaterial || PurposeType2 == PurposeTypeEnum.GeotecnicalMaterial)
                    {
                        r = true;
                    }
                    break;

                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                case PurposeTypeEnum.WoodMaterial:
                case PurposeTypeEnum.FiberMaterial:
                    if (PurposeType2 == PurposeTypeEnum.ElasticMaterial || PurposeType2 == PurposeTypeEnum.SteelMaterial || PurposeType2 == PurposeTypeEnum.ConcreteBradeviaMaterial || PurposeType2 == PurposeTypeEnum.WoodMaterial || PurposeType2 == PurposeTypeEnum.FiberMaterial)
                    {
                        r = true;
                    }
                    break;

                // Three section types are interchangeable. Example: (Sezioni_Asta_DoppioT,
                // SlabCompositeSection) gives true, while SamePurposeTypeGroup gives false for the
                // same pair.
                case PurposeTypeEnum.RectangularSection:
                case PurposeTypeEnum.Sezioni_Asta_DoppioT:
                case PurposeTypeEnum.SlabCompositeSection:
                    if (PurposeType2 == PurposeTypeEnum.RectangularSection || PurposeType2 == PurposeTypeEnum.Sezioni_Asta_DoppioT || PurposeType2 == PurposeTypeEnum.SlabCompositeSection)
                    {
                        r = true;
                    }
                    break;

                // LoadCombination has no case in this rule set. Example: (LoadCombination,
                // AreaLoad) gives false here but true in SamePurposeTypeGroup.
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.WindLoad:
                case PurposeTypeEnum.VaultLoad:
                case PurposeTypeEnum.VehicleLoad:
                    if (PurposeType2 == PurposeTypeEnum.AreaLoad || PurposeType2 == PurposeTypeEnum.LineLoad || PurposeType2 == PurposeTypeEnum.PointLoad || PurposeType2 == PurposeTypeEnum.WindLoad || PurposeType2 == PurposeTypeEnum.VaultLoad || PurposeType2 == PurposeTypeEnum.VehicleLoad)
                    {
                        r = true;
                    }
                    break;

                default:
                    break;
            }

            return r;
        }

        /// <summary>
        /// Maps a purpose type to a readable plural label, one per type. Grouping plays no part:
        /// each material, load and section type gets its own label.
        /// </summary>
        public static string GetCategoryTemplateName(PurposeTypeEnum PurposeType)
        {
            // Empty string is what any type without a case returns, for example LoadCombination or
            // Sezioni_Asta_DoppioT, so callers must handle "" as a result.
            string Tname = "";
            switch (PurposeType)
            {
                // All is the only value that gets a label here but gets nothing from the grouping
                // and naming methods below.
                case PurposeTypeEnum.All:
                    Tname = "All";
                    break;

                case PurposeTypeEnum.GeotecnicalMaterial:
                    Tname = "Geotecnical Materials";
                    break;

                case PurposeTypeEnum.MasonryMaterial:
                    Tname = "Masonry Materials";
                    break;

                case PurposeTypeEnum.FiberMaterial:
                    Tname = "Fiber Materials";
                    break;

                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                    Tname = "Concrete Materials";
                    break;

                case PurposeTypeEnum.WoodMaterial:
                    Tname = "Wood Materials";
                    break;

                case PurposeTypeEnum.SteelMaterial:
                    Tname = "Steel Materials";
                    break;

                case PurposeTypeEnum.ElasticMaterial:
                    Tname = "Elastic Materials";
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    Tname = "LoadFunctions";
                    break;

                case PurposeTypeEnum.AreaLoad:
                    Tname = "Area loads";
                    break;

                case PurposeTypeEnum.LineLoad:
                    Tname = "Line loads";
                    break;

                case PurposeTypeEnum.PointLoad:
                    Tname = "Point loads";
                    break;

                case PurposeTypeEnum.VaultLoad:
                    Tname = "Vault loads";
                    break;

                case PurposeTypeEnum.WindLoad:
                    Tname = "Wind loads";
                    break;

                case PurposeTypeEnum.GroupObjects:
                    Tname = "Group objects";
                    break;

                case PurposeTypeEnum.RectangularSection:
                    Tname = "Rectangular Sections";
                    break;

                case PurposeTypeEnum.SlabCompositeSection:
                    Tname = "Slab composite sections";
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    Tname = "Moment Curvature";
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    Tname = "Spectral accelerations";
                    break;

                // The vehicle label omits the word "load", unlike the other load labels.
                case PurposeTypeEnum.VehicleLoad:
                    Tname = "Vehicles";
                    break;

                case PurposeTypeEnum.Schema:
                    Tname = "Schema";
                    break;

                case PurposeTypeEnum.BeamColumn:
                    Tname = "Beam-Column";
                    break;

                default:
                    break;
            }

            return Tname;
        }

        /// <summary>
        /// Maps a purpose type to the name of its broad group, such as "Materials", "Sections" or
        /// "Loads". Single-member groups return their own name.
        /// </summary>
        public static string GetPurposeTypeGroupName(PurposeTypeEnum p)
        {
            string result = "";

            // The switch has no default branch, so result keeps its initial "" for any unlisted
            // type, such as All or LoadCombination.
            switch (p)
            {
                case PurposeTypeEnum.MasonryMaterial:
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                case PurposeTypeEnum.WoodMaterial:
                case PurposeTypeEnum.GeotecnicalMaterial:
                    result = "Materials";
                    break;

                case PurposeTypeEnum.RectangularSection:
                case PurposeTypeEnum.SlabCompositeSection:
                    result = "Sections";
                    break;

                // All six load types share "Loads", matching the load set of SamePurposeTypeGroup
                // without LoadCombination.
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.WindLoad:
                case PurposeTypeEnum.VaultLoad:
                case PurposeTypeEnum.VehicleLoad:
                    result = "Loads";
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    result = "LoadFunctions";
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    result = "Moment Curvature";
                    break;

                case PurposeTypeEnum.GroupObjects:
                    result = "GroupObjects";
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    result = "Spectral Acceleration";
                    break;

                case PurposeTypeEnum.BeamColumn:
                    result = "Beam-Column";
                    break;

                case PurposeTypeEnum.Schema:
                    result = "Schema";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps a purpose type to a short, mostly single-word category name. It returns an empty
        /// string for any unlisted type, because the switch has no default.
        /// </summary>
        public static string GetNameCategory(PurposeTypeEnum p)
        {
            string NameCategory = "";

            switch (p)
            {
                case PurposeTypeEnum.SteelMaterial:
                    NameCategory = "Steel";
                    break;

                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                    NameCategory = "Concrete";
                    break;

                case PurposeTypeEnum.ElasticMaterial:
                    NameCategory = "Elastic";
                    break;

                case PurposeTypeEnum.WoodMaterial:
                    NameCategory = "Wood";
                    break;

                case PurposeTypeEnum.MasonryMaterial:
                    NameCategory = "Masonry";
                    break;

                case PurposeTypeEnum.GeotecnicalMaterial:
                    NameCategory = "Geothecnical material";
                    break;

                case PurposeTypeEnum.FiberMaterial:
                    NameCategory = "Fiber";
                    break;

                // The rectangular section gets the generic name "Section", and no other section
                // type has a case here.
                case PurposeTypeEnum.RectangularSection:
                    NameCategory = "Section";
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    NameCategory = "LoadFunctions";
                    break;

                case PurposeTypeEnum.AreaLoad:
                    NameCategory = "AreaLoad";
                    break;

                case PurposeTypeEnum.PointLoad:
                    NameCategory = "PointLoad";
                    break;

                case PurposeTypeEnum.LineLoad:
                    NameCategory = "LineLoad";
                    break;

                case PurposeTypeEnum.VaultLoad:
                    NameCategory = "VaultLoad";
                    break;

                case PurposeTypeEnum.WindLoad:
                    NameCategory = "WindLoad";
                    break;

                // The vehicle load returns "Vehicles", the same word used by
                // GetCategoryTemplateName, instead of a name built from the enum value.
                case PurposeTypeEnum.VehicleLoad:
                    NameCategory = "Vehicles";
                    break;

                case PurposeTypeEnum.GroupObjects:
                    NameCategory = "GroupObjects";
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    NameCategory = "MomentCurvature";
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    NameCategory = "SpectralAcceleration";
                    break;

                case PurposeTypeEnum.Schema:
                    NameCategory = "Schema";
                    break;

                case PurposeTypeEnum.BeamColumn:
                    NameCategory = "Beam-Column";
                    break;
            }

            return NameCategory;
        }

        /// <summary>
        /// Ritorna una lista dei tipi che appartengono alle "famiglie " passate come parametro
        /// </summary>
        /// <param > PurposeType "Famiglia" richiesta</param>
        public static List<PurposeTypeEnum> GetPurposeTypeGroup(PurposeTypeEnum PurposeType, bool GetAllPurposeType = true)
        {
            // A new list is built on each call, so callers may change it without affecting later
            // calls. Insertion order below is the order of the result.
            List<PurposeTypeEnum> types = new List<PurposeTypeEnum>();

            // Any input from a set returns the whole set, and members are added whether or not the
            // input itself would be. Example: with Ordering.AV false, VaultLoad as input returns a
            // list without VaultLoad.
            switch (PurposeType)
            {
                // This material set also takes ConcreteMultiLinearPlasticMaterial and
                // ConcreteMaterial as input, which SamePurposeTypeGroup treats as belonging to no
                // group.
                case PurposeTypeEnum.MasonryMaterial:
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                case PurposeTypeEnum.WoodMaterial:
                case PurposeTypeEnum.GeotecnicalMaterial:
                case PurposeTypeEnum.FiberMaterial:
                case PurposeTypeEnum.ConcreteMultiLinearPlasticMaterial:
                case PurposeTypeEnum.ConcreteMaterial:
                    // These four materials are always returned first, whatever GetAllPurposeType
                    // and the Ordering flags hold.
                    types.Add(PurposeTypeEnum.ElasticMaterial);
                    types.Add(PurposeTypeEnum.MasonryMaterial);
                    types.Add(PurposeTypeEnum.SteelMaterial);
                    types.Add(PurposeTypeEnum.FiberMaterial);
                    // With GetAllPurposeType false, the optional materials depend on the Ordering
                    // flags, giving four to six entries.
                    if (!GetAllPurposeType)
                    {
                        // Example: GetPurposeTypeGroup(SteelMaterial, false) with Ordering.F true
                        // and Ordering.B false gives Elastic, Masonry, Steel, Fiber,
                        // ConcreteBradevia.
                        if (Ordering.F)
                        {
                            types.Add(PurposeTypeEnum.ConcreteBradeviaMaterial);
                        }
                        // Ordering.B is read again in the load set below, so one flag governs both
                        // GeotecnicalMaterial here and VehicleLoad there.
                        if (Ordering.B)
                        {
                            types.Add(PurposeTypeEnum.GeotecnicalMaterial);
                        }
                    }
                    else
                    {
                        // With the default GetAllPurposeType true, the Ordering flags are ignored
                        // and the list always has eight entries, ending with these four.
                        types.Add(PurposeTypeEnum.ConcreteBradeviaMaterial);
                        types.Add(PurposeTypeEnum.ConcreteMultiLinearPlasticMaterial);
                        types.Add(PurposeTypeEnum.ConcreteMaterial);
                        types.Add(PurposeTypeEnum.GeotecnicalMaterial);
                    }

                    break;

                // Either section type returns both, in the same order; Sezioni_Asta_DoppioT has no
                // case and yields an empty list.
                case PurposeTypeEnum.RectangularSection:
                case PurposeTypeEnum.SlabCompositeSection:
                    types.Add(PurposeTypeEnum.RectangularSection);
                    types.Add(PurposeTypeEnum.SlabCompositeSection);
                    break;

                // Load inputs ignore GetAllPurposeType entirely. Area, line and point loads are
                // always included, so the list has three to five entries.
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.WindLoad:
                case PurposeTypeEnum.VaultLoad:
                case PurposeTypeEnum.VehicleLoad:
                    types.Add(PurposeTypeEnum.AreaLoad);
                    types.Add(PurposeTypeEnum.LineLoad);
                    types.Add(PurposeTypeEnum.PointLoad);
                    // Example: with Ordering.AV true and Ordering.B false, any load input returns
                    // AreaLoad, LineLoad, PointLoad, VaultLoad.
                    if (Ordering.AV)
                    {
                        types.Add(PurposeTypeEnum.VaultLoad);
                    }
                    if (Ordering.B)
                    {
                        types.Add(PurposeTypeEnum.VehicleLoad);
                    }

                    break;

                // The types from here down form groups of one and return a list holding just the
                // input.
                case PurposeTypeEnum.GroupObjects:
                    types.Add(PurposeTypeEnum.GroupObjects);
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    types.Add(PurposeTypeEnum.AccSpectrum);
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    types.Add(PurposeTypeEnum.MomentCurvature);
                    break;

                case PurposeTypeEnum.Schema:
                    types.Add(PurposeTypeEnum.Schema);
                    break;

                case PurposeTypeEnum.BeamColumn:
                    types.Add(PurposeTypeEnum.BeamColumn);
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    types.Add(PurposeTypeEnum.LoadDynamicFunction);
                    break;
            }
            // Inputs with no case, such as All or LoadCombination, return an empty list, not null.
            return types;
        }

        /// <summary>
        /// Maps a purpose type to a PNG file name. The result is never empty, because the default
        /// branch supplies a shared file name.
        /// </summary>
        public static string GetFileName(PurposeTypeEnum PurposeType)
        {
            string Icona = "";
            switch (PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    Icona = "MaterialMasonry.png";
                    break;

                case PurposeTypeEnum.FiberMaterial:
                    Icona = "MaterialFiber.png";
                    break;

                case PurposeTypeEnum.ConcreteBradeviaMaterial:
                    Icona = "MaterialiCalcestruzzo.png";
                    break;

                case PurposeTypeEnum.SteelMaterial:
                    Icona = "SteelMaterials.png";
                    break;

                case PurposeTypeEnum.ElasticMaterial:
                    Icona = "MaterialElastic.png";
                    break;

                case PurposeTypeEnum.AreaLoad:
                    Icona = "LoadArea.png";
                    break;

                case PurposeTypeEnum.LineLoad:
                    Icona = "LoadLine.png";
                    break;

                case PurposeTypeEnum.PointLoad:
                    Icona = "LoadForce.png";
                    break;

                case PurposeTypeEnum.WindLoad:
                    Icona = "LoadWind.png";
                    break;

                case PurposeTypeEnum.VaultLoad:
                    Icona = "LoadVault.png";
                    break;

                // Several types with no own image share this file name with the default branch, so
                // changing it here alone leaves the other cases unchanged.
                case PurposeTypeEnum.GroupObjects:
                    Icona = "MB_0029_programs.png";
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    Icona = "MB_0029_programs.png";
                    break;

                case PurposeTypeEnum.RectangularSection:
                    Icona = "MB_0029_programs.png";
                    break;

                case PurposeTypeEnum.SlabCompositeSection:
                    Icona = "MB_0029_programs.png";
                    break;

                case PurposeTypeEnum.AccSpectrum:
                    Icona = "MB_0029_programs.png";
                    break;

                case PurposeTypeEnum.VehicleLoad:
                    Icona = "LoadVehicle.png";
                    break;

                case PurposeTypeEnum.Schema:
                    Icona = "Icona_section.png";
                    break;

                case PurposeTypeEnum.GeotecnicalMaterial:
                    Icona = "MB_0042_apps4.png";
                    break;

                case PurposeTypeEnum.BeamColumn:
                    Icona = "MB_0029_programs.png";
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    Icona = "Icona_Schema_LoadFunction.png";
                    break;

                // Catches every type without its own case, such as All or LoadCombination.
                default:
                    Icona = "MB_0029_programs.png";
                    break;
            }
            return Icona;
        }
    }

    /// <summary>
    /// Attribute that marks a member with the purpose type of the templates it uses and with an
    /// option to add an empty choice. AddNothingItem combines that option with rules of its own.
    /// </summary>
    public class TemplateAttribute : Attribute
    {
        public PurposeTypeEnum PurposeType;
        /// <summary>
        /// Set from the constructor. It forces AddNothingItem to true but cannot make it false.
        /// </summary>
        public bool AddNone;

        /// <summary>
        /// AddNone defaults to false, so [Template(PurposeTypeEnum.X)] relies only on the
        /// type-based rules in AddNothingItem.
        /// </summary>
        public TemplateAttribute(PurposeTypeEnum PurposeType, bool AddNone = false)
        {
            this.PurposeType = PurposeType;
            this.AddNone = AddNone;
        }

        /// <summary>
        /// Three independent checks, any of which sets result to true. None resets it to false, so
        /// their order does not change the outcome.
        /// </summary>
        public bool AddNothingItem()
        {
            bool result = false;
            // True for the six load types and LoadCombination, because SamePurposeTypeGroup puts
            // them all in one set with AreaLoad. Example: a LoadCombination attribute with AddNone
            // false still returns true.
            if (PurposeTypeManager.SamePurposeTypeGroup(this.PurposeType, PurposeTypeEnum.AreaLoad))
            {
                result = true;
            }
            // Geotechnical material is the only non-load type that gets an empty choice without
            // AddNone.
            if (this.PurposeType == PurposeTypeEnum.GeotecnicalMaterial)
            {
                result = true;
            }
            if (this.AddNone)
            {
                result = true;
            }
            // Example: TemplateAttribute(SteelMaterial) returns false, since it fails both type
            // checks and AddNone is false.
            return result;
        }
    }
}
