/*
 * Two shapes: Straight = 0, the default, and Elliptic = 1.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
	public enum CutWaterTypeEnum{
		[Serialize]
		Straight,
		[Serialize]
		Elliptic
	}	
}
