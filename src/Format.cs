using System;
using GVM.Instructions;

namespace GVM {
    /// <summary>
    /// Text forms of numbers and addresses shared by the views.
    /// </summary>
    public static class Format {

        /// <summary>
        /// The decimal value padded with zeros to the given digits; a negative value keeps its
        /// sign in front: LeadingZeros(-5, 4) gives "-0005".
        /// </summary>
        public static string LeadingZeros(int value, int digits) {
            string text = Math.Abs((long)value).ToString().PadLeft(digits, '0');
            return value < 0 ? "-" + text : text;
        }

        /// <summary>
        /// The instruction behind its address: "0012: push 5".
        /// </summary>
        public static string LeadingAddress(Instruction instruction) {
            return LeadingZeros(instruction.Address, 4) + ": " + instruction;
        }

        /// <summary>
        /// The address relative to BP: "BP+4", "BP-2" or "BP".
        /// </summary>
        public static string AbsoluteToLocal(int bp, int address) {
            int offset = address - bp;
            if (offset == 0)
                return "BP";
            return offset > 0 ? "BP+" + offset : "BP" + offset;
        }
    }
}
