/*
 * Models a ribbed concrete floor as a T cross-section: a topping of thickness LaCe_hc over ribs of
 * width LaCe_lt spaced LaCe_it apart, with overall depth LaCe_hs. UpdateParameters combines this
 * geometry with the concrete material found by MaterialKey to produce the equivalent plate values
 * t, Ex, Ey, G and Nixy held by the base class. GetH returns that t, so it reads 0 until
 * UpdateParameters has run. Polygon draws the outline after GetAlignment has chosen the vertical
 * offset. SelfWeightArea computes the weight per unit surface by itself and does not need
 * UpdateParameters.
 */
#region Librerie
using System;
using TeltaZo;
using UtilityLibrary.Tipi;
using Objects.Material;

#endregion

namespace Objects.Section
{
    /// <summary>
    /// The fields start at hc 4, hs 20, lt 8, it 33 and pignatte 0.00008, so a new instance already
    /// describes a section. The setters accept any value, so a LaCe_it of 0 makes the float
    /// divisions below give infinity or NaN.
    /// </summary>
    [Serializable()]

    [Serialize("HiStrA.Objects.SlabLatCaSectionTemplate", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
    public class SlabLatCaSectionTemplate : SlabSectionTemplateBase
    {

        #region Attributi

        /// <summary>
        /// campo associato alla proprietà <see cref="MaterialKey" />
        /// </summary>
        private int _materialKey;
        /// <summary>
        /// campo associato alla proprietà <see cref="LaCe_hc" />
        /// </summary>
        private float _LaCe_hc = 4;
        /// <summary>
        /// campo associato alla proprietà <see cref="LaCe_hs" />
        /// </summary>
        private float _LaCe_hs = 20;
        /// <summary>
        /// campo associato alla proprietà <see cref="LaCe_lt" />
        /// </summary>
        private float _LaCe_lt = 8;
        /// <summary>
        /// campo associato alla proprietà <see cref="LaCe_it" />
        /// </summary>
        private float _LaCe_it = 33;
        /// <summary>
        /// campo associato alla proprietà <see cref="LaCe_pignatte" />
        /// </summary>
        private float _LaCe_pignatte = 0.00008F;
        #endregion

        #region Proprietà
        /// <summary>
        /// chiave del materiale della template
        /// </summary>
        [SavedToDb("dbo.SlabLatCaSectionTemplate"), Serialize("MaterialKey", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int MaterialKey
        {
            get { return (this._materialKey); }

            set { this._materialKey = value; }
        }
        /// <summary>
        /// spessore della cappa in cemento
        /// </summary>
        [SavedToDb("dbo.SlabLatCaSectionTemplate"), UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len), Serialize("Hc", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float LaCe_hc
        {
            get { return _LaCe_hc; }
            set { _LaCe_hc = value; }
        }

        /// <summary>
        /// spessore complessivo
        /// </summary>
        [SavedToDb("dbo.SlabLatCaSectionTemplate"), UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len), Serialize("Hs", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float LaCe_hs
        {
            get { return _LaCe_hs; }
            set { _LaCe_hs = value; }
        }

        /// <summary>
        /// spessore della travetto
        /// </summary>
        [SavedToDb("dbo.SlabLatCaSectionTemplate"), UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len), Serialize("Lt", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float LaCe_lt
        {
            get { return _LaCe_lt; }
            set { _LaCe_lt = value; }
        }

        /// <summary>
        /// interasse del travetto
        /// </summary>
        [SavedToDb("dbo.SlabLatCaSectionTemplate"), UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len), Serialize("It", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float LaCe_it
        {
            get { return _LaCe_it; }
            set { _LaCe_it = value; }
        }

        /// <summary>
        /// peso da assegnare alla sezione
        /// </summary>
        [SavedToDb("dbo.SlabLatCaSectionTemplate"), UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.ForcePerSurface), Serialize("Pignatte", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float LaCe_pignatte
        {
            get { return _LaCe_pignatte; }
            set { _LaCe_pignatte = value; }
        }
        #endregion

        #region Costruttori
        /// <summary>
        /// costruttore di default
        /// </summary>
        public SlabLatCaSectionTemplate()
        {   
        }

        #endregion

        #region Metodi_ISection


        /// <summary>
        /// Returns the equivalent thickness t set by UpdateParameters, not the overall depth
        /// LaCe_hs. With the default geometry that is about 7.88 rather than 20.
        /// </summary>
        public override double GetH()
        {
            return (t);
        }
        /// <summary>
        /// chiave del materiale della sezione
        /// </summary>
        /// <returns> <see cref="_materialKey" /></returns>
        public override int GetMaterialKey()
        {
            return (this._materialKey);
        }

        /// <summary>
        /// Overwrites dz except for CenteredMajorStiffness, which keeps the caller's value; with dz
        /// 0 the topping is centred on z 0. Midle and any unlisted value shift by -hc/2, putting
        /// the top face at 0 and the rib bottom at -20 with defaults. CenteredRoof shifts by hs -
        /// hc/2, which is 18 with defaults, putting the rib bottom at 0 and the top at 20.
        /// </summary>
        public override void GetAlignment(UtilityLibrary.Tipi.SlabSectionAlignmentEnum Align, ref float dz)
        {
            switch (Align)
            {
                case UtilityLibrary.Tipi.SlabSectionAlignmentEnum.CenteredMajorStiffness:
                    break;

                case UtilityLibrary.Tipi.SlabSectionAlignmentEnum.CenteredRoof:
                    dz = this.LaCe_hs - this.LaCe_hc / 2;
                    break;

                case UtilityLibrary.Tipi.SlabSectionAlignmentEnum.Midle:
                default:
                    dz = -this.LaCe_hc / 2;
                    break;
            }
        }

        /// <summary>
        /// Disegna lo spaccato a T del solaio: cappa in cemento e travetto
        /// </summary>
        /// <returns></returns>
        public override UtilityLibrary.Vector3F.Vector3FCollection Polygon(UtilityLibrary.Tipi.SlabSectionAlignmentEnum Align, float dz = 0)
        {
            // GetAlignment replaces dz, so a dz passed by the caller only takes effect with
            // CenteredMajorStiffness.
            this.GetAlignment(Align, ref dz);

            UtilityLibrary.Vector3F.Vector3FCollection output = new UtilityLibrary.Vector3F.Vector3FCollection();
            UtilityLibrary.Vector3F.Vector3F v;

            // The eight points, named 1 to 8, follow the T outline in the y-z plane with x 0. The
            // path runs along the underside of the topping from -it/2 to the rib, down the rib
            // side to -hs + hc/2, and across the rib width lt. It then climbs back up, goes out to
            // +it/2, and returns along the top face at +hc/2. Every z includes dz; with defaults
            // and dz 0, y spans -16.5 to 16.5 and z spans -18 to 2.
            v = new UtilityLibrary.Vector3F.Vector3F("1", 0, -this._LaCe_it / 2, -this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("2", 0, -this._LaCe_lt / 2, -this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("3", 0, -this._LaCe_lt / 2, -this.LaCe_hs + this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("4", 0, this._LaCe_lt / 2, -this.LaCe_hs + this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("5", 0, this._LaCe_lt / 2, -this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("6", 0, this._LaCe_it / 2, -this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("7", 0, this._LaCe_it / 2, this.LaCe_hc / 2 + dz);
            output.Insert(v);
            v = new UtilityLibrary.Vector3F.Vector3F("8", 0, -this._LaCe_it / 2, this.LaCe_hc / 2 + dz);
            output.Insert(v);

            return output;
        }

        /// <summary>
        /// Must be called before t, Ex, Ey, G or Nixy are used, and again after any geometry or
        /// material change, because no setter here refreshes them.
        /// </summary>
        public override void UpdateParameters()
        {
            // If the entry found by MaterialKey is not a ConcreteMaterial, the as cast leaves conc
            // null and the reads below throw a NullReferenceException.
            ConcreteMaterial conc = ModelLibrary.Model.GetIstance().Collections.Templates[this._materialKey] as ConcreteMaterial;

            // This is the topping plus the rib concrete spread over the rib spacing; with defaults
            // it gives 4 + 8 * (20 - 4) / 33 = 4 + 3.88 = 7.88.
            this.t = this.LaCe_hc + this.LaCe_lt * (this.LaCe_hs - this.LaCe_hc) / this.LaCe_it;
            // Ex scales E by t / hs, about 0.394 E with defaults, while Ey keeps the full E. The
            // base Niyx therefore becomes Poisson * hs / t, about 2.54 times Poisson.
            this.Ex = conc.E * this.t / this.LaCe_hs;
            this.Ey = conc.E;
            // This is the isotropic shear modulus; for example, a Poisson ratio of 0.2 gives E /
            // 2.4.
            this.G = conc.E / (2 * (1 + conc.Poisson));
            this.Nixy = conc.Poisson;
        }

        public override double SelfWeightArea()
        {
            // Uses the same lookup as UpdateParameters, and throws in the same way when the entry
            // is not concrete.
            ConcreteMaterial conc = ModelLibrary.Model.GetIstance().Collections.Templates[this._materialKey] as ConcreteMaterial;

            // Multiplies the unit weight by the same equivalent thickness as t, 7.88 with
            // defaults, recomputed here so UpdateParameters is not needed. LaCe_pignatte, tagged
            // ForcePerSurface, is then added unchanged.
            return (conc.Gamma * (this.LaCe_hc + (this.LaCe_hs - this.LaCe_hc) * this.LaCe_lt / this.LaCe_it) + this.LaCe_pignatte);
        }


        #endregion
    }
}
