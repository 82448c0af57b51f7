/*
 * Models a frame section whose bending about the two local axes follows two springs, while its
 * axial and torsional response stays linear through the stored EA and GJt. The stiffness getters
 * take bending stiffness from the springs (tangent K_tang for the current value, K for the initial
 * one) and the other values from fields set through the serialized properties. updateDomain is the
 * per-step update: it reads curvatures or their increments from Status, then writes total and
 * incremental forces back into Status, choosing its path by the owning frame's FrameType.
 * SetInitial resets the base state and then each spring, so both springs must be assigned before
 * it is called.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.Section
{
    [Serializable]
    [Serialize("HiStrA.Objects.PlasticFrameSection")]
    public class PlasticFrameSection : FrameSection
    {
        /// <summary>
        /// _EA and _GJt feed updateDomain, while _ESy, _ESz and _EIyz are only handed back by their
        /// getters; _EIy and _EIz are stored and serialized, but the bending getters read the
        /// springs instead.
        /// </summary>
        private double _EA;//Modulo di rigidezza resistente in senso locale(1 direzione)
        private double _GA;
        private double _ESy;
        private double _ESz;
        private double _EIy;//Modulo di rigidezza resistente in senso locale(2 direzione)
        private double _EIz;
        private double _EIyz;
        private double _GJt;//Modulo di rigidezza torsionale
        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("GJt")]
        public double GJt
        {
            get { return _GJt; }
            set { _GJt = value; }
        }


        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("EIyz")]
        public double EIyz
        {
            get { return _EIyz; }
            set { _EIyz = value; }
        }

        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("EIz")]
        public double EIz
        {
            get { return _EIz; }
            set { _EIz = value; }
        }

        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("EIy")]
        public double EIy
        {
            get { return _EIy; }
            set { _EIy = value; }
        }

        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("ESz")]
        public double ESz
        {
            get { return _ESz; }
            set { _ESz = value; }
        }

        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("ESy")]
        public double ESy
        {
            get { return _ESy; }
            set { _ESy = value; }
        }

        [SavedToDb("dbo.PlasticFrameSection")]
        [Serialize("EA")]
        public double EA
        {
            get { return _EA; }
            set { _EA = value; }
        }

        /// <summary>
        /// Slot 0 holds the spring for bending about y (curvature CurvY, moment Msoll_y) and slot 1
        /// the spring about z; the getters, spring1/spring2 and updateDomain all rely on this
        /// order.
        /// </summary>
        private Spring[] _springs = new Spring[2];

        /// <summary>
        /// Proprietà dell'elemento set/get molle
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [SavedToDb("dbo.Springs"), Name("Springs")]
        public Spring[] Springs
        {
            get { return _springs; }
            set { _springs = value; }
        }



        
        /// <summary>
        /// Exposes slot 0 alone so it can be serialized as Spring1; setting it replaces the array
        /// element, so Springs sees the same object.
        /// </summary>
        [Serialize("Spring1")]
        /// <summary>
        /// Proprietà dell'elemento 
        /// </summary>
        public Spring spring1
        {
            get { return _springs[0]; }
            set { _springs[0] = value; }
        }

        [Serialize("Spring2")]
        /// <summary>
        /// Proprietà dell'elemento 
        /// </summary>
        public Spring spring2
        {
            get { return _springs[1]; }
            set { _springs[1] = value; }
        }

        public PlasticFrameSection() : base()
        {
            TypeElem = ElementTypeEnum.PlasticFrameSection;
        }

        public override void SetInitial()
        {
            // The base state is reset first, then each spring's own history; a null entry in the
            // array would throw here, so both slots must be filled.
            base.SetInitial();
            if (_springs != null)
            {
                for (int i = 0; i < _springs.Length; i++)
                {
                    _springs[i].SetInitial();
                }
            }
            

        }


        public override double GetEA()
        {
            return _EA;
        }

        public override double GetEIy()
        {
            // Current bending stiffness about y is the spring's tangent K_tang, so it changes as
            // the spring's response changes; with no spring array it is 0, and the Elastic branch
            // of updateDomain then adds no My.
            if (_springs != null)
            {
                return _springs[0].K_tang;
            }
            else
            {
                return 0;
            }

        }

        public override double GetEIz()
        {
            if (_springs != null)
            {
                return _springs[1].K_tang;
            }
            else
            {
                return 0;
            }

        }
        public override double GetGJt()
        {
            return _GJt;
        }

        public override double GetEA0()
        {
            return _EA;
        }

        public override double GetEIy0()
        {
            // Initial counterpart of GetEIy: returns the spring's K rather than its tangent.
            if (_springs != null)
            {
                return _springs[0].K;
            }
            else
            {
                return 0;
            }

        }

        public override double GetEIz0()
        {
            if (_springs != null)
            {
                return _springs[1].K;
            }
            else
            {
                return 0;
            }
        }
        public override double GetGJt0()
        {
            return _GJt;
        }

        public override double GetESy()
        {
            return _ESy;
        }
        public override double GetESz()
        {
            return _ESz;
        }

        public override double GetEIyz()
        {
            return _EIyz;
        }

        public override void updateDomain(ref Frame f)
        {

            // Any FrameType other than Nonlinear or Elastic falls through the switch and leaves
            // Status untouched; the shear components Vy and Vz are not updated on either path.
            switch (f.FrameType)
            {

                case FrameTypeEnum.Nonlinear:

                    // The snapshot is taken before the springs overwrite Status.Forces; without it
                    // the moment increments below would always come out as zero.
                    double[] prev_forces = Status.Forces.Clone() as double[];

                    // Nonlinear bending is driven by total curvature, not by its increment, and
                    // the spring gives the total moment. Example: a previous My of 10 and a spring
                    // force of 12 give a DeltaForces My of 2.
                    Springs[0].U = Status.Deformations[(int)FrameStateIndexEnum.CurvY];
                    Springs[0].setTrialStrain(Springs[0].U);
                    
                    Status.Forces[(int)FrameStateIndexEnum.Msoll_y] = Springs[0].GetForce();

                    Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_y] = Status.Forces[(int)FrameStateIndexEnum.Msoll_y] - prev_forces[(int)FrameStateIndexEnum.Msoll_y];



                    Springs[1].U = Status.Deformations[(int)FrameStateIndexEnum.CurvZ];
                    Springs[1].setTrialStrain(Springs[1].U);

                    Status.Forces[(int)FrameStateIndexEnum.Msoll_z] = Springs[1].GetForce();

                    Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_z] = Status.Forces[(int)FrameStateIndexEnum.Msoll_z] - prev_forces[(int)FrameStateIndexEnum.Msoll_z];
                    
                    // Axial force stays linear and incremental even on the nonlinear path: EA 1000
                    // and an Eps increment of 0.002 give a dN of 2, which is added to the stored
                    // N.
                    Status.DeltaForces[(int)FrameStateIndexEnum.Nsoll] = GetEA() * Status.DeltaDeformations[(int)FrameStateIndexEnum.Eps];

                    Status.Forces[(int)FrameStateIndexEnum.Nsoll] += Status.DeltaForces[(int)FrameStateIndexEnum.Nsoll];

                    Status.DeltaForces[(int)FrameStateIndexEnum.Mt_soll] = GetGJt() * Status.DeltaDeformations[(int)FrameStateIndexEnum.CurvT];

                   

                    Status.Forces[(int)FrameStateIndexEnum.Mt_soll] += Status.DeltaForces[(int)FrameStateIndexEnum.Mt_soll];

                    break;






                case FrameTypeEnum.Elastic:
                    

                    // Bending is incremental on this path, but GetEIy returns the spring's tangent
                    // stiffness, so the elastic path still follows the spring's current slope
                    // rather than the EIy field.
                    Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_y] = GetEIy() * Status.DeltaDeformations[(int)FrameStateIndexEnum.CurvY];

                    Status.Forces[(int)FrameStateIndexEnum.Msoll_y] += Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_y];

                    Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_z] = GetEIz() * Status.DeltaDeformations[(int)FrameStateIndexEnum.CurvZ];

                    Status.Forces[(int)FrameStateIndexEnum.Msoll_z] += Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_z];

                    Status.DeltaForces[(int)FrameStateIndexEnum.Nsoll] = GetEA() * Status.DeltaDeformations[(int)FrameStateIndexEnum.Eps];

                    Status.Forces[(int)FrameStateIndexEnum.Nsoll] += Status.DeltaForces[(int)FrameStateIndexEnum.Nsoll];

                    Status.DeltaForces[(int)FrameStateIndexEnum.Mt_soll] = GetGJt()* Status.DeltaDeformations[(int)FrameStateIndexEnum.CurvT];

                    

                    Status.Forces[(int)FrameStateIndexEnum.Mt_soll]+= Status.DeltaForces[(int)FrameStateIndexEnum.Mt_soll];
                    
                    break;



            }


        }





    }
    
}
