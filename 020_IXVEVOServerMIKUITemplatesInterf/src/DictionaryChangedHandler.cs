using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Handler needed when a feature dictionary is changed.
    /// </summary>
    /// <param name="featureType">Featuretype passed along the value change of the dictionary</param>
    /// <param name="featureDictionary">Dictionary populated corresponding with the featuretype</param>
    public delegate void DictionaryChangedHndler(FeatureType featureType, Dictionary<string, Object> featureDictionary);
}
