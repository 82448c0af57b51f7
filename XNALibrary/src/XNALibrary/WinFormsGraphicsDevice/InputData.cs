/*
 * Edits one point as text, held in the control's Text as "x;y;z" (Cartesian) or "L<alpha" (polar),
 * with an optional leading '@' that marks it as relative. The five text boxes share one
 * TextChanged handler that tells them apart by Tag and writes each accepted value back into Text,
 * while SetCartesian/SetPolar do the reverse and refill the boxes from Text. SetVisible then shows
 * the panels for whichever form Text holds. Because refilling boxes raises TextChanged again,
 * every code path that writes box text sets suspendEvents first and clears it afterwards.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace XNALibrary.WinFormsGraphicsDevice {
  public partial class InputData : UserControl {
    /// <summary>
    /// While true, the text box and radio button handlers return at once, so writes made by code
    /// are not taken as user edits.
    /// </summary>
    private bool suspendEvents;

    public event PreviewKeyDownEventHandler PreviewKeyDownEvent;
    public InputData() {
      InitializeComponent();
      SetDefaultCartesian();
      SetVisible();
      textBoxX.Focus();
    }

    /// <summary>
    /// With setRelative, the '@' is stripped before the boxes are filled and SetRelative adds it
    /// back only if txt had it. Without it, SetCartesian/SetPolar keep any '@' themselves.
    /// </summary>
    public void SetText(string txt, bool setRelative = true) {
      this.Text = txt;
      string[] coord = txt.Replace("@", "").Split('<');
      suspendEvents = true;
      if (coord.Length==1) {
        SetCartesian(setRelative ? txt.Replace("@", "") : txt, true, false);
        if(setRelative) { SetRelative(txt); }
        textBoxX.Select(1, 0);
        // Events are suspended here, so this only moves the radio selection and does not reset the
        // values.
        radioButtonCartesian.Checked = true;
      } else {
        SetPolar(setRelative ? txt.Replace("@", "") : txt, true, false);
        if(setRelative) { SetRelative(txt); }
        textBoxL.Select(1, 0);
      }
      SetVisible();
      suspendEvents = false;
    }

    /// <summary>
    /// A txt with '@' flips the marker: a Text starting with '@' loses it, any other Text gains it.
    /// Any other txt removes the marker. An empty Text is left unchanged.
    /// </summary>
    public void SetRelative(string txt) {
      if (Text.Length == 0) { return; }
      if (txt.Contains("@")) {
        if (Text[0] != '@') {
          Text = "@" + Text;
        } else { Text = Text.Replace("@", ""); }
      } else {
        if (Text[0] == '@') {
          Text = Text.Replace("@", "");
        }
      }
      SetVisible();
    }
    
    public void SetDefaultCartesian() {
      suspendEvents = true;
      this.Text = "0;0;0";
      SetCartesian(this.Text, false, true);
      textBoxX.Focus();
      suspendEvents = false;
    }

    private void SetCartesian(string txt, bool setFocus, bool reset) {
      bool rel = txt.Contains("@");
      if (reset & (txt.Split(';').Length < 3)) { txt = "0;0;0"; }
      string[] coord = txt.Replace("@", "").Split(';');
      if (coord.Length < 1) {
        coord = new string[] { "0", "0", "0" };
        if (setFocus) { textBoxX.Focus(); };
      } else if (coord.Length < 2) {
        coord = new string[] { coord[0], "0", "0" };
        if (setFocus) { textBoxX.Focus(); };
      } else if (coord.Length < 3) {
        coord = new string[] { coord[0], coord[1], "0" };
        if (setFocus) { textBoxY.Focus(); };
      } else if (coord.Length < 4) {
        if (setFocus) { textBoxX.Focus(); };
      }
      textBoxX.Text = coord[0];
      textBoxY.Text = coord[1];
      textBoxZ.Text = coord[2];
      if (setFocus) {
        this.Text = rel ? "@" : "";
        this.Text = this.Text + coord[0] + ";"
          + coord[1] + ";" + coord[2];
      }
    }

    public void SetDefaultPolar() {
      this.Text = "0<0";
      SetPolar(this.Text, true, true);
    }

    /// <summary>
    /// Same scheme as SetCartesian for two parts: "3" gives L=3, alpha=0, and with reset a
    /// Cartesian string becomes "0&lt;0".
    /// </summary>
    private void SetPolar(string txt, bool setFocus, bool reset) {
      bool rel = txt.Contains("@");
      if (reset & (txt.Split('<').Length < 2)) { txt = "0<0"; }
      string[] coord = txt.Replace("@", "").Split('<');
      if (coord.Length < 1) {
        coord = new string[] { "0", "0" };
        if (setFocus) { textBoxL.Focus(); };
      } else if (coord.Length < 2) {
        coord = new string[] { coord[0], "0" };
        if (setFocus) { textBoxL.Focus(); };
      } else if (coord.Length < 3) {
        if (setFocus) { textBoxL.Focus(); };
      }
      textBoxL.Text = coord[0];
      textBoxAlpha.Text = coord[1];
      if (setFocus) {
        this.Text = rel ? "@" : "";
        this.Text = this.Text + coord[0] + "<" + coord[1];
      }
    }

    /// <summary>
    /// The presence of '&lt;' alone decides the mode, and tab stops follow visibility so Tab skips
    /// hidden boxes.
    /// </summary>
    public void SetVisible() {
      SetUnits();
      labelAt.ForeColor = this.Text.Contains("@") ? Color.Red : Color.Gray;
      bool cartesian = !this.Text.Contains("<");
      panelX.Visible = cartesian;
      panelY.Visible = cartesian;
      panelZ.Visible = cartesian;
      panelL.Visible = !cartesian;
      panelAlpha.Visible = !cartesian;
      textBoxX.TabStop = cartesian;
      textBoxY.TabStop = cartesian;
      textBoxZ.TabStop = cartesian;
      textBoxL.TabStop = !cartesian;
      textBoxAlpha.TabStop = !cartesian;
    }

    /// <summary>
    /// Replaces the designer's "cm"/"deg" captions with the symbols of the default unit set.
    /// </summary>
    public void SetUnits() {
      string meterSymbol = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);
      string radSymbol = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Angle);
      labelXunit.Text = meterSymbol;
      labelYunit.Text = meterSymbol;
      labelZunit.Text = meterSymbol;
      labelLunit.Text = meterSymbol;
      labelAlphaunit.Text = radSymbol;
    }

    /// <summary>
    /// Typing 'c' or 'p' in a box of one mode switches to the other. The mismatched separator makes
    /// the reset yield zeros, e.g. "3&lt;45" plus 'c' becomes "0;0;0".
    /// </summary>
    private void textBox1_TextChanged(object sender, EventArgs e) {
      if (suspendEvents) { return; }
      TextBox txtbox = sender as TextBox;
      string tag = txtbox.Tag.ToString();
      string text = txtbox.Text.ToLower();
      if (text.Contains("@")) {
        // Toggles the marker, then refills the boxes from Text, which drops the typed '@'. No
        // return follows, so the refreshed box text is also written back below.
        SetRelative("@");
        suspendEvents = true;
        switch (tag) {
          case "X":
          case "Y":
          case "Z":
            SetCartesian(this.Text, false, true);
            break;
          case "L":
          case "A":
            SetPolar(this.Text, false, true);
            break;
          default:
            break;
        }
        SetVisible();
        suspendEvents = false;
      }
      if (text.Contains("c") | text.Contains("p")) {
        suspendEvents = true;
        switch (tag) {
          case "X":
          case "Y":
          case "Z":
            SetPolar(this.Text, true, true);
            break;
          case "L":
          case "A":
            SetCartesian(this.Text, true, true);
            break;
          default:
            break;
        }
        SetVisible();
        suspendEvents = false;
        return;
      }
      switch (tag) {
        case "X":
          SetValueCartesian(txtbox.Text, 0);
          break;
        case "Y":
          SetValueCartesian(txtbox.Text, 1);
          break;
        case "Z":
          SetValueCartesian(txtbox.Text, 2);
          break;
        case "L":
          SetValuePolar(txtbox.Text, 0);
          break;
        case "A":
          SetValuePolar(txtbox.Text, 1);
          break;
        default:
          break;
      }
    }

    private void SetValueCartesian(string txt, int i) {
      if (this.Text.Split(';').Length < 3) {
        SetDefaultCartesian();
      }
      if (txt == "") { txt = "0"; }
      txt = txt.Replace("@", "");
      txt = txt.Replace(',', '.');
      if (!Double.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) {
        MessageBox.Show("The value is not a number. Please try again...",
          Software.NameHiStrA, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        // Refills the boxes from the unchanged Text, which reverts the rejected box to its last
        // accepted value.
        suspendEvents = true;
        SetCartesian(this.Text, false, false);
        suspendEvents = false;
        return;
      }
      string[] coor = this.Text.Replace("@", "").Split(';');
      if (coor.Length != 3) {
        SetDefaultCartesian();
      }
      coor = this.Text.Replace("@", "").Split(';');
      coor[i] = txt;
      this.Text = this.Text.Contains("@") ? "@" : "";
      this.Text = this.Text + coor[0] + ";" + coor[1] + ";" + coor[2];
      SetVisible();
    }

    private void SetValuePolar(string txt, int i) {
      if (this.Text.Split('<').Length < 2) {
        SetDefaultPolar();
      }
      if (txt == "") { txt = "0"; }
      txt = txt.Replace(',', '.');
      if (!Double.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) {
        MessageBox.Show("The value is not a number. Please try again...",
          Software.NameHiStrA, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        suspendEvents = true;
        SetPolar(this.Text, false, false);
        suspendEvents = false;
        return;
      }
      string[] coor = this.Text.Replace("@", "").Split('<');
      if (coor.Length != 2) {
        SetDefaultPolar();
      }
      coor = this.Text.Replace("@", "").Split('<');
      coor[i] = txt;
      this.Text = this.Text.Contains("@") ? "@" : "";
      this.Text = this.Text + coor[0] + "<" + coor[1];
    }

    private void TextBox1_KeyDown(object sender, KeyEventArgs e) {
      // Raises the control's own KeyDown, so subscribers of InputData see keys pressed in the
      // inner boxes.
      this.OnKeyDown(e);
    }

    private void TextBox1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
      // For P and C only the radio selection changes. The mode switch comes from TextChanged when
      // the letter reaches the box.
      if (e.KeyCode == Keys.P) {
        suspendEvents = true;
        radioButtonPolar.Checked = true;
        suspendEvents = false;
        return;
      }
      if (e.KeyCode == Keys.C) {
        suspendEvents = true;
        radioButtonCartesian.Checked = true;
        suspendEvents = false;
        return;
      }
      // Every other key reaches subscribers with the inner text box as sender.
      this.PreviewKeyDownEvent?.Invoke(sender, e);
    }

    private void labelAt_Click(object sender, EventArgs e) {
      SetRelative("@");
    }

    private void textBox_Leave(object sender, EventArgs e) {
      // An emptied box has already written "0" into Text through TextChanged, so this refill shows
      // 0 and keeps any '@'.
      if (((TextBox)sender).Text.Length < 1) {
        SetText(this.Text, false);
      }
    }

    /// <summary>
    /// A user's click discards the current values and starts from "0;0;0" with the caret at the end
    /// of X.
    /// </summary>
    private void rbtCartesian_CheckedChanged(object sender, EventArgs e) {
      if (suspendEvents) { return; }
      SetDefaultCartesian();
      textBoxX.Select(textBoxX.Text.Length, 0);
      SetVisible();
      textBoxX.Focus();
    }

    /// <summary>
    /// Same as the Cartesian handler, starting from "0&lt;0" in the L box.
    /// </summary>
    private void rbtPolar_CheckedChanged(object sender, EventArgs e) {
      if (suspendEvents) { return; }
      SetDefaultPolar();
      textBoxL.Select(textBoxL.Text.Length, 0);
      SetVisible();
      textBoxL.Focus();
    }
  }
}
