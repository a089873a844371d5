/*
 * Parameterless callback type for the ClosePolicy event raised by plugin wizard UIs.
 */
namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public delegate void ClosePolicyHandler();
}
