/*
 * Draws the virtual machine's memory blocks inside a memory view, and supplies the hover text and
 * actions for each kind of block. Render paints one visible slice of a block: the address column,
 * the byte values read from vm.State, a top border when the slice holds the block's first byte,
 * and then hands the content area to the subclass. TwoLinesRenderer fills that area with two
 * strings supplied by GetStrings, using bold when the last executed instruction created or wrote
 * the block. The concrete renderers for operands, free space, saved BP, return addresses and block
 * fragments differ in background, strings, FullInfo text and the select and rewind actions they
 * offer.
 */
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using GVM.Blocks;
using GVM.StateModule;
using GVM.Actions;

namespace GVM.Views.MemoryViews
{
    /// <summary>
    /// Base of the per-kind block renderers. It keeps the machine and code view that subclasses
    /// hand to their actions, plus the fonts, brushes and margins of the shared column layout.
    /// </summary>
    public abstract class AbstractBlockRenderer: BlockRenderer
    {
        protected VirtualMachine vm;
        protected CodeView codeView;

        protected static readonly Font AddressFont = new Font("Tahoma", 7.0f);
        protected static readonly Brush StartAddressColor = Brushes.Black;
        protected static readonly Brush AddressColor = new SolidBrush(Color.FromArgb(153, 153, 153));
        public static readonly Brush AddressBackground = new SolidBrush(Color.FromArgb(240, 240, 240));
        protected static readonly Font BytesFont = new Font("Tahoma", 8.0f); 
        protected static readonly Brush BytesColor = new SolidBrush(Color.FromArgb(149, 149, 149));
        protected const int AddressRightMargin = 2;
        protected const int BytesRightMargin = 2;
        protected static readonly int ContentRightPadding = 4;
        protected static readonly int ContentLeftPadding = 4;
        protected static readonly Font RegisterFont = BytesFont;
        protected static readonly Brush RegisterColor = Brushes.Black;
        protected static readonly Pen BorderColor = Pens.White;
        /// <summary>
        /// Shared by address and byte text: strings are right-aligned at the given x and vertically
        /// centred on the given y, so each row is drawn from its centre.
        /// </summary>
        protected readonly StringFormat rightAlignment;

