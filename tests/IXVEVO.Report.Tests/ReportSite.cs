/*
 * Seeds, once per run, the rows the report tests read, and hands the connection to ReportUtils.
 * Seed writes three devices with their system, processor and BIOS rows, then one configuration
 * item with compliance for two of them. It then initialises ReportUtils before either collection
 * call and creates the lab collection only if it is missing.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Report;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Report.Tests
{
    /// <summary>
    /// Connects to the SDK stand-in's site on this machine, saves the inventory the reports read (three devices, a Sure
    /// Start configuration item and its compliance) and hands the connection to ReportUtils, once per run.
    /// </summary>
    public static class ReportSite
    {
        public const string Collection = "Report Lab";

        /// <summary>
        /// Lazy runs Seed, including ReportUtils.Initialise, once, on first access to Connection.
        /// </summary>
        private static readonly Lazy<ConnectionManagerBase> Site = new Lazy<ConnectionManagerBase>(Seed);

        public static ConnectionManagerBase Connection => Site.Value;

        private static ConnectionManagerBase Seed()
        {
            var connection = new WqlConnectionManager();
            connection.Connect("localhost");

            Device(connection, 101, "PC-101", "Nimbus 840", "Intel Core i5", 3000, "SN-A");
            Device(connection, 102, "PC-102", "Cirrus 450", "AMD Ryzen 5", 3000, "SN-B");
            Device(connection, 103, "PC-103", "Stratus Fury", "Intel Xeon", 2400, "SN-C");

            Save(connection, "SMS_ConfigurationItem", new Dictionary<string, object> { { "ModelName", "ScopeId_1/SureStart_1" }, { "LocalizedDisplayName", "Sure Start Policy" }, { "IsLatest", true } });
            // Compliance rows tie devices to the item through its ModelName; PC-103 has none.
            Save(connection, "SMS_CI_CurrentComplianceStatus", new Dictionary<string, object> { { "ResourceID", 101 }, { "ModelName", "ScopeId_1/SureStart_1" }, { "ComplianceState", 1 } });
            Save(connection, "SMS_CI_CurrentComplianceStatus", new Dictionary<string, object> { { "ResourceID", 102 }, { "ModelName", "ScopeId_1/SureStart_1" }, { "ComplianceState", 2 } });

            ReportUtils.Initialise(connection);
            // the lab collection holds two of the three devices
            if (!ReportUtils.IsCollectionPresent(Collection))
            {
                // Member IDs are passed as strings, though the rows above store ResourceID as
                // integers.
                ReportUtils.CreateCollection(new List<string> { "101", "102" }, Collection);
            }
            return connection;
        }

        private static void Device(ConnectionManagerBase connection, int id, string name, string model, string processor, int clockSpeed, string serial)
        {
            Save(connection, "SMS_G_System_COMPUTER_SYSTEM", new Dictionary<string, object> { { "ResourceID", id }, { "Name", name }, { "Model", model } });
            Save(connection, "SMS_G_System_PROCESSOR", new Dictionary<string, object> { { "ResourceID", id }, { "Name", processor }, { "MaxClockSpeed", clockSpeed } });
            Save(connection, "SMS_G_System_PC_BIOS", new Dictionary<string, object> { { "ResourceID", id }, { "SerialNumber", serial } });
        }

        /// <summary>
        /// Same rules as the inventory seeding: bool, int or string values, chosen by runtime type;
        /// here ResourceID and MaxClockSpeed go in as integers.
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
