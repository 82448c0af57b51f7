/*
 * Rebuilds names in a loaded Model from the NLDA partition .dat files found through
 * MVCManager.GetDBresults, and builds the per-combination solver file names. ReadFileDatPartition
 * reads every partition file twice. The first pass names each node's NodeC from the node section
 * and names joints from their connectivity lines. The second pass names frames. Both passes match
 * file lines to model objects either by position or by the two NodeC at their ends, with GetArray
 * splitting each data line into fields. The NodeC Status.Processed flag is state shared between
 * the node lines of pass 1, and it is cleared once both passes end.
 */
using ModelLibrary;
using System;
using System.IO;
using System.Linq;
using UtilityLibrary.IO;
using Microsoft.Xna.Framework;
using Objects;
using Objects.ComputationalElements;

namespace SollaRia
{
    public class Helper
    {
        /// <summary>
        /// The solver files of one analysis combination, without extension: the analysis name, and
        /// from combination 2 on "_" and the combination, so each combination keeps its own files.
        /// </summary>
        public static string AnalysisFileName(string analysisName, int combination)
        {
            // Example: ("Run", 1) gives "Run" and ("Run", 3) gives "Run_3"; a combination of zero
            // or less also gets no suffix.
            return analysisName + (combination > 1 ? "_" + combination : "");
        }

        /// <summary>
        ///     Ricostruzione dei nomi nodi a partire da Datfile
        /// </summary>
        /// <param name="model">Modello del progetto da aggiornare</param>
        /// <param name="filename">Path al file Dat da cui estrarre i nomi</param>
        /// <param name="N">Numero di partizioni della POR</param>
        public void ReadFileDatPartition(Model model, String filename, int N)
        {
            // Pass 1 must finish over all N files before pass 2 starts, because frame lines look
            // up their ends with NodeC.GetFirstKey on text fields of the line. Running pass 1
            // first means every NodeC name and swap it writes, from any partition, is in place
            // before those lookups. An N of zero or less reads no file.
            for (var id = 1; id <= N; id++)
            {
                Console.WriteLine("Step1 - id=" + id);
                ReadFileDatPartition1(model, filename, id);
            }
            for (var id = 1; id <= N; id++)
            {
                Console.WriteLine("Step2 - id=" + id);
                ReadFileDatPartition2(model, filename, id);
            }
            
            // Clears the flag that pass 1 uses to hand out a node's two NodeC in turn; if it
            // stayed set, a later call would find both NodeC already processed and log Error 100
            // instead of naming them.
            foreach (var n in model.Collections.NodeC.Collection.Values)
            {
                n.Status.Processed = false;
            }
        }

