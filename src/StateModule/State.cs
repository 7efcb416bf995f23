using System;
using System.Collections.Generic;

using GVM.Blocks;
using GVM.Instructions;

namespace GVM.StateModule
{
    /// <summary>
    /// The warnings that one executed change raised.
    /// </summary>
    public class InstructionIncidences
    {
        internal InstructionIncidences(StateChange createdBy)
        {
            CreatedBy = createdBy;
        }

        public readonly StateChange CreatedBy;
        public readonly List<string> Incidences = new List<string>();
    }

    /// <summary>
    /// An error that ends the run; the change that raised it keeps it.
    /// </summary>
    public class ExecutionError : Exception
    {
        public ExecutionError(string info) : base(info)
        {
            Info = info;
        }

        public readonly string Info;
        public StateChange CreatedBy { get; internal set; }
    }

    /// <summary>
    /// Memory, registers and the blocks that cover the memory: the static ones from 0 to SP-1 and
    /// the stack ones from SP to the last address. Every change made through the methods here is
    /// logged, so that the change being executed can be undone.
    /// </summary>
    public class State
    {
        public State(Program program)
        {
            memory = new byte[1024];
            SP = BP = memory.Length;

            int globalsEnd = 0;
            foreach (VarInfo global in program.SymbolicInfo.Globals)
                globalsEnd = Declare(global.Name, global.Type, globalsEnd, null, delegate(string name, DataType type, int address, VarGroup group)
                {
                    staticBlocks.Items.Add(new GlobalVar(address, name, type, group, null));
                });
            globalsEnd = Math.Min(globalsEnd, memory.Length);
            if (globalsEnd < memory.Length)
                staticBlocks.Items.Add(new Free(globalsEnd, memory.Length - globalsEnd));
        }

        private readonly byte[] memory;
        private readonly BlockList staticBlocks = new BlockList();
        private readonly BlockList stackBlocks = new BlockList();
        private readonly List<InstructionIncidences> incidences = new List<InstructionIncidences>();

        /// <summary>
        /// Where the undo steps of the change being executed go; null while nothing executes.
        /// </summary>
        internal List<Action> Log;

        public int IP { get; internal set; }
        public int SP { get; internal set; }
        public int BP { get; internal set; }
        internal bool Halted;

        public int MemorySize { get { return memory.Length; } }
        public int LastAddress { get { return memory.Length - 1; } }
        public int StackSize { get { return memory.Length - SP; } }

        public ExecutionError Exception { get; private set; }
        public List<InstructionIncidences> Incidences { get { return incidences; } }

        public BlockList GetStaticBlocks() { return staticBlocks; }
        public BlockList GetStackBlocks() { return stackBlocks; }
        public Block GetStaticBlock(int address) { return Find(staticBlocks, address); }
        public Block GetStackBlock(int address) { return Find(stackBlocks, address); }

        public ByteList GetBytes(int first, int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(memory, first, bytes, 0, count);
            return new ByteList(bytes);
        }

        private static Block Find(BlockList list, int address)
        {
            int i = list.IndexOf(address);
            return i == -1 ? null : list[i];
        }

        internal delegate void MakeVariable(string name, DataType type, int address, VarGroup group);

        /// <summary>
        /// Lays a declared variable out from start: one variable for each element of an array,
        /// grouped under the array's name. Returns the address after it.
        /// </summary>
        internal static int Declare(string name, VarType type, int start, VarGroup parent, MakeVariable make)
        {
            if (type.Scalar != null)
            {
                make(name, type.Scalar, start, parent);
                return start + type.Size;
            }
            VarGroup group = new VarGroup(name, start, parent);
            for (int i = 0; i < type.Count; i++)
                Declare(name + "[" + i + "]", type.Element, start + i * type.Element.Size, group, make);
            return start + type.Size;
        }

        #region Memory
        internal double Read(DataType type, int address)
        {
            if (type == DataType.Char)
                return memory[address];
            if (type == DataType.Int)
                return BitConverter.ToInt16(memory, address);
            return BitConverter.ToSingle(memory, address);
        }

        internal void Write(DataType type, int address, double value)
        {
            byte[] bytes;
            if (type == DataType.Char)
                bytes = new byte[] { (byte)(int)value };
            else if (type == DataType.Int)
                bytes = BitConverter.GetBytes((short)(int)value);
            else
                bytes = BitConverter.GetBytes((float)value);

            byte[] old = new byte[bytes.Length];
            Array.Copy(memory, address, old, 0, old.Length);
            Log.Add(delegate { Array.Copy(old, 0, memory, address, old.Length); });
            Array.Copy(bytes, 0, memory, address, bytes.Length);
        }
        #endregion

        #region Blocks
        /// <summary>
        /// The list that holds the address: static below SP, stack from SP up.
        /// </summary>
        internal BlockList ListOf(int address)
        {
            return address < SP ? staticBlocks : stackBlocks;
        }

