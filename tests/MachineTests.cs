/*
 * Tests the virtual machine by assembling small stack programs with the project's own assembler,
 * running them, and then checking the memory blocks, registers and warnings left in the machine's
 * state. Load and RunTo are shared with other tests, and Warnings flattens the incidence list so
 * that a test can compare messages in the order they were raised.
 */
using System;
using System.Linq;
using GVM.Blocks;
using GVM.Compiler;
using GVM.Instructions;
using GVM.StateModule;
using Xunit;

namespace GVM.Tests
{
    /// <summary>
    /// The machine's rules, on programs assembled by the program's own assembler.
    /// </summary>
    public class MachineTests
    {
        internal static VirtualMachine Load(string text)
        {
            // Assemble returns null when the source does not assemble, so the NotNull check stops
            // a test at a bad listing rather than later in the run.
            Program program = new Assembler().Assemble("prueba.pila", text);
            Assert.NotNull(program);
            return new VirtualMachine(program, null);
        }

        /// <summary>
        /// Runs until the instruction at the address is the next to run.
        /// </summary>
        internal static void RunTo(VirtualMachine vm, int address)
        {
            // Stopping also requires n above zero, so the run does not stop on the current
            // instruction before it has taken any step.
            vm.RunTo((m, n) => n > 0 && m.Current.Instruction.Address == address);
        }

        private static string[] Warnings(VirtualMachine vm)
        {
            // Each incidence carries its own list of messages, and these are concatenated in the
            // order the incidences were recorded.
            return vm.State.Incidences.SelectMany(i => i.Incidences).ToArray();
        }

        [Fact]
        public void ReadsAndWritesFollowTheVariables()
        {
            // Addresses follow from the asserts below: x takes addresses 0 and 1, and v starts at
            // 2 with two-byte ints, so v[0][1] is at 2 + 2 = 4. The instructions are indexed from
            // 0, which makes the three store instructions indices 5, 8 and 12.
            VirtualMachine vm = Load(
                "#GLOBAL x:int\n#GLOBAL v:2*3*int\n" +
                "push 0\nload\npop\n" +              // x read before it is written
                "push 4\npush 7\nstore\n" +          // v[0][1] = 7
                "push 20\npush 5\nstore\n" +         // first access to free memory
                "push 9\npush 1022\npush 3\nstore\n" + // written over the operand 9
                "halt\n");
            vm.Run();
            State state = vm.State;

            GlobalVar x = (GlobalVar)state.GetStaticBlock(0);
            Assert.False(x.Initialized);
            Assert.Equal("load", x.CreatedBy.Instruction.Name);

            // Reading v[0][1] by address gives a block named by its index path, and its group
            // chain runs from the row v[0] up to the whole array v.
            GlobalVar v01 = (GlobalVar)state.GetStaticBlock(4);
            Assert.Equal("v[0][1]", v01.Name);
            Assert.Equal(new[] { "v[0]", "v" }, new[] { v01.Group.Name, v01.Group.Parent.Name });
            Assert.Equal(2, v01.Group.Start);
            Assert.True(v01.Initialized);
            Assert.Equal("constante 7", v01.Info);
            Assert.Equal(5, v01.LastWrite.Index);
            Assert.Equal("7", v01.Value(vm));

            // Writing to undeclared memory creates a two-byte variable named after its address,
            // covering 20 and 21, so addresses 19 and 22 stay free.
            GlobalVar made = (GlobalVar)state.GetStaticBlock(20);
            Assert.Equal("0020", made.Name);
            Assert.Equal(8, made.CreatedBy.Index);
            Assert.IsType<Free>(state.GetStaticBlock(19));
            Assert.IsType<Free>(state.GetStaticBlock(22));

            // store takes the address pushed first and the value pushed last, so this store writes
            // 3 at 1022, which still holds the operand 9.
            Operand hit = (Operand)state.GetStackBlock(1022);
            Assert.Equal(12, hit.IllegalWrite.writer.Index);
            Assert.Equal(2, Warnings(vm).Length);
            Assert.Contains("sin inicializar", Warnings(vm)[0]);
            Assert.Contains("Escritura ilegal", Warnings(vm)[1]);
        }

        [Fact]
        public void PopsLeaveFragmentsAndGarbage()
        {
            // Working down from 1024: the int 1 takes 1022–1023, the int 5 takes 1020–1021 and the
            // char 65 takes 1019. Each of add's two int pops straddles two blocks, so each pop
            // raises a type warning and a garbage warning.
            VirtualMachine vm = Load("push 1\npush 5\npushb 65\nadd\nhalt\n");
            vm.Run();
            BlockList stack = vm.State.GetStackBlocks();

            Operand sum = (Operand)stack[0];
            Assert.True(sum.HasGarbage);
            // The sum is pushed at 1021–1022, so only byte 1023 of the constant 1 remains, as a
            // one-byte fragment that points back to its whole operand.
            BlockFragment rest = (BlockFragment)stack[1];
            Assert.Equal(1023, rest.Start);
            Assert.Equal(1, rest.Size);
            Assert.Equal("constante 1", ((Operand)rest.originalBlock).LongInfo);
            Assert.Equal("add", rest.CreatedBy.Instruction.Name);
            Assert.Equal(
                new[] {
                    "Se esperaba un valor de tipo 'int' en la pila y se encontró un valor de tipo 'char' y parte de un valor de tipo 'int'",
                    "Se opera con un valor inválido (basura) en 'add'",
                    "Se esperaba un valor de tipo 'int' en la pila y se encontró un fragmento de bloque y parte de un valor de tipo 'int'",
                    "Se opera con un valor inválido (basura) en 'add'" },
                Warnings(vm));
        }

