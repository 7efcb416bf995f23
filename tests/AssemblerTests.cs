/*
 * Assembles small texts and checks the instructions produced, their file and source lines and
 * addresses, resolved labels and functions, the symbolic info built from directives, and the
 * errors and warnings with their lines. The helper fails the test on any error and can reuse a
 * given assembler, so a test can then look at its warnings.
 */
using System.Linq;

using GVM.Compiler;
using GVM.Instructions;
using Xunit;

namespace GVM.Tests
{
    public class AssemblerTests
    {
        private static Program Assemble(string text, Assembler assembler = null)
        {
            assembler = assembler ?? new Assembler();
            Program program = assembler.Assemble("prog.pila", text);
            Assert.Empty(assembler.Errors);
            return program;
        }

        [Fact]
        public void AssemblesFunctionsImplicitHaltAndSymbolicInfo()
        {
            // Code before the first function gets an implicit halt placed just before it.
            Program program = Assemble(
                "#source \"prog.c\"\n" +        // 1
                "#GLOBAL v:2*3*int\n" +         // 2
                "#line 4\n" +                   // 3
                "    push 5\n" +                // 4
                "    call f\n" +                // 5
                "    out\n" +                   // 6
                "#line 9\n" +                   // 7
                "#FUNC f\n" +                   // 8
                "#PARAM a:int\n" +              // 9
                "#LOCAL x:float\n" +            // 10
                "#RET int\n" +                  // 11
                "f:  enter 4\n" +               // 12
                "    pushf 3.50\n" +            // 13
                "    jz fin\n" +                // 14
                "fin: ret 2, 4, 2\n");          // 15

            Assert.Equal(new[] { "push 5", "call f", "out", "halt", "enter 4", "pushf 3.5", "jz fin", "ret 2, 4, 2" },
                program.Code.Select(i => i.ToString()));
            Assert.Equal(new[] { 4, 5, 6, 12, 13, 14, 15, 16 }, program.Code.Select(i => i.FileLine));
            // Source lines come from the last #line directive, 4 up to the halt and 9 from the
            // function on.
            Assert.Equal(new[] { 4, 4, 4, 9, 9, 9, 9, 9 }, program.Code.Select(i => i.FromSourceLine));
            Assert.Equal(Enumerable.Range(0, 8), program.Code.Select(i => i.Address));
            Assert.True(((Halt)program[3]).IsImplicit);
            // pushf 3.50 keeps 3.5, and ToString prints it that way.
            Assert.Equal(5, program[0].Argument);
            Assert.Equal(3.5f, program[5].RealArgument);
            // The label fin resolves to address 7, the ret.
            Assert.Equal(7, program[6].Argument);

            // Code before the first #FUNC forms a function named init.
            Assert.Equal(new[] { "init", "f" }, program.Functions.Select(fn => fn.Name));
            Function init = program.Functions[0], f = program.Functions[1];
            Assert.Same(program[0], init.FirstInstruction);
            Assert.Same(program[4], f.FirstInstruction);
            Assert.Same(init, program[3].Function);
            Assert.Same(f, program[7].Function);
            // A call's argument is the address of the target's first instruction, 4 for f.
            Assert.Equal(4, program[1].Argument);
            Assert.Same(f, ((Call)program[1]).TargetFunction);
            Assert.Equal(4, program[4].Argument);
            Ret ret = (Ret)program[7];
            Assert.Equal(new[] { 2, 4, 2 }, new[] { ret.ResultSize, ret.LocalsSize, ret.ParamsSize });

            SymbolicInfo info = program.SymbolicInfo;
            Assert.Equal("prog.c", info.SourceFile);
            VarType v = info.Globals.Single().Type;
            // 2*3*int is 2 arrays of 3 ints; a size of 12 for 6 ints makes each int 2 units.
            Assert.Equal(new object[] { 2, 3, DataType.Int, 12 },
                new object[] { v.Count, v.Element.Count, v.Element.Element.Scalar, v.Size });
            Assert.Same(info.Functions.Single(), f.Info);
            // The line of f is that of its #FUNC directive, 8.
            Assert.Equal(8, f.Info.Line);
            Assert.Equal("a", f.Info.Params.Single().Name);
            Assert.Same(DataType.Float, f.Info.Locals.Single().Type.Scalar);
            Assert.Same(DataType.Int, f.Info.Ret);
        }

