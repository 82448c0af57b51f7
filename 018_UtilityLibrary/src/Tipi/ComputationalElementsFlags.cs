using System;

namespace UtilityLibrary.Tipi
{
	/// <summary>
	/// All is 65535, every bit of the low 16, and so covers the six defined flags and any added
	/// below bit 16.
	/// </summary>
	[Flags]
	public enum ComputationalElementsFlags
	{
		All = 65535,
		NodeC = 1,
		WithStiffness = 2,
		WithoutStiffness = 4,
		MacroElements = 8,
		FEM = 16,
		Interfaces = 32
	}
}
