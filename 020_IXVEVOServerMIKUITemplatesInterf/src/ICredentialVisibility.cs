/*
 * Contract requiring implementers to expose a readable and writable TabName string.
 */
namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public interface ICredentialVisibility
    {
        string TabName { get; set; }
    }
}
