/*
 * Moves structural model data between the Collections and DXF drawings handled by netDxf. SaveDxf
 * runs SaveDxfThread on a new thread, which colours every template, walks ten element collections
 * and writes faces, lines or meshes on material-named layers, dividing coordinates by the scale.
 * ReadFromFile's thread loads a file and routes each entity, by the settings of the model layer
 * with the same name, to wrappers that scale points and check the shapes. Inner Add methods then
 * transform to global coordinates, check the element cap and, mostly, the reference plane held in
 * static fields, share nodes through AddNode and insert.
 */
using EventLoggerAndDebug;
using ModelLibrary;
using Microsoft.Xna.Framework;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.ComputationalElements;
using Objects.Material;
using Objects.Section;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using netDxf;
using Ent = netDxf.Entities;
using Tables = netDxf.Tables;
using netDxf.Entities;
using netDxf.Header;
using Matematics = UtilityLibrary.Matematics;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector4 = Microsoft.Xna.Framework.Vector4;
using Vertex = Objects.Vertex;
using Solid = Objects.Solid;

namespace ModelManagement
{
    /// <summary>
    /// Everything here is static, so the fields below form one set shared by all export and import
    /// threads started from this class. ReadFromFileThread resets the import fields
    /// (_countElements, _maxNumForImports, _plane, _outOfPlaneElements) at its start, SaveDxfThread
    /// resets only _indexColour, and _oldProgressBarValue carries over from one run to the next.
    /// </summary>
    public static class DxfIO
    {
        /// <summary>
        /// Receives a percentage that SendProgress has already rounded to a whole number; the loops
        /// here keep it between 0 and 100.
        /// </summary>
        public delegate void ProgressAnalysisEventHandler(double val);
        public delegate void EndingEventHandler();
        /// <summary>
        /// Last percentage passed through SendProgress, used to suppress repeated events with the
        /// same value. It persists between runs, so a new run whose first report equals the value
        /// the previous run ended on raises no event for it.
        /// </summary>
        static double _oldProgressBarValue = 0;
        /// <summary>
        /// Counter behind GetIndexColour. SaveDxfThread sets it to 0 before handing out colours, so
        /// the first template of every export gets index 1.
        /// </summary>
        static short _indexColour = 0;
        /// <summary>
        /// Number of elements the inner Add methods created during the current import; each of them
        /// compares it with _maxNumForImports before creating anything and raises it after a
        /// successful insert. LineReference objects made from generic lines are not counted.
        /// </summary>
        static int _countElements;
        /// <summary>
        /// Upper bound, tested as _countElements &gt; _maxNumForImports. It starts each import at
        /// int.MaxValue, may be lowered at the start when the model already holds DXF elements and
        /// is not planar, and is set to DefaultValues.MaxNumOfElementsFromDXF as soon as an
        /// imported point falls outside the reference plane.
        /// </summary>
        static int _maxNumForImports;
        /// <summary>
        /// Reference plane for the out-of-plane test, as returned by Operations.GetPlane. The
        /// all-zero value stands for "not chosen yet"; TrySetPlane fills it from the first quad or
        /// vertex once the model has more than one of them.
        /// </summary>
        static Vector4 _plane;
        /// <summary>
        /// Tolerance passed to every IsPointInPlane call that tests against _plane, and to the scan
        /// in CheckOutOfPlane.
        /// </summary>
        static float _toll = 100f;
        /// <summary>
        /// Set when an imported point lies off _plane; near the end of a completed import it is
        /// overwritten with the result of comparing _countElements to _maxNumForImports.
        /// </summary>
        static bool _outOfPlaneElements = false;

        /// <summary>
        /// Raised from SendProgress, which runs on the worker threads started by SaveDxf and
        /// ReadFromFile, so handlers that touch UI objects must marshal to the UI thread
        /// themselves.
        /// </summary>
        public static event ProgressAnalysisEventHandler ProgressAnalysisEvent;

        /// <summary>
        /// Rounds the value to a whole percent and raises ProgressAnalysisEvent only when the
        /// rounded value differs from the last one. Example: 49.6, 50.2 and 50.4 all round to 50,
        /// so only the first raises an event; 50.6 rounds to 51 and raises another.
        /// </summary>
        static void SendProgress(double val)
        {
            val = Math.Round(val, 0);
            if (val != _oldProgressBarValue)
            {
                if (ProgressAnalysisEvent != null)
                {
                    ProgressAnalysisEvent(val);
                }
            }
            // Stored even when nobody is subscribed, so a subscriber added mid-run hears only of
            // the next change.
            _oldProgressBarValue = val;
        }

        /// <summary>
        /// Raised at the end of SaveDxfThread after the file is saved, and from the finally block
        /// of ReadFromFileThread, so an import raises it even when it failed and was only logged.
        /// An export that throws before the save never reaches it.
        /// </summary>
        public static event EndingEventHandler EndingEvent;

        static void SendEnding()
        {
            if (EndingEvent != null)
            {
                EndingEvent();
            }
        }


        /// <summary>
        /// Returns immediately; the export runs on a new thread and callers learn of its end only
        /// through EndingEvent. The collections are read, and template colours written, on that
        /// thread while the caller keeps running, so they should not be edited until the event
        /// arrives. p is forwarded unchanged and must match what SaveDxfThread unpacks.
        /// </summary>
        public static void SaveDxf(Collections collections, string path, params object[] p)
        {

            var t = new Thread(() =>
            {
                SaveDxfThread(collections, path, p);
            });
            // The apartment state is set before Start because it cannot be changed once the thread
            // is running.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }


        /// <summary>
        /// Writes every element group of the model into one DXF document and saves it to path. p
        /// carries, in this order, the quad output form (SaveQuadDxfEnum), the scale as a float and
        /// the DxfVersion; coordinates are divided by the scale, so with a scale of 1000 a node at
        /// x = 2500 is written at x = 2.5. nodi, PuntiBassi and PuntiAlti are reused by every
        /// iteration, which overwrites the entries it needs.
        /// </summary>
        public static void SaveDxfThread(Collections collections, string path, params object[] p)
        {
            // These are unboxing casts, so each entry must hold exactly the stated type: a boxed
            // double in p[1] throws InvalidCastException instead of converting.
            var _SaveAsEnum = (SaveQuadDxfEnum)p[0];
            var L_EyeToolScale = (float)p[1];
            var Version = (DxfVersion)p[2];
            var dxf = new DxfDocument(Version);
            var nodi = new Node[4];
            var PuntiBassi = new Microsoft.Xna.Framework.Vector3[4];
            var PuntiAlti = new Microsoft.Xna.Framework.Vector3[4];
            // Restarting the colour counter makes colours begin at 1 on every export, independent
            // of earlier runs.
            _indexColour = 0;

            // Each template gets the next colour index in enumeration order, whatever kind of
            // template it is. With 300 templates the 256th receives 1 again and shares its colour
            // with the first.
            foreach (var mat in collections.Templates.Values)
            {
                mat.ColorDXF = GetIndexColour();
            }

            var i = 0.0;
            // Divisor that turns the running index into a percentage. With 250 quads itemsPerPercent is 2.5,
            // so item 125 reports 50. When the count is 0 the loop never runs, so the division by
            // zero is never reached.
            var itemsPerPercent = collections.Quads.Count / 100.0;
            // Quads are written in the form chosen by the first parameter. Layers are named
            // "Quad_" plus the material template name, so all quads of one material share a layer
            // and colour.
            foreach (Quad quad in collections.Quads.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                // Keys are resolved through Nodes.Get and cast with GetAs<Node>; the four nodes
                // keep the quad's own order, which the Face3D corners and the mesh points below
                // depend on.
                for (int k = 0; k < 4; k++) nodi[k] = collections.Nodes.Get(quad.NodeKeys[k]).GetAs<Node>();
                var layer = new Objects.Object.Layer();
                layer.Name = "Quad_" + collections.Templates[quad.MaterialKey].Name;
                layer.DXFindexColour = collections.Templates[quad.MaterialKey].ColorDXF;
                // A SaveQuadDxfEnum value other than the three listed cases writes nothing for the
                // quad, though progress is still reported.
                switch (_SaveAsEnum)
                {
                    case SaveQuadDxfEnum.Face3D:
                        SaveAsFace3D(dxf, layer, nodi, L_EyeToolScale);
                        break;
                    case SaveQuadDxfEnum.PolyfaceMesh:
                        // The box comes from pushing each node half its thickness both ways along
                        // its normal. PuntiBassi holds the edge from node 0 to node 1 as node0
                        // plus, node1 plus, node1 minus, node0 minus; PuntiAlti does the same for
                        // node 3 and node 2. Example: node 0 at (0,0,0) with thickness 0.2 and
                        // normal (0,0,1) gives PuntiBassi[0] = (0,0,0.1) and PuntiBassi[3] =
                        // (0,0,-0.1).
                        PuntiBassi[0] = nodi[0].Point + (quad.Thickness[0] / 2) * quad.Normal[0];
                        PuntiBassi[1] = nodi[1].Point + (quad.Thickness[1] / 2) * quad.Normal[1];
                        PuntiBassi[2] = nodi[1].Point - (quad.Thickness[1] / 2) * quad.Normal[1];
                        PuntiBassi[3] = nodi[0].Point - (quad.Thickness[0] / 2) * quad.Normal[0];

                        PuntiAlti[0] = nodi[3].Point + (quad.Thickness[3] / 2) * quad.Normal[3];
                        PuntiAlti[1] = nodi[2].Point + (quad.Thickness[2] / 2) * quad.Normal[2];
                        PuntiAlti[2] = nodi[2].Point - (quad.Thickness[2] / 2) * quad.Normal[2];
                        PuntiAlti[3] = nodi[3].Point - (quad.Thickness[3] / 2) * quad.Normal[3];

                        SaveAsPolyfaceMesh(dxf, layer, PuntiBassi, PuntiAlti, L_EyeToolScale);
                        break;
                    // Same eight points as the polyface case; only the entity that receives them
                    // differs.
                    case SaveQuadDxfEnum.PolygonMesh:
                        PuntiBassi[0] = nodi[0].Point + (quad.Thickness[0] / 2) * quad.Normal[0];
                        PuntiBassi[1] = nodi[1].Point + (quad.Thickness[1] / 2) * quad.Normal[1];
                        PuntiBassi[2] = nodi[1].Point - (quad.Thickness[1] / 2) * quad.Normal[1];
                        PuntiBassi[3] = nodi[0].Point - (quad.Thickness[0] / 2) * quad.Normal[0];
                        PuntiAlti[0] = nodi[3].Point + (quad.Thickness[3] / 2) * quad.Normal[3];
                        PuntiAlti[1] = nodi[2].Point + (quad.Thickness[2] / 2) * quad.Normal[2];
                        PuntiAlti[2] = nodi[2].Point - (quad.Thickness[2] / 2) * quad.Normal[2];
                        PuntiAlti[3] = nodi[3].Point - (quad.Thickness[3] / 2) * quad.Normal[3];
                        SaveAsPolygonMesh(dxf, layer, PuntiBassi, PuntiAlti, L_EyeToolScale);
                        break;
                }
            }

            i = 0;
            itemsPerPercent = collections.Vertices.Count / 100.0;
            // Vertices are triangles with three node keys; they use the same three output forms as
            // quads, on layers named "Vertices_" plus the material name.
            foreach (Vertex vertex in collections.Vertices.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                for (int k = 0; k < 3; k++)
                {
                    nodi[k] = collections.Nodes.Get(vertex.NodeKeys[k]).GetAs<Node>();
                }
                // Repeating the third node turns the four-corner Face3D into a triangle, since its
                // last two corners coincide.
                nodi[3] = nodi[2];
                var layer = new Objects.Object.Layer();
                layer.Name = "Vertices_" + collections.Templates[vertex.MaterialKey].Name;
                layer.DXFindexColour = collections.Templates[vertex.MaterialKey].ColorDXF;
                switch (_SaveAsEnum)
                {
                    case SaveQuadDxfEnum.Face3D:
                        SaveAsFace3D(dxf, layer, nodi, L_EyeToolScale);
                        break;
                    case SaveQuadDxfEnum.PolyfaceMesh:
                        PuntiBassi[0] = nodi[0].Point + (vertex.Thickness[0] / 2) * vertex.Normal[0];
                        PuntiBassi[1] = nodi[1].Point + (vertex.Thickness[1] / 2) * vertex.Normal[1];
                        PuntiBassi[2] = nodi[1].Point - (vertex.Thickness[1] / 2) * vertex.Normal[1];
                        PuntiBassi[3] = nodi[0].Point - (vertex.Thickness[0] / 2) * vertex.Normal[0];

                        // The far side collapses onto node 2: PuntiAlti holds node 2 plus half
                        // thickness twice and node 2 minus half thickness twice, so the exported
                        // box tapers to a segment through node 2.
                        PuntiAlti[0] = nodi[2].Point + (vertex.Thickness[2] / 2) * vertex.Normal[2];
                        PuntiAlti[1] = nodi[2].Point + (vertex.Thickness[2] / 2) * vertex.Normal[2];
                        PuntiAlti[2] = nodi[2].Point - (vertex.Thickness[2] / 2) * vertex.Normal[2];
                        PuntiAlti[3] = nodi[2].Point - (vertex.Thickness[2] / 2) * vertex.Normal[2];

                        SaveAsPolyfaceMesh(dxf, layer, PuntiBassi, PuntiAlti, L_EyeToolScale);
                        break;
                    case SaveQuadDxfEnum.PolygonMesh:
                        PuntiBassi[0] = nodi[0].Point + (vertex.Thickness[0] / 2) * vertex.Normal[0];
                        PuntiBassi[1] = nodi[1].Point + (vertex.Thickness[1] / 2) * vertex.Normal[1];
                        PuntiBassi[2] = nodi[1].Point - (vertex.Thickness[1] / 2) * vertex.Normal[1];
                        PuntiBassi[3] = nodi[0].Point - (vertex.Thickness[0] / 2) * vertex.Normal[0];
                        PuntiAlti[0] = nodi[2].Point + (vertex.Thickness[2] / 2) * vertex.Normal[2];
                        PuntiAlti[1] = nodi[2].Point + (vertex.Thickness[2] / 2) * vertex.Normal[2];
                        PuntiAlti[2] = nodi[2].Point - (vertex.Thickness[2] / 2) * vertex.Normal[2];
                        PuntiAlti[3] = nodi[2].Point - (vertex.Thickness[2] / 2) * vertex.Normal[2];


                        SaveAsPolygonMesh(dxf, layer, PuntiBassi, PuntiAlti, L_EyeToolScale);
                        break;
                }
            }
            i = 0;
            itemsPerPercent = collections.Fibers.Count / 100.0;
            // Fibers are always written as 3D faces from their four nodes, whatever form was
            // chosen for quads.
            foreach (Fiber fiber in collections.Fibers.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                for (int k = 0; k < 4; k++) nodi[k] = collections.Nodes.Get(fiber.NodeKeys[k]).GetAs<Node>();
                var layer = new Objects.Object.Layer();
                layer.Name = "Fibers_" + collections.Templates[fiber.MaterialKey].Name;
                layer.DXFindexColour = collections.Templates[fiber.MaterialKey].ColorDXF;
                SaveAsFace3D(dxf, layer, nodi, L_EyeToolScale);
            }

            i = 0;
            itemsPerPercent = collections.SurfaceRestraints.Count / 100.0;
            foreach (SurfaceRestraint restraint in collections.SurfaceRestraints.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                for (int k = 0; k < 4; k++) nodi[k] = collections.Nodes.Get(restraint.NodeKeys[k]).GetAs<Node>();
                var layer = new Objects.Object.Layer();
                // A restraint whose MaterialKey is not among the templates is still written, on a
                // plain "SurfaceRestraints" layer with colour index 1; the other loops index
                // Templates directly and have no such fallback.
                if (collections.Templates.ContainsKey(restraint.MaterialKey))
                {
                    layer.Name = "SurfaceRestraints_" + collections.Templates[restraint.MaterialKey].Name;
                    layer.DXFindexColour = collections.Templates[restraint.MaterialKey].ColorDXF;
                }
                else
                {
                    layer.Name = "SurfaceRestraints";
                    layer.DXFindexColour = 1;
                }

                SaveAsFace3D(dxf, layer, nodi, L_EyeToolScale);
            }


            i = 0;
            itemsPerPercent = collections.GeometryLineRestraints.Count / 100.0;
            // Line restraints are written as plain two-point lines, all on one "Restraint" layer
            // with colour index 1, whatever their material.
            foreach (var restraint in collections.GeometryLineRestraints.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                var layer = new Objects.Object.Layer();
                layer.Name = "Restraint";
                layer.DXFindexColour = 1;
                for (int k = 0; k < 2; k++) nodi[k] = collections.Nodes.Get(restraint.NodeKeys[k]).GetAs<Node>();
                SaveAsLine(dxf, layer, nodi, L_EyeToolScale);
            }

            i = 0;
            itemsPerPercent = collections.Truss.Count / 100.0;
            // Trusses use the bare material name as layer name, with no prefix, so they land on
            // the same layer as frames, solids, slabs and panels of that material.
            foreach (Truss truss in collections.Truss.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                var layer = new Objects.Object.Layer();
                layer.Name = collections.Templates[truss.MaterialKey].Name;
                layer.DXFindexColour = collections.Templates[truss.MaterialKey].ColorDXF;
                for (int k = 0; k < 2; k++) nodi[k] = collections.Nodes.Get(truss.NodeKeys[k]).GetAs<Node>();
                SaveAsLine(dxf, layer, nodi, L_EyeToolScale);
            }


            i = 0;
            itemsPerPercent = collections.Frames.Count / 100.0;
            foreach (Frame frame in collections.Frames.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                for (int k = 0; k < 2; k++) nodi[k] = collections.Nodes.Get(frame.NodeKeys[k]).GetAs<Node>();

                // The frame's section template must be a FrameSectionTemplateBase; the layer comes
                // from the material that section names, not from a key on the frame itself.
                FrameSectionTemplateBase s = collections.Templates[frame.SectionTemplateKey] as FrameSectionTemplateBase;

                var layer = new Objects.Object.Layer();
                layer.Name = collections.Templates[s.GetMaterialKey()].Name;
                layer.DXFindexColour = collections.Templates[s.GetMaterialKey()].ColorDXF;
                SaveAsLine(dxf, layer, nodi, L_EyeToolScale);
            }

            i = 0;
            itemsPerPercent = collections.Solids.Count / 100.0;
            // Solids use two rings of four nodes, NodeKeysInf and NodeKeysSup, which become the
            // lower and upper rings of the polyface box.
            foreach (Solid solid in collections.Solids.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                var layer = new Objects.Object.Layer();
                layer.Name = collections.Templates[solid.MaterialKey].Name;
                layer.DXFindexColour = collections.Templates[solid.MaterialKey].ColorDXF;

                for (int k = 0; k < 4; k++)
                {
                    var pt = collections.Nodes.Get(solid.NodeKeysInf[k]).GetAs<Node>().Point;
                    // Points are divided by the scale here, which is why SaveAsPolyfaceMesh is
                    // called with a scale of 1f below; passing the real scale there as well would
                    // divide twice.
                    pt /= L_EyeToolScale;
                    PuntiBassi[k] = pt;
                }
                for (int k = 0; k < 4; k++)
                {
                    var pt = collections.Nodes.Get(solid.NodeKeysSup[k]).GetAs<Node>().Point;
                    pt /= L_EyeToolScale;
                    PuntiAlti[k] = pt;
                }

                SaveAsPolyfaceMesh(dxf, layer, PuntiBassi, PuntiAlti, 1f);
            }


            i = 0;
            itemsPerPercent = collections.Slabs.Count / 100.0;
            // Slabs are written as flat 3D faces; their layer comes from the material of the
            // section template found through SectionKey, which must be a FrameSectionTemplateBase.
            foreach (Slab element in collections.Slabs.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);
                for (int k = 0; k < 4; k++) nodi[k] = collections.Nodes.Get(element.NodeKeys[k]).GetAs<Node>();

                FrameSectionTemplateBase template = collections.Templates[element.SectionKey] as FrameSectionTemplateBase;

                var layer = new Objects.Object.Layer();
                layer.Name = collections.Templates[template.GetMaterialKey()].Name;
                layer.DXFindexColour = collections.Templates[template.GetMaterialKey()].ColorDXF;
                SaveAsFace3D(dxf, layer, nodi, L_EyeToolScale);
            }



            i = 0;
            itemsPerPercent = collections.GeometryPanels.Count / 100.0;
            // Geometry panels are written as flat 3D faces on the layer of the material returned
            // by GetMaterialKey; their thickness is not part of the output.
            foreach (GeometryPanel element in collections.GeometryPanels.Collection.Values)
            {
                i++;
                SendProgress(i / itemsPerPercent);

                for (int k = 0; k < 4; k++) nodi[k] = collections.Nodes.Get(element.NodeKeys[k]).GetAs<Node>();

                var layer = new Objects.Object.Layer();
                layer.Name = collections.Templates[element.GetMaterialKey()].Name;
                layer.DXFindexColour = collections.Templates[element.GetMaterialKey()].ColorDXF;
                SaveAsFace3D(dxf, layer, nodi, L_EyeToolScale);
            }

            // After the element loops the progress display drops to 0 and rises to 50 while the
            // document is written, then reaches 100 once Save returns. Because SendProgress
            // filters repeats, the 0 is reported only when the last reported value was not already
            // 0.
            SendProgress(0);
            SendProgress(50);

            // The header version is set to the requested version once more right before saving.
            dxf.DrawingVariables.AcadVer = Version;
            // The second argument asks netDxf for a text DXF rather than a binary one. Exceptions
            // from Save are not caught in this method, and EndingEvent is then not raised.
            dxf.Save(path, false);
            SendProgress(100);
            SendEnding();
        }


