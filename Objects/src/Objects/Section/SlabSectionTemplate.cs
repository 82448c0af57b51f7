/*
 * Abstract slab template that overrides the base plate properties with auto-properties carrying
 * Serialize attributes, so Ex, Ey, Nixy, G and t are written out while Niyx stays derived from
 * them. GetH reports t, and SelfWeightArea reports 0 unless a subclass overrides it.
 */
using System;
using TeltaZo;
using UtilityLibrary;

namespace Objects.Section
{
    [Serializable]
    public abstract class SlabSectionTemplate : SlabSectionTemplateBase
    {
        #region Proprietà
        [Serialize("Ex", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public override double Ex { get; set; }
        [Serialize("Ey", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public override double Ey { get; set; }
        [Serialize("Nixy", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public override double Nixy { get; set; }
        /// <summary>
        /// Niyx is computed, not stored, using the orthotropic reciprocity Nixy * Ey / Ex; for
        /// example, Nixy 0.2, Ey 30000 and Ex 15000 give 0.4. With Ex 0 the division gives infinity
        /// or NaN instead of throwing.
        /// </summary>
        public override double Niyx { get { return this.Nixy * this.Ey / this.Ex; } }
        [Serialize("G", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public override double G { get; set; }
        [Serialize("t", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public override double t { get; set; }
        #endregion

        #region Metodi_ISection
        public override double GetH()
        {
            return (this.t);
        }

        /// <summary>
        /// indica il peso proprio a seconda della superfice attribuita
        /// </summary>
        public override double SelfWeightArea()
        {
            return 0;
        }
        #endregion
    }
}
