/*
 * Virtual base for frame section templates, supplying the fallback answer to every query.
 * Geometry, stiffness and moment-curvature getters return 0, null or a fixed enum member. Tensile
 * and compressive capacity getters return double.MaxValue and double.MinValue, so an unspecialised
 * section reports no geometry and no limiting capacity. Overrides replace whichever getters a
 * section supports, and UpdateParameters is the hook for recomputing derived values. The three
 * Conv helpers are the only concrete logic, formatting values through a UnitSet.
 */
using Objects.Material;
using ResourcesManager;
using System;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using UtilityLibrary.Vector3F;

namespace Objects.Section
{
    [Serializable]
    public class FrameSectionTemplateBase : Template.TemplateBase
    {

        /// <summary>
        /// Both this method and GetFrameSectionType return their Elastic member by default.
        /// </summary>
        public virtual FrameTypeEnum GetFrameType()
        {
            return FrameTypeEnum.Elastic;
        }

        #region MOMENT_CURVATURE

        public virtual FrameSectionTypeEnum GetFrameSectionType()
        {
            return FrameSectionTypeEnum.Elastic;
        }
        
        /// <summary>
        /// Returns key 0 for both the XY and the XZ plane unless overridden.
        /// </summary>
        public virtual int GetMomentCurvatureXYKey()
        {
            return 0;
        }

        public virtual int GetMomentCurvatureXZKey()
        {
            return 0;
        }

        /// <summary>
        /// Bilinear is the default law for both planes.
        /// </summary>
        public virtual ConstitutiveLawModelEnum GetConstitutiveLawModelXY()
        {
            return ConstitutiveLawModelEnum.Bilinear;
        }

        public virtual ConstitutiveLawModelEnum GetConstitutiveLawModelXZ()
        {
            return ConstitutiveLawModelEnum.Bilinear;
        }
        #endregion MOMENT_CURVATURE

        #region MATERIAL

        /// <summary>
        /// Returns the enum member whose value is 0, obtained by casting; GetMaterialTypeXZ does
        /// the same.
        /// </summary>
        public virtual FrameSectionTemplateMaterialTypeEnum GetMaterialTypeXY()
        {
            return 0;
        }

        public virtual FrameSectionTemplateMaterialTypeEnum GetMaterialTypeXZ()
        {
            return 0;
        }

        public virtual int GetMaterialKey()
        {
            return 0;
        }

        public virtual int GetUnconfinedMaterialKey()
        {
            return 0;
        }

        public virtual int GetReinforcementMaterialKey()
        {
            return 0;
        }
        #endregion MATERIAL

        #region GEOMETRY

        /// <summary>
        /// Ny and Nz both default to 0, which also makes GetMonitoringPoints 0.
        /// </summary>
        public virtual int GetNy()
        {
            return 0;
        }

        public virtual int GetNz()
        {
            return 0;
        }

        /// <summary>
        /// Multiplies the two counts through the virtual getters, so an override of GetNy and GetNz
        /// alone still yields a matching total. For example, Ny 4 and Nz 5 give 20 points.
        /// </summary>
        public virtual int GetMonitoringPoints()
        {
            return GetNy() * GetNz();
        }
        
        #endregion

        /// <summary>
        /// Does nothing in the base; any recomputation has to come from an override.
        /// </summary>
        public virtual void UpdateParameters()
        {
        }

        /// <summary>
        /// Sets both offsets to 0 whatever Align is, discarding the values the caller passed in.
        /// </summary>
        public virtual void GetAlignment(FrameSectionAlignmentEnum Align, ref float dy, ref float dz)
        {
            dy = 0.0f;
            dz = 0.0f;
        }

        /// <summary>
        /// Returns null in the base, so callers must check for null before using the outline of a
        /// section that does not override this method.
        /// </summary>
        public virtual Vector3FCollection Polygon(FrameSectionAlignmentEnum Align = FrameSectionAlignmentEnum.MidleCenter, float dy = 0f, float dz = 0f)
        {
            return null;
        }

        public virtual float GetAltezzaUtile()
        {
            return 0f;
        }

        public virtual float GetH()
        {
            return 0f;
        }

