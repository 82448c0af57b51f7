/*
 * Abside is a serializable Element subtype that stores its topology as key collections (quads,
 * vertices, geometry line restraints and a node array) alongside two thicknesses, a top elevation,
 * material and load-template keys and three radius values. The Get...KeysList overrides return the
 * same list and array instances that the properties expose, so any caller that edits a returned
 * collection edits the element itself. Construction runs Init, which flags the geometry as
 * modified, sets the element type and allocates the node key array.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Tipi;


namespace Objects
{
    /// <summary>
    /// Proprietà base di un elemento 
    /// </summary>
    [Serializable]
    public class Abside : Element
    {
        /// <summary>
        /// Each key list starts out empty rather than null; it becomes null only if a caller
        /// assigns null through its setter.
        /// </summary>
        private System.Collections.Generic.List<int> _quadKeys = new System.Collections.Generic.List<int>();
        private System.Collections.Generic.List<int> _vertexKeys = new System.Collections.Generic.List<int>();
        private System.Collections.Generic.List<int> _GeometryLineRestraintKeys = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Browsable(false) hides this list from property grids, while code can still read and
        /// replace it.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<int> GeometryLineRestraintKeys { get => _GeometryLineRestraintKeys; set => _GeometryLineRestraintKeys = value; }

        /// <summary>
        /// Init allocates ten entries. ToString reads entries 0 and 1, so any array assigned here
        /// needs at least two entries.
        /// </summary>
        private int[] _nodeKeys;
        private float _thicknessBottom;
        /// <summary>
        /// ReadOnly(true) shows the value in a property grid but blocks editing there; the setter
        /// still works from code.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        public float ThicknessBottom { get => _thicknessBottom; set => _thicknessBottom = value; }
        private float _thicknessTop;
        [System.ComponentModel.ReadOnly(true)]
        public float ThicknessTop { get => _thicknessTop; set => _thicknessTop = value; }
        private float _zsup;
        public float Zsup { get => _zsup; set => _zsup = value; }
        private int _materialKey;
        /// <summary>
        /// The ComponentModel attributes place this key under a "Material" category with the label
        /// "Key", and the grid allows editing.
        /// </summary>
        [System.ComponentModel.Category("Material")][System.ComponentModel.DisplayName("Key")][System.ComponentModel.Description("Key of material applied")][System.ComponentModel.ReadOnly(false)]
        public int MaterialKey { get => _materialKey; set => _materialKey = value; }

        private int _loadTemplateKey;
        [System.ComponentModel.Category("Loads")][System.ComponentModel.DisplayName("Key")][System.ComponentModel.Description("Key of loadTemplate applied")][System.ComponentModel.ReadOnly(false)]
        public int LoadTemplateKey { get => _loadTemplateKey; set => _loadTemplateKey = value; }
        [System.ComponentModel.ReadOnly(true)]
        public int[] NodeKeys { get => _nodeKeys; set => _nodeKeys = value; }

        [System.ComponentModel.ReadOnly(true)]
        public System.Collections.Generic.List<int> QuadKeys { get => _quadKeys; set => _quadKeys = value; }
        [System.ComponentModel.ReadOnly(true)]
        public System.Collections.Generic.List<int> VertexKeys { get => _vertexKeys; set => _vertexKeys = value; }

        #region Dimensioni principali
        [System.ComponentModel.Category("Geometry")][System.ComponentModel.DisplayName("Ray1")][System.ComponentModel.Description("First Ray")][System.ComponentModel.ReadOnly(false)]
        public float Ray1 { get => _ray1; set => _ray1 = value; }
        /// <summary>
        /// new float() is simply 0, so all three radii start at zero until they are set.
        /// </summary>
        private float _ray1 = new float();
        [System.ComponentModel.Category("Geometry")][System.ComponentModel.DisplayName("Ray2")][System.ComponentModel.Description("Second ray")][System.ComponentModel.ReadOnly(false)]
        public float Ray2 { get => _ray2; set => _ray2 = value; }
        private float _ray2 = new float();
        [System.ComponentModel.Category("Geometry")][System.ComponentModel.DisplayName("Ray3")][System.ComponentModel.Description("Third ray")][System.ComponentModel.ReadOnly(false)]
        public float Ray3 { get => _ray3; set => _ray3 = value; }

        private float _ray3 = new float();

        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public Abside()
        {
            Init();
        }

        /// inizializza
        void Init()
        {
            // A new element starts flagged as geometry-modified, so anything that checks this flag
            // treats it as not yet processed.
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.Abside;
            // Every slot starts at key 0 until real node keys are written.
            _nodeKeys = new int[10];
        }
        public override string ToString()
        {
            // For example, Name "A1" with node keys 5 and 7 gives "Id=A1, n1=5, n2=7".
            return "Id=" + Name + ", n1=" + _nodeKeys[0].ToString() + ", n2=" + _nodeKeys[1].ToString();
        }
        public override int[] GetNodeKeysList()
        {
            // This returns the live array, so writes through the result change this element's node
            // keys.
            return _nodeKeys;
        }
        public override System.Collections.Generic.List<int> GetQuadKeysList()
        {
            return _quadKeys;
        }
        public override System.Collections.Generic.List<int> GetVertexKeysList()
        {
            return _vertexKeys;
        }
        public override System.Collections.Generic.List<int> GetGeometryLineRestraintKeysList()
        {
            return _GeometryLineRestraintKeys;
        }

    }



}
