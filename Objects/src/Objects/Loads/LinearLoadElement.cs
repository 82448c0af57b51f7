/*
 * Declares two LoadElement subclasses and a plain wheel record. VaultLoadElement and
 * VehicleLoadElement override Key, ParentKey, ElementKey, ElementType and IdLoadTemplate only to
 * attach attributes, keeping every value in the base class. The vault version adds
 * SavedToDbAttribute for dbo.VaultLoadElement, while the vehicle version has only Serialize names.
 * Both return the template name unchanged as info text, plus a fixed type string and description.
 * VehicleLoadElement also groups points with point and wheel load lists, and WheelLoadElement
 * exposes its two end points through a two-slot array.
 */
using System.Collections.Generic;

using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;

using Microsoft.Xna.Framework;

namespace Objects.Loads
{
    /// <summary>
    /// Vault load applied
    /// </summary>
    [Serialize("HiStrA.Objects.VaultLoadElement")]
    public class VaultLoadElement : LoadElement
    {
        #region Key

        /// <summary>
        /// Key is also flagged with IndexDbAttribute(true); the other overridden properties in this
        /// class are not.
        /// </summary>
        [SavedToDbAttribute("dbo.VaultLoadElement")]
        [IndexDbAttribute(true)]
        [Serialize("Key")]
        public override int Key
        {
            get
            {
                return base.Key;
            }
            set
            {
                base.Key = value;
            }
        }

        #endregion

        #region ParentKey

        [SavedToDbAttribute("dbo.VaultLoadElement")]
        [Serialize("ParentKey")]
        public override int ParentKey
        {
            get
            {
                return base.ParentKey;
            }
            set
            {
                base.ParentKey = value;
            }
        }

        #endregion

        #region ElementKey

        [SavedToDbAttribute("dbo.VaultLoadElement")]
        [Serialize("ElementKey")]
        public override int ElementKey
        {
            get
            {
                return base.ElementKey;
            }
            set
            {
                base.ElementKey = value;
            }
        }

        #endregion

        #region ElementType

        [SavedToDbAttribute("dbo.VaultLoadElement")]
        [Serialize("ElementType")]
        public override ElementTypeEnum ElementType
        {
            get
            {
                return base.ElementType;
            }
            set
            {
                base.ElementType = value;
            }
        }

        #endregion

        #region IdLoadTemplate

        [SavedToDbAttribute("dbo.VaultLoadElement")]
        [Serialize("IdLoadTemplate")]

        public override int IdLoadTemplate
        {
            get
            {
                return base.IdLoadTemplate;
            }
            set
            {
                base.IdLoadTemplate = value;
            }
        }

        #endregion

        /// <summary>
        /// Both info methods echo nameTemplate, so the text for this load is just its template
        /// name, null included if null is passed.
        /// </summary>
        public override string GetInfoCarico(string nameTemplate)
        {
            return nameTemplate;
        }

        public override string GetInfoCaricoDescrizione(string nameTemplate)
        {
            return nameTemplate;
        }

        /// <summary>
        /// Restituisce il tipo di carico
        /// </summary>
        public override string GetTipoCarico()
        {
            // Fixed identifier returned for every vault load; GetTipoCaricoDescrizione gives the
            // readable form.
            return "VaultLoad";
        }

        public override string GetTipoCaricoDescrizione()
        {
            return "Vault load applied";
        }
    }

    /// <summary>
    /// Unlike VaultLoadElement, none of the overrides below carry SavedToDbAttribute; only
    /// Serialize names mark them.
    /// </summary>
    [Serialize("HiStrA.Objects.VehicleLoadElement")]
    public class VehicleLoadElement : LoadElement
    {
        #region Key

        [Serialize("Key")]
        public override int Key
        {
            get
            {
                return base.Key;
            }
            set
            {
                base.Key = value;
            }
        }

        #endregion

        #region ParentKey

        [Serialize("ParentKey")]
        public override int ParentKey
        {
            get
            {
                return base.ParentKey;
            }
            set
            {
                base.ParentKey = value;
            }
        }

        #endregion

        #region ElementKey

        [Serialize("ElementKey")]
        public override int ElementKey
        {
            get
            {
                return base.ElementKey;
            }
            set
            {
                base.ElementKey = value;
            }
        }

        #endregion   

        #region ElementType

        [Serialize("ElementType")]
        public override ElementTypeEnum ElementType
        {
            get
            {
                return base.ElementType;
            }
            set
            {
                base.ElementType = value;
            }
        }

        #endregion

        #region IdLoadTemplate

        [Serialize("IdLoadTemplate")]

        public override int IdLoadTemplate
        {
            get
            {
                return base.IdLoadTemplate;
            }
            set
            {
                base.IdLoadTemplate = value;
            }
        }

        #endregion

        /// <summary>
        /// Null until assigned; nothing here fills it or relates it to the two load lists.
        /// </summary>
        public Vector3[] Points { get; set; }

        /// <summary>
        /// Both lists start empty rather than null and are public fields, so callers add to them
        /// directly.
        /// </summary>
        public List<PointLoadElement> PointLoads = new List<PointLoadElement>();
        public List<WheelLoadElement> WheelLoads = new List<WheelLoadElement>();

        public override string GetInfoCarico(string nameTemplate)
        {
            return nameTemplate;
        }

        public override string GetInfoCaricoDescrizione(string nameTemplate)
        {
            return nameTemplate;
        }

        /// <summary>
        /// Restituisce il tipo di carico
        /// </summary>
        public override string GetTipoCarico()
        {
            return "VehicleLoad";
        }

        public override string GetTipoCaricoDescrizione()
        {
            return "Vehicle load applied";
        }
    }


    /// <summary>
    /// Wheel record with no serialization attributes, unlike the load elements above.
    /// </summary>
    public class WheelLoadElement
    {
        public int Key;
        public float radius;
        public Vector3[] Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }
        /// <summary>
        /// P1 and P2 read and write slots 0 and 1 of _points in place; after Points is set to a
        /// shorter array P2 (or both, for an empty one) throws IndexOutOfRangeException, and a null
        /// array gives NullReferenceException.
        /// </summary>
        public Vector3 P1
        {
            get
            {
                return _points[0];
            }
            set
            {
                _points[0] = value;
            }
        }
        public Vector3 P2
        {
            get
            {
                return _points[1];
            }
            set
            {
                _points[1] = value;
            }
        }

        public float Alpha { get; set; }

        /// <summary>
        /// Starts as two zero vectors, so P1 and P2 are usable before Points is assigned.
        /// </summary>
        private Vector3[] _points = new Vector3[2];
    }
}
