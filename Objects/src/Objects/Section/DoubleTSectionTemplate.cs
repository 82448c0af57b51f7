/*
 * Describes a section made of three stacked rectangles: a bottom flange, a centred web and a top
 * flange. Each has its own width, height and pair of y/z counts, and all are persisted through
 * attribute-tagged properties. The geometry fields feed GetA, GetH, GetMaxDimension, GetElasticIz,
 * GetW_pl_Z and the outline built by Polygon. The stiffness, moment, strain and alfa getters pick
 * their source per bending plane from _MaterialTypeXY or _MaterialTypeXZ, reading either a
 * MaterialBase combined with a section property or a MomentCurvature record. Polygon calls
 * GetAlignment before placing any vertex, so the alignment offsets are applied to every point of
 * the outline.
 */
using TeltaZo;
using System;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;
using Objects.Material;
using Objects.Section;
using UtilityLibrary.Units;

namespace Objects.Section
{
    /// <summary>
    /// Tagged both for standard .NET serialization and for the Serialize attribute under a fixed
    /// type string, which stays the same if the class is moved or renamed.
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.DoubleTSectionTemplate")]
    public class DoubleTSectionTemplate : FrameSectionTemplateBase
    {
        /// <summary>
        /// Widths of the bottom flange, top flange and web. Polygon uses half of each as the z
        /// half-extent of that rectangle, and GetA pairs each with the matching height below.
        /// </summary>
        float _binf;
        float _bsup;
        float _blat;
        /// <summary>
        /// Heights of the bottom flange, top flange and web. The web is centred on the origin in y,
        /// the bottom flange sits below it and the top flange above it, so GetH is the sum of the
        /// three.
        /// </summary>
        float _hinf;
        float _hsup;
        float _hlat;

        /// <summary>
        /// Stored and serialized through R, but none of the geometry or stiffness methods in this
        /// class read it.
        /// </summary>
        float _R;

        /// <summary>
        /// Counts along y and z for the bottom flange, top flange and web. GetNy and GetNz return
        /// the sums across the three parts.
        /// </summary>
        Int32 _NyBinf;
        Int32 _NzBinf;
        Int32 _NyBsup;
        Int32 _NzBsup;
        Int32 _Nylat;
        Int32 _Nzlat;

        /// <summary>
        /// _materialKey is shared by MaterialKey and ConfinedMaterialKey. The unconfined and
        /// reinforcement keys are handed out by their getters only while _isReinforced is true.
        /// </summary>
        Int32 _materialKey;
        Int32 _MomentCurvatureXYKey;
        Int32 _MomentCurvatureXZKey;
        Int32 _reinforcementMaterialKey;
        Int32 _unconfinedMaterialKey;

        bool _isReinforced;

        /// <summary>
        /// Chooses, separately for each bending plane, whether the getters compute from a material
        /// or read a moment-curvature record. Any other enum value makes those getters return 0.
        /// </summary>
        FrameSectionTemplateMaterialTypeEnum _MaterialTypeXY;
        FrameSectionTemplateMaterialTypeEnum _MaterialTypeXZ;

        FrameSectionTypeEnum _FrameSectionType;
        FrameTypeEnum _FrameType;

        /// <summary>
        /// Kept per plane and returned unchanged by GetConstitutiveLawModelXY/XZ. No calculation in
        /// this class reads them.
        /// </summary>
        ConstitutiveLawModelEnum _ConstitutiveLawModelXY;
        ConstitutiveLawModelEnum _ConstitutiveLawModelXZ;

        bool _IsNonLinearMomentCurvatureXY;
        bool _IsNonLinearMomentCurvatureXZ;

        public float Df { get { return 0; } }
        public float Dw { get { return 0; } }
        public float dw { get { return 0; } }

        public float Bf { get { return 0; } }
        public float Bw { get { return 0; } }

        public float bf { get { return 0; } }
        public float bw { get { return 0; } }
       
        /// <summary>
        /// Returns the same fixed message for every unit set; the unit argument is never read.
        /// </summary>
        public string ReinforcementInfo(UnitSet unit)
        {
            return "ReinforcementInfo Function does not implemented for Double T sections";
        }

