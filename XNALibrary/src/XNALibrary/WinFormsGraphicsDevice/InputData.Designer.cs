namespace XNALibrary.WinFormsGraphicsDevice {
  partial class InputData {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be
    /// disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
      this.textBoxX = new System.Windows.Forms.TextBox();
      this.labelAt = new System.Windows.Forms.Label();
      this.textBoxY = new System.Windows.Forms.TextBox();
      this.labelX = new System.Windows.Forms.Label();
      this.labelY = new System.Windows.Forms.Label();
      this.textBoxZ = new System.Windows.Forms.TextBox();
      this.labelZ = new System.Windows.Forms.Label();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.panelAt = new System.Windows.Forms.Panel();
      this.panelX = new System.Windows.Forms.Panel();
      this.labelXunit = new System.Windows.Forms.Label();
      this.panelY = new System.Windows.Forms.Panel();
      this.labelYunit = new System.Windows.Forms.Label();
      this.panelZ = new System.Windows.Forms.Panel();
      this.labelZunit = new System.Windows.Forms.Label();
      this.panelL = new System.Windows.Forms.Panel();
      this.labelL = new System.Windows.Forms.Label();
      this.labelLunit = new System.Windows.Forms.Label();
      this.textBoxL = new System.Windows.Forms.TextBox();
      this.panelAlpha = new System.Windows.Forms.Panel();
      this.labelAlpha = new System.Windows.Forms.Label();
      this.labelAlphaunit = new System.Windows.Forms.Label();
      this.textBoxAlpha = new System.Windows.Forms.TextBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.radioButtonCartesian = new System.Windows.Forms.RadioButton();
      this.radioButtonPolar = new System.Windows.Forms.RadioButton();
      this.flowLayoutPanel1.SuspendLayout();
      this.panelAt.SuspendLayout();
      this.panelX.SuspendLayout();
      this.panelY.SuspendLayout();
      this.panelZ.SuspendLayout();
      this.panelL.SuspendLayout();
      this.panelAlpha.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBoxX
      // 
      this.textBoxX.Dock = System.Windows.Forms.DockStyle.Left;
      this.textBoxX.Location = new System.Drawing.Point(25, 0);
      this.textBoxX.Name = "textBoxX";
      this.textBoxX.Size = new System.Drawing.Size(61, 20);
      this.textBoxX.TabIndex = 0;
      this.textBoxX.Tag = "X";
      this.textBoxX.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
      this.textBoxX.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox1_KeyDown);
      this.textBoxX.Leave += new System.EventHandler(this.textBox_Leave);
      this.textBoxX.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TextBox1_PreviewKeyDown);
      // 
      // labelAt
      // 
      this.labelAt.AutoSize = true;
      this.labelAt.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelAt.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelAt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelAt.Location = new System.Drawing.Point(0, 0);
      this.labelAt.Margin = new System.Windows.Forms.Padding(0);
      this.labelAt.MinimumSize = new System.Drawing.Size(0, 20);
      this.labelAt.Name = "labelAt";
      this.labelAt.Size = new System.Drawing.Size(23, 20);
      this.labelAt.TabIndex = 1;
      this.labelAt.Text = "@";
      this.labelAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.labelAt.Click += new System.EventHandler(this.labelAt_Click);
      // 
      // textBoxY
      // 
      this.textBoxY.Dock = System.Windows.Forms.DockStyle.Left;
      this.textBoxY.Location = new System.Drawing.Point(26, 0);
      this.textBoxY.Name = "textBoxY";
      this.textBoxY.Size = new System.Drawing.Size(61, 20);
      this.textBoxY.TabIndex = 1;
      this.textBoxY.Tag = "Y";
      this.textBoxY.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
      this.textBoxY.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox1_KeyDown);
      this.textBoxY.Leave += new System.EventHandler(this.textBox_Leave);
      this.textBoxY.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TextBox1_PreviewKeyDown);
      // 
      // labelX
      // 
      this.labelX.AutoSize = true;
      this.labelX.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelX.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelX.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelX.Location = new System.Drawing.Point(0, 0);
      this.labelX.Margin = new System.Windows.Forms.Padding(0);
      this.labelX.Name = "labelX";
      this.labelX.Size = new System.Drawing.Size(25, 16);
      this.labelX.TabIndex = 1;
      this.labelX.Text = "X=";
      this.labelX.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelY
      // 
      this.labelY.AutoSize = true;
      this.labelY.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelY.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelY.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelY.Location = new System.Drawing.Point(0, 0);
      this.labelY.Margin = new System.Windows.Forms.Padding(0);
      this.labelY.Name = "labelY";
      this.labelY.Size = new System.Drawing.Size(26, 16);
      this.labelY.TabIndex = 1;
      this.labelY.Text = "Y=";
      this.labelY.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxZ
      // 
      this.textBoxZ.Dock = System.Windows.Forms.DockStyle.Left;
      this.textBoxZ.Location = new System.Drawing.Point(25, 0);
      this.textBoxZ.Name = "textBoxZ";
      this.textBoxZ.Size = new System.Drawing.Size(61, 20);
      this.textBoxZ.TabIndex = 2;
      this.textBoxZ.Tag = "Z";
      this.textBoxZ.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
      this.textBoxZ.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox1_KeyDown);
      this.textBoxZ.Leave += new System.EventHandler(this.textBox_Leave);
      this.textBoxZ.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TextBox1_PreviewKeyDown);
      // 
      // labelZ
      // 
      this.labelZ.AutoSize = true;
      this.labelZ.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelZ.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelZ.Location = new System.Drawing.Point(0, 0);
      this.labelZ.Margin = new System.Windows.Forms.Padding(0);
      this.labelZ.Name = "labelZ";
      this.labelZ.Size = new System.Drawing.Size(25, 16);
      this.labelZ.TabIndex = 1;
      this.labelZ.Text = "Z=";
      this.labelZ.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.AutoSize = true;
      this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.flowLayoutPanel1.Controls.Add(this.panelAt);
      this.flowLayoutPanel1.Controls.Add(this.panelX);
      this.flowLayoutPanel1.Controls.Add(this.panelY);
      this.flowLayoutPanel1.Controls.Add(this.panelZ);
      this.flowLayoutPanel1.Controls.Add(this.panelL);
      this.flowLayoutPanel1.Controls.Add(this.panelAlpha);
      this.flowLayoutPanel1.Controls.Add(this.panel1);
      this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Size = new System.Drawing.Size(750, 20);
      this.flowLayoutPanel1.TabIndex = 3;
      this.flowLayoutPanel1.WrapContents = false;
      // 
      // panelAt
      // 
      this.panelAt.AutoSize = true;
      this.panelAt.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelAt.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panelAt.Controls.Add(this.labelAt);
      this.panelAt.Location = new System.Drawing.Point(0, 0);
      this.panelAt.Margin = new System.Windows.Forms.Padding(0);
      this.panelAt.MinimumSize = new System.Drawing.Size(0, 20);
      this.panelAt.Name = "panelAt";
      this.panelAt.Size = new System.Drawing.Size(23, 20);
      this.panelAt.TabIndex = 7;
      // 
      // panelX
      // 
      this.panelX.AutoSize = true;
      this.panelX.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelX.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panelX.Controls.Add(this.labelXunit);
      this.panelX.Controls.Add(this.textBoxX);
      this.panelX.Controls.Add(this.labelX);
      this.panelX.Location = new System.Drawing.Point(23, 0);
      this.panelX.Margin = new System.Windows.Forms.Padding(0);
      this.panelX.MinimumSize = new System.Drawing.Size(0, 20);
      this.panelX.Name = "panelX";
      this.panelX.Size = new System.Drawing.Size(114, 20);
      this.panelX.TabIndex = 4;
      // 
      // labelXunit
      // 
      this.labelXunit.AutoSize = true;
      this.labelXunit.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelXunit.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelXunit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelXunit.Location = new System.Drawing.Point(86, 0);
      this.labelXunit.Margin = new System.Windows.Forms.Padding(0);
      this.labelXunit.Name = "labelXunit";
      this.labelXunit.Size = new System.Drawing.Size(28, 16);
      this.labelXunit.TabIndex = 1;
      this.labelXunit.Text = "cm";
      this.labelXunit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // panelY
      // 
      this.panelY.AutoSize = true;
      this.panelY.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelY.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panelY.Controls.Add(this.labelYunit);
      this.panelY.Controls.Add(this.textBoxY);
      this.panelY.Controls.Add(this.labelY);
      this.panelY.Location = new System.Drawing.Point(137, 0);
      this.panelY.Margin = new System.Windows.Forms.Padding(0);
      this.panelY.MinimumSize = new System.Drawing.Size(0, 20);
      this.panelY.Name = "panelY";
      this.panelY.Size = new System.Drawing.Size(115, 20);
      this.panelY.TabIndex = 4;
      // 
      // labelYunit
      // 
      this.labelYunit.AutoSize = true;
      this.labelYunit.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelYunit.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelYunit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelYunit.Location = new System.Drawing.Point(87, 0);
      this.labelYunit.Margin = new System.Windows.Forms.Padding(0);
      this.labelYunit.Name = "labelYunit";
      this.labelYunit.Size = new System.Drawing.Size(28, 16);
      this.labelYunit.TabIndex = 1;
      this.labelYunit.Text = "cm";
      this.labelYunit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // panelZ
      // 
      this.panelZ.AutoSize = true;
      this.panelZ.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelZ.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panelZ.Controls.Add(this.labelZunit);
      this.panelZ.Controls.Add(this.textBoxZ);
      this.panelZ.Controls.Add(this.labelZ);
      this.panelZ.Location = new System.Drawing.Point(252, 0);
      this.panelZ.Margin = new System.Windows.Forms.Padding(0);
      this.panelZ.MinimumSize = new System.Drawing.Size(0, 20);
      this.panelZ.Name = "panelZ";
      this.panelZ.Size = new System.Drawing.Size(114, 20);
      this.panelZ.TabIndex = 4;
      // 
      // labelZunit
      // 
      this.labelZunit.AutoSize = true;
      this.labelZunit.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelZunit.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelZunit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelZunit.Location = new System.Drawing.Point(86, 0);
      this.labelZunit.Margin = new System.Windows.Forms.Padding(0);
      this.labelZunit.Name = "labelZunit";
      this.labelZunit.Size = new System.Drawing.Size(28, 16);
      this.labelZunit.TabIndex = 1;
      this.labelZunit.Text = "cm";
      this.labelZunit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // panelL
      // 
      this.panelL.AutoSize = true;
      this.panelL.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelL.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panelL.Controls.Add(this.labelLunit);
      this.panelL.Controls.Add(this.textBoxL);
      this.panelL.Controls.Add(this.labelL);
      this.panelL.Location = new System.Drawing.Point(366, 0);
      this.panelL.Margin = new System.Windows.Forms.Padding(0);
      this.panelL.MinimumSize = new System.Drawing.Size(0, 20);
      this.panelL.Name = "panelL";
      this.panelL.Size = new System.Drawing.Size(113, 20);
      this.panelL.TabIndex = 4;
      // 
      // labelL
      // 
      this.labelL.AutoSize = true;
      this.labelL.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelL.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelL.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelL.Location = new System.Drawing.Point(0, 0);
      this.labelL.Margin = new System.Windows.Forms.Padding(0);
      this.labelL.Name = "labelL";
      this.labelL.Size = new System.Drawing.Size(24, 16);
      this.labelL.TabIndex = 1;
      this.labelL.Text = "L=";
      this.labelL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelLunit
      // 
      this.labelLunit.AutoSize = true;
      this.labelLunit.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelLunit.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelLunit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelLunit.Location = new System.Drawing.Point(85, 0);
      this.labelLunit.Margin = new System.Windows.Forms.Padding(0);
      this.labelLunit.Name = "labelLunit";
      this.labelLunit.Size = new System.Drawing.Size(28, 16);
      this.labelLunit.TabIndex = 1;
      this.labelLunit.Text = "cm";
      this.labelLunit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxL
      // 
      this.textBoxL.Dock = System.Windows.Forms.DockStyle.Left;
      this.textBoxL.Location = new System.Drawing.Point(24, 0);
      this.textBoxL.Name = "textBoxL";
      this.textBoxL.Size = new System.Drawing.Size(61, 20);
      this.textBoxL.TabIndex = 3;
      this.textBoxL.Tag = "L";
      this.textBoxL.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
      this.textBoxL.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox1_KeyDown);
      this.textBoxL.Leave += new System.EventHandler(this.textBox_Leave);
      this.textBoxL.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TextBox1_PreviewKeyDown);
      // 
      // panelAlpha
      // 
      this.panelAlpha.AutoSize = true;
      this.panelAlpha.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelAlpha.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panelAlpha.Controls.Add(this.labelAlphaunit);
      this.panelAlpha.Controls.Add(this.textBoxAlpha);
      this.panelAlpha.Controls.Add(this.labelAlpha);
      this.panelAlpha.Location = new System.Drawing.Point(479, 0);
      this.panelAlpha.Margin = new System.Windows.Forms.Padding(0);
      this.panelAlpha.MinimumSize = new System.Drawing.Size(0, 20);
      this.panelAlpha.Name = "panelAlpha";
      this.panelAlpha.Size = new System.Drawing.Size(153, 20);
      this.panelAlpha.TabIndex = 4;
      // 
      // labelAlpha
      // 
      this.labelAlpha.AutoSize = true;
      this.labelAlpha.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelAlpha.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelAlpha.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
      this.labelAlpha.Location = new System.Drawing.Point(0, 0);
      this.labelAlpha.Margin = new System.Windows.Forms.Padding(0);
      this.labelAlpha.Name = "labelAlpha";
      this.labelAlpha.Size = new System.Drawing.Size(24, 16);
      this.labelAlpha.TabIndex = 1;
      this.labelAlpha.Text = "α=";
      this.labelAlpha.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelAlphaunit
      // 
      this.labelAlphaunit.AutoSize = true;
      this.labelAlphaunit.BackColor = System.Drawing.SystemColors.ControlLight;
      this.labelAlphaunit.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelAlphaunit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelAlphaunit.Location = new System.Drawing.Point(118, 0);
      this.labelAlphaunit.Margin = new System.Windows.Forms.Padding(0);
      this.labelAlphaunit.Name = "labelAlphaunit";
      this.labelAlphaunit.Size = new System.Drawing.Size(35, 16);
      this.labelAlphaunit.TabIndex = 1;
      this.labelAlphaunit.Text = "deg";
      this.labelAlphaunit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxAlpha
      // 
      this.textBoxAlpha.Dock = System.Windows.Forms.DockStyle.Left;
      this.textBoxAlpha.Location = new System.Drawing.Point(24, 0);
      this.textBoxAlpha.Name = "textBoxAlpha";
      this.textBoxAlpha.Size = new System.Drawing.Size(94, 20);
      this.textBoxAlpha.TabIndex = 4;
      this.textBoxAlpha.Tag = "A";
      this.textBoxAlpha.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
      this.textBoxAlpha.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox1_KeyDown);
      this.textBoxAlpha.Leave += new System.EventHandler(this.textBox_Leave);
      this.textBoxAlpha.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TextBox1_PreviewKeyDown);
      // 
      // panel1
      // 
      this.panel1.AutoSize = true;
      this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panel1.Controls.Add(this.radioButtonCartesian);
      this.panel1.Controls.Add(this.radioButtonPolar);
      this.panel1.Location = new System.Drawing.Point(632, 0);
      this.panel1.Margin = new System.Windows.Forms.Padding(0);
      this.panel1.MinimumSize = new System.Drawing.Size(0, 20);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(118, 20);
      this.panel1.TabIndex = 6;
      // 
      // radioButtonCartesian
      // 
      this.radioButtonCartesian.AutoSize = true;
      this.radioButtonCartesian.BackColor = System.Drawing.SystemColors.ControlLight;
      this.radioButtonCartesian.Dock = System.Windows.Forms.DockStyle.Left;
      this.radioButtonCartesian.Location = new System.Drawing.Point(49, 0);
      this.radioButtonCartesian.Name = "radioButtonCartesian";
      this.radioButtonCartesian.Size = new System.Drawing.Size(69, 20);
      this.radioButtonCartesian.TabIndex = 5;
      this.radioButtonCartesian.TabStop = true;
      this.radioButtonCartesian.Text = "Cartesian";
      this.radioButtonCartesian.UseVisualStyleBackColor = false;
      this.radioButtonCartesian.CheckedChanged += new System.EventHandler(this.rbtCartesian_CheckedChanged);
      // 
      // radioButtonPolar
      // 
      this.radioButtonPolar.AutoSize = true;
      this.radioButtonPolar.BackColor = System.Drawing.SystemColors.ControlLight;
      this.radioButtonPolar.Dock = System.Windows.Forms.DockStyle.Left;
      this.radioButtonPolar.Location = new System.Drawing.Point(0, 0);
      this.radioButtonPolar.Name = "radioButtonPolar";
      this.radioButtonPolar.Size = new System.Drawing.Size(49, 20);
      this.radioButtonPolar.TabIndex = 5;
      this.radioButtonPolar.TabStop = true;
      this.radioButtonPolar.Text = "Polar";
      this.radioButtonPolar.UseVisualStyleBackColor = false;
      this.radioButtonPolar.CheckedChanged += new System.EventHandler(this.rbtPolar_CheckedChanged);
      // 
      // InputData
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.Controls.Add(this.flowLayoutPanel1);
      this.Name = "InputData";
      this.Size = new System.Drawing.Size(750, 20);
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      this.panelAt.ResumeLayout(false);
      this.panelAt.PerformLayout();
      this.panelX.ResumeLayout(false);
      this.panelX.PerformLayout();
      this.panelY.ResumeLayout(false);
      this.panelY.PerformLayout();
      this.panelZ.ResumeLayout(false);
      this.panelZ.PerformLayout();
      this.panelL.ResumeLayout(false);
      this.panelL.PerformLayout();
      this.panelAlpha.ResumeLayout(false);
      this.panelAlpha.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.TextBox textBoxX;
    private System.Windows.Forms.Label labelAt;
    private System.Windows.Forms.TextBox textBoxY;
    private System.Windows.Forms.Label labelX;
    private System.Windows.Forms.Label labelY;
    private System.Windows.Forms.TextBox textBoxZ;
    private System.Windows.Forms.Label labelZ;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.Panel panelY;
    private System.Windows.Forms.Label labelYunit;
    private System.Windows.Forms.Panel panelZ;
    private System.Windows.Forms.Label labelZunit;
    private System.Windows.Forms.Label labelXunit;
    private System.Windows.Forms.Panel panelX;
    private System.Windows.Forms.Panel panelL;
    private System.Windows.Forms.Label labelL;
    private System.Windows.Forms.Label labelLunit;
    private System.Windows.Forms.TextBox textBoxL;
    private System.Windows.Forms.Panel panelAlpha;
    private System.Windows.Forms.Label labelAlpha;
    private System.Windows.Forms.Label labelAlphaunit;
    private System.Windows.Forms.TextBox textBoxAlpha;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.RadioButton radioButtonCartesian;
    private System.Windows.Forms.RadioButton radioButtonPolar;
    private System.Windows.Forms.Panel panelAt;
  }
}
