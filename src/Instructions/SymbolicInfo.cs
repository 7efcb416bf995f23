using System.Collections.Generic;

namespace GVM.Instructions
{
    /// <summary>
    /// A type of the machine: int (2 bytes), char (1 byte) or float (4 bytes).
    /// </summary>
    public class DataType
    {
        public static readonly DataType Int = new DataType("int", 2);
        public static readonly DataType Char = new DataType("char", 1);
        public static readonly DataType Float = new DataType("float", 4);

        private DataType(string name, int size)
        {
            Name = name;
            Size = size;
        }

        public readonly string Name;
        public readonly int Size;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The type of a declared variable: a DataType, or an array of Count elements of Element.
    /// </summary>
    public class VarType
    {
        public VarType(DataType scalar)
        {
            Scalar = scalar;
        }

        public VarType(int count, VarType element)
        {
            Count = count;
            Element = element;
        }

        public readonly DataType Scalar;
        public readonly int Count;
        public readonly VarType Element;

        public int Size { get { return Scalar != null ? Scalar.Size : Count * Element.Size; } }
    }

    /// <summary>
    /// A variable named by #GLOBAL, #PARAM or #LOCAL.
    /// </summary>
    public class VarInfo
    {
        public VarInfo(string name, VarType type)
        {
            Name = name;
            Type = type;
        }

        public readonly string Name;
        public readonly VarType Type;
    }

    /// <summary>
    /// What a #FUNC line and the #PARAM, #LOCAL and #RET lines after it say of a function. Ret is
    /// null for void.
    /// </summary>
    public class FunctionInfo
    {
        public FunctionInfo(string name, int line)
        {
            Name = name;
            Line = line;
        }

        public readonly string Name;
        public readonly int Line;
        public readonly List<VarInfo> Params = new List<VarInfo>();
        public readonly List<VarInfo> Locals = new List<VarInfo>();
        public DataType Ret;
    }

    public class SymbolicInfo
    {
        /// <summary>
        /// The file named by #source, as written; null without one.
        /// </summary>
        public string SourceFile;
        public readonly List<VarInfo> Globals = new List<VarInfo>();
        public readonly List<FunctionInfo> Functions = new List<FunctionInfo>();
    }

    /// <summary>
    /// The machine's input and output.
    /// </summary>
    public interface ESManager
    {
        void Reset();
        int ReadInt();
        byte ReadByte();
        float ReadReal();
        void WriteInt(int value);
        void WriteByte(int value);
        void WriteReal(float value);
    }
}
