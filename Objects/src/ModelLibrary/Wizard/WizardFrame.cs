/*
 * Describes a frame for the frame wizard as three lists, Floors, SpansX and SpansY, plus the
 * uniform values they can be generated from: counts, a floor height, span lengths, template keys,
 * names and a slab flag. In simple mode, every setter except the three name setters calls
 * SetAdvancedParameters, which rebuilds all lists from those values. In advanced mode the lists
 * are left alone and edited item by item through the Add, Insert, Move and Delete methods.
 * HBuilding, XBuilding and YBuilding sum the lists, so they follow the lists rather than the
 * counts.
 */
using System;
using System.Collections.Generic;


using TeltaZo;

namespace ModelLibrary.Wizard
{
    [Serialize("HiStrA.Objects.WizardFrame", null, true, int.MaxValue, false, 0, false, false, false)]
    public class WizardFrame : WizardBase
    {
        #region Proprietà
        [Serialize("nFloors", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nFloors
        {
            get { return this._nFloors; }
            set
            {
                this._nFloors = value;
                // Stores first, then rebuilds, so the rebuild sees the new count. In advanced mode
                // the call returns at once, and nFloors can then differ from Floors.Count.
                this.SetAdvancedParameters();
            }
        }
        [Serialize("nSpanX", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nSpanX
        {
            get { return this._nSpanX; }
            set
            {
                this._nSpanX = value;
                this.SetAdvancedParameters();
            }
        }
        [Serialize("nSpanY", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nSpanY
        {
            get { return this._nSpanY; }
            set
            {
                this._nSpanY = value;
                this.SetAdvancedParameters();
            }
        }
        [Serialize("HFloors", null, true, int.MaxValue, false, 0, false, false, false)]
        public float HFloors
        {
            get { return this._HFloors; }
            set
            {
                this._HFloors = value;
                // In simple mode, changing the height replaces every Floor with a new one of this
                // height. Any floor added, moved or inserted since the last rebuild is lost.
                this.SetAdvancedParameters();
            }
        }
        [Serialize("LenSpanX", null, true, int.MaxValue, false, 0, false, false, false)]
        public float LenSpanX
        {
            get { return this._LenSpanX; }
            set
            {
                this._LenSpanX = value;
                this.SetAdvancedParameters();
            }
        }
        [Serialize("LenSpanY", null, true, int.MaxValue, false, 0, false, false, false)]
        public float LenSpanY
        {
            get { return this._LenSpanY; }
            set
            {
                this._LenSpanY = value;
                this.SetAdvancedParameters();
            }
        }
        [Serialize("BeamTemplateKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int BeamTemplateKey
        {
            get { return this._BeamTemplateKey; }
            set
            {
                this._BeamTemplateKey = value;
                // Template keys also trigger a rebuild, so each floor receives the new key through
                // the Floor constructor.
                this.SetAdvancedParameters();
            }
        }
        [Serialize("ColumnTemplateKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ColumnTemplateKey
        {
            get { return this._ColumnTemplateKey; }
            set
            {
                this._ColumnTemplateKey = value;
                this.SetAdvancedParameters();
            }
        }
        [Serialize("SlabTemplateKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int SlabTemplateKey
        {
            get { return this._SlabTemplateKey; }
            set
            {
                this._SlabTemplateKey = value;
                this.SetAdvancedParameters();
            }
        }
        /// <summary>
        /// The three name setters only store the value. A new name reaches the floors at the next
        /// rebuild or through AddPiano().
        /// </summary>
        [Serialize("BeamName", null, true, int.MaxValue, false, 0, false, false, false)]
        public string BeamName
        {
            get { return this._BeamName; }
            set { this._BeamName = value; }
        }
        [Serialize("ColumnName", null, true, int.MaxValue, false, 0, false, false, false)]
        public string ColumnName
        {
            get { return this._ColumnName; }
            set { this._ColumnName = value; }
        }
        [Serialize("SlabName", null, true, int.MaxValue, false, 0, false, false, false)]
        public string SlabName
        {
            get { return this._SlabName; }
            set { this._SlabName = value; }
        }
        /// <summary>
        /// Turning advanced mode off rebuilds at once from the counts, replacing any per-item
        /// edits. Turning it on leaves the lists as they are.
        /// </summary>
        public bool IsAdvanced
        {
            get { return this._isAdvanced; }
            set
            {
                this._isAdvanced = value;
                this.SetAdvancedParameters();
            }
        }
        /// <summary>
        /// HasSlab only feeds the rebuild. AddPiano and both InsertPiano overloads always create
        /// floors with the slab flag false.
        /// </summary>
        [Serialize("HasSlab", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool HasSlab
        {
            get { return this._hasSlab; }
            set
            {
                this._hasSlab = value;
                this.SetAdvancedParameters();
            }
        }
        /// <summary>
        /// Sums Length over Floors, so it is 0 for an empty list. For example, three floors of 300
        /// give 900, whatever nFloors holds.
        /// </summary>
        public float HBuilding
        {
            get
            {
                float h = 0;
                foreach (Frame.Floor f in this.Floors)
                {
                    h = h + f.Length;
                }
                return h;
            }
        }
        /// <summary>
        /// Same summation over SpansX. With nSpanX = 3 and LenSpanX = 500 after a simple rebuild,
        /// this returns 1500.
        /// </summary>
        public float XBuilding
        {
            get
            {
                float x = 0;
                foreach (Frame.SpanX span in this.SpansX)
                {
                    x = x + span.Length;
                }
                return x;
            }
        }
        /// <summary>
        /// Same summation over SpansY.
        /// </summary>
        public float YBuilding
        {
            get
            {
                float y = 0;
                foreach (Frame.SpanY span in this.SpansY)
                {
                    y = y + span.Length;
                }
                return y;
            }
        }
        #endregion
        #region Campi
        private int _nFloors;
        private int _nSpanX;
        private int _nSpanY;
        private float _HFloors;
        private float _LenSpanX;
        private float _LenSpanY;
        private int _BeamTemplateKey;
        private int _ColumnTemplateKey;
        private int _SlabTemplateKey;

        /// <summary>
        /// These are public lists that the methods mutate directly. SetAdvancedParameters clears
        /// and refills the same list objects rather than replacing them.
        /// </summary>
        [SerializeList("Floors", false, false, 0, "Floor", false, false)]
        public List<Frame.Floor> Floors = new List<Frame.Floor>();
        [SerializeList("SpansX", false, false, 0, "Span", false, false)]
        public List<Frame.SpanX> SpansX = new List<Frame.SpanX>();
        [SerializeList("SpansY", false, false, 0, "Span", false, false)]
        public List<Frame.SpanY> SpansY = new List<Frame.SpanY>();

        private string _BeamName;
        private string _ColumnName;
        private string _SlabName;

        private bool _hasSlab;

        // Saved on the field, which is read back before the properties, so their setters find
        // the mode in place and keep the per-item lists of an advanced frame.
        [Serialize("IsAdvanced", null, true, int.MaxValue, false, 0, false, false, false)]
        private bool _isAdvanced;
        #endregion
        #region Costruttori
        public WizardFrame() { }
        #endregion
        #region Metodi
        /// <summary>
        /// Loads every uniform value and regenerates the lists. It always leaves the wizard in
        /// simple mode, whatever the mode was before, so existing per-item edits are replaced.
        /// </summary>
        public void Init(int nCampateX, float lenSpanX, int nCampateY, float lenSpanY, int nPiani, float hFloors, 
            string beamName, string columnName, int beamTemplateKey, int columnTemplateKey, int slabTemplateKey, string slabName, bool hasSlab)
        {
            // Raised before the assignments so that the ten setters that call
            // SetAdvancedParameters return early. Otherwise each would rebuild from half-set
            // values, for example floors built with the new count but the old height.
            this._isAdvanced = true;
            this.BeamTemplateKey = beamTemplateKey;
            this.ColumnTemplateKey = columnTemplateKey;
            this.SlabTemplateKey = slabTemplateKey;
            this.BeamName = beamName;
            this.ColumnName = columnName;
            this.SlabName = slabName;
            this.HasSlab = hasSlab;
            this.nFloors = nPiani;
            this.nSpanX = nCampateX;
            this.nSpanY = nCampateY;
            this.HFloors = hFloors;
            this.LenSpanX = lenSpanX;
            this.LenSpanY = lenSpanY;
            // Lowered only after every value is stored, so the single explicit rebuild that
            // follows produces the final lists.
            this._isAdvanced = false;
            this.SetAdvancedParameters();
        }
        /// <summary>
        /// Does nothing in advanced mode. Otherwise it clears all three lists and refills them with
        /// nSpanX spans of _LenSpanX, nSpanY spans of _LenSpanY and nFloors identical floors. A
        /// count of 0 or below leaves that list empty.
        /// </summary>
        public void SetAdvancedParameters()
        {
            if (!this._isAdvanced)
            {
                this.SpansX.Clear();
                this.SpansY.Clear();
                this.Floors.Clear();
                for (int i = 0; i < this.nSpanX; i++)
                {
                    this.SpansX.Add(new Frame.SpanX(this._LenSpanX));
                }
                for (int i = 0; i < this.nSpanY; i++)
                {
                    this.SpansY.Add(new Frame.SpanY(this._LenSpanY));
                }
                for (int i = 0; i < this.nFloors; i++)
                {
                    // Each generated floor gets the same height, names, template keys, slab name
                    // and _hasSlab. Floors made by AddPiano do not get the slab flag.
                    this.Floors.Add(new Frame.Floor(this._HFloors, this.BeamName, this.ColumnName,
                        this.BeamTemplateKey, this.ColumnTemplateKey, this.SlabTemplateKey, this.SlabName, this._hasSlab));
                }
            }
        }

        /// <summary>
        /// Metodo che inizializza i valori del wizard frame
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Appends after the last floor without updating _nFloors. The slab arguments are fixed to
        /// -1, "None" and false.
        /// </summary>
        public void AddPiano(float h, string beamName, string columnName, int beamTemplateKey, int columnTemplateKey)
        {
            this.Floors.Add(new Frame.Floor(h, beamName, columnName, beamTemplateKey, columnTemplateKey, -1, "None", false));
        }
        /// <summary>
        /// Uses the current uniform values, including SlabTemplateKey and SlabName, but still
        /// passes false for the slab flag.
        /// </summary>
        public void AddPiano()
        {
            this.Floors.Add(new Frame.Floor(this._HFloors, this.BeamName, this.ColumnName,
                this.BeamTemplateKey, this.ColumnTemplateKey, this.SlabTemplateKey, this.SlabName, false));
        }
        /// <summary>
        /// Span additions likewise leave nSpanX and nSpanY unchanged, so a later rebuild in simple
        /// mode drops the added spans.
        /// </summary>
        public void AddCampataX()
        {
            this.SpansX.Add(new Frame.SpanX(this._LenSpanX));
        }
        public void AddCampataX(float l)
        {
            this.SpansX.Add(new Frame.SpanX(l));
        }
        public void AddCampataY()
        {
            this.SpansY.Add(new Frame.SpanY(this._LenSpanY));
        }
        public void AddCampataY(float l)
        {
            this.SpansY.Add(new Frame.SpanY(l));
        }
        /// <summary>
        /// Swaps only the Length values of spans i-1 and i; the span objects themselves stay in
        /// place. i = 0 does nothing, and an i at or past Count throws from the list indexer.
        /// </summary>
        public void MoveUpCampataX(int i)
        {
            if (i > 0)
            {
                float l = this.SpansX[i - 1].Length;
                this.SpansX[i - 1].Length = this.SpansX[i].Length;
                this.SpansX[i].Length = l;
            }
        }
        public void MoveUpCampataY(int i)
        {
            if (i > 0)
            {
                float l = this.SpansY[i - 1].Length;
                this.SpansY[i - 1].Length = this.SpansY[i].Length;
                this.SpansY[i].Length = l;
            }
        }
        /// <summary>
        /// Unlike the span versions, this swaps the Floor objects themselves, so every property of
        /// a floor moves with it.
        /// </summary>
        public void MoveUpFloor(int i)
        {
            if (i > 0)
            {
                Frame.Floor f = this.Floors[i - 1];
                this.Floors[i - 1] = this.Floors[i];
                this.Floors[i] = f;
            }
        }
        /// <summary>
        /// Mirror of MoveUpCampataX. The last index does nothing, and a negative i that passes the
        /// check throws from the list indexer.
        /// </summary>
        public void MoveDownCampataX(int i)
        {
            if (i < this.SpansX.Count - 1)
            {
                float l = this.SpansX[i + 1].Length;
                this.SpansX[i + 1].Length = this.SpansX[i].Length;
                this.SpansX[i].Length = l;

            }
        }
        public void MoveDownCampataY(int i)
        {
            if (i < this.SpansY.Count - 1)
            {
                float l = this.SpansY[i + 1].Length;
                this.SpansY[i + 1].Length = this.SpansY[i].Length;
                this.SpansY[i].Length = l;
            }
        }
        /// <summary>
        /// Swaps whole Floor objects, as MoveUpFloor does, and leaves the last index untouched.
        /// </summary>
        public void MoveDownFloor(int i)
        {
            if (i < this.Floors.Count - 1)
            {
                Frame.Floor f = this.Floors[i + 1];
                this.Floors[i + 1] = this.Floors[i];
                this.Floors[i] = f;
            }
        }
        /// <summary>
        /// Negative indices are ignored, and an index at or past Count throws from RemoveAt. The
        /// count fields are not decremented.
        /// </summary>
        public void DeletePiano(int i)
        {
            if (i >= 0)
            {
                this.Floors.RemoveAt(i);
            }
        }
        public void DeleteCampataX(int i)
        {
            if (i >= 0)
            {
                this.SpansX.RemoveAt(i);
            }
        }
        public void DeleteCampataY(int i)
        {
            if (i >= 0)
            {
                this.SpansY.RemoveAt(i);
            }
        }
        /// <summary>
        /// Inserts right after index i while i is below the last index. In every other case (the
        /// last index, a negative or too large index, or an empty list) it appends. With four
        /// floors, i = 1 puts the new floor at index 2, while i = 3 or i = -1 appends it.
        /// </summary>
        public void InsertPiano(int i, float h, string beamName, string columnName, int beamTemplateKey, int columnTemplateKey)
        {
            if (i >= 0 && i < this.Floors.Count - 1)
            {
                this.Floors.Insert(i + 1, new Frame.Floor(h, beamName, columnName, beamTemplateKey, columnTemplateKey, -1, "None", false));
            }
            else
            {
                this.AddPiano(h, beamName, columnName, beamTemplateKey, columnTemplateKey);
            }
        }
        /// <summary>
        /// Same placement rule, using the uniform height, names and beam and column keys. Both
        /// branches give the slab -1, "None" and false.
        /// </summary>
        public void InsertPiano(int i)
        {
            if (i >= 0 && i < this.Floors.Count - 1)
            {
                this.Floors.Insert(i + 1, new Frame.Floor(this._HFloors, this.BeamName, this.ColumnName,
                    this.BeamTemplateKey, this.ColumnTemplateKey, -1, "None", false));
            }
            else
            {
                this.AddPiano(this._HFloors, this.BeamName, this.ColumnName, 
                    this.BeamTemplateKey, this.ColumnTemplateKey);
            }
        }
        /// <summary>
        /// Same placement rule as InsertPiano. The float argument becomes the new span's length.
        /// </summary>
        public void InsertCampataX(int i, float f)
        {
            if (i >= 0 && i < this.SpansX.Count - 1)
            {
                this.SpansX.Insert(i + 1, new Frame.SpanX(f));
            }
            else
            {
                this.AddCampataX(f);
            }
        }
        public void InsertCampataY(int i, float f)
        {
            if (i >= 0 && i < this.SpansY.Count - 1)
            {
                this.SpansY.Insert(i + 1, new Frame.SpanY(f));
            }
            else
            {
                this.AddCampataY(f);
            }
        }
        /// <summary>
        /// Uses _LenSpanX for the new span, so the append branch gives the same result as
        /// AddCampataX().
        /// </summary>
        public void InsertCampataX(int i)
        {
            if (i >= 0 && i < this.SpansX.Count - 1)
            {
                this.SpansX.Insert(i + 1, new Frame.SpanX(this._LenSpanX));
            }
            else
            {
                this.AddCampataX(this._LenSpanX);
            }
        }
        /// <summary>
        /// Same as the X version, using _LenSpanY and SpansY.
        /// </summary>
        public void InsertCampataY(int i)
        {
            if (i >= 0 && i < this.SpansY.Count - 1)
            {
                this.SpansY.Insert(i + 1, new Frame.SpanY(this._LenSpanY));
            }
            else
            {
                this.AddCampataY(this._LenSpanY);
            }
        }
        #endregion
    }
}
