using System;
using Matrix = System.Double[,];
using UtilityLibrary.Tipi;
using TeltaZo;
using Microsoft.Xna.Framework;
using Objects.ElementStates;


namespace Objects.Section
{
	/// <summary>
	/// Holds the state of one beam cross-section: the six strain and force components, their
	/// increments, the end displacements and rotations, and the shear resistances. The arrays are
	/// created at their working sizes, and the serialized scalar properties below read and write
	/// their entries.
	/// </summary>
	[Serializable]
    /// <summary>
    /// Implememnta la classe di stato di una sezione
    /// </summary>
    public class FrameSectionState : BaseObjectStateDBclass
    {
        private int _ParentKey;        // Key dell'elemento di appartenenza
        private ElementTypeEnum _ParentType; // tipo elemento di appartenenza
        /// <summary>
        /// The four Beta factors are only stored and serialized here. Any use of them in shear or
        /// torsion calculations happens outside this class.
        /// </summary>
        private double _betaX;
        private double _betaY;
        private double _betaZ;
        private double _betaT;
        /// <summary>
        /// This is a public field with no initializer, so it stays null until a caller assigns it.
        /// It is not serialized by any property in this class.
        /// </summary>
        public double[] ForcesLast;
        private double[] _DisplacementsSx = new double[3];
        private double[] _DisplacementsDx = new double[3];
        /// <summary>
        /// The C_ arrays are private, and no member of this class reads or writes them.
        /// </summary>
        private double[] _C_Displacements = new double[3];
        private double[] _RotationsSx = new double[3];
        private double[] _RotationsDx = new double[3];
        private double[] _C_Rotations = new double[3];
        private double[] _C_Forces = new double[6];
        private double[] _C_Deformations = new double[6];
        private double[] _Deformations = new double[6];
        private double[] _Forces = new double[6];
        private double[] _DeltaDeformations = new double[6];
        private double[] _DeltaForces = new double[6];
        private double[] _DeltaDeformationsExternalLoads = new double[6];
        private double[] _Vrd = new double[2];
        /// <summary>
        /// Only three entries exist. SetInitial zeroes all three.
        /// </summary>
        public double[] CumulatedStepDeformations = new double[3];



        public FrameSectionState() : base() { }

        /// <summary>
        /// The override only forwards to the base class. It exists so the IndexDb and Serialize
        /// attributes can be attached to Key.
        /// </summary>
        [IndexDb(true)]
        [Serialize("Key")]
        public override int Key
        {
            get { return base.Key; }
            set
            {
                
                base.Key = value;
            }
        }

        [IndexDb(true)]
        /// <summary>
        /// Property che restituisce e setta la Key della FrameSectionState
        /// </summary>
        [Serialize("ParentKey")]
        public int ParentKey
        {
            get {  return _ParentKey; }
            set {  _ParentKey = value; }
        }



