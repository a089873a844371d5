/*
 * Pairs a key name, such as "PK" or "AltPK", with the actions set for that key.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Entities
{
    using System.Collections.Generic;

    public class KeyList
    {
        public string Key { get; set; }
        public List<ProgrammableKeyAction> ActionList { get; set; }
    }
}