        [Fact]
        public void CallsBuildFramesWithDeclaredAndInferredParameters()
        {
            // The comments give instruction indices. Function g has no declaration, so its
            // parameters are named from their offsets.
            VirtualMachine vm = Load(
                "#FUNC f\n#PARAM a:int\n#PARAM c:char\n#LOCAL t:int\n#RET int\n" +
                "push 3\npushb 2\ncall f\n" +       // 0..2
                "push 1\npush 2\ncall g\nhalt\n" +  // 3..6
                "f: enter 6\n" +                    // 7
                "pushbp\npush -4\nadd\nload\npop\n" + // 8..12: first access to BP-4
                "push 7\nret 2, 6, 3\n" +           // 13, 14
                "g: push 0\nret 2, 0, 4\n");        // 15, 16
            RunTo(vm, 13);
            State state = vm.State;
            // push 3 takes 1022–1023 and pushb 2 takes 1021. The return address then goes to 1019
            // and the saved BP to 1017, which becomes the new BP.
            Assert.Equal(1017, state.BP);

            Parameter a = (Parameter)state.GetStackBlock(1022), c = (Parameter)state.GetStackBlock(1021);
            Assert.Equal(new[] { "a", "c" }, new[] { a.Name, c.Name });
            Assert.Equal("push 3", a.Argument.CreatedBy.Instruction.ToString());
            Assert.Equal(a.Argument.CreatedBy, a.LastWrite);
            Assert.Equal("0003", ((RetAddress)state.GetStackBlock(1019)).Value(vm));
            Assert.Equal("1024", ((SavedBP)state.GetStackBlock(1017)).Value(vm));

            // enter 6 reserves 1011–1016. t is BP-2 at 1015. The load through BP-4 creates a
            // variable at 1013, and the two bytes left over become a local zone.
            LocalVar t = (LocalVar)state.GetStackBlock(1015);
            Assert.Equal("t", t.Name);
            Assert.IsType<Enter>(t.CreatedBy.Instruction);
            LocalVar made = (LocalVar)state.GetStackBlock(1013);
            Assert.Equal("BP-4", made.Name);
            Assert.Equal("load", made.CreatedBy.Instruction.Name);
            LocalZone zone = (LocalZone)state.GetStackBlock(1011);
            Assert.Equal(2, zone.Size);

            RunTo(vm, 3);
            Operand result = (Operand)state.GetStackBlock(1022);
            Assert.Equal("retorno de 'f'", result.LongInfo);
            // After the return, the int result sits where the three argument bytes began, and BP
            // and IP are back at the caller's values.
            Assert.Equal(new[] { 1022, 1024, 3 }, new[] { state.SP, state.BP, state.IP });

            RunTo(vm, 15);
            Assert.Equal("BP+4", ((Parameter)state.GetStackBlock(1018)).Name);
            Assert.Equal("BP+6", ((Parameter)state.GetStackBlock(1020)).Name);
            Assert.Equal(new[] { "Lectura de la variable 'BP-4' sin inicializar" }, Warnings(vm));
        }

        /// <summary>
        /// The global array of 510 two-byte ints takes up most of the memory, so the endless push
        /// loop overflows the stack.
        /// </summary>
        [Theory]
        [InlineData("push 1\npush 0\ndiv\n", "div", "División por cero")]
        [InlineData("pop\n", "pop", "pila vacía")]
        [InlineData("push 2000\nload\n", "load", "fuera de rango")]
        [InlineData("#GLOBAL big:510*int\nl: push 1\njmp l\n", "push", "Desbordamiento de pila")]
        [InlineData("push 500\npush 0\nret 0, 0, 0\n", "ret", "fuera del programa")]
        public void ErrorsEndTheRun(string text, string failing, string message)
        {
            VirtualMachine vm = Load(text);
            vm.Run();

            Assert.True(vm.Finished && vm.Error);
            Assert.Null(vm.Current);
            Assert.Contains(message, vm.State.Exception.Info);
            // The failing step is recorded as the last executed step, as the creator of the
            // exception and as the creator of the last incidence.
            Assert.Same(vm.LastExecuted, vm.State.Exception.CreatedBy);
            Assert.Equal(failing, vm.LastExecuted.Instruction.Name);
            Assert.NotNull(vm.LastExecuted.Exception);
            Assert.Same(vm.LastExecuted, vm.State.Incidences.Last().CreatedBy);

            // Rewinding clears the finished and error flags, but the step that failed still holds
            // its exception.
            vm.Rewind();
            Assert.False(vm.Finished || vm.Error);
            Assert.NotNull(vm.Current.Exception);
        }
    }
}
