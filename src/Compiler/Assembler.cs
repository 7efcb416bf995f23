/*
 * Assemble resets the pass fields and hands each line to ParseLine. ParseLine strips the comment,
 * records a leading label and passes the rest to ParseDirective or ParseInstruction. These fill
 * code, labels, the symbolic information and the message lists, using the current lineNumber.
 * Assemble then finds the called labels, inserts the implicit halt and turns label indexes into
 * addresses. It then splits the code into functions and fills each instruction's Address, Function
 * and Argument. The fields hold the state of one call, so one Assemble must end before the next
 * begins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using GVM.Instructions;

namespace GVM.Compiler
{
    /// <summary>
    /// Turns the text of a program file into a Program. A first pass reads the lines into
    /// instructions, labels and symbolic information; a second one adds the implicit halt, gives
    /// the addresses, splits the code into functions and resolves the labels.
    /// </summary>
    public class Assembler
    {
        /// <summary>
        /// Both lists are cleared by each Assemble; lines are 1-based file lines.
        /// </summary>
        public readonly List<AnalysisMessage> Errors = new List<AnalysisMessage>();
        public readonly List<AnalysisMessage> Warnings = new List<AnalysisMessage>();

        /// <summary>
        /// What an instruction takes after its mnemonic.
        /// </summary>
        private enum OperandKind { None, Int, Byte, Size, Real, Label, Ret }

        /// <summary>
        /// Keys are lower case: ParseInstruction lowercases the word before looking it up, and
        /// Assemble later indexes with instr.Name, always a key since only words found here become
        /// instructions.
        /// </summary>
        private static readonly Dictionary<string, OperandKind> mnemonics = BuildMnemonics();

        /// <summary>
        /// A name cannot hold a colon, which is how a label or declaration name ends.
        /// </summary>
        private const string namePattern = @"[\p{L}_.$][\w.$]*";
        /// <summary>
        /// Every part is optional, so any line matches: group 1 is a leading "name:" label, group 2
        /// the trimmed rest. A directive never fills group 1, as a name cannot start with '#'.
        /// </summary>
        private static readonly Regex lineRegex = new Regex(@"^\s*(?:(" + namePattern + @")\s*:)?\s*(.*?)\s*$");
        private static readonly Regex nameRegex = new Regex("^" + namePattern + "$");
        private static readonly Regex declRegex = new Regex("^(" + namePattern + @")\s*:\s*(.+)$");
        private static readonly Regex quotedRegex = new Regex("^\"([^\"]+)\"$");

        /// <summary>
        /// A label: the index in the code (before the implicit halt) of the instruction after it.
        /// </summary>
        private class Label
        {
            public string Name;
            /// <summary>
            /// Index is code.Count when the label is read, so a label after the last instruction
            /// names no instruction; Line orders labels sharing an Index against the implicit halt.
            /// </summary>
            public int Index;
            public int Line;
        }

        // State of the pass over the lines.
        private Program program;
        private List<Instruction> code;
        private Dictionary<string, Label> labels;
        /// <summary>
        /// Same labels in file order; this order decides which of several labels at one address
        /// names a function.
        /// </summary>
        private List<Label> labelList;
        private FunctionInfo currentInfo;
        private int lineNumber;
        private int sourceLine;

        /// <summary>
        /// Assembles the text of the file fileName; returns null when there are errors.
        /// </summary>
        public Program Assemble(string fileName, string text)
        {
            Errors.Clear();
            Warnings.Clear();
            program = new Program(fileName);
            code = new List<Instruction>();
            labels = new Dictionary<string, Label>();
            labelList = new List<Label>();
            currentInfo = null;
            sourceLine = 0;

            // The lines as a TextReader reads them: a final newline ends the last line.
            string[] lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            // Example: "a\nb\n" gives "a", "b", "" and counts 2 lines; "a\nb" also 2; empty text
            // 0. "\r\n" comes first, so it counts as one break.
            int lineCount = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
            // The #line value in force at the start of each line, for the implicit halt.
            int[] sourceLineAt = new int[lineCount + 2];

            for (lineNumber = 1; lineNumber <= lineCount; lineNumber++)
            {
                sourceLineAt[lineNumber] = sourceLine;
                ParseLine(lines[lineNumber - 1]);
            }
            sourceLineAt[lineCount + 1] = sourceLine;

            // Called labels with an instruction after them start functions; the first one ends init.
            HashSet<string> called = new HashSet<string>();
            // These defaults mean no function: the halt then goes after all the code, on the line
            // after the last.
            int firstIndex = code.Count;
            int firstLine = lineCount + 1;
            foreach (Instruction instr in code)
            {
                if (mnemonics[instr.Name] != OperandKind.Label)
                    continue;
                Label label;
                if (!labels.TryGetValue(instr.Operand, out label))
                    Error(instr.FileLine, "Etiqueta no definida '" + instr.Operand + "'");
                else if (instr is Call && label.Index < code.Count)
                {
                    // Only calls mark functions; a called label with no instruction after it
                    // starts none.
                    called.Add(label.Name);
                    if (label.Index < firstIndex || label.Index == firstIndex && label.Line < firstLine)
                    {
                        firstIndex = label.Index;
                        firstLine = label.Line;
                    }
                }
            }

            // The implicit halt takes the line of the first function's label, and pushes the
            // instructions after it one line and one address further.
            bool implicitHalt = firstIndex == 0 || !(code[firstIndex - 1] is Halt);
            // No halt is added when init already ends in one; one is added when init is empty,
            // including a file with no code.
            if (implicitHalt)
            {
                // All instructions from firstIndex stand on firstLine or later, so each moves down
                // one line for the halt's line.
                for (int i = firstIndex; i < code.Count; i++)
                    code[i].FileLine++;
                Halt halt = new Halt(true);
                halt.FileLine = firstLine;
                halt.FromSourceLine = sourceLineAt[firstLine];
                // Inserting moves each later instruction one index up, which the addresses below
                // make up for.
                code.Insert(firstIndex, halt);
            }

            Dictionary<string, int> addresses = new Dictionary<string, int>();
            foreach (Label label in labelList)
            {
                bool afterHalt = label.Index > firstIndex || label.Index == firstIndex && label.Line >= firstLine;
                addresses[label.Name] = label.Index + (implicitHalt && afterHalt ? 1 : 0);
            }

            // Functions by the address they start at; several labels at one address name one function.
            SortedDictionary<int, Function> functions = new SortedDictionary<int, Function>();
            // The first called label in file order names the function at its address.
            foreach (Label label in labelList)
                if (called.Contains(label.Name) && !functions.ContainsKey(addresses[label.Name]))
                    functions[addresses[label.Name]] = new Function(label.Name);

            // Init is always Functions[0] and never empty, since a called label at index 0 forces
            // the halt to address 0.
            Function function = new Function("init");
            program.Functions.Add(function);
            for (int address = 0; address < code.Count; address++)
            {
                Instruction instr = code[address];
                Function next;
                if (functions.TryGetValue(address, out next))
                {
                    function = next;
                    program.Functions.Add(function);
                }
                if (function.FirstInstruction == null)
                    function.FirstInstruction = instr;
                instr.Address = address;
                instr.Function = function;

                int target;
                // An undefined label leaves Argument at 0; it was already reported and Assemble
                // returns null.
                if (mnemonics[instr.Name] == OperandKind.Label && addresses.TryGetValue(instr.Operand, out target))
                {
                    instr.Argument = target;
                    // TargetFunction is null only for a call to a label with no instruction after
                    // it.
                    if (instr is Call)
                        (instr as Call).TargetFunction = functions.TryGetValue(target, out next) ? next : null;
                }
            }
            program.Code.AddRange(code);

            // When several #FUNC name one function, the first read is kept; an uncalled name warns
            // on its #FUNC line.
            foreach (FunctionInfo info in program.SymbolicInfo.Functions)
            {
                Function f;
                if (!called.Contains(info.Name))
                    Warning(info.Line, "#FUNC '" + info.Name + "' no corresponde a ninguna función llamada");
                else if ((f = functions[addresses[info.Name]]).Info == null)
                    f.Info = info;
            }

            return Errors.Count > 0 ? null : program;
        }

        private void ParseLine(string text)
        {
            // The comment goes first, so a ';' ends the line before labels and directives are
            // looked for.
            Match match = lineRegex.Match(StripComment(text));
            // A label alone on a line points at the next instruction read.
            if (match.Groups[1].Success)
                DefineLabel(match.Groups[1].Value);

            string rest = match.Groups[2].Value;
            if (rest.Length == 0)
                return;
            if (rest[0] == '#')
                ParseDirective(rest);
            else
                ParseInstruction(rest);
        }

        /// <summary>
        /// Quotes toggle a state in which ';' is kept: in #SOURCE "a;b" ;x only ";x" is cut. An
        /// unclosed quote keeps the rest.
        /// </summary>
        private static string StripComment(string text)
        {
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"')
                    quoted = !quoted;
                else if (text[i] == ';' && !quoted)
                    return text.Substring(0, i);
            }
            return text;
        }

        private static void SplitWord(string text, out string word, out string rest)
        {
            int i = 0;
            while (i < text.Length && !char.IsWhiteSpace(text[i]))
                i++;
            word = text.Substring(0, i);
            rest = text.Substring(i).Trim();
        }

        private void DefineLabel(string name)
        {
            // Label names are case-sensitive; on a repeat the first definition stays.
            if (labels.ContainsKey(name))
            {
                Error(lineNumber, "Etiqueta repetida '" + name + "'");
                return;
            }
            Label label = new Label { Name = name, Index = code.Count, Line = lineNumber };
            labels[name] = label;
            labelList.Add(label);
        }

        private void ParseInstruction(string text)
        {
            string word, operand;
            SplitWord(text, out word, out operand);
            string name = word.ToLowerInvariant();

            OperandKind kind;
            if (!mnemonics.TryGetValue(name, out kind))
            {
                Error(lineNumber, "Instrucción desconocida '" + word + "'");
                return;
            }
            // "ret 2,0, 4" gives three parts; "push 1 2" gives one part "1 2", which fails to
            // parse.
            string[] parts = operand.Length == 0 ? new string[0] : Array.ConvertAll(operand.Split(','), p => p.Trim());
            Instruction instr = MakeInstruction(name, kind, parts);
            if (instr == null)
            {
                Error(lineNumber, "Operando incorrecto en '" + name + "'");
                return;
            }
            instr.FileLine = lineNumber;
            // The #LINE value read last before this line.
            instr.FromSourceLine = sourceLine;
            code.Add(instr);
        }

        /// <summary>
        /// The instruction with its operand in normal form, or null when the operand is wrong.
        /// </summary>
        private static Instruction MakeInstruction(string name, OperandKind kind, string[] parts)
        {
            Instruction instr;
            int[] values;
            switch (kind)
            {
                case OperandKind.None:
                    if (parts.Length != 0)
                        return null;
                    // Only a halt written in the file comes here; Assemble builds the implicit
                    // one.
                    return name == "halt" ? new Halt(false) : new Instruction(name);

                case OperandKind.Real:
                    float x;
                    // Values beyond float range fail in TryParse or come back as infinity; "NaN"
                    // parses but is rejected.
                    if (parts.Length != 1
                            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                            || float.IsNaN(x) || float.IsInfinity(x))
                        return null;
                    instr = new Instruction(name);
                    instr.RealArgument = x;
                    // The operand is rewritten from the value, so "1.50" shows as "1.5".
                    instr.Operand = x.ToString(CultureInfo.InvariantCulture);
                    return instr;

                case OperandKind.Label:
                    if (parts.Length != 1 || !nameRegex.IsMatch(parts[0]))
                        return null;
                    // Argument stays 0 until Assemble knows every label.
                    instr = name == "call" ? new Call() : new Instruction(name);
                    instr.Operand = parts[0];
                    return instr;

                case OperandKind.Ret:
                    if ((values = ParseInts(parts, 3, 0, short.MaxValue)) == null)
                        return null;
                    Ret ret = new Ret();
                    ret.ResultSize = values[0];
                    ret.LocalsSize = values[1];
                    ret.ParamsSize = values[2];
                    ret.Operand = values[0] + ", " + values[1] + ", " + values[2];
                    return ret;

                default:
                    // push takes -32768 to 32767, pushb 0 to 255, enter 0 to 32767; "+5" is
                    // accepted and shown as "5".
                    if (kind == OperandKind.Int)
                        values = ParseInts(parts, 1, short.MinValue, short.MaxValue);
                    else if (kind == OperandKind.Byte)
                        values = ParseInts(parts, 1, 0, byte.MaxValue);
                    else
                        values = ParseInts(parts, 1, 0, short.MaxValue);
                    if (values == null)
                        return null;
                    instr = kind == OperandKind.Size ? new Enter() : new Instruction(name);
                    instr.Argument = values[0];
                    instr.Operand = values[0].ToString(CultureInfo.InvariantCulture);
                    return instr;
            }
        }

        /// <summary>
        /// Exactly count integers between min and max, or null.
        /// </summary>
        private static int[] ParseInts(string[] parts, int count, int min, int max)
        {
            if (parts.Length != count)
                return null;
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                // No whitespace or hex is accepted, and text beyond int range fails the parse.
                if (!int.TryParse(parts[i], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out values[i])
                        || values[i] < min || values[i] > max)
                    return null;
            }
            return values;
        }

        private void ParseDirective(string text)
        {
            string word, arg;
            SplitWord(text, out word, out arg);
            // Directive names are case-insensitive.
            string name = word.ToLowerInvariant();
            VarInfo var;

            switch (name)
            {
                case "#source":
                    Match match = quotedRegex.Match(arg);
                    if (match.Success)
                        program.SymbolicInfo.SourceFile = match.Groups[1].Value;
                    else
                        BadDirective(text);
                    break;

                case "#line":
                    int n;
                    // Unsigned digits only; the value applies to each following instruction until
                    // the next #LINE.
                    if (int.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out n))
                        sourceLine = n;
                    else
                        BadDirective(text);
                    break;

                case "#global":
                    if ((var = ParseVar(text, arg)) != null)
                        program.SymbolicInfo.Globals.Add(var);
                    break;

                case "#func":
                    if (nameRegex.IsMatch(arg))
                    {
                        currentInfo = new FunctionInfo(arg, lineNumber);
                        program.SymbolicInfo.Functions.Add(currentInfo);
                    }
                    else
                        BadDirective(text);
                    break;

                case "#param":
                case "#local":
                case "#ret":
                    // #PARAM, #LOCAL and #RET before any #FUNC are errors.
                    if (currentInfo == null)
                        Error(lineNumber, "Directiva incorrecta '" + text + "': falta #FUNC");
                    else if (name == "#ret")
                        ParseRet(arg);
                    else if ((var = ParseVar(text, arg)) != null)
                        (name == "#param" ? currentInfo.Params : currentInfo.Locals).Add(var);
                    break;

                default:
                    Warning(lineNumber, "Directiva desconocida '" + word + "': se ignora");
                    break;
            }
        }

        private void ParseRet(string arg)
        {
            // A later #RET replaces an earlier one; a bad type also leaves Ret null, as the
            // assignment runs before the check.
            if (arg.ToLowerInvariant() == "void")
                currentInfo.Ret = null;
            else if ((currentInfo.Ret = ScalarType(arg)) == null)
                Error(lineNumber, "Tipo incorrecto '" + arg + "'");
        }

        /// <summary>
        /// A "name:type" declaration, or null after reporting what is wrong with it.
        /// </summary>
        private VarInfo ParseVar(string text, string arg)
        {
            Match match = declRegex.Match(arg);
            if (!match.Success)
            {
                BadDirective(text);
                return null;
            }
            VarType type = ParseType(match.Groups[2].Value.Trim());
            if (type == null)
            {
                Error(lineNumber, "Tipo incorrecto '" + match.Groups[2].Value.Trim() + "'");
                return null;
            }
            return new VarInfo(match.Groups[1].Value, type);
        }

        /// <summary>
        /// int, char, float or N*type; null when malformed.
        /// </summary>
        private static VarType ParseType(string text)
        {
            // Recursive: "2*3*int" is 2 of (3 of int); "0*int" and "int*2" give null.
            int star = text.IndexOf('*');
            if (star < 0)
            {
                DataType scalar = ScalarType(text);
                return scalar == null ? null : new VarType(scalar);
            }
            int count;
            string number = text.Substring(0, star).Trim();
            if (!int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out count) || count <= 0)
                return null;
            VarType element = ParseType(text.Substring(star + 1).Trim());
            return element == null ? null : new VarType(count, element);
        }

        private static DataType ScalarType(string text)
        {
            switch (text.ToLowerInvariant())
            {
                case "int": return DataType.Int;
                case "char": return DataType.Char;
                case "float": return DataType.Float;
                default: return null;
            }
        }

        private void BadDirective(string text)
        {
            Error(lineNumber, "Directiva incorrecta '" + text + "'");
        }

        private void Error(int line, string info)
        {
            Errors.Add(new AnalysisMessage(line, info));
        }

        private void Warning(int line, string info)
        {
            Warnings.Add(new AnalysisMessage(line, info));
        }

        private static Dictionary<string, OperandKind> BuildMnemonics()
        {
            Dictionary<string, OperandKind> table = new Dictionary<string, OperandKind>();
            // halt is listed as plain; MakeInstruction makes it a Halt.
            string plain = "pushbp load loadb loadf store storeb storef pop popb popf dup dupb dupf " +
                "add sub mul div mod addf subf mulf divf eq ne gt ge lt le eqf nef gtf gef ltf lef " +
                "and or not b2i i2b i2f f2i in inb inf out outb outf halt";
            foreach (string name in plain.Split(' '))
                table[name] = OperandKind.None;
            table["push"] = OperandKind.Int;
            table["pushb"] = OperandKind.Byte;
            table["pushf"] = OperandKind.Real;
            table["enter"] = OperandKind.Size;
            table["ret"] = OperandKind.Ret;
            foreach (string name in new[] { "jmp", "jz", "jnz", "call" })
                table[name] = OperandKind.Label;
            return table;
        }
    }
}
