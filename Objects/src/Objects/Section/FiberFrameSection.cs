/*
 * Computes the section stiffness and internal forces of a frame section modelled as a list of
 * uniaxial fibres (springs). Derived classes place fibre i in the section through the two
 * BaricentricFiber overloads and fill FiberX through discretize. Each stiffness getter sums, over
 * every fibre, the fibre's tangent or K times powers of its y (Opt 0) or z (Opt 1) coordinate,
 * then scales by Length. updateDomain maps a section deformation vector to a trial strain in every
 * fibre and sums the fibre forces into Status.Forces and Status.DeltaForces. SetInitial resets the
 * section and every fibre.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary.Tipi;

namespace Objects.Section
{

    /// <summary>
    /// Base of the fibre sections: it holds the fibres and the section-level sums, while the
    /// geometry lives in the overrides of BaricentricFiber and discretize.
    /// </summary>
    [Serializable()]
    [TeltaZo.Serialize("HiStrA.Objects.FiberFrameSection", null, true, int.MaxValue, false, 0, false, false, false)]
    public class FiberFrameSection : FrameSection
    {

        /// <summary>
        /// Each fibre's position in this list is the index that BaricentricFiber turns into
        /// coordinates, so the order set by discretize must not change afterwards.
        /// </summary>
        private List<Objects.Spring> _FiberX;

        [Browsable(false)]
        [TeltaZo.SerializeList("FiberX", true, false, 0, "Spring", false, false)]
        public virtual List<Objects.Spring> FiberX
        {
            get { return _FiberX; }
            set { _FiberX = value; }
        }

        /// <summary>
        /// Sizes of the core, cover and bar groups, which derived classes use as index ranges in
        /// FiberX; GetNumFibre adds the three together.
        /// </summary>
        private int _NfibreCore;

        [Browsable(false)]
        public virtual int NfibreCore
        {
            get { return _NfibreCore; }
            set { _NfibreCore = value; }
        }

        private int _NfibreCover;

        [Browsable(false)]
        public virtual int NfibreCover
        {
            get { return _NfibreCover; }
            set { _NfibreCover = value; }
        }

        private int _NfibreBars;

        [Browsable(false)]
        public virtual int NfibreBars
        {
            get { return _NfibreBars; }
            set { _NfibreBars = value; }
        }

        /// <summary>
        /// When false, the stiffness getters sum fibre tangents; when true, GetEA, GetEIy, GetESy
        /// and GetESz use their else branches. SetInitial sets it back to false.
        /// </summary>
        private bool _CheckNeutralAxes = false;

        public int GetNumFibre()
        {
            return _NfibreBars + _NfibreCore + _NfibreCover;
        }

        public Objects.Spring[] FiberSteel
        {
            // The three filtered getters all need FiberX to be set, and each returns null rather
            // than an empty array when no fibre has the requested purpose, so callers must test
            // for null.
            get
            {
                IEnumerable<Objects.Spring> fiberX = _FiberX.Where(x => x.SpringPurpose == SpringPurposeEnum.steel_bars);
                if (fiberX.Count() > 0)
                {
                    return fiberX.ToArray<Objects.Spring>();
                }
                else
                {
                    return null;
                }
            }
        }

        public Objects.Spring[] ClsCore
        {
            get
            {
                // Fibres created with SpringPurposeEnum.mat_homog (unreinforced sections) do not match
                // here, so ClsCore is null for those sections.
                IEnumerable<Objects.Spring> fiberX = _FiberX.Where(x => x.SpringPurpose == SpringPurposeEnum.cls_core);
                if (fiberX.Count() > 0)
                {
                    return fiberX.ToArray<Objects.Spring>();
                }
                else
                {
                    return null;
                }
            }
        }

        public Objects.Spring[] ClsCover
        {
            get
            {
                IEnumerable<Objects.Spring> fiberX = _FiberX.Where(x => x.SpringPurpose == SpringPurposeEnum.cls_cover);
                if (fiberX.Count() > 0)
                {
                    return fiberX.ToArray<Objects.Spring>();
                }
                else
                {
                    return null;
                }
            }
        }

        public FiberFrameSection() : base()
        {
            TypeElem = ElementTypeEnum.Fiber;


        }

        /// <summary>
        /// These three overrides return the same arrays as FiberSteel, ClsCore and ClsCover,
        /// including null when no fibre matches.
        /// </summary>
        public override Objects.Spring[] GetFiberClsCore()
        {
            return ClsCore;
        }

        public override Objects.Spring[] GetFiberClsCover()
        {
            return ClsCover;
        }

        public override Objects.Spring[] GetFiberSteel()
        {
            return FiberSteel;
        }

        #region Proprietà    

        /// <summary>
        /// Axial stiffness as the sum of fibre tangents times Length: two fibres with tangents 100
        /// and 50 and Length 2 give (100 + 50) * 2 = 300.
        /// </summary>
        public override double GetEA()
        {
            double EA = 0;
            if (!_CheckNeutralAxes)
            {
                for (int i = 0; i < _FiberX.Count; i++)
                {
                    EA = EA + _FiberX[i].GetTangent() * Length;
                }
            }
            else
            {
                EA = GetEA0();
            }

            return EA;
        }

        /// <summary>
        /// Same sum as GetEA but with each fibre's K in place of GetTangent(), and with no branch
        /// on _CheckNeutralAxes.
        /// </summary>
        public override double GetEA0()
        {
            double EA0 = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                EA0 = EA0 + _FiberX[i].K * Length;
            }
            return EA0;
        }


        /// <summary>
        /// Flexural term about the axis whose lever arm is the Opt 0 (y) coordinate, so it pairs
        /// with Forces[1] and Deformations[1] in updateDomain.
        /// </summary>
        public override double GetEIy()
        {
            double EIy = 0;
            if (!_CheckNeutralAxes)
            {
                for (int i = 0; i < _FiberX.Count; i++)
                {
                    EIy = EIy + _FiberX[i].GetTangent() * Math.Pow(BaricentricFiber(i, 0), 2);
                }
                EIy = EIy * Length;
            }
            else
            {
                // A zero curvature increment would divide by zero in the secant ratio below, so
                // that case falls back to the K-based value.
                if (Status.DeltaDeformations[1] == 0)
                {
                    EIy = GetEIy0();
                }
                else
                {
                    // Secant stiffness from the last increment of moment over curvature; Math.Abs
                    // keeps the result positive when the two increments have opposite signs.
                    EIy = Math.Abs(Status.DeltaForces[1] / Status.DeltaDeformations[1]);
                }
            }

            return EIy;
        }

        /// <summary>
        /// Unlike GetEIy, this getter has no _CheckNeutralAxes branch and always sums tangent times
        /// z squared.
        /// </summary>
        public override double GetEIz()
        {
            double EIz = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                EIz = EIz + _FiberX[i].GetTangent() * BaricentricFiber(i, 1) * BaricentricFiber(i, 1);
            }
            EIz = EIz * Length;
            return EIz;
        }

        /// <summary>
        /// Geometric second moment built from fibre areas alone, with no material stiffness and no
        /// Length factor.
        /// </summary>
        public double GetIz()
        {
            double Iz = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                Iz = Iz + _FiberX[i].Area * BaricentricFiber(i, 1) * BaricentricFiber(i, 1);
            }
            return Iz;
        }

        public override double GetEIy0()
        {
            double EIy0 = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                EIy0 = EIy0 + _FiberX[i].K * Math.Pow(BaricentricFiber(i, 0), 2);
            }
            EIy0 = EIy0 * Length;
            return EIy0;
        }

        public override double GetEIz0()
        {
            double EIz0 = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                EIz0 = EIz0 + _FiberX[i].K * Math.Pow(BaricentricFiber(i, 1), 2);
            }
            EIz0 = EIz0 * Length;
            return EIz0;
        }

        /// <summary>
        /// The y-weighted sum enters with a plus sign and the z-weighted sum in GetESz0 with a
        /// minus sign. This matches the signs used for Forces[1] and Forces[2] in updateDomain.
        /// </summary>
        public override double GetESy0()
        {
            double ESy0 = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                ESy0 = ESy0 + _FiberX[i].K * BaricentricFiber(i, 0);
            }
            ESy0 = ESy0 * Length;
            return ESy0;
        }

        public override double GetESz0()
        {
            double ESz0 = 0;
            for (int i = 0; i < _FiberX.Count; i++)
            {
                ESz0 = ESz0 - _FiberX[i].K * BaricentricFiber(i, 1);
            }
            ESz0 = ESz0 * Length;
            return ESz0;
        }

        public override double GetESy()
        {
            double ESy = 0;
            if (!_CheckNeutralAxes)
            {
                for (int i = 0; i < _FiberX.Count; i++)
                {
                    ESy = ESy + _FiberX[i].GetTangent() * BaricentricFiber(i, 0);
                }
                ESy = ESy * Length;
            }
            else
            {
                // With _CheckNeutralAxes set, the coupling terms are taken as zero.
                ESy = 0;
            }

            return ESy;
        }

        public override double GetESz()
        {
            double ESz = 0;
            if (!_CheckNeutralAxes)
            {
                for (int i = 0; i < _FiberX.Count; i++)
                {
                    ESz = ESz - _FiberX[i].GetTangent() * BaricentricFiber(i, 1);
                }
                ESz = ESz * Length;
            }
            else
            {
                ESz = 0;
            }

            return ESz;
        }



        /// <summary>
        /// The base reset runs first, then the flag, then every fibre; a null FiberX is tolerated
        /// here but not in the stiffness getters.
        /// </summary>
        public override void SetInitial()
        {

            base.SetInitial();
            _CheckNeutralAxes = false;
            if (_FiberX != null)
            {
                for (int i = 0; i < _FiberX.Count; i++)
                {
                    _FiberX[i].SetInitial();
                }
            }
        }

        public override void updateDomain(ref Frame f)
        {
            updateDomain(ref f, Status.Deformations);
        }

        /// <summary>
        /// Forces 0 to 3 are cleared first because the loop accumulates into them.
        /// </summary>
        public void updateDomain(ref Frame f, double[] Deformations)
        {


            Status.Forces[0] = 0;
            Status.Forces[1] = 0;
            Status.Forces[2] = 0;
            Status.Forces[3] = 0;

            for (int i = 0; i < _FiberX.Count; i++)
            {
                // Fibre strain from the axial term plus the two curvatures times the fibre's lever
                // arms. With Length 1, Deformations {0.001, 0.01, 0.02}, y = 0.1 and z = -0.2: U =
                // 0.001 - 0.02*(-0.2) + 0.01*0.1 = 0.006.
                _FiberX[i].U = Deformations[0] * Length - Deformations[2] * Length * BaricentricFiber(i, 1) + Deformations[1] * Length * BaricentricFiber(i, 0);
                _FiberX[i].setTrialStrain(_FiberX[i].U);

                // Forces[0] is the sum of fibre forces, Forces[1] their y moment and Forces[2]
                // minus their z moment. These are the same signs U uses, so each generalized force
                // pairs with its deformation.
                Status.Forces[0] = Status.Forces[0] + _FiberX[i].GetForce();
                Status.Forces[2] = Status.Forces[2] - _FiberX[i].GetForce() * BaricentricFiber(i, 1);
                Status.Forces[1] = Status.Forces[1] + _FiberX[i].GetForce() * BaricentricFiber(i, 0);

            }

            // When ForcesLast is missing it is created as six zeros, so on the first call each
            // delta equals the force itself.
            if (Status.ForcesLast == null)
            {
                Status.ForcesLast = new double[6];
            }

            Status.DeltaForces[0] = Status.Forces[0] - Status.ForcesLast[0];
            Status.DeltaForces[1] = Status.Forces[1] - Status.ForcesLast[1];
            Status.DeltaForces[2] = Status.Forces[2] - Status.ForcesLast[2];

            // Torsion does not come from the fibres: it is linear, GetGJt() times the twist in
            // Deformations[3].
            Status.Forces[3] = GetGJt() * Deformations[3];
            Status.DeltaForces[3] = Status.Forces[3] - Status.ForcesLast[3];
        }

        #endregion

        /// <summary>
        /// Both overloads are placeholders here: this one sets nothing and the other returns 0.
        /// With them, every fibre sits at the origin and all moment terms vanish until a derived
        /// class overrides them.
        /// </summary>
        public virtual void BaricentricFiber(int i, UtilityLibrary.Tipi.SpringPurposeEnum Purpose, ref double y_g, ref double z_g)
        { }

        public virtual double BaricentricFiber(int idx, int Opt)
        {
            return 0;
        }

        /// <summary>
        /// No-op in the base class; derived sections build FiberX and the fibre counts here.
        /// </summary>
        public virtual void discretize(Objects.Material.MaterialBase Cls, Objects.Material.MaterialBase ClsCover, Objects.Material.MaterialBase Steel, int idx, FrameSectionTemplateBase sec_temp_, Frame f)
        {



        }
    }
}
