/*
 * Describes a drawing layer: key, name, visibility, lock, colour, thickness, enabled flag,
 * material keys and DXF mapping settings for lines, 3D faces and polyface meshes, and a truss
 * area. The colour is held once as an XNA Color and exposed twice: through Color, and through
 * color as System.Drawing.Color, which is the member tagged to serialize as "Color". Conversion
 * between the two treats alpha zero as having no colour. Persisted members name the
 * "dbo.GroupTable" table.
 */
using Microsoft.Xna.Framework;
namespace Objects.Object
{
    using System;
    using TeltaZo;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Tipi;

   
    [Serializable]
    public class Layer
    {
        // Fields
        private int _key;
        private string _name;
        private bool _isVisible;
        private bool _isLocked;
        private Color _color;
        /// <summary>
        /// Field initializers run for both constructors, so every layer starts with thickness 50
        /// and enabled.
        /// </summary>
        private float _thickness = 50;
        private bool _isEnabled = true;
        private bool _isInDxf;
        private int _materialKey_Line;
        private int _materialKey_3DFace;
        private int _materialKey_PolyFaceMesh;
        // Methods
        public bool IsInDxf
        {
            get { return _isInDxf;}
            set { _isInDxf = value; }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        /// <summary>A frozen layer is not drawn, even when visible.</summary>
        public bool FrozenLayer { get; set; }
        /// <summary>A layer of physical members (drawn as extrusions), as opposed to reference lines.</summary>
        public bool IsPhisicalLayer { get; set; }

        /// <summary>
        /// Leaves name null, colour all zero (which color reports as null), and the layer neither
        /// visible nor locked.
        /// </summary>
        public Layer()
        {
        }

        /// <summary>
        /// IsLocked defaults to true, so a layer built from only a name and colour starts visible
        /// and locked.
        /// </summary>
        public Layer(string Name, Color Color, bool IsVisible = true, bool IsLocked=true)
        {
            this._name = Name;
            this._color = Color;
            this._isVisible = IsVisible;
            this._isLocked = IsLocked;
        }

        // Properties
        [Serialize("Key"), IndexDb(true), SavedToDb("dbo.GroupTable")]
        public int Key
        {
            get
            {
                return this._key;
            }
            set
            {
                this._key = value;
            }
        }

        [Serialize("Name"), SavedToDb("dbo.GroupTable")]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        [Serialize("IsVisible"), SavedToDb("dbo.GroupTable")]
        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                this._isVisible = value;
            }
        }

        [Serialize("IsLocked"), SavedToDb("dbo.GroupTable")]
        public bool IsLocked
        {
            get
            {
                return this._isLocked;
            }
            set
            {
                this._isLocked = value;
            }
        }

        [SavedToDb("dbo.GroupTable"), Name("Color")]
        public Color Color
        {
            get
            {
                return this._color;
            }
            set
            {
                this._color = value;
            }
        }

        /// <summary>
        /// Thickness, the material keys, the DXF enums and TrussArea carry no Serialize or
        /// SavedToDb attribute here.
        /// </summary>
        public float Thickness
        {
            get
            {
                return this._thickness;
            }
            set
            {
                this._thickness = value;
            }
        }

        public int MaterialKey_Line
        {
            get
            {
                return this._materialKey_Line;
            }
            set
            {
                this._materialKey_Line = value;
            }
        }
        public int MaterialKey_3DFace
        {
            get
            {
                return this._materialKey_3DFace;
            }
            set
            {
                this._materialKey_3DFace = value;
            }
        }
        public int MaterialKey_PolyFaceMesh
        {
            get
            {
                return this._materialKey_PolyFaceMesh;
            }
            set
            {
                this._materialKey_PolyFaceMesh = value;
            }
        }
        public DxfLineEnum DxfLine
        {
            get; set;
        }
        public Dxf3DFaceEnum Dxf3DFacePolygon
        {
            get; set;
        }
        public DxfPolyfaceMeshEnum DxfPolyfaceMesh
        {
            get; set;
        }
        public float TrussArea { get; set; } = 1.0f;
        [Serialize("Color")]
        public System.Drawing.Color color
        {
            get
            {
                // Alpha zero means no colour. For example, (10, 20, 30, 0) returns the null value,
                // while (255, 0, 0, 255) becomes FromArgb(255, 255, 0, 0), with alpha passed
                // first.
                if(this._color.A!= 0)
                    return System.Drawing.Color.FromArgb(_color.A, _color.R, _color.G, _color.B);
                return (System.Drawing.Color)Defs.Null;
            }
            set
            {
                // A null input stores default(Color), which has alpha zero, so the getter gives
                // the null value back and the round trip is preserved. Otherwise the channels are
                // copied one by one, including alpha.
                this._color = TeltaZo.ColorUti.IsNull(value) ? new Color() : new Color(value.R, value.G, value.B, value.A);
            }
        }
        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public short DXFindexColour { get; set; } = 1;
    }
}
