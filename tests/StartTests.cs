/*
 * Drives the debugger window with an example program and with a temporary file that does not
 * assemble. The tests check the window title, the list of error rows, and that closing the window
 * raises no thread exception. Tests run one at a time because of the assembly attribute below.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GVM.DebugWindow;
using GVM.UI;
using Xunit;

// Windows Forms under Mono wants one thread of tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GVM.Tests {
    public class StartTests {

        /// <summary>
        /// The example is expected to be copied into an examples folder next to the test binaries.
        /// </summary>
        private static readonly string Example =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", "cuadrados.pila");

        [Fact]
        public void LoadPutsTheProgramInTheWindow() {
            using (DebugForm form = new DebugForm(delegate { }, delegate { })) {
                MessagesWindow messages;
                Assert.NotNull(Launcher.Load(form, Example, out messages));
                Assert.Null(messages);
                Assert.Equal(Example + " - Depurador de Lenguaje de Pila", form.Text);
            }
        }

        [Fact]
        public void ClosingTheWindowBeforeAnyProgramIsLoadedThrowsNothing() {
            // Exceptions from the window's handlers come out here.
            Exception thrown = null;
            // Handler exceptions go to Application.ThreadException instead of to the test, so they
            // are captured here and checked after the window is gone.
            ThreadExceptionEventHandler record = (sender, e) => thrown = e.Exception;
            Application.ThreadException += record;
            using (DebugForm form = new DebugForm(delegate { }, delegate { })) {
                form.Show();
                form.Close();
                // Closing quits the application: the quit message is taken from the queue here.
                Application.DoEvents();
            }
            Application.ThreadException -= record;
            Assert.Null(thrown);
        }

        [Fact]
        public void ErrorsAreListedByLineAndKeepTheLoadedProgram() {
            string bad = Path.GetTempFileName();
            // Each of the three lines produces exactly one row: the directive line gives a
            // warning, and the other two give errors.
            File.WriteAllText(bad, "nada 3\n#rara\npush\n");
            using (DebugForm form = new DebugForm(delegate { }, delegate { })) {
                MessagesWindow messages;
                Launcher.Load(form, Example, out messages);
                string title = form.Text;

                // A failed load returns null and fills the messages window, while the title, and
                // with it the earlier program, stays as it was.
                Assert.Null(Launcher.Load(form, bad, out messages));
                Assert.Equal(title, form.Text);
                using (messages) {
                    messages.Show();
                    // The first column holds the source line number and the second holds the
                    // severity.
                    var rows = messages.View.Items.Cast<ListViewItem>()
                        .Select(item => item.Text + " " + item.SubItems[1].Text);
                    Assert.Equal(new[] { "1 Error", "2 Warning", "3 Error" }, rows);
                }
            }
            File.Delete(bad);
        }
    }
}
