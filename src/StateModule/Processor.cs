/*
 * Executes one program instruction at a time against a State and a StateChange, moving values
 * between the stack, memory and the input and output manager. Execute stores the state and change
 * in fields that every helper reads, sets IP to the next address, and then dispatches by
 * instruction name. Values carry a garbage flag and a description that flow into the stack
 * Operands and Variables built here. Memory, block and warning changes go through State methods
 * that log undo steps. Each change caches its input and output, so running it again reads and
 * writes nothing new. Errors are thrown as ExecutionError.
 */
using System;
using System.Collections.Generic;

using GVM.Blocks;
using GVM.Instructions;

namespace GVM.StateModule
{
    /// <summary>
    /// A value on its way through an instruction: its type, its number, whether it is garbage
    /// and where it came from.
    /// </summary>
    internal class Value
    {
        /// <summary>
        /// Number holds a value of any of the three types as a double. Info is the text kept on the
        /// Operand or Variable that later receives the value.
        /// </summary>
        public Value(DataType type, double number, bool garbage, string info)
        {
            Type = type;
            Number = number;
            Garbage = garbage;
            Info = info;
        }

        public readonly DataType Type;
        public readonly double Number;
        public readonly bool Garbage;
        public readonly string Info;

        public override string ToString()
        {
            // Used inside the descriptions of later results, so a garbage operand shows as "?"
            // there.
            return Garbage ? "?" : Block.Show(Type, Number);
        }
    }

    /// <summary>
    /// What each instruction does to the state, for one change at a time.
    /// </summary>
    internal class Processor
    {
        public Processor(Program program, ESManager esManager)
        {
            this.program = program;
            this.esManager = esManager;
        }

        private readonly Program program;
        private readonly ESManager esManager;
        /// <summary>
        /// Set by each Execute and read by every helper, so the helpers are meaningful only during
        /// an Execute call.
        /// </summary>
        private State state;
        private StateChange change;

        /// <summary>
        /// Executes the change's instruction; an ExecutionError stops it where it is raised.
        /// </summary>
        public void Execute(State state, StateChange change)
        {
            this.state = state;
            this.change = change;
            Instruction ins = change.Instruction;
            string name = ins.Name;
            DataType type = TypeOf(name);
            // IP moves to the next instruction before dispatch. Jumps, calls and returns then
            // overwrite it, and every other instruction falls through. This assignment adds no
            // undo step of its own.
            state.IP = ins.Address + 1;

            switch (name)
            {
                case "push": case "pushb": case "pushf":
                    // Floats take RealArgument and the others take Argument. For example, pushb 65
                    // pushes a 1-byte char whose value is 65.
                    Push(new Value(type, type == DataType.Float ? ins.RealArgument : ins.Argument, false, "constante " + ins.Operand));
                    break;
                case "pushbp":
                    Push(new Value(DataType.Int, state.BP, false, "registro BP"));
                    break;
                case "load": case "loadb": case "loadf":
                    // The address is popped as a 2-byte int, and then a value of the instruction's
                    // type is read from that address.
                    Push(Load(type, Address(Pop(DataType.Int))));
                    break;
                case "store": case "storeb": case "storef":
                    // The value is on top, so it is popped before the address below it. The
                    // expected order is therefore: push the address, push the value, then store.
                    Value value = Pop(type);
                    Store(Address(Pop(DataType.Int)), value);
                    break;
                case "pop": case "popb": case "popf":
                    Pop(type);
                    break;
                case "dup": case "dupb": case "dupf":
                    // Top without taking gets the same checks and warnings as pop but leaves the
                    // stack as it is. The copy becomes a new Operand made by this change.
                    Push(Top(type, false));
                    break;
                case "not":
                    Value a = Use(Pop(DataType.Int));
                    // Zero gives 1 and any nonzero gives 0. The operand's garbage flag carries
                    // over.
                    Push(new Value(DataType.Int, a.Number == 0 ? 1 : 0, a.Garbage, "!" + a));
                    break;
                case "b2i": case "i2b": case "i2f": case "f2i":
                    Convert(name);
                    break;
                case "in": case "inb": case "inf":
                    Push(new Value(type, Input(type), false, "entrada (" + name + ")"));
                    break;
                case "out": case "outb": case "outf":
                    Output(Use(Pop(type)));
                    break;
                case "jmp":
                    Jump(ins.Argument);
                    break;
                case "jz": case "jnz":
                    // The two comparisons cover both opcodes. For example, jnz with 5 on top gives
                    // (false) == (false), which is true, so it jumps. jz with 0 also jumps.
                    if ((Use(Pop(DataType.Int)).Number == 0) == (name == "jz"))
                        Jump(ins.Argument);
                    break;
                case "call":
                    Call((Call)ins);
                    break;
                case "enter":
                    Enter(ins.Argument);
                    break;
                case "ret":
                    Return((Ret)ins);
                    break;
                case "halt":
                    state.Halted = true;
                    // Halted is a plain field that State does not log, so halt logs its own undo.
                    state.Log.Add(delegate { state.Halted = false; });
                    break;
                default:
                    Operate(name, type);
                    break;
            }

            // This check runs after the instruction's effects. A non-jumping instruction at
            // address Count-1 leaves IP equal to Count and raises the error.
            if (!state.Halted && state.IP >= program.Count)
                throw new ExecutionError("La ejecución sale del programa (dirección " + state.IP + ")");
        }

