/*
 * Static helpers for a structural-analysis user interface. They turn result values and phases into
 * colors, turn enum values into display and status-bar text, move colors between the XNA, WPF and
 * System.Drawing types, and convert values generically through reflection. Numeric values go to
 * color through GetXNAColorFromValue. That method normalises the value to the range -1..1 and
 * passes it to GetXNAColorByInterpolation, which finds the two neighbouring map entries and blends
 * them with GetXNAColorLerp. The class keeps no state of its own. Color maps and sign colors are
 * read from DefaultValues on each call, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Plot2014;
using System.Windows;
using System.Windows.Media;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using System.Globalization;
using EventLoggerAndDebug;
using Color = Microsoft.Xna.Framework.Color;

namespace UtilityLibrary
{
    /// <summary>
    /// All members are static. StringToEnum and ConvertTo are extension methods, and the language
    /// allows those only in a static, non-generic, non-nested class like this one.
    /// </summary>
    public static class CustomConverter
    {
        /// <summary>
        /// Picks a color for Value within MinValue..MaxValue under one of four schemes. If
        /// ColorMode matches no case, the method returns the initial White. Gray, multi and
        /// discrete modes divide by MaxValue - MinValue. When the two are equal, the amount is NaN
        /// (or infinite if Value differs), and NaN fails both range tests in the helpers, so it
        /// falls to the first map color. Ncolors matters only in DiscreteColors mode.
        /// </summary>
        public static Microsoft.Xna.Framework.Color GetXNAColorFromValue(double Value, double MaxValue, double MinValue, UtilityLibrary.Tipi.ColorModeEnum ColorMode, int Ncolors = 5)
        {
            Color L = Color.White;
            float amount;
            switch (ColorMode)
            {
                case ColorModeEnum.GrayColors:
                    // Maps MinValue..MaxValue linearly onto -1..1, the scale used by the color map
                    // values. For example, Value 75 with Min 50 and Max 100 gives 2*25/50 - 1 = 0,
                    // the middle of the map. Values outside the range give amounts beyond ±1,
                    // which the helper clamps to the end colors.
                    amount = Convert.ToSingle(2 * (Value - MinValue) / (MaxValue - MinValue) - 1);
                    L = GetXNAColorByInterpolation(amount, DefaultValues.ColorMapGrayScale);
                    break;
                case ColorModeEnum.ThreeColors:
                    // ThreeColors does not normalise against the whole range. It blends from the
                    // zero color toward the positive or the negative color, according to the sign
                    // of Value, so zero always shows the zero color whatever MinValue and MaxValue
                    // are.
                    if (Value >= 0)
                    {
                        // Clamping makes the blend factor at most 1. For example, Value 20 with
                        // MaxValue 10 becomes 10, so the amount is 1 and the result is pure
                        // ColorPositive.
                        if (Value > MaxValue) Value = MaxValue;
                        // A non-positive MaxValue would make the division meaningless or flip its
                        // sign, so any non-negative Value then shows the zero color.
                        if (MaxValue > 0)
                        {
                            // Value 5 with MaxValue 10 gives 0.5, halfway between the zero color
                            // and the positive color.
                            amount = (float)(Value / MaxValue);
                            L = Color.Lerp(DefaultValues.ColorZeroValue, DefaultValues.ColorPositive, amount);
                        }
                        else
                        {
                            L = DefaultValues.ColorZeroValue;
                        }
                    }
                    else
                    {
                        // Mirrors the positive branch: Value is clamped so it is never more
                        // negative than MinValue.
                        if (Value < MinValue) Value = MinValue;
                        if (MinValue < 0)
                        {
                            // Both operands are negative, so the quotient is a positive fraction.
                            // For example, Value -5 with MinValue -10 gives 0.5 toward
                            // ColorNegative.
                            amount = (float)(Value / MinValue);
                            L = Color.Lerp(DefaultValues.ColorZeroValue, DefaultValues.ColorNegative, amount);
                        }
                        else
                        {
                            L = DefaultValues.ColorZeroValue;
                        }
                    }
                    break;
                // Same -1..1 normalisation as the gray mode, but it samples the colored map
                // instead of the gray-scale one.
                case ColorModeEnum.MultiColors:
                    amount = Convert.ToSingle(2 * (Value - MinValue) / (MaxValue - MinValue) - 1);
                    L = GetXNAColorByInterpolation(amount, DefaultValues.ColorMap);
                    break;
                case ColorModeEnum.DiscreteColors:
                    // Builds Ncolors bands by sampling the continuous map at even steps of
                    // 2/Ncolors from -1. With Ncolors 5, samples fall at -1, -0.6, -0.2, 0.2 and
                    // 0.6. A sixth sample at 1 appears only if float accumulation of the step
                    // lands at or below 1. Ncolors is expected to be positive.
                    List<UtilityLibrary.Tipi.ColorMapItem> colors = new List<Tipi.ColorMapItem>();
                    // The first sample is always at -1, because -1 <= 1 holds on entry. This
                    // guarantees that the "below" lookup further down finds at least one sample
                    // for any amount of -1 or more.
                    for (float i = -1; i <= 1; i += 2f / Ncolors)
                    {
                        L = GetXNAColorByInterpolation(i, DefaultValues.ColorMap);
                        colors.Add(new Tipi.ColorMapItem { Color = L, Value = i });
                    }
                    // Uses the same -1..1 normalisation as the continuous modes, so a value
                    // selects a band on the same scale as the samples.
                    amount = Convert.ToSingle(2 * (Value - MinValue) / (MaxValue - MinValue) - 1);
                    // In range, the color snaps to the band floor instead of blending. With
                    // Ncolors 5, an amount of 0.3 takes the color sampled at 0.2, and -0.7 takes
                    // the color sampled at -1.
                    if (-1 <= amount && amount < 1)
                    {
                        // The band is chosen from "below" alone. The enumeration over "above" still
                        // runs, and gives the default when no sample lies above the amount.
                        var above = colors.Where(x => x.Value > amount);
                        // Last of the samples at or below the amount is the nearest lower band
                        // edge, because samples were added in increasing order.
                        var below = colors.Where(x => x.Value <= amount).Last();
                        var next = above.FirstOrDefault();
                        L = below.Color;
                    }
                    else if (1 <= amount)
                    {
                        // At or above 1, and below -1 in the next branch, the color comes straight
                        // from the ends of DefaultValues.ColorMap, not from the sampled list.
                        L = DefaultValues.ColorMap.Last().Color;
                    }
                    else
                    {
                        // Also reached when the amount is NaN, since every comparison with NaN is
                        // false.
                        L = DefaultValues.ColorMap.First().Color;
                    }

                    break;
            }

            return L;
        }

        /// <summary>
        /// Samples a piecewise-linear color map at amount (-1..1 scale). It finds the map entries
        /// just below and just above, then blends between them. The neighbours are correct only if
        /// Colors is ordered by ascending Value. Amounts in range need at least one entry at or
        /// below them and one strictly above, or Last/First throws InvalidOperationException.
        /// </summary>
        private static Color GetXNAColorByInterpolation(float amount, List<UtilityLibrary.Tipi.ColorMapItem> Colors)
        {
            Color L;
            // The upper bound is exclusive so that an entry strictly above the amount always
            // exists in range. An amount of exactly 1 takes the last color directly instead.
            if (-1 <= amount && amount < 1)
            {
                var above = Colors.Where(x => x.Value > amount);
                // The last entry at or below the amount is the lower neighbour, and the first
                // entry strictly above it is the upper neighbour.
                var below = Colors.Where(x => x.Value <= amount).Last();
                var next = above.First();
                // With entries at 0 (color A) and 0.5 (color B), an amount of 0.25 gives a blend
                // factor of (0.25 - 0)/(0.5 - 0) = 0.5, halfway from A to B.
                L = GetXNAColorLerp(amount, below.Value, next.Value, below.Color, next.Color);
            }
            else if (1 <= amount)
            {
                // Also used for amounts above 1, so values beyond MaxValue saturate to the top
                // color.
                L = Colors.Last().Color;
            }
            else
            {
                // Reached below -1 and also for NaN, since NaN fails both earlier comparisons.
                L = Colors.First().Color;
            }

            return L;
        }

        /// <summary>
        /// Rescales amount from the span MinValue..MaxValue to 0..1 and blends the two colors. For
        /// example, amount -0.6 between -1 and 0 gives 0.4/1 = 0.4. The callers always pass
        /// neighbours with MaxValue &gt; MinValue, so the divisor is never zero there.
        /// </summary>
        private static Color GetXNAColorLerp(float amount, float MinValue, float MaxValue, Color ColorMin, Color ColorMax)
        {
            amount = (amount - MinValue) / (MaxValue - MinValue);
            return Color.Lerp(ColorMin, ColorMax, amount);
        }

        /// <summary>
        /// Gives the display caption for a coloring mode. Any value without its own case falls back
        /// to the enum member name, so a newly added member still shows readable text.
        /// </summary>
        public static string ConvertViewColorElementToString(ViewColorElementEnum ViewColorElement)
        {
            switch (ViewColorElement)
            {
                case ViewColorElementEnum.byAreaLoad:
                    return "Area loads";
                case ViewColorElementEnum.byLineLoad:
                    return "Line loads";
                case ViewColorElementEnum.byPointLoad:
                    return "Point loads";
                case ViewColorElementEnum.byMaterial:
                    return "Materials";
                case ViewColorElementEnum.byGroup:
                    return "Groups";
                case ViewColorElementEnum.byObject:
                    return "Objects";
                case ViewColorElementEnum.byInterfaceSlid:
                    return "Sliding link response";
                case ViewColorElementEnum.byInterfaceSlidOutOfPlane:
                    return "Out of plane sliding links response";
                case ViewColorElementEnum.byInterfaceTransversal1StressRatio:
                    return "Transversal stress ratio";
                case ViewColorElementEnum.byInterfaceTransversal1:
                    return "Transversal links response";
                case ViewColorElementEnum.byInterfaceTransversal2:
                    return "Transversal2 links response";
                case ViewColorElementEnum.byTrussStress:
                    return "Stress in truss elements";
                case ViewColorElementEnum.byTrussStrain:
                    return "Strains in truss elements";
                case ViewColorElementEnum.byTrussForce:
                    return "Forces in truss elements";
                case ViewColorElementEnum.byTrussDispl:
                    return "Elongation in truss elements";
                case ViewColorElementEnum.byQuadDiag:
                    return "Diagonal link response";
                case ViewColorElementEnum.byResponseQuadDiagPhase:
                    return "Phase of diagonal link";
                case ViewColorElementEnum.byInterfaceSlidPhase:
                    return "Phase of sliding link";
                case ViewColorElementEnum.byInterfaceSlidOutOfPlanePhase:
                    return "Phase of out of plane sliding links";
                case ViewColorElementEnum.byInterfaceTransversal1Phase:
                    return "Phase of transversal link";
                case ViewColorElementEnum.byInterfaceTransversal2Phase:
                    return "Phase of transversal2 link";
                case ViewColorElementEnum.byTrussPhase:
                    return "Phase of truss elements";
                case ViewColorElementEnum.bySection:
                    return "Sections";
                case ViewColorElementEnum.byTexture:
                    return "Textures";
                case ViewColorElementEnum.byMapMainCompressiveStress:
                    return "Main Compressive Stress";
                case ViewColorElementEnum.byMapMainTensileStress:
                    return "Main Tensile Stress";
                case ViewColorElementEnum.byMapGlobalStressDirX:
                    return "Global Stress X-Dir";
                case ViewColorElementEnum.byMapGlobalStressDirY:
                    return "Global Stress Y-Dir";
                case ViewColorElementEnum.byMapGlobalStressDirZ:
                    return "Global Stress Z-Dir";
                case ViewColorElementEnum.byMapVonMisesStress:
                    return "Von Mises Stress";
                case ViewColorElementEnum.byMapGlobalStressDirXY:
                    return "Global Stress XY-Dir";
                case ViewColorElementEnum.byMapGlobalStressDirXZ:
                    return "Global Stress XZ-Dir";
                case ViewColorElementEnum.byMapGlobalStressDirYZ:
                    return "Global Stress YZ-Dir";
                case ViewColorElementEnum.byMapLocalStressDirY:
                    return "Local Stress Y-Dir";
                case ViewColorElementEnum.byMapLocalStressDirX:
                    return "Local Stress X-Dir";
                case ViewColorElementEnum.byMapLocalStrainDirY:
                    return "Local Strain Y-Dir";
                case ViewColorElementEnum.byMapLocalStrainDirX:
                    return "Local Strain X-Dir";
                case ViewColorElementEnum.byMapPlasticStrain:
                    return "Plastic strain";
                case ViewColorElementEnum.byMapLocalPlasticStrainDirY:
                    return "Plastic strain Dir1";
                case ViewColorElementEnum.byMapLocalPlasticStrainDirX:
                    return "Plastic strain Dir2";
                case ViewColorElementEnum.byMapLocalRatioPlasticStrainDirY:
                    return "Plastic/Ultimate strain Dir1";
                case ViewColorElementEnum.byMapLocalRatioPlasticStrainDirX:
                    return "Plastic/Ultimate strain Dir2";
                case ViewColorElementEnum.byMapRatioPlasticStrain:
                    return "Plastic/Ultimate strain";
                case ViewColorElementEnum.byMapDisplacementsAbsolute:
                    return "Displacements";
                case ViewColorElementEnum.byMapDisplacementsX:
                    return "X - Displacements";
                case ViewColorElementEnum.byMapDisplacementsY:
                    return "Y - Displacements";
                case ViewColorElementEnum.byMapDisplacementsZ:
                    return "Z - Displacements";
                case ViewColorElementEnum.byMapDiagonalSigma:
                    return "Confinement sigma";
                default:
                    return ViewColorElement.ToString();
            }

        }

        /// <summary>
        /// Short caption for the current editing mode. Every sub-step of a move, copy or stretch
        /// shares one caption. Modes not listed, including the advanced truss and several design
        /// modes, keep the "_" placeholder.
        /// </summary>
        public static string ConvertModeOfUseToString(ModeOfUseEnum ModeOfUse)
        {
            string result = "_";

            switch (ModeOfUse)
            {
                case ModeOfUseEnum.StretchingSelectingObjectsByClick:
                case ModeOfUseEnum.StretchingSelectingBasePoint:
                case ModeOfUseEnum.StretchingSelectingEndPoint:
                    result = "Stretching...";
                    break;
                case ModeOfUseEnum.MovingSelectingObjectsByClick:
                case ModeOfUseEnum.MovingSelectingObjectsByRect:
                case ModeOfUseEnum.MovingSelectingBasePoint:
                case ModeOfUseEnum.MovingSelectingEndPoint:
                    result = "Move...";
                    break;
                case ModeOfUseEnum.CopyingSelectingObjectsByClick:
                case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                case ModeOfUseEnum.CopyingSelectingBasePoint:
                case ModeOfUseEnum.CopyingSelectingEndPoint:
                    result = "Copy...";
                    break;
                case ModeOfUseEnum.DesignLineReferenceBy2Points:
                    result = "Draw a line reference...";
                    break;
                case ModeOfUseEnum.DesignLinkBy2Points:
                    result = "Draw a Link...";
                    break;
                case ModeOfUseEnum.DesignGeometryFrameBy1Point:
                    result = "Draw a colum...";
                    break;
                case ModeOfUseEnum.DesignGeometryFrameBy2Points:
                    result = "Draw a beam...";
                    break;
                case ModeOfUseEnum.DesignGeometryLineRestraintBy2Points:
                    result = "Draw a line restraint...";
                    break;
                case ModeOfUseEnum.DesignQuad:
                    result = "Draw a quad...";
                    break;
                case ModeOfUseEnum.DesignVertex:
                    result = "Draw a vertex...";
                    break;
                case ModeOfUseEnum.DesignGeometryPanelBy2Points:
                    result = "Draw a masonry panel...";
                    break;
                case ModeOfUseEnum.DesignGeometryPanelBy4Points:
                    result = "Draw a masonry panel...";
                    break;
                case ModeOfUseEnum.DesignGeometryPointRestraintBy1Point:
                    result = "Draw a point restraint...";
                    break;
                case ModeOfUseEnum.DesignBarrelVaultBy3Points:
                case ModeOfUseEnum.DesignBarrelVaultBy4Points:
                case ModeOfUseEnum.DesignBarrelVaultBy8Points:
                    result = "Draw a masonry vult...";
                    break;
                case ModeOfUseEnum.DesignNode:
                    result = "Draw a node...";
                    break;
                case ModeOfUseEnum.DesignOpeningBy2PointsSelectObjectByClick:
                case ModeOfUseEnum.DesignOpeningBy2Points:
                    result = "Draw an opening...";
                    break;
                case ModeOfUseEnum.SelectingByClick:
                case ModeOfUseEnum.SelectingByRect:
                    result = "Escape...";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Spells 1 to 10 as English ordinal words. Every other number, including 0 and negatives,
        /// becomes its digits followed by a degree sign; for example, 11 gives "11°".
        /// GetStringStatusBar uses this to number the point being drawn.
        /// </summary>
        public static string ConvertToOrdinalNumber(int i)
        {
            string result = "";
            switch (i)
            {
                case 1:
                    result = "first";
                    break;
                case 2:
                    result = "second";
                    break;
                case 3:
                    result = "third";
                    break;
                case 4:
                    result = "fourth";
                    break;
                case 5:
                    result = "fifth";
                    break;
                case 6:
                    result = "sixth";
                    break;
                case 7:
                    result = "seventh";
                    break;
                case 8:
                    result = "eighth";
                    break;
                case 9:
                    result = "ninth";
                    break;
                case 10:
                    result = "tenth";
                    break;
                default:
                    result = i.ToString() + "°";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Builds the status-bar text from the response type and the editing mode. NumNodes counts
        /// the points already placed; NumElements is read only for the advanced truss mode. The
        /// switch sets a lead-in (sx) and an optional suffix (dx). The chain after it decides what
        /// is appended from the mode and the counts.
        /// </summary>
        public static string GetStringStatusBar(ResponseTypeEnum ResponseType, ModeOfUseEnum ModeOfUse, int NumNodes, int NumElements)
        {
            string result = "";
            string sx = "";
            string dx = "";

            // Only the Displacements response adds a prefix, and it is joined to the mode text
            // without any separator.
            if (ResponseType == ResponseTypeEnum.Displacements)
            {
                result = "Response in terms of displacements";
            }

            //sx
            switch (ModeOfUse)
            {
                // Modes without a case here, such as DesignTrussAdvanced or
                // StretchingSelectingObjectsByRect, leave sx empty. dx is read only by the final
                // else branch below, so the values set for the select/move/copy cases are never
                // shown.
                case ModeOfUseEnum.StretchingSelectingObjectsByClick:
                    sx = "Stretching one object: select one object to stretch... ";
                    dx = "";
                    break;
                case ModeOfUseEnum.StretchingSelectingBasePoint:
                    sx = "Stretching one object: select one node of element selected...";
                    dx = "";
                    break;
                case ModeOfUseEnum.StretchingSelectingEndPoint:
                    sx = "Stretching one object: select end point to stretch element selected...";
                    dx = "";
                    break;
                case ModeOfUseEnum.MovingSelectingObjectsByClick:
                case ModeOfUseEnum.MovingSelectingObjectsByRect:
                    sx = "Move objects: select objects to move... ";
                    dx = "";
                    break;
                case ModeOfUseEnum.MovingSelectingBasePoint:
                    sx = "Move objects: select base point...";
                    dx = "";
                    break;
                case ModeOfUseEnum.MovingSelectingEndPoint:
                    sx = "Move objects: select end point...";
                    dx = "";
                    break;
                case ModeOfUseEnum.CopyingSelectingObjectsByClick:
                case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                    sx = "Copy objects: select objects to copy... ";
                    dx = "";
                    break;
                case ModeOfUseEnum.CopyingSelectingBasePoint:
                    sx = "Copy objects: select base point...";
                    dx = "";
                    break;
                case ModeOfUseEnum.CopyingSelectingEndPoint:
                    sx = "Copy objects: select end point...";
                    dx = "";
                    break;
                case ModeOfUseEnum.DesignGeometryFrameBy1Point:
                    sx = "Draw a colum: ";
                    dx = "";
                    break;
                case ModeOfUseEnum.DesignGeometryFrameBy2Points:
                    sx = "Draw a beam: ";
                    dx = "of two points";
                    break;
                case ModeOfUseEnum.DesignLineReferenceBy2Points:
                    sx = "Draw a LineReference: ";
                    dx = "of two points";
                    break;
                case ModeOfUseEnum.DesignLinkBy2Points:
                    sx = "Draw a Link: ";
                    dx = "of two points";
                    break;
                case ModeOfUseEnum.DesignGeometryLineRestraintBy2Points:
                    sx = "Draw a line restraint: ";
                    dx = "of two points";
                    break;
                case ModeOfUseEnum.DesignGeometryPanelBy2Points:
                    sx = "Draw a masonry panel: ";
                    dx = "of two points";
                    break;
                case ModeOfUseEnum.DesignOpeningBy2PointsSelectObjectByClick:
                    sx = "Draw a opening: select a masonry panel...";
                    dx = "";
                    break;
                case ModeOfUseEnum.DesignOpeningBy2Points:
                    sx = "Draw a opening: ";
                    dx = "of two points";
                    break;
                case ModeOfUseEnum.DesignGeometryPanelBy4Points:
                    sx = "Draw a masonry panel: ";
                    dx = "of four points";
                    break;
                case ModeOfUseEnum.DesignAbsideBy3Points:
                    sx = "Draw a abside: ";
                    dx = "of three points";
                    break;
                case ModeOfUseEnum.DesignDomeBy4Points:
                case ModeOfUseEnum.DesignDomeBy4Points2:
                    sx = "Draw a dome: ";
                    dx = "of four points";
                    break;
                case ModeOfUseEnum.DesignDomeBy5Points:
                    sx = "Draw a dome: ";
                    dx = "of five points";
                    break;
                case ModeOfUseEnum.DesignDrumBy3Points:
                    sx = "Draw a drum: ";
                    dx = "of three points";
                    break;
                case ModeOfUseEnum.DesignDrumBy4Points:
                    sx = "Draw a drum: ";
                    dx = "of four points";
                    break;
                // dx is not assigned in this case or the ones below it, so it stays at its initial
                // empty string.
                case ModeOfUseEnum.DesignGeometryPointRestraintBy1Point:
                    sx = "Draw a point restraint: ";
                    break;
                case ModeOfUseEnum.DesignBarrelVaultBy3Points:
                case ModeOfUseEnum.DesignBarrelVaultBy4Points:
                case ModeOfUseEnum.DesignBarrelVaultBy8Points:
                    sx = "Draw a masonry vult: ";
                    break;
                case ModeOfUseEnum.DesignNode:
                    sx = "Draw a node: ";
                    break;
                case ModeOfUseEnum.SelectingByRect:
                    sx = "Mode selecting by rect";
                    break;
                case ModeOfUseEnum.SelectingByClick:
                    sx = "Mode selecting by click";
                    break;
            }

            
            // The advanced truss mode walks through four steps driven by the two counters. With no
            // nodes and no elements, it asks for the first element; with no nodes and some
            // elements, for the first node. With nodes and exactly one element, it asks for the
            // second element; otherwise, for the second node.
            if (ModeOfUse == ModeOfUseEnum.DesignTrussAdvanced)
            {
                if (NumNodes == 0)
                {
                    if (NumElements == 0)
                    {
                        sx = sx + ModeOfUse.ToString() + ": Select first element (Quad/Vertex) ";
                    }
                    else
                    {
                        sx = sx + ModeOfUse.ToString() + ": Draw first node";
                    }
                }
                else if (NumElements == 1)
                {
                    sx = sx + ModeOfUse.ToString() + ": Select second element (Quad/Vertex) ";
                }
                else
                {
                    sx = sx + ModeOfUse.ToString() + ": Draw second node";
                }

            }
            else if (ModeOfUse == ModeOfUseEnum.SelectingByRect || ModeOfUse == ModeOfUseEnum.SelectingByClick  ||
                ModeOfUse == ModeOfUseEnum.MovingSelectingBasePoint || ModeOfUse == ModeOfUseEnum.MovingSelectingEndPoint || ModeOfUse == ModeOfUseEnum.MovingSelectingObjectsByClick || ModeOfUse == ModeOfUseEnum.MovingSelectingObjectsByRect ||
                ModeOfUse == ModeOfUseEnum.CopyingSelectingBasePoint || ModeOfUse == ModeOfUseEnum.CopyingSelectingEndPoint || ModeOfUse == ModeOfUseEnum.CopyingSelectingObjectsByClick || ModeOfUse == ModeOfUseEnum.CopyingSelectingObjectsByRect ||
                ModeOfUse == ModeOfUseEnum.StretchingSelectingBasePoint || ModeOfUse == ModeOfUseEnum.StretchingSelectingEndPoint || ModeOfUse == ModeOfUseEnum.StretchingSelectingObjectsByClick || ModeOfUse == ModeOfUseEnum.StretchingSelectingObjectsByRect ||
                ModeOfUse == ModeOfUseEnum.DesignOpeningBy2PointsSelectObjectByClick)
            {

            }
            else if (ModeOfUse == ModeOfUseEnum.DesignCylindricalSolidEnding)
            {
                // Selection, move, copy and stretch modes, and picking a panel for an opening, are
                // caught by the empty branch above, so the switch text is shown as is. This mode
                // gets a fixed hint instead of the numbered-point hint.
                sx += "DesignCylindricalSolid: Draw top point";
            }
            else
            {
                // The point to draw next is one past the points already placed. For example,
                // DesignGeometryFrameBy2Points with NumNodes 1 gives "Draw a beam:
                // DesignGeometryFrameBy2Points: Draw second point of two points".
                int no = NumNodes + 1;
                sx = sx + ModeOfUse.ToString() + ": Draw " + ConvertToOrdinalNumber(no) + " point " + dx;
            }

            result += sx;

            return result;
        }

        /// <summary>
        /// Maps the two listed distributions to text. Any other value gives an empty string,
        /// whereas GetTypeLoadDistribution returns "***" for the same case.
        /// </summary>
        public static string ConvertLoadDistributionToString(TypeOfLoadDistribution val)
        {
            string result = "";

            switch (val)
            {
                case TypeOfLoadDistribution.Force:
                    result = "Force";
                    break;
                case TypeOfLoadDistribution.Modal:
                    result = "Modal";
                    break;

            }
            return result;
        }

        /// <summary>
        /// Captions for analysis states. NotExecutedToBeExecute is shown simply as "Not Executed",
        /// and unlisted states give an empty string.
        /// </summary>
        public static string ConvertAnalysisStateToString(AnalysisStateEnum val)
        {
            string result = "";

            switch (val)
            {
                case AnalysisStateEnum.ExecutedCompleted:
                    result = "Executed and completed";
                    break;
                case AnalysisStateEnum.ExecutedNotCompleted:
                    result = "Executed and not completed";
                    break;
                case AnalysisStateEnum.ExecutedNotStarted:
                    result = "Executed and not started";
                    break;
                case AnalysisStateEnum.NotExecutedNotToBeExecuted:
                    result = "Not executed and not to be executed";
                    break;
                case AnalysisStateEnum.NotExecutedToBeExecute:
                    result = "Not Executed";
                    break;

            }

            return result;
        }

        /// <summary>
        /// Shows a modal error box asking for a numeric value, titled with Software.NameHiStrA,
        /// with one OK button and the hand icon.
        /// </summary>
        public static void MessageErrorInsertValueNumber()
        {
            EventLoggerAndDebug.MessageBoxWindow.Show("Insert a numeric value, please.", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
        }

        /// <summary>
        /// Returns the label for a use category. The result is mostly the member name, but three
        /// cases differ from it: AmbientiSuscettibiliDiAffollamento, BalconiBallatoi and
        /// Variazionitermiche. Plain ToString therefore cannot replace this method. Unlisted values
        /// give an empty string.
        /// </summary>
        public static string ConvertIdUseDestinationToString(DestinazioneUsoEnum val)
        {
            string result = "";

            switch (val)
            {
                case DestinazioneUsoEnum.AmbienteUsoResidenziale:
                    result = "AmbienteUsoResidenziale";
                    break;
                case DestinazioneUsoEnum.AmbientiSuscettibiliDiAffollamento:
                    result = "AmbientiPriviDiOstacoli";
                    break;
                case DestinazioneUsoEnum.AmbientiUsoIndustriale:
                    result = "AmbientiUsoIndustriale";
                    break;
                case DestinazioneUsoEnum.BalconiBallatoi:
                    result = "BalconiBallatoiEcc";
                    break;
                case DestinazioneUsoEnum.BibliotecheArchiviMagazziniEcc:
                    result = "BibliotecheArchiviMagazziniEcc";
                    break;
                case DestinazioneUsoEnum.CentriCommercialiMercatiEcc:
                    result = "CentriCommercialiMercatiEcc";
                    break;
                case DestinazioneUsoEnum.CoperturePraticabili:
                    result = "CoperturePraticabili";
                    break;
                case DestinazioneUsoEnum.CopertureSolaManutenzione:
                    result = "CopertureSolaManutenzione";
                    break;
                case DestinazioneUsoEnum.CopertureSpeciali:
                    result = "CopertureSpeciali";
                    break;
                case DestinazioneUsoEnum.Negozi:
                    result = "Negozi";
                    break;
                case DestinazioneUsoEnum.NeveQuotaMaggiore1000:
                    result = "NeveQuotaMaggiore1000";
                    break;
                case DestinazioneUsoEnum.NeveQuotaMinore1000:
                    result = "NeveQuotaMinore1000";
                    break;
                case DestinazioneUsoEnum.OspedaliRistorantiEcc:
                    result = "OspedaliRistorantiEcc";
                    break;
                case DestinazioneUsoEnum.RimesseParcheggiMaggiore30:
                    result = "RimesseParcheggiMaggiore30";
                    break;
                case DestinazioneUsoEnum.RimesseParcheggiMinore30:
                    result = "RimesseParcheggiMinore30";
                    break;
                case DestinazioneUsoEnum.UfficiApertiAlPubblico:
                    result = "UfficiApertiAlPubblico";
                    break;
                case DestinazioneUsoEnum.UfficiNonApertiAlPubblico:
                    result = "UfficiNonApertiAlPubblico";
                    break;
                case DestinazioneUsoEnum.Variazionitermiche:
                    result = "Variazioni Termiche";
                    break;
                case DestinazioneUsoEnum.Vento:
                    result = "Vento";
                    break;
                case DestinazioneUsoEnum.User:
                    result = "User";
                    break;
            }

            return result;
        }


        /// <summary>
        /// Maps the listed load types to their names. Any other value gives an empty string instead
        /// of its name.
        /// </summary>
        public static string ConvertTypeLoadToString(TypeLoadEnum val)
        {
            string result = "";

            switch (val)
            {
                case TypeLoadEnum.Force:
                    result = "Force";
                    break;
                case TypeLoadEnum.Displacement:
                    result = "Displacement";
                    break;
                case TypeLoadEnum.Moment:
                    result = "Moment";
                    break;
                case TypeLoadEnum.Rotation:
                    result = "Rotation";
                    break;
                case TypeLoadEnum.Fill:
                    result = "Fill";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns only the enum member name, with no mapping of its own.
        /// </summary>
        public static string ConvertLoadDirectionToString(ElementLoadDirectionEnum val)
        {
            string result = "";

            result = val.ToString();

            return result;
        }

        /// <summary>
        /// Copies an object graph by serialising it with BinaryFormatter into memory and reading it
        /// back, so the copy shares no references with the source. Every type in the graph must be
        /// serializable, otherwise Serialize throws. A null input returns null without touching the
        /// formatter.
        /// </summary>
        public static object DeepClone(object obj)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                object result = null;

                if (obj != null)
                {
                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Serialize(ms, obj);
                    // The stream must be rewound after writing, or Deserialize would start at the
                    // end and find no data.
                    ms.Position = 0;

                    result = formatter.Deserialize(ms);

                }

                return result;
            }

        }

        /// <summary>
        /// Chooses the phase palette by response type. Quad diagonal and sliding-interface
        /// responses, including their phase views, use a palette that merges tension and
        /// compression. The other listed responses, and anything else, go to the default path,
        /// which tells tension from compression.
        /// </summary>
        public static Microsoft.Xna.Framework.Color GetXNAcolorFromSpringPhaseEnum(UtilityLibrary.Tipi.PhaseEnum SpringPhase, ResponseTypeEnum ResponseType)
        {
            switch (ResponseType)
            {
                case ResponseTypeEnum.QuadDiagonal:
                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.QuadDiagonalPhase:
                case ResponseTypeEnum.InterfaceSlidPhase:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    return GetXNAcolorFromSpringPhaseEnumInQuadDiagResponse(SpringPhase);
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.InterfaceTorsional:
                case ResponseTypeEnum.InterfaceTransversal1Debug:
                case ResponseTypeEnum.InterfaceTransversal2Debug:
                case ResponseTypeEnum.InterfaceSlidDebug:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanDebug:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                case ResponseTypeEnum.InterfaceTorsionalPhase:
                case ResponseTypeEnum.TrussStress:
                case ResponseTypeEnum.TrussStrain:
                case ResponseTypeEnum.TrussForce:
                case ResponseTypeEnum.TrussDispl:
                default:
                    return GetXNAcolorFromSpringPhaseEnumOthersResponse(SpringPhase);
            }
        }

        /// <summary>
        /// Palette with no tension/compression split: both plastic phases are red and all three
        /// rupture phases are IndianRed. Unload and reload phases share the elastic light green,
        /// and unlisted phases are white.
        /// </summary>
        private static Microsoft.Xna.Framework.Color GetXNAcolorFromSpringPhaseEnumInQuadDiagResponse(UtilityLibrary.Tipi.PhaseEnum SpringPhase)
        {
            switch (SpringPhase)
            {
                case PhaseEnum.Elastic:
                    return Color.LightGreen;
                case PhaseEnum.Plastic_t:
                case PhaseEnum.Plastic_c:
                    return Color.Red;
                case PhaseEnum.Unload_t:
                    return Color.LightGreen;
                case PhaseEnum.Unload_c:
                    return Color.LightGreen;
                case PhaseEnum.Reload_t:
                    return Color.LightGreen;
                case PhaseEnum.Reload_c:
                    return Color.LightGreen;
                case PhaseEnum.Rupture:
                case PhaseEnum.RuptureTraz:
                case PhaseEnum.RuptureComp:
                    return Color.IndianRed;
                case PhaseEnum.Slip:
                    return Color.Orange;
                default:
                    return Color.White;
            }
        }

        /// <summary>
        /// Palette that keeps the sign: tensile plastic is red and compressive plastic blue;
        /// tensile rupture is dark red, compressive rupture dark blue and plain rupture gray.
        /// Unload, reload and elastic phases are light green, slip is orange and unlisted phases
        /// are white.
        /// </summary>
        private static Microsoft.Xna.Framework.Color GetXNAcolorFromSpringPhaseEnumOthersResponse(UtilityLibrary.Tipi.PhaseEnum SpringPhase)
        {
            switch (SpringPhase)
            {
                case PhaseEnum.Elastic:
                    return Color.LightGreen;
                case PhaseEnum.Plastic_t:
                    return Color.Red;
                case PhaseEnum.Plastic_c:
                    return Color.Blue;
                case PhaseEnum.Unload_t:
                    return Color.LightGreen;
                case PhaseEnum.Unload_c:
                    return Color.LightGreen;
                case PhaseEnum.Reload_t:
                    return Color.LightGreen;
                case PhaseEnum.Reload_c:
                    return Color.LightGreen;
                case PhaseEnum.Rupture:
                    return Color.Gray;
                case PhaseEnum.RuptureTraz:
                    return Color.DarkRed;
                case PhaseEnum.RuptureComp:
                    return Color.DarkBlue;
                case PhaseEnum.Slip:
                    return Color.Orange;
                default:
                    return Color.White;
            }
        }

        /// <summary>
        /// Returns an opaque color as "#FFRRGGBB". Each channel is drawn from 10..254, since the
        /// upper bound of Random.Next is exclusive.
        /// </summary>
        public static string GetRandomColor()
        {
            string rndcolor = "";

            do
            {
                Random rnd = new Random();
                int b = rnd.Next(10, 255);
                int g = rnd.Next(10, 255);
                int r = rnd.Next(10, 255);
                // "X" writes no leading zero, so channels 10 to 15 give a single hex digit and the
                // string comes out shorter than 9 characters. The loop keeps redrawing until all
                // three channels take two digits, which in effect limits each channel to 16..254.
                // For example, 200 gives "C8".
                rndcolor = "#FF" + r.ToString("X") + g.ToString("X") + b.ToString("X");

            } while (rndcolor.Length != 9);

            return rndcolor;
        }

        /// <summary>
        /// Parses HTML-style color text such as "#RRGGBB" or a color name into a System.Drawing
        /// color.
        /// </summary>
        public static System.Drawing.Color GetSystemDrawingColorFromHtmlString(string hex)
        {

            return System.Drawing.ColorTranslator.FromHtml(hex);

        }

        /// <summary>
        /// The WPF ColorConverter accepts named colors and "#"-prefixed hex forms. It throws a
        /// FormatException for text it cannot parse, and the cast needs a non-null result.
        /// </summary>
        public static System.Windows.Media.Color GetSystemWindowsMediaColorFromHtmlString(string hex)
        {
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        }

        /// <summary>
        /// Wraps the parsed WPF color in a new solid brush on each call.
        /// </summary>
        public static System.Windows.Media.Brush GetSystemWindowsMediaBrushFromHtmlString(string hex)
        {
            return new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex));
        }

        public static System.Windows.Media.Color ConvertStringToWindowsMediaColor(string color)
        {
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
        }

        /// <summary>
        /// Parses through the WPF converter, then copies all four channels, alpha included, into an
        /// XNA color, so "#80FF0000" keeps its alpha of 0x80.
        /// </summary>
        public static Microsoft.Xna.Framework.Color ConvertStringToXNAColor(string color)
        {
            var c = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
            return new Microsoft.Xna.Framework.Color { A = c.A, B = c.B, G = c.G, R = c.R };
        }

        /// <summary>
        /// Writes "#RRGGBB" with each channel zero-padded to two digits, so R 5 gives "05". Alpha
        /// is dropped.
        /// </summary>
        public static string HexConverter(System.Windows.Media.Color c)
        {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        /// <summary>
        /// Same format as the WPF overload: alpha is dropped and each channel is padded to two
        /// digits.
        /// </summary>
        public static string HexConverter(System.Drawing.Color c)
        {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        /// <summary>
        /// Converts by way of text: the XNA color is written in WPF "#AARRGGBB" form and that
        /// string is parsed back with ColorTranslator.
        /// </summary>
        public static System.Drawing.Color GetSystemDrawingColorFromXnaColor(Microsoft.Xna.Framework.Color c)
        {
            return System.Drawing.ColorTranslator.FromHtml(ConvertXNAColorToString(c));
        }

        /// <summary>
        /// The three-channel XNA constructor makes the result fully opaque, so any alpha in the
        /// source color is lost.
        /// </summary>
        public static Microsoft.Xna.Framework.Color GetXnaColorFromSystemDrawingColor(System.Drawing.Color c)
        {
            Microsoft.Xna.Framework.Color result = new Microsoft.Xna.Framework.Color(c.R, c.G, c.B);
            return result;
        }

        /// <summary>
        /// Copies the XNA channels into a WPF color so that its ToString gives "#AARRGGBB"; for
        /// example, opaque red gives "#FFFF0000".
        /// </summary>
        public static string ConvertXNAColorToString(Microsoft.Xna.Framework.Color color)
        {
            System.Windows.Media.Color clr = new System.Windows.Media.Color { A = color.A, B = color.B, G = color.G, R = color.R };
            return clr.ToString();
        }

        /// <summary>
        /// Text form of the phase color, chosen with the same response-based palette as
        /// GetXNAcolorFromSpringPhaseEnum.
        /// </summary>
        public static string GetXNAColorNameFromSpringPhaseEnum(UtilityLibrary.Tipi.PhaseEnum s, ResponseTypeEnum ResponseType)
        {
            return ConvertXNAColorToString(GetXNAcolorFromSpringPhaseEnum(s, ResponseType));
        }

        /// <summary>
        /// Formats value with Nd decimals and falls back to scientific notation when that text
        /// would read as zero or run too long. A non-negative Nd gives exactly Nd decimals; a
        /// negative Nd gives up to -Nd optional decimals. Ns is the length limit for the
        /// fixed-point form.
        /// </summary>
        public static string GetStringFromNumber(float value, int Nd, int Ns = 6)
        {
            string s = "0.";
            string Result;
            // A negative Nd builds "#" placeholders, which drop trailing zeros. For example, Nd -3
            // gives "0.###", so 2.5 prints as "2.5" and not "2.500".
            if (Nd < 0)
            {
                for (int i = 0; i < -Nd; i++)
                {
                    s += "#";
                }
            }
            else
            {
                for (int i = 0; i < Nd; i++)
                {
                    s += "0";
                }
            }

            // Invariant culture always gives a dot as the decimal separator, whatever the user's
            // locale.
            Result = value.ToString(s, System.Globalization.CultureInfo.InvariantCulture);
            // The text is parsed back to check whether rounding erased the value. With Nd 2,
            // 0.0001 gives "0.00", which reads as zero, so it switches to "1E-4". 12345.678 gives
            // "12345.68", eight characters, more than Ns 6, so it becomes "1.235E4". 3.14159 gives
            // "3.14" and is kept.
            if (Convert.ToDecimal(Result) == 0 || Result.Length > Ns)
            {
                Result = value.ToString("0.###E0", System.Globalization.CultureInfo.InvariantCulture);
            }

            return Result;
        }

        /// <summary>
        /// Same captions as ConvertLoadDistributionToString, but unknown values give "***" instead
        /// of an empty string.
        /// </summary>
        public static string GetTypeLoadDistribution(TypeOfLoadDistribution TypeLoadDistribution)
        {
            switch (TypeLoadDistribution)
            {
                case TypeOfLoadDistribution.Force:
                    return "Force";
                case TypeOfLoadDistribution.Modal:
                    return "Modal";
                default:
                    return "***";
            }
        }

        /// <summary>
        /// Only QuadDiagonal and QuadDiagonalPhase get the merged labels. The sliding-interface
        /// responses, which share the merged color palette, are labelled here with the signed
        /// texts.
        /// </summary>
        public static string GetSpringPhaseEnumToString(PhaseEnum s, ResponseTypeEnum ResponseType)
        {
            if (ResponseType == ResponseTypeEnum.QuadDiagonal || ResponseType == ResponseTypeEnum.QuadDiagonalPhase)
            {
                return GetSpringPhaseEnumQuadDiagToString(s);
            }

            return GetSpringPhaseEnumOthersToString(s);
        }

        /// <summary>
        /// Merged labels: the tensile and compressive variants of each phase collapse to one word,
        /// and unlisted phases read "unknown".
        /// </summary>
        private static string GetSpringPhaseEnumQuadDiagToString(PhaseEnum s)
        {
            string result = "unknown";
            switch (s)
            {
                case PhaseEnum.Elastic:
                    result = "Elastic";
                    break;
                case PhaseEnum.Plastic_t:
                case PhaseEnum.Plastic_c:
                    result = "Plastic";
                    break;
                case PhaseEnum.Unload_t:
                case PhaseEnum.Unload_c:
                    result = "Unload";
                    break;
                case PhaseEnum.Reload_t:
                case PhaseEnum.Reload_c:
                    result = "Reload";
                    break;
                case PhaseEnum.Rupture:
                case PhaseEnum.RuptureTraz:
                case PhaseEnum.RuptureComp:
                    result = "Rupture";
                    break;
                case PhaseEnum.Slip:
                    result = "Slip";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Signed labels. Both unload phases read "Unload/Reload", and the reload phases have
        /// labels of their own. Unlisted phases read "unknown".
        /// </summary>
        private static string GetSpringPhaseEnumOthersToString(PhaseEnum s)
        {
            string result = "unknown";
            switch (s)
            {
                case PhaseEnum.Elastic:
                    result = "Elastic";
                    break;
                case PhaseEnum.Plastic_t:
                    result = "Plastic tensile";
                    break;
                case PhaseEnum.Plastic_c:
                    result = "Plastic compressive";
                    break;
                case PhaseEnum.Unload_t:
                    result = "Unload/Reload tensile";
                    break;
                case PhaseEnum.Unload_c:
                    result = "Unload/Reload compressive";
                    break;
                case PhaseEnum.Reload_t:
                    result = "Reload tensile";
                    break;
                case PhaseEnum.Reload_c:
                    result = "Reload compressive";
                    break;
                case PhaseEnum.Rupture:
                    result = "Rupture";
                    break;
                case PhaseEnum.RuptureTraz:
                    result = "Rupture tensile";
                    break;
                case PhaseEnum.RuptureComp:
                    result = "Rupture compressive";
                    break;
                case PhaseEnum.Slip:
                    result = "Slip";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gives the Italian axis or legend label for a response type. It starts from the enum
        /// name, so any member without a case below is shown by its raw name. Several members share
        /// a label, for example every displacement map reads "spostamenti".
        /// </summary>
        public static string getLabelResponse(ResponseTypeEnum r)
        {
            string result = r.ToString();
            switch (r)
            {
                case ResponseTypeEnum.None:
                    result = "indeformata";
                    break;
                case ResponseTypeEnum.Displacements:
                case ResponseTypeEnum.FrameDisplX:
                case ResponseTypeEnum.FrameDisplY:
                case ResponseTypeEnum.FrameDisplZ:
                case ResponseTypeEnum.FrameDispl:
                case ResponseTypeEnum.MapDisplacementsX:
                case ResponseTypeEnum.MapDisplacementsY:
                case ResponseTypeEnum.MapDisplacementsZ:
                case ResponseTypeEnum.MapDisplacementsAbsolute:
                    result = "spostamenti";
                    break;
                case ResponseTypeEnum.FrameRotationsX:
                case ResponseTypeEnum.FrameRotationsY:
                case ResponseTypeEnum.FrameRotationsZ:
                    result = "rotazioni";
                    break;
                case ResponseTypeEnum.FrameAxialStrain:
                    result = "defomrazione assiale";
                    break;
                case ResponseTypeEnum.FrameCurvaturesY:
                    result = "curvatura Y";
                    break;
                case ResponseTypeEnum.FrameCurvaturesZ:
                    result = "curvatura Z";
                    break;
                case ResponseTypeEnum.FrameCurvaturesT:
                    result = "curvatura torsionale";
                    break;
                case ResponseTypeEnum.FrameCurvatures:
                    result = "curvatura risultante";
                    break;
                case ResponseTypeEnum.FrameAxialForces:
                    result = "sforzo normale";
                    break;
                case ResponseTypeEnum.FrameShearYForces:
                    result = "taglio Y locale";
                    break;
                case ResponseTypeEnum.FrameShearZForces:
                    result = "taglio Z locale";
                    break;
                case ResponseTypeEnum.FrameShearForces:
                    result = "taglio risultante";
                    break;
                case ResponseTypeEnum.FrameMy:
                    result = "momento My";
                    break;
                case ResponseTypeEnum.FrameMz:
                    result = "momento Mz";
                    break;
                case ResponseTypeEnum.FrameM:
                    result = "momento risultante";
                    break;
                case ResponseTypeEnum.FrameMt:
                    result = "momento torcente Mx";
                    break;
                case ResponseTypeEnum.FrameBetaX:
                    result = "parametro BetaX";
                    break;
                case ResponseTypeEnum.FrameBetaY:
                    result = "parametro BetaY";
                    break;
                case ResponseTypeEnum.FrameBetaZ:
                    result = "parametro BetaZ";
                    break;
                case ResponseTypeEnum.FrameBetaT:
                    result = "parametro BetaT";
                    break;
                case ResponseTypeEnum.FrameFiberStrain:
                    result = "deformazione";
                    break;
                case ResponseTypeEnum.FrameFiberStress:
                    result = "tensione";
                    break;
                case ResponseTypeEnum.QuadDiagonal:
                    result = "forza nei links diagonali";
                    break;
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal2:
                    result = "tensione link trasversali";
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    result = "tensione link scorrimento";
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    result = "tensione link scorrimento FP";
                    break;
                case ResponseTypeEnum.InterfaceTorsional:
                    result = "tensione link torsionali";
                    break;
                case ResponseTypeEnum.QuadDiagonalPhase:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                case ResponseTypeEnum.InterfaceSlidPhase:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                case ResponseTypeEnum.InterfaceTorsionalPhase:
                    result = "fase";
                    break;
                case ResponseTypeEnum.ThrustResponse:
                    result = "spinta";
                    break;
                case ResponseTypeEnum.TrussStress:
                    result = "tensioni";
                    break;
                case ResponseTypeEnum.TrussStrain:
                    result = "deformazioni";
                    break;
                case ResponseTypeEnum.TrussForce:
                    result = "forze";
                    break;
                case ResponseTypeEnum.TrussDispl:
                    result = "spostamenti";
                    break;

                case ResponseTypeEnum.MapLocalStressDirY:
                    result = "tensioni in direzione Y locale";
                    break;
                case ResponseTypeEnum.MapLocalStressDirX:
                    result = "tensioni in direzione X locale";
                    break;
                case ResponseTypeEnum.MapGlobalStressDirX:
                    result = "tensioni in direzione X";
                    break;
                case ResponseTypeEnum.MapGlobalStressDirY:
                    result = "tensioni in direzione Y";
                    break;
                case ResponseTypeEnum.MapGlobalStressDirZ:
                    result = "tensioni in direzione Z";
                    break;
                case ResponseTypeEnum.VonMisesStress:
                    result = "tensioni ideale Von Mises";
                    break;
                case ResponseTypeEnum.MapMainCompressiveStress:
                    result = "tensioni di compressione principali";
                    break;
                case ResponseTypeEnum.MapMainTensileStress:
                    result = "tensioni di trazione principali";
                    break;
                case ResponseTypeEnum.MapGlobalStressDirXY:
                    result = "tensioni in direzione XY";
                    break;
                case ResponseTypeEnum.MapGlobalStressDirXZ:
                    result = "tensioni in direzione XZ";
                    break;
                case ResponseTypeEnum.MapGlobalStressDirYZ:
                    result = "tensioni in direzione YZ";
                    break;
                case ResponseTypeEnum.MapLocalStrainDirY:
                    result = "deformazioni plastiche in direzione y locale";
                    break;
                case ResponseTypeEnum.MapLocalStrainDirX:
                    result = "deformazioni plastiche in direzione x locale";
                    break;
                case ResponseTypeEnum.MapPlasticStrain:
                    result = "deformazioni plastiche";
                    break;
                case ResponseTypeEnum.MapLocalPlasticStrainDirY:
                    result = "deformazioni plastiche in direzione y locale";
                    break;
                case ResponseTypeEnum.MapLocalPlasticStrainDirX:
                    result = "deformazioni plastiche in direzione x locale";
                    break;
                case ResponseTypeEnum.MapLocalRatioPlasticStrainDirY:
                    result = "deformazioni plastiche in direzione y locale";
                    break;
                case ResponseTypeEnum.MapLocalRatioPlasticStrainDirX:
                    result = "deformazioni plastiche in direzione x locale";
                    break;
                case ResponseTypeEnum.MapRatioPlasticStrain:
                    result = "deformazioni plastiche";
                    break;

            }

            return result;
        }

        /// <summary>
        /// With report set, it returns only the plane name, and each 3D view collapses onto its
        /// plane, so View3D_XY and XY both give "XY". Without it, the labels keep the 3D
        /// distinction. Unknown values give the 3D label in both forms.
        /// </summary>
        public static string getLabelView(ViewDirectionEnum ViewDirection, bool report = false)
        {
            if (report)
            {
                switch (ViewDirection)
                {
                    case ViewDirectionEnum.View3D:
                        return "3D";
                    case ViewDirectionEnum.View3D_XY:
                        return "XY";
                    case ViewDirectionEnum.View3D_XZ:
                        return "XZ";
                    case ViewDirectionEnum.View3D_YZ:
                        return "YZ";
                    case ViewDirectionEnum.XY:
                        return "XY";
                    case ViewDirectionEnum.XZ:
                        return "XZ";
                    case ViewDirectionEnum.YZ:
                        return "YZ";
                    default:
                        return "3D";
                }
            }

            switch (ViewDirection)
            {
                case ViewDirectionEnum.View3D:
                    return "3D View";
                case ViewDirectionEnum.View3D_XY:
                    return "3D View - XY";
                case ViewDirectionEnum.View3D_XZ:
                    return "3D View - XZ";
                case ViewDirectionEnum.View3D_YZ:
                    return "3D View - YZ";
                case ViewDirectionEnum.XY:
                    return "XY View";
                case ViewDirectionEnum.XZ:
                    return "XZ View";
                case ViewDirectionEnum.YZ:
                    return "YZ View";
                default:
                    return "3D View";
            }

        }

        /// <summary>
        /// Formats a vector as "{x; y; z}". A non-negative decimali uses fixed-point "F"
        /// formatting, so decimali 2 and (1, 2.5, 3) give "{1.00; 2.50; 3.00}". A negative value
        /// uses default float formatting. Both paths follow the current culture's decimal
        /// separator.
        /// </summary>
        public static string Vector3ToString(Vector3 v, int decimali = 2)
        {
            if (decimali >= 0)
            {
                string cpf = "F" + decimali.ToString();

                return "{" + v.X.ToString(cpf) + "; " + v.Y.ToString(cpf) + "; " + v.Z.ToString(cpf) + "}";
            }
            else
            {
                return "{" + v.X.ToString() + "; " + v.Y.ToString() + "; " + v.Z.ToString() + "}";
            }
        }

        public static string GetReportSheetName(ReportTableEnum ReportTable)
        {
            // The sheet name starts as the enum member name, which the cases with only a break,
            // and the default, leave unchanged; for example Node gives "Node".
            string result = ReportTable.ToString();

            switch (ReportTable)
            {
                case ReportTableEnum.Node:
                    break;
                case ReportTableEnum.Quad:
                    break;
                case ReportTableEnum.Vertex:
                    break;
                case ReportTableEnum.Solid:
                    break;
                case ReportTableEnum.Fiber:
                    break;
                case ReportTableEnum.Truss:
                    break;
                case ReportTableEnum.Frame:
                    break;
                case ReportTableEnum.Slab:
                    break;
                case ReportTableEnum.LineRestraint:
                    break;
                case ReportTableEnum.PointRestraint:
                    break;
                case ReportTableEnum.ElasticMaterials:
                    break;
                case ReportTableEnum.LoadElement:
                    result = "Loads applied";
                    break;
                case ReportTableEnum.MasonryMaterials:
                    result = "Masonry materials";
                    break;
                case ReportTableEnum.SteelMaterials:
                    result = "Steel materials";
                    break;
                case ReportTableEnum.FiberMaterials:
                    result = "Fiber materials";
                    break;
                case ReportTableEnum.AreaLoad:
                    result = "Area load";
                    break;
                case ReportTableEnum.LineLoad:
                    result = "Line load";
                    break;
                case ReportTableEnum.PointLoad:
                    result = "Point load";
                    break;
                case ReportTableEnum.VaultLoad:
                    result = "Vault load";
                    break;
                case ReportTableEnum.AnalysesDefinition:
                    result = "Analyses definition";
                    break;
                case ReportTableEnum.SolverParameters:
                    result = "Solver parameters";
                    break;
                case ReportTableEnum.ModelPoints:
                    result = "Model points";
                    break;
                case ReportTableEnum.PushOver:
                    result = "Push over curves data";
                    break;
                case ReportTableEnum.QuadGdispl:
                    result = "Quad G Displacement";
                    break;
                case ReportTableEnum.QuadNodeDispl:
                    result = "Quad Node Displacement";
                    break;
                case ReportTableEnum.QuadStressEdges:
                    result = "Quad Stress On Edges ";
                    break;
                case ReportTableEnum.QuadShear:
                    result = "Quad Shear Response";
                    break;
                case ReportTableEnum.QuadColorMapMainCompression:
                    result = "Quad Main Compressive Stress";
                    break;
                case ReportTableEnum.VertexColorMapMainCompression:
                    result = "Vertex Main Compressive Stress";
                    break;
                case ReportTableEnum.VertexGdispl:
                    result = "Vertex G Displacement";
                    break;
                case ReportTableEnum.VertexNodeDispl:
                    result = "Vertex Node Displacement";
                    break;
                case ReportTableEnum.VertexStressEdges:
                    result = "Vertex Stress On Edges ";
                    break;
                case ReportTableEnum.TrussResponse:
                    result = "Truss Response";
                    break;
                case ReportTableEnum.GeneralReport:
                    result = "General Report";
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps false to 0 and true to 1.
        /// </summary>
        public static int ConvertBoolToInt(bool b)
        {
            return b == false ? 0 : 1;
        }

        /// <summary>
        /// Matches the text exactly and case-sensitively against the two known labels. Any other
        /// text, including null, gives FormaSezione.None.
        /// </summary>
        public static FormaSezione ConvertStringToFormaSezioneEnum(string val)
        {
            FormaSezione result = FormaSezione.None;

            switch (val)
            {
                case "T rovescia":
                    result = FormaSezione.Trovescia;
                    break;
                case "Rectangular":
                    result = FormaSezione.Rettangolare;
                    break;
            }


            return result;
        }

        /// <summary>
        /// Get datatable from a sorted list
        /// </summary>
        public static DataTable GetDataTableFromSortedList(Type ClassType, List<object> list)
        {
            // Builds one column per public property of ClassType, named after the property and
            // typed with its type. Rows are then filled by index, so column i always matches
            // Props[i]. Each list item must expose these properties, otherwise GetValue throws.
            PropertyInfo[] Props = ClassType.GetProperties();
            DataTable table = new DataTable();

            foreach (PropertyInfo p in Props)
            {

                // The attribute lookup expects every public property to carry a
                // DisplayNameAttribute. If one has none, FirstOrDefault yields null and the
                // ToString call throws.
                var displayName = p.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false)
                .FirstOrDefault().ToString();
                DataColumn dataColumn = new DataColumn(p.Name, p.PropertyType);
                table.Columns.Add(dataColumn);
            }

            foreach (object t in list)
            {
                DataRow dataRow = table.NewRow();
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    dataRow[i] = Props[i].GetValue(t, null);
                }
                table.Rows.Add(dataRow);
            }

            return table;

        }

        /// <summary>
        /// Boxes the int and unboxes it as T. The runtime allows this only when T is an enum whose
        /// underlying type is int, and it throws InvalidCastException otherwise. Numbers with no
        /// named member are still returned as that enum.
        /// </summary>
        public static T ConvertToEnum<T>(int i) where T : struct, IConvertible
        {
            return (T)(object)i;
        }

        /// <summary>
        /// Calls ConvertToEnum for a type known only at run time. value must be a boxed int.
        /// Exceptions thrown inside reach the caller wrapped in TargetInvocationException.
        /// </summary>
        public static object CallConvertToEnum(Type typeArg, object value)
        {
            return typeof(CustomConverter)
                .GetMethod("ConvertToEnum")
                .MakeGenericMethod(typeArg)
                .Invoke(null, new[] { value });
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively, also accepts numeric text, and throws
        /// ArgumentException for an unknown name.
        /// </summary>
        public static T StringToEnum<T>(this string name)
        {
            return (T)Enum.Parse(typeof(T), name);
        }

        /// <summary>
        /// Reflection bridge to StringToEnum for a run-time type; value must be a string.
        /// </summary>
        public static object CallStringToEnum(Type typeArg, object value)
        {
            return typeof(CustomConverter)
                .GetMethod("StringToEnum")
                .MakeGenericMethod(typeArg)
                .Invoke(null, new[] { value });
        }

        /// <summary>
        /// Converts value to T with Convert.ChangeType, with special handling for nullable targets.
        /// A failure does not reach the caller: it is logged and default(T) is returned. So
        /// "abc".ConvertTo&lt;int&gt;() gives 0 and cannot be told apart from a real 0.
        /// </summary>
        public static T ConvertTo<T>(this object value)
        {
            Type type = typeof(T);
            T result;
            try
            {
                // ChangeType cannot target Nullable<T> itself, so the conversion goes to the
                // underlying type and the result is boxed back through the cast to T.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    // A null source for a nullable target returns null directly, with no
                    // conversion attempt and nothing logged.
                    if (value == null)
                    {
                        return default(T);
                    }

                    var underlyingType = type.GetGenericArguments()[0];
                    // For example, the string "12" with T = int? converts to int 12, and the cast
                    // yields a nullable holding 12.
                    result = (T)Convert.ChangeType(value, underlyingType);
                }
                else
                {
                    // Convert.ChangeType needs the source to implement IConvertible, except when
                    // it is already of the target type. Strings are parsed with the current
                    // culture.
                    result = (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch (Exception e)
            {
                // The log entry records the requested target type, so a failed conversion can be
                // traced to its type.
                Logger.Log(e, "TIPO T=" + type.FullName, DebugLevel.E);
                result = default(T);
            }
            return result;
        }

        /// <summary>
        /// Reflection bridge to ConvertTo for a target type known only at run time; it has the same
        /// log-and-default behaviour on failure.
        /// </summary>
        public static object CallConvertTo(Type typeArg, object value)
        {

            return typeof(CustomConverter)
                .GetMethod("ConvertTo")
                .MakeGenericMethod(typeArg)
                .Invoke(null, new[] { value });
        }

        /// <summary>
        /// Measures text with WPF layout for the given font family name and size, using the current
        /// culture and left-to-right flow. The brush only satisfies the constructor and does not
        /// affect the size.
        /// </summary>
        public static SizeF MeasureString(string text, double fontSize, string typeFace)
        {

            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight, new Typeface(typeFace), fontSize, System.Windows.Media.Brushes.Black);

            // Width and height are WPF device-independent units, narrowed to float.
            // FormattedText.Width leaves out trailing whitespace.
            return new SizeF((float)formattedText.Width, (float)formattedText.Height);

        }
    }
}
