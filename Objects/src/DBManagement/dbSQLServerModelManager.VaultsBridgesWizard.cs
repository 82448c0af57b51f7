/*
 * Persists a model's vaults, domes, openings, bridges and wizard settings as CSV tables in a
 * session directory, all through the shared _manager helper. Each Save method passes the same
 * collection and type to _manager once per table name. The main table holds the objects, and each
 * "...Keys" table holds one kind of child key list. Each Load method reads the main table keyed by
 * "Key" into a dictionary, then passes that same dictionary by ref to GetInnerDictionary once per
 * child table. Wizard data is saved according to the wizard's runtime type and loaded according to
 * the model's Wizard enum, with bridge wizards spread over many tables.
 */
using Microsoft.VisualBasic;
using ModelLibrary;
using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.GeometryElements;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace DBManagement;

public partial class dbSQLServerModelManager
{
    #region Domes

    /// <summary>
    /// Picks the rows whose ParentKey equals the object's Key, orders them by their own row Key and
    /// returns only their values. For example, rows (Key 3, parent 1, 30), (Key 1, parent 1, 10)
    /// and (Key 2, parent 2, 20) give object 1 the list [10, 30]. An object with no rows gets an
    /// empty list.
    /// </summary>
    private List<float> GetDrumAngles(List<DrumAnglesDBclass> list, BaseObject bo)
    {
        return list.Where(x => x.ParentKey == bo.Key).OrderBy(x => x.Key).Select(x => x.Value).ToList();
    }

    public void SaveDomes(Dictionary<int, Dome> coll, string SessionDir)
    {
        var type = typeof(Dome);
        // Every call gets the whole collection and the Dome type, and only the table name differs,
        // so the table name decides which rows _manager writes. DomeAngles is written here, but on
        // load it is read as a flat list rather than through GetInnerDictionary.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Dome", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomeAngles", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomeQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomeRestraintKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomeVertexKeys", type, false, SessionDir);
    }

    public Dictionary<int, Dome> LoadDomes(string SessionDir)
    {
        // coll starts null and is filled through the ref parameter by GetDictionary. The
        // inner-dictionary calls and the foreach below use the collection it produces, so
        // GetDictionary must run first. If coll is still null afterwards, the foreach throws a
        // NullReferenceException.
        Dictionary<int, Dome> coll = null;
        this._manager.GetDictionary<int, Dome, Dome>(SessionDir, ref coll, "dbo.Dome", "Key");
        // Each child-key table is merged into the dictionary that GetDictionary built, through the
        // same ref parameter.
        this._manager.GetInnerDictionary<int, Dome, Dome>(SessionDir, ref coll, "dbo.DomeQuadKeys"); 
        this._manager.GetInnerDictionary<int, Dome, Dome>(SessionDir, ref coll, "dbo.DomeRestraintKeys");
        this._manager.GetInnerDictionary<int, Dome, Dome>(SessionDir, ref coll, "dbo.DomeVertexKeys");
        // The angles are read once for all domes and then split per dome by ParentKey, instead of
        // being queried once per dome.
        var anglesList = this._manager.GetList<DomeAnglesDBclass>(SessionDir, "dbo.DomeAngles");
        foreach (var d in coll.Values)
        {
            // Replaces each dome's Angles with its own rows in row-Key order. A dome with no angle
            // rows ends up with an empty list, not null.
            d.Angles = this.GetDomeAngles(anglesList, d);
        }

        return coll;
    }
    #endregion

    #region Domes
    /// <summary>
    /// Uses the same filter-and-order rule as GetDrumAngles, but reads DomeAnglesDBclass rows. The
    /// load above depends on it to rebuild each dome's angle list in its saved order.
    /// </summary>
    private List<float> GetDomeAngles(List<DomeAnglesDBclass> list, BaseObject bo)
    {
        return list.Where(x => x.ParentKey == bo.Key).OrderBy(x => x.Key).Select(x => x.Value).ToList();
    }
    #endregion

    #region Openings

    public void SaveOpenings(Dictionary<int, Opening> coll, string SessionDir)
    {
        var type = typeof(Opening);
        // Openings have no child-key tables, so this single table holds everything saved for them.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Opening", type, false, SessionDir);
    }

