using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using GVM.StateModule;
using GVM.Blocks;
using GVM.Actions;

namespace GVM.Views.MemoryViews
{
    /// <summary>
    /// Pairs a menu caption with the user action it runs; both are fixed when it is constructed.
    /// </summary>
    public class BlockAction
    {
        public readonly string Text;
        public readonly UserAction Action;
        public BlockAction(string text, UserAction action) { Text = text; Action = action; }
    }

    public class MemoryView : UserControl
    {
        /// <summary>
        /// Each byte takes 16 pixel rows, so address 10 starts 160 pixels down from the unscrolled
        /// top.
        /// </summary>
        public const int PixelsPerByte = 16;
        public const int AddressWidth = 36, BytesWidth = 24;

        protected VirtualMachine vm;
        protected CodeView codeView;

        /// <summary>
        /// Renderers are looked up by the exact runtime type of the block, so subclasses need their
        /// own entries.
        /// </summary>
        private Dictionary<Type, BlockRenderer> renderers;

        private ToolTip toolTip;
        
        private Image imageIn, imageOut;
        private TransparentPictureBox smartTag;
        private ToolStripLabel infoHeader, actionsHeader, infoLabel;
        private Block blockWithSmartTag;

        private ContextMenuStrip menu;
        private Font headerFont = new Font("Tahoma", 8F, FontStyle.Bold);
        
        protected static readonly Pen BorderColor = Pens.White;
        
        public MemoryView()
        {
            // Double buffering goes together with the empty OnPaintBackground to avoid flicker
            // while scrolling.
            DoubleBuffered = true;

            InitializeSmartTag();
            InitializeToolTip();
            
            AutoScrollMargin = new Size(0, 0);
            HScroll = false;
            AutoScroll = true;
        }

        private void InitializeToolTip()
        {
            toolTip = new ToolTip();
            toolTip.InitialDelay = 500;
            toolTip.AutoPopDelay = 10000;
        }

        private void InitializeRenderers()
        {
            renderers = new Dictionary<Type, BlockRenderer>(17);
            renderers.Add(typeof(Operand), new OperandRenderer(vm, codeView));
            renderers.Add(typeof(Free), new FreeRenderer(vm, codeView));
            renderers.Add(typeof(BlockFragment), new BlockFragmentRenderer(vm, codeView));
            renderers.Add(typeof(RetAddress), new RetAddressRenderer(vm, codeView));
            renderers.Add(typeof(SavedBP), new SavedBPRenderer(vm, codeView));
            renderers.Add(typeof(GlobalVar), new GlobalVarRenderer(vm, codeView));
            renderers.Add(typeof(LocalZone), new LocalZoneRenderer(vm, codeView));
            renderers.Add(typeof(LocalVar), new LocalVarRenderer(vm, codeView));
            renderers.Add(typeof(Parameter), new ParameterRenderer(vm, codeView));
        }

        private void InitializeSmartTag()
        {
            smartTag = new TransparentPictureBox();
            smartTag.Cursor = Cursors.Hand;
            smartTag.MouseEnter += smartTag_MouseEnter;
            smartTag.MouseLeave += smartTag_MouseLeave;
            smartTag.MouseClick += smartTag_MouseClick;
            Controls.Add(smartTag);

            infoHeader = new ToolStripLabel("Información");
            infoHeader.Font = headerFont;
            actionsHeader = new ToolStripLabel("Acciones");
            actionsHeader.Font = headerFont;
            infoLabel = new ToolStripLabel();
            infoLabel.TextAlign = ContentAlignment.MiddleLeft;

            imageOut = Properties.Resources.SmartTagOut;
            imageIn = Properties.Resources.SmartTagIn;

            smartTag.Visible = false;

            menu = new ContextMenuStrip();
            menu.AutoSize = true;
            menu.Closed += menu_Closed;
            menu.ShowCheckMargin = false;
        }

