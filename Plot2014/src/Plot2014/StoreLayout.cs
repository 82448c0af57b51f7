using System.Collections.Generic;
using PolyBoolCS;
using TeltaZo;

namespace Plot2014
{
    /// <summary>
    /// Picks segments by their fill flags. The five public methods differ only in the table they
    /// pass to Select, and each table needs at least 16 entries.
    /// </summary>
    internal class StoreLayout
    {
        private static readonly int[] processPaneTable;
        private static readonly int[] joinActionTable;
        private static readonly int[] disableRegistryTable;
        private static readonly int[] freeClientTable;
        private static readonly int[] orderIconTable;

        public static CommandScope ProcessPane(CommandScope segments, ResourceType buildLog) => Select(segments, processPaneTable, buildLog);
        public static CommandScope JoinAction(CommandScope segments, ResourceType buildLog) => Select(segments, joinActionTable, buildLog);
        public static CommandScope DisableRegistry(CommandScope segments, ResourceType buildLog) => Select(segments, disableRegistryTable, buildLog);
        public static CommandScope FreeClient(CommandScope segments, ResourceType buildLog) => Select(segments, freeClientTable, buildLog);
        public static CommandScope OrderIcon(CommandScope segments, ResourceType buildLog) => Select(segments, orderIconTable, buildLog);

        private static CommandScope Select(CommandScope segments, int[] selection, ResourceType buildLog)
        {

            CommandScope active = new CommandScope();
            foreach (ActivatorType region in segments)
            {
                // Four flags form an index from 0 to 15: ha's flags are 8 and 4, and hb's are 2
                // and 1. A null hb or a null hc counts as false. For example, ha.generatorDisposed
                // plus hb.hc gives 8 | 1 = 9.
                int bitMask = (region.ha.generatorDisposed ? 8 : 0) | (region.ha.hc.GetValueOrDefault() ? 4 : 0) | (region.hb != null && region.hb.generatorDisposed ? 2 : 0) | (region.hb != null && region.hb.hc.GetValueOrDefault() ? 1 : 0);
                int value = selection[bitMask];
                // A value of 0 drops the segment. A value of 1 or 2 sets one of the new flags.
                // Output segments always get a fresh ha and a null hb.
                if (value != 0)
                {
                    active.Add(new ActivatorType
                    {
                        generatorDisposed = buildLog != null ? buildLog.ProcessPane() : -1,
                        gz = region.gz,
                        childId = region.childId,
                        ha = new DockingPaneCollection()
                        {
                            generatorDisposed = value == 1, hc = value == 2
                        },
                        hb = null
                    });
                }
            }
            if (buildLog != null) buildLog.DetachIcon(active);
            return active;
        }
    }
}
