/*
 * Describes one frame group by beam type and section name; its key and name are set only when it
 * is added to a list.
 */
using System.Collections.Generic;

namespace SollaRia
{
    class GroupFrameItem
    {
        internal int Key { get; set; }
        internal string Name { get; set; }
        internal UtilityLibrary.Tipi.typeBeamBradeviaEnum Type { get; set; }
        internal string SectionName { get; set; }
        internal int MonitoringPoints { get; set; }

        public GroupFrameItem(UtilityLibrary.Tipi.typeBeamBradeviaEnum type, string sectionName)
        {
            Type = type;
            SectionName = sectionName;
        }

        /// <summary>
        /// Key is the index the item takes in the list: added as the third item, it gets Key 2 and
        /// Name "Group2".
        /// </summary>
        internal void AddToList(ref List<GroupFrameItem> list)
        {
            list.Add(this);
            Key = list.Count - 1;
            Name = "Group" + Key;
        }
    }
}