    #region 'vettori colonna'
        /// <summary>
        /// Proprietà dell'elemento: vettore [6x1] contenente le deformazioni in ingresso per la sezione
        /// che mi descrive lo stato attuale di deformazioni : 
        /// [dU(eps), dphiY(curvY), dphiZ(curvZ), dphiX (curvT), dgammaY(shY) , dgammaZ(shZ)]^T
        /// Il classe <see cref="UtilityLibrary.Tipi.ElementTypeEnum"/>. padre di questa deve contenere la sua relativa [6x6] jacobiana
        /// </summary>
        public double[] Deformations
        {
            get { return _Deformations; }
            // The setter replaces the array reference without copying it. The serialized
            // deformationsN properties index whatever array is current, so an assigned array must
            // keep six entries.
            set{
                    _Deformations = value;
               }

        }
        /// <summary>
        /// Proprietà dell'elemento: vettore [6x1] contenente le soluzioni in ingresso per la sezione
        /// che mi descrive lo stato delle sollecitazioni : [N, My, Mz, Mt, Vy, Vz ] 
        /// Il classe <see cref="UtilityLibrary.Tipi.ElementTypeEnum"/>. padre di questa deve contenere la sua relativa [6x6] jacobiana
        /// </summary>
        public double[] Forces
        {
            get { return _Forces; }
            // The reference is stored as given. Callers that keep the array will see later writes,
            // and the serialized forcesN properties need six entries.
            set {  _Forces = value; }

        }


    
        /// <summary>
        ///Proprietà dell'elemento: vettore [6x1] contenente la variazione di deformazioni in ingresso per la sezione
        /// che mi descrive lo stato attuale di deformazioni : 
        /// [dU, dphiY, dphiZ, dphiX , dgammaY, dgammaZ]^T
        /// Il classe <see cref="UtilityLibrary.Tipi.ElementTypeEnum"/>. padre di questa deve contenere la sua relativa [6x6] jacobiana
        /// </summary>
        public double[] DeltaDeformations
        {
            get { return _DeltaDeformations; }
            set
            {
                _DeltaDeformations = value;

            }

        }
        /// <summary>
        /// Proprietà dell'elemento: vettore [6x1] riferito alla variazione di deformazioni imposta dai carichi Esterni a NR del Frame
        /// che mi descrive lo stato attuale dei carichi esterni per la sezione.
        /// Il classe <see cref="UtilityLibrary.Tipi.ElementTypeEnum"/>. padre di questa deve contenere la sua relativa [6x6] jacobiana
        /// </summary>
        public double[] DeltaDeformationsExternalLoads
        {
            get { return _DeltaDeformationsExternalLoads; }
            set { _DeltaDeformationsExternalLoads = value; }

        }
        /// <summary>
        /// Proprietà dell'elemento: vettore [6x1] contenente la variazione di soluzioni in ingresso per la sezione
        /// che mi descrive lo stato attuale delle forze agenti sulla sezione : [dN, dMy, dMz, dMt, dVy, dVz ]
        /// Il classe <see cref="UtilityLibrary.Tipi.ElementTypeEnum"/>. padre di questa deve contenere la sua relativa [6x6] jacobiana
        /// </summary>
        public double[] DeltaForces
        {
            get { return _DeltaForces; }
            set {_DeltaForces = value;}

        }
        /// <summary>
        /// Proprietà dell'elemento:
        /// Vettore
        /// Spostamenti tras dell’estremo I/J
        /// vedi <see cref="UtilityLibrary.Tipi.FrameTypeEnum"/> per l'estremità definita tra I e J (Sx (I) o Dx (J)).
        /// </summary>
        public double[] DisplacementsSx
        {
            get { return _DisplacementsSx; }
            set { _DisplacementsSx = value; }

        }
        /// <summary>
        /// Proprietà dell'elemento:
        /// Vettore
        /// Spostamenti tras dell’estremo I/J
        /// vedi <see cref="UtilityLibrary.Tipi.FrameTypeEnum"/> per l'estremità definita tra I e J (Sx (I) o Dx (J)).
        /// </summary>
        public double[] DisplacementsDx
        {
            get { return _DisplacementsDx; }
            set { _DisplacementsDx = value; }

        }
        /// <summary>
        /// Proprietà dell'elemento:
        /// Vettore
        /// Rotazioni dell’estremo I/J 
        /// vedi <see cref="UtilityLibrary.Tipi.FrameTypeEnum"/> per l'estremità definita tra I e J  (Sx (I) o Dx (J)).
        /// </summary>
        public double[] RotationsSx
        {
            get { return _RotationsSx; }
            set { _RotationsSx = value; }

        }


        /// <summary>
        /// Proprietà dell'elemento:
        /// Vettore
        /// Rotazioni dell’estremo I/J 
        /// vedi <see cref="UtilityLibrary.Tipi.FrameTypeEnum"/> per l'estremità definita tra I e J  (Sx (I) o Dx (J)).
        /// </summary>
        public double[] RotationsDx
        {
            get { return _RotationsDx; }
            set { _RotationsDx = value; }
        }
        #endregion

        #region proprietà sezioni/materiali 
        [Serialize("BetaX")]
        /// <summary>
        /// Valore del Beta moltiplicativo a taglio riferito al materiale della sezione X - PLASTICO.
        /// </summary>
        public double BetaX
        {
            get { return _betaX; }
            set { _betaX = value; }
        }

        [Serialize("BetaY")]
        /// <summary>
        /// Valore del Beta moltiplicativo a taglio riferito al materiale della sezione Y.
        /// Usato poi per il calcolo del taglio del frame
        /// es Vz = (Mz/L) * BetaY
        /// </summary>
        public double BetaY
        {
            get { return _betaY; }
            set { _betaY = value; }
        }

