/*
 * Builds a dialog for one assembled file: a MessagesView filling the window lists the assembler's
 * errors, then its warnings, and a bottom-docked button closes the dialog. Launcher creates it
 * only when the assembler reported some message, and shows it modally.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GVM.Compiler;
using GVM.Views;

namespace GVM.UI {
    /// <summary>
    /// A small window with the errors and warnings of the assembly of a file, sorted by line.
    /// </summary>
    public class MessagesWindow : Form {

        public readonly MessagesView View = new MessagesView();

        public MessagesWindow(string fileName, Assembler assembler) {
            Text = "Mensajes del ensamblador - " + Path.GetFileName(fileName);
            ClientSize = new Size(640, 240);
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            // Errors go in before warnings; any ordering by line is left to MessagesView.
            foreach (AnalysisMessage message in assembler.Errors)
                View.AppendError(message);
            foreach (AnalysisMessage message in assembler.Warnings)
                View.AppendWarning(message);
            View.Dock = DockStyle.Fill;

            Button close = new Button();
            close.Text = "Aceptar";
            close.DialogResult = DialogResult.OK;
            close.Dock = DockStyle.Bottom;

            Controls.Add(View);
            Controls.Add(close);
            // The one button is both accept and cancel, so Enter and Escape both close the dialog
            // with DialogResult.OK.
            AcceptButton = CancelButton = close;
        }
    }
}
