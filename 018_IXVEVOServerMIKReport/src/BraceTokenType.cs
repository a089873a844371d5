/*
 * Classifies a token as an opening brace, a closing brace, or UDEFINED (-1).
 */
namespace IXVEVO.Server.MIK.Report
{
    internal enum BraceTokenType
    {
        UDEFINED = -1,
        OPEN_BRACE = 0,
        CLOSED_BRACE = 1
    }
}