        /// <summary>
        /// The type an instruction works with, by its suffix: none int, b char, f float.
        /// </summary>
        private static DataType TypeOf(string name)
        {
            // The suffix decides the type, with exceptions for names that end in the letter by
            // accident. addf and inf give Float, loadb gives Char, and sub, i2b, i2f and pushbp
            // give Int.
            char suffix = name[name.Length - 1];
            if (suffix == 'f' && name != "i2f")
                return DataType.Float;
            if (suffix == 'b' && name != "sub" && name != "i2b")
                return DataType.Char;
            return DataType.Int;
        }

        #region Arithmetic
        /// <summary>
        /// The keys are the operator names after any float suffix is removed. The symbols are used
        /// only to build the result's description.
        /// </summary>
        private static readonly Dictionary<string, string> symbols = new Dictionary<string, string> {
            { "add", "+" }, { "sub", "-" }, { "mul", "*" }, { "div", "/" }, { "mod", "%" },
            { "eq", "==" }, { "ne", "!=" }, { "gt", ">" }, { "ge", ">=" }, { "lt", "<" }, { "le", "<=" },
            { "and", "&&" }, { "or", "||" }
        };

        /// <summary>
        /// b is popped first, so a is the operand pushed earlier. For example, push 7, push 2, sub
        /// gives 7 - 2 = 5.
        /// </summary>
        private void Operate(string name, DataType type)
        {
            Value b = Use(Pop(type));
            Value a = Use(Pop(type));
            // Float operators carry a trailing f (addf), which is removed here so they share the
            // cases below.
            string op = type == DataType.Float ? name.Substring(0, name.Length - 1) : name;
            double x = a.Number, y = b.Number, result;

            // The divisor is checked for float operators as well, so divf by 0.0 raises an error
            // instead of giving infinity.
            if ((op == "div" || op == "mod") && y == 0)
                throw new ExecutionError("División por cero");

            switch (op)
            {
                case "add": result = x + y; break;
                case "sub": result = x - y; break;
                case "mul": result = x * y; break;
                // Int division truncates toward zero through C# int division, so 7 / -2 gives -3.
                // Float operands get real division.
                case "div": result = type == DataType.Int ? (int)x / (int)y : x / y; break;
                // Remainder works on the int parts of both operands with the C# sign rule, so -7 %
                // 2 gives -1.
                case "mod": result = (int)x % (int)y; break;
                case "eq": result = x == y ? 1 : 0; break;
                case "ne": result = x != y ? 1 : 0; break;
                case "gt": result = x > y ? 1 : 0; break;
                case "ge": result = x >= y ? 1 : 0; break;
                case "lt": result = x < y ? 1 : 0; break;
                case "le": result = x <= y ? 1 : 0; break;
                case "and": result = x != 0 && y != 0 ? 1 : 0; break;
                default: result = x != 0 || y != 0 ? 1 : 0; break;
            }

            // Arithmetic keeps the operand type. Comparisons and logical operators always yield an
            // int 0 or 1.
            DataType resultType = op == "add" || op == "sub" || op == "mul" || op == "div" || op == "mod" ? type : DataType.Int;
            if (resultType == DataType.Int)
                result = (short)(int)result;
            else
                result = (float)result;
            // The result is garbage if either operand is. Its description is built from both
            // values, for example "3 + ?".
            Push(new Value(resultType, result, a.Garbage || b.Garbage, a + " " + symbols[op] + " " + b));
        }

