/*
 * Rebuilds the computational mesh for every geometry element flagged as modified, then raises
 * EndTaskEvent. UpdateComputationalModel stores the collections in a static field, sets the
 * _updating flag and suspends element events. It then starts a fixed chain of stage methods; each
 * stage wraps every flagged element of one kind in a task, runs the tasks one after another, and
 * calls the next stage. A geometry task deletes the element's old computational elements, gets new
 * ones from a type-specific mesher, and merges them into the model, snapping nodes and remapping
 * keys. The last stage, or UpdateModel after a failed stage, resets both flags and raises the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

using Microsoft.Xna.Framework;

using KeyElementTypePair = UtilityLibrary.KeyElementTypePair;
using ElementType = UtilityLibrary.Tipi.ElementTypeEnum;

using Objects;
using Objects.Object;
using Objects.ComputationalElements;

using ModelLibrary;

using ModelMeshers = ModelManagement.Mesher;



namespace ModelManagement
{
	/// <summary>
	/// Static coordinator: its state is the two static fields below plus Element.SuspendEvents, so
	/// only one update is tracked at a time. The stage methods read the collections from the static
	/// field rather than from a parameter.
	/// </summary>
	public static class ModelMesher
	{
		/// <summary>
		/// True from the start of UpdateModel until Dispose. While it is true,
		/// UpdateComputationalModel ignores new requests.
		/// </summary>
		private static bool _updating;

		/// <summary>
		/// Set by UpdateModel and read by every stage method. It keeps referring to the last
		/// updated collections after the run has ended.
		/// </summary>
		private static Collections _collections;

		/// <summary>
		/// Handlers take no arguments, so a subscriber learns only that the chain ended, not which
		/// elements were meshed or whether a stage failed.
		/// </summary>
		public delegate void EndTaskEventHandler();
		public static event EndTaskEventHandler EndTaskEvent;

		/// <summary>
		/// Called only from EndOperations, after Dispose, so handlers run with _updating already
		/// false and element events resumed. AreTasksEnabled returns false at that point, so a
		/// handler may start a new update.
		/// </summary>
		private static void EndTask()
		{
			// With no subscribers the event field is null, and invoking it would throw
			// NullReferenceException; the check skips the call in that case.
			if (EndTaskEvent != null)
			{
				EndTaskEvent();
			}
		}

		/// <summary>
		/// Entry point. The parameter has the same name as the static field and hides it here;
		/// UpdateModel copies it into the field. A call made while _updating is true returns at
		/// once, without queueing the request and without raising EndTaskEvent.
		/// </summary>
		public static void UpdateComputationalModel(Collections _collections)
		{
			if (!ModelMesher.AreTasksEnabled())
			{
				// Set before any stage runs and cleared only by Dispose, so it stays set for the
				// whole chain, including the meshing and merging of every element.
				Element.SuspendEvents = true;
				ModelMesher.UpdateModel(_collections);
			}
		}

		/// <summary>
		/// Public reset of both flags, also used by EndOperations at the end of each run. While
		/// _updating is false, UpdateComputationalModel accepts a new request, so resetting during
		/// a run lets a second chain start.
		/// </summary>
		public static void Dispose()
		{
			_updating = false;
			Element.SuspendEvents = false;
		}

		/// <summary>
		/// Reports _updating, which UpdateModel sets and only Dispose clears. It is true exactly
		/// while a chain is in progress.
		/// </summary>
		public static bool AreTasksEnabled()
		{
			return _updating;
		}

		/// <summary>
		/// Shared end of a run. It is called by the point-restraint stage when the chain completes,
		/// and by UpdateModel when a stage has stopped the chain early.
		/// </summary>
		private static void EndOperations()
		{
			// Dispose comes first so that EndTask handlers already see the finished state.
			ModelMesher.Dispose();
			ModelMesher.EndTask();
		}

		/// <summary>
		/// Runs the whole chain synchronously on the caller's thread. Each stage calls the next one
		/// from inside its own try block, so control comes back here only after every stage has run
		/// or one of them has failed.
		/// </summary>
		private static void UpdateModel(Collections _collections)
		{
			// Copied into the static field before the first stage, because every stage reads
			// _collections from the field.
			ModelMesher._collections = _collections;
			ModelMesher._updating = true;
			// The indirect selection is emptied before any stage deletes and recreates
			// computational elements.
			ModelSelector.CollectionsIndirectSelected.Clear();
			// Stage methods take (sender, ElapsedEventArgs) parameters. Here they are called
			// directly with nulls, and each stage only passes the two arguments on to the next
			// stage.
			ModelMesher._taskWatchControllerArchUpdateGeometry_start(null, null);
			// A stage that fails logs and stops the chain before its last stage ends the update;
			// ended here instead, the next update is not refused and element events resume.
			if (ModelMesher._updating)
				ModelMesher.EndOperations();
		}

        #region Arco

        /// <summary>
        /// First stage: arches. Every stage follows this pattern: select the keys of flagged
        /// elements, mesh each element through a task, then call the next stage from inside the try
        /// block. An exception anywhere in a stage is therefore logged and the stages after it are
        /// skipped.
        /// </summary>
        private static void _taskWatchControllerArchUpdateGeometry_start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The query is deferred. Count() walks the collection once and the foreach walks
                // it again, testing each IsGeometryModified flag just before that element is
                // meshed. A finished task clears its element's flag, so the next run skips that
                // element.
                var arcoKeys = _collections.Archs.Collection.Values.Where(arco => arco.IsGeometryModified).Select(arco => arco.Key);
                // NT is the number of flagged arches. For example, three modified arches give
                // NumeroTasks 3 on each of the three tasks, while Taskid holds each arch's own
                // key.
                int NT = arcoKeys.Count();

                foreach (int k in arcoKeys)
                {
                    // GetAs<Arch> gives the typed instance. StartUpdate dispatches on its runtime
                    // type and so reaches StartUpdateArco.
                    Arch arco = _collections.Archs.Collection[k].GetAs<Arch>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = arco,
                        NumeroTasks = NT,
                        Taskid = k
                    };

                    // Synchronous: StartUpdate blocks on the mesher task's Result and finishes the
                    // merge before returning, so arches are meshed one after another in the order
                    // the collection enumerates them.
                    task.StartUpdate(_collections);
                }

                // The barrel vault stage is reached only if no arch threw.
                _taskWatchControllerGeometryVaultUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                // Catches any exception from an arch, including a mesher failure rethrown by
                // Task.Result as AggregateException. Arches after the failing one keep their flags
                // set for the next run.
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerArchUpdateGeometry_start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Volte

        /// <summary>
        /// Barrel vault stage. It uses the same pattern as the arch stage and is followed by
        /// domical vaults.
        /// </summary>
        private static void _taskWatchControllerGeometryVaultUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Flagged barrel vaults are merged with geometry panels and line restraints as
                // well; see the flags in StartUpdateBarrelVault.
                var vaultKeys = _collections.BarrelVaults.Collection.Values
                                                              .Where(vault => vault.IsGeometryModified)
                                                              .Select(vault => vault.Key);
                int NT = vaultKeys.Count();

                foreach (int key in vaultKeys)
                {
                    BarrelVault vault = _collections.BarrelVaults.Collection[key].GetAs<BarrelVault>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = vault,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // The domical vault stage is reached only if every barrel vault was meshed without
                // an exception.
                _taskWatchControllerDomicalVaultUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryVaultUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Domical vault stage, followed by cloister vaults.
        /// </summary>
        private static void _taskWatchControllerDomicalVaultUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Domical vaults are the only element kind whose merge also inserts PConstraint
                // elements (see StartUpdateDomicalVault).
                var vaultKeys = _collections.DomicalVaults.Collection.Values
                                                              .Where(vault => vault.IsGeometryModified)
                                                              .Select(vault => vault.Key);
                int NT = vaultKeys.Count();

                foreach (int key in vaultKeys)
                {
                    DomicalVault vault = _collections.DomicalVaults.Collection[key].GetAs<DomicalVault>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = vault,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the cloister vault stage with the same sender and arguments.
                _taskWatchControllerCloisterVaultUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerDomicalVaultUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Cloister vault stage, followed by the SpecchioVault stage.
        /// </summary>
        private static void _taskWatchControllerCloisterVaultUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Same selection as the other vault stages. A cloister vault that is not flagged
                // keeps its current computational elements untouched.
                var vaultKeys = _collections.CloisterVaults.Collection.Values
                                                              .Where(vault => vault.IsGeometryModified)
                                                              .Select(vault => vault.Key);
                int NT = vaultKeys.Count();

                foreach (int key in vaultKeys)
                {
                    CloisterVault vault = _collections.CloisterVaults.Collection[key].GetAs<CloisterVault>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = vault,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the SpecchioVault stage.
                _taskWatchControllerSpecchioVaultUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerCloisterVaultUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// SpecchioVault stage, followed by cross vaults.
        /// </summary>
        private static void _taskWatchControllerSpecchioVaultUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Selection by IsGeometryModified only. Its merge uses the same four flags as
                // cloister vaults and domes.
                var vaultKeys = _collections.SpecchioVaults.Collection.Values
                                                              .Where(vault => vault.IsGeometryModified)
                                                              .Select(vault => vault.Key);
                int NT = vaultKeys.Count();

                foreach (int key in vaultKeys)
                {
                    SpecchioVault vault = _collections.SpecchioVaults.Collection[key].GetAs<SpecchioVault>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = vault,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the cross vault stage.
                _taskWatchControllerCrossVaultUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerSpecchioVaultUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Cross vault stage, the last vault kind, followed by domes.
        /// </summary>
        private static void _taskWatchControllerCrossVaultUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Cross vaults are the only kind merged with updInternalConstraint set, so their
                // internal constraints get master and slave links during the second merge pass.
                var vaultKeys = _collections.CrossVaults.Collection.Values
                                                              .Where(vault => vault.IsGeometryModified)
                                                              .Select(vault => vault.Key);
                int NT = vaultKeys.Count();

                foreach (int key in vaultKeys)
                {
                    CrossVault vault = _collections.CrossVaults.Collection[key].GetAs<CrossVault>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = vault,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the dome stage.
                _taskWatchControllerDomeUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerCrossVaultUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Domes
        /// <summary>
        /// Dome stage, followed by drums. Domes and drums are meshed before bridges and frames.
        /// </summary>
        private static void _taskWatchControllerDomeUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Flagged domes are meshed through the mesher entry point named
                // AddDomeIncompleted; see MeshDome.
                var domeKeys = _collections.Domes.Collection.Values
                                                              .Where(dome => dome.IsGeometryModified)
                                                              .Select(dome => dome.Key);
                int NT = domeKeys.Count();

                foreach (int key in domeKeys)
                {
                    Dome dome = _collections.Domes.Collection[key].GetAs<Dome>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = dome,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the drum stage.
                _taskWatchControllerDrumUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerDomeUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Drum stage. Unlike the other stages, its filter also looks at the drum's openings; see
        /// IsDrumGeometryModified.
        /// </summary>
        private static void _taskWatchControllerDrumUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Cast<Drum>() requires every value in the Drums collection to be a Drum. Any
                // other type throws InvalidCastException when the query is enumerated, and the
                // catch below then stops the chain.
                var drumKeys = _collections.Drums.Collection.Values
                                                              .Cast<Drum>()
                                                              .Where(drum => IsDrumGeometryModified(_collections, drum))
                                                              .Select(drum => drum.Key);
                int NT = drumKeys.Count();

                foreach (int key in drumKeys)
                {
                    Drum drum = _collections.Drums.Collection[key].GetAs<Drum>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = drum,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the bridge stage.
                _taskWatchControllerBridgeUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerDrumUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Returns true when the drum itself or any of its openings is flagged. For example, a drum
        /// with OpeningKeys {5, 9} is remeshed when only opening 9 was changed. Any exception
        /// during the check is logged and the drum counts as unmodified.
        /// </summary>
        private static bool IsDrumGeometryModified(Collections collections, Drum drum)
        {
            try
            {
                // Checked first, so a modified drum needs no opening lookups.
                if (drum.IsGeometryModified) return true;
                // Stops at the first modified opening; the openings after it are not checked.
                foreach (int kOpening in drum.OpeningKeys)
                {
                    // Each opening is read from the Openings collection by the key stored on the
                    // drum.
                    Element e = collections.Openings.Get(kOpening);

                    if (e.IsGeometryModified) return true;
                }
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryVault_Elapsed: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
            // Reached when neither the drum nor any opening is flagged, or when the check threw.
            return false;
        }

        #endregion

        #region Bridges
        /// <summary>
        /// Bridge stage, followed by geometry frames.
        /// </summary>
        private static void _taskWatchControllerBridgeUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Flagged bridges are meshed and then get their span element keys recorded; see
                // StartUpdateBridge.
                var bridgeKeys = _collections.Bridges.Collection.Values
                                                              .Where(abside => abside.IsGeometryModified)
                                                              .Select(abside => abside.Key);
                int NT = bridgeKeys.Count();

                foreach (int k in bridgeKeys)
                {
                    Bridge bridge = _collections.Bridges.Collection[k].GetAs<Bridge>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = bridge,
                        NumeroTasks = NT,
                        Taskid = k
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the geometry frame stage.
                _taskWatchControllerGeometryFrameUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerBridgeUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Frames

        /// <summary>
        /// Geometry frame stage, followed by panel geometry.
        /// </summary>
        private static void _taskWatchControllerGeometryFrameUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Frames are merged with Frame, Link and Joint elements and with NodeC attachment
                // at shared nodes; see StartUpdateGeometryFrame.
                var frameKeys = _collections.GeometryFrames.Collection.Values
                                                              .Where(frame => frame.IsGeometryModified)
                                                              .Select(frame => frame.Key);
                int NT = frameKeys.Count();

                foreach (int key in frameKeys)
                {
                    GeometryFrame frame = _collections.GeometryFrames.Collection[key].GetAs<GeometryFrame>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = frame,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the panel geometry stage.
                _taskWatchControllerGeometryPanelUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryFrameUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Panels

        /// <summary>
        /// Panel geometry stage. The next stage handles panel properties, so a panel flagged for
        /// both is first remeshed and then has its thickness and material copied onto the quads
        /// listed in QuadKeys at that time.
        /// </summary>
        private static void _taskWatchControllerGeometryPanelUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Panels are merged with nodes and quads only.
                var panelKeys = _collections.GeometryPanels.Collection.Values
                                                              .Where(panel => panel.IsGeometryModified)
                                                              .Select(panel => panel.Key);
                int NT = panelKeys.Count();

                foreach (int key in panelKeys)
                {
                    GeometryPanel panel = _collections.GeometryPanels.Collection[key].GetAs<GeometryPanel>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = panel,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the panel property stage.
                _taskWatchControllerGeometryPanelUpdateProperty_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryPanelUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Property stage. It selects panels by IsPropertyModified rather than IsGeometryModified
        /// and uses TaskUpdateModelProperty, which changes existing quads instead of remeshing.
        /// </summary>
        private static void _taskWatchControllerGeometryPanelUpdateProperty_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // A panel whose geometry changed but whose properties did not is skipped here.
                var panelKeys = _collections.GeometryPanels.Collection.Values
                                                              .Where(x => x.IsPropertyModified)
                                                              .Select(x => x.Key);
                int NT = panelKeys.Count();

                foreach (int key in panelKeys)
                {
                    GeometryPanel panel = _collections.GeometryPanels.Collection[key].GetAs<GeometryPanel>();

                    // A property task, not a geometry task. Its StartUpdate reads only
                    // tempGeometryElement and the collections.
                    ModelMesher.TaskUpdateModelProperty task = new TaskUpdateModelProperty
                    {
                        tempGeometryElement = panel,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the slab stage.
                _taskWatchControllerGeometrySlabUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryPanelUpdateProperty_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Solaio
        /// <summary>
        /// Slab stage, followed by fibers.
        /// </summary>
        private static void _taskWatchControllerGeometrySlabUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Flagged slabs go through StartUpdateGeometrySlab, which has no merge step.
                var slabKeys = _collections.GeometrySlabs.Collection.Values
                                                              .Where(x => x.IsGeometryModified)
                                                              .Select(x => x.Key);
                int NT = slabKeys.Count();

                foreach (int key in slabKeys)
                {
                    GeometrySlab slab = _collections.GeometrySlabs.Collection[key].GetAs<GeometrySlab>();

                    ModelMesher.TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = slab,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    // For slabs the task ends after the mesher call; see StartUpdateGeometrySlab.
                    task.StartUpdate(_collections);
                }

                // Passes control to the fiber stage.
                _taskWatchControllerGeometryFiberUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometrySlabUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Fibers
        /// <summary>
        /// Fiber stage, followed by line restraints.
        /// </summary>
        private static void _taskWatchControllerGeometryFiberUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Fibers are merged with nodes and Fiber elements only.
                var fiberKeys = _collections.GeometryFibers.Collection.Values
                                                              .Where(el => el.IsGeometryModified)
                                                              .Select(el => el.Key);
                int NT = fiberKeys.Count();

                foreach (int key in fiberKeys)
                {
                    GeometryFiber fiber = _collections.GeometryFibers.Collection[key].GetAs<GeometryFiber>();

                    TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = fiber,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the line restraint stage.
                _taskWatchControllerGeometryLineRestraintUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerSurfaceRestraintUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        #endregion

        #region Vincoli
        /// <summary>
        /// Line restraint stage, followed by surface restraints. Before any restraint is meshed, it
        /// calls SetGeometry on every quad in the model, whether or not any restraint is flagged.
        /// </summary>
        private static void _taskWatchControllerGeometryLineRestraintUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // NT is computed from this deferred query before the quad loop runs.
                var line_ResKeys = _collections.GeometryLineRestraints.Collection.Values
                                                              .Where(line_res => line_res.IsGeometryModified)
                                                              .Select(line_res => line_res.Key);
                int NT = line_ResKeys.Count();
                // Each quad is passed its own getNodes() result. The loop runs even when NT is 0,
                // so its cost grows with the total number of quads in the model.
                foreach (Quad item in _collections.Quads.Collection.Values)
                {
                    item.SetGeometry(item.getNodes());
                }
                // Restraints are meshed only after every quad has been through SetGeometry.
                foreach (int key in line_ResKeys)
                {
                    GeometryLineRestraint line_Res = _collections.GeometryLineRestraints.Collection[key].GetAs<GeometryLineRestraint>();
                    ModelMesher.TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = line_Res,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the surface restraint stage.
                _taskWatchControllerSurfaceRestraintUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryLineRestraintUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Surface restraint stage, followed by point restraints. Its task catches its own
        /// exceptions, so a failing surface restraint is logged inside the task, keeps its flag,
        /// and does not stop the chain.
        /// </summary>
        private static void _taskWatchControllerSurfaceRestraintUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Selection uses the same deferred pattern as the earlier stages.
                var surfRestrKeys = _collections.SurfaceRestraints.Collection.Values
                                                              .Where(surfRestr => surfRestr.IsGeometryModified)
                                                              .Select(surfRestr => surfRestr.Key);
                int NT = surfRestrKeys.Count();

                foreach (int key in surfRestrKeys)
                {
                    SurfaceRestraint surfRestr = _collections.SurfaceRestraints.Collection[key].GetAs<SurfaceRestraint>();

                    ModelMesher.TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = surfRestr,
                        NumeroTasks = NT,
                        Taskid = key
                    };

                    task.StartUpdate(_collections);
                }

                // Passes control to the point restraint stage.
                _taskWatchControllerGeometryPointRestraintUpdateGeometry_Start(sender, e);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerSurfaceRestraintUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Point restraint stage, the last one. It turns each flagged point restraint into a single
        /// Restraint and then ends the run.
        /// </summary>
        private static void _taskWatchControllerGeometryPointRestraintUpdateGeometry_Start(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // NT counts the flagged point restraints, as in the other stages.
                var point_ResKeys = _collections.GeometryPointRestraints.Collection.Values
                                                              .Where(point_res => point_res.IsGeometryModified)
                                                              .Select(point_res => point_res.Key);
                int NT = point_ResKeys.Count();

                foreach (int item in point_ResKeys)
                {
                    // The new instance is replaced by the stored one on the next line, so only the
                    // stored element is meshed.
                    GeometryPointRestraint point_Res = new GeometryPointRestraint();
                    point_Res = _collections.GeometryPointRestraints.Collection[item].GetAs<GeometryPointRestraint>();

                    ModelMesher.TaskUpdateModelGeometry task = new TaskUpdateModelGeometry
                    {
                        tempGeometryElement = point_Res,
                        NumeroTasks = NT,
                        Taskid = item
                    };

                    task.StartUpdate(_collections);
                }

                // Normal end of the run. EndOperations resets the flags and raises EndTaskEvent
                // before control unwinds to UpdateModel, whose own check then finds _updating
                // false.
                _taskWatchControllerGeometryPointRestraintUpdateGeometry_Elapsed(sender, e);
                return;
            }
            catch (Exception ex)
            {
                // If this stage fails, EndOperations has not run yet; UpdateModel ends the run
                // after the chain unwinds.
                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>_taskWatchControllerGeometryPointRestraintUpdateGeometry_Start: " + ex.Message + "StackTrace: " + ex.StackTrace, EventLoggerAndDebug.DebugLevel.STANDARD);
            }
        }

        /// <summary>
        /// Called directly, not by a timer; it only forwards to EndOperations.
        /// </summary>
        private static void _taskWatchControllerGeometryPointRestraintUpdateGeometry_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            EndOperations();
        }

        #endregion

        #region Mesher
        /// <summary>
        /// Every Mesh* wrapper works the same way: delete the element's current computational
        /// elements, call ModelSelector.TryDeleteNode(_collections, false), then ask the type's
        /// mesher for new elements. The returned SortedList is keyed by mesher keys, which
        /// StartUpdate later maps to model keys. This one uses WallMesher.
        /// </summary>
        public static SortedList<int, Element> MeshGeometryPanel(CancellationToken ct, Collections _collections, GeometryPanel gp)
        {
            GeometryElementsOperations.GeometryPanelOperations.DeleteComputationalElements(_collections, gp);
            // The same order (delete, TryDeleteNode, mesh) is used by every wrapper below, so each
            // mesher runs after the old elements are gone.
            ModelSelector.TryDeleteNode(_collections, false);
            // ref passes this method's own parameter. A mesher that reassigned it would change
            // only this local, not the caller's reference or the static field.
            return ModelMeshers.WallMesher.MeshGeometryPanel(ct, ref _collections, gp);
        }

        /// <summary>
        /// Slabs differ: SlabMesher.AddSlab receives the collections and the wrapper returns null,
        /// so the caller gets no element list to merge.
        /// </summary>
        public static SortedList<int, Element> MeshGeometrySlab(CancellationToken ct, Collections _collections, GeometrySlab gs)
        {
            GeometryElementsOperations.GeometrySlabOperations.DeleteComputationalElements(_collections, gs);
            ModelSelector.TryDeleteNode(_collections, false);
            // Whatever AddSlab places in the model does not go through StartUpdate's node snapping
            // or key remapping.
            ModelMeshers.SlabMesher.AddSlab(ct, ref _collections, gs);
            return null;
        }

        /// <summary>
        /// Arch wrapper. ArcoMesher.AddArco is called directly rather than through the ModelMeshers
        /// alias.
        /// </summary>
        public static SortedList<int, Element> MeshArco(CancellationToken ct, Collections _collections, Arch arco)
        {
            GeometryElementsOperations.ArchOperations.DeleteComputationalElements(_collections, arco);
            ModelSelector.TryDeleteNode(_collections, false);
            // The returned list feeds StartUpdate with nodes, quads, vertices, line restraints,
            // trusses and NodeC entries enabled.
            return ArcoMesher.AddArco(ct, ref _collections, arco);
        }

        /// <summary>
        /// Frame meshing is done by GeometryFrameOperations.Mesh. Its result later passes through
        /// the Frame, Link, Joint and NodeC merge branches.
        /// </summary>
        public static SortedList<int, Element> MeshGeometryFrame(CancellationToken ct, Collections _collections, GeometryFrame myGeometryFrame)
        {
            GeometryElementsOperations.GeometryFrameOperations.DeleteComputationalElements(_collections, myGeometryFrame);
            ModelSelector.TryDeleteNode(_collections, false);
            // Same ref rule as the other wrappers: only this method's parameter can be reassigned
            // by the callee.
            return GeometryElementsOperations.GeometryFrameOperations.Mesh(ct, ref _collections, myGeometryFrame);
        }

        /// <summary>
        /// The private wrappers from here on are callable only inside ModelMesher, which includes
        /// the nested task class below.
        /// </summary>
        private static SortedList<int, Element> MeshBarrelVault(CancellationToken ct, Collections _collections, BarrelVault gv)
        {
            GeometryElementsOperations.BarrelVaultOperations.DeleteComputationalElements(_collections, gv);
            ModelSelector.TryDeleteNode(_collections, false);
            return ModelMeshers.VaultMesher.AddBarrell(ct, ref _collections, gv);
        }

        /// <summary>
        /// Bridge meshing also returns SpanElements through the out parameter. StartUpdateBridge
        /// adds their keys to the bridge's QuadSpanKeys after the merge.
        /// </summary>
        private static SortedList<int, Element> MeshBridge(CancellationToken ct, Collections _collections, Bridge b, out List<Element> SpanElements)
        {
            GeometryElementsOperations.BridgeOperations.DeleteComputationalElements(_collections, b);
            ModelSelector.TryDeleteNode(_collections, false);
            // The out argument is assigned by the callee, so SpanElements is set once this call
            // returns.
            return ModelMeshers.BridgeMesher.AddBridge(ct, ref _collections, b, out SpanElements);
        }

        /// <summary>
        /// Cross vault wrapper, using VaultMesher.AddCross.
        /// </summary>
        private static SortedList<int, Element> MeshCrossVault(CancellationToken ct, Collections _collections, CrossVault cv)
        {
            GeometryElementsOperations.CrossVaultOperations.DeleteComputationalElements(_collections, cv);
            ModelSelector.TryDeleteNode(_collections, false);
            // The returned list may hold InternalConstraint elements; only the cross vault merge
            // processes them.
            return ModelMeshers.VaultMesher.AddCross(ct, ref _collections, cv);
        }

        /// <summary>
        /// Domical vault wrapper, using VaultMesher.AddDomical.
        /// </summary>
        private static SortedList<int, Element> MeshDomicalVault(CancellationToken ct, Collections _collections, DomicalVault cv)
        {
            GeometryElementsOperations.DomicalVaultOperations.DeleteComputationalElements(_collections, cv);
            ModelSelector.TryDeleteNode(_collections, false);
            return ModelMeshers.VaultMesher.AddDomical(ct, ref _collections, cv);
        }

        /// <summary>
        /// Cloister vault wrapper, using VaultMesher.AddCloister.
        /// </summary>
        private static SortedList<int, Element> MeshCloisterVault(CancellationToken ct, Collections _collections, CloisterVault cv)
        {
            GeometryElementsOperations.CloisterVaultOperations.DeleteComputationalElements(_collections, cv);
            ModelSelector.TryDeleteNode(_collections, false);
            return ModelMeshers.VaultMesher.AddCloister(ct, ref _collections, cv);
        }

        /// <summary>
        /// SpecchioVault wrapper, using VaultMesher.AddSpecchio.
        /// </summary>
        private static SortedList<int, Element> MeshSpecchioVault(CancellationToken ct, Collections _collections, SpecchioVault cv)
        {
            GeometryElementsOperations.SpecchioVaultOperations.DeleteComputationalElements(_collections, cv);
            ModelSelector.TryDeleteNode(_collections, false);
            return ModelMeshers.VaultMesher.AddSpecchio(ct, ref _collections, cv);
        }

        /// <summary>
        /// Dome wrapper. DomeOperations deletes the old elements, and DomeMesher.AddDomeIncompleted
        /// builds the new list.
        /// </summary>
        private static SortedList<int, Element> MeshDome(CancellationToken CT, Collections _collections, Dome dome)
        {
            GeometryElementsOperations.DomeOperations.DeleteComputationalElements(_collections, dome);
            ModelSelector.TryDeleteNode(_collections, false);
            // Uses the same merge flags as cloister vaults.
            return ModelMeshers.DomeMesher.AddDomeIncompleted(CT, ref _collections, dome);
        }

        /// <summary>
        /// Drum wrapper. A drum can be remeshed because one of its openings changed, even when the
        /// drum itself did not.
        /// </summary>
        private static SortedList<int, Element> MeshDrum(CancellationToken CT, Collections _collections, Drum drum)
        {
            GeometryElementsOperations.DrumOperations.DeleteComputationalElements(_collections, drum);
            ModelSelector.TryDeleteNode(_collections, false);
            return ModelMeshers.DrumMesher.AddDrumIncompleted(CT, ref _collections, drum);
        }

        /// <summary>
        /// Surface restraint wrapper. Its delete call takes an extra false argument, and the mesh
        /// call does not use ref.
        /// </summary>
        private static SortedList<int, Element> MeshSurfaceRestraint(CancellationToken ct, Collections _collections, SurfaceRestraint mySurfaceRestraint)
        {
            // One of two wrappers whose delete takes a third argument; the fiber wrapper passes
            // null there.
            GeometryElementsOperations.SurfaceRestraintOperations.DeleteComputationalElements(_collections, mySurfaceRestraint, false);
            ModelSelector.TryDeleteNode(_collections, false);
            return GeometryElementsOperations.SurfaceRestraintOperations.MeshSurfaceRestraint(ct, _collections, mySurfaceRestraint);
        }

        /// <summary>
        /// Line restraints are meshed by GeometryLineRestraintOperations.Mesh without ref, unlike
        /// the panel, arch and vault wrappers.
        /// </summary>
        private static SortedList<int, Element> MeshGeometryLineRestraint(CancellationToken ct, Collections _collections, GeometryLineRestraint myGeometryLineRestraint)
        {
            GeometryElementsOperations.GeometryLineRestraintOperations.DeleteComputationalElements(_collections, myGeometryLineRestraint);
            ModelSelector.TryDeleteNode(_collections, false);
            // The list merged from this mesh has only nodes and Restraint elements enabled.
            return GeometryElementsOperations.GeometryLineRestraintOperations.Mesh(ct, _collections, myGeometryLineRestraint);
        }

        /// <summary>
        /// Builds one Restraint directly instead of calling a mesher. It sits at the point of node
        /// gpRest.NodeKey, copies the six U and R behaviour types from gpRest, and is tied to a
        /// frame or link end at that node.
        /// </summary>
        public static Restraint MeshGeometryPointRestraint(CancellationToken ct, Collections _collections, GeometryPointRestraint gpRest)
        {
            GeometryElementsOperations.GeometryPointRestraintOperations.DeleteComputationalElements(_collections, gpRest);
            ModelSelector.TryDeleteNode(_collections, false);
            // The node must exist in the model: the result of Get is used through GetAs<Node>()
            // and node.Point with no null check.
            Node node = _collections.Nodes.Get(gpRest.NodeKey).GetAs<Node>();

            // The restraint is built with gpRest.Key, its TypeElem, the node's point, the node key
            // and gpRest.H.
            Restraint restraint = new Restraint(gpRest.Key, gpRest.TypeElem, node.Point, gpRest.NodeKey, gpRest.H)

            {   
                U1mechBehaviourType = gpRest.U1mechBehaviourType,
                U2mechBehaviourType = gpRest.U2mechBehaviourType,
                U3mechBehaviourType = gpRest.U3mechBehaviourType,
                R1mechBehaviourType = gpRest.R1mechBehaviourType,
                R2mechBehaviourType = gpRest.R2mechBehaviourType,
                R3mechBehaviourType = gpRest.R3mechBehaviourType
            };

            // Frames connected to the node are scanned first, links second. Every end whose key
            // equals NodeKey1 overwrites the three ComputationalElement fields, so the last match
            // wins. Example: a node shared by frame 4 at end 1 and link 7 at end 0 ends with key
            // 7, type Link, edge 0.
            foreach (int i in node.FrameConnected)
            {
                // Keys in FrameConnected that are no longer in the Frames collection are skipped.
                if (_collections.Frames.ContainsKey(i))
                {
                    Frame frame = _collections.Frames.Collection[i].GetAs<Frame>();
                    // Only node keys 0 and 1 are checked, and j becomes the edge index stored on
                    // the restraint.
                    for (int j = 0; j < 2; j++)
                    {
                        int nodeKey = frame.NodeKeys[j];
                        // Matching uses restraint.NodeKey1 as set by the Restraint constructor
                        // from gpRest.NodeKey.
                        if (restraint.NodeKey1 == nodeKey)
                        {
                            restraint.ComputationalElementKey = frame.Key;
                            restraint.ComputationalElementType = frame.TypeElem;
                            restraint.ComputationalElementEdge = j;
                        }
                    }           
                }
            }
            // Links are scanned after frames, so a matching link end replaces a matching frame
            // end.
            foreach (int i in node.LinkConnected)
            {
                // Link keys missing from the Links collection are skipped, as with frames.
                if (_collections.Links.ContainsKey(i))
                {
                    Link link = _collections.Links.Collection[i].GetAs<Link>();
                    for (int j = 0; j < 2; j++)
                    {
                        int nodeKey = link.NodeKeys[j];
                        if (restraint.NodeKey1 == nodeKey)
                        {
                            restraint.ComputationalElementKey = link.Key;
                            restraint.ComputationalElementType = link.TypeElem;
                            restraint.ComputationalElementEdge = j;
                        }
                    }
                }
            }
            // If no connected frame or link matches, the ComputationalElement fields keep whatever
            // the constructor set.
            return restraint;
        }

        /// <summary>
        /// Fiber wrapper. The null third argument goes to
        /// GeometryFiberOperations.DeleteComputationalElements.
        /// </summary>
        public static SortedList<int, Element> MeshGeometryFiber(CancellationToken ct, Collections _collections, GeometryFiber myGF)
		{
			// Old fiber computational elements are removed before TryDeleteNode and the new mesh.
			GeometryElementsOperations.GeometryFiberOperations.DeleteComputationalElements(_collections, myGF, null);
			ModelSelector.TryDeleteNode(_collections, false);
			return GeometryElementsOperations.GeometryFiberOperations.Mesh(ct, _collections, myGF);
		}
        #endregion

        #region Operazioni Nodi
        /// <summary>
        /// Carries one geometry element through meshing and merging. StartUpdate(Collections) picks
        /// a type-specific StartUpdate* method; that method runs the mesher and then the flagged
        /// StartUpdate, whose flags decide which kinds of element in the returned list reach the
        /// model.
        /// </summary>
        public class TaskUpdateModelGeometry
        {
            /// <summary>
            /// The element being remeshed. Its Get*KeysList methods return the lists in which the
            /// merge records the keys of the new computational elements.
            /// </summary>
            public Element tempGeometryElement;

            /// <summary>
            /// Number of flagged elements in the stage that created the task.
            /// </summary>
            public int NumeroTasks;

            /// <summary>
            /// Key of the element in its source collection.
            /// </summary>
            public int Taskid;

            /// <summary>
            /// Type tests run in a fixed order and the first match returns; if one listed type
            /// derives from another, the earlier test wins. An element of none of these types is
            /// left untouched, with its flag still set.
            /// </summary>
            public void StartUpdate(Collections _collections)
            {
                // Panels are tested first; arches and vaults follow later in the list.
                if (tempGeometryElement is GeometryPanel)
                {
                    StartUpdateGeometryPanel(_collections);
                    return;
                }

                if (tempGeometryElement is GeometryFrame)
                {
                    StartUpdateGeometryFrame(_collections);
                    return;
                }

                if (tempGeometryElement is GeometrySlab)
                {
                    StartUpdateGeometrySlab(_collections);
                    return;
                }

                if (tempGeometryElement is Arch)
                {
                    StartUpdateArco(_collections);
                    return;
                }

                if (tempGeometryElement is BarrelVault)
                {
                    StartUpdateBarrelVault(_collections);
                    return;
                }

                if (tempGeometryElement is CrossVault)
                {
                    StartUpdateCrossVault(_collections);
                    return;
                }

                if (tempGeometryElement is DomicalVault)
                {
                    StartUpdateDomicalVault(_collections);
                    return;
                }

                if (tempGeometryElement is CloisterVault)
                {
                    StartUpdateCloisterVault(_collections);
                    return;
                }

                if (tempGeometryElement is SpecchioVault)
                {
                    StartUpdateSpecchioVault(_collections);
                    return;
                }

                if (tempGeometryElement is Dome)
                {
                    StartUpdateDome(_collections);
                    return;
                }

                if (tempGeometryElement is Drum)
                {
                    StartUpdateDrum(_collections);
                    return;
                }

                if (tempGeometryElement is Abside)
                {
                    StartUpdateAbside(_collections);
                    return;
                }

                if (tempGeometryElement is Bridge)
                {
                    StartUpdateBridge(_collections);
                    return;
                }

                if (tempGeometryElement is SurfaceRestraint)
                {
                    StartUpdateSurfaceRestraint(_collections);
                    return;
                }

                if (tempGeometryElement is GeometryLineRestraint)
                {
                    StartUpdateGeometryLineRestraint(_collections);
                    return;
                }

                if (tempGeometryElement is GeometryPointRestraint)
                {
                    StartUpdateGeometryPointRestraint(_collections);
                    return;
                }

                if (tempGeometryElement is GeometryFiber)
                {
                    StartUpdateGeometryFiber(_collections);
                    return;
                }

            }

            /// <summary>
            /// Merges a mesher's output into the model. sortedElement maps mesher keys to new
            /// elements, and each upd flag enables one element kind. A first pass handles nodes and
            /// most element kinds in key order; a second pass handles NodeC entries and internal
            /// constraints, which refer to elements already inserted by the first pass. Each insert
            /// happens under a lock on the target collection.
            /// </summary>
            internal void StartUpdate(Collections _collections,
                                     SortedList<int, Element> sortedElement,
                                     bool updNode,
                                     bool updQuad,
                                     bool updVertex,
                                     bool updGeometryRestraints,
                                     bool updTruss = false,
                                     bool updNodeC = false,
                                     bool updRestraint = false,
                                     bool updPConstraint = false,
                                     bool updGeometryPanels = false,
                                     bool updSurfaceRestraints = false,
                                     bool updFrame = false,
                                     bool updLink = false,
                                     bool updElementNodeC_Array = false,
                                     bool updSlab = false,
                                     bool updJoint = false,
                                     bool updInternalConstraint = false,
                                     bool updFibers = false)
            {
                List<int> dummy = null;
                List<int> equalVertex = null;
                // Any exception in either pass is caught at the end: it is logged and the rest of
                // the list is skipped. Elements already inserted stay in the model.
                try
                {
                    Node node;
                    // order_Node maps each mesher node key to the Node the model now holds for it:
                    // either an existing node within ToleranceNode or the newly inserted one.
                    // Later branches rewrite node references through it, so nodes must sort before
                    // the elements that use them; a missing key throws KeyNotFoundException.
                    SortedList<int, Node> order_Node = new SortedList<int, Node>();

                    int count = sortedElement.Count;
                    int i;
                    int key;

                    // One pass over sortedElement in ascending key order.
                    for (i = 0; i < count; i++)
                    {
                        key = sortedElement.Keys[i];
                        Element element = sortedElement[key];

                        // Node snapping: if CatchNodeNearAPoint finds a model node within
                        // ToleranceNode of the new point, that node is used and the new one is
                        // dropped. For example, a new node at the same point as an existing node
                        // maps to the existing one, so elements of both meshes share it.
                        if (updNode && element is Node)
                        {
                            NodeCollection generalCollection = _collections.Nodes;

                            // The search and the insert happen under one lock on the Nodes
                            // collection.
                            lock (generalCollection)
                            {
                                // Nodo
                                if (GeometryElementsOperations.NodeOperations.CatchNodeNearAPoint(ref _collections, (element as Node).Point, out node, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                {
                                    order_Node.Add(key, node);
                                    // continue skips the remaining type checks. A node that was
                                    // inserted instead falls through them, and none of them
                                    // matches a Node.
                                    continue;
                                }
                                else
                                {
                                    _collections.Nodes.Insert((element as Node));
                                    order_Node.Add(key, element as Node);
                                }
                            }
                        }

                        // Slabs are inserted only if the parent exposes a slab key list. Otherwise
                        // the error is logged and the element matches no later branch.
                        if (updSlab && element is Slab)
                        {
                            // GetSlabKeysList() is called again further down, so it must return
                            // the same list object each time for the added key to stay recorded.
                            if (tempGeometryElement.GetSlabKeysList() != null)
                            {
                                ElementCollection<Slab> generalCollection = _collections.Slabs;

                                lock (generalCollection)
                                {
                                    // Slab
                                    Slab slab = element as Slab;

                                    List<Vector3> lv = new List<Vector3>(); // verifica prima di inserire
                                    for (int s = 0; s < slab.NodeKeys.Length; s++)
                                    {
                                        // Reads the snapped node for each corner, so the
                                        // distinct-point test sees the points after snapping.
                                        node = order_Node[slab.NodeKeys[s]].GetAs<Node>();
                                        lv.Add(node.Point);
                                    }

                                    // Verifica che tutti i punti siano distinti
                                    if (UtilityLibrary.Matematics.Operations.CheckIfPointsAreDistinct(lv, UtilityLibrary.Matematics.Operations.ToleranceNode, out dummy) <= 0)
                                    {

                                        // Inserted only when CheckIfPointsAreDistinct returns zero
                                        // or less for the snapped corner points. The slab keeps
                                        // its mesher node keys until the loop below replaces them
                                        // with model keys.
                                        _collections.Slabs.Insert(slab);
                                        for (int s = 0; s < slab.NodeKeys.Length; s++)
                                        {
                                            node = order_Node[slab.NodeKeys[s]].GetAs<Node>();
                                            slab.NodeKeys[s] = node.Key;
                                        }

                                        // The Contains check keeps the parent's slab list free of
                                        // repeated keys.
                                        if (!tempGeometryElement.GetSlabKeysList().Contains(slab.Key))
                                            tempGeometryElement.GetSlabKeysList().Add(slab.Key); // Solo nel caso in cui non sia ancora presente

                                        // Runs after the node keys are rewritten, so it sees the
                                        // slab's model node keys.
                                        slab.FindNearRestraint(_collections);

                                        // Controlla se l'elemento è padre di vincoli
                                        int[] parentsGpKeys = tempGeometryElement.GetGroupObjectsKeysList();
                                        // When the parent belongs to group objects, the slab joins
                                        // the first group, parentsGpKeys[0].
                                        if (parentsGpKeys != null)
                                        {
                                            slab.KeyGroupObjects = parentsGpKeys[0];
                                            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(_collections, slab.KeyGroupObjects, slab.Key, slab.TypeElem);
                                        }
                                    }

                                    lv = null;
                                }
                                // This continue is inside the non-null branch. When the parent has
                                // no slab list, the error is logged and the loop goes on through
                                // the remaining checks, none of which match a Slab.
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetSlabKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Quads follow the slab pattern, but they are added to the parent's quad
                        // list without a duplicate check, and SetGeometry receives the snapped
                        // nodes.
                        if (updQuad && element is Quad)
                        {
                            if (tempGeometryElement.GetQuadKeysList() != null)
                            {
                                ElementCollection<Quad> generalCollection = _collections.Quads;

                                lock (generalCollection)
                                {
                                    // Quad
                                    Quad quad = element as Quad;

                                    // nl collects the snapped nodes for SetGeometry and is filled
                                    // only if the quad passes the distinct-point test.
                                    List<Node> nl = new List<Node>();

                                    List<Vector3> lv = new List<Vector3>(); // verifica prima di inserire
                                    for (int s = 0; s < quad.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[quad.NodeKeys[s]].GetAs<Node>();
                                        lv.Add(node.Point);
                                    }

                                    // Verifica che tutti i punti siano distinti
                                    if (UtilityLibrary.Matematics.Operations.CheckIfPointsAreDistinct(lv, UtilityLibrary.Matematics.Operations.ToleranceNode, out equalVertex) <= 0)
                                    {
                                        // A quad whose snapped corners fail the test is neither
                                        // inserted nor recorded on the parent.
                                        _collections.Quads.Insert(quad);
                                        for (int s = 0; s < quad.NodeKeys.Length; s++)
                                        {
                                            node = order_Node[quad.NodeKeys[s]].GetAs<Node>();
                                            quad.NodeKeys[s] = node.Key;
                                            nl.Add(node);
                                        }

                                        // Unlike slabs and frames, there is no Contains check
                                        // before adding the key.
                                        tempGeometryElement.GetQuadKeysList().Add(quad.Key);

                                        quad.FindNearRestraint();
                                        // nl holds the nodes in the same order as quad.NodeKeys,
                                        // so SetGeometry receives the corners in the element's own
                                        // order.
                                        quad.SetGeometry(nl);
                                    }

                                    lv = null;
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetQuadKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Vertices skip the distinct-point test: every vertex is inserted,
                        // remapped and recorded.
                        if (updVertex && element is Vertex)
                        {
                            if (tempGeometryElement.GetVertexKeysList() != null)
                            {
                                ElementCollection<Vertex> generalCollection = _collections.Vertices;

                                lock (generalCollection)
                                {
                                    // Vertex
                                    Vertex vertex = element as Vertex;

                                    // Inserted before its node keys are rewritten, as with the
                                    // other element kinds except slabs and quads, which test
                                    // first.
                                    _collections.Vertices.Insert(vertex);

                                    for (int s = 0; s < vertex.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[vertex.NodeKeys[s]].GetAs<Node>();
                                        vertex.NodeKeys[s] = node.Key;
                                    }

                                    tempGeometryElement.GetVertexKeysList().Add(vertex.Key);

                                    // Runs after the keys are remapped, so it works with the
                                    // vertex's model node keys.
                                    ModelManagement.ComputationalElementsOperations.VertexOperations.FindNearRestraint(_collections, vertex);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error1 in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetVertexKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Restraints can refer to nodes outside this mesh. A key found in
                        // order_Node is remapped, a key already in the model's Nodes is kept as
                        // is, and any other key is logged and left unchanged.
                        if (updRestraint && element is Restraint)
                        {
                            if (tempGeometryElement.GetRestraintKeysList() != null)
                            {
                                ElementCollection<Restraint> generalCollection = _collections.Restraints;

                                lock (generalCollection)
                                {
                                    // Vincolo
                                    Restraint restraint = element as Restraint;

                                    // Inserted before the node loop, so the restraint is in the
                                    // collection even when one of its node keys is logged as not
                                    // found.
                                    _collections.Restraints.Insert(restraint);

                                    for (int s = 0; s < restraint.NodeKeys.Length; s++)
                                    {
                                        if (order_Node.ContainsKey(restraint.NodeKeys[s]) && order_Node[restraint.NodeKeys[s]] is Node)
                                        {
                                            node = order_Node[restraint.NodeKeys[s]].GetAs<Node>();
                                            restraint.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(restraint.NodeKeys[s]))
                                        {
                                            // The key already names a model node, so nothing is
                                            // rewritten; the lookup only fills node.
                                            node = _collections.Nodes.Get(restraint.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + restraint.NodeKeys[s].ToString() + ")", EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    tempGeometryElement.GetRestraintKeysList().Add(restraint.Key);
                                    // Called after the restraint is inserted and its node keys are
                                    // final.
                                    restraint.AddNodeCInCollection();
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetRestraintKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Uses the same three-way node lookup as restraints. With a parent group
                        // list, the restraint joins the group at index ParentEdge; without one, it
                        // is added to its own KeyGroupObjects template if that key is in
                        // Templates.
                        if (updGeometryRestraints && element is GeometryLineRestraint)
                        {
                            if (tempGeometryElement.GetGeometryLineRestraintKeysList() != null)
                            {
                                ElementCollection<GeometryLineRestraint> generalCollection = _collections.GeometryLineRestraints;

                                lock (generalCollection)
                                {
                                    // Vincolo
                                    GeometryLineRestraint geometryRestraint = element as GeometryLineRestraint;

                                    _ = geometryRestraint.Key;
                                    _collections.GeometryLineRestraints.Insert(geometryRestraint);

                                    // A key found in order_Node is remapped, a model node key is
                                    // kept, and anything else is logged.
                                    for (int s = 0; s < geometryRestraint.NodeKeys.Length; s++)
                                    {
                                        if (order_Node.ContainsKey(geometryRestraint.NodeKeys[s]) && order_Node[geometryRestraint.NodeKeys[s]] is Node)
                                        {
                                            node = order_Node[geometryRestraint.NodeKeys[s]].GetAs<Node>();
                                            geometryRestraint.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(geometryRestraint.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(geometryRestraint.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + geometryRestraint.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    // Recorded on the parent even if one of its nodes was not
                                    // found.
                                    tempGeometryElement.GetGeometryLineRestraintKeysList().Add(geometryRestraint.Key);
                                    int[] parentsGpKeys = tempGeometryElement.GetGroupObjectsKeysList();
                                    if (parentsGpKeys != null)
                                    {
                                        // Example: ParentEdge 2 with parentsGpKeys {10, 11, 12}
                                        // puts the restraint in group 12.
                                        geometryRestraint.KeyGroupObjects = parentsGpKeys[geometryRestraint.ParentEdge];
                                        ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(_collections, parentsGpKeys[geometryRestraint.ParentEdge], geometryRestraint.Key, geometryRestraint.TypeElem);
                                    }
                                    else if (_collections.Templates.ContainsKey(geometryRestraint.KeyGroupObjects))
                                    {
                                        (_collections.Templates[geometryRestraint.KeyGroupObjects] as GroupObjects).ElementKeys.Add(new KeyElementTypePair(geometryRestraint.Key, geometryRestraint.TypeElem));
                                    }
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetGeometryLineRestraintKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Trusses are inserted, remapped and recorded, with no geometry check and
                        // no duplicate check.
                        if (updTruss && element is Truss)
                        {
                            if (tempGeometryElement.GetTrussKeysList() != null)
                            {
                                ElementCollection<Truss> generalCollection = _collections.Truss;

                                lock (generalCollection)
                                {
                                    // Truss
                                    Truss truss = element as Truss;

                                    _collections.Truss.Insert(truss);

                                    for (int s = 0; s < truss.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[truss.NodeKeys[s]].GetAs<Node>();
                                        truss.NodeKeys[s] = node.Key;
                                    }

                                    tempGeometryElement.GetTrussKeysList().Add(truss.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetTrussKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Frames are inserted and remapped, and recorded in the parent's frame
                        // list only once.
                        if (updFrame && element is Frame)
                        {
                            if (tempGeometryElement.GetFrameKeysList() != null)
                            {
                                ElementCollection<Frame> generalCollection = _collections.Frames;

                                lock (generalCollection)
                                {
                                    // Frame
                                    Frame frame = element as Frame;

                                    _collections.Frames.Insert(frame);

                                    for (int s = 0; s < frame.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[frame.NodeKeys[s]].GetAs<Node>();
                                        frame.NodeKeys[s] = node.Key;
                                    }

                                    // The Contains check stops a repeated frame key from being
                                    // listed twice on the parent.
                                    if (!tempGeometryElement.GetFrameKeysList().Contains(frame.Key))
                                        tempGeometryElement.GetFrameKeysList().Add(frame.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetFrameKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }
                        // Links: if both end nodes already list a common link in LinkConnected,
                        // the new link is not inserted. Instead it is removed from the slave lists
                        // of the NodeC entries named by its NodeCKeys, so those entries do not
                        // point to a link that was never added.
                        if (updLink && element is Link)
                        {
                            if (tempGeometryElement.GetLinkKeysList() != null)
                            {
                                ElementCollection<Link> generalCollection = _collections.Links;

                                lock (generalCollection)
                                {
                                    // Link
                                    Link frame = element as Link;
                                    // Both ends are read from order_Node, so a link whose node
                                    // keys are not in this mesh throws and ends the merge.
                                    Node node1 = order_Node[frame.NodeKeys[0]].GetAs<Node>();
                                    Node node2 = order_Node[frame.NodeKeys[1]].GetAs<Node>();
                                    bool sharesLink = false;
                                    // Example: node1.LinkConnected {3, 8} and node2.LinkConnected
                                    // {8} share link 8, so the new link counts as a duplicate.
                                    foreach (int k in node1.LinkConnected)
                                    {
                                        if (node2.LinkConnected.Contains(k)) sharesLink = true;
                                    }

                                    if (sharesLink)
                                    {
                                        for (int i1 = 0; i1 < 2; i1++)
                                        {
                                            // The indexer throws if a NodeCKeys entry is not a key
                                            // of sortedElement. An entry that is present but is
                                            // not a NodeC is skipped.
                                            if (sortedElement[frame.NodeCKeys[i1]] is NodeC)
                                            {
                                                NodeC nodeC = sortedElement[frame.NodeCKeys[i1]] as NodeC;

                                                // (0, 0) marks "not found". A matching pair whose
                                                // Key is 0 is also treated as not found and stays in
                                                // the list.
                                                KeyElementTypePair KETP = new KeyElementTypePair(0, 0);
                                                foreach (KeyElementTypePair element1 in nodeC.SlaveElements)
                                                {
                                                    // Matches on both type and key; if several pairs
                                                    // match, the last one is removed.
                                                    if (element1.Value == frame.TypeElem && element1.Key == frame.Key) KETP = element1;
                                                }
                                                if (KETP.Key != 0) nodeC.SlaveElements.Remove(KETP);
                                            }
                                        }
                                        // Skips the insert below for a duplicate link.
                                        continue;
                                    }



                                    // Reached only when the two end nodes share no link yet.
                                    _collections.Links.Insert(frame);

                                    for (int s = 0; s < frame.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[frame.NodeKeys[s]].GetAs<Node>();
                                        frame.NodeKeys[s] = node.Key;
                                    }

                                    if (!tempGeometryElement.GetLinkKeysList().Contains(frame.Key))
                                        tempGeometryElement.GetLinkKeysList().Add(frame.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetLinkKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Joints use the same duplicate test as links, based on JointConnected.
                        if (updJoint && element is Joint)
                        {
                            if (tempGeometryElement.GetJointKeysList() != null)
                            {
                                ElementCollection<Joint> generalCollection = _collections.Joints;

                                lock (generalCollection)
                                {
                                    // Joint
                                    Joint frame = element as Joint;
                                    // Both joint ends must be in order_Node, like link ends.
                                    Node node1 = order_Node[frame.NodeKeys[0]].GetAs<Node>();
                                    Node node2 = order_Node[frame.NodeKeys[1]].GetAs<Node>();
                                    bool sharesJoint = false;
                                    foreach (int k in node1.JointConnected)
                                    {
                                        if (node2.JointConnected.Contains(k)) sharesJoint = true;
                                    }

                                    if (sharesJoint)
                                    {
                                        for (int i1 = 0; i1 < 2; i1++)
                                        {
                                            if (sortedElement[frame.NodeCKeys[i1]] is NodeC)
                                            {
                                                NodeC nodeC = sortedElement[frame.NodeCKeys[i1]] as NodeC;

                                                KeyElementTypePair KETP = new KeyElementTypePair(0, 0);
                                                foreach (KeyElementTypePair element1 in nodeC.SlaveElements)
                                                {
                                                    if (element1.Value == frame.TypeElem && element1.Key == frame.Key) KETP = element1;
                                                }
                                                if (KETP.Key != 0) nodeC.SlaveElements.Remove(KETP);
                                            }
                                        }
                                        continue;
                                    }



                                    _collections.Joints.Insert(frame);

                                    for (int s = 0; s < frame.NodeKeys.Length; s++)
                                    {
                                        // The order_Node value is used directly as a Node here,
                                        // without GetAs.
                                        node = order_Node[frame.NodeKeys[s]];
                                        frame.NodeKeys[s] = node.Key;
                                    }

                                    if (!tempGeometryElement.GetJointKeysList().Contains(frame.Key))
                                        tempGeometryElement.GetJointKeysList().Add(frame.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetJointKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // PConstraint node keys are a list and are remapped through order_Node
                        // only. The branch has no continue and records no key on the parent.
                        if (updPConstraint && element is PConstraint)
                        {
                            ElementCollection<PConstraint> generalCollection = _collections.PConstraints;

                            lock (generalCollection)
                            {
                                // Vincolo
                                PConstraint restraint = element as PConstraint;

                                _collections.PConstraints.Insert(restraint);

                                for (int s = 0; s < restraint.NodeKeys.Count; s++)
                                {
                                    int key1 = restraint.NodeKeys[s];
                                    // Every key must be in order_Node, so each PConstraint node
                                    // must come from this same mesh.
                                    int key2 = order_Node[key1].Key;
                                    restraint.NodeKeys[s] = key2;
                                }
                            }
                        }

                        // Geometry panels produced by a mesh (barrel vault merges enable this) are
                        // inserted, and their node keys are resolved in the same three ways as
                        // restraints.
                        if (updGeometryPanels && element is GeometryPanel)
                        {
                            if (tempGeometryElement.GetGeometryPanelKeysList() != null)
                            {
                                ElementCollection<GeometryPanel> generalCollection = _collections.GeometryPanels;

                                lock (generalCollection)
                                {
                                    GeometryPanel geometryPanel = element as GeometryPanel;

                                    _collections.GeometryPanels.Insert(geometryPanel);

                                    for (int s = 0; s < geometryPanel.NodeKeys.Length; s++)
                                    {
                                        if (order_Node.ContainsKey(geometryPanel.NodeKeys[s]) && order_Node[geometryPanel.NodeKeys[s]] is Node)
                                        {
                                            node = order_Node[geometryPanel.NodeKeys[s]].GetAs<Node>();
                                            geometryPanel.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(geometryPanel.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(geometryPanel.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + geometryPanel.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    // The panel key is recorded on the parent without a duplicate
                                    // check.
                                    tempGeometryElement.GetGeometryPanelKeysList().Add(geometryPanel.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetGeometryPanelKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Surface restraints use the three-way node lookup, then join a group
                        // through ParentEdge, but only when ParentEdge is a valid index into the
                        // parent's group list.
                        if (updSurfaceRestraints && element is SurfaceRestraint)
                        {
                            if (tempGeometryElement.GetSurfaceRestraintKeysList() != null)
                            {
                                ElementCollection<SurfaceRestraint> generalCollection = _collections.SurfaceRestraints;

                                lock (generalCollection)
                                {
                                    // Vincolo
                                    SurfaceRestraint surfaceRestraint = element as SurfaceRestraint;

                                    _collections.SurfaceRestraints.Insert(surfaceRestraint);

                                    for (int s = 0; s < surfaceRestraint.NodeKeys.Length; s++)
                                    {
                                        if (order_Node.ContainsKey(surfaceRestraint.NodeKeys[s]) && order_Node[surfaceRestraint.NodeKeys[s]] is Node)
                                        {
                                            node = order_Node[surfaceRestraint.NodeKeys[s]].GetAs<Node>();
                                            surfaceRestraint.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(surfaceRestraint.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(surfaceRestraint.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + surfaceRestraint.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    tempGeometryElement.GetSurfaceRestraintKeysList().Add(surfaceRestraint.Key);
                                    int[] parentsGpKeys = tempGeometryElement.GetGroupObjectsKeysList();
                                    // Example: parentsGpKeys {20, 21} with ParentEdge 2 fails the
                                    // length check, so the restraint joins no group; ParentEdge 1
                                    // joins group 21.
                                    if (parentsGpKeys != null && surfaceRestraint.ParentEdge < parentsGpKeys.Length)
                                    {
                                        surfaceRestraint.KeyGroupObjects = parentsGpKeys[surfaceRestraint.ParentEdge];
                                        ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(_collections, parentsGpKeys[surfaceRestraint.ParentEdge], surfaceRestraint.Key, surfaceRestraint.TypeElem);
                                    }
                                }
                                continue;
                            }
                            else if (updGeometryRestraints)
                            {
                                // When the parent has no surface restraint list, this log is
                                // written only if updGeometryRestraints is also set.
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetGeometryLineRestraintKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        // Fibers are inserted, remapped and recorded on the parent; no
                        // distinct-point test is applied to them.
                        if (updFibers && element is Fiber)
                        {
                            if (tempGeometryElement.GetFiberKeysList() != null)
                            {
                                ElementCollection<Fiber> generalCollection = _collections.Fibers;

                                lock (generalCollection)
                                {
                                    // Fibra
                                    Fiber fiber = element as Fiber;
                                    List<Vector3> lv = new List<Vector3>();
                                    for (int s = 0; s < fiber.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[fiber.NodeKeys[s]].GetAs<Node>();
                                        lv.Add(node.Point);
                                    }

                                    // Inserted before remapping, like vertices and trusses.
                                    _collections.Fibers.Insert(fiber);

                                    for (int s = 0; s < fiber.NodeKeys.Length; s++)
                                    {
                                        node = order_Node[fiber.NodeKeys[s]].GetAs<Node>();
                                        fiber.NodeKeys[s] = node.Key;
                                    }

                                    tempGeometryElement.GetFiberKeysList().Add(fiber.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetQuadKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }
                    }

                    // Second pass, run only when NodeC or internal-constraint work is enabled. It
                    // comes after the first pass because NodeC and constraint references are
                    // rewritten to keys of elements inserted there. The | operator on bools gives
                    // the same result as ||.
                    if (updNodeC | updElementNodeC_Array | updInternalConstraint)
                    {
                        for (i = 0; i < count; i++)
                        {
                            key = sortedElement.Keys[i];
                            Element element = sortedElement[key];

                            // updNodeC: each NodeC from the mesh is inserted as a new entry.
                            // Node-type masters are remapped through order_Node and other masters
                            // to the inserted element's key. Slaves get their inserted keys, and
                            // each slave's NodeC slot at this node is set to this NodeC's key.
                            if (updNodeC && element is NodeC)
                            {

                                ElementCollection<NodeC> generalCollection = _collections.NodeC;

                                lock (generalCollection)
                                {
                                    // NodeC
                                    NodeC nodec = element as NodeC;
                                    // Inserted first; its master and slave lists are then replaced
                                    // by new lists holding model keys.
                                    _collections.NodeC.Insert(nodec);

                                    List<KeyElementTypePair> ml = new List<KeyElementTypePair>();

                                    // Example: master (Node, 3) with order_Node[3] being model
                                    // node 57 becomes (Node, 57); master (Frame, 9) becomes
                                    // (Frame, key of the element inserted for mesher key 9).
                                    foreach (KeyElementTypePair ketp in nodec.MasterElements)
                                    {
                                        int key1;
                                        if (ketp.Value == ElementType.Node)
                                            key1 = order_Node[ketp.Key].Key;
                                        else
                                            key1 = sortedElement[ketp.Key].Key;

                                        ml.Add(new KeyElementTypePair(key1, ketp.Value));
                                    }
                                    nodec.MasterElements = null;
                                    nodec.MasterElements = ml;
                                    ml = null;

                                    // NodeKey must be a mesher node key present in order_Node.
                                    // After this line it holds the model key, which the slave loop
                                    // then looks up in each slave's node list.
                                    node = order_Node[nodec.NodeKey].GetAs<Node>();
                                    nodec.NodeKey = node.Key;

                                    List<KeyElementTypePair> sl = new List<KeyElementTypePair>();

                                    foreach (KeyElementTypePair ketp in nodec.SlaveElements)
                                    {
                                        Element e = sortedElement[ketp.Key];
                                        sl.Add(new KeyElementTypePair(e.Key, e.TypeElem));

                                        // Slaves without a node list (null) get no NodeC slot
                                        // update.
                                        int[] nodes = e.GetNodeKeysList();
                                        if (nodes != null)
                                        {
                                            // Example: slave node list {15, 22} and nodec.NodeKey
                                            // 22 give k = 1, so the slave's second NodeC slot
                                            // receives this NodeC's key.
                                            int k = Array.IndexOf(nodes, nodec.NodeKey);
                                            int[] nodesC = e.GetNodeCKeysList();
                                            if (nodesC != null)
                                                nodesC[k] = nodec.Key;
                                        }
                                    }
                                    nodec.SlaveElements = null;
                                    nodec.SlaveElements = sl;
                                    sl = null;
                                }
                            }

                            // updElementNodeC_Array: a NodeC is merged into an existing one at the
                            // same model node when that node already has connected NodeC entries
                            // and none of this NodeC's slaves is Beam_Ext. Otherwise a clone is
                            // inserted at the model node.
                            if (updElementNodeC_Array && element is NodeC)
                            {
                                ElementCollection<NodeC> generalCollection = _collections.NodeC;

                                lock (generalCollection)
                                {
                                    // NodeC
                                    NodeC nodec = element as NodeC;
                                    NodeC newnodec = null;
                                    node = order_Node[nodec.NodeKey].GetAs<Node>();
                                    bool reusesNodeC = false;
                                    // Example: a mapped node with NodecConnected {41} and only
                                    // Frame slaves reuses NodeC 41; the same node with a Beam_Ext
                                    // slave gets a new clone.
                                    if (node.NodecConnected.Count() > 0)
                                    {
                                        if (nodec.SlaveElements.Count(x => x.Value == ElementType.Beam_Ext) == 0)
                                        {
                                            // The first connected NodeC is reused; any others at
                                            // the node are not consulted.
                                            newnodec = _collections.NodeC.Get(node.NodecConnected.First()).GetAs<NodeC>();
                                            reusesNodeC = true;
                                        }
                                    }
                                    if (!reusesNodeC)
                                    {
                                        // The clone gets the model node key before insertion; its
                                        // master and slave lists are rebuilt below.
                                        newnodec = nodec.Clone() as NodeC;
                                        newnodec.NodeKey = node.Key;
                                        _collections.NodeC.Insert(newnodec);
                                    }

                                    if (reusesNodeC)
                                    {

                                        // When reusing, remapped masters are appended only if not
                                        // already present, so repeated updates do not add the same
                                        // pair twice.
                                        foreach (KeyElementTypePair ketp in nodec.MasterElements)
                                        {
                                            int key1;
                                            if (ketp.Value == ElementType.Node)
                                                key1 = order_Node[ketp.Key].Key;
                                            else
                                                key1 = sortedElement[ketp.Key].Key;

                                            var nuovoketp = new KeyElementTypePair(key1, ketp.Value);
                                            if (!newnodec.MasterElements.Contains(nuovoketp))
                                            {
                                                newnodec.MasterElements.Add(nuovoketp);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A fresh clone starts with the mesh NodeC's lists, which
                                        // still hold mesher keys, so they are cleared and refilled
                                        // with model keys.
                                        newnodec.MasterElements.Clear();
                                        foreach (KeyElementTypePair ketp in nodec.MasterElements)
                                        {
                                            int key1;
                                            if (ketp.Value == ElementType.Node)
                                                key1 = order_Node[ketp.Key].Key;
                                            else
                                                key1 = sortedElement[ketp.Key].Key;

                                            newnodec.MasterElements.Add(new KeyElementTypePair(key1, ketp.Value));
                                        }
                                    }

                                    if (reusesNodeC)
                                    {
                                        // For a reused NodeC whose only master is a Node, every
                                        // frame, link and slab already connected to that node is
                                        // pointed at this NodeC and added once as its slave.
                                        if (newnodec.MasterElements.Count == 1 && newnodec.MasterElements.First().Value == ElementType.Node)
                                        {
                                            foreach (int i1 in node.FrameConnected)
                                            {
                                                // TryGetElement gives null for keys no longer in the
                                                // Frame collection; those are skipped.
                                                Element frame = _collections.TryGetElement(i1, ElementType.Frame);
                                                if (frame != null)
                                                {
                                                    // GetIndexNode picks which end of the connected
                                                    // frame lies at this node.
                                                    var indexNode = GetIndexNode(frame.GetNodeKeysList(), node, newnodec, frame);
                                                    frame.GetNodeCKeysList()[indexNode] = newnodec.Key;

                                                    var newKETP = new KeyElementTypePair(i1, ElementType.Frame);
                                                    if (!newnodec.SlaveElements.Contains(newKETP))
                                                    {
                                                        newnodec.SlaveElements.Add(newKETP);
                                                    }
                                                }
                                            }
                                            // Same rewiring for links connected to the node.
                                            foreach (int i1 in node.LinkConnected)
                                            {
                                                Element link = _collections.TryGetElement(i1, ElementType.Link);
                                                if (link != null)
                                                {
                                                    var indexNode = GetIndexNode(link.GetNodeKeysList(), node, newnodec, link);
                                                    link.GetNodeCKeysList()[indexNode] = newnodec.Key;
                                                    var newKETP = new KeyElementTypePair(i1, ElementType.Link);
                                                    if (!newnodec.SlaveElements.Contains(newKETP))
                                                    {
                                                        newnodec.SlaveElements.Add(newKETP);
                                                    }
                                                }
                                            }
                                            // Same rewiring for slabs connected to the node.
                                            foreach (int i1 in node.SlabConnected)
                                            {
                                                Element slab = _collections.TryGetElement(i1, ElementType.Slab);
                                                if (slab != null)
                                                {
                                                    var indexNode = GetIndexNode(slab.GetNodeKeysList(), node, newnodec, slab);
                                                    slab.GetNodeCKeysList()[indexNode] = newnodec.Key;
                                                    var newKETP = new KeyElementTypePair(i1, ElementType.Slab);
                                                    if (!newnodec.SlaveElements.Contains(newKETP))
                                                    {
                                                        newnodec.SlaveElements.Add(newKETP);
                                                    }
                                                }
                                            }
                                        }

                                        // Slaves from the mesh are added with their model keys,
                                        // and their NodeC slot at this node is set to the reused
                                        // NodeC. An index outside the slot array is skipped.
                                        foreach (KeyElementTypePair ketp in nodec.SlaveElements)
                                        {
                                            Element e = sortedElement[ketp.Key];
                                            var newKETP = new KeyElementTypePair(e.Key, ketp.Value);
                                            if (!newnodec.SlaveElements.Contains(newKETP))
                                            {
                                                newnodec.SlaveElements.Add(newKETP);
                                            }

                                            int[] nodes = e.GetNodeKeysList();
                                            if (nodes != null)
                                            {
                                                int k = GetIndexNode(nodes, node, newnodec, e);
                                                int[] nodesC = e.GetNodeCKeysList();
                                                if (nodesC != null && k >= 0 && k < nodesC.Length)
                                                    nodesC[k] = newnodec.Key;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Same as the reuse case, but applied to the cleared lists
                                        // of the new clone.
                                        newnodec.SlaveElements.Clear();
                                        foreach (KeyElementTypePair ketp in nodec.SlaveElements)
                                        {
                                            Element e = sortedElement[ketp.Key];
                                            var newKETP = new KeyElementTypePair(e.Key, ketp.Value);
                                            if (!newnodec.SlaveElements.Contains(newKETP))
                                            {
                                                newnodec.SlaveElements.Add(newKETP);
                                            }

                                            int[] nodes = e.GetNodeKeysList();
                                            if (nodes != null)
                                            {
                                                int k = GetIndexNode(nodes, node, newnodec, e);
                                                int[] nodesC = e.GetNodeCKeysList();
                                                if (nodesC != null && k >= 0 && k < nodesC.Length)
                                                    nodesC[k] = newnodec.Key;
                                            }
                                        }
                                    }



                                }
                            }

                            // Internal constraints: the master is resolved through order_Node if
                            // its type is Node, otherwise to the inserted element, and its key is
                            // rewritten. Each slave element from the mesh is then given the master
                            // key and type.
                            if (updInternalConstraint && element is InternalConstraint)
                            {
                                ElementCollection<InternalConstraint> generalCollection = _collections.InternalConstraints;

                                lock (generalCollection)
                                {
                                    // Vincolo interno.
                                    InternalConstraint internalConstraint = element as InternalConstraint;
                                    Element element1;
                                    // The master type decides the lookup: Node goes through
                                    // order_Node, anything else through sortedElement by its
                                    // mesher key.
                                    if (internalConstraint.MasterElementType == ElementType.Node)
                                        element1 = order_Node[internalConstraint.MasterElementKey];
                                    else
                                        element1 = sortedElement[internalConstraint.MasterElementKey];

                                    internalConstraint.MasterElementKey = element1.Key;
                                    // For a Node master this marks the snapped model node, not the
                                    // node the mesher produced.
                                    element1.SetAsMasterElement();

                                    // Inserisco il corrispettivo riferimento all'interno dello slave per dire che è collegato ad un master.
                                    foreach (KeyElementTypePair keySlave in internalConstraint.SlaveElements)
                                    {
                                        // Slave keys are looked up in sortedElement, so each slave
                                        // must come from this mesh. The keys in
                                        // internalConstraint.SlaveElements themselves are left as
                                        // mesher keys.
                                        sortedElement[keySlave.Key].SetAsSlaveElement(internalConstraint.MasterElementKey, internalConstraint.MasterElementType);
                                    }
                                }

                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Logs and returns. The caller then clears the element's flag as it does after
                    // a finished merge.
                    EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.STANDARD);
                }
            }

            /// <summary>
            /// Returns the position of this node among the element's ends. For other elements it is
            /// Array.IndexOf of nc.NodeKey, which is -1 when absent. Example: frame nodes {12, 40}
            /// with nc.NodeKey 40 give 1.
            /// </summary>
            private int GetIndexNode(int[] _nodeKeys, Node _node, NodeC nc, Element _el)
            {
                int indexNode;
                // Joints are decided by NodeC, not by node key: index 1 if the node's
                // NodecConnected already holds the joint's first NodeC, otherwise 0.
                if (_el is Joint)
                {
                    if (_node.NodecConnected.Contains(_el.GetNodeCKeysList()[0]))
                        indexNode = 1;
                    else
                        indexNode = 0;
                }
                else
                    indexNode = Array.IndexOf(_nodeKeys, nc.NodeKey);
                return indexNode;
            }

            /// <summary>
            /// A second merge routine with the same flag layout up to updJoint. It keeps nodes in
            /// one orderedElement list, has no fiber or internal-constraint branches, does not call
            /// SetGeometry on quads, and finds NodeC slots with Array.IndexOf instead of
            /// GetIndexNode.
            /// </summary>
            private void _StartUpdate(Collections _collections,
                                     SortedList<int, Element> sortedElement,
                                     bool updNode,
                                     bool updQuad,
                                     bool updVertex,
                                     bool updGeometryRestraints,
                                     bool updTruss = false,
                                     bool updNodeC = false,
                                     bool updRestraint = false,
                                     bool updPConstraint = false,
                                     bool updGeometryPanels = false,
                                     bool updSurfaceRestraints = false,
                                     bool updFrame = false,
                                     bool updLink = false,
                                     bool updFrameNodeC = false,
                                     bool updSlab = false,
                                     bool updJoint = false)
            {
                List<int> dummy = null;
                List<int> equalVertex = null;
                try
                {
                    // Local variable
                    Node node;
                    // orderedElement plays the role of order_Node but is typed as Element, so
                    // every use goes through GetAs<Node>() or reads .Key directly.
                    SortedList<int, Element> orderedElement = new SortedList<int, Element>();

                    int count = sortedElement.Count;
                    int i;
                    int key;
                    Element element;

                    for (i = 0; i < count; i++)
                    {
                        key = sortedElement.Keys[i];
                        element = sortedElement[key];

                        if (updNode && element is Node)
                        {
                            NodeCollection generalCollection = _collections.Nodes;

                            lock (generalCollection)
                            {
                                // Nodo
                                if (GeometryElementsOperations.NodeOperations.CatchNodeNearAPoint(ref _collections, (element as Node).Point, out node, UtilityLibrary.Matematics.Operations.ToleranceNode))
                                {
                                    // Snapped: the existing model node stands in for the mesher
                                    // key.
                                    orderedElement.Add(key, node);
                                    continue;
                                }
                                else
                                {
                                    _collections.Nodes.Insert(element as Node);
                                    orderedElement.Add(key, element);
                                }
                            }
                        }

                        if (updSlab && element is Slab)
                        {
                            if (tempGeometryElement.GetSlabKeysList() != null)
                            {
                                ElementCollection<Slab> generalCollection = _collections.Slabs;

                                lock (generalCollection)
                                {
                                    // Slab
                                    Slab slab = element as Slab;

                                    List<Vector3> lv = new List<Vector3>(); // verifica prima di inserire
                                    for (int s = 0; s < slab.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[slab.NodeKeys[s]].GetAs<Node>();
                                        lv.Add(node.Point);
                                    }

                                    // Verifica che tutti i punti siano distinti
                                    if (UtilityLibrary.Matematics.Operations.CheckIfPointsAreDistinct(lv, UtilityLibrary.Matematics.Operations.ToleranceNode, out dummy) <= 0)
                                    {
                                        // Inserted only when the distinct-point check on the
                                        // snapped corners passes, as in StartUpdate.
                                        _collections.Slabs.Insert(slab);
                                        for (int s = 0; s < slab.NodeKeys.Length; s++)
                                        {
                                            node = orderedElement[slab.NodeKeys[s]].GetAs<Node>();
                                            slab.NodeKeys[s] = node.Key;
                                        }

                                        if (!tempGeometryElement.GetSlabKeysList().Contains(slab.Key))
                                            tempGeometryElement.GetSlabKeysList().Add(slab.Key); // Solo nel caso in cui non sia ancora presente

                                        slab.FindNearRestraint(_collections);

                                        // Controlla se l'elemento è padre di vincoli
                                        int[] parentsGpKeys = tempGeometryElement.GetGroupObjectsKeysList();
                                        if (parentsGpKeys != null)
                                        {
                                            slab.KeyGroupObjects = parentsGpKeys[0];
                                            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(_collections, slab.KeyGroupObjects, slab.Key, slab.TypeElem);
                                        }
                                    }

                                    lv = null;
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetSlabKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updQuad && element is Quad)
                        {
                            if (tempGeometryElement.GetQuadKeysList() != null)
                            {
                                ElementCollection<Quad> generalCollection = _collections.Quads;

                                lock (generalCollection)
                                {
                                    // Quad
                                    Quad quad = element as Quad;

                                    List<Node> nl = new List<Node>();

                                    List<Vector3> lv = new List<Vector3>(); // verifica prima di inserire
                                    for (int s = 0; s < quad.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[quad.NodeKeys[s]].GetAs<Node>();
                                        lv.Add(node.Point);
                                    }

                                    // Verifica che tutti i punti siano distinti
                                    if (UtilityLibrary.Matematics.Operations.CheckIfPointsAreDistinct(lv, UtilityLibrary.Matematics.Operations.ToleranceNode, out equalVertex) <= 0)
                                    {
                                        _collections.Quads.Insert(quad);
                                        for (int s = 0; s < quad.NodeKeys.Length; s++)
                                        {
                                            node = orderedElement[quad.NodeKeys[s]].GetAs<Node>();
                                            quad.NodeKeys[s] = node.Key;
                                            nl.Add(node);
                                        }

                                        tempGeometryElement.GetQuadKeysList().Add(quad.Key);

                                        // This branch ends with FindNearRestraint; quad
                                        // SetGeometry is called only in StartUpdate's quad branch.
                                        quad.FindNearRestraint();
                                    }

                                    lv = null;
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetQuadKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updVertex && element is Vertex)
                        {
                            if (tempGeometryElement.GetVertexKeysList() != null)
                            {
                                ElementCollection<Vertex> generalCollection = _collections.Vertices;

                                lock (generalCollection)
                                {
                                    // Vertex
                                    Vertex vertex = element as Vertex;

                                    _collections.Vertices.Insert(vertex);

                                    for (int s = 0; s < vertex.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[vertex.NodeKeys[s]].GetAs<Node>();
                                        vertex.NodeKeys[s] = node.Key;
                                    }

                                    tempGeometryElement.GetVertexKeysList().Add(vertex.Key);

                                    ModelManagement.ComputationalElementsOperations.VertexOperations.FindNearRestraint(_collections, vertex);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error1 in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetVertexKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updRestraint && element is Restraint)
                        {
                            if (tempGeometryElement.GetRestraintKeysList() != null)
                            {
                                ElementCollection<Restraint> generalCollection = _collections.Restraints;

                                lock (generalCollection)
                                {
                                    // Vincolo
                                    Restraint restraint = element as Restraint;

                                    _collections.Restraints.Insert(restraint);

                                    for (int s = 0; s < restraint.NodeKeys.Length; s++)
                                    {
                                        // Same three-way node lookup as StartUpdate: remap, keep a
                                        // model key, or log.
                                        if (orderedElement.ContainsKey(restraint.NodeKeys[s]) && orderedElement[restraint.NodeKeys[s]] is Node)
                                        {
                                            node = orderedElement[restraint.NodeKeys[s]].GetAs<Node>();
                                            restraint.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(restraint.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(restraint.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + restraint.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    tempGeometryElement.GetRestraintKeysList().Add(restraint.Key);

                                    restraint.AddNodeCInCollection();
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetRestraintKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updGeometryRestraints && element is GeometryLineRestraint)
                        {
                            if (tempGeometryElement.GetGeometryLineRestraintKeysList() != null)
                            {
                                ElementCollection<GeometryLineRestraint> generalCollection = _collections.GeometryLineRestraints;

                                lock (generalCollection)
                                {
                                    // Vincolo
                                    GeometryLineRestraint geometryRestraint = element as GeometryLineRestraint;

                                    _collections.GeometryLineRestraints.Insert(geometryRestraint);

                                    for (int s = 0; s < geometryRestraint.NodeKeys.Length; s++)
                                    {
                                        if (orderedElement.ContainsKey(geometryRestraint.NodeKeys[s]) && orderedElement[geometryRestraint.NodeKeys[s]] is Node)
                                        {
                                            node = orderedElement[geometryRestraint.NodeKeys[s]].GetAs<Node>();
                                            geometryRestraint.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(geometryRestraint.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(geometryRestraint.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + geometryRestraint.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    // Group membership goes through ParentEdge, without the
                                    // Templates fallback that StartUpdate has.
                                    tempGeometryElement.GetGeometryLineRestraintKeysList().Add(geometryRestraint.Key);

                                    // Controlla se l'elemento è padre di vincoli
                                    int[] parentsGpKeys = tempGeometryElement.GetGroupObjectsKeysList();
                                    if (parentsGpKeys != null)
                                    {
                                        geometryRestraint.KeyGroupObjects = parentsGpKeys[geometryRestraint.ParentEdge];
                                        ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(_collections, parentsGpKeys[geometryRestraint.ParentEdge], geometryRestraint.Key, geometryRestraint.TypeElem);
                                    }
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetGeometryLineRestraintKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updTruss && element is Truss)
                        {
                            if (tempGeometryElement.GetTrussKeysList() != null)
                            {
                                ElementCollection<Truss> generalCollection = _collections.Truss;

                                lock (generalCollection)
                                {
                                    // Truss
                                    Truss truss = element as Truss;

                                    _collections.Truss.Insert(truss);

                                    for (int s = 0; s < truss.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[truss.NodeKeys[s]].GetAs<Node>();
                                        truss.NodeKeys[s] = node.Key;
                                    }

                                    tempGeometryElement.GetTrussKeysList().Add(truss.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetTrussKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updFrame && element is Frame)
                        {
                            if (tempGeometryElement.GetFrameKeysList() != null)
                            {
                                ElementCollection<Frame> generalCollection = _collections.Frames;

                                lock (generalCollection)
                                {
                                    // Frame
                                    Frame frame = element as Frame;

                                    _collections.Frames.Insert(frame);

                                    for (int s = 0; s < frame.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[frame.NodeKeys[s]].GetAs<Node>();
                                        frame.NodeKeys[s] = node.Key;
                                    }

                                    if (!tempGeometryElement.GetFrameKeysList().Contains(frame.Key))
                                        tempGeometryElement.GetFrameKeysList().Add(frame.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetFrameKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }
                        if (updLink && element is Link)
                        {
                            if (tempGeometryElement.GetLinkKeysList() != null)
                            {
                                ElementCollection<Link> generalCollection = _collections.Links;

                                lock (generalCollection)
                                {
                                    // Link
                                    Link frame = element as Link;
                                    Node node1 = orderedElement[frame.NodeKeys[0]].GetAs<Node>();
                                    Node node2 = orderedElement[frame.NodeKeys[1]].GetAs<Node>();
                                    bool sharesLink = false;
                                    foreach (int k in node1.LinkConnected)
                                    {
                                        if (node2.LinkConnected.Contains(k)) sharesLink = true;
                                    }

                                    // Duplicate link handling, the same as in StartUpdate's link
                                    // branch.
                                    if (sharesLink)
                                    {
                                        for (int i1 = 0; i1 < 2; i1++)
                                        {
                                            // Here GetAs<NodeC>() is applied to each NodeCKeys
                                            // entry without first testing that it is a NodeC.
                                            NodeC nodeC = sortedElement[frame.NodeCKeys[i1]].GetAs<NodeC>();

                                            KeyElementTypePair KETP = new KeyElementTypePair(0, 0);
                                            foreach (KeyElementTypePair element1 in nodeC.SlaveElements)
                                            {
                                                if (element1.Value == frame.TypeElem && element1.Key == frame.Key) KETP = element1;
                                            }
                                            if (KETP.Key != 0) nodeC.SlaveElements.Remove(KETP);
                                        }
                                        continue;
                                    }



                                    _collections.Links.Insert(frame);

                                    for (int s = 0; s < frame.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[frame.NodeKeys[s]].GetAs<Node>();
                                        frame.NodeKeys[s] = node.Key;
                                    }

                                    if (!tempGeometryElement.GetLinkKeysList().Contains(frame.Key))
                                        tempGeometryElement.GetLinkKeysList().Add(frame.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetLinkKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }
                        if (updJoint && element is Joint)
                        {
                            if (tempGeometryElement.GetJointKeysList() != null)
                            {
                                ElementCollection<Joint> generalCollection = _collections.Joints;

                                lock (generalCollection)
                                {
                                    // Joint
                                    Joint frame = element as Joint;
                                    Node node1 = orderedElement[frame.NodeKeys[0]].GetAs<Node>();
                                    Node node2 = orderedElement[frame.NodeKeys[1]].GetAs<Node>();
                                    bool sharesJoint = false;
                                    foreach (int k in node1.JointConnected)
                                    {
                                        if (node2.JointConnected.Contains(k)) sharesJoint = true;
                                    }

                                    if (sharesJoint)
                                    {
                                        for (int i1 = 0; i1 < 2; i1++)
                                        {
                                            NodeC nodeC = sortedElement[frame.NodeCKeys[i1]].GetAs<NodeC>();

                                            KeyElementTypePair KETP = new KeyElementTypePair(0, 0);
                                            foreach (KeyElementTypePair element1 in nodeC.SlaveElements)
                                            {
                                                if (element1.Value == frame.TypeElem && element1.Key == frame.Key) KETP = element1;
                                            }
                                            if (KETP.Key != 0) nodeC.SlaveElements.Remove(KETP);
                                        }
                                        continue;
                                    }



                                    _collections.Joints.Insert(frame);

                                    for (int s = 0; s < frame.NodeKeys.Length; s++)
                                    {
                                        node = orderedElement[frame.NodeKeys[s]].GetAs<Node>();
                                        frame.NodeKeys[s] = node.Key;
                                    }

                                    if (!tempGeometryElement.GetJointKeysList().Contains(frame.Key))
                                        tempGeometryElement.GetJointKeysList().Add(frame.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetJointKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }
                        if (updPConstraint && element is PConstraint)
                        {
                            ElementCollection<PConstraint> generalCollection = _collections.PConstraints;

                            lock (generalCollection)
                            {
                                // Vincolo
                                PConstraint restraint = element as PConstraint;

                                _collections.PConstraints.Insert(restraint);

                                // Each PConstraint key must be a key of orderedElement; the
                                // value's Key replaces it.
                                for (int s = 0; s < restraint.NodeKeys.Count; s++)
                                {
                                    int key1 = restraint.NodeKeys[s];
                                    int key2 = orderedElement[key1].Key;
                                    restraint.NodeKeys[s] = key2;
                                }
                            }
                        }

                        if (updGeometryPanels && element is GeometryPanel)
                        {
                            if (tempGeometryElement.GetGeometryPanelKeysList() != null)
                            {
                                ElementCollection<GeometryPanel> generalCollection = _collections.GeometryPanels;

                                lock (generalCollection)
                                {
                                    GeometryPanel geometryPanel = element as GeometryPanel;

                                    _collections.GeometryPanels.Insert(geometryPanel);

                                    for (int s = 0; s < geometryPanel.NodeKeys.Length; s++)
                                    {
                                        if (orderedElement.ContainsKey(geometryPanel.NodeKeys[s]) && orderedElement[geometryPanel.NodeKeys[s]] is Node)
                                        {
                                            node = orderedElement[geometryPanel.NodeKeys[s]].GetAs<Node>();
                                            geometryPanel.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(geometryPanel.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(geometryPanel.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + geometryPanel.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    tempGeometryElement.GetGeometryPanelKeysList().Add(geometryPanel.Key);
                                }
                                continue;
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetGeometryPanelKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }

                        if (updSurfaceRestraints && element is SurfaceRestraint)
                        {
                            if (tempGeometryElement.GetSurfaceRestraintKeysList() != null)
                            {
                                ElementCollection<SurfaceRestraint> generalCollection = _collections.SurfaceRestraints;

                                lock (generalCollection)
                                {
                                    // Vincolo
                                    SurfaceRestraint surfaceRestraint = element as SurfaceRestraint;

                                    _collections.SurfaceRestraints.Insert(surfaceRestraint);

                                    for (int s = 0; s < surfaceRestraint.NodeKeys.Length; s++)
                                    {
                                        if (orderedElement.ContainsKey(surfaceRestraint.NodeKeys[s]) && orderedElement[surfaceRestraint.NodeKeys[s]] is Node)
                                        {
                                            node = orderedElement[surfaceRestraint.NodeKeys[s]].GetAs<Node>();
                                            surfaceRestraint.NodeKeys[s] = node.Key;
                                        }
                                        else if (_collections.Nodes.Collection.ContainsKey(surfaceRestraint.NodeKeys[s]))
                                        {
                                            node = _collections.Nodes.Get(surfaceRestraint.NodeKeys[s]).GetAs<Node>();
                                        }
                                        else
                                        {
                                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " node not found (" + surfaceRestraint.NodeKeys[s].ToString(), EventLoggerAndDebug.DebugLevel.STANDARD);
                                        }
                                    }

                                    tempGeometryElement.GetSurfaceRestraintKeysList().Add(surfaceRestraint.Key);

                                    // Controlla se l'elemento è padre di vincoli
                                    int[] parentsGpKeys = tempGeometryElement.GetGroupObjectsKeysList();
                                    if (parentsGpKeys != null && surfaceRestraint.ParentEdge < parentsGpKeys.Length)
                                    {
                                        surfaceRestraint.KeyGroupObjects = parentsGpKeys[surfaceRestraint.ParentEdge];
                                        ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(_collections, parentsGpKeys[surfaceRestraint.ParentEdge], surfaceRestraint.Key, surfaceRestraint.TypeElem);
                                    }
                                }
                                continue;
                            }
                            else if (updGeometryRestraints)
                            {
                                EventLoggerAndDebug.Logger.Log("Error in ModelMesher>StartUpdate: Element " + tempGeometryElement.TypeElem.ToString() + " hasn't GetGeometryLineRestraintKeysList() defined.", EventLoggerAndDebug.DebugLevel.STANDARD);
                            }
                        }
                    }

                    // Ora ciclo sugli elementi NodeC
                    if (updNodeC || updFrameNodeC)
                    {
                        // Second pass over the same list for NodeC entries. It runs only for
                        // updNodeC or updFrameNodeC.
                        for (i = 0; i < count; i++)
                        {
                            key = sortedElement.Keys[i];
                            element = sortedElement[key];

                            if (updNodeC && element is NodeC)
                            {

                                ElementCollection<NodeC> generalCollection = _collections.NodeC;

                                lock (generalCollection)
                                {
                                    // NodeC
                                    NodeC nodec = element as NodeC;
                                    _collections.NodeC.Insert(nodec);

                                    List<KeyElementTypePair> ml = new List<KeyElementTypePair>();

                                    foreach (KeyElementTypePair ketp in nodec.MasterElements)
                                    {
                                        int key1;
                                        if (ketp.Value == ElementType.Node)
                                            key1 = orderedElement[ketp.Key].Key;
                                        else
                                            key1 = sortedElement[ketp.Key].Key;

                                        ml.Add(new KeyElementTypePair(key1, ketp.Value));
                                    }
                                    nodec.MasterElements = null;
                                    nodec.MasterElements = ml;
                                    ml = null;

                                    node = orderedElement[nodec.NodeKey].GetAs<Node>();
                                    nodec.NodeKey = node.Key;

                                    List<KeyElementTypePair> sl = new List<KeyElementTypePair>();

                                    foreach (KeyElementTypePair ketp in nodec.SlaveElements)
                                    {
                                        Element e = sortedElement[ketp.Key];
                                        sl.Add(new KeyElementTypePair(e.Key, e.TypeElem));

                                        int[] nodes = e.GetNodeKeysList();
                                        if (nodes != null)
                                        {
                                            int k = Array.IndexOf(nodes, nodec.NodeKey);
                                            int[] nodesC = e.GetNodeCKeysList();
                                            if (nodesC != null)
                                                nodesC[k] = nodec.Key;
                                        }
                                    }
                                    nodec.SlaveElements = null;
                                    nodec.SlaveElements = sl;
                                    sl = null;
                                }
                            }


                            // updFrameNodeC follows updElementNodeC_Array, but without the step
                            // that rewires a reused NodeC to every frame, link and slab at the
                            // node.
                            if (updFrameNodeC && element is NodeC)
                            {
                                ElementCollection<NodeC> generalCollection = _collections.NodeC;

                                lock (generalCollection)
                                {
                                    // NodeC
                                    NodeC nodec = element as NodeC;
                                    NodeC newnodec = null;
                                    // The NodeC's mesher node key must be in orderedElement; the
                                    // mapped node decides whether an existing NodeC is reused.
                                    node = orderedElement[nodec.NodeKey].GetAs<Node>();
                                    bool reusesNodeC = false;
                                    if (node.NodecConnected.Count() > 0)
                                    {
                                        if (nodec.SlaveElements.Count(x => x.Value == ElementType.Beam_Ext) == 0)
                                        {
                                            newnodec = _collections.NodeC.Get(node.NodecConnected.First()).GetAs<NodeC>();
                                            reusesNodeC = true;
                                        }
                                    }
                                    if (!reusesNodeC)
                                    {
                                        newnodec = nodec.Clone() as NodeC;
                                        newnodec.NodeKey = node.Key;
                                        _collections.NodeC.Insert(newnodec);
                                    }

                                    if (reusesNodeC)
                                    {

                                        foreach (KeyElementTypePair ketp in nodec.MasterElements)
                                        {
                                            int key1;
                                            if (ketp.Value == ElementType.Node)
                                                key1 = orderedElement[ketp.Key].Key;
                                            else
                                                key1 = sortedElement[ketp.Key].Key;

                                            var nuovoketp = new KeyElementTypePair(key1, ketp.Value);
                                            if (!newnodec.MasterElements.Contains(nuovoketp))
                                            {
                                                newnodec.MasterElements.Add(nuovoketp);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        newnodec.MasterElements.Clear();
                                        foreach (KeyElementTypePair ketp in nodec.MasterElements)
                                        {
                                            int key1;
                                            if (ketp.Value == ElementType.Node)
                                                key1 = orderedElement[ketp.Key].Key;
                                            else
                                                key1 = sortedElement[ketp.Key].Key;

                                            newnodec.MasterElements.Add(new KeyElementTypePair(key1, ketp.Value));
                                        }
                                    }



                                    if (reusesNodeC)
                                    {
                                        foreach (KeyElementTypePair ketp in nodec.SlaveElements)
                                        {
                                            Element e = sortedElement[ketp.Key];
                                            var newKETP = new KeyElementTypePair(e.Key, ketp.Value);
                                            if (!newnodec.SlaveElements.Contains(newKETP))
                                            {
                                                newnodec.SlaveElements.Add(newKETP);
                                            }

                                            int[] nodes = e.GetNodeKeysList();
                                            if (nodes != null)
                                            {
                                                // The slot is found by Array.IndexOf on the reused
                                                // NodeC's own NodeKey; -1 or an out-of-range index
                                                // skips the write.
                                                int k = Array.IndexOf(nodes, newnodec.NodeKey);
                                                int[] nodesC = e.GetNodeCKeysList();
                                                if (nodesC != null && k >= 0 && k < nodesC.Length)
                                                    nodesC[k] = newnodec.Key;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        newnodec.SlaveElements.Clear();
                                        foreach (KeyElementTypePair ketp in nodec.SlaveElements)
                                        {
                                            Element e = sortedElement[ketp.Key];
                                            // The clone's slave list is rebuilt with model keys. A
                                            // slot is written only when the node is found in the
                                            // slave's node list (k > -1).
                                            int elementKey = e.Key;
                                            newnodec.SlaveElements.Add(new KeyElementTypePair(elementKey, ketp.Value));

                                            int[] nodes = e.GetNodeKeysList();
                                            if (nodes != null)
                                            {
                                                int k = Array.IndexOf(nodes, newnodec.NodeKey);
                                                int[] nodesC = e.GetNodeCKeysList();
                                                if (nodesC != null && k > -1)
                                                    nodesC[k] = newnodec.Key;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the remaining elements are not processed.
                    EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.STANDARD);
                }
            }
            #endregion

            #region Functions
            /// <summary>
            /// Each StartUpdate* below runs the type's Mesh* wrapper on a thread-pool task, blocks
            /// on Result, merges the returned list with type-specific upd flags, then clears
            /// IsGeometryModified. Blocking keeps meshing sequential; a mesher exception comes out
            /// of Result as AggregateException and propagates to the calling stage.
            /// </summary>
            private void StartUpdateGeometryPanel(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                // The as cast would give null for another type; the dispatch in StartUpdate
                // ensures the element is a GeometryPanel here.
                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshGeometryPanel(CT, _collections, (tempGeometryElement as GeometryPanel)), CT).Result;

                // Panels enable only updNode and updQuad.
                StartUpdate(_collections, sortedElement, true, true, false, false);

                // Cleared after the merge even if StartUpdate logged an error partway, because its
                // catch does not rethrow.
                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateArco(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshArco(CT, _collections, (tempGeometryElement as Arch)), CT).Result;

                // Arch merge enables updNode, updQuad, updVertex, updGeometryRestraints, updTruss
                // and updNodeC.
                StartUpdate(_collections, sortedElement, true, true, true, true, true, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateGeometryFrame(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                Element el = new Element();
                SortedList<int, Element> sortedElement = new SortedList<int, Element>();

                sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshGeometryFrame(CT, _collections, (tempGeometryElement as GeometryFrame)), CT).Result;

                // Positional flags: updNode, updFrame, updLink, updElementNodeC_Array and updJoint
                // are true, and all others false. Frames, links and joints are merged, and their
                // NodeC entries are attached to existing NodeC at shared nodes where allowed.
                StartUpdate(_collections, sortedElement, true, false, false, false, false, false, false, false, false, false, true, true, true, false, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateGeometrySlab(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                // Only the mesher call: MeshGeometrySlab returns null and no StartUpdate follows,
                // so slab elements reach the model only through SlabMesher.AddSlab.
                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshGeometrySlab(CT, _collections, (tempGeometryElement as GeometrySlab)), CT).Result;

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateBridge(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();
                List<Element> SpanElements = default;
                var bridge = (tempGeometryElement as Bridge);
                // SpanElements is assigned through the lambda's out argument and read after Result
                // returns, when the task has finished.
                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshBridge(CT, _collections, bridge, out SpanElements), CT).Result;

                // Bridge merge enables nodes, quads, vertices, line restraints, trusses and
                // surface restraints (tenth flag).
                StartUpdate(_collections, sortedElement, true, true, true, true, true, false, false, false, false, true);

                if (SpanElements != null)
                {
                    foreach (var item in SpanElements)
                    {
                        // item.Key is read after the merge, so it is the key each span element
                        // holds once inserted.
                        bridge.QuadSpanKeys.Add(item.Key);
                    }
                }
                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateBarrelVault(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshBarrelVault(CT, _collections, (tempGeometryElement as BarrelVault)), CT).Result;

                // Barrel vaults enable nodes, quads, line restraints and geometry panels (ninth
                // flag).
                StartUpdate(_collections, sortedElement, true, true, false, true, false, false, false, false, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateCrossVault(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshCrossVault(CT, _collections, (tempGeometryElement as CrossVault)), CT).Result;

                // Cross vaults enable the first six flags plus the named updInternalConstraint, so
                // constraint masters and slaves are linked in the second pass.
                StartUpdate(_collections, sortedElement, true, true, true, true, true, true, updInternalConstraint: true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateDomicalVault(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshDomicalVault(CT, _collections, (tempGeometryElement as DomicalVault)), CT).Result;
                
                // Domical vaults enable the first six flags, leave updRestraint false, and set
                // updPConstraint true.
                StartUpdate(_collections, sortedElement, true, true, true, true, true, true, false, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateCloisterVault(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshCloisterVault(CT, _collections, (tempGeometryElement as CloisterVault)), CT).Result;

                // Cloister vaults enable only nodes, quads, vertices and line restraints.
                StartUpdate(_collections, sortedElement, true, true, true, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateSpecchioVault(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshSpecchioVault(CT, _collections, (tempGeometryElement as SpecchioVault)), CT).Result;

                // Same four flags as cloister vaults.
                StartUpdate(_collections, sortedElement, true, true, true, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateDome(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshDome(CT, _collections, (tempGeometryElement as Dome)), CT).Result;

                // Same four flags as cloister vaults.
                StartUpdate(_collections, sortedElement, true, true, true, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateDrum(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();
                var _drum = tempGeometryElement as Drum;
                var sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshDrum(CT, _collections, _drum), CT).Result;

                // Drums enable nodes, quads and line restraints; vertices are not merged.
                StartUpdate(_collections, sortedElement, true, true, false, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateAbside(Collections _collections)
            {

            }

            /// <summary>
            /// The only StartUpdate* with its own try/catch. A failure is logged here,
            /// IsGeometryModified stays true, and the stage carries on with the next element and
            /// the next stage.
            /// </summary>
            private void StartUpdateSurfaceRestraint(Collections _collections)
            {
                try
                {
                    CancellationTokenSource tokenSource = new CancellationTokenSource();
                    var CT = tokenSource.Token;

                    Stopwatch stopWatch = Stopwatch.StartNew();

                    Element el = new Element();
                    SortedList<int, Element> sortedElement = new SortedList<int, Element>();

                    sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshSurfaceRestraint(CT, _collections, (tempGeometryElement as SurfaceRestraint)), CT).Result;

                    // Only nodes and Restraint elements (seventh flag) from the list are merged.
                    StartUpdate(_collections, sortedElement, true, false, false, false, false, false, true, false, false, false);

                    tempGeometryElement.IsGeometryModified = false;
                }
                catch (Exception fe)
                {
                    EventLoggerAndDebug.Logger.Log(fe, EventLoggerAndDebug.DebugLevel.STANDARD);
                }
            }

            private void StartUpdateGeometryLineRestraint(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                Element el = new Element();
                SortedList<int, Element> sortedElement = new SortedList<int, Element>();

                sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshGeometryLineRestraint(CT, _collections, (tempGeometryElement as GeometryLineRestraint)), CT).Result;

                // Line restraints also merge only nodes and Restraint elements (seventh flag).
                StartUpdate(_collections, sortedElement, true, false, false, false, false, false, true);

                tempGeometryElement.IsGeometryModified = false;
            }

            /// <summary>
            /// Point restraints skip StartUpdate. The single Restraint from
            /// MeshGeometryPointRestraint is inserted here, its key is stored in RestraintKey, and
            /// AddNodeCInCollection is called, as in StartUpdate's restraint branch.
            /// </summary>
            private void StartUpdateGeometryPointRestraint(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();
                Restraint restraint = Task.Factory.StartNew(
                    () => ModelMesher.MeshGeometryPointRestraint(CT, _collections, (tempGeometryElement as GeometryPointRestraint)), CT).Result
                    .GetAs<Restraint>();
                // Insert, key record and NodeC registration all happen under the Restraints lock.
                lock (_collections.Restraints)
                {
                    _collections.Restraints.Insert(restraint);
                    (tempGeometryElement as GeometryPointRestraint).RestraintKey = restraint.Key;
                    restraint.AddNodeCInCollection();
                }
                tempGeometryElement.IsGeometryModified = false;
            }

            private void StartUpdateGeometryFiber(Collections _collections)
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                var CT = tokenSource.Token;

                Stopwatch stopWatch = Stopwatch.StartNew();

                SortedList<int, Element> sortedElement = new SortedList<int, Element>();

                sortedElement = Task.Factory.StartNew(() => ModelMesher.MeshGeometryFiber(CT, _collections, (tempGeometryElement as GeometryFiber)), CT).Result;

                // Fibers merge nodes and, through the last positional flag updFibers, Fiber
                // elements.
                StartUpdate(_collections, sortedElement, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, true);

                tempGeometryElement.IsGeometryModified = false;
            }
            #endregion
        }

        #region Operazioni Proprietà
        /// <summary>
        /// Property-only update: no meshing. It copies a panel's thickness and material key onto
        /// the quads the panel already owns.
        /// </summary>
        public class TaskUpdateModelProperty
        {
            /// <summary>
            /// Starts as a plain Element, which matches no branch in StartUpdate until a stage
            /// assigns a panel.
            /// </summary>
            public Element tempGeometryElement = new Element();

            #pragma warning disable 169
            #pragma warning disable 414
            public bool debugmode;
            #pragma warning restore 169
            #pragma warning restore 414

            public int NumeroTasks;

            public int Taskid;

            /// <summary>
            /// Only GeometryPanel is handled. For any other type, IsPropertyModified is left
            /// unchanged.
            /// </summary>
            public void StartUpdate(Collections _collections)
            {
                if (tempGeometryElement is GeometryPanel)
                {
                    StartUpdateGeometryPanel(_collections);
                }
            }

            private void StartUpdateGeometryPanel(Collections _collections)
            {
                Stopwatch stopWatch = Stopwatch.StartNew();

                GeometryPanel gp = tempGeometryElement as GeometryPanel;

                // With no quads, the flag is still cleared below.
                if (gp.QuadKeys.Count > 0)
                {
					Quad quad = null;

                    foreach (int key in gp.QuadKeys)
                    {
                        // Keys in QuadKeys that are no longer in Quads are logged and skipped; the
                        // remaining quads are still updated.
                        if (_collections.Quads.Collection.ContainsKey(key))
                        {
                            quad = _collections.Quads.Collection[key].GetAs<Quad>();

                            // Locks the quad and then its Thickness array; it excludes only other
                            // code that locks the same objects.
                            lock (quad)
                            {
                                lock (quad.Thickness)
                                {
                                    // Every entry of the Thickness array gets the same panel
                                    // thickness; for example, a four-entry array becomes {t, t, t,
                                    // t}.
                                    for (int i = 0; i < quad.Thickness.Length; i++)
                                    {
                                        quad.Thickness[i] = gp.Thickness;
                                    }
                                    quad.MaterialKey = gp.MaterialKey;
                                }
                            }
                        }
                        else
                        {
                            EventLoggerAndDebug.Logger.Log("Error in ModelMesher>InheritPropertyFromGeometryPanel: il Quad con chiave " + key.ToString() + " " +
                                "afferente al GeometryPanel con chiave " + gp.Key.ToString() + " non è stato trovato nella collezione di model", EventLoggerAndDebug.DebugLevel.STANDARD);
                        }
                    }
                }

                // Cleared whether or not every quad was found.
                tempGeometryElement.IsPropertyModified = false;
            }
        }
        #endregion

    }
}
