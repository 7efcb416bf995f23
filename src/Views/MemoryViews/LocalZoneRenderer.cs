/*
 * Supplies the memory view's row labels, background and details for a local-variable zone: a stack
 * region whose individual variables have unknown positions. MemoryView picks this renderer by
 * block type. GetStrings gives the two row labels, FullInfo gives the tooltip and smart-tag text,
 * and Actions gives the menu entries. All three read the zone's creating change and its
 * IllegalWrites list.
 */
using System.Drawing;
using System.Collections.Generic;

using GVM.StateModule;
using GVM.Blocks;
using GVM.Actions;

namespace GVM.Views.MemoryViews
{
    public class LocalZoneRenderer : TwoLinesRenderer
    {
        /// <summary>
        /// Reused across calls: Actions clears and refills this same instance, so a list returned
        /// earlier changes on the next call; MemoryView turns it into menu items at once.
        /// </summary>
        private List<BlockAction> actions = new List<BlockAction>();

        /// <summary>
        /// Static, so all instances share one pair, with the same shades as the variable rows;
        /// BlockBackground picks one by the per-block dark flag that MemoryView alternates.
        /// </summary>
        private static readonly Brush
            dark = new SolidBrush(Color.FromArgb(242, 241, 230)),
            light = new SolidBrush(Color.FromArgb(247, 247, 238));

        public LocalZoneRenderer(VirtualMachine vm, CodeView codeView) : base(vm, codeView)
        {
        }

        protected override Brush BlockBackground(bool darkBackground)
        {
            return darkBackground ? dark : light;
        }

        protected override void GetStrings(Block block, out string string1, ref Brush color1, out string string2, ref Brush color2)
        {
            LocalZone localZone = block as LocalZone;

            string1 = "Variables locales";

            // Only whether any illegal write exists matters here, not how many; color2 is never
            // touched and color1 keeps the caller's value when the list is empty.
            if (localZone.IllegalWrites.Count > 0) {
                color1 = InvalidContentColor;
                string2 = "Escritura ilegal";
            } else
                string2 = "";
        }

        /// <summary>
        /// Built in three parts: size, owning function and creating instruction; a note that
        /// variable positions are unknown; then, only when illegal writes exist, the most recent
        /// one, taken as the last list entry.
        /// </summary>
        public override string FullInfo(Block block)
        {
            LocalZone localZone = block as LocalZone;

            string info;

            // Función y bloque que la crean
            info = "Zona de " + localZone.Size + " bytes para variables locales" +
                   " de la función '" + localZone.CreatedBy.Instruction.Function.Name + "()' creada por:\n    " +
                   Format.LeadingAddress(localZone.CreatedBy.Instruction) + "\n";

            // Se indica que no se sabe donde está cada variable local
            info += "La ubicación de cada variable local es desconocida\n    " +
                    "(no se ha especificado información simbólica con #LOCAL)";

            // Si hubo escritura ilegal
            if (localZone.IllegalWrites.Count > 0)
                info += "\nSe ha realizado una escritura ilegal en:\n    " +
                        Format.LeadingAddress(localZone.IllegalWrites[localZone.IllegalWrites.Count - 1].writer.Instruction);

            return info;
        }
        
        public override List<BlockAction> Actions(Block block)
        {
            LocalZone localZone = block as LocalZone;

            actions.Clear();

            // These first two entries are unconditional, so the list holds two items, or four once
            // any illegal write is recorded.
            actions.Add(new BlockAction(
                "Mostrar el Enter que reservó la memoria",
                new SelectInstruction(vm, codeView, localZone.CreatedBy.Instruction)));

            actions.Add(new BlockAction(
                "Retroceder al momento de la reserva",
                new RewindToBlockCreation(vm, localZone)));

            // Both illegal-write actions use the last entry, the one that FullInfo names.
            if (localZone.IllegalWrites.Count > 0) {
                IllegalWrite last = localZone.IllegalWrites[localZone.IllegalWrites.Count - 1];

                actions.Add(new BlockAction(
                    "Mostrar la instrucción que realizó la escritura ilegal",
                    new SelectInstruction(vm, codeView, last.writer.Instruction)));

                actions.Add(new BlockAction(
                    "Retroceder al momento de la escritura ilegal",
                    new GoToStateChange(vm, last.writer)));
            }

            return actions;
        }
    }
}
