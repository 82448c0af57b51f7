using TeltaZo;
using System;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;
using Objects.Material;

namespace Objects.Section
{
    /// <summary>
    /// Rectangular frame section of width B and depth H, plain or reinforced. In the section's
    /// local axes, as Polygon and the frame drawings lay it out, y runs along the depth H and z
    /// along the width B. A reinforced section has covers Csup (top), Cinf (bottom) and Clat (each
    /// side), Nsup and Ninf bars of diameter Dsup and Dinf on the top and bottom rows, Nlat bars of
    /// diameter Dlat on each side between them, and stirrups of diameter Ds with Nhb horizontal and
    /// Nvb vertical legs at spacing Sh. Ny by Nz is the fibre grid of the core (the whole section
    /// when it is not reinforced), as FiberRectangularFrameSection.discretize builds it.
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.RectangularSectionTemplate")]
    public class RectangularSectionTemplate : FrameSectionTemplateBase
    {
        float _b;
        float _h;

        float _csup;
        float _cinf;
        float _clat;

        Int32 _nsup;
        Int32 _ninf;
        Int32 _nlat;
        float _dsup;
        float _dinf;
        float _dlat;

        float _ds;
        Int32 _nhb;
        Int32 _nvb;
        float _sh;

        Int32 _ny;
        Int32 _nz;

        Int32 _materialKey;
        Int32 _MomentCurvatureXYKey;
        Int32 _MomentCurvatureXZKey;
        Int32 _reinforcementMaterialKey;
        Int32 _unconfinedMaterialKey;

        bool _isReinforced;

        FrameSectionTemplateMaterialTypeEnum _MaterialTypeXY;
        FrameSectionTemplateMaterialTypeEnum _MaterialTypeXZ;

        FrameSectionTypeEnum _FrameSectionType;
        FrameTypeEnum _FrameType;

        ConstitutiveLawModelEnum _ConstitutiveLawModelXY;
        ConstitutiveLawModelEnum _ConstitutiveLawModelXZ;

        bool _IsNonLinearMomentCurvatureXY;
        bool _IsNonLinearMomentCurvatureXZ;

