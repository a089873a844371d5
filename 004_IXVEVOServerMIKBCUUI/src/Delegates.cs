using System;
using System.Collections.Generic;

using IXVEVO.Server.MIK.BCU.UI.Entities;

namespace IXVEVO.Server.MIK.BCU.UI
{
    /// <summary>
    /// Event handler delegate for "Resource Order saved" event
    /// </summary>
    /// <param name="aliasSettings"></param>
    public delegate void SavePolicyDelegate(CollectionOf<BcuSetting> aliasSettings);

    /// <summary>
    /// Event handler delegate for "Resource policy deployed" event
    /// </summary>
    public delegate void DeployPolicyDelegate();
}
