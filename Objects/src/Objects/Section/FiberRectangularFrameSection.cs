/*
 * Describes a rectangular fibre section, Base wide along y and H high along z, centred on the
 * origin. discretize reads a RectangularSectionTemplate, copies its dimensions, cover thicknesses
 * and bar counts into the fields, and fills FiberX in a fixed order. The order is core grid, then
 * cover strips (bottom, top, +y side, -y side, corners), then bars (bottom, top, lateral).
 * BaricentricFiber(idx, Opt) inverts that order to give each fibre's y or z centroid from the same
 * fields, so the two methods must stay consistent. Unreinforced templates produce only a
 * full-section core grid tagged mat_homog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary.Tipi;

namespace Objects.Section
{

    [Serializable()]
    [TeltaZo.Serialize("HiStrA.Objects.FiberRectangularFrameSection", null, true, int.MaxValue, false, 0, false, false, false)]
    public class FiberRectangularFrameSection : Objects.Section.FiberFrameSection
    {

        /// <summary>
        /// Ny and Nz count core strips across Base and across H. Cinf, Csup and Clat are cover
        /// thicknesses at the bottom (-z), top (+z) and each side. Ninf, Nsup and Nlat count bars
        /// in the bottom row, the top row and per side. discretize sets them all, and
        /// BaricentricFiber recomputes positions from them on every call, so changing one later
        /// moves fibres without rebuilding FiberX.
        /// </summary>
        private int _Ny;
        private int _Nz;
        private double _H;
        private double _Base;
        private double _Csup;
        private double _Cinf;
        private double _Clat;
        private int _Nsup;
        private int _Ninf;
        private int _Nlat;

        /// <summary>
        /// These overrides add only persistence attributes; values are still stored in the base
        /// fields.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("NfibreCore", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int NfibreCore
        {
            get { return base.NfibreCore; }
            set { base.NfibreCore = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("NfibreCover", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int NfibreCover
        {
            get { return base.NfibreCover; }
            set { base.NfibreCover = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("NfibreBars", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int NfibreBars
        {
            get { return base.NfibreBars; }
            set { base.NfibreBars = value; }
        }

        /// <summary>
        /// FiberX is overridden only to attach its storage attribute.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        public override List<Objects.Spring> FiberX
        {
            get { return base.FiberX; }
            set { base.FiberX = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Ny", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Ny
        {
            get { return _Ny; }
            set { _Ny = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Nz", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Nz
        {
            get { return _Nz; }
            set { _Nz = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("H", null, true, int.MaxValue, false, 0, false, false, false)]
        public double H
        {
            get { return _H; }
            set { _H = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Base", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Base
        {
            get { return _Base; }
            set { _Base = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Csup", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Csup
        {
            get { return _Csup; }
            set { _Csup = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Cinf", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Cinf
        {
            get { return _Cinf; }
            set { _Cinf = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Clat", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Clat
        {
            get { return _Clat; }
            set { _Clat = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Nsup", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Nsup
        {
            get { return _Nsup; }
            set { _Nsup = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Ninf", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Ninf
        {
            get { return _Ninf; }
            set { _Ninf = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.FiberFrameSection")]
        [TeltaZo.Serialize("Nlat", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Nlat
        {
            get { return _Nlat; }
            set { _Nlat = value; }
        }

        #region Proprietà dipendenti

        /// <summary>
        /// Both torsion getters return B·H³/12 + H·B³/12, the sum of the rectangle's two second
        /// moments. Base 0.3 and H 0.5 give 0.003125 + 0.001125 = 0.00425, and updateDomain
        /// multiplies this by the twist.
        /// </summary>
        public override double GetGJt0()
        {
            return _Base * Math.Pow(_H, 3) / 12 + _H * Math.Pow(_Base, 3) / 12;
        }

        public override double GetGJt()
        {
            return _Base * Math.Pow(_H, 3) / 12 + _H * Math.Pow(_Base, 3) / 12;
        }



        /// <summary>
        /// Opt 0 returns y and Opt 1 returns z for the fibre at global index idx in FiberX. The
        /// index is checked against the core count, then core plus cover, and otherwise treated as
        /// a bar.
        /// </summary>
        public override double BaricentricFiber(int idx, int Opt)
        {
            int idxi;
            if (idx < NfibreCore)
            {
                idxi = idx;
                // Core cells fill the region inside the covers. Row idx_i = idx / Ny runs upward
                // from the bottom cover, and column idx_j runs from the +y side toward -y. With
                // Base 0.3, H 0.5, all covers 0.03, Ny 4 and Nz 5: dy = 0.06 and dz = 0.088. Then
                // idx 6 is row 1, column 2, giving y = 0.15 - 0.03 - 0.03 - 0.12 = -0.03 and z =
                // -0.25 + 0.03 + 0.044 + 0.088 = -0.088.
                double dz = (_H - _Cinf - _Csup) / _Nz;
                double dy = (_Base - 2 * _Clat) / _Ny;
                int idx_i = idxi / Ny;
                int idx_j = idxi - Ny * idx_i;
                if (Opt == 0)
                {
                    return 0.5 * _Base - _Clat - 0.5 * dy - idx_j * dy;
                }
                else if (Opt == 1)
                {
                    return -0.5 * _H + _Cinf + 0.5 * dz + idx_i * dz;
                }
            }
            else if (idx < NfibreCore + NfibreCover)
            {
                // Cover layout: Ny bottom strips, Ny top strips, Nz on the +y side, Nz on the -y
                // side, then 4 corners. A region of zero thickness was not created, so its range
                // is skipped; with no side cover the indices end before the side strips.
                idxi = idx - NfibreCore;
                if (_Cinf <= 0) idxi = idxi + _Ny;
                if (_Csup <= 0 && idxi >= _Ny) idxi = idxi + _Ny;
                // Bottom corners are skipped when the bottom cover is absent. Example: with Cinf
                // 0, Ny 4 and Nz 5, local cover index 14 becomes 18 after the first shift and then
                // 20, the top +y corner.
                if (_Cinf <= 0 && idxi >= 2 * _Ny + 2 * _Nz) idxi = idxi + 2;
                // Bottom and top strips share the core column spacing and sit at mid-thickness of
                // their cover.
                if (idxi < _Ny)
                {
                    double dy = (_Base - 2 * _Clat) / _Ny;
                    if (Opt == 0)
                    {
                        return 0.5 * _Base - _Clat - 0.5 * dy - idxi * dy;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + 0.5 * _Cinf;
                    }
                }
                else if (idxi < 2 * _Ny)
                {
                    double dy = (_Base - 2 * _Clat) / _Ny;
                    if (Opt == 0)
                    {

                        return 0.5 * _Base - _Clat - 0.5 * dy - (idxi - _Ny) * dy;
                    }
                    else if (Opt == 1)
                    {
                        return 0.5 * _H - 0.5 * _Csup;
                    }
                }
                else if (idxi < 2 * _Ny + _Nz)
                {
                    double dz = (_H - _Cinf - _Csup) / _Nz;
                    if (Opt == 0)
                    {
                        return 0.5 * _Base - 0.5 * _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + _Cinf + 0.5 * dz + (idxi - 2 * _Ny) * dz;
                    }
                }
                else if (idxi < 2 * _Ny + 2 * _Nz)
                {
                    double dz = (_H - _Cinf - _Csup) / _Nz;
                    if (Opt == 0)
                    {
                        return -0.5 * _Base + 0.5 * _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + _Cinf + 0.5 * dz + (idxi - (2 * _Ny + _Nz)) * dz;
                    }
                }
                else if (idxi == 2 * _Ny + 2 * _Nz)
                {
                    if (Opt == 0)
                    {
                        return 0.5 * _Base - 0.5 * _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + 0.5 * _Cinf;
                    }
                }
                else if (idxi == 2 * _Ny + 2 * _Nz + 1)
                {
                    if (Opt == 0)
                    {
                        return -0.5 * _Base + 0.5 * _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + 0.5 * _Cinf;
                    }
                }
                else if (idxi == 2 * _Ny + 2 * _Nz + 2)
                {
                    if (Opt == 0)
                    {
                        return 0.5 * _Base - 0.5 * _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return 0.5 * _H - 0.5 * _Csup;
                    }
                }
                else if (idxi == 2 * _Ny + 2 * _Nz + 3)
                {
                    if (Opt == 0)
                    {
                        return -0.5 * _Base + 0.5 * _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return 0.5 * _H - 0.5 * _Csup;
                    }
                }
            }
            else
            {
                // Bars are indexed from the end of the cover group, and they sit on the inner
                // cover faces rather than at mid-cover.
                idxi = idx - NfibreCore - NfibreCover;
                if (idxi < _Ninf)
                {
                    if (Opt == 0)
                    {
                        // Bottom bars are spread evenly from y = Base/2 - Clat down to -(Base/2 -
                        // Clat). With Base 0.3, Clat 0.03 and Ninf 3, the step is 0.24 / 2 = 0.12,
                        // so y = 0.12, 0, -0.12.
                        return 0.5 * _Base - _Clat - (_Base - 2 * _Clat) / (_Ninf - 1) * idxi;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + _Cinf;
                    }
                }
                else if (idxi < _Ninf + _Nsup)
                {
                    if (Opt == 0)
                    {
                        return 0.5 * _Base - _Clat - (_Base - 2 * _Clat) / (_Nsup - 1) * (idxi - _Ninf);
                    }
                    else if (Opt == 1)
                    {
                        return 0.5 * _H - _Csup;
                    }
                }
                else if (idxi < _Ninf + _Nsup + _Nlat)
                {
                    if (Opt == 0)
                    {
                        return 0.5 * _Base - _Clat;
                    }
                    else if (Opt == 1)
                    {
                        // Lateral bars divide the height between the bottom and top bar rows into
                        // Nlat + 1 gaps, leaving out both ends. With H 0.5, Cinf = Csup = 0.03 and
                        // Nlat 2, the gap is 0.44 / 3 ≈ 0.1467, so z ≈ -0.0733 and +0.0733.
                        return -0.5 * _H + _Cinf + (_H - _Cinf - _Csup) / (_Nlat + 1) * (idxi - _Ninf - _Nsup + 1);
                    }
                }
                else if (idxi < _Ninf + _Nsup + 2 * _Nlat)
                {
                    if (Opt == 0)
                    {
                        return -0.5 * _Base + _Clat;
                    }
                    else if (Opt == 1)
                    {
                        return -0.5 * _H + _Cinf + (_H - _Cinf - _Csup) / (_Nlat + 1) * (idxi - _Ninf - _Nsup - _Nlat + 1);
                    }
                }
            }
            // An index or Opt that matches no branch falls through to -1000.
            return -1000;
        }


        /// <summary>
        /// Same geometry as the indexed overload, but i counts from the start of the group chosen
        /// by Purpose. Cover indices follow the full layout with no skipped regions, an
        /// out-of-range cover index gives -1000 for both coordinates, and an out-of-range bar index
        /// leaves y_g and z_g unchanged.
        /// </summary>
        public override void BaricentricFiber(int i, UtilityLibrary.Tipi.SpringPurposeEnum Purpose, ref double y_g, ref double z_g)
        {
            if (Purpose == SpringPurposeEnum.cls_core)
            {
                double dz = (_H - _Cinf - _Csup) / _Nz;
                double dy = (_Base - 2 * _Clat) / _Ny;
                int idx_i = i / Ny;
                int idx_j = i - Ny * idx_i;
                z_g = -0.5 * _H + _Cinf + 0.5 * dz + idx_i * dz;
                y_g = 0.5 * _Base - _Clat - 0.5 * dy - idx_j * dy;
            }
            else if (Purpose == SpringPurposeEnum.cls_cover)
            {
                if (i < _Ny)
                {
                    double dy = (_Base - 2 * _Clat) / _Ny;
                    y_g = 0.5 * _Base - _Clat - 0.5 * dy - i * dy;
                    z_g = -0.5 * _H + 0.5 * _Cinf;
                }
                else if (i < 2 * _Ny)
                {
                    double dy = (_Base - 2 * _Clat) / _Ny;
                    y_g = 0.5 * _Base - _Clat - 0.5 * dy - (i - _Ny) * dy;
                    z_g = 0.5 * _H - 0.5 * _Csup;
                }
                else if (i < 2 * _Ny + _Nz)
                {
                    double dz = (_H - _Cinf - _Csup) / _Nz;
                    z_g = -0.5 * _H + _Cinf + 0.5 * dz + (i - 2 * _Ny) * dz;
                    y_g = 0.5 * _Base - 0.5 * _Clat;
                }
                else if (i < 2 * _Ny + 2 * _Nz)
                {
                    double dz = (_H - _Cinf - _Csup) / _Nz;
                    z_g = -0.5 * _H + _Cinf + 0.5 * dz + (i - (2 * _Ny + _Nz)) * dz;
                    y_g = -0.5 * _Base + 0.5 * _Clat;
                }
                else if (i == 2 * _Ny + 2 * _Nz)
                {
                    y_g = 0.5 * _Base - 0.5 * _Clat;
                    z_g = -0.5 * _H + 0.5 * _Cinf;
                }
                else if (i == 2 * _Ny + 2 * _Nz + 1)
                {
                    y_g = -0.5 * _Base + 0.5 * _Clat;
                    z_g = -0.5 * _H + 0.5 * _Cinf;
                }
                else if (i == 2 * _Ny + 2 * _Nz + 2)
                {
                    y_g = 0.5 * _Base - 0.5 * _Clat;
                    z_g = 0.5 * _H - 0.5 * _Csup;
                }
                else if (i == 2 * _Ny + 2 * _Nz + 3)
                {
                    y_g = -0.5 * _Base + 0.5 * _Clat;
                    z_g = 0.5 * _H - 0.5 * _Csup;
                }
                else
                {
                    y_g = -1000;
                    z_g = -1000;
                }
            }
            else if (Purpose == SpringPurposeEnum.steel_bars)
            {
                if (i < _Ninf)
                {
                    y_g = 0.5 * _Base - _Clat - (_Base - 2 * _Clat) / (_Ninf - 1) * i;
                    z_g = -0.5 * _H + _Cinf;
                }
                else if (i < _Ninf + _Nsup)
                {
                    y_g = 0.5 * _Base - _Clat - (_Base - 2 * _Clat) / (_Nsup - 1) * (i - _Ninf);
                    z_g = 0.5 * _H - _Csup;
                }
                else if (i < _Ninf + _Nsup + _Nlat)
                {
                    z_g = -0.5 * _H + _Cinf + (_H - _Cinf - _Csup) / (_Nlat + 1) * (i - _Ninf - _Nsup + 1);
                    y_g = 0.5 * _Base - _Clat;
                }
                else if (i < _Ninf + _Nsup + 2 * _Nlat)
                {
                    z_g = -0.5 * _H + _Cinf + (_H - _Cinf - _Csup) / (_Nlat + 1) * (i - _Ninf - _Nsup - _Nlat + 1);
                    y_g = -0.5 * _Base + _Clat;
                }
            }
        }


        /// <summary>
        /// Fibre counts and fields are set before FiberX is filled, because fibres are stored by
        /// the running index ii in the order BaricentricFiber expects.
        /// </summary>
        public override void discretize(Objects.Material.MaterialBase Cls, Objects.Material.MaterialBase ClsCover, Objects.Material.MaterialBase Steel, int idx, FrameSectionTemplateBase sec_temp_, Frame f)
        {
            // The template is expected to be a RectangularSectionTemplate; the cast yields null
            // for any other type.
            RectangularSectionTemplate sec_temp = sec_temp_ as RectangularSectionTemplate;
            if (!sec_temp.IsReinforced)
            {
                // Unreinforced sections have only a core grid over the full B by H. Cover
                // thicknesses are set to zero here, so the core formulas in BaricentricFiber see
                // zero cover.
                NfibreCore = sec_temp.Ny * sec_temp.Nz;
                NfibreCover = 0;
                NfibreBars = 0;
                double SumDarea = 0;
                _Ny = sec_temp.Ny;
                _Nz = sec_temp.Nz;
                _H = sec_temp.H;
                _Base = sec_temp.B;
                _Cinf = 0;
                _Csup = 0;
                _Clat = 0;
                // The list is pre-filled with nulls so that the FiberX[ii] assignments below can
                // index into it.
                FiberX = new List<Objects.Spring>(Enumerable.Repeat<Objects.Spring>(null, NfibreCore));
                int ii = 0;
                Objects.Spring fibre_X;
                // Every homogeneous cell gets the same area, B/Ny by H/Nz; for example, 0.3/4 by
                // 0.5/5 gives 0.075 × 0.1 = 0.0075.
                double dz = sec_temp.H / sec_temp.Nz;
                double dy = sec_temp.B / sec_temp.Ny;
                double dA = dz * dy;
                SumDarea = SumDarea + dA;
                for (int j = 0; j < NfibreCore; j++)
                {
                    Cls.SetFiberSection(SpringPurposeEnum.mat_homog, ii, Key, TypeElem, dA, Length, out fibre_X);
                    FiberX[ii] = fibre_X;
                    ii++;
                }
                SumDarea = SumDarea + dA * NfibreCore;
            }
            else
            {
                NfibreCore = sec_temp.Ny * sec_temp.Nz;
                // The cover loops below skip any region whose area is zero, so each count here
                // includes only the regions they create: a corner pair needs both its covers.
                NfibreCover = (sec_temp.Cinf * sec_temp.Clat > 0 ? 2 : 0) + (sec_temp.Csup * sec_temp.Clat > 0 ? 2 : 0) /*Agli spigoli*/;
                if (sec_temp.Cinf > 0)
                {
                    NfibreCover = NfibreCover + sec_temp.Ny;
                }
                if (sec_temp.Csup > 0)
                {
                    NfibreCover = NfibreCover + sec_temp.Ny;
                }
                if (sec_temp.Clat > 0)
                {
                    NfibreCover = NfibreCover + 2 * sec_temp.Nz;
                }
                // Each side carries Nlat bars, hence 2 * Nlat.
                NfibreBars = sec_temp.Nsup + sec_temp.Ninf + 2 * sec_temp.Nlat;
                int NfibreTot = NfibreCore + NfibreCover + NfibreBars;
                double SumDarea = 0;
                _Ny = sec_temp.Ny;
                _Nz = sec_temp.Nz;
                _H = sec_temp.H;
                _Base = sec_temp.B;
                _Cinf = sec_temp.Cinf;
                _Csup = sec_temp.Csup;
                _Clat = sec_temp.Clat;
                _Ninf = sec_temp.Ninf;
                _Nsup = sec_temp.Nsup;
                _Nlat = sec_temp.Nlat;
                // The list is sized to the full total. The count keeps ii within the list because
                // NfibreCover counts only the cover regions the loops below actually create.
                FiberX = new List<Objects.Spring>(Enumerable.Repeat<Objects.Spring>(null, NfibreTot));
                int ii = 0;
                Objects.Spring fibre_X;
                // Core cells cover only the area inside the covers, and all have the same area dA.
                double dz = (sec_temp.H - sec_temp.Cinf - sec_temp.Csup) / sec_temp.Nz;
                double dy = (sec_temp.B - 2 * sec_temp.Clat) / sec_temp.Ny;
                double dA = dz * dy;
                SumDarea = SumDarea + dA;
                for (int j = 0; j < NfibreCore; j++)
                {
                    Cls.SetFiberSection(SpringPurposeEnum.cls_core, ii, Key, TypeElem, dA, Length, out fibre_X);
                    FiberX[ii] = fibre_X;
                    ii++;
                }
                SumDarea = SumDarea + dA * NfibreCore;
                // The first Ny strips have the bottom cover thickness and the next Ny the top,
                // matching the order BaricentricFiber decodes. A strip whose area is zero gets no
                // fibre and does not advance ii.
                for (int j = 0; j < 2 * sec_temp.Ny; j++)
                {
                    dy = (sec_temp.B - 2 * sec_temp.Clat) / sec_temp.Ny;
                    if (j < sec_temp.Ny)
                    {
                        dz = sec_temp.Cinf;
                    }
                    else
                    {
                        dz = sec_temp.Csup;
                    }
                    dA = dy * dz;
                    SumDarea = SumDarea + dA;
                    if (dA > 0)
                    {
                        Objects.Spring fibre_X_Cls_Cover;
                        ClsCover.SetFiberSection(SpringPurposeEnum.cls_cover, ii, Key, TypeElem, dA, Length, out fibre_X_Cls_Cover);
                        FiberX[ii] = fibre_X_Cls_Cover;
                        ii++;
                    }
                }
                // Side strips are Clat wide and one core row high. The first Nz belong to the +y
                // side and the rest to the -y side, and none is created when Clat is zero.
                for (int j = 0; j < 2 * sec_temp.Nz; j++)
                {
                    dy = sec_temp.Clat;
                    dz = (sec_temp.H - sec_temp.Cinf - sec_temp.Csup) / sec_temp.Nz;
                    dA = dz * dy;
                    SumDarea = SumDarea + dA;
                    if (dA > 0)
                    {
                        Objects.Spring fibre_X_Cls_Cover = null;
                        ClsCover.SetFiberSection(SpringPurposeEnum.cls_cover, ii, Key, TypeElem, dA, Length, out fibre_X_Cls_Cover);
                        FiberX[ii] = fibre_X_Cls_Cover;
                        ii++;
                    }
                }
                // Passes 0 and 1 are the bottom corners (Cinf by Clat) and passes 2 and 3 the top
                // corners (Csup by Clat), in the order BaricentricFiber uses.
                for (int j = 0; j < 4; j++)
                {
                    if (j == 0 || j == 1)
                    {
                        dA = sec_temp.Cinf * sec_temp.Clat;
                        SumDarea = SumDarea + dA;
                    }
                    else
                    {
                        dA = sec_temp.Csup * sec_temp.Clat;
                        SumDarea = SumDarea + dA;
                    }
                    if (dA > 0)
                    {
                        Objects.Spring fibre_X_Cls_Cover;
                        ClsCover.SetFiberSection(SpringPurposeEnum.cls_cover, ii, Key, TypeElem, dA, Length, out fibre_X_Cls_Cover);
                        FiberX[ii] = fibre_X_Cls_Cover;
                        ii++;
                    }
                }
                for (int j = 0; j < sec_temp.Ninf; j++)
                {
                    // Bar area from diameter, π·D²/4 with π taken as 3.14159; a diameter of 0.016
                    // gives about 2.011e-4.
                    dA = sec_temp.Dinf * sec_temp.Dinf * 3.14159 / 4;
                    Objects.Spring fibre_X_Steel;
                    Steel.SetFiberSection(SpringPurposeEnum.steel_bars, ii, Key, TypeElem, dA, Length, out fibre_X_Steel);
                    FiberX[ii] = fibre_X_Steel;
                    ii++;
                }
                for (int j = 0; j < sec_temp.Nsup; j++)
                {
                    dA = sec_temp.Dsup * sec_temp.Dsup * 3.14159 / 4;
                    Objects.Spring fibre_X_Steel = null;
                    Steel.SetFiberSection(SpringPurposeEnum.steel_bars, ii, Key, TypeElem, dA, Length, out fibre_X_Steel);
                    FiberX[ii] = fibre_X_Steel;
                    ii++;
                }
                // Each pass creates two bars of the same area, which accounts for the 2 * Nlat in
                // NfibreBars.
                for (int j = 0; j < sec_temp.Nlat; j++)
                {
                    dA = sec_temp.Dlat * sec_temp.Dlat * 3.14159 / 4;
                    Objects.Spring fibre_X_Steel = null;
                    Steel.SetFiberSection(SpringPurposeEnum.steel_bars, ii, Key, TypeElem, dA, Length, out fibre_X_Steel);
                    FiberX[ii] = fibre_X_Steel;
                    ii++;
                    fibre_X_Steel = null;
                    Steel.SetFiberSection(SpringPurposeEnum.steel_bars, ii, Key, TypeElem, dA, Length, out fibre_X_Steel);

                    FiberX[ii] = fibre_X_Steel;
                    ii++;
                }
            }
        }
        #endregion
    }
}
