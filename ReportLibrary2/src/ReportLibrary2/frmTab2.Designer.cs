namespace ReportLibrary2
{
    partial class frmTab2
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTab2));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.esportaRelazioneDiCalcoloToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esportaTabulatiDiInputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esportaTabulatiDiOutputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esportaInUnFileUnicoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMaxSL = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripImageCapture = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xYToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xZToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yZToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groups_tsddb = new System.Windows.Forms.ToolStripDropDownButton();
            this.nodiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.treeViewAnalysis = new MyTreeView();
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.ToolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnAggiungi = new System.Windows.Forms.ToolStripButton();
            this.btnElimina = new System.Windows.Forms.ToolStripButton();
            this.Label4 = new System.Windows.Forms.Label();
            this.ComboBox2 = new System.Windows.Forms.ComboBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.analisysCombo = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.treeViewChapter = new MyTreeView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.treeViewInput = new MyTreeView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.treeViewOutput = new MyTreeView();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.progressText = new System.Windows.Forms.Label();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip1.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.ToolStrip2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.toolStrip4.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton1,
            this.toolStripDropDownButton2,
            this.groups_tsddb});
            this.toolStrip1.Location = new System.Drawing.Point(0, 30);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(892, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.esportaRelazioneDiCalcoloToolStripMenuItem,
            this.esportaTabulatiDiInputToolStripMenuItem,
            this.esportaTabulatiDiOutputToolStripMenuItem});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(59, 22);
            this.toolStripDropDownButton1.Tag = "";
            this.toolStripDropDownButton1.Text = "Esporta";
            this.toolStripDropDownButton1.DropDownClosed += new System.EventHandler(this.toolStripDropDownButton_DropDownClosed);
            this.toolStripDropDownButton1.DropDownOpened += new System.EventHandler(this.toolStripDropDownButton_DropDownOpened);
            this.toolStripDropDownButton1.MouseEnter += new System.EventHandler(this.toolStripDropDownButton_DropDownOpened);
            this.toolStripDropDownButton1.MouseLeave += new System.EventHandler(this.toolStripDropDownButton_MouseLeave);
            // 
            // esportaRelazioneDiCalcoloToolStripMenuItem
            // 
            this.esportaRelazioneDiCalcoloToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.esportaRelazioneDiCalcoloToolStripMenuItem.Name = "esportaRelazioneDiCalcoloToolStripMenuItem";
            this.esportaRelazioneDiCalcoloToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.esportaRelazioneDiCalcoloToolStripMenuItem.Text = "Relazione Generale";
            this.esportaRelazioneDiCalcoloToolStripMenuItem.Click += new System.EventHandler(this.esportaRelazioneDiCalcoloToolStripMenuItem_Click);
            this.esportaRelazioneDiCalcoloToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.esportaRelazioneDiCalcoloToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // esportaTabulatiDiInputToolStripMenuItem
            // 
            this.esportaTabulatiDiInputToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.esportaTabulatiDiInputToolStripMenuItem.Name = "esportaTabulatiDiInputToolStripMenuItem";
            this.esportaTabulatiDiInputToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.esportaTabulatiDiInputToolStripMenuItem.Text = "Tabulati di Input";
            this.esportaTabulatiDiInputToolStripMenuItem.Click += new System.EventHandler(this.esportaTabulatiDiInputToolStripMenuItem_Click);
            this.esportaTabulatiDiInputToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.esportaTabulatiDiInputToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // esportaTabulatiDiOutputToolStripMenuItem
            // 
            this.esportaTabulatiDiOutputToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.esportaTabulatiDiOutputToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.esportaInUnFileUnicoToolStripMenuItem,
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem});
            this.esportaTabulatiDiOutputToolStripMenuItem.Name = "esportaTabulatiDiOutputToolStripMenuItem";
            this.esportaTabulatiDiOutputToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.esportaTabulatiDiOutputToolStripMenuItem.Text = "Tabulati di Output";
            this.esportaTabulatiDiOutputToolStripMenuItem.DropDownClosed += new System.EventHandler(this.ToolStripMenuItem_DropDownClosed);
            this.esportaTabulatiDiOutputToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.esportaTabulatiDiOutputToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // esportaInUnFileUnicoToolStripMenuItem
            // 
            this.esportaInUnFileUnicoToolStripMenuItem.Name = "esportaInUnFileUnicoToolStripMenuItem";
            this.esportaInUnFileUnicoToolStripMenuItem.Size = new System.Drawing.Size(308, 22);
            this.esportaInUnFileUnicoToolStripMenuItem.Text = "Crea un file UNICO";
            this.esportaInUnFileUnicoToolStripMenuItem.Click += new System.EventHandler(this.esportaInUnFileUnicoToolStripMenuItem_Click);
            this.esportaInUnFileUnicoToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.esportaInUnFileUnicoToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // esportaInUnFilePerOgniAnalisiToolStripMenuItem
            // 
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem.Name = "esportaInUnFilePerOgniAnalisiToolStripMenuItem";
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem.Size = new System.Drawing.Size(308, 22);
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem.Text = "Crea un file DIVERSO per ogni analisi e passo";
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem.Click += new System.EventHandler(this.esportaInUnFilePerOgniAnalisiToolStripMenuItem_Click);
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.esportaInUnFilePerOgniAnalisiToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMaxSL,
            this.ToolStripImageCapture,
            this.toolStripSeparator1,
            this.viewToolStripMenuItem});
            this.toolStripDropDownButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton2.Image")));
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(61, 22);
            this.toolStripDropDownButton2.Text = "Opzioni";
            this.toolStripDropDownButton2.DropDownClosed += new System.EventHandler(this.toolStripDropDownButton_DropDownClosed);
            this.toolStripDropDownButton2.DropDownOpened += new System.EventHandler(this.toolStripDropDownButton_DropDownOpened);
            this.toolStripDropDownButton2.MouseEnter += new System.EventHandler(this.toolStripDropDownButton_DropDownOpened);
            this.toolStripDropDownButton2.MouseLeave += new System.EventHandler(this.toolStripDropDownButton_MouseLeave);
            // 
            // toolStripMaxSL
            // 
            this.toolStripMaxSL.Name = "toolStripMaxSL";
            this.toolStripMaxSL.Size = new System.Drawing.Size(385, 22);
            this.toolStripMaxSL.Text = "Considerea solo lo stato limite più gravoso in Relazione";
            this.toolStripMaxSL.Visible = false;
            this.toolStripMaxSL.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            this.toolStripMaxSL.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.toolStripMaxSL.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // ToolStripImageCapture
            // 
            this.ToolStripImageCapture.Name = "ToolStripImageCapture";
            this.ToolStripImageCapture.Size = new System.Drawing.Size(385, 22);
            this.ToolStripImageCapture.Text = "Cattura sempre le immagini prima di esportare la Relazione";
            this.ToolStripImageCapture.Click += new System.EventHandler(this.ToolStripImageCapture_Click);
            this.ToolStripImageCapture.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.ToolStripImageCapture.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.BackColor = System.Drawing.Color.Black;
            this.toolStripSeparator1.ForeColor = System.Drawing.Color.White;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(382, 6);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dToolStripMenuItem,
            this.xYToolStripMenuItem,
            this.xZToolStripMenuItem,
            this.yZToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(385, 22);
            this.viewToolStripMenuItem.Text = "Viste da utilizzare per l\'esportazione delle forme modali";
            this.viewToolStripMenuItem.DropDownClosed += new System.EventHandler(this.ToolStripMenuItem_DropDownClosed);
            this.viewToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.viewToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // dToolStripMenuItem
            // 
            this.dToolStripMenuItem.Checked = true;
            this.dToolStripMenuItem.CheckOnClick = true;
            this.dToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dToolStripMenuItem.Name = "dToolStripMenuItem";
            this.dToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.dToolStripMenuItem.Tag = "";
            this.dToolStripMenuItem.Text = "3D";
            this.dToolStripMenuItem.CheckedChanged += new System.EventHandler(this.viewToolStripMenuItem_CheckedChanged);
            this.dToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter2);
            this.dToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave2);
            // 
            // xYToolStripMenuItem
            // 
            this.xYToolStripMenuItem.CheckOnClick = true;
            this.xYToolStripMenuItem.Name = "xYToolStripMenuItem";
            this.xYToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.xYToolStripMenuItem.Text = "XY";
            this.xYToolStripMenuItem.CheckedChanged += new System.EventHandler(this.viewToolStripMenuItem_CheckedChanged);
            this.xYToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter2);
            this.xYToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave2);
            // 
            // xZToolStripMenuItem
            // 
            this.xZToolStripMenuItem.CheckOnClick = true;
            this.xZToolStripMenuItem.Name = "xZToolStripMenuItem";
            this.xZToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.xZToolStripMenuItem.Text = "XZ";
            this.xZToolStripMenuItem.CheckedChanged += new System.EventHandler(this.viewToolStripMenuItem_CheckedChanged);
            this.xZToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter2);
            this.xZToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave2);
            // 
            // yZToolStripMenuItem
            // 
            this.yZToolStripMenuItem.CheckOnClick = true;
            this.yZToolStripMenuItem.Name = "yZToolStripMenuItem";
            this.yZToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.yZToolStripMenuItem.Text = "YZ";
            this.yZToolStripMenuItem.CheckedChanged += new System.EventHandler(this.viewToolStripMenuItem_CheckedChanged);
            this.yZToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter2);
            this.yZToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave2);
            // 
            // groups_tsddb
            // 
            this.groups_tsddb.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.groups_tsddb.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nodiToolStripMenuItem,
            this.quadToolStripMenuItem});
            this.groups_tsddb.Image = ((System.Drawing.Image)(resources.GetObject("groups_tsddb.Image")));
            this.groups_tsddb.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.groups_tsddb.Name = "groups_tsddb";
            this.groups_tsddb.Size = new System.Drawing.Size(56, 22);
            this.groups_tsddb.Text = "Gruppi";
            this.groups_tsddb.DropDownClosed += new System.EventHandler(this.toolStripDropDownButton_DropDownClosed);
            this.groups_tsddb.DropDownOpened += new System.EventHandler(this.toolStripDropDownButton_DropDownOpened);
            this.groups_tsddb.MouseEnter += new System.EventHandler(this.toolStripDropDownButton_DropDownOpened);
            this.groups_tsddb.MouseLeave += new System.EventHandler(this.toolStripDropDownButton_MouseLeave);
            // 
            // nodiToolStripMenuItem
            // 
            this.nodiToolStripMenuItem.Name = "nodiToolStripMenuItem";
            this.nodiToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.nodiToolStripMenuItem.Text = "Nodi";
            this.nodiToolStripMenuItem.DropDownClosed += new System.EventHandler(this.ToolStripMenuItem_DropDownClosed);
            this.nodiToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.nodiToolStripMenuItem_DropDownItemClicked);
            this.nodiToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.nodiToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // quadToolStripMenuItem
            // 
            this.quadToolStripMenuItem.Name = "quadToolStripMenuItem";
            this.quadToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.quadToolStripMenuItem.Text = "Quads";
            this.quadToolStripMenuItem.Visible = false;
            this.quadToolStripMenuItem.MouseEnter += new System.EventHandler(this.ToolStripMenuItem_MouseEnter);
            this.quadToolStripMenuItem.MouseLeave += new System.EventHandler(this.ToolStripMenuItem_MouseLeave);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(68, 27);
            this.toolStripButton3.Text = "Chiudi";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // treeViewAnalysis
            // 
            this.treeViewAnalysis.Location = new System.Drawing.Point(12, 243);
            this.treeViewAnalysis.Name = "treeViewAnalysis";
            this.treeViewAnalysis.Size = new System.Drawing.Size(432, 503);
            this.treeViewAnalysis.TabIndex = 2;
            this.treeViewAnalysis.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCheck);
            this.treeViewAnalysis.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            // 
            // GroupBox2
            // 
            this.GroupBox2.Controls.Add(this.label2);
            this.GroupBox2.Controls.Add(this.numericUpDown1);
            this.GroupBox2.Controls.Add(this.ToolStrip2);
            this.GroupBox2.Controls.Add(this.Label4);
            this.GroupBox2.Controls.Add(this.ComboBox2);
            this.GroupBox2.Controls.Add(this.Label1);
            this.GroupBox2.Controls.Add(this.analisysCombo);
            this.GroupBox2.Location = new System.Drawing.Point(12, 69);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(432, 168);
            this.GroupBox2.TabIndex = 20;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "Analisi e passo da inserire in relazione e nei tabulati";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(367, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 20;
            this.label2.Text = "Passo";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(370, 96);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown1.TabIndex = 19;
            this.numericUpDown1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // ToolStrip2
            // 
            this.ToolStrip2.BackColor = System.Drawing.SystemColors.Control;
            this.ToolStrip2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ToolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ToolStrip2.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ToolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAggiungi,
            this.btnElimina});
            this.ToolStrip2.Location = new System.Drawing.Point(3, 138);
            this.ToolStrip2.Name = "ToolStrip2";
            this.ToolStrip2.Size = new System.Drawing.Size(426, 27);
            this.ToolStrip2.TabIndex = 18;
            this.ToolStrip2.Text = "ToolStrip2";
            // 
            // btnAggiungi
            // 
            this.btnAggiungi.Image = global::ReportLibrary2.Properties.Resources.@add;
            this.btnAggiungi.ImageTransparentColor = System.Drawing.Color.White;
            this.btnAggiungi.Name = "btnAggiungi";
            this.btnAggiungi.Size = new System.Drawing.Size(80, 24);
            this.btnAggiungi.Text = "Aggiungi";
            this.btnAggiungi.Click += new System.EventHandler(this.btnAggiungi_Click);
            // 
            // btnElimina
            // 
            this.btnElimina.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnElimina.Image = global::ReportLibrary2.Properties.Resources.trash;
            this.btnElimina.ImageTransparentColor = System.Drawing.Color.White;
            this.btnElimina.Name = "btnElimina";
            this.btnElimina.Size = new System.Drawing.Size(24, 24);
            this.btnElimina.ToolTipText = "Delete";
            this.btnElimina.Click += new System.EventHandler(this.btnElimina_Click);
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label4.Location = new System.Drawing.Point(14, 74);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(62, 13);
            this.Label4.TabIndex = 16;
            this.Label4.Text = "Stato Limite";
            // 
            // ComboBox2
            // 
            this.ComboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox2.FormattingEnabled = true;
            this.ComboBox2.Location = new System.Drawing.Point(17, 96);
            this.ComboBox2.Name = "ComboBox2";
            this.ComboBox2.Size = new System.Drawing.Size(252, 21);
            this.ComboBox2.TabIndex = 15;
            this.ComboBox2.SelectedIndexChanged += new System.EventHandler(this.ComboBox2_SelectedIndexChanged);
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label1.Location = new System.Drawing.Point(15, 20);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(37, 13);
            this.Label1.TabIndex = 6;
            this.Label1.Text = "Analisi";
            // 
            // analisysCombo
            // 
            this.analisysCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.analisysCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.analisysCombo.FormattingEnabled = true;
            this.analisysCombo.Location = new System.Drawing.Point(17, 42);
            this.analisysCombo.Name = "analisysCombo";
            this.analisysCombo.Size = new System.Drawing.Size(409, 21);
            this.analisysCombo.TabIndex = 4;
            this.analisysCombo.SelectedIndexChanged += new System.EventHandler(this.analisysCombo_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(450, 75);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(430, 678);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabControl1.TabIndex = 23;
            this.tabControl1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControl1_DrawItem);
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.White;
            this.tabPage1.Controls.Add(this.treeViewChapter);
            this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(422, 652);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Relazione Generale";
            // 
            // treeViewChapter
            // 
            this.treeViewChapter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewChapter.Location = new System.Drawing.Point(3, 3);
            this.treeViewChapter.Name = "treeViewChapter";
            this.treeViewChapter.Size = new System.Drawing.Size(416, 646);
            this.treeViewChapter.TabIndex = 3;
            this.treeViewChapter.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
            this.treeViewChapter.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.White;
            this.tabPage2.Controls.Add(this.treeViewInput);
            this.tabPage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(422, 652);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Tabulati di Input";
            // 
            // treeViewInput
            // 
            this.treeViewInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewInput.Location = new System.Drawing.Point(3, 3);
            this.treeViewInput.Name = "treeViewInput";
            this.treeViewInput.Size = new System.Drawing.Size(416, 646);
            this.treeViewInput.TabIndex = 21;
            this.treeViewInput.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
            this.treeViewInput.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.White;
            this.tabPage3.Controls.Add(this.treeViewOutput);
            this.tabPage3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(422, 652);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Tabulati di Output";
            // 
            // treeViewOutput
            // 
            this.treeViewOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewOutput.Location = new System.Drawing.Point(3, 3);
            this.treeViewOutput.Name = "treeViewOutput";
            this.treeViewOutput.Size = new System.Drawing.Size(416, 646);
            this.treeViewOutput.TabIndex = 22;
            this.treeViewOutput.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
            this.treeViewOutput.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.SystemColors.Control;
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.ForeColor = System.Drawing.Color.Black;
            this.progressBar1.Location = new System.Drawing.Point(0, 752);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(892, 24);
            this.progressBar1.Step = 1;
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 26;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // progressText
            // 
            this.progressText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressText.AutoEllipsis = true;
            this.progressText.AutoSize = true;
            this.progressText.BackColor = System.Drawing.Color.Transparent;
            this.progressText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.progressText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.progressText.Location = new System.Drawing.Point(426, 754);
            this.progressText.Name = "progressText";
            this.progressText.Size = new System.Drawing.Size(28, 17);
            this.progressText.TabIndex = 27;
            this.progressText.Text = "0%";
            this.progressText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // toolStrip4
            // 
            this.toolStrip4.GripMargin = new System.Windows.Forms.Padding(2, 5, 5, 5);
            this.toolStrip4.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton3,
            this.toolStripLabel1});
            this.toolStrip4.Location = new System.Drawing.Point(0, 0);
            this.toolStrip4.Name = "toolStrip4";
            this.toolStrip4.Size = new System.Drawing.Size(892, 30);
            this.toolStrip4.TabIndex = 29;
            this.toolStrip4.Text = "toolStrip4";
            this.toolStrip4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolStrip4_MouseDown);
            this.toolStrip4.MouseMove += new System.Windows.Forms.MouseEventHandler(this.toolStrip4_MouseMove);
            this.toolStrip4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.toolStrip4_MouseUp);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripLabel1.Image")));
            this.toolStripLabel1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripLabel1.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(106, 27);
            this.toolStripLabel1.Text = "HiStrA | Reports";
            // 
            // frmTab2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 776);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.toolStrip4);
            this.Controls.Add(this.progressText);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.treeViewAnalysis);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTab2";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "HiStrA | Reports";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.GroupBox2.ResumeLayout(false);
            this.GroupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ToolStrip2.ResumeLayout(false);
            this.ToolStrip2.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStrip toolStrip1;
        internal System.Windows.Forms.ToolStripButton toolStripButton3;
        private MyTreeView treeViewAnalysis;
        private MyTreeView treeViewChapter;
        internal System.Windows.Forms.GroupBox GroupBox2;
        internal System.Windows.Forms.ToolStrip ToolStrip2;
        internal System.Windows.Forms.ToolStripButton btnAggiungi;
        internal System.Windows.Forms.ToolStripButton btnElimina;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.ComboBox ComboBox2;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.ComboBox analisysCombo;
        private MyTreeView treeViewInput;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem esportaRelazioneDiCalcoloToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem esportaTabulatiDiInputToolStripMenuItem;
        private MyTreeView treeViewOutput;
        private System.Windows.Forms.ToolStripMenuItem esportaTabulatiDiOutputToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem esportaInUnFileUnicoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem esportaInUnFilePerOgniAnalisiToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        internal System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMaxSL;
        private System.Windows.Forms.ToolStripMenuItem ToolStripImageCapture;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label progressText;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripDropDownButton groups_tsddb;
        private System.Windows.Forms.ToolStripMenuItem nodiToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quadToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem xYToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem xZToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem yZToolStripMenuItem;
    }
}
