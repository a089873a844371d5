/*
 * Builds, on first use, the inventory the dashboard tests read, and shares one connection to it.
 * Reading Connection triggers Seed through a Lazy, which writes memberships, image-assistant
 * summaries, system, BIOS and OS rows, and recommendation and remediation rows through Save.
 * Summary and System expand one device into the rows each class needs, and every helper commits
 * one instance per Save call.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Manageability.ConfigurationManager;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.MibeTia.Tests
{
    /// <summary>
    /// Connects to the SDK stand-in's site on this machine and saves the image-assistant inventory the tests read, once per run.
    /// </summary>
    public static class InventorySite
    {
        /// <summary>
        /// Collection IDs the tests pass to the communicator: the pilots hold three client devices
        /// and one non-client, the kiosks one device.
        /// </summary>
        public const string Pilots = "LAB00100";
        public const string Kiosks = "LAB00101";

        /// <summary>
        /// Lazy in its default thread-safe mode runs Seed once, even if several test classes ask
        /// for Connection at the same time.
        /// </summary>
        private static readonly Lazy<ConfigurationManagerConnection> Site = new Lazy<ConfigurationManagerConnection>(Seed);

        public static ConfigurationManagerConnection Connection => Site.Value;

        private static ConfigurationManagerConnection Seed()
        {
            var connection = new WqlConnectionManager();
            connection.Connect("localhost");

            // 6777220 good, 16777220 fair, 16777221 without summary (pilots); 16777222 poor (kiosks). All are in All Systems.
            foreach (var (collection, id) in new[] { (Pilots, "6777220"), (Pilots, "16777220"), (Pilots, "16777221"), (Kiosks, "16777222"),
                                                     ("SMS00001", "6777220"), ("SMS00001", "16777220"), ("SMS00001", "16777221"), ("SMS00001", "16777222") })
            {
                // Each pair becomes one membership row marked as a client. The last four pairs
                // give every device a second membership under SMS00001 besides its own collection.
                Save(connection, "SMS_FullCollectionMembership", new Dictionary<string, object> { { "CollectionID", collection }, { "ResourceID", id }, { "IsClient", true } });
            }
            // A non-client member of the pilots, with no inventory rows, which the collection
            // table must leave out.
            Save(connection, "SMS_FullCollectionMembership", new Dictionary<string, object> { { "CollectionID", Pilots }, { "ResourceID", "16777300" }, { "IsClient", false } });

            // The second argument is saved as both health fields. Only the counts named in the
            // tuples are written, and PC-CHARLIE's ID gets no summary at all.
            Summary(connection, "6777220", "1", "Success", "PROTECTED_BY_BEAM", ("CriticalInstallationsSuccessCount", 2));
            Summary(connection, "16777220", "6", "Failure", "PROTECTED_BY_PASSWORD", ("CriticalInstallationsFailureCount", 1), ("RecommendedActionRequiredCount", 3));
            Summary(connection, "16777222", "7", "Success", "BIOS_NOT_PROTECTED", ("RecommendedInstallationsSuccessCount", 1));

            System(connection, "6777220", "PC-ALPHA", "Aster 14", "Q78 Ver. 01.10", "SN-ALPHA");
            System(connection, "16777220", "PC-BRAVO", "Vireo Studio", "T95 Ver. 01.02", "SN-BRAVO");
            System(connection, "16777221", "PC-CHARLIE", "Cobalt Tower 6", "P21 Ver. 02.00", "SN-CHARLIE");
            System(connection, "16777222", "KIOSK-01", "Lumen AiO 24", "Q26 Ver. 01.01", "SN-KIOSK");
            // OS and baseboard rows exist only for PC-ALPHA, the one device whose detail view is
            // checked.
            Save(connection, "SMS_G_System_OPERATING_SYSTEM", new Dictionary<string, object> { { "ResourceID", "6777220" }, { "BuildNumber", "19045" }, { "Caption", "Windows 10 Enterprise" } });
            Save(connection, "SMS_G_System_BASEBOARD", new Dictionary<string, object> { { "ResourceID", "6777220" }, { "Product", "8723" } });

            Save(connection, "SMS_G_System_HP_IMAGEASSISTANTRECOMMENDATION", new Dictionary<string, object>
            {
                { "ResourceID", "6777220" }, { "RecommendationId", "11" }, { "Name", "System BIOS" }, { "SoftPaqID", "sp150001" },
                { "Severity", "CRITICAL" }, { "Comments", "HP_UPDATE_CRITICAL" }, { "RecommendationValue", "01.12" }
            });
            Save(connection, "SMS_G_System_HP_IMAGEASSISTANTRECOMMENDATION", new Dictionary<string, object>
            {
                { "ResourceID", "6777220" }, { "RecommendationId", "12" }, { "Name", "Audio Driver" }, { "SoftPaqID", "sp150002" },
                { "Severity", "RECOMMENDED" }, { "Comments", "HP_INSTALL_RECOMMENDED" }, { "RecommendationValue", "6.0.9" }
            });
            // Remediation IDs match recommendation IDs 11 and 12; the second remediation has no
            // return description.
            Save(connection, "SMS_G_System_HP_IMAGEASSISTANTREMEDIATION", new Dictionary<string, object>
            {
                { "ResourceID", "6777220" }, { "RemediationId", "11" }, { "ReturnCode", "3010" }, { "Status", "INSTALL_COMPLETED" },
                { "ReturnDescription", "SUCCESS:REBOOT=Installed, restart pending" }, { "Date", "2024-05-02" }
            });
            Save(connection, "SMS_G_System_HP_IMAGEASSISTANTREMEDIATION", new Dictionary<string, object>
            {
                { "ResourceID", "6777220" }, { "RemediationId", "12" }, { "ReturnCode", "1603" }, { "Status", "INSTALL_TIMED_OUT" }, { "Date", "2024-05-02" }
            });
            // The seeded WQL connection is wrapped in the type the communicator and
            // HardwareInventory take.
            return new ConfigurationManagerConnection(connection);
        }

        private static void Summary(ConnectionManagerBase connection, string id, string health, string lastOperation, string biosSecurity, params (string Name, int Count)[] counts)
        {
            var values = new Dictionary<string, object>
            {
                { "ResourceID", id }, { "PostRemediationDeviceHealthStatus", health }, { "DeviceHealthCode", health },
                { "LastOperationStatus", lastOperation }, { "BIOSSetupSecurity", biosSecurity }, { "LastAnalyzedDate", "2024-05-01" }
            };
            foreach (var count in counts)
            {
                values[count.Name] = count.Count;
            }
            Save(connection, "SMS_G_System_HP_IMAGEASSISTANTSUMMARY", values);
        }

        private static void System(ConnectionManagerBase connection, string id, string name, string model, string bios, string serial)
        {
            Save(connection, "SMS_G_System_COMPUTER_SYSTEM", new Dictionary<string, object> { { "ResourceID", id }, { "Name", name }, { "Model", model }, { "Manufacturer", "IXVEVO" }, { "SystemType", "x64-based PC" } });
            Save(connection, "SMS_G_System_PC_BIOS", new Dictionary<string, object> { { "ResourceID", id }, { "SMBIOSBIOSVersion", bios }, { "SerialNumber", serial } });
        }

        /// <summary>
        /// Values must be bool, int or string: the switch picks the setter by the boxed value's
        /// runtime type, any other type fails at the string cast, and a null falls through to the
        /// default branch as a null string.
        /// </summary>
        private static void Save(ConnectionManagerBase connection, string className, Dictionary<string, object> values)
        {
            var instance = connection.CreateInstance(className);
            foreach (var value in values)
            {
                switch (value.Value)
                {
                    case bool flag: instance[value.Key].BooleanValue = flag; break;
                    case int number: instance[value.Key].IntegerValue = number; break;
                    default: instance[value.Key].StringValue = (string)value.Value; break;
                }
            }
            instance.Put();
        }
    }
}
