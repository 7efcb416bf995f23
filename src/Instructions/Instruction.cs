using System.Collections.Generic;

namespace GVM.Instructions
{
    /// <summary>
    /// One instruction of the program: its mnemonic, its operand and where it stands in the file.
    /// The machine executes it by its Name.
    /// </summary>
    public class Instruction
    {
        public Instruction(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Mnemonic in lower case: "push", "loadf", "jz", ...
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// The operand in normal form as ToString shows it ("5", "fin", "2, 0, 4"); null when there
        /// is none.
        /// </summary>
        public string Operand;

        /// <summary>
        /// Integer argument: the constant of push and pushb, the bytes of enter, the address a
        /// jump or call goes to.
        /// </summary>
        public int Argument;

        /// <summary>
        /// The constant of pushf.
        /// </summary>
        public float RealArgument;

        public int Address;
        public Function Function;
        public int FileLine;
        public int FromSourceLine;

        public override string ToString()
        {
            return Operand == null ? Name : Name + " " + Operand;
        }
    }

    public class Halt : Instruction
    {
        public Halt(bool isImplicit) : base("halt")
        {
            IsImplicit = isImplicit;
        }

        public readonly bool IsImplicit;
    }

    public class Call : Instruction
    {
        public Call() : base("call")
        {
        }

        public Function TargetFunction;
    }

    public class Enter : Instruction
    {
        public Enter() : base("enter")
        {
        }
    }

    public class Ret : Instruction
    {
        public Ret() : base("ret")
        {
        }

        public int ResultSize, LocalsSize, ParamsSize;
    }

    public class Function
    {
        public Function(string name)
        {
            Name = name;
        }

        public readonly string Name;
        public Instruction FirstInstruction;

        /// <summary>
        /// The #FUNC information of the function, or null.
        /// </summary>
        public FunctionInfo Info;
    }

    public class Program
    {
        public Program(string fileName)
        {
            FileName = fileName;
        }

        public readonly string FileName;
        public readonly SymbolicInfo SymbolicInfo = new SymbolicInfo();
        public readonly List<Instruction> Code = new List<Instruction>();
        public readonly List<Function> Functions = new List<Function>();

        public int Count { get { return Code.Count; } }

        public Instruction this[int address] { get { return Code[address]; } }
    }
}
