/*
 * Holds the BIOS setting names one UI setting maps to; the plugin signs each in turn.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections.Generic;
using System.Management;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    internal class SureStartSettingsProperties
    {
        public List<string> biosName = new List<string>();
    }
}
