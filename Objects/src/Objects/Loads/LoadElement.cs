/*
 * Abstract base for a load placed on a single structural element. It keeps the element and
 * template links in private fields behind mostly virtual properties. It also turns a load into one
 * spreadsheet row whose cells line up with the static header lists. Subclasses supply the type
 * label, the description strings and the load points, and GetExcelValues builds the row from them.
 */
using System.Collections.Generic;
using ExcelLibrary.Excel;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System;

namespace Objects.Loads
{
    public abstract class LoadElement
    {
        /// <summary>
        /// Subclasses that override the virtual properties still store their values in these base
        /// fields through the base accessors.
        /// </summary>
        private int _key;
        private int _parentKey;
        private int _elementKey;
        private ElementTypeEnum _elementType;
        private int _idLoadTemplate;
        private LoadElementDirectionEnum _LoadElementDirection;
        private Vector3 _direction;

        public virtual int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public virtual int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }
        public virtual int ElementKey
        {
            get { return _elementKey; }
            set { _elementKey = value; }
        }
        public virtual ElementTypeEnum ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }
        public virtual int IdLoadTemplate
        {
            get { return _idLoadTemplate; }
            set { _idLoadTemplate = value; }
        }

        /// <summary>
        /// Direzione del carico. 
        /// N.B. Il carico concentrato può avere diverse direzioni, quindi 
        /// approfitto di questo campo.
        /// In caso di carichi distribuiti, destinato ad uso futuro.
        /// </summary>
        public LoadElementDirectionEnum LoadElementDirection
        {
            get { return _LoadElementDirection; }
            set { _LoadElementDirection = value; }
        }

        /// <summary>
        /// Direzione del carico concentrato nei casi speciali
        /// in cui a fronte di una uguale distribuzione dei carichi
        /// si voglia applicare su nodi diversi delle direzioni diverse.
        /// N.B. Questo campo è riservato ai carichi concentrati.
        /// </summary>
        public  Vector3 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// The base version returns "non definito". GetExcelValues writes this result into the
        /// TypeLoad column, so a subclass that does not override it exports that text.
        /// </summary>
        public virtual string GetTipoCarico()
        {
            return "non definito";
        }
        public virtual string GetTipoCaricoDescrizione()
        {
            return "non definito";
        }
        public virtual string GetInfoCarico(string nameTemplate)
        {
            return "non definito";
        }
        public virtual string GetInfoCaricoDescrizione(string nameTemplate)
        {
            return "non definito";
        }

        /// <summary>
        /// Returning null here makes GetExcelValues write "-" in both point columns. A subclass can
        /// return one or two points to fill them.
        /// </summary>
        public virtual Vector3[] GetPoints()
        {
            return null;
        }

        /// <summary>
        /// Six columns whose order must match the cells added by GetExcelValues and the six entries
        /// of GetExcelHeadersDimension.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeaders()
        {
            return new List<ExcelHeader>() {
                 new ExcelHeader("TypeLoad", ExcelHeaderTypeEnum.String),
                 new ExcelHeader("LoadName", ExcelHeaderTypeEnum.String),
                 new ExcelHeader("IdElement", ExcelHeaderTypeEnum.String),
                 new ExcelHeader("TypeElement", ExcelHeaderTypeEnum.String),
                 new ExcelHeader("Point1", ExcelHeaderTypeEnum.String),
                 new ExcelHeader("Point2", ExcelHeaderTypeEnum.String)
            };
        }

        /// <summary>
        /// One Unitless entry for each of the six header columns, in the same order.
        /// </summary>
        public static List<object> GetExcelHeadersDimension()
        {
            return new List<object> { DefaultValues.Unitless, DefaultValues.Unitless, DefaultValues.Unitless, DefaultValues.Unitless, DefaultValues.Unitless, DefaultValues.Unitless };
        }

        /// <summary>
        /// The row starts with four cells: type label, template name, element key and element type.
        /// The point cells follow, depending on how many points GetPoints returns.
        /// </summary>
        public List<object> GetExcelValues(string nameTemplate)
        {
            List<object> ret = new List<object>();
            ret.Add(GetTipoCarico());
            ret.Add(nameTemplate);
            ret.Add(ElementKey.ToString());
            ret.Add(ElementType.ToString());
            Vector3[] points = GetPoints();
            if (points == null)
            {
                ret.Add("-");
                ret.Add("-");
                return ret;
            }
            // With one point, the point's text goes in Point1 and "-" goes in Point2.
            if (points.Length == 1)
            {
                ret.Add(points[0].ToString());
                ret.Add("-");
                return ret;
            }
            if (points.Length == 2)
            {
                ret.Add(points[0].ToString());
                ret.Add(points[1].ToString());
                return ret;
            }
            // An empty array, or one with three or more points, reaches this line, and the row
            // then has only its first four cells.
            return ret;
        }
    }
}
