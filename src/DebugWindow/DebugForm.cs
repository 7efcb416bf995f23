/*
 * Hosts the debugger window. SetModel binds a VirtualMachine and its program source to the code,
 * static-memory, stack, incidences and I/O views and to the status bar. It then tags each toolbar
 * button and its matching menu option with one shared UserAction. Clicks on those items are passed
 * to AbstractAction.Command_Click. The form follows the machine's VMRunning and VMReady events:
 * while the machine runs, only pause stays enabled; once it is ready, each action item is enabled
 * according to its CanExec. Opening and reloading a program are left to the two callbacks supplied
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GVM.Actions;
using GVM.StateModule;
using GVM.Views;
using GVM.DebugWindow.Views;
using GVM.About;
namespace GVM.DebugWindow {
    /// <summary>
    /// The main window of the debugger.
    /// </summary>
    public class DebugForm : Form {
        /// <summary>
        /// Set by SetModel and null before that, which is why exitOption_Click checks it before
        /// pausing.
        /// </summary>
        private VirtualMachine vm;
        /// <summary>
        /// Called by both the open button and the open menu option; the form itself never opens
        /// files.
        /// </summary>
        private MethodInvoker openRequest;
        /// <summary>
        /// Called by both the reload button and the reload menu option.
        /// </summary>
        private MethodInvoker reopenRequest;
        #region Windows.Form Members
        /// <summary>
        /// Create a new object of this class.
        /// </summary>
        public DebugForm(MethodInvoker openRequest, MethodInvoker reopenRequest) {
            this.openRequest = openRequest;
            this.reopenRequest = reopenRequest;
            // Builds every control; the views stay unbound and no item carries an action until
            // SetModel runs.
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Components are released only on the disposing path, not during finalization.
            if (disposing) {
                if (components != null) components.Dispose();
            }
            base.Dispose (disposing);
        }
        #endregion

        #region as IView Members
        public void SetModel(VirtualMachine vm, string source) {
            this.vm = vm;
            // The handlers for these events may be called off the UI thread and marshal themselves
            // back, so the machine can raise them from any thread.
            vm.VMReady += new VMEventHandler(vm_VMReady);
            vm.VMRunning += new VMEventHandler(vm_VMRunning);
            // The code view reads the program text through a StringReader and is bound before the
            // views that are handed a reference to it.
            codeView.SetModel(vm, new StringReader(source));
            staticView.SetModel(vm, codeView);
            stackView.SetModel(vm, codeView);
            incidencesView.SetModel(vm, codeView);
            statusBar.SetModel(vm);
            esView.SetModel(vm);
            // Tags must exist before UpdateButtons runs, because it only changes items whose Tag
            // is a UserAction.
            AssignCommands();
            Text = vm.Program.FileName + " - Depurador de Lenguaje de Pila";
            UpdateButtons();
        }
        private void AssignCommands() {
            // A button and its menu option share one action instance, so a click on either reaches
            // the same object and UpdateButtons gives both the same Enabled state.
            runButton.Tag = runOption.Tag = new RunAction(vm);
            stepButton.Tag = stepOption.Tag = new StepAction(vm);
            rewindButton.Tag = rewindOption.Tag = new RewindAction(vm);
            rewindAllButton.Tag = rewindAllOption.Tag = new RewindAllAction(vm);
            // Run-to and rewind-to are wrapped with the code view so that they act on the
            // instruction currently selected there.
            runToButton.Tag = runToOption.Tag = 
                new ActionOnSelectedInstruction(vm, codeView, new RunToInstruction(vm));
            rewindToButton.Tag = rewindToOption.Tag = 
                new ActionOnSelectedInstruction(vm, codeView, new RewindToInstruction(vm));
            exitProcButton.Tag = exitProcOption.Tag = new ExecuteProcedure(vm);
            toCallButton.Tag = toCallOption.Tag = new RewindToCall(vm);
            selectIPButton.Tag = selectIPOption.Tag = new SelectIP(vm, codeView);
            resetButton.Tag = resetOption.Tag = new ResetAction(vm);
            pauseButton.Tag = pauseOption.Tag = new PauseAction(vm);
            // Items without a UserAction tag, such as separators, open and reload, are left alone;
            // menu options also receive the action's image here, at its native size.
            ApplyToCommands(delegate (ToolStripItem item) {
                UserAction command = item.Tag as UserAction;
                if (command != null) {
                    item.ImageScaling = ToolStripItemImageScaling.None;
                    item.Image = command.Image;
                }
            });
        }
        private void vm_VMRunning(VirtualMachine vm) {
            // If called off the UI thread, the handler re-posts itself with BeginInvoke and
            // returns, so the body only runs on the UI thread and the thread raising the event is
            // not blocked.
            if (InvokeRequired) {
                BeginInvoke((MethodInvoker) delegate {
                    vm_VMRunning(vm);
                });
                return;
            }
            // This disables every action item, including pause, which is switched back on below.
            ApplyToCommands(delegate(ToolStripItem item) {
                if (item.Tag is UserAction) {
                    item.Enabled = false;
                }
            });
            // Opening or reloading a program is blocked while the machine runs.
            openButton.Enabled = reopenButton.Enabled = reopenOption.Enabled = openOption.Enabled = false;
            pauseButton.Enabled = pauseOption.Enabled = true;
        }
        private void vm_VMReady(VirtualMachine vm) {
            if (InvokeRequired) {
                BeginInvoke((MethodInvoker) delegate {
                    vm_VMReady(vm);
                });
                return;
            }
            // Once the run stops, every action item is enabled according to its CanExec, and open
            // and reload are unlocked.
            UpdateButtons();
        }
        private void UpdateButtons() {
            ApplyToCommands(delegate (ToolStripItem item) {
                UserAction command = item.Tag as UserAction;
                if (command != null) {
                    // CanExec is read only at this moment; items are not refreshed again until the
                    // next VMReady or SetModel.
                    item.Enabled = command.CanExec;
                }
            });
            // Reverses the lock set in vm_VMRunning.
            reopenButton.Enabled = reopenOption.Enabled = openOption.Enabled = openButton.Enabled = true;
        }
        private delegate void ProcessItem(ToolStripItem item);
        /// <summary>
        /// Walks three strips in turn: the main toolbar, the menu bar and the code toolbar; the
        /// status bar is not visited.
        /// </summary>
        private void ApplyToCommands(ProcessItem proc) {
            ApplyToCommands(mainToolBar.Items, proc);
            ApplyToCommands(menu.Items, proc);
            ApplyToCommands(codeToolBar.Items, proc);
        }
        /// <summary>
        /// Each item is passed to proc, including parent menus, and the method recurses into
        /// ToolStripMenuItem drop-downs. A ToolStripSplitButton is not a ToolStripMenuItem, so the
        /// entries under toolStripSplitButton1 are never visited.
        /// </summary>
        private void ApplyToCommands(ToolStripItemCollection items, ProcessItem proc) {
            foreach (ToolStripItem item in items) {
                proc(item);
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null) {
                    ApplyToCommands(menuItem.DropDownItems, proc);
                }
            }
        }
        private void Command_Click(object sender, EventArgs e) {
            // One shared handler for every action button and action menu option.
            AbstractAction.Command_Click(sender, e);
        }
        private void exitOption_Click(object sender, EventArgs e) {
            // A running machine is paused before the application exits. This method also handles
            // FormClosed, where sender and e come from the close event.
            if (vm != null && vm.Running) {
                vm.Pause();
            }
            Application.Exit();
        }
        private void TextAndImagesOption_Click(object sender, EventArgs e) {
            SetToolBarStyle(ToolStripItemDisplayStyle.ImageAndText);
            // The two display options behave as a radio pair: each handler checks its own option
            // and unchecks the other.
            TextAndImagesOption.Checked = true;
            ImagesOption.Checked = false;
        }
        private void ImagesOption_Click(object sender, EventArgs e) {
            SetToolBarStyle(ToolStripItemDisplayStyle.Image);
            ImagesOption.Checked = true;
            TextAndImagesOption.Checked = false;
        }
        private void SetToolBarStyle(ToolStripItemDisplayStyle style) {
            // Only mainToolBar items are restyled, and not recursively; the code toolbar and the
            // menus keep their current style.
            foreach (ToolStripItem item in mainToolBar.Items) {
                item.DisplayStyle = style;
            }
        }
        private void reopenButton_Click(object sender, EventArgs e) {
            reopenRequest();
        }
        private void openMenuItem_Click(object sender, EventArgs e) {
            openRequest();
        }
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
            // The dialog is modal, and using disposes it once ShowDialog returns.
            using (About.About about = new About.About())
                about.ShowDialog();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GVM.DebugWindow.DebugForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.titledControl3 = new GVM.DebugWindow.TitledControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.codeView = new GVM.Views.CodeView();
            this.codeToolBar = new System.Windows.Forms.ToolStrip();
            this.runButton = new System.Windows.Forms.ToolStripButton();
            this.pauseButton = new System.Windows.Forms.ToolStripButton();
            this.rewindAllButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.rewindButton = new System.Windows.Forms.ToolStripButton();
            this.stepButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.rewindToButton = new System.Windows.Forms.ToolStripButton();
            this.runToButton = new System.Windows.Forms.ToolStripButton();
            this.selectIPButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.toCallButton = new System.Windows.Forms.ToolStripButton();
            this.exitProcButton = new System.Windows.Forms.ToolStripButton();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.titledControl4 = new GVM.DebugWindow.TitledControl();
            this.staticView = new GVM.Views.StaticView();
            this.titledControl5 = new GVM.DebugWindow.TitledControl();
            this.stackView = new GVM.Views.StackView();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.titledControl1 = new GVM.DebugWindow.TitledControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.esView = new GVM.Views.ESView();
            this.titledControl2 = new GVM.DebugWindow.TitledControl();
            this.incidencesView = new GVM.DebugWindow.Views.IncidencesView();
            this.menu = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openOption = new System.Windows.Forms.ToolStripMenuItem();
            this.reopenOption = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitOption = new System.Windows.Forms.ToolStripMenuItem();
            this.runMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.runOption = new System.Windows.Forms.ToolStripMenuItem();
            this.pauseOption = new System.Windows.Forms.ToolStripMenuItem();
            this.rewindAllOption = new System.Windows.Forms.ToolStripMenuItem();
            this.resetOption = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.stepOption = new System.Windows.Forms.ToolStripMenuItem();
            this.rewindOption = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.runToOption = new System.Windows.Forms.ToolStripMenuItem();
            this.rewindToOption = new System.Windows.Forms.ToolStripMenuItem();
            this.selectIPOption = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.exitProcOption = new System.Windows.Forms.ToolStripMenuItem();
            this.toCallOption = new System.Windows.Forms.ToolStripMenuItem();
            this.informaciónToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.estadísticasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.TextAndImagesOption = new System.Windows.Forms.ToolStripMenuItem();
            this.ImagesOption = new System.Windows.Forms.ToolStripMenuItem();
            this.mostrarAgrupacionesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainToolBar = new System.Windows.Forms.ToolStrip();
            this.openButton = new System.Windows.Forms.ToolStripButton();
            this.reopenButton = new System.Windows.Forms.ToolStripButton();
            this.resetButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.Dirección = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.mostrarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ocultarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.statusBar = new GVM.DebugWindow.VMStatusBar();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.titledControl3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.codeToolBar.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.titledControl4.SuspendLayout();
            this.titledControl5.SuspendLayout();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.titledControl1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.titledControl2.SuspendLayout();
            this.menu.SuspendLayout();
            this.mainToolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 49);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer4);
            this.splitContainer1.Size = new System.Drawing.Size(1016, 663);
            this.splitContainer1.SplitterDistance = 498;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.TabStop = false;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.titledControl3);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(1016, 498);
            this.splitContainer2.SplitterDistance = 411;
            this.splitContainer2.TabIndex = 0;
            this.splitContainer2.TabStop = false;
            // 
            // titledControl3
            // 
            this.titledControl3.Controls.Add(this.panel1);
            this.titledControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titledControl3.Image = global::GVM.Properties.Resources.Relleno;
            this.titledControl3.Location = new System.Drawing.Point(0, 0);
            this.titledControl3.Name = "titledControl3";
            this.titledControl3.Size = new System.Drawing.Size(411, 498);
            this.titledControl3.TabIndex = 1;
            this.titledControl3.TitleText = "Instrucciones";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.codeView);
            this.panel1.Controls.Add(this.codeToolBar);
            this.panel1.Location = new System.Drawing.Point(1, 18);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(409, 479);
            this.panel1.TabIndex = 1;
            // 
            // codeView
            // 
            this.codeView.AutoScroll = true;
            this.codeView.BackColor = System.Drawing.SystemColors.Window;
            this.codeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.codeView.Location = new System.Drawing.Point(0, 25);
            this.codeView.Name = "codeView";
            this.codeView.Size = new System.Drawing.Size(409, 454);
            this.codeView.TabIndex = 0;
            // 
            // codeToolBar
            // 
            this.codeToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.codeToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runButton,
            this.pauseButton,
            this.rewindAllButton,
            this.toolStripSeparator8,
            this.rewindButton,
            this.stepButton,
            this.toolStripSeparator9,
            this.rewindToButton,
            this.runToButton,
            this.selectIPButton,
            this.toolStripSeparator10,
            this.toCallButton,
            this.exitProcButton});
            this.codeToolBar.Location = new System.Drawing.Point(0, 0);
            this.codeToolBar.Name = "codeToolBar";
            this.codeToolBar.Size = new System.Drawing.Size(409, 25);
            this.codeToolBar.TabIndex = 1;
            this.codeToolBar.Text = "toolStrip1";
            // 
            // runButton
            // 
            this.runButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.runButton.Image = ((System.Drawing.Image)(resources.GetObject("runButton.Image")));
            this.runButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.runButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.runButton.Name = "runButton";
            this.runButton.Size = new System.Drawing.Size(23, 22);
            this.runButton.Text = "Run";
            this.runButton.ToolTipText = "Ejecutar programa hasta su finalización (F5)";
            this.runButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // pauseButton
            // 
            this.pauseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pauseButton.Enabled = false;
            this.pauseButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.pauseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.Size = new System.Drawing.Size(23, 22);
            this.pauseButton.Text = "Pausa";
            this.pauseButton.ToolTipText = "Pausa cuando el programa está en ejecución";
            this.pauseButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // rewindAllButton
            // 
            this.rewindAllButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.rewindAllButton.Image = ((System.Drawing.Image)(resources.GetObject("rewindAllButton.Image")));
            this.rewindAllButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.rewindAllButton.Name = "rewindAllButton";
            this.rewindAllButton.Size = new System.Drawing.Size(23, 22);
            this.rewindAllButton.Text = "Inicio";
            this.rewindAllButton.ToolTipText = "Retroceder al inicio del programa (la E/S se reutiliza)";
            this.rewindAllButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // rewindButton
            // 
            this.rewindButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.rewindButton.Image = ((System.Drawing.Image)(resources.GetObject("rewindButton.Image")));
            this.rewindButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.rewindButton.Name = "rewindButton";
            this.rewindButton.Size = new System.Drawing.Size(23, 22);
            this.rewindButton.Text = "Atrás";
            this.rewindButton.ToolTipText = "Retroceder a la instrucción anterior (F6)";
            this.rewindButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // stepButton
            // 
            this.stepButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.stepButton.Image = ((System.Drawing.Image)(resources.GetObject("stepButton.Image")));
            this.stepButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.stepButton.Name = "stepButton";
            this.stepButton.Size = new System.Drawing.Size(23, 22);
            this.stepButton.Text = "Paso";
            this.stepButton.ToolTipText = "Ejecutar la instrucción actual (F7)";
            this.stepButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // rewindToButton
            // 
            this.rewindToButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.rewindToButton.Image = ((System.Drawing.Image)(resources.GetObject("rewindToButton.Image")));
            this.rewindToButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.rewindToButton.Name = "rewindToButton";
            this.rewindToButton.Size = new System.Drawing.Size(23, 22);
            this.rewindToButton.Text = "Retroceder hasta el Cursor";
            this.rewindToButton.ToolTipText = "Retroceder a la instrucción seleccionada (Shift + Doble-click o F3)";
            this.rewindToButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // runToButton
            // 
            this.runToButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.runToButton.Image = ((System.Drawing.Image)(resources.GetObject("runToButton.Image")));
            this.runToButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.runToButton.Name = "runToButton";
            this.runToButton.Size = new System.Drawing.Size(23, 22);
            this.runToButton.Text = "Hasta Cursor";
            this.runToButton.ToolTipText = "Ejecutar hasta la instrucción seleccionada (Doble-click o F4)";
            this.runToButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // selectIPButton
            // 
            this.selectIPButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.selectIPButton.Image = ((System.Drawing.Image)(resources.GetObject("selectIPButton.Image")));
            this.selectIPButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.selectIPButton.Name = "selectIPButton";
            this.selectIPButton.Size = new System.Drawing.Size(23, 22);
            this.selectIPButton.Text = "Ver IP";
            this.selectIPButton.ToolTipText = "Mostrar la instrucción actual (apuntada por IP)";
            this.selectIPButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 25);
            // 
            // toCallButton
            // 
            this.toCallButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toCallButton.Image = ((System.Drawing.Image)(resources.GetObject("toCallButton.Image")));
            this.toCallButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toCallButton.Name = "toCallButton";
            this.toCallButton.Size = new System.Drawing.Size(23, 22);
            this.toCallButton.Text = "Invocación";
            this.toCallButton.ToolTipText = "Retroceder a la llamada al procedimiento actual";
            this.toCallButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // exitProcButton
            // 
            this.exitProcButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.exitProcButton.Image = ((System.Drawing.Image)(resources.GetObject("exitProcButton.Image")));
            this.exitProcButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exitProcButton.Name = "exitProcButton";
            this.exitProcButton.Size = new System.Drawing.Size(23, 22);
            this.exitProcButton.Text = "Retornar";
            this.exitProcButton.ToolTipText = "Ejecutar hasta salir de la función actual (Ctrl+F7)";
            this.exitProcButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.splitContainer3.Panel1.Controls.Add(this.titledControl4);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.titledControl5);
            this.splitContainer3.Size = new System.Drawing.Size(601, 498);
            this.splitContainer3.SplitterDistance = 305;
            this.splitContainer3.TabIndex = 0;
            this.splitContainer3.TabStop = false;
            // 
            // titledControl4
            // 
            this.titledControl4.Controls.Add(this.staticView);
            this.titledControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titledControl4.Image = global::GVM.Properties.Resources.Estática;
            this.titledControl4.Location = new System.Drawing.Point(0, 0);
            this.titledControl4.Name = "titledControl4";
            this.titledControl4.Size = new System.Drawing.Size(305, 498);
            this.titledControl4.TabIndex = 1;
            this.titledControl4.TitleText = "Memoria Estática";
            // 
            // staticView
            // 
            this.staticView.AutoScroll = true;
            this.staticView.Location = new System.Drawing.Point(1, 18);
            this.staticView.Name = "staticView";
            this.staticView.Size = new System.Drawing.Size(303, 479);
            this.staticView.TabIndex = 0;
            // 
            // titledControl5
            // 
            this.titledControl5.Controls.Add(this.stackView);
            this.titledControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titledControl5.Image = global::GVM.Properties.Resources.Pila;
            this.titledControl5.Location = new System.Drawing.Point(0, 0);
            this.titledControl5.Name = "titledControl5";
            this.titledControl5.Size = new System.Drawing.Size(292, 498);
            this.titledControl5.TabIndex = 1;
            this.titledControl5.TitleText = "Vista de la Pila";
            // 
            // stackView
            // 
            this.stackView.AutoScroll = true;
            this.stackView.Location = new System.Drawing.Point(1, 18);
            this.stackView.Name = "stackView";
            this.stackView.Size = new System.Drawing.Size(290, 479);
            this.stackView.TabIndex = 0;
            // 
            // splitContainer4
            // 
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.Location = new System.Drawing.Point(0, 0);
            this.splitContainer4.Name = "splitContainer4";
            // 
            // splitContainer4.Panel1
            // 
            this.splitContainer4.Panel1.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.splitContainer4.Panel1.Controls.Add(this.titledControl1);
            // 
            // splitContainer4.Panel2
            // 
            this.splitContainer4.Panel2.Controls.Add(this.titledControl2);
            this.splitContainer4.Size = new System.Drawing.Size(1016, 161);
            this.splitContainer4.SplitterDistance = 372;
            this.splitContainer4.TabIndex = 0;
            this.splitContainer4.TabStop = false;
            // 
            // titledControl1
            // 
            this.titledControl1.Controls.Add(this.panel2);
            this.titledControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titledControl1.Image = global::GVM.Properties.Resources.ES;
            this.titledControl1.Location = new System.Drawing.Point(0, 0);
            this.titledControl1.Name = "titledControl1";
            this.titledControl1.Size = new System.Drawing.Size(372, 161);
            this.titledControl1.TabIndex = 1;
            this.titledControl1.TitleText = "Entrada/Salida";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.MenuBar;
            this.panel2.Controls.Add(this.esView);
            this.panel2.Location = new System.Drawing.Point(1, 18);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(370, 142);
            this.panel2.TabIndex = 1;
            // 
            // esView
            // 
            this.esView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.esView.BackColor = System.Drawing.SystemColors.Window;
            this.esView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.esView.Font = new System.Drawing.Font("Courier New", 10F);
            this.esView.Location = new System.Drawing.Point(18, 1);
            this.esView.Multiline = true;
            this.esView.Name = "esView";
            this.esView.ReadOnly = true;
            this.esView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.esView.Size = new System.Drawing.Size(351, 142);
            this.esView.TabIndex = 0;
            // 
            // titledControl2
            // 
            this.titledControl2.Controls.Add(this.incidencesView);
            this.titledControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titledControl2.Image = global::GVM.Properties.Resources.Warnings;
            this.titledControl2.Location = new System.Drawing.Point(0, 0);
            this.titledControl2.Name = "titledControl2";
            this.titledControl2.Size = new System.Drawing.Size(640, 161);
            this.titledControl2.TabIndex = 1;
            this.titledControl2.TitleText = "Incidencias de Ejecución";
            // 
            // incidencesView
            // 
            this.incidencesView.Location = new System.Drawing.Point(1, 18);
            this.incidencesView.Name = "incidencesView";
            this.incidencesView.Size = new System.Drawing.Size(638, 142);
            this.incidencesView.TabIndex = 0;
            // 
            // menu
            // 
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.runMenu,
            this.informaciónToolStripMenuItem,
            this.optionsMenu,
            this.helpMenu});
            this.menu.Location = new System.Drawing.Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(1016, 24);
            this.menu.TabIndex = 0;
            this.menu.Text = "menuStrip1";
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openOption,
            this.reopenOption,
            this.toolStripSeparator2,
            this.exitOption});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(60, 20);
            this.fileMenu.Text = "Archivo";
            // 
            // openOption
            // 
            this.openOption.Image = global::GVM.Properties.Resources.Open;
            this.openOption.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openOption.Name = "openOption";
            this.openOption.Size = new System.Drawing.Size(222, 22);
            this.openOption.Text = "Abrir...";
            this.openOption.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // reopenOption
            // 
            this.reopenOption.Image = global::GVM.Properties.Resources.reopen;
            this.reopenOption.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.reopenOption.Name = "reopenOption";
            this.reopenOption.Size = new System.Drawing.Size(222, 22);
            this.reopenOption.Text = "Recargar el programa actual";
            this.reopenOption.Click += new System.EventHandler(this.reopenButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(219, 6);
            // 
            // exitOption
            // 
            this.exitOption.Name = "exitOption";
            this.exitOption.Size = new System.Drawing.Size(222, 22);
            this.exitOption.Text = "Salir";
            this.exitOption.Click += new System.EventHandler(this.exitOption_Click);
            // 
            // runMenu
            // 
            this.runMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runOption,
            this.pauseOption,
            this.rewindAllOption,
            this.resetOption,
            this.toolStripSeparator7,
            this.stepOption,
            this.rewindOption,
            this.toolStripSeparator3,
            this.runToOption,
            this.rewindToOption,
            this.selectIPOption,
            this.toolStripSeparator5,
            this.exitProcOption,
            this.toCallOption});
            this.runMenu.Name = "runMenu";
            this.runMenu.Size = new System.Drawing.Size(70, 20);
            this.runMenu.Text = "Ejecución";
            // 
            // runOption
            // 
            this.runOption.Name = "runOption";
            this.runOption.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.runOption.Size = new System.Drawing.Size(413, 22);
            this.runOption.Text = "Ejecutar hasta finalización";
            this.runOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // pauseOption
            // 
            this.pauseOption.Name = "pauseOption";
            this.pauseOption.Size = new System.Drawing.Size(413, 22);
            this.pauseOption.Text = "Pausa";
            this.pauseOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // rewindAllOption
            // 
            this.rewindAllOption.Name = "rewindAllOption";
            this.rewindAllOption.Size = new System.Drawing.Size(413, 22);
            this.rewindAllOption.Text = "Retroceder al inicio del programa (reutiliza E/S)";
            this.rewindAllOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // resetOption
            // 
            this.resetOption.Name = "resetOption";
            this.resetOption.Size = new System.Drawing.Size(413, 22);
            this.resetOption.Text = "Reiniciar programa (reinicia E/S)";
            this.resetOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(410, 6);
            // 
            // stepOption
            // 
            this.stepOption.Name = "stepOption";
            this.stepOption.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.stepOption.Size = new System.Drawing.Size(413, 22);
            this.stepOption.Text = "Ejecutar una instrucción";
            this.stepOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // rewindOption
            // 
            this.rewindOption.Name = "rewindOption";
            this.rewindOption.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.rewindOption.Size = new System.Drawing.Size(413, 22);
            this.rewindOption.Text = "Deshacer una instrucción";
            this.rewindOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(410, 6);
            // 
            // runToOption
            // 
            this.runToOption.Name = "runToOption";
            this.runToOption.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.runToOption.Size = new System.Drawing.Size(413, 22);
            this.runToOption.Text = "Ejecutar hasta la instrucción seleccionada (Doble-click)";
            this.runToOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // rewindToOption
            // 
            this.rewindToOption.Name = "rewindToOption";
            this.rewindToOption.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.rewindToOption.Size = new System.Drawing.Size(413, 22);
            this.rewindToOption.Text = "Retroceder a la instrucción seleccionada (Shift + Doble-click)";
            this.rewindToOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // selectIPOption
            // 
            this.selectIPOption.Name = "selectIPOption";
            this.selectIPOption.Size = new System.Drawing.Size(413, 22);
            this.selectIPOption.Text = "Mostrar instrucción actual";
            this.selectIPOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(410, 6);
            // 
            // exitProcOption
            // 
            this.exitProcOption.Name = "exitProcOption";
            this.exitProcOption.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F7 | System.Windows.Forms.Keys.Control)));
            this.exitProcOption.Size = new System.Drawing.Size(413, 22);
            this.exitProcOption.Text = "Ejecutar hasta salir de la función";
            this.exitProcOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // toCallOption
            // 
            this.toCallOption.Name = "toCallOption";
            this.toCallOption.Size = new System.Drawing.Size(413, 22);
            this.toCallOption.Text = "Retroceder a la llamada de la función actual";
            this.toCallOption.Click += new System.EventHandler(this.Command_Click);
            // 
            // informaciónToolStripMenuItem
            // 
            this.informaciónToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.estadísticasToolStripMenuItem});
            this.informaciónToolStripMenuItem.Name = "informaciónToolStripMenuItem";
            this.informaciónToolStripMenuItem.Size = new System.Drawing.Size(84, 20);
            this.informaciónToolStripMenuItem.Text = "Información";
            // 
            // estadísticasToolStripMenuItem
            // 
            this.estadísticasToolStripMenuItem.Enabled = false;
            this.estadísticasToolStripMenuItem.Image = global::GVM.Properties.Resources.info;
            this.estadísticasToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.estadísticasToolStripMenuItem.Name = "estadísticasToolStripMenuItem";
            this.estadísticasToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.estadísticasToolStripMenuItem.Text = "Estadísticas";
            // 
            // optionsMenu
            // 
            this.optionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.mostrarAgrupacionesToolStripMenuItem});
            this.optionsMenu.Name = "optionsMenu";
            this.optionsMenu.Size = new System.Drawing.Size(69, 20);
            this.optionsMenu.Text = "Opciones";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TextAndImagesOption,
            this.ImagesOption});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(250, 22);
            this.toolStripMenuItem1.Text = "Visualización de Barra de Botones";
            // 
            // TextAndImagesOption
            // 
            this.TextAndImagesOption.Checked = true;
            this.TextAndImagesOption.CheckState = System.Windows.Forms.CheckState.Checked;
            this.TextAndImagesOption.Name = "TextAndImagesOption";
            this.TextAndImagesOption.Size = new System.Drawing.Size(166, 22);
            this.TextAndImagesOption.Text = "Texto e Imágenes";
            this.TextAndImagesOption.Click += new System.EventHandler(this.TextAndImagesOption_Click);
            // 
            // ImagesOption
            // 
            this.ImagesOption.Name = "ImagesOption";
            this.ImagesOption.Size = new System.Drawing.Size(166, 22);
            this.ImagesOption.Text = "Solo Imágenes";
            this.ImagesOption.Click += new System.EventHandler(this.ImagesOption_Click);
            // 
            // mostrarAgrupacionesToolStripMenuItem
            // 
            this.mostrarAgrupacionesToolStripMenuItem.Enabled = false;
            this.mostrarAgrupacionesToolStripMenuItem.Name = "mostrarAgrupacionesToolStripMenuItem";
            this.mostrarAgrupacionesToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.mostrarAgrupacionesToolStripMenuItem.Text = "Mostrar Agrupaciones";
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.aboutToolStripMenuItem});
            this.helpMenu.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Size = new System.Drawing.Size(53, 20);
            this.helpMenu.Text = "Ayuda";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Enabled = false;
            this.toolStripMenuItem2.Image = global::GVM.Properties.Resources.ayuda;
            this.toolStripMenuItem2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(135, 22);
            this.toolStripMenuItem2.Text = "Contenidos";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // mainToolBar
            // 
            this.mainToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openButton,
            this.reopenButton,
            toolStripSeparator1,
            this.resetButton,
            this.toolStripSeparator4,
            this.Dirección,
            this.toolStripTextBox1,
            this.toolStripLabel1,
            this.toolStripComboBox1,
            this.toolStripSeparator11,
            this.toolStripSplitButton1,
            this.toolStripSeparator12,
            this.toolStripButton1,
            this.toolStripButton2});
            this.mainToolBar.Location = new System.Drawing.Point(0, 24);
            this.mainToolBar.Name = "mainToolBar";
            this.mainToolBar.Size = new System.Drawing.Size(1016, 25);
            this.mainToolBar.TabIndex = 0;
            this.mainToolBar.Text = "toolStrip1";
            // 
            // openButton
            // 
            this.openButton.Image = global::GVM.Properties.Resources.Open;
            this.openButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(53, 22);
            this.openButton.Text = "Abrir";
            this.openButton.ToolTipText = "Abrir nuevo programa";
            this.openButton.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // reopenButton
            // 
            this.reopenButton.Image = global::GVM.Properties.Resources.reopen;
            this.reopenButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.reopenButton.Name = "reopenButton";
            this.reopenButton.Size = new System.Drawing.Size(69, 22);
            this.reopenButton.Text = "Recargar";
            this.reopenButton.ToolTipText = "Abre y compila el fichero actual con las modificaciones que se hayan realizado";
            this.reopenButton.Click += new System.EventHandler(this.reopenButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.Image = ((System.Drawing.Image)(resources.GetObject("resetButton.Image")));
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(76, 22);
            this.resetButton.Text = "Reset VM";
            this.resetButton.ToolTipText = "Reinicia la máquina virtual reseteando la E/S";
            this.resetButton.Click += new System.EventHandler(this.Command_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // Dirección
            // 
            this.Dirección.Enabled = false;
            this.Dirección.Image = global::GVM.Properties.Resources.Estática;
            this.Dirección.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.Dirección.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
            this.Dirección.Name = "Dirección";
            this.Dirección.Size = new System.Drawing.Size(72, 22);
            this.Dirección.Text = "Dirección";
            this.Dirección.ToolTipText = "Mostrar dirección. No implementado";
            // 
            // toolStripTextBox1
            // 
            this.toolStripTextBox1.Enabled = false;
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            this.toolStripTextBox1.Size = new System.Drawing.Size(80, 25);
            this.toolStripTextBox1.ToolTipText = "Mostrar dirección. No implementado";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Enabled = false;
            this.toolStripLabel1.Image = global::GVM.Properties.Resources.Anotación;
            this.toolStripLabel1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripLabel1.Margin = new System.Windows.Forms.Padding(4, 1, 0, 2);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(65, 22);
            this.toolStripLabel1.Text = "Variable";
            this.toolStripLabel1.ToolTipText = "Búsqueda de Variable. No implementado";
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.Enabled = false;
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(150, 25);
            this.toolStripComboBox1.ToolTipText = "Búsqueda de Variable. No implementado";
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mostrarToolStripMenuItem,
            this.ocultarToolStripMenuItem});
            this.toolStripSplitButton1.Image = global::GVM.Properties.Resources.Grupo;
            this.toolStripSplitButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(109, 22);
            this.toolStripSplitButton1.Text = "Agrupaciones";
            // 
            // mostrarToolStripMenuItem
            // 
            this.mostrarToolStripMenuItem.Enabled = false;
            this.mostrarToolStripMenuItem.Name = "mostrarToolStripMenuItem";
            this.mostrarToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.mostrarToolStripMenuItem.Text = "Mostrar";
            // 
            // ocultarToolStripMenuItem
            // 
            this.ocultarToolStripMenuItem.Checked = true;
            this.ocultarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ocultarToolStripMenuItem.Enabled = false;
            this.ocultarToolStripMenuItem.Name = "ocultarToolStripMenuItem";
            this.ocultarToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.ocultarToolStripMenuItem.Text = "Ocultar";
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Enabled = false;
            this.toolStripButton1.Image = global::GVM.Properties.Resources.info;
            this.toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(86, 22);
            this.toolStripButton1.Text = "Estadísticas";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Enabled = false;
            this.toolStripButton2.Image = global::GVM.Properties.Resources.ayuda;
            this.toolStripButton2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(61, 22);
            this.toolStripButton2.Text = "Ayuda";
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 712);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(1016, 22);
            this.statusBar.TabIndex = 1;
            this.statusBar.Text = "vmStatusBar1";
            // 
            // DebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 734);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.mainToolBar);
            this.Controls.Add(this.menu);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menu;
            this.Name = "DebugForm";
            this.Text = "MainWindow";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.exitOption_Click);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.titledControl3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.codeToolBar.ResumeLayout(false);
            this.codeToolBar.PerformLayout();
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.titledControl4.ResumeLayout(false);
            this.titledControl5.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            this.splitContainer4.ResumeLayout(false);
            this.titledControl1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.titledControl2.ResumeLayout(false);
            this.menu.ResumeLayout(false);
            this.menu.PerformLayout();
            this.mainToolBar.ResumeLayout(false);
            this.mainToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// InitializeComponent never assigns this field, so it stays null and the null check in
        /// Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private CodeView codeView;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private StaticView staticView;
        private StackView stackView;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.MenuStrip menu;
        private System.Windows.Forms.ToolStrip mainToolBar;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem runMenu;
        private System.Windows.Forms.ToolStripMenuItem optionsMenu;
        private System.Windows.Forms.ToolStripMenuItem helpMenu;
        private System.Windows.Forms.ToolStripButton openButton;
        private System.Windows.Forms.ToolStripMenuItem openOption;
        private System.Windows.Forms.ToolStripMenuItem exitOption;
        private System.Windows.Forms.ToolStripMenuItem runOption;
        private System.Windows.Forms.ToolStripMenuItem pauseOption;
        private System.Windows.Forms.ToolStripMenuItem stepOption;
        private System.Windows.Forms.ToolStripMenuItem rewindOption;
        private System.Windows.Forms.ToolStripMenuItem rewindAllOption;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem runToOption;
        private System.Windows.Forms.ToolStripMenuItem rewindToOption;
        private System.Windows.Forms.ToolStripMenuItem exitProcOption;
        private System.Windows.Forms.ToolStripMenuItem toCallOption;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem TextAndImagesOption;
        private System.Windows.Forms.ToolStripMenuItem ImagesOption;
        private System.Windows.Forms.ToolStripMenuItem selectIPOption;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        /// <summary>
        /// Bound in SetModel but outside the strips walked by ApplyToCommands, so command enabling
        /// never touches it.
        /// </summary>
        private VMStatusBar statusBar;
        private System.Windows.Forms.ToolStripMenuItem resetOption;
        private System.Windows.Forms.ToolStripButton resetButton;

        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        /// <summary>
        /// Unlike the other controls this field is public, so code outside the form can reach the
        /// I/O view directly.
        /// </summary>
        public ESView esView;
        private System.Windows.Forms.ToolStripButton reopenButton;
        private System.Windows.Forms.ToolStripMenuItem reopenOption;

        private TitledControl titledControl1;
        private TitledControl titledControl3;

        private TitledControl titledControl4;
        private TitledControl titledControl5;
        private TitledControl titledControl2;
        private IncidencesView incidencesView;

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStrip codeToolBar;
        private System.Windows.Forms.ToolStripButton runButton;
        private System.Windows.Forms.ToolStripButton pauseButton;
        private System.Windows.Forms.ToolStripButton rewindAllButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton rewindButton;
        private System.Windows.Forms.ToolStripButton stepButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton rewindToButton;
        private System.Windows.Forms.ToolStripButton runToButton;
        private System.Windows.Forms.ToolStripButton selectIPButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripButton toCallButton;
        private System.Windows.Forms.ToolStripButton exitProcButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        /// <summary>
        /// These main-toolbar items are disabled in InitializeComponent and carry no UserAction
        /// tag, so neither UpdateButtons nor vm_VMRunning ever changes their state.
        /// </summary>
        private System.Windows.Forms.ToolStripLabel Dirección;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripMenuItem mostrarAgrupacionesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripMenuItem mostrarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ocultarToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        /// <summary>
        /// Its only entry is disabled in the designer and has no click handler.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem informaciónToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem estadísticasToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
    }
}
