namespace GVM.Compiler
{
    /// <summary>
    /// An error or warning of the assembler: the 1-based line of the file and the text.
    /// </summary>
    public class AnalysisMessage
    {
        public AnalysisMessage(int line, string info)
        {
            Line = line;
            Info = info;
        }

        public readonly int Line;
        public readonly string Info;
    }
}
