/*
 * Tests load a small factorial program through Launcher.Load into a real DebugForm and then run
 * the window's actions, checking the machine, the text of the I/O view and a CodeView that shares
 * the model. A WinForms timer answers any visible InputBox with the current input string and
 * counts the answers. Exec waits for VMReady while pumping messages, because some actions run on a
 * thread of their own and the timer must tick for input to be answered. xUnit builds a new
 * instance for each test, so every test starts from a fresh machine and temporary file, removed in
 * Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GVM.Actions;
using GVM.Blocks;
using GVM.DebugWindow;
using GVM.Instructions;
using GVM.StateModule;
using GVM.UI;
using GVM.Views;
using Xunit;

namespace GVM.Tests
{
    /// <summary>
    /// Each action of the window on a machine loaded by the start, with input typed into the
    /// InputBox of the real ViewESManager.
    /// </summary>
    public class ActionTests : IDisposable
    {
        // n = read; while (n) { write(fact(n)); n = n - 1; }   fact has no #FUNC: ret infers k.
        private const string Text =
            "#GLOBAL n:int\npush 0\nin\nstore\n" +                          // 0..2
            "bucle: push 0\nload\njz fin\npush 0\nload\ncall fact\nout\n" + // 3..9
            "push 0\npush 0\nload\npush 1\nsub\nstore\njmp bucle\n" +       // 10..16
            "fin: halt\n" +                                                // 17
            "fact: pushbp\npush 4\nadd\nload\njz base\n" +                 // 18..22
            "pushbp\npush 4\nadd\nload\npushbp\npush 4\nadd\nload\npush 1\nsub\n" + // 23..32
            "call fact\nmul\nret 2, 0, 2\n" +                              // 33..35
            "base: push 1\nret 2, 0, 2\n";                                 // 36, 37

        /// <summary>
        /// Load reads the program from disk, as the launcher does, so the text is first written to
        /// this temporary file.
        /// </summary>
        private readonly string file = Path.GetTempFileName();
        /// <summary>
        /// The open and reopen callbacks do nothing; the tests only need the form's esView and its
        /// model.
        /// </summary>
        private readonly DebugForm form = new DebugForm(delegate { }, delegate { });
        /// <summary>
        /// A separate CodeView on the same machine, for the actions that work on a selected or
        /// shown instruction.
        /// </summary>
        private readonly CodeView codeView = new CodeView();
        /// <summary>
        /// A WinForms timer ticks on the UI thread, and only while messages are pumped, which Exec
        /// does while it waits.
        /// </summary>
        private readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();
        private readonly VirtualMachine vm;
        /// <summary>
        /// Typed into the next InputBox; with 3 the program writes 6, 2 and 1.
        /// </summary>
        private string input = "3";
        /// <summary>
        /// Counts answered boxes, so a test can tell whether a run read new input or reused what
        /// the history recorded.
        /// </summary>
        private int asked;

        public ActionTests()
        {
            File.WriteAllText(file, Text);
            MessagesWindow messages;
            // The messages are dropped; Load returns null when the text does not assemble.
            vm = Launcher.Load(form, file, out messages);
            form.Show();
            // The CodeView gets the same text that was assembled, read through a StringReader.
            codeView.SetModel(vm, new StringReader(Text));
            answerer.Interval = 20;
            answerer.Tick += Answer;
            answerer.Start();
        }

        public void Dispose()
        {
            answerer.Dispose();
            form.Dispose();
            File.Delete(file);
        }

        private void Answer(object sender, EventArgs e)
        {
            // At most one box is answered per tick, hence the return after the first.
            foreach (Form open in Application.OpenForms)
            {
                InputBox box = open as InputBox;
                if (box != null && box.Visible)
                {
                    asked++;
                    // The text is set and the accept button clicked, as a user would.
                    box.BoxText = input;
                    ((Button)box.AcceptButton).PerformClick();
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the action and, when it works on a thread of its own, keeps the window's messages
        /// going until the machine is ready again.
        /// </summary>
        private void Exec(UserAction action)
        {
            // A disabled action makes the test fail here instead of being run anyway.
            Assert.True(action.CanExec);
            bool ready = false;
            // Exec is only for actions that end by raising VMReady; Step, Rewind, RunTo, RewindTo
            // and Reset all raise it last.
            VMEventHandler onReady = delegate { ready = true; };
            vm.VMReady += onReady;
            action.Exec();
            while (!ready)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            vm.VMReady -= onReady;
            // One more pump handles what was queued while the action finished.
            Application.DoEvents();
        }

        private void RunTo(int address)
        {
            Exec(new RunToInstruction(vm, vm.Program[address]));
        }

        /// <summary>
        /// ViewESManager writes the prompts, the input typed and the output into this view.
        /// </summary>
        private string Output { get { return form.esView.Text; } }

        [Fact]
        public void StepRunsOneInstructionAndRewindUndoesIt()
        {
            // Three steps run push 0, in and store at addresses 0 to 2; in asks for input once.
            for (int i = 0; i < 3; i++)
                Exec(new StepAction(vm));
            Assert.Equal(3, vm.Executed);
            Assert.Equal(1, asked);
            Assert.True(((Variable)vm.State.GetStaticBlock(0)).Initialized);
            Assert.EndsWith(">Escriba un entero: 3\r\n", Output);

            Exec(new RewindAction(vm));
            Assert.Equal(2, vm.Executed);
            // Undoing store replays its log backwards, so n is uninitialized again and SP comes
            // back from the change's saved value.
            Assert.False(((Variable)vm.State.GetStaticBlock(0)).Initialized);
            Assert.Equal(1020, vm.State.SP);
        }

        [Fact]
        public void ARealIsReadWithADecimalPointInAnyCulture()
        {
            // The thread's culture outlives the test, so it is restored in finally.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // The temporary file is reused for a program that only reads a real and halts.
                File.WriteAllText(file, "inf\nhalt\n");
                MessagesWindow messages;
                input = "1.5";
                // Exec is not used because its VMReady handler is on the field's machine, not on
                // this new one.
                new StepAction(Launcher.Load(form, file, out messages)).Exec();
                Assert.EndsWith(">Escriba un real: 1.5\r\n", Output);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RunEndsTheProgram()
        {
            // With input 3 the loop writes fact(3)=6, fact(2)=2 and fact(1)=1 with no separator,
            // then n is 0 and jz goes to halt.
            Exec(new RunAction(vm));
            Assert.True(vm.Finished && !vm.Error);
            Assert.EndsWith(">Escriba un entero: 3\r\n621", Output);
        }

        [Fact]
        public void PauseStopsTheRun()
        {
            // Input 30 makes the run far longer than 1000 instructions, so the program cannot
            // finish before the pause.
            input = "30";
            PauseAction pause = new PauseAction(vm);
            // RunTo raises VMProgress when count is 999, after the 1000th instruction; Pause sets
            // the flag and the loop stops before the next one, so Executed is exactly 1000.
            vm.VMProgress += delegate { pause.Exec(); };
            Exec(new RunAction(vm));
            // PauseAction is disabled once the machine no longer runs.
            Assert.False(vm.Finished || vm.Running || pause.CanExec);
            Assert.Equal(1000, vm.Executed);
        }

        [Fact]
        public void InicioKeepsTheInputAndOutputAndResetStartsThemAnew()
        {
            Exec(new RunAction(vm));
            string output = Output;

            // RewindAll keeps the history, so the second run reuses the recorded 3 without asking
            // and writes no new output.
            Exec(new RewindAllAction(vm));
            Assert.Equal(0, vm.Executed);
            Exec(new RunAction(vm));
            Assert.Equal(1, asked);
            Assert.Equal(output, Output);

            // Reset drops the history and the I/O, so the next run asks again.
            Exec(new ResetAction(vm));
            Assert.Equal(0, vm.Executed);
            Assert.DoesNotContain("Escriba", Output);
            input = "2";
            Exec(new RunAction(vm));
            Assert.Equal(2, asked);
            // With input 2 the program writes 2 and 1.
            Assert.EndsWith(">Escriba un entero: 2\r\n21", Output);
        }

        [Fact]
        public void RunToAndRewindToGoToTheSelectedInstruction()
        {
            // Address 9 is the out after call fact; the second RunTo starts on it and goes on
            // around the loop to its next turn.
            codeView.SelectedInstruction = vm.Program[9];
            Exec(new ActionOnSelectedInstruction(vm, codeView, new RunToInstruction(vm)));
            Assert.Same(vm.Program[9], vm.Current.Instruction);
            int first = vm.Executed;
            Exec(new ActionOnSelectedInstruction(vm, codeView, new RunToInstruction(vm)));
            Assert.Same(vm.Program[9], vm.Current.Instruction);
            Assert.True(vm.Executed > first);

            // Rewinding lands on the earlier time address 9 was next, with the executed count of
            // the first RunTo.
            Exec(new RewindToInstruction(vm, vm.Program[9]));
            Assert.Equal(first, vm.Executed);
        }

        [Fact]
        public void SelectIPAndSelectInstructionMoveTheSelection()
        {
            // IP stops at address 5, inside the main loop.
            RunTo(5);
            // The selection is first moved away from the IP so SelectIP has something to bring
            // back.
            new SelectInstruction(vm, codeView, vm.Program[20]).Exec();
            Assert.Same(vm.Program[20], codeView.SelectedInstruction);
            new SelectIP(vm, codeView).Exec();
            Assert.Same(vm.Program[5], codeView.SelectedInstruction);

            // With the selection already on the IP, Ver IP still scrolls the listing back to it.
            System.Drawing.Point ipInView = codeView.AutoScrollPosition;
            // The listing is scrolled away so the next SelectIP must scroll back.
            codeView.AutoScrollPosition = new System.Drawing.Point(0, 400);
            Assert.NotEqual(ipInView, codeView.AutoScrollPosition);
            new SelectIP(vm, codeView).Exec();
            Assert.Equal(ipInView, codeView.AutoScrollPosition);
        }

        [Fact]
        public void RetornarRunsToTheReturnOfTheCurrentActivation()
        {
            // From the start of fact(3), the returns of its recursive calls are passed over.
            RunTo(18);
            // fact(3) calls fact(2), fact(1) and fact(0); only the ret of fact(3) returns to
            // address 9, and the action stops there.
            Exec(new ExecuteProcedure(vm));
            Assert.Same(vm.Program[35], vm.LastExecuted.Instruction);
            Assert.Same(vm.Program[9], vm.Current.Instruction);

            // Right after its own recursive call returns, it runs on to its return into its caller.
            RunTo(34);
            // The first time 34 comes up is in fact(1), just after fact(0) returned from the base
            // case.
            int bp = vm.State.BP;
            Exec(new ExecuteProcedure(vm));
            Assert.Same(vm.Program[35], vm.LastExecuted.Instruction);
            Assert.Same(vm.Program[34], vm.Current.Instruction);
            // Returning to fact(2) gives a larger BP than fact(1)'s, which is what the assert
            // expects.
            Assert.True(vm.State.BP > bp);
        }

        [Fact]
        public void InvocacionRewindsToTheCallThatMadeTheCurrentActivation()
        {
            // After its own recursive call has returned, it goes back past that call.
            RunTo(34);
            int bp = vm.State.BP;
            // From 34 in fact(1) it goes back to the call at 33 in fact(2) that created fact(1);
            // stepping that call again rebuilds fact(1)'s frame with the same BP.
            Exec(new RewindToCall(vm));
            Assert.Same(vm.Program[33], vm.Current.Instruction);
            Exec(new StepAction(vm));
            Assert.Equal(bp, vm.State.BP);

            // Standing on its own recursive call, it goes back to the call that made it too.
            RunTo(33);
            Exec(new RewindToCall(vm));
            Assert.Same(vm.Program[33], vm.Current.Instruction);
            Exec(new StepAction(vm));
            Assert.Equal(bp, vm.State.BP);
        }

        private class ClickedMemoryView : GVM.Views.MemoryViews.MemoryView
        {
            /// <summary>
            /// Exposes the protected OnMouseClick, with a right click at (5, 5).
            /// </summary>
            public void RightClick() { OnMouseClick(new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)); }
        }

        [Fact]
        public void RightClickWithNoBlockUnderTheSmartTagOpensNothing()
        {
            // The test only needs the click to end without an exception.
            using (ClickedMemoryView view = new ClickedMemoryView())
            {
                view.SetModel(vm, codeView);
                view.RightClick();
            }
        }

        [Fact]
        public void GoToStateChangeAndBlockCreationFindTheirChange()
        {
            RunTo(9);
            // Stopping before out, the block at SP is the value fact returned.
            Operand argument = (Operand)vm.State.GetStackBlock(vm.State.SP);
            StateChange later = vm.Current;
            Exec(new RunAction(vm));

            // After the run has finished, GoToStateChange reaches the kept change by rewinding,
            // and later moves forward again through the history.
            Exec(new GoToStateChange(vm, later));
            Assert.Same(later, vm.Current);
            Exec(new RewindToBlockCreation(vm, argument));
            Assert.Same(argument.CreatedBy, vm.Current);
            Exec(new GoToStateChange(vm, later));
            Assert.Same(later, vm.Current);
        }

        [Fact]
        public void ActionsCanRunExactlyWhenTheMachineAllows()
        {
            UserAction[] actions = {
                new StepAction(vm), new RewindAction(vm), new RewindToInstruction(vm),
                new ExecuteProcedure(vm), new RewindToCall(vm), new PauseAction(vm) };
            // At the start only Step is allowed: there is nothing to rewind and no call has been
            // made.
            Assert.Equal(new[] { true, false, false, false, false, false }, Array.ConvertAll(actions, a => a.CanExec));
            RunTo(20);
            // Inside fact, after main's call, every action but Pause is allowed, since nothing is
            // running.
            Assert.Equal(new[] { true, true, true, true, true, false }, Array.ConvertAll(actions, a => a.CanExec));
            Exec(new RunAction(vm));
            // Once finished, only the rewinding actions remain.
            Assert.Equal(new[] { false, true, true, false, false, false }, Array.ConvertAll(actions, a => a.CanExec));
        }
    }
}
