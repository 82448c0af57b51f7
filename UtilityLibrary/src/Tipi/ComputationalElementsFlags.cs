using System;

namespace UtilityLibrary.Tipi
{
	/// <summary>
	/// All is 65535, every bit of the low 16, and so covers every flag defined here, all below bit 16.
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
		Interfaces = 32,

		/// <summary>
		/// Further bits (64 on, inside All): the selections of Model.GetComputationalElements (Link,
		/// Plasticizable, GeographicCoordinates, Constraints, Node) and the partition's Internal and
		/// External elements, and the solver runtime's DynamicOrStatic and Fiber selections.
		/// DynamicOrStatic is the solver's selection of every element with a stiffness and a
		/// resisting force, so it is the union of the Link and Node selections.
		/// </summary>
		Link = 64,
		Plasticizable = 128,
		GeographicCoordinates = 256,
		Constraints = 512,
		Node = 1024,
		Internal = 2048,
		External = 4096,
		DynamicOrStatic = Link | Node,
		Fiber = 16384
	}
}
