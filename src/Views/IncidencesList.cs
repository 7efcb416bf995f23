/*
 * Shows the virtual machine's recorded incidences as a detail list, one row per message, giving
 * the instruction's address, function, text and description. SetModel binds the list to a
 * VirtualMachine and a CodeView, builds the context menu and subscribes to the machine's events:
 * running disables the list, ready refreshes it on the UI thread, and reset empties it. UpdateView
 * compares the last executed state change it built rows from with the machine's current one, so
 * rows are rebuilt only when execution moves forward and otherwise only their icons are
 * recomputed. Each row's Tag holds the StateChange that produced it, and the mouse handlers pass
 * it to the select and rewind actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GVM.StateModule;
using GVM.Instructions;
using System.Drawing;
using GVM.Views.MemoryViews;
using GVM.Actions;

namespace GVM.Views
{
    public class IncidencesList: ListView
    {
        VirtualMachine vm;
        CodeView codeView;
        ContextMenuStrip menu;
        /// <summary>
        /// Shared by the context menu and by plain clicks; its Instruction is set from the clicked
        /// row just before each use.
        /// </summary>
        SelectInstruction selectCommand;
        /// <summary>
        /// Shared rewind action; its Change is set from the clicked row before either the menu item
        /// or a double-click runs it.
        /// </summary>
        GoToStateChange gotoCommand;
        /// <summary>
        /// Machine's LastExecuted at the moment rows were last rebuilt; null means no rows have
        /// been built since binding or reset.
        /// </summary>
        StateChange lastExecuted;
        public IncidencesList()
            : base()
        {
            Columns.Add("Address", 56, HorizontalAlignment.Left);
            Columns.Add("Función", 56);
            Columns.Add("Code", 56);
            Columns.Add("Descripción", 1024);
            View = View.Details;
            GridLines = true;
            MultiSelect = false;
            FullRowSelect = true;
            // The order of these images fixes the ImageIndex values that SelectItemIcon returns: 0
            // warning, 1 SelectIP, 2 RunTo, 3 error.
            ImageList iconSet = new ImageList();
            iconSet.ImageSize = new Size(14, 11);
            iconSet.Images.Add(GVM.Properties.Resources.Warning);
            iconSet.Images.Add(GVM.Properties.Resources.SelectIP);
            iconSet.Images.Add(GVM.Properties.Resources.RunTo);
            iconSet.Images.Add(GVM.Properties.Resources.Error);
            SmallImageList = iconSet;
            // Left empty here and filled by CreateContextMenu in SetModel, because the actions
            // need the machine and the code view.
            menu = new ContextMenuStrip();
        }
        /// <summary>
        /// Must run before the list is used, since UpdateView and the mouse handlers rely on vm and
        /// on the commands created here. Clearing rows and lastExecuted makes the next UpdateView
        /// rebuild everything from the new machine.
        /// </summary>
        public void SetModel(VirtualMachine vm, CodeView codeView)
        {
            this.vm = vm;
            this.codeView = codeView;
            Items.Clear();
            lastExecuted = null;
            CreateContextMenu();

            vm.VMRunning += vm_VMRunning;
            vm.VMReady += vm_VMReady;
            vm.VMReset += vm_VMReset;
        }
        void vm_VMReset(VirtualMachine vm)
        {
            Items.Clear();
            lastExecuted = null;
        }
        /// <summary>
        /// The event may be raised off the UI thread, so the disable is marshalled with BeginInvoke
        /// when needed; UpdateView enables the list again.
        /// </summary>
        void vm_VMRunning(VirtualMachine vm)
        {
            if (InvokeRequired)
                BeginInvoke((MethodInvoker)(() =>
                {
                    Enabled = false;
                }));
            else
                Enabled = false;
        }
        /// <summary>
        /// Re-posts itself to the UI thread and returns, so UpdateView only ever runs on the
        /// control's own thread.
        /// </summary>
        void vm_VMReady(VirtualMachine vm)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker) (() =>
                {
                    vm_VMReady(vm);
                }));
                return;
            }
            UpdateView();
        }
        void CreateContextMenu()
        {
            menu.Items.Clear();
            // Each menu item carries its action in Tag, so ContextMenuOption can run whichever
            // item was clicked without knowing its type.
            selectCommand = new SelectInstruction(vm, codeView);
            ToolStripMenuItem item = new ToolStripMenuItem("Seleccionar instrucción", selectCommand.Image);
            item.Tag = selectCommand;
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Click += ContextMenuOption;
            menu.Items.Add(item);

            gotoCommand = new GoToStateChange(vm);
            item = new ToolStripMenuItem("Retroceder al momento de la ejecución", gotoCommand.Image);
            item.Tag = gotoCommand;
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Click += ContextMenuOption;
            menu.Items.Add(item);
        }

        /// <summary>
        /// Cases: both null does nothing; ours set but the machine's null only recomputes icons;
        /// ours null and the machine's set rebuilds; with both set it rebuilds only when the
        /// machine has moved past ours. For example, ours at index 5 and the machine at 8 rebuilds,
        /// while the machine back at 3 only recomputes icons.
        /// </summary>
        public void UpdateView()
        {
            Enabled = true;
            if (vm.LastExecuted == null || lastExecuted == null)
            {
                if (lastExecuted != null)
                    UpdateIcons();
                else if (vm.LastExecuted != null)
                    CreateItems();
            }
            else if (lastExecuted.Index < vm.LastExecuted.Index)
                CreateItems();
            else 
                UpdateIcons();
        }
        private void UpdateIcons()
        {
            foreach (ListViewItem item in Items)
                item.ImageIndex = SelectItemIcon(item.Tag as StateChange);
        }
        /// <summary>
        /// An exception gives the error icon first. Otherwise, while the machine is not finished, a
        /// change with a higher index than vm.Current gets RunTo and the current change gets
        /// SelectIP. Everything else, including every non-error row once finished, shows the
        /// warning icon.
        /// </summary>
        private int SelectItemIcon(StateChange createdBy)
        {
            if (createdBy.Exception != null)
                return 3; // Error

            int icon = 0; // warning
            if (!vm.Finished)
            {
                if (createdBy.Index > vm.Current.Index)
                    icon = 2;  // RunTo
                else if (createdBy == vm.Current)
                    icon = 1; // SelectIP
            }
            return icon;
        }

        /// <summary>
        /// Rebuilds every row from vm.State.Incidences. The dictionary keyed by instruction keeps
        /// only the first entry per instruction, so an instruction recorded several times
        /// contributes its messages once. The state exception, if any, is added last, and the last
        /// row is scrolled into view. Storing vm.LastExecuted at the end lets UpdateView skip
        /// rebuilding until execution advances.
        /// </summary>
        private void CreateItems()
        {
            Items.Clear();

            Dictionary<Instruction, InstructionIncidences> created = new Dictionary<Instruction, InstructionIncidences>();
            foreach (InstructionIncidences par in vm.State.Incidences)
            {
                if (created.ContainsKey(par.CreatedBy.Instruction))
                    continue;
                foreach (string inc in par.Incidences)
                    CreateItems(par.CreatedBy, inc);
                created.Add(par.CreatedBy.Instruction, par);
            }

            if (vm.State.Exception != null)
                CreateItems(vm.State.Exception.CreatedBy, vm.State.Exception.Info);

            if (Items.Count > 0)
                Items[Items.Count - 1].EnsureVisible();

            lastExecuted = vm.LastExecuted;
        }
        /// <summary>
        /// Adds one row; the Tag keeps createdBy so that UpdateIcons and the mouse handlers can
        /// recover the state change later.
        /// </summary>
        private void CreateItems(StateChange createdBy, string info)
        {
            Instruction ins = createdBy.Instruction;
            ListViewItem item = new ListViewItem(ins.Address.ToString());
            item.SubItems.Add(ins.Function.Name);
            item.SubItems.Add(ins.ToString());
            item.SubItems.Add(info);
            item.ImageIndex = SelectItemIcon(createdBy);
            item.Tag = createdBy;
            Items.Add(item);
        }

        /// <summary>
        /// The right button aims both menu actions at the row under the pointer, or disables every
        /// option over empty space, and then opens the menu. Any other button immediately selects
        /// the row's instruction in the code view.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ListViewItem item = GetItemAt(e.X, e.Y);
            if (e.Button == MouseButtons.Right)
            {
                bool commands = item != null;
                if (item != null)
                {
                    gotoCommand.Change = item.Tag as StateChange;
                    selectCommand.Instruction = gotoCommand.Change.Instruction;
                }
                foreach (ToolStripMenuItem opt in menu.Items)
                    opt.Enabled = commands;
                Point p = this.Location;
                p.Offset(e.X, e.Y - 26); // 26 = distancia entre los encabezados y el área de las filas del ListView
                menu.Show(this.PointToScreen(p));
            }
            else
            {
                if (item != null)
                {
                    selectCommand.Instruction = (item.Tag as StateChange).Instruction;
                    selectCommand.Exec();
                }
            }
        }

        /// <summary>
        /// Runs the action stored in the clicked item's Tag; its target was already set in
        /// OnMouseDown.
        /// </summary>
        private void ContextMenuOption(object sender, EventArgs e)
        {
            ((sender as ToolStripMenuItem).Tag as UserAction).Exec();
        }

        /// <summary>
        /// Rewinds the machine to the row's state change. The preceding mouse-down has already
        /// selected that row's instruction.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            ListViewItem item = GetItemAt(e.X, e.Y);
            if (item != null)
            {
                gotoCommand.Change = item.Tag as StateChange;
                gotoCommand.Exec();
            }
        }
    }
}
