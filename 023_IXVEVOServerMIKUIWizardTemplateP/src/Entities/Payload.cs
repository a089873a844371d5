/*
 * Root of the programmable-key payload: a version string and the list of per-key action entries.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Entities
{
    using System.Collections.Generic;

    public class Payload
    {
        public string Ver { get; set; }
        public List<KeyList> KeyList { get; set; }
    }
}
