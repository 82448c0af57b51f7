using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using HiStrA;
using UtilityLibrary;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;
using Objects.Material;
using Objects;
using System.Windows;
using System.Text.RegularExpressions;
using netDxf;
using System.Drawing;
using Microsoft.VisualBasic;
using System.Threading;
using Objects.Object;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using UtilityLibrary.Tipi;
using System.Xml.Schema;
using static UtilityLibrary.Matematics.Operations;
using Matematics = UtilityLibrary.Matematics;
using System.Xml.Linq;

namespace ModelManagement
{
    /// <devdoc>INP (ABAQUS) input routines for HiStrA with reduced functionality with respect to the original format</devdoc>

    public static class InpIO
    {
        #region Fields

        /// <summary>
        /// Last rounded percentage handled by SendProgress. A new event is raised only when the
        /// rounded value differs from this one, and the value persists between imports because
        /// Clear does not touch it.
        /// </summary>
        private static double _oldProgressBarValue = 0;
        private static short _indexColour = 0;
        /// <summary>
        /// Number of elements accepted by the internal Add methods; each of them refuses new
        /// elements while this count is above _maxNumForImports. Because the test is a strict
        /// greater-than, a limit of 4 still lets an element through while the count is 4. Clear
        /// does not reset it, so the count carries over from earlier imports in the same process.
        /// </summary>
        private static int _countElements;
        /// <summary>
        /// Distance tolerance handed to IsPointInPlane whenever a point is tested against the
        /// shared reference plane, both in CheckOutOfPlane and in every Add method that checks the
        /// plane.
        /// </summary>
        static float _toll = 100;
        static bool _outOfPlaneElements = false;
        /// <summary>
        /// Reference plane shared by the Add methods, in the form returned by Operations.GetPlane.
        /// A zero vector means no plane has been taken yet. TrySetPlane fills it from the first
        /// quad or vertex of the model, and after that it keeps its value, as Clear does not reset
        /// it.
        /// </summary>
        private static Microsoft.Xna.Framework.Vector4 _plane;

        #endregion
        #region Importazione comandi INP ABAQUS
        /// <summary>
        /// One netDxf layer per *Instance header, named "instance@part": for "*Instance,
        /// name=Wall-1, part=Wall" the name is "Wall-1@Wall". ReadInstances fills it, and
        /// ReadFromFileThread relies on it to map instances to parts and to model layers, so
        /// ReadInstances has to run on the same file before ReadFromFile.
        /// </summary>
        private static List<netDxf.Tables.Layer> Instances = new List<netDxf.Tables.Layer>();

        private static int globalNodeCounter = 1; // Starting node number

        #region Masonry import
        /// <summary>
        /// Raised by SendProgress with a whole percentage from 0 to 100. During ReadFromFile it is
        /// raised on the worker thread, not on the thread that called ReadFromFile.
        /// </summary>
        public static event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        public delegate void ProgressAnalysisEventHandler(double val);

        /// <summary>
        /// Raises ProgressAnalysisEvent only when the rounded percentage changes, so a long run of
        /// elements that map to the same whole percent produces a single event instead of one per
        /// element.
        /// </summary>
        private static void SendProgress(double val)
        {
            // Math.Round with no mode rounds halves to the even neighbour, so 12.5 becomes 12 and
            // 13.5 becomes 14.
            val = Math.Round(val, 0);
            if (val != _oldProgressBarValue)
            {
                if (ProgressAnalysisEvent != null)
                {
                    ProgressAnalysisEvent(val);
                }
            }
            // Stored even when no handler is attached, so a subscriber added later still receives
            // changes only.
            _oldProgressBarValue = val;
        }

        /// <devdoc>Summary for SendEnding- Notify the end of operations.</devdoc>
        public static event EndingEventHandler EndingEvent;
        public delegate void EndingEventHandler();

        /// <summary>
        /// Called once at the very end of ReadFromFileThread, after the summary dialog has been
        /// requested and after Element.SuspendEvents is switched back off.
        /// </summary>
        private static void SendEnding()
        {
            if (EndingEvent != null)
            {
                EndingEvent();
            }
        }

        /// <summary>
        /// Empties the instance list and resets the node counter. _countElements, _plane and
        /// _maxNumForImports keep their values.
        /// </summary>
        public static void Clear()
        {
            Instances.Clear();
            globalNodeCounter = 1;
        }

