/*
 * Builds a fixed, non-resizable dialog centred on its parent, with a bold centred title label and
 * one button that closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GVM.About {
    /// <summary>
    /// The window of Ayuda > About...: the program's name and a button that closes it.
    /// </summary>
    public class About : Form {

        public About() {
            Text = "Acerca de";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 110);

            Label name = new Label();
            name.Text = "Depurador de Lenguaje de Pila";
            name.Font = new Font(Font.FontFamily, 11F, FontStyle.Bold);
            name.TextAlign = ContentAlignment.MiddleCenter;
            name.Bounds = new Rectangle(10, 15, 300, 40);

            Button close = new Button();
            close.Text = "Aceptar";
            close.DialogResult = DialogResult.OK;
            close.Bounds = new Rectangle(122, 70, 76, 26);

            Controls.Add(name);
            Controls.Add(close);
            // The button is both Accept and Cancel button, so Enter and Escape both close the
            // dialog, and ShowDialog returns OK in either case.
            AcceptButton = CancelButton = close;
        }
    }
}
