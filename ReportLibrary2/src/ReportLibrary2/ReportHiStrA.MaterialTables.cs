/*
 * Builds the report tables that list the model's material templates: three tables of advanced
 * masonry parameters (vertical flexural rocking, shear and sliding), then one table each for
 * steel, geotechnical and elastic materials. Each method follows the same order of calls.
 * CreateTab sets the column count and title, AddMainColumn adds one or two header rows,
 * SetColSpanHeader and SetRowSpanHeader merge header cells, and AddUnitsColumn gives each column a
 * dimension and a unit set. Each method then scans _model.Collections.Templates.Values, keeps the
 * templates whose PurposeType matches, and writes one row per match with SetRow, putting "-" in
 * cells that do not apply. Progress goes to reportManager, and every table except the flexural one
 * adds a legend when showReportLegend is true.
 */
using ModelLibrary;
using ReportBase;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace ReportLibrary2
{
    internal partial class ReportHiStrA : ReportBase.ReportBase
    {
        /// <summary>
        /// Lists only masonry materials whose ortpf flag is set, in 17 columns: name, W and E, then
        /// seven tension-rocking cells (3 to 9) and seven compression-rocking cells (10 to 16).
        /// Each side shows its curve type followed by six values. The row is first filled from the
        /// curve types, then whole sides are blanked when a curve is Elastic. This table adds no
        /// legend.
        /// </summary>
        private Table TableMasonryMaterialsFlexOrto()
        {
            // Must match the length of every header, span, unit and row array below. All of them
            // here hold 17 entries.
            int column = 17;

            Table tabellaMaterialiMuratura = CreateTab(column, "Materiali Muratura - parametri avanzati comportamento flessionale in direzione Verticale",
                                                "StileTab", "TitoloTab");

            // First header row: the two group titles sit at cells 3 and 10, and the empty strings
            // after each title are the cells that the title's column span covers.
            AddMainColumn(ref tabellaMaterialiMuratura,
            [
              "Materiale", "W", "E",
                "Rocking a trazione", "",  "", "", "", "", "",  "Rocking a compressione", "", "", "", "", "", ""
            ]);

            // One span per column. Each group title spans 7 columns, which covers the title cell
            // plus the six empty strings after it, so 3 + 7 + 7 = 17 columns in all.
            SetColSpanHeader(ref tabellaMaterialiMuratura,
                [1, 1, 1,
                    7, 1, 1, 1, 1, 1, 1, 7, 1, 1, 1, 1, 1, 1,]
                );

            // Second header row holds the per-value symbols. Its first three cells are empty
            // because Materiale, W and E come from the row above and span two rows.
            AddMainColumn(ref tabellaMaterialiMuratura,
            [
              "", "", "", "Claw" + Sub("t"),  "σ" + Sub("yt"), "κ" + Sub("t"),
                "Gt", "μ" + Sub("t"), "Scarico,t", "β" + Sub("t"), "Claw" + Sub("c"), "σ" + Sub("yc"), "κ" + Sub("c"), "Gc", "μ" + Sub("c"), "Scarico,c", "β" + Sub("c")
            ]);

            // A row span of 2 on the first three columns merges them with the empty cells of the
            // second header row. Every other cell spans only its own row.
            SetRowSpanHeader(ref tabellaMaterialiMuratura,

                [2, 2, 2,
                    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1]);

            // The two arrays run parallel to the columns: entry k gives the dimension and the unit
            // set for column k. For example, column 2 (E) is Tension and column 1 (W) is
            // ForcePerVolume, both in UnitsKNm.
            AddUnitsColumn(ref tabellaMaterialiMuratura, new object[]
            { DimensionalFigureEnum.Pure, DimensionalFigureEnum.ForcePerVolume, DimensionalFigureEnum.Tension,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Curvature,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Curvature, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure
            },
                        new UnitSet[] {UnitsKNm, UnitsKNm, UnitsKNm,
                    UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm,
                    UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm});

            int i = 0;

            // Starts the progress bar at 0 out of MasonryMaterialCount. The counter below moves
            // only when a row is written, so materials with ortpf false do not advance it.
            this.reportManager.OnProgressBar(true, i, this.MasonryMaterialCount, "");

            // Rows appear in the order the Templates dictionary enumerates its values. No sorting
            // is done here.
            foreach (Objects.Template.TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial)
                {
                    // The as-cast relies on PurposeType matching the runtime type. If a
                    // masonry-tagged template were not a MasonryMaterial, the cast would give null
                    // and the next member access would throw a NullReferenceException.
                    Objects.Material.MasonryMaterial templateMasonry = template as Objects.Material.MasonryMaterial;

                    if (templateMasonry.ortpf == true)
                    {
                        // Cells 5 and 12 hold the stiffness ratio only for Elastoplastic curves.
                        // Cells 6 and 13 hold the fracture energy only for curves that are not
                        // Elastoplastic. Cells 7 and 14 hold the ductility for Elastoplastic
                        // curves, or "∞" when the IsDuct flag is set; for example, an
                        // Elastoplastic tension curve with IsDuctTraz true shows "∞". The yield
                        // stress, unload and beta cells are always filled at this stage.
                        object[] newRow = [templateMasonry.GetName(), templateMasonry.w, templateMasonry.Ever, templateMasonry.TensileCurveTypeVertical,
                        templateMasonry.FtmVer,
                            templateMasonry.TensileCurveTypeVertical == UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic? templateMasonry.RatioEtTractionVer :"-",
                            templateMasonry.TensileCurveTypeVertical != UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic? templateMasonry.GtVer: "-",
                            templateMasonry.TensileCurveTypeVertical == UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic? !templateMasonry.IsDuctTraz? templateMasonry.DuctTrazRockingVer: "∞": "-",
                            templateMasonry.UnloadTractionRockingVer,
                            templateMasonry.BetaUnloadTractionRockingVer,

                            templateMasonry.CompressiveCurveTypeVertical, templateMasonry.FmVer,
                            templateMasonry.CompressiveCurveTypeVertical == UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic? templateMasonry.RatioEtCompressionVer:"-",
                            templateMasonry.CompressiveCurveTypeVertical != UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic? templateMasonry.GcVer:"-",
                            templateMasonry.CompressiveCurveTypeVertical == UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic? !templateMasonry.IsDuctCompr? templateMasonry.DuctComprRockingVer: "∞": "-",
                            templateMasonry.UnloadCompressionRockingVer,
                            templateMasonry.BetaUnloadCompressionRockingVer
                        ];

                        // Both curves Elastic: the row is rebuilt with only name, W, E and the two
                        // curve types, and all twelve value cells become "-".
                        if (templateMasonry.TensileCurveTypeVertical == UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic && templateMasonry.CompressiveCurveTypeVertical == UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic)
                        {
                            newRow = [templateMasonry.GetName(), templateMasonry.w, templateMasonry.Ever, templateMasonry.TensileCurveTypeVertical,
                                                    "-", "-", "-", "-", "-", "-", templateMasonry.CompressiveCurveTypeVertical, "-", "-", "-", "-", "-", "-"];
                        }
                        else
                            if (templateMasonry.TensileCurveTypeVertical != UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic && templateMasonry.CompressiveCurveTypeVertical == UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic)
                        {
                            // Only the compression curve is Elastic: cells 11 to 16 (its six
                            // values) are blanked, while cell 10 keeps the curve type so the
                            // reader can still see it.
                            for (int j = 11; j <= 16; j++)
                                newRow[j] = "-";
                        }
                        else if (templateMasonry.TensileCurveTypeVertical == UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic && templateMasonry.CompressiveCurveTypeVertical != UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic)
                        {
                            // Only the tension curve is Elastic: cells 4 to 9 are blanked and the
                            // curve type stays in cell 3. When neither curve is Elastic, the row
                            // keeps the values chosen above.
                            for (int j = 4; j <= 9; j++)
                                newRow[j] = "-";
                        }

                        SetRow(ref tabellaMaterialiMuratura, newRow);

                        // Pre-increment means the first written row reports 1, so after n rows the
                        // bar reads n.
                        this.reportManager.OnProgressBar(false, ++i, this.MasonryMaterialCount, "");
                    }
                }
            }

            return tabellaMaterialiMuratura;
        }

        /// <summary>
        /// Lists every masonry material in 13 columns. Cells 3 and 4 show the shear constitutive
        /// law and the yield domain. Which of the later cells are filled depends on those two
        /// values, and an Elastic law blanks everything from the domain onward.
        /// </summary>
        private Table TableMasonryMaterialsShear()
        {
            int column = 13;

            Table tabellaMaterialiMuratura = CreateTab(column, "Materiali Muratura - parametri avanzati comportamento a taglio",
                                                "StileTab", "TitoloTab");

            // A single header row with no spans, so no row or column span calls are needed. The
            // labels must stay in step with the cell order of newRow below.
            AddMainColumn(ref tabellaMaterialiMuratura,
            [

                "Materiale", "G", "α", "Claw", "Dominio", "τ" + Sub("0"), "b", "μ", "κ" + Sub("rs"),
                    "σ" + Sub("t,max") + "/f" + Sub("t"), "γ" + Sub("u"), "γ" + Sub("p"), "E" + Sub("shear")
            ]);



            // G (column 1), τ0 (column 5) and E_shear (column 12) are marked Tension; every other
            // column is dimensionless.
            AddUnitsColumn(ref tabellaMaterialiMuratura, new object[]
            { DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension
            },
                        new UnitSet[] {UnitsKNm, UnitsKNm,UnitsKNm,
                    UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm,
                    UnitsKNm, UnitsKNm
            });

            int i = 0;

            this.reportManager.OnProgressBar(true, i, this.MasonryMaterialCount, "");

            foreach (Objects.Template.TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial)
                {
                    Objects.Material.MasonryMaterial templateMasonry = template as Objects.Material.MasonryMaterial;

                    // The domain picks the parameter: b (cell 6) appears only for a Cacovic
                    // domain, and μ (cell 7) only for a Coulomb domain. The law picks the rest.
                    // κrs and σt,max/ft (cells 8 and 9) appear unless the law is ElastoPlastic. γu
                    // (cell 10) appears for ElastoPlastic or Cacovic, γp (cell 11) only for
                    // Cacovic, and the fracture energy (cell 12) only for LinearSoftening. For
                    // example, an ElastoPlastic law with a Coulomb domain shows τ0, μ and γu, with
                    // "-" elsewhere.
                    object[] newRow = [templateMasonry.GetName(), templateMasonry.Gd, templateMasonry.AlfaShear, templateMasonry.ConstitutiveLawMasonryShear, templateMasonry.ShearYieldingDomain,
                                            templateMasonry.fvk0d,
                    templateMasonry.ShearYieldingDomain == UtilityLibrary.Tipi.ShearYieldingDomainEnum.Cacovic? templateMasonry.Bcacovic: "-", templateMasonry.ShearYieldingDomain == UtilityLibrary.Tipi.ShearYieldingDomainEnum.Coulomb? templateMasonry.FrictionRatioShear: "-",
                    templateMasonry.ConstitutiveLawMasonryShear != UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.ElastoPlastic? templateMasonry.ShearReloadStiffnessRatio: "-", templateMasonry.ConstitutiveLawMasonryShear != UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.ElastoPlastic? templateMasonry.ShearMaxTensileRatio: "-", (templateMasonry.ConstitutiveLawMasonryShear == UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.ElastoPlastic || templateMasonry.ConstitutiveLawMasonryShear == UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.Cacovic)? templateMasonry.ShearUltimateStrain: "-", templateMasonry.ConstitutiveLawMasonryShear == UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.Cacovic? templateMasonry.ShearPlasticStrain: "-", templateMasonry.ConstitutiveLawMasonryShear == UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.LinearSoftening? templateMasonry.FractureEnergyShear: "-"];

                    // An Elastic law would otherwise pass the "not ElastoPlastic" tests above and
                    // show κrs and the tensile ratio. This loop overwrites cells 4 to 12, so only
                    // name, G, α and the law remain.
                    if (templateMasonry.ConstitutiveLawMasonryShear == UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.Elastic)
                    {
                        for (int j = 4; j <= 12; j++)
                            newRow[j] = "-";
                    }

                    SetRow(ref tabellaMaterialiMuratura, newRow);

                    this.reportManager.OnProgressBar(false, ++i, this.MasonryMaterialCount, "");
                }
            }
            // The legend labels repeat the header texts, including the Sub markup, so each legend
            // entry reads the same as the column it explains.
            if (showReportLegend == true)
            {
                tabellaMaterialiMuratura.legend.AddField("Materiale", "nome del materiale;");
                tabellaMaterialiMuratura.legend.AddField("G", "modulo elastico a taglio;");
                tabellaMaterialiMuratura.legend.AddField("α", "rapporto fra le rigidezze a taglio e a scorrimento;");
                tabellaMaterialiMuratura.legend.AddField("Claw", "legame costitutivo;");
                tabellaMaterialiMuratura.legend.AddField("Dominio", "dominio di snervamento (Coulomb - Cacovic);");
                tabellaMaterialiMuratura.legend.AddField("τ" + Sub("0"), "resistenza a taglio;");
                tabellaMaterialiMuratura.legend.AddField("b", "parametro di Turnesk-Cacovic;");
                tabellaMaterialiMuratura.legend.AddField("μ", "coefficiente di attrito per Coulomb;");
                tabellaMaterialiMuratura.legend.AddField("κ" + Sub("rs"), "rapporto tra la rigidezza di ricarico da fase slip e la rigidezza iniziale;");
                tabellaMaterialiMuratura.legend.AddField("σ" + Sub("t,max") + "/f" + Sub("t"), "rapporto tra la massima tensione a trazione ammissibile e la tensione limite;");
                tabellaMaterialiMuratura.legend.AddField("γ" + Sub("u"), "deformazione angolare ultima;");
                tabellaMaterialiMuratura.legend.AddField("γ" + Sub("p"), "deformazione angolare plastica;");
                tabellaMaterialiMuratura.legend.AddField("E" + Sub("shear"), "energia di frattura a taglio.");

                tabellaMaterialiMuratura.legend.style = "StileLegend";
            }

            return tabellaMaterialiMuratura;
        }

        /// <summary>
        /// Lists every masonry material in 19 columns: the name, then three groups of six cells for
        /// Dir-1, Dir-2 and Dir-3. These groups are fed by the Hor, Vert/Ver and Dir3 fields. A
        /// group is active only when its flag (scorrhor, scorrvert, scorrDir3) is set.
        /// </summary>
        private Table TableMasonryMaterialsSliding()
        {
            int column = 19;

            Table tabellaMaterialiMuratura = CreateTab(column, "Materiali Muratura - parametri avanzati comportamento a scorrimento",
                                                "StileTab", "TitoloTab");

            // Each direction title is followed by five empty strings, which its span of 6 covers.
            AddMainColumn(ref tabellaMaterialiMuratura,
            [
               "Materiale", "Dir-1", "", "", "", "", "", "Dir-2", "", "",  "", "", "", "Dir-3", "", "", "", "", ""
            ]);

            // Column spans: 1 + 6 × 3 = 19. The 6s fall on cells 1, 7 and 13, where the direction
            // titles sit.
            SetColSpanHeader(ref tabellaMaterialiMuratura,
                [1, 6, 1, 1, 1, 1, 1, 6, 1, 1, 1, 1, 1, 6, 1, 1, 1, 1, 1]
                );

            // Second header row: the same six symbols are repeated for each direction. Cell 0 is
            // empty because Materiale spans both header rows.
            AddMainColumn(ref tabellaMaterialiMuratura,
               [
                "", "Claw", "Dominio", "c", "μ", "κ", "G" + Sub("s"),
                    "Claw", "Dominio", "c", "μ", "κ", "G" + Sub("s"), "Claw", "Dominio",  "c", "μ", "κ", "G" + Sub("s")
               ]);

            // Only the Materiale column spans two rows. The direction titles span a single row,
            // because the symbols sit below them.
            SetRowSpanHeader(ref tabellaMaterialiMuratura,

                [2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1]);

            // Cohesion c is the only dimensional value in each group, at columns 3, 9 and 15, all
            // marked Tension.
            AddUnitsColumn(ref tabellaMaterialiMuratura, new object[]
            {DimensionalFigureEnum.Pure,DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure,DimensionalFigureEnum.Pure, DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure},
                        new UnitSet[] { UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm,
                    UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm});

            int i = 0;

            this.reportManager.OnProgressBar(true, i, this.MasonryMaterialCount, "");

            foreach (Objects.Template.TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial)
                {
                    Objects.Material.MasonryMaterial templateMasonry = template as Objects.Material.MasonryMaterial;

                    // The law cell is text rather than an enum: "Elastic" when the direction flag
                    // is off, otherwise "Linear Softening" or "Elasto-plastic" depending on the
                    // fracture-energy flag. When the flag is off, the domain and cohesion cells
                    // show "-". μ needs the flag plus a Coulomb domain. κ needs the flag with
                    // fracture energy off, and Gs needs the flag with fracture energy on, so at
                    // most one of κ and Gs is filled. For example, with scorrhor true,
                    // SlidingFractureEnergy true and a Cacovic domain, Dir-1 shows "Linear
                    // Softening", the domain, c, "-", "-" and Gs.
                    object[] newRow = [templateMasonry.GetName(), templateMasonry.scorrhor? templateMasonry.SlidingFractureEnergy ?"Linear Softening":"Elasto-plastic": "Elastic", templateMasonry.scorrhor?templateMasonry.SlidingYieldingDomainHor: "-", templateMasonry.scorrhor?templateMasonry.CohesionSlidingHor: "-",
                        templateMasonry.scorrhor && templateMasonry.SlidingYieldingDomainHor== UtilityLibrary.Tipi.ShearYieldingDomainEnum.Coulomb?templateMasonry.FrictionRatioSlidingHor: "-",
                        templateMasonry.scorrhor && templateMasonry.SlidingFractureEnergy==false? templateMasonry.SlidingPlasticStiffnessRatioHor:"-",templateMasonry.scorrhor && templateMasonry.SlidingFractureEnergy? templateMasonry.Gs: "-",

                        templateMasonry.scorrvert? templateMasonry.SlidingFractureEnergyVer== true? "Linear Softening": "Elasto-plastic": "Elastic", templateMasonry.scorrvert? templateMasonry.SlidingYieldingDomainVert: "-", templateMasonry.scorrvert? templateMasonry.CohesionSlidingVert: "-",
                        templateMasonry.scorrvert && templateMasonry.SlidingYieldingDomainVert == UtilityLibrary.Tipi.ShearYieldingDomainEnum.Coulomb? templateMasonry.FrictionRatioSlidingVert:"-",
                        templateMasonry.scorrvert && templateMasonry.SlidingFractureEnergyVer==false? templateMasonry.SlidingPlasticStiffnessRatioVer:"-",templateMasonry.scorrvert && templateMasonry.SlidingFractureEnergyVer==true? templateMasonry.GsVer: "-",

                    templateMasonry.scorrDir3? templateMasonry.SlidingFractureEnergyDir3== true? "Linear Softening": "Elasto-plastic": "Elastic", templateMasonry.scorrDir3?templateMasonry.SlidingYieldingDomainDir3: "-", templateMasonry.scorrDir3? templateMasonry.CohesionSlidingDir3: "-", templateMasonry.scorrDir3 && templateMasonry.SlidingYieldingDomainDir3 == UtilityLibrary.Tipi.ShearYieldingDomainEnum.Coulomb?templateMasonry.FrictionRatioSlidingDir3:"-",templateMasonry.scorrDir3 && templateMasonry.SlidingFractureEnergyDir3==false? templateMasonry.SlidingPlasticStiffnessRatioDir3:"-",templateMasonry.scorrDir3 && templateMasonry.SlidingFractureEnergyDir3==true? templateMasonry.GsDir3: "-"
                    ];

                    SetRow(ref tabellaMaterialiMuratura, newRow);

                    // Unlike the flexural table, every masonry material writes a row here, so the
                    // counter reaches MasonryMaterialCount.
                    this.reportManager.OnProgressBar(false, ++i, this.MasonryMaterialCount, "");

                }

            }

            if (showReportLegend == true)
            {
                tabellaMaterialiMuratura.legend.AddField("Materiale", "nome del materiale;");
                tabellaMaterialiMuratura.legend.AddField("Claw", "legame costitutivo;");
                tabellaMaterialiMuratura.legend.AddField("Dominio", "dominio di snervamento (Coulomb - Cacovic);");
                tabellaMaterialiMuratura.legend.AddField("c", "coesione;");
                tabellaMaterialiMuratura.legend.AddField("μ", "coefficiente di attrito per Coulomb;");
                tabellaMaterialiMuratura.legend.AddField("κ", "rapporto tra la rigidezza plastica e la rigidezza iniziale;");
                tabellaMaterialiMuratura.legend.AddField("G" + Sub("s"), "energia di frattura a scorrimento.");

                tabellaMaterialiMuratura.legend.style = "StileLegend";
            }


            return tabellaMaterialiMuratura;
        }

        /// <summary>
        /// Lists every steel material in 19 columns: name, law, W and E, four traction cells (4 to
        /// 7), four compression cells (8 to 11) and seven curve parameters (12 to 18). All values
        /// are placed first, then the switch on SteelType blanks the cells that the law does not
        /// use.
        /// </summary>
        private Table TableSteelMaterials()
        {
            int column = 19;

            Table tabellaMateriali = CreateTab(column, "Materiali Acciaio",
                                                "StileTab", "TitoloTab");

            // Header groups: Traction starts at cell 4, Compression at cell 8 and Curve parameters
            // at cell 12. The empty strings after each are the cells its span covers.
            AddMainColumn(ref tabellaMateriali,
            [
            "Materiale", "Claw", "W", "E", "Traction", "", "", "", "Compression", "", "", "", "Curve parameters", "" , "", "", "", "", ""
            ]);

            // The spans 4, 4 and 7 match the group sizes, and 4 + 4 + 7 + 4 = 19 columns.
            SetColSpanHeader(ref tabellaMateriali,
                [1, 1, 1, 1, 4, 1, 1, 1, 4, 1, 1, 1, 7, 1, 1, 1, 1, 1, 1]
                );

            AddMainColumn(ref tabellaMateriali,
               [
                "", "", "", "", "σ"+ Sub("y"), "μ", "ε" + Sub("u"), "Unload", "σ"+ Sub("y"), "μ", "ε" + Sub("u"), "Unload",
                        "R", "cR" + Sub("1"), "cR" + Sub("2"), "a" + Sub("1"), "a" + Sub("2"), "a" + Sub("3"), "a" + Sub("4")
               ]);

            // The first four columns span two rows, matching the four empty cells at the start of
            // the second header row.
            SetRowSpanHeader(ref tabellaMateriali,

                [2, 2, 2, 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 ,1 ,1]);

            // W is ForcePerVolume. E and both σy columns (4 and 8) are Tension, and all other
            // columns are dimensionless.
            AddUnitsColumn(ref tabellaMateriali, new object[]
            {DimensionalFigureEnum.Pure,DimensionalFigureEnum.Pure,DimensionalFigureEnum.ForcePerVolume,DimensionalFigureEnum.Tension,
                    DimensionalFigureEnum.Tension,DimensionalFigureEnum.Pure,DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Tension,DimensionalFigureEnum.Pure,DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure,  DimensionalFigureEnum.Pure,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure
            },
                        new UnitSet[] {UnitsKNm, UnitsKNm,UnitsKNm, UnitsKNm,
                    UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm,
                    UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm});

            int i = 0;

            this.reportManager.OnProgressBar(true, i, this.SteelMaterialCount, "");

            foreach (Objects.Template.TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.SteelMaterial)
                {
                    Objects.Material.SteelMaterial templateSteel = template as Objects.Material.SteelMaterial;

                    // Cell order: 0 name, 1 SteelType, 2 Gamma (W), 3 E, 4 to 7 fydTraz,
                    // MuTraction, DuctTraz and UnloadTraction, 8 to 11 the same four for
                    // compression, and 12 to 18 R, cR1, cR2 and a1 to a4.
                    object[] newRow = [templateSteel.GetName(), templateSteel.SteelType, templateSteel.Gamma,
                        templateSteel.E, templateSteel.fydTraz, templateSteel.MuTraction,
                        templateSteel.DuctTraz,templateSteel.UnloadTraction, templateSteel.fydCompr, templateSteel.MuCompression,
                        templateSteel.DuctCompr, templateSteel.UnloadCompression, templateSteel.R, templateSteel.cR1, templateSteel.cR2, templateSteel.a1, templateSteel.a2, templateSteel.a3, templateSteel.a4
                    ];

                    // A SteelType that no case names falls through the switch and keeps every cell
                    // it was given.
                    switch (templateSteel.SteelType)
                    {
                        // A linear-elastic steel keeps only name, law, W and E. Cells 4 to 18 all
                        // become "-".
                        case UtilityLibrary.Tipi.SteelTypeEnum.LinearElastic:

                            for (int j = 4; j < 19; j++)
                                newRow[j] = "-";

                            break;
                        case UtilityLibrary.Tipi.SteelTypeEnum.Hysteretic:

                            // The hysteretic (elastoplastic) law keeps the traction and compression
                            // groups but blanks all the curve parameters (cells 12 to 18).
                            for (int j = 12; j < 19; j++)
                                newRow[j] = "-";

                            break;
                        // Steel01 blanks εu and Unload on both sides. The range from 10 to
                        // 14 also covers R, cR1 and cR2, which leaves only a1 to a4 among the
                        // curve parameters.
                        case UtilityLibrary.Tipi.SteelTypeEnum.Steel01:
                            newRow[6] = "-";
                            newRow[7] = "-";
                            for (int j = 10; j <= 14; j++)
                                newRow[j] = "-";
                            break;
                        // Maekawa blanks εu and Unload on both sides (cells 6, 7, 10 and 11),
                        // keeping σy, μ and all seven curve parameters.
                        case UtilityLibrary.Tipi.SteelTypeEnum.Maekawa:
                            newRow[6] = "-";
                            newRow[7] = "-";
                            newRow[10] = "-";
                            newRow[11] = "-";
                            break;
                    }

                    SetRow(ref tabellaMateriali, newRow);
                    this.reportManager.OnProgressBar(false, ++i, this.SteelMaterialCount, "");
                }
            }

            // The legend is split into two sections under centered titles. The field labels in
            // those sections start with a space, exactly as passed to AddField.
            if (showReportLegend == true)
            {
                tabellaMateriali.legend.AddField("Materiale", "nome del materiale;");
                tabellaMateriali.legend.AddField("Claw", "legame costitutivo;");
                tabellaMateriali.legend.AddField("W", "peso specifico del materiale;");
                tabellaMateriali.legend.AddField("E", "modulo elastico di Young;");
                tabellaMateriali.legend.AddTitle("Traction/Compression", Alignment.Center);
                tabellaMateriali.legend.AddField(" σ" + Sub("y"), "valore di calcolo della tensione di snervamento;");
                tabellaMateriali.legend.AddField(" μ", "modulo di incrudimento;");
                tabellaMateriali.legend.AddField(" ε" + Sub("u"), "duttilità;");
                tabellaMateriali.legend.AddField(" Unload", "comportamento in fase di scarico;");

                tabellaMateriali.legend.AddTitle("Curve parameters", Alignment.Center);
                tabellaMateriali.legend.AddField(" R", "parametro R per il controllo della transizione dai rami elastici a quelli plastici;");
                tabellaMateriali.legend.AddField(" cR" + Sub("1"), "parametro cR" + Sub("1") + " per il controllo della transizione dai rami elastici a quelli plastici;");
                tabellaMateriali.legend.AddField(" cR" + Sub("2"), "parametro cR" + Sub("2") + " per il controllo della transizione dai rami elastici a quelli plastici;");
                tabellaMateriali.legend.AddField(" a" + Sub("1"), "parametro di incrudimento isotropico, aumento dell'inviluppo di snervamento della compressione in proporzione della resistenza allo snervamento dopo una deformazione plastica di a" + Sub("2") + "*σ" + Sub("y") + "/E;");
                tabellaMateriali.legend.AddField(" a" + Sub("2"), "parametro di incrudimento isotropico, aumento dell'inviluppo di snervamento della compressione in proporzione della resistenza allo snervamento dopo una deformazione plastica di a" + Sub("2") + "*σ" + Sub("y") + "/E;");
                tabellaMateriali.legend.AddField(" a" + Sub("3"), "parametro di incrudimento isotropico, aumento dell'inviluppo di snervamento della trazione in proporzione della resistenza allo snervamento dopo una deformazione plastica di a" + Sub("4") + "*σ" + Sub("y") + "/E;");
                tabellaMateriali.legend.AddField(" a" + Sub("4"), "parametro di incrudimento isotropico, aumento dell'inviluppo di snervamento della trazione in proporzione della resistenza allo snervamento dopo una deformazione plastica di a" + Sub("4") + "*σ" + Sub("y") + "/E.");
                tabellaMateriali.legend.style = "StileLegend";
            }

            return tabellaMateriali;
        }


        /// <summary>
        /// Lists every geotechnical material in 9 columns. Nothing is blanked, so every cell shows
        /// the stored value.
        /// </summary>
        private Table TableGeotecnicalMaterials()
        {
            int column = 9;

            Table tabellaMateriali = CreateTab(column, "Materiali Geotecnici",
                                                "StileTab", "TitoloTab");

            // K0 and K1 in the header are filled from the E and E1 properties in newRow, cells 4
            // and 5.
            AddMainColumn(ref tabellaMateriali,
            ["Materiale", "γ", "φ", "C", "K" + Sub("0"), "K" + Sub("1") , "κ", "OCR", "m"]);

            // γ is ForcePerVolume, φ is Angle and C is Tension; the remaining columns are
            // dimensionless.
            AddUnitsColumn(ref tabellaMateriali, new object[]
            {DimensionalFigureEnum.Pure, DimensionalFigureEnum.ForcePerVolume,
                    DimensionalFigureEnum.Angle, DimensionalFigureEnum.Tension,
                    DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, }
, new UnitSet[] {UnitsKNm, UnitsKNm, UnitsKNm,UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm
            });

            int i = 0;

            this.reportManager.OnProgressBar(true, i, this.GeotecnicalMaterialCount, "");

            foreach (Objects.Template.TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.GeotecnicalMaterial)
                {
                    Objects.Material.GeotecnicalMaterial templateGeotecnical = template as Objects.Material.GeotecnicalMaterial;

                    // The unit weight comes from GetGamma(), not from a property, and the rest are
                    // read directly. The order must follow the header: name, γ, φ, C, K0, K1, κ,
                    // OCR, m.
                    object[] newRow = [templateGeotecnical.GetName(), templateGeotecnical.GetGamma(),
                        templateGeotecnical.Phi, templateGeotecnical.Cohesion, templateGeotecnical.E, templateGeotecnical.E1,
                        templateGeotecnical.k, templateGeotecnical.OCR, templateGeotecnical.m
                    ];


                    SetRow(ref tabellaMateriali, newRow);
                    this.reportManager.OnProgressBar(false, ++i, this.GeotecnicalMaterialCount, "");
                }
            }

            // The legend for m names K0 in its text, tying the OCR exponent to the K0 column.
            if (showReportLegend == true)
            {
                tabellaMateriali.legend.AddField("Materiale", "nome del materiale;");
                tabellaMateriali.legend.AddField("γ", "peso specifico del materiale;");
                tabellaMateriali.legend.AddField("φ", "angolo di attrito interno;");
                tabellaMateriali.legend.AddField("C", "coefficiente di coesione;");
                tabellaMateriali.legend.AddField("K" + Sub("0"), "coefficiente empirico per il calcolo della rigidezza della molla trasversale;");
                tabellaMateriali.legend.AddField("K" + Sub("1"), "coefficiente empirico per il calcolo della rigidezza della molla trasversale;");
                tabellaMateriali.legend.AddField("κ", "esponente nell'equazione della rigidezza;");
                tabellaMateriali.legend.AddField("OCR", "coefficiente di sovra-consolidamento;");
                tabellaMateriali.legend.AddField("m", "esponente da assegnare all'OCR per il calcolo del coefficiente di spinta a riposo K" + Sub("0")+  ".");

                tabellaMateriali.legend.style = "StileLegend";
            }

            return tabellaMateriali;
        }

        /// <summary>
        /// Lists every elastic isotropic material in 5 columns: name, unit weight, E, G and
        /// Poisson's ratio, with no blanking.
        /// </summary>
        private Table TableElasticMaterials()
        {
            int column = 5;

            Table tabellaMateriali = CreateTab(column, "Materiali Elastici",
                                                "StileTab", "TitoloTab");

            AddMainColumn(ref tabellaMateriali,
            ["Materiale", "W", "E", "G", "ν"]);



            // E and G are both Tension, W is ForcePerVolume, and the name and ν are dimensionless.
            AddUnitsColumn(ref tabellaMateriali, new object[]
            {DimensionalFigureEnum.Pure, DimensionalFigureEnum.ForcePerVolume,
                    DimensionalFigureEnum.Tension,DimensionalFigureEnum.Tension, DimensionalFigureEnum.Pure}
, new UnitSet[] {UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm, UnitsKNm
            });

            int i = 0;

            this.reportManager.OnProgressBar(true, i, this.ElasticMaterialCount, "");

            foreach (Objects.Template.TemplateBase template in _model.Collections.Templates.Values)
            {
                // The filter uses ElasticMaterial, but the cast targets ElasticIsotropicMaterial.
                // Any other runtime type with that PurposeType would give null and throw on
                // GetName.
                if (template.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.ElasticMaterial)
                {
                    Objects.Material.ElasticIsotropicMaterial templateElastic = template as Objects.Material.ElasticIsotropicMaterial;

                    // GetGamma() supplies W, as in the geotechnical table. G and Poisson are read
                    // as stored and are not derived from E here.
                    object[] newRow = [templateElastic.GetName(), templateElastic.GetGamma(),
                        templateElastic.E, templateElastic.G, templateElastic.Poisson
                    ];


                    SetRow(ref tabellaMateriali, newRow);
                    this.reportManager.OnProgressBar(false, ++i, this.ElasticMaterialCount, "");

                }
            }
            if (showReportLegend == true)
            {
                tabellaMateriali.legend.AddField("Materiale", "nome del materiale;");
                tabellaMateriali.legend.AddField("W", "peso specifico del materiale;");
                tabellaMateriali.legend.AddField("E", "modulo elastico di Young;");
                tabellaMateriali.legend.AddField("G", "modulo elastico a taglio;");
                tabellaMateriali.legend.AddField("ν", "coefficiente di Poisson.");
                tabellaMateriali.legend.style = "StileLegend";
            }


            return tabellaMateriali;
        }


    }
}
