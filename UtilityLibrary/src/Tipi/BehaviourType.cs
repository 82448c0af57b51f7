/*
 * Flexional, Shear and Sliding take implicit values 0 to 2, while Other is set to -1.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum BehaviourType
    {
        [Serialize]
        Flexional,
        [Serialize]
        Shear,
        [Serialize]
        Sliding,
        [Serialize]
        Other = -1
    }
}