        /// <summary>
        ///     Ricostruzione dei nomi nodi a partire da Datfile
        /// </summary>
        /// <param name="model">Modello del progetto da aggiornare</param>
        /// <param name="filename">Path al file Dat da cui estrarre i nomi</param>
        private void ReadFileDatPartition1(Model model, String filename, int id)
        {
            Node node = null;
            // Ids from ReadFileDatPartition start at 1, so they take the numbered form: id 7 reads
            // ...\NLDA#007.dat, and only an id of 0 or less reads ...\NLDA.dat.
            var path_DatFile = MVCManager.GetDBresults(filename) + "\\NLDA";
            if (id > 0)
            {
                path_DatFile += "#" + id.ToString("000") + ".dat";
            }
            else
            {
                path_DatFile += ".dat";
            }
            var content = 0;
            string line;
            string[] fields;
            var step = 0;
            var readingType = FileDatEnum.none;

            // A header line picks the section in readingType and resets step, which then counts
            // lines since that header: the header itself leaves step at 1, so the first line after
            // it is read with step 1. A line containing "# ========" closes the section only once
            // step is above 1, so a separator right after the header does not end it.
            using (var file = new StreamReader(path_DatFile))
            {
                while ((line = file.ReadLine()) != null)
                {
                    if (line.Equals("# Structural nodes"))
                    {
                        step = 0;
                        readingType = FileDatEnum.node;
                    }
                    else if (line.Contains("# ========") && step > 1)
                    {
                        step = 0;
                        readingType = FileDatEnum.none;
                    }
                    else if (line.Equals("# FRAME ELEMENT.CONNECTIVITY"))
                    {
                        step = 0;
                        readingType = FileDatEnum.frame;
                    }
                    else if (line.Equals("# Joint ELEMENT.CONNECTIVITY"))
                    {
                        step = 0;
                        readingType = FileDatEnum.joint;
                    }
                    // Lines starting with '#', headers included, carry no data; frame lines reach
                    // the default case here and are left to pass 2.
                    if (step > 0 && line.FirstOrDefault() != '#')
                    {
                        switch (readingType)
                        {
                            case FileDatEnum.node:
                                // Node data starts at step 5, skipping the four lines after the
                                // header.
                                if (step <= 4)
                                    break;
                                fields = GetArray(line);
                                int ncDatKey;
                                if (!int.TryParse(fields[0], out ncDatKey))
                                {
                                    break;
                                }
                                // Coordinates are read with the invariant culture, so '.' is the
                                // decimal mark whatever the machine locale, then scaled by 0.1
                                // before matching: the line "12 100.0 50.0 0.0" looks for a model
                                // node within 0.1 of (10, 5, 0) and hands the text "12" out as a
                                // NodeC name.
                                var point = 0.1f * new Vector3(float.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(fields[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(fields[3], System.Globalization.CultureInfo.InvariantCulture));
                                ModelManagement.GeometryElementsOperations.NodeOperations.CatchNodeNearAPoint(ref model.Collections, point, out node, 0.1f);
                                if (node == null)
                                {
                                    break;
                                }

                                // A node with one NodeC takes the line's label directly. With two,
                                // the first line at that position names the first unprocessed
                                // NodeC and a later line names the other, so their order is
                                // arbitrary and the joint lines below may swap them. A third match
                                // logs Error 100, and nodes with no NodeC or more than two are
                                // left unnamed.
                                var ncConnected = node.NodecConnected.ToList();
                                if (ncConnected.Count == 1)
                                {
                                    var ncKey = ncConnected[0];
                                    if (!model.Collections.NodeC.ContainsKey(ncKey))
                                        break;
                                    model.Collections.NodeC.Get(ncKey).GetAs<NodeC>().Name = fields[0];
                                }
                                else if (ncConnected.Count == 2)
                                {
                                    var ncKey = ncConnected[0];
                                    if (!model.Collections.NodeC.ContainsKey(ncKey))
                                        break;
                                    var nc = model.Collections.NodeC.Get(ncKey).GetAs<NodeC>();
                                    if (!nc.Status.Processed)
                                    {
                                        nc.Name = fields[0];
                                        nc.Status.Processed = true;
                                    }
                                    else
                                    {
                                        ncKey = ncConnected[1];
                                        if (!model.Collections.NodeC.ContainsKey(ncKey))
                                            break;
                                        nc = model.Collections.NodeC.Get(ncKey).GetAs<NodeC>();
                                        if (!nc.Status.Processed)
                                        {
                                            nc.Name = fields[0];
                                            nc.Status.Processed = true;
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error 100",EventLoggerAndDebug.DebugLevel.Error);
                                        }
                                    }
                                }

                                break;
                            case FileDatEnum.joint:
                                // Joint data starts at step 2, one line after the header. Field 0
                                // is the joint label without its first character ("X15" gives
                                // "15"), and fields 2 and 3 name the NodeC at its two ends.
                                if (step <= 1)
                                {
                                    break;
                                }
                                fields = GetArray(line);
                                var name = fields[0].Remove(0, 1);
                                var nodeCk1 = model.Collections.NodeC.GetFirstKey(fields[2]);
                                var nodeCk2 = model.Collections.NodeC.GetFirstKey(fields[3]);
                                // A key of 0 from GetFirstKey is taken as not found; each missing
                                // end is logged and the joint is left unnamed.
                                if (nodeCk1 == 0)
                                {
                                    EventLoggerAndDebug.Logger.Log("Error 200: jointName = " + fields[0] + ". nc1 not found. "+line,EventLoggerAndDebug.DebugLevel.Error);
                                }
                                if (nodeCk2 == 0)
                                {
                                    EventLoggerAndDebug.Logger.Log("Error 300: jointName = " + fields[0] + ". nc2 not found. "+line,EventLoggerAndDebug.DebugLevel.Error);
                                }
                                if (nodeCk1 > 0 && nodeCk2 > 0)
                                {
                                    var jointKey = model.Collections.Joints.GetFirstKey(nodeCk1, nodeCk2);
                                    if (jointKey > 0)
                                    {
                                        var joint = model.Collections.Joints.Get(jointKey).GetAs<Joint>();
                                        joint.Name = name;
                                        // If the joint stores its ends the other way round, the
                                        // two NodeC names are swapped, so NodeCKey1 ends up
                                        // carrying the name from field 2 and NodeCKey2 the one
                                        // from field 3, as in the file. Any other mismatch only
                                        // logs Error 400, after the joint has already been
                                        // renamed.
                                        if (joint.NodeCKey1 != nodeCk1 || joint.NodeCKey2 != nodeCk2)
                                        {
                                            if (joint.NodeCKey1 == nodeCk2 && joint.NodeCKey2 == nodeCk1)
                                            {
                                                var nc1 = model.Collections.NodeC.Get(nodeCk1).GetAs<NodeC>();
                                                var nc2 = model.Collections.NodeC.Get(nodeCk2).GetAs<NodeC>();
                                                var nc1Name = nc1.Name;
                                                nc1.Name = nc2.Name;
                                                nc2.Name = nc1Name;
                                            }
                                            else
                                            {
                                                EventLoggerAndDebug.Logger.Log("Error 400",EventLoggerAndDebug.DebugLevel.Error);
                                            }
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    content++;
                    step++;
                }
            }
        }
        /// <summary>
        /// Pass 2 tracks sections the same way as pass 1 but acts only on frame connectivity lines
        /// from step 2 on, naming each frame found between the two NodeC of its line through the
        /// names pass 1 set.
        /// </summary>
        private void ReadFileDatPartition2(Model model, String filename, int id)
        {
            var path_DatFile = MVCManager.GetDBresults(filename) + "\\NLDA";
            if (id > 0)
            {
                path_DatFile += "#" + id.ToString("000") + ".dat";
            }
            else
            {
                path_DatFile += ".dat";
            }
            var content = 0;
            string line;
            string[] fields;
            var step = 0;
            var readingType = FileDatEnum.none;

            using (var file = new StreamReader(path_DatFile))
            {
                while ((line = file.ReadLine()) != null)
                {
                    if (line.Equals("# Structural nodes"))
                    {
                        step = 0;
                        readingType = FileDatEnum.node;
                    }
                    else if (line.Contains("# ========") && step > 1)
                    {
                        step = 0;
                        readingType = FileDatEnum.none;
                    }
                    else if (line.Equals("# FRAME ELEMENT.CONNECTIVITY"))
                    {
                        step = 0;
                        readingType = FileDatEnum.frame;
                    }
                    else if (line.Equals("# Joint ELEMENT.CONNECTIVITY"))
                    {
                        step = 0;
                        readingType = FileDatEnum.joint;
                    }
                    // Lines of the node and joint sections only move the section state in this
                    // pass.
                    if (step > 0 && line.FirstOrDefault() != '#' && readingType == FileDatEnum.frame && step > 1)
                    {
                        fields = GetArray(line);
                        // Frame lines share the joint layout: the label without its first
                        // character, with the end NodeC in fields 2 and 3.
                        var name = fields[0].Remove(0, 1);
                        var nodeCk1 = model.Collections.NodeC.GetFirstKey(fields[2]);
                        var nodeCk2 = model.Collections.NodeC.GetFirstKey(fields[3]);
                        if (nodeCk1 == 0)
                        {
                            EventLoggerAndDebug.Logger.Log("Error 200: frameName = " + name + ". Nc1 not found. "+line,EventLoggerAndDebug.DebugLevel.Error);
                        }
                        if (nodeCk2 == 0)
                        {
                            EventLoggerAndDebug.Logger.Log("Error 300: frameName = " + name + ". Nc2 not found. "+line,EventLoggerAndDebug.DebugLevel.Error);
                        }
                        if (nodeCk1 > 0 && nodeCk2 > 0)
                        {
                            var frameKey = model.Collections.Frames.GetFirstKey(nodeCk1, nodeCk2);
                            if (frameKey > 0)
                            {
                                var beam = model.Collections.Frames.Get(frameKey).GetAs<Frame>();
                                beam.Name = name;
                                // A frame stored in reverse order gets the same NodeC name swap as
                                // joints do in pass 1, here with a warning logged at error level.
                                if (beam.NodeCKey1 != nodeCk1 || beam.NodeCKey2 != nodeCk2)
                                {
                                    if (beam.NodeCKey1 == nodeCk2 && beam.NodeCKey2 == nodeCk1)
                                    {
                                        EventLoggerAndDebug.Logger.Log("Warning 100: Sto scambiando i soprannomi dei nodeC, strano???",EventLoggerAndDebug.DebugLevel.Error);
                                        var nc1 = model.Collections.NodeC.Get(nodeCk1).GetAs<NodeC>();
                                        var nc2 = model.Collections.NodeC.Get(nodeCk2).GetAs<NodeC>();
                                        var nc1Name = nc1.Name;
                                        nc1.Name = nc2.Name;
                                        nc2.Name = nc1Name;
                                    }
                                    else
                                    {
                                        EventLoggerAndDebug.Logger.Log("Error 400",EventLoggerAndDebug.DebugLevel.Error);
                                    }
                                }
                            }
                        }
                    }
                    step++;
                    content++;
                }
            }
        }

        /// <summary>
        /// Each Replace halves runs of spaces (n spaces become n/2 rounded up), so four rounds
        /// collapse runs of up to 16 spaces to one: "  12   1.5  2.0" becomes ["12", "1.5", "2.0"].
        /// Longer runs leave empty fields, and tabs are not split on, which would shift the field
        /// indices the readers rely on.
        /// </summary>
        private static string[] GetArray(string line)
        {
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Replace("  ", " ");
            line = line.Trim();
            return line.Split(' ');
        }
    }
}
