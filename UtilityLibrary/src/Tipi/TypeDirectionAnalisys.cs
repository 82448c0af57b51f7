/*
 * Three modes with explicit values 0 to 2, so reordering the members does not change their
 * numbers.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Analisi Statica NON lineare
    /// </summary>
    public enum TypeDirectionAnalisys
    {
        [Serialize("Simple", null)]
        Simple = 0,
        [Serialize("Cartesian", null)]
        Cartesian=1,
        [Serialize("Polar", null)]
        Polar=2
    }
}