        [Serialize("BetaZ")]
        /// <summary>
        /// Valore del Beta moltiplicativo a taglio riferito al materiale della sezione Z.
        /// Usato poi per il calcolo del taglio del frame
        /// es Vz = (My/L) * BetaZ
        /// </summary>
        public double BetaZ
        {
            get { return _betaZ; }
            set { _betaZ = value; }
        }
        [Serialize("BetaT")]
        /// <summary>
        /// Valore del Beta moltiplicativo a torsione riferito al materiale della sezione Z.
        /// Usato poi per il calcolo del taglio del frame
        /// es Vz = (My/L) * BetaT
        /// </summary>
        public double BetaT
        {
            get { return _betaT; }
            set { _betaT = value; }
        }

        /// <summary>
        /// Array double [2] delle resistenze a taglio in kN caratterizzante la sezione trave - FRAME.
        /// </summary>
        public double[] Vrd
        {
            get { return _Vrd; }
            set { _Vrd = value; }
        }
        #endregion



        #region serializzazione

#pragma warning disable IDE0051 // Remove unused private members


    #region vector

        /// <summary>
        /// Despite the SYForce and SZForce names, these read from Deformations, not Forces. They
        /// return the shear strain components.
        /// </summary>
        public float GetShearSlidingY()
        {
            return Convert.ToSingle(_Deformations[(int)FrameStateIndexEnum.SYForce]);
        }
        public float GetShearSlidingZ()
        {
            return Convert.ToSingle(_Deformations[(int)FrameStateIndexEnum.SZForce]);
        }

        public float GetEps()
        {
            return Convert.ToSingle(_Deformations[(int)FrameStateIndexEnum.Eps]);
        }

        /// <summary>
        /// Returns the magnitude of the bending curvature vector from its Y and Z components. For
        /// example, CurvY = 3 and CurvZ = 4 give 5. The result is never negative, so the sign is
        /// lost.
        /// </summary>
        public float GetCurv()
        {
            return Convert.ToSingle(Math.Sqrt(_Deformations[(int)FrameStateIndexEnum.CurvY] *
                _Deformations[(int)FrameStateIndexEnum.CurvY] +
                _Deformations[(int)FrameStateIndexEnum.CurvZ] *
                _Deformations[(int)FrameStateIndexEnum.CurvZ]));
        }
        public float GetCurvY()
        {
            return Convert.ToSingle(_Deformations[(int)FrameStateIndexEnum.CurvY]);
        }
        public float GetCurvZ()
        {
            return Convert.ToSingle(_Deformations[(int)FrameStateIndexEnum.CurvZ]);
        }

        public float GetCurvT()
        {
            return Convert.ToSingle(_Deformations[(int)FrameStateIndexEnum.CurvT]);
        }
        public float GetN()
        {
            return Convert.ToSingle(_Forces[(int)FrameStateIndexEnum.Nsoll]);
        }
        public float GetMy()
        {
            return Convert.ToSingle(_Forces[(int)FrameStateIndexEnum.Msoll_y]);
        }
        public float GetMz()
        {
            return Convert.ToSingle(_Forces[(int)FrameStateIndexEnum.Msoll_z]);
        }
        /// <summary>
        /// Returns the resultant bending moment. For example, My = 6 and Mz = 8 give 10. It is
        /// always non-negative and is converted to float.
        /// </summary>
        public float GetM()
        {
            return Convert.ToSingle(Math.Sqrt(_Forces[(int)FrameStateIndexEnum.Msoll_y] * _Forces[(int)FrameStateIndexEnum.Msoll_y] +
                                  _Forces[(int)FrameStateIndexEnum.Msoll_z] * _Forces[(int)FrameStateIndexEnum.Msoll_z]));
        }
        public float GetMt()
        {
            return Convert.ToSingle(_Forces[(int)FrameStateIndexEnum.Mt_soll]);
        }
        public float GetVy()
        {
            return Convert.ToSingle(_Forces[(int)FrameStateIndexEnum.Vy_soll]);
        }
        public float GetVz()
        {
            return Convert.ToSingle(_Forces[(int)FrameStateIndexEnum.Vz_soll]);
        }