        public virtual float GetB()
        {
            return 0f;
        }
        public virtual float GetMaxDimension()
        {
            return 0f;
        }

        /// <summary>
        /// Area and every stiffness product below return 0.0 here and ignore the material argument.
        /// </summary>
        public virtual double GetA()
        {
            return 0.0;
        }

        public virtual double GetEA(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetESy(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetESz(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetEIy(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetEIz(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetEIyz(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetGA(MaterialBase m)
        {
            return 0.0;
        }

        public virtual double GetGJt(MaterialBase m)
        {
            return 0.0;
        }

        #region MOMENT_CURVATURE

        public virtual double GetEIyo(MaterialBase m, MomentCurvature mc)
        {
            return 0.0;
        }

        public virtual double GetEIyt(MaterialBase m, MomentCurvature mc)
        {
            return 0.0;
        }

        public virtual double GetEIyc(MaterialBase m, MomentCurvature mc)
        {
            return 0.0;
        }

        public virtual double GetEIzo(MaterialBase m, MomentCurvature mc)
        {
            return 0.0;
        }

        public virtual double GetEIzt(MaterialBase m, MomentCurvature mc)
        {
            return 0.0;
        }

        public virtual double GetEIzc(MaterialBase m, MomentCurvature mc)
        {
            return 0.0;
        }

        /// <summary>
        /// Each capacity comes as a t and c pair. The t getters return double.MaxValue and the c
        /// getters return double.MinValue, so no finite value ever passes either limit.
        /// </summary>
        public virtual double GetMyUt(MaterialBase m, MomentCurvature mc)
        {
            return double.MaxValue;
        }

        public virtual double GetMyUc(MaterialBase m, MomentCurvature mc)
        {
            return double.MinValue;
        }

        public virtual double GetMyYt(MaterialBase m, MomentCurvature mc)
        {
            return double.MaxValue;
        }

        public virtual double GetMyYc(MaterialBase m, MomentCurvature mc)
        {
            return double.MinValue;
        }

        public virtual double GetMzYt(MaterialBase m, MomentCurvature mc)
        {
            return double.MaxValue;
        }

        public virtual double GetMzYc(MaterialBase m, MomentCurvature mc)
        {
            return double.MinValue;
        }

        public virtual double GetMzUt(MaterialBase m, MomentCurvature mc)
        {
            return double.MaxValue;
        }

        public virtual double GetMzUc(MaterialBase m, MomentCurvature mc)
        {
            return double.MinValue;
        }

        public virtual double GetUyrt(MaterialBase m, MomentCurvature mc)
        {
            return double.MaxValue;
        }

        public virtual double GetUyrc(MaterialBase m, MomentCurvature mc)
        {
            return double.MinValue;
        }

        public virtual double GetUzrt(MaterialBase m, MomentCurvature mc)
        {
            return double.MaxValue;
        }

        public virtual double GetUzrc(MaterialBase m, MomentCurvature mc)
        {
            return double.MinValue;
        }

        /// <summary>
        /// The Alfa getters return 0.0 and ignore both arguments.
        /// </summary>
        public virtual double GetAlfaUyt(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaUyc(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaRyt(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaRyc(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaUzt(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaUzc(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaRzt(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }

        public virtual double GetAlfaRzc(MaterialBase m, MomentCurvature mcXY)
        {
            return 0.0;
        }
        #endregion

        /// <summary>
        /// Converts val from base units to text with 2 fixed decimals, then replaces every comma
        /// with a period. The result therefore uses a period separator even under a culture with
        /// decimal commas: "12,50" becomes "12.50".
        /// </summary>
        public string ConvPure(UnitSet unit, float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Pure, false, 2, "F").Replace(',', '.');
        }

        /// <summary>
        /// Works like ConvPure, but for lengths and with 3 decimals; ConvLen2 below does the same
        /// for the Len2 dimension.
        /// </summary>
        public string ConvLen(UnitSet unit, float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Len, false, 3, "F").Replace(',', '.');
        }

        public string ConvLen2(UnitSet unit, float val)
        {
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Len2, false, 3, "F").Replace(',', '.');
        }
    }

}
