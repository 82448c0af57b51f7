using global::Objects.Material;
using global::UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.TheModel
{
    public class FiberMaterialNamesTests
    {
        [Fact]
        public void ACatalogueMeshAndMortar_GiveTheirPropertiesToTheReinforcement()
        {
            // The combos store the catalogue members by index: the 99x99 mesh of 0.2 cm² strands
            // (T192) and the 20 MPa lime-cement mortar.
            var m = new FiberMaterial { RistrutturaNetType = RistrutturaNetTypeEnum.FBMESH99x99T192,
                DalterenMortarType = DalterenMortarTypeEnum.FBCALCEM20MPa, ThicknessMortar = 1.5f, DalterenMortarSafetyFactor = 1.5f };

            m.SetRistruttura();

            // E = 540 / 0.2 = 2700; (int)(100 / 9.9) = 10 strands * 0.2 = 2, thickness 0.02.
            Assert.Equal(2700, m.E, 3);
            Assert.Equal(0.02, m.Thickness, 5);
            // Mortar fc 2 kN/cm² (20 MPa), Em 1500 over 1.5 cm: Kn = 1000.
            Assert.Equal(2, m.SigmaC, 5);
            Assert.Equal(1000, m.Kn, 3);
        }
    }
}
