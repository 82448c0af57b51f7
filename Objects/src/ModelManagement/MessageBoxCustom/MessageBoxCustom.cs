/*
 * Shows a message with Yes, No, Yes to all and No to all buttons; each button handler stores its
 * choice in ret and closes the form, so the caller reads ret once the form has closed.
 */
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System;
using System.Windows.Forms;

namespace ModelManagement.MessageBoxCustom
{
    public partial class MessageBoxCustom : Form
    {
        /// <summary>
        /// Starts as No, so closing the form without pressing any button reports No.
        /// </summary>
        public MessageBoxCustomActionEnum ret = MessageBoxCustomActionEnum.No;

        public MessageBoxCustom(string message)
        {
            // Must run first, because richTextBox1 is null until the designer code creates it.
            InitializeComponent();
            this.Text = Software.NameHiStrA;
            richTextBox1.Text = message;
        }

        private void buttonYesToAll_Click(object sender, EventArgs e)
        {
            ret = MessageBoxCustomActionEnum.YesToAll;
            Close();
        }

        private void buttonNoToAll_Click(object sender, EventArgs e)
        {
            ret = MessageBoxCustomActionEnum.NoToAll;
            Close();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            ret = MessageBoxCustomActionEnum.Yes;
            Close();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            ret = MessageBoxCustomActionEnum.No;
            Close();
        }
    }
}
