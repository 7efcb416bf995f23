/*
 * A read-only console panel that shows what the running program writes and can replay that output
 * up to any point of the machine's history. Each write is logged with the state change that was
 * current when it happened. VMReady clears the text and replays only writes whose state Index is
 * not past the last executed state, so output after a rewind point disappears. VMReset empties the
 * log and shows a prompt line with the program's file name, and SetModel calls it once so the view
 * starts that way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using GVM.StateModule;

namespace GVM.Views
{
    public class ESView : TextBox
    {
        public ESView()
        {           
            BackColor = System.Drawing.SystemColors.Window;
            BorderStyle = BorderStyle.None;
            Multiline = true;
            ReadOnly = true;
            WordWrap = true;
            ScrollBars = ScrollBars.Vertical;

            Font = new System.Drawing.Font("Courier New", 10);
        }

        public void SetModel(VirtualMachine vm)
        {
            this.vm = vm;

            vm.VMReady += vm_VMReady;
            vm.VMReset += vm_VMReset;

            vm_VMReset(vm);
        }

        private VirtualMachine vm;
        private volatile List<TextOwner> writesLog;

        /// <summary>
        /// Off the UI thread, vm.Current is captured before posting, so the entry is tagged with
        /// the state at write time rather than the state when the UI thread runs it.
        /// </summary>
        public void Write(string line)
        {
            if (InvokeRequired)
            {
                StateChange stateForText = vm.Current;
                BeginInvoke((MethodInvoker)
                    delegate
                    {
                        Write(line, stateForText);
                    }
                );
                return;
            }

            Write(line, vm.Current);
        }

        private void Write(string line, StateChange createdBy)
        {
            writesLog.Add(new TextOwner(createdBy, line));
            AppendText(line);
        }

        private void vm_VMReset(VirtualMachine vm)
        {
            writesLog = new List<TextOwner>();

            Clear();
            this.AppendText("c:\\>" + Path.GetFileName(vm.Program.FileName) + "\r\n");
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

            Clear();
            this.AppendText("c:\\>" + Path.GetFileName(vm.Program.FileName) + "\r\n");

            // With nothing executed yet, only the prompt line is shown.
            if (vm.LastExecuted == null)
                return;

            int i = 0;
            System.Text.StringBuilder toWrite = new System.Text.StringBuilder();
            // Stops at the first entry past the last executed state, so the log is expected to be
            // in execution order.
            while (i < writesLog.Count && writesLog[i].CreatedBy.Index <= vm.LastExecuted.Index)
                toWrite.Append(writesLog[i++].Text);
            AppendText(toWrite.ToString());
        }
    }

    class TextOwner
    {
        internal string Text;
        internal StateChange CreatedBy;

        internal TextOwner(StateChange createdBy, string text)
        {
            Text = text;
            CreatedBy = createdBy;
        }
    }
}
