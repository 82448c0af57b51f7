/*
 * Frame subclass whose ComputeK and UpdateDomain pass straight to the base Frame implementations
 * and add no behaviour of their own.
 */
using Objects;
using Objects.Analyses;
using Objects.ElementStates;
using MatrixManager;

namespace ModelLibrary.ComputationalElements
{
    public class FramesSDB : Objects.Frame
    {
        public override void ComputeK(double alfa)
        {
            base.ComputeK(alfa);
        }

        public override void UpdateDomain(LinearSystem LS, IntegratorState state)
        {
            base.UpdateDomain(LS, state);
        }
    }
}
