/*
 * Shows warning and error counts for the virtual machine's state in a toolbar above an incidence
 * table, and disables the whole control while the machine runs. SetModel subscribes to VMReady and
 * VMRunning, fills the counts once, and passes the same machine and code view on to the table.
 * Each later VMReady re-enables the control and recounts.
 */
using System;
using System.Windows.Forms;

using GVM.StateModule;
using GVM.Compiler;
using GVM.Actions;
using GVM.Views;
using GVM.Instructions;
using GVM.Properties;

namespace GVM.DebugWindow.Views
{
    public partial class IncidencesView : UserControl
    {
        public IncidencesView()
        {
            InitializeComponent();
        }

        public void SetModel(VirtualMachine vm, CodeView codeView)
        {

            vm.VMReady += vm_VMReady;
            vm.VMRunning += vm_VMRunning;
            UpdateButtons(vm);

            table.SetModel(vm, codeView);
        }

        /// <summary>
        /// VMRunning can arrive off the UI thread; in that case the change is posted to the UI
        /// thread with BeginInvoke.
        /// </summary>
        private void vm_VMRunning(VirtualMachine vm)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    this.Enabled = false;
                });
            }
            else
                this.Enabled = false;
        }

        private void vm_VMReady(VirtualMachine vm)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    vm_VMReady(vm);
                });

                return;
            }

            Enabled = true;
            UpdateButtons(vm);
        }

        private void UpdateButtons(VirtualMachine vm)
        {
            // At most one error is counted, taken from the state's exception, and every other
            // incidence counts as a warning: 3 incidences plus an exception give 1 error and 2
            // warnings.
            int numErrors = (vm.State.Exception == null) ? 0 : 1;
            int numWarnings = vm.State.Incidences.Count - numErrors;

            warningsButton.Text = (numWarnings == 1) ? "1 Warning" : numWarnings + " Warnings";
            errorsButton.Text = (numErrors == 0) ? "0 Errores" : "1 Error";
        }
    }
}
