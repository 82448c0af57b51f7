/*
 * Holds the state shared by restraint elements: six behaviour settings and a six-entry stiffness
 * array K whose indices 0–5 match U1–U3 and R1–R3. Setting a behaviour goes through SetRestraintK,
 * which writes -1 into the matching K entry for Fixed and 0 for Free or Elastic. The setter then
 * calls the virtual RefreshAttributeProperty so a subclass can react. K1 to Kr3 read and write
 * single K entries directly. Init fills K with -1 in every entry.
 */
using System;
using System.Collections.Generic;
using XNALibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XNALibrary.UIDeviceControl;
using XNALibrary.Geometry;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects
{
	[Serializable()]
	public abstract class GeometryRestraint : Element
	{
		#region "Variable"

		MechanicalTypeEnum _mechanicalType;
		MechanicalBehaviourTypeEnum    _U1mechBehaviourType;
		MechanicalBehaviourTypeEnum    _U2mechBehaviourType;
		MechanicalBehaviourTypeEnum    _U3mechBehaviourType;
		MechanicalBehaviourTypeEnum    _R1mechBehaviourType;
		MechanicalBehaviourTypeEnum    _R2mechBehaviourType;
		MechanicalBehaviourTypeEnum    _R3mechBehaviourType;
		int					_MaterialKey;
		float				_h;						// [m]
		int					_LoadConditionKey;
		float				_Zg;          			// [m]
        /// <summary>
        /// Indices 0–2 are K1–K3 and 3–5 are Kr1–Kr3. Init replaces these zeros with -1 unless a
        /// subclass overrides Init without calling it.
        /// </summary>
        double[] _k = new double[6];         // Translational and rotational stiffness along local axes

		#endregion
		#region "Properties"

		[SavedToDb("GeometryRestraint")]
		[Serialize]
		public MechanicalTypeEnum MechanicalType
		{
			get
			{
				return _mechanicalType;
			}
			set
			{
				_mechanicalType = value;
			}
		}

		/// <summary>
		/// The setter stores the given array reference as is and raises no modified flag. K1 to Kr3
		/// index it from 0 to 5, so it needs at least six entries.
		/// </summary>
		[SavedToDb("GeometryRestraint")]
		[Serialize]
        public double[] K
        {
            get
            {
                return this._k;
            }
            set
            {
                this._k = value;
            }
        }

		/// <summary>
		/// Each instance starts with its own empty list. Changing keys or parent data here does not
		/// raise IsGeometryModified.
		/// </summary>
		public virtual List<int> RestraintKeys
		{
			get; set;
		} = new List<int>();

        public virtual int ParentKey { get; set; }
		public virtual ElementTypeEnum ParentType { get; set; }
        public virtual int ParentEdge { get; set; }

		/// <summary>
		/// MaterialKey, H, LoadConditionKey and Zg raise IsGeometryModified on every write, even
		/// when the value is unchanged.
		/// </summary>
		public virtual int MaterialKey
		{
			get
			{
				return _MaterialKey;
			}
			set
			{
				_MaterialKey = value;
				IsGeometryModified = true;
			}
		}

		public virtual float H
		{
			get
			{
				return _h;
			}
			set
			{
				_h = value;
				IsGeometryModified = true;
			}
		}

		public virtual int LoadConditionKey
		{
			get 
			{ 
				return _LoadConditionKey; 
			}
			set 
			{ 
				_LoadConditionKey = value;
				IsGeometryModified = true;
			}
		}

		public virtual float Zg
		{
			get 
			{ 
				return _Zg;
			}
			set 
			{ 
				_Zg = value;
				IsGeometryModified = true;
			}
		}
		/// <summary>
		/// Order matters: the field is stored before SetRestraintK reads it, and K is rewritten
		/// before RefreshAttributeProperty runs. A subclass refresh therefore sees both the new
		/// behaviour and the new K value.
		/// </summary>
		public virtual MechanicalBehaviourTypeEnum U1mechBehaviourType
		{
			get
			{
				return _U1mechBehaviourType;
			}
			set
			{
				_U1mechBehaviourType = value;
				SetRestraintK(0, ref _U1mechBehaviourType);
                RefreshAttributeProperty();
			}
		}

        /// <summary>
        /// Writes the K value for behaviour m at index i and marks the geometry modified. An elastic
        /// direction stays elastic, with K at 0 until its stiffness is typed.
        /// </summary>
        void SetRestraintK(int i, ref MechanicalBehaviourTypeEnum m)
        {
            // Any other enum value leaves K[i] untouched, but the modified flag below is raised
            // anyway. m is only read.
            switch (m)
            {
                case MechanicalBehaviourTypeEnum.Fixed:
                    // -1 marks a blocked direction rather than a stiffness; for example, U1 Fixed
                    // makes K1 read -1.
                    K[i] = -1.0;
                    break;
                case MechanicalBehaviourTypeEnum.Free:
                    K[i] = 0.0;
                    break;
                case MechanicalBehaviourTypeEnum.Elastic:
                    K[i] = 0.0;
                    break;
            }
            IsGeometryModified = true;
        }

        /// <summary>
        /// Writes K[0] without touching U1's behaviour. A value set while U1 is Fixed replaces the
        /// -1 marker while U1 still reads Fixed.
        /// </summary>
        public virtual double K1
		{
			get
			{
                return this._k[0];
			}
			set
			{
                this._k[0] = value;
                IsGeometryModified = true;
			}
		}

		public virtual MechanicalBehaviourTypeEnum U2mechBehaviourType
		{
			get
			{
				return _U2mechBehaviourType;
			}
			set
			{
				_U2mechBehaviourType = value;
				SetRestraintK(1, ref _U2mechBehaviourType);
				RefreshAttributeProperty();
			}
		}

        public virtual double K2
		{
			get
			{
				return this._k[1];
			}
			set
			{
				this._k[1] = value;
                IsGeometryModified = true;
			}
		}

		public virtual MechanicalBehaviourTypeEnum U3mechBehaviourType
		{
			get
			{
				return _U3mechBehaviourType;
			}
			set
			{
				_U3mechBehaviourType = value;
				SetRestraintK(2, ref _U3mechBehaviourType);
				RefreshAttributeProperty();
			}
		}

        public virtual double K3
		{
			get
			{
				return this._k[2];
			}
			set
			{
                this._k[2] = value;
                IsGeometryModified = true;
			}
		}
		public virtual MechanicalBehaviourTypeEnum R1mechBehaviourType
		{
			get
			{
				return _R1mechBehaviourType;
			}
			set
			{
				_R1mechBehaviourType = value;
                SetRestraintK(3, ref _R1mechBehaviourType);
                RefreshAttributeProperty();
			}
		}

        public virtual double Kr1
		{
			get
			{
                return this._k[3];
			}
			set
			{
                this._k[3] = value;
                IsGeometryModified = true;
			}
		}

		public virtual MechanicalBehaviourTypeEnum R2mechBehaviourType
		{
			get
			{
				return _R2mechBehaviourType;
			}
			set
			{
				_R2mechBehaviourType = value;
                SetRestraintK(4, ref _R2mechBehaviourType);
                RefreshAttributeProperty();
			}
		}

        public virtual double Kr2
		{
			get
			{
                return this._k[4];
			}
			set
			{
                this._k[4] = value;
                IsGeometryModified = true;
			}
		}

		public virtual MechanicalBehaviourTypeEnum R3mechBehaviourType
		{
			get
			{
				return _R3mechBehaviourType;
			}
			set
			{
				_R3mechBehaviourType = value;
                SetRestraintK(5, ref _R3mechBehaviourType);
                RefreshAttributeProperty();
			}
		}

        public virtual double Kr3
		{
			get
			{
                return this._k[5];
			}
			set
			{
                this._k[5] = value;
                IsGeometryModified = true;
			}
		}



		#endregion
		#region "Construction"
		
		/// <summary>
		/// The virtual Init call dispatches to a subclass override, which runs before that
		/// subclass's constructor body.
		/// </summary>
		public GeometryRestraint()
		{
			Init();
		}

		public virtual void Init()
		{
            IsGeometryModified = true;
			TypeElem = ElementTypeEnum.GeometryRestraint;
			// Every entry starts at the Fixed marker -1, while this code leaves the six behaviour
			// fields at their default enum value. A new array is assigned, so a reference taken
			// earlier from K no longer tracks this object.
			this.K = new double[] { -1.0, -1.0, -1.0, -1.0, -1.0, -1.0 };
		}
		#endregion
	}
}
