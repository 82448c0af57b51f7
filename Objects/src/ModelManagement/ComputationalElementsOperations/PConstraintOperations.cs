/*
 * Tells whether two nodes are joined by a PConstraint, meaning their keys appear next to each
 * other, in either order, in some constraint's node list.
 */
using ModelLibrary;
using Objects;
using Objects.ComputationalElements;
using System;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Xna = Microsoft.Xna.Framework;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class PConstraintOperations
    {
        /// <summary>
        /// Only adjacent pairs count: with NodeKeys {3, 7, 9}, keys (7, 3) return true but (3, 9)
        /// return false, and an empty collection returns false.
        /// </summary>
        public static bool IsPContratint(Collections Collections, int n1Key, int n2Key)
        {
            if (Collections.PConstraints.Count > 0)
            {
                foreach (PConstraint PC in Collections.PConstraints.Collection.Values)
                    for (int iN = 0; iN < (PC.NodeKeys.Count() - 1); iN++)
                    {
                        if ((PC.NodeKeys[iN] == n1Key && PC.NodeKeys[iN + 1] == n2Key)
                            || (PC.NodeKeys[iN] == n2Key && PC.NodeKeys[iN + 1] == n1Key))
                        {
                            return true;
                        }
                    }
            }
            return false;
        }
    }
}
