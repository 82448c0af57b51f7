/*
 * Builds the input-data tables of a ReportHiStrA report: fiber materials, nodes, quads, line
 * restraints, trusses, fiber elements, and area, line, point and vehicle loads. Each Table* method
 * follows the same order. It calls CreateTab with a column count and title, adds one or two header
 * rows through AddMainColumn, and adds a units row from two parallel arrays of dimensional figures
 * and unit sets. It then writes rows from _model.Collections while reporting progress through
 * reportManager, and adds a legend when showReportLegend is set. TablesMaterials and
 * TablesElements are lazy iterators that yield a table only when its ReportTableEnum entry is in
 * tableselected and the matching count is above zero. Material, load-condition and destination
 * keys are resolved to names, and negative stiffnesses or combination coefficients are shown as
 * text markers instead of numbers.
 */
namespace ReportLibrary2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ModelLibrary;
    using Objects;
    using Objects.Loads;
    using Objects.Material;
    using Objects.Template;
    using ReportBase;
    using UtilityLibrary.Tipi;

    internal partial class ReportHiStrA : ReportBase
    {
        /// <summary>
        /// Builds the fiber-material table with a two-row header. The first row names five single
        /// columns and then three grouped blocks; the second row carries the symbol of each
        /// parameter. Only templates whose PurposeType is FiberMaterial produce rows, one row per
        /// material.
        /// </summary>
        private Table TableFiberMaterials()
        {
            // Every per-column array below (header labels, spans, figures, unit sets, row values)
            // must have exactly this many entries, index for index.
            int ncolumn = 21;
            var tab = CreateTab(ncolumn, "Materiali a Fibra", "StileTab", "TitoloTab");
            // First header row. The group titles sit at indexes 5, 12 and 17. The empty strings
            // after each title are placeholder cells that the column span of the title covers.
            AddMainColumn(ref tab,
                "Materiale",
                "Description",
                "Claw",
                "Debonding",
                "Delamination",
                "Fiber parameters",
                "", "", "", "", "", "",
                "Flexural parameters",
                "", "", "", "",
                "Bond slip parameters",
                "", "", "");

            // Column spans for the first header row. Fiber parameters spans 7 columns (5–11),
            // Flexural parameters spans 5 (12–16) and Bond slip parameters spans 4 (17–20); 5 + 7
            // + 5 + 4 = 21. The 1s after each title line up with its placeholder cells.
            SetColSpanHeader(ref tab, 1, 1, 1, 1, 1, 7, 1, 1, 1, 1, 1, 1, 5, 1, 1, 1, 1, 4, 1, 1, 1);

            // Second header row. Its first five entries are empty because those cells lie under
            // the five single columns of the first row.
            AddMainColumn(ref tab,
                "",
                "",
                "",
                "",
                "",
                "W",
                "E",
                "σ" + Sub("fc"),
                "σ" + Sub("ft"),
                "η" + Sub("c"),
                "η" + Sub("t"),
                "Th",
                "K" + Sub("n"),
                "σ" + Sub("t"),
                "G" + Sub("t"),
                "σ" + Sub("c"),
                "G" + Sub("c"),
                "G" + Sub("s"),
                "c",
                "K" + Sub("s"),
                "μ");

            // The first five columns span both header rows, so Materiale, Description, Claw,
            // Debonding and Delamination each fill one tall cell. The symbol columns span a single
            // row under their group title.
            SetRowSpanHeader(ref tab, 2, 2, 2, 2, 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);

            // Dimensional figure per column, paired by index with unitSets below. A null entry
            // marks a column with no physical dimension, such as names, constitutive-law codes and
            // the dimensionless ductilities and friction coefficient.
            var figures = new object[]
            {
                null,
                null,
                null,
                null,
                null,
                DimensionalFigureEnum.ForcePerVolume,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                null,
                null,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.ForcePerVolume,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.Tension,
                DimensionalFigureEnum.ForcePerVolume,
                null
            };
            // Unit set per column. Most columns use kN-m, and the thickness column (index 11,
            // figure Len) uses N-mm. Entries for columns whose figure is null are paired with a
            // figure-less column.
            var unitSets = new UtilityLibrary.Units.UnitSet[]
            {
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsNmm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm,
                UnitsKNm
            };
            AddUnitsColumn(ref tab, figures, unitSets);

            // The first OnProgressBar call passes true with a count of zero and the
            // FiberMaterialCount total. Each row then passes false with the incremented count, so
            // the bar moves from 0 to the number of fiber materials.
            int icount = 0;
            reportManager.OnProgressBar(true, icount, FiberMaterialCount, "");

            // Templates holds every kind of template. The PurposeType test limits the rows to
            // fiber materials, and the cast on the next line relies on that test.
            foreach (var template in _model.Collections.Templates.Values)
                if (template.PurposeType is PurposeTypeEnum.FiberMaterial)
                {
                    var mat = template as FiberMaterial;
                    // The three constitutive-law columns are shortened to codes. Fiber and
                    // debonding laws show "E" when Elastic and "EP" for any other value.
                    // Delamination shows "E" for Elastic, "EP" for ElastoPlastic and "C" for any
                    // other value; the legend calls that value Coulomb.
                    SetRow(
                        ref tab,
                        mat.GetName(),
                        mat.Description,
                        mat.ConstitutiveLawFiber is ConstitutiveLawFiberEnum.Elastic ? "E" : "EP",
                        mat.ConstitutiveLawDebonding is ConstitutiveLawDebondingEnum.Elastic ? "E" : "EP",
                        mat.ConstitutiveLawDelamination is ConstitutiveLawDelaminationEnum.Elastic ? "E" : mat.ConstitutiveLawDelamination is ConstitutiveLawDelaminationEnum.ElastoPlastic ? "EP" : "C",
                        mat.Gamma,
                        mat.E,
                        mat.SigmaFc,
                        mat.SigmaF,
                        mat.DuctilityC,
                        mat.Ductility,
                        mat.Thickness,
                        mat.Kn,
                        mat.SigmaT,
                        mat.Gt,
                        mat.SigmaC,
                        mat.Gc,
                        mat.Gs,
                        mat.c,
                        mat.Ks,
                        mat.Mu);

                    // Progress moves forward only for rows actually written, because it sits
                    // inside the PurposeType filter.
                    reportManager.OnProgressBar(false, ++icount, FiberMaterialCount, "");
                }

            // Legend entries follow the column order. AddTitle adds a left-aligned heading for
            // each parameter group, and the leading space on the symbol field names indents them
            // under that heading.
            if (showReportLegend)
            {
                tab.legend.AddField("Materiale", "nome del materiale;");
                tab.legend.AddField("Description", "descrizione del materiale;");
                tab.legend.AddField("Claw", "legame costitutivo del materiale (E=Elastic - EP=Elasto-plastic);");
                tab.legend.AddField("Debonding", "legame costitutivo normale (E=Elastic - EP=Elasto-plastic);");
                tab.legend.AddField("Delamination", "legame costitutivo per scorrimento da delaminazione (E=Elastic - EP=Elasto-plastic - C=Coulomb);");
                tab.legend.AddTitle("Fiber parameters", Alignment.Left);
                tab.legend.AddField(" W", "peso specifico del materiale;");
                tab.legend.AddField(" E", "modulo elastico di Young;");
                tab.legend.AddField(" σ" + Sub("fc"), "tensione al limite elastico a compressione;");
                tab.legend.AddField(" σ" + Sub("ft"), "tensione al limite elastico a trazione;");
                tab.legend.AddField(" η" + Sub("c"), "duttilità a compressione;");
                tab.legend.AddField(" η" + Sub("t"), "duttilità a trazione;");
                tab.legend.AddField(" Th", "spessore della fibra;");
                tab.legend.AddTitle("Flexural parameters", Alignment.Left);
                tab.legend.AddField(" K" + Sub("n"), "rigidezza normale;");
                tab.legend.AddField(" σ" + Sub("t"), "tensione flessionale limite a trazione;");
                tab.legend.AddField(" G" + Sub("t"), "energia di frattura a trazione;");
                tab.legend.AddField(" σ" + Sub("c"), "tensione flessionale limite a compressione;");
                tab.legend.AddField(" G" + Sub("c"), "energia di frattura a compressione;");
                tab.legend.AddTitle("Bond slip parameters", Alignment.Left);
                tab.legend.AddField(" G" + Sub("s"), "energia di frattura a scorrimento;");
                tab.legend.AddField(" c", "parametro di coesione;");
                tab.legend.AddField(" K" + Sub("s"), "rigidezza a scorrimento;");
                tab.legend.AddField(" μ", "coefficiente d'attrito.");

                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Returns the material tables selected by the user.
        /// </summary>
        private IEnumerable<Table> TablesMaterials()
        {
            // Nothing is built until the caller enumerates, and each table is created when it is
            // reached. The order of the checks fixes the order of the tables in the report:
            // masonry (flexural, orthotropic, shear, sliding), then steel, geotechnical, elastic
            // and fiber.
            if (tableselected.Contains(ReportTableEnum.MasonryMaterialsFlex) && MasonryMaterialCount > 0)
            {
                yield return TableMasonryMaterialsFlex();
                // The orthotropic flexural table is only reachable inside the flexural branch. It
                // therefore needs both the MasonryMaterialsFlex selection and
                // someMasonryMaterialOrto, and has no selection flag of its own.
                if (someMasonryMaterialOrto)
                    yield return TableMasonryMaterialsFlexOrto();
            }
            if (tableselected.Contains(ReportTableEnum.MasonryMaterialsShear) && MasonryMaterialCount > 0)
                yield return TableMasonryMaterialsShear();
            if (tableselected.Contains(ReportTableEnum.MasonryMaterialsSliding) && MasonryMaterialCount > 0)
                yield return TableMasonryMaterialsSliding();

            if (tableselected.Contains(ReportTableEnum.SteelMaterials) && SteelMaterialCount > 0)
                yield return TableSteelMaterials();

            if (tableselected.Contains(ReportTableEnum.GeotecnicalMaterials) && GeotecnicalMaterialCount > 0)
                yield return TableGeotecnicalMaterials();

            if (tableselected.Contains(ReportTableEnum.ElasticMaterials) && ElasticMaterialCount > 0)
                yield return TableElasticMaterials();


            if (tableselected.Contains(ReportTableEnum.FiberMaterials) && FiberMaterialCount > 0)
                yield return TableFiberMaterials();
        }

        /// <summary>
        /// Lists each node with its name and X, Y, Z coordinates in the global reference system,
        /// one row per entry of the node collection in its enumeration order.
        /// </summary>
        private Table TableNode()
        {
            int ncolumn = 4;
            var tab = CreateTab(ncolumn, "Nodi", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Id",
                "X",
                "Y",
                "Z");

            // The Id column has no dimension. The three coordinates are lengths shown with the
            // kN-cm unit set.
            var figures = new object[] { null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len };
            var unitSets = new UtilityLibrary.Units.UnitSet[] { UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm };
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, NodeCount, "");

            // Progress is counted per node against NodeCount.
            foreach (var node in _model.Collections.Nodes.Collection.Values)
            {
                SetRow(ref tab, node.Name, node.X, node.Y, node.Z);
                reportManager.OnProgressBar(false, ++icount, NodeCount, "");
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Id", "identificativo del nodo;");
                tab.legend.AddField("X, Y, Z", "coordinate nel SdR globale.");

                tab.legend.style = "StileLegend";
            }

            // multiColumns is set on the finished table, after the rows and the legend have been
            // added.
            tab.multiColumns = 3;
            return tab;
        }
        /// <summary>
        /// Lists each quad element: its four node keys, the name of its material, and a thickness
        /// and a normal value for each of its four nodes.
        /// </summary>
        private Table TableQuad()
        {
            int ncolumn = 14;
            var tab = CreateTab(ncolumn, "Elementi deformabili - Quads", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Id",
                "Node" + Sub("1"),
                "Node" + Sub("2"),
                "Node" + Sub("3"),
                "Node" + Sub("4"),
                "Material",
                "Thick" + Sub("1"),
                "Thick" + Sub("2"),
                "Thick" + Sub("3"),
                "Thick" + Sub("4"),
                "Norm" + Sub("1"),
                "Norm" + Sub("2"),
                "Norm" + Sub("3"),
                "Norm" + Sub("4"));

            // Only the four thickness columns (indexes 6–9) carry a dimension, as lengths. Node
            // keys, material name and normals are unitless.
            var figures = new object[] { null, null, null, null, null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, null, null, null };
            var unitSets = new UtilityLibrary.Units.UnitSet[] { UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm };
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, QuadCount, "");

            foreach (var quad in _model.Collections.Quads.Collection.Values)
            {
                // The Material cell is found by looking up quad.MaterialKey in the template
                // collection, so each quad's key has to be present there. Normal is indexed 0 to
                // 3, one entry per node.
                SetRow(
                    ref tab,
                    quad.Name,
                    quad.NodeKey1,
                    quad.NodeKey2,
                    quad.NodeKey3,
                    quad.NodeKey4,
                    _model.Collections.Templates[quad.MaterialKey].Name,
                    quad.Thickness1,
                    quad.Thickness2,
                    quad.Thickness3,
                    quad.Thickness4,
                    quad.Normal[0],
                    quad.Normal[1],
                    quad.Normal[2],
                    quad.Normal[3]);

                reportManager.OnProgressBar(false, ++icount, QuadCount, "");
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Id", "identificativo dell'elemento quad;");
                tab.legend.AddField("Node" + Sub("i"), "identificativo del nodo i-esimo del quad;");
                tab.legend.AddField("Material", "materiale applicato all'elemento quad;");
                tab.legend.AddField("Thick" + Sub("i"), "spessore assegnato al nodo i-esimo del quad;");
                tab.legend.AddField("Norm" + Sub("i"), "versore della normale al nodo i-esimo del quad.");

                tab.legend.style = "StileLegend";
            }

            return tab;
        }
        /// <summary>
        /// Lists each line restraint with its two nodes, a thickness and a normal for each node,
        /// and six spring stiffnesses. K1–K3 in the header take the values of K1, K2 and K3, and
        /// K4–K6 take Kr1, Kr2 and Kr3.
        /// </summary>
        private Table TableLineRestraint()
        {
            int ncolumn = 13;
            var tab = CreateTab(ncolumn, "Fondazioni di linea", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Id",
                "Node" + Sub("1"),
                "Node" + Sub("2"),
                "Thick" + Sub("1"),
                "Thick" + Sub("2"),
                "Norm" + Sub("1"),
                "Norm" + Sub("2"),
                "K" + Sub("1"),
                "K" + Sub("2"),
                "K" + Sub("3"),
                "K" + Sub("4"),
                "K" + Sub("5"),
                "K" + Sub("6"));

            // The thickness columns are lengths and the six K columns use the Stiffness figure.
            // All columns use the kN-cm unit set.
            var figures = new object[] { null, null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, null, DimensionalFigureEnum.Stiffness, DimensionalFigureEnum.Stiffness, DimensionalFigureEnum.Stiffness, DimensionalFigureEnum.Stiffness, DimensionalFigureEnum.Stiffness, DimensionalFigureEnum.Stiffness };
            var unitSets = new UtilityLibrary.Units.UnitSet[] { UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm, UnitsKNcm };
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, LineRestraintCount, "");

            foreach (var restraint in _model.Collections.Restraints.Collection.Values)
            {
                // The thickness array is read once per restraint. An empty array prints "-" in
                // both thickness cells; a non-empty one is read at index 0 and 1, so it needs at
                // least two entries.
                var thickness = restraint.GetThickness();

                // A negative stiffness prints the text "Fixed" in place of a number. For example,
                // K1 = -1 shows "Fixed", while K1 = 0 or K1 = 500 shows the number. GetNormal is
                // called once for each normal cell.
                SetRow(
                    ref tab,
                    restraint.Name,
                    restraint.NodeKey1,
                    restraint.NodeKey2,
                    thickness.Length == 0 ? "-" : thickness[0],
                    thickness.Length == 0 ? "-" : thickness[1],
                    restraint.GetNormal()[0],
                    restraint.GetNormal()[1],
                    restraint.K1 < 0 ? "Fixed" : restraint.K1,
                    restraint.K2 < 0 ? "Fixed" : restraint.K2,
                    restraint.K3 < 0 ? "Fixed" : restraint.K3,
                    restraint.Kr1 < 0 ? "Fixed" : restraint.Kr1,
                    restraint.Kr2 < 0 ? "Fixed" : restraint.Kr2,
                    restraint.Kr3 < 0 ? "Fixed" : restraint.Kr3);

                reportManager.OnProgressBar(false, ++icount, LineRestraintCount, "");
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Id", "identificativo della fondazione di linea;");
                tab.legend.AddField("Node" + Sub("i"), "identificativo del nodo i-esimo della fondazione di linea;");
                tab.legend.AddField("Thick" + Sub("i"), "spessore dell'elemento in corrispondenza al nodo i-esimo della fondazione di linea;");
                tab.legend.AddField("Norm" + Sub("i"), "versore della normale al nodo i-esimo della fondazione di linea.");

                tab.legend.style = "StileLegend";
            }

            return tab;
        }
        /// <summary>
        /// Lists each truss (tie) with its two nodes, cross-section area, length, material name and
        /// whether it resists compression.
        /// </summary>
        private Table TableTruss()
        {
            int ncolumn = 7;
            var tab = CreateTab(ncolumn, "Catene", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Id",
                "Node" + Sub("1"),
                "Node" + Sub("2"),
                "Area",
                "Length",
                "Material",
                "Compress");

            // Area uses the Len2 figure and Length uses Len. The other columns have no dimension.
            var figures = new object[] { null, null, null, DimensionalFigureEnum.Len2, DimensionalFigureEnum.Len, null, null };
            // SetUnitSetColumn fills one kN-cm unit set for each of the seven columns, matching
            // the length of the figures array.
            var unitSets = SetUnitSetColumn(UnitsKNcm, ncolumn);
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;

            reportManager.OnProgressBar(true, icount, TrussCount, "");
            foreach (var truss in _model.Collections.Truss.Collection.Values)
            {
                // The material name is looked up by MaterialKey in the template collection, the
                // same way as for quads and fibers. ResistsCompression is passed as it stands.
                SetRow(
                    ref tab,
                    truss.Name,
                    truss.NodeKey1,
                    truss.NodeKey2,
                    truss.A,
                    truss.Length,
                    _model.Collections.Templates[truss.MaterialKey].Name,
                    truss.ResistsCompression);

                reportManager.OnProgressBar(false, ++icount, TrussCount, "");
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Id", "identificativo della catena;");
                tab.legend.AddField("Node" + Sub("i"), "identificativo del nodo i-esimo della catena;");
                tab.legend.AddField("Area", "superficie della sezione resistente della catena;");
                tab.legend.AddField("Length", "lunghezza della catena;");
                tab.legend.AddField("Material", "materiale applicato  alla catena;");
                tab.legend.AddField("Compress", "indica se la catena è resistente a compressione.");

                tab.legend.style = "StileLegend";
            }
            return tab;
        }
        /// <summary>
        /// Lists each fiber element with its material name, thickness and four node keys.
        /// </summary>
        private Table TableFiber()
        {
            int ncolumn = 7;
            var tab = CreateTab(ncolumn, "Elementi a Fibra", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Id",
                "Material",
                "Thick",
                "Node" + Sub("1"),
                "Node" + Sub("2"),
                "Node" + Sub("3"),
                "Node" + Sub("4"));

            var figures = new object[] { null, null, DimensionalFigureEnum.Len, null, null, null, null };
            // Unlike the other element tables, which use kN-cm, the fiber element thickness uses
            // the N-mm unit set. This matches the thickness column of the fiber-material table.
            var unitSets = SetUnitSetColumn(UnitsNmm, ncolumn);

            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, FiberCount, "");
            foreach (var fiber in _model.Collections.Fibers.Collection.Values)
            {
                SetRow(
                    ref tab,
                    fiber.Name,
                    _model.Collections.Templates[fiber.MaterialKey].Name,
                    fiber.Thickness,
                    fiber.NodeKey1,
                    fiber.NodeKey2,
                    fiber.NodeKey3,
                    fiber.NodeKey4);

                reportManager.OnProgressBar(false, ++icount, FiberCount, "");
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Id", "identificativo dell'elemento a fibra;");
                tab.legend.AddField("Material", "materiale applicato alla fibra;");
                tab.legend.AddField("Thick", "spessore assegnato alla fibra;");
                tab.legend.AddField("Node" + Sub("i"), "identificativo del nodo i-esimo dell'elemento a fibra.");

                tab.legend.style = "StileLegend";
            }
            return tab;
        }
        /// <summary>
        /// Returns the element tables selected by the user.
        /// </summary>
        private IEnumerable<Table> TablesElements()
        {
            // Lazy iterator like TablesMaterials. The element tables come out in the order nodes,
            // quads, line restraints, trusses, fibers, and each one needs both its selection flag
            // and a positive count.
            if (tableselected.Contains(ReportTableEnum.Nodes) && NodeCount > 0)
                yield return TableNode();

            if (tableselected.Contains(ReportTableEnum.Quads) && QuadCount > 0)
                yield return TableQuad();

            if (tableselected.Contains(ReportTableEnum.LineRestraints) && LineRestraintCount > 0)
                yield return TableLineRestraint();

            if (tableselected.Contains(ReportTableEnum.Truss) && TrussCount > 0)
                yield return TableTruss();

            if (tableselected.Contains(ReportTableEnum.Fibers) && FiberCount > 0)
                yield return TableFiber();
        }

        /// <summary>
        /// Lists area loads with one row per load item, not per load template. The template name
        /// and description repeat on every item row.
        /// </summary>
        private Table TableAreaLoad()
        {
            int ncolumn = 10;
            var tab = CreateTab(ncolumn, "Carichi di Area", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Nome",
                "Descrizione",
                "Item",
                "Condizione",
                "Destinazione",
                "Direzione",
                "Valore",
                "Ψ" + Sub("0"),
                "Ψ" + Sub("1"),
                "Ψ" + Sub("2"));

            // Only the Valore column carries a dimension, ForcePerSurface, in kN-m.
            var figures = new object[] { null, null, null, null, null, null, DimensionalFigureEnum.ForcePerSurface, null, null, null };
            var unitSets = SetUnitSetColumn(UnitsKNm, ncolumn);
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            // The progress total is AreaLoadCount, but progress moves once per item in the inner
            // loop, so the bar tracks items rather than templates.
            reportManager.OnProgressBar(true, icount, AreaLoadCount, "");

            foreach (var template in AreaLoads)
            {
                // Entries of AreaLoads are cast to LoadTemplate to reach their item lists.
                var load = template as LoadTemplate;

                foreach (var item in load.LoadtemplateItemList.Values)
                {
                    // The load condition is looked up by key directly. The destination name is
                    // only used when IdUseDestination exists in CombinationCoefficients, and
                    // otherwise the cell reads "Custom". A negative Psi prints "-": Psi0 = -1
                    // shows "-", while Psi0 = 0.7 shows 0.7.
                    SetRow(
                        ref tab,
                        load.Name,
                        load.Description,
                        item.Name,
                        _model.Collections.LoadConditions[item.IdLoadCondition].Name,
                        _model.Collections.CombinationCoefficients.ContainsKey(item.IdUseDestination) ? _model.Collections.CombinationCoefficients[item.IdUseDestination].Name : "Custom",
                        item.LoadDirection,
                        item.LoadValue,
                        item.Psi0 >= 0 ? item.Psi0 : "-",
                        item.Psi1 >= 0 ? item.Psi1 : "-",
                        item.Psi2 >= 0 ? item.Psi2 : "-");

                    reportManager.OnProgressBar(false, ++icount, AreaLoadCount, "");
                }
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Nome", "identificativo del carico di area;");
                tab.legend.AddField("Descrizione", "descrizione del carico di area;");
                tab.legend.AddField("Item", "identificativo delle voci di carico del carico di area;");
                tab.legend.AddField("Condizione", "condizione di carico delle voci di carico;");
                tab.legend.AddField("Destinazione", "destinazione d'uso delle voci di carico;");
                tab.legend.AddField("Direzione", "direzione del carico di area nel riferimento globale;");
                tab.legend.AddField("Valore", "intensità delle voci di carico;");
                tab.legend.AddField("Ψ" + Sub("0") + ", Ψ" + Sub("1") + ", Ψ" + Sub("2"), "coefficienti di combinazione delle voci di carico.");

                tab.legend.style = "StileLegend";
            }
            return tab;
        }
        /// <summary>
        /// Same layout and row rules as the area-load table, applied to LineLoads. One row per
        /// item, with "Custom" for unknown destinations and "-" for negative Psi values.
        /// </summary>
        private Table TableLineLoad()
        {
            int ncolumn = 10;
            var tab = CreateTab(ncolumn, "Carichi di Linea", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Nome",
                "Descrizione",
                "Item",
                "Condizione",
                "Destinazione",
                "Direzione",
                "Valore",
                "Ψ" + Sub("0"),
                "Ψ" + Sub("1"),
                "Ψ" + Sub("2"));

            // The Valore column uses the Tension figure in kN-m.
            var figures = new object[] { null, null, null, null, null, null, DimensionalFigureEnum.Tension, null, null, null };
            var unitSets = SetUnitSetColumn(UnitsKNm, ncolumn);
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, LineLoadCount, "");

            // Progress moves once per item against LineLoadCount, as in the area-load table.
            foreach (var template in LineLoads)
            {
                var load = template as LoadTemplate;

                foreach (var item in load.LoadtemplateItemList.Values)
                {
                    SetRow(
                        ref tab,
                        load.Name,
                        load.Description,
                        item.Name,
                        _model.Collections.LoadConditions[item.IdLoadCondition].Name,
                        _model.Collections.CombinationCoefficients.ContainsKey(item.IdUseDestination) ? _model.Collections.CombinationCoefficients[item.IdUseDestination].Name : "Custom",
                        item.LoadDirection,
                        item.LoadValue,
                        item.Psi0 >= 0 ? item.Psi0 : "-",
                        item.Psi1 >= 0 ? item.Psi1 : "-",
                        item.Psi2 >= 0 ? item.Psi2 : "-");

                    reportManager.OnProgressBar(false, ++icount, LineLoadCount, "");
                }
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Nome", "identificativo del carico di linea;");
                tab.legend.AddField("Descrizione", "descrizione del carico di linea;");
                tab.legend.AddField("Item", "identificativo delle voci di carico del carico di linea;");
                tab.legend.AddField("Condizione", "condizione di carico delle voci di carico;");
                tab.legend.AddField("Destinazione", "destinazione d'uso delle voci di carico;");
                tab.legend.AddField("Direzione", "direzione del carico di linea nel riferimento globale;");
                tab.legend.AddField("Valore", "intensità delle voci di carico;");
                tab.legend.AddField("Ψ" + Sub("0") + ", Ψ" + Sub("1") + ", Ψ" + Sub("2"), "coefficienti di combinazione delle voci di carico.");

                tab.legend.style = "StileLegend";
            }

            return tab;
        }
        /// <summary>
        /// Same layout and row rules as the area-load table, applied to PointLoads, with the Valore
        /// column given the Force figure.
        /// </summary>
        private Table TablePointLoad()
        {
            int ncolumn = 10;
            var tab = CreateTab(ncolumn, "Carichi di Punto", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Nome",
                "Descrizione",
                "Item",
                "Condizione",
                "Destinazione",
                "Direzione",
                "Valore",
                "Ψ" + Sub("0"),
                "Ψ" + Sub("1"),
                "Ψ" + Sub("2"));

            var figures = new object[] { null, null, null, null, null, null, DimensionalFigureEnum.Force, null, null, null };
            var unitSets = SetUnitSetColumn(UnitsKNm, ncolumn);
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, PointLoadCount, "");

            // Progress moves once per item against PointLoadCount.
            foreach (var template in PointLoads)
            {
                var load = template as LoadTemplate;

                foreach (var item in load.LoadtemplateItemList.Values)
                {
                    SetRow(
                        ref tab,
                        load.Name,
                        load.Description,
                        item.Name,
                        _model.Collections.LoadConditions[item.IdLoadCondition].Name,
                        _model.Collections.CombinationCoefficients.ContainsKey(item.IdUseDestination) ? _model.Collections.CombinationCoefficients[item.IdUseDestination].Name : "Custom",
                        item.LoadDirection,
                        item.LoadValue,
                        item.Psi0 >= 0 ? item.Psi0 : "-",
                        item.Psi1 >= 0 ? item.Psi1 : "-",
                        item.Psi2 >= 0 ? item.Psi2 : "-");

                    reportManager.OnProgressBar(false, ++icount, PointLoadCount, "");
                }
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Nome", "identificativo del carico di punto;");
                tab.legend.AddField("Descrizione", "descrizione del carico di punto;");
                tab.legend.AddField("Item", "identificativo delle voci di carico del carico di punto;");
                tab.legend.AddField("Condizione", "condizione di carico delle voci di carico;");
                tab.legend.AddField("Destinazione", "destinazione d'uso delle voci di carico;");
                tab.legend.AddField("Direzione", "direzione del carico di punto nel riferimento globale;");
                tab.legend.AddField("Valore", "intensità delle voci di carico;");
                tab.legend.AddField("Ψ" + Sub("0") + ", Ψ" + Sub("1") + ", Ψ" + Sub("2"), "coefficienti di combinazione delle voci di carico.");

                tab.legend.style = "StileLegend";
            }
            return tab;
        }
        /// <summary>
        /// Lists vehicle loads. Each template contributes one row per item: the first seven columns
        /// describe the whole vehicle (name, description, dynamic coefficient and the four D
        /// values) and the rest describe the item, including its position and footprint. The
        /// vehicle columns of the first item row are merged down over all of that vehicle's rows.
        /// </summary>
        private Table TableVehicleLoad()
        {
            int ncolumn = 19;
            var tab = CreateTab(ncolumn, "Carichi Viaggianti", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                "Nome",
                "Descrizione",
                "Φ",
                "d1",
                "d2",
                "d3",
                "d4",
                "Item",
                "Condizione",
                "Destinazione",
                "Direzione",
                "X",
                "Y",
                "L",
                "W",
                "Valore",
                "Ψ" + Sub("0"),
                "Ψ" + Sub("1"),
                "Ψ" + Sub("2"));

            // The four D values and the item X, Y, L and W are lengths, and Valore is a force. All
            // columns use kN-m.
            var figures = new object[] { null, null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, null, null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Force, null, null, null };
            var unitSets = SetUnitSetColumn(UnitsKNm, ncolumn);
            AddUnitsColumn(ref tab, figures, unitSets);

            int icount = 0;
            reportManager.OnProgressBar(true, icount, VehicleLoadCount, "");

            foreach (var template in VehicleLoads)
            {
                var load = template as LoadTemplate;
                // Marks the first item row of the current vehicle. That row carries the name and
                // the row spans, and later rows carry neither.
                var first = true;

                foreach (var item in load.LoadtemplateItemList.Values)
                {
                    // Only the first row gets the vehicle name; later rows get an empty string.
                    // Description, coefficient and D values are still passed on every row. The
                    // returned row is kept so its row spans can be set next.
                    var row = SetRow(
                        ref tab,
                        first ? load.Name : "",
                        load.Description,
                        load.DynamicCoefficient,
                        load.D[0],
                        load.D[1],
                        load.D[2],
                        load.D[3],
                        item.Name,
                        _model.Collections.LoadConditions[item.IdLoadCondition].Name,
                        _model.Collections.CombinationCoefficients.ContainsKey(item.IdUseDestination) ? _model.Collections.CombinationCoefficients[item.IdUseDestination].Name : "Custom",
                        item.LoadDirection,
                        item.X,
                        item.Y,
                        item.Length,
                        item.Width,
                        item.LoadValue,
                        item.Psi0 >= 0 ? item.Psi0 : "-",
                        item.Psi1 >= 0 ? item.Psi1 : "-",
                        item.Psi2 >= 0 ? item.Psi2 : "-");

                    // On the first row the span equals the number of items. For example, a vehicle
                    // with 3 items gives the first row a span of 3 and its two other rows a span
                    // of 1.
                    int rowcount = first ? load.LoadtemplateItemList.Count() : 1;

                    // The first seven cells (Nome through d4) take rowcount, so on the first row
                    // they cover all of that vehicle's rows. The twelve item cells always span one
                    // row.
                    SetRowSpanDataRow(
                        ref row,
                        rowcount,
                        rowcount,
                        rowcount,
                        rowcount,
                        rowcount,
                        rowcount,
                        rowcount,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1,
                        1);

                    // Cleared after the first item, so every later row of the same vehicle gets a
                    // blank name and a span of 1.
                    first = false;
                }
                // Here progress moves once per vehicle template, outside the item loop, against
                // VehicleLoadCount. In the area, line and point load tables it moves once per
                // item.
                reportManager.OnProgressBar(false, ++icount, VehicleLoadCount, "");
            }
            if (showReportLegend)
            {
                tab.legend.AddField("Nome", "identificativo del carico viaggiante;");
                tab.legend.AddField("Descrizione", "descrizione del carico viaggiante;");
                tab.legend.AddField("Φ", "coefficiente dinamico;");
                tab.legend.AddField("d1, d2, d3, d4", "allargamento del veicolo;");
                tab.legend.AddField("Item", "identificativo delle voci di carico del carico viaggiante;");
                tab.legend.AddField("Condizione", "condizione di carico delle voci di carico;");
                tab.legend.AddField("Destinazione", "destinazione d'uso delle voci di carico;");
                tab.legend.AddField("Direzione", "direzione del carico viaggiante nel riferimento globale;");
                tab.legend.AddField("X, Y", "posizione delle voci di carico rispetto al baricentro del veicolo;");
                tab.legend.AddField("L, W", "dimensioni dell'impronta delle voci di carico (0,0 - carico concentrato);");
                tab.legend.AddField("Valore", "intensità delle voci di carico;");
                tab.legend.AddField("Ψ" + Sub("0") + ", Ψ" + Sub("1") + ", Ψ" + Sub("2"), "coefficienti di combinazione delle voci di carico.");

                tab.legend.style = "StileLegend";
            }
            return tab;
        }
    }
}
