using System.Collections.Generic;
using System.Globalization;

using GVM.Instructions;
using GVM.StateModule;

namespace GVM.Blocks
{
    /// <summary>
    /// A stretch of memory with a meaning. Blocks are never changed once they are in a list: the
    /// machine puts a changed copy in their place, so each change can be undone.
    /// </summary>
    public abstract class Block
    {
        protected Block(int start, int size, StateChange createdBy)
        {
            Start = start;
            Size = size;
            CreatedBy = createdBy;
        }

        public int Start, Size;

        /// <summary>
        /// The change that made the block; null where nothing did.
        /// </summary>
        public StateChange CreatedBy;

        /// <summary>
        /// The last write that hit the block without being a legal write to it.
        /// </summary>
        public IllegalWrite IllegalWrite;

        public int LastAddress { get { return Start + Size - 1; } }
        public int NextAddress { get { return Start + Size; } }

        internal virtual Block Copy()
        {
            return (Block)MemberwiseClone();
        }

        /// <summary>
        /// The value of a type stored at an address, as the views show it.
        /// </summary>
        internal static string Show(DataType type, double value)
        {
            if (type == DataType.Char && value >= 32 && value < 127)
                return value + " ('" + (char)value + "')";
            return ((float)value).ToString(CultureInfo.CurrentCulture);
        }

        protected static string Show(VirtualMachine vm, DataType type, int address)
        {
            return Show(type, vm.State.Read(type, address));
        }
    }

    /// <summary>
    /// The record of a write that did not fit the blocks it touched.
    /// </summary>
    public class IllegalWrite
    {
        public IllegalWrite(StateChange writer)
        {
            this.writer = writer;
        }

        public readonly StateChange writer;
    }

    /// <summary>
    /// Static memory that no global holds.
    /// </summary>
    public class Free : Block
    {
        public Free(int start, int size) : base(start, size, null)
        {
        }
    }

    /// <summary>
    /// A value pushed on the stack.
    /// </summary>
    public class Operand : Block
    {
        public Operand(int start, DataType type, string longInfo, bool hasGarbage, StateChange createdBy)
            : base(start, type.Size, createdBy)
        {
            DataType = type;
            LongInfo = longInfo;
            HasGarbage = hasGarbage;
        }

        public readonly DataType DataType;

        /// <summary>
        /// Where the value came from.
        /// </summary>
        public readonly string LongInfo;
        public readonly bool HasGarbage;

        public string Value(VirtualMachine vm)
        {
            return Show(vm, DataType, Start);
        }
    }

    public class RetAddress : Block
    {
        public RetAddress(int start, StateChange createdBy) : base(start, 2, createdBy)
        {
        }

        public string Value(VirtualMachine vm)
        {
            return Format.LeadingZeros(WordValue.ReadInt(vm, Start), 4);
        }
    }

    public class SavedBP : Block
    {
        public SavedBP(int start, StateChange createdBy) : base(start, 2, createdBy)
        {
        }

        public string Value(VirtualMachine vm)
        {
            return Format.LeadingZeros(WordValue.ReadInt(vm, Start), 4);
        }
    }

    /// <summary>
    /// Bytes of a block that an instruction left on the stack after taking the rest of it.
    /// </summary>
    public class BlockFragment : Block
    {
        public BlockFragment(int start, int size, Block originalBlock, StateChange createdBy)
            : base(start, size, createdBy)
        {
            this.originalBlock = originalBlock;
        }

        public readonly Block originalBlock;
    }

    /// <summary>
    /// The bytes reserved by an enter that no #LOCAL describes.
    /// </summary>
    public class LocalZone : Block
    {
        public LocalZone(int start, int size, StateChange createdBy) : base(start, size, createdBy)
        {
        }

        public List<IllegalWrite> IllegalWrites = new List<IllegalWrite>();

        internal override Block Copy()
        {
            LocalZone copy = (LocalZone)base.Copy();
            copy.IllegalWrites = new List<IllegalWrite>(IllegalWrites);
            return copy;
        }
    }

    /// <summary>
    /// An array: the variables of its elements have it as Group.
    /// </summary>
    public class VarGroup
    {
        public VarGroup(string name, int start, VarGroup parent)
        {
            Name = name;
            Start = start;
            Parent = parent;
        }

        public readonly string Name;
        public readonly int Start;
        public readonly VarGroup Parent;
    }

    public abstract class Variable : Block
    {
        protected Variable(int start, string name, DataType type, VarGroup group, StateChange createdBy)
            : base(start, type.Size, createdBy)
        {
            Name = name;
            DataType = type;
            Group = group;
        }

        public readonly string Name;
        public readonly DataType DataType;
        public readonly VarGroup Group;
        public bool Initialized;

        /// <summary>
        /// The change that last stored into the variable, and where that value came from.
        /// </summary>
        public StateChange LastWrite;
        public string Info;
        public bool HasGarbage;

        public string Value(VirtualMachine vm)
        {
            return Show(vm, DataType, Start);
        }
    }

    public class GlobalVar : Variable
    {
        public GlobalVar(int start, string name, DataType type, VarGroup group, StateChange createdBy)
            : base(start, name, type, group, createdBy)
        {
        }
    }

    public class LocalVar : Variable
    {
        public LocalVar(int start, string name, DataType type, VarGroup group, StateChange createdBy)
            : base(start, name, type, group, createdBy)
        {
        }
    }

    /// <summary>
    /// A parameter of a call, made from the argument that the caller pushed.
    /// </summary>
    public class Parameter : Variable
    {
        public Parameter(string name, DataType type, VarGroup group, Operand argument, StateChange createdBy)
            : base(argument.Start, name, type, group, createdBy)
        {
            Argument = argument;
            Initialized = true;
            LastWrite = argument.CreatedBy;
            Info = argument.LongInfo;
            HasGarbage = argument.HasGarbage;
            IllegalWrite = argument.IllegalWrite;
        }

        public readonly Operand Argument;
    }

    /// <summary>
    /// Blocks in address order.
    /// </summary>
    public class BlockList
    {
        internal readonly List<Block> Items = new List<Block>();

        public int Count { get { return Items.Count; } }

        public Block this[int index] { get { return Items[index]; } }

        /// <summary>
        /// The index of the block that holds the address, or -1.
        /// </summary>
        internal int IndexOf(int address)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i].Start <= address && address <= Items[i].LastAddress)
                    return i;
            return -1;
        }
    }

    public class ByteList
    {
        private readonly byte[] bytes;

        internal ByteList(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte this[int index] { get { return bytes[index]; } }
    }

    public static class WordValue
    {
        public static int ReadInt(VirtualMachine vm, int address)
        {
            return (int)vm.State.Read(DataType.Int, address);
        }
    }
}
