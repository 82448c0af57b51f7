/*
 * Holds one grid line as a float coordinate plus a visibility flag, both set by the constructor
 * and changeable afterwards through plain property wrappers over private fields.
 */
namespace CommonObject
{
	public class DatiGrid
    {
        private float _coordinate;
        private bool _isVisible;

        public float Coordinate
        {
            get { return _coordinate; }
            set { _coordinate = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public DatiGrid(float Coordinate, bool IsVisible)
        {
            this._coordinate = Coordinate;
            this._isVisible = IsVisible;
        }
    }
}
