/*
 * Defines enums for quick editor commands, pushover curve kinds, push modal kinds and
 * PierRimpimento choices. QuickCommandEnum has no attributes and takes implicit values 0 to 5 in
 * declaration order. The other three give every member an explicit number and a TeltaZo Serialize
 * string equal to its name.
 */
using TeltaZo;
using System;


namespace UtilityLibrary.Tipi
{

    /// <summary>
    /// Values are implicit, from New as 0 to Redo as 5, so inserting a member shifts the number of
    /// every member after it.
    /// </summary>
    public enum QuickCommandEnum
    {
        New,
        Open,
        Save,
        SaveAs,
        Undo,
        Redo,
    }

    public enum PushOverCurveType
    {
        [Serialize("ForceDisp")]
        ForceDisp = 0,
        [Serialize("CbDisp")]
        CbDisp = 1,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Result")] Result = 2
    }


    public enum PushModalTypeEnum
    {
        [Serialize("Mass")]
        Mass = 0,
        [Serialize("Single")] 
        Single = 1,
        [Serialize("Custom")]
        Custom = 2,

        /// <summary>
        /// 3: the elastic push-modal default.
        /// </summary>
        [Serialize("Elastic")] Elastic = 3
    }

    /// <summary>
    /// No member has the value 0, so default(PierRimpimentoEnum) or an unset field of this type
    /// matches none of the names.
    /// </summary>
    public enum PierRimpimentoEnum
    {
        [Serialize("TangenteInclinata")]
        TangenteInclinata = 1,
        [Serialize("IntersezioneVerticale")]
        IntersezioneVerticale = 2,
        [Serialize("dZ")]
        dZ = 3,

        /// <summary>
        /// 4 on: perpendicular forms and the Kottisch criterion.
        /// </summary>
        [Serialize("FORM_TO_PERPENDICULAR")] FORM_TO_PERPENDICULAR = 4,
        [Serialize("FORM_TO_ORIZONTAL_PERPENDICULAR")] FORM_TO_ORIZONTAL_PERPENDICULAR = 5,
        [Serialize("Kottisch")] Kottisch = 6
    }
}