        [Fact]
        public void ReportsErrorsAndWarningsAtTheirLines()
        {
            Assembler assembler = new Assembler();
            Program program = assembler.Assemble("prog.pila",
                "pusj 1\n" +            // 1 unknown instruction
                "push 40000\n" +        // 2 out of range
                "push 1, 2\n" +         // 3 extra operand
                "jmp nada\n" +          // 4 undefined label
                "a: pop\n" +            // 5
                "a: pop\n" +            // 6 repeated label
                "#line x\n" +           // 7 malformed directive
                "#GLOBAL g:intt\n" +    // 8 malformed type
                "#PARAM p:int\n" +      // 9 #PARAM without #FUNC
                "#foo 3\n" +            // 10 unknown directive (warning)
                "#FUNC g\n" +           // 11 no called label g (warning)
                "pushb\n");             // 12 missing operand

            Assert.Null(program);
            // Error order is not part of the contract, so the lines are sorted before comparing.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 7, 8, 9, 12 }, assembler.Errors.Select(m => m.Line).OrderBy(l => l));
            Assert.Equal(new[] { 10, 11 }, assembler.Warnings.Select(m => m.Line));
            Assert.Contains(assembler.Errors, m => m.Line == 1 && m.Info.Contains("'pusj'"));
            Assert.Contains(assembler.Errors, m => m.Line == 4 && m.Info.Contains("'nada'"));
            Assert.Contains(assembler.Errors, m => m.Line == 8 && m.Info.Contains("'intt'"));

            // Warnings alone still give a program.
            Assert.NotNull(Assemble("#foo\nhalt\n", assembler));
            Assert.Single(assembler.Warnings);
        }

        [Fact]
        public void LabelsAreCaseSensitiveAndMnemonicsAreNot()
        {
            Program program = Assemble(
                "Bucle:            ; label alone on its line\n" +
                "  PUSH -1 ; comment\n" +
                "  Jnz Bucle\n" +
                "bucle: jmp bucle\n" +
                "  HALT\n");

            Assert.Equal(new[] { "push -1", "jnz Bucle", "jmp bucle", "halt" }, program.Code.Select(i => i.ToString()));
            // Bucle at 0 and bucle at 2 are separate labels; the mnemonics match whatever their
            // case.
            Assert.Equal(new[] { 0, 2 }, new[] { program[1].Argument, program[2].Argument });
            Assert.False(((Halt)program[3]).IsImplicit);
            // With no call or #FUNC, there is only the init function.
            Assert.Single(program.Functions);

            Assembler assembler = new Assembler();
            Assert.Null(assembler.Assemble("prog.pila", "jmp BUCLE\nbucle: halt\n"));
            Assert.Equal(1, assembler.Errors.Single().Line);
        }

        [Fact]
        public void LabelsBeforeTheFirstFunctionResolveToTheImplicitHalt()
        {
            Program program = Assemble(
                "  jmp fin\n" +
                "fin:\n" +
                "f: call f\n");

            // Since f is called, it starts a function; the implicit halt goes before it at address
            // 1, where the label fin on an empty line also points.
            Assert.Equal(new[] { "jmp fin", "halt", "call f" }, program.Code.Select(i => i.ToString()));
            Assert.Equal(new[] { 1, 3, 4 }, program.Code.Select(i => i.FileLine));
            Assert.Equal(new[] { 1, 2 }, new[] { program[0].Argument, program[2].Argument });

            // Without functions the implicit halt goes after the last line.
            Program empty = Assemble("; nothing\n");
            Assert.Equal(2, empty.Code.Single().FileLine);
            // The implicit halt belongs to the only function, init.
            Assert.Same(empty.Functions.Single(), empty[0].Function);
        }
    }
}