        /// <summary>
        /// Adds one four-corner 3D face. nodi must hold at least four nodes; triangles are passed
        /// with the last node repeated. Coordinates are multiplied by 1 / scale, so scale must not
        /// be 0.
        /// </summary>
        static void SaveAsFace3D(DxfDocument dxf, Objects.Object.Layer layer, Node[] nodi, float scale)
        {
            // Example with scale 1000: a node at (2500, 100, 0) becomes about (2.5, 0.1, 0). The
            // reciprocal is computed in float, so results can differ from an exact division in the
            // last digits.
            var face3D = new netDxf.Entities.Face3d((1 / scale) * new netDxf.Vector3(nodi[0].X, nodi[0].Y, nodi[0].Z),
                                                    (1 / scale) * new netDxf.Vector3(nodi[1].X, nodi[1].Y, nodi[1].Z),
                                                    (1 / scale) * new netDxf.Vector3(nodi[2].X, nodi[2].Y, nodi[2].Z),
                                                    (1 / scale) * new netDxf.Vector3(nodi[3].X, nodi[3].Y, nodi[3].Z));


            // Each entity gets a new netDxf layer object named after the model layer, and the
            // colour index is set on that layer rather than on the entity.
            face3D.Layer = new Tables.Layer(layer.Name);
            face3D.Layer.Color.Index = layer.DXFindexColour;
            dxf.AddEntity(face3D);

        }

        /// <summary>
        /// Adds a line between nodi[0] and nodi[1], scaled the same way as SaveAsFace3D; further
        /// entries in nodi are ignored.
        /// </summary>
        static void SaveAsLine(DxfDocument dxf, Objects.Object.Layer layer, Node[] nodi, float scale)
        {
            var line = new netDxf.Entities.Line((1 / scale) * new netDxf.Vector3(nodi[0].X, nodi[0].Y, nodi[0].Z),
                                                (1 / scale) * new netDxf.Vector3(nodi[1].X, nodi[1].Y, nodi[1].Z));
            line.Layer = new Tables.Layer(layer.Name);
            line.Layer.Color.Index = layer.DXFindexColour;
            dxf.AddEntity(line);

        }

        /// <summary>
        /// Returns the next colour index, cycling through 1 to 255 and never returning 0. From a
        /// counter of 0 the calls return 1, 2, ..., 255 and then 1 again, because the increment to
        /// 256 is caught and replaced by 1.
        /// </summary>
        static short GetIndexColour()
        {
            _indexColour++;
            if (_indexColour > 255) _indexColour = 1;
            return _indexColour;
        }


        /// <summary>
        /// Writes a hexahedron as a polyface mesh: the four PuntiBassi become vertices 1 to 4 and
        /// the four PuntiAlti vertices 5 to 8, each divided by scale. Both arrays must trace their
        /// ring in the same turning direction, because each side face pairs point k of one ring
        /// with point k of the other.
        /// </summary>
        static void SaveAsPolyfaceMesh(DxfDocument dxf, Objects.Object.Layer layer, Microsoft.Xna.Framework.Vector3[] PuntiBassi, Microsoft.Xna.Framework.Vector3[] PuntiAlti, float scale)
        {
            var pmvs = new List<PolyfaceMeshVertex>();

            for (int k = 0; k < 4; k++)
            {
                var p = PuntiBassi[k];
                p /= scale;
                pmvs.Add(new PolyfaceMeshVertex(p.X, p.Y, p.Z));
            }
            for (int k = 0; k < 4; k++)
            {
                var p = PuntiAlti[k];
                p /= scale;
                pmvs.Add(new PolyfaceMeshVertex(p.X, p.Y, p.Z));
            }
            // Face indices are 1-based, as DXF polyface meshes use them. The lower ring is listed
            // in reverse (1, 4, 3, 2) while the upper ring runs 5, 6, 7, 8, so the two end faces
            // have opposite winding; the four side faces join edge k of one ring to edge k of the
            // other, for example 1, 2, 6, 5.
            var pmfs = new List<PolyfaceMeshFace>
            {
                new PolyfaceMeshFace(new short[] { 1, 4, 3, 2 }),
                new PolyfaceMeshFace(new short[] { 5, 6, 7, 8 }),
                new PolyfaceMeshFace(new short[] { 1, 2, 6, 5 }),
                new PolyfaceMeshFace(new short[] { 4, 8, 7, 3 }),
                new PolyfaceMeshFace(new short[] { 1, 5, 8, 4 }),
                new PolyfaceMeshFace(new short[] { 2, 3, 7, 6 })
            };

            PolyfaceMesh group = new PolyfaceMesh(pmvs, pmfs);
            group.Layer = new Tables.Layer(layer.Name);
            group.Layer.Color.Index = layer.DXFindexColour;
            dxf.AddEntity(group);
        }

        /// <summary>
        /// Writes the same eight points as a polyline flagged as a polygon mesh, built from
        /// eighteen vertices in a fixed sequence. Each point is divided by scale and converted to a
        /// netDxf vector by GetVector3.
        /// </summary>
        static void SaveAsPolygonMesh(DxfDocument dxf, Objects.Object.Layer layer, Microsoft.Xna.Framework.Vector3[] PuntiBassi, Microsoft.Xna.Framework.Vector3[] PuntiAlti, float scale)
        {

            List<PolylineVertex> pv = new List<PolylineVertex>();
            pv.Add(new PolylineVertex(GetVector3(PuntiBassi[3] / scale)));
            pv.Add(new PolylineVertex(GetVector3(PuntiBassi[2] / scale)));
            // Several entries copy the position of an earlier entry instead of recomputing it:
            // pv[2] repeats pv[1] (PuntiBassi[2]), pv[5] repeats pv[4] and pv[8] repeats pv[5]
            // (both PuntiAlti[2]), and pv[11] repeats pv[1]. These are positions in the list, so
            // inserting or removing an entry above shifts every later reference.
            pv.Add(new PolylineVertex(pv[1].Position));
            pv.Add(new PolylineVertex(GetVector3(PuntiAlti[3] / scale)));
            pv.Add(new PolylineVertex(GetVector3(PuntiAlti[2] / scale)));
            pv.Add(new PolylineVertex(pv[4].Position));
            pv.Add(new PolylineVertex(GetVector3(PuntiAlti[0] / scale)));
            pv.Add(new PolylineVertex(GetVector3(PuntiAlti[1] / scale)));
            pv.Add(new PolylineVertex(pv[5].Position));
            pv.Add(new PolylineVertex(GetVector3(PuntiBassi[0] / scale)));
            pv.Add(new PolylineVertex(GetVector3(PuntiBassi[1] / scale)));
            pv.Add(new PolylineVertex(pv[1].Position));


            // The last six entries close the sequence: two copies of pv[9] (PuntiBassi[0]), one of
            // pv[0] (PuntiBassi[3]), two of pv[6] (PuntiAlti[0]) and one of pv[3] (PuntiAlti[3]).
            pv.Add(new PolylineVertex(pv[9].Position));
            pv.Add(new PolylineVertex(pv[9].Position));
            pv.Add(new PolylineVertex(pv[0].Position));
            pv.Add(new PolylineVertex(pv[6].Position));
            pv.Add(new PolylineVertex(pv[6].Position));
            pv.Add(new PolylineVertex(pv[3].Position));
            // The PolygonMesh flag makes netDxf treat the vertex list as a mesh rather than as a
            // line.
            Polyline group = new Polyline(pv, PolylineTypeFlags.PolygonMesh);

            group.Layer = new Tables.Layer(layer.Name);
            group.Layer.Color.Index = layer.DXFindexColour;
            dxf.AddEntity(group);

        }


