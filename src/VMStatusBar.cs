/*
 * Shows a virtual machine's status in a status strip: run state, the IP/SP/BP registers, memory
 * size, stack usage as text and as a bar, and the executed-instruction count. SetModel stores the
 * machine, subscribes to its ready, running and progress events, and draws the paused view at
 * once. Each handler moves its work onto the control's thread with BeginInvoke when called from
 * another thread. Ready redraws everything, running blanks the register and stack text, and
 * progress refreshes only the counter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GVM.StateModule;
using GVM.UI;

namespace GVM.DebugWindow {
    /// <summary>
    /// Barra de estado para mostrar información sobre el estado de la máquina virtual.
    /// </summary>
    public class VMStatusBar : StatusStrip {

        /// <summary>
        /// Referencia a la máquina virtual.
        /// </summary>
        private VirtualMachine vm;

        private System.ComponentModel.IContainer components;
        private ToolStripStatusLabel state;
        private ToolStripStatusLabel registers;
        private ToolStripStatusLabel memSize;
        private ToolStripProgressBar stackBar;
        private ToolStripStatusLabel stackSize;
        private ToolStripStatusLabel executed;

        /// <summary>
        /// Constructor de la barra de estado.
        /// </summary>
        public VMStatusBar() {

            InitializeComponent();
        }

        /// <summary>
        /// Asocia la barra de estado con la máquina virtual que se pasa como parámetro.
        /// </summary>
        /// <param name="vm">Máquina virtual asociada.</param>
        public void SetModel(VirtualMachine vm) {

            // The machine must be stored before UpdateOnPause runs, because that method and
            // UpdateOnProgress read it without a null check.
            this.vm = vm;
            vm.VMReady += new VMEventHandler(vm_VMReady);
            vm.VMRunning += new VMEventHandler(vm_VMRunning);
            vm.VMProgress += new VMEventHandler(vm_VMProgress);

            UpdateOnPause();
        }

        /// <summary>
        /// While running, the register and stack labels show question marks; memory size and the
        /// stack bar keep their last values.
        /// </summary>
        void vm_VMRunning(VirtualMachine vm) {
            MethodInvoker update = delegate {

                // Actualizar información visual
                SuspendLayout();

                state.Text = "Ejecutando...";
                state.Image = GVM.Properties.Resources.Run;
                registers.Text = "IP = ????   SP = ????   BP = ????";
                stackSize.Text = "Pila ??? bytes";

                ResumeLayout();
            };
            // BeginInvoke queues the update and returns, so the thread raising the event does not
            // wait for the redraw.
            if (InvokeRequired)
                BeginInvoke(update);
            else
                update();
        }

        /// <summary>
        /// Progress touches only the executed counter, so this handler does less work than a full
        /// pause refresh.
        /// </summary>
        void vm_VMProgress(VirtualMachine vm) {
            if (InvokeRequired) {
                BeginInvoke((MethodInvoker)delegate {

                    // Actualizar información visual
                    UpdateOnProgress();
                });
            }
            else {
                // Actualizar información visual
                UpdateOnProgress();
            }
        }

        /// <summary>
        /// Once the machine is ready, every label is rebuilt from its current state.
        /// </summary>
        void vm_VMReady(VirtualMachine vm) {
            if (InvokeRequired) {
                BeginInvoke((MethodInvoker)delegate {

                    // Actualizar información visual
                    UpdateOnPause();
                });
            }
            else {
                // Actualizar información visual
                UpdateOnPause();
            }
        }

        /// <summary>
        /// Actualiza la información mostrada por la barra de estado
        /// cuando se ejecutan una o más instrucciones.
        /// </summary>
        public void UpdateOnProgress() {

            SuspendLayout();

            executed.Text = vm.Executed + " instrucciones ejecutadas";

            ResumeLayout();
        }

        /// <summary>
        /// Actualiza la información mostrada por la barra de estado
        /// cuando la máquina virtual se encuentra en estado de pausa.
        /// </summary>
        public void UpdateOnPause() {

            SuspendLayout();

            // Error is checked before Finished, so a run that is both finished and in error shows
            // the error state.
            if (vm.Error) {
                state.Text = "Finalizado con error";
                state.Image = GVM.Properties.Resources.FinishWithError;
            }
            else
                if (vm.Finished) {
                    state.Text = "Finalizado Ok";
                    state.Image = GVM.Properties.Resources.FinishOk;
                }
                else {
                    state.Text = "En Pausa";
                    state.Image = GVM.Properties.Resources.Pause;
                }

            // Each register goes through Format.LeadingZeros with a width of 4.
            registers.Text =
                "IP = " + Format.LeadingZeros(vm.State.IP, 4) +
                "   SP = " + Format.LeadingZeros(vm.State.SP, 4) +
                "   BP = " + Format.LeadingZeros(vm.State.BP, 4);

            memSize.Text =
                "Memoria " + vm.State.MemorySize + " bytes";

            stackSize.Text =
                "Pila " + vm.State.StackSize + " bytes";

            // Stack use as a percentage of memory: with StackSize 256 and MemorySize 1024, 256 *
            // 100.0 / 1024 gives 25. The cast to int truncates any fraction.
            stackBar.Value =
                (int)(vm.State.StackSize * 100.0f / vm.State.MemorySize);

            executed.Text = vm.Executed + " instrucciones ejecutadas";

            ResumeLayout();
        }

        #region Codigo generado

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The six items are added in this order, which sets their left-to-right placement. Their
        /// texts are only initial values until SetModel calls UpdateOnPause.
        /// </summary>
        private void InitializeComponent() {
            this.state = new System.Windows.Forms.ToolStripStatusLabel();
            this.registers = new System.Windows.Forms.ToolStripStatusLabel();
            this.memSize = new System.Windows.Forms.ToolStripStatusLabel();
            this.stackBar = new System.Windows.Forms.ToolStripProgressBar();
            this.stackSize = new System.Windows.Forms.ToolStripStatusLabel();
            this.executed = new System.Windows.Forms.ToolStripStatusLabel();

            this.SuspendLayout();

            // 
            // state
            // 
            this.state.Image = GVM.Properties.Resources.Pause;
            this.state.ImageScaling = ToolStripItemImageScaling.None;
            this.state.Margin = new System.Windows.Forms.Padding(8, 3, 32, 2);
            this.state.Name = "state";
            this.state.Size = new System.Drawing.Size(58, 17);
            this.state.Text = "En Pausa";

            // 
            // registers
            // 
            this.registers.Image = GVM.Properties.Resources.Registers;
            this.registers.ImageScaling = ToolStripItemImageScaling.None;
            this.registers.Margin = new System.Windows.Forms.Padding(0, 3, 32, 2);
            this.registers.Name = "registers";
            this.registers.Size = new System.Drawing.Size(169, 13);
            this.registers.Text = "IP = 0   SP = 1025   BP = 1025";

            // 
            // memSize
            // 
            this.memSize.Margin = new System.Windows.Forms.Padding(0, 3, 4, 2);
            this.memSize.Name = "memSize";
            this.memSize.Size = new System.Drawing.Size(108, 13);
            this.memSize.Text = "Memoria: 1024 bytes";

            // 
            // stackBar
            // 
            this.stackBar.Name = "stackBar";
            this.stackBar.Size = new System.Drawing.Size(100, 15);
            this.stackBar.Style = ProgressBarStyle.Continuous;

            // 
            // stackSize
            // 
            this.stackSize.Margin = new System.Windows.Forms.Padding(0, 3, 32, 2);
            this.stackSize.Name = "stackSize";
            this.stackSize.Size = new System.Drawing.Size(84, 13);
            this.stackSize.Text = "Pila: 1023 bytes";

            // 
            // executed
            // 
            this.executed.Name = "executed";
            this.executed.Size = new System.Drawing.Size(127, 13);
            this.executed.Text = "Instrucciones ejecutadas";

            // 
            // VMStatusBar
            // 
            this.Items.AddRange(new ToolStripItem[] { 
                this.state,
                this.registers,
                this.memSize,
                this.stackBar,
                this.stackSize,
                this.executed});
            this.Name = "state";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
