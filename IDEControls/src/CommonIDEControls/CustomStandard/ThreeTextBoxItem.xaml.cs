/*
 * Reads three text boxes as the X, Y and Z of a nullable XNA vector. GetValues checks the boxes in
 * order and returns null at the first one that is not all digits, so an empty box, a sign, a
 * decimal point or spaces all give null. Only when all three boxes pass does it return the filled
 * vector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;


namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for ThreeTextBoxItem.xaml
    /// </summary>
    public partial class ThreeTextBoxItem : UserControl
    {
        public ThreeTextBoxItem()
        {
            InitializeComponent();
        }
        public Microsoft.Xna.Framework.Vector3? GetValues()
        {
            Microsoft.Xna.Framework.Vector3 Vect;
            Vect = new Microsoft.Xna.Framework.Vector3();
            // The pattern accepts only unsigned whole numbers: "12" passes, while "-3" and "1.5"
            // fail.
            Regex re = new Regex(@"^[0-9]+$");
            if (re.Match(textBox1.Text).Success)
            {
                Vect.X = Convert.ToSingle(textBox1.Text);
            }
            else
            {
                return null;
            }
            if (re.Match(textBox2.Text).Success)
            {
                Vect.Y = Convert.ToSingle(textBox2.Text);
            }
            else
            {
                return null;
            }
            if (re.Match(textBox3.Text).Success)
            {
                Vect.Z = Convert.ToSingle(textBox3.Text);
            }
            else
            {
                return null;
            }
            return Vect;

        }
    }
}