        /// <summary>
        /// Brings the layer names of a DXF file into the model's layer collection and marks each as
        /// present in the DXF. Every layer, new or existing, is set to the steel material for lines
        /// and the masonry material for 3D faces and polyface meshes, replacing earlier choices on
        /// existing layers. Returns true only if the whole file was processed; on any exception it
        /// logs and returns false, leaving the layers handled before the failure in place.
        /// </summary>
        public static bool ReadLayers(Collections collections, string filename)
        {
            bool _Ok = false;
            try
            {
                // The whole file is parsed here, though only its layer table is read.
                var dxf = DxfDocument.Load(filename);
                foreach (Tables.Layer l in dxf.Layers)
                {
                    var flagFound = false;
                    var existingLayerKey = 0;
                    // Only a name match reads the DXF layer's colour into this variable; new
                    // layers are created with the Black default.
                    var layerColor = Microsoft.Xna.Framework.Color.Black;
                    foreach (Objects.Object.Layer b in collections.Layers.Collection.Values)
                    {
                        // Names are compared with ordinary string equality, which is
                        // case-sensitive, so "Walls" and "WALLS" count as different layers and the
                        // second would be added as a new one.
                        if (b.Name == l.Name)
                        {
                            flagFound = true;
                            existingLayerKey = b.Key;
                            layerColor = CustomConverter.GetXnaColorFromSystemDrawingColor(l.Color.ToColor());
                            break;
                        }
                    }

                    // A name with no match becomes a new model layer added by Insert; the material
                    // keys are read from ModelDesigner at the moment this runs.
                    if (!flagFound)
                    {
                        Objects.Object.Layer layer = new Objects.Object.Layer(l.Name, layerColor, true, true);
                        layer.MaterialKey_Line = ModelDesigner.SteelMaterialKey;
                        layer.MaterialKey_3DFace = ModelDesigner.MasonryMaterialKey;
                        layer.MaterialKey_PolyFaceMesh = ModelDesigner.MasonryMaterialKey;
                        layer.IsInDxf = true;
                        collections.Layers.Insert(layer);
                        layer = null;
                    }
                    else
                    {
                        // For a match, the existing layer object is fetched by its key and updated
                        // in place.
                        var layer = collections.Layers.Get(existingLayerKey);
                        layer.MaterialKey_Line = ModelDesigner.SteelMaterialKey;
                        layer.MaterialKey_3DFace = ModelDesigner.MasonryMaterialKey;
                        layer.MaterialKey_PolyFaceMesh = ModelDesigner.MasonryMaterialKey;
                        layer.IsInDxf = true;
                    }
                }
                // Reached only when every layer in the file has been handled.
                _Ok = true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Error);
            }
            return _Ok;
        }

        /// <summary>
        /// Converts a netDxf double vector to an XNA float vector; each coordinate is narrowed to
        /// float, which keeps about seven significant digits, so a coordinate such as 1234567.891
        /// loses its decimals.
        /// </summary>
        private static Vector3 GetVector3(netDxf.Vector3 p)
        {
            return new Vector3((float)p.X, (float)p.Y, (float)p.Z);
        }