        private void Convert(string name)
        {
            // The first and third characters of the name pick the types, so i2b converts from Int
            // to Char.
            DataType from = name[0] == 'b' ? DataType.Char : name[0] == 'i' ? DataType.Int : DataType.Float;
            DataType to = name[2] == 'b' ? DataType.Char : name[2] == 'i' ? DataType.Int : DataType.Float;
            Value a = Use(Pop(from));
            double result = a.Number;
            // Char keeps the low 8 bits, so int 300 becomes 44. Int truncates and then wraps to 16
            // bits, so f2i of 2.9 gives 2.
            if (to == DataType.Char)
                result = (byte)(int)result;
            else if (to == DataType.Int)
                result = (short)(int)result;
            Push(new Value(to, result, a.Garbage, name + "(" + a + ")"));
        }

        /// <summary>
        /// Operating with garbage is warned of; the result is garbage too.
        /// </summary>
        private Value Use(Value value)
        {
            // Each garbage value used adds one warning for this change. The value is returned
            // unchanged, so calls can be nested.
            if (value.Garbage)
                state.Warn(change, "Se opera con un valor inválido (basura) en '" + change.Instruction + "'");
            return value;
        }
        #endregion

        #region Input and output
        /// <summary>
        /// The value read; a change run again after a rewind reads what it read the first time.
        /// </summary>
        private double Input(DataType type)
        {
            // HasInput and Input live on the StateChange. Running the same change again replays
            // the value, and esManager is read only once for it.
            if (!change.HasInput)
            {
                change.Input = type == DataType.Int ? esManager.ReadInt() :
                               type == DataType.Char ? esManager.ReadByte() : esManager.ReadReal();
                change.HasInput = true;
            }
            return change.Input;
        }

        /// <summary>
        /// Writes the value, unless this change wrote it already before a rewind.
        /// </summary>
        private void Output(Value value)
        {
            // OutputDone on the change keeps the manager from receiving the same output twice. Int
            // and char values are both passed as int.
            if (change.OutputDone)
                return;
            if (value.Type == DataType.Int)
                esManager.WriteInt((int)value.Number);
            else if (value.Type == DataType.Char)
                esManager.WriteByte((int)value.Number);
            else
                esManager.WriteReal((float)value.Number);
            change.OutputDone = true;
        }
        #endregion

        #region Stack
        private void Push(Value value)
        {
            // Grow moves SP down by the size and places a new Operand at the new top. Write then
            // targets that SP. For example, pushing an int with SP at 1024 puts an Operand and its
            // bytes at 1022.
            state.Grow(value.Type.Size, new List<Block> { new Operand(state.SP - value.Type.Size, value.Type, value.Info, value.Garbage, change) });
            state.Write(value.Type, state.SP, value.Number);
        }

        private Value Pop(DataType type)
        {
            // Pop is Top with the value taken off the stack.
            return Top(type, true);
        }

        /// <summary>
        /// The value of a type on top of the stack, taken off it or not. It is garbage unless its
        /// bytes were exactly one valid Operand of that type; a warning says what was found.
        /// </summary>
        private Value Top(DataType type, bool take)
        {
            int sp = state.SP;
            // The stack must hold enough bytes. Popping an int with SP at 1023 fails, because 1023
            // + 2 > 1024.
            if (sp + type.Size > state.MemorySize)
                throw new ExecutionError("Se intenta sacar un valor de tipo '" + type + "' de la pila vacía");
            // The raw bytes are read whatever blocks lie there, so a pop that does not match the
            // type still yields a number, which is then marked as garbage.
            double number = state.Read(type, sp);
            // Taking calls Shrink, which removes the blocks and may leave a fragment of the last
            // one. Peeking only lists the blocks that cover the bytes.
            List<Block> found = take ? state.Shrink(type.Size, change) : Covering(sp, type.Size);

            Operand operand = found.Count == 1 ? found[0] as Operand : null;
            // Only a single Operand of the same type and size counts as valid. For example, two
            // chars popped as one int give two blocks, a warning and a garbage result.
            if (operand != null && operand.DataType == type && operand.Size == type.Size)
                return new Value(type, number, operand.HasGarbage || operand.IllegalWrite != null, operand.LongInfo);

            state.Warn(change, "Se esperaba un valor de tipo '" + type + "' en la pila y se encontró " + Describe(found, sp, type.Size));
            return new Value(type, number, true, "bytes de la pila");
        }

