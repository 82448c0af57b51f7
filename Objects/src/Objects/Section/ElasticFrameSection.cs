#region Librerie
using System;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;
#endregion

namespace Objects.Section
{
    /// <summary>
    /// Frame section with fixed elastic stiffness values, so the force increments are linear in the
    /// deformation increments and never change phase.
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.ElasticFrameSection", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
    public class ElasticFrameSection : FrameSection
    {
        #region Attributi
        private double _EA;
        private double _ESy;
        private double _ESz;
        private double _EIy;
        private double _EIz;
        private double _EIyz;
        private double _GJt;
        #endregion

        #region Proprietà
        /// <summary>
        /// momento torcente preventivamente definito
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("GJt", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double GJt
        {
            get
            {
                return _GJt;
            }
            set
            {
                _GJt = value;
            }
        }
        /// <summary>
        /// momento deviatore preventivamente definito
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("EIyz", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double EIyz
        {
            get
            {
                return _EIyz;
            }
            set
            {
                _EIyz = value;
            }
        }
        /// <summary>
        /// momento di rigidezzza z preventivamente definito
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("EIz", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double EIz
        {
            get
            {
                return _EIz;
            }
            set
            {
                _EIz = value;
            }
        }
        /// <summary>
        /// momento di rigidezzza y preventivamente definito
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("EIy", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double EIy
        {
            get
            {
                return _EIy;
            }
            set
            {
                _EIy = value;
            }
        }
        /// <summary>
        /// taglio di rigidezzza z preventivamente definito
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("ESz", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double ESz
        {
            get
            {
                return _ESz;
            }
            set
            {
                _ESz = value;
            }
        }
        /// <summary>
        /// taglio di rigidezzza y preventivamente definito
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("ESy", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double ESy
        {
            get
            {
                return _ESy;
            }
            set
            {
                _ESy = value;
            }
        }
        /// <summary>
        /// rigidezzza assiale preventivamente definita
        /// </summary>
        [SavedToDb("dbo.ElasticFrameSection"), Serialize("EA", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public double EA
        {
            get
            {
                return _EA;
            }
            set
            {
                _EA = value;
            }
        }

        #endregion

        #region IsectionForces
       
        /// <summary>
        /// ottiene la variazione incrementale degli sforzi generalizzati a partire dalle deformazioni
        /// </summary>
        /// <param name="_def"> variazione degli spostamenti (def[0]=delta_epsilon; def[1]=delta_phi...)</param>
        /// <param name="err"> errore relativo ai calcoli effettuati</param>
        /// <param name="f"> classe <see cref="Objects.Frame">frame</see> sul quale si sta operano</param>
        /// <param name="m"> misura per trovare matrice di cedevolezza dovuta a rilassamento friesson dei materiali</param>
        /// <param name="phase_new"> fase strutturale della sezione</param>
        /// <returns> sempre true</returns>
        public override bool Incr(double[] _def, ref Frame f,
            ref double err, ref double m, out PhaseEnum phase_new,
            ref EventList eventList, AnalysisMethodEnum method)
        {
            // Phase stays Null because a linear section never yields.
            phase_new = PhaseEnum.Null;

            // Works on Status.DeltaDeformations and never reads _def. Only the axial, two bending
            // and torsion components (0–3) are set; ESy, ESz and EIyz are never used here.
            Status.DeltaForces[0] = _EA * Status.DeltaDeformations[0];
            Status.DeltaForces[1] = _EIy * Status.DeltaDeformations[1];
            Status.DeltaForces[2] = _EIz * Status.DeltaDeformations[2];
            Status.DeltaForces[3] = _GJt * Status.DeltaDeformations[3];
            phase_new = PhaseEnum.Null;

            // Linear response, so there is no iteration error to report.
            err = 0;

            return (true);
        }

        /// <summary>
        /// aggiorna il valore delle forze appartenenti alla sezione del classe Objects.Frame
        /// </summary>
        /// <param name="f"> classe <see cref="Objects.Frame">frame</see> sul quale si sta operano</param>
        /// <param name="m"> misura per trovare matrice di cedevolezza dovuta a rilassamento friesson dei materiali</param>
        public override void Update(ref Frame f, double m, AnalysisMethodEnum method)
        {
        }

        /// <summary>
        /// rigidezza assiale preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EA" /></returns>
        public override double GetEA()
        {
            return _EA;
        }
        /// <summary>
        /// rigidezza flessionale (altezza in y) preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EIy" /></returns>
        public override double GetEIy()
        {
            return _EIy;
        }
        /// <summary>
        /// rigidezza flessionale (altezza in z) preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EIz" /></returns>
        public override double GetEIz()
        {
            return _EIz;
        }
        /// <summary>
        /// rigidezza torsionale preventivamente definita
        /// </summary>
        /// <returns> <see cref="_GJt" /></returns>
        public override double GetGJt()
        {
            return _GJt;
        }
        /// <summary>
        /// rigidezza tagliante (altezza in y) preventivamente definita
        /// </summary>
        /// <returns> <see cref="_ESy" /></returns>
        public override double GetESy()
        {
            return _ESy;
        }
        /// <summary>
        /// rigidezza tagliante (altezza in z) preventivamente definita
        /// </summary>
        /// <returns> <see cref="_ESz" /></returns>
        public override double GetESz()
        {
            return _ESz;
        }
        /// <summary>
        /// rigidezza flessionale deviatoria preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EIyz" /></returns>
        public override double GetEIyz()
        {
            return _EIyz;
        }
        /// <summary>
        /// rigidezza assiale preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EA" /></returns>
        public override double GetEA0()
        {
            return _EA;
        }
        /// <summary>
        /// rigidezza flessionale (altezza in y) preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EIy" /></returns>
        public override double GetEIy0()
        {
            return _EIy;
        }
        /// <summary>
        /// rigidezza flessionale (altezza in z) preventivamente definita
        /// </summary>
        /// <returns> <see cref="_EIz" /></returns>
        public override double GetEIz0()
        {
            return _EIz;
        }
        /// <summary>
        /// rigidezza torsionale preventivamente definita
        /// </summary>
        /// <returns> <see cref="_GJt" /></returns>
        public override double GetGJt0()
        {
            return _GJt;
        }
        /// <summary>
        /// Aggiorna gli incrementi di sforzo e somma gli sforzi nello status della sezione.
        /// </summary>
        /// <param name="f">classe Objects.Frame</param>
        public override void updateDomain(ref Frame f)
        {
            // Works the increments out again the same way as Incr, so they match even if Incr did
            // not run.
            Status.DeltaForces[0] = _EA * Status.DeltaDeformations[0];
            Status.DeltaForces[1] = _EIy * Status.DeltaDeformations[1];
            Status.DeltaForces[2] = _EIz * Status.DeltaDeformations[2];
            Status.DeltaForces[3] = _GJt * Status.DeltaDeformations[3];

            // Adds the increments to the running totals; calling this twice for one step counts
            // the step twice.
            for (int i = 0; i < Status.Forces.Length; i++)
            {
                Status.Forces[i] += Status.DeltaForces[i];
            }
        }

        #endregion
    }
}