        /// <summary>
        /// These are the double-precision versions of the float getters above. Use them in
        /// calculations, because the float versions lose precision.
        /// </summary>
        public double Get_N()
        {
            return _Forces[(int)FrameStateIndexEnum.Nsoll];
        }
        public double Get_My()
        {
            return _Forces[(int)FrameStateIndexEnum.Msoll_y];
        }
        public double Get_Mz()
        {
            return _Forces[(int)FrameStateIndexEnum.Msoll_z];
        }
        /// <summary>
        /// Gives the same resultant as GetM, kept in double precision.
        /// </summary>
        public double Get_M()
        {
            return Math.Sqrt(_Forces[(int)FrameStateIndexEnum.Msoll_y] * _Forces[(int)FrameStateIndexEnum.Msoll_y] +
                                  _Forces[(int)FrameStateIndexEnum.Msoll_z] * _Forces[(int)FrameStateIndexEnum.Msoll_z]);
        }
        public double Get_Mt()
        {
            return _Forces[(int)FrameStateIndexEnum.Mt_soll];
        }
        public double Get_Vy()
        {
            return _Forces[(int)FrameStateIndexEnum.Vy_soll];
        }
        public double Get_Vz()
        {
            return _Forces[(int)FrameStateIndexEnum.Vz_soll];
        }
        /// <summary>
        /// The three components are taken in the order TrasX, TrasY, TrasZ and narrowed to float,
        /// ready for use as a MonoGame vector.
        /// </summary>
        public Vector3 GetDisplacementsSx()
        {
            return new Vector3(Convert.ToSingle(_DisplacementsSx[(int)DispRotEnum.TrasX]),
                               Convert.ToSingle(_DisplacementsSx[(int)DispRotEnum.TrasY]),
                               Convert.ToSingle(_DisplacementsSx[(int)DispRotEnum.TrasZ]));
        }
        /// <summary>
        /// The Y component is negated, so this vector's sign convention differs from the stored
        /// RotationsSx array. The rotation arrays are indexed with the DispRotEnum translation
        /// entries.
        /// </summary>
        public Vector3 GetRotationsSx()
        {
            return new Vector3(Convert.ToSingle(_RotationsSx[(int)DispRotEnum.TrasX]),
                               -Convert.ToSingle(_RotationsSx[(int)DispRotEnum.TrasY]),
                               Convert.ToSingle(_RotationsSx[(int)DispRotEnum.TrasZ]));
        }
        public Vector3 GetDisplacementsDx()
        {
            return new Vector3(Convert.ToSingle(_DisplacementsDx[(int)DispRotEnum.TrasX]),
                               Convert.ToSingle(_DisplacementsDx[(int)DispRotEnum.TrasY]),
                               Convert.ToSingle(_DisplacementsDx[(int)DispRotEnum.TrasZ]));
        }
        /// <summary>
        /// The Y component is negated here too, matching GetRotationsSx.
        /// </summary>
        public Vector3 GetRotationsDx()
        {
            return new Vector3(Convert.ToSingle(_RotationsDx[(int)DispRotEnum.TrasX]),
                               -Convert.ToSingle(_RotationsDx[(int)DispRotEnum.TrasY]),
                               Convert.ToSingle(_RotationsDx[(int)DispRotEnum.TrasZ]));
        }

    #endregion

        /// <summary>
        /// The deformationsN, forcesN, displacementsN and rotationsN properties are private and are
        /// used only for serialization. Each one maps a fixed serialized name to one array entry.
        /// Renaming them or changing the enum index they use breaks compatibility with saved data.
        /// </summary>
        [Serialize("Deformations1")]
        private double deformations1
        {
            get { return Deformations[(int)FrameStateIndexEnum.Eps]; }
            // The value is written into the Deformations array that exists at that moment. If the
            // array is replaced after deserialization, the loaded value is lost.
            set { Deformations[(int)FrameStateIndexEnum.Eps] = value; }
        }


        [Serialize("Deformations2")]
        private double deformations2
        {
            get { return Deformations[(int)FrameStateIndexEnum.CurvY]; }
            set { Deformations[(int)FrameStateIndexEnum.CurvY] = value; }
        }