        /// <summary>
        /// The blocks that hold any of the bytes from address on.
        /// </summary>
        private List<Block> Covering(int address, int size)
        {
            List<Block> blocks = new List<Block>();
            // The walk steps to each block's NextAddress, so a block that starts before the
            // address is included. Addresses below SP are looked up in the static list and the
            // rest in the stack list. It relies on the lists covering every byte in the range.
            for (int a = address; a < address + size; a = blocks[blocks.Count - 1].NextAddress)
                blocks.Add(a < state.SP ? state.GetStaticBlock(a) : state.GetStackBlock(a));
            return blocks;
        }

        private static string Describe(List<Block> blocks, int address, int size)
        {
            List<string> parts = new List<string>();
            foreach (Block block in blocks)
            {
                string text =
                    block is Operand ? "un valor de tipo '" + (block as Operand).DataType + "'" :
                    block is RetAddress ? "una dirección de retorno" :
                    block is SavedBP ? "un BP guardado" :
                    block is Variable ? "la variable '" + (block as Variable).Name + "'" :
                    block is LocalZone ? "una zona de variables locales" :
                    block is BlockFragment ? "un fragmento de bloque" : "memoria libre";
                // A block counts as whole when it lies entirely inside [address, address + size).
                // Otherwise its text is prefixed with "parte de". Block kinds not listed,
                // including Free, fall back to free memory.
                bool whole = block.Start >= address && block.LastAddress < address + size;
                parts.Add(whole ? text : "parte de " + text);
            }
            return string.Join(" y ", parts.ToArray());
        }
        #endregion

        #region Memory
        private int Address(Value address)
        {
            // A garbage address is warned about but still used.
            Use(address);
            return (int)address.Number;
        }

        private void CheckRange(int address, DataType type)
        {
            // The whole access must fit in memory, so an int at address 1023 is out of range.
            if (address < 0 || address + type.Size > state.MemorySize)
                throw new ExecutionError("Acceso a memoria fuera de rango (dirección " + address + ")");
        }

        /// <summary>
        /// The variable that the access of a type at the address is to: an existing one, or one
        /// made on this first access in free static memory or in a local zone; null otherwise.
        /// </summary>
        private Variable Target(int address, DataType type)
        {
            BlockList list = state.ListOf(address);
            int index = list.IndexOf(address);
            Block block = list[index];
            Variable variable = block as Variable;

            // An existing variable matches by start and size, not by type.
            if (variable != null && variable.Start == address && variable.Size == type.Size)
            {
                // A null CreatedBy marks a global laid out by the State constructor. The first
                // access records this change on a copy made by Change, so undo restores the
                // original.
                if (variable.CreatedBy == null)
                {
                    variable = state.Change(variable);
                    variable.CreatedBy = change;
                }
                return variable;
            }
            // A new variable is made only when the whole access lies inside one Free block or
            // LocalZone. An int starting on the last byte of a Free block gives null.
            if (!(block is Free || block is LocalZone) || address + type.Size - 1 > block.LastAddress)
                return null;

            if (block is Free)
            {
                // The new global is named by its address with leading zeros. For example, a char
                // at 200 in Free [100, 1000) leaves Free [100, 200), the variable at 200 and Free
                // [201, 1000).
                variable = new GlobalVar(address, Format.LeadingZeros(address, 4), type, null, change);
                state.Split(list, index, variable, (start, size) => new Free(start, size));
            }
            else
            {
                LocalZone zone = (LocalZone)block;
                // The local is named relative to BP. The leftover pieces are copies of the zone
                // with new bounds, so they keep its other data, such as its illegal writes.
                variable = new LocalVar(address, Format.AbsoluteToLocal(state.BP, address), type, null, change);
                state.Split(list, index, variable, delegate(int start, int size)
                {
                    LocalZone rest = (LocalZone)zone.Copy();
                    rest.Start = start;
                    rest.Size = size;
                    return rest;
                });
            }
            return variable;
        }

        private Value Load(DataType type, int address)
        {
            CheckRange(address, type);
            double number = state.Read(type, address);
            Variable variable = Target(address, type);

            if (variable == null)
            {
                state.Warn(change, "Lectura de un valor de tipo '" + type + "' en la dirección " + address +
                    " donde hay " + Describe(Covering(address, type.Size), address, type.Size));
                // A read that matches no variable warns, describes what lies there and yields
                // garbage.
                return new Value(type, number, true, "dirección " + Format.LeadingZeros(address, 4));
            }
            if (!variable.Initialized)
                state.Warn(change, "Lectura de la variable '" + variable.Name + "' sin inicializar");
            // The value is garbage if the variable was never written, holds garbage, or was hit by
            // an illegal write.
            return new Value(type, number, !variable.Initialized || variable.HasGarbage || variable.IllegalWrite != null,
                "variable '" + variable.Name + "'");
        }

