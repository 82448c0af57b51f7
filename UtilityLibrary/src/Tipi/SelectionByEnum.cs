/*
 * Three selection keys, Group 0, Material 1 and Load 2, each serialized under its own name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SelectionByEnum
    {
        [Serialize("Group", null)]
        Group,
        [Serialize("Material", null)]
        Material,
        [Serialize("Load", null)]
        Load
    }
}
