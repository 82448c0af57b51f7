/*
 * Element that holds fiber mesh settings: two maximum mesh lengths, a material template key, a
 * read-only thickness and the list of keys of the fibers that represent it. Its properties carry
 * attributes for saving to dbo tables and for display in the property grid. Changing either mesh
 * length first notifies the model that it was modified and then sets IsGeometryModified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Tipi;
using XNALibrary;

namespace Objects
{
	public class FiberVault : Element
	{		
		private List<int> _fiberKeys = new List<int>();

		/// <summary>
		/// Both mesh lengths start at 50. The Validation attribute declares zero or a positive
		/// value, but the setter itself stores any value.
		/// </summary>
		private	float _meshLength1 = 50;
		private	float _meshLength2 = 50;
		
		#region fiber
		[Browsable(false)]
		[SavedToDb("dbo.FiberVaultFiberKeys")]
		[IndexDb(true)]
		public List<Int32> FiberKeys
		{
			get { return _fiberKeys; }
			set { _fiberKeys = value; }
		}
		#endregion
		#region ADVANCED
		[Category("Advanced")]
		[DisplayName("MeshLength-Dir1")]
		[Description("Maximum dimension of the mesh about local direction 1")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.PositiveOrZero)]
		[SavedToDb("dbo.FiberVault")]
		public float MeshLength1
		{
			get { return _meshLength1; }
			set
			{
				// Inside a setter, GetCurrentMethod().Name is the accessor name, here
				// set_MeshLength1. That name is passed before the new value is stored.
				OnChangedIsModelModified(MethodBase.GetCurrentMethod().Name);
				_meshLength1 = value;
				IsGeometryModified = true;
			}
		}

		[Category("Advanced")]
		[DisplayName("MeshLength-Dir2")]
		[Description("Maximum dimension of the mesh about local direction 2")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.PositiveOrZero)]
		[SavedToDb("dbo.FiberVault")]
		public float MeshLength2
		{
			get { return _meshLength2; }
			set
			{
				OnChangedIsModelModified(MethodBase.GetCurrentMethod().Name);
				_meshLength2 = value;
				IsGeometryModified = true;
			}
		}

        #endregion
        #region MATERIAL
        [Category("Material")]
		[DisplayName("Material")]
		[Description("Material applied")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Template(PurposeTypeEnum.FiberMaterial, false)]
		[SavedToDb("dbo.FiberVault")]
		public int MaterialKey
		{
			get;set;
		}
		#endregion

		#region BODY
		[Category("Geometry")]
		[DisplayName("Thickness")]
		[Description("Thickness")]
		[SavedToDb("dbo.FiberVault")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.PositiveOrZero)]
		public float Thickness { get; set; }
		#endregion

		/// <summary>
		/// Return the keys of Fiber that represent this object
		/// </summary>
		/// <returns>List of keys</returns>
		public override List<int> GetFiberKeysList()
		{
			// Returns the live list, not a copy, so a caller that adds or removes keys changes
			// FiberKeys on this element.
			return _fiberKeys;
		}
	}
}
