/*
 * A borderless, always-on-top dialog for license activation. Prepare must run first: it is the
 * only place newlic is assigned, and every click handler dereferences newlic. The Active button
 * passes the typed key to newlic.Activate. On a valid status it reveals the license group, fills
 * it through ReadDataLic and calls Ordering.WriteSettings. Both closing buttons mark the license
 * inactive when the status is not valid; only the Close button also sets dontRun.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using EventLoggerAndDebug;
using Histra.Classes;
using Plot2014;

namespace UtilityLibrary
{
    public partial class frmActiveLicense : Form
    {
        /// <summary>
        /// Static fields are initialized before instance field initializers, so delta is already
        /// -49 here and bcolor is RGB 41,41,41.
        /// </summary>
        private Color bcolor = Color.FromArgb(90 + delta, 90 + delta, 90 + delta);
        private Color fcolor = Color.White;
        private Color bordC = Color.Gray;
        private int bordTh = 1;
        private ButtonBorderStyle bordSt = ButtonBorderStyle.Solid;
        private static int delta = -49;

        /// <summary>
        /// Set to true only by the Close button handler; the Start button closes the form with it
        /// still false.
        /// </summary>
        public bool dontRun;
        /// <summary>
        /// Decides which module grid is visible and which grid modules_Dgv_CellClick reads from.
        /// </summary>
        private bool isBridge;
        private CryptlexHelper newlic;

        public frmActiveLicense()
        {
            // Colors are applied after InitializeComponent so they override the designer's colors
            // on every nested control. Padding equal to the border width keeps the top-docked logo
            // from covering the one-pixel border drawn in the Paint handler.
            InitializeComponent();
            BackColor = bcolor;
            ForeColor = fcolor;
            SetControlColor(Controls, bcolor, fcolor);
            Padding = new Padding(bordTh);
            DoubleBuffered = true;
            Paint += SenzaIntestazione_Paint;
        }

        private void SenzaIntestazione_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle,
                bordC, bordTh, bordSt,
                bordC, bordTh, bordSt,
                bordC, bordTh, bordSt,
                bordC, bordTh, bordSt);
        }

        public void Prepare(Icon _icon, Image _logo, bool _isBridge)
        {
            isBridge = _isBridge;
            Icon = _icon;
            logo_PB.Image = _logo;
            Ordering.ReadSettings();
            newlic = Ordering.newlic;

            // License details stay hidden until an activation succeeds; the key box is prefilled
            // with the stored key.
            foreach (Control c in dataLicense_GBox.Controls)
                c.Visible = false;

            dataLicense_GBox.Text = "";
            token_Txb.Text = Ordering.newLicenseKey;
            // Exactly one panel is shown: the bridge grid when isBridge is set, the other grid
            // otherwise.
            moduleSplit.Panel1Collapsed = !isBridge;
            moduleSplit.Panel2Collapsed = isBridge;
            mod_info_Lb.Text = "";
        }

        private void active_Btn_Click(object sender, EventArgs e)
        {
            Ordering.newLicenseKey = token_Txb.Text;

            // The form is disabled while Activate runs, so its buttons can't be clicked again
            // during the call.
            Enabled = false;
            newlic.Activate(Ordering.newLicenseKey, true);
            Enabled = true;

            if (newlic._licenseStatus == CryptlexHelper.LicenseStatus.valid)
            {
                Ordering.IsActiveted = true;

                foreach (Control c in dataLicense_GBox.Controls)
                    c.Visible = true;

                dataLicense_GBox.Text = "License Data";
                info_Lb.Text = @"License activated.";
                ReadDataLic();
                Ordering.WriteSettings();
            }
            else
            {
                // TopMost is cleared so the warning isn't hidden behind this form. The form stays
                // open for another attempt, and the return skips the selection clearing below.
                TopMost = false;

                MessageBoxWindow.Show("Activation failed. " +
                    TeltaZo.ReflectUti.ToText(newlic._licenseStatus) + ".",
                    Software.NameHiStrA, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Clears any cell left selected after ReadDataLic adds the grid rows.
            modules_Dgv.ClearSelection();
            modulesHAV_Dgv.ClearSelection();
        }

        private void ReadDataLic()
        {
            username_TxB.Text = newlic.name;
            software_TxB.Text = newlic.type;
            licenseID_TxB.Text = newlic.subscriptionId;
            // A year above 3000 is treated as no limit. For example, an update year of 9999 shows
            // the license expiry instead, and a license year of 9999 shows "-Unlimited-".
            upDateAllow_TxB.Text = newlic.updateExpires.Year > 3000
                ? newlic.expires.ToShortDateString()
                : newlic.updateExpires.ToShortDateString();
            leaseDate_TxB.Text = newlic.expires.Year > 3000
                ? "-Unlimited-"
                : newlic.expires.ToShortDateString();

            // Values follow the column order. The hidden EXP column always gets false and SVA
            // always gets true.
            modules_Dgv.Rows.Add(newlic.hasModule["HB-RST"],
                                newlic.hasModule["HB-B1"],
                                newlic.hasModule["HB-B2"],
                                newlic.hasModule["HB-B3"],
                                newlic.hasModule["HB-RAIL"],
                                newlic.hasModule["HB-ROAD"],
                                newlic.hasModule["HB-IMP-EXP"],
                                false,
                                true,
                                newlic.hasModule["HB-R"]);

            // Columns here are RST, IMP-EXP, hidden EXP (false), S64 (true), SVA (true) and REP.
            modulesHAV_Dgv.Rows.Add(newlic.hasModule["H-RST"],
                                newlic.hasModule["H-IMP-EXP"],
                                false,
                                true,
                                true,
                                newlic.hasModule["H-R"]);
        }

        /// <summary>
        /// Start button handler: it persists the inactive state unless activation succeeded, and
        /// leaves dontRun false.
        /// </summary>
        private void close_Btn_Click(object sender, EventArgs e)
        {
            if (newlic._licenseStatus != CryptlexHelper.LicenseStatus.valid)
            {
                Ordering.IsActiveted = false;
                Ordering.WriteSettings();
            }

            Close();
        }

        private void close_Btn_Click_1(object sender, EventArgs e)
        {
            dontRun = true;

            if (newlic._licenseStatus != CryptlexHelper.LicenseStatus.valid)
            {
                Ordering.IsActiveted = false;
                Ordering.WriteSettings();
            }

            Close();
        }

        private void modules_Dgv_MouseLeave(object sender, EventArgs e)
        {
            modules_Dgv.ClearSelection();
            modulesHAV_Dgv.ClearSelection();
            mod_info_Lb.Text = "";
        }

        /// <summary>
        /// Both grids share this handler; isBridge selects the grid whose panel is shown. Row 0 is
        /// used whatever row was clicked. Names are matched by substring and the checks run in
        /// order, so a later match overwrites an earlier one. A name matching none leaves the text
        /// unchanged.
        /// </summary>
        private void modules_Dgv_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            var grid = isBridge ? modules_Dgv : modulesHAV_Dgv;
            grid.Rows[0].Cells[e.ColumnIndex].Selected = true;
            var cell = grid.Columns[e.ColumnIndex];

            if (cell.Name.Contains("RST"))
                mod_info_Lb.Text = "Structural Reinforcements Module";

            if (cell.Name.Contains("B1"))
                mod_info_Lb.Text = "If checked only 1 span allowed";

            if (cell.Name.Contains("B2"))
                mod_info_Lb.Text = "If checked only 2 span allowed";

            if (cell.Name.Contains("B3"))
                mod_info_Lb.Text = "If checked only 3 span allowed";

            if (cell.Name.Contains("RAIL"))
                mod_info_Lb.Text = "Rail Bridges option Module";

            if (cell.Name.Contains("ROAD"))
                mod_info_Lb.Text = "Road Bridges option Module";

            if (cell.Name.Contains("IMP_EXP"))
                mod_info_Lb.Text = "DXF Import-Export Module";

            if (cell.Name.Contains("SVA"))
                mod_info_Lb.Text = "Seismic Vulnerability Assessment Module";

            if (cell.Name.Contains("REP"))
                mod_info_Lb.Text = "Report and Table Module";

            if (cell.Name.Contains("S64"))
                mod_info_Lb.Text = "Solver 64bit Module";
        }

        /// <summary>
        /// Recurses into child collections so controls inside group boxes and split panels are
        /// colored too.
        /// </summary>
        private void SetControlColor(Control.ControlCollection _controls, Color color, Color fcolor)
        {
            foreach (Control c in _controls)
            {
                c.BackColor = color;
                c.ForeColor = fcolor;
                if (c.Controls != null)
                    SetControlColor(c.Controls, color, fcolor);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Replaces the key box contents with the clipboard text.
            token_Txb.Text = System.Windows.Clipboard.GetText();
        }
    }
}
