using System;
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;
using SirioAuthentication;
using UtilityLibrary;
using ModelLibrary.ModelDB;
using SirioAuthentication.Configuration;
using SirioAuthentication.Security;
using MatrixLibrary;

namespace Objects.GeneratedObjects
{
    /// <summary>
    /// Serializable type with no members.
    /// </summary>
    [Serializable]
    class NLink
    {
    }
}
