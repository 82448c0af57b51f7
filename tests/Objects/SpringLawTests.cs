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
        public void ARestartedHardeningSpring_YieldsAgainAtItsOwnYieldForce()
        {
            // Both springs yield in tension, which moves their centre, then start again: 96% of
            // the yield displacement in compression is elastic again.
            var ml = new SpringMultiLinearPlastic(0, new double[] { 0, 50, 60 }, new double[] { 0, 0.5, 2.5 }, 2.5, 0, 0);
            ml.setTrialStrain(1.5);
            ml.Commit();
            ml.SetInitial();
            ml.setTrialStrain(-0.48);
            Assert.Equal(-48, ml.GetForce(), 6);

            var st = new SpringStok(1000, 10, 15, 1, 0, 0);   // yields at 10 / 1000 = 0.01
            st.setTrialStrain(0.05);
            st.Commit();
            st.SetInitial();
            st.setTrialStrain(-0.0096);
            Assert.Equal(-9.6, st.GetForce(), 6);
        }

        [Fact]
        public void ATrussRevertedAfterAFailedStep_KeepsItsCommittedPlasticState()
        {
            var s = new SpringMultiLinearPlastic(0, new double[] { 0, 50, 60 }, new double[] { 0, 0.5, 2.5 }, 2.5, 0, 0);
            var t = new Truss { Spring = s };
            t.Aff = new System.Collections.Generic.List<global::MatrixManager.AfferenceMatrix> { new global::MatrixManager.AfferenceMatrix(), new global::MatrixManager.AfferenceMatrix() };
            s.setTrialStrain(1.5);                 // 55 on the backbone, committed
            s.Commit();
            s.setTrialStrain(2.0);                 // the step that fails
            t.revertToLastCommit(null);            // no dofs: only the spring goes back
            Assert.Equal(55, s.GetForce(), 6);
            Assert.Equal(1.5, s.GetDisplacement(), 6);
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

        [Fact]
        public void Concrete04_CrackedInTensionWithBetaZero_HasAZeroTangent()
        {
            // fc 30, epsc0 0.002, epscu 0.004, fct 3, etu 0.001; beta left at its default 0:
            // cracking at 3 / 30000 = 0.0001, so 0.0005 lies on the softening branch.
            var s = new global::Objects.GeneratedObjects.Springs.SpringConcrete04();
            s.Init(30, 0.002, 0.004, 0, 3, 0.001);
            s.setTrialStrain(0.0005);
            Assert.Equal(0, s.GetForce(), 6);
            Assert.Equal(0, s.GetTangent());
        }

        [Fact]
        public void AHystereticLawWithTooSmallAnUltimateDisplacement_BreaksJustPastYield()
        {
            // K 1000, Fy 10 / -10: yield at 0.01, but Ur 0.005 in tension lies before it and is
            // raised to 0.01, so the force drops from 10 to zero between 0.01 and 0.0101.
            new global::ModelLibrary.Model(global::UtilityLibrary.Tipi.WizardEnum.Empty);   // the spring reads the current model
            var s = new SpringHysteretic(1000, 100, 100, 10, -10, 0.005, -0.05, 0, 0, 0, 0);
            s.setTrialStrain(0.01005);
            Assert.Equal(5, s.GetForce(), 6);
        }

        [Fact]
        public void ARigidTrussSpring_IsRigidInCompressionToo()
        {
            new global::ModelLibrary.Model(global::UtilityLibrary.Tipi.WizardEnum.Empty);   // the spring reads the current model
            var law = new global::Objects.ConstitutiveLaw.ConstitutiveLawHysteretic { Type = global::UtilityLibrary.Tipi.SpringTypeEnum.Rigid };
            var s = new SpringHysteretic();
            s.SetTrussSpring(1000, law, true);
            s.setTrialStrain(-0.001);
            Assert.Equal(-1, s.GetForce(), 6);
            Assert.Equal(1000, s.GetTangent(), 6);
        }

        [Fact]
        public void AMasonryWithoutShearFriction_GetsAHystereticShearSpring()
        {
            // A Coulomb domain with zero friction takes the hysteretic shear law.
            var m = new global::Objects.Material.MasonryMaterial { CriterioSnervamento = global::UtilityLibrary.Tipi.ShearYieldingDomainEnum.Coulomb,
                FrictionRatioShear = 0, Gd = 100, AlfaShearUser = 0.5f, fvk0d = 0.1f, FmHor = 2, DuctilityShear = 0.03f };
            Spring s = null;
            m.SetShearFiberSection(1, 1, ref s);
            Assert.IsType<SpringHysteretic>(s);
        }

        [Fact]
        public void ASteel02SpringSavedAndReloaded_KeepsItsHardeningRatioAndInitialStress()
        {
            var s = new SpringSteel02(400, 200000, 0.01, 20, 0.925, 0.15, 0, 1, 0, 1, 50);
            var db = global::Objects.GeneratedObjects.Springs.SpringDBclass.GetSpringDBclassFromSpring(s);
            var r = Assert.IsType<SpringSteel02>(global::Objects.GeneratedObjects.Springs.SpringDBclass.GetSpringFromSpringDBclass(db));
            Assert.Equal((0.01, 50.0), (r.b, r.sigini));
        }
    }
}
