/*
 * Composite slab section: a flat slab of thickness T sitting on a trapezoidal rib of height H,
 * whose bottom width is R times the slab width W. Polygon draws that outline, offset by the value
 * that GetAlignment chooses. UpdateParameters looks up the concrete and reinforcement templates in
 * the shared model and computes an equivalent thickness t, then derives Ex, Ey, G and Nixy from
 * it. GetH returns that t, so UpdateParameters must run before GetH gives a current value. The Tx
 * and Ty methods turn bar counts and diameters into reinforcement areas.
 */
using System;
using System.Windows.Documents;
using Objects.Material;
using ResourcesManager;
using TeltaZo;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using UtilityLibrary.Vector3F;

namespace Objects.Section
{
    [Serializable]
    [Serialize("HiStrA.Objects.SlabCompositeSectionTemplate")]
    public class SlabCompositeSectionTemplate : SlabSectionTemplateBase
    {
        #region Fields

        /// <summary>
        /// W is the only field given a starting value; every other field starts at zero until it is
        /// set.
        /// </summary>
        private float _w = 50f;
        private float _t;
        private float _h;
        private int _materialKey;
        private int _reinforcementMaterialKey;
        private int _deckParallelMaterialKey;
        private int _deckOrthoMaterialKey;
        private float _Td;
        private float _r;
        #endregion

