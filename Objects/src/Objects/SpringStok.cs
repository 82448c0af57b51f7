/*
 * SpringStok is a one-dimensional hysteretic spring that follows a trial/commit cycle.
 * setTrialStrain builds a trial force, tangent, back value _Talfa and accumulated plastic value
 * _Tup from the last committed state. Commit copies that trial state into the committed fields,
 * and RevertToLastCommit discards it. While the elastic predictor stays within fy of _Talfa the
 * response is linear with slope K; past that the force grows by a hardening law scaled by Hk.
 * Commit mirrors the committed state into the inherited F, U and K_tang, and SetLastCommit
 * rebuilds the committed state from F and U.
 */
using Microsoft.Xna.Framework;
using Objects.ConstitutiveLaw;
using System;
using UtilityLibrary.Tipi;


namespace Objects
{
    [Serializable, TeltaZo.Serialize("HiStrA.Objects.SpringStok", null, true, int.MaxValue, false, 0, false, false, false)]
    public class SpringStok : Spring
    {

        double _fy;
        double _ur;
        /// <summary>
        /// The constructor sets this to (fu - fy) * (fy / k)^2, so the hardening increment
        /// approaches fu - fy as the strain moves far from the centre.
        /// </summary>
        double _Hk;
        double _alfau;
        /// <summary>
        /// Alfar blends the two tangents in K_r: 1 gives kmin, 0 gives k0.
        /// </summary>
        double _alfar;
        double _Tstress = new double();//!< Stress at current state (_Tstrain)
        double _Tstrain = new double();//!< Current strain (trial)
        /// <summary>
        /// Trial accumulated plastic value. Each plastic step adds the part of the elastic force
        /// increment that was not realised, divided by K.
        /// </summary>
        double _Tup;
        /// <summary>
        /// Trial back value: the centre of the elastic band of half-width fy. Hardening increments
        /// shift it.
        /// </summary>
        double _Talfa;
        double _Cstress = new double();//!< Stress at last committed state
        double _Cstrain = new double();//!< Strain at last committed state 
        double _Ctangent = new double();//!< tangent at last committed state 
        double _Cup = new double();//!< integral of stress at last committed state 
        double _Calfa;
        /// <summary>
        /// Strain of the hardening curve's origin. It is set only when the phase switches into
        /// Plastic_t or Plastic_c, so successive plastic steps in one direction share one origin.
        /// </summary>
        double _CenterStrain;
        /// <summary>
        /// Proprietà; sforzo nello stato corrente (_Tstrain)
        /// </summary>
        public double Tstress { get { return _Tstress; } set { _Tstress = value; } }
        /// <summary>
        /// Proprietà; deformazione corrente (trial)
        /// </summary>
        public double Tstrain { get { return _Tstrain; } set { _Tstrain = value; } }
        /// <summary>
        /// Proprietà; sforzo all´ultimo stato committed
        /// </summary>
        public double Cstress { get { return _Cstress; } set { _Cstress = value; } }
        /// <summary>
        /// Proprietà; deformazione all´ultimo stato committed
        /// </summary>
        public double Cstrain { get { return _Cstrain; } set { _Cstrain = value; } }
        /// <summary>
        /// Proprietà; tangente all´ultimo stato committed
        /// </summary>
        public double Ctangent { get { return _Ctangent; } set { _Ctangent = value; } }
        /// <summary>
        /// Proprietà; tangente nello stato corrente (_Tstrain)
        /// </summary>
        public double Ttangent { get { return K_tang; } set { K_tang = value; } }
        /// <summary>
        /// Proprietà; alfa nello stato corrente (_Tstrain)
        /// </summary>
        public double Talfa { get { return _Talfa; } set { _Talfa = value; } }
        /// <summary>
        /// Proprietà; alfa all´ultimo stato committed
        /// </summary>
        public double Calfa { get { return _Calfa; } set { _Calfa = value; } }
        /// <summary>
        /// Proprietà; deformazione plastica nello stato corrente (trial) 
        /// </summary>
        public double Tup { get { return _Tup; } set { _Tup = value; } }
        /// <summary>
        /// Proprietà; deformazione plastica all´ultimo stato committed
        /// </summary>
        public double Cup { get { return _Cup; } set { _Cup = value; } }
        /// <summary>
        /// These overrides map the base class's trial and commit accessors directly onto this
        /// class's private fields.
        /// </summary>
        protected override double TrialStrain { get { return _Tstrain; } }
        protected override double TrialStress { get { return _Tstress; } }
        protected override double CommitStrain { get { return _Cstrain; } }
        protected override double CommitStress { get { return _Cstress; } }
        [TeltaZo.Serialize("Hk", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Hk { get { return _Hk; } set { _Hk = value; } }
        [TeltaZo.Serialize("Fy", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Fy { get { return _fy; } set { _fy = value; } }
        public double Ur { get { return _ur; } set { _ur = value; } }
        [TeltaZo.Serialize("Alfau", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Alfau { get { return _alfau; } set { _alfau = value; } }
        [TeltaZo.Serialize("Alfar", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Alfar { get { return _alfar; } set { _alfar = value; } }
        [TeltaZo.Serialize("Fu", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Fu { get; set; }

        public void Init()
        {
            Type = SpringTypeEnum.Stok;
            U = 0;
            F = 0;
            _Tup = 0;
        }
        public SpringStok()
        {


            Init();
        }
        /// <summary>
        /// Worked example: k=1000, fy=10, fu=15 gives Hk = 5 * (10/1000)^2 = 0.0005.
        /// </summary>
        public SpringStok(double k, double fy, double fu, double ur, double alfa_r, double alfa_u)
        {
            Init();
            K = k;
            Fy = fy;
            Fu = fu;
            Hk = (fu - fy) * Math.Pow(fy / k, 2);
            Ur = ur;
            Alfar = alfa_r;
            Alfau = alfa_u;
            // Ur is raised to at least Fy / K. With fy=10 and k=1000, any ur below 0.01 becomes
            // 0.01.
            if (Ur < Fy / K)
                Ur = Fy / K;
            // K must already be assigned at this point, because revertToStart seeds both tangents
            // from it.
            initialize();
        }
        /// <summary>
        /// Inizializzazione Dettagliata da costruttore
        /// </summary>
        public void initialize()
        {
            revertToStart();
            RevertToLastCommit();
           
        }
        #region setFromInpFormat
        /// <summary>
        /// The spring-setup overrides in this region have empty bodies, so calling them leaves this
        /// spring's state unchanged.
        /// </summary>
        public override void SetQuadTrasvSpring(double k, double area, double length, ConstitutiveLawBase law)
        {

        }
        public override void SetSolidTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {

        }
        public override void SetVertexTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {

        }
        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {

        }
        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element I, ConstitutiveLawBase Law)
        {

        }
        public override void SetTrussSpring(double k, ConstitutiveLawBase law, bool ResistsCompression)
        {

        }
        #endregion
        #region Metodi

        /// <summary>
        /// Azzera gli sforzi e le deformazioni dell´elemento
        /// </summary>
        public override void revertToStart()
        {
            Cstress = 0;
            Cstrain = 0;
            Cup = 0;
            Tup = 0;
            Calfa = 0;
            Talfa = 0;
            Tstrain = 0;
            Tstress = 0;
            // The tangent restarts at K, and the committed tangent copies it. F and U are then
            // aligned with the zeroed state.
            Ttangent = K;
            Ctangent = Ttangent;
            F = Cstress;
            U = Tstrain;
        }
        /// <summary>
        /// Riporta la prova all´ultimo stato committed
        /// </summary>
        public override void RevertToLastCommit()
        {
            _Tstress = Cstress;
            _Tstrain = Cstrain;
            Ttangent = Ctangent;
            _Tup = _Cup;
            _Talfa = _Calfa;
        }
        /// <summary>
        /// Quando uso initial aggiorno i parametri di commit con gli stati corrispondenti in relazione agli spostamenti
        /// </summary>
        public override void SetLastCommit()
        {
            // The committed values are copied from F and U rather than from the trial fields, so
            // those two must hold the desired state first. The trial values are then reset to
            // match.
            Cstress = F;
            Cstrain = U;
            Ctangent = Ttangent;
            this.RevertToLastCommit();
        }
        /// <summary>
        /// Esegue il commit dello stato corrente
        /// </summary>
        public override void Commit()
        {
            // A spring that is turned off keeps its committed state unchanged.
            if (!isOn) return;
            // Nota: s, t, up, Calfa e Cstrain sono già stati aggiornati con l´ultimo setTrialStrain
            Cstress = _Tstress;
            Cstrain = _Tstrain;
            Cup = Tup;

            _Calfa = _Talfa;

            F = Cstress;
            U = Tstrain;
            // K_tang is the same storage as Ttangent, so this assignment leaves the tangent
            // unchanged.
            K_tang = Ttangent;
        }
        /// <summary>
        /// Restituisce la forza corrente
        /// </summary>
        /// <returns></returns>
        public override double GetForce()
        {
            return _Tstress;
        }
        /// <summary>
        /// Recupera l´incremento di forza tra lo stato committed e quello corrente
        /// </summary>
        /// <returns></returns>
        public override double GetIncrForce()
        {
            // Zero right after Commit or RevertToLastCommit, because trial and committed stress
            // are equal then.
            return _Tstress - _Cstress;
        }
        /// <summary>
        /// Restituisce la deformazione corrente
        /// </summary>
        /// <returns></returns>
        public override double GetDisplacement()
        {
            return _Tstrain;
        }
        /// <summary>
        /// Aggiorna una nuova deformazione
        /// </summary>
        /// <param name="strain"></param>
        /// <returns>Restituisce 0</returns>
        public override int setTrialStrain(double strain)
        {
            if (!isOn) return 0;
            // Each call starts from the committed state, so repeated trial calls within one step
            // do not accumulate; only Commit makes a result permanent.
            RevertToLastCommit();//Torna all´ultimo stato
            _Tstrain = strain;//Nuova deformazione

            double du = _Tstrain - Cstrain;
            // Elastic predictor: the committed stress plus K times the strain change from the last
            // commit.
            double dFe = K * du;
            double dF_new = _Cstress + dFe;
            // Yield test: the predicted stress lies more than fy away from the back value _Talfa.
            if (Math.Abs(dF_new - _Talfa) - _fy > 0)
            {
                // The loading direction comes from the sign of the elastic increment, not from the
                // sign of the stress.
                if (dFe > 0)
                {
                    if (Phase != PhaseEnum.Plastic_t)
                        _CenterStrain = _Tup + _Talfa / K;
                    Phase = PhaseEnum.Plastic_t;
                }
                else
                {
                    if (Phase != PhaseEnum.Plastic_c)
                        _CenterStrain = _Tup + _Talfa / K;
                    Phase = PhaseEnum.Plastic_c;
                }
                // sy and su are the committed and trial strains measured from the hardening
                // origin.
                double sy = _Cstrain - _CenterStrain;
                double su = _Tstrain - _CenterStrain;
                double ds = 0;
                // If the step starts inside the elastic band, ds is the elastic part needed to
                // reach the band's edge, and sy is moved to the yield strain fy / K so the
                // hardening integral starts there.
                if (dFe > 0 && sy < _fy / K)
                {
                    ds = _fy + _Talfa - _Cstress;
                    sy = _fy / K;
                }
                else if (dFe < 0 && sy > -_fy / K)
                {
                    ds = -_fy + _Talfa - _Cstress;
                    sy = -_fy / K;
                }


                // Hardening increment, Hk * (1/sy^2 - 1/su^2), signed by direction. Worked
                // example: K=1000, fy=10, Hk=0.0005, from zero to strain 0.02 gives ds=10,
                // sy=0.01, su=0.02, and an increment of 0.0005 * (10000 - 2500) = 3.75.
                dF = (Math.Sign(dFe) * _Hk * (1 / (sy * sy) - 1 / (su * su)));
                // Only the hardening part moves the back value, so in the example _Talfa becomes
                // 3.75.
                _Talfa += dF;
                dF += ds;
                // The stress gains ds plus hardening, which is 13.75 in the example.
                _Tstress += dF;
                double du_star = Math.Sign(dFe) * (dFe - dF) / K;
                double du_star_star = (Math.Sign(dFe)) * du_star;
                // Multiplying by the sign twice cancels for nonzero dFe, so this adds (dFe -
                // increment) / K: in the example (20 - 13.75) / 1000 = 0.00625.
                _Tup += du_star_star;
                // This is the derivative of the hardening term with respect to su: 2 * 0.0005 /
                // 0.02^3 = 125 in the example.
                Ttangent = Math.Sign(dFe) * 2 * _Hk / (su * su * su);

            }
            else
            {
                Phase = PhaseEnum.Elastic;
                // Inside the band the trial stress is just the predictor, and the tangent returns
                // to K.
                _Tstress = dF_new;
                Ttangent = K;
            }
            return 0;
        }
        /// <summary>
        /// The same closed-form expression, built from fixed local constants, is evaluated at
        /// |U_new| and |U_old|. The result is their difference times Sign_dFe. A zero displacement
        /// divides by zero and gives a non-finite result.
        /// </summary>
        public double ComputeDM(double Sign_dFe, double U_old, double U_new)
        {
            double EJ = 29000;
            double M1 = 0.01 * EJ;
            double P1 = 50;
            double hc = 10;
            double bf = 10;


            // L'INPUT PER IL CALCOLO DEL DANNO PER MEDIA ARITMETICA E' IL MASSIMO DEL 
            // DRIFT RELATIVO ANELASTICO

            U_new = Math.Abs(U_new);
            U_old = Math.Abs(U_old);

            double a = (P1 * (1 / U_new) / EJ);
            double a1 = (0.5 * P1 * a * bf);
            double a2 = (P1 * (0.5 * hc - a) * bf);
            double a3 = (0.5 * (M1 * (0.5 * hc - a) * (0.5 * hc - a) * bf)) * U_new;
            double DM = (4 * a1 * a / 3) + (a2 * (0.5 * hc + a)) + (2 *
            a3 * (hc + a) / 3);

            a = (P1 * (1 / U_old) / EJ);
            a1 = (0.5 * P1 * a * bf);
            a2 = (P1 * (0.5 * hc - a) * bf);
            a3 = (0.5 * (M1 * (0.5 * hc - a) * (0.5 * hc - a) * bf)) * U_old;
            double DM_old = (4 * a1 * a / 3) + (a2 * (0.5 * hc + a)) + (2 *
            a3 * (hc + a) / 3);

            DM = DM - DM_old;

            DM = DM * Sign_dFe;

            return ((DM));

        }

        /// <summary>
        /// Maps the current phase and the sign of du to a next phase. Any phase or direction not
        /// listed, such as SCARICO_B or SCARICO_A with du &gt;= 0, yields the enum's default value.
        /// </summary>
        private PhaseEnum GetPhaseNew(double du)
        {
            //Fasi new 
            PhaseEnum t_phase = new PhaseEnum();
            switch (Phase)
            {
                case PhaseEnum.Elastic: if (du > 0) t_phase = PhaseEnum.Plastic_t; else t_phase = PhaseEnum.Plastic_c; break;
                case PhaseEnum.Plastic_t:
                    if (du > 0)
                        t_phase = PhaseEnum.SCARICO_A;
                    else
                        t_phase = PhaseEnum.SCARICO_1;
                    break;
                case PhaseEnum.Plastic_c:
                    if (du < 0)
                        t_phase = PhaseEnum.SCARICO_B;
                    else
                        t_phase = PhaseEnum.SCARICO_2;
                    break;
                case PhaseEnum.SCARICO_1:
                case PhaseEnum.SCARICO_3:

                    if (du > 0)
                        t_phase = PhaseEnum.Plastic_t;
                    else
                        t_phase = PhaseEnum.SCARICO_5;
                    break;
                case PhaseEnum.SCARICO_2:
                case PhaseEnum.SCARICO_5:
                    // Reloading from SCARICO_2 or SCARICO_5 goes to SCARICO_A when the trial
                    // plastic value Tup exceeds Ur, and to SCARICO_3 otherwise.
                    if (du < 0)
                        t_phase = PhaseEnum.Plastic_c;
                    else
                        if (Tup > Ur)
                        t_phase = PhaseEnum.SCARICO_A;
                    else
                        t_phase = PhaseEnum.SCARICO_3;
                    break;

                case PhaseEnum.SCARICO_A:
                    if (du < 0)
                        t_phase = PhaseEnum.SCARICO_5;
                    break;
            }
            return t_phase;
        }

        /// <summary>
        /// ottiene il valore dell´incremento di tangente corretto secondo le normative vigenti
        /// </summary>
        private double GetKcorr()
        {
            // Picks a tangent by phase. Plastic, SCARICO_A, SCARICO_B and PLASTICO phases give 0;
            // any phase not listed gives -1.0.
            switch (Phase)
            {

                case PhaseEnum.Elastic: return K;
                case PhaseEnum.Plastic_t: return K_pl(0);
                case PhaseEnum.Plastic_c: return K_pl(1);
                case PhaseEnum.SCARICO_3: return K_r(0, F, U);
                case PhaseEnum.SCARICO_5: return K_r(1, F, U);
                case PhaseEnum.SCARICO_1: return K_u(0, U);
                case PhaseEnum.SCARICO_2: return K_u(1, U);
                case PhaseEnum.SCARICO_A: return 0;
                case PhaseEnum.SCARICO_B: return 0;
                case PhaseEnum.PLASTICO: return 0;
                 default: return -1.0;
            }
        }
        private double K_pl(int i)
        {
            return 0;
        }
        /// <summary>
        /// calcolo tangente di scarico 1
        /// </summary>
        /// <param name="Spostamento"></param>
        /// <returns></returns>
        private double K_u(int i, double Spostamento)
        {
            // Gives K only when the displacement is exactly zero, and 0 otherwise.
            if (Spostamento != 0)
                return 0;
            return K;
        }
        /// <summary>
        /// Calcolo della tangente in scarico 3
        /// </summary>
        /// <param name="Forza"></param>
        /// <param name="Spostamento"></param>
        /// <returns></returns>
        private double K_r(int i, double Forza, double Spostamento)
        {
            // kmin is K when Tup is essentially zero. It is the secant from (Spostamento, Forza)
            // to (Tup, Fy_corr) when both differences exceed 1e-5, and Fy_corr / Tup otherwise.
            double kmin;
            if (Math.Abs(Tup) < 1e-5)
                kmin = K;
            else if (
                Math.Abs(Tup - Spostamento) > 1e-5 &&
                Math.Abs(Fy_corr(i) - Forza) > 1e-5)
                kmin = Math.Abs((Fy_corr(i) - Forza) / (Tup - Spostamento));
            else
                kmin = Math.Abs(Fy_corr(i) / Tup);

            double k0 = Math.Abs((Fy - Forza) / (Fy / K - Spostamento));

            // Linear blend. With kmin=200, k0=1000 and Alfar=0.25, the result is 200 + 0.75 * 800
            // = 800.
            return kmin + (1 - Alfar) * (k0 - kmin);
        }
        private double Fy_corr(int i)
        {
            // Beyond Ur in absolute displacement the corrected force drops to 0; below it the back
            // value Talfa is used.
            if (Math.Abs(U) > Ur)
                return 0;
            return Talfa;
        }
        #region Interfaccia
        public override void SetInitial()
        {
            K_tang = K;
            U = 0;
            F = 0;
            Phase = PhaseEnum.Elastic;
            // isOn must be set first because revertToStart does not change it, and a spring left
            // off would ignore later trial strains.
            isOn = true;
            revertToStart();
        }
        public override void TurnOff()
        {
            // The stresses are zeroed but the strains are kept; TurnOn restores only the flag, so
            // the spring restarts from zero force.
            isOn = false;
            Tstress = 0;
            Cstress = 0;
            F = 0;
        }
        public override void TurnOn()
        {
            isOn = true;
        }
        public override double GetUp()
        {
            return _Cup;
        }
        public override double[] GetUr()
        {
            // The limit is symmetric: positive for tension and negative for compression.
            return new double[] { _ur, -_ur };
        }
        public override float GetStrainPlastic()
        {
            // Committed plastic value divided by Length; it becomes non-finite if Length is zero.
            return Convert.ToSingle(GetUp() / Length);
        }
        public override float GetUpOverUr()
        {
            return Convert.ToSingle(GetUp() / _ur);
        }
        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            // Both outputs are nine-entry arrays left at zero, independent of ascMin and ascMax.
            U_BB = new double[9];
            F_BB = new double[9];
        }
        #endregion
        #endregion
    }
}