        [Serialize("Deformations3")]
        private double deformations3
        {
            get { return Deformations[(int)FrameStateIndexEnum.CurvZ]; }
            set { Deformations[(int)FrameStateIndexEnum.CurvZ] = value; }
        }

        [Serialize("Deformations4")]
        private double deformations4
        {
            get { return Deformations[(int)FrameStateIndexEnum.CurvT]; }
            set { Deformations[(int)FrameStateIndexEnum.CurvT] = value; }
        }

        [Serialize("Deformations5")]
        private double deformations5
        {
            get { return Deformations[(int)FrameStateIndexEnum.SYForce]; }
            set { Deformations[(int)FrameStateIndexEnum.SYForce] = value; }
        }

        [Serialize("Deformations6")]
        private double deformations6
        {
            get { return Deformations[(int)FrameStateIndexEnum.SZForce]; }
            set { Deformations[(int)FrameStateIndexEnum.SZForce] = value; }
        }


    #region forces

        [Serialize("Forces1")]
        private double forces1
        {
            get { return Forces[(int)FrameStateIndexEnum.Nsoll]; }
            set { Forces[(int)FrameStateIndexEnum.Nsoll] = value; }
        }

        [Serialize("Forces2")]
        private double forces2
        {
            get { return Forces[(int)FrameStateIndexEnum.Msoll_y]; }
            set { Forces[(int)FrameStateIndexEnum.Msoll_y] = value; }
        }

        [Serialize("Forces3")]
        private double forces3
        {
            get { return Forces[(int)FrameStateIndexEnum.Msoll_z]; }
            set { Forces[(int)FrameStateIndexEnum.Msoll_z] = value; }
        }

        [Serialize("Forces4")]
        private double forces4
        {
            get { return Forces[(int)FrameStateIndexEnum.Mt_soll]; }
            set { Forces[(int)FrameStateIndexEnum.Mt_soll] = value; }
        }

        [Serialize("Forces5")]
        private double forces5
        {
            get { return Forces[(int)FrameStateIndexEnum.Vy_soll]; }
            set { Forces[(int)FrameStateIndexEnum.Vy_soll] = value; }
        }

        [Serialize("Forces6")]
        private double forces6
        {
            get { return Forces[(int)FrameStateIndexEnum.Vz_soll]; }
            set { Forces[(int)FrameStateIndexEnum.Vz_soll] = value; }
        }


    #endregion
    #region Displacement

        /// <summary>
        /// Displacements1 to 3 and Rotations1 to 3 map to the Sx end. Numbers 4 to 6 map to the Dx
        /// end.
        /// </summary>
        [Serialize("Displacements1")]
        private double displacements1
        {
            get { return DisplacementsSx[(int)DispRotEnum.TrasX]; }
            set { DisplacementsSx[(int)DispRotEnum.TrasX] = value; }
        }

        [Serialize("Displacements2")]
        private double displacements2
        {
            get { return DisplacementsSx[(int)DispRotEnum.TrasY]; }
            set { DisplacementsSx[(int)DispRotEnum.TrasY] = value; }
        }

        [Serialize("Displacements3")]
        private double displacements3
        {
            get { return DisplacementsSx[(int)DispRotEnum.TrasZ]; }
            set { DisplacementsSx[(int)DispRotEnum.TrasZ] = value; }
        }

        [Serialize("Rotations1")]
        private double rotations1
        {
            get { return RotationsSx[(int)DispRotEnum.TrasX]; }
            set { RotationsSx[(int)DispRotEnum.TrasX] = value; }
        }

        [Serialize("Rotations2")]
        private double rotations2
        {
            get { return RotationsSx[(int)DispRotEnum.TrasY]; }
            set { RotationsSx[(int)DispRotEnum.TrasY] = value; }
        }

        [Serialize("Rotations3")]
        private double rotations3
        {
            get { return RotationsSx[(int)DispRotEnum.TrasZ]; }
            set { RotationsSx[(int)DispRotEnum.TrasZ] = value; }
        }

        /// <summary>
        /// The serialized name Displacements4 belongs to DisplacementsDx at TrasX, even though the
        /// property is named displacementsDx1.
        /// </summary>
        [Serialize("Displacements4")]
        private double displacementsDx1
        {
            get { return DisplacementsDx[(int)DispRotEnum.TrasX]; }
            set { DisplacementsDx[(int)DispRotEnum.TrasX] = value; }
        }

