/*
 * Holds one vehicle path record whose tagged properties map to the dbo.VehiclePath table and to
 * serialization entries named like the properties. Key, Schema and Corsia carry IndexDb(true).
 * Integer fields such as Vehicle, AreaLoad and LineLoad store keys, while the matching untagged
 * *Name strings sit beside them for display and are not mapped. PathName joins Corsia and Name
 * into one label.
 */
using System;

using UtilityLibrary.Tipi;
using TeltaZo;
#nullable disable

namespace ModelLibrary.Wizard.Bridge
{
    [Serializable]
    public class VehiclePath
    {
        /// <summary>
        /// The accessors only read and write _key, with no checks, so any int is accepted.
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), IndexDb(true), Serialize("Key")]
        public int Key
        {
            get => _key;
            set
            {
                _key = value;
            }
        }
        private string _name;
        /// <summary>
        /// An unset path starts with Key 0 and Schema 0, and Name left null.
        /// </summary>
        private int _key = 0;
        /// <summary>
        /// Nome del Path
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("Name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Nome del Path preceduto dalla sua corsia
        /// </summary>
        public string PathName => $"({_corsia}) {_name}";

        private int _schema = 0;
        /// <summary>
        /// IDSchema of this path
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), IndexDb(true), Serialize("Schema")]
        public int Schema
        {
            get => _schema;
            set
            {
                _schema = value;
            }
        }

        /// <summary>
        /// Read by PathName as well as Corsia: Corsia 2 and Name "A" give "(2) A", and a null Name
        /// gives "(2) " because interpolation writes null as empty.
        /// </summary>
        private int _corsia;
        /// <summary>
        /// Corsia dell'oggetto Path
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("Corsia"),IndexDb(true)]
        public int Corsia
        {
            get => _corsia;
            set
            {
                _corsia = value;
            }
        }

        private int _vehicle;
        [SavedToDb("dbo.VehiclePath"), Serialize("Vehicle")]
        public int Vehicle 
        { 
            get => _vehicle;
            set
            {
                _vehicle = value;
            }
        }
        /// <summary>
        /// Unlike Vehicle, this has no SavedToDb or Serialize tag, so the attribute mapping leaves
        /// it out; the same holds for AreaLoadName and LineLoadName.
        /// </summary>
        public string VehicleName { get; set; }

        private int _areaLoad;
        /// <summary>
        /// Key dell'Area Load
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("AreaLoad")]
        public int AreaLoad 
        { 
            get => _areaLoad;
            set
            {
                _areaLoad = value;
            }
        }
        /// <summary>
        /// Tipo di Area Load selezionato
        /// </summary>
        public string AreaLoadName { get; set; }

        /// <summary>
        /// Stores the LineLoad key as an int; its readable label is kept separately in
        /// LineLoadName.
        /// </summary>
        private int _lineLoad;
        [SavedToDb("dbo.VehiclePath"), Serialize("LineLoad")]
        public int LineLoad 
        { 
            get => _lineLoad;
            set
            {
                _lineLoad = value;
            }
        }
        /// <summary>
        /// Tipo di Line Load selezionato
        /// </summary>
        public string LineLoadName { get; set; }

        private int _Nposition;
        /// <summary>
        /// The column and serialization name keeps the capital N exactly as "Nposition".
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("Nposition")]
        public int Nposition
        {
            get => _Nposition;
            set
            {
                _Nposition = value;
            }
        }

        /// <summary>
        /// Both line-load values are plain floats with no range check in the setters.
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("LineLoadL1")]
        public float LineLoadL1 { get; set; }
        [SavedToDb("dbo.VehiclePath"), Serialize("LineLoadL2")]
        public float LineLoadL2 { get; set; }

        [SavedToDb("dbo.VehiclePath"), Serialize("AreaLoadL1")]
        public float AreaLoadL1 { get; set; }
        [SavedToDb("dbo.VehiclePath"), Serialize("AreaLoadL2")]
        public float AreaLoadL2 { get; set; }

        /// <summary>
        /// These two flags keep a lowercase first letter in the property name and in the serialized
        /// name.
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("excludeAreaLoadInVehicleArea")]
        public bool excludeAreaLoadInVehicleArea { get; set; }

        [SavedToDb("dbo.VehiclePath"), Serialize("excludeLineLoadInVehicleArea")]
        public bool excludeLineLoadInVehicleArea { get; set; }


        /// <summary>
        /// Opposite is an auto-property with no backing field and defaults to false.
        /// </summary>
        [SavedToDb("dbo.VehiclePath"), Serialize("Opposite")]
        public bool Opposite 
        {
            get;
            set;
        }


        /// <summary>
        /// Starts at 1, so a path created without setting NumVehicles counts one vehicle, not zero.
        /// </summary>
        private int _NumVehicles = 1;

        [SavedToDb("dbo.VehiclePath"), Serialize("NumVehicles")]
        public int NumVehicles
        {
            get => _NumVehicles;
            set
            {
                _NumVehicles = value;
            }
        }
    }
}
