/*
 * Models a restraint attached to a single node, on top of the six-direction behaviour and
 * stiffness state it inherits. Each U/R behaviour override only forwards to the base setter. That
 * setter rewrites the matching K entry and then calls back into RefreshAttributeProperty here, so
 * the browsable flags of the stiffness properties track the chosen behaviours. The single
 * restraint key is kept in the inherited RestraintKeys list. The node key sits in a private field
 * that GetNodeKeysList hands out. Draw renders a small box under a given point, one quad face at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using XNALibrary;
using XNALibrary.UIDeviceControl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XNALibrary.Geometry;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects
{
	/// <summary>
	/// Point restraint with one node key and one restraint key. It uses the base stiffness entries
	/// 0–2 for U1–U3 and 3–5 for R1–R3.
	/// </summary>
	[DisplayName("GeometryPointRestraint")]
	[Serializable()]
	public class GeometryPointRestraint : GeometryRestraint
	{
		/// <summary>
		/// Node the restraint sits on; it is -1 when the parameterless constructor is used.
		/// </summary>
		private int _nodeKey;
        /// <summary>
        /// Passes to SetBrowsableAttribute, for each of the six stiffness properties, whether its
        /// direction's behaviour is Elastic. For example, with U1 Fixed and U2 Elastic, K1 gets
        /// false and K2 gets true. The base behaviour setters call this after every change.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            SetBrowsableAttribute("K1", U1mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("K2", U2mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("K3", U3mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("Kr1", R1mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("Kr2", R2mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("Kr3", R3mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            // With raisesTheEvent false, only the six flags are set and the Element implementation
            // is not called.
            if (raisesTheEvent) base.RefreshAttributeProperty();
        }

        /// <summary>
        /// Plain accessor over _nodeKey with no validation. Any int, including -1, is accepted and
        /// later returned by GetNodeKeysList.
        /// </summary>
        [CategoryAttribute("Parent"),
        DisplayNameAttribute("Node"),
        DescriptionAttribute("Tag identifier of Node"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
        public int NodeKey
		{
			get
			{
				return _nodeKey;
			}
			set
			{
				_nodeKey = value;
			}
		}
        /// <summary>
        /// Single-key view of the inherited RestraintKeys list. Reading gives its first entry, or 0
        /// when the list is empty. Writing clears the list and stores only the new value, so extra
        /// keys are dropped. Example: keys [7, 9] read as 7, and setting 4 leaves [4].
        /// </summary>
        [CategoryAttribute("Parent"),
        DisplayNameAttribute("Restraint"),
        DescriptionAttribute("Key of restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
        public int RestraintKey
        {
            get
            {
                return RestraintKeys.FirstOrDefault();
            }
            set
            {
                RestraintKeys.Clear();
                RestraintKeys.Add(value);
            }
        }

        /// <summary>
        /// Re-declares the base height only to attach the Positive validation, length dimension and
        /// storage attributes. The base setter still marks the geometry modified.
        /// </summary>
        [CategoryAttribute("Geometry"),
        DisplayNameAttribute("H"),
        DescriptionAttribute("Height of transversal section"),
        ReadOnly(false),
        Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
        public override float H
		{
			get
			{
				return base.H;
			}
			set
			{
				base.H = value;
			}
		}

		// ------------------------------

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("U1"),
		DescriptionAttribute("Translational mechanical behavior along local direction 1 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
		public override MechanicalBehaviourTypeEnum U1mechBehaviourType
		{
			get
			{
				return base.U1mechBehaviourType;
			}
			// The base setter rewrites K1 (index 0) from the new behaviour, so a K1 value set
			// before this is overwritten. When restoring state, set the behaviour first and the
			// stiffness after it.
			set
			{
				base.U1mechBehaviourType = value;
			}
		}

		/// <summary>
		/// Unlike the behaviour properties, the six stiffness overrides carry Serialize but not
		/// SavedToDb. Their values live in the base K array, which carries both.
		/// </summary>
		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("K1"),
		DescriptionAttribute("Translational stiffness along local direction 1 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [Dimension(DimensionalFigureEnum.Stiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public override double K1
		{
			get
			{
				// Reads K[0]. For a Fixed U1 this is the -1 marker written by SetRestraintK, not a
				// stiffness.
				return base.K1;
			}
			set
			{
				base.K1 = value;
			}
		}

		// ------------------------------

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("U2"),
		DescriptionAttribute("Translational mechanical behavior along local direction 2 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
		public override MechanicalBehaviourTypeEnum U2mechBehaviourType
		{
			get
			{
				return base.U2mechBehaviourType;
			}
			set
			{
				// Same pattern as U1, on index 1, so any earlier K2 is overwritten.
				base.U2mechBehaviourType = value;
				
			}
		}

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("K2"),
		DescriptionAttribute("Translational stiffness along local direction 2 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [Dimension(DimensionalFigureEnum.Stiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public override double K2
		{
			get
			{
				return base.K2;
			}
			set
			{
				base.K2 = value;
			}
		}

		// ------------------------------

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("U3"),
		DescriptionAttribute("Translational mechanical behavior along local direction 3 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
		public override MechanicalBehaviourTypeEnum U3mechBehaviourType
		{
			get
			{
				return base.U3mechBehaviourType;
			}
			set
			{
				// Same pattern on index 2, overwriting K3.
				base.U3mechBehaviourType = value;
			}
		}

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("K3"),
		DescriptionAttribute("Translational stiffness along local direction 3 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [Dimension(DimensionalFigureEnum.Stiffness)]    // stiffness
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public override double K3
		{
			get
			{
				return base.K3;
			}
			set
			{
				base.K3 = value;
			}
		}

		// ------------------------------

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("R1"),
		DescriptionAttribute("Rotational mechanical behavior along local direction 1 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
		public override MechanicalBehaviourTypeEnum R1mechBehaviourType
		{
			get
			{
				return base.R1mechBehaviourType;
			}
			set
			{
				// Same pattern on index 3, overwriting Kr1.
				base.R1mechBehaviourType = value;
			}
		}

		/// <summary>
		/// Rotational stiffnesses occupy K[3] to K[5] and use the rotational stiffness dimension
		/// instead of the translational one.
		/// </summary>
		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("Kr1"),
		DescriptionAttribute("Rotational stiffness along local direction 1 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)] // moment
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public override double Kr1
		{
			get
			{
				return base.Kr1;
			}
			set
			{
				base.Kr1 = value;
			}
		}

		// ------------------------------

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("R2"),
		DescriptionAttribute("Rotational mechanical behavior along local direction 2 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
		public override MechanicalBehaviourTypeEnum R2mechBehaviourType
		{
			get
			{
				return base.R2mechBehaviourType;
			}
			set
			{
				// Same pattern on index 4, overwriting Kr2.
				base.R2mechBehaviourType = value;
			}
		}

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("Kr2"),
		DescriptionAttribute("Rotational stiffness along local direction 2 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)] // moment
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public override double Kr2
		{
			get
			{
				return base.Kr2;
			}
			set
			{
				base.Kr2 = value;
			}
		}

		// ------------------------------

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("R3"),
		DescriptionAttribute("Rotational mechanical behavior along local direction 1 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [SavedToDb("dbo.GeometryPointRestraint")]
        [Serialize]
		public override MechanicalBehaviourTypeEnum R3mechBehaviourType
		{
			get
			{
				return base.R3mechBehaviourType;
			}
			set
			{
				// Same pattern on index 5, overwriting Kr3.
				base.R3mechBehaviourType = value;
			}
		}

		[CategoryAttribute("Restraint"),
		DisplayNameAttribute("Kr3"),
		DescriptionAttribute("Rotational stiffness along local direction 3 of the restraint"),
		ReadOnly(false),
		Browsable(true)]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)] // moment
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public override double Kr3
		{
			get
			{
				return base.Kr3;
			}
			set
			{
				base.Kr3 = value;
			}
		}

        float _b = 100;		// [m]


		/// <summary>
		/// The base constructor has already run Init through virtual dispatch, so Init runs twice.
		/// Both runs only set the modified flag and the element type.
		/// </summary>
		public GeometryPointRestraint(int NodeKey)
		{
			_nodeKey = NodeKey;
			Init();
		}
		
        /// <summary>
        /// Creates a restraint not yet tied to a node, marked by node key -1.
        /// </summary>
        public GeometryPointRestraint()
		{
			_nodeKey = -1;
            Init();
		}

		/// <summary>
		/// Replaces the base Init without calling it, so the base's six -1 entries are never
		/// written. K keeps the six zeros from its field initializer until a behaviour or stiffness
		/// is set.
		/// </summary>
		public override void Init()
		{
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.GeometryPointRestraint;


		}

		/// <summary>
		/// Draws a 50 × 50 × 25 box whose top face is centred on Point and whose bottom lies 25
		/// units lower along z. Each of the six quads is first outlined in black with Polyline,
		/// then filled with Color by Patch.
		/// </summary>
		public void Draw(ref GraphicsDevice dev, ref Camera Camera, Vector3 Point, float R, int Nz, int Np, Color Color)
		{
			// V1–V4 are the top corners, in the plane of Point. For Point (0,0,0) they run
			// (-25,-25,0), (25,-25,0), (25,25,0), (-25,25,0), counterclockwise seen from +z.
			Vector3 V1 = Point + new Vector3(-25.0f, -25.0f, 0.0f);
            Vector3 V2 = Point + new Vector3(25.0f, -25.0f, 0.0f);
            Vector3 V3 = Point + new Vector3(25.0f, 25.0f, 0.0f);
            Vector3 V4 = Point + new Vector3(-25.0f, 25.0f, 0.0f);

            // V5–V8 repeat the same x and y offsets 25 units lower.
            Vector3 V5 = Point + new Vector3(-25.0f, -25.0f, -25.0f);
            Vector3 V6 = Point + new Vector3(25.0f, -25.0f, -25.0f);
            Vector3 V7 = Point + new Vector3(25.0f, 25.0f, -25.0f);
            Vector3 V8 = Point + new Vector3(-25.0f, 25.0f, -25.0f);

            Vector3[] Vtcs;

            Vtcs = new Vector3[4];
            
            Vtcs[0] = V1;
            Vtcs[1] = V2;
            Vtcs[2] = V3;
            Vtcs[3] = V4;

            Polyline.Draw(ref Vtcs, true, Color.Black, false);
            Patch.Draw(ref Vtcs, Color, 1.0f, true);
            Vtcs = null;
            
            // The bottom face lists V8, V7, V6, V5, the reverse of the top order, so by the
            // right-hand rule its normal points to -z. Every face here is ordered so its normal
            // points out of the box.
            Vtcs = new Vector3[4];
            Vtcs[0] = V8;
            Vtcs[1] = V7;
            Vtcs[2] = V6;
            Vtcs[3] = V5;
            Polyline.Draw(ref Vtcs, true, Color.Black, false);
            Patch.Draw(ref Vtcs, Color, 1.0f, true);
            Vtcs = null;

            // The side faces follow: y = -25 here, then x = +25, y = +25 and x = -25. Each starts
            // at a bottom corner; for this face, (V6−V5)×(V2−V5) = (0,−1250,0), pointing outward.
            Vtcs = new Vector3[4];
            Vtcs[0] = V5;
            Vtcs[1] = V6;
            Vtcs[2] = V2;
            Vtcs[3] = V1;
            Polyline.Draw(ref Vtcs, true, Color.Black, false);
            Patch.Draw(ref Vtcs, Color, 1.0f, true);
            Vtcs = null;

            Vtcs = new Vector3[4];
            Vtcs[0] = V6;
            Vtcs[1] = V7;
            Vtcs[2] = V3;
            Vtcs[3] = V2;
            Polyline.Draw(ref Vtcs, true, Color.Black, false);
            Patch.Draw(ref Vtcs, Color, 1.0f, true);
            Vtcs = null;

            Vtcs = new Vector3[4];
            Vtcs[0] = V7;
            Vtcs[1] = V8;
            Vtcs[2] = V4;
            Vtcs[3] = V3;
            Polyline.Draw(ref Vtcs, true, Color.Black, false);
            Patch.Draw(ref Vtcs, Color, 1.0f, true);
            Vtcs = null;

            Vtcs = new Vector3[4];
            Vtcs[0] = V8;
            Vtcs[1] = V5;
            Vtcs[2] = V1;
            Vtcs[3] = V4;
            Polyline.Draw(ref Vtcs, true, Color.Black, false);
            Patch.Draw(ref Vtcs, Color, 1.0f, true);
            Vtcs = null;

		}

        /// <summary>
        /// Builds a new one-element array on every call. After the parameterless constructor the
        /// entry is -1.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return new int[] { _nodeKey };
        }

        /// <summary>
        /// Returns the RestraintKeys list itself, not a copy. Changes the caller makes show up in
        /// RestraintKey and in later calls.
        /// </summary>
        public override List<int> GetRestraintKeysList()
        {
            return RestraintKeys;
        }
    }
}
