using System;
using System.Collections.Generic;

using GVM.Instructions;

namespace GVM.StateModule
{
    public delegate void VMEventHandler(VirtualMachine vm);

    /// <summary>
    /// Asked before each instruction with the number run (or undone) so far by the call.
    /// </summary>
    public delegate bool PauseCondition(VirtualMachine vm, int executed);

    /// <summary>
    /// One execution of one instruction, with what undoes it.
    /// </summary>
    public class StateChange
    {
        internal StateChange(int index, Instruction instruction)
        {
            Index = index;
            Instruction = instruction;
        }

        public readonly int Index;
        public readonly Instruction Instruction;

        /// <summary>
        /// The error that the instruction raised, kept after a rewind.
        /// </summary>
        public ExecutionError Exception { get; internal set; }

        internal List<Action> Undo;
        internal int IP, SP, BP;

        /// <summary>
        /// Run again after a rewind, the change reads the input it read then and writes no output.
        /// </summary>
        internal bool HasInput, OutputDone;
        internal double Input;
    }

    /// <summary>
    /// Runs the program one change at a time and keeps the history, so that every change can be
    /// undone and done again.
    /// </summary>
    public class VirtualMachine
    {
        public VirtualMachine(Program program, ESManager esManager)
        {
            Program = program;
            this.esManager = esManager;
            processor = new Processor(program, esManager);
            Start();
        }

        private readonly ESManager esManager;
        private readonly Processor processor;
        private List<StateChange> history;
        private int executed;
        private volatile bool pauseRequested;

        public event VMEventHandler VMReady, VMRunning, VMProgress, VMReset;

        public Program Program { get; private set; }
        public State State { get; private set; }

        /// <summary>
        /// The change of the instruction at IP, the next to run; null once finished.
        /// </summary>
        public StateChange Current { get; private set; }
        public StateChange LastExecuted { get { return executed == 0 ? null : history[executed - 1]; } }

        public int Executed { get { return executed; } }
        public bool Finished { get { return State.Halted || State.Exception != null; } }
        public bool Error { get { return State.Exception != null; } }
        public bool CanRewind { get { return LastExecuted != null; } }
        public bool Running { get; private set; }

        private void Start()
        {
            State = new State(Program);
            history = new List<StateChange>();
            executed = 0;
            Current = NextChange();
        }

        private StateChange NextChange()
        {
            if (Finished)
                return null;
            if (executed == history.Count)
                history.Add(new StateChange(executed, Program[State.IP]));
            return history[executed];
        }

        private void Execute()
        {
            StateChange change = Current;
            change.Undo = State.Log = new List<Action>();
            change.IP = State.IP;
            change.SP = State.SP;
            change.BP = State.BP;
            try
            {
                processor.Execute(State, change);
            }
            catch (ExecutionError error)
            {
                change.Exception = error;
                State.Fail(change, error);
            }
            State.Log = null;
            executed++;
            Current = NextChange();
        }

        private void Undo()
        {
            StateChange change = history[--executed];
            for (int i = change.Undo.Count - 1; i >= 0; i--)
                change.Undo[i]();
            State.IP = change.IP;
            State.SP = change.SP;
            State.BP = change.BP;
            Current = change;
        }

        private void Raise(VMEventHandler handler)
        {
            if (handler != null)
                handler(this);
        }

        public void Step()
        {
            if (!Finished)
                Execute();
            Raise(VMReady);
        }

        public void Rewind()
        {
            if (CanRewind)
                Undo();
            Raise(VMReady);
        }

        /// <summary>
        /// Back to the start, keeping the history and the I/O.
        /// </summary>
        public void RewindAll()
        {
            while (CanRewind)
                Undo();
            Raise(VMReady);
        }

        /// <summary>
        /// Drops the history and starts the I/O anew.
        /// </summary>
        public void Reset()
        {
            Start();
            esManager.Reset();
            Raise(VMReset);
            Raise(VMReady);
        }

        public void Run()
        {
            RunTo(delegate { return false; });
        }

        /// <summary>
        /// Runs until the program finishes, Pause is asked or the condition holds.
        /// </summary>
        public void RunTo(PauseCondition condition)
        {
            Running = true;
            pauseRequested = false;
            try
            {
                Raise(VMRunning);
                for (int count = 0; !Finished && !pauseRequested && !condition(this, count); count++)
                {
                    Execute();
                    if (count % 1000 == 999)
                        Raise(VMProgress);
                }
            }
            finally
            {
                Running = false;
                Raise(VMReady);
            }
        }

        /// <summary>
        /// Undoes one change at a time until the condition holds or nothing is left to undo.
        /// </summary>
        public void RewindTo(PauseCondition condition)
        {
            for (int count = 0; CanRewind && !condition(this, count); count++)
                Undo();
            Raise(VMReady);
        }

        public void Pause()
        {
            pauseRequested = true;
        }
    }
}
