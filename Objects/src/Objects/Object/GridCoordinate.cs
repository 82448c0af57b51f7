/*
 * Stores one named position along an axis: a direction, a float value along it, a visibility flag
 * and a seismic flag, plus a key, name and description, each exposed through a property tagged for
 * serialization and for the "dbo.GridCoordinate" table. The constructor fills defaults through
 * Init. Setting Direction rebuilds Description from the direction's name, so the order in which
 * Direction and Description are assigned decides which text survives.
 */
namespace Objects.Object
{
    using System;
    using TeltaZo;
    using UtilityLibrary.Tipi;

    [Serializable]
    public class GridCoordinate
    {
        // Fields
        private int _key;
        private string _name;
        private string _description;
        private DirectionEnum _direction;
        private float _coordinate;
        private bool _visible;
        private bool _isSeismic;

        // Methods
        public GridCoordinate()
        {
            // Defaults are name "Coordinate", direction Z, value 0, visible and not seismic.
            this.Init();
        }

        private void Init()
        {
            this._name = "Coordinate";
            // Init writes the field directly and skips SetDescription, so a new object has an
            // empty description rather than "Z-coordinate" until Direction is assigned.
            this._description = "";
            this._direction = DirectionEnum.Z;
            this._coordinate = 0f;
            this._visible = true;
            this._isSeismic = false;
        }

        private void SetDescription()
        {
            // The enum member's name is prefixed to the suffix; for example, direction Z gives
            // "Z-coordinate".
            this._description = this._direction.ToString() + "-coordinate";
        }

        // Properties
        [SavedToDb("dbo.GridCoordinate"), Serialize("IsSeismic", null, true, 0x7fffffff, false, 0, false, false, false)]
        public bool IsSeismic
        {
            get
            {
                return this._isSeismic;
            }
            set
            {
                this._isSeismic = value;
            }
        }

        [SavedToDb("dbo.GridCoordinate"), Serialize("Visible", null, true, 0x7fffffff, false, 0, false, false, false)]
        public bool Visible
        {
            get
            {
                return this._visible;
            }
            set
            {
                this._visible = value;
            }
        }

        [SavedToDb("dbo.GridCoordinate"), IndexDb(true), Serialize("Key", null, true, 0x7fffffff, false, 0, false, false, false)]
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

        [SavedToDb("dbo.GridCoordinate"), Serialize("Name", null, true, 0x7fffffff, false, 0, false, false, false)]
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

        [SavedToDb("dbo.GridCoordinate"), Serialize("Description", null, true, 0x7fffffff, false, 0, false, false, false)]
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        [Serialize("Direction", null, true, 0x7fffffff, false, 0, false, false, false), SavedToDb("dbo.GridCoordinate")]
        public DirectionEnum Direction
        {
            get
            {
                return this._direction;
            }
            set
            {
                // The field is assigned before SetDescription runs, so the text matches the new
                // direction. Any Description assigned earlier is overwritten, so a custom
                // description must be set after Direction.
                this._direction = value;
                this.SetDescription();
            }
        }

        [Serialize("Coordinate", null, true, 0x7fffffff, false, 0, false, false, false), SavedToDb("dbo.GridCoordinate")]
        public float Coordinate
        {
            get
            {
                return this._coordinate;
            }
            set
            {
                this._coordinate = value;
            }
        }
    }
}