        private void GetReinforcementInfoLine(
           ref string ret,
           float L,
           Int32 Nferri,
           float diam,
           float abscissa,
           bool isYconstant,
           UnitSet unit)
        { }

        public void GetReinforcementCoordinate(ref List<float> yCoord,
                                               ref List<float> zCoord,
                                               float L,
                                               Int32 Nferri,
                                               float diam,
                                               float abscissa,
                                               bool isYconstant)
        {
        }

        /// <summary>
        /// Every SavedToDb attribute in this class names the same table, so all tagged properties
        /// map to one record. A property without the tag, such as ConfinedMaterialKey, is not
        /// marked for saving.
        /// </summary>
        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public Int32 ReinforcementMaterialKey { get => _reinforcementMaterialKey; set => _reinforcementMaterialKey = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public FrameSectionTemplateMaterialTypeEnum MaterialTypeXY { get => _MaterialTypeXY; set => _MaterialTypeXY = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public FrameSectionTemplateMaterialTypeEnum MaterialTypeXZ { get => _MaterialTypeXZ; set => _MaterialTypeXZ = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public Int32 MaterialKey { get => _materialKey; set => _materialKey = value; }
        /// <summary>
        /// Alias of MaterialKey over the same field, so setting either one changes both. It carries
        /// no persistence attributes of its own.
        /// </summary>
        public Int32 ConfinedMaterialKey { get => _materialKey; set => _materialKey = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public Int32 MomentCurvatureXYKey { get => _MomentCurvatureXYKey; set => _MomentCurvatureXYKey = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public Int32 MomentCurvatureXZKey { get => _MomentCurvatureXZKey; set => _MomentCurvatureXZKey = value; }

        /// <summary>
        /// Counts are tagged Pure (dimensionless), unlike the Len-tagged geometry properties below,
        /// so the two groups carry different dimension metadata.
        /// </summary>
        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Pure)]
        [Serialize()]
        public Int32 NyBinf { get => _NyBinf; set => _NyBinf = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Pure)]
        [Serialize()]
        public Int32 NzBinf { get => _NzBinf; set => _NzBinf = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Pure)]
        [Serialize()]
        public Int32 NyBsup { get => _NyBsup; set => _NyBsup = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Pure)]
        [Serialize()]
        public Int32 NzBsup { get => _NzBsup; set => _NzBsup = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Pure)]
        [Serialize()]
        public Int32 Nylat { get => _Nylat; set => _Nylat = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Pure)]
        [Serialize()]
        public Int32 Nzlat { get => _Nzlat; set => _Nzlat = value; }

        /// <summary>
        /// The geometry setters write the field directly with no range check. A zero or negative
        /// width or height is accepted and flows straight into GetA, GetH, GetElasticIz and
        /// Polygon.
        /// </summary>
        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float Binf { get => _binf; set => _binf = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float Bsup { get => _bsup; set => _bsup = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float Blat { get => _blat; set => _blat = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float Hinf { get => _hinf; set => _hinf = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float Hsup { get => _hsup; set => _hsup = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float Hlat { get => _hlat; set => _hlat = value; }

        /// <summary>
        /// Len-tagged like the other dimensions, but only stored; no method here uses it.
        /// </summary>
        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Serialize()]
        public float R { get => _R; set => _R = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public FrameTypeEnum FrameType { get => _FrameType; set => _FrameType = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public FrameSectionTypeEnum FrameSectionType { get => _FrameSectionType; set => _FrameSectionType = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DefaultVal(true)]
        [Serialize()]
        public bool IsNonLinearMomentCurvatureXZ { get => _IsNonLinearMomentCurvatureXZ; set => _IsNonLinearMomentCurvatureXZ = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [DefaultVal(true)]
        [Serialize()]
        public bool IsNonLinearMomentCurvatureXY { get => _IsNonLinearMomentCurvatureXY; set => _IsNonLinearMomentCurvatureXY = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public ConstitutiveLawModelEnum ConstitutiveLawModelXY { get => _ConstitutiveLawModelXY; set => _ConstitutiveLawModelXY = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public ConstitutiveLawModelEnum ConstitutiveLawModelXZ { get => _ConstitutiveLawModelXZ; set => _ConstitutiveLawModelXZ = value; }

        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public Int32 UnconfinedMaterialKey { get => _unconfinedMaterialKey; set => _unconfinedMaterialKey = value; }

        /// <summary>
        /// Gates GetUnconfinedMaterialKey and GetReinforcementMaterialKey. While it is false, both
        /// return -1 whatever keys are stored.
        /// </summary>
        [SavedToDb("dbo.DoubleTSectionTemplate")]
        [Serialize()]
        public bool IsReinforced { get => _isReinforced; set => _isReinforced = value; }

        /// <summary>
        /// Sets only PurposeType. Every dimension, count and key starts at 0, and every enum field
        /// starts at its zero value.
        /// </summary>
        public DoubleTSectionTemplate()
        {
            this.PurposeType = PurposeTypeEnum.Sezioni_Asta_DoppioT;
        }

        /// <summary>
        /// b_w and h_w become the web's Blat and Hlat, and nyW/nzW become Nylat/Nzlat. The counts
        /// default to 0 when omitted, so a section can be built from dimensions and a material key
        /// alone.
        /// </summary>
        public DoubleTSectionTemplate(
            String id,
            float b_inf,
            float b_sup,
            float b_w,
            float h_inf,
            float h_sup,
            float h_w,
            Int32 materialKey,
            Int32 nyBinf = 0,
            Int32 nzBinf = 0,
            Int32 nyBsup = 0,
            Int32 nzBsup = 0,
            Int32 nyW = 0,
            Int32 nzW = 0)
            : this()
        {
            // The id argument is stored as the inherited Name.
            this.Name = id;
            this.Binf = b_inf;
            this.Bsup = b_sup;
            this.Blat = b_w;
            this.Hinf = h_inf;
            this.Hsup = h_sup;
            this.Hlat = h_w;

            this.PurposeType = PurposeTypeEnum.Sezioni_Asta_DoppioT;

            this.MaterialKey = materialKey;
            this.NyBinf = nyBinf;
            this.NzBinf = nzBinf;
            this.NyBsup = nyBsup;
            this.NzBsup = nzBsup;
            this.Nylat = nyW;
            this.Nzlat = nzW;

            // UpdateParameters runs after every property is assigned, so an override in a derived
            // class sees the full geometry. In this class its body is empty.
            this.UpdateParameters();
        }

        public double GetElasticIy()
        {
            double iy = 0;
            return iy;
        }

        public double GetW_pl_Y()
        {
            double wply = 0;
            return wply;
        }

        public double GetW_el_Y()
        {
            double wely = 0;
            return wely;
        }

        /// <summary>
        /// Returns the key stored through MomentCurvatureXYKey with no check that it refers to an
        /// existing record.
        /// </summary>
        public override int GetMomentCurvatureXYKey()
        {
            return _MomentCurvatureXYKey;
        }

        /// <summary>
        /// All the XY stiffness, moment, strain and alfa getters below follow the same pattern.
        /// Material takes values from the material m combined with a section property, while
        /// MomentCurvature reads the moment-curvature record mc. Any other material type returns 0.
        /// The Material branch never touches mc and the MomentCurvature branch never touches m, so
        /// only the argument for the active branch has to be usable.
        /// </summary>
        public override double GetEIyo(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return GetEIy(m);
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.EIo;
            }
            return 0;
        }

        /// <summary>
        /// Unlike GetEIyo, which goes through GetEIy and the material's E, this Material branch
        /// multiplies the tension modulus from GetEtTraction by GetElasticIy directly.
        /// </summary>
        public override double GetEIyt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetEtTraction() * GetElasticIy();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.EIyt;
            }
            return 0;
        }

        /// <summary>
        /// Compression counterpart of GetEIyt: it uses GetEtCompression in the Material branch and
        /// mc.EIyc otherwise.
        /// </summary>
        public override double GetEIyc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetEtCompression() * GetElasticIy();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.EIyc;
            }
            return 0;
        }

        /// <summary>
        /// The yield moment in tension is the material's yield stress times the elastic section
        /// modulus. In the MomentCurvature branch it is the stored MyTraz.
        /// </summary>
        public override double GetMyYt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStressYt() * this.GetW_el_Y();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyTraz;
            }
            return 0;
        }

        public override double GetMyYc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    // In the Material case, the compression moment is returned as the negated
                    // product of stress and section modulus. Callers therefore receive the
                    // opposite sign from the tension value in GetMyYt.
                    return -m.GetStressYc() * this.GetW_el_Y();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyCompr;
            }
            return 0;
        }

        /// <summary>
        /// Differs from GetMyYt only in using the plastic section modulus GetW_pl_Y. In the
        /// MomentCurvature branch both return the same mc.MyTraz, so yield and ultimate coincide
        /// there.
        /// </summary>
        public override double GetMyUt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStressYt() * this.GetW_pl_Y();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyTraz;
            }
            return 0;
        }

        /// <summary>
        /// Negated like GetMyYc, but it uses the ultimate compressive stress GetStressUc and the
        /// plastic modulus. The MomentCurvature branch again shares mc.MyCompr with the yield
        /// getter.
        /// </summary>
        public override double GetMyUc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return -m.GetStressUc() * this.GetW_pl_Y();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyCompr;
            }
            return 0;
        }

        /// <summary>
        /// In the Material case, the value comes straight from the material's strain; in the
        /// MomentCurvature case, it comes from the ductility stored in mc.
        /// </summary>
        public override double GetUyrt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStrainRt();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.DuctTraz;
            }
            return 0;
        }

        /// <summary>
        /// Compression counterpart of GetUyrt: it reads GetStrainRc from the material, or DuctCompr
        /// from mc.
        /// </summary>
        public override double GetUyrc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStrainRc();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.DuctCompr;
            }
            return 0;
        }

        /// <summary>
        /// The four alfa getters pass a value straight through from the selected source, with no
        /// section property involved: for example, GetAlfaUt from m, or AlfaUt from mc.
        /// </summary>
        public override double GetAlfaUyt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaUt();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaUt;
            }
            return 0;
        }

        public override double GetAlfaUyc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaUc();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaUc;
            }
            return 0;
        }

        public override double GetAlfaRyt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaRt();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaRt;
            }
            return 0;
        }

        public override double GetAlfaRyc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXY)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaRc();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaRc;
            }
            return 0;
        }

        /// <summary>
        /// Each flange adds a Binf³·H/12 term plus its area times the squared distance from the
        /// flange centre to the web's mid-depth. The web adds Blat³·Hlat/3. With both flanges
        /// 0.2×0.01 and a 0.01×0.3 web, each flange gives 6.67e-6 + 0.002·0.155² = 5.47e-5, and the
        /// web gives 1e-7, for a total of about 1.095e-4.
        /// </summary>
        public double GetElasticIz()
        {
            double iz = Math.Pow(this.Binf, 3) * this.Hinf / 12 +
                        this.Binf * this.Hinf * Math.Pow(0.5 * this.Hinf + 0.5 * this.Hlat, 2) +
                        Math.Pow(this.Bsup, 3) * this.Hsup / 12 +
                        this.Bsup * this.Hsup * Math.Pow(0.5 * this.Hsup + 0.5 * this.Hlat, 2) +
                        Math.Pow(this.Blat, 3) * this.Hlat / 3;

            return iz;
        }

        /// <summary>
        /// With both flanges 0.2×0.01 and a 0.01×0.3 web, each flange term is 0.002·0.155 = 3.1e-4
        /// and the web term is 2·0.0015·0.075 = 2.25e-4, giving 8.45e-4.
        /// </summary>
        public double GetW_pl_Z()
        {
            // This sums area times lever arm for each flange about the web's mid-depth, plus a web
            // term built from Blat, Hlat and a quarter-depth lever arm.
            double wplz = Binf * Hinf * (0.5 * Hinf + 0.5 * Hlat) +
                          Bsup * Hsup * (0.5 * Hsup + 0.5 * Hlat) +
                          2 * (Blat * 0.5 * Hlat) * (Hlat / 4);

            return wplz;
        }

        public double GetW_el_Z()
        {
            double welz = 0;
            return welz;
        }

        /// <summary>
        /// XZ counterpart of GetMomentCurvatureXYKey, returning the stored MomentCurvatureXZKey
        /// unchecked.
        /// </summary>
        public override int GetMomentCurvatureXZKey()
        {
            return _MomentCurvatureXZKey;
        }

        /// <summary>
        /// Mirrors the XY getters but switches on _MaterialTypeXZ, so the two planes can use
        /// different sources. For example, XY can compute from the material while XZ reads a
        /// moment-curvature record. The Material branches use the Iz and Z section moduli.
        /// </summary>
        public override double GetEIzo(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return GetEIz(m);
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.EIo;
            }
            return 0;
        }

        /// <summary>
        /// The MomentCurvature branch reads mc.EIyt, the same field GetEIyt reads, so the same
        /// record gives both planes the same value.
        /// </summary>
        public override double GetEIzt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetEtTraction() * GetElasticIz();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.EIyt;
            }
            return 0;
        }

        public override double GetEIzc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetEtCompression() * GetElasticIz();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.EIyc;
            }
            return 0;
        }

        /// <summary>
        /// The Material branch uses the elastic modulus GetW_el_Z, and the MomentCurvature branch
        /// reads the same mc.MyTraz as the XY getters.
        /// </summary>
        public override double GetMzYt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStressYt() * this.GetW_el_Z();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyTraz;
            }
            return 0;
        }

        public override double GetMzYc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return -m.GetStressYc() * this.GetW_el_Z();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyCompr;
            }
            return 0;
        }

        /// <summary>
        /// The Material branch multiplies the yield stress by GetW_pl_Z. With a stress of 275 and
        /// the 8.45e-4 modulus from the example above, the result is about 0.232 in whatever
        /// consistent units the inputs use.
        /// </summary>
        public override double GetMzUt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStressYt() * this.GetW_pl_Z();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyTraz;
            }
            return 0;
        }

        /// <summary>
        /// Negative like GetMyUc: the ultimate compressive stress times GetW_pl_Z, with the sign
        /// flipped.
        /// </summary>
        public override double GetMzUc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return -m.GetStressUc() * this.GetW_pl_Z();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyCompr;
            }
            return 0;
        }

        /// <summary>
        /// Same sources as GetUyrt, but the choice between them is driven by _MaterialTypeXZ.
        /// </summary>
        public override double GetUzrt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStrainRt();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.DuctTraz;
            }
            return 0;
        }

        public override double GetUzrc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetStrainRc();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.DuctCompr;
            }
            return 0;
        }

        public override double GetAlfaUzt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaUt();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaUt;
            }
            return 0;
        }

        public override double GetAlfaUzc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaUc();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaUc;
            }
            return 0;
        }

        public override double GetAlfaRzt(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaRt();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaRt;
            }
            return 0;
        }

        public override double GetAlfaRzc(MaterialBase m, MomentCurvature mc)
        {
            switch (this._MaterialTypeXZ)
            {
                case FrameSectionTemplateMaterialTypeEnum.Material:
                    return m.GetAlfaRc();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.AlfaRc;
            }
            return 0;
        }

        /// <summary>
        /// Sums the three part counts. For example, NyBinf 2, NyBsup 2 and Nylat 1 give 5. GetNz
        /// does the same for z.
        /// </summary>
        public override int GetNy()
        {
            return NyBinf + NyBsup + Nylat;
        }

        public override int GetNz()
        {
            return NzBinf + NzBsup + Nzlat;
        }

        public override ConstitutiveLawModelEnum GetConstitutiveLawModelXY()
        {
            return this._ConstitutiveLawModelXY;
        }

        public override ConstitutiveLawModelEnum GetConstitutiveLawModelXZ()
        {
            return this._ConstitutiveLawModelXZ;
        }

        public override FrameSectionTemplateMaterialTypeEnum GetMaterialTypeXY()
        {
            return this._MaterialTypeXY;
        }

        public override FrameSectionTemplateMaterialTypeEnum GetMaterialTypeXZ()
        {
            return this._MaterialTypeXZ;
        }

        public override FrameSectionTypeEnum GetFrameSectionType()
        {
            return this._FrameSectionType;
        }

        public override FrameTypeEnum GetFrameType()
        {
            return this._FrameType;
        }

        /// <summary>
        /// Compares the wider flange with the total height. Flanges of 0.2 and 0.15 against a
        /// height of 0.01 + 0.01 + 0.3 give max(0.2, 0.32) = 0.32.
        /// </summary>
        public override float GetMaxDimension()
        {
            return Math.Max(Math.Max(_binf, _bsup), _hinf + _hsup + _hlat);
        }

        public override float GetAltezzaUtile()
        {
            float rc = 0;
            return rc;
        }

        /// <summary>
        /// Total stacked height of the two flanges and the web. The alignment offsets use half of
        /// it.
        /// </summary>
        public override float GetH()
        {
            return _hinf + _hsup + _hlat;
        }
        /// <summary>
        /// Plain sum of the three rectangles. Flanges of 0.2×0.01 and a 0.01×0.3 web give 0.002 +
        /// 0.002 + 0.003 = 0.007.
        /// </summary>
        public override double GetA()
        {
            return _binf * _hinf + _bsup * _hsup + _blat * _hlat;
        }

        /// <summary>
        /// Scales the full area from GetA by the material's E. GetGA below uses the same area with
        /// G.
        /// </summary>
        public override double GetEA(MaterialBase m)
        {
            return m.GetE() * this.GetA();
        }

        public override double GetEIy(MaterialBase m)
        {
            return m.GetE() * this.GetElasticIy();
        }

        /// <summary>
        /// Material E times the geometric Iz from GetElasticIz. GetEIzo reaches this method in its
        /// Material branch.
        /// </summary>
        public override double GetEIz(MaterialBase m)
        {
            return m.GetE() * this.GetElasticIz();
        }

        public override double GetEIyz(MaterialBase m)
        {
            return 0;
        }

        public override double GetESy(MaterialBase m)
        {
            return 0;
        }

        public override double GetESz(MaterialBase m)
        {
            return 0;
        }

        /// <summary>
        /// Uses the full GetA area with no reduction for shear.
        /// </summary>
        public override double GetGA(MaterialBase m)
        {
            return m.GetG() * this.GetA();
        }

        public override double GetGJt(MaterialBase m)
        {
            return 0;
        }

        /// <summary>
        /// Empty here, so the constructor's call changes nothing. Derived classes can override it
        /// to recompute values after the geometry is set.
        /// </summary>
        public override void UpdateParameters() { }

        /// <summary>
        /// Writes through ref parameters. dy depends only on the horizontal word of the alignment
        /// (Left, Center, Right) and dz only on the vertical word (Top, Middle, Bottom). For any
        /// value outside the nine listed, the caller's dy and dz are left as passed.
        /// </summary>
        public override void GetAlignment(FrameSectionAlignmentEnum Align, ref float dy, ref float dz)
        {
            switch (Align)
            {
                // Left alignments put no shift on dy.
                case FrameSectionAlignmentEnum.TopLeft:
                case FrameSectionAlignmentEnum.MidleLeft:
                case FrameSectionAlignmentEnum.BottomLeft:
                    dy = 0;
                    break;
                // Center alignments shift dy by half the total height. With flanges 0.01 high and
                // a 0.3 web, GetH is 0.32, so dy becomes -0.16.
                case FrameSectionAlignmentEnum.TopCenter:
                case FrameSectionAlignmentEnum.MidleCenter:
                case FrameSectionAlignmentEnum.BottomCenter:
                    dy = -this.GetH() / 2;
                    break;
                // Right alignments apply the same half-height shift with a positive sign.
                case FrameSectionAlignmentEnum.TopRight:
                case FrameSectionAlignmentEnum.MidleRight:
                case FrameSectionAlignmentEnum.BottomRight:
                    dy = +this.GetH() / 2;
                    break;
            }

            // Second pass over the same value, setting dz independently of dy.
            switch (Align)
            {
                case FrameSectionAlignmentEnum.MidleLeft:
                case FrameSectionAlignmentEnum.MidleCenter:
                case FrameSectionAlignmentEnum.MidleRight:
                    dz = 0;
                    break;
                case FrameSectionAlignmentEnum.TopLeft:
                case FrameSectionAlignmentEnum.TopCenter:
                case FrameSectionAlignmentEnum.TopRight:
                    // Top alignments shift by half the wider flange. Widths of 0.2 and 0.15 give
                    // dz = -0.1, and Bottom alignments give +0.1.
                    dz = -Math.Max(_binf, _bsup) / 2;
                    break;
                case FrameSectionAlignmentEnum.BottomLeft:
                case FrameSectionAlignmentEnum.BottomCenter:
                case FrameSectionAlignmentEnum.BottomRight:
                    dz = Math.Max(_binf, _bsup) / 2;
                    break;
            }
        }

        /// <summary>
        /// Returns the same field as MaterialKey and ConfinedMaterialKey, regardless of
        /// IsReinforced.
        /// </summary>
        public override Int32 GetMaterialKey()
        {
            return _materialKey;
        }

        /// <summary>
        /// Returns -1 for a non-reinforced section even when a key has been stored, so callers must
        /// treat -1 as "none".
        /// </summary>
        public override Int32 GetUnconfinedMaterialKey()
        {
            if (IsReinforced)
                return _unconfinedMaterialKey;

            return -1;
        }

        /// <summary>
        /// Follows the same rule as GetUnconfinedMaterialKey: -1 unless IsReinforced is true.
        /// </summary>
        public override Int32 GetReinforcementMaterialKey()
        {
            if (IsReinforced)
                return _reinforcementMaterialKey;

            return -1;
        }

        /// <summary>
        /// Builds the outline as twelve vertices with x = 0. y runs along the height and z across
        /// the widths, and every vertex carries the label "1".
        /// </summary>
        public override Vector3FCollection Polygon(FrameSectionAlignmentEnum Align, float dy = 0, float dz = 0)
        {
            // Called first so every vertex gets the same offsets. For the nine listed alignments,
            // this replaces the dy and dz the caller passed rather than adding to them.
            GetAlignment(Align, ref dy, ref dz);

            // The vertices trace the outline once: across the bottom of the bottom flange, up its
            // right edge, in to the web, up the web, out and over the top flange, then down the
            // left side. The first vertex is not repeated at the end.
            Vector3FCollection poly = new Vector3FCollection();

            // First vertex is the bottom-left corner of the bottom flange. With Hlat 0.3, Hinf
            // 0.01, Binf 0.2 and no offsets, it lands at y = -0.16, z = -0.1.
            Vector3F p = new Vector3F("1", 0, -(_hlat / 2 + _hinf) + dy, -_binf / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, -(_hlat / 2 + _hinf) + dy, +_binf / 2 + dz);
            poly.Insert(p);
            // At the top of the bottom flange the outline steps inward from the flange half-width
            // to the web half-width.
            p = new Vector3F("1", 0, -(_hlat / 2) + dy, +_binf / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, -(_hlat / 2) + dy, +_blat / 2 + dz);
            poly.Insert(p);
            // The web occupies y from -Hlat/2 to +Hlat/2 at z = ±Blat/2, so it is centred on the
            // origin before offsets.
            p = new Vector3F("1", 0, +(_hlat / 2) + dy, +_blat / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, +(_hlat / 2) + dy, +_bsup / 2 + dz);
            poly.Insert(p);
            // The top flange spans y from Hlat/2 to Hlat/2 + Hsup, with half-width Bsup/2.
            p = new Vector3F("1", 0, +(_hlat / 2 + _hsup) + dy, +_bsup / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, +(_hlat / 2 + _hsup) + dy, -_bsup / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, +(_hlat / 2) + dy, -_bsup / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, +(_hlat / 2) + dy, -_blat / 2 + dz);
            poly.Insert(p);
            p = new Vector3F("1", 0, -(_hlat / 2) + dy, -_blat / 2 + dz);
            poly.Insert(p);
            // The last vertex returns to the bottom flange's half-width at the flange top. The
            // closing edge back to the first vertex forms the flange's left side.
            p = new Vector3F("1", 0, -(_hlat / 2) + dy, -_binf / 2 + dz);
            poly.Insert(p);

            return poly;
        }

    }
}
