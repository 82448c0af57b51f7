namespace UtilityLibrary
{
    partial class frmActiveLicense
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmActiveLicense));
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.close_Btn = new System.Windows.Forms.Button();
            this.info_Lb = new System.Windows.Forms.Label();
            this.closeAndStart_Btn = new System.Windows.Forms.Button();
            this.logo_PB = new System.Windows.Forms.PictureBox();
            this.active_Btn = new System.Windows.Forms.Button();
            this.dataLicense_GBox = new System.Windows.Forms.GroupBox();
            this.licenseID_TxB = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.moduleSplit = new System.Windows.Forms.SplitContainer();
            this.modules_Dgv = new System.Windows.Forms.DataGridView();
            this.RST_BRcolumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.B1_BR_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.B2_BR_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.B3_BR_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.RAIL_BR_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ROAD_BR_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IMP_EXP_BR_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.EXP_BR_Column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SVA_BR_Column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.REP_BR_Column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.modulesHAV_Dgv = new System.Windows.Forms.DataGridView();
            this.RST_AV_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IMP_EXP_AV_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.EXP_AV_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.S64_AV_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SVA_AV_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.REP_AV_column = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.mod_info_Lb = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.leaseDate_TxB = new System.Windows.Forms.TextBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.upDateAllow_TxB = new System.Windows.Forms.TextBox();
            this.Label4 = new System.Windows.Forms.Label();
            this.software_TxB = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.username_TxB = new System.Windows.Forms.TextBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.token_Txb = new System.Windows.Forms.TextBox();
            this.Label8 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.GroupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logo_PB)).BeginInit();
            this.dataLicense_GBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.moduleSplit)).BeginInit();
            this.moduleSplit.Panel1.SuspendLayout();
            this.moduleSplit.Panel2.SuspendLayout();
            this.moduleSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.modules_Dgv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.modulesHAV_Dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // GroupBox2
            // 
            this.GroupBox2.Controls.Add(this.close_Btn);
            this.GroupBox2.Controls.Add(this.info_Lb);
            this.GroupBox2.Controls.Add(this.closeAndStart_Btn);
            this.GroupBox2.Location = new System.Drawing.Point(6, 342);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(572, 40);
            this.GroupBox2.TabIndex = 14;
            this.GroupBox2.TabStop = false;
            // 
            // close_Btn
            // 
            this.close_Btn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.close_Btn.Location = new System.Drawing.Point(505, 11);
            this.close_Btn.Name = "close_Btn";
            this.close_Btn.Size = new System.Drawing.Size(53, 23);
            this.close_Btn.TabIndex = 9;
            this.close_Btn.Text = "Close";
            this.close_Btn.UseVisualStyleBackColor = true;
            this.close_Btn.Click += new System.EventHandler(this.close_Btn_Click_1);
            // 
            // info_Lb
            // 
            this.info_Lb.AutoSize = true;
            this.info_Lb.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.info_Lb.Location = new System.Drawing.Point(8, 16);
            this.info_Lb.Name = "info_Lb";
            this.info_Lb.Size = new System.Drawing.Size(272, 13);
            this.info_Lb.TabIndex = 8;
            this.info_Lb.Text = "The license is not active. HiStrA will start in Demo mode.";
            // 
            // closeAndStart_Btn
            // 
            this.closeAndStart_Btn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.closeAndStart_Btn.Location = new System.Drawing.Point(418, 11);
            this.closeAndStart_Btn.Name = "closeAndStart_Btn";
            this.closeAndStart_Btn.Size = new System.Drawing.Size(81, 23);
            this.closeAndStart_Btn.TabIndex = 7;
            this.closeAndStart_Btn.Text = "Start HiStrA";
            this.closeAndStart_Btn.UseVisualStyleBackColor = true;
            this.closeAndStart_Btn.Click += new System.EventHandler(this.close_Btn_Click);
            // 
            // logo_PB
            // 
            this.logo_PB.Dock = System.Windows.Forms.DockStyle.Top;
            this.logo_PB.Image = global::UtilityLibrary.Properties.Resources.LORVEMEX_BRIDGES_orizz_colore;
            this.logo_PB.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.logo_PB.Location = new System.Drawing.Point(0, 0);
            this.logo_PB.Name = "logo_PB";
            this.logo_PB.Size = new System.Drawing.Size(590, 130);
            this.logo_PB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.logo_PB.TabIndex = 13;
            this.logo_PB.TabStop = false;
            // 
            // active_Btn
            // 
            this.active_Btn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.active_Btn.Location = new System.Drawing.Point(492, 134);
            this.active_Btn.Name = "active_Btn";
            this.active_Btn.Size = new System.Drawing.Size(75, 23);
            this.active_Btn.TabIndex = 12;
            this.active_Btn.Text = "Active";
            this.active_Btn.UseVisualStyleBackColor = true;
            this.active_Btn.Click += new System.EventHandler(this.active_Btn_Click);
            // 
            // dataLicense_GBox
            // 
            this.dataLicense_GBox.Controls.Add(this.licenseID_TxB);
            this.dataLicense_GBox.Controls.Add(this.label6);
            this.dataLicense_GBox.Controls.Add(this.moduleSplit);
            this.dataLicense_GBox.Controls.Add(this.mod_info_Lb);
            this.dataLicense_GBox.Controls.Add(this.Label5);
            this.dataLicense_GBox.Controls.Add(this.leaseDate_TxB);
            this.dataLicense_GBox.Controls.Add(this.Label3);
            this.dataLicense_GBox.Controls.Add(this.upDateAllow_TxB);
            this.dataLicense_GBox.Controls.Add(this.Label4);
            this.dataLicense_GBox.Controls.Add(this.software_TxB);
            this.dataLicense_GBox.Controls.Add(this.Label2);
            this.dataLicense_GBox.Controls.Add(this.username_TxB);
            this.dataLicense_GBox.Controls.Add(this.Label1);
            this.dataLicense_GBox.Location = new System.Drawing.Point(6, 163);
            this.dataLicense_GBox.Name = "dataLicense_GBox";
            this.dataLicense_GBox.Size = new System.Drawing.Size(572, 179);
            this.dataLicense_GBox.TabIndex = 11;
            this.dataLicense_GBox.TabStop = false;
            this.dataLicense_GBox.Text = "License Data";
            // 
            // licenseID_TxB
            // 
            this.licenseID_TxB.Location = new System.Drawing.Point(86, 42);
            this.licenseID_TxB.Name = "licenseID_TxB";
            this.licenseID_TxB.ReadOnly = true;
            this.licenseID_TxB.Size = new System.Drawing.Size(127, 20);
            this.licenseID_TxB.TabIndex = 17;
            // 
            // label6
            // 
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label6.Location = new System.Drawing.Point(10, 42);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(70, 19);
            this.label6.TabIndex = 16;
            this.label6.Text = "License id";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // moduleSplit
            // 
            this.moduleSplit.Location = new System.Drawing.Point(6, 111);
            this.moduleSplit.Name = "moduleSplit";
            this.moduleSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // moduleSplit.Panel1
            // 
            this.moduleSplit.Panel1.Controls.Add(this.modules_Dgv);
            // 
            // moduleSplit.Panel2
            // 
            this.moduleSplit.Panel2.Controls.Add(this.modulesHAV_Dgv);
            this.moduleSplit.Panel2Collapsed = true;
            this.moduleSplit.Size = new System.Drawing.Size(560, 50);
            this.moduleSplit.TabIndex = 15;
            // 
            // modules_Dgv
            // 
            this.modules_Dgv.AllowUserToAddRows = false;
            this.modules_Dgv.AllowUserToDeleteRows = false;
            this.modules_Dgv.AllowUserToResizeColumns = false;
            this.modules_Dgv.AllowUserToResizeRows = false;
            this.modules_Dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.modules_Dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.modules_Dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.modules_Dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.modules_Dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RST_BRcolumn,
            this.B1_BR_column,
            this.B2_BR_column,
            this.B3_BR_column,
            this.RAIL_BR_column,
            this.ROAD_BR_column,
            this.IMP_EXP_BR_column,
            this.EXP_BR_Column,
            this.SVA_BR_Column,
            this.REP_BR_Column});
            this.modules_Dgv.Location = new System.Drawing.Point(4, 3);
            this.modules_Dgv.MultiSelect = false;
            this.modules_Dgv.Name = "modules_Dgv";
            this.modules_Dgv.ReadOnly = true;
            this.modules_Dgv.RowHeadersVisible = false;
            this.modules_Dgv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.modules_Dgv.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.modules_Dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.modules_Dgv.Size = new System.Drawing.Size(548, 40);
            this.modules_Dgv.TabIndex = 13;
            this.modules_Dgv.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.modules_Dgv_CellClick);
            this.modules_Dgv.MouseLeave += new System.EventHandler(this.modules_Dgv_MouseLeave);
            // 
            // RST_BRcolumn
            // 
            this.RST_BRcolumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.RST_BRcolumn.HeaderText = "RST";
            this.RST_BRcolumn.MinimumWidth = 50;
            this.RST_BRcolumn.Name = "RST_BRcolumn";
            this.RST_BRcolumn.ReadOnly = true;
            this.RST_BRcolumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // B1_BR_column
            // 
            this.B1_BR_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.B1_BR_column.HeaderText = "B1";
            this.B1_BR_column.MinimumWidth = 50;
            this.B1_BR_column.Name = "B1_BR_column";
            this.B1_BR_column.ReadOnly = true;
            this.B1_BR_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // B2_BR_column
            // 
            this.B2_BR_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.B2_BR_column.HeaderText = "B2";
            this.B2_BR_column.MinimumWidth = 50;
            this.B2_BR_column.Name = "B2_BR_column";
            this.B2_BR_column.ReadOnly = true;
            this.B2_BR_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // B3_BR_column
            // 
            this.B3_BR_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.B3_BR_column.HeaderText = "B3";
            this.B3_BR_column.MinimumWidth = 50;
            this.B3_BR_column.Name = "B3_BR_column";
            this.B3_BR_column.ReadOnly = true;
            this.B3_BR_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // RAIL_BR_column
            // 
            this.RAIL_BR_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.RAIL_BR_column.HeaderText = "RAIL";
            this.RAIL_BR_column.MinimumWidth = 50;
            this.RAIL_BR_column.Name = "RAIL_BR_column";
            this.RAIL_BR_column.ReadOnly = true;
            this.RAIL_BR_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ROAD_BR_column
            // 
            this.ROAD_BR_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ROAD_BR_column.HeaderText = "ROAD";
            this.ROAD_BR_column.MinimumWidth = 50;
            this.ROAD_BR_column.Name = "ROAD_BR_column";
            this.ROAD_BR_column.ReadOnly = true;
            // 
            // IMP_EXP_BR_column
            // 
            this.IMP_EXP_BR_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.IMP_EXP_BR_column.HeaderText = "IMP-EXP";
            this.IMP_EXP_BR_column.MinimumWidth = 50;
            this.IMP_EXP_BR_column.Name = "IMP_EXP_BR_column";
            this.IMP_EXP_BR_column.ReadOnly = true;
            this.IMP_EXP_BR_column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // EXP_BR_Column
            // 
            this.EXP_BR_Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.EXP_BR_Column.HeaderText = "EXP";
            this.EXP_BR_Column.MinimumWidth = 50;
            this.EXP_BR_Column.Name = "EXP_BR_Column";
            this.EXP_BR_Column.ReadOnly = true;
            this.EXP_BR_Column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.EXP_BR_Column.Visible = false;
            // 
            // SVA_BR_Column
            // 
            this.SVA_BR_Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SVA_BR_Column.HeaderText = "SVA";
            this.SVA_BR_Column.MinimumWidth = 50;
            this.SVA_BR_Column.Name = "SVA_BR_Column";
            this.SVA_BR_Column.ReadOnly = true;
            this.SVA_BR_Column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // REP_BR_Column
            // 
            this.REP_BR_Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.REP_BR_Column.HeaderText = "REP";
            this.REP_BR_Column.MinimumWidth = 50;
            this.REP_BR_Column.Name = "REP_BR_Column";
            this.REP_BR_Column.ReadOnly = true;
            // 
            // modulesHAV_Dgv
            // 
            this.modulesHAV_Dgv.AllowUserToAddRows = false;
            this.modulesHAV_Dgv.AllowUserToDeleteRows = false;
            this.modulesHAV_Dgv.AllowUserToResizeColumns = false;
            this.modulesHAV_Dgv.AllowUserToResizeRows = false;
            this.modulesHAV_Dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.modulesHAV_Dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.modulesHAV_Dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.modulesHAV_Dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.modulesHAV_Dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RST_AV_column,
            this.IMP_EXP_AV_column,
            this.EXP_AV_column,
            this.S64_AV_column,
            this.SVA_AV_column,
            this.REP_AV_column});
            this.modulesHAV_Dgv.Location = new System.Drawing.Point(6, 4);
            this.modulesHAV_Dgv.MultiSelect = false;
            this.modulesHAV_Dgv.Name = "modulesHAV_Dgv";
            this.modulesHAV_Dgv.ReadOnly = true;
            this.modulesHAV_Dgv.RowHeadersVisible = false;
            this.modulesHAV_Dgv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.modulesHAV_Dgv.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.modulesHAV_Dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.modulesHAV_Dgv.Size = new System.Drawing.Size(548, 40);
            this.modulesHAV_Dgv.TabIndex = 14;
            this.modulesHAV_Dgv.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.modules_Dgv_CellClick);
            this.modulesHAV_Dgv.MouseLeave += new System.EventHandler(this.modules_Dgv_MouseLeave);
            // 
            // RST_AV_column
            // 
            this.RST_AV_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.RST_AV_column.HeaderText = "RST";
            this.RST_AV_column.MinimumWidth = 50;
            this.RST_AV_column.Name = "RST_AV_column";
            this.RST_AV_column.ReadOnly = true;
            this.RST_AV_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // IMP_EXP_AV_column
            // 
            this.IMP_EXP_AV_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.IMP_EXP_AV_column.HeaderText = "IMP-EXP";
            this.IMP_EXP_AV_column.MinimumWidth = 50;
            this.IMP_EXP_AV_column.Name = "IMP_EXP_AV_column";
            this.IMP_EXP_AV_column.ReadOnly = true;
            this.IMP_EXP_AV_column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // EXP_AV_column
            // 
            this.EXP_AV_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.EXP_AV_column.HeaderText = "EXP";
            this.EXP_AV_column.MinimumWidth = 50;
            this.EXP_AV_column.Name = "EXP_AV_column";
            this.EXP_AV_column.ReadOnly = true;
            this.EXP_AV_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.EXP_AV_column.Visible = false;
            // 
            // S64_AV_column
            // 
            this.S64_AV_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.S64_AV_column.HeaderText = "S64";
            this.S64_AV_column.MinimumWidth = 50;
            this.S64_AV_column.Name = "S64_AV_column";
            this.S64_AV_column.ReadOnly = true;
            // 
            // SVA_AV_column
            // 
            this.SVA_AV_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SVA_AV_column.HeaderText = "SVA";
            this.SVA_AV_column.MinimumWidth = 50;
            this.SVA_AV_column.Name = "SVA_AV_column";
            this.SVA_AV_column.ReadOnly = true;
            this.SVA_AV_column.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // REP_AV_column
            // 
            this.REP_AV_column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.REP_AV_column.HeaderText = "REP";
            this.REP_AV_column.MinimumWidth = 50;
            this.REP_AV_column.Name = "REP_AV_column";
            this.REP_AV_column.ReadOnly = true;
            // 
            // mod_info_Lb
            // 
            this.mod_info_Lb.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.mod_info_Lb.Location = new System.Drawing.Point(8, 159);
            this.mod_info_Lb.Name = "mod_info_Lb";
            this.mod_info_Lb.Size = new System.Drawing.Size(557, 13);
            this.mod_info_Lb.TabIndex = 9;
            this.mod_info_Lb.Text = "Module...";
            this.mod_info_Lb.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Label5
            // 
            this.Label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label5.Location = new System.Drawing.Point(8, 97);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(125, 13);
            this.Label5.TabIndex = 14;
            this.Label5.Text = "Active Modules";
            this.Label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // leaseDate_TxB
            // 
            this.leaseDate_TxB.Location = new System.Drawing.Point(431, 42);
            this.leaseDate_TxB.Name = "leaseDate_TxB";
            this.leaseDate_TxB.ReadOnly = true;
            this.leaseDate_TxB.Size = new System.Drawing.Size(127, 20);
            this.leaseDate_TxB.TabIndex = 12;
            // 
            // Label3
            // 
            this.Label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label3.Location = new System.Drawing.Point(286, 45);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(139, 13);
            this.Label3.TabIndex = 11;
            this.Label3.Text = "License Expiration";
            this.Label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // upDateAllow_TxB
            // 
            this.upDateAllow_TxB.Location = new System.Drawing.Point(431, 18);
            this.upDateAllow_TxB.Name = "upDateAllow_TxB";
            this.upDateAllow_TxB.ReadOnly = true;
            this.upDateAllow_TxB.Size = new System.Drawing.Size(127, 20);
            this.upDateAllow_TxB.TabIndex = 10;
            // 
            // Label4
            // 
            this.Label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label4.Location = new System.Drawing.Point(286, 21);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(139, 13);
            this.Label4.TabIndex = 9;
            this.Label4.Text = "Updates Expiration";
            this.Label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // software_TxB
            // 
            this.software_TxB.Location = new System.Drawing.Point(86, 67);
            this.software_TxB.Name = "software_TxB";
            this.software_TxB.ReadOnly = true;
            this.software_TxB.Size = new System.Drawing.Size(127, 20);
            this.software_TxB.TabIndex = 8;
            // 
            // Label2
            // 
            this.Label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label2.Location = new System.Drawing.Point(10, 66);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(70, 20);
            this.Label2.TabIndex = 7;
            this.Label2.Text = "Version";
            this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // username_TxB
            // 
            this.username_TxB.Location = new System.Drawing.Point(86, 17);
            this.username_TxB.Name = "username_TxB";
            this.username_TxB.ReadOnly = true;
            this.username_TxB.Size = new System.Drawing.Size(127, 20);
            this.username_TxB.TabIndex = 6;
            // 
            // Label1
            // 
            this.Label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label1.Location = new System.Drawing.Point(10, 19);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(70, 19);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "User Name";
            this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // token_Txb
            // 
            this.token_Txb.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.token_Txb.Location = new System.Drawing.Point(159, 136);
            this.token_Txb.Name = "token_Txb";
            this.token_Txb.Size = new System.Drawing.Size(312, 20);
            this.token_Txb.TabIndex = 10;
            // 
            // Label8
            // 
            this.Label8.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Label8.Location = new System.Drawing.Point(13, 139);
            this.Label8.Name = "Label8";
            this.Label8.Size = new System.Drawing.Size(139, 13);
            this.Label8.TabIndex = 9;
            this.Label8.Text = "Activation code";
            this.Label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Transparent;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
            this.button1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button1.Location = new System.Drawing.Point(126, 134);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 23);
            this.button1.TabIndex = 15;
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // frmActiveLicense
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(590, 386);
            this.ControlBox = false;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.logo_PB);
            this.Controls.Add(this.active_Btn);
            this.Controls.Add(this.dataLicense_GBox);
            this.Controls.Add(this.token_Txb);
            this.Controls.Add(this.Label8);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmActiveLicense";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmActiveLicense";
            this.TopMost = true;
            this.GroupBox2.ResumeLayout(false);
            this.GroupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logo_PB)).EndInit();
            this.dataLicense_GBox.ResumeLayout(false);
            this.dataLicense_GBox.PerformLayout();
            this.moduleSplit.Panel1.ResumeLayout(false);
            this.moduleSplit.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.moduleSplit)).EndInit();
            this.moduleSplit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.modules_Dgv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.modulesHAV_Dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.GroupBox GroupBox2;
        internal System.Windows.Forms.Label info_Lb;
        internal System.Windows.Forms.Button closeAndStart_Btn;
        internal System.Windows.Forms.PictureBox logo_PB;
        internal System.Windows.Forms.Button active_Btn;
        internal System.Windows.Forms.GroupBox dataLicense_GBox;
        internal System.Windows.Forms.Label mod_info_Lb;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.DataGridView modules_Dgv;
        internal System.Windows.Forms.TextBox leaseDate_TxB;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.TextBox upDateAllow_TxB;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.TextBox software_TxB;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.TextBox username_TxB;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.TextBox token_Txb;
        internal System.Windows.Forms.Label Label8;
        private System.Windows.Forms.SplitContainer moduleSplit;
        internal System.Windows.Forms.DataGridView modulesHAV_Dgv;
        internal System.Windows.Forms.TextBox licenseID_TxB;
        internal System.Windows.Forms.Label label6;
        internal System.Windows.Forms.Button close_Btn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RST_BRcolumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn B1_BR_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn B2_BR_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn B3_BR_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RAIL_BR_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ROAD_BR_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IMP_EXP_BR_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn EXP_BR_Column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn SVA_BR_Column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn REP_BR_Column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RST_AV_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IMP_EXP_AV_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn EXP_AV_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn S64_AV_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn SVA_AV_column;
        private System.Windows.Forms.DataGridViewCheckBoxColumn REP_AV_column;
        internal System.Windows.Forms.Button button1;
    }
}
