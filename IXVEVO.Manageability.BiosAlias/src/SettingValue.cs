using System;
using System.Collections.Generic;

namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// One value an alias setting may take: its name, its display label, the actual BIOS value strings it stands
    /// for, and the cascades it causes (Item1 = target alias name, Item2 = target value name, Item3 = regular
    /// expression extracting the target value from this value's label; one of Item2/Item3 is null).
    /// </summary>
    public class SettingValue
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public List<string> Values { get; set; } = new List<string>();
        public List<Tuple<string, string, string>> Cascade { get; set; } = new List<Tuple<string, string, string>>();
    }
}