        private void Store(int address, Value value)
        {
            CheckRange(address, value.Type);
            Variable variable = Target(address, value.Type);

            if (variable != null)
            {
                // The variable is changed on a copy so undo restores it. A proper store clears any
                // earlier illegal write and makes the variable valid again.
                variable = state.Change(variable);
                variable.Initialized = true;
                variable.LastWrite = change;
                variable.Info = value.Info;
                variable.HasGarbage = value.Garbage;
                variable.IllegalWrite = null;
            }
            else
            {
                // An illegal store warns and marks every touched block except Free ones with one
                // shared IllegalWrite. A LocalZone collects such writes in a list. The bytes are
                // still written below.
                List<Block> touched = Covering(address, value.Type.Size);
                state.Warn(change, "Escritura ilegal de un valor de tipo '" + value.Type + "' en la dirección " + address +
                    " donde hay " + Describe(touched, address, value.Type.Size));
                IllegalWrite write = new IllegalWrite(change);
                foreach (Block block in touched)
                {
                    if (block is Free)
                        continue;
                    Block hit = state.Change(block);
                    if (hit is LocalZone)
                        (hit as LocalZone).IllegalWrites.Add(write);
                    else
                        hit.IllegalWrite = write;
                }
            }
            state.Write(value.Type, address, value.Number);
        }
        #endregion

        #region Calls
        private void Jump(int address)
        {
            // Both jumps and returns must land inside the program.
            if (address < 0 || address >= program.Count)
                throw new ExecutionError("Salto fuera del programa (dirección " + address + ")");
            state.IP = address;
        }

        /// <summary>
        /// The arguments on the stack become the function's parameters; then the return address and
        /// BP are pushed and the function starts with BP = SP.
        /// </summary>
        private void Call(Call call)
        {
            // The jump comes first, so a bad target raises before the stack changes. bp is the
            // value BP will have once the saved BP and return address are pushed, and parameters
            // are named relative to it.
            Jump(call.Argument);
            Function function = call.TargetFunction;
            int bp = state.SP - 4;

            if (function.Info != null)
            {
                // Parameters are laid out from SP upward, last parameter first. For f(int a, char
                // b), b sits at SP and a at SP+1. Declare returns the next address.
                int end = state.SP;
                for (int i = function.Info.Params.Count - 1; i >= 0; i--)
                    end = State.Declare(function.Info.Params[i].Name, function.Info.Params[i].Type, end, null,
                        delegate(string name, DataType type, int address, VarGroup group)
                        {
                            // Each scalar element becomes a Parameter only if an Operand of its
                            // type starts at its address. Otherwise a warning is added and the
                            // call goes on.
                            if (!MakeParameter(address, name, type, group))
                                state.Warn(change, "El parámetro '" + name + "' de '" + function.Name +
                                    "' no corresponde a un valor de tipo '" + type + "' en la pila");
                        });
            }
            else
            {
                // Without #FUNC information, the size comes from the function's first ret.
                // Operands are turned into parameters from SP up, and the first mismatch gives one
                // warning and stops. If the stack ends first, the loop just stops.
                int size = ParamsSize(function);
                int address = state.SP;
                while (address < state.SP + size && address <= state.LastAddress)
                {
                    Operand operand = state.GetStackBlock(address) as Operand;
                    if (operand == null || operand.Start != address || operand.LastAddress >= state.SP + size ||
                        !MakeParameter(address, Format.AbsoluteToLocal(bp, address), operand.DataType, null))
                    {
                        state.Warn(change, "Los " + size + " bytes de parámetros de '" + function.Name +
                            "' no son valores completos de la pila");
                        break;
                    }
                    address = operand.NextAddress;
                }
            }

            int retAddress = call.Address + 1;
            // For example, with SP at 1018 the saved BP goes at 1014 and the return address at
            // 1016, and BP becomes 1014. The writes use the SP after Grow.
            state.Grow(4, new List<Block> { new SavedBP(state.SP - 4, change), new RetAddress(state.SP - 2, change) });
            state.Write(DataType.Int, state.SP + 2, retAddress);
            state.Write(DataType.Int, state.SP, state.BP);
            state.BP = state.SP;
        }

