/*
 * Twenty-seven unit kinds with implicit values 0 to 26, not marked Serialize. The digit in a name
 * is not its value: Len2 is 6, and Angle is last at 26.
 */
namespace UtilityLibrary.Tipi
{
	public enum DimensionalFigureEnum
	{
		Pure,
		PerCent,
		PerMill,
		Force,
		Moment,
		Len,
		Len2,
		Len3,
		Len4,
		OneOverLen,
		Curvature,
		Velocity,
		Acceleration,
		Time,
		Mass,
		MassPerLen,
		Density,
		Grammar,
		Tension,
		Stiffness,
		RotationalStiffness,
		FlexuralStiffness,
		ForcePerLen,
		ForcePerSurface,
		ForcePerVolume,
		AngularFrequency,
		Angle
	}
}
