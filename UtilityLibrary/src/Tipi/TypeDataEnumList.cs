/*
 * Builds fixed, ordered string lists for display. The coefficient and data-type names are
 * converted through LimitStateMethods.getTypeDataToString, and the limit-state names through
 * LimitStateMethods.LimitStateEnumToLimitStateString. Each list is filled entirely in its
 * constructor, so the order of the Add calls sets the index of every string.
 */
using System.Collections.Generic;

namespace UtilityLibrary.Tipi
{
	public class TypeDataEnumList : List<string>
	{
		/// <summary>
		/// With GC true, which is the default, the list holds 26 strings: 12 base entries followed
		/// by 14 GC entries. With GC false, it holds only the first 12.
		/// </summary>
		public TypeDataEnumList(bool GC = true)
		{
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Number));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Psi0));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Psi1));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Psi2));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavSTR));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavSTR));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavSTR_Psi0));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavSTR_Psi0));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavGEO));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavGEO));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavGEO_Psi0));
			Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavGEO_Psi0));
			// The GC entries are appended after the base ones, so indices 0 to 11 are the same
			// whichever way GC is set.
			if (GC)
			{
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Psi0_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Psi1_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.Psi2_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavSTR_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavSTR_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavSTR_Psi0_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavSTR_Psi0_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavGEO_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavGEO_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavGEO_Psi0_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavGEO_Psi0_GC));
				// These two Psi1 GC entries have no non-GC counterpart among the base entries
				// above.
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaFavSTR_Psi1_GC));
				Add(LimitStateMethods.getTypeDataToString(TypeDataEnum.GammaUnfavSTR_Psi1_GC));
			}
		}
	}

	/// <summary>
	/// Holds the eight limit-state names in a fixed order, from SLU_STR to Custom. Their positions
	/// follow the order of the Add calls.
	/// </summary>
	public class ComboBoxLimitStateList : List<string>
	{
		public ComboBoxLimitStateList()
		{
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.SLU_STR));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.SLU_GEO));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.SLE_rara));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.SLE_frequente));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.SLE_quasi_permanente));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.Seismic));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.Eccezionale));
			Add(LimitStateMethods.LimitStateEnumToLimitStateString(LimitStateEnum.Custom));
		}
	}
}
