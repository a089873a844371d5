/*
 * Covers two helpers from the server common library: WinRegistry reading, writing and deleting a
 * single value under CurrentUser, and Utils.CloneDictionary.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Common;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.Common.Tests
{
    public class ServerMIKCommonTests
    {
        [Fact]
        public void WinRegistry_WritesReadsAndDeletesAValue()
        {
            // A GUID in the key path gives each run its own key.
            string subKey = @"Software\IXVEVO\Tests\" + Guid.NewGuid().ToString("N");
            // Write returns 0. Delete returns 0 the first time and -1 once the value is gone or
            // the key is missing, while Read returns null in both cases.
            Assert.Equal(0, WinRegistry.Write(RegistryHive.CurrentUser, subKey, "BaselineName", "Base 1"));
            string read = WinRegistry.Read(RegistryHive.CurrentUser, subKey, "BaselineName");
            Assert.Equal("Base 1", read);

            Assert.Equal(0, WinRegistry.Delete(RegistryHive.CurrentUser, subKey, "BaselineName"));
            Assert.Null(WinRegistry.Read(RegistryHive.CurrentUser, subKey, "BaselineName"));
            Assert.Equal(-1, WinRegistry.Delete(RegistryHive.CurrentUser, subKey, "BaselineName"));
            Assert.Null(WinRegistry.Read(RegistryHive.CurrentUser, subKey + @"\missing", "BaselineName"));
            Assert.Equal(-1, WinRegistry.Delete(RegistryHive.CurrentUser, subKey + @"\missing", "BaselineName"));
        }

        [Fact]
        public void CloneDictionary_CopiesEntriesAndKeepsComparer()
        {
            // The original uses a case-insensitive comparer. Writing enabled into the copy
            // replaces Enabled instead of adding a second entry, which shows the comparer was
            // kept; the original still holding true shows the copy is a separate dictionary.
            var original = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "Enabled", true } };
            Dictionary<string, object> copy = Utils.CloneDictionary(original);
            copy["enabled"] = false;
            Assert.Single(copy);
            Assert.Equal(true, original["Enabled"]);
        }
    }
}