        /// <summary>
        /// Converts back from XNA floats to netDxf doubles; the widening adds no precision lost
        /// earlier.
        /// </summary>
        private static netDxf.Vector3 GetVector3(Vector3 p)
        {
            return new netDxf.Vector3(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Starts the import on a new single-threaded-apartment thread and returns at once; the end
        /// of the import is signalled by EndingEvent. Scale multiplies DXF coordinates, r maps them
        /// into global coordinates, and _NormalAs decides whether normals are recomputed
        /// afterwards.
        /// </summary>
        public static void ReadFromFile(Collections collections, string filename, float Scale, ReferenceSystem r, DxfNormalEnum _NormalAs)
        {
            var t = new Thread(() =>
            {
                ReadFromFileThread(collections, filename, Scale, r, _NormalAs);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();

        }

        /// <summary>
        /// Runs the import. Entity groups are handled in a fixed order, lines, polyface meshes,
        /// lightweight polylines, 3D faces, then polylines, each reporting its own 0-100 progress.
        /// Each entity is matched to the model layer of the same name; missing layers trigger a
        /// dialog, disabled layers are skipped, and enabled ones route the entity by the layer's
        /// DXF settings. Any exception stops the rest of the import and is logged, while elements
        /// already added remain.
        /// </summary>
        private static void ReadFromFileThread(Collections collections, string filename, float Scale, ReferenceSystem r, DxfNormalEnum _NormalAs)
        {
            // Element events stay suspended for the whole import; the finally block turns them
            // back on and raises EndingEvent.
            Element.SuspendEvents = true;
            try
            {

            var ShowErrMessages = true;

            DxfDocument doc = DxfDocument.Load(filename);


            // These statics belong to this import and must be reset before any Add method runs,
            // because the Add methods read them to apply the cap and the plane test.
            _maxNumForImports = int.MaxValue;
            _countElements = 0;
            _outOfPlaneElements = false;
            _plane = new Vector4();
            // When Ordering.Import is false and the model already holds elements that came from
            // DXF, the cap is tightened only if the existing quads, vertices, trusses and frames
            // already leave the plane of the first quad or vertex and TrySetPlane finds a plane.
            if (!Ordering.Import && collections.NumberOfElementsFromDXF() > 0)
            {
                if (CheckOutOfPlane(collections))
                {
                    if (TrySetPlane(collections))
                    {
                        // The cap becomes the room left under
                        // DefaultValues.MaxNumOfElementsFromDXF. Example with a limit of 500: 480
                        // existing DXF elements leave 20, and 600 are clamped by Math.Max to 0.
                        // Because the Add methods refuse only once _countElements >
                        // _maxNumForImports, a cap of 20 still lets 21 elements through and a cap
                        // of 0 lets one through.
                        _maxNumForImports = Math.Max(0, DefaultValues.MaxNumOfElementsFromDXF - collections.NumberOfElementsFromDXF());
                    }
                }
            }

            var countTruss = 0;
            var countFrame = 0;
            var countQuad = 0;
            var countGeometryPanel = 0;
            var countSurfaceRestraint = 0;
            var countFiber = 0;
            var countVertex = 0;
            var countLineRestraint = 0;
            var countLineReference = 0;
            var countSolid = 0;
            var countGeometrySlab = 0;
            // -1 marks that no node has been touched yet; AddNode sets FirstNodeKey on its first
            // call and LastNodeKey on every call.
            var FirstNodeKey = -1;
            var LastNodeKey = -1;

            var i = 0.0;
            // Entities per percent of progress; with 400 lines it is 4, so the 200th line reports
            // 50. The entity list is enumerated once by Count() and again by the loop.
            var itemsPerPercent = doc.Lines.Count() / 100.0;
            foreach (Ent.Line l in doc.Lines)
            {
                // Layers are matched by exact name. SingleOrDefault throws when two model layers
                // share the name, which ends the import through the outer catch; with no match the
                // default pair yields a null Value.
                var mylayer = collections.Layers.Collection.SingleOrDefault(x => x.Value.Name == l.Layer.Name).Value;
                if (mylayer == null)
                {
                    // ShowErrMessages is shared by every check in the import and passed by ref to
                    // the helpers, so once the user declines further messages they stay off for
                    // the rest of this file.
                    if (ShowErrMessages)
                    {
                        // Ask receives a lambda that yields true for a No answer; when Ask returns
                        // true, later messages are suppressed.
                        if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to catch Layer assigned to Line object. Layer = " + l.Layer.Name + "Do you want to show other error messages?",
                                                  Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                        {
                            ShowErrMessages = false;
                        }
                    }
                }
                else if (mylayer.IsEnabled)
                {
                    // The line is handled by the layer's DxfLine setting. The returned flag is not
                    // used here, since the ref counters already record what was created.
                    AddLineObj(collections, r, l.StartPoint, l.EndPoint, Scale, mylayer.DxfLine, mylayer,
                               ref countLineReference, ref countTruss, ref countFrame, ref countLineRestraint, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages);
                }
                SendProgress((++i) / itemsPerPercent);
            }


            i = 0.0;
            itemsPerPercent = doc.PolyfaceMeshes.Count() / 100.0;
            // Polyface meshes: the layer's DxfPolyfaceMesh setting decides whether the mesh
            // becomes a quad or vertex through its paired vertices, or a solid from its eight
            // vertices and faces.
            foreach (PolyfaceMesh p in doc.PolyfaceMeshes)
            {

                var mylayer = collections.Layers.Collection.SingleOrDefault(x => x.Value.Name == p.Layer.Name).Value;
                if (mylayer == null)
                {
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to catch Layer assigned to Polyline object. Layer = " + p.Layer.Name + "Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
                else if (mylayer.IsEnabled)
                {
                    // punti and facce feed only the Slab case below; the face lists keep the
                    // 1-based indices stored in the file.
                    List<Vector3> punti = new List<Vector3>();

                    foreach (PolyfaceMeshVertex pv in p.Vertexes)
                    {
                        punti.Add(GetVector3(pv.Location));
                    }

                    var facce = new List<List<Int16>>();

                    foreach (PolyfaceMeshFace face in p.Faces)
                    {
                        var lista = face.VertexIndexes.ToList();
                        facce.Add(lista);
                    }

                    var rect = false;


                    switch (mylayer.DxfPolyfaceMesh)
                    {
                        case DxfPolyfaceMeshEnum._3DFace:
                            netDxf.Vector3 c1;
                            netDxf.Vector3 c2;
                            netDxf.Vector3 c3;
                            netDxf.Vector3 c4;
                            netDxf.Vector3 n1;
                            netDxf.Vector3 n2;
                            netDxf.Vector3 n3;
                            netDxf.Vector3 n4;
                            float t1;
                            float t2;
                            float t3;
                            float t4;

                            if (rect)
                            {
                                c1 = 0.5 * (p.Vertexes[0].Location + p.Vertexes[1].Location);
                                c2 = 0.5 * (p.Vertexes[2].Location + p.Vertexes[3].Location);
                                c3 = 0.5 * (p.Vertexes[6].Location + p.Vertexes[7].Location);
                                c4 = 0.5 * (p.Vertexes[4].Location + p.Vertexes[5].Location);
                                n1 = netDxf.Vector3.Normalize(p.Vertexes[1].Location - p.Vertexes[0].Location);
                                n2 = netDxf.Vector3.Normalize(p.Vertexes[2].Location - p.Vertexes[3].Location);
                                n3 = netDxf.Vector3.Normalize(p.Vertexes[6].Location - p.Vertexes[7].Location);
                                n4 = netDxf.Vector3.Normalize(p.Vertexes[5].Location - p.Vertexes[4].Location);

                                t1 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[0].Location, p.Vertexes[1].Location));
                                t2 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[2].Location, p.Vertexes[3].Location));
                                t3 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[6].Location, p.Vertexes[7].Location));
                                t4 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[5].Location, p.Vertexes[4].Location));
                            }
                            else
                            {
                                // Each mid-surface corner is the midpoint of two vertices on
                                // opposite sides of the thickness. For a mesh written by
                                // SaveAsPolyfaceMesh from a quad, vertices 1 and 2 are node 1 plus
                                // and minus half thickness, so c1 is node 1; likewise c2 is node
                                // 0, c3 node 3 and c4 node 2, so the quad returns with corner
                                // order 1, 0, 3, 2, the reverse winding. A mesh with fewer than
                                // eight vertices makes this indexing throw, ending the import.
                                c1 = 0.5 * (p.Vertexes[2].Location + p.Vertexes[1].Location);
                                c2 = 0.5 * (p.Vertexes[0].Location + p.Vertexes[3].Location);
                                c3 = 0.5 * (p.Vertexes[4].Location + p.Vertexes[7].Location);
                                c4 = 0.5 * (p.Vertexes[6].Location + p.Vertexes[5].Location);
                                // Each normal is the unit direction from one vertex of the pair to
                                // the other. For the exported quad, vertex 2 minus vertex 1 equals
                                // node 1's normal times minus its thickness, so n1 comes back
                                // reversed; AddQuad and AddVertex later flip all normals when the
                                // first one opposes the element's own face normal.
                                n1 = netDxf.Vector3.Normalize(p.Vertexes[2].Location - p.Vertexes[1].Location);
                                n2 = netDxf.Vector3.Normalize(p.Vertexes[3].Location - p.Vertexes[0].Location);
                                n3 = netDxf.Vector3.Normalize(p.Vertexes[7].Location - p.Vertexes[4].Location);
                                n4 = netDxf.Vector3.Normalize(p.Vertexes[6].Location - p.Vertexes[5].Location);

                                // Thickness is the distance between the paired vertices times
                                // Scale. Example: vertices 0.2 apart with Scale 1000 give t1 =
                                // 200.
                                t1 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[2].Location, p.Vertexes[1].Location));
                                t2 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[0].Location, p.Vertexes[3].Location));
                                t3 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[4].Location, p.Vertexes[7].Location));
                                t4 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[6].Location, p.Vertexes[5].Location));
                            }
                            // A pair with zero distance has no direction; when normalising
                            // produced NaN in any of the four normals, the mesh is skipped with no
                            // message.
                            if (double.IsNaN(n1.X) || double.IsNaN(n2.X) || double.IsNaN(n3.X) || double.IsNaN(n4.X))
                                break;
                            // This overload always takes the material from
                            // MaterialKey_PolyFaceMesh. A triangle exported as a mesh returns with
                            // c3 and c4 both equal to node 2, so the router turns it into a
                            // vertex.
                            AddQuadOrVertex(collections, r, c1, c2, c3, c4, n1, n2, n3, n4, t1, t2, t3, t4, Scale, mylayer,
                                                                   ref countVertex, ref countQuad, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, false);
                            break;
                        case DxfPolyfaceMeshEnum.Slab:
                            // Slab meshes become solids from the raw vertex list and face index
                            // lists; AddSolid needs exactly eight vertices and planar four-sided
                            // faces and drops anything else without a message.
                            AddSolid(collections, r, punti, facce, Scale, mylayer,
                                     ref countSolid, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages);
                            break;
                    }
                }


                SendProgress((++i) / itemsPerPercent);

            }

            i = 0.0;
            itemsPerPercent = doc.LwPolylines.Count() / 100.0;
            // Lightweight polylines are used only when the layer's polyface setting is _3DFace;
            // any other setting on an enabled layer skips them.
            foreach (LwPolyline p in doc.LwPolylines)
            {

                var mylayer = collections.Layers.Collection.SingleOrDefault(x => x.Value.Name == p.Layer.Name).Value;
                if (mylayer == null)
                {
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to catch Layer assigned to Polygon mesh object. Layer = " + p.Layer.Name + "Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
                else if (mylayer.IsEnabled)
                {
                    switch (mylayer.DxfPolyfaceMesh)
                    {
                        case DxfPolyfaceMeshEnum._3DFace:

                            // Polylines with twelve or fewer vertices are skipped without a
                            // message.
                            if (p.Vertexes.Count() > 12)
                            {
                                // The midpoint, direction and distance scheme of the polyface case
                                // is applied to fixed vertex pairs: 0 and 12, 1 and 10, 4 and 7, 3
                                // and 6. Only the first thirteen vertices are read.
                                var c1 = 0.5 * (p.Vertexes[0].Position + p.Vertexes[12].Position);
                                var c2 = 0.5 * (p.Vertexes[1].Position + p.Vertexes[10].Position);
                                var c3 = 0.5 * (p.Vertexes[4].Position + p.Vertexes[7].Position);
                                var c4 = 0.5 * (p.Vertexes[3].Position + p.Vertexes[6].Position);

                                var n1 = netDxf.Vector3.Normalize(p.Vertexes[12].Position - p.Vertexes[0].Position);
                                var n2 = netDxf.Vector3.Normalize(p.Vertexes[10].Position - p.Vertexes[1].Position);
                                var n3 = netDxf.Vector3.Normalize(p.Vertexes[7].Position - p.Vertexes[4].Position);
                                var n4 = netDxf.Vector3.Normalize(p.Vertexes[6].Position - p.Vertexes[3].Position);

                                var t1 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[12].Position, p.Vertexes[0].Position));
                                var t2 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[10].Position, p.Vertexes[1].Position));
                                var t3 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[7].Position, p.Vertexes[4].Position));
                                var t4 = Scale * Convert.ToSingle(netDxf.Vector3.Distance(p.Vertexes[6].Position, p.Vertexes[3].Position));

                                // The overload converts the netDxf points, applies Scale and
                                // chooses quad or vertex.
                                AddQuadOrVertex(collections, r, c1, c2, c3, c4, n1, n2, n3, n4, t1, t2, t3, t4, Scale, mylayer,
                                                                       ref countVertex, ref countQuad, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, false);
                            }
                            break;
                    }
                }


                SendProgress((++i) / itemsPerPercent);
            }


            i = 0.0;
            itemsPerPercent = doc.Faces3d.Count() / 100.0;
            // 3D faces are routed by the layer's Dxf3DFacePolygon setting; a setting outside the
            // five cases skips the face.
            foreach (Face3d f in doc.Faces3d)
            {
                var mylayer = collections.Layers.Collection.SingleOrDefault(x => x.Value.Name == f.Layer.Name).Value;
                if (mylayer == null)
                {
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to catch Layer assigned to 3dFace object. Layer = " + f.Layer.Name + "Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
                else if (mylayer.IsEnabled)
                {
                    switch (mylayer.Dxf3DFacePolygon)
                    {
                        case Dxf3DFaceEnum.GeometryPanel:
                            // Passing true makes the panel and quad wrappers take their material
                            // from MaterialKey_3DFace.
                            AddGeometryPanelConstantThickness(collections, r, f.FirstVertex, f.SecondVertex, f.ThirdVertex, f.FourthVertex, Scale, mylayer,
                                                              ref countGeometryPanel, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, true);
                            break;
                        case Dxf3DFaceEnum.QuadVertex:
                            AddQuadOrVertex(collections, r, f.FirstVertex, f.SecondVertex, f.ThirdVertex, f.FourthVertex, Scale, mylayer,
                                                                   ref countVertex, ref countQuad, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, true);
                            break;
                        case Dxf3DFaceEnum.Fiber:
                            AddFiber(collections, r, f.FirstVertex, f.SecondVertex, f.ThirdVertex, f.FourthVertex,
                                                         Scale, mylayer,
                                                         ref countFiber, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages);
                            break;
                        case Dxf3DFaceEnum.SurfaceRestraint:
                            AddSurfaceRestraint(collections, r, f.FirstVertex, f.SecondVertex, f.ThirdVertex, f.FourthVertex, Scale, mylayer,
                                                ref countSurfaceRestraint, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages);
                            break;
                        case Dxf3DFaceEnum.GeometrySlab:
                            AddGeometrySlab(collections, r, f.FirstVertex, f.SecondVertex, f.ThirdVertex, f.FourthVertex, Scale, mylayer,
                                ref countGeometrySlab, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages);
                            break;
                    }
                }


                SendProgress((++i) / itemsPerPercent);
            }


            i = 0.0;
            itemsPerPercent = doc.Polylines.Count() / 100.0;
            // Polylines are routed with no layer setting consulted beyond IsEnabled.
            foreach (Ent.Polyline f in doc.Polylines)
            {
                var mylayer = collections.Layers.Collection.SingleOrDefault(x => x.Value.Name == f.Layer.Name).Value;
                if (mylayer == null)
                {
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to catch Layer assigned to 3dFace object. Layer = " + f.Layer.Name + "Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
                else if (mylayer.IsEnabled)
                {
                    // Exactly four vertices go to the quad-or-vertex router; with three, the third
                    // is passed twice so the router sees p3 equal to p4 and creates a vertex.
                    // Other counts are ignored.
                    if (f.Vertexes.Count() == 4)
                        AddQuadOrVertex(collections, r, f.Vertexes[0].Position, f.Vertexes[1].Position, f.Vertexes[2].Position, f.Vertexes[3].Position, Scale, mylayer,
                                                               ref countVertex, ref countQuad, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, true);
                    else if (f.Vertexes.Count() == 3)
                        AddQuadOrVertex(collections, r, f.Vertexes[0].Position, f.Vertexes[1].Position, f.Vertexes[2].Position, f.Vertexes[2].Position, Scale, mylayer,
                                                               ref countVertex, ref countQuad, ref FirstNodeKey, ref LastNodeKey, ref ShowErrMessages, true);
                }

                SendProgress((++i) / itemsPerPercent);
            }

            // The entity loops are done; the post-processing below is reported between 50 and 100.
            SendProgress(50);


            // With OrthogonalDirection, ModelOperations.SetNormals receives the first node key
            // this import touched and the collection's lastKey. If nothing was imported,
            // FirstNodeKey is still -1 when passed.
            if (_NormalAs == DxfNormalEnum.OrthogonalDirection)
            {
                ModelOperations.SetNormals(collections, FirstNodeKey, collections.Nodes.lastKey);
            }

            // The computational model is rebuilt only when panels or line restraints were
            // imported.
            if (countGeometryPanel + countLineRestraint > 0)
            {
                ModelMesher.UpdateComputationalModel(collections);
            }

            SendProgress(100);

            StringBuilder _message = new StringBuilder();


            // The assignment stores the comparison in _outOfPlaneElements and the if tests that
            // same value, so the warning appears exactly when _countElements went past
            // _maxNumForImports.
            if (_outOfPlaneElements = _countElements > _maxNumForImports)
            {
                _message.AppendLine("========================================================");
                _message.AppendLine("Warning: DXF import limitations");
                _message.AppendLine("You cannot have more than " + DefaultValues.MaxNumOfElementsFromDXF.ToString() + " elements if your HISTRA model is not plane");
                _message.AppendLine("In order to satisfy this limitation only first " + _countElements.ToString() + " elements was imported");
                _message.AppendLine("========================================================");
                _message.AppendLine(" ");
            }

            // Each counter was raised by the helpers only for inserts that succeeded.
            _message.AppendLine("You have imported the following objects:");
            _message.AppendLine((countLineReference).ToString() + " LineReference;");
            _message.AppendLine((countQuad).ToString() + " Quad;");
            _message.AppendLine((countVertex).ToString() + " Vertex;");
            _message.AppendLine((countSolid).ToString() + " Solid;");
            _message.AppendLine((countFiber).ToString() + " Fiber;");
            _message.AppendLine((countTruss).ToString() + " Truss;");
            _message.AppendLine((countFrame).ToString() + " Frame;");
            _message.AppendLine((countGeometryPanel).ToString() + " GeometryPanel;");
            _message.AppendLine((countSurfaceRestraint).ToString() + " SurfaceRestraint;");
            _message.AppendLine((countLineRestraint).ToString() + " LineRestraint;");

            JobDialogs.Show(() => MessageBoxWindow.Show(_message.ToString(), Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, 300));
            _message = null;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Error);
            }
            finally
            {
                // Must run after all inserts, or after a failed import. Resuming events earlier
                // would fire per-element events during bulk creation.
                Element.SuspendEvents = false;
                SendEnding();
            }
        }


        /// <summary>
        /// Turns one DXF line into one model object by _LineAs and returns whether one was created.
        /// Generic lines become LineReference objects at once: they skip the cap, the plane test
        /// and node sharing, and are not counted in _countElements. The other kinds get local,
        /// unscaled points, because AddTruss, AddFrame and AddLineRestraint transform and scale
        /// inside.
        /// </summary>
        static bool AddLineObj(Collections collections, ReferenceSystem r,
                                         netDxf.Vector3 p1, netDxf.Vector3 p2, float Scale, DxfLineEnum _LineAs, Objects.Object.Layer myLayer,
                                         ref int countLineReference, ref int countTruss, ref int countFrame, ref int countLineRestraint, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            var createdElement = false;
            Vector3 _p1 = GetVector3(p1);
            Vector3 _p2 = GetVector3(p2);
            switch (_LineAs)
            {
                case DxfLineEnum.Generic:
                    // Transform first, then scale: the reference system is applied to raw DXF
                    // coordinates and the global result is multiplied by Scale.
                    _p1 = r.GetVector3InGlobalReferenceSystem(_p1) * Scale;
                    _p2 = r.GetVector3InGlobalReferenceSystem(_p2) * Scale;
                    Objects.LineReference l = new Objects.LineReference(_p1, _p2, myLayer.Key, false);
                    collections.LineReferences.Insert(l);
                    l = null;
                    countLineReference++;
                    createdElement = true;
                    break;
                case DxfLineEnum.Truss:
                    // Trusses and frames both read the layer's MaterialKey_Line and TrussArea; the
                    // creation methods can still refuse a material of the wrong purpose.
                    createdElement = AddTruss(collections, r, Scale, _p1, _p2, myLayer.MaterialKey_Line, myLayer.TrussArea,
                                                                ref FirstNodeKey, ref LastNodeKey);
                    if (createdElement)
                        countTruss++;
                    break;
                case DxfLineEnum.Frame:
                    createdElement = AddFrame(collections, r, Scale, _p1, _p2, myLayer.MaterialKey_Line, myLayer.TrussArea,
                                                                ref FirstNodeKey, ref LastNodeKey);
                    if (createdElement)
                        countFrame++;
                    break;
                case DxfLineEnum.LineRestraint:
                    // Line restraints take their width from the layer's Thickness.
                    createdElement = AddLineRestraint(collections, r, Scale, _p1, _p2, myLayer.MaterialKey_Line, myLayer.Thickness,
                                                                          ref FirstNodeKey, ref LastNodeKey);
                    if (createdElement)
                        countLineRestraint++;

                    break;
            }
            return createdElement;
        }



        /// <summary>
        /// Creates a solid from a polyface mesh with exactly eight points and four-sided faces.
        /// Points 1 to 4 of the file become the lower ring and 5 to 8 the upper ring, in file
        /// order. pts is the caller's list and is overwritten in place with global, scaled
        /// coordinates.
        /// </summary>
        private static void AddSolid(Collections Collections, ReferenceSystem r, List<Vector3> pts, List<List<short>> indici, float Scale, Objects.Object.Layer layer,
                                                       ref int countSolid, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return;

            // Not create the element if the faces are not plane (it produces an empty solid)
            var _facesAreOk = true;
            for (int j = 0; j < indici.Count; j++)
            {
                // File indices are 1-based, so each of the first four must lie between 1 and
                // pts.Count; a face with fewer than four indices or an index out of range marks
                // the mesh as unusable before any lookup could throw.
                if (indici[j].Count < 4 || indici[j].Take(4).Any(x => x < 1 || x > pts.Count)) { _facesAreOk = false; break; }
                var P1 = pts[indici[j][0] - 1];
                var P2 = pts[indici[j][1] - 1];
                var P3 = pts[indici[j][2] - 1];
                var P4 = pts[indici[j][3] - 1];
                var plane = Matematics.Operations.GetPlane(P1, P2, P3);

                // A face fails when its fourth point lies off the plane through its first three;
                // the loop goes on with the remaining faces, but the result stays false.
                if (!Matematics.Operations.IsPointInPlane(plane, P4)) _facesAreOk = false;
            }
            // Exactly eight points are required; the face loop above only needs the indices to be
            // in range.
            _facesAreOk &= pts.Count() == 8;
            if (!_facesAreOk) return;

            // Create the SOLID element
            for (int i = 0; i < pts.Count(); i++) pts[i] = r.GetVector3InGlobalReferenceSystem(pts[i]) * Scale;

            // AddNode reuses existing nodes within tolerance, so solids sharing a face share its
            // four nodes.
            var solid = new Objects.Solid();
            solid.NodeKeysInf = new List<int>();
            solid.NodeKeysSup = new List<int>();
            solid.NodeKeysInf.Add(AddNode(Collections, pts[0], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysInf.Add(AddNode(Collections, pts[1], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysInf.Add(AddNode(Collections, pts[2], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysInf.Add(AddNode(Collections, pts[3], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[4], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[5], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[6], ref FirstNodeKey, ref LastNodeKey));
            solid.NodeKeysSup.Add(AddNode(Collections, pts[7], ref FirstNodeKey, ref LastNodeKey));

            // Gsup and Ginf are computed from the upper and lower four points, and G is set to
            // their average.
            solid.Gsup = Matematics.Operations.ComputeG(pts.Skip(4).ToArray());
            solid.Ginf = Matematics.Operations.ComputeG(pts.Take(4).ToArray());
            solid.G = 0.5f * (solid.Gsup + solid.Ginf);

            // set reference System
            Vector3 n1 = default(Vector3);
            Vector3 n2 = default(Vector3);
            Vector3 n3 = default(Vector3);
            Vector3 origin = default(Vector3);
            // Axes come from the lower ring: n2 along edge 0→1, n3 first along edge 1→2, and n1
            // their normalised cross product. Recomputing n3 as n1 × n2 makes the three axes
            // mutually perpendicular, and since n1 and n2 are unit and perpendicular the new n3 is
            // unit too. The origin passed stays the zero vector.
            n2 = pts[1] - pts[0];
            n3 = pts[2] - pts[1];
            n2.Normalize();
            n3.Normalize();

            n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);

            solid.ReferenceSystem.Set(n2, n3, n1, origin);

            solid.LayerKey = layer.Key;
            solid.MaterialKey = layer.MaterialKey_Line;
            // A false return from AddInCollection is treated as success: only then are countSolid
            // and _countElements raised.
            if (!SolidOperations.AddInCollection(ref Collections, solid))
            {
                countSolid++;
                _countElements++;
            }
        }




        /// <summary>
        /// Validates a 3D face for a constant-thickness geometry panel and creates it through the
        /// inner overload. Corners are scaled first; all four edges and both diagonals must be
        /// longer than Operations.ToleranceNode, and the fourth corner must lie in the plane of the
        /// first three. Only a coincident pair of corners produces a warning; a non-planar face or
        /// a refused insert returns silently.
        /// </summary>
        static void AddGeometryPanelConstantThickness(Collections collections, ReferenceSystem r, netDxf.Vector3 p1, netDxf.Vector3 p2, netDxf.Vector3 p3, netDxf.Vector3 p4,
                                                      float Scale, Objects.Object.Layer layer, ref int countGeometryPanel,
                                                      ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages, bool Is3DFace)
        {
            int MyMaterialKey;
            if (Is3DFace)
                MyMaterialKey = layer.MaterialKey_3DFace;
            else
                MyMaterialKey = layer.MaterialKey_PolyFaceMesh;

            Vector3 _p1 = GetVector3(p1) * Scale;
            Vector3 _p2 = GetVector3(p2) * Scale;
            Vector3 _p3 = GetVector3(p3) * Scale;
            Vector3 _p4 = GetVector3(p4) * Scale;
            // Six distances are tested, the four edges and the diagonals 2-4 and 1-3. A distance
            // exactly equal to the tolerance fails just like a shorter one.
            if ((_p1 - _p2).Length() > Operations.ToleranceNode)
            {
                if ((_p2 - _p3).Length() > Operations.ToleranceNode)
                {
                    if ((_p3 - _p4).Length() > Operations.ToleranceNode)
                    {
                        if ((_p4 - _p1).Length() > Operations.ToleranceNode)
                        {
                            if ((_p2 - _p4).Length() > Operations.ToleranceNode)
                            {
                                if ((_p1 - _p3).Length() > Operations.ToleranceNode)
                                { // OK, points aren't coincidents
                                    if (Operations.IsPointInPlane(Operations.GetPlane(_p1, _p2, _p3), _p4, -1))
                                    {
                                        var l1 = Vector3.Distance(_p1, _p2);
                                        var l2 = Vector3.Distance(_p2, _p3);
                                        var l3 = Vector3.Distance(_p3, _p4);
                                        var l4 = Vector3.Distance(_p4, _p1);

                                        if ((l1 > Operations.ToleranceNode) && (l2 > Operations.ToleranceNode) && (l3 > Operations.ToleranceNode) && (l4 > Operations.ToleranceNode))
                                        {

                                            // The layer's Thickness becomes the panel's constant
                                            // thickness, with the material picked above from
                                            // Is3DFace.
                                            if (AddGeometryPanelConstantThickness(collections, r, _p1, _p2, _p3, _p4, layer.Thickness, MyMaterialKey,
                                                                                ref FirstNodeKey, ref LastNodeKey))
                                            {
                                                countGeometryPanel++;
                                                return;
                                            }
                                        }


                                    }
                                    // Reached for a non-planar face or a refused insert: the
                                    // method returns without a message or log entry, so such faces
                                    // are simply left out.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            // Only faces with a coincident pair of corners get here. The corners are logged as
            // scaled but untransformed values, which is what the log will show.
            if (ShowErrMessages)
            {
                Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a GeometryPanel because points are coincidents", DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _p1.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _p2.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _p3.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _p4.ToString(), DebugLevel.Warning);
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a GeometryPanel object because points are coincidents. For further info see log files. Do you want to show other error messages?",
                                          Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                {
                    ShowErrMessages = false;
                }
            }
        }


        /// <summary>
        /// Turns four corners into a quad or into one or two triangular vertices. Corners are
        /// scaled first. An edge shorter than Operations.ToleranceNode collapses the shape to a
        /// triangle of the remaining three corners; otherwise, with edges and diagonals all long
        /// enough, a planar shape becomes a quad and a non-planar one is split along diagonal 1-3
        /// into two vertices. Is3DFace selects MaterialKey_3DFace or MaterialKey_PolyFaceMesh.
        /// </summary>
        static void AddQuadOrVertex(Collections collections, ReferenceSystem r, netDxf.Vector3 p1, netDxf.Vector3 p2, netDxf.Vector3 p3, netDxf.Vector3 p4, float Scale, Objects.Object.Layer layer,
                                             ref int countVertex, ref int countQuad, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages, bool Is3DFace)
        {
            int MyMaterialKey;
            if (Is3DFace)
                MyMaterialKey = layer.MaterialKey_3DFace;
            else
                MyMaterialKey = layer.MaterialKey_PolyFaceMesh;

            Vector3 _p1 = GetVector3(p1) * Scale;
            Vector3 _p2 = GetVector3(p2) * Scale;
            Vector3 _p3 = GetVector3(p3) * Scale;
            Vector3 _p4 = GetVector3(p4) * Scale;

            Vertex ve;
            // The first short edge found decides which corner is dropped: p1≈p2 keeps p1, p3, p4;
            // p2≈p3 keeps p1, p2, p4; p3≈p4 or p4≈p1 keeps p1, p2, p3. Example: a triangle passed
            // with p4 equal to p3 becomes a vertex on p1, p2, p3. A refused vertex is not
            // reported.
            if ((_p1 - _p2).Length() < Operations.ToleranceNode) // It is a vertex
            {
                if (AddVertex(collections, r, Scale, _p1, _p3, _p4, layer.Thickness, MyMaterialKey,
                              ref FirstNodeKey, ref LastNodeKey, out ve))
                    countVertex++;
            }
            else if ((_p2 - _p3).Length() < Operations.ToleranceNode) // It is a vertex
            {
                if (AddVertex(collections, r, Scale, _p1, _p2, _p4, layer.Thickness, MyMaterialKey,
                              ref FirstNodeKey, ref LastNodeKey, out ve))
                    countVertex++;
            }
            else if ((_p3 - _p4).Length() < Operations.ToleranceNode) // It is a vertex
            {
                if (AddVertex(collections, r, Scale, _p1, _p2, _p3, layer.Thickness, MyMaterialKey,
                              ref FirstNodeKey, ref LastNodeKey, out ve))
                    countVertex++;
            }
            else if ((_p4 - _p1).Length() < Operations.ToleranceNode) // It is a vertex
            {
                if (AddVertex(collections, r, Scale, _p1, _p2, _p3, layer.Thickness, MyMaterialKey,
                              ref FirstNodeKey, ref LastNodeKey, out ve))
                    countVertex++;
            }
            else
            {
                // Here every edge is at least the tolerance long; the nested tests demand strictly
                // longer edges and add the two diagonals, so a distance exactly at the tolerance
                // ends in the coincident-point warning below.
                if ((_p1 - _p2).Length() > Operations.ToleranceNode)
                {
                    if ((_p2 - _p3).Length() > Operations.ToleranceNode)
                    {
                        if ((_p3 - _p4).Length() > Operations.ToleranceNode)
                        {
                            if ((_p4 - _p1).Length() > Operations.ToleranceNode)
                            {
                                if ((_p2 - _p4).Length() > Operations.ToleranceNode)
                                {
                                    if ((_p1 - _p3).Length() > Operations.ToleranceNode)
                                    { // OK, points aren't coincidents
                                        if (Operations.IsPointInPlane(Operations.GetPlane(_p1, _p2, _p3), _p4))
                                        {
                                            var l1 = Vector3.Distance(_p1, _p2);
                                            var l2 = Vector3.Distance(_p2, _p3);
                                            var l3 = Vector3.Distance(_p3, _p4);
                                            var l4 = Vector3.Distance(_p4, _p1);

                                            if ((l1 > Operations.ToleranceNode) && (l2 > Operations.ToleranceNode) && (l3 > Operations.ToleranceNode) && (l4 > Operations.ToleranceNode))
                                            {
                                                // A planar shape with four real edges becomes one
                                                // quad with the layer thickness at every corner.
                                                if (AddQuad(collections, r, _p1, _p2, _p3, _p4, layer.Thickness, MyMaterialKey,
                                                            ref FirstNodeKey, ref LastNodeKey))
                                                    countQuad++;
                                            }
                                            else if ((l1 < Operations.ToleranceNode) || (l2 < Operations.ToleranceNode))
                                            { // add the virtual Vertex
                                                if (AddVertex(collections, r, Scale, _p1, _p3, _p4, layer.Thickness, MyMaterialKey,
                                                              ref FirstNodeKey, ref LastNodeKey, out ve))
                                                    countVertex++;
                                            }
                                            else
                                            { //  (l3<ToleranceNode) || (l4<ToleranceNode)
                                                if (AddVertex(collections, r, Scale, _p1, _p2, _p3, layer.Thickness, MyMaterialKey,
                                                              ref FirstNodeKey, ref LastNodeKey, out ve))
                                                    countVertex++;
                                            }
                                        }
                                        else
                                        { // Create 2 vertex instead of 1 quad
                                            // A non-planar shape is split along the diagonal p1-p3
                                            // into triangles p1-p2-p3 and p1-p3-p4. Each may be
                                            // refused on its own, and each one created is counted.
                                            if (AddVertex(collections, r, Scale, _p1, _p2, _p3, layer.Thickness, MyMaterialKey,
                                                                              ref FirstNodeKey, ref LastNodeKey, out ve))
                                                countVertex++;

                                            Vertex ve2;
                                            if (AddVertex(collections, r, Scale, _p1, _p3, _p4, layer.Thickness, MyMaterialKey,
                                                                              ref FirstNodeKey, ref LastNodeKey, out ve2))
                                                countVertex++;

                                            if (ShowErrMessages)
                                            {
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a quad because points aren't in same plane", DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _p1.ToString(), DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _p2.ToString(), DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _p3.ToString(), DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _p4.ToString(), DebugLevel.Warning);
                                                // The dialog needs both ve and ve2 to be non-null,
                                                // which AddVertex guarantees only once it has passed
                                                // its early checks; otherwise only the log entries
                                                // are written.
                                                if (ve != null)
                                                    if (ve2 != null)
                                                        if (JobDialogs.Ask(() => MessageBoxWindow.Show("Warning, unable to import the dxf object as one quad element because the 4 points aren't in same plane. The dxf object was imported as two vertex elements. Check vertex elements named " + ve.Key.ToString() + " and " + ve2.Key.ToString() + ". For further info see log files.Do you want to show other messages?",
                                                                                  Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                                                            ShowErrMessages = false;
                                            }
                                        }

                                        // Every shape with distinct corners ends here, planar or
                                        // not; only shapes failing the distance tests reach the
                                        // warning below.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                // I'm here because points are coincidents
                if (ShowErrMessages)
                {
                    Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a quad/vertex because points are coincidents", DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _p1.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _p2.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _p3.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _p4.ToString(), DebugLevel.Warning);
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a quad or vertex object because points are coincidents. For further info see log files. Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
            }
        }

        /// <summary>
        /// Variant for shapes read from meshes, with a normal and a thickness per corner. It routes
        /// like the four-point overload, but the kept corners carry their own normals and
        /// thicknesses, the material is always MaterialKey_PolyFaceMesh, and a non-planar shape is
        /// not split, only reported. Normals are not scaled; thicknesses arrive already multiplied
        /// by Scale.
        /// </summary>
        static void AddQuadOrVertex(Collections collections, ReferenceSystem r, netDxf.Vector3 P1, netDxf.Vector3 P2, netDxf.Vector3 P3, netDxf.Vector3 P4, netDxf.Vector3 n1, netDxf.Vector3 n2, netDxf.Vector3 n3, netDxf.Vector3 n4, float t1, float t2, float t3, float t4, float Scale, Objects.Object.Layer layer,
                                            ref int countVertex, ref int countQuad, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages, bool Is3DFace)
        {
            Vector3 _P1 = GetVector3(P1) * Scale;
            Vector3 _P2 = GetVector3(P2) * Scale;
            Vector3 _P3 = GetVector3(P3) * Scale;
            Vector3 _P4 = GetVector3(P4) * Scale;
            Vector3 _n1 = GetVector3(n1);
            Vector3 _n2 = GetVector3(n2);
            Vector3 _n3 = GetVector3(n3);
            Vector3 _n4 = GetVector3(n4);

            // When a collapsing edge is found but the vertex is refused, the method ends without a
            // message, as in the other overload.
            if ((_P1 - _P2).Length() < Operations.ToleranceNode)
            {
                if (AddVertex(collections, r, Scale, _P1, _P3, _P4, _n1, _n3, _n4, t1, t3, t4, layer.MaterialKey_PolyFaceMesh,
                                                               ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                    return;
                }
            }
            else if ((_P2 - _P3).Length() < Operations.ToleranceNode)
            {
                // p2≈p3 drops corner 3 together with its normal and thickness, keeping corners 1,
                // 2 and 4 in that order.
                if (AddVertex(collections, r, Scale, _P1, _P2, _P4, _n1, _n2, _n4, t1, t2, t4, layer.MaterialKey_PolyFaceMesh,
                                                               ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                    return;
                }
            }
            else if ((_P3 - _P4).Length() < Operations.ToleranceNode)
            {
                if (AddVertex(collections, r, Scale, _P1, _P2, _P3, _n1, _n2, _n3, t1, t2, t3, layer.MaterialKey_PolyFaceMesh,
                                                               ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                    return;

                }
            }
            else if ((_P4 - _P1).Length() < Operations.ToleranceNode)
            {
                if (AddVertex(collections, r, Scale, _P1, _P2, _P3, _n1, _n2, _n3, t1, t2, t3, layer.MaterialKey_PolyFaceMesh,
                                                               ref FirstNodeKey, ref LastNodeKey))
                {
                    countVertex++;
                    return;
                }
            }
            else
            {
                if ((_P1 - _P2).Length() > Operations.ToleranceNode)
                {
                    if ((_P2 - _P3).Length() > Operations.ToleranceNode)
                    {
                        if ((_P3 - _P4).Length() > Operations.ToleranceNode)
                        {
                            if ((_P4 - _P1).Length() > Operations.ToleranceNode)
                            {
                                if ((_P2 - _P4).Length() > Operations.ToleranceNode)
                                {
                                    if ((_P1 - _P3).Length() > Operations.ToleranceNode)
                                    { // OK, points aren't coincidents
                                        // tolF and i_fn come back from the plane test and are
                                        // quoted in the warning when the shape is not planar.
                                        if (Operations.IsPointInPlane(Operations.GetPlane(_P1, _P2, _P3), _P4, out float tolF, out float i_fn))
                                        {
                                            var l1 = Vector3.Distance(_P1, _P2);
                                            var l2 = Vector3.Distance(_P2, _P3);
                                            var l3 = Vector3.Distance(_P3, _P4);
                                            var l4 = Vector3.Distance(_P4, _P1);

                                            if ((l1 > Operations.ToleranceNode) && (l2 > Operations.ToleranceNode) && (l3 > Operations.ToleranceNode) && (l4 > Operations.ToleranceNode))
                                            {
                                                // A planar shape with four real edges becomes one
                                                // quad keeping all four normals and thicknesses.
                                                if (AddQuad(collections, r, _P1, _P2, _P3, _P4, _n1, _n2, _n3, _n4, t1, t2, t3, t4, layer.MaterialKey_PolyFaceMesh,
                                                            ref FirstNodeKey, ref LastNodeKey))
                                                    countQuad++;
                                            }
                                            else if ((l1 < Operations.ToleranceNode) || (l2 < Operations.ToleranceNode))
                                            { // add the virtual Vertex
                                                if (AddVertex(collections, r, Scale, _P1, _P3, _P4, _n1, _n3, _n4, t1, t3, t4, layer.MaterialKey_PolyFaceMesh,
                                                              ref FirstNodeKey, ref LastNodeKey))
                                                    countVertex++;
                                            }
                                            else
                                            { //  (l3<ToleranceNode) || (l4<ToleranceNode)
                                                if (AddVertex(collections, r, Scale, _P1, _P2, _P3, _n1, _n2, _n3, t1, t2, t3, layer.MaterialKey_PolyFaceMesh,
                                                              ref FirstNodeKey, ref LastNodeKey))
                                                    countVertex++;
                                            }
                                        }
                                        else
                                        {
                                            // Unlike the four-point overload, nothing is created
                                            // for a non-planar shape here.
                                            if (ShowErrMessages)
                                            {
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a quad because points aren't in same plane", DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _P1.ToString(), DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _P2.ToString(), DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _P3.ToString(), DebugLevel.Warning);
                                                Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _P4.ToString(), DebugLevel.Warning);
                                                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a quad or vertex element because points aren't in same plane: error = " + i_fn.ToString() + " > tollerance plane =" + tolF.ToString() + " for more info see log files.Do you want to show other error messages?",
                                                                          Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                                                {
                                                    ShowErrMessages = false;
                                                }
                                            }
                                        }
                                        // Every shape with distinct corners ends here; only those
                                        // failing the distance tests reach the warning below.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                // I'm here because points are coincidents
                if (ShowErrMessages)
                {
                    Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a quad/vertex element because points are coincidents", DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _P1.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _P2.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _P3.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _P4.ToString(), DebugLevel.Warning);
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a quad/vertex element because points are coincidents: for more info see log files. Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the key of a node at p1, creating one only when
        /// NodeOperations.CatchNodeNearAPoint finds none within DefaultValues.ToleranceNode.
        /// Elements that meet at a point therefore share a node: two quads with a common edge end
        /// up with six nodes, not eight. Every call also updates the first and last key trackers
        /// used later to recompute normals.
        /// </summary>
        private static int AddNode(Collections Collections, Vector3 p1, ref int FirstNodeKey, ref int LastNodeKey)
        {
            // New nodes go on the layer registered for LayerSetting.Node, or on key 1 when
            // getLayerKey returns null.
            var _nodeLayerKey = 1;
            var layerKey = Collections.Layers.getLayerKey(LayerSetting.Node);
            if (layerKey != null) _nodeLayerKey = (int)layerKey;

            Node node = null;
            // The search runs on global, scaled points, since every caller converts before
            // calling; its tolerance is DefaultValues.ToleranceNode, a separate setting from the
            // Operations.ToleranceNode used by the edge checks.
            if (NodeOperations.CatchNodeNearAPoint(ref Collections, p1, out node, DefaultValues.ToleranceNode) == false)
            {
                node = new Node("", p1);
                Logger.Log("ReadDxfFile>AddNode: node not found in " + p1.ToString(), DebugLevel.Info);
            }
            // The insert happens only when the node's key is not yet in the collection, so a node
            // already stored keeps its layer and geometric flag.
            if (!Collections.Nodes.Collection.ContainsKey(node.Key))
            {
                node.LayerKey = _nodeLayerKey;
                node.SetAsGeometric(true);
                Collections.Nodes.Insert(node);
            }

            // FirstNodeKey keeps the first key seen by this import, found or new; LastNodeKey
            // always holds the most recent.
            if (FirstNodeKey == -1) FirstNodeKey = node.Key;
            LastNodeKey = node.Key;

            return node.Key;
        }

        /// <summary>
        /// Validates a 3D face for a geometry slab, scaling the corners first. Edges are counted by
        /// exact non-zero length, not by tolerance: with all four non-zero the fourth corner must
        /// be coplanar, or the face is dropped silently; with three, the plane test is skipped;
        /// with two or fewer, a warning is issued. MaterialKey_Line of the layer is passed to the
        /// inner overload.
        /// </summary>
        static void AddGeometrySlab(Collections collections, ReferenceSystem r, netDxf.Vector3 p1, netDxf.Vector3 p2, netDxf.Vector3 p3, netDxf.Vector3 p4, float Scale, Objects.Object.Layer layer,
                                    ref int countGeometrySlab, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            Vector3 _p1 = GetVector3(p1) * Scale;
            Vector3 _p2 = GetVector3(p2) * Scale;
            Vector3 _p3 = GetVector3(p3) * Scale;
            Vector3 _p4 = GetVector3(p4) * Scale;

            var l1 = Vector3.Distance(_p1, _p2);
            var l2 = Vector3.Distance(_p2, _p3);
            var l3 = Vector3.Distance(_p3, _p4);
            var l4 = Vector3.Distance(_p4, _p1);

            // Example: p3 exactly equal to p4 makes l3 zero and n three, so the plane test is
            // skipped; the inner overload then refuses the face because it rejects any edge
            // shorter than Operations.ToleranceNode, and no warning is shown.
            var n = 0;
            n += l1 > 0 ? 1 : 0;
            n += l2 > 0 ? 1 : 0;
            n += l3 > 0 ? 1 : 0;
            n += l4 > 0 ? 1 : 0;

            if (n > 2)
            {
                if (n == 4)
                    if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(_p1, _p2, _p3), _p4))
                        return;
            }
            else
            {
                if (ShowErrMessages)
                {
                    Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a SurfaceRestraint because points are coincidents", DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _p1.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _p2.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _p3.ToString(), DebugLevel.Warning);
                    Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _p4.ToString(), DebugLevel.Warning);
                    if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a GeometrySlab because 2 or more points are coincidents. For further info see log files. Do you want to show other error messages?",
                                              Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                    {
                        ShowErrMessages = false;
                    }
                }
                return;
            }
            // The count rises only when the inner overload reports a new slab.
            if (AddGeometrySlab(collections, r,
                                                                _p1, _p2, _p3, _p4, layer.MaterialKey_Line,
                                                                ref FirstNodeKey, ref LastNodeKey))
                countGeometrySlab++;

        }


        /// <summary>
        /// Creates a geometry slab from four scaled points in the caller's reference system. Steps
        /// run in a fixed order: cap check, edge check, transform to global, plane test, node
        /// creation, axes, overlap test against every existing slab, insert. Points must arrive
        /// already scaled; only the reference-system transform is applied here.
        /// </summary>
        internal static bool AddGeometrySlab(Collections Collections, ReferenceSystem r,
                                             Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
                                             Int32 MaterialKey,
                                             ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3,and 4 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p3 - p4).Length() < Operations.ToleranceNode ||
                (p4 - p1).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            // The edge check above ran on local points; from here on all points are global.
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);


            // With Ordering.Import false, the plane test runs only once TrySetPlane has a plane,
            // which needs at least two quads or two vertices in the model.
            if (!Ordering.Import)
            {
                // check if all element are in the same plane
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p4, _toll))
                    {
                        // An off-plane corner switches the cap to
                        // DefaultValues.MaxNumOfElementsFromDXF for the rest of the import,
                        // replacing any tighter value computed at the start. Example with a limit
                        // of 500: if 300 elements were created before the first off-plane one, up
                        // to 201 more can follow, since creation stops only once _countElements
                        // exceeds 500.
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }


            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Slab).Value;

            // The layer key above is read with .Value, so the Slab layer setting must exist; a
            // null key throws InvalidOperationException, which inside an import ends it through
            // the outer catch.
            var slab = new GeometrySlab();
            slab.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            slab.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            slab.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            slab.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            // Local axes: origin at p1, n2 along p1→p2, n3 first along p1→p3, n1 their normalised
            // cross product, then n3 recomputed as n1 × n2 so all three are perpendicular.
            // Example: p1 (0,0,0), p2 (2,0,0), p3 (2,1,0) give n2 (1,0,0), n1 (0,0,1) and n3
            // (0,1,0).
            var n2 = p2 - p1;
            var n3 = p3 - p1;
            n2.Normalize();
            n3.Normalize();

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);
            n3.Normalize();

            slab.ReferenceSystem.Set(n2, n3, n1, origin);

            slab.LayerKey = _ElementLayerKey;

            var g = new List<Vector3>();
            var q = new List<Vector3>();
            // Every existing slab is compared with the new one: g holds the existing slab's four
            // node points and q the new slab's, both read back from Nodes. The new slab is refused
            // when the intersection routine reports a non-zero count together with at least three
            // points.
            foreach (var p in Collections.GeometrySlabs.Collection.Values)
            {
                g.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(p.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    g.Add(p1t);
                }
                q.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(slab.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    q.Add(p1t);
                }
                var count = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out var pts, g, q);
                if (count != 0 && pts.Count() >= 3)
                    return false;
            }

            // Check if add method was correct
            if (!GeometrySlabOperations.AddInCollection(ref Collections, slab))
            {
                // The success branch runs when GeometrySlabOperations.AddInCollection returns
                // false; only then does the element count against the cap.
                _countElements++;
                return true;
            }
            else return false;

        }


        /// <summary>
        /// Validates a 3D face for a surface restraint: after scaling, all edges and both diagonals
        /// must exceed Operations.ToleranceNode, otherwise a warning is issued. A non-planar face,
        /// or one the inner overload refuses, returns silently. The restraint's material is the
        /// layer's MaterialKey_Line.
        /// </summary>
        static void AddSurfaceRestraint(Collections collections, ReferenceSystem r, netDxf.Vector3 p1, netDxf.Vector3 p2, netDxf.Vector3 p3, netDxf.Vector3 p4, float Scale, Objects.Object.Layer layer,
                                                    ref int countSurfaceRestraint, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            Vector3 _p1 = GetVector3(p1) * Scale;
            Vector3 _p2 = GetVector3(p2) * Scale;
            Vector3 _p3 = GetVector3(p3) * Scale;
            Vector3 _p4 = GetVector3(p4) * Scale;

            var l1 = Vector3.Distance(_p1, _p2);
            var l2 = Vector3.Distance(_p2, _p3);
            var l3 = Vector3.Distance(_p3, _p4);
            var l4 = Vector3.Distance(_p4, _p1);

            if ((l1 > Operations.ToleranceNode) && (l2 > Operations.ToleranceNode) && (l3 > Operations.ToleranceNode) && (l4 > Operations.ToleranceNode))
            {
                if ((_p2 - _p4).Length() > Operations.ToleranceNode)
                {
                    if ((_p1 - _p3).Length() > Operations.ToleranceNode)
                    {
                        if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(_p1, _p2, _p3), _p4))
                            return;
                        if ((l1 > Operations.ToleranceNode) &&
                            (l2 > Operations.ToleranceNode) &&
                            (l3 > Operations.ToleranceNode) &&
                            (l4 > Operations.ToleranceNode))
                        {
                            if (AddSurfaceRestraint(collections, r,
                                                            _p1, _p2, _p3, _p4, layer.MaterialKey_Line,
                                                            ref FirstNodeKey, ref LastNodeKey))
                                countSurfaceRestraint++;
                        }
                        return;
                    }
                }
            }
            if (ShowErrMessages)
            {
                Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a SurfaceRestraint because points are coincidents", DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _p1.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _p2.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _p3.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _p4.ToString(), DebugLevel.Warning);
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a SurfaceRestraint because points are coincidents. For further info see log files. Do you want to show other error messages?",
                                          Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                {
                    ShowErrMessages = false;
                }
            }
        }

        /// <summary>
        /// Creates a surface restraint with the same steps as the other four-sided elements: cap,
        /// edge check, transform to global, plane test, shared nodes, axes from p1-p2 and p1-p3,
        /// overlap test, insert. It has no parent element and stores MaterialKey as given.
        /// </summary>
        internal static bool AddSurfaceRestraint(Collections Collections, ReferenceSystem r,
                                                 Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
                                                 Int32 MaterialKey,
                                                 ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3,and 4 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p3 - p4).Length() < Operations.ToleranceNode ||
                (p4 - p1).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p4, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }


            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Fiber).Value;

            var srestraint = new SurfaceRestraint();
            srestraint.NodeKeys = new Int32[4];
            srestraint.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            srestraint.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            srestraint.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            srestraint.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            // Same axis construction as for slabs: origin p1, n2 along the first edge, n1 the face
            // normal, n3 perpendicular to both.
            var n2 = p2 - p1;
            var n3 = p3 - p1;
            n2.Normalize();
            n3.Normalize();

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);
            n3.Normalize();

            srestraint.ReferenceSystem.Set(n2, n3, n1, origin);

            srestraint.ParentKey = 0;
            srestraint.ParentType = ElementTypeEnum.None;

            // Set the material key
            srestraint.MaterialKey = MaterialKey;
            srestraint.LayerKey = _ElementLayerKey;



            var g = new List<Vector3>();
            var q = new List<Vector3>();
            // The overlap check compares only with other surface restraints; other element kinds
            // in the same place are not considered.
            foreach (var p in Collections.SurfaceRestraints.Collection.Values)
            {

                g.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(p.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    g.Add(p1t);
                }
                q.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(srestraint.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    q.Add(p1t);
                }
                var count = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out var pts, g, q);
                if (count != 0 && pts.Count() >= 3)
                    return false;
            }
            // Check if add method was correct
            if (!SurfaceRestraintOperations.AddInCollection(ref Collections, srestraint))
            {
                // Counted only when SurfaceRestraintOperations.AddInCollection returns false,
                // which this code takes as success.
                _countElements++;
                return true;
            }
            else return false;

        }




        /// <summary>
        /// Validates a 3D face for a fiber; the checks match the surface-restraint wrapper, but the
        /// material comes from the layer's MaterialKey_3DFace.
        /// </summary>
        static void AddFiber(Collections collections, ReferenceSystem r, netDxf.Vector3 p1, netDxf.Vector3 p2, netDxf.Vector3 p3, netDxf.Vector3 p4, float Scale, Objects.Object.Layer layer,
                                        ref int countFiber, ref int FirstNodeKey, ref int LastNodeKey, ref bool ShowErrMessages)
        {
            Vector3 _p1 = GetVector3(p1) * Scale;
            Vector3 _p2 = GetVector3(p2) * Scale;
            Vector3 _p3 = GetVector3(p3) * Scale;
            Vector3 _p4 = GetVector3(p4) * Scale;

            var l1 = Vector3.Distance(_p1, _p2);
            var l2 = Vector3.Distance(_p2, _p3);
            var l3 = Vector3.Distance(_p3, _p4);
            var l4 = Vector3.Distance(_p4, _p1);

            if ((l1 > Operations.ToleranceNode) && (l2 > Operations.ToleranceNode) && (l3 > Operations.ToleranceNode) && (l4 > Operations.ToleranceNode))
            {
                if ((_p2 - _p4).Length() > Operations.ToleranceNode)
                {
                    if ((_p1 - _p3).Length() > Operations.ToleranceNode)
                    {
                        if (!Matematics.Operations.IsPointInPlane(Matematics.Operations.GetPlane(_p1, _p2, _p3), _p4))
                            return;
                        if ((l1 > Operations.ToleranceNode) &&
                            (l2 > Operations.ToleranceNode) &&
                            (l3 > Operations.ToleranceNode) &&
                            (l4 > Operations.ToleranceNode))
                        {
                            if (AddFiber(collections, r,
                                                            _p1, _p2, _p3, _p4, layer.MaterialKey_3DFace,
                                                            ref FirstNodeKey, ref LastNodeKey))
                                countFiber++;
                        }
                        return;
                    }
                }
            }
            if (ShowErrMessages)
            {
                Logger.Log("in ReadDxfFile>ReadFromFile: Unable to add a fiber because points are coincidents", DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point1 = " + _p1.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point2 = " + _p2.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point3 = " + _p3.ToString(), DebugLevel.Warning);
                Logger.Log("in ReadDxfFile>ReadFromFile: Point4 = " + _p4.ToString(), DebugLevel.Warning);
                if (JobDialogs.Ask(() => MessageBoxWindow.Show("Unable to add a fiber because points are coincidents. For further info see log files. Do you want to show other error messages?",
                                          Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No, true))
                {
                    ShowErrMessages = false;
                }
            }
        }

        /// <summary>
        /// Creates a fiber element. Besides the common checks it requires MaterialKey to name a
        /// FiberMaterial, whose thickness the fiber copies; any other template type returns false
        /// before the points are transformed.
        /// </summary>
        internal static bool AddFiber(Collections Collections, ReferenceSystem r,
                                      Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
                                      Int32 MaterialKey,
                                      ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3,and 4 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p3 - p4).Length() < Operations.ToleranceNode ||
                (p4 - p1).Length() < Operations.ToleranceNode) return false;

            // Check the material is a Fiber Material, if not return
            var _mat = Collections.Templates[MaterialKey] as Objects.Material.FiberMaterial;
            // A template of another type makes the as-cast yield null and the fiber is refused; a
            // layer whose face material is not a fiber material therefore imports no fibers and
            // shows no warning.
            if (_mat == null) return false;

            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p4, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }


            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Fiber).Value;

            var fiber = new Fiber();
            fiber.NodeKeys = new Int32[4];
            fiber.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            fiber.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            fiber.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            fiber.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            var n3 = p3 - p1;
            n2.Normalize();
            n3.Normalize();

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);
            n3.Normalize();

            fiber.ReferenceSystem.Set(n2, n3, n1, origin);

            fiber.ParentKey = 0;
            fiber.ParentTypeElement = ElementTypeEnum.None;
            fiber.MaterialKey = MaterialKey;
            // Thickness comes from the fiber material, not from the layer, so the layer's
            // Thickness setting has no effect on fibers.
            fiber.Thickness = _mat.Thickness;
            fiber.LayerKey = _ElementLayerKey;

            var g = new List<Vector3>();
            var q = new List<Vector3>();
            // Only existing fibers are checked for overlap. Success again means AddInCollection
            // returned false, here the fiber's own method.
            foreach (var p in Collections.Fibers.Collection.Values)
            {
                g.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(p.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    g.Add(p1t);
                }
                q.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(fiber.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    q.Add(p1t);
                }
                var count = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out var pts, g, q);
                if (count != 0 && pts.Count() >= 3)
                    return false;
            }
            // Check if add method was correct
            if (!fiber.AddInCollection())
            {
                _countElements++;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Creates a geometry panel of constant thickness: the same cap, edge, transform, plane and
        /// overlap steps as the other four-sided elements, then both reference systems, the
        /// thickness and the two normals are set before insertion.
        /// </summary>
        internal static bool AddGeometryPanelConstantThickness(Collections Collections, ReferenceSystem r,
                                                               Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
                                                               Single Thickness, Int32 MaterialKey,
                                                               ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3,and 4 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p3 - p4).Length() < Operations.ToleranceNode ||
                (p4 - p1).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p4, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }
            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            var panel = new GeometryPanel();
            panel.NodeKeys = new Int32[4];
            panel.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            panel.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            panel.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            panel.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            var n3 = p3 - p1;
            n2.Normalize();
            n3.Normalize();

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);
            n3.Normalize();

            panel.ReferenceSystem.Set(n2, n3, n1, origin);
            // The alignment reference system starts identical to the element reference system.
            panel.ReferenceSystemAlignment.Set(n2, n3, n1, origin);

            // A constant law with ThicknessTop equal to Thickness gives one thickness over the
            // whole panel.
            panel.ThicknessLaw = ThicknessLawEnum.Constant;
            panel.ThicknessTop = Thickness;
            panel.Thickness = Thickness;

            // Set the material key
            panel.MaterialKey = MaterialKey;
            panel.LayerKey = _ElementLayerKey;

            // Both entries of Normals get the face normal n1, whose sign follows the corner order:
            // listing the corners the other way round flips it.
            panel.Normals[0] = n1;
            panel.Normals[1] = n1;



            var g = new List<Vector3>();
            var q = new List<Vector3>();
            // Only other geometry panels are tested for overlap.
            foreach (var p in Collections.GeometryPanels.Collection.Values)
            {

                g.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(p.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    g.Add(p1t);
                }
                q.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(panel.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    q.Add(p1t);
                }
                var count = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out var pts, g, q);
                if (count != 0 && pts.Count() >= 3)
                    return false;
            }
            // Check if add method was correct
            if (!GeometryPanelOperations.AddInCollection(ref Collections, panel, false))
            {
                _countElements++;
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Creates a quad with one thickness at all four corners and the face normal n1 at each,
        /// after the common cap, edge, transform and plane checks. The object comes from the plugin
        /// manager's Quad factory rather than from a constructor.
        /// </summary>
        internal static bool AddQuad(Collections Collections, ReferenceSystem r,
                                                       Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
                                                       Single Thickness, Int32 MaterialKey,
                                                       ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3,and 4 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p3 - p4).Length() < Operations.ToleranceNode ||
                (p4 - p1).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p4, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }
            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Quad quad = HiStrA.Plugins.Manager.Quad();
            quad.NodeKeys = new Int32[4];
            quad.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            quad.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            quad.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            quad.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            var n3 = p3 - p1;
            n2.Normalize();
            n3.Normalize();

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);
            n3.Normalize();

            quad.ReferenceSystem.Set(n2, n3, n1, origin);

            quad.Thickness = new float[] { Thickness, Thickness, Thickness, Thickness };
            quad.Normal = new Vector3[] { n1, n1, n1, n1 };
            quad.SetNormalUser();

            quad.ParentKey = 0;
            quad.ParentTypeElement = ElementTypeEnum.None;
            quad.MaterialKey = MaterialKey;
            quad.LayerKey = _ElementLayerKey;



            var g = new List<Vector3>();
            var q = new List<Vector3>();
            // New quads are tested against every quad already in the model, so each insert scans
            // the whole quad collection.
            foreach (Quad p in Collections.Quads.Collection.Values)
            {

                g.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(p.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    g.Add(p1t);
                }
                q.Clear();
                for (int l = 0; l < 4; l++)
                {
                    Collections.Nodes.Collection.TryGetValue(quad.NodeKeys[l], out Node myNode);
                    var p1t = myNode.GetAs<Node>().Point;
                    q.Add(p1t);
                }
                var count = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out var pts, g, q);
                if (count != 0 && pts.Count() >= 3)
                    return false;
            }
            // Check if add method was correct
            if (!quad.AddInCollection(false))
            {
                _countElements++;
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Variant for quads read from meshes: each corner keeps its own normal and thickness, and
        /// the normals are oriented to agree with the element's computed face normal before they
        /// are stored.
        /// </summary>
        internal static bool AddQuad(Collections Collections, ReferenceSystem r,
                                     Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4,
                                     Vector3 n1, Vector3 n2, Vector3 n3, Vector3 n4,
                                     Single Thickness1, Single Thickness2, Single Thickness3, Single Thickness4,
                                     Int32 MaterialKey,
                                     ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3,and 4 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p3 - p4).Length() < Operations.ToleranceNode ||
                (p4 - p1).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);
            p4 = r.GetVector3InGlobalReferenceSystem(p4);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p4, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }
            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Quad quad = HiStrA.Plugins.Manager.Quad();
            quad.NodeKeys = new Int32[4];
            quad.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            quad.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            quad.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);
            quad.NodeKeys[3] = AddNode(Collections, p4, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var v2 = p2 - p1;
            var v3 = p3 - p1;
            v2.Normalize();
            v3.Normalize();

            var v1 = Vector3.Cross(v2, v3);
            v1.Normalize();

            v3 = Vector3.Cross(v1, v2);
            v3.Normalize();

            quad.ReferenceSystem.Set(v2, v3, v1, origin);


            quad.Thickness = new float[] { Thickness1, Thickness2, Thickness3, Thickness4 };
            float inv = 1;
            // Only the first corner normal decides the orientation. Example: face normal v1 =
            // (0,0,1) and n1 = (0,0,-1) give a dot product of -1, so all four normals are negated;
            // with n1 = (0,0,1) they are kept. A dot product of exactly 0 keeps them too.
            if (Vector3.Dot(v1, n1) < 0) inv = -1;
            quad.Normal = new Vector3[] { inv * n1, inv * n2, inv * n3, inv * n4 };
            quad.SetNormalUser();

            quad.ParentKey = 0;
            quad.ParentTypeElement = ElementTypeEnum.None;
            quad.MaterialKey = MaterialKey;
            quad.LayerKey = _ElementLayerKey;

            var g = new List<Vector3>();
            var q = new List<Vector3>();
            // The new quad's points are read once before the loop; these lookups use the Nodes
            // indexer instead of TryGetValue.
            for (int i = 0; i < 4; i++)
                q.Add(Collections.Nodes[quad.NodeKeys[i]].Point);
            foreach (Quad p in Collections.Quads.Collection.Values)
            {
                g.Clear();
                for (int i = 0; i < 4; i++)
                    g.Add(Collections.Nodes[p.NodeKeys[i]].Point);
                var count = Matematics.Operations.FindIntersectionBetweenQuadrilaters(out var pts, g, q);
                if (count != 0 && pts.Count() >= 3)
                    return false;
            }
            // Check if add method was correct
            if (!quad.AddInCollection(false))
            {
                _countElements++;
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Creates a triangular vertex element with one thickness and the face normal at all three
        /// corners. _v is set to null first so callers can test it after an early refusal; once
        /// creation has started it holds the new object, even if the insert is then refused.
        /// </summary>
        static bool AddVertex(Collections Collections, ReferenceSystem r,
                                    float Scale,
                                    Vector3 p1, Vector3 p2, Vector3 p3,
                                    Single Thickness, Int32 MaterialKey,
                                    ref int FirstNodeKey, ref int LastNodeKey, out Vertex _v)
        {
            _v = null;

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p1 - p3).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }
            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            // Node keys follow the argument order, so the first point becomes NodeKeys[0] and the
            // origin of the reference system.
            _v = new Vertex();
            _v.NodeKeys = new Int32[3];
            _v.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            _v.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            _v.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            var n3 = p3 - p1;
            n2.Normalize();
            n3.Normalize();

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            n3 = Vector3.Cross(n1, n2);
            n3.Normalize();

            _v.ReferenceSystem.Set(n2, n3, n1, origin);

            // All three corners share the layer thickness and the face normal n1.
            _v.Thickness = new float[] { Thickness, Thickness, Thickness };
            _v.Normal = new Vector3[] { n1, n1, n1 };
            _v.SetNormalUser();

            _v.ParentKey = 0;
            _v.ParentTypeElement = ElementTypeEnum.None;
            _v.MaterialKey = MaterialKey;
            _v.LayerKey = _ElementLayerKey;

            // Check if add method was correct
            if (!VertexOperations.AddInCollection(ref Collections, _v, true))
            {
                _countElements++;
                return true;
            }
            else return false;

        }
        /// <summary>
        /// Vertex variant with a normal and a thickness per corner, used for mesh input;
        /// orientation follows the same first-normal rule as the matching AddQuad overload.
        /// </summary>
        static bool AddVertex(Collections Collections, ReferenceSystem r,
                             float Scale,
                             Vector3 p1, Vector3 p2, Vector3 p3,
                             Vector3 n1, Vector3 n2, Vector3 n3,
                             Single Thickness1, Single Thickness2, Single Thickness3,
                             Int32 MaterialKey,
                             ref int FirstNodeKey, ref int LastNodeKey)
        {

            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1,2,3 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode ||
                (p2 - p3).Length() < Operations.ToleranceNode ||
                (p1 - p3).Length() < Operations.ToleranceNode) return false;


            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1);
            p2 = r.GetVector3InGlobalReferenceSystem(p2);
            p3 = r.GetVector3InGlobalReferenceSystem(p3);

            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p3, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }
            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Panel).Value;

            Vertex vertex = new Vertex();
            vertex.NodeKeys = new Int32[3];
            vertex.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            vertex.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);
            vertex.NodeKeys[2] = AddNode(Collections, p3, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var v2 = p2 - p1;
            var v3 = p3 - p1;
            v2.Normalize();
            v3.Normalize();

            var v1 = Vector3.Cross(v2, v3);
            v1.Normalize();

            v3 = Vector3.Cross(v1, v2);
            v3.Normalize();

            vertex.ReferenceSystem.Set(v2, v3, v1, origin);


            vertex.Thickness = new float[] { Thickness1, Thickness2, Thickness3 };
            // Example: face normal v1 = (0,0,1) and n1 = (0,-0.1,-0.99) give a negative dot
            // product, so all three normals are negated.
            float inv = 1;
            if (Vector3.Dot(v1, n1) < 0) inv = -1;
            vertex.Normal = new Vector3[] { inv * n1, inv * n2, inv * n3 };
            vertex.SetNormalUser();

            vertex.ParentKey = 0;
            vertex.ParentTypeElement = ElementTypeEnum.None;
            vertex.MaterialKey = MaterialKey;
            vertex.LayerKey = _ElementLayerKey;

            // Check if add method was correct
            if (!VertexOperations.AddInCollection(ref Collections, vertex, true))
            {
                _countElements++;
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Ensures _plane is set and reports whether it is. Once set during an import it is never
        /// recomputed; otherwise it is built from the first three nodes of the first quad when
        /// there are at least two quads, and then, when there are at least two vertices, from the
        /// first vertex instead. A model with one quad and one vertex gets no plane, so no plane
        /// test runs.
        /// </summary>
        static bool TrySetPlane(Collections Collections)
        {
            // The all-zero vector means "not yet set"; ReadFromFileThread resets _plane to it at
            // the start of each import.
            var exist = Vector4.Distance(_plane, Vector4.Zero) != 0;//if vector != 0,0,0,0
            if (!exist)
            {
                if (Collections.Quads.Count > 1)
                {
                    Quad q = Collections.Quads.Collection.First().Value.GetAs<Quad>();
                    _plane = Operations.GetPlane(Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point,
                                                Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point,
                                                Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point);
                    exist = true;
                }
                if (Collections.Vertices.Count > 1)
                {
                    Vertex q = Collections.Vertices.Collection.First().Value.GetAs<Vertex>();
                    _plane = Operations.GetPlane(Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point,
                                                Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point,
                                                Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point);
                    exist = true;
                }
            }
            return exist;
        }

        /// <summary>
        /// Reports whether the current model is already non-planar. The reference plane is chosen
        /// as in TrySetPlane, first quad then overridden by first vertex, but kept local; every
        /// node of every quad, vertex, truss and frame is then tested against it with _toll.
        /// Returns false when neither quads nor vertices number more than one, whatever the other
        /// elements look like.
        /// </summary>
        static bool CheckOutOfPlane(Collections Collections)
        {
            var _out = false;
            var plane = new Vector4();
            if (Collections.Quads.Count > 1)
            {
                Quad q = Collections.Quads.Collection.First().Value.GetAs<Quad>();
                plane = Operations.GetPlane(Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point,
                                            Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point,
                                            Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point);
                _out = true;
            }
            if (Collections.Vertices.Count > 1)
            {
                Vertex q = Collections.Vertices.Collection.First().Value.GetAs<Vertex>();
                plane = Operations.GetPlane(Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point,
                                            Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point,
                                            Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point);
                _out = true;
            }
            // The flag is reused: so far true only meant a plane was found, so it is cleared
            // before the scan and ends true only if some element leaves the plane.
            if (_out)
            {
                _out = false;
                foreach (Quad q in Collections.Quads.Collection.Values)
                {
                    Vector3 p1 = Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point;
                    Vector3 p2 = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                    Vector3 p3 = Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point;
                    Vector3 p4 = Collections.Nodes.Get(q.NodeKey4).GetAs<Node>().Point;
                    if (!Operations.IsPointInPlane(plane, p1, _toll) ||
                        !Operations.IsPointInPlane(plane, p2, _toll) ||
                        !Operations.IsPointInPlane(plane, p3, _toll) ||
                        !Operations.IsPointInPlane(plane, p4, _toll))
                        _out = true;
                }
                foreach (Vertex v in Collections.Vertices.Collection.Values)
                {
                    Vector3 p1 = Collections.Nodes.Get(v.NodeKey1).GetAs<Node>().Point;
                    Vector3 p2 = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;
                    Vector3 p3 = Collections.Nodes.Get(v.NodeKey3).GetAs<Node>().Point;
                    if (!Operations.IsPointInPlane(plane, p1, _toll) ||
                        !Operations.IsPointInPlane(plane, p2, _toll) ||
                        !Operations.IsPointInPlane(plane, p3, _toll))
                        _out = true;
                }
                foreach (Truss v in Collections.Truss.Collection.Values)
                {
                    Vector3 p1 = Collections.Nodes.Get(v.NodeKey1).GetAs<Node>().Point;
                    Vector3 p2 = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;
                    if (!Operations.IsPointInPlane(plane, p1, _toll) ||
                        !Operations.IsPointInPlane(plane, p2, _toll))
                        _out = true;
                }
                foreach (Frame v in Collections.Frames.Collection.Values)
                {
                    Vector3 p1 = Collections.Nodes.Get(v.NodeKey1).GetAs<Node>().Point;
                    Vector3 p2 = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;
                    if (!Operations.IsPointInPlane(plane, p1, _toll) ||
                        !Operations.IsPointInPlane(plane, p2, _toll))
                        _out = true;
                }
            }
            return _out;
        }


        /// <summary>
        /// Creates a geometry line restraint between two local, unscaled points: each is
        /// transformed to global and then multiplied by Scale, so with an identity system and Scale
        /// 1000 the point (1,2,0) becomes (1000,2000,0). The coincidence test runs before scaling,
        /// on the raw points.
        /// </summary>
        private static bool AddLineRestraint(Collections Collections, ReferenceSystem r, float Scale, Vector3 p1, Vector3 p2, Int32 MaterialKey, float Thickness, ref int FirstNodeKey, ref int LastNodeKey)
        {
            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1 and 2 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode) return false;

            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1) * Scale;
            p2 = r.GetVector3InGlobalReferenceSystem(p2) * Scale;


            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }

            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Restraint).Value;//NOn è detto che esista

            var l = new Objects.GeometryLineRestraint();
            l.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            l.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            n2.Normalize();

            var n3 = new Vector3();
            // The second axis is minus the cross product of global Z with the line direction. For
            // a line along X, n2 = (1,0,0), Z × n2 = (0,1,0), so n3 = (0,-1,0) and n1 = n3 × n2 =
            // (0,0,1). For a line within DefaultValues.MesherAngularToll of vertical the cross
            // product is too short and n3 falls back to global Y; an upward line then gets n1 = Y
            // × Z = (1,0,0).
            n3 = -Vector3.Cross(Vector3.UnitZ, n2);
            if (n3.Length() < DefaultValues.MesherAngularToll) n3 = Vector3.UnitY;

            var n1 = Vector3.Cross(n3, n2);
            n1.Normalize();

            // The axes are passed as n2, n1, n3, a different order from trusses and frames (n2,
            // n3, n1); n3 is also the normal set at both ends below.
            l.ReferenceSystem.Set(n2, n1, n3, origin);


            l.SetNormal(0, n3);
            l.SetNormal(1, n3);

            l.H = Thickness / 4;
            l.B = Thickness;
            l.K = new double[] { -1, -1, -1, -1, -1, -1 };//ROtazioni assolute invece di quelle riferite all'elemento

            l.ParentKey = 0;
            l.ParentType = ElementTypeEnum.None;
            l.LayerKey = _ElementLayerKey;

            // Check if add method was correct
            if (!GeometryLineRestraintOperations.AddInCollection(ref Collections, l))
            {
                _countElements++;
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Creates a truss from two local points, transformed to global and then scaled. The
        /// material named by MaterialKey must belong to the steel purpose group for truss
        /// properties, otherwise nothing is created and the caller's counter is unchanged.
        /// ModelDesigner.TrussResistsCompression is copied onto the new truss.
        /// </summary>
        private static bool AddTruss(Collections Collections, ReferenceSystem r, float Scale,
                                     Vector3 p1, Vector3 p2, Int32 MaterialKey, float Area,
                                     ref int FirstNodeKey, ref int LastNodeKey)
        {
            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1 and 2 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode) return false;

            // The template is cast with as and GetPurposeType is called on the result, so
            // MaterialKey must name a MaterialBase template.
            var m = Collections.Templates[MaterialKey] as Objects.Material.MaterialBase;
            var purposeType = m.GetPurposeType();
            var IsTruss = PurposeTypeManager.SamePurposeTypeGroupForPropertyControlTruss(purposeType, PurposeTypeEnum.SteelMaterial);
            if (!IsTruss) return false;

            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1) * Scale;
            p2 = r.GetVector3InGlobalReferenceSystem(p2) * Scale;


            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }

            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Truss).Value;//NOn è detto che esista

            var Truss = new Objects.Truss();
            Truss.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            Truss.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            n2.Normalize();

            var n3 = new Vector3();
            // For a line along X, n3 = Z × X = (0,1,0) and n1 = n2 × n3 = (0,0,1). A line within
            // DefaultValues.MesherAngularToll of vertical falls back to n3 = global Y, which gives
            // n1 = Z × Y = (-1,0,0) for an upward line.
            n3 = Vector3.Cross(Vector3.UnitZ, n2);
            if (n3.Length() < DefaultValues.MesherAngularToll) n3 = Vector3.UnitY;

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();

            Truss.ReferenceSystem.Set(n2, n3, n1, origin);

            Truss.ParentKey = 0;
            Truss.ParentTypeElement = ElementTypeEnum.None;
            Truss.MaterialKey = MaterialKey;
            Truss.A = Area;
            Truss.ResistsCompression = ModelDesigner.TrussResistsCompression;
            Truss.LayerKey = _ElementLayerKey;

            // Check if add method was correct
            if (!TrussOperations.AddInCollection(ref Collections, Truss, true))
            {
                _countElements++;
                return true;
            }
            else return false;


        }

        /// <summary>
        /// Creates a frame from two local points, transformed to global and then scaled, after
        /// checking that the material's purpose belongs to the steel group for frame sections. The
        /// section does not come from the layer: every imported frame gets
        /// ModelDesigner.SectionTemplateKey and five sections.
        /// </summary>
        private static bool AddFrame(Collections Collections, ReferenceSystem r, float Scale,
                                     Vector3 p1, Vector3 p2, Int32 MaterialKey, float Area,
                                     ref int FirstNodeKey, ref int LastNodeKey)
        {
            // Check that there is the capability to create one more element
            if (_countElements > _maxNumForImports) return false;

            // Point1 and 2 are coincidents
            if ((p1 - p2).Length() < Operations.ToleranceNode) return false;


            var m = Collections.Templates[MaterialKey] as Objects.Material.MaterialBase;
            var purposeType = m.GetPurposeType();
            var IsFrame = PurposeTypeManager.SamePurposeTypeGroupForFrameSection(purposeType, PurposeTypeEnum.SteelMaterial);
            if (!IsFrame) return false;

            // put all the points in global coordinates
            p1 = r.GetVector3InGlobalReferenceSystem(p1) * Scale;
            p2 = r.GetVector3InGlobalReferenceSystem(p2) * Scale;


            // check if all element are in the same plane
            if (!Ordering.Import)
            {
                if (TrySetPlane(Collections))
                {
                    if (!Matematics.Operations.IsPointInPlane(_plane, p1, _toll) ||
                        !Matematics.Operations.IsPointInPlane(_plane, p2, _toll))
                    {
                        _maxNumForImports = DefaultValues.MaxNumOfElementsFromDXF;
                        _outOfPlaneElements = true;
                        // Check that there is the capability to create one more element
                        if (_countElements > _maxNumForImports) return false;
                    }
                }
            }
            // Create the element
            var _ElementLayerKey = Collections.Layers.getLayerKey(LayerSetting.Frame).Value;//NOn è detto che esista

            var f = new Objects.Frame();
            f.NodeKeys[0] = AddNode(Collections, p1, ref FirstNodeKey, ref LastNodeKey);
            f.NodeKeys[1] = AddNode(Collections, p2, ref FirstNodeKey, ref LastNodeKey);

            // set reference System
            var origin = p1;
            var n2 = p2 - p1;
            n2.Normalize();

            var n3 = new Vector3();
            n3 = Vector3.Cross(Vector3.UnitZ, n2);
            if (n3.Length() < DefaultValues.MesherAngularToll) n3 = Vector3.UnitY;

            var n1 = Vector3.Cross(n2, n3);
            n1.Normalize();


            f.ReferenceSystem.Set(n2, n3, n1, origin);

            f.LocalAxesAngle = 0;
            f.ParentKey = 0;
            f.ParentTypeElement = ElementTypeEnum.None;
            f.NSections = 5;
            f.SectionTemplateKey = ModelDesigner.SectionTemplateKey;
            f.L = (p1 - p2).Length();
            f.LayerKey = _ElementLayerKey;

            // The state object is built once every property of the frame is set, just before the
            // frame is offered to FrameOperations.AddInCollection.
            f.Status = new FrameState(f, false);
            // Check if add method was correct
            if (!FrameOperations.AddInCollection(f))
            {
                _countElements++;
                return true;
            }
            else return false;


        }
    }
}
