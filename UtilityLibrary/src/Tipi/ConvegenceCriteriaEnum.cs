/*
 * Four convergence criteria with implicit values 0 to 3. ForceMoment is 0 and the default.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ConvegenceCriteriaEnum
    {
        [Serialize]
        ForceMoment,
        [Serialize]      
        DispRotation,
        [Serialize]
        Work,
        [Serialize]
        RelativeWork
    }
}
