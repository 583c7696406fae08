using System;

internal partial class Module1
{
    // Nothing clears it, so a parsed command line always goes on to the conversion.
    internal static bool correctAttr = true;
    // 1 once AttributeMaster has read --save_his.
    internal static int G_saveHisFlag = 0;
    // Precision handed to XmlMaker in the .htr branch.
    internal static int G_Cast;

    [STAThread]
    static int Main(string[] args)
    {
        return main(args);
    }
}
