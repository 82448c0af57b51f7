using System.Linq;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Groups of the responses drawn as colour maps (Objects.Quad chooses its drawing by them):
    /// stresses, strains, displacements ("depth"), and the values computed from others (ratios,
    /// design strengths), which are not drawn with the high-resolution map.
    /// </summary>
    public static class ResponseTypeEnumExtensions
    {
        static readonly ResponseTypeEnum[] Stresses =
        {
            ResponseTypeEnum.MapLocalStressDirX, ResponseTypeEnum.MapLocalStressDirY,
            ResponseTypeEnum.MapGlobalStressDirX, ResponseTypeEnum.MapGlobalStressDirY, ResponseTypeEnum.MapGlobalStressDirZ,
            ResponseTypeEnum.MapGlobalStressDirXY, ResponseTypeEnum.MapGlobalStressDirXZ, ResponseTypeEnum.MapGlobalStressDirYZ,
            ResponseTypeEnum.MapMainCompressiveStress, ResponseTypeEnum.MapMainTensileStress,
            ResponseTypeEnum.VonMisesStress, ResponseTypeEnum.Diagonalsigma, ResponseTypeEnum.NormalStress11, ResponseTypeEnum.Stress,
            ResponseTypeEnum.Sigma11, ResponseTypeEnum.Sigma22, ResponseTypeEnum.Sigma33, ResponseTypeEnum.Sigma12,
            ResponseTypeEnum.Sigma13, ResponseTypeEnum.Sigma23,
            ResponseTypeEnum.tau12, ResponseTypeEnum.tau13,
            ResponseTypeEnum.NodeSigmaNtX, ResponseTypeEnum.NodeSigmaNtY, ResponseTypeEnum.NodeSigmaNcX, ResponseTypeEnum.NodeSigmaNcY,
            ResponseTypeEnum.NodeSigmaNtX_Ratio, ResponseTypeEnum.NodeSigmaNtY_Ratio, ResponseTypeEnum.NodeSigmaNcX_Ratio, ResponseTypeEnum.NodeSigmaNcY_Ratio,
            ResponseTypeEnum.NodeSigmaNtRd, ResponseTypeEnum.NodeSigmaNcRd
        };
        static readonly ResponseTypeEnum[] Strains =
        {
            ResponseTypeEnum.MapLocalStrainDirX, ResponseTypeEnum.MapLocalStrainDirY, ResponseTypeEnum.MapPlasticStrain,
            ResponseTypeEnum.MapLocalPlasticStrainDirX, ResponseTypeEnum.MapLocalPlasticStrainDirY,
            ResponseTypeEnum.MapLocalRatioPlasticStrainDirX, ResponseTypeEnum.MapLocalRatioPlasticStrainDirY, ResponseTypeEnum.MapRatioPlasticStrain,
            ResponseTypeEnum.Strain, ResponseTypeEnum.psi12, ResponseTypeEnum.psi13
        };
        static readonly ResponseTypeEnum[] Depths =
        {
            ResponseTypeEnum.MapDisplacementsX, ResponseTypeEnum.MapDisplacementsY, ResponseTypeEnum.MapDisplacementsZ, ResponseTypeEnum.MapDisplacementsAbsolute
        };
        static readonly ResponseTypeEnum[] Computed =
        {
            ResponseTypeEnum.MapLocalRatioPlasticStrainDirX, ResponseTypeEnum.MapLocalRatioPlasticStrainDirY, ResponseTypeEnum.MapRatioPlasticStrain,
            ResponseTypeEnum.NodeSigmaNtX_Ratio, ResponseTypeEnum.NodeSigmaNtY_Ratio, ResponseTypeEnum.NodeSigmaNcX_Ratio, ResponseTypeEnum.NodeSigmaNcY_Ratio,
            ResponseTypeEnum.NodeSigmaNtRd, ResponseTypeEnum.NodeSigmaNcRd
        };

        public static bool IsStressToken(this ResponseTypeEnum r) => Stresses.Contains(r);
        public static bool IsStrainToken(this ResponseTypeEnum r) => Strains.Contains(r);
        public static bool IsDepthToken(this ResponseTypeEnum r) => Depths.Contains(r);
        public static bool IsComputedValueToken(this ResponseTypeEnum r) => Computed.Contains(r);
    }
}
