/*
 * An empty serializable class with no members or behaviour.
 */
using System;
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;
using UtilityLibrary;

namespace Objects.GeneratedObjects
{
    [Serializable]
    class NLink
    {
    }
}