        public AbstractBlockRenderer(VirtualMachine vm, CodeView codeView)
        {
            this.vm = vm;
            this.codeView = codeView;
            rightAlignment = new StringFormat();
            rightAlignment.Alignment = StringAlignment.Far;
            rightAlignment.LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// Column widths come from MemoryView so every renderer lines up with the view's own
        /// layout.
        /// </summary>
        protected int AddressWidth { get { return MemoryView.AddressWidth; } }
        protected int BytesWidth { get { return MemoryView.BytesWidth; } }

        /// <summary>
        /// Draws addresses firstAddress to lastAddress inclusive, which may be only the visible
        /// part of the block. Each byte takes one row of PixelsPerByte, so addresses 10 to 13 give
        /// 4 rows. The block background starts at AddressWidth + 2 and is 3 pixels narrower than
        /// the remaining width, leaving thin separators around the address column. The dark flag
        /// selects which shade BlockBackground returns.
        /// </summary>
        public void Render(Graphics g, Block block, int firstAddress, int lastAddress, int x, int firstY, int width, bool dark)
        {
            int height = (lastAddress - firstAddress + 1) * MemoryView.PixelsPerByte;
            g.FillRectangle(AddressBackground, x + 1, firstY, AddressWidth, height);
            g.FillRectangle(BlockBackground(dark), x + AddressWidth + 2, firstY, width - AddressWidth - 3, height);

            // Bytes for the whole range are read once and then indexed relative to firstAddress.
            ByteList bytes = vm.State.GetBytes(firstAddress, lastAddress - firstAddress + 1);
            // Starts at the centre of the first row, because the text formats centre vertically on
            // y.
            float y = firstY + MemoryView.PixelsPerByte / 2;
            for (int address = firstAddress; address <= lastAddress; address++)
            {
                DrawAddress(g, vm, block, address, y);
                DrawByte(g, bytes[address - firstAddress], y);
                y += MemoryView.PixelsPerByte;
            }

            // The border marks only the block's real top edge, so a slice cut by scrolling gets no
            // border.
            if (firstAddress == block.Start)
                g.DrawLine(BorderColor, x, firstY, width - 1, firstY);

            // Content begins after the address column, the separator, the byte column and the left
            // padding.
            int contentX = x + AddressWidth + 3 + BytesWidth + ContentLeftPadding;
            // Passes the y of the block's first byte even when it lies above firstY, so the
            // content stays anchored to the block. For example, with block.Start 8 and
            // firstAddress 10, it moves up by 2 * PixelsPerByte.
            DrawContent(g, block, contentX, firstY - (firstAddress - block.Start) * MemoryView.PixelsPerByte, width - contentX);
        }
        /// <summary>
        /// Rows holding SP or BP show the register names instead of the number, with "SP BP" when
        /// both point at the same byte. Other rows show the address through LeadingZeros, in the
        /// darker brush for a block's first byte.
        /// </summary>
        private void DrawAddress(Graphics g, VirtualMachine vm, Block block, int address, float y)
        {
            PointF pos = new PointF(AddressWidth + 1 - AddressRightMargin, y);
            string addressContent = "";
            if (address == vm.State.SP)
                addressContent = "SP";
            if (address == vm.State.BP)
            {
                if (addressContent.Length > 0)
                    addressContent += " BP";
                else
                    addressContent = "BP";
            }
            if (addressContent.Length > 0)
                g.DrawString(addressContent, RegisterFont, RegisterColor, pos, rightAlignment);
            else
                g.DrawString(Format.LeadingZeros(address, 2), AddressFont, address == block.Start ? StartAddressColor : AddressColor, pos, rightAlignment);
        }
        /// <summary>
        /// Right-aligns the byte value against the right edge of the byte column, less its margin.
        /// </summary>
        private void DrawByte(Graphics g, byte value, float y)
        {
            PointF pos = new PointF(AddressWidth + 2 + BytesWidth - BytesRightMargin, y);
            g.DrawString(Format.LeadingZeros(value, 2), BytesFont, BytesColor, pos, rightAlignment);
        }

        /// <summary>
        /// Shared empty list for renderers that offer no actions.
        /// </summary>
        protected List<BlockAction> NoActions = new List<BlockAction>(0);
        /// <summary>
        /// Subclasses cast block to their own block type. FullInfo returns the hover text, Actions
        /// the menu entries, BlockBackground the fill for light or dark rows, and DrawContent
        /// paints the content area.
        /// </summary>
        public abstract string FullInfo(Block block);
        public abstract List<BlockAction> Actions(Block block);
        protected abstract Brush BlockBackground(bool darkBackground);
        protected abstract void DrawContent(Graphics g, Block block, int x, int y, int width);
    }

    /// <summary>
    /// Lays out two strings in the content area: on two lines for blocks larger than 3 bytes,
    /// otherwise side by side on the block's middle.
    /// </summary>
    public abstract class TwoLinesRenderer: AbstractBlockRenderer
    {
        protected static readonly Font ContentFont = BytesFont;
        /// <summary>
        /// Bold variant marks content touched by the last executed instruction.
        /// </summary>
        protected static readonly Font NewContentFont = new Font(ContentFont, FontStyle.Bold);
        /// <summary>
        /// Default x offset of the second string; MinimumSeparation below is the least gap kept
        /// after a wider first string.
        /// </summary>
        protected static readonly int String2Tab = 40;
        protected static readonly int MinimumSeparation = 12;
        protected static readonly Brush DefaultColor1 = Brushes.Black;
        protected static readonly Brush DefaultColor2 = new SolidBrush(Color.FromArgb(153, 153, 153));
        protected static readonly Brush InvalidContentColor = new SolidBrush(Color.FromArgb(240, 0, 0));
        protected readonly StringFormat leftAlignment;

