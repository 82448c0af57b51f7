using System;
using System.Collections.Generic;
using VIBlend.WPF.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Number editor that opens a calculator window when one of the keypad operator keys is
    /// pressed, then writes the calculator's result back into Value once the window closes.
    /// </summary>
    internal class VIeditorControlWithCalcControl : NumberEditor
    {
        private static Dictionary<Key, MathOperation> _keyToOp;

        private CalcWindow _calc;

        /// <summary>
        /// Crea la mappa fra le operazioni possibili ed il tasto corrispondente
        /// </summary>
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
            // Verifico in quale tasto specifico sono stato premuto
            MathOperation mathOperation = MathOperation.None;
            // Only the four keypad operator keys are mapped, so every other key, the main-keyboard
            // plus and minus among them, goes to the base editor.
            if (_keyToOp.TryGetValue(e.Key, out mathOperation))
            {
                // Marking the key handled stops the operator character from also being typed into
                // the editor.
                e.Handled = true;

                // Gestisco l'evento in base al tipo di tasto di operazione è stato premuto
                HandleOperation(mathOperation);
            }
            else
            {
                e.Handled = false;
                // invoco la gestione base dell'evento
                base.OnKeyDown(e);
            }
        }

        private void HandleOperation(MathOperation mathOperation)
        {
            if (mathOperation != MathOperation.None)
            {
                // The calculator starts from the current Value; one window is opened per operator
                // key press.
                _calc = new CalcWindow(Value, mathOperation);
                _calc.Closed += calc_Closed;
                // Sfrutto i parametri di scalatura dell'applicazione per posizionare il calcolatore
                // Allineo la calcolatrice al bordo sinistro del controllo
                var pnt = PointToScreen(new Point(0, 0));
                // Ricavo i fattori di scalatura
                var source = PresentationSource.FromVisual(this);
                // TransformToDevice gives device pixels per WPF unit, so 96 times it is the
                // monitor DPI; at 150% scaling M11 is 1.5 and dpiX is 144.
                double dpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
                double dpiY = 96 * source.CompositionTarget.TransformToDevice.M22;
                // Applico la scalatura ai valori di allineamento
                _calc.Left = pnt.X * 96 / dpiX;
                // PointToScreen returns device pixels while Window.Left and Top take WPF units, so
                // the point is scaled back; at 144 DPI a screen X of 300 becomes Left 200.
                _calc.Top = pnt.Y * 96 / dpiY;
                _calc.Show();
            }
        }

        private void calc_Closed(object sender, EventArgs e)
        {
            var calc = sender as CalcWindow;
            if (calc != null)
            {
                // The result is copied before the handler is detached and the field cleared, so
                // the window can be collected and a later close cannot write Value again.
                Value = calc.CurrentValue;
                calc.Closed -= calc_Closed;
                if (_calc == calc)
                    _calc = null;
            }
        }
    }
}
