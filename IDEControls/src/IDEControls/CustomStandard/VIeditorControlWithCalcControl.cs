/*
 * A number editor that catches the keypad +, -, * and / keys and opens a calculator window instead
 * of typing them. The window starts from the editor's current value and the chosen operation. It
 * is placed at the editor's top-left screen corner, and when it closes its result is written back
 * into Value. Only the newest window is kept in a field, and a close clears that field only if it
 * still points at the closing window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace IDEcontrols.CustomStandard
{
    /// <summary>
    /// editor control with calculation window
    /// </summary>
    class VIeditorControlWithCalcControl : VIBlend.WPF.Controls.NumberEditor
    {

        /// <summary>
        /// Filled once by the static constructor. Keys that are not in this map go to the base
        /// editor unchanged.
        /// </summary>
        private static Dictionary<Key, MathOperation> _keyToOp;

        private CalcWindow _calc = null; //must be open only when necessary, otherwise values are not taken

        static VIeditorControlWithCalcControl()
        {
            _keyToOp = new Dictionary<Key, MathOperation>();
            _keyToOp[Key.Add] = MathOperation.Add;
            _keyToOp[Key.Subtract] = MathOperation.Subtract;
            _keyToOp[Key.Multiply] = MathOperation.Multiply;
            _keyToOp[Key.Divide] = MathOperation.Divide;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            MathOperation ope = MathOperation.None;
            if (_keyToOp.TryGetValue(e.Key, out ope))
            {
                // Marking the key handled stops the operator character from reaching the editor
                // text.
                e.Handled = true;
                HandleOperation(ope);
            }
            else
            {
                e.Handled = false;
                base.OnKeyDown(e);
            }
        }


        private void HandleOperation(MathOperation mathOperation)
        {
            if (mathOperation == MathOperation.None) return;
            _calc = new CalcWindow(this.Value, mathOperation);
            _calc.Closed += new EventHandler(calc_Closed);
            // PointToScreen returns device pixels, so they are divided by the DPI scale to get the
            // units Left and Top expect. For example, at 144 dpi a pixel X of 300 becomes
            // 300*96/144 = 200.
            Point p = PointToScreen(new Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(this);
            double dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
            double dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            _calc.Left = p.X * 96 / dpiX;
            _calc.Top = p.Y * 96 / dpiY;

            _calc.Show();
        }

        private void calc_Closed(object sender, EventArgs e)
        {
            CalcWindow calc = sender as CalcWindow;
            if (calc != null)
            {
                this.Value = calc.CurrentValue;
                // Removing the handler drops this editor's link from the closed window.
                calc.Closed -= new EventHandler(calc_Closed);
                // A later operator key may already have opened a newer window, and that reference
                // must not be cleared.
                if (_calc == calc) _calc = null;
            }
        }
    }
}
