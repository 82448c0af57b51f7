/*
 * Sealed class with one static readonly field of its own type and no initializer.
 */
using System;

namespace Plot2014
{
    internal sealed class Activator
    {
        internal static readonly Activator generatorDisposed;
    }
}