    public Dictionary<int, Opening> LoadOpenings(string SessionDir)
    {
        Dictionary<int, Opening> coll = null;
        // Only the main table is read, matching the single table that SaveOpenings writes.
        this._manager.GetDictionary<int, Opening, Opening>(SessionDir, ref coll, "dbo.Opening", "Key");
        return coll;
    }
    #endregion

    #region BarrelVaults

    public void SaveBarrelVaults(Dictionary<int, BarrelVault> coll, string SessionDir)
    {
        var type = typeof(BarrelVault);
        // BarrelVault uses three tables: the main table, then quad keys and vertex keys. It has no
        // restraint or truss tables.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BarrelVault", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BarrelVaultQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BarrelVaultVertexKeys", type, false, SessionDir);
    }

    public Dictionary<int, BarrelVault> LoadBarrelVaults(string SessionDir)
    {
        Dictionary<int, BarrelVault> coll = null;
        // Reads the same three tables that SaveBarrelVaults writes. The main table must load first
        // so the key tables have a collection to merge into.
        this._manager.GetDictionary<int, BarrelVault, BarrelVault>(SessionDir, ref coll, "dbo.BarrelVault", "Key");
        this._manager.GetInnerDictionary<int, BarrelVault, BarrelVault>(SessionDir, ref coll, "dbo.BarrelVaultQuadKeys");
        this._manager.GetInnerDictionary<int, BarrelVault, BarrelVault>(SessionDir, ref coll, "dbo.BarrelVaultVertexKeys");
        return coll;
    }
    #endregion

    #region Cross vaults

    public void SaveCrossVaults(Dictionary<int, CrossVault> coll, string SessionDir)
    {
        var type = typeof(CrossVault);
        // Writes five tables. The truss-key table is what sets this apart from the barrel and
        // cloister vault savers.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CrossVault", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CrossVaultQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CrossVaultRestraintKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CrossVaultVertexKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CrossVaultTrussKeys", type, false, SessionDir);
    }

    public Dictionary<int, CrossVault> LoadCrossVaults(string SessionDir)
    {
        Dictionary<int, CrossVault> coll = null;
        // Each table written by SaveCrossVaults is read back here, with the main table first.
        this._manager.GetDictionary<int, CrossVault, CrossVault>(SessionDir, ref coll, "dbo.CrossVault", "Key");
        this._manager.GetInnerDictionary<int, CrossVault, CrossVault>(SessionDir, ref coll, "dbo.CrossVaultQuadKeys");
        this._manager.GetInnerDictionary<int, CrossVault, CrossVault>(SessionDir, ref coll, "dbo.CrossVaultRestraintKeys");
        this._manager.GetInnerDictionary<int, CrossVault, CrossVault>(SessionDir, ref coll, "dbo.CrossVaultVertexKeys");
        this._manager.GetInnerDictionary<int, CrossVault, CrossVault>(SessionDir, ref coll, "dbo.CrossVaultTrussKeys");
        return coll;
    }
    #endregion

    #region Domical vaults

    public void SaveDomicalVaults(Dictionary<int, DomicalVault> coll, string SessionDir)
    {
        var type = typeof(DomicalVault);
        // Writes the same five-table layout as cross vaults, under DomicalVault table names.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomicalVault", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomicalVaultQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomicalVaultRestraintKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomicalVaultVertexKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DomicalVaultTrussKeys", type, false, SessionDir);
    }

    public Dictionary<int, DomicalVault> LoadDomicalVaults(string SessionDir)
    {
        Dictionary<int, DomicalVault> coll = null;
        // The main table loads first, and the four child-key tables are then merged in the same
        // order they were saved.
        this._manager.GetDictionary<int, DomicalVault, DomicalVault>(SessionDir, ref coll, "dbo.DomicalVault", "Key");
        this._manager.GetInnerDictionary<int, DomicalVault, DomicalVault>(SessionDir, ref coll, "dbo.DomicalVaultQuadKeys"); 
        this._manager.GetInnerDictionary<int, DomicalVault, DomicalVault>(SessionDir, ref coll, "dbo.DomicalVaultRestraintKeys");
        this._manager.GetInnerDictionary<int, DomicalVault, DomicalVault>(SessionDir, ref coll, "dbo.DomicalVaultVertexKeys");
        this._manager.GetInnerDictionary<int, DomicalVault, DomicalVault>(SessionDir, ref coll, "dbo.DomicalVaultTrussKeys");
        return coll;
    }
    #endregion

