/*
 * Describes one key action; BaseViewModel picks the action whose Type is "Website" and reads its
 * Uri and Guid.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Entities
{
    using System;

    public class ProgrammableKeyAction
    {
        public string Guid { get; set; }
        public int Order { get; set; }
        public string Type { get; set; }
        public string Uri { get; set; }
    }
}