        [Serialize("Displacements5")]
        private double displacementsDx2
        {
            get { return DisplacementsDx[(int)DispRotEnum.TrasY]; }
            set { DisplacementsDx[(int)DispRotEnum.TrasY] = value; }
        }

        [Serialize("Displacements6")]
        private double displacementsDx3
        {
            get { return DisplacementsDx[(int)DispRotEnum.TrasZ]; }
            set { DisplacementsDx[(int)DispRotEnum.TrasZ] = value; }
        }

        /// <summary>
        /// Likewise, Rotations4 to 6 map to RotationsDx at TrasX, TrasY and TrasZ.
        /// </summary>
        [Serialize("Rotations4")]
        private double rotationsDx1
        {
            get { return RotationsDx[(int)DispRotEnum.TrasX]; }
            set { RotationsDx[(int)DispRotEnum.TrasX] = value; }
        }

        [Serialize("Rotations5")]
        private double rotationsDx2
        {
            get { return RotationsDx[(int)DispRotEnum.TrasY]; }
            set { RotationsDx[(int)DispRotEnum.TrasY] = value; }
        }

        [Serialize("Rotations6")]
        private double rotationsDx3
        {
            get { return RotationsDx[(int)DispRotEnum.TrasZ]; }
            set { RotationsDx[(int)DispRotEnum.TrasZ] = value; }
        }


    #endregion
    #region deformations
        /// <summary>
        /// Azzera deformazioni finite/cinematismi e forze vettori di partenza a inizio iterazioni/load history.
        /// </summary>
        public void SetInitial()
        {
            // This loop clears the indices from 0 through CurvT. Deformations and Forces entries
            // after CurvT in the enum, along with all Delta arrays, keep their previous values.
            for (int i = 0; i < (int)FrameStateIndexEnum.CurvT + 1; i++)
            {
                Deformations[i] = 0.0;
                Forces[i] = 0.0;
            }
            for (int i = 0; i < 3; i++)
            {
                CumulatedStepDeformations[i] = 0.0;
            }
            
            // Only the Sx end is reset. DisplacementsDx and RotationsDx are left as they are.
            for (int i = 0; i < 3; i++)
            {
                DisplacementsSx[i] = 0.0;
                RotationsSx[i] = 0.0;
            }
        }
       
    #endregion

    #region resistenze normate DM18/ 04/2020 Circ.

        /// <summary>
        /// Rapporto direttamente in output iterazione per iterazione o analisi-istante
        /// Vsdy / Vrdy
        /// </summary>
        /// <returns></returns>
        public double GetRatio_Vsdy_Vrdy()
        {
            return _Forces[(int)FrameStateIndexEnum.Vy_soll] / _Vrd[0];
        }

        /// <summary>
        /// Rapporto direttamente in output iterazione per iterazione o analisi-istante
        /// Vsdz / Vrdz
        /// </summary>
        /// <returns></returns>
        public double GetRatio_Vsdz_Vrdz()
        {
            return _Forces[(int)FrameStateIndexEnum.Vz_soll] / _Vrd[1];
        }

        /// <summary>
        /// Readlt Vrdy in NkN
        /// </summary>
        /// <returns></returns>
        public float GetVyRd()
        {
            return Convert.ToSingle(_Vrd[0]);
        }

        /// <summary>
        /// Readlt Vrdz in NkN
        /// </summary>
        /// <returns></returns>
        public float GetVzRd()
        {
            return Convert.ToSingle(_Vrd[1]);
        }

        /// <summary>
        /// Rapporto direttamente in output iterazione per iterazione o analisi-istante
        /// Vsdy/Vrdy Modulo
        /// </summary>
        /// <returns></returns>
        public float GetVyRdRatio()
        {
            return Math.Abs(GetVy() / GetVyRd());
        }
        /// <summary>
        /// Rapporto direttamente in output iterazione per iterazione o analisi-istante
        /// Vsdz/Vrdz Modulo
        /// </summary>
        /// <returns></returns>
        public float GetVzRdRatio()
        {
            return Math.Abs(GetVz() / GetVzRd());
        }

        #endregion
#pragma warning restore IDE0051 // Remove unused private members

        #endregion





    }

}
