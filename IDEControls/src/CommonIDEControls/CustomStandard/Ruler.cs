/*
 * Builds the tick marks of a ruler as line segments in the XY plane, keeping main ticks and minor
 * ticks in two sorted lists. Setting properties does not update the lists. SetProperties, or a
 * direct call to SetMainTicks or SetMinorTicks, clears a list and rebuilds it from ValMin, ValMax,
 * the two step sizes, the height fractions and Direction. Each builder walks a decimal value from
 * the first step multiple at or above ValMin up to ValMax and adds one segment per position. Minor
 * ticks skip any position where a main tick already sits.
 */
using System;
using System.Collections.Generic;

namespace CommonIDEControls.CustomStandard
{
    public class Ruler
    {
        private float _length;
        private float _width;
        private UtilityLibrary.Tipi.DirectionEnum _direction;
        private decimal _valMax;
        private decimal _valMin;

        /// <summary>
        /// Step sizes are decimal, so repeated additions of 0.1 stay exact. Ten minor steps land on
        /// exactly 1, and the minor builders' remainder test against MainTick depends on that.
        /// </summary>
        private decimal _mainTick = Convert.ToDecimal(1);
        /// <summary>
        /// Heights are fractions of Width, not absolute lengths; Width 20 with the minor default
        /// 0.3 gives a 6-unit minor tick.
        /// </summary>
        private float _mainTickHeigth = 0.7f;
        private decimal _minorTick = Convert.ToDecimal(0.1);
        private float _minorTickHeigth = 0.3f;

        private bool _mainTickOn = true;
        private bool _minorTickOn = true;
        private bool _tickDir = true;

        private bool _mainTickNumberOn = true;
        private bool _isVisible;
        private string _tickColor = "#DDDDDD";
        private string _numberColor = "#000000";

        /// <summary>
        /// Keys start at 1 in generation order, so key order matches increasing tick value.
        /// </summary>
        private SortedList<Int32, Objects.LineReference> _mainTicks = new SortedList<Int32, Objects.LineReference>();
        private SortedList<Int32, Objects.LineReference> _minorTicks = new SortedList<Int32, Objects.LineReference>();
        #region properties
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
        public float Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public UtilityLibrary.Tipi.DirectionEnum Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public decimal ValMax
        {
            get { return _valMax; }
            set { _valMax = value; }
        }

        public decimal ValMin
        {
            get { return _valMin; }
            set { _valMin = value; }
        }

        public decimal MainTick
        {
            get { return _mainTick; }
            set { _mainTick = value; }
        }

        public float MainTickHeigth
        {
            get { return _mainTickHeigth; }
            set { _mainTickHeigth = value; }
        }

        public decimal MinorTick
        {
            get { return _minorTick; }
            set{ _minorTick = value; }
        }

        public float MinorTickHeigth
        {
            get { return _minorTickHeigth; }
            set { _minorTickHeigth = value; }
        }

        public bool MainTickOn
        {
            get { return _mainTickOn; }
            set { _mainTickOn = value; }
        }

        public bool MinorTickOn
        {
            get { return _minorTickOn; }
            set { _minorTickOn = value; }
        }

        public bool TickDir
        {
            get { return _tickDir; }
            set { _tickDir = value; }
        }

        public bool MainTickNumberOn
        {
            get { return _mainTickNumberOn; }
            set { _mainTickNumberOn = value; }
        }

        public string TickColor
        {
            get { return _tickColor; }
            set { _tickColor = value; }
        }

        public string NumberColor
        {
            get { return _numberColor; }
            set { _numberColor = value; }
        }

        public SortedList<Int32, Objects.LineReference> MainTicks
        {
            get { return _mainTicks; }
            set { _mainTicks = value; }
        }

        public SortedList<Int32, Objects.LineReference> MinorTicks
        {
            get { return _minorTicks; }
            set { _minorTicks = value; }
        }
        #endregion

        /// <summary>
        /// Only Width is set here; Direction, ValMin and ValMax keep their default values until
        /// assigned, so build ticks only after setting them.
        /// </summary>
        public Ruler(float Width)
        {
            _width = Width;
        }

        /// <summary>
        /// Stores Length, then rebuilds both lists. The minor builders read only MainTick and never
        /// the main list, so they do not depend on the main list being built first.
        /// </summary>
        public void SetProperties(float Length)
        {
            _length = Length;
            SetMainTicks();
            SetMinorTicks();
        }

