/*
 * Holds one cloud key-management record as flat string properties that Newtonsoft.Json maps to and
 * from JSON. It has no logic, so every value, including flags and the expiry, stays text for
 * callers to parse.
 */
using System;
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities
{
    public class AzureKms
    {
        /// <summary>
        /// Json.NET writes properties in ascending Order, from KeyEnrollmentData to AADRevocation.
        /// No PropertyName is set, so each JSON key matches the C# name exactly.
        /// </summary>
        [JsonProperty(Order = 1)]
        public string KeyEnrollmentData { get; set; }
        [JsonProperty(Order = 2)]
        public string Ver { get; set; }
        [JsonProperty(Order = 3)]
        public string Type { get; set; }
        [JsonProperty(Order = 4)]
        public string KeyId { get; set; }
        [JsonProperty(Order = 5)]
        public string KeyAlgo { get; set; }
        [JsonProperty(Order = 6)]
        public string PvtKey { get; set; }
        [JsonProperty(Order = 7)]
        public string KeyExp { get; set; }
        [JsonProperty(Order = 8)]
        public string KeyName { get; set; }
        [JsonProperty(Order = 9)]
        public string KeyBkupEn { get; set; }
        [JsonProperty(Order = 10)]
        public string CanModKeyBkup { get; set; }
        [JsonProperty(Order = 11)]
        public string CanExport { get; set; }
        [JsonProperty(Order = 12)]
        public string AADRevocation { get; set; }
    }
}
