/*
 * Holds a bridge model as one ordered list of mixed entries and answers geometry and
 * parameter-limit queries from it. Init lays the list out as [BridgeDefinition, left abutment,
 * span, right abutment, trailing Elevations or BackFill], and further entries are inserted before
 * the right abutment. Many methods find things by position (index 0, index 1, Count - 2, Count -
 * 1) or by a neighbour at index ± 1, so that layout is what holds the class together. Longitudinal
 * positions are recomputed on each call by walking the list and summing span lengths L and support
 * widths b2. Vertical positions come from the definition's zLevels profile less ballast, fill and
 * arch thickness, and seats and fill boundaries are then built from elliptical half-arcs and lines
 * tangent to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using TeltaZo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;

namespace ModelLibrary.Wizard
{
    /// <summary>
    /// Registered with the serializer under a fixed type name; Read and Write handle the DataList
    /// entries by hand, one named child per entry, while SchemaCombinationDataList carries its own
    /// list attribute.
    /// </summary>
    [SerializeAttribute("HiStrA.Objects.WizardBridge", null)]
    public class WizardBridge : WizardBase, ISerializable
    {
        /// <summary>
        /// Mixed-type, position-sensitive list: the getters cast entries by slot and look at the
        /// neighbours of a span or support, so anything inserted directly must keep supports and
        /// spans alternating between the two abutments, with the trailing entry last.
        /// </summary>
        public List<object> DataList = new List<object>();

        /// <summary>
        /// Emptied by Clear, but Init, Read and Write in this class leave it untouched.
        /// </summary>
        [SerializeList("SchemaCombinationDataList", false, false, 0)]
        public List<ModelLibrary.Wizard.Bridge.SchemaCombinationDefinitionData> SchemaCombinationDataList = new List<ModelLibrary.Wizard.Bridge.SchemaCombinationDefinitionData>();

        /// <summary>
        /// This width is added beside an abutment with passive thrust when the wizard is
        /// RailBridge2. Other wizards use half the base width B instead.
        /// </summary>
        public float LateralRestraintWidth = 100;

        /// <summary>
        /// Empties both lists. Afterwards the positional getters, which index Count - 1, Count - 2
        /// or 1, throw until Init or Read rebuilds the layout.
        /// </summary>
        public void Clear()
        {
            DataList.Clear();

            SchemaCombinationDataList.Clear();
        }

        /// <summary>
        /// Rebuilds DataList into the minimal layout of five entries. The wizard kind picks the
        /// trailing entry: a BackFill for RailBridge2, an Elevations entry for every other kind.
        /// SchemaCombinationDataList keeps its contents.
        /// </summary>
        public void Init(SortedList<int, Objects.Template.TemplateBase> _templates, UtilityLibrary.Tipi.WizardEnum Wizard)
        {
            // Clearing first keeps the fixed slots valid when Init runs again on a wizard that
            // already holds a bridge.
            DataList.Clear();

            Bridge.BridgeDefinition BridgeDefinition = new Bridge.BridgeDefinition(Wizard);
            // the abutment reads the deck width from the definition, so the definition goes in first
            DataList.Add(BridgeDefinition);
            ModelLibrary.Wizard.Bridge.Abutment LeftAbutment = new ModelLibrary.Wizard.Bridge.Abutment(UtilityLibrary.Tipi.kindOfAbutment.Sinistra);
            // The first span takes its width from the definition's Width when it is constructed.
            ModelLibrary.Wizard.Bridge.Span FirstSpan = new ModelLibrary.Wizard.Bridge.Span(BridgeDefinition.Width);

            DataList.Add(LeftAbutment);
            DataList.Add(FirstSpan);

            // AddRightAbutment appends only when the last entry is a span, which holds here, so
            // the right abutment lands at index 3.
            this.AddRightAbutment();

            // AddBackFill and AddElevations both append only after a right abutment, so they must
            // come after AddRightAbutment.
            if (Wizard == UtilityLibrary.Tipi.WizardEnum.RailBridge2)
            {
                AddBackFill();
            }
            else
            {
                AddElevations();
            }

            // Passive thrust is set only once the trailing entry exists: GetBridgeRigthAbutment
            // reads Count - 2, which is the right abutment only when something follows it; one
            // step earlier that slot holds the span and the call would return null.
            GetBridgeLeftAbutment().SetSpintaPassiva();
            GetBridgeRigthAbutment().SetSpintaPassiva();
        }

        /// <summary>
        /// Appends a BackFill only directly after the right abutment and reports whether it did; a
        /// list that already ends in a trailing entry gets nothing.
        /// </summary>
        private bool AddBackFill()
        {
            if ((DataList[DataList.Count - 1] is ModelLibrary.Wizard.Bridge.Abutment) &&
               ((ModelLibrary.Wizard.Bridge.Abutment)DataList[DataList.Count - 1]).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                ModelLibrary.Wizard.Bridge.BackFill BackFill = new ModelLibrary.Wizard.Bridge.BackFill();

                DataList.Add(BackFill);
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Gives each abutment, pier and span a Key equal to its list index. Other entries keep
        /// their Key but still advance the counter, so for [definition, left, span, right,
        /// trailing] the keys are 1, 2 and 3. Read numbers entries from 1 instead, so until this
        /// runs after a load, keys sit one above the index.
        /// </summary>
        public void SetKeys()
        {
            int KeyIx = 0;

            foreach (object obj in DataList)
            {
                if (obj is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ((ModelLibrary.Wizard.Bridge.Abutment)obj).Key = KeyIx;
                }
                else if (obj is ModelLibrary.Wizard.Bridge.Pier)
                {
                    ((ModelLibrary.Wizard.Bridge.Pier)obj).Key = KeyIx;
                }
                else if (obj is ModelLibrary.Wizard.Bridge.Span)
                {
                    ((ModelLibrary.Wizard.Bridge.Span)obj).Key = KeyIx;
                }

                KeyIx++;
            }
        }

        /// <summary>
        /// Same count as getNumOfSpan.
        /// </summary>
        public int CountSpan()
        {
            int count = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Counts supports, abutments and piers alike; a three-span bridge in the standard layout
        /// has two piers and gives 4.
        /// </summary>
        public int CountAbutmentAndPile()
        {
            int count = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Abutment)
                    count++;
                else if (o is ModelLibrary.Wizard.Bridge.Pier)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Returns null for a null or empty list, and also when entry 0 is not a BridgeDefinition.
        /// Reading the definition also resets its Key to 0, overriding the 1 that Read assigns.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.BridgeDefinition GetBridgeDefinition()
        {
            if (DataList != null && DataList.Count > 0)
            {
                ModelLibrary.Wizard.Bridge.BridgeDefinition bd = DataList[0] as ModelLibrary.Wizard.Bridge.BridgeDefinition;
                if (bd != null)
                    bd.Key = 0;

                return bd;
            }

            return null;
        }

        /// <summary>
        /// Scans the whole list instead of reading Count - 1, so it finds a BackFill wherever it
        /// sits; null when there is none, as in layouts that end with Elevations.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.BackFill GetBackFill()
        {
            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.BackFill)
                    return o as ModelLibrary.Wizard.Bridge.BackFill;
            }

            return null;

        }

        /// <summary>
        /// Looks only at the last entry and returns null when that is a BackFill or anything else.
        /// On an empty list Count - 1 is -1 and the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Elevations GetBridgeElevations()
        {
            if (DataList[DataList.Count - 1] is ModelLibrary.Wizard.Bridge.Elevations)
            {
                return DataList[DataList.Count - 1] as ModelLibrary.Wizard.Bridge.Elevations;
            }

            return null;
        }

        /// <summary>
        /// Reads the slot before the trailing entry and returns it only when it is a right (Destra)
        /// abutment; with fewer than two entries the index is negative and the indexer throws.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Abutment GetBridgeRigthAbutment()
        {
            if ((DataList[DataList.Count - 2] is ModelLibrary.Wizard.Bridge.Abutment) &&
                ((ModelLibrary.Wizard.Bridge.Abutment)DataList[DataList.Count - 2]).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                return DataList[DataList.Count - 2] as ModelLibrary.Wizard.Bridge.Abutment;
            }

            return null;
        }

        /// <summary>
        /// Reads index 1 and returns it only when it is a left (Sinistra) abutment; a list with
        /// fewer than two entries throws.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Abutment GetBridgeLeftAbutment()
        {
            if ((DataList[1] is ModelLibrary.Wizard.Bridge.Abutment) &&
                ((ModelLibrary.Wizard.Bridge.Abutment)DataList[1]).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
            {
                return DataList[1] as ModelLibrary.Wizard.Bridge.Abutment;
            }

            return null;
        }

        /// <summary>
        /// The first span in list order, the one next to the left abutment; null when there is no
        /// span.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Span GetBridgeFirstSpan()
        {
            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    return o as ModelLibrary.Wizard.Bridge.Span;
                }
            }

            return null;
        }

        /// <summary>
        /// A new list on each call, so adding or removing items here leaves DataList alone; the
        /// Span objects themselves are shared references, so editing them changes the model.
        /// </summary>
        public List<ModelLibrary.Wizard.Bridge.Span> GetBridgeSpans()
        {
            List<ModelLibrary.Wizard.Bridge.Span> Spans = new List<ModelLibrary.Wizard.Bridge.Span>();

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    Spans.Add(o as ModelLibrary.Wizard.Bridge.Span);
                }
            }

            return Spans;
        }

        /// <summary>
        /// Same as GetBridgeSpans: a fresh list holding the model's own Pier objects.
        /// </summary>
        public List<ModelLibrary.Wizard.Bridge.Pier> GetBridgePiers()
        {
            List<ModelLibrary.Wizard.Bridge.Pier> Piers = new List<ModelLibrary.Wizard.Bridge.Pier>();

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Pier)
                {
                    Piers.Add(o as ModelLibrary.Wizard.Bridge.Pier);
                }
            }

            return Piers;
        }

        /// <summary>
        /// Replaces the last entry without checking its type, so with a BackFill at the end the
        /// BackFill is what gets removed. Throws on an empty list.
        /// </summary>
        public void SetBridgeElevations(ModelLibrary.Wizard.Bridge.Elevations ele)
        {
            DataList.RemoveAt(DataList.Count - 1);
            DataList.Add(ele);
        }

        /// <summary>
        /// Inserts at Count - 2, which is just before the right abutment, so the right abutment and
        /// the trailing entry stay at the end. Example: with five entries the object goes to index
        /// 3. Nothing here checks that spans and supports still alternate, which the neighbour
        /// lookups at index ± 1 depend on.
        /// </summary>
        public void AddElement(object obj)
        {
            DataList.Insert(DataList.Count - 2, obj);
        }

        /// <summary>
        /// Silently ignores index 0, the definition slot, and any index from Count - 1 up, so
        /// nothing can land between the right abutment and the trailing entry or after them. Index
        /// Count - 2 is accepted and puts the object before the right abutment.
        /// </summary>
        public void InsertElementAtIndex(int index, object obj)
        {
            if (index >= DataList.Count - 1 || index == 0)
                return;

            DataList.Insert(index, obj);
        }

        /// <summary>
        /// Inserts at index itself, so the object takes that slot and the current entry there moves
        /// one place right. Unlike InsertElementAtIndex it accepts Count - 1, which places the
        /// object between the right abutment and the trailing entry.
        /// </summary>
        public void InsertElementAfterIndex(int index, object obj)
        {
            if (index > DataList.Count - 1 || index == 0)
                return;

            DataList.Insert(index, obj);
        }

        /// <summary>
        /// Refuses indices 0 and 1, so nothing can go ahead of the left abutment. There is no upper
        /// check: List.Insert throws ArgumentOutOfRangeException for an index above Count.
        /// </summary>
        public void InsertElementBeforeIndex(int index, object obj)
        {
            if (index <= 1)
                return;

            DataList.Insert(index, obj);
        }

        /// <summary>
        /// Width at height z, varying linearly from WidthBottom at zBot to WidthTop at zTop and
        /// held constant outside that range. Example: zBot 0, zTop 10, WidthBottom 4, WidthTop 2
        /// and z 5 give 4 + 0.5 * (2 - 4) = 3. When zTop equals zBot every z is caught by one of
        /// the first two tests, so the division is never reached.
        /// </summary>
        public float GetQuadThickness(float z, float zTop, float zBot, float WidthTop, float WidthBottom)
        {
            if (z <= zBot)
                return WidthBottom;
            else
                if (z >= zTop)
                    return WidthTop;
                else
                    return WidthBottom + (z - zBot) / (zTop - zBot) * (WidthTop - WidthBottom);
        }

        /// <summary>
        /// Returns false and adds nothing when the last entry is not a span, for example when a
        /// right abutment or a trailing entry is already there, so a second right abutment cannot
        /// be appended.
        /// </summary>
        public bool AddRightAbutment()
        {
            bool res = false;

            if (DataList[DataList.Count - 1] is ModelLibrary.Wizard.Bridge.Span)
            {
                ModelLibrary.Wizard.Bridge.Abutment RightAbutment = new ModelLibrary.Wizard.Bridge.Abutment(UtilityLibrary.Tipi.kindOfAbutment.Destra);
                DataList.Add(RightAbutment);
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Appends an Elevations entry only directly after the right abutment, so it cannot be
        /// added twice or behind a BackFill. Its three layers get material numbers 19, 20 and 21
        /// before it joins the list.
        /// </summary>
        public bool AddElevations()
        {
            if ((DataList[DataList.Count - 1] is ModelLibrary.Wizard.Bridge.Abutment) &&
               ((ModelLibrary.Wizard.Bridge.Abutment)DataList[DataList.Count - 1]).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                ModelLibrary.Wizard.Bridge.Elevations Ele = new ModelLibrary.Wizard.Bridge.Elevations(new Bridge.Elevation());
                Ele.Layer1.SetMaterial(19);
                Ele.Layer2.SetMaterial(20);
                Ele.Layer3.SetMaterial(21);
                DataList.Add(Ele);
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Count - 2 is the right abutment's slot in the standard layout, not the last list index.
        /// </summary>
        public int GetLastIndex()
        {
            int c = DataList.Count - 2;

            return c;
        }

        /// <summary>
        /// Scans the whole list and keeps the last index holding a pier. With no pier, index stays
        /// 0, the definition slot, and the cast gives null; on an empty list ElementAt(0) throws.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Pier GetLastPile()
        {
            int index = 0;

            for (int i = 0; i < DataList.Count; i++)
            {
                if (DataList.ElementAt(i) is ModelLibrary.Wizard.Bridge.Pier)
                    index = i;
            }

            return DataList.ElementAt(index) as ModelLibrary.Wizard.Bridge.Pier;
        }

        /// <summary>
        /// Same scan for spans; null only when there is no span, and it throws on an empty list.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Span GetLastSpan()
        {
            int index = 0;

            for (int i = 0; i < DataList.Count; i++)
            {
                if (DataList.ElementAt(i) is ModelLibrary.Wizard.Bridge.Span)
                    index = i;
            }

            return DataList.ElementAt(index) as ModelLibrary.Wizard.Bridge.Span;
        }


        /// <summary>
        /// Upper bound for a span's Tb: the bearing width each neighbour offers, full b2 for an
        /// abutment and half b2 for a pier, whose other half belongs to the span beyond it; the
        /// smaller side wins. Example: left abutment b2 120 and right pier b2 100 give Min(120, 50)
        /// = 50. Any index that is not a span above 1 leaves both sides at 0 and returns 0.
        /// </summary>
        public float maxParameterSpanTb(int index)
        {
            float b2SX = 0;
            float b2DX = 0;
            float Tb1;

            // index > 1 skips the definition and the left abutment; the first span sits at index
            // 2.
            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ModelLibrary.Wizard.Bridge.Abutment LeftAbutment = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment;
                    if (LeftAbutment.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                        b2SX = LeftAbutment.b2;
                }

                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier)
                    b2SX = (DataList[index - 1] as ModelLibrary.Wizard.Bridge.Pier).b2 / 2;

                // Guards the read of index + 1; when it fails b2DX stays 0.
                if (DataList.Count > index + 1)
                    if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                        b2DX = (DataList[index + 1] as ModelLibrary.Wizard.Bridge.Pier).b2 / 2;

                if (DataList.Count > index + 1)
                    if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment)
                    {
                        ModelLibrary.Wizard.Bridge.Abutment RightAbutment = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment;

                        if (RightAbutment.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                            b2DX = RightAbutment.b2;
                    }


            }

            Tb1 = 0f;

            // With any non-null entry after the span, the tighter side decides. An entry there
            // that is neither pier nor abutment leaves b2DX at 0, so the Min also gives 0; only
            // with no entry after does the left side alone count.
            if (DataList.Count > index + 1 && DataList[index + 1] != null)
            {
                Tb1 = Math.Min(b2SX, b2DX);
            }
            else
            {
                Tb1 = b2SX;
            }

            // The clamp only changes the result for negative b2 values.
            return Math.Max(0, Tb1);
        }


        /// <summary>
        /// Left-side share alone, with the same rules as maxParameterSpanTb: full b2 after a left
        /// abutment, half b2 after a pier, otherwise 0. Unlike that method the result is not
        /// clamped at 0.
        /// </summary>
        public float maxParameterSpanTb1(int index)
        {
            float b2SX = 0;

            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ModelLibrary.Wizard.Bridge.Abutment LeftAbutment = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment;
                    if (LeftAbutment.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                        b2SX = LeftAbutment.b2;
                }

                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier)
                    b2SX = (DataList[index - 1] as ModelLibrary.Wizard.Bridge.Pier).b2 / 2;

            }

            return b2SX;
        }

        /// <summary>
        /// Right-side share: half b2 of a following pier or full b2 of a following right abutment;
        /// 0 when index is the last entry or the span test fails.
        /// </summary>
        public float maxParameterSpanTb2(int index)
        {
            float b2DX = 0;

            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                if (DataList.Count > index + 1)
                    if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                        b2DX = (DataList[index + 1] as ModelLibrary.Wizard.Bridge.Pier).b2 / 2;

                if (DataList.Count > index + 1)
                    if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment)
                    {
                        ModelLibrary.Wizard.Bridge.Abutment RightAbutment = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment;

                        if (RightAbutment.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                            b2DX = RightAbutment.b2;
                    }
            }

            return b2DX;
        }

        /// <summary>
        /// Lower bound for an abutment's b2: the Tb of the span it carries, the next span for a
        /// left abutment and the previous span for any other kind. Indices 0 and 1 return 0, as
        /// does a non-abutment entry. The neighbour is cast to Span and read without a null check,
        /// so a neighbour that is not a span throws NullReferenceException.
        /// </summary>
        public float minParameterAbutmentb2(int index)
        {
            float Parametro = 0;

            ModelLibrary.Wizard.Bridge.Abutment Ab = DataList[index] as ModelLibrary.Wizard.Bridge.Abutment;

            if (Ab != null && index > 1)
            {

                if (Ab.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                {
                    Parametro = (DataList[index + 1] as ModelLibrary.Wizard.Bridge.Span).Tb;
                }
                else
                {
                    Parametro = (DataList[index - 1] as ModelLibrary.Wizard.Bridge.Span).Tb;
                }
            }

            return Math.Max(0, Parametro);
        }

        /// <summary>
        /// Lower bound for a pier's b2: the sum of the Tb of the spans on both sides. Example: Tb
        /// 30 on the left and 40 on the right give 70. A side that is not a span adds nothing, but
        /// index + 1 must exist or the indexer throws.
        /// </summary>
        public float minParameterPileb2(int index)
        {
            float Lmin = 0;

            if (DataList[index] is ModelLibrary.Wizard.Bridge.Pier && index > 1)
            {
                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    float tb1 = (DataList[index - 1] as ModelLibrary.Wizard.Bridge.Span).Tb;
                    Lmin += tb1;
                }

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    float Tb2 = (DataList[index + 1] as ModelLibrary.Wizard.Bridge.Span).Tb;
                    Lmin += Tb2;
                }

            }

            return Lmin;
        }

        /// <summary>
        /// Splits the top width b2 of the support at index into segment boundaries, left to right:
        /// the left span's S2, its Tb when its Adx is 0, the remaining width in equal pieces, the
        /// right span's Tb when its Adx is 0, then the right span's S1. Points accumulate from
        /// -b2/2, so they are centred on the support. Example: b2 100, S2 and S1 10, both Tb 20,
        /// two pieces per side: residual 40, segments 10,20,10,10,10,10,20,10 and points
        /// -50,-40,-20,-10,0,10,20,40,50.
        /// </summary>
        public List<float> DiscretizeTopPileb2(int index)
        {
            List<float> ListOrg = new List<float>();
            List<float> ListCrd = new List<float>();

            // An entry that is not a BridgeElement yields an empty list.
            ModelLibrary.Wizard.Bridge.BridgeElement be = DataList[index] as ModelLibrary.Wizard.Bridge.BridgeElement;

            if (be != null)
            {
                float discrOffsetSX = 0;
                float discrOffsetDX = 0;
                float Tb1 = 0;
                float Tb2 = 0;

                int numDiscrSX = 1;
                int numDiscrDX = 1;

                // index - 1 must exist; at index 1 it is the definition, which fails the span
                // test, so a left abutment gets no left-side segments.
                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span spSX = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Span;

                    // A span's Tb becomes its own segment only when Adx is 0; otherwise it is not
                    // subtracted and stays inside the residual.
                    if (spSX.Adx == 0)
                    {
                        Tb2 = spSX.Tb;
                    }

                    // DiscrRight of the span on the left sets how many pieces that side of the
                    // residual gets; the default of 1 applies when no span is there.
                    discrOffsetSX = spSX.S2;
                    numDiscrSX = spSX.DiscrRight;
                }

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span spDX = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Span;

                    if (spDX.Adx == 0)
                    {
                        Tb1 = spDX.Tb;
                    }

                    discrOffsetDX = spDX.S1;
                    numDiscrDX = spDX.DiscrLeft;
                }

                // Zero offsets and widths are skipped so no zero-length segments appear.
                if (discrOffsetSX > 0)
                    ListOrg.Add(discrOffsetSX);

                if (Tb2 > 0)
                    ListOrg.Add(Tb2);

                // The residual is what is left of b2 after the fixed segments. When it is zero or
                // negative no middle pieces are added, and a negative residual makes the last
                // point land beyond +b2/2.
                float residuo = be.b2 - (Tb2 + Tb1 + discrOffsetSX + discrOffsetDX);

                if (residuo > 0)
                {
                    float v;
                    // Interior supports split the residual in half, one half per adjoining span.
                    // Index 1, the left abutment, puts it all into the right span's pieces, and
                    // the remaining case, the right abutment, into the left span's. Example:
                    // residual 40 with 2 pieces on the left and 4 on the right gives 10, 10, 5, 5,
                    // 5, 5. A piece count of 0 adds nothing for that side.
                    if (index > 1 && index < DataList.Count - 2)
                    {
                        v = residuo / 2 / numDiscrSX;
                        for (int i = 0; i < numDiscrSX; i++)
                            ListOrg.Add(v);

                        v = residuo / 2 / numDiscrDX;
                        for (int i = 0; i < numDiscrDX; i++)
                            ListOrg.Add(v);
                    }
                    else if (index == 1)
                    {
                        v = residuo / numDiscrDX;
                        for (int i = 0; i < numDiscrDX; i++)
                            ListOrg.Add(v);
                    }
                    else
                    {
                        v = residuo / numDiscrSX;
                        for (int i = 0; i < numDiscrSX; i++)
                            ListOrg.Add(v);
                    }
                }

                if (Tb1 > 0)
                    ListOrg.Add(Tb1);

                if (discrOffsetDX > 0)
                    ListOrg.Add(discrOffsetDX);

                // Starting at the left edge, each point is the running sum plus this offset, so
                // the list has one more point than there are segments.
                float offset = -be.b2 / 2;
                float parameter = 0;

                ListCrd.Add(offset);

                foreach (float x in ListOrg)
                {
                    parameter += x;
                    ListCrd.Add(parameter + offset);
                }

            }

            return ListCrd;
        }

        /// <summary>
        /// Same segment sequence as DiscretizeTopPileb2, mapped onto the base: every piece is
        /// scaled by B / b2 and the points start at -b1 - b2/2. Example: b2 100, B 150 and b1 25
        /// start at -75 and turn a piece of 10 into 15, so when the pieces add up to b2 the points
        /// end at -75 + 150 = 75.
        /// </summary>
        public List<float> DiscretizeBottomPileb2(int index)
        {
            List<float> ListOrg = new List<float>();
            List<float> ListCrd = new List<float>();

            ModelLibrary.Wizard.Bridge.BridgeElement be = DataList[index] as ModelLibrary.Wizard.Bridge.BridgeElement;

            if (be != null)
            {
                float discrOffsetSX = 0;
                float discrOffsetDX = 0;
                float Tb1 = 0;
                float Tb2 = 0;

                int numDiscrSX = 1;
                int numDiscrDX = 1;

                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span spSX = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Span;

                    if (spSX.Adx == 0)
                    {
                        Tb2 = spSX.Tb;
                    }

                    discrOffsetSX = spSX.S2;
                    numDiscrSX = spSX.DiscrRight;
                }

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span spDX = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Span;

                    if (spDX.Adx == 0)
                    {
                        Tb1 = spDX.Tb;
                    }

                    discrOffsetDX = spDX.S1;
                    numDiscrDX = spDX.DiscrLeft;
                }

                if (discrOffsetSX > 0)
                    ListOrg.Add(discrOffsetSX);

                if (Tb2 > 0)
                    ListOrg.Add(Tb2);

                float residuo = be.b2 - (Tb2 + Tb1 + discrOffsetSX + discrOffsetDX);

                if (residuo > 0)
                {
                    float v;
                    if (index > 1 && index < DataList.Count - 2)
                    {
                        v = residuo / 2 / numDiscrSX;
                        for (int i = 0; i < numDiscrSX; i++)
                            ListOrg.Add(v);

                        v = residuo / 2 / numDiscrDX;
                        for (int i = 0; i < numDiscrDX; i++)
                            ListOrg.Add(v);
                    }
                    else if (index == 1)
                    {
                        v = residuo / numDiscrDX;
                        for (int i = 0; i < numDiscrDX; i++)
                            ListOrg.Add(v);
                    }
                    else
                    {
                        v = residuo / numDiscrSX;
                        for (int i = 0; i < numDiscrSX; i++)
                            ListOrg.Add(v);
                    }
                }

                if (Tb1 > 0)
                    ListOrg.Add(Tb1);

                if (discrOffsetDX > 0)
                    ListOrg.Add(discrOffsetDX);

                // The base starts b1 further left than the top's left edge at -b2/2.
                float offset = -be.b1 - (be.b2 / 2);
                float parameter = 0;

                ListCrd.Add(offset);

                foreach (float x in ListOrg)
                {
                    // Scaling by B / b2 keeps each piece's share of the width, so the top layout
                    // is stretched proportionally onto B.
                    float sectionLenght = x / be.b2 * be.B;
                    parameter += sectionLenght;
                    ListCrd.Add(parameter + offset);
                }

            }

            return ListCrd;
        }

        /// <summary>
        /// Foundation-level points: the scaled base pieces of DiscretizeBottomPileb2, widened by
        /// B1f on the left and B3f on the right and, when Hf is 0 and reinforcement is flagged, by
        /// reinforcement widths outside those. Points start at -B1f - b1 - b2/2. Example: B1f 20,
        /// b1 25, b2 100, B 150 and B3f 20 run from -95 through -75 and the scaled pieces to 75,
        /// then 95.
        /// </summary>
        public List<float> DiscretizeBottomFondazionePileb2(int index)
        {
            List<float> ListOrg = new List<float>();
            List<float> ListCrd = new List<float>();

            ModelLibrary.Wizard.Bridge.BridgeElement be = DataList[index] as ModelLibrary.Wizard.Bridge.BridgeElement;

            if (be != null)
            {
                float discrOffsetSX = 0;
                float discrOffsetDX = 0;
                float Tb1 = 0;
                float Tb2 = 0;

                int numDiscrSX = 1;
                int numDiscrDX = 1;

                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span spSX = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Span;

                    if (spSX.Adx == 0)
                    {
                        Tb2 = spSX.Tb;
                    }

                    discrOffsetSX = spSX.S2;
                    numDiscrSX = spSX.DiscrRight;
                }

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span spDX = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Span;

                    if (spDX.Adx == 0)
                    {
                        Tb1 = spDX.Tb;
                    }

                    discrOffsetDX = spDX.S1;
                    numDiscrDX = spDX.DiscrLeft;
                }

                if (discrOffsetSX > 0)
                    ListOrg.Add(discrOffsetSX);

                if (Tb2 > 0)
                    ListOrg.Add(Tb2);

                float residuo = be.b2 - (Tb2 + Tb1 + discrOffsetSX + discrOffsetDX);

                if (residuo > 0)
                {
                    float v;
                    if (index > 1 && index < DataList.Count - 2)
                    {
                        v = residuo / 2 / numDiscrSX;
                        for (int i = 0; i < numDiscrSX; i++)
                            ListOrg.Add(v);

                        v = residuo / 2 / numDiscrDX;
                        for (int i = 0; i < numDiscrDX; i++)
                            ListOrg.Add(v);
                    }
                    else if (index == 1)
                    {
                        v = residuo / numDiscrDX;
                        for (int i = 0; i < numDiscrDX; i++)
                            ListOrg.Add(v);
                    }
                    else
                    {
                        v = residuo / numDiscrSX;
                        for (int i = 0; i < numDiscrSX; i++)
                            ListOrg.Add(v);
                    }
                }

                if (Tb1 > 0)
                    ListOrg.Add(Tb1);

                if (discrOffsetDX > 0)
                    ListOrg.Add(discrOffsetDX);


                float offset = -be.B1f - be.b1 - (be.b2 / 2);
                float parameter = 0;



                // The left reinforcement point is added ahead of the start point by stepping
                // parameter back and restoring it, so the points stay ordered left to right and
                // the later sums are unaffected. Example: TreinfBotLeft 15 puts -110 before -95.
                if (be.isReinfLeft && be.Hf == 0 && be.TreinfBotLeft > 0)
                {
                    parameter -= be.TreinfBotLeft;
                    ListCrd.Add(parameter + offset);
                    parameter += be.TreinfBotLeft;
                }

                ListCrd.Add(offset);

                // A B1f of 0 adds no point, so the start is not listed twice.
                if (be.B1f > 0)
                {
                    parameter += be.B1f;
                    ListCrd.Add(parameter + offset);
                }

                foreach (float x in ListOrg)
                {
                    float sectionLenght = x / be.b2 * be.B;
                    parameter += sectionLenght;
                    ListCrd.Add(parameter + offset);
                }

                if (be.B3f > 0)
                {
                    parameter += be.B3f;
                    ListCrd.Add(parameter + offset);
                }

                // The right reinforcement extends past the B3f edge under the same Hf 0 condition;
                // parameter is not restored because this is the last point.
                if (be.isReinfRight && be.Hf == 0 && be.TreinfBotRight > 0)
                {
                    parameter += be.TreinfBotRight;
                    ListCrd.Add(parameter + offset);
                }

            }

            return ListCrd;
        }

        /// <summary>
        /// Lower bound for a span's L: the right-side widths of the support before it (b3 + B3f)
        /// plus the left-side widths of the support after it (b1 + B1f). Example: 30 + 10 + 25 + 5
        /// = 70. Outside 1 &lt; index &lt; Count - 1, or when a neighbour is not a BridgeElement,
        /// the result is 0.
        /// </summary>
        public float minParameterSpanL(int index)
        {
            float Parametro = 0;

            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span
                && index > 1 && index < DataList.Count - 1)
            {
                ModelLibrary.Wizard.Bridge.BridgeElement BridgeElLeft = null;
                ModelLibrary.Wizard.Bridge.BridgeElement BridgeElRigth = null;

                if (DataList[index - 1] != null)
                {
                    BridgeElLeft = DataList[index - 1] as ModelLibrary.Wizard.Bridge.BridgeElement;
                }

                if (DataList[index + 1] != null)
                {
                    BridgeElRigth = DataList[index + 1] as ModelLibrary.Wizard.Bridge.BridgeElement;
                }

                if (BridgeElLeft != null && BridgeElRigth != null)
                {
                    Parametro = BridgeElLeft.b3 + BridgeElLeft.B3f + BridgeElRigth.b1 + BridgeElRigth.B1f;
                }
            }

            return Parametro;
        }

        /// <summary>
        /// Hint text paired with minParameterSpanL; an empty string for anything other than a span
        /// above index 1.
        /// </summary>
        public string LMessage(int index)
        {
            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                return ("L> b3+b3f(Left Element) + b1+b1f(Rigth Element) -->");
            }

            return ("");
        }

        /// <summary>
        /// Returns the same text as LMessage under the same condition.
        /// </summary>
        public string L1Message(int index)
        {
            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                return ("L> b3+b3f(Left Element) + b1+b1f(Rigth Element) -->");
            }
            return "";
        }

        public string L2Message(int index)
        {
            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                return ("L2 = L - L1");
            }
            return "";
        }


        /// <summary>
        /// Picks the Tb hint that matches the neighbour kinds, mirroring maxParameterSpanTb: full
        /// b2 for an abutment, half b2 for a pier. Returns an empty string when the span test
        /// fails, when index is the last entry, or when the next entry is not a support.
        /// </summary>
        public string TbMessage(int index)
        {
            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                if (DataList.Count > index + 1)
                {
                    if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment || DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                    {
                        if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment && DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment)
                        {
                            ModelLibrary.Wizard.Bridge.Abutment ab1 = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment;
                            ModelLibrary.Wizard.Bridge.Abutment ab2 = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment;


                            return "0<Tb<= Min ( b2 (Left Abutment); b2 (Rigth Abutment) ) -->";
                        }

                        if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment && DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                        {
                            ModelLibrary.Wizard.Bridge.Abutment ab1 = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment;
                            ModelLibrary.Wizard.Bridge.Pier pi2 = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Pier;


                            return "0<Tb<= Min ( b2 (Left Abutment); b2/2 (Pile) ) -->";
                        }

                        if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier && DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment)
                        {
                            ModelLibrary.Wizard.Bridge.Pier pi1 = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Pier;
                            ModelLibrary.Wizard.Bridge.Abutment ab2 = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment;


                            return "0<Tb<= Min ( b2/2 (Pile); b2 (Rigth Abutment) ) -->";
                        }

                        if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier && DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                        {
                            ModelLibrary.Wizard.Bridge.Pier pi1 = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Pier;
                            ModelLibrary.Wizard.Bridge.Pier pi2 = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Pier;

                            return "0<Tb<= Min ( b2/2 (Pile); b2/2 (Pile) ) -->";
                        }

                        if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment && DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment)
                        {
                            ModelLibrary.Wizard.Bridge.Abutment ab1 = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment;
                            ModelLibrary.Wizard.Bridge.Abutment ab2 = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment;

                            if (ab1.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                                return "0<S1<b2(Left Abutment) - Tb -->";
                        }

                        if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier)
                            return "0<S1<(1/2)*b2(Pile) - Tb -->";

                    }
                }

            }

            return ("");
        }

        /// <summary>
        /// Upper bound for S1: what remains of the left support's bearing width after Tb, full b2
        /// for a left abutment and half b2 for a pier. Example: pier b2 100 and Tb 20 give 50 - 20
        /// = 30; a Tb wider than the seat clamps the result to 0.
        /// </summary>
        public float maxParameterSpanS1(int index)
        {
            float Parametro = 0;

            ModelLibrary.Wizard.Bridge.Span s = DataList[index] as ModelLibrary.Wizard.Bridge.Span;

            if (s != null && index > 1)
            {

                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ModelLibrary.Wizard.Bridge.Abutment LeftAbutment = DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment;

                    if (LeftAbutment.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                        Parametro = LeftAbutment.b2 - s.Tb;
                }


                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier)
                    Parametro = (DataList[index - 1] as ModelLibrary.Wizard.Bridge.Pier).b2 / 2 - s.Tb;

            }

            return Math.Max(0, Parametro);
        }

        /// <summary>
        /// Hint paired with maxParameterSpanS1; empty when the left neighbour is neither a left
        /// abutment nor a pier.
        /// </summary>
        public string S1Message(int index)
        {
            if (DataList[index] is ModelLibrary.Wizard.Bridge.Span && index > 1)
            {
                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Abutment
                    && (DataList[index - 1] as ModelLibrary.Wizard.Bridge.Abutment).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                    return "0<S1<b2(Left Abutment) - Tb -->";

                if (DataList[index - 1] is ModelLibrary.Wizard.Bridge.Pier)
                    return "0<S1<(1/2)*b2(Pile) - Tb -->";
            }
            return "";
        }

        /// <summary>
        /// Right-side counterpart of maxParameterSpanS1. The early returns give 0 for the last
        /// entry, and when the next entry is not a BridgeElement, before the span test runs.
        /// </summary>
        public float maxParameterSpanS2(int index)
        {
            float Parametro = 0;

            if (index + 1 > DataList.Count - 1)
                return 0;

            if (!(DataList[index + 1] is ModelLibrary.Wizard.Bridge.BridgeElement))
                return 0;

            ModelLibrary.Wizard.Bridge.Span s = DataList[index] as ModelLibrary.Wizard.Bridge.Span;

            if (s != null && index > 1)
            {

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ModelLibrary.Wizard.Bridge.Abutment RigthAbutment = DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment;

                    if (RigthAbutment.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                        Parametro = RigthAbutment.b2 - s.Tb;
                }

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                    Parametro = (DataList[index + 1] as ModelLibrary.Wizard.Bridge.Pier).b2 / 2 - s.Tb;

            }

            return Math.Max(0, Parametro);
        }

        /// <summary>
        /// Hint paired with maxParameterSpanS2. The pier label uses index - 1, so a span at index 4
        /// names "Pile3".
        /// </summary>
        public string S2Message(int index)
        {
            ModelLibrary.Wizard.Bridge.Span s = DataList[index] as ModelLibrary.Wizard.Bridge.Span;

            if (index + 1 > DataList.Count - 1)
                return "";

            if (s != null && index > 1)
            {
                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Abutment
                    && (DataList[index + 1] as ModelLibrary.Wizard.Bridge.Abutment).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                    return "0<S2<b2(Rigth Abutment) - Tb -->";

                if (DataList[index + 1] is ModelLibrary.Wizard.Bridge.Pier)
                    return "0<S2<(1/2)*b2(Pile" + (index - 1) + ") - Tb -->";

            }

            return "";
        }

        /// <summary>
        /// Upper bound for the rise of the span's left half-arc: the level profile at that
        /// half-arc's centre, minus the definition's ballast, the span's fill thickness and Tt.
        /// Example: level 800, ballast 50, fill 100 and Tt 60 give 590. It returns 0 outside 1 &lt;
        /// index &lt; Count - 1 or for entries that are not spans, and needs a definition at index
        /// 0.
        /// </summary>
        public float maxParameterSpanf1(int index)
        {
            float Parametro = 0;

            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();
            ModelLibrary.Wizard.Bridge.Span s = DataList[index] as ModelLibrary.Wizard.Bridge.Span;

            if (s != null && index > 1 && index < DataList.Count - 1)
            {

                Parametro = getZlevelFromPoints(getCenterXSpanSX(s)) - bd.ThicknessBallast - s.ThicknessRiempimento - s.Tt;

            }

            return Parametro;
        }

        /// <summary>
        /// Same bound for the right half-arc, with the profile read at the right half-arc's centre.
        /// </summary>
        public float maxParameterSpanf2(int index)
        {
            float Parametro = 0;

            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();
            ModelLibrary.Wizard.Bridge.Span s = DataList[index] as ModelLibrary.Wizard.Bridge.Span;

            if (s != null && index > 1 && index < DataList.Count - 1)
            {
                Parametro = getZlevelFromPoints(getCenterXSpanDX(s)) - bd.ThicknessBallast - s.ThicknessRiempimento - s.Tt;

            }

            return Parametro;
        }

        /// <summary>
        /// Only the left half-arc's bound is used; maxParameterSpanf2 is not consulted here.
        /// </summary>
        public float maxParameterSpanf(int index)
        {
            return maxParameterSpanf1(index);
        }

        /// <summary>
        /// The largest f + Tt over all spans, 0 with no spans. Example: spans with f 300, Tt 60 and
        /// f 250, Tt 80 give 360.
        /// </summary>
        public float minParameterZlevel()
        {
            float v = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;
                    v = Math.Max(v, s.f + s.Tt);
                }
            }

            return v;
        }

        /// <summary>
        /// Throws NullReferenceException when no definition sits at index 0, since
        /// GetBridgeDefinition then returns null.
        /// </summary>
        public float getWidthBridge()
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();

            return bd.Width;
        }

        /// <summary>
        /// Compares references, not Equals. When s is not in the list the loop finishes with ix
        /// equal to Count, so Count is returned, not -1.
        /// </summary>
        public int getIndexOfElement(object s)
        {
            int ix = -1;
            for (ix = 0; ix < DataList.Count; ix++)
            {
                if (DataList[ix] == s)
                {
                    return ix;
                }
            }

            return ix;
        }

        /// <summary>
        /// Same count as CountSpan.
        /// </summary>
        public int getNumOfSpan()
        {
            int count = 0;

            foreach (object p in DataList)
            {
                if (p is ModelLibrary.Wizard.Bridge.Span)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// The longest span L, 0 when there are no spans.
        /// </summary>
        public float getMaxSpanLength()
        {
            float l = 0;

            foreach (object p in DataList)
            {
                if (p is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = (ModelLibrary.Wizard.Bridge.Span)p;
                    l = Math.Max(l, s.L);
                }
            }

            return l;
        }

        /// <summary>
        /// For RailBridge2, the fill over a span is fill plus ballast. Otherwise it is the
        /// layer-3 ground level at the right half-arc centre minus rise and arch thickness. The
        /// Elevations entry must then exist.
        /// </summary>
        public float getMaxFillHeightOverSpan()
        {
            float z=0;

            ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDef = GetBridgeDefinition();
            ModelLibrary.Wizard.Bridge.Elevations eList = GetBridgeElevations();

            // Starting at 0 keeps the result from going negative and makes it 0 when there are no
            // spans.
            float maxRilevato = 0;


            foreach (object p in DataList)
            {
                if (p is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = p as ModelLibrary.Wizard.Bridge.Span;
                    float x = getCenterXSpanDX(s);

                    // The wizard kind is read from the definition on every span, so a definition
                    // must exist at index 0.
                    if (bridgeDef.Wizard == UtilityLibrary.Tipi.WizardEnum.RailBridge2)
                    {
                        z = s.ThicknessRiempimento + bridgeDef.ThicknessBallast;
                    }
                    else
                    {
                        z = eList.GetZ(x, 3, 0, false) - s.f - s.Tt;
                    }

                    maxRilevato = Math.Max(maxRilevato, z);
                }
            }

            return maxRilevato;
        }

        /// <summary>
        /// Seeds the minimum with the first span's L, so a list without spans throws
        /// NullReferenceException; the loop then revisits that span without changing the result.
        /// </summary>
        public float getMinSpanLength()
        {
            float l = GetBridgeFirstSpan().L;

            foreach (object p in DataList)
            {
                if (p is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = (ModelLibrary.Wizard.Bridge.Span)p;
                    l = Math.Min(l, s.L);
                }
            }

            return l;
        }

        /// <summary>
        /// Length along the axis: each span's L plus the b2 of any other BridgeElement. Example:
        /// abutments with b2 100 and 120, spans of 1000 and 900 and one pier with b2 80 give 2200.
        /// The outer widths b1, b3, B1f and B3f are not included, unlike getMaxLengthForPreview.
        /// </summary>
        public float getLenghtBridge()
        {
            float l = 0;

            foreach (object p in DataList)
            {
                if (p is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = p as ModelLibrary.Wizard.Bridge.Span;
                    l += s.L;
                }
                else if (p is ModelLibrary.Wizard.Bridge.BridgeElement)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement abutment = p as ModelLibrary.Wizard.Bridge.BridgeElement;
                    l += abutment.b2;
                }
            }

            return l;
        }

        /// <summary>
        /// Walks supports and spans in order, pushing Xend forward by each one's footprint (b2 for
        /// abutments and piers, L for spans), and stops at el, so Xstart..Xend is el's range.
        /// Example: a left abutment with b2 100 followed by a span with L 1000 gives the span
        /// 100..1100. When el is not found, the range of the last such entry remains in the
        /// outputs.
        /// </summary>
        public void getStartAndEndingAbscissaBridge(Objects.BridgeBaseElement el, out float Xstart, out float Xend)
        {
            Xstart = 0;
            Xend = 0;

            foreach (object o in DataList)
            {
                if (o is Objects.BridgeBaseElement)
                {
                    if (o is ModelLibrary.Wizard.Bridge.Abutment)
                    {
                        Xstart = Xend;
                        Xend = Xend + (o as ModelLibrary.Wizard.Bridge.Abutment).b2;
                    }
                    else if (o is ModelLibrary.Wizard.Bridge.Span)
                    {
                        Xstart = Xend;
                        Xend = Xend + (o as ModelLibrary.Wizard.Bridge.Span).L;
                    }
                    else if (o is ModelLibrary.Wizard.Bridge.Pier)
                    {
                        Xstart = Xend;
                        Xend = Xend + (o as ModelLibrary.Wizard.Bridge.Pier).b2;
                    }

                    if (o == el)
                        return;
                }
            }
        }

        /// <summary>
        /// One midpoint per footprint, in order, on the same running axis as getLenghtBridge: half
        /// of b2 along for supports, half of L for spans. Example: left abutment b2 100 and a span
        /// of 1000 give 50 and 600.
        /// </summary>
        public List<double> getWorthAbscissaBridge()
        {
            double x = 0f;
            List<double> dataX = new List<double>();

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;
                    dataX.Add(x + s.L / 2);
                    x = x + s.L;
                }
                else if (o is ModelLibrary.Wizard.Bridge.BridgeElement)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement abutment = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                    dataX.Add(x + abutment.b2 / 2);
                    x = x + abutment.b2;
                }
            }

            return dataX;
        }

        /// <summary>
        /// Preview length: the getLenghtBridge total plus each abutment's outer widths (b1 + B1f on
        /// the left, b3 + B3f on the right) and, where passive thrust is flagged, room beside it.
        /// Example: total 2200, left b1 25 and B1f 20, right b3 30 and B3f 20, no thrust, gives
        /// 2295.
        /// </summary>
        public float getMaxLengthForPreview()
        {
            float maxLenght = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;
                    maxLenght += s.L;
                }
                else if (o is ModelLibrary.Wizard.Bridge.BridgeElement)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement be = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                    maxLenght += be.b2;

                    if (be is Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)be).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                    {
                        maxLenght += be.b1;
                        maxLenght += be.B1f;

                        //aggiunta di larghezza per l'eventuale spinta passiva
                        if (be.SpintaPassivaSX)
                        {
                            ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDef = GetBridgeDefinition();

                            if (bridgeDef.Wizard == UtilityLibrary.Tipi.WizardEnum.RailBridge2)
                            {
                                maxLenght += LateralRestraintWidth;
                            }
                            else
                            {
                                maxLenght += (be.B / 2);
                            }
                        }
                    }

                    // Piers fail both abutment tests and contribute their b2 alone.
                    if (be is Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)be).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                    {
                        maxLenght += be.b3;
                        maxLenght += be.B3f;

                        if (be.SpintaPassivaDX)
                        {
                            ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDef = GetBridgeDefinition();

                            if (bridgeDef.Wizard == UtilityLibrary.Tipi.WizardEnum.RailBridge2)
                            {
                                maxLenght += LateralRestraintWidth;
                            }
                            else
                            {
                                maxLenght += (be.B / 2);
                            }
                        }
                    }
                }
            }

            return maxLenght;
        }

        /// <summary>
        /// Adds three separate maxima rather than measuring one column: the tallest H + Hf of any
        /// support, the largest span rise f (only when there is no Elevations entry), and the
        /// highest Z3 or, without Elevations, the definition's Zlevel. Example without Elevations:
        /// 500 + 300 + 900 = 1700. DataList.Last() throws on an empty list.
        /// </summary>
        public float getMaxHeigthForPreview()
        {
            float maxHeigthAbutmentAndPile = 0;
            float maxHeigthSpan = 0;
            float maxHeigthElevations = 0;

            ModelLibrary.Wizard.Bridge.Elevations ele = DataList.Last() as ModelLibrary.Wizard.Bridge.Elevations;

            foreach (object o in DataList)
            {
                // With Elevations present the ground data already supplies the top, so span rises
                // are left out.
                if (ele == null && o is ModelLibrary.Wizard.Bridge.Span)
                {
                    maxHeigthSpan = Math.Max((o as ModelLibrary.Wizard.Bridge.Span).f, maxHeigthSpan);
                }

                if (o is ModelLibrary.Wizard.Bridge.BridgeElement)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement be = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                    maxHeigthAbutmentAndPile = Math.Max((be.H + be.Hf), maxHeigthAbutmentAndPile);
                }
            }

            if (ele != null)
            {
                foreach (ModelLibrary.Wizard.Bridge.Elevation e in ele.elevations)
                {
                    maxHeigthElevations = Math.Max(maxHeigthElevations, e.Z3);
                }
            }
            else
            {
                ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();
                maxHeigthElevations = bd.Zlevel;
            }

            return maxHeigthAbutmentAndPile + maxHeigthSpan + maxHeigthElevations;
        }

        /// <summary>
        /// The highest Z3 among the sections, 0 when the last entry is not Elevations; starting at
        /// 0 also keeps the result from going negative.
        /// </summary>
        public float getMaxHeigthElevations()
        {
            float maxHeigthElevations = 0;

            ModelLibrary.Wizard.Bridge.Elevations ele = DataList.Last() as ModelLibrary.Wizard.Bridge.Elevations;

            if (ele != null)
            {
                foreach (ModelLibrary.Wizard.Bridge.Elevation e in ele.elevations)
                {
                    maxHeigthElevations = Math.Max(maxHeigthElevations, e.Z3);
                }
            }

            return maxHeigthElevations;
        }

        /// <summary>
        /// The tallest H + Hf among BridgeElements, 0 when there are none.
        /// </summary>
        public float getMaxHeigthPileAbutmentForPreview()
        {
            float maxHeigthAbutmentAndPile = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.BridgeElement)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement be = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                    maxHeigthAbutmentAndPile = Math.Max((be.H + be.Hf), maxHeigthAbutmentAndPile);
                }
            }

            return maxHeigthAbutmentAndPile;
        }

        /// <summary>
        /// Point 2 of a pier's seat outline is the right-side corner at b2/2 - PxDX; converting it
        /// into the pier's own reference system gives the local X limit on that side. The pier
        /// needs spans on both sides, because getPulvinoPoints reads both.
        /// </summary>
        public float getMaxExPile(ModelLibrary.Wizard.Bridge.Pier p)
        {
            List<Vector3> Pulvino = getPulvinoPoints(p);

            return p.ReferenceSystem.GetVector3InLocalReferenceSystem(Pulvino[2]).X;
        }

        /// <summary>
        /// Same limit on the left side, from point 6 at -(b2/2) + PxSX.
        /// </summary>
        public float getMinExPile(ModelLibrary.Wizard.Bridge.Pier p)
        {
            List<Vector3> Pulvino = getPulvinoPoints(p);

            return p.ReferenceSystem.GetVector3InLocalReferenceSystem(Pulvino[6]).X;
        }

        /// <summary>
        /// Height from seat point 7, the top at x = ex on the left side, up to the level that
        /// getEstradossoZSpan gives for the span after the pier.
        /// </summary>
        public float getMaxRiempimentoPileSX(ModelLibrary.Wizard.Bridge.Pier p)
        {
            List<Vector3> Pulvino = getPulvinoPoints(p);
            int ixPile = getIndexOfElement(p);

            ModelLibrary.Wizard.Bridge.Span sDX = DataList[ixPile + 1] as ModelLibrary.Wizard.Bridge.Span;
            float ZEstradossoSx = getEstradossoZSpan(sDX);


            return ZEstradossoSx - Pulvino[7].Y;
        }

        /// <summary>
        /// Same measure against the span before the pier, still taken from point 7.
        /// </summary>
        public float getMaxRiempimentoPileDX(ModelLibrary.Wizard.Bridge.Pier p)
        {
            List<Vector3> Pulvino = getPulvinoPoints(p);
            int ixPile = getIndexOfElement(p);

            ModelLibrary.Wizard.Bridge.Span sSX = DataList[ixPile - 1] as ModelLibrary.Wizard.Bridge.Span;
            float ZEstradossoDx = getEstradossoZSpan(sSX);



            return ZEstradossoDx - Pulvino[7].Y;
        }

        /// <summary>
        /// X of the entry at index, walked from the start: a left abutment holds its b2 as a
        /// pending offset, a span adds offset + L and clears it, a pier adds half its b2 and leaves
        /// the other half pending, and a right abutment adds its full b2. So a pier maps to its
        /// centre, a span to its right end and the right abutment to its outer end. Example: left
        /// b2 100, span 1000, pier b2 80, span 900, right b2 120 give 0, 1100, 1140, 2080, 2200.
        /// </summary>
        public float getOriginXElement(int index)
        {
            float v = 0;
            float offset = 0;

            for (int i = 0; i <= index; i++)
            {
                object o = DataList[i];

                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;

                    v = v + s.L + offset;
                    offset = 0;
                }

                if (o is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)o).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement br = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                    v += br.b2;
                }
                else if (o is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)o).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                {
                    offset = ((ModelLibrary.Wizard.Bridge.Abutment)o).b2;
                }

                if (o is ModelLibrary.Wizard.Bridge.Pier)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement br = o as ModelLibrary.Wizard.Bridge.BridgeElement;

                    v += br.b2 / 2;
                    offset = ((ModelLibrary.Wizard.Bridge.BridgeElement)o).b2 / 2;
                }
            }

            return v;
        }

        /// <summary>
        /// Width of one entry's preview window: a span gets L plus half of each neighbour's b2
        /// (1000 + 50 + 40 = 1090), a left abutment its outer b1 + B1f, a right abutment b3 + B3f,
        /// each plus the passive-thrust allowance when flagged, and a pier its b2. Anything else
        /// falls back to the whole-bridge preview length.
        /// </summary>
        public float getElementLenght(object b)
        {
            float Lenght = 0;

            if (b is ModelLibrary.Wizard.Bridge.Span)
            {
                ModelLibrary.Wizard.Bridge.Span s = b as ModelLibrary.Wizard.Bridge.Span;
                int ix = getIndexOfElement(b);
                ModelLibrary.Wizard.Bridge.BridgeElement bLeft = DataList.ElementAt(ix - 1) as ModelLibrary.Wizard.Bridge.BridgeElement;
                ModelLibrary.Wizard.Bridge.BridgeElement bRigth = DataList.ElementAt(ix + 1) as ModelLibrary.Wizard.Bridge.BridgeElement;

                Lenght = s.L + bLeft.b2 / 2 + bRigth.b2 / 2;

                return Lenght;
            }
            else if (b is ModelLibrary.Wizard.Bridge.BridgeElement)
            {
                ModelLibrary.Wizard.Bridge.BridgeElement be = b as ModelLibrary.Wizard.Bridge.BridgeElement;

                if (be is Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)be).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                {
                    Lenght = be.b1 + be.B1f; 

                    if (be.SpintaPassivaSX)
                    {
                        ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDef = GetBridgeDefinition();

                        if (bridgeDef.Wizard == UtilityLibrary.Tipi.WizardEnum.RailBridge2)
                        {
                            Lenght += LateralRestraintWidth;
                        }
                        else
                        {
                            Lenght += (be.B / 2);
                        }
                    }


                    return Lenght;
                }


                if (be is Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)be).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                {
                    Lenght += be.b3 + be.B3f;

                    if (be.SpintaPassivaDX)
                    {
                        ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDef = GetBridgeDefinition();

                        if (bridgeDef.Wizard == UtilityLibrary.Tipi.WizardEnum.RailBridge2)
                        {
                            Lenght += LateralRestraintWidth;
                        }
                        else
                        {
                            Lenght += (be.B / 2);
                        }
                    }

                    return Lenght;
                }

                Lenght = be.b2;

                return Lenght;
            }
            else
            {
                return getMaxLengthForPreview();
            }
        }

        /// <summary>
        /// Preview height for one entry: the rise of the relevant span plus the definition's fill
        /// and ballast thickness, plus H + Hf for a support, plus the highest Z3 or the
        /// definition's Zlevel. Example for a pier between spans with f 300 and 250, fill 100,
        /// ballast 50, H + Hf 500 and Zlevel 900: 450 + 500 + 900 = 1850.
        /// </summary>
        public float getElementHeigth(object b)
        {
            int ix = getIndexOfElement(b);

            if (ix == -1)
                return getMaxHeigthForPreview();

            float Height = 0;
            float maxHeigthAbutmentAndPile = 0;
            float maxHeigthElevations = 0;

            ModelLibrary.Wizard.Bridge.Elevations ele = DataList.Last() as ModelLibrary.Wizard.Bridge.Elevations;
            ModelLibrary.Wizard.Bridge.BridgeDefinition Bd = GetBridgeDefinition();

            if (b is ModelLibrary.Wizard.Bridge.Span)
            {
                // A span carries no support height; only its rise, fill and ballast count.
                Height = (b as ModelLibrary.Wizard.Bridge.Span).f + Bd.ThicknessRiempimento + Bd.ThicknessBallast;
            }
            else if (b is ModelLibrary.Wizard.Bridge.BridgeElement)
            {
                ModelLibrary.Wizard.Bridge.BridgeElement be = b as ModelLibrary.Wizard.Bridge.BridgeElement;

                if (be is Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)be).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                {
                    maxHeigthAbutmentAndPile = (be.H + be.Hf);
                    Height = (DataList.ElementAt(ix + 1) as ModelLibrary.Wizard.Bridge.Span).f + Bd.ThicknessRiempimento + Bd.ThicknessBallast;
                }
                else if (be is Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)be).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                {
                    maxHeigthAbutmentAndPile = (be.H + be.Hf);
                    Height = (DataList.ElementAt(ix - 1) as ModelLibrary.Wizard.Bridge.Span).f + Bd.ThicknessRiempimento + Bd.ThicknessBallast;
                }
                else
                {
                    maxHeigthAbutmentAndPile = (be.H + be.Hf);
                    ModelLibrary.Wizard.Bridge.Span sLeft = DataList.ElementAt(ix - 1) as ModelLibrary.Wizard.Bridge.Span;
                    ModelLibrary.Wizard.Bridge.Span sRigth = DataList.ElementAt(ix + 1) as ModelLibrary.Wizard.Bridge.Span;

                    // A pier takes the taller of its two spans, so the window covers both arches.
                    Height = Math.Max(sLeft.f, sRigth.f) + Bd.ThicknessRiempimento + Bd.ThicknessBallast;
                }
            }
            else
            {
                return getMaxHeigthForPreview();
            }

            if (ele != null)
            {
                foreach (ModelLibrary.Wizard.Bridge.Elevation e in ele.elevations)
                {
                    maxHeigthElevations = Math.Max(maxHeigthElevations, e.Z3);
                }
            }
            else
            {
                maxHeigthElevations = GetBridgeDefinition().Zlevel;
            }

            return Height + maxHeigthAbutmentAndPile + maxHeigthElevations;
        }

        /// <summary>
        /// For a span: getCenterXSpanSX(s) - L1 + S1, minus half the previous support's b2; any
        /// other entry uses getOriginXElement. The definition's Origin.X is then added to either
        /// result.
        /// </summary>
        public float getOriginXElement2(int index)
        {
            float v = 0;
            object o = DataList[index];
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();

            if (o is ModelLibrary.Wizard.Bridge.Span)
            {
                ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;
                ModelLibrary.Wizard.Bridge.BridgeElement p = DataList[index - 1] as ModelLibrary.Wizard.Bridge.BridgeElement;

                v = getCenterXSpanSX(s) - s.L1 + s.S1 - p.b2 / 2f;
            }
            else
            {
                v = getOriginXElement(index);
            }

            return bd.Origin.X + v;
        }

        /// <summary>
        /// X of the left half-arc's centre: the same walk as getOriginXElement over the entries
        /// before s, then the pending support offset and L1. Example: a left abutment with b2 100
        /// and a first span with L1 400 give Origin.X + 500. A span at index 0 returns 0 without
        /// Origin.X, and a span that is not in the list gets index Count, so DataList[index] throws
        /// after the walk.
        /// </summary>
        public float getCenterXSpanSX(ModelLibrary.Wizard.Bridge.Span s)
        {
            float v = 0;
            float offset = 0;

            int index = getIndexOfElement(s);
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();

            if (index == 0)
                return 0;
            if (index > 0)
            {
                for (int i = 0; i < index; i++)
                {
                    object o = DataList[i];

                    if (o is ModelLibrary.Wizard.Bridge.Span)
                    {
                        ModelLibrary.Wizard.Bridge.Span s1 = o as ModelLibrary.Wizard.Bridge.Span;

                        v = v + s1.L + offset;
                        offset = 0;
                    }

                    if (o is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)o).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                    {
                        ModelLibrary.Wizard.Bridge.BridgeElement br = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                        v += br.b2;
                    }
                    else if (o is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)o).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                    {
                        offset = ((ModelLibrary.Wizard.Bridge.Abutment)o).b2;
                    }

                    if (o is ModelLibrary.Wizard.Bridge.Pier)
                    {
                        ModelLibrary.Wizard.Bridge.BridgeElement br = o as ModelLibrary.Wizard.Bridge.BridgeElement;

                        v += br.b2 / 2;
                        offset = ((ModelLibrary.Wizard.Bridge.BridgeElement)o).b2 / 2;
                    }
                }

                object current = DataList[index];
                if (current is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s1 = current as ModelLibrary.Wizard.Bridge.Span;
                    v = v + offset + s1.L1;
                }
            }

            return bd.Origin.X + v;
        }

        /// <summary>
        /// Right half-arc centre: after the same walk, offset + L - L2, which is L2 back from the
        /// span's right end. Example: offset 100, L 1000 and L2 400 give Origin.X + 700. Index 0
        /// and a missing span behave as in getCenterXSpanSX.
        /// </summary>
        public float getCenterXSpanDX(ModelLibrary.Wizard.Bridge.Span s)
        {
            float v = 0;
            float offset = 0;

            int index = getIndexOfElement(s);
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();

            if (index == 0)
                return 0;
            if (index > 0)
            {
                for (int i = 0; i < index; i++)
                {
                    object o = DataList[i];

                    if (o is ModelLibrary.Wizard.Bridge.Span)
                    {
                        ModelLibrary.Wizard.Bridge.Span s1 = o as ModelLibrary.Wizard.Bridge.Span;
                        v = v + s1.L + offset;
                        offset = 0;
                    }

                    if (o is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)o).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                    {
                        ModelLibrary.Wizard.Bridge.BridgeElement br = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                        v += br.b2;
                    }
                    else if (o is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)o).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                    {
                        offset = ((ModelLibrary.Wizard.Bridge.Abutment)o).b2;
                    }



                    if (o is ModelLibrary.Wizard.Bridge.Pier)
                    {
                        ModelLibrary.Wizard.Bridge.BridgeElement br = o as ModelLibrary.Wizard.Bridge.BridgeElement;

                        v += br.b2 / 2;
                        offset = ((ModelLibrary.Wizard.Bridge.BridgeElement)o).b2 / 2;
                    }
                }

                object current = DataList[index];
                if (current is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s1 = current as ModelLibrary.Wizard.Bridge.Span;
                    v = v + offset + s1.L - s1.L2;
                }
            }

            return bd.Origin.X + v;
        }

        /// <summary>
        /// Stores the support's reference origin: X from getOriginXElement2 and the vertical, kept
        /// in Y, at the springing level of the adjoining half-arc. An abutment whose neighbour is
        /// not a span keeps its old origin, while a pier reads both neighbours without checks.
        /// </summary>
        public void setOriginBridgeElement2(ModelLibrary.Wizard.Bridge.BridgeElement b)
        {
            int ix = getIndexOfElement(b);

            if (b is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)b).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
            {
                if (DataList[ix + 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                    b.ReferenceSystem.Origin = new Vector3(getOriginXElement2(ix), getAppoggioZSpanSX(s), 0);
                }
            }
            else if (b is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)b).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                if (DataList[ix - 1] is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                    b.ReferenceSystem.Origin = new Vector3(getOriginXElement2(ix), getAppoggioZSpanDX(s), 0);
                }
            }
            else if (b is ModelLibrary.Wizard.Bridge.Pier)
            {
                ModelLibrary.Wizard.Bridge.Span sLeft = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                ModelLibrary.Wizard.Bridge.Span sRigth = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                float Zl = getAppoggioZSpanDX(sLeft);
                float Zr = getAppoggioZSpanSX(sRigth);
                // A pier sits at the higher of its left span's right springing and its right
                // span's left springing; with 50 and 45 it takes 50.
                if (Zl > Zr)
                {
                    b.ReferenceSystem.Origin = new Vector3(getOriginXElement2(ix), Zl, 0);
                }
                else
                {
                    b.ReferenceSystem.Origin = new Vector3(getOriginXElement2(ix), Zr, 0);
                }
            }
        }

        /// <summary>
        /// Same origin as setOriginBridgeElement2 without storing it, except that a pier picks a
        /// side instead of the higher level: the left span's right springing when isLeft, otherwise
        /// the right span's left springing. Abutments ignore isLeft, and any other entry gives the
        /// zero vector.
        /// </summary>
        public Vector3 getPulvinoOrigin2(ModelLibrary.Wizard.Bridge.BridgeElement b, bool isLeft)
        {
            int ix = getIndexOfElement(b);

            if (b is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)b).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
            {
                ModelLibrary.Wizard.Bridge.Span s = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                float z = getAppoggioZSpanSX(s);
                return new Vector3(getOriginXElement2(ix), z, 0);
            }
            else if (b is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)b).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                ModelLibrary.Wizard.Bridge.Span s = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                float z = getAppoggioZSpanDX(s);
                return new Vector3(getOriginXElement2(ix), z, 0);
            }
            else if (b is ModelLibrary.Wizard.Bridge.Pier)
            {
                if (isLeft)
                {
                    ModelLibrary.Wizard.Bridge.Span s = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                    float z = getAppoggioZSpanDX(s);

                    return new Vector3(getOriginXElement2(ix), z, 0);
                }
                else
                {
                    ModelLibrary.Wizard.Bridge.Span s = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                    float z = getAppoggioZSpanSX(s);

                    return new Vector3(getOriginXElement2(ix), z, 0);
                }
            }

            return new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Straight-line level: Zlevel at x = 0, changing by Slope per unit of x; Zlevel 900, Slope
        /// 0.01 and x 1000 give 910. The positional helpers in this class use getZlevelFromPoints
        /// instead.
        /// </summary>
        public float getZlevel(float x)
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();
            return bd.Zlevel + x * bd.Slope;
        }

        /// <summary>
        /// Level at xp, interpolated by Operations.Interpola over the definition's zLevels points,
        /// taking their X and Z in the order the collection yields its values.
        /// </summary>
        public float getZlevelFromPoints(float xp)
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition Bd = GetBridgeDefinition();
            float[] bridgeZlevelTimesX = Bd.zLevels.Values.Select(Point => Point.X).ToArray();
            float[] bridgeZlevelZpos = Bd.zLevels.Values.Select(Point => Point.Z).ToArray();
            return UtilityLibrary.Matematics.Operations.Interpola(bridgeZlevelTimesX, bridgeZlevelZpos, xp);
        }

        /// <summary>
        /// The same interpolated level less the definition's ThicknessBallast.
        /// </summary>
        public float getBallastlevelFromPoints(float xp)
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition Bd = GetBridgeDefinition();
            float[] bridgeZlevelTimesX = Bd.zLevels.Values.Select(Point => Point.X).ToArray();
            float[] bridgeZlevelZpos = Bd.zLevels.Values.Select(Point => Point.Z).ToArray();
            return UtilityLibrary.Matematics.Operations.Interpola(bridgeZlevelTimesX, bridgeZlevelZpos, xp) - Bd.ThicknessBallast;
        }

        /// <summary>
        /// Vertical position of the left intrados ellipse's centre: the springing raised by the
        /// rise f1 to the crown, then lowered by the semi-axis RzIntradossoSX. Example: springing
        /// 100, f1 300 and Rz 500 give -100, a centre below the springing.
        /// </summary>
        public float getCenterZSpanIntradossoSX(ModelLibrary.Wizard.Bridge.Span s)
        {
            return getAppoggioZSpanSX(s) - (s.RzIntradossoSX - s.f1);
        }


        /// <summary>
        /// Right-side counterpart using f2 and RzIntradossoDX.
        /// </summary>
        public float getCenterZSpanIntradossoDX(ModelLibrary.Wizard.Bridge.Span s)
        {
            return getAppoggioZSpanDX(s) - (s.RzIntradossoDX - s.f2);

        }

        /// <summary>
        /// The extrados centres use the extrados rises f1e and f2e and semi-axes, still measured
        /// from the same springing level as the intrados.
        /// </summary>
        public float getCenterZSpanEstradossoSX(ModelLibrary.Wizard.Bridge.Span s)
        {
            return getAppoggioZSpanSX(s) - (s.RzEstradossoSX - s.f1e);
        }

        public float getCenterZSpanEstradossoDX(ModelLibrary.Wizard.Bridge.Span s)
        {
            return getAppoggioZSpanDX(s) - (s.RzEstradossoDX - s.f2e);
        }

        /// <summary>
        /// Springing level of the left half-arc. The first span, at index 2, is pinned at
        /// bd.Origin.Y; any other span hangs from the level profile at its left centre, lowered by
        /// ballast, its fill, Tt and f1, so its crown (springing + f1) sits Tt below the fill.
        /// Example: Origin.Y 0, level 800, ballast 50, fill 100, Tt 60 and f1 300 give 290.
        /// </summary>
        public float getAppoggioZSpanSX(ModelLibrary.Wizard.Bridge.Span s)
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();

            if (getIndexOfElement(s) == 2)
            {
                return bd.Origin.Y;
            }

            float xc = getCenterXSpanSX(s);
            float Zc = bd.Origin.Y + getZlevelFromPoints(xc) - bd.ThicknessBallast - s.ThicknessRiempimento - s.Tt - s.f1;

            return Zc;
        }

        /// <summary>
        /// For the first span the right springing is Origin.Y + f1 - f2, which puts both half-arcs'
        /// crowns at Origin.Y + f1; f1 300 and f2 250 give Origin.Y + 50. Other spans use the
        /// profile at their right centre less f2.
        /// </summary>
        public float getAppoggioZSpanDX(ModelLibrary.Wizard.Bridge.Span s)
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();

            if (getIndexOfElement(s) == 2)
            {
                return bd.Origin.Y + s.f1 - s.f2;
            }

            float xc = getCenterXSpanDX(s);
            float Zc = bd.Origin.Y + getZlevelFromPoints(xc) - bd.ThicknessBallast - s.ThicknessRiempimento - s.Tt - s.f2;

            return Zc;
        }

        /// <summary>
        /// Origin.Y plus the profile at the left half-arc's centre, less ballast and the span's
        /// fill; for spans after the first this equals the left crown level plus Tt.
        /// </summary>
        public float getEstradossoZSpan(ModelLibrary.Wizard.Bridge.Span s)
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();
            float xc = getCenterXSpanSX(s);
            float Zc = bd.Origin.Y + getZlevelFromPoints(xc) - bd.ThicknessBallast - s.ThicknessRiempimento ;


            return Zc;
        }

        /// <summary>
        /// Profile level at the first span's left centre less f1, ballast and Tt; unlike
        /// getAppoggioZSpanSX it leaves out Origin.Y and the span's own fill thickness.
        /// </summary>
        public float getThicknessRiempimentoPrimaCampata()
        {
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd = GetBridgeDefinition();
            ModelLibrary.Wizard.Bridge.Span s = GetBridgeFirstSpan();
            float xc = getCenterXSpanSX(s);
            return getZlevelFromPoints(xc) - s.f1 - bd.ThicknessBallast - s.Tt;
        }

        /// <summary>
        /// Outline points of a support's seat, one quadrilateral per adjoining span, built in a
        /// frame placed at the seat origin from getPulvinoOrigin2: the origin, the edge set back by
        /// the span's S offset, a point Tb further along the span's springing angle, and the point
        /// above the start at that height. Abutments give 4 points; a pier gives 8, points 0 to 3
        /// on the right span's side and 4 to 7 on the left. Any other entry gives an empty list.
        /// </summary>
        public List<Vector3> getPulvinoPoints(ModelLibrary.Wizard.Bridge.BridgeElement ab)
        {
            List<Vector3> Cord = new List<Vector3>();
            int ix = getIndexOfElement(ab);

            if (ab is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)ab).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                ModelLibrary.Wizard.Bridge.Span s = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                float Tb = s.Tb2;
                // Only the right abutment refreshes its stored origin here, writing
                // ab.ReferenceSystem.Origin as a side effect.
                setOriginBridgeElement2(ab);

                // Adx is in degrees. Example: Tb 20 and Adx 30 give Px = 17.32 + S2 and Pz = 10;
                // Adx 0 gives Px = 20 + S2 and Pz = 0, a flat seat.
                float a = s.Adx * (float)Math.PI / 180f;
                float Px = Tb * (float)Math.Cos(a) + s.S2;
                float Pz = Tb * (float)Math.Sin(a);

                Objects.ReferenceSystem rs = new Objects.ReferenceSystem();
                rs.Origin = getPulvinoOrigin2(ab, false);

                Vector3 P0 = rs.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                // The right abutment's seat lies left of its origin, so the x values are negative,
                // running from -b2 + S2 out to -b2 + Px.
                Vector3 P1 = rs.GetVector3InGlobalReferenceSystem(new Vector3(-ab.b2 + s.S2, 0, 0));
                Vector3 P2 = rs.GetVector3InGlobalReferenceSystem(new Vector3(-ab.b2 + Px, Pz, 0));
                Vector3 P3 = rs.GetVector3InGlobalReferenceSystem(new Vector3(0, Pz, 0));

                Cord.Add(P0);
                Cord.Add(P1);
                Cord.Add(P2);
                Cord.Add(P3);
            }

            if (ab is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)ab).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
            {
                ModelLibrary.Wizard.Bridge.Span s = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                float Tb = s.Tb1;

                float a = s.Asx * (float)Math.PI / 180f;
                float Px = Tb * (float)Math.Cos(a) + s.S1;
                float Pz = Tb * (float)Math.Sin(a);

                Objects.ReferenceSystem rs = new Objects.ReferenceSystem();
                // getPulvinoOrigin2 ignores isLeft for abutments.
                rs.Origin = getPulvinoOrigin2(ab, false);

                Vector3 P0 = rs.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                // The left abutment mirrors this on the positive side, measured back from b2 by S1
                // and by Px.
                Vector3 P1 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.b2 - s.S1, 0, 0));
                Vector3 P2 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.b2 - Px, Pz, 0));
                Vector3 P3 = rs.GetVector3InGlobalReferenceSystem(new Vector3(0, Pz, 0));

                Cord.Add(P0);
                Cord.Add(P1);
                Cord.Add(P2);
                Cord.Add(P3);


            }

            if (ab is ModelLibrary.Wizard.Bridge.Pier)
            {
                ModelLibrary.Wizard.Bridge.Span sSx = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                ModelLibrary.Wizard.Bridge.Span sDx = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                float TbSX = sSx.Tb2;
                float TbDX = sDx.Tb1;

                float aSx = sSx.Adx * (float)Math.PI / 180f;
                float aDX = sDx.Asx * (float)Math.PI / 180f;
                float PxSX = TbSX * (float)Math.Cos(aSx) + sSx.S2;
                float PzSX = TbSX * (float)Math.Sin(aSx);
                float PxDX = TbDX * (float)Math.Cos(aDX) + sDx.S1;
                float PzDX = TbDX * (float)Math.Sin(aDX);

                Objects.ReferenceSystem rs = new Objects.ReferenceSystem();
                rs.Origin = getPulvinoOrigin2(ab, false);

                // The right-side points start at the pier's ex instead of 0 and reach b2/2 - S1,
                // in a frame at the right span's left springing.
                Vector3 P0 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.ex, 0, 0));
                Vector3 P1 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.b2 / 2 - sDx.S1, 0, 0));
                Vector3 P2 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.b2 / 2 - PxDX, PzDX, 0));
                Vector3 P3 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.ex, PzDX, 0));


                // The frame moves to the left span's right springing before points 4 to 7 are
                // built. getMaxExPile, getMinExPile and the getMaxRiempimento methods read points
                // 2, 6 and 7 by position, so the order of these Add calls matters.
                rs.Origin = getPulvinoOrigin2(ab, true);

                Vector3 P4 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.ex, 0, 0));
                Vector3 P5 = rs.GetVector3InGlobalReferenceSystem(new Vector3(-(ab.b2 / 2) + sSx.S2, 0, 0));
                Vector3 P6 = rs.GetVector3InGlobalReferenceSystem(new Vector3(-(ab.b2 / 2) + PxSX, PzSX, 0));
                Vector3 P7 = rs.GetVector3InGlobalReferenceSystem(new Vector3(ab.ex, PzSX, 0));

                Cord.Add(P0);
                Cord.Add(P1);
                Cord.Add(P2);
                Cord.Add(P3);
                Cord.Add(P4);
                Cord.Add(P5);
                Cord.Add(P6);
                Cord.Add(P7);
            }



            return Cord;
        }

        /// <summary>
        /// The sum of b1 over every BridgeElement before index; a left abutment with b1 25 and a
        /// pier with b1 10 before a span give 35.
        /// </summary>
        public float getOffsetOriginElementPreview(int index)
        {
            float v = 0;

            for (int i = 0; i < index; i++)
            {
                object o = DataList[i];

                if (o is ModelLibrary.Wizard.Bridge.BridgeElement)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement be = o as ModelLibrary.Wizard.Bridge.BridgeElement;
                    v += be.b1;
                }
            }

            return v;
        }

        /// <summary>
        /// Counts spans, piers and abutments only for GLOBAL; any other position returns 0.
        /// </summary>
        public int getNumOfPositions(UtilityLibrary.Tipi.SchemaPositionEnum SchemaPosition)
        {
            int count = 0;

            if (SchemaPosition == UtilityLibrary.Tipi.SchemaPositionEnum.GLOBAL)
            {
                foreach (object o in DataList)
                {
                    if (o is ModelLibrary.Wizard.Bridge.Span)
                    {
                        count++;
                    }
                    else if (o is ModelLibrary.Wizard.Bridge.Pier)
                    {
                        count++;
                    }
                    else if (o is ModelLibrary.Wizard.Bridge.Abutment)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Builds parallel X and Z lists along the bridge axis with the same running abscissa P as
        /// getAbscissaElevationSections: one point at each abutment's outer end, one at each pier's
        /// centre and two per span. Z values come from the span's Zt, evaluated at the beta angles
        /// of the adjoining supports. ixE follows the list index so neighbours can be read at ixE ±
        /// 1.
        /// </summary>
        public void getAbscissaBackfillSections(out List<float> X, out List<float> Z)
        {
            X = new List<float>();
            Z = new List<float>();
            int ixE = 0;
            float P = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    float Pold = P;
                    ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;

                    // P is advanced first, so inside this branch it is the span's right end.
                    P += s.L;
                    float Lop = s.L / 2;


                    // The supports on each side supply the angles: beta2 of the one before the
                    // span and beta1 of the one after it.
                    ModelLibrary.Wizard.Bridge.BridgeElement BE1 = DataList[ixE - 1] as ModelLibrary.Wizard.Bridge.BridgeElement;
                    ModelLibrary.Wizard.Bridge.BridgeElement BE2 = DataList[ixE + 1] as ModelLibrary.Wizard.Bridge.BridgeElement;
                    float ascissa1 = s.Xt_locale(BE1.beta2);
                    float ascissa2 = s.Xt_locale(BE2.beta1);
                    float quota1 = s.Zt(BE1.beta2);
                    float quota2 = s.Zt(BE2.beta1);
                    // The two points straddle P - Lintradosso / 2, placed left and right of it by
                    // the local abscissae from Xt_locale.
                    ascissa1 = P - s.Lintradosso / 2 - ascissa1;
                    ascissa2 = P - s.Lintradosso / 2 + ascissa2;


                    Z.Add(quota1);
                    Z.Add(quota2);
                    X.Add(ascissa1);
                    X.Add(ascissa2);
                }
                else if (o is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ModelLibrary.Wizard.Bridge.Abutment ab = o as ModelLibrary.Wizard.Bridge.Abutment;

                    if (ab.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                    {
                        // A right abutment's point is placed after P grows by b2, at the bridge
                        // end, and takes Z from the span before it evaluated at b2 + L / 2.
                        ModelLibrary.Wizard.Bridge.Span s = DataList[ixE - 1] as ModelLibrary.Wizard.Bridge.Span;

                        P += ab.b2;

                        X.Add(P);
                        Z.Add(s.Zt(ab.beta, ab.b2 + (s.L / 2)));
                    }
                    else
                    {
                        // A left abutment's point is recorded before P grows, so it sits at the
                        // bridge start; its Z comes from the next span at -b2 - L / 2.
                        ModelLibrary.Wizard.Bridge.Span s = DataList[ixE + 1] as ModelLibrary.Wizard.Bridge.Span;

                        X.Add(P);
                        Z.Add(s.Zt(ab.beta, -ab.b2 - (s.L / 2)));
                        P += ab.b2;

                    }
                }
                else if (o is ModelLibrary.Wizard.Bridge.Pier)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement Pi = o as ModelLibrary.Wizard.Bridge.BridgeElement;

                    P += Pi.b2;

                    ModelLibrary.Wizard.Bridge.Span s1 = DataList[ixE - 1] as ModelLibrary.Wizard.Bridge.Span;
                    ModelLibrary.Wizard.Bridge.Span s2 = DataList[ixE + 1] as ModelLibrary.Wizard.Bridge.Span;
                    float quota1 = 0;

                    // X is the pier's centre; Z is the higher of the two spans' Zt values at the
                    // pier's two angles.
                    X.Add(P - Pi.b2 / 2);

                    quota1 = s1.Zt(Pi.beta1, Pi.b2 / 2 - s1.L / 2);

                    quota1 = Math.Max(quota1, s2.Zt(Pi.beta2, Pi.b2 / 2 - s2.L / 2));
                    Z.Add(quota1);
                }

                // ixE advances on every entry, including the definition and the trailing entry, so
                // it stays equal to the list index.
                ixE++;
            }
        }


        /// <summary>
        /// One abscissa per support or span on the running axis: a left abutment's outer face, each
        /// span's midpoint, each pier's centre and the right abutment's outer end. Example: left b2
        /// 100, span 1000, pier b2 80, span 900, right b2 120 give 0, 600, 1140, 1630, 2200.
        /// </summary>
        public List<float> getAbscissaElevationSections()
        {
            List<float> X = new List<float>();

            float P = 0;

            foreach (object o in DataList)
            {
                if (o is ModelLibrary.Wizard.Bridge.Span)
                {
                    ModelLibrary.Wizard.Bridge.Span s = o as ModelLibrary.Wizard.Bridge.Span;

                    P += s.L;
                    X.Add(P - s.L / 2);
                }
                else if (o is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    ModelLibrary.Wizard.Bridge.Abutment ab = o as ModelLibrary.Wizard.Bridge.Abutment;

                    if (ab.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                    {
                        P += ab.b2;
                        X.Add(P);
                    }
                    else
                    {
                        X.Add(P);
                        P += ab.b2;

                    }
                }
                else if (o is ModelLibrary.Wizard.Bridge.Pier)
                {
                    ModelLibrary.Wizard.Bridge.BridgeElement Pi = o as ModelLibrary.Wizard.Bridge.BridgeElement;

                    P += Pi.b2;
                    float Px1 = P - Pi.b2 / 2;
                    X.Add(Px1);
                }
            }


            return X;
        }

        /// <summary>
        /// Brings the Elevations sections in line with the layout: one section per abscissa from
        /// getAbscissaElevationSections when isvariableStratigraphy is true, otherwise exactly one.
        /// The first existing section, or a new Elevation(0), is the template for the layer heights
        /// H1 to H3. The last entry must be Elevations; otherwise ele is null and the first access
        /// throws.
        /// </summary>
        public void loadElevationsDataParameter(bool isvariableStratigraphy)
        {
            ModelLibrary.Wizard.Bridge.Elevations ele = GetBridgeElevations();

            if (ele.elevations == null)
            {
                ele.elevations = new List<ModelLibrary.Wizard.Bridge.Elevation>();
            }

            ModelLibrary.Wizard.Bridge.Elevation ele0 = null;

            if (ele.elevations.Count > 0)
            {
                ele0 = ele.elevations.First();
            }
            else
            {
                ele0 = new ModelLibrary.Wizard.Bridge.Elevation(0);
            }

            if (isvariableStratigraphy)
            {
                List<float> X = getAbscissaElevationSections();
                // Rebuilding happens only when the count differs; when it already matches, the
                // existing sections keep their old X even if spans or supports have changed
                // length.
                if (X.Count != ele.elevations.Count)
                {
                    ele.elevations.Clear();
                    for (int i = 0; i < X.Count; i++)
                    {
                        ModelLibrary.Wizard.Bridge.Elevation e = new ModelLibrary.Wizard.Bridge.Elevation(X[i], ele0.H1, ele0.H2, ele0.H3);
                        ele.elevations.Add(e);
                    }
                }
            }
            else
            {
                // In uniform mode any other count is replaced by the single template, which keeps
                // its own X.
                if (1 != ele.elevations.Count)
                {
                    ele.elevations.Clear();
                    ele.elevations.Add(ele0);
                }
            }
        }



        public float getCaricoSuSupfromCoordinates(float x, float z)
        {
            return 0f;
        }


        /// <summary>
        /// Value at x on the line through (x1, z1) and (x2, z2); x1 0, z1 10, x2 10, z2 30 and x 5
        /// give 20. Equal x1 and x2 divide by zero, which in float gives infinity or NaN instead of
        /// throwing.
        /// </summary>
        public float linearInterpolation(float x, float x1, float z1, float x2, float z2)
        {
            return (z2 - z1) / (x2 - x1) * (x - x1) + z1;
        }







        /// <summary>
        /// The top of the Elevations data via GetMaxZ, or the definition's Zlevel when the last
        /// entry is not Elevations.
        /// </summary>
        public float getHeigthBridge()
        {
            ModelLibrary.Wizard.Bridge.Elevations ele = GetBridgeElevations();

            if (ele != null)
            {
                return ele.GetMaxZ();
            }
            else
            {
                return GetBridgeDefinition().Zlevel;
            }
        }

        /// <summary>
        /// Finds the point on one half of an elliptical arc where the tangent slope has magnitude
        /// tan(beta). The ellipse has semi-axes Rx and Rz and its centre at x0, Rz below the crown
        /// z0 + f. From the ellipse equation the point lies sqrt(Rz^4 cot²β / (Rx² + Rz² cot²β))
        /// above the centre; isOnLeft picks the negative x side. The result holds the horizontal in
        /// X, the vertical in Y and 0 in Z.
        /// </summary>
        public Vector3 CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(float x0, float z0, float f, float beta, float Rx, float Rz, bool isOnLeft)
        {
            //beta è l'inclinazione della retta

            beta = beta * (float)Math.PI / 180;
            // factor is cot²(beta). Example: a circle with Rx = Rz = 100 and beta 45 gives factor
            // 1, a height of 70.71 and x = -70.71 on the left. beta 90 gives height 0 at the
            // widest point; beta near 0 approaches the crown.
            double factor = Math.Pow(Math.Tan(Math.PI / 2 - beta), 2);
            Vector3 res = new Vector3(0, 0, 0);
            if (isOnLeft)
            {
                res.Y = (float)Math.Sqrt(Math.Pow(Rz, 4) * factor / (Math.Pow(Rx, 2) + Math.Pow(Rz, 2) * factor));
                res.X = (float)(-(Rx * Math.Sqrt(1 - Math.Pow(res.Y, 2) / Math.Pow(Rz, 2))));
                // Converts the centre-relative height to global: the centre sits Rz - f below z0,
                // then z0 is added.
                res.Y = res.Y - (Rz - f);
                res.X += x0;
                res.Y += z0;
                res.Z = 0;
            }
            else
            {
                res.Y = (float)Math.Sqrt(Math.Pow(Rz, 4) * factor / (Math.Pow(Rx, 2) + Math.Pow(Rz, 2) * factor));
                res.X = (float)(Rx * Math.Sqrt(1 - Math.Pow(res.Y, 2) / Math.Pow(Rz, 2)));
                res.Y = res.Y - (Rz - f);
                res.X += x0;
                res.Y += z0;
                res.Z = 0;
            }

            return res;
        }

        /// <summary>
        /// Point where a horizontal line at depth z below the crown meets the chosen half of the
        /// arc: the returned Y is z0 + f - z and X is the matching half-width. Example: Rx = Rz =
        /// 100, f 100, z0 0 and z 50 give a local height of 50, X = -86.6 on the left and Y = 50.
        /// Depths outside 0 to 2Rz make the root's argument negative and X NaN.
        /// </summary>
        public Vector3 CalcolaPuntoDiTangenzaSemiarcoConOrizzontale(float x0, float z0, float f, float z, float Rx, float Rz, bool isOnLeft)
        {
            Vector3 res = new Vector3(0, 0, 0);
            if (isOnLeft)
            {
                z = -z + Rz;
                res.X = (float)-Math.Sqrt(Rx * Rx * (1 - ((z * z) / (Rz * Rz))));
                res.Y = z;
                res.Y = res.Y - (Rz - f);
                res.X += x0;
                res.Y += z0;
                res.Z = 0;

            }
            else
            {
                z = -z + Rz;
                res.X = (float)Math.Sqrt(Rx * Rx * (1 - ((z * z) / (Rz * Rz))));
                res.Y = z;
                res.Y = res.Y - (Rz - f);
                res.X += x0;
                res.Y += z0;
                res.Z = 0;
            }

            return res;
        }

        /// <summary>
        /// Extends the line through (xt, zt) to the vertical x = x0 + ex and returns the meeting
        /// point. The slope matches the arc's tangent on that side: tan(beta) on a left half, which
        /// rises to the right, and tan(180° - beta) = -tan(beta) on a right half. Example: left
        /// side, beta 30, through (0, 0), with x0 + ex = 100 gives Y = 57.7; beta 0 gives a
        /// horizontal line.
        /// </summary>
        public Vector3 getIntersezioneRinfiancoWithVerticalLine(float x0, float ex, float xt, float zt, float beta, bool isOnLeft)
        {
            beta = beta * (float)Math.PI / 180;
            Vector3 res = new Vector3(0, 0, 0);
            float m = 0;
            if (isOnLeft)
            {
                m = (float)Math.Tan(beta);
            }
            else
            {
                m = (float)Math.Tan(Math.PI - beta);
            }

            float q = zt - m * xt;
            res.X = x0 + ex;
            res.Y = m * res.X + q;
            res.Z = 0;

            return res;
        }

        /// <summary>
        /// Intersects a falling line with slope -tan(beta1) through the first point and a rising
        /// line with slope tan(beta2) through the second; with the first point on a left arch's
        /// right half and the second on a right arch's left half this is the low V point between
        /// them. Example: beta1 = beta2 = 45 through (0, 0) and (10, 0) gives (5, -5).
        /// </summary>
        public Vector3 getIntersezioneRinfiancoTwoLines(float xt1, float zt1, float beta1, float xt2, float zt2, float beta2, float toll = 0.0001f)
        {
            Vector3 res = new Vector3(0, 0, 0);

            beta1 = beta1 * (float)Math.PI / 180;
            float m1 = (float)Math.Tan(Math.PI - beta1);

            beta2 = beta2 * (float)Math.PI / 180;
            float m2 = (float)Math.Tan(beta2);

            // Slopes within toll of 0 are snapped to exactly 0, so near-flat lines count as flat.
            if (Math.Abs(m1) < toll)
                m1 = 0;

            if (Math.Abs(m2) < toll)
                m2 = 0;

            float q1 = zt1 - m1 * xt1;
            float q2 = zt2 - m2 * xt2;

            // When both lines are flat there is no single crossing, so the midpoint of the two
            // given points is returned instead.
            if (Math.Abs(m1 - m2) < toll)
            {
                if (m1 == 0 || m2 == 0)
                {
                    return new Vector3((xt1 + xt2) / 2, (zt1 + zt2) / 2, 0);
                }
            }

            res.X = (q1 - q2) / (m2 - m1);
            res.Y = m1 * res.X + q1;
            res.Z = 0;

            return res;
        }

        /// <summary>
        /// Points bounding the fill against a support, in global X for horizontal and Y for
        /// vertical. An abutment gives its half-arc's tangent point at the abutment's beta and that
        /// tangent extended to x = origin X + ex. A pier's list depends on PierRimpimentoCriterion:
        /// 5 points for TangenteInclinata, 7 for each FORM_TO variant, none for any other value.
        /// The support's stored origin is read as it stands, so it is as current as the last
        /// setOriginBridgeElement2 call.
        /// </summary>
        public List<Vector3> getIntersezioneRinfianco(ModelLibrary.Wizard.Bridge.BridgeElement ab)
        {
            List<Vector3> res = new List<Vector3>();

            int ix = getIndexOfElement(ab);

            if (ab is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)ab).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
            {
                ModelLibrary.Wizard.Bridge.Span s = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;
                bool isOnLeft = true;

                float beta = (ab as ModelLibrary.Wizard.Bridge.Abutment).beta;

                float Rx = s.RxEstradossoSX;
                float Rz = s.RzEstradossoSX;
                float x0 = getCenterXSpanSX(s);
                float z0 = getAppoggioZSpanSX(s);




                Vector3 Punto = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, s.f1e, beta, Rx, Rz, isOnLeft);

                Vector3 xz = new Vector3(Punto.X, Punto.Y, 0);
                Vector3 ConfSystem = ab.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                Vector3 a = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, ab.ex, Punto.X, Punto.Y, beta, isOnLeft);

                res.Add(xz);
                res.Add(a);
            }

            if (ab is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)ab).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                ModelLibrary.Wizard.Bridge.Span s = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                bool isOnLeft = false;

                float beta = (ab as ModelLibrary.Wizard.Bridge.Abutment).beta;
                float Rx = s.RxEstradossoDX;
                float Rz = s.RzEstradossoDX;
                float x0 = getCenterXSpanDX(s);
                float z0 = getAppoggioZSpanDX(s);

                Vector3 Punto = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, s.f2e, beta, Rx, Rz, isOnLeft);

                Vector3 xz = new Vector3(Punto.X, Punto.Y, 0);
                Vector3 ConfSystem = ab.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                Vector3 a = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, ab.ex, Punto.X, Punto.Y, beta, isOnLeft);

                res.Add(xz);
                res.Add(a);
            }

            if (ab is ModelLibrary.Wizard.Bridge.Pier)
            {
                ModelLibrary.Wizard.Bridge.Pier p = (ab as ModelLibrary.Wizard.Bridge.Pier);

                switch (p.PierRimpimentoCriterion)
                {
                    case UtilityLibrary.Tipi.PierRimpimentoEnum.TangenteInclinata:
                        {
                            ModelLibrary.Wizard.Bridge.Span sLeft = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                            ModelLibrary.Wizard.Bridge.Span sRigth = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;

                            float incLeftArc = p.beta1;
                            float incRigthArc = p.beta2;

                            float Rx = sLeft.RxEstradossoDX;
                            float Rz = sLeft.RzEstradossoDX;
                            float x0 = getCenterXSpanDX(sLeft);
                            float z0 = getAppoggioZSpanDX(sLeft);
                            Vector3 PointLeftArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sLeft.f2e, incLeftArc, Rx, Rz, false);

                            Rx = sRigth.RxEstradossoSX;
                            Rz = sRigth.RzEstradossoSX;
                            x0 = getCenterXSpanSX(sRigth);
                            z0 = getAppoggioZSpanSX(sRigth);
                            Vector3 PointRigthArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sRigth.f1e, incRigthArc, Rx, Rz, true);

                            Vector3 PointRigthArcLine = getIntersezioneRinfiancoTwoLines(PointLeftArc.X, PointLeftArc.Y, incLeftArc, PointRigthArc.X, PointRigthArc.Y, incRigthArc);


                            Vector3 PointPulvino = p.ReferenceSystem.Origin;

                            // Order is left arc point, V point, right arc point, V point again,
                            // then the pier's origin.
                            res.Add(PointLeftArc);
                            res.Add(PointRigthArcLine);

                            res.Add(PointRigthArc);

                            res.Add(PointRigthArcLine);
                            res.Add(PointPulvino);
                        }
                        break;
                    // Here each tangent runs to the vertical x = pier origin X + ex instead of to
                    // the other tangent.
                    case UtilityLibrary.Tipi.PierRimpimentoEnum.FORM_TO_PERPENDICULAR:
                        {
                            //Left Side

                            ModelLibrary.Wizard.Bridge.Span sLeft = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                            ModelLibrary.Wizard.Bridge.Span sRigth = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;


                            float incLeftArc = p.beta1;
                            float incRigthArc = p.beta2;

                            float Rx = sLeft.RxEstradossoDX;
                            float Rz = sLeft.RzEstradossoDX;
                            float x0 = getCenterXSpanDX(sLeft);
                            float z0 = getAppoggioZSpanDX(sLeft);
                            Vector3 PointLeftArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sLeft.f2e, incLeftArc, Rx, Rz, false);

                            Vector3 ConfSystem = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                            Vector3 LeftLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointLeftArc.X, PointLeftArc.Y, incLeftArc, false);

                            Rx = sRigth.RxEstradossoSX;
                            Rz = sRigth.RzEstradossoSX;
                            x0 = getCenterXSpanSX(sRigth);
                            z0 = getAppoggioZSpanSX(sRigth);
                            Vector3 PointRigthArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sRigth.f1e, incRigthArc, Rx, Rz, true);

                            Vector3 RigthLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointRigthArc.X, PointRigthArc.Y, incRigthArc, true);



                            Vector3 ip = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            // ip and PointPulvino start at the same spot, the pier's ex offset at
                            // its origin level; PointPulvino then takes the profile's level at the
                            // pier's X from getOriginXElement2.
                            Vector3 PointPulvino = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            PointPulvino.Y = getZlevelFromPoints(getOriginXElement2(getIndexOfElement(ab)));




                            // Order: left arc point, its vertical hit, ip, PointPulvino, then the
                            // left and right vertical hits and the right arc point.
                            res.Add(PointLeftArc);
                            res.Add(LeftLinePoint);
                            res.Add(ip);
                            res.Add(PointPulvino);
                            res.Add(LeftLinePoint);
                            res.Add(RigthLinePoint);
                            res.Add(PointRigthArc);
                        }
                        break;
                    // Tangent points come from depths Tr1 and Tr2 below each crown, and beta 0
                    // makes the lines to the vertical horizontal.
                    case UtilityLibrary.Tipi.PierRimpimentoEnum.FORM_TO_ORIZONTAL_PERPENDICULAR:
                        {
                            ModelLibrary.Wizard.Bridge.Span sSX = DataList[ix - 1] as ModelLibrary.Wizard.Bridge.Span;
                            ModelLibrary.Wizard.Bridge.Span sDX = DataList[ix + 1] as ModelLibrary.Wizard.Bridge.Span;

                            float Tr1 = p.Tr1;
                            float Tr2 = p.Tr2;

                            float Rx = sSX.RxEstradossoDX;
                            float Rz = sSX.RzEstradossoDX;
                            float x0 = getCenterXSpanDX(sSX);
                            float z0 = getAppoggioZSpanDX(sSX);
                            Vector3 PointLeftArc = CalcolaPuntoDiTangenzaSemiarcoConOrizzontale(x0, z0, sSX.f2e, Tr1, Rx, Rz, false);


                            Vector3 ConfSystem = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                            Vector3 LeftLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointLeftArc.X, PointLeftArc.Y, 0, false);

                            Rx = sDX.RxEstradossoSX;
                            Rz = sDX.RzEstradossoSX;
                            x0 = getCenterXSpanSX(sDX);
                            z0 = getAppoggioZSpanSX(sDX);
                            Vector3 PointRigthArc = CalcolaPuntoDiTangenzaSemiarcoConOrizzontale(x0, z0, sDX.f1e, Tr2, Rx, Rz, true);

                            Vector3 RigthLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointRigthArc.X, PointRigthArc.Y, 0, true);


                            Vector3 ip = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            Vector3 PointPulvino = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            PointPulvino.Y = getZlevelFromPoints(getOriginXElement2(getIndexOfElement(ab)));


                            res.Add(PointLeftArc);
                            res.Add(LeftLinePoint);
                            res.Add(ip);
                            res.Add(PointPulvino);
                            res.Add(LeftLinePoint);
                            res.Add(RigthLinePoint);
                            res.Add(PointRigthArc);
                        }
                        break;
                    default:
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Sets every span's L to Lr unless its IsChkSpanL flag is set, so flagged spans keep their
        /// own length.
        /// </summary>
        public void UpdateLr(float Lr)
        {
            foreach (var b in DataList)
            {
                if(b is Wizard.Bridge.Span)
                {
                   Wizard.Bridge.Span span = (Wizard.Bridge.Span)b;
                    if(!span.IsChkSpanL)
                    {
                        span.L = Lr;
                    }
                }
            }
        }

        /// <summary>
        /// X is t shifted by x0, Y is 0, and the vertical, built from z0 and Rz, goes into Z,
        /// unlike the tangent helpers above, which return the vertical in Y.
        /// </summary>
        public Vector3 GetPointEllipse(float Rx, float Rz, float x0, float z0, float t)
        {
            return new Vector3(t + x0, 0, z0 + Rz * Operations.sqrt(1 - Operations.sq(t) / Operations.sq(Rx)));
        }
        /// <summary>
        /// Restituisce i punti di tangenza della sezione S del viadotto agli estradossi o intradossi SX e DX
        /// </summary>
        /// <param name="s"></param>
        /// <param name="isLeft"></param>
        /// <param name="pta">Punto di tangenza</param>
        /// <param name="PtIntersez">Punto Intersezione </param>
        public void GetPuntoTangenza(ModelLibrary.Wizard.Bridge.Span s, bool isLeft, out Vector3? pta, out Vector3? PtIntersez)
        {
            pta = null;
            PtIntersez = null;
            // isLeft picks which support of s to use: the entry before s when true, the one after
            // when false. In every branch that sets pta it lies on s's own extrados, while
            // PtIntersez is filled only for piers.
            int ix = getIndexOfElement(s);
            int ix2 = isLeft ? ix - 1 : ix + 1;
            ModelLibrary.Wizard.Bridge.BridgeElement band = DataList[ix2] as ModelLibrary.Wizard.Bridge.BridgeElement;
            if (band is ModelLibrary.Wizard.Bridge.Abutment && (band as ModelLibrary.Wizard.Bridge.Abutment).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
            {

                bool isOnLeft = true;

                float beta = (band as ModelLibrary.Wizard.Bridge.Abutment).beta;

                float Rx = s.RxEstradossoSX;
                float Rz = s.RzEstradossoSX;
                float x0 = getCenterXSpanSX(s);
                float z0 = getAppoggioZSpanSX(s);


                Vector3 Punto = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, s.f1e, beta, Rx, Rz, isOnLeft);

                Vector3 xz = new Vector3(Punto.X, Punto.Y, 0);
                Vector3 ConfSystem = band.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                Vector3 a = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, band.ex, Punto.X, Punto.Y, beta, isOnLeft);

                // As for piers, pta is the tangent point on the arch, moved into X and Z with Y =
                // 0 (the mesher bounds the first fill layer there). PtIntersez stays null.
                pta = new Vector3(xz.X, 0, xz.Y);
                return;
            }
            if (band is ModelLibrary.Wizard.Bridge.Abutment && (band as ModelLibrary.Wizard.Bridge.Abutment).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
            {
                bool isOnLeft = false;
                // The span before the right abutment (ix2 - 1) is s, the last span.
                ModelLibrary.Wizard.Bridge.Span sSx = DataList[ix2 - 1] as ModelLibrary.Wizard.Bridge.Span;
                float beta = (band as ModelLibrary.Wizard.Bridge.Abutment).beta;
                float Rx = sSx.RxEstradossoDX;
                float Rz = sSx.RzEstradossoDX;
                float x0 = getCenterXSpanDX(sSx);
                float z0 = getAppoggioZSpanDX(sSx);

                Vector3 Punto = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sSx.f2e, beta, Rx, Rz, isOnLeft);

                Vector3 xz = new Vector3(Punto.X, Punto.Y, 0);
                Vector3 ConfSystem = band.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                Vector3 a = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, band.ex, Punto.X, Punto.Y, beta, isOnLeft);

                pta = new Vector3(xz.X, 0, xz.Y);
                return;
            }
            if (band is ModelLibrary.Wizard.Bridge.Pier)
            {
                ModelLibrary.Wizard.Bridge.Pier p = (band as ModelLibrary.Wizard.Bridge.Pier);

                switch (p.PierRimpimentoCriterion)
                {
                    case UtilityLibrary.Tipi.PierRimpimentoEnum.TangenteInclinata:
                        {
                            // With the pier on s's left, the span beyond it is two places back;
                            // with the pier on the right, two places ahead, and s fills the other
                            // role.
                            ModelLibrary.Wizard.Bridge.Span sLeft = isLeft ? DataList[ix - 2] as ModelLibrary.Wizard.Bridge.Span : s;
                            ModelLibrary.Wizard.Bridge.Span sRigth = isLeft ? s : DataList[ix + 2] as ModelLibrary.Wizard.Bridge.Span;

                            float incLeftArc = p.beta1;
                            float incRigthArc = p.beta2;

                            float Rx = sLeft.RxEstradossoDX;
                            float Rz = sLeft.RzEstradossoDX;
                            float x0 = getCenterXSpanDX(sLeft);
                            float z0 = getAppoggioZSpanDX(sLeft);
                            Vector3 PointLeftArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sLeft.f2e, incLeftArc, Rx, Rz, false);

                            Rx = sRigth.RxEstradossoSX;
                            Rz = sRigth.RzEstradossoSX;
                            x0 = getCenterXSpanSX(sRigth);
                            z0 = getAppoggioZSpanSX(sRigth);
                            Vector3 PointRigthArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sRigth.f1e, incRigthArc, Rx, Rz, true);

                            Vector3 PtIntersezXY = getIntersezioneRinfiancoTwoLines(PointLeftArc.X, PointLeftArc.Y, incLeftArc, PointRigthArc.X, PointRigthArc.Y, incRigthArc);

                            // pta is the tangent point on s; PtIntersez is the V point that both
                            // spans share.
                            if (isLeft)
                            {
                                pta = new Vector3(PointRigthArc.X, 0, PointRigthArc.Y);
                            }
                            else
                            {
                                pta = new Vector3(PointLeftArc.X, 0, PointLeftArc.Y);
                            }
                            PtIntersez = new Vector3(PtIntersezXY.X, 0, PtIntersezXY.Y);
                        }
                        break;
                    case UtilityLibrary.Tipi.PierRimpimentoEnum.FORM_TO_PERPENDICULAR:
                        {
                            //Left Side

                            ModelLibrary.Wizard.Bridge.Span sLeft = isLeft ? DataList[ix - 2] as ModelLibrary.Wizard.Bridge.Span : s;
                            ModelLibrary.Wizard.Bridge.Span sRigth = isLeft ? s : DataList[ix + 2] as ModelLibrary.Wizard.Bridge.Span;

                            float incLeftArc = p.beta1;
                            float incRigthArc = p.beta2;

                            float Rx = sLeft.RxEstradossoDX;
                            float Rz = sLeft.RzEstradossoDX;
                            float x0 = getCenterXSpanDX(sLeft);
                            float z0 = getAppoggioZSpanDX(sLeft);
                            Vector3 PointLeftArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sLeft.f2e, incLeftArc, Rx, Rz, false);

                            Vector3 ConfSystem = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                            Vector3 LeftLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointLeftArc.X, PointLeftArc.Y, incLeftArc, false);

                            Rx = sRigth.RxEstradossoSX;
                            Rz = sRigth.RzEstradossoSX;
                            x0 = getCenterXSpanSX(sRigth);
                            z0 = getAppoggioZSpanSX(sRigth);
                            Vector3 PointRigthArc = CalcolaPuntoDiTangenzaSemiarcoConRettaInclinata(x0, z0, sRigth.f1e, incRigthArc, Rx, Rz, true);

                            Vector3 RigthLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointRigthArc.X, PointRigthArc.Y, incRigthArc, true);


                            Vector3 ip = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            Vector3 PointPulvino = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            PointPulvino.Y = getZlevelFromPoints(getOriginXElement2(getIndexOfElement(band)));




                            // PtIntersez is where s's own tangent meets the pier's vertical at
                            // origin X + ex.
                            if (isLeft)
                            {
                                pta = new Vector3(PointRigthArc.X, 0, PointRigthArc.Y);
                                PtIntersez = new Vector3(RigthLinePoint.X, 0, RigthLinePoint.Y);
                            }
                            else
                            {
                                pta = new Vector3(PointLeftArc.X, 0, PointLeftArc.Y);
                                PtIntersez = new Vector3(LeftLinePoint.X, 0, LeftLinePoint.Y);
                            }
                        }
                        break;
                    case UtilityLibrary.Tipi.PierRimpimentoEnum.FORM_TO_ORIZONTAL_PERPENDICULAR:
                        {
                            ModelLibrary.Wizard.Bridge.Span sLeft = isLeft ? DataList[ix - 2] as ModelLibrary.Wizard.Bridge.Span : s;
                            ModelLibrary.Wizard.Bridge.Span sRigth = isLeft ? s : DataList[ix + 2] as ModelLibrary.Wizard.Bridge.Span;

                            float Tr1 = p.Tr1;
                            float Tr2 = p.Tr2;

                            float Rx = sLeft.RxEstradossoDX;
                            float Rz = sLeft.RzEstradossoDX;
                            float x0 = getCenterXSpanDX(sLeft);
                            float z0 = getAppoggioZSpanDX(sLeft);
                            Vector3 PointLeftArc = CalcolaPuntoDiTangenzaSemiarcoConOrizzontale(x0, z0, sLeft.f2e, Tr1, Rx, Rz, false);


                            Vector3 ConfSystem = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(0, 0, 0));
                            Vector3 LeftLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointLeftArc.X, PointLeftArc.Y, 0, false);

                            Rx = sRigth.RxEstradossoSX;
                            Rz = sRigth.RzEstradossoSX;
                            x0 = getCenterXSpanSX(sRigth);
                            z0 = getAppoggioZSpanSX(sRigth);
                            Vector3 PointRigthArc = CalcolaPuntoDiTangenzaSemiarcoConOrizzontale(x0, z0, sRigth.f1e, Tr2, Rx, Rz, true);

                            Vector3 RigthLinePoint = getIntersezioneRinfiancoWithVerticalLine(ConfSystem.X, p.ex, PointRigthArc.X, PointRigthArc.Y, 0, true);


                            Vector3 ip = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            Vector3 PointPulvino = p.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(p.ex, 0, 0));
                            PointPulvino.Y = getZlevelFromPoints(getOriginXElement2(getIndexOfElement(band)));


                            // Same choice as the case above: the tangent on s and the hit of its
                            // horizontal line on the pier's vertical.
                            if (isLeft)
                            {
                                pta = new Vector3(PointRigthArc.X, 0, PointRigthArc.Y);
                                PtIntersez = new Vector3(RigthLinePoint.X, 0, RigthLinePoint.Y);
                            }
                            else
                            {
                                pta = new Vector3(PointLeftArc.X, 0, PointLeftArc.Y);
                                PtIntersez = new Vector3(LeftLinePoint.X, 0, LeftLinePoint.Y);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Empty; the setup happens in the Init overload that takes templates and a wizard kind.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Rebuilds DataList from the serialized children in stored order, so the positional layout
        /// depends on the order Write produced. Children with other names are skipped and get no
        /// Key.
        /// </summary>
        public void Read(ISerializerReader reader)
        {
            DataList.Clear();
            // The counter gives 1 to the first recognised child, 2 to the next and so on, one
            // above each list index.
            int i = 1;

            foreach (SerializableChildDef son in reader.Children)
            {
                switch (son.Name)
                {
                    case "BridgeDefinition":
                        ModelLibrary.Wizard.Bridge.BridgeDefinition bd = son.Read<ModelLibrary.Wizard.Bridge.BridgeDefinition>();
                        bd.Key = i++;

                        DataList.Add(bd);
                        break;
                    case "Abutment":
                        ModelLibrary.Wizard.Bridge.Abutment ab = son.Read<ModelLibrary.Wizard.Bridge.Abutment>();
                        ab.Key = i++;
                        DataList.Add(ab);
                        break;
                    case "Span":
                        ModelLibrary.Wizard.Bridge.Span s = son.Read<ModelLibrary.Wizard.Bridge.Span>();
                        s.Key = i++;
                        DataList.Add(s);
                        break;
                    case "Pier":
                        ModelLibrary.Wizard.Bridge.Pier p = son.Read<ModelLibrary.Wizard.Bridge.Pier>();
                        p.Key = i++;
                        DataList.Add(p);
                        break;
                    case "BackFill":
                        ModelLibrary.Wizard.Bridge.BackFill BackFill = son.Read<ModelLibrary.Wizard.Bridge.BackFill>();
                        BackFill.Key = i++;
                        DataList.Add(BackFill);
                        break;
                    case "Elevations":
                        ModelLibrary.Wizard.Bridge.Elevations ele = son.Read<ModelLibrary.Wizard.Bridge.Elevations>();
                        ele.Key = i++;
                        DataList.Add(ele);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one named child per entry in list order with the names Read accepts, so a write
        /// then read keeps the order; entries of any other type are not written.
        /// </summary>
        public void Write(ISerializerWriter writer)
        {
            foreach (object d in DataList)
            {
                if (d is ModelLibrary.Wizard.Bridge.BridgeDefinition)
                {
                    writer.Write("BridgeDefinition", d);
                }
                else if (d is ModelLibrary.Wizard.Bridge.Abutment)
                {
                    writer.Write("Abutment", d);
                }
                else if (d is ModelLibrary.Wizard.Bridge.Span)
                {
                    writer.Write("Span", d);
                }
                else if (d is ModelLibrary.Wizard.Bridge.Pier)
                {
                    writer.Write("Pier", d);
                }
                else if (d is ModelLibrary.Wizard.Bridge.BackFill)
                {
                    writer.Write("BackFill", d);
                }
                else if (d is ModelLibrary.Wizard.Bridge.Elevations)
                {
                    writer.Write("Elevations", d);
                }
            }
        }
    }
}