        /// <summary>
        /// Each reinforcement layer (x1, x2, y1, y2) has a count N and a bar diameter F, which the
        /// matching Tx or Ty method turns into an area.
        /// </summary>
        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Nx1")]
        [Dimension(DimensionalFigureEnum.Pure)]
        public float Nx1 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Fx1")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Fx1 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Dx1")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Dx1 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Nx2")]
        [Dimension(DimensionalFigureEnum.Pure)]
        public float Nx2 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Fx2")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Fx2 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Dx2")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Dx2 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Ny1")]
        [Dimension(DimensionalFigureEnum.Pure)]
        public float Ny1 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Fy1")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Fy1 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Dy1")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Dy1 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Ny2")]
        [Dimension(DimensionalFigureEnum.Pure)]
        public float Ny2 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Fy2")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Fy2 { get; set; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Dy2")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Dy2 { get; set; }

        #region Properties
        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("MaterialKey")]
        public int MaterialKey { get => _materialKey; set => _materialKey = value; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("ReinforcementMaterialKey")]
        public int ReinforcementMaterialKey { get => _reinforcementMaterialKey; set => _reinforcementMaterialKey = value; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("DeckParallelMaterialKey")]
        public int DeckParallelMaterialKey { get => _deckParallelMaterialKey; set => _deckParallelMaterialKey = value; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("DeckOrthoMaterialKey")]
        public int DeckOrthoMaterialKey { get => _deckOrthoMaterialKey; set => _deckOrthoMaterialKey = value; }


        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("W")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float W { get => _w; set => _w = value; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("T")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float T { get => _t; set => _t = value; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("H")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float H { get => _h; set => _h = value; }


        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("R")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float R { get => _r; set => _r = value; }

        [SavedToDb("dbo.SlabCompositeSectionTemplate")]
        [Serialize("Td")]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Td { get => _Td; set => _Td = value; }


        #endregion

        public SlabCompositeSectionTemplate()
        {
        }

        #region Calc

        /// <summary>
        /// Gives the area of Nx1 bars of diameter Fx1, each π·F²/4, divided by 100. For example,
        /// Nx1 5 and Fx1 12 give 5·π·144/4 ≈ 565.5, and then 5.65. Tx2, Ty1 and Ty2 repeat this for
        /// their own layer.
        /// </summary>
        public float Tx1()
        {
            return this.Nx1 * UtilityLibrary.Matematics.Operations.PI * this.Fx1 * this.Fx1 / 4f / 100; // cm2/m;
        }

        public float Tx2()
        {
            return this.Nx2 * UtilityLibrary.Matematics.Operations.PI * this.Fx2 * this.Fx2 / 4f / 100; // cm2/m;
        }

        public float Ty1()
        {
            return this.Ny1 * UtilityLibrary.Matematics.Operations.PI * this.Fy1 * this.Fy1 / 4f / 100; // cm2/m;
        }

        public float Ty2()
        {
            return this.Ny2 * UtilityLibrary.Matematics.Operations.PI * this.Fy2 * this.Fy2 / 4f / 100; // cm2/m;
        }

        #endregion

        /// <summary>
        /// Returns t, the equivalent thickness, not the slab thickness T, so the result reflects
        /// the last UpdateParameters call.
        /// </summary>
        public override double GetH()
        {
            return this.t;
        }

        public override int GetMaterialKey()
        {
            return this._materialKey;
        }

        /// <summary>
        /// Midle leaves dz as the caller passed it; Bottom and every other value overwrite it. With
        /// T 10 and H 5, Bottom gives dz 10, which lifts the rib bottom in Polygon from -10 to 0.
        /// Any other non-Midle value gives dz -5, which puts the slab top at 0.
        /// </summary>
        public override void GetAlignment(SlabSectionAlignmentEnum Align, ref float dz)
        {
            switch (Align)
            {
                case SlabSectionAlignmentEnum.Midle:
                    break;
                case SlabSectionAlignmentEnum.Bottom:
                    dz = _t / 2f + this._h;
                    break;
                default:
                    dz = -_t / 2f;
                    break;
            }
            
        }

        public override Vector3FCollection Polygon(SlabSectionAlignmentEnum Align, float dz = 0f)
        {
            // Alignment is applied first, so the caller's dz survives only for Midle.
            GetAlignment(Align, ref dz);

            // The points are labelled 1 to 6 around the outline. Points 1 and 2 are the rib bottom
            // at ±R·W/2, at depth H below the slab's underside. Points 3 to 6 are the slab corners
            // at ±W/2: bottom right, top right, top left, bottom left. The rib sides join 1 and 2
            // to the slab bottom corners, so the rib narrows from W to R·W; for example, R 0.6 and
            // W 50 give a rib bottom 30 wide.
            var list = new Vector3FCollection();
            var v1 = new Vector3F("1", 0, -_r * _w / 2, -_h - _t / 2 + dz);
            list.Insert(v1);
            var v2 = new Vector3F("2", 0, _r * _w / 2, -_h - _t / 2 + dz);
            list.Insert(v2);
            var v3 = new Vector3F("3", 0, _w / 2, -_t / 2 + dz);
            list.Insert(v3);
            var v4 = new Vector3F("4", 0, _w / 2, _t / 2 + dz);
            list.Insert(v4);
            var v5 = new Vector3F("5", 0, -_w / 2, _t / 2 + dz);
            list.Insert(v5);
            var v6 = new Vector3F("6", 0, -_w / 2, -_t / 2 + dz);
            list.Insert(v6);
            return list;
        }
        /// <summary>
        /// Requires the template at MaterialKey to be a ConcreteMaterial and the one at
        /// ReinforcementMaterialKey to be a SteelMaterial. Otherwise the as casts give null and the
        /// first member access on them throws.
        /// </summary>
        public override void UpdateParameters()
        {
            ConcreteMaterial coha = ModelLibrary.Model.GetIstance().Collections.Templates[_materialKey] as ConcreteMaterial;
            SteelMaterial steel = ModelLibrary.Model.GetIstance().Collections.Templates[_reinforcementMaterialKey] as SteelMaterial;

            // The equivalent thickness is the polygon's area divided by W: the slab T plus the
            // rib's mean width factor (1+R)/2 times H. For example, T 10, H 5 and R 0.6 give t =
            // 10 + 1.6·5·0.5 = 14.
            t = _t + (1f + _r) * _h * 0.5;
            // Ex adds the x bar areas, scaled by the ratio of steel E to concrete E, to t and
            // divides the sum by T. Ey does the same with the y layers but starts from T rather
            // than t.
            Ex = coha.E * (t + (Tx1() + Tx2()) * steel.E / coha.E) / _t;
            Ey = coha.E * (_t + (Ty1() + Ty2()) * steel.E / coha.E) / _t;
            // Isotropic shear modulus from the concrete values: E 30000 and Poisson 0.2 give G =
            // 30000 / 2.4 = 12500.
            G = coha.E / (2f * (1f + coha.Poisson));
            Nixy = coha.Poisson;
        }

        /// <summary>
        /// Concrete weight per unit area: Gamma times the same equivalent thickness as t, the slab
        /// T plus the rib trapezoid of Polygon spread over the width.
        /// </summary>
        public override double SelfWeightArea()
        {
            ConcreteMaterial coha = ModelLibrary.Model.GetIstance().Collections.Templates[_materialKey] as ConcreteMaterial;

            // Throws in the same way as UpdateParameters if the template at MaterialKey is not a
            // ConcreteMaterial. The thickness is recomputed here rather than read from t, so this
            // method does not depend on UpdateParameters having run first.
            return coha.Gamma * (_t + (1f + _r) * _h * 0.5);
        }
       
    }

}