        // Aquí se guardará la máquina y el código ensamblador
        public virtual void SetModel(VirtualMachine vm, CodeView codeView)
        {
            this.vm = vm;
            this.codeView = codeView;

            // Renderers capture vm and codeView, so they are rebuilt after those fields are
            // assigned.
            InitializeRenderers();

            // Se actualiza cuando la máquina está lista
            vm.VMReady += vm_VMChanged;

            // Y también se marca cuando está ejecutándose
            vm.VMRunning += vm_VMRunning;

            // Recalculamos el tamaño de este control
            AutoScrollMinSize = new Size(0, vm.State.MemorySize * PixelsPerByte);

            // Y renderizamos
            UpdateView();
        }

        private void vm_VMRunning(VirtualMachine vm)
        {
            if (InvokeRequired)
                BeginInvoke((MethodInvoker)delegate {
                    UpdateWhenRunning();
                });
            else
                UpdateWhenRunning();
        }

        private void UpdateWhenRunning()
        {
            Enabled = false;
        }

        void vm_VMChanged(VirtualMachine vm)
        {
            // The handler re-enters itself on the UI thread so the changes to Enabled and the
            // repaint happen on the thread that owns the control.
            if (InvokeRequired) {
                BeginInvoke((MethodInvoker)delegate { 
                    vm_VMChanged(vm); 
                });
                return;
            }

            if (!Enabled)
                Enabled = true;

            UpdateView();
        }

        // Función que se llama cuando la máquina ha cambiado y el renderizado debe modificarse
        public virtual void UpdateView()
        {
            Invalidate();
        }

        // Obtiene el renderizador adecuado para pintar el bloque
        // Si no tiene, lanza una excepción
        private BlockRenderer Renderer(Block block)
        {
            return renderers[block.GetType()];
        }

        // El renderizado por defecto de un control que pinta el fondo
        // se redibuja todo cuando este es movido. A nosotros no nos interesa
        // ya que no se muestran zonas transparentes y tenemos un mecanismo
        // propio. De este modo no estamos antes pantallazos extraños.
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // No hacer nada
        }

        // Función que se llama cuando este control se redibuja
        // e
        // -- Forma
        //      +------+           ^ -+
        //      |      |            |  | e.ClipRectangle.Y
        //      |      |            |  |
        //      | +--+ |          --|- +
        //      | |  | | <----------+  +
        //      | +--+ |                        e.ClipRectangle.Height
        //      +------+            |  |
        // Los bloques pueden rellenar parcialmente la zona a repintar. Mirando
        // por ejemplo si empieza y/o termina dentro de la zona
        protected override void OnPaint(PaintEventArgs e)
        {
            // A disabled control or one without a model is drawn as blank, so no block data is
            // read while the machine runs.
            if (!Enabled || vm == null) {
                PaintRunning(e);
                return;
            }

            // Hallar la primera y última dirección visible en la zona del cliente
            int firstAddress = (e.ClipRectangle.Y - AutoScrollPosition.Y) / PixelsPerByte;
            // The clip height may extend past memory, so the last address is clamped to the last
            // memory address.
            int lastAddress = (e.ClipRectangle.Y + e.ClipRectangle.Height - AutoScrollPosition.Y) / PixelsPerByte;
            if (lastAddress > vm.State.LastAddress)
                lastAddress = vm.State.LastAddress;

            // Addresses below SP are drawn from the static blocks and the rest from the stack
            // blocks; a clip that spans SP is split between the two.
            if (firstAddress < vm.State.SP)  // Parte de la zona a pintar pertenece si o si a la estática
                PaintStaticBlocks(e, firstAddress, Math.Min(lastAddress, vm.State.SP - 1));
            if (lastAddress >= vm.State.SP)  // Parte de la zona a pintar pertenece si o si a la de la pila
                PaintStackBlocks(e, Math.Max(firstAddress, vm.State.SP), lastAddress);
            PaintVerticalLines(e.Graphics);
            base.OnPaint(e);
        }

        private void PaintStaticBlocks(PaintEventArgs e, int firstAddress, int lastAddress)
        {
            RenderBlocks(e, vm.State.GetStaticBlocks(), false, firstAddress, lastAddress);
        }

