/*
 * Builds the ReportHiStrA report tables for bridge piers, pier foundations, pier reinforcements,
 * spans, backfill layers, the trunk sequence and the advanced flexural parameters of masonry
 * materials. Each table method creates a Table with CreateTab and adds one or two header rows,
 * using column and row spans where headers are grouped. It then adds a units row and one data row
 * per item read from the wizard, the bridge definition or the model templates. Progress goes to
 * reportManager.OnProgressBar, and a legend is added only when showReportLegend is set.
 * TablesGeometry lazily yields the tables picked in tableselected, using counters and flags such
 * as piersCount, spansCount and someAbutmentReinforce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Template;
using ReportBase;

namespace ReportLibrary2
{
    partial class ReportHiStrA : ReportBase.ReportBase
{
    #region Pile / Piers
    /// <summary>
    /// Write this table
    ///     Parametri Geometrici delle Pile
    /// </summary>
    private Table Piers()
    {
        // The column count must match the length of every header and cell array below: sixteen
        // here, one per pier field plus two pairs of passive-thrust sub-columns.
        int columns = 16;

        Table table = CreateTab(columns, "Parametri Geometrici delle Pile", "StileTab", "TitoloTab");
        // First header row: "Spinta Sx" and "Spinta Dx" are each followed by an empty string that
        // stands for the second cell under the same group title.
        AddMainColumn(ref table, new string[] { "Pila", "H", "w1", "w2", "w3", "W", "b1", "b2", "b3", "B", "Allineamento", "Materiale", "Spinta Sx", "", "Spinta Dx", "" });
        // A span of 2 at index 12 makes "Spinta Sx" cover columns 12–13, and the span at index 14
        // makes "Spinta Dx" cover columns 14–15; the entries after each 2 are the covered cells.
        SetColSpanHeader(ref table, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 1, 2, 1 });
        // The second header row fills only the four thrust sub-columns; the other twelve are blank
        // because the first row's titles extend down over them.
        AddMainColumn(ref table, new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "Hsp1", "Materiale geo1", "Hsp2", "Materiale geo2" });
        // A row span of 2 on the first twelve columns lets their single titles fill both header
        // rows, while the four thrust sub-columns keep a span of 1.
        SetRowSpanHeader(ref table, new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 1, 1, 1, 1 });
        // Dimensional columns are tagged Len so they print with length units; alignment and the
        // three material-name columns are null because they hold text.
        AddUnitsColumn(ref table, new object[] { DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, null, DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Len, null }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });

        // The same pier list is read again by PiersFoundation and PiersReinforcement, so all three
        // tables list the piers in the same order.
        var piers = wizard.GetBridgePiers();
        // With no piers the progress bar is never started and the table keeps only its headers.
        if (piers.Count > 0)
        {
            int i = 0;
            // The bar is first opened at 0 of Count, then i is pre-incremented after each row;
            // with 3 piers the calls report 0/3, 1/3, 2/3 and finally 3/3.
            reportManager.OnProgressBar(true, i, piers.Count);
            foreach (var pier in piers)
            {
                // Cells follow the header order, and the "Pila" cell is the X of the pier's
                // reference origin. When a side has no passive thrust, its height and material
                // show "-". Because only the chosen branch of the conditional runs,
                // MaterialGeo1Key and MaterialGeo2Key are looked up only when their flag is set.
                SetRow(ref table, new object[] {
                pier.ReferenceSystemOrigin.X,
                pier.H,
                pier.w1,
                pier.w2,
                pier.w3,
                pier.W,
                pier.b1,
                pier.b2,
                pier.b3,
                pier.B,
                pier.VerticalAllignment,
                _model.Collections.Templates[pier.MaterialKey].Name,
                pier.SpintaPassivaSX ? pier.Hsp1 : "-",
                pier.SpintaPassivaSX ? _model.Collections.Templates[pier.MaterialGeo1Key].Name : "-",
                pier.SpintaPassivaDX ? pier.Hsp2 : "-",
                pier.SpintaPassivaDX ? _model.Collections.Templates[pier.MaterialGeo2Key].Name : "-",
                });
                reportManager.OnProgressBar(false, ++i, piers.Count);
            }
        }

        #region Legend

        // Legend entries are added only when legends are enabled, so the table can also be
        // returned without them.
        if (showReportLegend)
        {
            table.legend.AddField("Pila", "ascissa di riferimento della pila rispetto all'origine del ponte;");
            table.legend.AddField("H", "altezza della pila;");
            table.legend.AddField("w1", "rastremazione laterale sinistra della testa della pila;");
            table.legend.AddField("w2", "larghezza della testa della pila;");
            table.legend.AddField("w3", "rastremazione laterale destra della testa della pila;");
            table.legend.AddField("W", "profondità della pila;");
            table.legend.AddField("b1", "rastremazione posteriore della testa della pila;");
            table.legend.AddField("b2", "spessore della testa della pila;");
            table.legend.AddField("b3", "rastremazione anteriore della testa della pila;");
            table.legend.AddField("B", "base della pila;");
            table.legend.AddField("Allineamento", "allineamento laterale della pila;");
            table.legend.AddField("Materiale", "materiale della pila;");
            // A single "Spinta" entry explains both the Sx and Dx groups.
            table.legend.AddField("Spinta", "parametri della spinta passiva esercitata dal terrapieno alla sinistra o alla destra (Sx, Dx) della pila;");
            // Keys that begin with a space describe sub-columns; they name Hsp and Materiale geo
            // generically to cover both the 1 and 2 pairs.
            table.legend.AddField(" Hsp", "altezza del terrapieno che insiste sulla pila;");
            table.legend.AddField(" Materiale geo", "materiale del terrapieno che insiste sulla pila.");

            // The legend style is set after all fields have been added.
            table.legend.style = "StileLegend";
        }

        #endregion

        return table;
    }

    /// <summary>
    /// Write this table
    ///     Fondazioni delle Pile
    /// </summary>
    private Table PiersFoundation()
    {
        // Seven columns: the pier abscissa, five foundation lengths and the foundation material.
        int columns = 7;

        Table table = CreateTab(columns, "Fondazioni delle Pile", "StileTab", "TitoloTab");
        // A single header row with no spans, so no span calls follow.
        AddMainColumn(ref table, new string[] { "Pila", "Hf", "w1f", "w3f", "b1f", "b3f", "Materiale" });
        // Six Len entries cover the abscissa and the five foundation dimensions; the trailing null
        // is the material-name column.
        AddUnitsColumn(ref table, new object[] { DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });

        var piers = wizard.GetBridgePiers();
        if (piers.Count > 0)
        {
            int i = 0;
            reportManager.OnProgressBar(true, i, piers.Count);
            foreach (var pier in piers)
            {
                // Unlike the reinforcement columns, the foundation material is looked up for every
                // pier with no flag guarding it.
                SetRow(ref table, new object[] {
                pier.ReferenceSystemOrigin.X,
                pier.Hf,
                pier.W1f,
                pier.W3f,
                pier.B1f,
                pier.B3f,
                _model.Collections.Templates[pier.MaterialFoundationKey].Name,
                });
                reportManager.OnProgressBar(false, ++i, piers.Count);
            }
        }

        #region Legend

        // The legend keys match the single header row one-to-one.
        if (showReportLegend)
        {
            table.legend.AddField("Pila", "ascissa di riferimento della pila rispetto all'origine del ponte;");
            table.legend.AddField("Hf", "altezza fondazione della pila;");
            table.legend.AddField("w1f", "sporgenza laterale sinistra della fondazione della pila;");
            table.legend.AddField("w3f", "sporgenza laterale destra della fondazione della pila;");
            table.legend.AddField("b1f", "sporgenza posteriore della fondazione della pila;");
            table.legend.AddField("b3f", "sporgenza anteriore della fondazione della pila;");
            table.legend.AddField("Materiale", "materiale della fondazione della pila.");

            table.legend.style = "StileLegend";
        }

        #endregion

        return table;
    }

    /// <summary>
    /// Write this table
    ///     Rinforzi applicati alle Pile
    /// </summary>
    private Table PiersReinforcement()
    {
        // Seven columns: the pier abscissa, then three columns for each side (two thicknesses and
        // a material).
        int columns = 7;

        Table table = CreateTab(columns, "Rinforzi applicati alle Pile", "StileTab", "TitoloTab");
        // The L and R suffixes split the same three quantities between the left and right
        // reinforcement.
        AddMainColumn(ref table, new string[] { "Pila", "Tr1L", "Tr2L", "MaterialeL", "Tr1R", "Tr2R", "MaterialeR" });
        // The material columns at indexes 3 and 6 are null because they hold names, not lengths.
        AddUnitsColumn(ref table, new object[] { DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });

        var piers = wizard.GetBridgePiers();
        if (piers.Count > 0)
        {
            int i = 0;
            reportManager.OnProgressBar(true, i, piers.Count);
            foreach (var pier in piers)
            {
                // Each side's three cells depend on its own flag, so a pier can show values on one
                // side and "-" on the other. Tr1 takes the bottom thickness and Tr2 the top, and a
                // side's material key is looked up only when that side is reinforced.
                SetRow(ref table, new object[] {
                pier.ReferenceSystemOrigin.X,
                pier.isReinfLeft ? pier.TreinfBotLeft : "-",
                pier.isReinfLeft ? pier.TreinfTopLeft : "-",
                pier.isReinfLeft ? _model.Collections.Templates[pier.MaterialReinforcementLeftKey].Name : "-",
                pier.isReinfRight ? pier.TreinfBotRight : "-",
                pier.isReinfRight ? pier.TreinfTopRight : "-",
                pier.isReinfRight ? _model.Collections.Templates[pier.MaterialReinforcementRightKey].Name : "-",
                });
                reportManager.OnProgressBar(false, ++i, piers.Count);
            }
        }

        #region Legend

        if (showReportLegend)
        {
            table.legend.AddField("Pila", "ascissa di riferimento della pila rispetto all'origine del ponte;");
            table.legend.AddField("Hf", "altezza fondazione della pila;");
            // The L and R suffixes in the headers are explained inside these entries rather than
            // given their own keys.
            table.legend.AddField("Tr1", "spessore al piede del rinforzo applicato alla pila (L =  lato sinistro, R = lato destro);");
            table.legend.AddField("Tr2", "spessore in testa del rinforzo applicato alla pila (L =  lato sinistro, R = lato destro);");
            table.legend.AddField("Materiale", "materiale del rinforzo applicato alla pila (L =  lato sinistro, R = lato destro).");

            table.legend.style = "StileLegend";
        }

        #endregion

        return table;
    }

    #endregion

    #region Spans

    /// <summary>
    /// Write this table
    ///     Parametri delle Campate
    /// </summary>
    private Table Spans()
    {
        // Fourteen columns, one per span property listed in the header row.
        int columns = 14;

        Table table = CreateTab(columns, "Parametri delle Campate", "StileTab", "TitoloTab");
        AddMainColumn(ref table, new string[] { "Campata", "L", "W", "f", "Tb", "Tt", "Forma", "α", "s1", "s2", "MaterialeV", "MaterialeP", "Tr", "MaterialeR" });
        // The first column is null because the span key is an identifier. α is tagged Angle, so it
        // gets angular rather than length units.
        AddUnitsColumn(ref table, new object[] { null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Angle, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, null, DimensionalFigureEnum.Len, null }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });

        var spans = wizard.GetBridgeSpans();
        if (spans.Count > 0)
        {
            int i = 0;
            reportManager.OnProgressBar(true, i, spans.Count);
            foreach (var span in spans)
            {
                // Cells follow the header order. "Forma" comes from the boolean circolare, and α
                // is read from Asx. Tr prints "-" only when Treinf is exactly 0, while the vault,
                // pulvino and reinforcement material names are looked up for every span.
                SetRow(ref table, new object[] {
                span.Key,
                span.L,
                span.W,
                span.f,
                span.Tb,
                span.Tt,
                span.circolare ? "Circolare" : "Ellittica",
                span.Asx,
                span.S1,
                span.S2,
                _model.Collections.Templates[span.MaterialKey].Name,
                _model.Collections.Templates[span.MaterialPulvinoKey].Name,
                span.Treinf == 0 ? "-" : span.Treinf,
                _model.Collections.Templates[span.MaterialReinforcementKey].Name,
                });
                // Progress is counted against spans.Count in the same way as in the pier tables.
                reportManager.OnProgressBar(false, ++i, spans.Count);
            }
        }

        #region Legend

        // Legend keys repeat the header labels one-to-one.
        if (showReportLegend)
        {
            table.legend.AddField("Campata", "identificativo della campata;");
            table.legend.AddField("L", "lunghezza della campata retta;");
            table.legend.AddField("W", "profondità della campata;");
            table.legend.AddField("f", "freccia della volta;");
            table.legend.AddField("Tb", "spessore inferiore della volta;");
            table.legend.AddField("Tt", "spessore superiore della volta;");
            table.legend.AddField("Forma", "forma della curvatura della volta (Circolare, Ellittica);");
            table.legend.AddField("α", "angolo di attacco della volta alla pila/spalla;");
            table.legend.AddField("s1", "rientro della volta rispetto al bordo della pila/spalla sinistra;");
            table.legend.AddField("s2", "rientro della volta rispetto al bordo della pila/spalla destra;");
            table.legend.AddField("MaterialeV", "materiale della volta;");
            table.legend.AddField("MaterialeP", "materiale del pulvino;");
            table.legend.AddField("Tr", "spessore del rinforzo applicato all'intradosso della volta;");
            table.legend.AddField("MaterialeR", "materiale del rinforzo applicato all'intradosso della volta.");

            table.legend.style = "StileLegend";
        }

        #endregion

        return table;
    }
    #endregion

    #region Backfill
    /// <summary>
    /// Write this table
    ///     Parametri del BackFill
    /// </summary>
    private Table Backfill_()
    {
        // Thirteen columns: the position, then four columns for each of three layers (height, two
        // materials and a row count).
        int columns = 13;

        Table table = CreateTab(columns, "Parametri del BackFill", "StileTab", "TitoloTab");
        // Each "Strato" title is followed by three empty strings that stand for the other cells of
        // its group.
        AddMainColumn(ref table, new string[] { "Posizione", "Strato 1", "" ,"" ,"" ,"Strato 2", "", "", "", "Strato 3", "", "", "" });
        // Spans of 4 at indexes 1, 5 and 9 make each layer title cover its four sub-columns.
        SetColSpanHeader(ref table, new int[] { 1, 4, 1, 1, 1, 4, 1, 1,  1, 4, 1, 1, 1 });
        AddMainColumn(ref table, new string[] { "", "H", "Materiale1", "Materiale2", "Num_M1", "H", "Materiale1", "Materiale2", "Num_M1", "H", "Materiale1", "Materiale2", "Num_M1" });
        // Only "Posizione" spans both header rows; every layer sub-column keeps a span of 1.
        SetRowSpanHeader(ref table, new int[] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
        // Posizione and the three H columns carry length units; the material and count columns are
        // null.
        AddUnitsColumn(ref table, new object[] { DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, null, null, DimensionalFigureEnum.Len, null, null, null, DimensionalFigureEnum.Len, null, null, null }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });
        Elevations elevations = wizard.GetBridgeElevations();
        int i = 0;
        // Unlike the pier and span tables, progress starts without checking for an empty list;
        // with no elevations it is called once at 0 of 0 and the loop adds no rows.
        reportManager.OnProgressBar(true, i, elevations.elevations.Count);
        foreach (Elevation elevation in elevations.elevations)
        {
            // The position and heights H1..H3 come from each elevation. The materials and
            // RowIndexMaterial come from the shared Layer1..Layer3 objects, so those cells repeat
            // on every row.
            SetRow(ref table, new object[] {
                elevation.X,
                elevation.H1,
                _model.Collections.Templates[elevations.Layer1.MaterialKey].Name,
                _model.Collections.Templates[elevations.Layer1.MaterialKey2].Name,
                elevations.Layer1.RowIndexMaterial,
                elevation.H2,
                _model.Collections.Templates[elevations.Layer2.MaterialKey].Name,
                _model.Collections.Templates[elevations.Layer2.MaterialKey2].Name,
                elevations.Layer2.RowIndexMaterial,
                elevation.H3,
                _model.Collections.Templates[elevations.Layer3.MaterialKey].Name,
                _model.Collections.Templates[elevations.Layer3.MaterialKey2].Name,
                elevations.Layer3.RowIndexMaterial,
            });
            reportManager.OnProgressBar(false, ++i, elevations.elevations.Count);
        }

        #region Legend

        if (showReportLegend)
        {
            table.legend.AddField("Posizione", "ascissa del punto di lettura dei dati del BackFill;");
            table.legend.AddField("H", "altezza dello strato nel punto di ascissa indicata;");
            // The legend states that layers are ordered from the bottom up, which matches Strato 1
            // taking H1 and Layer1.
            table.legend.AddField("Strato", "indicazione degli strati del BackFill orientati dal basso verso l'alto;");
            table.legend.AddField(" Materiale1", "primo materiale dello strato;");
            table.legend.AddField(" Materiale2", "secondo materiale dello strato;");
            table.legend.AddField(" Num_M1", "numero di righe del primo materiale dello strato.");

            table.legend.style = "StileLegend";
        }

        #endregion

        return table;
    }
    #endregion

    #region Trunks
    /// <summary>
    /// Write this table
    ///     Sequenza dei Tratti
    /// </summary>
    private Table Trunks()
    {
        // Three columns: start position, trunk type and radius.
        int columns = 3;

        Table table = CreateTab(columns, "Sequenza dei Tratti", "StileTab", "TitoloTab");
        AddMainColumn(ref table, new string[] { "Posizione", "Tratto", "Raggio" });
        AddUnitsColumn(ref table, new object[] { DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Len }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm });

        int i = 0;
        // Progress is sized from the trunk collection's Count while the loop walks its Values, so
        // both describe the same set of entries.
        reportManager.OnProgressBar(true, i, _definition.Trunks.Count);
        foreach (var trunk in _definition.Trunks.Values)
        {
            // The trunk type prints as its enum name, which the legend translates. The radius
            // shows "-" for a Straight trunk because only curved trunks have a radius.
            SetRow(ref table, new object[] {
            trunk.X,
            trunk.Trunk.ToString(),
            trunk.Trunk == TrunkEnum.Straight ? "-" : trunk.R
            });
            reportManager.OnProgressBar(false, ++i, _definition.Trunks.Count);
        }

        #region Legend

        if (showReportLegend)
        {
            table.legend.AddField("Posizione", "ascissa iniziale del tratto;");
            // These names must match TrunkEnum's ToString output, since the Tratto cell prints the
            // raw enum name.
            table.legend.AddField("Tratto", "tipo di tratto (Straight = rettilineo, CurveOnLeft = curva a sinistra, CurveOnRight = curva a destra);");
            table.legend.AddField("Raggio", "raggio di curvatura del tratto curvilineo.");

            table.legend.style = "StileLegend";
        }

        #endregion

        return table;
    }


    #endregion

    /// <summary>
    /// Returns the selected geometry tables.
    /// </summary>
    private IEnumerable<Table> TablesGeometry()
    {
        // WizardBridge
        if (tableselected.Contains(ReportTableEnum.BridgeData))
            yield return DataBrige();

        // Timpani
        if (tableselected.Contains(ReportTableEnum.Timapni))
            yield return Timpanum();

        // Sezione trasversale
        if (tableselected.Contains(ReportTableEnum.CrossSection))
            yield return CrossSection();

        // Geometry del Bridge Definition
        if (tableselected.Contains(ReportTableEnum.BridgeGeometry))
            yield return GeometryBridgeDefinition();

        // TabellaBridgeAdvanced
        if (tableselected.Contains(ReportTableEnum.BridgeAdvanced))
            yield return AdvancedParapeters();

        // Geometría de estribos
        if (tableselected.Contains(ReportTableEnum.SpalleGeom))
            yield return Abutments();

        // The abutment foundation table depends only on its selection flag, with no count check.
        if (tableselected.Contains(ReportTableEnum.SpalleFond))                      
            yield return AbutmentsFoundation();
         
        // The abutment reinforcement table uses the same SpalleFond selection and is yielded only
        // when someAbutmentReinforce is set.
        if (tableselected.Contains(ReportTableEnum.SpalleFond) && someAbutmentReinforce)
            yield return AbutmentsReinforcement();
         
        // Pile
        if (tableselected.Contains(ReportTableEnum.PileGeom) && piersCount > 0)
            yield return Piers();
        // All three pier tables also require piersCount > 0, so a selection on a bridge without
        // piers yields nothing for them.
        if (tableselected.Contains(ReportTableEnum.PileFond) && piersCount > 0)
            yield return PiersFoundation();
        if (tableselected.Contains(ReportTableEnum.PileReinf) && piersCount > 0)
            yield return PiersReinforcement();

        // Campate
        if (tableselected.Contains(ReportTableEnum.Campate) && spansCount > 0)
            yield return Spans();

        // Backfill(fixed and movable)
        if (tableselected.Contains(ReportTableEnum.Backfill))
            yield return Backfill_();

        // Sequenza (Tronchi)
        if (tableselected.Contains(ReportTableEnum.Tronchi))
            yield return Trunks();
    }

    /// <summary>
    /// Builds one row per masonry template with its horizontal-direction rocking parameters. Cells
    /// that do not apply to the chosen tensile or compressive curve type, or to a Null curve, show
    /// "-".
    /// </summary>
    private Table TableMasonryMaterialsFlex()
    {
        // Seventeen columns: name, weight, E, then seven tension and seven compression columns;
        // the fixed cell indexes used below depend on this layout.
        int columns = 17;

        // The title gains "in direzione Orizzontale" only when someMasonryMaterialOrto is set.
        Table table = CreateTab(columns,
            "Materiali Muratura - parametri avanzati comportamento flessionale" + (someMasonryMaterialOrto ? " in direzione Orizzontale" : ""),
            "StileTab", "TitoloTab");
        AddMainColumn(ref table, new string[] { "Materiale", "W", "E", "Rocking a trazione", "", "", "", "", "", "", "Rocking a compressione", "", "", "", "", "", "" });
        // Spans of 7 at indexes 3 and 10 group the tension cells 3–9 and the compression cells
        // 10–16 under their rocking titles.
        SetColSpanHeader(ref table, new int[] { 1, 1, 1, 7, 1, 1, 1, 1, 1, 1, 7, 1, 1, 1, 1, 1, 1 });
        // Sub adds subscripts to the symbol labels.
        AddMainColumn(ref table, new string[] { "", "", "",
            "Claw" + Sub("t"), "σ" + Sub("yt"), "κ" + Sub("t"),"Gt"  , "μ" + Sub("t") , "Scarico,t", "β" + Sub("t"),
            "Claw" + Sub("c"), "σ" + Sub("yc"), "κ" + Sub("c"),"Gc"  , "μ" + Sub("c") , "Scarico,c", "β" + Sub("c") });
        SetRowSpanHeader(ref table, new int[] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
        // Only W (force per volume), E and the two yield stresses (tension), and Gt and Gc (force
        // per length) carry units. All columns use the kN-m unit set instead of the UnitsNm used
        // by the geometry tables.
        AddUnitsColumn(ref table, new object[] { null, DimensionalFigureEnum.ForcePerVolume, DimensionalFigureEnum.Tension, null, DimensionalFigureEnum.Tension, null, DimensionalFigureEnum.ForcePerLen, null, null, null, null, DimensionalFigureEnum.Tension, null, DimensionalFigureEnum.ForcePerLen, null, null, null }, new UnitSet[] { UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm });

        int i = 0;
        // MasonryMaterialCount sizes the bar, and i advances only for templates that pass the
        // masonry filter.
        reportManager.OnProgressBar(true, i, MasonryMaterialCount);
        foreach (TemplateBase current in _model.Collections.Templates.Values)
        { 
            // Templates of every purpose share one collection, so non-masonry entries are skipped
            // here.
            if (current.PurposeType == PurposeTypeEnum.MasonryMaterial)
            {
                Objects.Material.MasonryMaterial mat = current as Objects.Material.MasonryMaterial;
                
                // Index map: 0 name, 1 w, 2 Ehor, 3–9 tension (type, FtmHor, κt, Gt, μt, unload,
                // βt), 10–16 the same for compression. κ and μ apply only to Claw curves and G
                // only to non-Claw curves. For a Claw curve, μ prints "∞" when the ductility flag
                // is set, otherwise the ductility value.
                object[] cells = {
                mat.GetName(),
                mat.w,
                mat.Ehor,
                mat.TensileCurveType,
                mat.FtmHor,
                mat.TensileCurveType == HystereticTensileCurveTypeEnum.Claw ? mat.RatioEtTraction : "-",
                mat.TensileCurveType != HystereticTensileCurveTypeEnum.Claw ? mat.Gt : "-",
                mat.TensileCurveType == HystereticTensileCurveTypeEnum.Claw ? mat.IsDuctTraz ? "∞" : mat.DuctTrazRockingHor : "-",
                mat.UnloadTractionRockingHor,
                mat.BetaUnloadTractionRockingHor,
                mat.CompressiveCurveType,
                mat.FmHor,
                mat.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Claw ? mat.RatioEtCompression : "-",
                mat.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Claw ? mat.Gc : "-",
                mat.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Claw ? mat.IsDuctCompr ? "∞" : mat.DuctComprRockingHor : "-",
                mat.UnloadCompressionRockingHor,
                mat.BetaUnloadCompressionRockingHor,
                };
                // When both curves are Null, every parameter cell becomes "-", but the type cells
                // at 3 and 10 keep showing Null.
                if (mat.TensileCurveType == HystereticTensileCurveTypeEnum.Null && mat.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Null)
                {
                    cells = new object[] {
                mat.GetName(),
                mat.w,
                mat.Ehor,
                mat.TensileCurveType,
                "-",
                "-",
                "-",
                "-",
                "-",
                "-",
                mat.CompressiveCurveType,
                "-",
                "-",
                "-",
                "-",
                "-",
                "-",
                };
                }
                else if (mat.TensileCurveType != HystereticTensileCurveTypeEnum.Null && mat.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Null)
                {
                    // Tension active with compression Null: cells 11–16 are blanked, leaving the
                    // compression type at 10 visible.
                    for (int p = 11; p <= 16; p++)
                        cells[p] = "-";
                }
                else if (mat.TensileCurveType == HystereticTensileCurveTypeEnum.Null && mat.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Null)
                {
                    // Compression active with tension Null: cells 4–9 are blanked, leaving the
                    // tension type at 3 visible. When neither curve is Null the row is kept as
                    // built above.
                    for (int p = 4; p <= 9; p++)
                        cells[p] = "-";
                }
                // Each masonry material produces exactly one row, whichever branch shaped its
                // cells.
                SetRow(ref table, cells);
                reportManager.OnProgressBar(false, ++i, MasonryMaterialCount);
            }
        }

        #region Legend

        // AddTitle inserts centered group headings so the tension and compression entries sit
        // under their own titles, with indented keys.
        if (showReportLegend)
        {
            table.legend.AddField("Materiale", "nome del materiale;");
            table.legend.AddField("W", "peso specifico del materiale;");
            table.legend.AddField("E", "modulo elastico di Young;");
            table.legend.AddTitle("Rocking a trazione", Alignment.Center);
            table.legend.AddField(" Claw" + Sub("t"), "legame costitutivo a trazione;");
            table.legend.AddField(" σ" + Sub("yt"), "resistenza di snervamento a trazione;");
            table.legend.AddField(" κ" + Sub("t"), "rapporto tra il modulo elastico post-elastico a trazione (Et) e quello iniziale (E);");
            table.legend.AddField(" Gt", "energia di frattura a trazione;");
            table.legend.AddField(" μ" + Sub("t"), "duttilità a trazione;");
            table.legend.AddField(" Scarico,t", "legge di scarico a trazione;");
            table.legend.AddField(" β" + Sub("t"), "coefficiente di scarico a trazione relativo al legame isteretico;");
            table.legend.AddTitle("Rocking a compressione", Alignment.Center);
            table.legend.AddField(" Claw" + Sub("c"), "legame costitutivo a compressione;");
            table.legend.AddField(" σ" + Sub("yc"), "resistenza di snervamento a compressione;");
            table.legend.AddField(" κ" + Sub("c"), "rapporto tra il modulo elastico post-elastico a compressione (Ec) e quello iniziale (E);");
            table.legend.AddField(" Gc", "energia di frattura a compressione;");
            table.legend.AddField(" μ" + Sub("c"), "duttilità a compressione;");
            table.legend.AddField(" Scarico,c", "legge di scarico a compressione;");
            table.legend.AddField(" β" + Sub("c"), "coefficiente di scarico a compressione relativo al legame isteretico;");

            table.legend.style = "StileLegend";
        }
        #endregion

        return table;
    }

}
}
