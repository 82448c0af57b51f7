/*
 * Five FBMESH presets take 0 to 4 and Custom is 5. Inserting a member before Custom would shift
 * Custom's number. Serialize strings equal the member names.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum RistrutturaNetTypeEnum
    {
        [Serialize("FBMESH33x33T96", null)]
        FBMESH33x33T96,
        [Serialize("FBMESH66x66T96", null)]
        FBMESH66x66T96,
        [Serialize("FBMESH99x99T96", null)]
        FBMESH99x99T96,
        [Serialize("FBMESH66x66T192", null)]
        FBMESH66x66T192,
        [Serialize("FBMESH99x99T192", null)]
        FBMESH99x99T192,
        [Serialize("Custom", null)]
        Custom,

    }
}