        #region Properties

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float B { get => _b; set => _b = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float H { get => _h; set => _h = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public bool IsReinforced { get => _isReinforced; set => _isReinforced = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Csup { get => _csup; set => _csup = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Cinf { get => _cinf; set => _cinf = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Clat { get => _clat; set => _clat = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Nsup { get => _nsup; set => _nsup = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Ninf { get => _ninf; set => _ninf = value; }

        /// <summary>
        /// Bars on each side, so the section holds 2 * Nlat side bars.
        /// </summary>
        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Nlat { get => _nlat; set => _nlat = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Dsup { get => _dsup; set => _dsup = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Dinf { get => _dinf; set => _dinf = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Dlat { get => _dlat; set => _dlat = value; }

        /// <summary>
        /// Stirrup diameter.
        /// </summary>
        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Ds { get => _ds; set => _ds = value; }

        /// <summary>
        /// Stirrup legs running horizontally, across the width; they carry shear along z.
        /// </summary>
        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Nhb { get => _nhb; set => _nhb = value; }

        /// <summary>
        /// Stirrup legs running vertically, along the depth; they carry shear along y.
        /// </summary>
        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Nvb { get => _nvb; set => _nvb = value; }

        /// <summary>
        /// Stirrup spacing along the member.
        /// </summary>
        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public float Sh { get => _sh; set => _sh = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Ny { get => _ny; set => _ny = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 Nz { get => _nz; set => _nz = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 MaterialKey { get => _materialKey; set => _materialKey = value; }

        /// <summary>
        /// The confined (core) concrete is the section material, so this shares its field with
        /// MaterialKey and is persisted only through it.
        /// </summary>
        public Int32 ConfinedMaterialKey { get => _materialKey; set => _materialKey = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 UnconfinedMaterialKey { get => _unconfinedMaterialKey; set => _unconfinedMaterialKey = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 ReinforcementMaterialKey { get => _reinforcementMaterialKey; set => _reinforcementMaterialKey = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 MomentCurvatureXYKey { get => _MomentCurvatureXYKey; set => _MomentCurvatureXYKey = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public Int32 MomentCurvatureXZKey { get => _MomentCurvatureXZKey; set => _MomentCurvatureXZKey = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public FrameSectionTemplateMaterialTypeEnum MaterialTypeXY { get => _MaterialTypeXY; set => _MaterialTypeXY = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public FrameSectionTemplateMaterialTypeEnum MaterialTypeXZ { get => _MaterialTypeXZ; set => _MaterialTypeXZ = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public FrameTypeEnum FrameType { get => _FrameType; set => _FrameType = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public FrameSectionTypeEnum FrameSectionType { get => _FrameSectionType; set => _FrameSectionType = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [DefaultVal(true)]
        [Serialize()]
        public bool IsNonLinearMomentCurvatureXY { get => _IsNonLinearMomentCurvatureXY; set => _IsNonLinearMomentCurvatureXY = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [DefaultVal(true)]
        [Serialize()]
        public bool IsNonLinearMomentCurvatureXZ { get => _IsNonLinearMomentCurvatureXZ; set => _IsNonLinearMomentCurvatureXZ = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public ConstitutiveLawModelEnum ConstitutiveLawModelXY { get => _ConstitutiveLawModelXY; set => _ConstitutiveLawModelXY = value; }

        [SavedToDb("dbo.RectangularSectionTemplate")]
        [Serialize()]
        public ConstitutiveLawModelEnum ConstitutiveLawModelXZ { get => _ConstitutiveLawModelXZ; set => _ConstitutiveLawModelXZ = value; }

        #endregion

        public RectangularSectionTemplate()
        {
            this.PurposeType = PurposeTypeEnum.RectangularSection;
        }

        #region Reinforcement

        private static double BarArea(Int32 n, float diam)
        {
            return n * Math.PI * diam * diam / 4;
        }

        /// <summary>
        /// Area of the top bars, Nsup * pi * Dsup^2 / 4.
        /// </summary>
        public double AsSup()
        {
            return BarArea(_nsup, _dsup);
        }

        public double AsInf()
        {
            return BarArea(_ninf, _dinf);
        }

        /// <summary>
        /// Area of the side bars on both sides, 2 * Nlat of diameter Dlat.
        /// </summary>
        public double AsLat()
        {
            return BarArea(2 * _nlat, _dlat);
        }

        /// <summary>
        /// Stirrup area for shear along y: the Nvb vertical legs of diameter Ds.
        /// </summary>
        public double AswVert()
        {
            return BarArea(_nvb, _ds);
        }

        /// <summary>
        /// Stirrup area for shear along z: the Nhb horizontal legs of diameter Ds.
        /// </summary>
        public double AswHor()
        {
            return BarArea(_nhb, _ds);
        }

        /// <summary>
        /// Appends the centres of one row of Nferri bars, in the section drawing's frame (z across
        /// the width from the left edge, y up the depth from the bottom edge). A row with
        /// isYconstant runs at y = abscissa across the width L between the side covers, corner to
        /// corner, as the top and bottom rows of FiberRectangularFrameSection; a single bar sits in
        /// the middle. Otherwise it is a side row at z = abscissa over the depth L between the
        /// bottom and top covers, whose corner bars belong to the top and bottom rows, so the
        /// Nferri bars split L into Nferri + 1 equal gaps. The bar diameter does not move the
        /// centres, which lie on the cover lines.
        /// </summary>
        public void GetReinforcementCoordinate(ref List<float> yCoord,
                                               ref List<float> zCoord,
                                               float L,
                                               Int32 Nferri,
                                               float diam,
                                               float abscissa,
                                               bool isYconstant)
        {
            for (int i = 0; i < Nferri; i++)
            {
                if (isYconstant)
                {
                    float z = Nferri == 1 ? _clat + L / 2 : _clat + L / (Nferri - 1) * i;
                    yCoord.Add(abscissa);
                    zCoord.Add(z);
                }
                else
                {
                    yCoord.Add(_cinf + L / (Nferri + 1) * (i + 1));
                    zCoord.Add(abscissa);
                }
            }
        }

        /// <summary>
        /// Dimensions of the section as the solver's RC T-section (rcts) takes them: D depths and
        /// B widths of the flange (f) and of the web (w), capitals for the whole concrete, lower
        /// case for the confined core inside the stirrups. A rectangle is the T whose flange and web
        /// coincide: both are B wide and H deep, and both cores are B - 2 Clat wide and
        /// H - Csup - Cinf deep.
        /// </summary>
        public float Df { get { return _h; } }
        public float Dw { get { return _h; } }
        public float df { get { return _h - _csup - _cinf; } }
        public float dw { get { return _h - _csup - _cinf; } }

        public float Bf { get { return _b; } }
        public float Bw { get { return _b; } }
        public float bf { get { return _b - 2 * _clat; } }
        public float bw { get { return _b - 2 * _clat; } }

        /// <summary>
        /// The bars for the solver, converted into unit: their count, then area, y and z of each
        /// bar (in GetReinforcementCoordinate's frame), in the rows the section drawing lays out:
        /// top, bottom, left side, right side. Numbers have a dot decimal separator.
        /// </summary>
        public string ReinforcementInfo(UtilityLibrary.Units.UnitSet unit)
        {
            string ret = "";
            GetReinforcementInfoLine(ref ret, _b - 2 * _clat, _nsup, _dsup, _h - _csup, true, unit);
            GetReinforcementInfoLine(ref ret, _b - 2 * _clat, _ninf, _dinf, _cinf, true, unit);
            GetReinforcementInfoLine(ref ret, _h - _cinf - _csup, _nlat, _dlat, _clat, false, unit);
            GetReinforcementInfoLine(ref ret, _h - _cinf - _csup, _nlat, _dlat, _b - _clat, false, unit);
            return (_nsup + _ninf + 2 * _nlat).ToString() + ret;
        }

        private void GetReinforcementInfoLine(
           ref string ret,
           float L,
           Int32 Nferri,
           float diam,
           float abscissa,
           bool isYconstant,
           UtilityLibrary.Units.UnitSet unit)
        {
            var yCoord = new List<float>();
            var zCoord = new List<float>();
            GetReinforcementCoordinate(ref yCoord, ref zCoord, L, Nferri, diam, abscissa, isYconstant);
            float area = Convert.ToSingle(BarArea(1, diam));
            for (int i = 0; i < yCoord.Count; i++)
            {
                ret += " " + unit.ConvertFromBaseToString(area, DimensionalFigureEnum.Len2, false, 7, "F").Replace(',', '.')
                     + " " + unit.ConvertFromBaseToString(yCoord[i], DimensionalFigureEnum.Len, false, 7, "F").Replace(',', '.')
                     + " " + unit.ConvertFromBaseToString(zCoord[i], DimensionalFigureEnum.Len, false, 7, "F").Replace(',', '.');
            }
        }

        #endregion

        #region Section properties

        /// <summary>
        /// Moment of inertia about the local y axis, across the width: H * B^3 / 12.
        /// </summary>
        public double GetElasticIy()
        {
            return _h * Math.Pow(_b, 3) / 12;
        }

        /// <summary>
        /// Moment of inertia about the local z axis, along the depth: B * H^3 / 12.
        /// </summary>
        public double GetElasticIz()
        {
            return _b * Math.Pow(_h, 3) / 12;
        }

        public double GetW_el_Y()
        {
            return _h * _b * _b / 6;
        }

        public double GetW_pl_Y()
        {
            return _h * _b * _b / 4;
        }

        public double GetW_el_Z()
        {
            return _b * _h * _h / 6;
        }

        public double GetW_pl_Z()
        {
            return _b * _h * _h / 4;
        }

        /// <summary>
        /// Saint-Venant torsion constant of a solid rectangle with long side a and short side b:
        /// a * b^3 * (1/3 - 0.21 * (b/a) * (1 - b^4 / (12 * a^4))).
        /// </summary>
        public double GetTorsionConstant()
        {
            double a = Math.Max(_b, _h);
            double b = Math.Min(_b, _h);
            if (a <= 0)
                return 0;
            return a * Math.Pow(b, 3) * (1.0 / 3 - 0.21 * (b / a) * (1 - Math.Pow(b, 4) / (12 * Math.Pow(a, 4))));
        }

        public override float GetH()
        {
            return _h;
        }

        public override float GetB()
        {
            return _b;
        }

        public override float GetMaxDimension()
        {
            return Math.Max(_b, _h);
        }

        /// <summary>
        /// Effective depth: from the top edge to the bottom bars, H - Cinf, when reinforced; the
        /// whole depth otherwise.
        /// </summary>
        public override float GetAltezzaUtile()
        {
            if (_isReinforced)
                return _h - _cinf;
            return _h;
        }

        public override double GetA()
        {
            return _b * _h;
        }

        public override double GetEA(MaterialBase m)
        {
            return m.GetE() * this.GetA();
        }

        public override double GetEIy(MaterialBase m)
        {
            return m.GetE() * this.GetElasticIy();
        }

        public override double GetEIz(MaterialBase m)
        {
            return m.GetE() * this.GetElasticIz();
        }

        /// <summary>
        /// The rectangle is symmetric about both local axes through its centre, so the product of
        /// inertia and the static moments are zero.
        /// </summary>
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
        /// Shear stiffness on the gross area, as the double-T section does.
        /// </summary>
        public override double GetGA(MaterialBase m)
        {
            return m.GetG() * this.GetA();
        }

        public override double GetGJt(MaterialBase m)
        {
            return m.GetG() * this.GetTorsionConstant();
        }

        public override int GetNy()
        {
            return _ny;
        }

        public override int GetNz()
        {
            return _nz;
        }

        #endregion

        #region Keys and types

        public override Int32 GetMaterialKey()
        {
            return _materialKey;
        }

        /// <summary>
        /// -1 ("no key") whenever the section is not reinforced, as for the double-T section.
        /// </summary>
        public override Int32 GetUnconfinedMaterialKey()
        {
            if (IsReinforced)
                return _unconfinedMaterialKey;

            return -1;
        }

        public override Int32 GetReinforcementMaterialKey()
        {
            if (IsReinforced)
                return _reinforcementMaterialKey;

            return -1;
        }

        public override int GetMomentCurvatureXYKey()
        {
            return _MomentCurvatureXYKey;
        }

        public override int GetMomentCurvatureXZKey()
        {
            return _MomentCurvatureXZKey;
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

        #endregion

        #region Moment-curvature (XY)

        /// <summary>
        /// As in the double-T section: Material takes the material m with the section's elastic or
        /// plastic properties, MomentCurvature reads the moment-curvature record mc, any other material
        /// type gives 0. The XY getters use the y properties and the XZ getters the z ones.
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
                    return -m.GetStressYc() * this.GetW_el_Y();
                case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:
                    return mc.MyCompr;
            }
            return 0;
        }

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

        #endregion

        #region Moment-curvature (XZ)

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

        #endregion

        #region Outline

        public override void UpdateParameters() { }

        /// <summary>
        /// Offsets that put the reference line on the named point of the outline: Top puts it on
        /// the top edge (the section hangs below, dy = -H/2), Bottom on the bottom edge (dy =
        /// +H/2), Left on the left edge (dz = +B/2), Right on the right edge (dz = -B/2); Midle and
        /// Center leave that offset at 0. User keeps the offsets the caller passed.
        /// </summary>
        public override void GetAlignment(FrameSectionAlignmentEnum Align, ref float dy, ref float dz)
        {
            if (Align == FrameSectionAlignmentEnum.User)
                return;

            switch (Align)
            {
                case FrameSectionAlignmentEnum.TopLeft:
                case FrameSectionAlignmentEnum.TopCenter:
                case FrameSectionAlignmentEnum.TopRight:
                    dy = -_h / 2;
                    break;
                case FrameSectionAlignmentEnum.BottomLeft:
                case FrameSectionAlignmentEnum.BottomCenter:
                case FrameSectionAlignmentEnum.BottomRight:
                    dy = _h / 2;
                    break;
                default:
                    dy = 0;
                    break;
            }

            switch (Align)
            {
                case FrameSectionAlignmentEnum.TopLeft:
                case FrameSectionAlignmentEnum.MidleLeft:
                case FrameSectionAlignmentEnum.BottomLeft:
                    dz = _b / 2;
                    break;
                case FrameSectionAlignmentEnum.TopRight:
                case FrameSectionAlignmentEnum.MidleRight:
                case FrameSectionAlignmentEnum.BottomRight:
                    dz = -_b / 2;
                    break;
                default:
                    dz = 0;
                    break;
            }
        }

        /// <summary>
        /// The four corners, y along the depth and z across the width, in the order the frame
        /// drawings use: (-H/2, -B/2), (H/2, -B/2), (H/2, B/2), (-H/2, B/2), each moved by the
        /// alignment offsets.
        /// </summary>
        public override Vector3FCollection Polygon(FrameSectionAlignmentEnum Align, float dy = 0, float dz = 0)
        {
            GetAlignment(Align, ref dy, ref dz);

            Vector3FCollection poly = new Vector3FCollection();
            poly.Insert(new Vector3F("1", 0, -_h / 2 + dy, -_b / 2 + dz));
            poly.Insert(new Vector3F("2", 0, _h / 2 + dy, -_b / 2 + dz));
            poly.Insert(new Vector3F("3", 0, _h / 2 + dy, _b / 2 + dz));
            poly.Insert(new Vector3F("4", 0, -_h / 2 + dy, _b / 2 + dz));
            return poly;
        }

        #endregion
    }
}
