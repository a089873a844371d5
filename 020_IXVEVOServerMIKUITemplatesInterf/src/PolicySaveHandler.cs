using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// A handler for developers to implement custom save policy.
    /// </summary>
    /// <param name="mikCore">The MIKCore object</param>
    /// <param name="item">An object of plugin data. This may be null.</param>
    /// <param name="dictionaryMap">A map of <featuretype , Dictionary map> that represents plugin data</param>
    /// <param name="failedPolicies">If there are any failed policies, return them as a list.</param>
    /// <param name="editFlag">Useful knowing if the policy is create mode or edit mode.</param>
    /// <returns>Return true if the save policy operation is successful. Otherwise, return false and entry failedPolicies with a policy name.</returns>
    public delegate bool PolicySaveHandler(MIKCore mikCore, Object item, Dictionary<FeatureType, Dictionary<string, Object>> dictionaryMap, out List<string> failedPolicies, bool editFlag);
}