        /// <summary>
        /// The p bytes of the first ret of a function without #FUNC information.
        /// </summary>
        private int ParamsSize(Function function)
        {
            // Instructions are scanned from the function's first one while they still belong to
            // it. The first Ret found gives p, and 0 is returned if there is none.
            for (int i = function.FirstInstruction.Address; i < program.Count && program[i].Function == function; i++)
                if (program[i] is Ret)
                    return (program[i] as Ret).ParamsSize;
            return 0;
        }

        private bool MakeParameter(int address, string name, DataType type, VarGroup group)
        {
            // The argument must be an Operand of the parameter's type that starts exactly at the
            // address. The Parameter replaces it in the stack list and keeps the Operand.
            Operand argument = address <= state.LastAddress ? state.GetStackBlock(address) as Operand : null;
            if (argument == null || argument.Start != address || argument.DataType != type)
                return false;
            BlockList stack = state.GetStackBlocks();
            state.Replace(stack, stack.Items.IndexOf(argument), new Parameter(name, type, group, argument, change));
            return true;
        }

        /// <summary>
        /// Reserves the locals below BP: the #LOCAL variables from BP-1 down, a LocalZone for the
        /// rest.
        /// </summary>
        private void Enter(int size)
        {
            // Locals occupy [SP-size, SP) and are laid out downward from BP. With BP at 1014, an
            // int x goes at 1012 and then a char c at 1011. Only elements wholly inside the
            // reserved bytes get a LocalVar.
            int top = state.SP, bottom = state.SP - size;
            List<Block> blocks = new List<Block>();
            Function function = change.Instruction.Function;
            if (function.Info != null)
            {
                int start = state.BP;
                foreach (VarInfo local in function.Info.Locals)
                {
                    start -= local.Type.Size;
                    State.Declare(local.Name, local.Type, start, null, delegate(string name, DataType type, int address, VarGroup group)
                    {
                        if (address >= bottom && address + type.Size <= top)
                            blocks.Add(new LocalVar(address, name, type, group, change));
                    });
                }
            }
            // After sorting, gaps are filled with LocalZones and overlapping blocks are skipped,
            // so the list covers [bottom, top) without holes.
            blocks.Sort((x, y) => x.Start - y.Start);

            List<Block> all = new List<Block>();
            int next = bottom;
            foreach (Block block in blocks)
            {
                if (block.Start < next)
                    continue;
                if (block.Start > next)
                    all.Add(new LocalZone(next, block.Start - next, change));
                all.Add(block);
                next = block.NextAddress;
            }
            if (next < top)
                all.Add(new LocalZone(next, top - next, change));
            state.Grow(size, all);
        }

        /// <summary>
        /// Takes the result, the locals, BP, the return address and the parameters off the stack,
        /// then pushes the result for the caller.
        /// </summary>
        private void Return(Ret ret)
        {
            // The result type comes from #RET when it is known. Otherwise it follows the size: 1
            // gives char, 4 gives float and anything else gives int.
            Value result = null;
            if (ret.ResultSize > 0)
            {
                FunctionInfo info = ret.Function.Info;
                DataType type = info != null && info.Ret != null ? info.Ret :
                                ret.ResultSize == 1 ? DataType.Char : ret.ResultSize == 4 ? DataType.Float : DataType.Int;
                // The result is on top, above the locals, so it must be popped first.
                result = Pop(type);
            }
            // The order mirrors the layout that Call and Enter build: locals, saved BP, return
            // address, then parameters.
            state.Shrink(ret.LocalsSize, change);
            state.BP = PopWord(typeof(SavedBP), "el BP guardado");
            int address = PopWord(typeof(RetAddress), "la dirección de retorno");
            state.Shrink(ret.ParamsSize, change);
            if (result != null)
                Push(new Value(result.Type, result.Number, result.Garbage, "retorno de '" + ret.Function.Name + "'"));
            Jump(address);
        }

        private int PopWord(Type expected, string what)
        {
            // PopWord warns when the top block is not the expected kind, is not 2 bytes, or was
            // written illegally, but it still pops. It reads 0 when fewer than 2 bytes remain, and
            // Shrink then raises an error.
            Block block = state.SP <= state.LastAddress ? state.GetStackBlock(state.SP) : null;
            if (block == null || block.GetType() != expected || block.Size != 2 || block.IllegalWrite != null)
                state.Warn(change, "Se esperaba " + what + " en la cima de la pila");
            int value = state.SP + 2 <= state.MemorySize ? (int)state.Read(DataType.Int, state.SP) : 0;
            state.Shrink(2, change);
            return value;
        }
        #endregion
    }
}
