using System.Collections.Generic;

namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// A BIOS setting as the administrator sees it (an alias), mapped to one or more actual BIOS settings.
    /// </summary>
    public class AliasSetting
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Template { get; set; }
        public string DisplayMask { get; set; }
        public bool Visible { get; set; } = true;
        public int InCategoryOrdering { get; set; }
        public bool IsEnforceable { get; set; } = true;
        public AccessEnumeration AccessPermissions { get; set; } = AccessEnumeration.ReadWrite;
        public bool BiosAuthenticationRequired { get; set; }
        public Dictionary<string, string> Labels { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Descriptions { get; set; } = new Dictionary<string, string>();
        public List<SettingDefinition> Settings { get; set; } = new List<SettingDefinition>();
    }
}
