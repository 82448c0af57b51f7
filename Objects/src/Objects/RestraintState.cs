using Microsoft.Xna.Framework;
using TeltaZo;
using System;
using UtilityLibrary.Tipi;
using Defs=TeltaZo.Defs;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using Objects.ElementStates;

namespace Objects
{
    [Serializable()]
    public class RestraintState : BaseObjectStateDBclass
    {
        private int _parentKey;



        /// <summary>
        /// The parent key is indexed so the state row can be found from its restraint.
        /// </summary>
        [IndexDb(true)]
        [Serialize(nameof(ParentKey))]
        public int ParentKey { get { return _parentKey; } set { _parentKey = value; } }


        /// <summary>
        /// Six displacement components, one per degree of freedom, index 0 to 5.
        /// </summary>
        private double[] _u = new double[6];
        public double[] U
        {
            get { return _u; }
            set { _u = value; }
        }

        //Conserved for backward style
        [Serialize("U1")]
        private double u1 { get { return U[0]; } set { U[0] = value; } }
        [Serialize("U2")]
        private double u2 { get { return U[1]; } set { U[1] = value; } }
        [Serialize("U3")]
        private double u3 { get { return U[2]; } set { U[2] = value; } }
        [Serialize("U4")]
        private double u4 { get { return U[3]; } set { U[3] = value; } }
        [Serialize("U5")]
        private double u5 { get { return U[4]; } set { U[4] = value; } }
        [Serialize("U6")]
        private double u6 { get { return U[5]; } set { U[5] = value; } }



        /// <summary>
        /// Inizializza StateSprings con chiave Parent
        /// </summary>
        /// <param name="parent"></param>
        public RestraintState(int parent) : base()
        {
            Init(ElementTypeEnum.RestraintState);
            _parentKey = parent;
        }
        /// <summary>
        /// Inizializza StateSprings
        /// </summary>
        public RestraintState() : base()
        {
            Init(ElementTypeEnum.RestraintState);
        }


        /// <summary>
        /// Stabilisce se il set dei valori è valido
        /// </summary>
        /// <returns></returns>
        public override bool IsValid()
        {
            // The set is valid only when all six values pass the base IsValid check.
            bool ret = true;

            for (var i = 0; i < 6; i++)
            {
                ret &= IsValid(_u[i]);
            }

            return ret;
        }



        #region Gestione molle stop
        /// <summary>
        /// Imposta i parametri ei default a partire da elemento padre
        /// </summary>
        /// <param name="parent">elemento padre</param>
        public void SetInitial(Restraint parent)
        {
            for (var i = 0; i < 6; i++)
            {
                _u[i] = 0;
            }
        }



        /// <summary>
        /// Copia i valori dell'elemento donatore'source' e associa tali dati all'elemento 'parent'
        /// </summary>
        /// <param name="parent">elemento a cui associare i dati</param>
        /// <param name="source">elemento donatore dei dati</param>
        public void CopyFrom(Restraint parent, Restraint source)
        {
            for (var i = 0; i < 6; i++)
            {
                _u[i] = source.Status._u[i];
            }
        }

        public void CopyFrom(Restraint source)
        {
            _parentKey = source.Key;
            // Loops over the source length; a source U longer than 6 overflows _u, since the
            // setter of U accepts any array.
            for (var i = 0; i < source.Status.U.Length; i++)
            {
                _u[i] = source.Status._u[i];
            }
        }
        #endregion

        public override string ToString()
        {
            return $"SpringStateDBclass {{{nameof(ParentKey)}={(_parentKey).ToString()}, {nameof(U)}={Operations.ArrayToString(_u)}}}";
        }
    }
}
