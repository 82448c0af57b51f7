/*
 * Holds a load applied to an element: the key of its load template, the key of the element it acts
 * on, and the load direction, which defaults to (0, 0, 1).
 */
using Microsoft.Xna.Framework;
using System;
using System.ComponentModel;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    public class GeometryLoad: Element
    {

        int _loadTemplateKey;
        [Category("Load"),
        DisplayName("Chiave"),
        Description("Chiavi identificativa del carico"),
        ReadOnly(false)]
        public int LoadTemplateKey
        {
            get { return _loadTemplateKey; }

            set { _loadTemplateKey = value; }
        }

        private Vector3 _direction;

        [Category("Load"),
        DisplayName("Direzione"),
        Description("Direzione del carico"),
        ReadOnly(false)]
        public Vector3 Direction
        {
            get { return _direction; }

            set { _direction = value; }
        }

        int _elementKey;
        [ReadOnly(true)]
        public int ElementKey
        {
            get { return _elementKey; }

            set { _elementKey = value; }
        }
        public GeometryLoad() : base()
        {
            this.Init();
        }

        /// <summary>
        /// Init runs before the fields are assigned, so the direction passed in replaces the (0, 0,
        /// 1) default. It is stored as given, without normalizing.
        /// </summary>
        public GeometryLoad(int loadTemplateKey,int elementkey,Vector3 direction):base()
        {
            this.Init();
            _loadTemplateKey = loadTemplateKey;
            _elementKey = elementkey;
            _direction = direction;
        }
        /// <summary>
        /// Only the direction gets a default here. Both keys stay 0 unless the full constructor
        /// sets them.
        /// </summary>
        void Init()
        {
            _direction = new Vector3(0,0,1);
        }
    }//CLASS
}//NAMESPACE
