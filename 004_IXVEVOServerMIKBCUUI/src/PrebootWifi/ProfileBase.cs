using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WPFUserControls.Helper;

namespace IXVEVO.Server.MIK.BCU.UI.PrebootWifi
{
    /// <summary>
    /// A pre-boot Wi-Fi profile, stored as JSON in the value of a "Preboot Wi-Fi Profile" BIOS setting.
    /// Each kind of profile names the fields it requires and the ones it may carry; only those are written.
    /// </summary>
    public abstract class ProfileBase
    {
        /// <summary>Kind of profile (the description of its <see cref="ProfileType"/>).</summary>
        public string Type;
        public string SSID;
        /// <summary>"Enable" or "Disable".</summary>
        public string AutoConnect;
        /// <summary>"Enable" or "Disable".</summary>
        public string ScanAnyway;
        public string Password;
        /// <summary>Base64 of the CA certificate (DER).</summary>
        public string CaCert;

        protected ProfileBase()
        {
            Type = EnumUtils.GetDescriptionString(EnumType);
        }

        public abstract ProfileType EnumType { get; }

        protected abstract string[] RequiredFieldNames { get; }

        protected abstract string[] OptionalFieldNames { get; }

        /// <summary>Fields that must hold a value, as the fields of this profile's class.</summary>
        public FieldInfo[] RequiredFields => RequiredFieldNames.Select(GetType().GetField).ToArray();

        /// <summary>Fields that may hold a value, as the fields of this profile's class.</summary>
        public FieldInfo[] OptionalFields => OptionalFieldNames.Select(GetType().GetField).ToArray();

        /// <summary>Names of the required fields that are empty.</summary>
        public string[] VerifyRequiredFields()
        {
            return RequiredFields.Where(f => string.IsNullOrEmpty(f.GetValue(this) as string)).Select(f => f.Name).ToArray();
        }

        /// <summary>A password this kind of profile uses must have at least the minimum length when given.</summary>
        public bool ValidatePassword()
        {
            bool usesPassword = RequiredFieldNames.Contains(nameof(Password)) || OptionalFieldNames.Contains(nameof(Password));
            return !usesPassword || string.IsNullOrEmpty(Password) || Password.Length >= Constants.PasswordMinLength;
        }

        /// <summary>The JSON stored in the BIOS setting (or, indented, in an export file).</summary>
        public string Serialize(bool indented = false)
        {
            var json = new JObject { [nameof(Type)] = Type };
            foreach (FieldInfo field in RequiredFields.Concat(OptionalFields))
            {
                if (field.GetValue(this) is string value && value.Length > 0)
                {
                    json[field.Name] = value;
                }
            }
            return json.ToString(indented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// Reads a profile from its JSON. Null with an error when the text is no profile; a profile with an error
        /// when required fields are missing or the password is too short.
        /// </summary>
        public static ProfileBase Deserialize(string json, out string error)
        {
            error = string.Empty;
            JObject source;
            try
            {
                source = JObject.Parse(json);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }

            string type = (string)source.GetValue(nameof(Type), StringComparison.OrdinalIgnoreCase);
            ProfileType kind = string.IsNullOrEmpty(type) ? ProfileType.Personal
                : Enum.GetValues(typeof(ProfileType)).Cast<ProfileType>()
                      .FirstOrDefault(t => t != ProfileType.Invalid && string.Equals(EnumUtils.GetDescriptionString(t), type, StringComparison.OrdinalIgnoreCase));
            ProfileBase profile = Create(kind);
            if (profile == null)
            {
                error = "Unknown profile type \"" + type + "\"";
                return null;
            }

            foreach (FieldInfo field in profile.RequiredFields.Concat(profile.OptionalFields))
            {
                JToken value = source.GetValue(field.Name, StringComparison.OrdinalIgnoreCase);
                if (value != null && value.Type != JTokenType.Null)
                {
                    field.SetValue(profile, value.ToString());
                }
            }

            string[] missing = profile.VerifyRequiredFields();
            if (missing.Length > 0)
            {
                error = "Missing " + string.Join(", ", missing);
            }
            else if (!profile.ValidatePassword())
            {
                error = "The password must have at least " + Constants.PasswordMinLength + " characters";
            }
            return profile;
        }

        /// <summary>
        /// A profile of another kind carrying the shared values of the source (those the new kind uses); null for
        /// an invalid kind.
        /// </summary>
        public static ProfileBase FromType(ProfileType type, ProfileBase source)
        {
            ProfileBase profile = Create(type);
            if (profile != null && source != null)
            {
                foreach (FieldInfo field in profile.RequiredFields.Concat(profile.OptionalFields))
                {
                    field.SetValue(profile, typeof(ProfileBase).GetField(field.Name).GetValue(source));
                }
            }
            return profile;
        }

        /// <summary>Short text for a list of profiles: the network name.</summary>
        public string PreviewText()
        {
            return SSID;
        }

        /// <summary>One line for the summary page: kind, network name and connection options (no secrets).</summary>
        public string SummaryText()
        {
            var parts = new List<string> { Type, "SSID: " + SSID };
            if (!string.IsNullOrEmpty(AutoConnect))
            {
                parts.Add(nameof(AutoConnect) + ": " + AutoConnect);
            }
            if (!string.IsNullOrEmpty(ScanAnyway))
            {
                parts.Add(nameof(ScanAnyway) + ": " + ScanAnyway);
            }
            return string.Join(", ", parts);
        }

        public override string ToString()
        {
            return Type;
        }

        /// <summary>Base64 (DER) of the certificate in a file; the information describes it, lines joined by the separator.</summary>
        public static string CertificateToBase64(string file, SecureString password, out string information, string lineSeparator)
        {
            var certificate = new X509Certificate2(file, password);
            information = Describe(certificate, lineSeparator);
            return Convert.ToBase64String(certificate.RawData);
        }

        /// <summary>The certificate in Base64 (DER); the information describes it, lines joined by the separator.</summary>
        public static X509Certificate2 CertificateFromBase64(string base64, out string information, string lineSeparator)
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(base64));
            information = Describe(certificate, lineSeparator);
            return certificate;
        }

        private static string Describe(X509Certificate2 certificate, string lineSeparator)
        {
            return string.Join(lineSeparator, "Subject: " + certificate.Subject, "Issuer: " + certificate.Issuer,
                "Valid until: " + certificate.NotAfter.ToString("yyyy-MM-dd"));
        }

        private static ProfileBase Create(ProfileType type)
        {
            switch (type)
            {
                case ProfileType.Personal: return new ProfilePersonal();
                case ProfileType.EapTls: return new ProfileEapTls();
                case ProfileType.EapTtls: return new ProfileEapTtls();
                case ProfileType.EapPeap: return new ProfileEapPeap();
                default: return null;
            }
        }
    }
}