    #region Bridges

    public void SaveBridges(Dictionary<int, Bridge> coll, string SessionDir)
    {
        var type = typeof(Bridge);
        // Bridges use the widest layout here: one main table and seven child-key tables, including
        // span quads, solids, surface restraints and geometry-line restraints.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Bridge", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeQuadSpanKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeVertexKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeTrussKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeSolidKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeSurfaceRestraintKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.BridgeGeometryLineRestraintKeys", type, false, SessionDir);
    }

    public Dictionary<int, Bridge> LoadBridges(string SessionDir)
    {
        Dictionary<int, Bridge> coll = null;
        // Reads back all eight tables written by SaveBridges. LoadBridges must be updated whenever
        // a table is added to or removed from the save side.
        this._manager.GetDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.Bridge", "Key");
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeQuadKeys"); 
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeQuadSpanKeys"); 
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeVertexKeys");
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeTrussKeys");
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeSolidKeys");
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeSurfaceRestraintKeys");
        this._manager.GetInnerDictionary<int, Bridge, Bridge>(SessionDir, ref coll, "dbo.BridgeGeometryLineRestraintKeys");
        return coll;
    }
    #endregion

    #region CloisterVaults

    public void SaveCloisterVaults(Dictionary<int, CloisterVault> coll, string SessionDir)
    {
        var type = typeof(CloisterVault);
        // Writes four tables: main, quad, restraint and vertex keys.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CloisterVault", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CloisterVaultQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CloisterVaultRestraintKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.CloisterVaultVertexKeys", type, false, SessionDir);
    }

    public Dictionary<int, CloisterVault> LoadCloisterVaults(string SessionDir)
    {
        Dictionary<int, CloisterVault> coll = null;
        // Mirrors SaveCloisterVaults, with the main table read first.
        this._manager.GetDictionary<int, CloisterVault, CloisterVault>(SessionDir, ref coll, "dbo.CloisterVault", "Key");
        this._manager.GetInnerDictionary<int, CloisterVault, CloisterVault>(SessionDir, ref coll, "dbo.CloisterVaultQuadKeys");
        this._manager.GetInnerDictionary<int, CloisterVault, CloisterVault>(SessionDir, ref coll, "dbo.CloisterVaultRestraintKeys");
        this._manager.GetInnerDictionary<int, CloisterVault, CloisterVault>(SessionDir, ref coll, "dbo.CloisterVaultVertexKeys");
        return coll;
    }
    #endregion

    #region SpecchioVault
    public Dictionary<int, SpecchioVault> LoadSpecchioVaults(string SessionDir)
    {
        Dictionary<int, SpecchioVault> coll = null;
        // Reads the four tables written by SaveSpecchioVaults, which appears below it.
        this._manager.GetDictionary<int, SpecchioVault, SpecchioVault>(SessionDir, ref coll, "dbo.SpecchioVault", "Key");
        this._manager.GetInnerDictionary<int, SpecchioVault, SpecchioVault>(SessionDir, ref coll, "dbo.SpecchioVaultQuadKeys");
        this._manager.GetInnerDictionary<int, SpecchioVault, SpecchioVault>(SessionDir, ref coll, "dbo.SpecchioVaultRestraintKeys");
        this._manager.GetInnerDictionary<int, SpecchioVault, SpecchioVault>(SessionDir, ref coll, "dbo.SpecchioVaultVertexKeys");
        return coll;
    }

