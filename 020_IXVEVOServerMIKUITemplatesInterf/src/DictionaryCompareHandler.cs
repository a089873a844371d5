using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// To compare 2 dictionaries passed, checks if all the key-value pairs in one dictionary
    /// is also present in another dictionary. This method only checks the content, not the count
    /// or structure of the dictionary.
    /// </summary>
    /// <param name="dict1">The first dictionary to be used for comparison</param>
    /// <param name="dict2">The second dictionary to be used for comparison</param>
    /// <returns>
    /// Return false of dictionaries doesnt contain same key-value pair. Returns true dit dictionary
    /// contain the exact same key-value/pair content.
    /// </returns>
    public delegate bool DictionaryCompareHandler(Dictionary<string, Object> dict1, Dictionary<string, Object> dict2);
}
