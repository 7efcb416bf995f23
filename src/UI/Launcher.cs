using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GVM.Compiler;
using GVM.DebugWindow;
using GVM.Instructions;
using GVM.StateModule;
using GVM.Views;

namespace GVM.UI {
    /// <summary>
    /// The start of the program: builds the debugger window and loads programs into it.
    /// </summary>
    public static class Launcher {

        private static DebugForm form;
        private static string currentFile;

        [STAThread]
        public static void Main(string[] args) {
            // The program speaks Spanish: reals are shown with a decimal comma, on any thread.
            CultureInfo spanish = new CultureInfo("es-ES");
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = spanish;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = spanish;
            Application.EnableVisualStyles();

            form = new DebugForm(Open, Reopen);
            bool loaded = args.Length > 0 && LoadAndShow(args[0]);
            while (!loaded) {
                string fileName = AskFile();
                if (fileName == null)
                    return;
                loaded = LoadAndShow(fileName);
            }
            Application.Run(form);
        }

        /// <summary>
        /// Assembles the file and, when it has no errors, puts a new machine for it into the form;
        /// otherwise the form keeps what it had. messages holds the assembler's messages, or null
        /// when there are none; the caller shows it. Returns the new machine, or null.
        /// </summary>
        public static VirtualMachine Load(DebugForm form, string fileName, out MessagesWindow messages) {
            string text = File.ReadAllText(fileName, Encoding.Default);
            Assembler assembler = new Assembler();
            Program program = assembler.Assemble(fileName, text);

            messages = null;
            if (assembler.Errors.Count + assembler.Warnings.Count > 0)
                messages = new MessagesWindow(fileName, assembler);
            if (program == null)
                return null;

            VirtualMachine vm = new VirtualMachine(program, new ViewESManager(form.esView));
            form.SetModel(vm, text);
            return vm;
        }

        /// <summary>
        /// Load, with the messages shown in a modal window and reading failures in a message box.
        /// </summary>
        private static bool LoadAndShow(string fileName) {
            fileName = Path.GetFullPath(fileName);
            MessagesWindow messages;
            bool loaded;
            try {
                loaded = Load(form, fileName, out messages) != null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                MessageBox.Show("No se ha podido leer el fichero '" + fileName + "':\r\n" + e.Message,
                    "Error al abrir el fichero", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (messages != null) {
                using (messages)
                    messages.ShowDialog(form.Visible ? form : null);
            }
            if (loaded)
                currentFile = fileName;
            return loaded;
        }

        private static string AskFile() {
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                dialog.Title = "Abrir programa";
                dialog.Filter = "Programas (*.pila)|*.pila|Todos los ficheros (*.*)|*.*";
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private static void Open() {
            string fileName = AskFile();
            if (fileName != null)
                LoadAndShow(fileName);
        }

        private static void Reopen() {
            if (currentFile != null)
                LoadAndShow(currentFile);
        }
    }
}