    public void SaveSpecchioVaults(Dictionary<int, SpecchioVault> coll, string SessionDir)
    {
        var type = typeof(SpecchioVault);
        // Uses the same four-table layout as cloister vaults, under SpecchioVault table names.
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SpecchioVault", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SpecchioVaultQuadKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SpecchioVaultRestraintKeys", type, false, SessionDir);
        this._manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SpecchioVaultVertexKeys", type, false, SessionDir);
    }

    #endregion

    #region wizard
    public void SaveWizardData(WizardBase wiz, string SessionDir)
    {
        // Dispatches on the runtime type, checking WizardArch first, then WizardDome, then
        // WizardBridge. Any other type, or null, matches no branch, so nothing is written.
        if (wiz is WizardArch)
        {
            // Arch and dome wizards each go to a parameter table as a single object. Bridge
            // wizards need the multi-table routine below.
            this._manager.SaveObjOnCSV<WizardArch>((WizardArch)wiz, "dbo.WizardArchParameters", SessionDir);
        }
        else if (wiz is WizardDome)
        {
            this._manager.SaveObjOnCSV<WizardDome>((WizardDome)wiz, "dbo.WizardDomeParameters", SessionDir);
        }
        else if (wiz is WizardBridge)
        {
            this.SaveWizardBridge((WizardBridge)wiz, SessionDir);
        }
    }

    public WizardBase LoadWizardData(Model model)
    {
        WizardBase wb = model.WizardData;
        // Chooses what to read from model.Wizard rather than from the type of the current
        // WizardData. Reads use model.PathSessionDir.
        switch (model.Wizard)
        {
            case WizardEnum.Arch:
                var l = this._manager.GetList<WizardArch>(model.PathSessionDir, "dbo.WizardArchParameters");
                // If the table has no rows, model.WizardData keeps whatever value it already had.
                // Otherwise the first row replaces it.
                if (l.Count() > 0)
                {
                    model.WizardData = l.First();
                }
                break;
            case WizardEnum.Dome:
                var l2 = this._manager.GetList<WizardDome>(model.PathSessionDir, "dbo.WizardDomeParameters");
                if (l2.Count() > 0)
                {
                    model.WizardData = l2.First();
                }
                break;
            // All three bridge kinds share one loader. What WizardData holds afterwards depends on
            // LoadWizardBridge.
            case WizardEnum.RailBridge:
            case WizardEnum.RailBridge2:
            case WizardEnum.RoadBridge:
                this.LoadWizardBridge(model.PathSessionDir);
                break;
            case WizardEnum.Empty:
            default:
                break;
        }
        // The result is always read back from model.WizardData, so for Empty and unknown kinds the
        // existing value is returned unchanged.
        return model.WizardData;
    }

    public void SaveWizardBridge(WizardBridge wiz, string SessionDir)
    {
        // When DataList is empty the method returns at once. No table is written, not even the
        // elevation and schema tables that do not depend on DataList.
        if (wiz.DataList.Count == 0) return;

        // Abutments, spans and piers draw keys from one counter starting at 1, in DataList order,
        // so their keys are unique across all three tables. For example, [Abutment, Span, Pier,
        // Span] gets keys 1, 2, 3, 4. Items of any other type are skipped and use no number.
        var keyCounter = 1;

        foreach (var item in wiz.DataList)
        {
            if (item is Abutment) ((Abutment)item).Key = keyCounter++;
            else if (item is Span) ((Span)item).Key = keyCounter++;
            else if (item is Pier) ((Pier)item).Key = keyCounter++;
        }

        var bd = wiz.GetBridgeDefinition();
        // The definition is saved as a single row with key 0, wrapped in a one-element list
        // because SaveListOnCSV takes a list.
        bd.Key = 0;
        {//salva le bridge definition
            List<BridgeDefinition> tmplist = new List<BridgeDefinition>();
            tmplist.Add(bd);
            this._manager.SaveListOnCSV<BridgeDefinition>(tmplist, "dbo.BridgeDefinition", SessionDir);
            tmplist = null;

            if (bd.wn != null && bd.wn.Count() > 0)
            {//salva le corsie
                // Lanes are keyed from 0 by list position. A null or empty list writes no Corsia
                // table.
                keyCounter = 0;
                for (int i = 0; i < bd.wn.Count; i++)
                {
                    bd.wn[i].Key = keyCounter++;
                }
                this._manager.SaveListOnCSV<Corsia>(bd.wn, "dbo.Corsia", SessionDir);
            }

            if (bd.Binaries != null && bd.Binaries.Count() > 0)
            {//salva i binari
                // Binaries follow the same rule: keys run from 0 by position, and nothing is
                // written when the list is null or empty.
                keyCounter = 0;
                for (int i = 0; i < bd.Binaries.Count; i++)
                {
                    bd.Binaries[i].Key = keyCounter++;
                }
                this._manager.SaveListOnCSV<Binary>(bd.Binaries, "dbo.Binary", SessionDir);
            }

            var bf = wiz.GetBackFill();
            // The back fill is optional. When GetBackFill returns null, the BackFill table is
            // skipped.
            if (bf != null)
            { //salva il back fill
                List<BackFill> backFillList = new List<BackFill>();
                backFillList.Add(bf);
                this._manager.SaveListOnCSV<BackFill>(backFillList, "dbo.BackFill", SessionDir);
                backFillList = null;
            }
            foreach (var tr in bd.Trunks)
            {
                // Copies each dictionary key into the trunk's own Key, so the saved rows carry the
                // key the dictionary used.
                tr.Value.Key = tr.Key;
            }
            this._manager.SaveListOnCSV<BridgeTrunk>(bd.Trunks.Values.ToList(), "dbo.BridgeTrunk", SessionDir);  //salva i trunks


            foreach (var tr in bd.zLevels)
            {
                // zLevels get the same treatment, so each saved level row carries its dictionary
                // key.
                tr.Value.Key = tr.Key;
            }
            this._manager.SaveListOnCSV<BridgeZlevel>(bd.zLevels.Values.ToList(), "dbo.BridgeZlevel", SessionDir);  //salva i Zlevels


            // The parts of DataList are split by type into three tables. Their keys keep the
            // shared numbering from the counter above, so they do not restart in each table.
            var abu = wiz.DataList.Where(x => x is Abutment).Select(x => x as Abutment).ToList();
            this._manager.SaveListOnCSV<Abutment>(abu, "dbo.Abutment", SessionDir);
            var spa = wiz.DataList.Where(x => x is Span).Select(x => x as Span).ToList();
            this._manager.SaveListOnCSV<Span>(spa, "dbo.Span", SessionDir);  // salva gli oggetti Span
            var piel = wiz.DataList.Where(x => x is Pier).Select(x => x as Pier).ToList();
            // Pier objects are written to the table named "dbo.Pile".
            this._manager.SaveListOnCSV<Pier>(piel, "dbo.Pile", SessionDir);  // salva le pile
        }

        { //salva le elevazioni
            var ele = wiz.GetBridgeElevations();
            // Elevation rows are keyed from 0 by list position, independent of the numbering used
            // for the bridge parts.
            keyCounter = 0;
            for (int i = 0; i < ele.elevations.Count; i++)
            {
                ele.elevations[i].Key = keyCounter++;
            }
            this._manager.SaveListOnCSV<Elevation>(ele.elevations, "dbo.ElevationData", SessionDir);  // salva elevation data

            var eleListLayers = new List<BridgeGeoData>(); //salvo i tre livelli
            // The three layers get fixed keys 0, 1 and 2 in order Layer1, Layer2, Layer3, so the
            // key identifies the layer.
            ele.Layer1.Key = 0;
            ele.Layer2.Key = 1;
            ele.Layer3.Key = 2;
            eleListLayers.Add(ele.Layer1);
            eleListLayers.Add(ele.Layer2);
            eleListLayers.Add(ele.Layer3);
            this._manager.SaveListOnCSV<BridgeGeoData>(eleListLayers, "dbo.BridgeGeoData", SessionDir);// salva layer


            //salvo la SchemaCombinationDefinitionDataList
            keyCounter = 0;
            // Schema combination entries are keyed from 0 by position before being saved.
            for (int i = 0; i < wiz.SchemaCombinationDataList.Count; i++)
            {
                wiz.SchemaCombinationDataList[i].Key = keyCounter++;
            }
            this._manager.SaveListOnCSV<SchemaCombinationDefinitionData>(wiz.SchemaCombinationDataList, "dbo.SchemaCombinationDefinitionData", SessionDir); // salva data


            //salvo la raccolta di elevazioni
            var h = new List<Elevations>();
            // Fetches the elevations object again and saves it as a single-row Elevations table,
            // separate from the per-elevation rows written to ElevationData.
            h.Add(wiz.GetBridgeElevations());
            this._manager.SaveListOnCSV<Elevations>(h, "dbo.Elevations", SessionDir);
        }
    }
    #endregion
}
