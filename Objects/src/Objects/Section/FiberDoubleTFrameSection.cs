/*
 * Models a double-T cross-section as a grid of concrete fibres in three rectangular zones: a
 * bottom zone (the inf fields), a top zone (sup) and a middle zone (lat) stacked between them.
 * discretize copies the grid counts and sizes from a DoubleTSectionTemplate and builds one Spring
 * per cell into FiberX. It numbers the bottom cells first, then the top, then the middle.
 * BaricentricFiber relies on that same numbering and on the counts discretize stored, so its
 * coordinates follow the fibres only after discretize has run on an unreinforced template.
 * Torsional stiffness is a fixed constant and is not derived from the fibres.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UtilityLibrary.CSML;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects.Material;
using TeltaZo;
using System.Windows;
using System.Windows.Media.Media3D;
using Objects;

namespace Objects.Section
{
   /// <summary>
   /// Persisted through the serializer attribute and, for the properties marked SavedToDb, in the
   /// dbo.FiberDoubleTFrameSection table.
   /// </summary>
   [Serializable, TeltaZo.Serialize("HiStrA.Objects.FiberDoubleTFrameSection", null, true, int.MaxValue, false, 0, false, false, false)]
   public class FiberDoubleTFrameSection : FiberFrameSection
   {
      public FiberDoubleTFrameSection()
      {

      }

      /// <summary>
      /// Fibre grid size of each zone: Ny counts cells across the width (y) and Nz counts them
      /// through the height (z). discretize sets them and BaricentricFiber reads them to find which
      /// zone an index falls in.
      /// </summary>
      int _Nysup;
      int _Nyinf;
      int _Nylat;
      int _Nzsup;
      int _Nzinf;
      int _Nzlat;
      /// <summary>
      /// Height and width of each zone, copied from the template; _hsup backs the Hsup property.
      /// </summary>
      double _hsup;
      double _Hinf;
      double _Hlat;
      double _Baseinf;
      double _Basesup;
      double _Baselat;

      double _Csup;
      double _Cinf;
      double _Clat;

      int _Nsup;
      int _Ninf;
      int _Nlat;

      /// <summary>
      /// The three fibre counts are overridden only to add this type's serialization and table
      /// attributes; they pass straight through to the base values. Browsable(false) keeps them,
      /// like the geometry below, out of a property grid.
      /// </summary>
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("NfibreCore", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public override int NfibreCore { get => base.NfibreCore; set => base.NfibreCore = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("NfibreCover", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public override int NfibreCover { get => base.NfibreCover; set => base.NfibreCover = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("NfibreBars", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public override int NfibreBars { get => base.NfibreBars; set => base.NfibreBars = value; }

      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nysup", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nysup { get => _Nysup; set => _Nysup = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nzsup", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nzsup { get => _Nzsup; set => _Nzsup = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Hsup", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Hsup { get => _hsup; set => _hsup = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Basesup", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Basesup { get => _Basesup; set => _Basesup = value; }

      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nyinf", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nyinf { get => _Nyinf; set => _Nyinf = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nzinf", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nzinf { get => _Nzinf; set => _Nzinf = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Hinf", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Hinf { get => _Hinf; set => _Hinf = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Baseinf", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Baseinf { get => _Baseinf; set => _Baseinf = value; }

      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nylat", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nylat { get => _Nylat; set => _Nylat = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nzlat", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nzlat { get => _Nzlat; set => _Nzlat = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Hlat", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Hlat { get => _Hlat; set => _Hlat = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Baselat", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Baselat { get => _Baselat; set => _Baselat = value; }

      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Csup", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Csup { get => _Csup; set => _Csup = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Cinf", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Cinf { get => _Cinf; set => _Cinf = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Clat", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public double Clat { get => _Clat; set => _Clat = value; }

      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nsup", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nsup { get => _Nsup; set => _Nsup = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Ninf", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Ninf { get => _Ninf; set => _Ninf = value; }
      [System.ComponentModel.Browsable(false)]
      [TeltaZo.Serialize("Nlat", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("dbo.FiberDoubleTFrameSection")]
      public int Nlat { get => _Nlat; set => _Nlat = value; }

      #region Compute
      /// <summary>
      /// The initial and current torsional stiffness return the same fixed value, so the base
      /// GetGJt(alfa) blend gives that value for any alfa, e.g. 100000 + (100000 - 100000) * 0.3 =
      /// 100000.
      /// </summary>
      public override double GetGJt0()
      {
         return 100000;
      }
      public override double GetGJt()
      {
         return 100000;
      }
      /// <summary>
      /// Returns one coordinate of the centre of fibre idx: Opt 0 gives y (across the width), and
      /// any other Opt gives z (through the height), both measured from the middle of the total
      /// height h. Indices below N1 fall in the bottom zone, those from N1 up to N1 + N2 in the top
      /// zone, and every higher index in the middle zone, which is the order discretize uses.
      /// </summary>
      public override double BaricentricFiber(int idx, int Opt)
      {
         double ret = 0;
         int id1, id2;
         double scala1, scala2;
         double h = Hinf + Hsup + Hlat;

         // N1 and N2 come from the stored grid counts; while those are unset both are zero, which
         // sends every non-negative index to the middle-zone branch.
         int N1 = _Nyinf * _Nzinf;
         int N2 = _Nysup * _Nzsup;

         if (idx < N1)
         {
            scala2 = Hinf / Nzinf;
            scala1 = Baseinf / Nyinf;
            // Cells are numbered row by row: id1 is the row counted along z and id2 the column
            // along y, so with Nyinf = 4, idx 6 gives id1 = 1 and id2 = 2.
            id1 = idx / Nyinf;
            id2 = idx - Nyinf * id1;

            if (Opt == 0)
            {
               // Column 0 sits against the +y edge and later columns step towards -y; with Baseinf
               // = 30 and Nyinf = 3 the cell width is 10, giving y = 10, 0 and -10 for columns 0,
               // 1 and 2.
               ret = 0.5 * Baseinf - 0.5 * scala1 - id2 * scala1;
            }
            else
            {
               // Bottom-zone rows start half a cell above the bottom face -0.5h and move upwards.
               ret = -0.5 * h + 0.5 * scala2 + id1 * scala2;
            }
         }
         else
         {
            if (idx < N1 + N2)
            {
               // Re-bases the index so the top zone's own cell numbering starts at 0.
               idx = idx - N1;
               scala2 = Hsup / Nzsup;
               scala1 = Basesup / Nysup;
               id1 = idx / Nysup;
               id2 = idx - Nysup * id1;

               if (Opt == 0)
               {
                  ret = 0.5 * Basesup - 0.5 * scala1 - id2 * scala1;
               }
               else
               {
                  // Top-zone rows are counted downwards from the top face +0.5h, mirroring the
                  // bottom zone.
                  ret =  0.5 * h - 0.5 * scala2 - id1 * scala2;
               }
            }
            else
            {
               // Re-based past the bottom and top zones, so the middle zone's first cell is 0.
               idx = idx - N1 - N2;
               scala2 = Hlat / Nzlat;
               scala1 = Baselat / Nylat;
               id1 = idx / Nylat;
               id2 = idx - Nylat * id1;

               if (Opt == 0)
               {
                  ret = 0.5 * Baselat - 0.5 * scala1 - id2 * scala1;
               }
               else
               {
                  // Middle-zone rows start at the top of the bottom zone, -0.5h + Hinf, so this
                  // zone fills the height between the other two. For example, with Hinf = 20, Hlat
                  // = 60, Hsup = 20 (h = 100) and Nzlat = 6, row 0 is at z = -50 + 20 + 5 = -25.
                  ret = -0.5 * h + Hinf + 0.5 * scala2 + id1 * scala2;
               }
            }
         }
         return ret;
      }

      public override void BaricentricFiber(int i, UtilityLibrary.Tipi.SpringPurposeEnum Purpose, ref double y_g, ref double z_g)
      { }

      public override void discretize(Objects.Material.MaterialBase _mat,
          Objects.Material.MaterialBase ClsCover, Objects.Material.MaterialBase Steel, int idx, FrameSectionTemplateBase sec_temp, Frame f)
      {
         // The template supplies all the geometry and grid counts stored below.
         DoubleTSectionTemplate cls = sec_temp as DoubleTSectionTemplate;

         // Only unreinforced sections are built, with no cover or bar fibres; for a reinforced
         // template the method leaves FiberX and the stored geometry as they were.
         if (!cls.IsReinforced)
         {
            // The total fibre count is the sum of the three zone grids, e.g. 4x2 + 4x2 + 1x6 = 22.
            NfibreCore = cls.NyBinf * cls.NzBinf + cls.NyBsup * cls.NzBsup + cls.Nylat * cls.Nzlat;
            NfibreCover = 0;
            NfibreBars = 0;

            // The counts and sizes are stored on the section so that BaricentricFiber can later
            // map a fibre index back to its zone and cell without the template.
            Nysup = cls.NyBsup;
            Nyinf = cls.NyBinf;
            Nylat = cls.Nylat;

            Nzsup = cls.NzBsup;
            Nzinf = cls.NzBinf;
            Nzlat = cls.Nzlat;

            Hsup = cls.Hsup;
            Hinf = cls.Hinf;
            Hlat = cls.Hlat;

            Baseinf = cls.Binf;
            Basesup = cls.Bsup;
            Baselat = cls.Blat;

            // FiberX is pre-sized with nulls so each fibre can be written at its index. count runs
            // across all three loops, keeping bottom, top and middle fibres in that order.
            FiberX = new List<Spring>(System.Linq.Enumerable.Repeat<Spring>(null, NfibreCore));
            int count = 0;
            double b, g;
            double A = 0;
            double h;

            // Each zone is split into equal cells, and every fibre in the zone gets the cell area
            // g = (H/Nz) * (B/Ny); e.g. Hinf = 20, NzBinf = 2, Binf = 40 and NyBinf = 4 give 10 *
            // 10 = 100 for each of 8 fibres.
            h = cls.Hinf / cls.NzBinf;
            b = cls.Binf / cls.NyBinf;

            g = h * b;
            int M = cls.NyBinf * cls.NzBinf;
            for (int i = 0; i < M; i++)
            {
               Spring fibre;
               // The material creates this fibre's Spring as concrete, from its running index, the
               // section's Key, TypeElem, the cell area and Length.
               _mat.SetFiberSection(SpringPurposeEnum.Concrete, count, Key, TypeElem, g, Length, out fibre);
               FiberX[count] = fibre;
               count++;
            }
            A = A + g * M;

            // Top zone, numbered straight after the bottom zone's fibres.
            h = cls.Hsup / cls.NzBsup;
            b = cls.Bsup / cls.NyBsup;

            g = h * b;
            M = cls.NyBsup * cls.NzBsup;
            for (int i = 0; i < M; i++)
            {
               Spring fibre;
               _mat.SetFiberSection(SpringPurposeEnum.Concrete, count, Key, TypeElem, g, Length, out fibre);
               FiberX[count] = fibre;
               count++;
            }
            A = A + g * M;

            // Middle zone, numbered last, which matches the last branch of BaricentricFiber.
            h = cls.Hlat / cls.Nzlat;
            b = cls.Blat / cls.Nylat;

            g = h * b;
            M = cls.Nylat * cls.Nzlat;
            for (int i = 0; i < M; i++)
            {
               Spring fibre;
               _mat.SetFiberSection(SpringPurposeEnum.Concrete, count, Key, TypeElem, g, Length, out fibre);
               FiberX[count] = fibre;
               count++;
            }
            A = A + g * M;

         }
      }
      #endregion
   }
}
