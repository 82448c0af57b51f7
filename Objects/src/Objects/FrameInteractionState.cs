/*
 * Holds the six U_int values of one interaction slot of a Frame (two flexural in plane 12, two in
 * plane 13, one axial, one torsional) as separate scalar fields that the serializer can save.
 * After loading, Set_Frame_From_FrameInteractionState writes them back into the Frame's Status
 * arrays at the slot given by ArrayIndex. ArrayIndex must therefore be restored before that call.
 */
using MatrixManager;
using System;
using UtilityLibrary;

namespace Objects
{
    [Serializable]
    public class FrameInteractionState: Objects.ElementStates.BaseObjectStateDBclass
    {
        #region variabili interne
        private int _parentKey;
        //salvo l'indice dell'array della forzeInterne per capire a quali parametri di interaazione fare riferimento
        //una volta ricaricato necessita il set in Set_Frame_tate_From_FrameInteractionState dentro Frame
        private int _ArrayIndex;

        /// <summary>
        /// Two entries per slot, because a slot occupies two consecutive positions in the Frame's
        /// flexural arrays.
        /// </summary>
        private double[] _u_int_fless12 = new double[2];
        private double[] _u_int_fless13 = new double[2];

        /// <summary>
        /// One value per slot, because the Frame's axial and torsional arrays take one entry per
        /// slot.
        /// </summary>
        private double _u_int_ass;    
        private double _u_int_tors;

        #endregion variabili interne

        [TeltaZo.Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey  //indice nello Frame (per avere la forza interna!!!!)
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }
        //SALVO l'indice dell'array della forzeInterne per capire a quali parametri di interaazione fare riferimento
        //una volta ricaricato necessita il set in Set_Frame_tate_From_FrameInteractionState dentro Frame
        [TeltaZo.Serialize("ArrayIndex", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ArrayIndex  //indice nello Frame (per avere la forza interna!!!!)
        {
            get { return _ArrayIndex; }
            set { _ArrayIndex = value; }
        }

        /// <summary>
        /// Not serialized itself. Its two entries are saved and loaded through U_int_fless12_1 and
        /// U_int_fless12_2, which read through this property, so assigning a new array changes what
        /// those fields store.
        /// </summary>
        public double[] U_int_fless12
        {
            get { return _u_int_fless12; }
            set { _u_int_fless12 = value; }
        }

        [TeltaZo.Serialize("U_int_fless12_1", null, true, int.MaxValue, false, 0, false, false, false)]
        double U_int_fless12_1
        {
            get { return U_int_fless12[0]; }
            set { U_int_fless12[0] = value; }
        }
        [TeltaZo.Serialize("U_int_fless12_2", null, true, int.MaxValue, false, 0, false, false, false)]
        double U_int_fless12_2
        {
            get { return U_int_fless12[1]; }
            set { U_int_fless12[1] = value; }
        }

        /// <summary>
        /// Saved the same way as U_int_fless12, through the _1 and _2 wrappers below.
        /// </summary>
        public double[] U_int_fless13
        {
            get { return _u_int_fless13; }
            set { _u_int_fless13 = value; }
        }

        [TeltaZo.Serialize("U_int_fless13_1", null, true, int.MaxValue, false, 0, false, false, false)]
        double U_int_fless13_1
        {
            get { return U_int_fless13[0]; }
            set { U_int_fless13[0] = value; }
        }
        [TeltaZo.Serialize("U_int_fless13_2", null, true, int.MaxValue, false, 0, false, false, false)]
        double U_int_fless13_2
        {
            get { return U_int_fless13[1]; }
            set { U_int_fless13[1] = value; }
        }

        [TeltaZo.Serialize("U_int_ass", null, true, int.MaxValue, false, 0, false, false, false)]
        public double U_int_ass
        {
            get { return _u_int_ass; }
            set { _u_int_ass = value; }
        }
        [TeltaZo.Serialize("U_int_tors", null, true, int.MaxValue, false, 0, false, false, false)]
        public double U_int_tors
        {
            get { return _u_int_tors; }
            set { _u_int_tors = value; }
        }

        /// <summary>
        /// Flexural values take two entries per slot and axial/torsional values one. With
        /// ArrayIndex 3, axial and torsion go to index 3 and each flexural pair to indices 6 and 7.
        /// f.Status arrays must already be allocated and long enough for those indices.
        /// </summary>
        public void Set_Frame_From_FrameInteractionState(Frame f)
        {
            int i = _ArrayIndex;
            int i2 = 2 * i;
            int i3 = i2 + 1;

            f.Status.U_int_ass[i] = _u_int_ass;
            f.Status.U_int_tors[i] = _u_int_tors;
            //
            f.Status.U_int_fless12[i2] = _u_int_fless12[0];
            f.Status.U_int_fless12[i3] = _u_int_fless12[1];
            //
            f.Status.U_int_fless13[i2] = _u_int_fless13[0];
            f.Status.U_int_fless13[i3] = _u_int_fless13[1];
        }


    }
}