        public TwoLinesRenderer(VirtualMachine vm, CodeView codeView)
            : base(vm, codeView)
        {
            leftAlignment = new StringFormat();
            leftAlignment.Alignment = StringAlignment.Near;
            leftAlignment.LineAlignment = StringAlignment.Center;
        }
        /// <summary>
        /// Reused drawing position; DrawContent resets both X and Y at the start of every call.
        /// </summary>
        private PointF origen;

        /// <summary>
        /// The first string is bold when the block was created by the last executed instruction, or
        /// is a Variable last written by it. The second string always uses the normal font. Width
        /// is not used by this layout.
        /// </summary>
        protected override void DrawContent(Graphics g, Block block, int x, int y, int width)
        {
            string str1, str2;
            Brush color1 = DefaultColor1;
            Brush color2 = DefaultColor2;
            
            Font f = block.CreatedBy == vm.LastExecuted && block.CreatedBy != null ? NewContentFont : ContentFont;
            Variable var = block as Variable;
            if (var != null && var.LastWrite != null && var.LastWrite == vm.LastExecuted)
                f = NewContentFont;
            // Pixel height of the whole block, used to centre the text on small blocks.
            int blockSize = block.Size * MemoryView.PixelsPerByte;
            
            GetStrings(block, out str1, ref color1, out str2, ref color2);

            // Width of the first string decides where the second one goes when they share a line.
            int l = (int)g.MeasureString(str1, f).Width;
            origen.X = x;
            if (block.Size > 3)
                origen.Y = y + 24; // Offset de una línea porque no hay espacio para dos líneas
            else 
                origen.Y = y + blockSize / 2;
            g.DrawString(str1, f, color1, origen, leftAlignment);
            // For big blocks the second string goes one line down. Otherwise it goes to the right
            // at String2Tab, or further when the first string is wide. For example, a 35 px first
            // string needs 35 + 12 = 47 > 40, so the second string starts 47 px in.
            if (block.Size > 3)
                origen.Y += 16; // Siguiente línea
            else if (l + MinimumSeparation > String2Tab)
                origen.X += l + MinimumSeparation;
            else
                origen.X += String2Tab;
            g.DrawString(str2, ContentFont, color2, origen, leftAlignment);
        }
        /// <summary>
        /// Implementations must assign both strings. The colours arrive holding the defaults and
        /// are changed only when needed.
        /// </summary>
        protected abstract void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2);
    }

    public class OperandRenderer: TwoLinesRenderer
    {
        public OperandRenderer(VirtualMachine vm, CodeView codeView)
            : base(vm, codeView)
        {
        }

        /// <summary>
        /// Two shades so neighbouring blocks can be told apart; Render's dark flag chooses between
        /// them.
        /// </summary>
        static readonly Brush dark = new SolidBrush(Color.FromArgb(232, 238, 244));
        static readonly Brush light = new SolidBrush(Color.FromArgb(238, 242, 249));
        protected override Brush BlockBackground(bool darkBackground)
        {
            if (darkBackground)
                return dark;
            return light;
        }
        /// <summary>
        /// Garbage turns the first string red. An illegal write replaces both strings with fixed
        /// warnings; otherwise the value read through vm and its LongInfo are shown.
        /// </summary>
        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            Operand operand = block as Operand;
            if (operand.HasGarbage)
                color1 = InvalidContentColor;
            if (operand.IllegalWrite != null)
            {
                string1 = "Basura";
                string2 = "Escritura ilegal";
            }
            else
            {
                string1 = operand.Value(vm);
                string2 = operand.LongInfo;
            }
        }

