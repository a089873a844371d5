/*
 * Makes a shallow copy of a string-keyed dictionary: a new container holding the same keys and
 * values.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.Common
{
    public class Utils
    {
        public static Dictionary<string, object> CloneDictionary(Dictionary<string, object> oldDictionary)
        {
            // Reusing the source comparer keeps case-insensitive lookups working in the copy.
            Dictionary<string, object> newDictionary = new Dictionary<string, object>(oldDictionary.Count, oldDictionary.Comparer);

            foreach (KeyValuePair<string, object> kvp in oldDictionary)
            {
                newDictionary.Add(kvp.Key, kvp.Value);
            }

            return newDictionary;
        }
    }
}
