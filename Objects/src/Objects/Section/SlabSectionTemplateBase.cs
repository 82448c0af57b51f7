/*
 * Abstract base for slab section templates: subclasses must supply SelfWeightArea and may override
 * the plate properties and section methods, whose defaults here return 0, do nothing or return
 * null.
 */
using System;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;

namespace Objects.Section
{
    [Serializable]
    public abstract class SlabSectionTemplateBase : Template.TemplateBase
    {
        public abstract double SelfWeightArea();

        #region Proprietà Virtual

        public virtual double Ex { get; set; }
        public virtual double Ey { get; set; }
        public virtual double Nixy { get; set; }
        /// <summary>
        /// All values start at 0, so reading Niyx before Ex, Ey and Nixy are set gives NaN from 0 *
        /// 0 / 0.
        /// </summary>
        public virtual double Niyx { get { return this.Nixy * this.Ey / this.Ex; } }
        public virtual double G { get; set; }
        public virtual double t { get; set; }
        #endregion

        #region Metodi_ISection


        /// <summary>
        /// restituisce la chiave del materiale della sezione
        /// </summary>
        public virtual int GetMaterialKey()
        {
            return 0;
        }

        public virtual void UpdateParameters()
        {
        }

        public virtual void GetAlignment(SlabSectionAlignmentEnum Align, ref float dz)
        {
            dz = 0;
        }

        public virtual Vector3FCollection Polygon(SlabSectionAlignmentEnum Align = SlabSectionAlignmentEnum.Midle, float dz = 0)
        {
            // Callers receive null unless a subclass draws an outline.
            return null;
        }


        public virtual double GetH()
        {
            return 0;
        }

        public string GroupNameBradevia { get; set; }

        #endregion
    }
}
