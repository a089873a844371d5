/*
 * Holds the string names of report navigation nodes, from the start page to Saved Reports. Being
 * const, the values are copied into the code that uses them, so changing one means recompiling
 * that code.
 */
namespace IXVEVO.Server.MIK.Report {
    internal static class NodeName {
        public const string StartPage = "IXVEVO Reports";
        public const string Hardware = "Hardware";
        public const string Compliance = "Compliance";
        public const string Bulletin = "Bulletin";
        public const string Settings = "Settings";
        public const string SavedReports = "Saved Reports";
    }
}