        internal void Insert(BlockList list, int index, Block block)
        {
            list.Items.Insert(index, block);
            Log.Add(delegate { list.Items.RemoveAt(index); });
        }

        internal void RemoveAt(BlockList list, int index)
        {
            Block old = list.Items[index];
            list.Items.RemoveAt(index);
            Log.Add(delegate { list.Items.Insert(index, old); });
        }

        internal void Replace(BlockList list, int index, Block block)
        {
            Block old = list.Items[index];
            list.Items[index] = block;
            Log.Add(delegate { list.Items[index] = old; });
        }

        /// <summary>
        /// Puts a copy of the block in its place and returns it, to be changed.
        /// </summary>
        internal T Change<T>(T block) where T : Block
        {
            BlockList list = ListOf(block.Start);
            T copy = (T)block.Copy();
            Replace(list, list.Items.IndexOf(block), copy);
            return copy;
        }

        /// <summary>
        /// Replaces the part [start, start + size) of the block at index with newBlock; what is left
        /// of it on either side stays, as copies made by rest.
        /// </summary>
        internal void Split(BlockList list, int index, Block newBlock, Func<int, int, Block> rest)
        {
            Block old = list.Items[index];
            RemoveAt(list, index);
            if (newBlock.NextAddress <= old.LastAddress)
                Insert(list, index, rest(newBlock.NextAddress, old.LastAddress - newBlock.LastAddress));
            Insert(list, index, newBlock);
            if (old.Start < newBlock.Start)
                Insert(list, index, rest(old.Start, newBlock.Start - old.Start));
        }

        /// <summary>
        /// The end of the highest global: the stack may not grow below it.
        /// </summary>
        internal int StaticEnd
        {
            get
            {
                for (int i = staticBlocks.Count - 1; i >= 0; i--)
                    if (!(staticBlocks[i] is Free))
                        return staticBlocks[i].NextAddress;
                return 0;
            }
        }

        /// <summary>
        /// Moves SP down by size bytes, taking them from the free static memory, and puts the
        /// blocks that cover them on the stack.
        /// </summary>
        internal void Grow(int size, List<Block> blocks)
        {
            if (size == 0)
                return;
            if (SP - size < StaticEnd)
                throw new ExecutionError("Desbordamiento de pila: la pila alcanza las variables globales");
            int last = staticBlocks.Count - 1;
            if (staticBlocks[last].Start == SP - size)
                RemoveAt(staticBlocks, last);
            else
                Replace(staticBlocks, last, new Free(staticBlocks[last].Start, SP - size - staticBlocks[last].Start));
            SP -= size;
            for (int i = blocks.Count - 1; i >= 0; i--)
                Insert(stackBlocks, 0, blocks[i]);
        }

        /// <summary>
        /// Takes size bytes off the stack, whole blocks from SP up; when the bytes end inside a
        /// block, the rest of it stays as a fragment. Returns the blocks taken, whole or in part.
        /// </summary>
        internal List<Block> Shrink(int size, StateChange change)
        {
            if (SP + size > memory.Length)
                throw new ExecutionError("Se intentan sacar " + size + " bytes de la pila, que solo tiene " + StackSize);
            List<Block> taken = new List<Block>();
            if (size == 0)
                return taken;
            int end = SP + size - 1;
            while (stackBlocks.Count > 0 && stackBlocks[0].Start <= end)
            {
                Block block = stackBlocks[0];
                taken.Add(block);
                if (block.LastAddress <= end)
                    RemoveAt(stackBlocks, 0);
                else
                    Replace(stackBlocks, 0, new BlockFragment(end + 1, block.LastAddress - end, block, change));
            }
            int last = staticBlocks.Count - 1;
            if (last >= 0 && staticBlocks[last] is Free)
                Replace(staticBlocks, last, new Free(staticBlocks[last].Start, staticBlocks[last].Size + size));
            else
                Insert(staticBlocks, last + 1, new Free(SP, size));
            SP += size;
            return taken;
        }
        #endregion

        #region Incidences
        internal void Warn(StateChange change, string text)
        {
            IncidencesOf(change).Incidences.Add(text);
            Log.Add(delegate { incidences[incidences.Count - 1].Incidences.RemoveAt(incidences[incidences.Count - 1].Incidences.Count - 1); });
        }

        private InstructionIncidences IncidencesOf(StateChange change)
        {
            if (incidences.Count == 0 || incidences[incidences.Count - 1].CreatedBy != change)
            {
                incidences.Add(new InstructionIncidences(change));
                Log.Add(delegate { incidences.RemoveAt(incidences.Count - 1); });
            }
            return incidences[incidences.Count - 1];
        }

        internal void Fail(StateChange change, ExecutionError error)
        {
            error.CreatedBy = change;
            IncidencesOf(change);
            Exception = error;
            Log.Add(delegate { Exception = null; });
        }
        #endregion
    }
}
