namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Kind of action of a load condition (LoadCondition.Action, the Id of its ActionTable row).
    /// Known from the code: 1 gravity (LoadCondition.isGravity), 3 the use destination (the first
    /// variable action: later ids are variable too), 7 the ground restraints (BridgeMesher).
    /// The ActionTable rows are not part of the sources: the bridge actions take the ids after 7.
    /// </summary>
    public enum ActionLoadEnum
    {
        Gravity = 1,
        UseDestination = 3,
        GroundRestraints = 7,
        BALLAST = 8,
        VEHICLE = 9,
        SERPEGGIO = 10,
        FRENATURAAVVIAMENTO = 11,
        WATERPRESSURE = 12,
        CENTRIFUGA = 13
    }
}
