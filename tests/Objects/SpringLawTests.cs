using Objects;
using Xunit;

namespace Histra.Tests.TheModel
{
    public class SpringLawTests
    {
        [Fact]
        public void MultiLinearPlastic_FollowsItsBackbone_OnLoading_AndUnloadsElastically()
        {
            // Backbone (0,0) (0.5,50) (2.5,60): K = 50 / 0.5 = 100, yield force 50.
            var s = new SpringMultiLinearPlastic(0, new double[] { 0, 50, 60 }, new double[] { 0, 0.5, 2.5 }, 2.5, 0, 0);

            s.setTrialStrain(0.3);                 // elastic: 100 * 0.3
            Assert.Equal(30, s.GetForce(), 6);
            s.Commit();

            s.setTrialStrain(1.5);                 // past yield: on the backbone, 50 + (1.5 - 0.5) * 10 / 2 = 55
            Assert.Equal(55, s.GetForce(), 6);
            Assert.True(s.Phase == global::UtilityLibrary.Tipi.PhaseEnum.R1);
            s.Commit();

            s.setTrialStrain(1.0);                 // unloading with the elastic slope: 55 - 100 * 0.5
            Assert.Equal(5, s.GetForce(), 6);
            Assert.True(s.Phase == global::UtilityLibrary.Tipi.PhaseEnum.Elastic);

            s.RevertToLastCommit();                // a failed iteration goes back to the committed state
            Assert.Equal(55, s.GetForce(), 6);
        }

        [Fact]
        public void TwoTakedaSpringsInSeries_InCompression_TakeTheSlopeOfTheSpringThatYieldsFirst()
        {
            // K, Kt tension, Kt compression, Fy tension, Fy compression, Ur t/c, alfas: the first
            // spring yields first in compression (-20 against -40)
            var s1 = new SpringElastoPlasticTakeda(100, 10, 2, 50, -20, 1, -1, 0, 0, 0, 0);
            var s2 = new SpringElastoPlasticTakeda(300, 30, 6, 60, -40, 1, -1, 0, 0, 0, 0);

            var s = (SpringElastoPlasticTakeda)ModelManagement.ComputationalElementsOperations.SpringOperations.CombinationSpring(s1, s2, false);

            Assert.Equal(-20, s.Fy[1], 6);
            Assert.Equal(300.0 * 2 / (300 + 2), s.Kt[1], 6);   // its Kt in series with the other's elastic K
        }
    }
}