        private void PaintStackBlocks(PaintEventArgs e, int firstAddress, int lastAddress)
        {
            BlockList blocks = vm.State.GetStackBlocks();
            // The count parity is chosen so that shading alternates from the end of the list,
            // keeping the free part last.
            bool darkBackground = blocks.Count % 2 == 0; // El último bloque es la parte libre
            RenderBlocks(e, blocks, darkBackground, firstAddress, lastAddress); 
        }

        private void RenderBlocks(PaintEventArgs e, BlockList blocks, bool darkBackground, 
            int firstAddress, int lastAddress)
        {
            // Assumes firstAddress lies inside some block; otherwise the search runs past the end
            // of the list.
            int i = 0;

            // Calcular el primer bloque a pintar (el que ocupa la dirección firstAddress)

            while (firstAddress > blocks[i].LastAddress)
                i++;

            // El fondo solo se alterna para bloques contiguos
            // Si no hay ningún bloque pintado a continuación (hasta el momento)
            // procesando el de ahora, se cambia el fondo
            darkBackground = i % 2 == 0 ? darkBackground : !darkBackground;

            int address = firstAddress;
            while (address <= lastAddress) {
                Block block = blocks[i];
                Renderer(block).Render(
                    e.Graphics,   // Gráficos
                    block,    // Bloque a pintar
                    address,  // Primera dirección de este bloque a pintar.
                              // Puede ser distinto del primer byte del bloque
                    Math.Min(block.LastAddress, lastAddress), // Última dirección del bloque a pintar
                    0,  // Posición en X (con la scrollbar no hay que desplazar a la derecha)
                    (address * PixelsPerByte) + AutoScrollPosition.Y,  // Posición en Y (sumandole el lo que se ha desplazado el texto)
                    ClientRectangle.Width,  // La anchura del bloque es la anchura de este control
                    darkBackground);        // Indica si este bloque es "oscuro" o no
                i++;
                darkBackground = !darkBackground;
                // Moves to the next block; drawing can stop partway through a block at
                // lastAddress.
                address = block.NextAddress;
            }
        }

