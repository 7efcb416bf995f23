/*
 * Draws the program being debugged as a scrolling listing in which each row is a ViewLine holding
 * source text, plain listing text, or an instruction row with its first instruction. SetModel
 * builds that list once, either from the low-level listing alone or merged with the high-level
 * source named in the program's symbolic info. It then sizes the scroll area from the widest
 * measured row and the row count. OnPaint draws only the visible rows, marking the selected row
 * and the row of the current instruction with the arrow image and bold text. Clicks and Up/Down
 * move the selection, double-clicks run or rewind the machine to the clicked instruction, and
 * VMRunning/VMReady disable and then re-enable the view.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text;

using GVM.Instructions;
using GVM.StateModule;
using GVM.Actions;
using GVM.Properties;

namespace GVM.Views
{
    public partial class CodeView : UserControl
    {

        /// <summary>
        /// Double buffering keeps the full repaints from flickering. highLevelFont shares the bold
        /// pointer font, and instructionColor is left unset here because ComposeText picks it
        /// depending on whether the source was merged.
        /// </summary>
        public CodeView()
        {
            DoubleBuffered = true;

            marginColor = new SolidBrush(Color.FromArgb(236, 231, 214));

            flecha = Resources.Flecha;

            addressColor = new SolidBrush(Color.FromArgb(149, 149, 149));
            addressBackground = new SolidBrush(Color.FromArgb(244, 244, 234));
            selectionBackground = new SolidBrush(Color.White);
            selectionBorder = new Pen(Color.FromArgb(204, 199, 186));

            lowLevelColor = new SolidBrush(Color.FromArgb(120, 120, 120));
            highLevelColor = new SolidBrush(Color.FromArgb(80, 80, 163));
            currentIPColor = new SolidBrush(Color.FromArgb(180, 80, 80));

            normalFont = new Font("Courier new", 10);
            currentIPFont = new Font("Courier new", 10, FontStyle.Bold);
            highLevelFont = currentIPFont;
        }

        /// <summary>
        /// Order matters here. ComposeText needs this.vm to read the program and fills viewLines,
        /// and both FindIPLine and the scroll size depend on that list. The selection starts on the
        /// pointer row, or at -1 when the machine has already finished.
        /// </summary>
        public void SetModel(VirtualMachine vm, TextReader lowLevelFile)
        {
            this.vm = vm;

            vm.VMReady += vm_VMReady;
            vm.VMRunning += vm_VMRunning;

            int width = ComposeText(lowLevelFile);

            FindIPLine();
            selectedLineIndex = IPLineIndex;

            runToAction = new RunToInstruction(vm);
            rewindToAction = new RewindToInstruction(vm);

            // Resetting to the origin before turning AutoScroll on shows the listing from its top.
            // The virtual height is one font height per row: 200 rows at 16 pixels give 3200. The
            // width adds TextLeft for the margin and address columns.
            AutoScrollPosition = new Point(0, 0);
            AutoScroll = true;

            AutoScrollMinSize =
                new Size(width + TextLeft, normalFont.Height * viewLines.Count);

            Invalidate();
        }

        /// <summary>
        /// Horizontal layout in pixels: the arrow margin is 16 wide, addresses start at 24 and row
        /// text at 68. OnPaint also draws a 44-pixel address background starting one pixel to the
        /// right of the margin.
        /// </summary>
        private const int MarginWidth = 16;
        private const int AddressLeft = 24;
        private const int TextLeft = 68;

        private VirtualMachine vm;

        private List<ViewLine> viewLines = new List<ViewLine>();

        private Font normalFont;
        private Font currentIPFont;
        private Font highLevelFont;
        private Bitmap flecha;

        private Brush selectionBackground;
        private Brush marginColor;
        private Brush instructionColor;
        private Brush lowLevelColor;
        private Brush highLevelColor;
        private Brush addressColor;
        private Brush addressBackground;
        private Brush currentIPColor;

        private Pen selectionBorder;

        /// <summary>
        /// Both are indexes into viewLines, where -1 means no row.
        /// </summary>
        private int selectedLineIndex;
        private int IPLineIndex;

        private RunToInstruction runToAction;
        private RewindToInstruction rewindToAction;

        /// <summary>
        /// Disabling hides the selection box and the pointer arrow, because OnPaint draws them only
        /// while Enabled.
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

        /// <summary>
        /// When called off the UI thread, it posts itself to the UI thread and returns, so the
        /// refresh always runs on the UI thread.
        /// </summary>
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

            UpdateWhenPaused();
        }

        /// <summary>
        /// Does nothing before SetModel. When the machine has finished, IPLineIndex becomes -1 and
        /// the selection stays where it was, so only a repaint happens.
        /// </summary>
        public void UpdateWhenPaused()
        {
            if (vm == null)
                return;

            if (!Enabled)
                Enabled = true;

            FindIPLine();
            if (IPLineIndex != -1)
            {
                selectedLineIndex = IPLineIndex;

                if (!IsLineVisible(IPLineIndex))
                    ScrollTo(IPLineIndex);
            }
            Invalidate();
        }

        /// <summary>
        /// -1 once the machine has finished, so no arrow is drawn; otherwise the row of the current
        /// state's instruction.
        /// </summary>
        private void FindIPLine()
        {
            if (vm.Finished)
            {
                IPLineIndex = -1;
                return;
            }

            IPLineIndex = InstructionIndex(vm.Current.Instruction);
        }

        /// <summary>
        /// Scans from the top for the first row whose first instruction's address is not below the
        /// target, skipping rows with no instruction. An exact address match returns that row.
        /// Otherwise the index just before it is returned: with rows holding addresses 4 and 9 and
        /// a target of 6, the scan stops at 9 and returns the row before it.
        /// </summary>
        private int InstructionIndex(Instruction instr)
        {
            // Buscar el indice en el vector
            int instrIndex = 0;

            while (viewLines[instrIndex].FirstInstruction == null ||
                    viewLines[instrIndex].FirstInstruction.Address < instr.Address)
                instrIndex++;

            // The instruction is in the line
            if (viewLines[instrIndex].FirstInstruction.Address == instr.Address)
                return instrIndex;

            // the instruction is in the previos line
            return instrIndex - 1;
        }

        /// <summary>
        /// AutoScrollPosition is negative when scrolled, so -scroll.Y / height gives the first
        /// visible row and y its top in client coordinates. For example, with a 16-pixel height and
        /// scroll.Y of -40, drawing starts at row 2 with y = -8, partly hidden.
        /// </summary>
        protected override void OnPaint(PaintEventArgs ev)
        {
            if (vm == null)
                return;

            // Calculo primera linea visible y posición Y
            Point scroll = AutoScrollPosition;

            // The margin and address backgrounds move only with horizontal scroll and cover the
            // whole control height.
            ev.Graphics.FillRectangle(marginColor, scroll.X, 0, MarginWidth, Height);
            ev.Graphics.FillRectangle(addressBackground, scroll.X + MarginWidth + 1, 0, 44, Height);

            int firstLineIndex = -scroll.Y / normalFont.Height;
            int y = firstLineIndex * normalFont.Height + scroll.Y;

            for (int lineIndex = firstLineIndex; lineIndex < viewLines.Count && y < Height - scroll.Y ; lineIndex++)
            {
                ViewLine viewLine = viewLines[lineIndex];

                // There are three kinds of row: source rows in the high-level font and colour,
                // rows without an instruction in the low-level colour, and instruction rows, which
                // also get selection, arrow and address.
                if (viewLine.IsHighLevel)
                    ev.Graphics.DrawString(
                        viewLine.Text, highLevelFont, highLevelColor, TextLeft + scroll.X, y
                    );
                else if (viewLine.FirstInstruction == null)
                    ev.Graphics.DrawString(
                        viewLine.Text, normalFont, lowLevelColor, TextLeft + scroll.X, y
                    );
                else
                {
                    // The selection box is drawn only while enabled. It spans from the margin to
                    // the client's right edge, with the fill inset one pixel inside its border.
                    if (selectedLineIndex == lineIndex && this.Enabled)
                    {
                        int rectLeft = scroll.X + MarginWidth + 1;
                        int rectWidth = ClientRectangle.Width - rectLeft;
                        ev.Graphics.FillRectangle(
                            selectionBackground,
                            rectLeft,
                            y + 1, rectWidth - 3, normalFont.Height - 2
                        );

                        ev.Graphics.DrawRectangle(
                            selectionBorder,
                            rectLeft,
                            y, rectWidth - 2, normalFont.Height - 1
                        );
                    }

                    // Finished is checked as well as IPLineIndex, so no arrow is drawn once the
                    // program has ended even if the index was not recomputed.
                    if (lineIndex == IPLineIndex && !vm.Finished && this.Enabled)
                    {
                        ev.Graphics.DrawImage(flecha, scroll.X, y);
                        ev.Graphics.DrawString(
                            viewLine.Text, currentIPFont, currentIPColor, TextLeft + scroll.X, y
                        );
                    }                    
                    else
                        ev.Graphics.DrawString(
                            viewLine.Text, normalFont, instructionColor, TextLeft + scroll.X, y
                        );
                    
                    // The row's first instruction address is drawn in the address column, passed
                    // to Format.LeadingZeros with a width of 4.
                    ev.Graphics.DrawString(Format.LeadingZeros(viewLine.FirstInstruction.Address, 4), 
                        normalFont, addressColor, AddressLeft + scroll.X, y);
                }
                y += normalFont.Height;
            }
        }

        /// <summary>
        /// A resize changes how many rows fit and how wide the selection box is, so the whole
        /// control is repainted.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        /// <summary>
        /// Vertical scrolling is not invalidated here; horizontal scroll shifts the margin and
        /// addresses, which are drawn relative to AutoScrollPosition.X.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                Invalidate();
        }

        /// <summary>
        /// Exactly Shift or exactly Control rewinds to the clicked instruction, but only if the
        /// machine can rewind. Otherwise a double-click runs forward to it unless the program has
        /// finished. Both paths reuse the actions built in SetModel, setting their Instruction
        /// before each Exec.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            Instruction instr = InstructionClicked(e.Y);
            if (instr == null)
                return;

            if (ModifierKeys == Keys.Shift || ModifierKeys == Keys.Control)
            {
                if (vm.CanRewind)
                {
                    rewindToAction.Instruction = instr;
                    rewindToAction.Exec();
                }
            }   
            else if (!vm.Finished)
            {
                runToAction.Instruction = instr;
                runToAction.Exec();
            }
        }

        /// <summary>
        /// Clicks on rows without an instruction, or below the last row, leave the selection
        /// unchanged.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            Instruction instr = InstructionClicked(e.Y);
            if (instr != null)
                SelectedInstruction = instr;
        }

        /// <summary>
        /// Adds the scroll offset back to the client Y: y 20 with scroll.Y -40 and 16-pixel rows is
        /// row 3.
        /// </summary>
        private Instruction InstructionClicked(int y)
        {
            int lineIndex = (y - AutoScrollPosition.Y) / normalFont.Height;
            if (lineIndex < viewLines.Count && viewLines[lineIndex].FirstInstruction != null)
                return viewLines[lineIndex].FirstInstruction;

            return null;
        }

        /// <summary>
        /// Returns the next instruction row at or after index, or -1 when there is none before the
        /// end.
        /// </summary>
        private int FindExecutableLine(int index)
        {
            while (index < viewLines.Count && viewLines[index].FirstInstruction == null)
                index++;

            if (index == viewLines.Count)
                return -1;

            return index;
        }

        /// <summary>
        /// Returns the nearest instruction row at or before index. When the loop starts at a valid
        /// index and finds none, it stops at -1.
        /// </summary>
        private int FindBackExecutableLine(int index)
        {
            while (index >= 0 && viewLines[index].FirstInstruction == null)
                index--;

            return index;
        }

        /// <summary>
        /// Up and Down are claimed as input keys so they reach OnKeyDown instead of moving focus to
        /// another control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Up || keyData == Keys.Down)
                return true;

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            int lineIndex;
            switch (e.KeyCode)
            {
                // Selection moves through the SelectedInstruction setter, which repaints or
                // scrolls as needed. With nothing selected, Down searches from row 0.
                case Keys.Down:
                    lineIndex = FindExecutableLine(selectedLineIndex + 1);
                    if (lineIndex == -1)
                        break;

                    SelectedInstruction = viewLines[lineIndex].FirstInstruction;
                    break;

                case Keys.Up:
                    lineIndex = FindBackExecutableLine(selectedLineIndex - 1);
                    if (lineIndex == -1)
                        break;

                    SelectedInstruction = viewLines[lineIndex].FirstInstruction;
                    break;

                // AutoScrollPosition is read as negative offsets but set with positive ones, hence
                // the negations. PageUp and PageDown move one client height and leave the
                // selection where it is.
                case Keys.PageUp:
                    AutoScrollPosition = new Point(
                        -AutoScrollPosition.X,
                        -AutoScrollPosition.Y - ClientRectangle.Height
                    );
                    break;

                case Keys.PageDown:
                    AutoScrollPosition = new Point(
                        -AutoScrollPosition.X,
                        -AutoScrollPosition.Y + ClientRectangle.Height
                    );
                    break;

                case Keys.Home:
                    AutoScrollPosition = new Point(0, 0);
                    break;

                case Keys.End:
                    // Asks for the full content height, which reaches the end of the listing.
                    AutoScrollPosition = new Point(0, viewLines.Count * normalFont.Height);
                    break;
            }
        }

        /// <summary>
        /// The getter returns null with no selection, and also when the selected row has no
        /// instruction. The setter maps the instruction to its row with InstructionIndex. A visible
        /// row repaints only the band between the old and new rows; a hidden one is recentred.
        /// </summary>
        internal Instruction SelectedInstruction
        {
            get
            {
                if (selectedLineIndex != -1)
                    return viewLines[selectedLineIndex].FirstInstruction;
                else
                    return null;
            }
            set
            {
                int oldLineIndex = selectedLineIndex;
                int newLineIndex = InstructionIndex(value);

                // The same line is still scrolled into view when it is hidden.
                if (oldLineIndex == newLineIndex && IsLineVisible(newLineIndex))
                    return;

                selectedLineIndex = newLineIndex;

                if (IsLineVisible(selectedLineIndex))
                {
                    // The band runs from the top of the upper row to the bottom of the lower one:
                    // old 5 and new 8 with 16-pixel rows and no scroll invalidate y 80 to 144.
                    int top = Math.Min(oldLineIndex, newLineIndex) * normalFont.Height + AutoScrollPosition.Y;
                    int bottom = (Math.Max(oldLineIndex, newLineIndex) + 1) * normalFont.Height + AutoScrollPosition.Y;

                    Invalidate(
                        new Rectangle(
                            AutoScrollPosition.X + MarginWidth + 1,
                            top,
                            Width,
                            bottom - top
                        )
                    );
                }
                else
                    ScrollTo(selectedLineIndex);
            }
        }

        /// <summary>
        /// Returns the widest row's width in pixels. Without a source file in the symbolic info,
        /// only the listing is loaded and instructions keep the same colour as high-level rows. If
        /// the source cannot be opened, a warning is shown and the listing is used instead. After a
        /// successful merge, instruction rows switch to gray so the source stands out.
        /// </summary>
        private int ComposeText(TextReader lowLevelStream)
        {
            instructionColor = new SolidBrush(Color.FromArgb(80, 80, 163));

            if (vm.Program.SymbolicInfo.SourceFile == null)
                return LoadLowLevelFile(lowLevelStream);

            // Abrir el fichero de alto nivel ...
            // Mirar si en el directorio "actual" están ...
            string cwd = Directory.GetCurrentDirectory();
            // Path.GetFullPath resolves a relative source name against the current directory, so
            // the directory is switched to the program file's folder only around that call and
            // then restored. An absolute name is unaffected.
            Directory.SetCurrentDirectory(
                Path.GetDirectoryName(Path.GetFullPath(vm.Program.FileName))
            );
            string highLevelPath = Path.GetFullPath(vm.Program.SymbolicInfo.SourceFile);

            Directory.SetCurrentDirectory(cwd);
            StreamReader highLevelFile = null;
            try
            {
                // Encoding.Default reads the source in the system's default code page.
                highLevelFile = new StreamReader(
                    highLevelPath, Encoding.Default
                );
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "No se ha podido abrir el fichero:\r\n\t #source \"" + vm.Program.SymbolicInfo.SourceFile + "\" " +
                    "\r\n\r\nSe ha buscado en '" + highLevelPath + "' " +
                    "\r\nSe procederá a la depuración usando solamente el fichero de bajo nivel",
                    "Error al abrir el fichero de alto nivel",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );

                return LoadLowLevelFile(lowLevelStream);
            }

            int width = MergeHighLevelFile(highLevelFile);

            highLevelFile.Close();
            instructionColor = new SolidBrush(Color.FromArgb(150, 150, 150));
            return width;
        }

        /// <summary>
        /// Places the row about half a screen below the top: row 100 with 16-pixel rows and a
        /// 400-pixel client requests 1400.
        /// </summary>
        private void ScrollTo(int lineIndex)
        {
            AutoScrollPosition =
                new Point(0, lineIndex * normalFont.Height - ClientRectangle.Height / 2);

            Invalidate();
        }

        /// <summary>
        /// Counts only rows that fit whole: with a 400-pixel client, 16-pixel rows and scroll.Y
        /// -40, rows 2 to 26 inclusive are visible.
        /// </summary>
        private bool IsLineVisible(int lineIndex)
        {
            int firstVisibleLine = -AutoScrollPosition.Y / normalFont.Height;
            int lastVisibleLine = firstVisibleLine + ClientRectangle.Height / normalFont.Height;

            return lineIndex >= firstVisibleLine && lineIndex < lastVisibleLine;
        }

        /// <summary>
        /// Each listing line becomes a row, and each instruction is attached to the row named by
        /// its 1-based FileLine. Only the first instruction reaching a row becomes its
        /// FirstInstruction.
        /// </summary>
        private int LoadLowLevelFile(TextReader lowLevelFile)
        {
            viewLines = new List<ViewLine>();

            Graphics g = this.CreateGraphics();
            int width = 0;
            string s;

            while ((s = lowLevelFile.ReadLine()) != null)
            {
                viewLines.Add(new ViewLine(s, false));
                width = Math.Max(width, (int)g.MeasureString(s, normalFont).Width);
            }

            g.Dispose();

            foreach (Instruction instr in vm.Program.Code)
            {
                // Fake halt
                if (instr is Halt && (instr as Halt).IsImplicit)
                {
                    // An implicit halt has no text in the listing, so a "halt" row is inserted at
                    // its FileLine, or appended when that position is past the end. Inserting
                    // shifts later rows down by one.
                    if (instr.FileLine - 1 >= viewLines.Count)
                        viewLines.Add(new ViewLine("halt", false));
                    else
                        viewLines.Insert(instr.FileLine - 1, new ViewLine("halt", false));
                }
                
                ViewLine viewLine = viewLines[instr.FileLine - 1];

                if (viewLine.FirstInstruction == null)
                    viewLine.FirstInstruction = instr;                
            }

            return width;
        }

        private int MergeHighLevelFile(TextReader highLevelStream)
        {
            viewLines = new List<ViewLine>();

            Graphics g = this.CreateGraphics();
            int width = 0;

            int lastWrittenLine = 1;
            Program program = vm.Program;
            int numInstrs = 0;
            string leadingSpaces = "";
            string lineText = null;

            while (numInstrs < program.Count)
            {
                if (lastWrittenLine <= program[numInstrs].FromSourceLine)
                {
                    lineText = highLevelStream.ReadLine();
                    if (lineText == null)
                    {
                        // If the source runs out early, this makes every remaining instruction
                        // take the else branch, so none is lost.
                        lastWrittenLine = int.MaxValue;
                        continue;
                    }

                    lastWrittenLine++;
                    // Tabs become three spaces before the indentation is measured.
                    lineText = lineText.Replace("\t", "   ");
                    leadingSpaces = GetLeadingSpaces(lineText);
                    viewLines.Add(new ViewLine(lineText, true));
                }
                else
                {
                    lineText = leadingSpaces + program[numInstrs].ToString();
                    viewLines.Add(new ViewLine(lineText, program[numInstrs++]));
                }

                width = Math.Max(width, (int) g.MeasureString(lineText, normalFont).Width);
            }

            while ((lineText = highLevelStream.ReadLine()) != null)
            {
                viewLines.Add(new ViewLine(lineText, true));
                width = Math.Max(width, (int) g.MeasureString(lineText, normalFont).Width);
            }

            g.Dispose();

            return width;
        }

        /// <summary>
        /// Blank lines give no indent, and the Trim check guarantees a non-space character, so the
        /// loop stops within the line. Otherwise it returns as many spaces as the line starts with.
        /// </summary>
        private string GetLeadingSpaces(string line)
        {
            if (line.Trim().Length == 0)
                return "";

            int i = 0;
            while (line[i] == ' ')
                i++;

            return new string(' ', i);
        }
    }

    #region ViewLine
    /// <summary>
    /// One drawn row. Source rows set IsHighLevel. Listing rows start with no instruction and may
    /// get one attached by LoadLowLevelFile, while merged instruction rows receive theirs in the
    /// constructor.
    /// </summary>
    class ViewLine
    {
        public string Text;
        public readonly bool IsHighLevel;
        private Instruction instr;

        public ViewLine(string text, bool isHighLevel)
        {
            Text = text;
            IsHighLevel = isHighLevel;
        }

        public ViewLine(string text, Instruction instr)
        {
            Text = text;
            this.instr = instr;
        }

        public Instruction FirstInstruction
        {
            get { return instr; }
            set { instr = value; }
        }
    }
    #endregion
}
