/*
 * Computes interface results for display and summaries. GetForces sums interface forces or moments
 * from the database for each saved step. The other methods turn one interface's springs into
 * scalar map values, stress or strain tensors, deformed corner positions and coloured spring
 * areas. GetValueMap and AddTensorMap read the response type from ModelDrawer, while GetTensorMap
 * takes it as an argument. Corners are moved into the interface ReferenceSystem, displaced there
 * by rigid-body motion read from Status.U, and returned to global coordinates. AddTensorMap takes
 * its matrix by ref, so calls for several interfaces can add into the same matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using static DBManagement.DatabaseBase;
using static ModelManagement.ModelDrawer;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.Geometry;
using System.Drawing;
using static UtilityLibrary.DefaultValues;
using System.Windows.Forms;
using static UtilityLibrary.CustomConverter;
using MatrixManager;
using static DBManagement.DatabaseManager;
using Objects.Analyses;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace Objects
{
    public partial class Interface : ComputationalElement
    {
        /// <summary>
        /// Returns one number per saved step, from 0 to TotalSteps, built from the InterfaceState
        /// rows stored for each element under this analysis and combination. When G is given, each
        /// state contributes its moment about G; otherwise it contributes its global force. If
        /// coeff sums to zero, the vectors for each step are summed and their length is returned.
        /// Otherwise each contribution is projected as X*coeff[0]+Y*coeff[1]+Z*coeff[2] and the
        /// projections are summed. An empty element list leaves values null.
        /// </summary>
        public static void GetForces(Collections coll, List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps, Vector3? G, Double[] coeff, out Double[] values)
        {
            values = null;
            if (elements.Count == 0) return;
            // Any coeff whose entries sum to zero, including all zeros or (1, -1, 0), takes the
            // vector-magnitude path.
            Boolean InsertAsStrains = coeff.Sum() == 0d;
            Int32 TotSteps = TotalSteps;
            Vector3 temp;
            Vector3[] StrainTensors = null;
            values = new Double[TotSteps + 1];
            if (InsertAsStrains)
            {
                StrainTensors = new Vector3[TotSteps + 1];
                for (Int32 i = 0; i < TotSteps + 1; i++)
                    StrainTensors[i] = new Vector3();
            }
            foreach (Element element in elements)
            {
                // States are read from the database by analysis key, combination and element key.
                foreach (InterfaceState stat in database.GetByParent<InterfaceState>(Tables.InterfaceStates, AnalysisKey, Combination, element.Key))
                {
                    // States saved beyond TotSteps are skipped, which keeps the step index inside
                    // the arrays of length TotSteps+1.
                    if (stat.StepId(an.StepSave) <= TotSteps)
                    {
                        // The interface is looked up by the state's parent key to get its
                        // ReferenceSystem and its GetG point.
                        Interface Int = coll.Interfaces.Get(stat.ParentKey);
                        if (G.HasValue)
                        {
                            temp = Int.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(stat.Forces);
                            // Moment about G is the lever arm from G to the interface point
                            // crossed with the global force, e.g. lever (0,0,1) with force (1,0,0)
                            // gives (0,1,0); the rotated bending moments are then added.
                            temp = Vector3.Cross(Int.GetG() - G.Value, temp);
                            temp += Int.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(stat.BendingMoments);
                        }
                        else
                        {
                            temp = Int.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(stat.Forces);
                        }
                        if (InsertAsStrains)
                            StrainTensors[stat.StepId(an.StepSave)] += temp;
                        else
                            values[stat.StepId(an.StepSave)] += temp.X * coeff[0] + temp.Y * coeff[1] + temp.Z * coeff[2];
                    }
                }
            }
            // In the magnitude path each step's vector sum is reduced to its length, so the value
            // is never negative, e.g. (3,4,0) gives 5.
            if (InsertAsStrains)
                for (Int32 i = 0; i < (TotSteps + 1); i++)
                    values[i] = StrainTensors[i].Length();
        }
        /// <summary>
        /// Draws the VInt3D quad twice with opposite vertex order, so it shows from either side. It
        /// then draws two closed black outlines at twice the bold thickness, shifted by plus and
        /// minus 0.2 times ReferenceSystemE2.
        /// </summary>
        public override void Draw(GraphicsDevice device, XNALibrary.UIDeviceControl.Camera Camera, Color Colore, Single Alpha)
        {
            Vector3[] temp = VInt3D;
            Vector3 ReferenceSystemTest = this.ReferenceSystemE2 * 0.2f;
            Patch.Draw(temp[3], temp[2], temp[1], temp[0],
                                        Colore, Alpha);
            Patch.Draw(temp[0], temp[1], temp[2], temp[3],
                                       Colore, Alpha);
            Polyline.Draw(true, Color.Black, 2f * ModelManagement.ModelDrawer.ThicknessBold(), 
                        temp[0] + ReferenceSystemTest,
                        temp[1] + ReferenceSystemTest,
                        temp[2] + ReferenceSystemTest,
                        temp[3] + ReferenceSystemTest);
            Polyline.Draw(true, Color.Black, 2f * ModelManagement.ModelDrawer.ThicknessBold(),
                        temp[0] - ReferenceSystemTest,
                        temp[1] - ReferenceSystemTest,
                        temp[2] - ReferenceSystemTest,
                        temp[3] - ReferenceSystemTest);
            temp = null;
        }
        /// <summary>
        /// Reads one colour-map scalar from spring s according to ModelDrawer.ResponseType: stress,
        /// total strain, plastic strain or GetUpOverUr. Plastic and up-over-ur values below zero
        /// are clamped to 0, and any response type not listed returns 0.
        /// </summary>
        public Single GetValueMap(Spring s)
        {
            Single ret = 0;
            switch (ModelManagement.ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.Tau_i:
                case ResponseTypeEnum.Sigma_i:
                    ret = Convert.ToSingle(s.GetStress());
                    break;
                case ResponseTypeEnum.Epsilon_i:
                case ResponseTypeEnum.Chi_i:
                    ret = Convert.ToSingle(s.GetStrain());
                    break;
                case ResponseTypeEnum.dEps_i:
                case ResponseTypeEnum.dGam_i:
                case ResponseTypeEnum.dChi_i:
                    ret = Convert.ToSingle(s.GetStrainPlastic());
                    if (ret < 0) ret = 0;
                    break;
                case ResponseTypeEnum.UpOverUr_i:
                case ResponseTypeEnum.WUpOverW_i:
                case ResponseTypeEnum.UinvOverR_i:
                    ret = Convert.ToSingle(s.GetUpOverUr());
                    if (ret < 0) ret = 0;
                    break;
            }
            return ret;

        }
        /// <summary>
        /// Builds a symmetric matrix in the interface axes from three springs. Trasv fills the
        /// normal term M22, Slid fills the shear pair M12/M21, and SlidOut times sgnTau fills the
        /// pair M23/M32. M44 is set to 1 and the other terms stay 0, so an unlisted ResponseType
        /// returns just that matrix.
        /// </summary>
        public Matrix GetTensorMap(Collections collections, Spring Trasv, Spring Slid, Spring SlidOut, Single sgnTau, ResponseTypeEnum ResponseType)
        {
            Interface SpringSet = this;
            Matrix ret = new Matrix();
            Boolean Toso = false;
            Element SeismicAssociatedElement = collections.TryGetElement(SpringSet.ParentElementKey1, SpringSet.ParentTypeElement1);
            // Toso is set when parent element 1 is a Restraint whose material key is among the
            // templates. The normal term is then forced non-positive, e.g. 3 becomes -3 and -3
            // stays -3.
            if (SeismicAssociatedElement is Restraint && collections.Templates.ContainsKey(SeismicAssociatedElement.GetMaterialKey())) Toso = true;
            ret.M44 = 1f;
            switch (ResponseType)
            {
                case ResponseTypeEnum.Tau_i:
                case ResponseTypeEnum.Sigma_i:
                case ResponseTypeEnum.SigmaSigma_i:
                case ResponseTypeEnum.VonMises_i:
                case ResponseTypeEnum.Tresca_i:
                case ResponseTypeEnum.VonMisesDivFd_i:
                case ResponseTypeEnum.VonMisesDivFy_i:
                case ResponseTypeEnum.TrescaDivFd_i:
                case ResponseTypeEnum.TrescaDivFy_i:
                case ResponseTypeEnum.VonMisesDivSgu_i:
                case ResponseTypeEnum.SigmaMOD_i:
                    ret.M22 = Convert.ToSingle(Trasv.GetStress());
                    if (Toso) ret.M22 = -System.Math.Abs(ret.M22);
                    ret.M12 = Convert.ToSingle(Slid.GetStress());
                    ret.M23 = Convert.ToSingle(SlidOut.GetStress()) * sgnTau;
                    ret.M21 = ret.M12;
                    ret.M32 = ret.M23;
                    break;
                case ResponseTypeEnum.Epsilon_i:
                case ResponseTypeEnum.Chi_i:
                    ret.M22 = Convert.ToSingle(Trasv.GetStrain());
                    if (Toso) ret.M22 = -System.Math.Abs(ret.M22);
                    ret.M12 = Convert.ToSingle(Slid.GetStrain());
                    ret.M23 = Convert.ToSingle(SlidOut.GetStrain()) * sgnTau;
                    ret.M21 = ret.M12;
                    ret.M32 = ret.M23;
                    break;
                case ResponseTypeEnum.dEps_i:
                case ResponseTypeEnum.dGam_i:
                case ResponseTypeEnum.dChi_i:
                case ResponseTypeEnum.UpOverUr_i:
                case ResponseTypeEnum.WUpOverW_i:
                case ResponseTypeEnum.UinvOverR_i:
                    // The plastic branch applies neither Toso nor sgnTau.
                    ret.M22 = Convert.ToSingle(Trasv.GetStrainPlastic());
                    ret.M12 = Convert.ToSingle(Slid.GetStrainPlastic());
                    ret.M23 = Convert.ToSingle(SlidOut.GetStrainPlastic());
                    ret.M21 = ret.M12;
                    ret.M32 = ret.M23;
                    break;
            }
            return ret;

        }
        /// <summary>
        /// Forwards to the static ComputationalElement.DotAbs, which weights the normal stress in
        /// AddTensorMap.
        /// </summary>
        private Single DotAbs(Vector3 e1, Vector3 e2)
        {
            return ComputationalElement.DotAbs(e1, e2);
        }
        /// <summary>
        /// Adds this interface's result into ret, expressed in target axes Rj, with Ri as the
        /// interface axes. The caller owns ret and must initialise it. The stress branch adds to
        /// the diagonal and to M13/M31, so calls over several interfaces build a sum. The strain
        /// and plastic branches overwrite M33 and M23/M32, so only the last call's values remain
        /// there. Unlisted response types leave ret untouched.
        /// </summary>
        public void AddTensorMap(Collections collections, Spring Trasv, Spring Slid, Spring SlidOut, Single sgnTau, ref Matrix ret, ReferenceSystem Rj)
        {
            Interface SpringSet = this;
            Boolean Toso = false;
            ReferenceSystem Ri;
            Element SeismicAssociatedElement = collections.TryGetElement(SpringSet.ParentElementKey1, SpringSet.ParentTypeElement1);
            if (SeismicAssociatedElement is Restraint && collections.Templates.ContainsKey(SeismicAssociatedElement.GetMaterialKey())) Toso = true;
            Ri = SpringSet.ReferenceSystem;
            switch (ModelManagement.ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.Tau_i:
                case ResponseTypeEnum.Sigma_i:
                case ResponseTypeEnum.SigmaSigma_i:
                case ResponseTypeEnum.VonMises_i:
                case ResponseTypeEnum.Tresca_i:
                case ResponseTypeEnum.VonMisesDivFd_i:
                case ResponseTypeEnum.VonMisesDivFy_i:
                case ResponseTypeEnum.TrescaDivFd_i:
                case ResponseTypeEnum.TrescaDivFy_i:
                case ResponseTypeEnum.VonMisesDivSgu_i:
                case ResponseTypeEnum.SigmaMOD_i:
                    {
                        Single sigma = Convert.ToSingle(Trasv.GetStress());
                        if (Toso) sigma = -System.Math.Abs(sigma);
                        // The normal stress along Ri.e2 is split over the three diagonal terms,
                        // weighted by the DotAbs of Ri.e2 with each Rj axis.
                        ret.M11 += sigma * DotAbs(Ri.e2, Rj.e1);
                        ret.M22 += sigma * DotAbs(Ri.e2, Rj.e2);
                        ret.M33 += sigma * DotAbs(Ri.e2, Rj.e3);

                        // Unlike GetTensorMap, both shear components here are multiplied by
                        // sgnTau.
                        Single tau = Convert.ToSingle(Slid.GetStress()) * sgnTau;
                        Single tauOut = Convert.ToSingle(SlidOut.GetStress()) * sgnTau;

                        // M13 is accumulated like the diagonal terms, so successive calls sum the
                        // shear of every interface.
                        ret.M13 += tau * Vector3.Dot(Ri.e1, Rj.e1) + tauOut * Vector3.Dot(Ri.e3, Rj.e1) + tau * Vector3.Dot(Ri.e1, Rj.e3) + tauOut * Vector3.Dot(Ri.e3, Rj.e3);
                        ret.M31 = ret.M13;
                    }
                    break;
                case ResponseTypeEnum.Epsilon_i:
                case ResponseTypeEnum.Chi_i:
                    ret.M33 = Convert.ToSingle(Trasv.GetStrain());
                    if (Toso) ret.M33 = -System.Math.Abs(ret.M33);
                    ret.M23 = Convert.ToSingle(Slid.GetStrain()) * sgnTau;
                    ret.M32 = ret.M23;
                    break;
                case ResponseTypeEnum.dEps_i:
                case ResponseTypeEnum.dGam_i:
                case ResponseTypeEnum.dChi_i:
                case ResponseTypeEnum.UpOverUr_i:
                case ResponseTypeEnum.WUpOverW_i:
                case ResponseTypeEnum.UinvOverR_i:

                    ret.M33 = Convert.ToSingle(Trasv.GetStrainPlastic());
                    ret.M23 = Convert.ToSingle(Slid.GetStrainPlastic());
                    ret.M32 = ret.M23;
                    break;
            }

        }
        /// <summary>
        /// Returns the four corners of spring p's area in global coordinates. The 2D intrinsic
        /// area, always taken for the Tau response, is placed in the local plane as (x, 0, z) and
        /// then converted to global.
        /// </summary>
        public Vector3[] GetSpringCoordinate(Int32 p)
        {
            Interface SpringSet = this;
            Vector2[] Area = GetAreaTrasvSpringIntrinsicCoordinates(p, ResponseTypeEnum.Tau);
            Vector2 areaCorner;
            Vector3[] Vertici = new Vector3[4];

            for (Int32 j = 0; j < 4; j++)
            {
                areaCorner = GetAreaTrasvSpringCoordinate(j, Area);
                Vertici[j] = new Vector3(areaCorner.X, 0, areaCorner.Y);
                Vertici[j] = SpringSet.ReferenceSystem.GetVector3InGlobalReferenceSystem(Vertici[j]);
            }
            return Vertici;
        }

        /// <summary>
        /// Splits entries 0 to 11 of Status.U into translations of the i and j ends and a rotation,
        /// for both the top and bottom faces. The x translation is U[7] (top) or U[6] (bottom). The
        /// rotation about x is U[5] or U[4]; the other two components are end differences over
        /// Length, e.g. U[10]=0.3, U[11]=0.1, Length=2 gives 0.1. The bottom z rotation uses
        /// U[1]-U[0], while the top uses U[2]-U[3]. With no Status, all six vectors are zero.
        /// </summary>
        public void GetDisplacementVectors(out Vector3 Ui_top, out Vector3 Uj_top, out Vector3 omega_top, out Vector3 Ui_bot, out Vector3 Uj_bot, out Vector3 omega_bot)
        {
            Interface SpringSet = this;
            if (SpringSet.Status == null)
            {
                Ui_top = Uj_top = omega_top = Ui_bot = Uj_bot = omega_bot = Vector3.Zero;
                return;
            }
            Ui_top = new Vector3((Single)SpringSet.Status.U[7], (Single)SpringSet.Status.U[3], (Single)SpringSet.Status.U[10]);
            Uj_top = new Vector3((Single)SpringSet.Status.U[7], (Single)SpringSet.Status.U[2], (Single)SpringSet.Status.U[11]);
            omega_top = new Vector3((Single)SpringSet.Status.U[5], (Single)((SpringSet.Status.U[10] - SpringSet.Status.U[11]) / SpringSet.Length), (Single)((SpringSet.Status.U[2] - SpringSet.Status.U[3]) / SpringSet.Length));
            Ui_bot = new Vector3((Single)SpringSet.Status.U[6], (Single)SpringSet.Status.U[0], (Single)SpringSet.Status.U[8]);
            Uj_bot = new Vector3((Single)SpringSet.Status.U[6], (Single)SpringSet.Status.U[1], (Single)SpringSet.Status.U[9]);
            omega_bot = new Vector3((Single)SpringSet.Status.U[4], (Single)((SpringSet.Status.U[8] - SpringSet.Status.U[9]) / SpringSet.Length), (Single)((SpringSet.Status.U[1] - SpringSet.Status.U[0]) / SpringSet.Length));
        }
        /// <summary>
        /// Returns the four interface corners displaced by the top or bottom face motion. Each
        /// corner is moved to local axes and shifted by ModelDrawer.ScaleFactorResponse times (U +
        /// omega x r), where r is the local corner position. It is then moved back to global. With
        /// ResponseType None the corners come back undeformed.
        /// </summary>
        internal Vector3[] DisplacementsCurrent(float ScaleFactorResponse, bool Top, bool OnlyDispl = false)
        {
            Vector3 Ui_top, Uj_top, omega_top, Ui_bot, Uj_bot, omega_bot;
            Interface SpringSet = this;
            Vector3[] V3D = new Vector3[4];
            if (ModelManagement.ModelDrawer.ResponseType != ResponseTypeEnum.None)
                SpringSet.GetDisplacementVectors(out Ui_top, out Uj_top, out omega_top, out Ui_bot, out Uj_bot, out omega_bot);
            else
                Ui_top = Uj_top = omega_top = Ui_bot = Uj_bot = omega_bot = Vector3.Zero;
            for (Int32 j = 0; j < 4; j++)
            {
                // With OnlyDispl the corner position is not loaded, so the vector starts at zero
                // and only U contributes (omega x 0 = 0) before the conversion to global.
                if (!OnlyDispl)
                    V3D[j] = SpringSet.ReferenceSystem.GetVector3InLocalReferenceSystem(SpringSet.VInt3D[j]);
                if (ModelManagement.ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    if (Top)
                        V3D[j] += ModelManagement.ModelDrawer.ScaleFactorResponse * (Ui_top + Vector3.Cross(omega_top, V3D[j]));
                    else
                        V3D[j] += ModelManagement.ModelDrawer.ScaleFactorResponse * (Ui_bot + Vector3.Cross(omega_bot, V3D[j]));
                }
                V3D[j] = SpringSet.ReferenceSystem.GetVector3InGlobalReferenceSystem(V3D[j]);
            }
            return V3D;
        }
        /// <summary>
        /// Gives spring p's 2D corners, a map colour and, for stress responses, its stress. The
        /// colour range comes from Patch.MapMaxValue and Patch.MapMinValue. If the two are equal
        /// and the spring is hysteretic, the range becomes its yield forces over area, e.g. Fy
        /// {300, -300} with Area 10 gives 30 to -30.
        /// </summary>
        public void GetSpringResponse(ResponseTypeEnum response, Int32 p, out Vector2[] Vertici, out System.Drawing.Color colore, out Double sigma)
        {
            Interface SpringSet = this;
            Color temp = Color.Black;
            Double MaxV = 1;
            Double minV = -1;
            colore = System.Drawing.Color.Blue;
            Vertici = new Vector2[4];
            sigma = 0;
            MaxV = Patch.MapMaxValue;
            minV = Patch.MapMinValue;
            Vector2[] Area;
            Spring temps = SpringSet.GetSpringByResponse(response, p);
            Area = SpringSet.GetAreaTrasvSpringIntrinsicCoordinates(p, response);

            if (MaxV == minV && temps is SpringHysteretic)
            {
                MaxV = ((SpringHysteretic)temps).Fy[0] / temps.Area;
                minV = ((SpringHysteretic)temps).Fy[1] / temps.Area;
            }



            for (short j = 0; j < 4; j++)
                Vertici[j] = SpringSet.GetAreaTrasvSpringCoordinate(j, Area);
            // The colour stays ColorZeroValue for unlisted responses, and for stress responses
            // whose range is still empty; in those cases sigma stays 0.
            temp = ColorZeroValue;
            switch (response)
            {
                case ResponseTypeEnum.Tau:
                case ResponseTypeEnum.Sigma:
                case ResponseTypeEnum.SigmaSigma:
                case ResponseTypeEnum.VonMises:
                    if (MaxV != minV)
                    {
                        sigma = temps.GetStress();
                        temp = GetXNAColorFromValue(sigma, MaxV, minV, GetColorModeEnumByResponseTypeEnum(response), 5);
                    }
                    break;
                case ResponseTypeEnum.dEps:
                case ResponseTypeEnum.dGam:
                case ResponseTypeEnum.dChi:
                case ResponseTypeEnum.ekmaxzPlastic:
                    // Plastic responses are coloured by the spring's phase rather than by a value.
                    temp = GetXNAcolorFromSpringPhaseEnum(temps.Phase,response);  
                    break;
            }
            // Only R, G and B are copied, so the returned colour is fully opaque.
            colore = System.Drawing.Color.FromArgb(temp.R, temp.G, temp.B);
        }
    }
}
