/*
 * Describes a pendentive element by three radii, two thicknesses, a base angle and a top cut
 * level, plus integer keys that link it to nodes, quads, vertices, a masonry material and an area
 * load template. The editable values are exposed through attributed properties that carry
 * category, dimension and validation metadata for a property grid. GetPhiMax turns Zsup and Ray3
 * into an angle in radians, and GetR1top and GetR2top scale Ray1 and Ray2 by its cosine to get the
 * radii at the top cut. The key-list overrides hand back the stored collections themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    public class Pendentive : Element
    {
        /// <summary>
        /// Init sizes this to 10 slots; ToString reads indexes 0 and 1, so an array assigned
        /// through NodeKeys needs at least two entries.
        /// </summary>
        private int[] _nodeKeys;
        private int _loadTemplateKey;
        private int _materialKey;
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private float _ray1;
        private float _ray2;
        private float _ray3;
        /// <summary>
        /// Starts at 90, the upper end of the 50 to 90 interval declared on Alpha.
        /// </summary>
        private float _alpha = 90f;
        private float _zsup;
        private float _thicknessTop;
        private float _thicknessBottom;
        #region PropertyGrid
        [Category("Geometry")]
        [DisplayName("ThicknessBottom")]
        [Description("Thickness at bottom section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]
        public float ThicknessBottom { get => _thicknessBottom; set => _thicknessBottom = value; }

        [Category("Geometry")]
        [DisplayName("ThicknessTop")]
        [Description("Thickness at top section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]
        public float ThicknessTop { get => _thicknessTop; set => _thicknessTop = value; }

        /// <summary>
        /// Compared against Ray3 in GetPhiMax, so it must use the same length unit.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Zsup")]
        [Description("Z-level of top cut-section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.None)]
        public float Zsup { get => _zsup; set => _zsup = value; }

        [Category("Geometry")]
        [DisplayName("Alpha")]
        [Description("Angle at base section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Angle)]
        [ValidationAttribute(ValidationTypeEnum.Interval, MaxValue = 90, MinValue = 50)]
        public float Alpha { get => _alpha; set => _alpha = value; }

        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TemplateAttribute(PurposeTypeEnum.MasonryMaterial, false)]
        public int MaterialKey { get => _materialKey; set => _materialKey = value; }

        [Category("Load")]
        [DisplayName("AreaLoad")]
        [Description("LoadTemplate area applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TemplateAttribute(PurposeTypeEnum.AreaLoad, false)]
        public int LoadTemplateKey { get => _loadTemplateKey; set => _loadTemplateKey = value; }


        [Browsable(false)]
        public int[] NodeKeys { get => _nodeKeys; set => _nodeKeys = value; }

        [Browsable(false)]
        public List<int> QuadKeys { get => _quadKeys; set => _quadKeys = value; }
        [Browsable(false)]
        public List<int> VertexKeys { get => _vertexKeys; set => _vertexKeys = value; }


        [Category("Geometry")]
        [DisplayName("Ray1")]
        [Description("Ray1 at bottom section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]
        public float Ray1 { get => _ray1; set => _ray1 = value; }

        [Category("Geometry")]
        [DisplayName("Ray2")]
        [Description("Ray2 at bottom section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]
        public float Ray2 { get => _ray2; set => _ray2 = value; }

        [Category("Geometry")]
        [DisplayName("Ray3")]
        [Description("Ray3 in Z-direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]
        public float Ray3 { get => _ray3; set => _ray3 = value; }
        #endregion
        /// <summary>
        /// Every new instance starts flagged as geometry-modified, typed as a pendentive and
        /// holding a zero-filled node array.
        /// </summary>
        public Pendentive() => Init();
        private void Init()
        {
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.Pendentive;
            _nodeKeys = new int[10];

        }

        /// <summary>
        /// Returns the angle in radians, from 0 to π/2, at which the cut Zsup meets the Z radius
        /// Ray3; for example Ray3 = 2 and Zsup = 1 give asin(0.5) ≈ 0.524.
        /// </summary>
        public float GetPhiMax() 
        {
            float fi;
            // Checking Zsup above Ray3 first keeps the Asin argument at or below 1, which would
            // otherwise yield NaN; it also catches Ray3 = 0 with a positive Zsup.
            if (_zsup > _ray3)
            {
                fi = (float)Math.PI/2; //90 deg
            }
            else if (_zsup > 0)
            {
                fi = (float)Math.Asin(_zsup / _ray3);
            }
            else
            {
                // A cut at or below the base gives no angle, so the top radii equal the base
                // radii.
                fi = 0;
            }
            return fi;
        }
        public float GetR1top()
        {
            // Example: Ray1 = 4 and phi ≈ 0.524 give 4 × 0.866 ≈ 3.46. At phi = π/2 the float
            // cosine can be a tiny negative value, and a negative Ray1 also gives a negative
            // product; the clamp turns both into 0.
            float R1top = _ray1 * (float)Math.Cos(GetPhiMax());
            if (R1top < 0)
                R1top = 0;
            return R1top;
        }

        public float GetR2top()
        {
            // Same scaling and clamp as GetR1top, applied to Ray2.
            float R2top = _ray2 * (float)Math.Cos(GetPhiMax());
            if (R2top < 0)
                R2top = 0;
            return R2top;
        }

        public override string ToString()
        {
            // Lists only the first two node keys; with a freshly constructed instance both print
            // as 0.
            return "Pendentive, Id=" + Name + ", n1=" + _nodeKeys[0].ToString() +
                   ", n2=" + _nodeKeys[1].ToString() +
                   ", R1=" + _ray1.ToString() + ", R2=" + _ray2.ToString() +", R3=" + _ray3.ToString();
        }
        public override int[] GetNodeKeysList()
        {
            // Returns the stored array itself, so changes made by the caller alter this element's
            // keys.
            return _nodeKeys;
        }

        public override List<int> GetQuadKeysList()
        {
            // Returns the stored list itself, as GetNodeKeysList does for nodes.
            return _quadKeys;
        }

        public override List<int> GetVertexKeysList()
        {
            // Returns the stored list itself, as GetNodeKeysList does for nodes.
            return _vertexKeys;
        }
    }
}
