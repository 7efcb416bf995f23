using System;
using System.Windows.Forms;

namespace GVM.Views
{
    public partial class InputBox : Form
    {
        public InputBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects the previous text first so typing replaces the last answer instead of appending
        /// to it.
        /// </summary>
        public DialogResult SelectAndShow()
        {
            textBox.SelectAll();
            return this.ShowDialog();
        }

        public string BoxText
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public string LabelText
        {
            set { label.Text = value; }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Setting the result rather than closing ends ShowDialog but keeps the form alive, so
            // the same instance is shown again for later reads; Mono leaves the owner disabled
            // after a plain Hide.
            this.DialogResult = DialogResult.OK;
        }
    }
}
