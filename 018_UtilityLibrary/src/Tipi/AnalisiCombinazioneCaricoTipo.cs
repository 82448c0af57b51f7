using TeltaZo;
using System;


namespace UtilityLibrary.Tipi
{

    public enum QuickCommandEnum
    {
        New,
        Open,
        Save,
        SaveAs,
        Undo,
        Redo,
    }

    /// <summary>
    /// Serialized by name; the numeric values are explicit and should stay unchanged.
    /// </summary>
    public enum PushOverCurveType
    {
        [Serialize("ForceDisp")]
        ForceDisp = 0,
        [Serialize("CbDisp")]
        CbDisp = 1,


    }


    public enum PushModalTypeEnum
    {
        [Serialize("Mass")]
        Mass = 0,
        [Serialize("Single")] 
        Single = 1,
        [Serialize("Custom")]
        Custom = 2,

    }

    /// <summary>
    /// Starts at 1, so zero is not a member and an unset field holds no named value.
    /// </summary>
    public enum PierRimpimentoEnum
    {
        [Serialize("TangenteInclinata")]
        TangenteInclinata = 1,
        [Serialize("IntersezioneVerticale")]
        IntersezioneVerticale = 2,
        [Serialize("dZ")]
        dZ = 3,
    }
}