        /// <summary>
        /// First pass over the .inp file: collects the instance headers into Instances and makes
        /// sure a model layer named after each instance exists and carries the import material
        /// keys. It returns true once the whole file has been read and the layers set up.
        /// Exceptions from opening or parsing are not caught here; they leave the method after the
        /// finally block has closed the reader.
        /// </summary>
        public static bool ReadInstances(ModelLibrary.Collections collections, string filename)
        {
            // Cleared first so that a second call on another file does not keep instances from the
            // previous one, since ReadFromFileThread iterates this whole list.
            Instances.Clear();
            bool ret = false;
            System.IO.StreamReader myFile = null;
            try
            {
                // Open the text file using a stream reader
                myFile = new System.IO.StreamReader(filename);

                // Read the entire text file
                string str;
                netDxf.Tables.Layer inst = null;
                // Only the *Instance and *End Instance headers matter in this pass; every other
                // line is read and ignored.
                while ((str = myFile.ReadLine()) != null)
                {
                    if (str.StartsWith("*Instance", StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes everything after "name=", for example "Wall-1, part=Wall" from
                        // "*Instance, name=Wall-1, part=Wall".
                        Match match = Regex.Match(str, @"name=(.+)", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            // Splitting on both ',' and '=' gives ["Wall-1", " part", "Wall"]:
                            // token 0 is the instance name and token 2 the part name. The header
                            // must carry name= followed by part=, otherwise tokens[2] does not
                            // exist and an IndexOutOfRangeException ends the read.
                            string[] tokens = match.Groups[1].Value.Split(',', '=');
                            inst = new netDxf.Tables.Layer(tokens[0].ToString() + "@" + tokens[2].ToString());

                            Instances.Add(inst);
                        }
                    }

                    else if (str.StartsWith("*End Instance", StringComparison.OrdinalIgnoreCase))
                    {
                        inst = null;
                    }


                }

                // Second step: each instance layer is matched against the model layers by exact,
                // case-sensitive name.
                foreach (netDxf.Tables.Layer item in Instances)
                {
                    bool present = false;
                    int layerkey = 0;
                    // New layers are created with this initial black, because color is reassigned
                    // only in the branch that finds an existing layer.
                    Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.Black;

                    foreach (Objects.Object.Layer layer in collections.Layers.Collection.Values)
                    {
                        if (layer.Name == item.Name)
                        {
                            present = true;
                            layerkey = layer.Key;
                            color = UtilityLibrary.CustomConverter.GetXnaColorFromSystemDrawingColor(item.Color.ToColor());
                            break;
                        }
                    }

                    // A missing layer is created with the instance name and receives the same
                    // material keys and IsInDxf flag that an existing layer gets in the else
                    // branch, so after this loop every instance has a model layer set up the same
                    // way.
                    if (!present)
                    {
                        Objects.Object.Layer layer = new Objects.Object.Layer(item.Name, color);

                        layer.MaterialKey_Line = ModelDesigner.SteelMaterialKey;
                        layer.MaterialKey_3DFace = ModelDesigner.MasonryMaterialKey;
                        layer.MaterialKey_PolyFaceMesh = ModelDesigner.MasonryMaterialKey;
                        layer.IsInDxf = true;
                        // Once inserted, the layer is found by name both by later calls of this
                        // method and by ReadFromFileThread, which reads its IsEnabled state and
                        // material keys.
                        collections.Layers.Insert(layer);
                        layer = null;
                    }
                    else
                    {
                        // An existing layer is fetched again by key and has its material keys
                        // overwritten, so materials chosen for it earlier are replaced on every
                        // call.
                        Objects.Object.Layer layer = collections.Layers.Get(layerkey);
                        layer.MaterialKey_Line = ModelDesigner.SteelMaterialKey;
                        layer.MaterialKey_3DFace = ModelDesigner.MasonryMaterialKey;
                        layer.MaterialKey_PolyFaceMesh = ModelDesigner.MasonryMaterialKey;
                        layer.IsInDxf = true;
                    }
                }

                // ret becomes true only here; an exception leaves the method through the finally
                // block instead of returning a value.
                ret = true;
            }
            finally
            {
                // Closes the reader whether the loop finished or threw.
                if (myFile != null)
                {
                    myFile.Close();
                }
            }
            return ret;
        }
        /// <summary>
        /// Converte un vettore Vector3 con dati double in un vettore Vector3 con dati float
        /// </summary>
        /// <param name="p">Vector3 double</param>
        /// <returns>Vector3 float</returns>
        static private Microsoft.Xna.Framework.Vector3 GetVector3(Microsoft.Xna.Framework.Vector3 p)
        {
            // Builds a new Vector3 from the same three float components, so the result equals the
            // input. Callers use it both for positions, which they then multiply by Scale, and for
            // normals, which they leave unscaled.
            return new Microsoft.Xna.Framework.Vector3(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Starts the import on a separate thread and returns at once; completion is signalled only
        /// through EndingEvent and progress through ProgressAnalysisEvent. ReadInstances must
        /// already have filled Instances for the same file, and the model layers it set up decide,
        /// through IsEnabled, which instances are imported.
        /// </summary>
        public static void ReadFromFile(ModelLibrary.Collections collections, string filename, float Scale, Objects.ReferenceSystem r, DxfNormalEnum _NormalAs)
        {
            // Crea un nuovo thread da cui svolgere las verifica
            Thread myThread = new Thread(new ThreadStart(() => ReadFromFileThread(collections, filename, Scale, r, _NormalAs)));
            // The apartment state has to be set before Start; .NET throws if it is changed on a
            // thread that is already running.
            myThread.SetApartmentState(ApartmentState.STA);
            // New elements appear in the collections while the worker runs; EndingEvent marks the
            // point where the import has finished.
            myThread.Start();
        }

        /// <summary>
        /// Upper limit compared with _countElements by every Add method. ReadFromFileThread sets it
        /// at the start of each import, and the Add methods lower it to
        /// DefaultValues.MaxNumOfElementsFromDXF once an element falls outside the reference plane.
        /// </summary>
        static int _maxNumForImports;

        /// <summary>
        /// Worker body of ReadFromFile. It reads the file once, storing node coordinates and
        /// element rows per part and the placement of each instance. Then, for each instance whose
        /// model layer is enabled, it places every eight-node element in space and turns it into a
        /// shell element on its mid-surface. The summary dialog and EndingEvent come last.
        /// </summary>
        private static void ReadFromFileThread(ModelLibrary.Collections collections, string filename, float Scale, Objects.ReferenceSystem r, DxfNormalEnum _NormalAs)
        {
            // Set to true for the whole import and back to false just before EndingEvent is
            // raised.
            Element.SuspendEvents = true;

            // Determine to show all errors or avoid showing of them
            bool ShowErrMessages = true;
            // Collects the text of the summary dialog shown when the import ends.
            StringBuilder sb = new StringBuilder();

            // Determine max number of elements to import for HiStrA free version --> 0
            _maxNumForImports = int.MaxValue; // max integer value
            // By default there is no limit. A limit applies only when Ordering.Import is false,
            // the model already holds DXF-imported elements, CheckOutOfPlane finds an existing
            // element off the reference plane, and TrySetPlane can set that plane.
            if (!Ordering.Import && collections.NumberOfElementsFromDXF() > 0 && CheckOutOfPlane(collections))
            {
                // Example: with DefaultValues.MaxNumOfElementsFromDXF equal to 10 and 7 elements
                // already in the model, the limit becomes 3; with 12 already present, Math.Max
                // clamps it to 0.
                if (TrySetPlane(collections))
                {
                    // Only 4 elements can be imported if already exists one or more element or element type different by quad or vertex
                    _maxNumForImports = Math.Max(0, DefaultValues.MaxNumOfElementsFromDXF - collections.NumberOfElementsFromDXF());
                }
            }

            /*
             
            *Part, name=Part1
            *Node
            1, 0.00000000, 93.7683411, 0.00000000
            2, 0.00000000, 147.186279, 0.00000000
            3, 1305.78052, 146.035110, 0.00000000
            4, 1305.54797, 93.8960724, 0.00000000
            5, 0.00000000, 145.313385, 25.0000000
            6, 0.00000000, 96.4159851, 25.0000000
            7, 1305.46326, 96.9497299, 25.0000000
            8, 1305.68579, 144.387115, 25.0000000
            *Element, type=C3D8
             1     1     4     3     2     6     7     8     5
            */

            Dictionary<string, Dictionary<int, Microsoft.Xna.Framework.Vector3>> parts = new Dictionary<string, Dictionary<int, Microsoft.Xna.Framework.Vector3>>();
            // parts maps a part name to its node positions, keyed by read order 0, 1, 2 and so on;
            // partElements holds each part's element rows as read, with the element number first
            // and the node numbers after it.
            Dictionary<string, List<int[]>> partElements = new Dictionary<string, List<int[]>>();
            // Per instance layer: the part it uses, its translation line and, when present, its
            // rotation line turned into a matrix.
            Dictionary<netDxf.Tables.Layer, string> instanceParts = new Dictionary<netDxf.Tables.Layer, string>();
            Dictionary<netDxf.Tables.Layer, Microsoft.Xna.Framework.Vector3> instanceTranslations = new Dictionary<netDxf.Tables.Layer, Microsoft.Xna.Framework.Vector3>();
            Dictionary<netDxf.Tables.Layer, Microsoft.Xna.Framework.Matrix> instanceRotations = new Dictionary<netDxf.Tables.Layer, Microsoft.Xna.Framework.Matrix>();


            int FirstNodeKey = -1; // inizializza l'indice del nodo precedente
            int LastNodeKey = -1; // inizializza l'indice del nodo precedente
            int countVertex = 0;
            int countQuad = 0;
            int countSolid = 0;
            // progress counts processed elements and total the elements of enabled instances;
            // progress*100/total is the percentage sent to listeners.
            int progress = 0;
            int total = 0;
            // Reused for every element: corners receives the eight placed node positions of the
            // current element, and cornerOrder the reordering chosen for it.
            int[] cornerOrder = new int[8];
            Microsoft.Xna.Framework.Vector3[] corners = new Microsoft.Xna.Framework.Vector3[8];
            // ReorderToMatchNormal picks, for each hexahedron, the node ordering whose mid-surface
            // normal is closest to this +Y direction.
            Microsoft.Xna.Framework.Vector3 normal = new Microsoft.Xna.Framework.Vector3(0, 1, 0); // direzione desiderata


            using (System.IO.StreamReader myFile = new System.IO.StreamReader(filename))
            {
                // Read the entire text file
                string str;
                // Name of the part whose *Node or *Element data is being read; null before the
                // first part and while inside an instance.
                string currentPart = null;
                netDxf.Tables.Layer instance = null;
                // Flags for the kind of data the current line belongs to. Each recognised keyword
                // line sets one of them and clears the others, and any other line starting with
                // '*' clears all three.
                bool isNode = false;
                bool isElement = false;
                bool isInstanceNodServ = false;

                while ((str = myFile.ReadLine()) != null)
                {
                    // "*Part, name=Wall" starts a new part named "Wall". A second part with the
                    // same name replaces the earlier node and element data, because the
                    // dictionaries are assigned through the indexer.
                    if (str.StartsWith("*Part", StringComparison.OrdinalIgnoreCase))
                    {
                        Match match = Regex.Match(str, @"name=(.+)", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            // Trim removes spaces around the name so that it matches the part
                            // token taken from an instance header.
                            currentPart = match.Groups[1].Value.Trim();
                            parts[currentPart] = new Dictionary<int, Microsoft.Xna.Framework.Vector3>();
                            partElements[currentPart] = new List<int[]>();
                            instance = null;
                        }
                    }

                    else if (str.StartsWith("*Instance", StringComparison.OrdinalIgnoreCase))
                    {
                        // Same header format as in ReadInstances: token 0 is the instance name and
                        // token 2 the part name.
                        Match match = Regex.Match(str, @"name=(.+)", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            string[] tokens = match.Groups[1].Value.Split(',', '=');
                            // Finds the layer stored by ReadInstances by comparing the text before
                            // '@' in each layer name with the instance name.
                            instance = Instances.Find(p => p.Name.Split('@')[0] == tokens[0]);
                            instanceParts[instance] = tokens[2];
                            isNode = isElement = false;
                            // The lines after the header, up to the next keyword, are read as the
                            // instance's translation and rotation.
                            isInstanceNodServ = true;
                            currentPart = null; // otherwise in the else part the instances data will be added to the previous exported part!!!
                        }

                    }
                    else if (str.Trim() == "*Node")
                    {
                        // Only a line that is exactly "*Node" after trimming opens node data, and
                        // the test is case-sensitive. Any other node keyword falls into the
                        // generic '*' branch below and closes data reading.
                        isNode = true;
                        isElement = isInstanceNodServ = false;
                    }
                    else if (str.StartsWith("*Element", StringComparison.OrdinalIgnoreCase))
                    {
                        // Any header starting with "*Element", whatever its type= option, opens
                        // element data; its rows are later read as eight-node connectivity.
                        isElement = true;
                        isNode = isInstanceNodServ = false;
                    }
                    else if (str.StartsWith("*"))
                    {
                        // Other keywords, such as *End Part or *Nset, stop data reading but keep
                        // currentPart, so data lines after them are ignored until the next *Node
                        // or *Element.
                        isInstanceNodServ = isElement = isNode = false;
                    }



                    else if (currentPart != null)
                    {
                        if (isNode)
                        {
                            // Node rows look like "1, 0.0, 93.77, 0.0": tokens 1 to 3 are X, Y and
                            // Z, parsed with the invariant culture so that '.' is the decimal
                            // separator whatever the system locale.
                            string[] tokens = str.Split(',');
                            // The key is the count of nodes read so far, not the number in token
                            // 0. For a part whose nodes are numbered 1, 2, 3 and so on in file
                            // order, node n is therefore stored at key n-1, which is how element
                            // rows look them up later.
                            parts[currentPart].Add(parts[currentPart].Count, new Microsoft.Xna.Framework.Vector3(float.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tokens[3], System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        else if (isElement)
                        {
                            // Element rows must be comma separated, for example "1, 1, 4, 3, 2, 6,
                            // 7, 8, 5": the first value is the element number and the next eight
                            // are node numbers. A trailing comma or a blank value makes int.Parse
                            // throw.
                            int[] nodes = str.Split(',').Select(s => int.Parse(s.Trim())).ToArray();
                            partElements[currentPart].Add(nodes);
                        }
                    }
                    else if (isInstanceNodServ)
                    {
                        // Instance lines are used only while a layer was found for the current
                        // instance header.
                        string[] tokens2 = str.Split(',');
                        if (instance != null)
                        {
                            // The first three values are read as a point in both cases: they form
                            // the translation vector on a short line and the first axis point on a
                            // rotation line.
                            Microsoft.Xna.Framework.Vector3 p = new Microsoft.Xna.Framework.Vector3(float.Parse(tokens2[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tokens2[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tokens2[2], System.Globalization.CultureInfo.InvariantCulture));
                            // A line with fewer than seven values is the translation. Only one is
                            // kept per instance, so a later translation line overwrites the
                            // earlier one.
                            if (tokens2.Length < 7)
                                instanceTranslations[instance] = p; //translation vector (first line)

                            // A seven-value line is a rotation: two points p and u on the axis,
                            // then the angle in degrees. For example "0, 0, 0, 0, 0, 1, 90" turns
                            // by 90 degrees about the Z axis through the origin.
                            if (tokens2.Length >= 7)
                            {
                                Microsoft.Xna.Framework.Vector3 u = new Microsoft.Xna.Framework.Vector3(float.Parse(tokens2[3], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tokens2[4], System.Globalization.CultureInfo.InvariantCulture), float.Parse(tokens2[5], System.Globalization.CultureInfo.InvariantCulture));
                                Microsoft.Xna.Framework.Vector3 axis = Microsoft.Xna.Framework.Vector3.Normalize(u - p); //rotation axis
                                // Degrees to radians: 90 becomes pi/2.
                                float angle = (float)(Math.PI * float.Parse(tokens2[6], System.Globalization.CultureInfo.InvariantCulture) / 180.0); //rotation angle
                                Microsoft.Xna.Framework.Matrix rotation = CreateRotationMatrix(axis, angle); //rotation matrix
                                // Adding the shift p - p·R as the translation row makes the matrix
                                // map x to (x - p)·R + p. Example: p = (1,0,0), axis Z and 90
                                // degrees carry the point (2,0,0) to (1,0,0)·R + p = (0,1,0) +
                                // (1,0,0) = (1,1,0).
                                Microsoft.Xna.Framework.Vector3 shift = p - Microsoft.Xna.Framework.Vector3.Transform(p, rotation);
                                rotation.M41 = shift.X; rotation.M42 = shift.Y; rotation.M43 = shift.Z; // about the axis through p, not the origin
                                // Only one rotation per instance is kept; a second rotation line
                                // replaces the first rather than being combined with it.
                                instanceRotations[instance] = rotation;
                            }
                        }
                    }

                }
            }


            // This first loop only sums the element counts of instances whose model layer exists
            // and is enabled, so that the percentage reaches 100 at the last imported element.
            // SingleOrDefault throws if two model layers share the instance name.
            foreach (var inst in Instances)
            {
                var la = collections.Layers.Collection.Values.SingleOrDefault(x => x.Name == inst.Name);
                if (la != null && la.IsEnabled)
                {
                    total += partElements[instanceParts[inst]].Count;
                }
            }


            // The second loop builds and adds the elements. An instance whose layer is disabled or
            // missing is skipped element by element; its elements neither add to progress nor
            // reach the model.
            foreach (var inst in Instances)
            {
                string name = instanceParts[inst];
                // Throws KeyNotFoundException when the instance refers to a part name that had no
                // *Part section.
                Dictionary<int, Microsoft.Xna.Framework.Vector3> partNodes = parts[name];
                foreach (int[] elementNodes in partElements[name])
                {
                    // The layer is looked up again for each element, so its IsEnabled state is
                    // read at that moment.
                    var la = collections.Layers.Collection.Values.SingleOrDefault(x => x.Name == inst.Name);
                    if (la != null && la.IsEnabled)
                    {
                        // Positions 1 to 8 of the row hold the eight node numbers; position 0 is
                        // the element number.
                        for (int i = 0; i < 8; i++)
                        {
                            // an instance with no translation line (left where its part is) is not moved;
                            // the translation comes first, then the rotation, as Abaqus applies them
                            Microsoft.Xna.Framework.Vector3 tr = partNodes[elementNodes[i + 1] - 1] + (instanceTranslations.TryGetValue(inst, out Microsoft.Xna.Framework.Vector3 move) ? move : Microsoft.Xna.Framework.Vector3.Zero);

                            // Applied after the translation, so a node at part coordinate x ends
                            // at (x + t - p)·R + p, with t the translation and p the first axis
                            // point.
                            if (instanceRotations.ContainsKey(inst))
                            {
                                tr = Microsoft.Xna.Framework.Vector3.Transform(tr, instanceRotations[inst]);
                            }

                            corners[i] = tr;
                        }

                        // Computed for every element but used only when the element is not flat: a
                        // six-point result sends it down the triangular branch.
                        var pentahedronCorners = TryCollapseToPentahedron(corners);


                        // An element whose eight corners all lie within ToleranceNode of the plane
                        // through its first three corners is skipped without a message; it still
                        // counts towards progress.
                        if (!IsDegenerateToQuad(corners))
                        {
                            // When the corners do not reduce to exactly six distinct points, the
                            // element is handled as a hexahedron. The chosen order makes edges
                            // 0-3, 1-2, 5-6 and 4-7 the thickness edges. Their midpoints p1, p2,
                            // p3, p4 form the mid-surface quad in that cyclic order, their
                            // directions n1 to n4 become the node normals, and their lengths times
                            // Scale become the node thicknesses.
                            if (pentahedronCorners == null)
                            {
                                // Riordina i nodi
                                cornerOrder = ReorderToMatchNormal(corners, normal);

                                // Calcola i punti medi per ogni lato
                                Microsoft.Xna.Framework.Vector3 p1 = 0.5f * (corners[cornerOrder[0]] + corners[cornerOrder[3]]); // punto medio lato 12
                                // Example: a unit cube ordered as {2,3,0,1,6,7,4,5} gives p1 =
                                // (1,0.5,0), p2 = (0,0.5,0), p3 = (0,0.5,1) and p4 = (1,0.5,1), a
                                // horizontal quad at y = 0.5, with every normal equal to (0,1,0).
                                Microsoft.Xna.Framework.Vector3 p2 = 0.5f * (corners[cornerOrder[1]] + corners[cornerOrder[2]]); // punto medio lato 34
                                Microsoft.Xna.Framework.Vector3 p3 = 0.5f * (corners[cornerOrder[5]] + corners[cornerOrder[6]]); // punto medio lato 56
                                Microsoft.Xna.Framework.Vector3 p4 = 0.5f * (corners[cornerOrder[4]] + corners[cornerOrder[7]]); // punto medio lato 78

                                // Calcola le normali per ogni lato (tra i punti medi)
                                Microsoft.Xna.Framework.Vector3 n1 = Microsoft.Xna.Framework.Vector3.Normalize(corners[cornerOrder[0]] - corners[cornerOrder[3]]); // normale lato 12
                                Microsoft.Xna.Framework.Vector3 n2 = Microsoft.Xna.Framework.Vector3.Normalize(corners[cornerOrder[1]] - corners[cornerOrder[2]]); // normale lato 34
                                Microsoft.Xna.Framework.Vector3 n3 = Microsoft.Xna.Framework.Vector3.Normalize(corners[cornerOrder[5]] - corners[cornerOrder[6]]); // normale lato 56
                                Microsoft.Xna.Framework.Vector3 n4 = Microsoft.Xna.Framework.Vector3.Normalize(corners[cornerOrder[4]] - corners[cornerOrder[7]]); // normale lato 78

                                // Calcola le larghezze per ogni lato
                                float h1 = Scale * Microsoft.Xna.Framework.Vector3.Distance(corners[cornerOrder[0]], corners[cornerOrder[3]]); // larghezza lato 12
                                // Thicknesses are already multiplied by Scale here, so the unit
                                // cube gives h1 to h4 equal to Scale.
                                float h2 = Scale * Microsoft.Xna.Framework.Vector3.Distance(corners[cornerOrder[1]], corners[cornerOrder[2]]); // larghezza lato 34
                                float h3 = Scale * Microsoft.Xna.Framework.Vector3.Distance(corners[cornerOrder[5]], corners[cornerOrder[6]]); // larghezza lato 56
                                float h4 = Scale * Microsoft.Xna.Framework.Vector3.Distance(corners[cornerOrder[4]], corners[cornerOrder[7]]); // larghezza lato 78

                                // The midpoints are passed unscaled because AddQuadOrVertex
                                // multiplies them by Scale itself, while h1 to h4 arrive already
                                // scaled. The instance layer supplies the material key.
                                AddQuadOrVertex(collections, r, p1, p2, p3, p4, n1, n2, n3, n4, h1, h2, h3, h4, Scale, la, ref countVertex, ref countQuad, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, false);
                            }
                            else
                            {
                                // Riordina i nodi
                                cornerOrder = FindTriangleMidpointOrdering(pentahedronCorners);

                                // Calcola i punti medi per ogni lato
                                Microsoft.Xna.Framework.Vector3 p1 = 0.5f * (pentahedronCorners[cornerOrder[0]] + pentahedronCorners[cornerOrder[3]]); // punto medio lato 12
                                // In the six-point case, the pairs (0,3), (1,4) and (2,5) of the
                                // found ordering are the thickness edges, which gives a triangular
                                // mid-surface. Example: the wedge (0,0,0), (1,0,0), (0,1,0),
                                // (0,0,1), (1,0,1), (0,1,1) keeps the identity order and yields p1
                                // = (0,0,0.5), p2 = (1,0,0.5), p3 = (0,1,0.5), with normals
                                // (0,0,-1) and thicknesses equal to Scale.
                                Microsoft.Xna.Framework.Vector3 p2 = 0.5f * (pentahedronCorners[cornerOrder[1]] + pentahedronCorners[cornerOrder[4]]); // punto medio lato 34
                                Microsoft.Xna.Framework.Vector3 p3 = 0.5f * (pentahedronCorners[cornerOrder[2]] + pentahedronCorners[cornerOrder[5]]); // punto medio lato 56

                                // Calcola le normali per ogni lato (tra i punti medi)
                                Microsoft.Xna.Framework.Vector3 n1 = Microsoft.Xna.Framework.Vector3.Normalize(pentahedronCorners[cornerOrder[0]] - pentahedronCorners[cornerOrder[3]]); // normale lato 12
                                Microsoft.Xna.Framework.Vector3 n2 = Microsoft.Xna.Framework.Vector3.Normalize(pentahedronCorners[cornerOrder[1]] - pentahedronCorners[cornerOrder[4]]); // normale lato 34
                                Microsoft.Xna.Framework.Vector3 n3 = Microsoft.Xna.Framework.Vector3.Normalize(pentahedronCorners[cornerOrder[2]] - pentahedronCorners[cornerOrder[5]]); // normale lato 56

                                // Calcola le larghezze per ogni lato
                                float h1 = Scale * Microsoft.Xna.Framework.Vector3.Distance(pentahedronCorners[cornerOrder[0]], pentahedronCorners[cornerOrder[3]]); // larghezza lato 12
                                float h2 = Scale * Microsoft.Xna.Framework.Vector3.Distance(pentahedronCorners[cornerOrder[1]], pentahedronCorners[cornerOrder[4]]); // larghezza lato 34
                                float h3 = Scale * Microsoft.Xna.Framework.Vector3.Distance(pentahedronCorners[cornerOrder[2]], pentahedronCorners[cornerOrder[5]]); // larghezza lato 56

                                // Here the midpoints are multiplied by Scale before the call,
                                // since AddVertex does not scale. The material is the layer's
                                // polyface-mesh key, as in the hexahedron branch.
                                AddVertex(collections, r, Scale, p1 * Scale, p2 * Scale, p3 * Scale, n1, n2, n3, h1, h2, h3, la.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey);
                            }
                        }
                        // Integer percentage of the elements counted in the first loop: with total
                        // = 8, the first element gives 1*100/8 = 12 and the eighth gives 100.
                        SendProgress(++progress * 100 / total);
                    }
                }
            }
            // A final 100, raised only if the last value sent differs from it.
            SendProgress(100);

            // Quads and vertices are counted in AddQuadOrVertex, which increments them only when
            // an element is accepted.
            sb.AppendLine(string.Format("Imported: {0} Quads, {1} Vertices, {2} Solids", countQuad, countVertex, countSolid));

            // The summary is requested through JobDialogs from the worker thread.
            JobDialogs.Show(() => MessageBoxWindow.Show(sb.ToString(), Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK));

            Element.SuspendEvents = false;
            SendEnding();
        }

        /// <summary>
        /// Tells whether all points lie on one plane: the plane through the first three points,
        /// with each further point tested by its distance along the plane's unit normal against
        /// ToleranceNode. For the unit cube, the first three corners span z = 0 and corner 4 lies
        /// at distance 1, so the result is false; a hexahedron squashed to z = 0 returns true.
        /// </summary>
        public static bool IsDegenerateToQuad(Microsoft.Xna.Framework.Vector3[] vertices)
        {
            // Arrays with fewer than four points are rejected with an exception.
            if (vertices == null || vertices.Length < 4)
                throw new ArgumentException("Funzione non applicabile.");

            // 1) Definisci il piano di riferimento (su V0, V1, V2).
            Microsoft.Xna.Framework.Vector3 V0 = vertices[0];
            Microsoft.Xna.Framework.Vector3 V1 = vertices[1];
            Microsoft.Xna.Framework.Vector3 V2 = vertices[2];

            Microsoft.Xna.Framework.Vector3 normal = Microsoft.Xna.Framework.Vector3.Normalize(Microsoft.Xna.Framework.Vector3.Cross(V1 - V0, V2 - V0));

            // Se normal.Length() == 0, significa che V0,V1,V2 sono colineari -> 
            // in teoria non è un quad valido.

            // 2) Se i rimanenti (V3..Vn) stanno sullo stesso piano, => planare => non toccare.
            for (int i = 3; i < vertices.Length; i++)
            {
                // The dot product with the unit normal is the signed distance of the point from
                // the plane; its absolute value is compared with ToleranceNode.
                float dist = Math.Abs(Microsoft.Xna.Framework.Vector3.Dot(vertices[i] - V0, normal));
                if (dist > ToleranceNode)
                {
                    //Se trovi un punto fuori dal piano, è solido “vero”
                    return false;
                }
            }
            //se si arriva qui la superfici è planare, e quindi considerabile un quad
            return true;
        }

        /// <summary>
        /// Searches the orderings of six nodes for one where the midpoints of the pairs (0,3),
        /// (1,4) and (2,5) span a triangle whose area exceeds ToleranceNode, and returns the first
        /// such ordering. Up to 720 orderings are tried. A null result means every ordering gave a
        /// flat midpoint triangle.
        /// </summary>
        public static int[] FindTriangleMidpointOrdering(Microsoft.Xna.Framework.Vector3[] nodes)
        {
            // Any count other than six throws.
            if (nodes.Length != 6)
                throw new ArgumentException("Servono esattamente 6 nodi per definire un pentaedro.");

            // GetPermutations is lazy, so orderings are produced one at a time and the loop stops
            // at the first one that passes.
            var allPerms = GetPermutations(new int[] { 0, 1, 2, 3, 4, 5 });
            foreach (var perm in allPerms)
            {
                Microsoft.Xna.Framework.Vector3 A0 = nodes[perm[0]];
                Microsoft.Xna.Framework.Vector3 A1 = nodes[perm[1]];
                Microsoft.Xna.Framework.Vector3 A2 = nodes[perm[2]];

                Microsoft.Xna.Framework.Vector3 B0 = nodes[perm[3]];
                Microsoft.Xna.Framework.Vector3 B1 = nodes[perm[4]];
                Microsoft.Xna.Framework.Vector3 B2 = nodes[perm[5]];

                // 1) Calcolo i punti medi tra i triangoli
                Microsoft.Xna.Framework.Vector3 m0 = 0.5f * (A0 + B0);
                Microsoft.Xna.Framework.Vector3 m1 = 0.5f * (A1 + B1);
                Microsoft.Xna.Framework.Vector3 m2 = 0.5f * (A2 + B2);

                // 2) Calcoliamo l'area del triangolo formato dai midpoint [m0, m1, m2]
                Microsoft.Xna.Framework.Vector3 v1 = m1 - m0;
                Microsoft.Xna.Framework.Vector3 v2 = m2 - m0;
                Microsoft.Xna.Framework.Vector3 cross = Microsoft.Xna.Framework.Vector3.Cross(v1, v2);
                // Half the cross-product length is the triangle's area. For example, midpoints
                // (0,0,0.5), (1,0,0.5) and (0,1,0.5) give cross (0,0,1) and area 0.5, so the
                // identity order is returned at once unless ToleranceNode is at least 0.5.
                float midArea = 0.5f * cross.Length();

                // 3) Verifico se midArea è sufficientemente > 0.
                if (midArea > ToleranceNode)
                {
                    // perm is a fresh array from GetPermutations, so the caller can keep it after
                    // the enumeration ends.
                    return perm;
                }
            }

            // Se nessuna permutazione produce midArea significativo, non è un pentaedro valido, poichè forse il volume è in realtà un poliedro planare
            return null;
        }

        /// <summary>
        /// Genera tutte le permutazioni (senza ripetizione) di un array di indici.
        /// </summary>
        private static IEnumerable<int[]> GetPermutations(int[] items)
        {
            // Runs the recursive generator over the whole array: for six items it yields 6! = 720
            // orderings, the identity first. The array passed in is rearranged during enumeration
            // and restored after each step.
            return GetPermutations(items, 0, items.Length - 1);
        }

        /// <summary>
        /// Metodo ricorsivo che genera tutte le permutazioni degli 'items' tra gli indici 'left' e 'right'.
        /// </summary>
        private static IEnumerable<int[]> GetPermutations(int[] items, int left, int right)
        {
            if (left == right)
            {
                // Quando siamo al caso base, restituiamo una copia dell’array corrente:
                int[] arr = new int[items.Length];
                // A copy is yielded because items keeps changing as the enumeration continues;
                // yielding items itself would make every array already returned show the latest
                // state.
                Array.Copy(items, arr, items.Length);
                yield return arr;
            }
            else
            {
                for (int i = left; i <= right; i++)
                {
                    // Scambiamo la posizione di 'left' con 'i'
                    Swap(ref items[left], ref items[i]);

                    // Generiamo ricorsivamente le permutazioni sul sotto-blocco a partire da left+1
                    foreach (var perm in GetPermutations(items, left + 1, right))
                    {
                        yield return perm;
                    }

                    // Ripristiniamo l’array (backtracking)
                    Swap(ref items[left], ref items[i]);
                }
            }
        }

        /// <summary>
        /// Scambia gli interi 'a' e 'b'.
        /// </summary>
        private static void Swap(ref int a, ref int b)
        {
            // With i == left both refs name the same element, and equal values at different
            // positions need no exchange either, so the early return has no effect on the result.
            if (a == b) return;
            int t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Tenta di trasformare un solido in un volume tridimensionale valido
        /// eliminando eventuali facce duplicate che generano geometria degenerata
        /// (come facce triangolari o quadrilateri planari).
        /// 
        /// Se il numero di nodi unici supera i 6 (punto critico per la trasformazione in poliedro convesso o pentaedro),
        /// la funzione restituisce null per indicare che la geometria è troppo complessa.
        /// 
        /// Se i nodi sono 8 (HEX) va testatao se il poliedro è effettivamente planare... il controlo avviene a monte
        /// 
        /// se i nodi sono 7 (es. (0,0,0)-(0,0,0)-(L,0,0)-(L,H,L)-(0,H,L)-(0,H,0)-(0,H,0)-(0,0,0)) allora è possibile ottenere un pentaedro
        /// </summary>
        /// <param name="nodes">
        /// Lista dei 8 nodi
        /// </param>
        /// <returns>
        /// Restituisce un array unico di nodi (max 6) necessari per un solido valido,
        /// oppure null se la geometria è troppo complessa o non convertibile
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Generata se la lunghezza di 'nodes' è diversa da 8
        /// </exception>
        private static Microsoft.Xna.Framework.Vector3[] TryCollapseToPentahedron(Microsoft.Xna.Framework.Vector3[] nodes)
        {
            if (nodes.Length != 8)
                throw new ArgumentException("Il solido deve avere esattamente 8 nodi.");

            // 1) Rimuoviamo i nodi duplicati, mantenendo solo quelli unici
            //    Usiamo Distance < tol per decidere quando due punti sono "sovrapposti".
            var uniqueNodes = new List<Microsoft.Xna.Framework.Vector3>();

            // This is a greedy pass in input order: each point is kept unless it lies within
            // ToleranceNode of a point already kept, so the first of two coinciding corners
            // survives. Example: corners where 3 equals 0 and 7 equals 4 keep 0, 1, 2, 4, 5 and 6,
            // which is six points.
            foreach (var node in nodes)
            {
                bool alreadyExists = false;
                foreach (var uniqueNode in uniqueNodes)
                {
                    // The comparison is strict, so points exactly ToleranceNode apart count as
                    // distinct.
                    if (Microsoft.Xna.Framework.Vector3.Distance(node, uniqueNode) < ToleranceNode)
                    {
                        alreadyExists = true;
                        break;
                    }
                }

                if (!alreadyExists)
                {
                    uniqueNodes.Add(node);
                }
            }

            // Only exactly six distinct points count. Eight (a full hexahedron), seven, or five or
            // fewer all return null.
            if (uniqueNodes.Count == 6)
            {
                return uniqueNodes.ToArray();
            }

            return null;

        }

        /// <summary>
        /// Builds the rotation by angle radians about a unit axis through the origin. The caller
        /// supplies a normalized axis and then adds the translation that moves the axis through its
        /// point. Example: axis (0,0,1) and angle pi/2 give the first row (0, 1, 0), so (1,0,0) is
        /// carried to (0,1,0).
        /// </summary>
        private static Microsoft.Xna.Framework.Matrix CreateRotationMatrix(Microsoft.Xna.Framework.Vector3 axis, float angle)
        {
            float u = axis.X;
            float v = axis.Y;
            float w = axis.Z;

            float cosTheta = (float)Math.Cos(angle);
            float sinTheta = (float)Math.Sin(angle);
            float oneMinusCosTheta = 1 - cosTheta;

            // Vector3.Transform multiplies the row vector by the matrix, so the rows hold the
            // transpose of the usual axis-angle form: a positive angle turns by the right-hand rule.
            Microsoft.Xna.Framework.Matrix rotationMatrix = new Microsoft.Xna.Framework.Matrix(
                oneMinusCosTheta * u * u + cosTheta, oneMinusCosTheta * u * v + w * sinTheta, oneMinusCosTheta * u * w - v * sinTheta, 0,
                oneMinusCosTheta * u * v - w * sinTheta, oneMinusCosTheta * v * v + cosTheta, oneMinusCosTheta * v * w + u * sinTheta, 0,
                oneMinusCosTheta * u * w + v * sinTheta, oneMinusCosTheta * v * w - u * sinTheta, oneMinusCosTheta * w * w + cosTheta, 0,
                0, 0, 0, 1);

            return rotationMatrix;
        }

        /// <summary>
        /// Riordina 8 nodi (ordine HEX C3D8) in modo da ottenere la normale 
        /// più possibile allineata a 'targetDirection'.
        /// 
        /// Effettua internamente tutte e 24 le permutazioni che mantengono
        ///  la verità topologica tra i nodi
        /// </summary>
        /// <param name="nodes">
        /// I nodi della sotto faccia da riordinare, riordinati mantenendo 
        /// coerenza topologica con il C3D8
        /// </param>
        /// <param name="targetDirection">
        /// La direzione desiderata per la normale della faccia 
        /// (riordinamento i modo da farla coincidere il più possibile)
        /// </param>
        /// <returns>
        /// La permutazione degli 8 indici coerente con la topologia C3D8,
        /// con normale più vicina alla direzione 'targetDirection'.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Se 'nodes' non contiene esattamente 8 elementi.
        /// </exception>
        private static int[] ReorderToMatchNormal(Microsoft.Xna.Framework.Vector3[] nodes, Microsoft.Xna.Framework.Vector3 targetDirection)
        {
            if (nodes.Length != 8)
                throw new ArgumentException("L'elemento deve avere esattamente 8 nodi.");

            // Genera tutte e 24 le permutazioni
            var perms = GenerateC3D8Permutations();

            // Inizializza variabili di supporto
            double bestDot = double.NegativeInfinity;
            // bestDot starts at negative infinity, so the first ordering with a nonzero normal is
            // always taken. The 24-entry list from GenerateC3D8Permutations is rebuilt on every
            // call, once per hexahedral element.
            int[] bestPerm = null;

            // Itera su ogni permutazione
            foreach (var perm in perms)
            {
                // 1) Crea il vettore di nodi riordinati in base alla permutazione corrente
                Microsoft.Xna.Framework.Vector3[] reordered = new Microsoft.Xna.Framework.Vector3[8];
                for (int i = 0; i < 8; i++)
                {
                    // reordered[i] is the node found at position perm[i] of the element's own
                    // order.
                    reordered[i] = nodes[perm[i]];
                }

                // 2) Calcola i midpoints delle due facce
                Microsoft.Xna.Framework.Vector3 m1 = (reordered[0] + reordered[3]) * 0.5f;
                // m1, m2 and m4 are the midpoints that ReadFromFileThread later uses as p1, p2 and
                // p4, so the normal measured here belongs to the mid-surface quad that will be
                // built. For the unit cube, the identity order gives m1 = (0,0.5,0), m2 =
                // (1,0.5,0), m4 = (0,0.5,1) and normal (0,-1,0), dot -1 with +Y; the order
                // {2,3,0,1,6,7,4,5} gives (0,1,0), dot 1, and is kept.
                Microsoft.Xna.Framework.Vector3 m2 = (reordered[1] + reordered[2]) * 0.5f;
                Microsoft.Xna.Framework.Vector3 m4 = (reordered[4] + reordered[7]) * 0.5f;

                // 3) Costruisci due vettori nel piano della faccia
                Microsoft.Xna.Framework.Vector3 vA = m2 - m1;
                Microsoft.Xna.Framework.Vector3 vB = m4 - m1;

                // 4) Calcola la normale cross
                Microsoft.Xna.Framework.Vector3 normal = Microsoft.Xna.Framework.Vector3.Cross(vA, vB);
                if (normal.Length() == 0)
                {
                    // Se è 0, la faccia è degenerata (colineare): la permutazione viene scartata.
                    continue;
                }

                // Normalizza
                normal = Microsoft.Xna.Framework.Vector3.Normalize(normal);

                // 5) Calcola il prodotto scalare rispetto a targetDirection
                double dot = Microsoft.Xna.Framework.Vector3.Dot(normal, targetDirection);

                // 6) Se il prodotto scalare è la migliore finora, salva
                if (dot > bestDot)
                {
                    // The comparison is strict, so among equal dot products the first ordering is
                    // kept, and the list order of GenerateC3D8Permutations breaks ties.
                    bestDot = dot;
                    bestPerm = (int[])perm.Clone(); // salvo una copia della permutazione vincente
                }
            }

            // Stays null only when every ordering produced a zero normal, for example when all
            // corners coincide.
            return bestPerm;
        }

        /// <summary>
        /// Genera tutti i 24 cicli di permutazioni delle 8 posizioni di un HEX C3D8,
        /// mantenendo la coerenza topologica tipica del pacchetto ABAQUS/Standard.
        /// Ogni array restituito contiene gli indici 0..7 nell’ordine
        /// in cui le posizioni vengono "disposte" fisicamente.
        /// </summary>
        /// <returns>
        /// Una lista di 24 array di interi, ciascuno lungo 8, 
        /// dove i valori indicano la sequenza di posizioni.
        /// </returns>
        private static List<int[]> GenerateC3D8Permutations()
        {
            // The 24 entries come in six groups of four. Each group takes two opposite faces of
            // the hexahedron as positions 0-3 and 4-7 and shifts the starting node cyclically
            // within them, so in every entry the nodes at positions i and i+4 share an edge, as
            // nodes 0 and 4 do in the identity order.
            List<int[]> permutations = new List<int[]>();

            // 1) 0,1,2,3,4,5,6,7
            permutations.Add(new int[] { 0, 1, 2, 3, 4, 5, 6, 7 });

            // 2) Ciclo bottom (1,2,3,0) e top (5,6,7,4)
            permutations.Add(new int[] { 1, 2, 3, 0, 5, 6, 7, 4 });
            // 3) Ciclo bottom (2,3,0,1) e top (6,7,4,5)
            permutations.Add(new int[] { 2, 3, 0, 1, 6, 7, 4, 5 });
            // 4) Ciclo bottom (3,0,1,2) e top (7,4,5,6)
            permutations.Add(new int[] { 3, 0, 1, 2, 7, 4, 5, 6 });

            // 5) Diverso: (4,0,3,7) e (5,1,2,6)
            permutations.Add(new int[] { 4, 0, 3, 7, 5, 1, 2, 6 });
            // 6) (5,1,0,4) e (6,2,3,7)
            permutations.Add(new int[] { 5, 1, 0, 4, 6, 2, 3, 7 });
            // 7) (6,2,1,5) e (7,3,0,4)
            permutations.Add(new int[] { 6, 2, 1, 5, 7, 3, 0, 4 });
            // 8) (7,3,2,6) e (4,0,1,5)
            permutations.Add(new int[] { 7, 3, 2, 6, 4, 0, 1, 5 });

            // 9) Diverso: (0,4,5,1) e (3,7,6,2)
            permutations.Add(new int[] { 0, 4, 5, 1, 3, 7, 6, 2 });
            // 10) (1,5,6,2) e (0,4,7,3)
            permutations.Add(new int[] { 1, 5, 6, 2, 0, 4, 7, 3 });
            // 11) (2,6,7,3) e (1,5,4,0)
            permutations.Add(new int[] { 2, 6, 7, 3, 1, 5, 4, 0 });
            // 12) (3,7,4,0) e (2,6,5,1)
            permutations.Add(new int[] { 3, 7, 4, 0, 2, 6, 5, 1 });

            // 13) Diverso: (0,3,7,4) e (1,2,6,5)
            permutations.Add(new int[] { 0, 3, 7, 4, 1, 2, 6, 5 });
            // 14) (1,0,4,5) e (2,3,7,6)
            permutations.Add(new int[] { 1, 0, 4, 5, 2, 3, 7, 6 });
            // 15) (2,1,5,6) e (3,0,4,7)
            permutations.Add(new int[] { 2, 1, 5, 6, 3, 0, 4, 7 });
            // 16) (3,2,6,7) e (0,1,5,4)
            permutations.Add(new int[] { 3, 2, 6, 7, 0, 1, 5, 4 });

            // 17) Diverso: (4,5,6,7) e (0,1,2,3)
            permutations.Add(new int[] { 4, 5, 6, 7, 0, 1, 2, 3 });
            // 18) (5,6,7,4) e (1,2,3,0)
            permutations.Add(new int[] { 5, 6, 7, 4, 1, 2, 3, 0 });
            // 19) (6,7,4,5) e (2,3,0,1)
            permutations.Add(new int[] { 6, 7, 4, 5, 2, 3, 0, 1 });
            // 20) (7,4,5,6) e (3,0,1,2)
            permutations.Add(new int[] { 7, 4, 5, 6, 3, 0, 1, 2 });

            // 21) Diverso: (0,1,5,4) e (3,2,6,7)
            permutations.Add(new int[] { 0, 1, 5, 4, 3, 2, 6, 7 });
            // 22) (1,2,6,5) e (0,3,7,4)
            permutations.Add(new int[] { 1, 2, 6, 5, 0, 3, 7, 4 });
            // 23) (2,3,7,6) e (1,0,4,5)
            permutations.Add(new int[] { 2, 3, 7, 6, 1, 0, 4, 5 });
            // 24) (3,0,4,7) e (2,1,5,6)
            permutations.Add(new int[] { 3, 0, 4, 7, 2, 1, 5, 6 });

            return permutations;
        }


        /// <summary>
        /// Creates a Solid from eight points when every face listed in indici is planar. The points
        /// are moved to global coordinates and scaled, the first four become NodeKeysInf and the
        /// last four NodeKeysSup, and the element frame is built from the edges 0-1 and 1-2.
        /// </summary>
        private static void AddSolid(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, List<Microsoft.Xna.Framework.Vector3> pts, List<List<Int16>> indici, float Scale, Objects.Object.Layer layer, ref int countSolid, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            // The same element cap as in the other Add methods.
            if (_countElements > _maxNumForImports)
            {
                return; //empty max number of elements are imported, exit
            }

            // Determina se tutte le superfici sono planari
            bool isPlanar = true;

            #region Verifica planarità entro tolleranza
            foreach (var t in indici)
            { // Verifica la planarità della faccia
                // Face indices are 1-based, so index 1 selects pts[0].
                var fnode1 = pts[t[0] - 1];
                var fnode2 = pts[t[1] - 1];
                var fnode3 = pts[t[2] - 1];
                var fnode4 = pts[t[3] - 1];

                // Each face is tested by building the plane through its first three points and
                // checking the fourth; a single failing face is enough to reject the solid.
                if (!IsPointInPlane(UtilityLibrary.Matematics.Operations.GetPlane(fnode1, fnode2, fnode3), fnode4, -1f))
                {
                    isPlanar = false; // Almeno una faccia non è planare
                }
            }
            #endregion

            // A list that does not hold exactly eight points is rejected even when its faces are
            // planar.
            isPlanar = isPlanar && pts.Count == 8;

            if (!isPlanar)
            {
                return;
            }


            for (int i = 0; i < pts.Count; i++)
            {
                // pts is changed in place, so the caller's list holds the global, scaled points
                // afterwards.
                pts[i] = r.GetVector3InGlobalReferenceSystem(pts[i]) * Scale;
            }

            Objects.Solid solid = new Objects.Solid();
            solid.NodeKeysInf = new List<int>();
            solid.NodeKeysSup = new List<int>();
            // AddNode may return the key of an existing nearby node, so two corners close together
            // can end up sharing one node.
            solid.NodeKeysInf.Add(AddNode(Collections, pts[0], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysInf.Add(AddNode(Collections, pts[1], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysInf.Add(AddNode(Collections, pts[2], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysInf.Add(AddNode(Collections, pts[3], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[4], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[5], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[6], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[7], ref FirstNodeKey, ref LastNodeKey));



            // G is the average of the two ComputeG results, one for each group of four points.
            solid.Gsup = Matematics.Operations.ComputeG(pts.Take(4).ToArray());
            solid.Ginf = Matematics.Operations.ComputeG(pts.Skip(4).ToArray());
            solid.G = 0.5f * (solid.Gsup + solid.Ginf);

            Microsoft.Xna.Framework.Vector3 axisOrigin = new Microsoft.Xna.Framework.Vector3();
            Microsoft.Xna.Framework.Vector3 axisx = new Microsoft.Xna.Framework.Vector3();
            Microsoft.Xna.Framework.Vector3 axisy = new Microsoft.Xna.Framework.Vector3();
            Microsoft.Xna.Framework.Vector3 axisz = new Microsoft.Xna.Framework.Vector3(); ;
            // x follows edge 0-1, z is normal to the first two edges, and y is rebuilt as z cross
            // x so the three axes are perpendicular. axisOrigin stays at the zero vector.
            axisx = pts[1] - pts[0];
            axisy = pts[2] - pts[1];
            axisx.Normalize();
            axisy.Normalize();
            axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();
            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            solid.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);

            // Layer and material come from the layer passed in, using its line material key.
            solid.LayerKey = layer.Key;
            solid.MaterialKey = layer.MaterialKey_Line;

            // Added through SolidOperations.AddInCollection, with no overlap test against existing
            // solids.
            SolidOperations.AddInCollection(ref Collections, solid);
        }

        /// <summary>
        /// Scales the four mid-surface points and decides which element they make. When two
        /// consecutive points coincide within ToleranceNode, the quad collapses to a triangle added
        /// through AddVertex; otherwise a planar quad with distinct corners and distinct diagonals
        /// goes to AddQuad. While ShowErrMessages is true, problems are logged and shown in a
        /// dialog. Answering No clears the flag through the ref, so later elements of the same
        /// import stay silent.
        /// </summary>
        private static void AddQuadOrVertex(ModelLibrary.Collections collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, Microsoft.Xna.Framework.Vector3 n3, Microsoft.Xna.Framework.Vector3 n4, float t1, float t2, float t3, float t4, float Scale, Objects.Object.Layer layer, ref int countVertex, ref int countQuad, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages, bool Is3DFace)
        {
            // Positions are scaled here; callers pass the midpoints unscaled.
            Microsoft.Xna.Framework.Vector3 point1 = GetVector3(p1) * Scale;
            Microsoft.Xna.Framework.Vector3 point2 = GetVector3(p2) * Scale;
            Microsoft.Xna.Framework.Vector3 point3 = GetVector3(p3) * Scale;
            Microsoft.Xna.Framework.Vector3 point4 = GetVector3(p4) * Scale;

            // Normals are not scaled; only the positions here and, in the caller, the thicknesses
            // are.
            Microsoft.Xna.Framework.Vector3 tPoint1 = GetVector3(n1);
            Microsoft.Xna.Framework.Vector3 tPoint2 = GetVector3(n2);
            Microsoft.Xna.Framework.Vector3 tPoint3 = GetVector3(n3);
            Microsoft.Xna.Framework.Vector3 tPoint4 = GetVector3(n4);

            // Checked in the order 1-2, 2-3, 3-4, 4-1, and only the first match applies. Example:
            // point2 equal to point3 drops point3 and keeps the triangle 1, 2, 4 with its matching
            // normals and thicknesses.
            if ((point1 - point2).Length() < Matematics.Operations.ToleranceNode)
            {
                // point1=point2, add vertex 1,3,4
                if (AddVertex(collections, r, Scale, point1, point3, point4, tPoint1, tPoint3, tPoint4, t1, t3, t4, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                }
            }
            else if ((point2 - point3).Length() < Matematics.Operations.ToleranceNode)
            {
                // point2=point3, add vertex 1,2,4
                if (AddVertex(collections, r, Scale, point1, point2, point4, tPoint1, tPoint2, tPoint4, t1, t2, t4, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                }
            }
            else if ((point3 - point4).Length() < Matematics.Operations.ToleranceNode)
            {
                // point3=point4, add vertex 1,2,3
                if (AddVertex(collections, r, Scale, point1, point2, point3, tPoint1, tPoint2, tPoint3, t1, t2, t3, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                }
            }
            else if ((point4 - point1).Length() < Matematics.Operations.ToleranceNode)
            {
                // point4=point1, add vertex 1,2,3
                if (AddVertex(collections, r, Scale, point1, point2, point3, tPoint1, tPoint2, tPoint3, t1, t2, t3, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                }
            }
            else
            {
                // Reached only when no two consecutive points coincide. The nested tests below
                // also require both diagonals to be longer than ToleranceNode, and a length
                // exactly equal to ToleranceNode passes neither these tests nor the ones above, so
                // it ends at the coincident-points message.
                if ((point1 - point2).Length() > Matematics.Operations.ToleranceNode)
                {
                    if ((point2 - point3).Length() > Matematics.Operations.ToleranceNode)
                    {
                        if ((point3 - point4).Length() > Matematics.Operations.ToleranceNode)
                        {
                            if ((point4 - point1).Length() > Matematics.Operations.ToleranceNode)
                            {
                                if ((point2 - point4).Length() > Matematics.Operations.ToleranceNode)// not diagonal
                                {
                                    if ((point1 - point3).Length() > Matematics.Operations.ToleranceNode)// not diagonal
                                    {
                                        // The tolerance and error values that IsPointInPlane
                                        // returns are used only in the warning text.
                                        float error;
                                        float tolerance;
                                        // check if all points are in the same plane
                                        if (IsPointInPlane(UtilityLibrary.Matematics.Operations.GetPlane(point1, point2, point3), point4, out tolerance, out error))
                                        {
                                            // The side lengths were already checked against
                                            // ToleranceNode above, so a planar quad reaches
                                            // AddQuad here.
                                            float d12 = Microsoft.Xna.Framework.Vector3.Distance(point1, point2);
                                            float d23 = Microsoft.Xna.Framework.Vector3.Distance(point2, point3);
                                            float d34 = Microsoft.Xna.Framework.Vector3.Distance(point3, point4);
                                            float d41 = Microsoft.Xna.Framework.Vector3.Distance(point4, point1);
                                            if (d12 > Matematics.Operations.ToleranceNode && d23 > Matematics.Operations.ToleranceNode && d34 > Matematics.Operations.ToleranceNode && d41 > Matematics.Operations.ToleranceNode)
                                            {
                                                // Thicknesses t1 to t4 arrive already scaled by the
                                                // caller, while the normals keep unit length.
                                                if (AddQuad(collections, r, point1, point2, point3, point4, tPoint1, tPoint2, tPoint3, tPoint4, t1, t2, t3, t4, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                                                {
                                                    countQuad++;
                                                }
                                            }
                                            else
                                            {
                                                if (d12 < Matematics.Operations.ToleranceNode || d23 < Matematics.Operations.ToleranceNode)
                                                {
                                                    if (AddVertex(collections, r, Scale, point1, point3, point4, tPoint1, tPoint3, tPoint4, t1, t3, t4, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                                                    {
                                                        countVertex++;
                                                    }
                                                }
                                                else
                                                {
                                                    if (AddVertex(collections, r, Scale, point1, point2, point3, tPoint1, tPoint2, tPoint3, t1, t2, t3, layer.MaterialKey_PolyFaceMesh, ref FirstNodeKey, ref LastNodeKey))
                                                    {
                                                        countVertex++;
                                                    }
                                                }
                                            }
                                        }
                                        else if (ShowErrMessages)
                                        {
                                            // A non-planar quad logs its four points and is not
                                            // added.
                                            Logger.Log("in ReadInpFile>ReadFromFile: Unable to add a quad because points aren't in same plane", DebugLevel.Error);
                                            Logger.Log("in ReadInpFile>ReadFromFile: Point1 = " + point1.ToString(), DebugLevel.Error);
                                            Logger.Log("in ReadInpFile>ReadFromFile: Point2 = " + point2.ToString(), DebugLevel.Error);
                                            Logger.Log("in ReadInpFile>ReadFromFile: Point3 = " + point3.ToString(), DebugLevel.Error);
                                            Logger.Log("in ReadInpFile>ReadFromFile: Point4 = " + point4.ToString(), DebugLevel.Error);
                                            if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a quad or vertex element because points aren't in same plane: error = " + error.ToString() + " > tollerance plane =" + tolerance.ToString() + " for more info see log files.Do you want to show other error messages?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.No, true))
                                            {
                                                ShowErrMessages = false;
                                            }
                                        }
                                        // Returning here keeps the coincident-points message below
                                        // from following the non-planar one, whether or not a
                                        // message was shown.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                // Shown when one of the nested checks fails, for example when point1 and point3
                // coincide while no two consecutive points do.
                if (ShowErrMessages)
                {
                    Logger.Log("in ReadInpFile>ReadFromFile: Unable to add a quad/vertex element because points are coincidents", DebugLevel.Error);
                    Logger.Log("in ReadInpFile>ReadFromFile: Point1 = " + point1.ToString(), DebugLevel.Error);
                    Logger.Log("in ReadInpFile>ReadFromFile: Point2 = " + point2.ToString(), DebugLevel.Error);
                    Logger.Log("in ReadInpFile>ReadFromFile: Point3 = " + point3.ToString(), DebugLevel.Error);
                    Logger.Log("in ReadInpFile>ReadFromFile: Point4 = " + point4.ToString(), DebugLevel.Error);
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a quad/vertex element because points are coincidents: for more info see log files. Do you want to show other error messages?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new node. When a node with the same coordinates is already present, then it returns the key of that node
        /// </summary>
        private static int AddNode(ModelLibrary.Collections Collections, Microsoft.Xna.Framework.Vector3 p1, ref int FirstNodeKey, ref int LastNodeKey)
        {
            // Get layer
            int topLayerKey = 1;
            // Nodes go on the layer set for LayerSetting.Node when one exists, and on layer key 1
            // otherwise.
            int? tmpLayer = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (tmpLayer.HasValue)
            {
                topLayerKey = tmpLayer.Value;
            }

            // An existing node within DefaultValues.ToleranceNode of p1 is reused, so neighbouring
            // elements that share a corner end up sharing one node key.
            Objects.Node node = null;

            // search node in model
            if (!ModelManagement.GeometryElementsOperations.NodeOperations.CatchNodeNearAPoint(ref Collections, p1, out node, DefaultValues.ToleranceNode))
            {
                // create new node
                node = new Objects.Node("", p1);
                Logger.Log("ReadInpFile>AddNode: node not found in " + p1.ToString(), DebugLevel.Info1);
            }

            // A reused node is already in the collection and keeps its own layer. Only a node
            // created here gets the layer and the geometric flag before insertion.
            if (!Collections.Nodes.Collection.ContainsKey(node.Key))
            {
                node.LayerKey = topLayerKey;
                // SetAsGeometric(true) is applied only to nodes created by this call.
                node.SetAsGeometric(true);
                Collections.Nodes.Insert(node);
            }

            // FirstNodeKey is set once, by the first call that finds it at -1; LastNodeKey always
            // holds the node of the most recent call.
            if (FirstNodeKey == -1)
            {
                FirstNodeKey = node.Key;
            }
            LastNodeKey = node.Key;

            return node.Key;
        }

        /// <summary>
        /// Scales the four points, counts the sides of nonzero length, and passes the quad on only
        /// when at least three sides have length. When all four sides have length the quad must
        /// also be planar, and a non-planar one is dropped without a message. With two or fewer
        /// such sides, the coincident-points warning is logged and shown while ShowErrMessages is
        /// true.
        /// </summary>
        private static void AddGeometrySlab(ModelLibrary.Collections collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, float Scale, Objects.Object.Layer layer, ref int countGeometrySlab, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            Microsoft.Xna.Framework.Vector3 point1 = GetVector3(p1) * Scale;
            Microsoft.Xna.Framework.Vector3 point2 = GetVector3(p2) * Scale;
            Microsoft.Xna.Framework.Vector3 point3 = GetVector3(p3) * Scale;
            Microsoft.Xna.Framework.Vector3 point4 = GetVector3(p4) * Scale;
            float dist12 = Microsoft.Xna.Framework.Vector3.Distance(point1, point2);
            float dist23 = Microsoft.Xna.Framework.Vector3.Distance(point2, point3);
            float dist34 = Microsoft.Xna.Framework.Vector3.Distance(point3, point4);
            float dist41 = Microsoft.Xna.Framework.Vector3.Distance(point4, point1);
            int i = 0;
            // This is an exact comparison with 0: points closer than ToleranceNode still count as
            // distinct here. Example: if point3 equals point4 exactly, i is 3 and the quad is
            // still passed on.
            i += dist12 > 0 ? 1 : 0;
            i += dist23 > 0 ? 1 : 0;
            i += dist34 > 0 ? 1 : 0;
            i += dist41 > 0 ? 1 : 0;
            if (i > 2)
            {
                if (i == 4 && !IsPointInPlane(UtilityLibrary.Matematics.Operations.GetPlane(point1, point2, point3), point4, -1)) { return; } // non-planar quadrilateral not supported
                // The slab is handed the layer's line material key.
                if (AddGeometrySlab(collections, r, point1, point2, point3, point4, layer.MaterialKey_Line, ref FirstNodeKey, ref LastNodeKey))
                {
                    countGeometrySlab++;
                }
            }
            else if (ShowErrMessages)
            {
                Logger.Log("in ReadInpFile>ReadFromFile: Unable to add a SurfaceRestraint because points are coincidents", DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point1 = " + point1.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point2 = " + point2.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point3 = " + point3.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point4 = " + point4.ToString(), DebugLevel.Error);
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a GeometrySlab because 2 or more points are coincidents. For further info see log files. Do you want to show other error messages?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.No, true))
                {
                    ShowErrMessages = false;
                }
            }
        }

        /// <summary>
        /// Adds a new GeometrySlab in Collections, which is defined by p1, p2, p3, p4 in global coordinates
        /// </summary>
        /// <returns>
        ///		true if operation completes successfully, otherwise false
        /// </returns>
        internal static bool AddGeometrySlab(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            // Each internal Add method starts with the same checks, in this order: the element
            // cap, then sides shorter than ToleranceNode.
            if (_countElements > _maxNumForImports)
            {
                return false; // empty max number of elements are imported, exit
            }
            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p3 - p4).Length() < ToleranceNode || (p4 - p1).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            // Points are moved into global coordinates here without scaling, because the wrapper
            // has already scaled them.
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            // When Ordering.Import is false and TrySetPlane succeeds, a corner farther than _toll
            // from the reference plane lowers the cap to DefaultValues.MaxNumOfElementsFromDXF and
            // flags out-of-plane elements. The element is then refused if the count already
            // exceeds the new cap; otherwise it is still added.
            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                    ||
                    !IsPointInPlane(_plane, p4, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            // The slab is placed on the layer configured for LayerSetting.Slab, not on the
            // instance layer.
            int GeometrySlabTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Slab).Value;

            Objects.GeometrySlab GeometrySlab = new Objects.GeometrySlab();
            // Corners become model nodes before the overlap test, so nodes created here stay in
            // the model even if the slab is rejected below.
            GeometrySlab.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            GeometrySlab.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            GeometrySlab.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            GeometrySlab.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // x runs along side 1-2, z is normal to the triangle 1-2-3, and y is rebuilt as z
            // cross x, giving a right-handed orthonormal frame at p1. Example: p1 = (0,0,0), p2 =
            // (2,0,0), p3 = (2,1,0) give x = (1,0,0), z = (0,0,1) and y = (0,1,0).
            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();
            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();
            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();
            GeometrySlab.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);

            GeometrySlab.LayerKey = GeometrySlabTopLayerKey;

            bool check = true;
            Objects.Node node;
            List<Microsoft.Xna.Framework.Vector3> GeometrySlabPoints = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> _GeometrySlabPoints = new List<Microsoft.Xna.Framework.Vector3>();

            // Corner positions are read back from the stored nodes, so a reused node contributes
            // its own coordinates to the overlap test rather than p1 to p4.
            for (int i = 0; i < 4; i++)
            {
                Collections.Nodes.Collection.TryGetValue(GeometrySlab.NodeKeys[i], out node);
                Microsoft.Xna.Framework.Vector3 point = node.GetAs<Objects.Node>().Point;
                _GeometrySlabPoints.Add(point);
            }
            // Each existing slab is compared with the new one. A nonzero status together with
            // three or more intersection points counts as overlap, and the new slab is not added.
            foreach (Objects.GeometrySlab GeometrySlabL in Collections.GeometrySlabs.Collection.Values)
            {
                GeometrySlabPoints.Clear();
                for (int i = 0; i < 4; i++)
                {
                    Collections.Nodes.Collection.TryGetValue(GeometrySlabL.NodeKeys[i], out node);
                    Microsoft.Xna.Framework.Vector3 point = node.GetAs<Objects.Node>().Point;
                    GeometrySlabPoints.Add(point);
                }

                List<Microsoft.Xna.Framework.Vector3> intersectionPoints;
                // The existing slab's points are passed first and the new slab's second.
                int status = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out intersectionPoints, GeometrySlabPoints, _GeometrySlabPoints);
                if (status != 0)
                {
                    int validIntersection = intersectionPoints.Count(p => p != null);
                    if (validIntersection >= 3)
                    {
                        check = false;
                        break;
                    }
                }
            }

            // Try to add GeometrySlab in collection
            if (check && !ModelManagement.GeometryElementsOperations.GeometrySlabOperations.AddInCollection(ref Collections, GeometrySlab))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as the fibre wrapper: the scaled quad must have all four sides and both
        /// diagonals longer than ToleranceNode, and a planar quad is then added with the layer's
        /// line material key. A non-planar quad returns without a message, while short sides or
        /// diagonals give the coincident-points warning.
        /// </summary>
        private static void AddSurfaceRestraint(ModelLibrary.Collections collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, float Scale, Objects.Object.Layer layer, ref int countSurfaceRestraint, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            Microsoft.Xna.Framework.Vector3 point1 = GetVector3(p1) * Scale;
            Microsoft.Xna.Framework.Vector3 point2 = GetVector3(p2) * Scale;
            Microsoft.Xna.Framework.Vector3 point3 = GetVector3(p3) * Scale;
            Microsoft.Xna.Framework.Vector3 point4 = GetVector3(p4) * Scale;
            float dist12 = Microsoft.Xna.Framework.Vector3.Distance(point1, point2);
            float dist23 = Microsoft.Xna.Framework.Vector3.Distance(point2, point3);
            float dist34 = Microsoft.Xna.Framework.Vector3.Distance(point3, point4);
            float dist41 = Microsoft.Xna.Framework.Vector3.Distance(point4, point1);
            if (dist12 > Matematics.Operations.ToleranceNode && dist23 > Matematics.Operations.ToleranceNode && dist34 > Matematics.Operations.ToleranceNode && dist41 > Matematics.Operations.ToleranceNode)
            {
                if ((point2 - point4).Length() > Matematics.Operations.ToleranceNode)// not diagonal
                {
                    if ((point1 - point3).Length() > Matematics.Operations.ToleranceNode)// not diagonal
                    {
                        if (IsPointInPlane(UtilityLibrary.Matematics.Operations.GetPlane(point1, point2, point3), point4, -1f) && dist12 > Matematics.Operations.ToleranceNode && dist23 > Matematics.Operations.ToleranceNode && dist34 > Matematics.Operations.ToleranceNode && dist41 > Matematics.Operations.ToleranceNode)
                        {
                            if (AddSurfaceRestraint(collections, r, point1, point2, point3, point4, layer.MaterialKey_Line, ref FirstNodeKey, ref LastNodeKey))
                            {
                                countSurfaceRestraint++;
                            }
                        }
                        // Returning right after the planarity test limits the warning below to
                        // cases where points coincide.
                        return;
                    }
                }
            }
            if (ShowErrMessages)
            {
                Logger.Log("in ReadInpFile>ReadFromFile: Unable to add a SurfaceRestraint because points are coincidents", DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point1 = " + point1.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point2 = " + point2.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point3 = " + point3.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point4 = " + point4.ToString(), DebugLevel.Error);
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a SurfaceRestraint because points are coincidents. For further info see log files. Do you want to show other error messages?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.No, true))
                {
                    ShowErrMessages = false;
                }
            }
        }

        /// <summary>
        /// Adds a new SurfaceRestraint in Collections, which is defined by p1, p2, p3, p4 in global coordinates
        /// </summary>
        /// <returns>
        ///		true if operation completes successfully, otherwise false
        /// </returns>
        internal static bool AddSurfaceRestraint(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            // Follows the steps of the internal AddGeometrySlab, with the layer taken from
            // LayerSetting.Fiber, MaterialKey stored on the restraint, and no parent element.
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p3 - p4).Length() < ToleranceNode || (p4 - p1).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                    ||
                    !IsPointInPlane(_plane, p4, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int SurfaceRestraintTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Fiber).Value;

            Objects.SurfaceRestraint SurfaceRestraint = new Objects.SurfaceRestraint();
            SurfaceRestraint.NodeKeys = new int[4];
            SurfaceRestraint.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            SurfaceRestraint.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            SurfaceRestraint.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            SurfaceRestraint.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            SurfaceRestraint.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);

            // ParentKey 0 and ElementTypeEnum.None leave the restraint attached to no element.
            SurfaceRestraint.ParentKey = 0;
            SurfaceRestraint.ParentType = ElementTypeEnum.None;
            SurfaceRestraint.MaterialKey = MaterialKey;
            SurfaceRestraint.LayerKey = SurfaceRestraintTopLayerKey;

            bool check = true;
            Objects.Node node;
            List<Microsoft.Xna.Framework.Vector3> SurfaceRestraintPoints = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> _SurfaceRestraintPoints = new List<Microsoft.Xna.Framework.Vector3>();

            for (int i = 0; i < 4; i++)
            {
                Collections.Nodes.Collection.TryGetValue(SurfaceRestraint.NodeKeys[i], out node);
                Microsoft.Xna.Framework.Vector3 point = node.GetAs<Objects.Node>().Point;
                _SurfaceRestraintPoints.Add(point);
            }
            // Overlap is tested only against existing surface restraints, not against other
            // element kinds.
            foreach (Objects.SurfaceRestraint fiberL in Collections.SurfaceRestraints.Collection.Values)
            {
                SurfaceRestraintPoints.Clear();
                for (int i = 0; i < 4; i++)
                {
                    Collections.Nodes.Collection.TryGetValue(fiberL.NodeKeys[i], out node);
                    Microsoft.Xna.Framework.Vector3 point = node.GetAs<Objects.Node>().Point;
                    SurfaceRestraintPoints.Add(point);
                }

                List<Microsoft.Xna.Framework.Vector3> intersectionPoints;
                int status = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out intersectionPoints, SurfaceRestraintPoints, _SurfaceRestraintPoints);
                if (status != 0)
                {
                    int validIntersection = intersectionPoints.Count(p => p != null);
                    if (validIntersection >= 3)
                    {
                        check = false;
                        break;
                    }
                }
            }

            // Try to add SurfaceRestraint in collection
            if (check && !ModelManagement.GeometryElementsOperations.SurfaceRestraintOperations.AddInCollection(ref Collections, SurfaceRestraint))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Works like the surface-restraint wrapper but passes the layer's 3D-face material key,
        /// which the internal AddFiber accepts only when it refers to a FiberMaterial.
        /// </summary>
        private static void AddFiber(ModelLibrary.Collections collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, float Scale, Objects.Object.Layer layer, ref int countFiber, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            Microsoft.Xna.Framework.Vector3 point1 = GetVector3(p1) * Scale;
            Microsoft.Xna.Framework.Vector3 point2 = GetVector3(p2) * Scale;
            Microsoft.Xna.Framework.Vector3 point3 = GetVector3(p3) * Scale;
            Microsoft.Xna.Framework.Vector3 point4 = GetVector3(p4) * Scale;
            float dist12 = Microsoft.Xna.Framework.Vector3.Distance(point1, point2);
            float dist23 = Microsoft.Xna.Framework.Vector3.Distance(point2, point3);
            float dist34 = Microsoft.Xna.Framework.Vector3.Distance(point3, point4);
            float dist41 = Microsoft.Xna.Framework.Vector3.Distance(point4, point1);
            if (dist12 > Matematics.Operations.ToleranceNode && dist23 > Matematics.Operations.ToleranceNode && dist34 > Matematics.Operations.ToleranceNode && dist41 > Matematics.Operations.ToleranceNode)
            {
                if ((point2 - point4).Length() > Matematics.Operations.ToleranceNode)// not diagonal
                {
                    if ((point1 - point3).Length() > Matematics.Operations.ToleranceNode)// not diagonal
                    {
                        if (IsPointInPlane(UtilityLibrary.Matematics.Operations.GetPlane(point1, point2, point3), point4, -1f) && dist12 > Matematics.Operations.ToleranceNode && dist23 > Matematics.Operations.ToleranceNode && dist34 > Matematics.Operations.ToleranceNode && dist41 > Matematics.Operations.ToleranceNode)
                        {
                            if (AddFiber(collections, r, point1, point2, point3, point4, layer.MaterialKey_3DFace, ref FirstNodeKey, ref LastNodeKey))
                            {
                                countFiber++;
                            }
                        }
                        return;
                    }
                }
            }
            if (ShowErrMessages)
            {
                Logger.Log("in ReadInpFile>ReadFromFile: Unable to add a fiber because points are coincidents", DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point1 = " + point1.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point2 = " + point2.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point3 = " + point3.ToString(), DebugLevel.Error);
                Logger.Log("in ReadInpFile>ReadFromFile: Point4 = " + point4.ToString(), DebugLevel.Error);
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a fiber because points are coincidents. For further info see log files. Do you want to show other error messages?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.No, true))
                {
                    ShowErrMessages = false;
                }
            }
        }

        /// <summary>
        /// Adds a new Fiber in Collections, which is defined by p1, p2, p3, p4 in global coordinates
        /// </summary>
        /// <returns>
        ///		true if operation completes successfully, otherwise false
        /// </returns>
        internal static bool AddFiber(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p3 - p4).Length() < ToleranceNode || (p4 - p1).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            // The template must be a FiberMaterial. Any other template type makes the cast null,
            // and the fibre is refused before any node is created.
            Objects.Material.FiberMaterial fiberMat = Collections.Templates[MaterialKey] as FiberMaterial;

            if (null == fiberMat)
            {
                return false; // Error: the material selected is not a fiber material
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                    ||
                    !IsPointInPlane(_plane, p4, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            // Fibres share the LayerSetting.Fiber layer with surface restraints.
            int FiberTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Fiber).Value;

            Objects.Fiber Fiber = new Objects.Fiber();
            Fiber.NodeKeys = new int[4];
            Fiber.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Fiber.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            Fiber.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            Fiber.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();
            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();
            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            Fiber.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);

            Fiber.ParentKey = 0;
            Fiber.ParentTypeElement = ElementTypeEnum.None;
            Fiber.MaterialKey = MaterialKey;
            // The thickness comes from the fibre material, not from the geometry.
            Fiber.Thickness = fiberMat.Thickness;
            Fiber.LayerKey = FiberTopLayerKey;

            bool check = true;
            Objects.Node node;
            List<Microsoft.Xna.Framework.Vector3> FiberPoints = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> _FiberPoints = new List<Microsoft.Xna.Framework.Vector3>();

            for (int i = 0; i < 4; i++)
            {
                Collections.Nodes.Collection.TryGetValue(Fiber.NodeKeys[i], out node);
                Microsoft.Xna.Framework.Vector3 point = node.Point;
                _FiberPoints.Add(point);
            }
            foreach (Objects.Fiber fiberL in Collections.Fibers.Collection.Values)
            {
                FiberPoints.Clear();
                for (int i = 0; i < 4; i++)
                {
                    Collections.Nodes.Collection.TryGetValue(fiberL.NodeKeys[i], out node);
                    Microsoft.Xna.Framework.Vector3 point = node.Point;
                    FiberPoints.Add(point);
                }

                List<Microsoft.Xna.Framework.Vector3> intersectionPoints;
                int status = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out intersectionPoints, FiberPoints, _FiberPoints);

                if (status != 0)
                {
                    int validIntersection = intersectionPoints.Count(p => p != null);
                    if (validIntersection >= 3)
                    {
                        check = false;
                        break;
                    }
                }
            }

            // Try to add Fiber in collection
            if (check && !Fiber.AddInCollection())
            {
                // A false return from Fiber.AddInCollection counts as success, as with the
                // collection operations of the other elements.
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a panel of uniform Thickness from four points after the same cap, coincidence and
        /// plane checks as the other internal Add methods. The points are moved to global
        /// coordinates but not scaled, and the panel goes on the LayerSetting.Panel layer.
        /// </summary>
        internal static bool AddGeometryPanelConstantThickness(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, float Thickness, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p3 - p4).Length() < ToleranceNode || (p4 - p1).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                    ||
                    !IsPointInPlane(_plane, p4, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int GeometryPanelTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Objects.GeometryPanel GeometryPanel = new Objects.GeometryPanel();
            GeometryPanel.NodeKeys = new int[4];
            GeometryPanel.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            GeometryPanel.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            GeometryPanel.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            GeometryPanel.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            GeometryPanel.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            // The alignment frame is set equal to the element frame.
            GeometryPanel.ReferenceSystemAlignment.Set(axisx, axisy, axisz, axisOrigin);
            // A constant thickness law with equal top and base thickness.
            GeometryPanel.ThicknessLaw = ThicknessLawEnum.Constant;
            GeometryPanel.ThicknessTop = Thickness;
            GeometryPanel.Thickness = Thickness;
            GeometryPanel.MaterialKey = MaterialKey;
            GeometryPanel.LayerKey = GeometryPanelTopLayerKey;

            // Both stored normals equal the element's z axis, the normal of the plane through p1,
            // p2 and p3.
            GeometryPanel.Normals[0] = axisz;
            GeometryPanel.Normals[1] = axisz;

            bool check = true;
            Objects.Node node;
            List<Microsoft.Xna.Framework.Vector3> points = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> _points = new List<Microsoft.Xna.Framework.Vector3>();

            for (int i = 0; i < 4; i++)
            {
                Collections.Nodes.Collection.TryGetValue(GeometryPanel.NodeKeys[i], out node);
                Microsoft.Xna.Framework.Vector3 point = node.Point;
                _points.Add(point);
            }
            foreach (Objects.GeometryPanel GeometryPanelL in Collections.GeometryPanels.Collection.Values)
            {
                points.Clear();
                for (int i = 0; i < 4; i++)
                {
                    Collections.Nodes.Collection.TryGetValue(GeometryPanelL.NodeKeys[i], out node);
                    Microsoft.Xna.Framework.Vector3 point = node.Point;
                    points.Add(point);
                }

                List<Microsoft.Xna.Framework.Vector3> intersectionPoints;
                int status = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out intersectionPoints, points, _points);

                if (status != 0)
                {
                    int validIntersection = intersectionPoints.Count(p => p != null);
                    if (validIntersection >= 3)
                    {
                        check = false;
                        break;
                    }
                }
            }

            // Try to add GeometryPanel in collection
            if (check && !ModelManagement.GeometryElementsOperations.GeometryPanelOperations.AddInCollection(ref Collections, GeometryPanel, false))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a quad through HiStrA.Plugins.Manager.Quad with one Thickness at all four nodes
        /// and every node normal equal to the element's z axis, after the shared cap, coincidence
        /// and plane checks. It goes on the LayerSetting.Panel layer.
        /// </summary>
        internal static bool AddQuad(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, float Thickness, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p3 - p4).Length() < ToleranceNode || (p4 - p1).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                    ||
                    !IsPointInPlane(_plane, p4, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int QuadTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Objects.Quad Quad = HiStrA.Plugins.Manager.Quad();
            Quad.NodeKeys = new int[4];
            Quad.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Quad.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            Quad.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            Quad.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            Quad.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            // The single thickness is repeated for the four nodes.
            Quad.Thickness = new float[4] { Thickness, Thickness, Thickness, Thickness };
            Quad.Normal = new Microsoft.Xna.Framework.Vector3[4] { axisz, axisz, axisz, axisz }; // set vertical axisz for normal export
            Quad.SetNormalUser();
            Quad.ParentKey = 0;
            Quad.ParentTypeElement = ElementTypeEnum.None;
            Quad.MaterialKey = MaterialKey;
            Quad.LayerKey = QuadTopLayerKey;

            bool check = true;
            Objects.Node node;
            List<Microsoft.Xna.Framework.Vector3> points = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> _points = new List<Microsoft.Xna.Framework.Vector3>();

            for (int i = 0; i < 4; i++)
            {
                Collections.Nodes.Collection.TryGetValue(Quad.NodeKeys[i], out node);
                Microsoft.Xna.Framework.Vector3 point = node.Point;
                _points.Add(point);
            }
            foreach (Objects.Quad quadL in Collections.Quads.Collection.Values)
            {
                points.Clear();
                for (int i = 0; i < 4; i++)
                {
                    Collections.Nodes.Collection.TryGetValue(quadL.NodeKeys[i], out node);
                    Microsoft.Xna.Framework.Vector3 point = node.Point;
                    points.Add(point);
                }

                List<Microsoft.Xna.Framework.Vector3> intersectionPoints;
                int status = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out intersectionPoints, points, _points);

                // A new quad that overlaps an existing one, by the same three-point rule as the
                // other elements, is not added.
                if (status != 0 && intersectionPoints.Count(p => p != null) >= 3)
                {
                    check = false;
                    break;
                }
            }

            // Try to add Quad in collection
            if (check && !Quad.AddInCollection(false))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The variant called by AddQuadOrVertex, which gives each node its own thickness and
        /// normal; the checks, local axes and overlap test match the uniform-thickness version.
        /// </summary>
        internal static bool AddQuad(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 p4, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, Microsoft.Xna.Framework.Vector3 n3, Microsoft.Xna.Framework.Vector3 n4, float Thickness1, float Thickness2, float Thickness3, float Thickness4, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p3 - p4).Length() < ToleranceNode || (p4 - p1).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                    ||
                    !IsPointInPlane(_plane, p4, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int QuadTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Objects.Quad Quad = HiStrA.Plugins.Manager.Quad();
            Quad.NodeKeys = new int[4];
            Quad.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Quad.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            Quad.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            Quad.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            Quad.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            Quad.Thickness = new float[4] { Thickness1, Thickness2, Thickness3, Thickness4 };

            // The four normals are flipped together when n1 points against the element's z axis,
            // so they end up on the same side as the normal of p1, p2 and p3. Example: z = (0,1,0)
            // and n1 = (0,-1,0) give coeff -1 and stored normals (0,1,0).
            float coeff = 1;
            if (Microsoft.Xna.Framework.Vector3.Dot(axisz, n1) < 0)
                coeff = -1;
            Quad.Normal = new Microsoft.Xna.Framework.Vector3[4] { coeff * n1, coeff * n2, coeff * n3, coeff * n4 };

            Quad.SetNormalUser();
            Quad.ParentKey = 0;
            Quad.ParentTypeElement = ElementTypeEnum.None;
            Quad.MaterialKey = MaterialKey;
            Quad.LayerKey = QuadTopLayerKey;

            bool check = true;
            List<Microsoft.Xna.Framework.Vector3> points = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> _points = new List<Microsoft.Xna.Framework.Vector3>();

            for (int i = 0; i < 4; i++)
            {
                _points.Add(Collections.Nodes[Quad.NodeKeys[i]].Point);
            }
            foreach (Objects.Quad quadL in Collections.Quads.Collection.Values)
            {
                points.Clear();
                for (int i = 0; i < 4; i++)
                {
                    points.Add(Collections.Nodes[quadL.NodeKeys[i]].Point);
                }

                List<Microsoft.Xna.Framework.Vector3> intersectionPoints;
                int status = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out intersectionPoints, points, _points);

                if (status != 0 && intersectionPoints.Count(p => p != null) >= 3)
                {
                    check = false;
                    break;
                }
            }

            // Try to add Quad in collection
            if (check && !Quad.AddInCollection(false))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a triangle with one thickness and every normal set to its z axis. _v is assigned as
        /// soon as the vertex object exists, so a non-null _v does not mean it was added; the
        /// return value tells that. Scale is not applied in this method.
        /// </summary>
        private static bool AddVertex(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, float Scale, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, float Thickness, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey, out Objects.Vertex _v)
        {
            _v = null;
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p1 - p3).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            // The coincidence test above compares all three pairs, since a triangle has no
            // diagonal. After it, the points are moved into global coordinates.
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int VertexTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Objects.Vertex Vertex = new Objects.Vertex();
            _v = Vertex;
            Vertex.NodeKeys = new int[3];
            Vertex.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Vertex.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            Vertex.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            Vertex.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            // The single thickness is repeated for the three nodes.
            Vertex.Thickness = new float[3] { Thickness, Thickness, Thickness };
            Vertex.Normal = new Microsoft.Xna.Framework.Vector3[3] { axisz, axisz, axisz }; // set vertical axisz for normal export
            Vertex.SetNormalUser();
            Vertex.ParentKey = 0;
            Vertex.ParentTypeElement = ElementTypeEnum.None;
            Vertex.MaterialKey = MaterialKey;
            Vertex.LayerKey = VertexTopLayerKey;

            // A false return from VertexOperations.AddInCollection counts as success.
            if (!VertexOperations.AddInCollection(ref Collections, Vertex, true))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The triangle counterpart of the per-node AddQuad, with thicknesses and normals given per
        /// node. Scale is not applied, because the callers in this class pass points that are
        /// already scaled.
        /// </summary>
        private static bool AddVertex(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, float Scale, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, Microsoft.Xna.Framework.Vector3 p3, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, Microsoft.Xna.Framework.Vector3 n3, float Thickness1, float Thickness2, float Thickness3, int MaterialKey, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false;//empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode || (p1 - p3).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                    ||
                    !IsPointInPlane(_plane, p3, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int VertexTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Objects.Vertex Vertex = new Objects.Vertex();
            Vertex.NodeKeys = new int[3];
            Vertex.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Vertex.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            Vertex.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            Microsoft.Xna.Framework.Vector3 axisy = p3 - p1;
            axisx.Normalize();
            axisy.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            Vertex.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            Vertex.Thickness = new float[3] { Thickness1, Thickness2, Thickness3 };

            // As in AddQuad, all three normals are flipped together when n1 points against the z
            // axis of p1, p2 and p3.
            float coeff = 1;
            if (Microsoft.Xna.Framework.Vector3.Dot(axisz, n1) < 0)
                coeff = -1;

            Vertex.Normal = new Microsoft.Xna.Framework.Vector3[3] { coeff * n1, coeff * n2, coeff * n3 };
            Vertex.SetNormalUser();
            Vertex.ParentKey = 0;
            Vertex.ParentTypeElement = ElementTypeEnum.None;
            Vertex.MaterialKey = MaterialKey;
            Vertex.LayerKey = VertexTopLayerKey;

            if (!VertexOperations.AddInCollection(ref Collections, Vertex, true))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Makes sure _plane holds a reference plane and reports whether one is available. Once
        /// set, the plane is kept. Otherwise it is built from the first three nodes of the first
        /// quad when the model has more than one quad, and then replaced by the plane of the first
        /// vertex when it has more than one vertex. With at most one quad and at most one vertex it
        /// returns false and _plane stays zero.
        /// </summary>
        private static bool TrySetPlane(ModelLibrary.Collections Collections)
        {
            bool ret = _plane != Microsoft.Xna.Framework.Vector4.Zero;
            if (!ret)
            {
                if (Collections.Quads.Count > 1)
                {
                    // Collection.First() takes the first entry in the collection's enumeration
                    // order. The plane passes through that quad's first three nodes only.
                    Objects.Quad quad = Collections.Quads.Collection.First().Value.GetAs<Objects.Quad>();
                    _plane =
                    UtilityLibrary.Matematics.Operations.GetPlane
                    (
                        Collections.Nodes.Get(quad.NodeKey1).GetAs<Objects.Node>().Point,
                        Collections.Nodes.Get(quad.NodeKey2).GetAs<Objects.Node>().Point,
                        Collections.Nodes.Get(quad.NodeKey3).GetAs<Objects.Node>().Point
                    );
                    ret = true;
                }
                // Checked after the quads, so when both kinds number more than one, the vertex
                // plane wins.
                if (Collections.Vertices.Count > 1)
                {
                    Objects.Vertex vertex = Collections.Vertices.Collection.First().Value.GetAs<Objects.Vertex>();
                    _plane =
                    UtilityLibrary.Matematics.Operations.GetPlane
                    (
                        Collections.Nodes.Get(vertex.NodeKey1).GetAs<Objects.Node>().Point,
                        Collections.Nodes.Get(vertex.NodeKey2).GetAs<Objects.Node>().Point,
                        Collections.Nodes.Get(vertex.NodeKey3).GetAs<Objects.Node>().Point
                    );
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reports whether any existing quad, vertex, truss or frame has a node farther than _toll
        /// from a plane taken as in TrySetPlane. It returns false whenever the model has at most
        /// one quad and at most one vertex, whatever the other elements look like.
        /// </summary>
        private static bool CheckOutOfPlane(ModelLibrary.Collections Collections)
        {
            bool ret = false;
            // This local variable hides the static _plane, so the check leaves the shared plane
            // unchanged.
            Microsoft.Xna.Framework.Vector4 _plane = Microsoft.Xna.Framework.Vector4.Zero;
            if (Collections.Quads.Count > 1)
            {
                Objects.Quad quad = Collections.Quads.Collection.First().Value.GetAs<Objects.Quad>();
                _plane =
                UtilityLibrary.Matematics.Operations.GetPlane
                (
                    Collections.Nodes.Get(quad.NodeKey1).GetAs<Objects.Node>().Point,
                    Collections.Nodes.Get(quad.NodeKey2).GetAs<Objects.Node>().Point,
                    Collections.Nodes.Get(quad.NodeKey3).GetAs<Objects.Node>().Point
                );
                ret = true;
            }
            if (Collections.Vertices.Count > 1)
            {
                Objects.Vertex vertex = Collections.Vertices.Collection.First().Value.GetAs<Objects.Vertex>();
                _plane =
                UtilityLibrary.Matematics.Operations.GetPlane
                (
                    Collections.Nodes.Get(vertex.NodeKey1).GetAs<Objects.Node>().Point,
                    Collections.Nodes.Get(vertex.NodeKey2).GetAs<Objects.Node>().Point,
                    Collections.Nodes.Get(vertex.NodeKey3).GetAs<Objects.Node>().Point
                );
                ret = true;
            }
            // ret is reused and now records whether an element off the plane has been found; the
            // loops run to the end even after one is found.
            if (ret)
            {
                ret = false;
                Microsoft.Xna.Framework.Vector3 point1;
                Microsoft.Xna.Framework.Vector3 point2;
                Microsoft.Xna.Framework.Vector3 point3;
                Microsoft.Xna.Framework.Vector3 point4;
                foreach (Objects.Quad quad in Collections.Quads.Collection.Values)
                {
                    point1 = Collections.Nodes.Get(quad.NodeKey1).GetAs<Objects.Node>().Point;
                    point2 = Collections.Nodes.Get(quad.NodeKey2).GetAs<Objects.Node>().Point;
                    point3 = Collections.Nodes.Get(quad.NodeKey3).GetAs<Objects.Node>().Point;
                    point4 = Collections.Nodes.Get(quad.NodeKey4).GetAs<Objects.Node>().Point;
                    if
                    (
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point1, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point2, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point3, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point4, _toll)
                    )
                    {
                        ret = true;
                    }
                }
                foreach(Objects.Vertex vertex in Collections.Vertices.Collection.Values)
                {
                    point1 = Collections.Nodes.Get(vertex.NodeKey1).GetAs<Objects.Node>().Point;
                    point2 = Collections.Nodes.Get(vertex.NodeKey2).GetAs<Objects.Node>().Point;
                    point3 = Collections.Nodes.Get(vertex.NodeKey3).GetAs<Objects.Node>().Point;
                    if
                    (
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point1, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point2, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point3, _toll)
                    )
                    {
                        ret = true;
                    }
                }
                // Trusses and frames are only tested against the plane; they never define it.
                foreach (Objects.Truss truss in Collections.Truss.Collection.Values)
                {
                    point1 = Collections.Nodes.Get(truss.NodeKey1).GetAs<Objects.Node>().Point;
                    point2 = Collections.Nodes.Get(truss.NodeKey2).GetAs<Objects.Node>().Point;
                    if
                    (
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point1, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point2, _toll)
                    )
                    {
                        ret = true;
                    }
                }
                foreach (Objects.Frame frame in Collections.Frames.Collection.Values)
                {
                    point1 = Collections.Nodes.Get(frame.NodeKey1).GetAs<Objects.Node>().Point;
                    point2 = Collections.Nodes.Get(frame.NodeKey2).GetAs<Objects.Node>().Point;
                    if
                    (
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point1, _toll)
                        ||
                        !UtilityLibrary.Matematics.Operations.IsPointInPlane(_plane, point2, _toll)
                    )
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds a line restraint between two points. Unlike the quad methods, it scales the points
        /// itself after moving them to global coordinates. The section comes from Thickness: B
        /// equals Thickness and H a quarter of it, so 0.4 gives B = 0.4 and H = 0.1.
        /// </summary>
        private static bool AddLineRestraint(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, float Scale, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, int MaterialKey, float Thickness, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            // Scaling after the transform multiplies the global position, so with Scale 2 a point
            // mapped to (1,0,0) ends at (2,0,0).
            p1 = r.GetVector3InGlobalReferenceSystem(p1) * Scale;
            p2 = r.GetVector3InGlobalReferenceSystem(p2) * Scale;

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int RestraintTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Restraint).Value;

            GeometryLineRestraint GeometryLineRestraint = new GeometryLineRestraint();
            GeometryLineRestraint.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            GeometryLineRestraint.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            axisx.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz, axisy;
            // set vertical plane z axis;
            axisz = -Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitZ, axisx);
            // For a horizontal line along X, UnitZ × x is (0,1,0), so z becomes (0,-1,0) and y = z
            // × x becomes (0,0,1), pointing up. A line parallel to Z gives a vanishing cross
            // product and falls back to z = UnitY.
            if (axisz.Length() < DefaultValues.MesherAngularToll)
                axisz = Microsoft.Xna.Framework.Vector3.UnitY; // x is UnitZ as well, take y vertical

            axisy = Microsoft.Xna.Framework.Vector3.Cross(axisz, axisx);
            axisy.Normalize();

            GeometryLineRestraint.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            GeometryLineRestraint.SetNormal(0, axisz);
            GeometryLineRestraint.SetNormal(1, axisz);
            // H and B both follow from the single Thickness argument.
            GeometryLineRestraint.H = Thickness / 4;
            GeometryLineRestraint.B = Thickness;
            GeometryLineRestraint.K = new double[6] { -1, -1, -1, -1, -1, -1 };

            GeometryLineRestraint.ParentKey = 0;
            GeometryLineRestraint.ParentType = ElementTypeEnum.None;

            GeometryLineRestraint.LayerKey = RestraintTopLayerKey;

            // Try to add GeometryLineRestraint in collection
            if (!GeometryLineRestraintOperations.AddInCollection(ref Collections, GeometryLineRestraint))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a truss between two points when its material belongs to the steel purpose group;
        /// the points are moved to global coordinates and scaled here, and the truss goes on the
        /// LayerSetting.Truss layer.
        /// </summary>
        private static bool AddTruss(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, float Scale, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, int MaterialKey, float Area, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            // The template is cast to MaterialBase to read its purpose type, which is then
            // compared with PurposeTypeEnum.SteelMaterial through the truss-specific group check.
            if (!UtilityLibrary.Tipi.PurposeTypeManager.SamePurposeTypeGroupForPropertyControlTruss((Collections.Templates[MaterialKey] as Objects.Material.MaterialBase).GetPurposeType(), PurposeTypeEnum.SteelMaterial))
            {
                return false;
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1) * Scale;
            p2 = r.GetVector3InGlobalReferenceSystem(p2) * Scale;

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int TrussTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Truss).Value;

            Objects.Truss Truss = new Objects.Truss();
            Truss.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Truss.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            axisx.Normalize();

            Microsoft.Xna.Framework.Vector3 axisz, axisy;
            // set horizontal y axis;
            axisy = Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitZ, axisx);
            // y = UnitZ × x is horizontal: for x = (1,0,0) it is (0,1,0), and z = x × y is
            // (0,0,1). A vertical member makes the cross product vanish, and y falls back to
            // UnitY.
            if (axisy.Length() < DefaultValues.MesherAngularToll)
                axisy = Microsoft.Xna.Framework.Vector3.UnitY; // x is UnitZ as well, take UnitY

            axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();

            Truss.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            Truss.ParentKey = 0;
            Truss.ParentTypeElement = ElementTypeEnum.None;
            Truss.MaterialKey = MaterialKey;
            Truss.A = Area; // tube
            Truss.ResistsCompression = ModelDesigner.TrussResistsCompression;

            Truss.LayerKey = TrussTopLayerKey;
            // Try to add Truss in collection
            if (!TrussOperations.AddInCollection(ref Collections, Truss, true))
            {
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a frame between two scaled global points when its material passes the frame-section
        /// purpose check. The section template, the number of sections and the local axes angle are
        /// fixed here, and L is the scaled length.
        /// </summary>
        private static bool AddFrame(ModelLibrary.Collections Collections, Objects.ReferenceSystem r, float Scale, Microsoft.Xna.Framework.Vector3 p1, Microsoft.Xna.Framework.Vector3 p2, int MaterialKey, float Area, ref int FirstNodeKey, ref int LastNodeKey)
        {
            if (_countElements > _maxNumForImports)
                return false; //empty max number of elements are imported, exit

            // Check duplicated points
            if ((p1 - p2).Length() < ToleranceNode)
            {
                return false; // Error: duplicated points
            }

            // Frames use the frame-section group check instead of the truss one.
            if (!UtilityLibrary.Tipi.PurposeTypeManager.SamePurposeTypeGroupForFrameSection((Collections.Templates[MaterialKey] as Objects.Material.MaterialBase).GetPurposeType(), PurposeTypeEnum.SteelMaterial))
            {
                return false;
            }

            p1 = r.GetVector3InGlobalReferenceSystem(p1) * Scale;
            p2 = r.GetVector3InGlobalReferenceSystem(p2) * Scale;

            if (!Ordering.Import && TrySetPlane(Collections))
            {
                if
                (
                    !IsPointInPlane(_plane, p1, _toll)
                    ||
                    !IsPointInPlane(_plane, p2, _toll)
                )
                {
                    _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                    _outOfPlaneElements = true;
                    if (_countElements > _maxNumForImports)
                    {
                        return false; // max number of elements are imported, exit
                    }
                }
            }

            int FrameTopLayerKey = Collections.Layers.getLayerKey(LayerSetting.Frame).Value;

            Objects.Frame Frame = new Objects.Frame();
            Frame.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Frame.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);

            Microsoft.Xna.Framework.Vector3 axisOrigin = p1;
            Microsoft.Xna.Framework.Vector3 axisx = p2 - p1;
            axisx.Normalize();
            Microsoft.Xna.Framework.Vector3 axisz, axisy;
            // set horizontal y axis;
            axisy = Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitZ, axisx);
            // Same horizontal y-axis rule as in AddTruss, with UnitY used for vertical members.
            if (axisy.Length() < DefaultValues.MesherAngularToll)
                // x is UnitZ as well, take UnitY
                axisy = Microsoft.Xna.Framework.Vector3.UnitY;

            axisz = Microsoft.Xna.Framework.Vector3.Cross(axisx, axisy);
            axisz.Normalize();
            Frame.ReferenceSystem.Set(axisx, axisy, axisz, axisOrigin);
            Frame.LocalAxesAngle = 0f;
            Frame.ParentKey = 0;
            Frame.ParentTypeElement = ElementTypeEnum.None;
            // Five sections and the ModelDesigner section template are set on every frame created
            // here.
            Frame.NSections = 5;
            Frame.SectionTemplateKey = ModelDesigner.SectionTemplateKey;
            // L is measured after scaling: points 2 apart in the file with Scale 1000 give L =
            // 2000.
            Frame.L = (p1 - p2).Length();

            Frame.LayerKey = FrameTopLayerKey;
            // A fresh FrameState is attached before the frame is added to the collection.
            Frame.Status = new FrameState(Frame, false);
            // Try to add Frame in collection
            if (!FrameOperations.AddInCollection(Frame))
            {
                // A false return from FrameOperations.AddInCollection counts as success, and only
                // then is the frame counted against the cap.
                _countElements++;
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Masonry import
        #endregion Importazione comandi INP ABAQUS
    }
}
