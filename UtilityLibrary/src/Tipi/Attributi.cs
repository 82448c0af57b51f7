/*
 * Declares custom attribute classes that carry metadata: a load marker, an enabled flag, a unit
 * set, a group colour, a default value, database table, index and saved-table settings, excluded
 * names, and a style id with its element type. Each constructor only copies its arguments, or a
 * colour built from them, into public fields. Those fields stay writable after construction.
 */
using static UtilityLibrary.Units.UnitsManagement;
using Microsoft.Xna.Framework;
using System;

namespace UtilityLibrary.Tipi
{
	// ============================================== //
	// Load
	// ============================================== //
	public class LoadAttribute : Attribute
	{
		/// <summary>
		/// LoadAttribute holds no data, so putting it on a member is the only information it gives.
		/// </summary>
		public LoadAttribute()
		{
		}
	}

	// ============================================== //
	// Enabled
	// ============================================== //
	public class EnabledAttribute : Attribute
	{
		/// <summary>
		/// Starts as false, but the constructor always overwrites it with its argument, which also
		/// defaults to false.
		/// </summary>
		public bool EnabledIfIsLocked = false;

		public EnabledAttribute(bool EnabledIfIsLocked = false)
		{
			this.EnabledIfIsLocked = EnabledIfIsLocked;
		}
	}

	// ============================================== //
	// UnitSetAttribute
	// ============================================== //
	public class UnitSetAttribute : Attribute
	{
		/// <summary>
		/// The initializer runs before the constructor body, so UnitSetDefault.GetUnitSetEnum() is
		/// evaluated on every construction and its result is then replaced by the argument.
		/// </summary>
		public UnitSetEnum UnitSetEnum = UnitSetDefault.GetUnitSetEnum();

		public UnitSetAttribute(UnitSetEnum UnitSetEnum)
		{
			this.UnitSetEnum = UnitSetEnum;
		}
	}

	// ============================================== //
	// Group
	// ============================================== //
	public class GroupAttribute : Attribute
	{
		public Color Color = Color.Black;

		public GroupAttribute(int IdColor)
		{
			// IdColor must be a valid index into DefaultValues.ColorsXNA.
			Color = DefaultValues.ColorsXNA[IdColor];
		}

		public GroupAttribute(int r, int g, int b, int a)
		{
			// The components are straight-alpha values from 0 to 255, and FromNonPremultiplied
			// multiplies each of r, g and b by a/255. For example, (255, 0, 0, 128) becomes
			// roughly (128, 0, 0, 128).
			Color = Color.FromNonPremultiplied(r, g, b, a);
		}
	}

	// ============================================== //
	// Default
	// ============================================== //
	public class DefaultVal : Attribute
	{
		/// <summary>
		/// The value is typed as object so one attribute accepts any constant. C# attribute
		/// arguments must be compile-time constants, typeof expressions or arrays of these.
		/// </summary>
		public object DefaultValue;

		public DefaultVal(object DefaultValue)
		{
			this.DefaultValue = DefaultValue;
		}
	}

	// ============================================== //
	// Table Properties
	// ============================================== //
	public class TableDbAttribute : Attribute
	{
		public DBtablePurposeEnum Purpose;
		public PurposeTypeEnum PurposeTypeTemplate;
		/// <summary>
		/// Every Add and Is flag defaults to false, so usages set only the ones they need through
		/// named arguments.
		/// </summary>
		public bool AddKeyProperty = false;
		public bool AddNameProperty = false;
		public bool AddFrameSectionProperty = false;
		public bool AddElementProperty = false;
		public bool AddBaseObjectStateDBclassProperty = false;
		public bool AddGeometryRestraintProperty = false;
		public bool AddTemplateProperty = false;
		public bool AddObjectStateProperty = false;
		public bool AddSpringProperty = false;
		public bool IsConcurrentDictionaryInnerTable = false;
		public bool IsSortedListOfLoadTemplateItems = false;
		public bool IsDynamicArray = false;

		public System.Type type; //tipo dell'oggetto da utilzzare nell'update table by object
		public System.Type typeObjectAttached; //tipo dell'oggetto da utilzzare nell'update table by object

		public TableDbAttribute() { }
	}

	// ============================================== //
	// EscludiName
	// ============================================== //
	public class EscludiNameAttribute : Attribute
	{
		public System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Because of params, callers can list zero or more names. With none, Names stays empty.
		/// Names are copied in the given order, and duplicates are kept.
		/// </summary>
		public EscludiNameAttribute(params string[] name)
		{
			Names.Clear();
			for (int i = 0; i < name.Length; i++)
			{
				Names.Add(name[i]);
			}
		}
	}

	// ============================================== //
	// IndexDbAttribute
	// ============================================== //
	public class IndexDbAttribute : Attribute
	{
		public bool IsKey = false;

		public IndexDbAttribute(bool IsKey = false)
		{
			this.IsKey = IsKey;
		}
	}

	// ============================================== //
	// SavedToDb
	// ============================================== //
	public class SavedToDbAttribute : Attribute
	{
		public string TableName = "";

		/// <summary>
		/// The field's empty-string default never survives, because this constructor always assigns
		/// the argument.
		/// </summary>
		public SavedToDbAttribute(string TableName)
		{
			this.TableName = TableName;
		}
	}

	// ============================================== //
	// Style
	// ============================================== //
	public class StyleAttribute : Attribute
	{
		public int IdStyle;
		public ElementTypeEnum ElementType;

		/// <summary>
		/// If ElementType is omitted, it is ElementTypeEnum.None.
		/// </summary>
		public StyleAttribute(int IdStyle, ElementTypeEnum ElementType = ElementTypeEnum.None)
		{
			this.IdStyle = IdStyle;
			this.ElementType = ElementType;
		}
	}
}
