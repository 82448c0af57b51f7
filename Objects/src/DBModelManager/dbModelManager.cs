/*
 * Moves a structural model between in-memory collections and a per-session SQL Server database,
 * through one dbSQLServerModelManager held in _dbSQLserver. SaveModel writes each collection in a
 * fixed sequence and ends with SaveTemplatesOnDB. OpenModel reads the collections back, and reads
 * result tables such as springs, afference matrix items, interfaces and seismic vulnerability only
 * for a locked model; OpenWizardModel reads only templates and analysis data. Progress and log
 * text reach callers through ValueEvent and MessageEvent, raised both directly and from the
 * manager's ProgressEvent and LogEvent. OpenModel and OpenWizardModel set _dbSQLserver to null
 * when they finish, so later calls need OpenConnection to recreate it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows;

using EventLoggerAndDebug;
using Microsoft.Xna.Framework.Graphics;
using MatrixManager;
using Microsoft.Win32;
using Plot2014;
using ResourcesManager;
using UtilityLibrary.IO;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Matematics;
using Objects;
using Objects.Analyses;
using Objects.Material;
using Objects.ModelProperty;
using Objects.Template;

using System.Data.SqlTypes;
using System.Data;
using System.Data.SqlClient;
using DBManagement;


namespace DBModelManager
{
    /// <summary>
    /// Holds the session database manager and passes disposal on to it while the field is still
    /// set.
    /// </summary>
    public class dbModelManager : IDisposable
    {
        #region Events

        /// <summary>
        /// Carries one line of text raised through MessageEvent, such as a step name from SaveModel
        /// or a "#n/max - step" line from OpenModel.
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            public MessageEventArgs(string Message)
            {
                this.Message = Message;
            }

            public string Message { get; set; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Carries one progress value raised through ValueEvent. SaveModel sends count / stepMax,
        /// so its values are fractions on a scale of 55 steps.
        /// </summary>
        public class ValueEventArgs : EventArgs
        {
            public ValueEventArgs(double value)
            {
                this.value = value;
            }

            public double value { get; set; }
        }

        #endregion

        #region Delegates and Events

        /// <summary>
        /// Signature for MessageEvent handlers; sender is this dbModelManager.
        /// </summary>
        public delegate void MessageEventHandler(object sender, MessageEventArgs e);
        

        /// <summary>
        /// Wraps the text in MessageEventArgs and raises MessageEvent; with no subscriber the call
        /// does nothing. _dbSQLserver_LogEvent also routes here, so the manager's log lines reach
        /// the same handlers as the step names.
        /// </summary>
        public void MessageEventInvoke(string message)
        {
            MessageEventArgs e = new MessageEventArgs(message);
            

            if (MessageEvent != null)
            {
                MessageEvent(this, e);
            }
        }


        /// <summary>
        /// Raised synchronously on the thread that runs SaveModel, OpenModel or OpenWizardModel, so
        /// handlers run between the database steps.
        /// </summary>
        public event MessageEventHandler MessageEvent;
        #endregion

        #region Delegates and Events

        public delegate void ValueEventHandler(object sender, ValueEventArgs e);


        /// <summary>
        /// Same pattern as MessageEventInvoke, for numbers. SaveModel calls it directly, and
        /// _dbSQLserver_ProgressEvent forwards the manager's own progress here.
        /// </summary>
        public void ValueEventInvoke(double value)
        {
            ValueEventArgs e = new ValueEventArgs(value);


            if (ValueEvent != null)
            {
                ValueEvent(this, e);
            }
        }


        /// <summary>
        /// Receives both the SaveModel fractions and the values forwarded from the manager's
        /// ProgressEvent, in the order they are raised.
        /// </summary>
        public event ValueEventHandler ValueEvent;
        #endregion

        #region Field

        /// <summary>
        /// The single database manager that every method delegates to. The constructor,
        /// OpenConnection, OpenModel and OpenWizardModel create it when it is null.
        /// CloseConnection, OpenModel and OpenWizardModel set it to null, so methods that use it
        /// directly depend on the caller reopening it first.
        /// </summary>
        private DBManagement.dbSQLServerModelManager _dbSQLserver;
        #endregion
        /// <summary>
        /// A new instance always starts with the field null, so the manager is always created here.
        /// </summary>
        public dbModelManager()
        {
            if (_dbSQLserver == null)
                _dbSQLserver = new DBManagement.dbSQLServerModelManager();
        }
        /// <summary>
        /// Creates the manager only when it is null, so repeated calls keep the same instance. Also
        /// starts the TextWriterManager background writer, which CloseConnection stops.
        /// </summary>
        public void OpenConnection()
        {
            if (_dbSQLserver == null) _dbSQLserver = new dbSQLServerModelManager();
            TextWriterManager.StartThreadWriter();

        }
        /// <summary>
        /// Clearing the reference makes the next OpenConnection, OpenModel or OpenWizardModel build
        /// a fresh manager. The writer started by OpenConnection is stopped here.
        /// </summary>
        public void CloseConnection()
        {
            _dbSQLserver = null;
            TextWriterManager.StopThreadWriter();
        }
        #region LogEvent

        /// <summary>
        /// Handler for the manager's LogEvent, subscribed in OpenModel and OpenWizardModel. Those
        /// methods also call it directly for their own step lines, so both kinds of text arrive
        /// through MessageEvent in call order.
        /// </summary>
        private void _dbSQLserver_LogEvent(string val)
        {
            MessageEventInvoke(val);
            
        }
        #endregion
        #region ProgressEvent

        /// <summary>
        /// Handler for the manager's ProgressEvent, subscribed in SaveModel, OpenModel and
        /// OpenWizardModel; it forwards the value unchanged to ValueEvent.
        /// </summary>
        private void _dbSQLserver_ProgressEvent(double val)
        {
            ValueEventInvoke(val);
        }
        #endregion

        #region Save model

        /// <summary>
        /// Save the model in User Session Directory on Local db sql-server
        /// </summary>
        public void SaveModel(ModelLibrary.Collections Collections, Boolean IsLocked, int Gdl, WizardEnum wiz, ModelPropertyClass property,string _sessionDir)
        {
            // Writes every collection to the session database in a fixed order and reports each
            // step through MessageEvent and ValueEvent. Any exception stops the remaining steps,
            // is logged, and is passed to the caller, so a failed save does not end like a
            // finished one. _dbSQLserver must be set, which after OpenModel means calling
            // OpenConnection first.
            try
            {

                // Subscribing before the first save lets progress raised inside the manager's save
                // calls reach ValueEvent while the steps below run.
                _dbSQLserver.ProgressEvent += _dbSQLserver_ProgressEvent;
                double count = 0.0;
                // Each step below adds 1 to count before dividing by this value. The first step
                // reports 1/55, about 0.018, and each later step adds about 0.018 more.
                double stepMax = Convert.ToDouble(55.0);

                //Delete all datatables
                _dbSQLserver.Delete(DBtablePurposeEnum.Model);;
                // Each step follows the same pattern: a MessageEvent naming the step, a ValueEvent
                // with the new fraction, a low-level log line, then one save call for a collection
                // under _sessionDir.
                MessageEventInvoke(("Model properties"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveModelProperties"), DebugLevel.Low);
                // IsLocked, Gdl and the wizard kind are stored together with the model property
                // collection. OpenModel reads them back through GetModelProperties as out
                // parameters.
                _dbSQLserver.SaveModelPropertyOnDB(IsLocked, Gdl,wiz,_sessionDir, Collections.ModelProperty);
                MessageEventInvoke(("Advanced options"));
                // The advanced options written here come from a new AdvancedOptionsDefault filled
                // by SetFromDefault, not from Collections, so this step stores the defaults on
                // every save. It raises a message but does not advance count.
                Objects.Defaults.AdvancedOptionsDefault advancedOptionsDefault = new Objects.Defaults.AdvancedOptionsDefault();
                advancedOptionsDefault.SetFromDefault();
                _dbSQLserver.SaveAdvancedOptionsDefault(advancedOptionsDefault, _sessionDir);
                MessageEventInvoke(("Groups"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveGroups"), DebugLevel.Low);
                // Layers.Collection is stored as groups, and OpenModel reads it back with
                // LoadGroups.
                _dbSQLserver.SaveGroups(Collections.Layers.Collection, _sessionDir);

                MessageEventInvoke(("Grid coordinates"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveGridCoordinates"), DebugLevel.Low);
                // OpenModel reads grid coordinates back near its end through
                // UpdateGridCoordinates, not at this point in its order.
                _dbSQLserver.SaveGridCoordinates(Collections.GridCoordinates.Collection, _sessionDir);

                MessageEventInvoke(("Line References"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLineReferences"), DebugLevel.Low);
                _dbSQLserver.SaveLineReferences(Collections.LineReferences.Collection, _sessionDir);

                

                MessageEventInvoke(("Nodes"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveNodes"), DebugLevel.Low);
                // Nodes are written before the element collections, and OpenModel also reads them
                // before any element.
                _dbSQLserver.SaveNodes(Collections.Nodes.Collection, _sessionDir);

                MessageEventInvoke(("Model points"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveModelPoints"), DebugLevel.Low);
                _dbSQLserver.SaveModelPoints(Collections.ModelPoints.Collection, _sessionDir);

                MessageEventInvoke(("Geometry frames"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveGeometryFrames"), DebugLevel.Low);
                _dbSQLserver.SaveGeometryFrames(Collections.GeometryFrames.Collection, _sessionDir);

                MessageEventInvoke(("Geometry panels"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveGeometryPanels"), DebugLevel.Low);
                _dbSQLserver.SaveGeometryPanels(Collections.GeometryPanels.Collection,_sessionDir);

                MessageEventInvoke(("Archs"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveArchi"), DebugLevel.Low);
                _dbSQLserver.SaveArchs(Collections.Archs.Collection, _sessionDir);

                MessageEventInvoke(("Drums"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveDrums"), DebugLevel.Low);
                _dbSQLserver.SaveDrums(Collections.Drums.Collection, _sessionDir);

                MessageEventInvoke(("Domes"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDB>SaveDomes"), DebugLevel.Low);
                _dbSQLserver.SaveDomes(Collections.Domes.Collection, _sessionDir);

                //opening
                MessageEventInvoke(("Openings"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveOpenings"), DebugLevel.Low);
                _dbSQLserver.SaveOpenings(Collections.Openings.Collection, _sessionDir);

                MessageEventInvoke(("BarrelVaults"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveBarrelVaults"), DebugLevel.Low);
                _dbSQLserver.SaveBarrelVaults(Collections.BarrelVaults.Collection, _sessionDir);

                MessageEventInvoke(("CrossVaults"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveCrossVaults"), DebugLevel.Low);
                _dbSQLserver.SaveCrossVaults(Collections.CrossVaults.Collection, _sessionDir);
                MessageEventInvoke(("Vertexes"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveVertexs"), DebugLevel.Low);
                // Vertexes and Quads are written here, between the vaults and the restraints.
                // OpenModel reads Quads earlier, right after the spring data, and reads Vertexes
                // after the interfaces, so the write and read orders differ.
                _dbSQLserver.SaveVertexs(Collections.Vertices.Collection, _sessionDir);

                MessageEventInvoke(("Quads"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveQuads"), DebugLevel.Low);
                _dbSQLserver.SaveQuads(Collections.Quads.Collection, _sessionDir);

                MessageEventInvoke(("Restraints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveRestraints"), DebugLevel.Low);
                _dbSQLserver.SaveRestraints(Collections.Restraints.Collection, _sessionDir);

                MessageEventInvoke(("Geometry line restraints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveGeometryLineRestraints"), DebugLevel.Low);
                _dbSQLserver.SaveGeometryLineRestraints(Collections.GeometryLineRestraints.Collection, _sessionDir);

                MessageEventInvoke(("Geometry point restraints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveGeometryPointRestraints"), DebugLevel.Low);
                _dbSQLserver.SaveGeometryPointRestraints(Collections.GeometryPointRestraints.Collection, _sessionDir);


                MessageEventInvoke(("Interfaces"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveInterfaces"), DebugLevel.Low);
                // Interfaces, and InterfacesMF further down, are saved on every call. OpenModel
                // reads them back only for a locked model whose results are not ignored.
                _dbSQLserver.SaveInterfaces(Collections.Interfaces.Collection, _sessionDir);

                MessageEventInvoke(("Truss"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveTruss"), DebugLevel.Low);
                _dbSQLserver.SaveTruss(Collections.Truss.Collection, _sessionDir);

                MessageEventInvoke(("NodeC"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveNodeC"), DebugLevel.Low);
                _dbSQLserver.SaveNodeC(Collections.NodeC.Collection, _sessionDir);

                MessageEventInvoke(("Solids"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveSolids"), DebugLevel.Low);
                _dbSQLserver.SaveSolids(Collections.Solids.Collection, _sessionDir);

                MessageEventInvoke(("DomicalVaults"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveDomicalVaults"), DebugLevel.Low);
                _dbSQLserver.SaveDomicalVaults(Collections.DomicalVaults.Collection, _sessionDir);
                
                MessageEventInvoke(("CloisterVaults"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveDomicalVaults"), DebugLevel.Low);
                _dbSQLserver.SaveCloisterVaults(Collections.CloisterVaults.Collection, _sessionDir);

                MessageEventInvoke(("SpecchioVaults"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveSpecchioVaults"), DebugLevel.Low);
                _dbSQLserver.SaveSpecchioVaults(Collections.SpecchioVaults.Collection, _sessionDir);

                MessageEventInvoke(("Geometry line restraints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveSurfaceRestraints"), DebugLevel.Low);
                _dbSQLserver.SaveSurfaceRestraints(Collections.SurfaceRestraints.Collection, _sessionDir);

                MessageEventInvoke(("Geometry line restraints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveSurfaceRestraints"), DebugLevel.Low);
                _dbSQLserver.SavePconstraints(Collections.PConstraints.Collection, _sessionDir);




                MessageEventInvoke(("Frames"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveFrames"), DebugLevel.Low);
                _dbSQLserver.SaveFrames(Collections.Frames.Collection, _sessionDir);

                MessageEventInvoke(("FrameSections"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveFrameSections"), DebugLevel.Low);
                // Apart from the model properties, FrameSections is the only save that also
                // receives IsLocked.
                _dbSQLserver.SaveFrameSections(Collections.FrameSections.Collection,_sessionDir , IsLocked);

                MessageEventInvoke(("InterfacesMF"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveInterfacesMF"), DebugLevel.Low);
                _dbSQLserver.SaveInterfacesMF(Collections.InterfacesMF.Collection, _sessionDir);

                MessageEventInvoke(("Bridges"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveBridges"), DebugLevel.Low);
                _dbSQLserver.SaveBridges(Collections.Bridges.Collection, _sessionDir);


                
                //SaveLinks
                MessageEventInvoke(("RigidLinks"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>RigidLinks"), DebugLevel.Low);
                _dbSQLserver.SaveLinks(Collections.Links.Collection, _sessionDir);

                MessageEventInvoke(("GeometrySlabs"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>GeometrySlabs"), DebugLevel.Low);
                _dbSQLserver.SaveGeometrySlabs(Collections.GeometrySlabs.Collection, _sessionDir);

                MessageEventInvoke(("Slabs"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>Slabs"), DebugLevel.Low);
                _dbSQLserver.SaveSlabs(Collections.Slabs.Collection, _sessionDir);

                MessageEventInvoke(("Fibers"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>Fibers"), DebugLevel.Low);
                _dbSQLserver.SaveFibers(Collections.Fibers.Collection, _sessionDir);

                MessageEventInvoke(("NodeBC"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>Fibers"), DebugLevel.Low);
                _dbSQLserver.SaveNodeBC(Collections.NodeBC.Collection, _sessionDir);
                
                //Salvataggio joints
                MessageEventInvoke(("Joints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveTruss"), DebugLevel.Low);
                _dbSQLserver.SaveJoints(Collections.Joints.Collection, _sessionDir);


                //Load
                MessageEventInvoke(("LoadElements"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLoadElements"), DebugLevel.Low);
                _dbSQLserver.SaveLoadElements(Collections.LoadElements.Collection, _sessionDir);

                //Analysis
                MessageEventInvoke(("ActionTables"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveActionTables"), DebugLevel.Low);
                // From here down to SeismicVulnerability, the collections are passed as whole
                // objects rather than through a .Collection property.
                _dbSQLserver.SaveActionTables(Collections.ActionTables, _sessionDir);

                //Analysis
                MessageEventInvoke(("CombinationCoefficients"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveCombinationCoefficients"), DebugLevel.Low);
                _dbSQLserver.SaveCombinationCoefficients(Collections.CombinationCoefficients, _sessionDir);

                //Analysis
                MessageEventInvoke(("LoadCombinations"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLoadCombinations"), DebugLevel.Low);
                // This call and the Analyses, LoadFunctions, LoadFunctionItems and Spectrums saves
                // take the session path as their first argument, the reverse of the other saves.
                _dbSQLserver.SaveLoadCombinations(_sessionDir,Collections.LoadCombinations);

                //Load
                MessageEventInvoke(("LoadConditions"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLoadConditions"), DebugLevel.Low);
                _dbSQLserver.SaveLoadConditions(Collections.LoadConditions,_sessionDir);

                //Analysis
                MessageEventInvoke(("Analyses"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveAnalyses"), DebugLevel.Low);
                _dbSQLserver.SaveAnalyses(_sessionDir, Collections.Analyses);

                //Analysis
                MessageEventInvoke(("LoadFunctions"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLoadFunctions"), DebugLevel.Low);
                _dbSQLserver.SaveLoadFunctions(_sessionDir, Collections.LoadFunctions);

                //Analysis
                MessageEventInvoke(("LoadFunctionItems"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLoadFunctionItems"), DebugLevel.Low);
                _dbSQLserver.SaveLoadFunctionItems(_sessionDir, Collections.LoadFunctionItems);
                
                MessageEventInvoke(("SpectralResponses"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveLoadFunctionItems"), DebugLevel.Low);
                // OpenModel reads these back with LoadSpectrums and then runs
                // CheckSpectralResponseDefinition on them.
                _dbSQLserver.SaveSpectrums(_sessionDir, Collections.SpectralResponses);

                //Analysis
                MessageEventInvoke(("InternalConstraints"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveInternalConstraints"), DebugLevel.Low);
                _dbSQLserver.SaveInternalConstraints(Collections.InternalConstraints.Collection, _sessionDir);
             

                //Seismic
                MessageEventInvoke(("SeismicCriteria"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveSeismicCriteria"), DebugLevel.Low);
                _dbSQLserver.SaveSeismicCriteria(Collections.SeismicCriterias, _sessionDir);

                MessageEventInvoke(("SeismicVulnerability"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveSeismicVulnerability"), DebugLevel.Low);
                // Saved whether or not the model is locked; OpenModel reads it only on its locked
                // path.
                _dbSQLserver.SaveSeismicVulnerability(Collections.SeismicVulnerability, _sessionDir);



                MessageEventInvoke(("WizardArchParameters"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>SaveWizardArchParameters"), DebugLevel.Low);
                // Wizard data comes from the ModelLibrary.Model instance returned by GetIstance;
                // the Collections argument plays no part in this step.
                _dbSQLserver.SaveWizardData(ModelLibrary.Model.GetIstance().WizardData,_sessionDir);

                MessageEventInvoke(("GeometryFibers"));
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>GeometryFibers"), DebugLevel.Low);
                // GeometryFibers are written after the wizard data, and OpenModel reads them in
                // the same position, at the very end.
                _dbSQLserver.SaveGeometryFibers(Collections.GeometryFibers.Collection, _sessionDir);

                //Materials and sections		

                SaveTemplatesOnDB(_sessionDir, Collections.Templates);

                // SaveTemplatesOnDB passes a template failure on, so this final progress step
                // follows only a complete save.
                ValueEventInvoke((count += 1.0) / stepMax);
                Logger.Log(("in dbModelManager>SaveModelOnDBsqlServer>End saving file"), DebugLevel.Low);
                
                
            }
            catch (Exception ex)
            {
                // Logged at Critical level, then `throw;` rethrows the same exception with its
                // original stack trace.
                Logger.Log(ex, DebugLevel.Critical);
                throw;
            }

        }


        #endregion

        #region Add/Remove Template on DB
        /// <summary>
        /// Replaces the stored templates for the session. _dbSQLserver must be set, and SaveModel
        /// calls this as its last step.
        /// </summary>
        public void SaveTemplatesOnDB(string SessionDirPathAbsolute,SortedList<int,TemplateBase> templates)
        {
            try
            {
                // Templates are replaced as a whole: all are deleted, then the full list is
                // written under PurposeTypeEnum.All. An exception is logged and rethrown,
                // and the end message is logged either way.
                _dbSQLserver.DeleteAllTemplates(SessionDirPathAbsolute);
                _dbSQLserver.SaveTemplatesOnDB(SessionDirPathAbsolute, PurposeTypeEnum.All,templates);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Critical);
                throw;
            }
            finally
            {
                Logger.Log(("in dbModelManager>SaveTemplatesOnDB>End saving file"), DebugLevel.Low);
            }
        }
        
        /// <summary>
        /// Reads templates from the session database, filtered by purpose type and by purpose
        /// group; the group defaults to All. GetTemplates below decides which of the two arguments
        /// carries the caller's purpose.
        /// </summary>
        public SortedList<int, TemplateBase> GetTemplatesFromDB(string SessionDirPathAbsolute, PurposeTypeEnum PurposeType, PurposeTypeEnum PurposeTypeGroup = PurposeTypeEnum.All)
        {
            return _dbSQLserver.GetTemplates(SessionDirPathAbsolute, PurposeType, PurposeTypeGroup);
        }



        /// <summary>
        /// Passes straight through to the manager, handing on the helper, the path, the template
        /// list and the purpose as given.
        /// </summary>
        public TemplateBase GetDefaultTemplateFromDB(TemplateBaseHelper t, string SessionDirPathAbsolute, SortedList<int, TemplateBase> Templates, PurposeTypeEnum PurposeType)
        {
            return _dbSQLserver.GetDefaultTemplateFromDB(t,SessionDirPathAbsolute, Templates, PurposeType);
        }
        
        /// <summary>
        /// Returns the manager's last-key result for the given template list.
        /// </summary>
        public int GetLoadTemplateItemLastKeyInDB(ref SortedList<int, TemplateBase> Templates)
        {
            return _dbSQLserver.GetLoadTemplateItemLastKeyInDB(Templates);
        }

        

        /// <summary>
        /// Reads the default template list for one purpose, regulation and IsExistent flag directly
        /// from the manager.
        /// </summary>
        public SortedList<int, TemplateBase> GetDefaultTemplateListFromDB(string SessionDirPathAbsolute, PurposeTypeEnum PurposeType, RegulationEnum Regulation,bool IsExistent)
        {
            return _dbSQLserver.GetDefaultTemplateListFromDB(SessionDirPathAbsolute, PurposeType, Regulation, IsExistent);
        }

        public TemplateBase GetTagInTemplateFromDB(string SessionDirPathAbsolute, PurposeTypeEnum PurposeType, int key)
        {
            // The helper carries the same key and purpose that are also passed separately, so the
            // manager receives the lookup in both forms.
            TemplateBaseHelper t = new TemplateBaseHelper { Id = key, PurposeType = PurposeType };
            return _dbSQLserver.GetTagInTemplate(t,SessionDirPathAbsolute, key, PurposeType);
        }
        #endregion 

        #region Add/Remove Template

        /// <summary>
        /// Replaces GridCoordinates.Collection as a whole with what the session database holds;
        /// nothing from the previous collection is merged. OpenModel uses this as its grid step.
        /// </summary>
        public void UpdateGridCoordinates(string SessionDirPathAbsolute, ModelLibrary.Collections Collections)
        {
            Collections.GridCoordinates.Collection = _dbSQLserver.LoadGridCoordinates(SessionDirPathAbsolute);
        }
        #endregion

        #region Read Model from Database
        /// <summary>
        /// Fills the given model from its session database, one collection at a time, in a fixed
        /// order. When ignoreresults is true, the model is treated as unlocked, so the result
        /// tables are skipped. There is no try/catch here, so an exception from the manager reaches
        /// the caller directly.
        /// </summary>
        public void OpenModel(ModelLibrary.Model model, Boolean ignoreresults=false)
        {
            // Stays true until the last line of the method, so element events remain suspended
            // while collections are replaced and event handlers are attached.
            Objects.Element.SuspendEvents = true;
            if (_dbSQLserver == null)
                _dbSQLserver = new DBManagement.dbSQLServerModelManager();

            // The manager's progress goes to ValueEvent and its log lines to MessageEvent. The
            // "#n/61" step lines below go to MessageEvent only.
            _dbSQLserver.ProgressEvent += _dbSQLserver_ProgressEvent;
            _dbSQLserver.LogEvent += _dbSQLserver_LogEvent;
            // Reset before GetModelProperties, which overwrites both through out parameters with
            // the stored values.
            model.IsLocked = false;
            model.GDL = 0;
            double count = 0.0;
            // Step lines read "#count/61 - name". For example, the first one reads "#1/61 -
            // GetModelProperties".
            double stepMax = Convert.ToDouble(61.0);

            //Modeldata
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - GetModelProperties"));
            // The out parameters write straight into model.IsLocked, model.GDL and
            // model.Collections.ModelProperty. The wizard kind is applied through SetWizard after
            // the ignoreresults check.
            _dbSQLserver.GetModelProperties(model.UserFilePathAndName, model.PathSessionDir, out model.IsLocked,out model.GDL, out WizardEnum wiz, out model.Collections.ModelProperty);
            // Overriding the stored lock makes every later IsLocked branch take its unlocked path,
            // so springs, afference matrix, interfaces and seismic vulnerability are not read.
            if (ignoreresults)
            {
                model.IsLocked = false;
            }
            model.SetWizard(wiz);
            
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - GetAdvancedOptionsDefault"));
            _dbSQLserver.GetAdvancedOptionsDefault(model.PathSessionDir);

            //Layers
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadGroups"));
            model.Collections.Layers.Collection = _dbSQLserver.LoadGroups(model.PathSessionDir);

            //Line references
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadLineReferences"));
            model.Collections.LineReferences.Collection = _dbSQLserver.LoadLineReferences(model.PathSessionDir);

            //Nodes
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadNodes"));
            model.Collections.Nodes.Collection = _dbSQLserver.LoadNodes(model.PathSessionDir);
            // SetEventsHandler runs right after each collection is assigned, while SuspendEvents
            // is still true. Layers, LineReferences, ModelPoints, FrameSections, LoadElements,
            // Textures and InternalConstraints get no such call.
            model.Collections.Nodes.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadModelPoints"));
            model.Collections.ModelPoints.Collection = _dbSQLserver.LoadModelPoints(model.PathSessionDir);

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadGeometryPanels"));
            model.Collections.GeometryPanels.Collection = _dbSQLserver.LoadGeometryPanels(model.PathSessionDir);
            model.Collections.GeometryPanels.SetEventsHandler();
            
            //Archs
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadArchs"));
            model.Collections.Archs.Collection = _dbSQLserver.LoadArchs(model.PathSessionDir);
            model.Collections.Archs.SetEventsHandler();

            //Drums
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadDrums"));
            model.Collections.Drums.Collection = _dbSQLserver.LoadDrums(model.PathSessionDir);
            model.Collections.Drums.SetEventsHandler();

            //Domes
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadDomes"));
            model.Collections.Domes.Collection = _dbSQLserver.LoadDomes(model.PathSessionDir);
            model.Collections.Domes.SetEventsHandler();

            //Openings
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadOpenings"));
            model.Collections.Openings.Collection = _dbSQLserver.LoadOpenings(model.PathSessionDir);
            model.Collections.Openings.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadGeometryFrames"));
            model.Collections.GeometryFrames.Collection = _dbSQLserver.LoadGeometryFrames(model.PathSessionDir);
            model.Collections.GeometryFrames.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadBarrelVaults"));
            model.Collections.BarrelVaults.Collection = _dbSQLserver.LoadBarrelVaults(model.PathSessionDir);
            model.Collections.BarrelVaults.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadCrossVaults"));
            model.Collections.CrossVaults.Collection = _dbSQLserver.LoadCrossVaults(model.PathSessionDir);
            model.Collections.CrossVaults.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadDomicalVaults"));
            model.Collections.DomicalVaults.Collection = _dbSQLserver.LoadDomicalVaults(model.PathSessionDir);
            model.Collections.DomicalVaults.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadCloisterVaults"));
            model.Collections.CloisterVaults.Collection = _dbSQLserver.LoadCloisterVaults(model.PathSessionDir);
            model.Collections.CloisterVaults.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadSpecchioVaults"));
            model.Collections.SpecchioVaults.Collection = _dbSQLserver.LoadSpecchioVaults(model.PathSessionDir);
            model.Collections.SpecchioVaults.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadBridges"));
            model.Collections.Bridges.Collection = _dbSQLserver.LoadBridges(model.PathSessionDir);
            model.Collections.Bridges.SetEventsHandler();

            // These three lists stay null unless the model is locked and results are kept; in that
            // case the loaders below receive null.
            List<DataTable> listdata = null;
            List<Spring> listspring = null;
            List<AfferenceMatrixItem> listAfferenceMatrix = null;
            // The locked path has two extra steps: spring rows, read both as raw DataTables and as
            // parsed Spring objects, then the afference matrix items.
            if (model.IsLocked && !ignoreresults)
            {
                //springs
                _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Load Springs"));
                // Both forms are kept because LoadQuads, LoadTruss, LoadFrameSections and the two
                // interface loaders take the raw tables and the parsed springs.
                listdata = _dbSQLserver.ReadListOfDataTable(model.PathSessionDir, "dbo.Springs");
                listspring = _dbSQLserver.LoadSprings(model.PathSessionDir);



                _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Load AfferenceMatrix"));
                // Passed on to the Quads, Truss, Frames, interface, Vertexes, Solids, NodeC,
                // Restraints, Slabs, Fibers and NodeBC loaders.
                listAfferenceMatrix = _dbSQLserver.LoadAfferenceMatrix(model.PathSessionDir, "dbo.AfferenceMatrixItem");
            }
            else
            {
                // Adds the two skipped step numbers so later lines are numbered the same either
                // way. LoadQuads always logs as #21.
                count += 2;
            }

            //Quads
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadQuads"));
            model.Collections.Quads.Collection = _dbSQLserver.LoadQuads(model.PathSessionDir,listspring,listdata,listAfferenceMatrix);
            model.Collections.Quads.SetEventsHandler();

            

            //Truss
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadTruss"));
            model.Collections.Truss.Collection = _dbSQLserver.LoadTruss(model.PathSessionDir, listspring,listdata, listAfferenceMatrix);
            model.Collections.Truss.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadFrames"));
            model.Collections.Frames.Collection = _dbSQLserver.LoadFrames(model.PathSessionDir,  listAfferenceMatrix);
            model.Collections.Frames.SetEventsHandler();

            

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadFrameSections"));
            // FrameSections receive the spring lists but not the afference matrix.
            model.Collections.FrameSections.Collection = _dbSQLserver.LoadFrameSections(model.PathSessionDir, listspring, listdata);

            // Interfaces and InterfacesMF are read only on the locked path; otherwise those
            // collections keep whatever they held before this call.
            if (model.IsLocked && !ignoreresults)
            {
                //Interfaces
                _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadInterfaces"));
                model.Collections.Interfaces.Collection = _dbSQLserver.LoadInterfaces(model.PathSessionDir, listspring, listdata, listAfferenceMatrix);
                model.Collections.Interfaces.SetEventsHandler();

                _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadInterfacesMF"));
                model.Collections.InterfacesMF.Collection = _dbSQLserver.LoadInterfacesMF(model.PathSessionDir, listspring, listdata, listAfferenceMatrix);
                model.Collections.InterfacesMF.SetEventsHandler();
            }
            else
            {
                // Skips the two interface step numbers, so LoadVertexes logs as #27 either way.
                count += 2;
            }

            // No later step uses listdata. Dropping it and forcing a full collection, including
            // pending finalizers, lets the DataTables read from dbo.Springs be reclaimed before
            // the remaining loads. listspring and listAfferenceMatrix stay referenced.
            listdata = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadVertexes"));
            model.Collections.Vertices.Collection = _dbSQLserver.LoadVertexes(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.Vertices.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadSolids"));
            model.Collections.Solids.Collection = _dbSQLserver.LoadSolids(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.Solids.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadNodeC"));
            model.Collections.NodeC.Collection = _dbSQLserver.LoadNodeC(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.NodeC.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadGeometryPointRestraints"));
            model.Collections.GeometryPointRestraints.Collection = _dbSQLserver.LoadGeometryPointRestraints(model.PathSessionDir);
            model.Collections.GeometryPointRestraints.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadGeometryLineRestraints"));
            model.Collections.GeometryLineRestraints.Collection = _dbSQLserver.LoadGeometryLineRestraints(model.PathSessionDir);
            model.Collections.GeometryLineRestraints.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadRestraints"));
            model.Collections.Restraints.Collection = _dbSQLserver.LoadRestraints(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.Restraints.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadSurfaceRestraints"));
            model.Collections.SurfaceRestraints.Collection = _dbSQLserver.LoadSurfaceRestraints(model.PathSessionDir);
            model.Collections.SurfaceRestraints.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadPconstraints"));
            model.Collections.PConstraints.Collection = _dbSQLserver.LoadPconstraints(model.PathSessionDir);
            model.Collections.PConstraints.SetEventsHandler();

            

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - RigidLinks"));
            model.Collections.Links.Collection = _dbSQLserver.LoadLinks(model.PathSessionDir);
            model.Collections.Links.SetEventsHandler();

            //Slabs
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - GeometrySlabs"));
            model.Collections.GeometrySlabs.Collection = _dbSQLserver.LoadGeometrySlabs(model.PathSessionDir);
            model.Collections.GeometrySlabs.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Slabs"));
            model.Collections.Slabs.Collection = _dbSQLserver.LoadSlabs(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.Slabs.SetEventsHandler();

            //Fibers
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Fibers"));
            model.Collections.Fibers.Collection = _dbSQLserver.LoadFibers(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.Fibers.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - NodeBC"));
            model.Collections.NodeBC.Collection = _dbSQLserver.LoadNodeBC(model.PathSessionDir, listAfferenceMatrix);
            model.Collections.NodeBC.SetEventsHandler();

            //Joints
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Joints"));
            model.Collections.Joints.Collection = _dbSQLserver.LoadJoints(model.PathSessionDir);
            model.Collections.Joints.SetEventsHandler();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadElements"));
            model.Collections.LoadElements.Collection = _dbSQLserver.LoadLoadElements(model.PathSessionDir);

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadTextures"));
            model.Collections.Textures.Collection = _dbSQLserver.LoadTextures(model.PathSessionDir);


            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Templates"));
            // Uses GetTemplates with its default allSameGroup, so the query asks for purpose All
            // within group All. Templates must be loaded before the fiber thickness pass further
            // down, which reads them.
            model.Collections.Templates = GetTemplates(model.PathSessionDir, PurposeTypeEnum.All);


            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - ActionTables"));
            model.Collections.ActionTables = _dbSQLserver.GetActionTables(model.PathSessionDir);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - CombinationCoefficients"));
            model.Collections.CombinationCoefficients = _dbSQLserver.GetCombinationCoefficients(model.PathSessionDir);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadCombinations"));
            model.Collections.LoadCombinations = _dbSQLserver.GetLoadCombinations(model.PathSessionDir);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadConditions"));
            model.Collections.LoadConditions = _dbSQLserver.GetLoadConditions(model.PathSessionDir);


            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Analyses"));
            model.Collections.Analyses = _dbSQLserver.GetAnalyses(model.PathSessionDir);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadFunctions"));
            model.Collections.LoadFunctions = _dbSQLserver.GetLoadFunctions(model.PathSessionDir);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadFunctionItems"));
            model.Collections.LoadFunctionItems = _dbSQLserver.GetLoadFunctionItems(model.PathSessionDir);

            //GridCoordinates
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - GridCoordinates"));
            // Reuses the public UpdateGridCoordinates, which replaces the grid collection from the
            // same session path.
            UpdateGridCoordinates(model.PathSessionDir, model.Collections);

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Updating Fiber Properties"));

            // Copies Thickness from the fiber's material template when MaterialKey is present and
            // that template is a FiberMaterial. For example, a fiber with MaterialKey 7 whose
            // template 7 has thickness 0.3 ends with Thickness 0.3. Fibers with a missing key or
            // another template type keep their loaded thickness.
            foreach (Fiber fiber in model.Collections.Fibers.Collection.Values)
            {
                if (model.Collections.Templates.ContainsKey(fiber.MaterialKey))
                {
                    if (model.Collections.Templates[fiber.MaterialKey] is FiberMaterial mat)
                    {
                        fiber.Thickness = mat.Thickness;
                    }
                }
            }

            
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Spectrum"));
            model.Collections.SpectralResponses = _dbSQLserver.LoadSpectrums(model.PathSessionDir);

            // Runs right after SpectralResponses is replaced, so it checks the spectra just
            // loaded.
            model.Collections.CheckSpectralResponseDefinition();

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - InternalConstraints"));
            model.Collections.InternalConstraints.Collection = _dbSQLserver.LoadInternalConstraints(model.PathSessionDir);

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - SeismicCriteria"));
            model.Collections.SeismicCriterias = _dbSQLserver.LoadSeismicCriteria(model.PathSessionDir);
            // An empty seismic criteria table is filled by UpdateSeismicCriteria(true) rather than
            // left empty.
            if(model.Collections.SeismicCriterias.Count() == 0)
            {
                model.Collections.UpdateSeismicCriteria(true);
            }
            // On the locked path, pushover data are read for each stored seismic vulnerability;
            // otherwise one step number is skipped.
            if (model.IsLocked && !ignoreresults)
            {
                _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - SeismicVulnerability"));

                model.Collections.SeismicVulnerability = _dbSQLserver.LoadSeismicVulnerability(model.PathSessionDir);
                // Runs once before the loop, with the model's user file path; the loop then reads
                // pushover data through dbOutputManager.
                MVCManager.GetDBresults(model.UserFilePathAndName);
                
                foreach (Objects.SeismicVulnerabilityAssessment.SeismicVulnerability seismicVulnerability in model.Collections.SeismicVulnerability.Values)
                {
                    // The vulnerability's AnalysisKey selects the analysis whose direction is
                    // passed to the pushover query.
                    Objects.Analyses.Analysis PushoverAnalysis = model.Collections.Analyses[seismicVulnerability.AnalysisKey];
                    double[] d;
                    double[] f;
                    // Fills arrays d and f for the vulnerability's analysis key, combination,
                    // control point and the analysis direction.
                    dbOutputManager.GetPushOverDataFromDB(seismicVulnerability.AnalysisKey, seismicVulnerability.Combination, seismicVulnerability.ControlPoint, PushoverAnalysis.GetDirection(), out d, out f);

                    // The data are accepted only when both arrays exist, have equal counts and d
                    // holds at least two values. Otherwise the vulnerability's items are cleared
                    // and Warning100 is logged.
                    if ((d != null) && (f != null) && (d.Count() > 1) && (d.Count() == f.Count()))
                    {
                        seismicVulnerability.F = new MatrixManager.VectorList(f);
                        seismicVulnerability.d = new MatrixManager.VectorList(d);

                        // F and d are already stored before this check, so they remain even if the
                        // items are cleared. For example, 11 values with StepSave 5 give (11 - 1)
                        // * 5 = 50, which must equal LastStep. When it does, Init runs for each
                        // item with its dmax_star; when it does not, the items are cleared and
                        // Warning200 is logged.
                        if((d.Count() -1) * seismicVulnerability.StepSave == seismicVulnerability.LastStep)
                        {
                            foreach(Objects.SeismicVulnerabilityAssessment.SeismicVulnerabilityItem seismicVulnerabilityItem in seismicVulnerability.SeismicVulnerabilityItems.Values)
                            {
                                seismicVulnerability.Init(seismicVulnerabilityItem, seismicVulnerabilityItem.dmax_star);
                            }
                            
                        }
                        else
                        {
                            if (seismicVulnerability.SeismicVulnerabilityItems != null) seismicVulnerability.SeismicVulnerabilityItems.Clear();
                            Logger.Log(("Warning200 in dbModelManager>OpenModel(): unable to load pushover analysis results"), DebugLevel.Medium);
                        }

                    }
                    else
                    {
                        if (seismicVulnerability.SeismicVulnerabilityItems != null) seismicVulnerability.SeismicVulnerabilityItems.Clear();
                        Logger.Log(("Warning100 in dbModelManager>OpenModel(): unable to load pushover analysis results"), DebugLevel.Medium);
                    }

                    d = null;
                    f = null;
                    
                }
            }
            else
            {
                // Skips the SeismicVulnerability step number, so LoadWizardData logs as #57 either
                // way.
                count += 1;
            }

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadWizardData"));
            // Wizard data load into the model object itself rather than into one collection.
            _dbSQLserver.LoadWizardData(model);

            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Updating Fiber Properties"));
            model.Collections.GeometryFibers.Collection = _dbSQLserver.LoadGeometryFibers(model.PathSessionDir);
            model.Collections.GeometryFibers.SetEventsHandler();

            // The same thickness copy as for Fibers. It runs after GeometryFibers loads, because
            // that collection is filled only at this point.
            foreach (GeometryFiber fiber in model.Collections.GeometryFibers.Collection.Values)
            {
                if (model.Collections.Templates.ContainsKey(fiber.MaterialKey))
                {
                    if (model.Collections.Templates[fiber.MaterialKey] is FiberMaterial mat)
                    {
                        fiber.Thickness = mat.Thickness;
                    }
                }
            }


            // Releases the manager once loading ends. Later direct uses, such as SaveModel or the
            // texture methods, need OpenConnection first. Events resume only after the release.
            _dbSQLserver = null;
            Objects.Element.SuspendEvents = false;
        }

        /// <summary>
        /// Reads only templates and the analysis-related collections into the given Collections,
        /// with the same suspend, subscribe and release steps as OpenModel. Its eight step lines
        /// run from "#1/8 - Templates" to "#8/8 - LoadFunctionItems".
        /// </summary>
        public void OpenWizardModel(string SessionDirPathAbsolute, ModelLibrary.Collections Collections)
        {
            Objects.Element.SuspendEvents = true;
            if (_dbSQLserver == null)
                _dbSQLserver = new DBManagement.dbSQLServerModelManager();

            _dbSQLserver.ProgressEvent += _dbSQLserver_ProgressEvent;
            _dbSQLserver.LogEvent += _dbSQLserver_LogEvent;
            double count = 0.0;
            double stepMax = Convert.ToDouble(8.0);

            
            //Templates
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Templates"));
            // Same template query as in OpenModel: purpose All within group All.
            Collections.Templates = GetTemplates(SessionDirPathAbsolute, PurposeTypeEnum.All);


            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - ActionTables"));

            Collections.ActionTables = _dbSQLserver.GetActionTables(SessionDirPathAbsolute);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - CombinationCoefficients"));

            Collections.CombinationCoefficients = _dbSQLserver.GetCombinationCoefficients(SessionDirPathAbsolute);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadCombinations"));

            Collections.LoadCombinations = _dbSQLserver.GetLoadCombinations(SessionDirPathAbsolute);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadConditions"));
            Collections.LoadConditions = _dbSQLserver.GetLoadConditions(SessionDirPathAbsolute);


            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - Analyses"));
            Collections.Analyses = _dbSQLserver.GetAnalyses(SessionDirPathAbsolute);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadFunctions"));
            Collections.LoadFunctions = _dbSQLserver.GetLoadFunctions(SessionDirPathAbsolute);

            //Analysis
            _dbSQLserver_LogEvent(("#" + ((count += 1.0)).ToString()) + ("/" + stepMax.ToString()) + (" - LoadFunctionItems"));
            Collections.LoadFunctionItems = _dbSQLserver.GetLoadFunctionItems(SessionDirPathAbsolute);

            // As in OpenModel, the manager is released before events resume.
            _dbSQLserver = null;
            Objects.Element.SuspendEvents = false;

        }
        #endregion

        #region Add/Remove Texture on DB
        /// <summary>
        /// get Texture by the key of Texture for SQL local
        /// </summary>
        /// <param name="SessionDirPathAbsolute"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public TextureF GetTextureByKey(string SessionDirPathAbsolute, int key)
        {
            // Passes through to the manager, so _dbSQLserver must be set; after OpenModel or
            // OpenWizardModel that needs OpenConnection.
            return _dbSQLserver.GetTextureByKey(SessionDirPathAbsolute, key);
        }
        /// <summary>
        /// get list of all texture of a model for SQL local
        /// </summary>
        /// <param name="PathSessionDir"></param>
        /// <returns></returns>
        public List<TextureF> GetTextures(string PathSessionDir)
        {
            // The empty list is replaced at once by the manager's result, so the caller receives
            // exactly what the manager returns.
            List<TextureF> ret = new List<TextureF>();
            ret = _dbSQLserver.GetTextures(PathSessionDir);
            return ret;
        }
        /// <summary>
        /// get sortedlist of all texture of a model for SQL local
        /// </summary>
        /// <param name="SessionDirPathAbsolute"></param>
        /// <returns></returns>
        public SortedList<int,TextureF> GetSortedListTextures(string SessionDirPathAbsolute)
        {
            // The manager's sorted list is returned as is; UpdateTextureCollection looks textures
            // up in it by key.
            SortedList<int, TextureF> ret = new SortedList<int, TextureF>();
            ret = _dbSQLserver.GetSortedListTextures(SessionDirPathAbsolute);
            return ret;
        }
        /// <summary>
        /// save list of texture of a model for SQL local
        /// </summary>
        /// <param name="SessionDirPathAbsolute"></param>
        /// <param name="listTexture"></param>
        public void SaveTextures(string SessionDirPathAbsolute,List<Objects.TextureF> listTexture )
        {
            // Passes the list straight to the manager to be written under the given session path.
            _dbSQLserver.SaveTextures(SessionDirPathAbsolute,listTexture);
        }

        /// <summary>
        /// Rebuilds Collections.Textures from the texture ids referenced by the templates, loading
        /// each texture for 3D drawing on the given device. With no device, nothing changes, not
        /// even the clear.
        /// </summary>
        public void UpdateTextureCollection(string SessionDirPathAbsolute, ModelLibrary.Collections Collections, Microsoft.Xna.Framework.Graphics.GraphicsDevice Device)
        {
            if (Device == null) return;
            try
            {
                //Textures
                SortedList<int, TextureF> textures = GetSortedListTextures(SessionDirPathAbsolute);
                // Cleared only after the lookup list has been read, so a failure in
                // GetSortedListTextures leaves the old textures in place.
                Collections.Textures.Clear();
                foreach (TemplateBase b in Collections.Templates.Values)
                {
                    // An IdTexture of 0 or below is skipped, and so is an id already present in
                    // Textures.
                    if (b.IdTexture > 0 && !Collections.Textures.Collection.ContainsKey(b.IdTexture))
                    {
                        if(textures.TryGetValue(b.IdTexture, out TextureF texture))
                        {
                            // TextureLoader builds the XNA texture from the entry's FileName on
                            // the given device before the entry is added under texture.Key.
                            texture.Texture2DXNA = Device == null ? null : TextureLoader.GetTextureFor3D(Device, texture.FileName);
                            Collections.Textures.Collection.Add(texture.Key,texture);

                        }
                        else
                        {
                            // A template whose texture id is missing from the database is logged
                            // and skipped, and the loop continues with the next template.
                            Logger.Log(("Error in dbModelManager>UpdateTextureCollection: Texture (Key=" + b.IdTexture.ToString() + ") not found"),DebugLevel.Critical);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the caller gets no exception and
                // Textures may hold only the entries added before the failure.
                string message = "Error in dbModelManager>UpdateTextureCollection: ";
                Logger.Log(ex, (message), DebugLevel.Critical);
            }


        }
        #endregion

        #region Push-Over
        /// <summary>
        /// Returns the last of the manager's reaction sums for the analysis, combination and dof;
        /// for example, sums {-10, -25, -40} give -40. Returns 0.0 when the array is empty or any
        /// exception is caught and logged, and a null array ends the same way because Count() on
        /// null throws.
        /// </summary>
        public double GetPushOverMaxFvalueFromDBsqlserver(string _pathSessionDir,int AnalysisKey,int Combination, int dof)
        {
            double retVal = 0.0;
            double[] Values = null;
            try
            {

                Values = _dbSQLserver.GetReactionSums(_pathSessionDir, AnalysisKey, Combination, dof);
                if(Values.Count() > 0)
                    retVal = Values.Last();

            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Critical);
            }
            Values = null;
            return retVal;
            
        }

        /// <summary>
        /// Returns null when an is null or its first state is neither ExecutedCompleted nor
        /// ExecutedNotCompleted. Otherwise it returns the absolute last reaction sum, scaled by
        /// discr / Increment.
        /// </summary>
        public double? GetW(Analysis an, LoadFunction loadFunction, string ResultsDirectory, int InitialAnalysisKey, int combination)
        {
            double? W = null;

            if (an != null)
            {
                // States must hold at least one entry, since First() throws on an empty sequence.
                KeyValuePair<int, AnalysisState> state = an.States.First();

                if (state.Value.State == AnalysisStateEnum.ExecutedCompleted || an.States.First().Value.State == AnalysisStateEnum.ExecutedNotCompleted)
                {
                    // Turns the direction enum into a 1-based dof capped at 3: a direction value
                    // of 0 gives dof 1, and a value of 5 gives 3.
                    int i = (int)an.GetDirectionEnum() + 1;
                    if (i > 3) i = 3;
                    // Results are read from ResultsDirectory under InitialAnalysisKey, both taken
                    // from the arguments rather than from an.
                    W = Math.Abs(GetPushOverMaxFvalueFromDBsqlserver(ResultsDirectory, InitialAnalysisKey, combination, i));



                    state = an.States.First();



                    // The state's Step is the increment that scales W below.
                    double Increment = Convert.ToDouble(state.Value.Step);
                    double discr = Convert.ToDouble(Operations.Arrotonda(1 / loadFunction.DiscrVal));

                    // For example, a last reaction sum of -500, a rounded discr of 100 and a Step
                    // of 10 give W = 500 * (100 / 10) = 5000. With double division, a Step of 0
                    // makes the factor infinite.
                    W = W * (discr / Increment);
                }
            }


            return W;
        }
        #endregion
        /// <summary>
        /// With allSameGroup true, the database is asked for purpose All within the given purpose
        /// group; with false, it is asked for the given purpose within group All. GetTemplates(dir,
        /// PurposeTypeEnum.All), as OpenModel calls it, sends All for both.
        /// </summary>
        public SortedList<int, TemplateBase> GetTemplates(string SessionDirPathAbsolute, PurposeTypeEnum purpose, bool allSameGroup = true)
        {
            SortedList<int, TemplateBase> retval = null;
            if (allSameGroup)
            {
                retval = GetTemplatesFromDB(SessionDirPathAbsolute, PurposeTypeEnum.All, purpose);
            }
            else
            {
                retval = GetTemplatesFromDB(SessionDirPathAbsolute, purpose);
            }

            return retval;
        }

        /// <summary>
        /// Disposes the manager only while the field is set; after OpenModel, OpenWizardModel or
        /// CloseConnection it is null and nothing is disposed.
        /// </summary>
        public void Dispose()
        {
            if(_dbSQLserver!=null)
                _dbSQLserver.Dispose();
        }
    }

}
