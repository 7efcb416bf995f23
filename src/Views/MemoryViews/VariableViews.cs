/*
 * Supplies the memory view's row labels, backgrounds and detail text for named variable blocks:
 * globals, locals and parameters. VariableView holds what the three share: the two row labels
 * built by GetStrings and the group-offset listing from AddGroupInfo. Each subclass adds FullInfo,
 * the tooltip and smart-tag text, and Actions, the menu entries that select an instruction in the
 * code view or move the machine back to a recorded change. MemoryView picks the subclass by the
 * block's runtime type, so each method expects its own block type. Every subclass clears and
 * refills one action list per call.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using GVM.Instructions;
using GVM.StateModule;
using GVM.Blocks;
using GVM.Actions;

namespace GVM.Views.MemoryViews
{
    /// <summary>
    /// Base for the three variable renderers; only ParameterRenderer replaces these background
    /// brushes.
    /// </summary>
    public abstract class VariableView : TwoLinesRenderer
    {
        private static readonly Brush
            dark = new SolidBrush(Color.FromArgb(242, 241, 230)),
            light = new SolidBrush(Color.FromArgb(247, 247, 238));

        public VariableView(VirtualMachine vm, CodeView codeView) : base(vm, codeView)
        {
        }

        protected override Brush BlockBackground(bool darkBackground)
        {
            return darkBackground ? dark : light;
        }

        /// <summary>
        /// Row one is the name, switched to the invalid colour only when the value holds garbage
        /// and some write produced it. Row two begins, for locals and parameters, with the offset
        /// from the current BP, then shows exactly one status in priority order: illegal write,
        /// uninitialized, or the value read from the machine.
        /// </summary>
        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            Variable variable = block as Variable;

            string1 = variable.Name;

            string2 = "";
            // Si es local se muestra su desplazamiento
            if (variable is LocalVar || variable is Parameter)
                string2 += "(" + Format.AbsoluteToLocal(vm.State.BP, variable.Start) + ")  ";

            if (variable.HasGarbage && variable.LastWrite != null)
                color1 = InvalidContentColor;

            // Escritura ilegal?
            if (variable.IllegalWrite != null) {
                string2 += "Escritura ilegal";
            } else if (!variable.Initialized)
                // No se ha inicilizado?
                string2 += "(sin inicializar)";
            else // Valor
                string2 += variable.Value(vm);
        }

        /// <summary>
        /// Lists the variable's offset inside each enclosing group, walking Parent links from the
        /// innermost group outward; with no group it returns an empty string. Example: Start 20
        /// inside group 'a' at 16, whose parent 'b' starts at 8, gives a line of 4 bytes for 'a'
        /// and then 12 bytes for 'b'.
        /// </summary>
        protected string AddGroupInfo(Variable block)
        {
            string info = "";

            VarGroup group = block.Group;

            // Grupos
            if (group != null) {
                info += "\n\nDesplazamientos:";
            }
            while (group != null) {
                info += "\n  " + (block.Start - group.Start) + " bytes respecto a '" + group.Name + "'";
                group = group.Parent;
            }

            return info;
        }
    }
    
    public class GlobalVarRenderer : VariableView
    {
        private List<BlockAction> actions = new List<BlockAction>();

        public GlobalVarRenderer(VirtualMachine vm, CodeView codeView) : base(vm, codeView)
        {
        }

        /// <summary>
        /// The first-access line appears only when CreatedBy is known. After it comes exactly one
        /// of three cases: the illegal write, uninitialized when nothing has written yet, or the
        /// last writer followed by either the garbage explanation or the value and its source.
        /// Group offsets are appended at the end.
        /// </summary>
        public override string FullInfo(Block block)
        {
            GlobalVar global = block as GlobalVar;

            string info = "Variable global '" + global.Name + "' de tipo " + global.DataType.ToString() + ".\n";

            // Si se conoce la instrucción que accedió por primera vez
            if (global.CreatedBy != null)
                info += "Accedida por primera vez por:\n    " +
                        Format.LeadingAddress(global.CreatedBy.Instruction) + "\n";

            if (global.IllegalWrite != null)
                info += "El valor actual no es válido debido a una escritura ilegal de:\n    " +
                        Format.LeadingAddress(global.IllegalWrite.writer.Instruction);
            else if (global.LastWrite == null)
                // Si la variable aún no se ha escrito nunca
                info += "Sin inicializar";
            else {
                info += "Última escritura realizada por:\n    " +
                        Format.LeadingAddress(global.LastWrite.Instruction) + "\n";
                // Garbage is checked only after a write exists, so an unwritten global reports
                // uninitialized whatever HasGarbage holds.
                if (global.HasGarbage) {
                    info += "El valor no es válido ya que es el resultado de operar con valores inválidos:\n    " +
                            global.Info;
                } else {
                    info += "Valor = " + global.Value(vm) + "\n" +
                            "    Obtenido de " + global.Info;
                }
            }
            return info + AddGroupInfo(global);
        }

        /// <summary>
        /// Yields zero, two or four entries: the first-access pair when CreatedBy is known, plus
        /// the illegal-write pair or, failing that, the last-write pair. With zero entries
        /// MemoryView's context menu does not open.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            GlobalVar global = block as GlobalVar;

            actions.Clear();
            if (global.CreatedBy != null) {
                actions.Add(new BlockAction(
                    "Mostrar la instrucción que accedió por primera vez",
                    new SelectInstruction(vm, codeView, global.CreatedBy.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al primer acceso",
                    new GoToStateChange(vm, global.CreatedBy)));
            }
            // An illegal write replaces the last-write pair, matching the precedence in FullInfo.
            if (global.IllegalWrite != null) {
                actions.Add(new BlockAction(
                    "Mostrar la instrucción que realizó la escritura ilegal",
                    new SelectInstruction(vm, codeView, global.IllegalWrite.writer.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al momento de la escritura ilegal",
                    new GoToStateChange(vm, global.IllegalWrite.writer)));
            } else if (global.LastWrite != null) {
                actions.Add(new BlockAction(
                    "Mostrar la última escritura en la variable",
                    new SelectInstruction(vm, codeView, global.LastWrite.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al momento de la última escritura",
                    new GoToStateChange(vm, global.LastWrite)));
            }
            return actions;
        }
    }

    public class LocalVarRenderer : VariableView
    {
        private List<BlockAction> actions = new List<BlockAction>();

        public LocalVarRenderer(VirtualMachine vm, CodeView codeView) : base(vm, codeView)
        {
        }

        /// <summary>
        /// Same layout as the global version, except the position is shown as an offset from BP and
        /// the first-access line is dropped when the creating instruction is an Enter; CreatedBy is
        /// expected to be set.
        /// </summary>
        public override string FullInfo(Block block)
        {
            LocalVar local = block as LocalVar;

            string desc = "Variable local '" + local.Name + "' en (" + Format.AbsoluteToLocal(vm.State.BP, local.Start) + ") de tipo " + local.DataType.ToString() + ".\n";

            // Si se obtiene la variable desde un ENTER no se muestra el primer acceso
            if (!(local.CreatedBy.Instruction is Enter))
                desc += "Accedida por primera vez por:\n    " +
                        Format.LeadingAddress(local.CreatedBy.Instruction) + "\n";

            if (local.IllegalWrite != null)
                desc += "El valor actual no es válido debido a una escritura ilegal de:\n    " +
                        Format.LeadingAddress(local.IllegalWrite.writer.Instruction);
            else if (local.LastWrite == null)
                // Si la variable aún no se ha escrito nunca
                desc += "Sin inicializar";
            else {
                // Si se ha escrito
                desc += "Última escritura realizada por:\n    " +
                        Format.LeadingAddress(local.LastWrite.Instruction) + "\n";
                // Si el valor es resultado de operar con valores inválidos
                if (local.HasGarbage)
                    desc += "El valor no es válido debido a que es el resultado de operar con valores inválidos: \n" +
                            "    " + local.Info;
                else
                    desc += "Valor = " + local.Value(vm) + "\n" +
                            "    Obtenido de " + local.Info;
            }

            return desc + AddGroupInfo(local);
        }

        /// <summary>
        /// Mirrors this class's FullInfo: the first-access pair is left out for Enter-created
        /// locals, and the illegal-write pair takes the place of the last-write pair.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            LocalVar local = block as LocalVar;

            actions.Clear();

            if (!(local.CreatedBy.Instruction is Enter)) {
                actions.Add(new BlockAction(
                    "Mostrar la instrucción que accedió por primera vez",
                    new SelectInstruction(vm, codeView, local.CreatedBy.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al primer acceso",
                    new GoToStateChange(vm, local.CreatedBy)));
            }
            if (local.IllegalWrite != null) {
                actions.Add(new BlockAction(
                    "Mostrar la instrucción que realizó la escritura ilegal",
                    new SelectInstruction(vm, codeView, local.IllegalWrite.writer.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al momento de la escritura ilegal",
                    new GoToStateChange(vm, local.IllegalWrite.writer)));
            } else if (local.LastWrite != null) {
                actions.Add(new BlockAction(
                    "Mostrar la última escritura en la variable",
                    new SelectInstruction(vm, codeView, local.LastWrite.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al momento de la última escritura",
                    new GoToStateChange(vm, local.LastWrite)));
            }

            return actions;
        }
    }

    /// <summary>
    /// Overrides VariableView's brushes with its own pair, so parameter rows are coloured apart
    /// from globals and locals.
    /// </summary>
    public class ParameterRenderer : VariableView
    {
        private List<BlockAction> actions = new List<BlockAction>();

        private static readonly Brush
            dark = new SolidBrush(Color.FromArgb(233, 226, 241)),
            light = new SolidBrush(Color.FromArgb(238, 232, 244));

        public ParameterRenderer(VirtualMachine vm, CodeView codeView) : base(vm, codeView)
        {
        }

        protected override Brush BlockBackground(bool darkBackground)
        {
            return darkBackground ? dark : light;
        }

        /// <summary>
        /// Expects the creating instruction to be a Call; when the called function has no Info, a
        /// note says name and type were inferred. The pushing instruction comes from the linked
        /// Argument block, not from the parameter itself.
        /// </summary>
        public override string FullInfo(Block block)
        {
            Parameter param = block as Parameter;

            string desc = "Parámetro '" + param.Name + "' en (" + Format.AbsoluteToLocal(vm.State.BP, param.Start) + ") de tipo " + param.DataType.ToString() + ".\n";

            // Si hubo que inferir tipo y nombre a través del código de la función
            if ((param.CreatedBy.Instruction as Call).TargetFunction.Info == null)
                desc += "    Inferido a través de la tercera constante del 'ret' de la función\n";

            // Argumento que lo metió
            desc += "Argumento metido por\n" +
                    "    " + Format.LeadingAddress(param.Argument.CreatedBy.Instruction) + "\n";

            // Unlike globals and locals there is no uninitialized branch: outside an illegal
            // write, the value or the garbage note is always shown.
            if (param.IllegalWrite != null) {
                desc += "El valor actual no es válido debido a una escritura ilegal de:\n    " + 
                        Format.LeadingAddress(param.IllegalWrite.writer.Instruction);
            } else {
                // Si se ha escrito después de meter el argumento
                if (param.Argument.CreatedBy != param.LastWrite) {
                    // Skipped when LastWrite is the same change that pushed the argument, since it
                    // would repeat the line above.
                    desc += "Última escritura realizada por:\n    " +
                            Format.LeadingAddress(param.LastWrite.Instruction) + "\n";
                }

                // Si el valor es inválido
                if (param.HasGarbage)
                    desc += "El valor no es válido ya que es el resultado de operar con valores inválidos:\n    " +
                            param.Info;
                else // Si es válido
                    desc += "Valor = " + param.Value(vm) + "\n" +
                            "    Obtenido de " + param.Info;
            }

            return desc + AddGroupInfo(param);
        }

        /// <summary>
        /// Always starts with the pair for the argument push, so the list holds two or four
        /// entries; the extra pair is the illegal write, or else a write that differs from the
        /// push.
        /// </summary>
        public override List<BlockAction> Actions(Block block)
        {
            Parameter parameter = block as Parameter;

            actions.Clear();
            
            actions.Add(new BlockAction(
                "Mostrar la instrucción que accedió por primera vez",
                new SelectInstruction(vm, codeView, parameter.Argument.CreatedBy.Instruction)));
            actions.Add(new BlockAction(
                "Retroceder al primer acceso",
                new GoToStateChange(vm, parameter.Argument.CreatedBy)));
            
            if (parameter.IllegalWrite != null) {
                actions.Add(new BlockAction(
                    "Mostrar la instrucción que realizó la escritura ilegal",
                    new SelectInstruction(vm, codeView, parameter.IllegalWrite.writer.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al momento de la escritura ilegal",
                    new GoToStateChange(vm, parameter.IllegalWrite.writer)));
            } else if (parameter.Argument.CreatedBy != parameter.LastWrite) {
                actions.Add(new BlockAction(
                    "Mostrar la última escritura en la variable",
                    new SelectInstruction(vm, codeView, parameter.LastWrite.Instruction)));
                actions.Add(new BlockAction(
                    "Retroceder al momento de la última escritura",
                    new GoToStateChange(vm, parameter.LastWrite)));
            }

            return actions;
        }
    }
}
