namespace IXVEVO.Server.MIK.DAL
{
    // The report views import this namespace; the report data access itself is ReportUtils (IXVEVO.Server.MIK.Report).
    internal static class NamespaceMarker
    {
    }
}