        private void PaintVerticalLines(Graphics g)
        {
            // Borders between the address column, the byte column and the contents, drawn after
            // the blocks so they stay on top.
            g.DrawLine(BorderColor, 0, 0, 0, Height);
            g.DrawLine(BorderColor, AddressWidth + 1, 0, AddressWidth + 1, Height);
            g.DrawLine(BorderColor, AddressWidth + 1 + BytesWidth + 1, 0, AddressWidth + 1 + BytesWidth + 1, Height);
            g.DrawLine(BorderColor, ClientRectangle.Width - 1, 0, ClientRectangle.Width - 1, Height);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        private void PaintRunning(PaintEventArgs e)
        {            
            // Borrar el renderizado anterior
            e.Graphics.FillRectangle(Brushes.White, ClientRectangle);

            // Paintar la parte de las direcciones
            e.Graphics.FillRectangle(
                AbstractBlockRenderer.AddressBackground,
                1,
                1,
                AddressWidth,
                Height);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            smartTag.Image = imageOut;

            // Same mapping as painting: pixel row to address, corrected for the scroll offset.
            int address = (e.Y - AutoScrollPosition.Y) / PixelsPerByte;

            // Si el bloque bajo el ratón no ha cambiado no se hace nada
            Block block = (address < vm.State.SP) ? vm.State.GetStaticBlock(address) : vm.State.GetStackBlock(address);
            // Returning early keeps the tooltip from being reset while the mouse moves inside the
            // same block.
            if (block == blockWithSmartTag)
                return;

            
            toolTip.Hide(this);
            
            blockWithSmartTag = block;

            // Free memory gets no smart tag and no tooltip.
            if (block is Free) {
                smartTag.Visible = false;
                toolTip.SetToolTip(this, null);
                return;
            }

            // The tag is placed 26 pixels from the right edge, at the first row of the block.
            smartTag.Location = new Point(ClientRectangle.Width - 26, block.Start * PixelsPerByte + AutoScrollPosition.Y);
            smartTag.Image = imageOut;
            smartTag.Visible = true;
            toolTip.SetToolTip(this, Renderer(blockWithSmartTag).FullInfo(blockWithSmartTag));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control onto the smart tag, which is a child control, must not hide the
            // tag.
            if (!MouseInsideSmartTag()) {
                smartTag.Visible = false;
                blockWithSmartTag = null;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Right-clicking uses the block under the smart tag; with none set it opens nothing.
            if (e.Button == MouseButtons.Right && blockWithSmartTag != null)
                ShowContextMenu(blockWithSmartTag, e.X, e.Y);
        }

        void smartTag_MouseEnter(object sender, EventArgs e)
        {
            ((TransparentPictureBox)sender).Image = imageIn;
        }

        void smartTag_MouseLeave(object sender, EventArgs e)
        {
            // While the menu is open the tag stays visible; menu_Closed hides it afterwards.
            if (!menu.Visible) {
                ((TransparentPictureBox)sender).Image = imageOut;
                ((TransparentPictureBox)sender).Visible = false;
                blockWithSmartTag = null;
            }
        }

        void smartTag_MouseClick(object sender, MouseEventArgs e)
        {
            ShowSmartTagMenu(blockWithSmartTag, smartTag.Location.X, smartTag.Bottom);
        }

        private bool MouseInsideSmartTag()
        {
            return GetChildAtPoint(PointToClient(Control.MousePosition)) == smartTag;
        }
        
        void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            smartTag.Visible = false;
            blockWithSmartTag = null;
        }

        private void ShowContextMenu(Block block, int x, int y)
        {
            // Actions returns the list cached in the renderer, which is copied into menu items
            // before any other renderer call.
            List<BlockAction> actions = Renderer(block).Actions(block);

            if (actions.Count == 0)
                return;

            menu.SuspendLayout();

            menu.Items.Clear();
            menu.ShowImageMargin = true;

            AddBlockActions(actions);

            menu.ResumeLayout();

            menu.Show(this, x, y);
        }

        private void ShowSmartTagMenu(Block block, int x, int y)
        {
            menu.SuspendLayout();

            menu.Items.Clear();
            menu.ShowImageMargin = false;

            string info = Renderer(block).FullInfo(block);

            if (info != null) {
                // A single & is doubled so it shows literally instead of being taken as a mnemonic
                // marker.
                infoLabel.Text = info.Replace("&", "&&");
                menu.Items.Add(infoHeader);
                menu.Items.Add(infoLabel);
            }

            List<BlockAction> actions = Renderer(block).Actions(block);
            if (actions.Count > 0) {
                menu.Items.Add(actionsHeader);               
                AddBlockActions(actions, true);
            }

            menu.ResumeLayout();

            // The menu is shown only when it has content; the headers alone never make it appear.
            if (info != null || actions.Count > 0) {
                menu.PerformLayout();
                menu.Show(this, x, y);
            }
        }

        private bool AddBlockActions(List<BlockAction> actions, bool links = false)
        {
            foreach (BlockAction blockAction in actions) {
                ToolStripItem item;
                if (links)
                    item = new ToolStripLabel(blockAction.Text, blockAction.Action.Image, true);
                else
                    item = new ToolStripMenuItem(blockAction.Text, blockAction.Action.Image);
                item.ImageAlign = ContentAlignment.MiddleRight;
                // The action travels in Tag, so one shared click handler can run any of them.
                item.Tag = blockAction.Action;
                item.ImageScaling = ToolStripItemImageScaling.None;
                item.Click += AbstractAction.Command_Click;               
                menu.Items.Add(item);
            }
            return true;
        }
    }

    public class TransparentPictureBox : Control
    {
        private Image image;

        protected override CreateParams CreateParams
        {
            get {
                CreateParams createParams = base.CreateParams;
                // Sets the window's extended transparent style so controls underneath show through
                // the smart tag.
                createParams.ExStyle |= 0x20;
                return createParams;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            // Image must be set before the first paint, since a null image makes DrawImage throw.
            e.Graphics.DrawImage(image, 0, 0);
        }

        public Image Image
        {
            get { return image; }
            set { 
                image = value; 
                // The control resizes to the image, so setting the image to null throws here.
                Size = image.Size;
                Invalidate();
            }
        }
    }
}
