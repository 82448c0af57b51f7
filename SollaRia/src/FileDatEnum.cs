/* FileDatEnum.cs

* Last Updated: 12/29/2024
* 
* This class is for all of the possible file data types this application will read and write
*/

namespace SollaRia
{
    /// <summary>
    /// What filetype data is this?
    /// </summary>
    enum FileDatEnum
    {
        /// <summary>
        /// Nothing
        /// </summary>
        none,
        /// <summary>
        /// Underliying data, like test data  <seealso cref="ModelLibrary.NodeM"/>
        /// </summary>
        node,
        /// <summary>
        /// Underlying data, one timestep of data for all given Nodes  <see cref="ModelLibrary.FrameM"/>
        /// </summary>
        frame,
        /// <summary>
        /// This data is grouped nodes that represent a larger connected joint <see cref="ModelLibrary.Joint"/>
        /// </summary>
        joint
    }
}
