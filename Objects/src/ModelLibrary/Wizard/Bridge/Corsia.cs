/*
 * Describes one lane of the deck: name, description, width, height, whether a vehicle is allowed,
 * and up to five integer keys of load schemas. Each stored value carries a dbo.Corsia column and a
 * serialized name. The constructors fill different subsets. The one taking schema keys derives
 * AllowVehicle from the vehicle key through SetAllowVehicleRoadBridge, so that call must come
 * after LaneLoadsSchema1Vehicle is set.
 */
using System;
using System.Collections.Generic;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard.Bridge
{
    [Serializable()]
    public class Corsia
    {
        #region Instance

        [IndexDb(true)]
        [SavedToDb("dbo.Corsia")]
        [Serialize("Key", null, true)]
        public int Key { get; set; }

        /// <summary>
        /// One-based label from the zero-based key: Key 0 gives "1", Key 4 gives "5".
        /// </summary>
        public string Id
        {
            get { return (Key + 1).ToString(); }
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("Name", null, true)]
        public string Name
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("Description", null, true)]
        public string Description
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("Width", null, true)]
        public float Width
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("Height", null, true)]
        public float Height
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("AllowVehicle", null, true)]
        public bool AllowVehicle
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("MaterialKey", null, true)]
        public int MaterialKey
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("LaneLoadsSchema1", null, true)]
        public int LaneLoadsSchema1
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("LaneLoadsSchema1Vehicle", null, true)]
        public int LaneLoadsSchema1Vehicle
        {
            get; set;
        }

        /// <summary>
        /// Reads or writes schema 1 and its vehicle key as one pair, with Key for LaneLoadsSchema1
        /// and Value for LaneLoadsSchema1Vehicle.
        /// </summary>
        public KeyValuePair<int, int> LaneLoadsSchema1All
        {
            get
            {
                return new KeyValuePair<int, int>(LaneLoadsSchema1, LaneLoadsSchema1Vehicle);
            }
            set
            {
                LaneLoadsSchema1 = value.Key;
                LaneLoadsSchema1Vehicle = value.Value;
            }
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("LaneLoadsSchema2", null, true)]
        public int LaneLoadsSchema2
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("LaneLoadsSchema3", null, true)]
        public int LaneLoadsSchema3
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("LaneLoadsSchema4", null, true)]
        public int LaneLoadsSchema4
        {
            get; set;
        }

        [SavedToDb("dbo.Corsia")]
        [Serialize("LaneLoadsSchema5", null, true)]
        public int LaneLoadsSchema5
        {
            get; set;
        }

        #endregion Instance

        #region Ctor

        /// <summary>
        /// Key, Height and every schema key stay 0, which agrees with the false given to
        /// AllowVehicle, since SetAllowVehicleRoadBridge would also give false.
        /// </summary>
        public Corsia()
        {
            Name = "lane";
            Width = 300;
            Description = " Conventional lane";
            AllowVehicle = false;
        }

        /// <summary>
        /// Copies only Name, Width, AllowVehicle and Description. Key, Height and every schema key
        /// of the new lane stay 0. other must not be null.
        /// </summary>
        public Corsia(Corsia other)
        {
            Name = other.Name;
            Width = other.Width;
            AllowVehicle = other.AllowVehicle;
            Description = other.Description;
        }

        /// <summary>
        /// costruttore della corsia
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="s">nome</param>
        /// <param name="w">larghezza</param>
        /// <param name="k">descrizione</param>
        /// <param name="vehi">bool se ammessa autocisterna</param>
        /// <param name="height">altezza</param>
        public Corsia(int key, string s, float w, string k, bool vehi, float height = 0.0f)
        {
            Key = key;
            Name = s;
            Width = w;
            Description = k;
            // AllowVehicle is taken as given here and is not derived from the schema keys, which
            // stay 0.
            AllowVehicle = vehi;
            Height = height;
        }

        /// <summary>
        /// costruttore della corsia
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="s">nome</param>
        /// <param name="w">larghezza</param>
        /// <param name="k">descrizione</param>
        /// <param name="a1">key dell' uniformLoadschema</param>
        /// <param name="v1">key del tandemLoadSchema</param>
        /// <param name="a5">key dell' uniformLoadschemaQ5</param>
        /// <param name="height">altezza</param>
        public Corsia(int key, string s, float w, string k, int a1, int v1, int a5, float height = 0.0f)
        {
            Key = key;
            Name = s;
            Width = w;
            Description = k;
            LaneLoadsSchema1 = a1;
            LaneLoadsSchema1Vehicle = v1;
            // Schemas 2 to 4 are cleared explicitly; only schema 1, its vehicle key and schema 5
            // come from the arguments.
            LaneLoadsSchema2 = 0;
            LaneLoadsSchema3 = 0;
            LaneLoadsSchema4 = 0;
            LaneLoadsSchema5 = a5;
            // Runs after LaneLoadsSchema1Vehicle is set, so AllowVehicle follows v1: v1 = 3 gives
            // true, and v1 = 0 gives false.
            SetAllowVehicleRoadBridge();
            Height = height;
        }

        /// <summary>
        /// True only for a positive vehicle key, false for 0 or a negative one. Nothing else keeps
        /// the flag and the key in step, so call this again after changing LaneLoadsSchema1Vehicle.
        /// </summary>
        public void SetAllowVehicleRoadBridge()
        {
            if (LaneLoadsSchema1Vehicle > 0)
            {
                AllowVehicle = true;
            }
            else
            {
                AllowVehicle = false;
            }
        }

        #endregion Ctor
    }
}
