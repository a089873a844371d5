using System.Collections.Generic;

namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// A list read from the alias file, together with the categories the file declares.
    /// </summary>
    public class CollectionOf<T> : List<T>
    {
        public List<CategorySetting> Categories { get; set; } = new List<CategorySetting>();
    }
}