        /// <summary>
        /// The list is cleared before the on/off check, so calling this with MainTickOn false
        /// leaves an empty list. A direction other than the two handled also leaves the list empty.
        /// </summary>
        public void SetMainTicks()
        {
            _mainTicks.Clear();
            if (!_mainTickOn)
                return;

            switch (_direction)
            {
                case UtilityLibrary.Tipi.DirectionEnum.XDirPosOfViewXY:
                    SetMainTicksInDirXOfViewXY();
                    break;
                case UtilityLibrary.Tipi.DirectionEnum.YDirPosOfViewXY:
                    SetMainTicksInDirYOfViewXY();
                    break;
                default:
                    Error();
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetMainTicks for the minor list, using MinorTickOn as its own switch.
        /// </summary>
        public void SetMinorTicks()
        {
            _minorTicks.Clear();
            if (!_minorTickOn)
                return;

            switch (_direction)
            {
                case UtilityLibrary.Tipi.DirectionEnum.XDirPosOfViewXY:
                    SetMinorTicksInDirXOfViewXY();
                    break;
                case UtilityLibrary.Tipi.DirectionEnum.YDirPosOfViewXY:
                    SetMinorTicksInDirYOfViewXY();
                    break;
                default:
                    Error();
                    break;
            }
        }

        private void Error()
        {
        }

        /// <summary>
        /// Main ticks run along X at the multiples of MainTick from ValMin to ValMax inclusive. Each one
        /// rises from y=0 to Width * MainTickHeigth. For example, Width 20 and height 0.7 give a
        /// 14-unit line.
        /// </summary>
        private void SetMainTicksInDirXOfViewXY()
        {
            decimal tick_value;
            Int32 key = 0;
            float start_value = _width * _mainTickHeigth;
            Objects.LineReference new_tick;
            tick_value = _valMin;
            // Example: ValMin 2.5 with step 1 gives 2.5 - 0.5 + 1 = 3. ValMin -2.5 gives a
            // remainder of -0.5, so -2.5 + 0.5 = -2. A zero step throws DivideByZeroException.
            tick_value = tick_value - (_valMin % _mainTick) + (_valMin % _mainTick > 0 ? _mainTick : 0); // first multiple of the step at or above ValMin
            // The upper bound is inclusive: ValMin 0, ValMax 3 and step 1 yield four ticks at 0,
            // 1, 2 and 3, with keys 1 to 4.
            while (tick_value <= _valMax)
            {
                new_tick = new Objects.LineReference();
                // The decimal position becomes the X of both endpoints, and the cast to float is
                // the only lossy step.
                new_tick.Point1 = new Microsoft.Xna.Framework.Vector3((float)tick_value, 0, 0);
                new_tick.Point2 = new Microsoft.Xna.Framework.Vector3((float)tick_value, start_value, 0);
                new_tick.Key = ++key;
                _mainTicks.Add(new_tick.Key, new_tick);
                tick_value += _mainTick;
            }
        }
        private void SetMinorTicksInDirXOfViewXY()
        {
            decimal tick_value;
            Int32 key = 0;
            float start_value = _width * _minorTickHeigth;
            Objects.LineReference new_tick;
            tick_value = _valMin;
            tick_value = tick_value - (_valMin % _minorTick) + (_valMin % _minorTick > 0 ? _minorTick : 0); // first multiple of the step at or above ValMin
            while (tick_value <= _valMax)
            {
                // Positions that are multiples of MainTick are skipped so minor and main ticks
                // never overlap. With steps 0.1 and 1, the values 0, 1 and 2 are skipped while 0.1
                // to 0.9 are kept.
                if ((tick_value % _mainTick) != 0)
                {
                    new_tick = new Objects.LineReference();
                    new_tick.Point1 = new Microsoft.Xna.Framework.Vector3((float)tick_value, 0, 0);
                    new_tick.Point2 = new Microsoft.Xna.Framework.Vector3((float)tick_value, start_value, 0);
                    // The key increments only when a tick is added, so minor keys stay consecutive
                    // across skipped positions.
                    new_tick.Key = ++key;
                    _minorTicks.Add(new_tick.Key, new_tick);
                }
                tick_value += _minorTick;
            }
        }
        private void SetMainTicksInDirYOfViewXY()
        {
            decimal tick_value;
            Int32 key = 0;
            // The value is negated, so ticks on the vertical axis extend from the Y axis toward
            // negative X; Width 20 and 0.7 reach x = -14.
            float start_value = -_width * _mainTickHeigth;
            Objects.LineReference new_tick;
            tick_value = _valMin;
            tick_value = tick_value - (_valMin % _mainTick) + (_valMin % _mainTick > 0 ? _mainTick : 0); // first multiple of the step at or above ValMin
            while (tick_value <= _valMax)
            {
                new_tick = new Objects.LineReference();
                // The tick value becomes the Y of both endpoints, which makes each segment
                // horizontal.
                new_tick.Point1 = new Microsoft.Xna.Framework.Vector3(0, (float)tick_value, 0);
                new_tick.Point2 = new Microsoft.Xna.Framework.Vector3(start_value, (float)tick_value, 0);
                new_tick.Key = ++key;
                _mainTicks.Add(new_tick.Key, new_tick);
                tick_value += _mainTick;
            }
        }
        private void SetMinorTicksInDirYOfViewXY()
        {
            decimal tick_value;
            Int32 key = 0;
            float start_value = -_width * _minorTickHeigth;
            Objects.LineReference new_tick;
            tick_value = _valMin;
            tick_value = tick_value - (_valMin % _minorTick) + (_valMin % _minorTick > 0 ? _minorTick : 0); // first multiple of the step at or above ValMin
            while (tick_value <= _valMax)
            {
                // This uses the same overlap rule as the X builder, so a MainTick of zero throws
                // here too.
                if ((tick_value % _mainTick) != 0)
                {
                    new_tick = new Objects.LineReference();
                    new_tick.Point1 = new Microsoft.Xna.Framework.Vector3(0, (float)tick_value, 0);
                    new_tick.Point2 = new Microsoft.Xna.Framework.Vector3(start_value, (float)tick_value, 0);
                    new_tick.Key = ++key;
                    _minorTicks.Add(new_tick.Key, new_tick);
                }
                tick_value += _minorTick;
            }
        }
    }
}
