using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// A handle for developers to implement custom Task Sequence validation.
    /// </summary>
    /// <param name="mikCore">The MIKCore object</param>
    /// <param name="tsPackage">Represents the Task sequence package to be validated</param>
    /// <param name="dictionaryMap">A map of <featuretype , Dictionary <string , Object>> that
    ///       represents plugin data.</param>
    /// <param name="failedPolicies">If there are any failed policies, the list is returned as a
    ///       list.</param>
    /// <param name="editFlag"> To distiguish between edit/create mode.</param>
    /// <returns>
    /// Return true if the save policy operation is successful. Otherwise, return false and entry
    /// failedPolicies with a policy name.
    /// </returns>
    /// <remarks>
    /// No exceptions. returns all exceptions in <paramref name="failedPolicies"/>
    /// </remarks>
    public delegate bool TaskSequenceSaveHandler(MIKCore mikCore, IResultObject tsPackage, Dictionary<FeatureType, Dictionary<string, Object>> dictionaryMap, out List<string> failedPolicies, bool editFlag);
}
