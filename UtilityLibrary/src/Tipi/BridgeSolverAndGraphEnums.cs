using TeltaZo;
using System;
using System.Drawing.Printing;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static System.Net.WebRequestMethods;

namespace UtilityLibrary.Tipi
{
    public enum kindOfAbutment
    {
        /// <summary>
        /// Numbering starts at 1, so Sinistra = 1, Destra = 2 and the default value 0 matches
        /// neither.
        /// </summary>
        [Serialize] Sinistra = 1,
        [Serialize] Destra,

        /// <summary>
        /// 3 on: abutment kinds the bridge mesher tests (wall, data table).
        /// </summary>
        [Serialize] Muro = 3,
        [Serialize] DataTable = 4
    }

    public enum typeBeamBradeviaEnum
    {
        /// <summary>
        /// Explicit 0 followed by implicit 1 and 2, in declaration order.
        /// </summary>
        [Serialize] cbp3 = 0,
        [Serialize] qel3,
        [Serialize] qph3,
    }

    /// <summary>
    /// Enum che contiene le tipologie di elementi shell utilizzati in Bradevia.
    /// </summary>
    public enum typeOfShellElementBradeviaEnum
    {
        /// <summary>
        /// The only member, so every value of this enum, including the default, is csl4.
        /// </summary>
        csl4 = 0,       // Shell a 4 nodi
    }

    public enum updatePreviewEnum
    {
        /// <summary>
        /// Explicit values 0 to 3, so reordering these lines keeps their numbers unchanged.
        /// </summary>
        [Serialize] Section_insert_update = 0,

        [Serialize] Bridge_insert_update = 1,

        [Serialize] Section_update = 2,

        [Serialize] Bridge_update = 3,
    }


    public enum NamedSetEnum
    {
        /// <summary>
        /// Implicit values 0 to 2, with Vicad as the default.
        /// </summary>
        [Serialize] Vicad,
        [Serialize] CAD,
        [Serialize] Modal,
    }

}


namespace UtilityLibrary.Tipi
{
    public enum idGraphEnum
    {
        /// <summary>
        /// None is 0, so an unplaced graph is the default. The four corners take 1 to 4.
        /// </summary>
        [Serialize]None = 0,
        [Serialize]TopLeft = 1,
        [Serialize]TopRight = 2,
        [Serialize]BottomLeft = 3,
        [Serialize]BottomRight = 4,
    }
}