        /// <summary>
        /// Text starts with the creating instruction, then adds one of: the illegal writer, the
        /// garbage explanation, or the value and its origin. An illegal write takes precedence over
        /// garbage.
        /// </summary>
        public override string FullInfo(Block block)
        {
            Operand op = block as Operand;

            string info = "Valor de tipo '" + op.DataType + "' metido por:\n" +
                          "    " + Format.LeadingAddress(op.CreatedBy.Instruction) + "\n";
            if (op.IllegalWrite != null)
                info += "El valor actual no es válido debido a una escritura ilegal de:\n" +
                        "    " + Format.LeadingAddress(op.IllegalWrite.writer.Instruction);
            else if (op.HasGarbage)
                info += "El valor no es válido debido a que es el resultado de operar con valores inválidos:\n" +
                        "    " + op.LongInfo;
            else
                info += "Valor = " + op.Value(vm) + "\n" +
                        "    Obtenido de " + op.LongInfo;
            return info;
        }

        /// <summary>
        /// Reused list: Actions clears and refills it on every call, so a returned list is only
        /// valid until the next call on this renderer.
        /// </summary>
        List<BlockAction> actions = new List<BlockAction>();

        /// <summary>
        /// Select and rewind to the creating instruction are always offered; the matching pair for
        /// the illegal writer is added only when one exists.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            Operand op = block as Operand;
            actions.Clear();
            actions.Add(new BlockAction("Mostrar la instrucción que introdujo el valor",
                                        new SelectInstruction(vm, codeView, op.CreatedBy.Instruction)));
            actions.Add(new BlockAction("Retroceder al momento de la inserción en la pila",
                                        new RewindToBlockCreation(vm, op)));
            if (op.IllegalWrite != null)
            {
                actions.Add(new BlockAction("Mostrar la instrucción que realizó la escritura ilegal",
                                            new SelectInstruction(vm, codeView, op.IllegalWrite.writer.Instruction)));
                actions.Add(new BlockAction("Retroceder al momento de la escritura ilegal",
                                            new GoToStateChange(vm, op.IllegalWrite.writer)));
            }
            return actions;
        }
    }
    /// <summary>
    /// Free space is drawn with empty strings on white, has null hover text and offers no actions.
    /// </summary>
    public class FreeRenderer: TwoLinesRenderer
    {
        public FreeRenderer(VirtualMachine vm, CodeView codeView)
            : base(vm, codeView)
        {
        }
        protected override Brush BlockBackground(bool darkBackground)
        {
            return Brushes.White;
        }
        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            string1 = string2 = "";
        }
        public override string FullInfo(Block block)
        {
            return null;
        }
        public override List<BlockAction> Actions(Block block)
        {
            return NoActions;
        }
    }

    public class SavedBPRenderer : TwoLinesRenderer
    {
        public SavedBPRenderer(VirtualMachine vm, CodeView codeView)
            : base(vm, codeView)
        {
            // Gray dashed pen, 9 pixels on and 3 off, used for the line along the block's top.
            pen = new Pen(Color.FromArgb(153, 153, 153));
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            pen.DashPattern = new float[]{9, 3};
        }

        static readonly Brush dark = new SolidBrush(Color.FromArgb(241, 226, 233));
        static readonly Brush light = new SolidBrush(Color.FromArgb(247, 238, 242));
        Pen pen;

        /// <summary>
        /// Draws the two strings, then a dashed line one pixel below the block's top edge. The line
        /// starts back at the end of the address column, so it crosses the byte column as well as
        /// the content.
        /// </summary>
        protected override void DrawContent(Graphics g, Block block, int x, int y, int width)
        {
            base.DrawContent(g, block, x, y, 0);
            g.DrawLine(pen, x - BytesWidth - 2 - ContentLeftPadding, y + 1, x + width, y + 1);
        }


        protected override Brush BlockBackground(bool darkBackground)
        {
            if (darkBackground)
                return dark;
            return light;
        }
        /// <summary>
        /// Labels the block as the previous BP and shows its value; an illegal write turns the
        /// label red and replaces the value with a warning.
        /// </summary>
        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            SavedBP value = block as SavedBP;
            if (value.IllegalWrite != null)
            {
                color1 = InvalidContentColor;
                string1 = "BP inválido";
                string2 = "Escritura ilegal";
            }
            else
            {
                string1 = "BP anterior";
                string2 = value.Value(vm);
            }
        }
        public override string FullInfo(Block block)
        {
            SavedBP savedBP = block as SavedBP;

            string info = "Valor anterior del registro BP guardado por:\n" +
                          "    " + Format.LeadingAddress(savedBP.CreatedBy.Instruction) + "\n";
            if (savedBP.IllegalWrite != null)
                info += "El valor actual no es válido debido a una escritura ilegal de:\n" +
                        "    " + Format.LeadingAddress(savedBP.IllegalWrite.writer.Instruction);
            else
                info += "Valor = " + savedBP.Value(vm);
            return info;
        }

        List<BlockAction> actions = new List<BlockAction>();

        /// <summary>
        /// Same shape as the operand actions, aimed at the instruction that saved BP and at the
        /// illegal writer if any.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            SavedBP savedBP = block as SavedBP;
            actions.Clear();
            actions.Add(new BlockAction("Mostrar el Call que introdujo el valor",
                                        new SelectInstruction(vm, codeView, savedBP.CreatedBy.Instruction)));
            actions.Add(new BlockAction("Retroceder hasta el Call",
                                        new RewindToBlockCreation(vm, savedBP)));
            if (savedBP.IllegalWrite != null)
            {
                actions.Add(new BlockAction("Mostrar la instrucción que realizó la escritura ilegal",
                                            new SelectInstruction(vm, codeView, savedBP.IllegalWrite.writer.Instruction)));
                actions.Add(new BlockAction("Retroceder al momento de la escritura ilegal",
                                            new GoToStateChange(vm, savedBP.IllegalWrite.writer)));
            }
            return actions;
        }
    }
    public class RetAddressRenderer : TwoLinesRenderer
    {
        public RetAddressRenderer(VirtualMachine vm, CodeView codeView)
            : base(vm, codeView)
        {
            pen = new Pen(Color.FromArgb(153, 153, 153));
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            pen.DashPattern = new float[] { 9, 3 };
        }

        static readonly Brush dark = new SolidBrush(Color.FromArgb(241, 226, 233));
        static readonly Brush light = new SolidBrush(Color.FromArgb(247, 238, 242));
        Pen pen;

        /// <summary>
        /// Dashed line on the block's last pixel row: height is Size * PixelsPerByte, so the line
        /// sits at y + height - 1.
        /// </summary>
        protected override void DrawContent(Graphics g, Block block, int x, int y, int width)
        {
            base.DrawContent(g, block, x, y, 0);
            int height = block.Size * MemoryView.PixelsPerByte;
            g.DrawLine(pen, x - BytesWidth - 2 - ContentLeftPadding, y + height - 1, x + width, y + height - 1);
        }

        protected override Brush BlockBackground(bool darkBackground)
        {
            if (darkBackground)
                return dark;
            return light;
        }
        /// <summary>
        /// Names the function that holds the creating instruction, except for "init", which gets a
        /// generic label.
        /// </summary>
        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            RetAddress value = block as RetAddress;
            if (value.IllegalWrite != null)
            {
                color1 = InvalidContentColor;
                string1 = "Dirección de retorno inválida";
                string2 = "Escritura ilegal";
            }
            else
            {
                if (value.CreatedBy.Instruction.Function.Name == "init")
                    string1 = "Dirección de retorno";
                else
                    string1 = "Retorno a '" + value.CreatedBy.Instruction.Function.Name + "'";
                string2 = value.Value(vm);
            }
        }
        /// <summary>
        /// For a valid value, reads the stored word at the block start and looks it up in
        /// vm.Program to show the instruction it returns to. When there is an illegal write, it
        /// shows that writer instead.
        /// </summary>
        public override string FullInfo(Block block)
        {
            RetAddress retAddress = block as RetAddress;

            string info;
            if (retAddress.CreatedBy.Instruction.Function.Name == "init")
                info = "Dirección de retorno guardada por:\n" +
                       "    " + Format.LeadingAddress(retAddress.CreatedBy.Instruction) + "\n";
            else
                info = "Dirección de retorno a la función '" + retAddress.CreatedBy.Instruction.Function.Name + "()' guardada por:\n" +
                       "    " + Format.LeadingAddress(retAddress.CreatedBy.Instruction) + "\n";
            if (retAddress.IllegalWrite != null)
                info += "El valor actual no es válido debido a una escritura ilegal de:\n" +
                        "    " + Format.LeadingAddress(retAddress.IllegalWrite.writer.Instruction);
            else
            {
                int addr = WordValue.ReadInt(vm, retAddress.Start);
                info += "Retorna a:\n" +
                        "    " + Format.LeadingAddress(vm.Program[addr]);
            }
            return info;
        }

        List<BlockAction> actions = new List<BlockAction>();

        /// <summary>
        /// Select and rewind target the instruction that stored the address; the pair for the
        /// illegal writer is added only when one exists.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            RetAddress retAddress = block as RetAddress;
            actions.Clear();
            actions.Add(new BlockAction("Mostrar el Call que introdujo el valor",
                                        new SelectInstruction(vm, codeView, retAddress.CreatedBy.Instruction)));
            actions.Add(new BlockAction("Retroceder al Call",
                                        new RewindToBlockCreation(vm, retAddress)));
            if (retAddress.IllegalWrite != null)
            {
                actions.Add(new BlockAction("Mostrar la instrucción que realizó la escritura ilegal",
                                            new SelectInstruction(vm, codeView, retAddress.IllegalWrite.writer.Instruction)));
                actions.Add(new BlockAction("Retroceder al momento de la escritura ilegal",
                                            new GoToStateChange(vm, retAddress.IllegalWrite.writer)));
            }
            return actions;
        }
    }

    public class BlockFragmentRenderer : TwoLinesRenderer
    {
        public BlockFragmentRenderer(VirtualMachine vm, CodeView codeView)
            : base(vm, codeView)
        {
        }

        /// <summary>
        /// One reddish fill for both light and dark rows, with both strings drawn in the invalid
        /// colour.
        /// </summary>
        static readonly Brush color = new SolidBrush(Color.FromArgb(255, 206, 206));

        protected override Brush BlockBackground(bool darkBackground)
        {
            return color;
        }
        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            color1 = color2 = InvalidContentColor;
            string1 = "Fragmento";
            string2 = "Bytes sin retirar";
        }
        /// <summary>
        /// Removed count is the original size minus what is left. For example, an original 4-byte
        /// block leaving a 1-byte fragment reports 3 removed.
        /// </summary>
        public override string FullInfo(Block block)
        {
            BlockFragment bf = block as BlockFragment;

            string info = "Bytes dejados en la pila por:\n" +
                          "    " + Format.LeadingAddress(bf.CreatedBy.Instruction) + "\n";
            info += "El bloque original era de " + bf.originalBlock.Size + " bytes y se retiraron solamente " + (bf.originalBlock.Size - bf.Size);
            return info;
        }

        List<BlockAction> actions = new List<BlockAction>();

        /// <summary>
        /// Offers selecting the instruction that left the bytes and rewinding to the fragment's
        /// creation.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            BlockFragment bf = block as BlockFragment;

            actions.Clear();
            actions.Add(new BlockAction("Mostrar la instrucción que no sacó suficientes bytes",
                                        new SelectInstruction(vm, codeView, bf.CreatedBy.Instruction)));
            actions.Add(new BlockAction("Retroceder al momento del error",
                                        new RewindToBlockCreation(vm, bf)));
            return actions;
        }
    }
}
