using System.Collections.Generic;

namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// A category of alias settings and its title per two-letter language.
    /// </summary>
    public class CategorySetting
    {
        public string Name { get; set; }
        public Dictionary<string, string> Titles { get; set; } = new Dictionary<string, string>();
    }
}
